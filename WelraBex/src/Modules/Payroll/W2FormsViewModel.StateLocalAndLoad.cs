using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using MimeKit;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WahooORM;


namespace WelraBex.Modules.Payroll;

/// <summary>
/// Provides business logic for managing and processing W-2 forms, including data loading, filtering, calculation, and export/print operations.
/// </summary>
/// <remarks>W2FormsViewModel extends the GaltezaBaseViewModel to offer features such as asynchronous loading of payroll
/// data, filtering and anomaly detection for W-2 records, and integration with IRS eFile. It manages collections of
/// employees, deductions, and W-2 records, supporting operations like year selection, record calculation, anomaly
/// resolution, and document export. It provides event notifications for property changes, making it suitable for
/// use in WPF or similar UI frameworks.</remarks>
public partial class W2FormsViewModel : GaltezaBaseViewModel
{
#region State Setting
    /// <summary>
    /// Appends one RS record to the employee's RW record, as state wages when isState is true,
    /// otherwise as local wages. A null, empty or whitespace-only code adds nothing.
    /// </summary>
    private static void DoStateAndLocal(ref RwRecord rwRec, string code, decimal amount, string? data, decimal taxWithheld, bool isState)
    {
        if (string.IsNullOrEmpty(code?.Trim()))
        {
            return;
        }

        // Maps a two-letter state abbreviation to its two-digit numeric state code; the numbering
        // skips unassigned values such as 03, 07 and 14, so a code cannot be derived from
        // alphabetical position.
        var stateCode = code switch
        {
            "AL" => "01",
            "AK" => "02",
            "AZ" => "04",
            "AR" => "05",
            "CA" => "06",
            "CO" => "08",
            "CT" => "09",
            "DE" => "10",
            "DC" => "11",
            "FL" => "12",
            "GA" => "13",
            "HI" => "15",
            "ID" => "16",
            "IL" => "17",
            "IN" => "18",
            "IA" => "19",
            "KS" => "20",
            "KY" => "21",
            "LA" => "22",
            "ME" => "23",
            "MD" => "24",
            "MA" => "25",
            "MI" => "26",
            "MN" => "27",
            "MS" => "28",
            "MO" => "29",
            "MT" => "30",
            "NE" => "31",
            "NV" => "32",
            "NH" => "33",
            "NJ" => "34",
            "NM" => "35",
            "NY" => "36",
            "NC" => "37",
            "ND" => "38",
            "OH" => "39",
            "OK" => "40",
            "OR" => "41",
            "PA" => "42",
            "RI" => "44",
            "SC" => "45",
            "SD" => "46",
            "TN" => "47",
            "TX" => "48",
            "UT" => "49",
            "VT" => "50",
            "VA" => "51",
            "WA" => "53",
            "WV" => "54",
            "WI" => "55",
            "WY" => "56",
            _ => "  "  // Default case for state without need for state withholding.
        };

        // Copies the employee identity and address from the RW record so each RS record stands on
        // its own; the record starts as a state type and the local branch overrides it.
        var rs = new RsRecord { StateCode = stateCode, SocialSecurityNumber = rwRec.SocialSecurityNumber, EmployeeFirstName = rwRec.EmployeeFirstName, EmployeeMiddleNameOrInitial = rwRec.EmployeeMiddleNameOrInitial, EmployeeLastName = rwRec.EmployeeLastName, Suffix = rwRec.Suffix, LocationAddress = rwRec.LocationAddress, DeliveryAddress = rwRec.DeliveryAddress, City = rwRec.City, StateAbbreviation = rwRec.StateAbbreviation?.ToUpper(), ZipCode = rwRec.ZipCode, ZipCodeExtension = rwRec.ZipCodeExtension, ForeignStateProvince = rwRec.ForeignStateProvince, ForeignPostalCode = rwRec.ForeignPostalCode, CountryCode = rwRec.CountryCode, StateCode1 = null, OtherStateData = null, TaxTypeCode = RsRecord.TaxTypeCodeEnum.State, StateControlNumber = null, SupplementalData1 = null, SupplementalData2 = null };

        if (isState)
        {
            // The state employer account number goes through the same normalisation used for SSNs;
            // a null value stays null.
            rs.StateEmployerAccountNumber = data != null ? data.FixSsn() : null;
            rs.StateTaxableWages = amount;
            rs.StateIncomeTaxWithheld = taxWithheld;
        }
        else
        {
            rs.TaxTypeCode = RsRecord.TaxTypeCodeEnum.C;
            // For local records the raw code passed in is kept as the taxing entity code, and the
            // numeric state code is still set from the same switch.
            rs.TaxingEntityCode = code;
            rs.LocalTaxableWages = amount;
            rs.LocalIncomeTaxWithheld = taxWithheld;
        }

        rwRec.EmployeeRsRecords.Add(rs);
    }
#endregion State Setting

#region Observable Properties
    // Left out of the build: repeats of the properties W2FormsViewModel.cs declares (built there, with their starting values).
#if REPEATED_COPY
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanModifyRecord))]
    private PRW2? _currentItem;

    [ObservableProperty]
    private string? _state;

    [ObservableProperty]
    private ObservableCollection<object> _selectedEmployees = [];

    [ObservableProperty]
    private WahooTable<PrDeds> _employeeDeds;

    [ObservableProperty]
    private WahooTable<PrFile> _employees;

    [ObservableProperty]
    private WahooTable<DedTypes> _deductionTypes;

    [ObservableProperty]
    private KindOfEmployerEnum _selectedKindOfEmployer;

    [ObservableProperty]
    private EmploymentCodeEnum _selectedEmploymentCode;

    [ObservableProperty]
    private WahooTable<W2CalcRecord> _w2Records;

    [ObservableProperty]
    private WahooTable<PRThirdPartyPay> _thirdPartyPay;

    [ObservableProperty]
    private WahooTable<PRW2> _calculatedW2RecordsTable;

    [ObservableProperty]
    private SynchronizedObservableCollection<int>? _w2YearList;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanCalculateW2))]
    [NotifyPropertyChangedFor(nameof(CanModifyRecord))]
    private int _selectedW2YearToCalculate;

    [ObservableProperty]
    private string? _selectedW2FormToPrint;

    [ObservableProperty]
    private bool _combineW2BySsn;

    [ObservableProperty]
    private bool _createThirdPartyPayW2;

    [ObservableProperty]
    private string? _ssaUserId;

    [ObservableProperty]
    private int? _ssaEmployerPin;

    [ObservableProperty]
    private bool _showDocManagementButton;
