/*
 * Backs a window for preparing vendor 1099 forms, with separate MISC and NEC vendor lists. It
 * holds the CSV header rows for both layouts, the vendor tables and selections the view binds to,
 * and the chosen year, output path, email profile and email delay. Fields that contain a comma,
 * such as the "$5,000" box titles, are wrapped in double quotes so they stay one column. Setting
 * the year calls ResetVendorGrid. The edit command opens an entry dialog for one vendor and calls
 * LoadVendorsAsync unless the dialog returns true.
 */
using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase;
using WpfMessageBox = CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using WahooORM;
using System.Threading.Tasks;

namespace WelraBex.Modules.Payables;

public partial class Form1099ViewModel : GaltezaBaseViewModel
{
    // ── MISC header ────────────────────────
    private const string MiscHeader =
        "Form Type,Tax Year,Payer TIN Type,Payer Taxpayer ID Number,Payer Name Type," +
        "Payer Business or Entity Name Line 1,Payer Business or Entity Name Line 2," +
        "Payer First Name,Payer Middle Name,Payer Last Name (Surname),Payer Suffix," +
        "Payer Country,Payer Address Line 1,Payer Address Line 2,Payer City/Town," +
        "Payer State/Province/Territory,Payer ZIP/Postal Code,Payer Phone Type," +
        "Payer Phone,Recipient TIN Type,Recipient Taxpayer ID Number,Recipient Name Type," +
        "Recipient Business or Entity Name Line 1,Recipient Business or Entity Name Line 2," +
        "Recipient First Name,Recipient Middle Name,Recipient Last Name (Surname),Recipient Suffix," +
        "Recipient Country,Recipient Address Line 1,Recipient Address Line 2,Recipient City/Town," +
        "Recipient State/Province/Territory,Recipient ZIP/Postal Code,Office Code,Form Account Number," +
        "FATCA Filing Requirements,2nd TIN Notice,Box 1 - Rents,Box 2 - Royalties,Box 3 - Other Income,Box 4 - Federal income tax withheld,"+
        "Box 5 - Fishing boat proceeds,Box 6 - Medical and health care payments," +
        "\"Box 7 - Direct sales of $5,000 or more of consumer products to a recipient for resale\"," +
        "Box 8 - Substitute payments in lieu of dividends or interest,Box 9 - Crop insurance proceeds," +
        "Box 10 - Gross proceeds paid to an attorney,Box 11 - Fish purchased for resale,Box 12 - Section 409A deferrals," +
        "Box 15 - Nonqualified deferred compensation,Combined Federal/State Filing,State 1," +
        "State 1 - State Tax Withheld,State 1 - State/Payer state number,State 1 - State income," +
        "State 1 - Local income tax withheld,State 1 - Special Data Entries,State 2," +
        "State 2 - State Tax Withheld,State 2 - State/Payer state number,State 2 - State income," +
        "State 2 - Local income tax withheld,State 2 - Special Data Entries";

    // ── NEC header ────────────────────────────
    private const string NecHeader =
        "Form Type,Tax Year,Payer TIN Type,Payer Taxpayer ID Number,Payer Name Type," +
        "Payer Business or Entity Name Line 1,Payer Business or Entity Name Line 2,"+
        "Payer First Name,Payer Middle Name,Payer Last Name (Surname),Payer Suffix,"+
        "Payer Country,Payer Address Line 1,Payer Address Line 2,Payer City/Town,Payer State/Province/Territory,"+
        "Payer ZIP/Postal Code,Payer Phone Type,Payer Phone,"+
        "Recipient TIN Type,Recipient Taxpayer ID Number," +
        "Recipient Name Type,Recipient Business or Entity Name Line 1,Recipient Business or Entity Name Line 2,"+
        "Recipient First Name,Recipient Middle Name,Recipient Last Name (Surname),Recipient Suffix,"+
        "Recipient Country,Recipient Address Line 1,Recipient Address Line 2,Recipient City/Town,"+
        "Recipient State/Province/Territory,Recipient ZIP/Postal Code,"+
        "Office Code,Form Account Number," +
        "2nd TIN Notice,Box 1 - Nonemployee Compensation," +
        "\"Box 2 - Payer made direct sales totaling $5,000 or more of consumer products to a recipient for resale\","+
        "Box 3 - Excess golden parachute payments," +
        "Box 4 - Federal income tax withheld,Combined Federal/State Filing," +
        "State 1,State 1 - State Tax Withheld,State 1 - State/Payer state number,"+
        "State 1 - State income,State 1 - Local income tax withheld,State 1 - Special Data Entries,"+
        "State 2,State 2 - State Tax Withheld,State 2 - State/Payer state number,"+
        "State 2 - State income,State 2 - Local income tax withheld,State 2 - Special Data Entries";

