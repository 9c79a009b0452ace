/*
 * This view model backs a WPF screen for W2 year-end processing. CommunityToolkit-generated
 * properties hold the chosen year, the selected employees, the payroll tables and the form
 * options. Its commands open the SSA login page, switch the screen to modify mode and print forms.
 * Printing maps the chosen form name to a PdfFormType, has W2FormBuilder build pages for the
 * selected employees, and then either merges and shows them or stores them in document management.
 * Two private builders turn one employee's earnings and deduction totals into a new W2Records row,
 * filling the wage, withholding, state, local, box 12 and box 14 values. The election-worker
 * builder narrows every deduction category to the employee's own deduction codes, where the other
 * builder narrows only box 14.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Common.Pdf;
using WahooORM;

namespace WelraBex.Modules.Payroll;

/// <summary>
///     The view model that drives the W2 Processing and Reporting form.
/// </summary>
public partial class W2FormsViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Changing the selected record re-raises CanModifyRecord, because that property depends on
    /// this value.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanModifyRecord))]
    private PRW2? _currentItem;

    /// <summary>
    /// Declared with null!, so a list is expected to be assigned before anything reads it.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<int> _w2YearList = null!;

    /// <notes>
    ///     When the year is modified we need to update the CanCalculateW2 property to see
    ///     if we can calculate W2s for the selected year.
    /// </notes>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanCalculateW2))]
    [NotifyPropertyChangedFor(nameof(CanModifyRecord))]
    private int _selectedW2YearToCalculate;

    /// <summary>
    /// Supplies the per-employee DeductionTotals that both builders read; while it is null, every
    /// total they take from it counts as zero.
    /// </summary>
    private PrTaxData? _taxData;

    /// <summary>
    /// ModifyRecordAsync sets this to "Modify".
    /// </summary>
    [ObservableProperty] private string _state = string.Empty;

    /// <summary>
    /// Printing requires at least one item here, and the items are passed unchanged to
    /// W2FormBuilder.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<object>? _selectedEmployees = new();

    /// <summary>
    /// Rows are matched on EmpNbr to find which deduction codes an employee actually has.
    /// </summary>
    [ObservableProperty] private WahooTable<PrDeds> _employeeDeds = new();

    [ObservableProperty] private WahooTable<PrFile> _employees = new();

    /// <summary>
    /// The flags on these rows decide whether the builders zero the wage boxes, and the TaxState
    /// and TaxLocal rows provide placeholder state and local entries.
    /// </summary>
    [ObservableProperty] private WahooTable<DedTypes> _deductionTypes = new();

    /// <summary>
    ///     The type of employer from the drop down of a list of types.
    /// </summary>
    [ObservableProperty]
    private KindOfEmployerEnum _selectedKindOfEmployer =
        KindOfEmployerEnum.None_Applies_to_State_and_Local_Government_Employers;

    /// <summary>
    ///     The employment code from the drop down of a list of codes.
    /// </summary>
    [ObservableProperty]
    private EmploymentCodeEnum _selectedEmploymentCode =
        EmploymentCodeEnum.Not_Applicable_or_Minister_With_Request_for_Exemption_From_SS_Tax;

    /// <summary>
    /// Loaded once per instance by the field initializer, before either constructor body runs.
    /// </summary>
    public List<TtocOccupation> TtocList { get; } = LookupListRepository.LoadTtocCodes();

    /// <summary>
    /// Each builder call adds one new row here through NewRow(true).
    /// </summary>
    [ObservableProperty] private WahooTable<W2CalcRecord> _w2Records = new();

    [ObservableProperty]
    private WahooTable<PRThirdPartyPay> _thirdPartyPay = new();

    [ObservableProperty] private bool _showDocManagementButton;

    [ObservableProperty]
    private WahooTable<PRW2> _calculatedW2RecordsTable = new();

    [ObservableProperty]
    private string _selectedW2FormToPrint = null!;

    [ObservableProperty]
    private bool _combineW2BySsn;

    [ObservableProperty]
    private bool _createThirdPartyPayW2;

    private string _qotcmpW2Line = null!;

    [ObservableProperty]
    private string _ssaUserId = null!;

    [ObservableProperty]
    private int? _ssaEmployerPin;

    private IniFile _iniFile = null!;
    /// <summary>
    /// Assigned only by the constructor that takes a logger.
    /// </summary>
    private readonly ILogger<W2FormsViewModel> _logger;

    private WahooTable<WeeklyEmployeeQop> _weeklyEmployeeQopTable = new();

    /// <summary>
    /// A year qualifies if it is the current year minus one or any later year. For example, with a
    /// current year Y, Y-1 and Y qualify but Y-2 does not.
    /// </summary>
    public bool CanCalculateW2 =>
        SelectedW2YearToCalculate >= DateTime.Today.Year - 1;

    /// <summary>
    /// A record can be modified only when the year can be calculated and a record is selected.
    /// </summary>
    public bool CanModifyRecord =>
        CanCalculateW2 && CurrentItem != null;

    public W2FormsViewModel()
    {
        // The setting is copied once at construction, so a later change to it does not show the
        // button.
        ShowDocManagementButton = StaticData.SysGaltezaDocumentsEnabled;
    }

    /// <summary>
    ///     Initializes a new instance of the <see cref="W2FormsViewModel" /> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    public W2FormsViewModel(ILogger<W2FormsViewModel> logger) : this()
    {
        // Chained to the parameterless constructor, so the document-management flag is set here as
        // well.
        _logger = logger;
    }

    /// <summary>
    ///     Opens the SSA login webpage for W2 submission in a web browser.
    /// </summary>
    [RelayCommand]
    private void IrsLogin()
    {
        // UseShellExecute lets the operating system open the web address in the default browser
        // instead of trying to run it as an executable.
        Process.Start(new ProcessStartInfo
        {
            FileName = "https://secure.ssa.gov/RIL/SiView.action?LVL=7&URL=/RIL/bso",
            UseShellExecute = true
        });
    }

    /// <summary>
    ///     Puts the form into modify mode.
    /// </summary>
    [RelayCommand]
    private Task ModifyRecordAsync()
    {
        // Only the State text changes here; a completed task is returned so the method fits the
        // async command pattern.
        State = "Modify";
        return Task.CompletedTask;
    }

    /// <summary>
    ///     Prints the selected form.
    /// </summary>
    /// <param name="param">The selected item from the form list.</param>
    /// <param name="token">The cancellation token.</param>
    /// <returns>void</returns>
    [RelayCommand]
    private async Task PrintSelectedW2FormAsync(object param, CancellationToken token)
    {
        // Employees are checked before the form, so when both are missing only the employee
        // warning appears.
        if (!SelectedEmployees!.Any())
        {
            WpfMessageBox.Show(WpfWindow, @"Please select one or more employees to include in the form to print.",
                "No Employees Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (param == null)
        {
            WpfMessageBox.Show(WpfWindow, @"Please select a form to print.", "No form selected to print",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // An unrecognised form name leaves this null, and then nothing is shown or saved.
        SynchronizedObservableCollection<PdfForm>? formCollection = null;
        var formbuilder = new W2FormBuilder();
        // Every form receives this W3 record, but it is filled only in the W3 case; the other
        // forms get a new, unfilled instance.
        var w3Data = new W3Record();
        var viewerDisplayName = string.Empty;
        var isStoreInDocManagement = false;

        // Matching uses the text of the selected list item, so the list entries must equal these
        // labels exactly.
        switch (param.ToString())
        {
            case "W2 Copy A":
                viewerDisplayName = @"W2CopyA.pdf";
                formCollection = formbuilder.CreateW2Pdf(SelectedW2YearToCalculate, PdfFormType.Fw2CopyA,
                    SelectedEmployees!,
                    w3Data);
                break;
            case "W2 4UP Without Instructions":
                viewerDisplayName = @"W24UPWithoutInstructions.pdf";
                formCollection = formbuilder.CreateW2Pdf(SelectedW2YearToCalculate, PdfFormType.Fw24Up,
                    SelectedEmployees!, w3Data);
                break;
            case "W2 4UP With Instructions":
                viewerDisplayName = @"W24UPWithInstructions.pdf";
                formCollection = formbuilder.CreateW2Pdf(SelectedW2YearToCalculate, PdfFormType.Fw24UpIns,
                    SelectedEmployees!, w3Data);
                break;

            case "W3":
                viewerDisplayName = @"W3.pdf";
                // The W3 totals are calculated from the same selected employees before the W3 page
                // is built.
                w3Data = await CalculateW3RecordAsync(SelectedEmployees!);
                formCollection = formbuilder.CreateW2Pdf(SelectedW2YearToCalculate, PdfFormType.Fw3, SelectedEmployees!,
                    w3Data);
                break;
            case "W2 Copy 1":
                viewerDisplayName = @"W2Copy1.pdf";
                formCollection = formbuilder.CreateW2Pdf(SelectedW2YearToCalculate, PdfFormType.Fw2Copy1,
                    SelectedEmployees!,
                    w3Data);
                break;
            // The document-management output uses the 4UP-with-instructions layout plus an extra
            // true flag, and no viewer name is set because nothing is displayed.
            case "W2 For Document Management":
                formCollection = formbuilder.CreateW2Pdf(SelectedW2YearToCalculate,
                    PdfFormType.Fw24UpIns, SelectedEmployees!,
                    w3Data, true);
                isStoreInDocManagement = true;
                break;
        }

        if (formCollection != null)
        {
            if (isStoreInDocManagement)
            {
                // The pages are stored instead of opened in the viewer.
                await SaveW2ToDocumentManagement(formCollection);
            }
            else
            {
                // All pages are merged into one PDF, and viewerDisplayName becomes the name shown
                // in the viewer.
                var viewer = new StartCogPdfViewer(
                    PdfFormBuilderBase.MergePdfFiles(formCollection), null, viewerDisplayName);
                viewer.DisplayPdf();
            }
        }
    }

    /// <summary>
    ///     Creates the third party pay w2 form to be sent into document management.
    /// </summary>
    /// <param name="w2Wage">The w2 wage.</param>
    /// <param name="employee">The employee.</param>
    /// <param name="w2EndDate">The w2 end date. </param>
    /// <param name="listedDeductions">The listed deductions.</param>
    private async Task CreateEmployeeW2(TaxEmployee w2Wage, PrFile employee, DateTime w2EndDate,
        List<W2EmployeeDeductionTotals> listedDeductions)
    {
        // If we have tax data and have amounts then populate the information into the table.
        var deductionTotals = _taxData?.DeductionTotals.FirstOrDefault(d => d.EmpNbr == w2Wage.EmpNbr);
        // The lookup above takes the first DeductionTotals row for this EmpNbr, or null if none
        // exists. The row created here is added to W2Records.
        var w2Rec = W2Records.NewRow(true);

        w2Rec.EmpNbr = w2Wage.EmpNbr;
        w2Rec.PRYear = 1;
        // For example, earnings of 50,000 with exempt 2,000, dependent care 1,000 and deferred
        // 3,000 leave 44,000 after the next three lines.
        w2Rec.WagesTipsOther = w2Wage.TotEarnings;
        // A missing totals row for the employee leaves the full earnings and zero withholding.
        w2Rec.WagesTipsOther -= deductionTotals?.Exempt ?? 0;
        w2Rec.WagesTipsOther -= deductionTotals?.DependentCare ?? 0;
        w2Rec.WagesTipsOther -= deductionTotals?.Deferred ?? 0;

        // Social Security and Medicare wages are set only at or above WagesLimit; below it they
        // keep the new row's values. The exempt and dependent-care amounts are then taken off
        // again, so in the example 44,000 becomes 41,000 for both.
        if (w2Rec.WagesTipsOther >= WagesLimit)
        {
            w2Rec.SocSecWages = w2Rec.WagesTipsOther;
            w2Rec.MedicareWages = w2Rec.WagesTipsOther;

            // Remove exempt and dependent care.
            w2Rec.SocSecWages -= deductionTotals?.Exempt ?? 0;
            w2Rec.SocSecWages -= deductionTotals?.DependentCare ?? 0;
            w2Rec.MedicareWages -= deductionTotals?.Exempt ?? 0;
            w2Rec.MedicareWages -= deductionTotals?.DependentCare ?? 0;
        }

        // Withholding amounts are copied straight from the totals row and are zero when there is
        // no row.
        w2Rec.FIT = deductionTotals?.FedWithhold ?? 0;
        w2Rec.SocSecWithheld = deductionTotals?.Fica ?? 0;
        w2Rec.MedicareWithheld = deductionTotals?.Medicare ?? 0;
        w2Rec.Employee = employee;

        // These are the employee's own deduction rows; below they limit only the box 14 list.
        var empdeds = EmployeeDeds.Rows.Where(d => d.EmpNbr == w2Rec.EmpNbr).ToList();

        // CalcMethod 3 deductions feed the states and box 12. Box 14 takes every other method, but
        // only for deduction codes this employee has.
        var listedDeds = listedDeductions.Where(d => d.CalcMethod == 3);
        var listedDedsBox12 = listedDeductions.Where(d => d.CalcMethod == 3).ToList();
        var listedDedsBox14 = listedDeductions.Where(d => d.CalcMethod != 3 && empdeds.Any(w => w.DedCode == d.DedCode))
            .ToList();

        // This check covers all deduction types, not just the employee's. If no type has
        // ItemDefExclude set, box 1 wages become zero.
        if (DeductionTypes.Rows.Where(a => a.ItemDefExclude)
            .Where(a => a.ItemDefExclude).ToList().Count == 0)
            w2Rec.WagesTipsOther = 0;

        if (DeductionTypes.Rows.Where(a => a.ItemDef401KHealth)
            .Where(a => a.ItemDef401KHealth).ToList().Count == 0)
        {
            w2Rec.SocSecWages = 0;
        }

        if (DeductionTypes.Rows.Where(a => a.ItemDef401KTaxor22)
            .Where(a => a.ItemDef401KTaxor22).ToList().Count == 0)
            w2Rec.MedicareWages = 0;

        // States are grouped by StateCode, with a null TotAmount counted as 0. The lazy listedDeds
        // is enumerated here, before Param5Total is added below, so state amounts exclude it.
        w2Rec.States = listedDeds.GroupBy(t => t.StateCode)
            .Select(g => new CodeAmount(g.Key, g.Sum(a => a.TotAmount ?? 0)))
            .ToList();

        // When no state amounts exist, each TaxState deduction type adds a zero entry carrying its
        // W2TaxID and ShortName2.
        if (w2Rec.States.Count == 0)
            foreach (var deductionType in DeductionTypes.Rows.Where(a => a.TaxState).Where(a => a.TaxState)
                         .ToList())
                w2Rec.States.Add(
                    new CodeAmount(deductionType.W2TaxID, 0, 0, deductionType.ShortName2 ?? ""));

        // CalcMethod 4 deductions are local amounts, grouped by StateCode.
        var localDeducs = listedDeductions.Where(d => d.CalcMethod == 4);
        w2Rec.Local = localDeducs.GroupBy(t => t.StateCode)
            .Select(g => new CodeAmount(g.Key, g.Sum(a => a.TotAmount ?? 0)))
            .ToList();

        // The fallback adds one zero local entry per TaxLocal type, named by ShortName2.
        if (w2Rec.Local.Count == 0)
        {
            foreach (var deductionType in DeductionTypes.Rows.Where(a => a.TaxLocal).Where(a => a.TaxLocal)
                         .ToList())
                w2Rec.Local.Add(new CodeAmount(deductionType.ShortName2, 0));
        }

        // This changes the deduction objects themselves, so the box 12 list below, which holds the
        // same objects, sees the raised amounts. If either value is null the result is null, which
        // the later sums count as 0.
        foreach (var deduction in listedDeductions.Where(a => a.CalcMethod == 3))
        {
            deduction.TotAmount += deduction.Param5Total;
        }

        // Deductions that are not CalcMethod 3 and belong to box 14 also get Param5Total added in
        // place.
        var excludedCalcDeducs = listedDeductions.Where(d => d.CalcMethod != 3).ToList();
        foreach (var deduction in excludedCalcDeducs
                     .Where(w => listedDedsBox14.Any(w2 => w2.DedCode == w.DedCode)))
        {
            deduction.TotAmount += deduction.Param5Total;
        }

        // Box 12 is grouped by W2BoxCode, and its amounts now include Param5Total.
        w2Rec.Box12 = listedDedsBox12.GroupBy(d => d.W2BoxCode)
            .Select(g => new CodeAmount(g.Key, g.Sum(a => a.TotAmount ?? 0))).ToList();

        // Box 14 is grouped by W2Box14Code, with the Param5Total already added.
        w2Rec.Box14 = listedDedsBox14.GroupBy(t => t.W2Box14Code)
            .Select(g => new CodeAmount(g.Key, g.Sum(a => a.TotAmount ?? 0))).ToList();
    }

    /// <summary>
    ///     Creates the election worker w2.
    /// </summary>
    /// <param name="w2Wage">The w2 wage.</param>
    /// <param name="employee">The employee.</param>
    /// <param name="listedDeductions">The listed deductions.</param>
    /// <param name="ficaWageBase">The fica wage base.</param>
    private void CreateElectionWorkerW2(TaxEmployee w2Wage, PrFile employee,
        List<W2EmployeeDeductionTotals> listedDeductions, decimal ficaWageBase)
    {
        // This uses the same first-match lookup of the employee's totals row as CreateEmployeeW2.
        var deductionTotals = _taxData?.DeductionTotals.FirstOrDefault(d => d.EmpNbr == w2Wage.EmpNbr);
        // The list is narrowed to rows whose EmpNbr matches ignoring case. Reassigning the
        // parameter leaves the caller's list as it was, though the objects are shared.
        listedDeductions = listedDeductions.Where(d => string.Equals(d.EmpNbr, w2Wage.EmpNbr, StringComparison.OrdinalIgnoreCase)).ToList();

        // If we have tax data and have amounts then populate the information into the table.
        var w2Rec = W2Records.NewRow(true);

        w2Rec.EmpNbr = w2Wage.EmpNbr;
        w2Rec.PRYear = 1;
        w2Rec.WagesTipsOther = w2Wage.TotEarnings;
        w2Rec.WagesTipsOther -= deductionTotals?.Exempt ?? 0;
        w2Rec.WagesTipsOther -= deductionTotals?.DependentCare ?? 0;
        w2Rec.WagesTipsOther -= deductionTotals?.Deferred ?? 0;

        // The threshold here is the ficaWageBase argument rather than WagesLimit; the wage
        // arithmetic is otherwise the same.
        if (w2Rec.WagesTipsOther >= ficaWageBase)
        {
            w2Rec.SocSecWages = w2Rec.WagesTipsOther;
            w2Rec.MedicareWages = w2Rec.WagesTipsOther;
            // Remove exempt and dependent care.
            w2Rec.SocSecWages -= deductionTotals?.Exempt ?? 0;
            w2Rec.SocSecWages -= deductionTotals?.DependentCare ?? 0;
            w2Rec.MedicareWages -= deductionTotals?.Exempt ?? 0;
            w2Rec.MedicareWages -= deductionTotals?.DependentCare ?? 0;
        }

        w2Rec.FIT = deductionTotals?.FedWithhold ?? 0;
        w2Rec.SocSecWithheld = deductionTotals?.Fica ?? 0;
        w2Rec.MedicareWithheld = deductionTotals?.Medicare ?? 0;
        w2Rec.Employee = employee;

        var empdeds = EmployeeDeds.Rows.Where(d => d.EmpNbr == w2Rec.EmpNbr).ToList();

        // Here every category, including states and box 12, is limited to deduction codes on the
        // employee's own rows.
        var listedDeds = listedDeductions.Where(d => d.CalcMethod == 3 && empdeds.Any(w => w.DedCode == d.DedCode));
        var listedDedsBox12 = listedDeductions.Where(d => d.CalcMethod == 3 && empdeds.Any(w => w.DedCode == d.DedCode))
            .ToList();
        var listedDedsBox14 = listedDeductions.Where(d => d.CalcMethod != 3 && empdeds.Any(w => w.DedCode == d.DedCode))
            .ToList();

        // These flag checks look only at deduction types the employee has, so box 1 wages are
        // zeroed when none of the employee's types has ItemDefExclude.
        if (DeductionTypes.Rows.Where(a => empdeds.Any(w => w.DedCode == a.DedCode))
            .Where(a => a.ItemDefExclude).ToList().Count == 0)
            w2Rec.WagesTipsOther = 0;

        if (DeductionTypes.Rows.Where(a => empdeds.Any(w => w.DedCode == a.DedCode))
            .Where(a => a.ItemDef401KHealth).ToList().Count == 0)
        {
            w2Rec.SocSecWages = 0;
        }

        if (DeductionTypes.Rows.Where(a => empdeds.Any(w => w.DedCode == a.DedCode))
            .Where(a => a.ItemDef401KTaxor22).ToList().Count == 0)
            w2Rec.MedicareWages = 0;

        w2Rec.States = listedDeds.GroupBy(t => t.StateCode)
            .Select(g => new CodeAmount(g.Key, g.Sum(a => a.TotAmount ?? 0)))
            .ToList();

        // The zero-amount state fallback also comes only from the employee's TaxState types.
        if (w2Rec.States.Count == 0)
            foreach (var deductionType in DeductionTypes.Rows.Where(a => empdeds.Any(w => w.DedCode == a.DedCode))
                         .Where(a => a.TaxState)
                         .ToList())
                w2Rec.States.Add(
                    new CodeAmount(deductionType.W2TaxID, 0, 0, deductionType.ShortName2 ?? ""));

        // Local amounts are likewise limited to the employee's codes and grouped by StateCode.
        var localDeducs = listedDeductions.Where(d => d.CalcMethod == 4 && empdeds.Any(w => w.DedCode == d.DedCode));
        w2Rec.Local = localDeducs.GroupBy(t => t.StateCode)
            .Select(g => new CodeAmount(g.Key, g.Sum(a => a.TotAmount ?? 0)))
            .ToList();

        // The local fallback adds one zero entry per TaxLocal type the employee has.
        if (w2Rec.Local.Count == 0)
        {
            foreach (var deductionType in DeductionTypes.Rows.Where(a => empdeds.Any(w => w.DedCode == a.DedCode))
                         .Where(a => a.TaxLocal)
                         .ToList())
                w2Rec.Local.Add(new CodeAmount(deductionType.ShortName2, 0));
        }

        // Param5Total is added with nulls treated as zero, and only to box 12 deductions; box 14
        // amounts are left as they are.
        foreach (var deduction in listedDedsBox12.Where(a => a.CalcMethod == 3))
        {
            deduction.TotAmount = (deduction.TotAmount ?? 0) + (deduction.Param5Total ?? 0);
        }

        // Box 12 is grouped by W2BoxCode, with the amounts raised above.
        w2Rec.Box12 = listedDedsBox12.GroupBy(d => d.W2BoxCode)
            .Select(g => new CodeAmount(g.Key, g.Sum(a => a.TotAmount ?? 0))).ToList();

        // Box 14 is grouped by W2Box14Code, without Param5Total.
        w2Rec.Box14 = listedDedsBox14.GroupBy(t => t.W2Box14Code)
            .Select(g => new CodeAmount(g.Key, g.Sum(a => a.TotAmount ?? 0))).ToList();
    }
}