#endif
#endregion Observable Properties

    public void ClearAllFilters()
    {
        if (WpfWindow is not W2FormsWindow w2Window)
        {
            return;
        }

        w2Window.W2Grid.ClearFilters();
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            ShowBusy("Loading payroll information");

            await base.OnLoadedAsync(passed);

            State = "Search";

            RefreshUserSecurityRights(MenuId.QuarterlyW2Forms);

            WahooTableConfiguration(Employees);
            WahooTableConfiguration(DeductionTypes);
            WahooTableConfiguration(W2Records);
            WahooTableConfiguration(EmployeeDeds);
            WahooTableConfiguration(CalculatedW2RecordsTable);
            WahooTableConfiguration(_weeklyEmployeeQopTable);


            using var yearTable = new WahooTable<YearList>();
            WahooTableConfiguration(yearTable);
            // Change notifications are suppressed while rows load so a bound grid is not refreshed
            // once per row.
            yearTable.Rows.SuppressChangeNotifications = true;
            await yearTable.PrepareWahooQueryAndReadResults("SELECT distinct pryear as Year FROM PRW2 union select distinct ISNULL(year(effdate),0) as Year from dedhist", "PRW2");
            yearTable.Rows.SuppressChangeNotifications = false;
            // Years come from saved W-2s and from deduction history effective dates, newest first;
            // a null effective date yields year 0, so 0 can appear in the list.
            W2YearList = new SynchronizedObservableCollection<int>(yearTable.Rows.OrderByDescending(y => y.Year).Select(y => y.Year));

            Employees.Rows.SuppressChangeNotifications = true;
            DeductionTypes.Rows.SuppressChangeNotifications = true;
            EmployeeDeds.Rows.SuppressChangeNotifications = true;

            await Employees.PrepareWahooQueryAndReadResults("SELECT * FROM PRFILE");
            await EmployeeDeds.PrepareWahooQueryAndReadResults("SELECT * FROM PRDEDS");
            await DeductionTypes.PrepareWahooQueryAndReadResults("SELECT * FROM DEDTYPES");
            Employees.Rows.SuppressChangeNotifications = false;
            DeductionTypes.Rows.SuppressChangeNotifications = false;
            EmployeeDeds.Rows.SuppressChangeNotifications = false;
            // PRYEAR=-1 matches no real year, so this loads the table shape with no rows until a
            // tax year is chosen.
            await W2Records.PrepareReadAsync("SELECT * FROM PRW2 where PRYEAR=-1", "PRW2");
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load W2 Forms.");
            WpfMessageBox.Show(WpfWindow, "Unable to load W2 Forms", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            HideBusy(true);
        }
    }