    /// <summary>
    /// Nullable because the parameterless constructor leaves it unset, which is why every log call
    /// here uses the null-conditional operator.
    /// </summary>
    private readonly ILogger<Form1099ViewModel>? _logger;
    private IniFile? _iniFile;

    /// <summary>
    /// The toolkit generates a public SelectedMiscVendors property with change notification from
    /// this field. Its items are untyped objects, and the field starts out null.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<object> _selectedMiscVendors;
    [ObservableProperty]
    private ObservableCollection<object> _selectedNecVendors;

    [ObservableProperty]
    private WahooTable<VendorWithTotal> _vendTable = new();

    /// <summary>
    /// Readonly and not marked observable, so the view gets no change notification when this table
    /// changes.
    /// </summary>
    private readonly WahooTable<Galteza.Data.Tables.Irs1099> _1099Entries = new();

    [ObservableProperty]
    private Galteza.Data.Tables.EmailProfiles? _selectedEmailProfile;

    [ObservableProperty]
    private int _delayEmail;

    /// <summary>
    /// A fixed set of form choices for the view, with MISC first and NEC second.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<string> _formTypes = new() { "MISC", "NEC" };

    /// <summary>
    /// A generated MiscVendorList property exposes this collection of vendors with their totals;
    /// NecVendorList below is its counterpart.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<VendorWithTotal> _miscVendorList = new();
    [ObservableProperty]
    private SynchronizedObservableCollection<VendorWithTotal> _necVendorList = new();
    [ObservableProperty]
    private ObservableCollection<int> _yearList = new();
    [ObservableProperty]
    private string _outputPath;

    /// <summary>
    /// Starts on the first tab. It is also passed to the entry dialog as the third tuple item.
    /// </summary>
    [ObservableProperty]
    private int _selectedTabIndex = 0;

    /// <summary>
    /// Nullable, so code that needs a concrete year must supply a fallback, as Edit1099Async does.
    /// </summary>
    public int? SelectedYear
    {
        get => field;
        set
        {
            // SetProperty raises change notification only when the value differs, but its result
            // is ignored, so the next line runs on every assignment, even of the same year.
            SetProperty(ref field, value);
            ResetVendorGrid();
        }
    }

    /// <summary>
    /// Chains to the parameterless constructor first, then stores the logger.
    /// </summary>
    public Form1099ViewModel(ILogger<Form1099ViewModel> logger) : this()
    {
        _logger = logger;
    }

    public Form1099ViewModel()
    {
    }

    /// <summary>
    /// The toolkit turns this into an async Edit1099Command, dropping the Async suffix; the command
    /// parameter is the vendor row.
    /// </summary>
    [RelayCommand]
    private async Task Edit1099Async(VendorWithTotal selectedVendor)
    {
        try
        {
            ShowBusy("Editing 1099 entry");
            // The tuple carries the vendor file id, the year and the tab index; with no year
            // selected the current year is used, so vendor 17 on tab 1 in 2023 gives (17, 2023,
            // 1). Any result other than true, including null, leads to the reload.
            if (GaltezaWindowService.CogShowDialog<Irs1099EntryWindow>(WpfWindow, new Tuple<int, int, int>(selectedVendor.VendFileId, SelectedYear ?? DateTime.Now.Year, SelectedTabIndex)) != true)
            {
                await LoadVendorsAsync();
            }
        }
        catch (Exception ex)
        {
            HideBusy();
            // The exception is logged and shown but not rethrown, so the command completes
            // normally after a failure.
            _logger?.LogError(ex, "There was an issue editing 1099 entry.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue editing 1099 entry.", "Unable to edit 1099", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, exception: ex);
        }
        finally
        {
            // Runs on both success and failure, so the busy indicator is cleared on every path.
            HideBusy();
        }
    }

}
