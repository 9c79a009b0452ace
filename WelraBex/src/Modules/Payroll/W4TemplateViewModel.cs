/*
 * Loads one payroll deduction row and its employee, builds edit fields through an IW4Layout chosen
 * by the deduction's calculation type and tax id, saves the edits, and renders W4 forms as PDF.
 * OnLoadedAsync takes the deduction id and reads every deduction type, then calls
 * ChangeW4InfoAsync. That method runs PrepareW4Data to fill CurrentDeduction and CurrentEmployee
 * before it creates a layout. The layout appends fields bound to those two properties into
 * DynamicWpfItems, and DynamicView turns them into controls. The View methods re-read the rows and
 * pass them to W4FormBuilder.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class W4TemplateViewModel : GaltezaBaseViewModel
{

    /// <summary>
    /// This is optional. When it is null, ChangeW4InfoAsync still fills DynamicWpfItems but adds no
    /// controls.
    /// </summary>
    public IDynamicView DynamicView { get; set; }

    /// <summary>
    /// ChangeW4InfoAsync sets this. It stays null when no case matches, and SaveW4Async then saves
    /// nothing.
    /// </summary>
    private IW4Layout _currentLayout;
    /// <summary>
    /// The toolkit generates the CurrentDeduction, CurrentEmployee, W4Title and W4Year properties
    /// from these fields. The layouts' BindingPath strings name those properties, so renaming a
    /// field breaks the bindings.
    /// </summary>
    [ObservableProperty]
    private PrDeds _currentDeduction;
    [ObservableProperty]
    private PrFile _currentEmployee;
    /// <summary>
    /// This is the deduction row id taken from OnLoadedAsync. PrepareW4Data queries by it on every
    /// call.
    /// </summary>
    private int _prDedsId;
    [ObservableProperty]
    private string _w4Title;
    [ObservableProperty]
    private int _w4Year;
    private readonly ILogger<W4TemplateViewModel> _logger;

    /// <summary>
    /// This chains to the parameterless constructor. When that constructor is used directly,
    /// _logger stays null, which is why logging goes through the null-conditional operator.
    /// </summary>
    public W4TemplateViewModel(ILogger<W4TemplateViewModel> logger) : this()
    {
        _logger = logger;
    }

    /// <summary>
    /// Layouts append to this in Create. Nothing in this class clears it, so every Create call adds
    /// more items.
    /// </summary>
    public SynchronizedObservableCollection<DynamicWpfItem> DynamicWpfItems { get; } = [];
    public W4TemplateViewModel()
    {
    }

    /// <summary>
    /// The toolkit generates SaveW4Command from this method for the view to bind.
    /// </summary>
    [RelayCommand]
    public async Task SaveW4Async()
    {
        try
        {
            //Was there a layout in the first place?
            if ((_currentLayout?.Verify() ?? false) == false)
                return;

            // The deduction row is written before the employee row. These are separate awaited
            // calls, so an exception from the second arrives after the first has finished.
            // ConfigureAwait(true) keeps the code on the UI thread for Close.
            await _prDeductionTableW4.UpdateAsync().ConfigureAwait(true);
            await _prFileTableW4.UpdateAsync().ConfigureAwait(true);
            WpfWindow.Close();
        }
        catch (Exception ex)
        {
            // Errors are logged and shown to the user, and the window then closes in this path as
            // well.
            _logger?.LogError(ex, "An error occurred while saving the W4.");
            _ = WpfMessageBox.Show(WpfWindow,
                         "An error occurred while saving the W4.",
                         "Save Error",
                         MessageBoxButton.OK, MessageBoxImage.Error,
                         exception: ex);
            WpfWindow.Close();
        }
    }

    public async Task ViewW4InfoAsync(bool isNew)
    {
        // Both must already be loaded, yet PrepareW4Data below reads them again and replaces them.
        if (CurrentEmployee == null || CurrentDeduction == null)
            return;

        if (await PrepareW4Data().ConfigureAwait(true))
        {
            var formbuilder = new W4FormBuilder(_logger);
            string pdfMemoryStream = null;
            string viewerDisplayName = "W4.pdf";
            // Only the three tax calculation types produce a form. Any other type, or a null
            // DeductionInfo, leaves the string null, and the method returns below.
            switch (CurrentDeduction.DeductionInfo?.CalcType)
            {
                case CalcTypes.ctFederalTax:
                    viewerDisplayName = "W4Federal.pdf";
                    // A missing year falls back to 2020. For example, when FedW4Year is null, the
                    // 2020 federal form is built.
                    pdfMemoryStream = await formbuilder.CreateFederalW4Form(CurrentEmployee.FedW4Year ?? 2020, CurrentEmployee, CurrentDeduction, isNew).ConfigureAwait(true);
                    break;
                case CalcTypes.ctStateTax:
                    viewerDisplayName = "W4State.pdf";
                    pdfMemoryStream = await formbuilder.CreateStateW4Form(CurrentEmployee.StateW4Year ?? 2020, CurrentEmployee, CurrentDeduction, isNew).ConfigureAwait(true);
                    break;
                case CalcTypes.ctLocalTax:
                    viewerDisplayName = "W4Local.pdf";
                    pdfMemoryStream = await formbuilder.CreateLocalW4Form(CurrentEmployee.LocalW4Year ?? 2020, CurrentEmployee, CurrentDeduction, isNew).ConfigureAwait(true);
                    break;
            }
            if (pdfMemoryStream == null)
                return;
            var viewPdf = new StartCogPdfViewer(pdfMemoryStream, reportName: viewerDisplayName);
            viewPdf.DisplayPdf();
        }
    }

    public async Task ChangeW4InfoAsync()
    {
        if (await PrepareW4Data().ConfigureAwait(true))
        {
            // The outer switch picks by calculation type and the inner one by W2TaxID; reaching an
            // inner switch means DeductionInfo was non-null. An unlisted state or local code
            // returns before Create, so no fields appear. An unmatched type falls through with
            // _currentLayout left unchanged, which is null on the call from OnLoadedAsync.
            switch (CurrentDeduction?.DeductionInfo?.CalcType)
            {
                case CalcTypes.ctFederalTax:
                    _currentLayout = new W4Federal2020(this);
                    break;
                case CalcTypes.ctStateTax:
                    switch (CurrentDeduction.DeductionInfo.W2TaxID)
                    {
                        case "MI":
                           _currentLayout = new W4MiState2020(this);
                            break;
                        case "WI":
                            _currentLayout = new W4WiState2020(this);
                            break;
                        case "NY":
                            _currentLayout = new W4NyState2020(this);
                            break;
                        case "IL":
                            _currentLayout = new W4IlState2020(this);
                            break;
                        case "OH":
                            _currentLayout = new W4OhState2020(this);
                            break;
                        default:
                            return;
                    }
                    break;
                case CalcTypes.ctLocalTax:
                    switch (CurrentDeduction.DeductionInfo.W2TaxID)
                    {
                        case "A":
                            _currentLayout = new W4LocalA(this);
                            break;
                        default:
                            return;
                    }
                    break;
                default:
                    break;
            }
            // Create has to come after PrepareW4Data, because it reads and resets the properties
            // just loaded. It also fills DynamicWpfItems before DynamicView builds controls from
            // them.
            _currentLayout?.Create();
            if (DynamicView != null)
                await DynamicView.AddControl(this);
        }
    }

    public async Task ViewFederalW4InfoAsync(bool isNew)
    {
        if (await PrepareW4Data().ConfigureAwait(true))
        {
            var formbuilder = new W4FormBuilder(_logger);
            // Rows[0] exists here because PrepareW4Data returns true only when both tables hold at
            // least one row.
            var pdfMemoryStream = await formbuilder.CreateFederalW4Form(_prFileTableW4.Rows[0].FedW4Year ?? 2020, _prFileTableW4.Rows[0], _prDeductionTableW4.Rows[0], isNew).ConfigureAwait(true);
            if (pdfMemoryStream != null)
            {
                var viewPdf = new StartCogPdfViewer(pdfMemoryStream, reportName: "W4Federal.pdf");
                viewPdf.DisplayPdf();
            }
        }
    }
    public async Task ViewLocalW4InfoAsync(bool isNew)
    {
        // The builder is created before PrepareW4Data and goes unused if that call returns false.
        var formbuilder = new W4FormBuilder(_logger);
        if (await PrepareW4Data().ConfigureAwait(true))
        {
            var pdfMemoryStream = await formbuilder.CreateLocalW4Form(_prFileTableW4.Rows[0].LocalW4Year ?? 2020, _prFileTableW4.Rows[0], _prDeductionTableW4.Rows[0], isNew).ConfigureAwait(true);
            if (pdfMemoryStream != null)
            {
                var viewPdf = new StartCogPdfViewer(pdfMemoryStream, reportName: "W4Local.pdf");
                viewPdf.DisplayPdf();
            }
        }
    }

    public async Task ViewStateW4InfoAsync(bool isNew)
    {
        var formbuilder = new W4FormBuilder(_logger);
        if (await PrepareW4Data().ConfigureAwait(true))
        {
            var pdfMemoryStream = await formbuilder.CreateStateW4Form(_prFileTableW4.Rows[0].StateW4Year ?? 2020, _prFileTableW4.Rows[0], _prDeductionTableW4.Rows[0], isNew).ConfigureAwait(true);
            if (pdfMemoryStream != null)
            {
                var viewPdf = new StartCogPdfViewer(pdfMemoryStream, reportName: "W4State.pdf");
                viewPdf.DisplayPdf();
            }
        }
    }

    /// <summary>
    /// Deduction types are read once, in OnLoadedAsync. The other two tables are refilled on every
    /// PrepareW4Data call.
    /// </summary>
    readonly WahooTable<DedTypes> _deductionTypesTable = new();
    readonly WahooTable<PrFile> _prFileTableW4 = new();
    readonly WahooTable<PrDeds> _prDeductionTableW4 = new();

    /// <summary>
    /// Pulls the necessary prfile
    /// record and prdeds record.
    /// The employee is pulled using
    /// the empnbr from the deduction
    /// record.
    /// </summary>
    public async Task<bool> PrepareW4Data()
    {
        // _prDedsId is an int, so concatenating it cannot inject quoted text; 0 simply matches no
        // row.
        var sql = "SELECT * from [PrDeds] where [PrDedsId]=" + _prDedsId;
        _prDeductionTableW4.Rows.SuppressChangeNotifications = true;
        await _prDeductionTableW4.PrepareWahooQueryAndReadResults(sql).ConfigureAwait(true);
        _prDeductionTableW4.Rows.SuppressChangeNotifications = false;

        if (_prDeductionTableW4.Rows.Count == 0)
        {
            WpfMessageBox.Show(WpfWindow, "Cannot find the specified deduction code for employee.", "Item Not Found", MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }
        _prFileTableW4.Rows.SuppressChangeNotifications = true;
        // Single quotes in EmpNbr are doubled so the value stays inside the SQL literal. For
        // example, AB'1 becomes 'AB''1'.
        await _prFileTableW4.PrepareWahooQueryAndReadResults("select * from prfile where empnbr='" + _prDeductionTableW4.Rows.First().EmpNbr?.Replace("'", "''") + "'").ConfigureAwait(true);
        _prFileTableW4.Rows.SuppressChangeNotifications = false;
        // Both properties are assigned even when no employee was found, so CurrentEmployee can be
        // null when false is returned below.
        CurrentEmployee = _prFileTableW4.Rows.FirstOrDefault();
        CurrentDeduction = _prDeductionTableW4.Rows.FirstOrDefault();
        if (CurrentDeduction is not null)
        {
            // The type is looked up in the table that OnLoadedAsync fills first. With no match,
            // DeductionInfo is null, and ChangeW4InfoAsync then picks no layout.
            CurrentDeduction.DeductionInfo = _deductionTypesTable.Rows.FirstOrDefault(ded => ded.DedCode.Equals(CurrentDeduction.DedCode));
        }

        if (_prFileTableW4.Rows.Count > 0)
            return true;

        WpfMessageBox.Show(WpfWindow, "Cannot find the specified employee from thr deduction code.", "Item Not Found", MessageBoxButton.OK, MessageBoxImage.Error);
        return false;
    }
    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            ShowBusy("Loading Deductions Table");
            await base.OnLoadedAsync(passed).ConfigureAwait(true);
            // Each table is configured before its first query.
            WahooTableConfiguration(_prDeductionTableW4);
            WahooTableConfiguration(_prFileTableW4);
            WahooTableConfiguration(_deductionTypesTable);
            // The cast needs a boxed int. Null becomes 0, and any other type throws
            // InvalidCastException, which the catch below reports.
            _prDedsId = (int)(passed ?? 0);
            // Deduction types must be read before ChangeW4InfoAsync, because PrepareW4Data looks
            // each deduction's type up in this table.
            _deductionTypesTable.Rows.SuppressChangeNotifications = true;
            await _deductionTypesTable.PrepareWahooQueryAndReadResults("select * from DedTypes").ConfigureAwait(true);
            _deductionTypesTable.Rows.SuppressChangeNotifications = false;
            await ChangeW4InfoAsync();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load the W4.");
            _ = WpfMessageBox.Show(WpfWindow,
                        "Unable to load the W4.",
                        "Load Error",
                        MessageBoxButton.OK, MessageBoxImage.Error,
                        exception: ex);
        }
        finally
        {
            //But we must hide it if we open it
            HideBusy(true);
        }
    }
}