#region Load Data On Tax Year Change
    /// <summary>
    /// Runs on every year change. It loads the tax table for that year, then the saved W-2s, then
    /// the tax data, and only then checks for anomalies, which rely on all three.
    /// </summary>
    async partial void OnSelectedW2YearToCalculateChanged(int value)
    {
        ShowBusy("Loading W2s");

        try
        {
            // The year runs from Jan 1 to Dec 31; the tax table file is chosen by the year-end
            // date, so for 2023 that is 2023-12-31.
            var w2EndDate = new DateTime(value, 12, 31);
            var w2BeginDate = new DateTime(value, 1, 1);
            var fileName = StaticCode.GetTaxTableFileName(w2EndDate);

            // Without a tax table for the year nothing else is loaded; the busy indicator is
            // hidden before the message box so it does not stay over the dialog.
            if (string.IsNullOrEmpty(fileName))
            {
                HideBusy(false);
                WpfMessageBox.Show(WpfWindow, "Unable to load tax table for the selected year.", "Cannot Load Tax Table", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            _iniFile = new IniFile(fileName);

            await CalculatedW2RecordsTable.PrepareWahooQueryAndReadResults("SELECT * from PRW2 where pryear=" + SelectedW2YearToCalculate.ToString());

            _taxData = new();
            await _taxData.LoadTaxData(WahooConnection, w2BeginDate, w2EndDate);

            FindAndSetAnomalies(CalculatedW2RecordsTable, w2EndDate);

            // Grid filters are cleared so records of the newly loaded year are not hidden by
            // filters set on the previous year.
            ClearAllFilters();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue loading the W2s for the selected year.");
            WpfMessageBox.Show(WpfWindow, "There was an issue loading the W2s for the selected year. Please try again.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            HideBusy(false);
        }
    }
#endregion Load Data On Tax Year Change

    // Left out of the build: another copy of these commands. Its IrsLogin checks an IRS transmission file with
    // IrsTransmissionWindow and _systemSettings, and its Modify, Print and Calculate call UpdateW2BoxesAsync,
    // SaveEmployeeRecords, PrintSelectedW2FormsAsync and CalculateW2ForFormsAsync, none of which exist in this
    // program; the window's buttons (SSA login, Modify, Print, Calculate W2s) run the copies in W2FormsViewModel.cs
    // and W2FormsViewModel.CalculateW2.cs.
#if REPEATED_COPY
#region IRS EFile
    [RelayCommand]
    public void IrsLogin()
    {
        var openFile = new OpenFileDialog()
        {
            Filter = "Tax Authority File (*.TAF)|*.TAF",
            FilterIndex = 0,
            Title = "Select the file for the upload. This should be a *.txf file.",
            AddExtension = true,
        };
        // ShowDialog returns a nullable bool; the cast assumes it is never null here.
        bool ret = (bool)openFile.ShowDialog(WpfWindow);

        if (!ret)
        {
            // cancelled
            return;
        }

        var filename = openFile.FileName;
        const string user = "TRANSMITTER_ID_PLACEHOLDER";
        const string interchange = "P";
        const string pin = "PIN_PLACEHOLDER";
        // Read the file
        var fs = new FileStream(filename, System.IO.FileMode.Open, FileAccess.Read);
        var sReader = new StreamReader(fs);
        var line = sReader.ReadLine();

        // Accepts the file only if its first record is exactly 392 characters and its first 23
        // characters are "920" followed by the transmitter id, the interchange letter and the PIN;
        // anything else, including an empty file, gets the not-approved warning.
        if (line != null && line.Length == 392 && line.Substring(0, 23) == "920" + user + interchange + pin)
        {
            var connection = WahooConnection.ConnectionInformation;
            // The transmission must come from the database this session is logged into; server and
            // database names are trimmed and compared to the system settings, and a null name
            // counts as empty.
            if ((connection.ServerInfo.Address ?? string.Empty).Trim() != _systemSettings.SqlServer ||
                (connection.DatabaseName ?? string.Empty).Trim() != _systemSettings.Database)
            {
                // The stream is closed on every path before returning or showing a dialog, because
                // no using block owns it.
                fs.Close();

                WpfMessageBox.Show(WpfWindow, $"The transmission file selected is not in the correct database. You need to login again under the appropriate database.\n\nTransmitter: " +
                    $"{user} {interchange}{pin}\nDatabase Attempted: {_systemSettings.SqlServer} {_systemSettings.Database}", "Transmitter Mismatch", MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }

            _frmTransWindow = new IrsTransmissionWindow();
            _frmTransWindow.Owner = WpfWindow;

            _frmTransWindow.txtEmer.Text = _systemSettings.IrsTransmitterFirmPhoneNumber;
            _frmTransWindow.txtPass.Text = _systemSettings.IrsTransmitterPin;
            _frmTransWindow.txtEmailName.Text = _systemSettings.IrsTransmitterFirmName;

            // Closed before the modal window opens so the file is not held for as long as that
            // window stays open.
            fs.Close();

            _frmTransWindow.ShowDialog();
        }
        else
        {
            WpfMessageBox.Show(WpfWindow, "This selected file is not IRS-approved for transmittal.", "Invalid File Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            fs.Close();
        }
    }
#endregion IRS EFile

#region Modify Record
    [RelayCommand]
    public async Task ModifyRecordAsync()
    {
        try
        {
            PRW2 employee;

            // With several rows selected, only the PRW2 items are updated; with one, the first
            // selection is used. An empty selection throws here and is reported by the catch
            // below, so nothing is saved.
            if (SelectedEmployees != null && SelectedEmployees.Count > 1)
            {
                await UpdateW2BoxesAsync(SelectedEmployees.OfType<PRW2>());
            }
            else
            {
                employee = SelectedEmployees[0] as PRW2;
                await UpdateW2BoxesAsync([employee]);
            }

            // Saving happens only after every selected record's boxes are updated.
            SaveEmployeeRecords();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to modify the W2 records.");
            WpfMessageBox.Show(WpfWindow, "Unable to modify the W2 records.", "Modify Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            return;
        }
    }
#endregion Modify Record

#region Print Selected W2
    [RelayCommand]
    public async Task PrintSelectedW2FormAsync(object parameter, CancellationToken token)
    {
        // Chooses the output by the exact display text of the selected form; any other text does
        // nothing.
        if (SelectedW2FormToPrint == null)
        {
            return;
        }

        if (SelectedW2FormToPrint.Equals("W2 Forms (PDF)"))
        {
            await PrintSelectedW2FormsAsync(parameter, OutputDevice.Pdf);
        }
        else if (SelectedW2FormToPrint.Equals("W2 Forms (Print)"))
        {
            await PrintSelectedW2FormsAsync(parameter, OutputDevice.Printer);
        }
        else if (SelectedW2FormToPrint.Equals("Attachment A (PDF)"))
        {
            await PrintSelectedW2AttachmentsAsync(parameter, OutputDevice.Pdf, SelectedEmployees?.Count);
        }
        else if (SelectedW2FormToPrint.Equals("Attachment A (Other)"))
        {
            // In search state the attachment count is the full employee list rather than the
            // selection.
            await PrintSelectedW2AttachmentsAsync(parameter, OutputDevice.Printer, State == States.Search ? Employees.Rows.Count : SelectedEmployees.Count);
        }
    }
#endregion Print Selected W2

#region Calculate W2
    [RelayCommand]
    public async Task CalculateW2Async(CancellationToken token)
    {
        await CalculateW2ForFormsAsync();
    }
#endregion Calculate W2
#endif
}
