#nullable enable

using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Common.Pdf;
using WahooORM;
using Microsoft.Extensions.Logging;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.Payroll;

public partial class QuarterlyTaxFormsViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Returns whether any hard error was found plus the message text. Rows whose employee number
    /// is not in _employees are skipped silently, and election workers only get a warning with no
    /// withholding checks.
    /// </summary>
    private (bool hasErrors, string errors) VerifyThirdPartyPay(WahooTable<PRThirdPartyPay> qtrThirdPartyPayTable)
    {
        string warnings = string.Empty;
        string errors = string.Empty;
        bool hasErrors = false;

        foreach (PRThirdPartyPay trdpay in qtrThirdPartyPayTable.Rows)
        {
            PrFile? emp = _employees.Rows.FirstOrDefault(fd => fd.EmpNbr == trdpay.EmpNbr);
            if (emp is null)
            {
                continue;
            }
            if (emp.ElectionWorkerFlag is true)
            {
                warnings += $"{Environment.NewLine}Warning: Employee {trdpay.EmpNbr} on {trdpay.EffDate.Date:MM/dd/yyyy} is marked as an election worker.";
                continue;
            }

            // A missing amount counts as zero. It is still checked, so any withholding on it
            // pushes the net below zero and produces an error.
            decimal trdPayAmount = trdpay.PayAmount ?? 0m;
            if (trdPayAmount == 0)
            {
                warnings += $"{Environment.NewLine}Warning: Employee {trdpay.EmpNbr} on {trdpay.EffDate.Date:MM/dd/yyyy} has no wages posted.";
            }
            decimal grossEarnings = trdPayAmount;

            if (trdpay.FicaExempt != true)
            {
                // Expected amounts are rounded half away from zero to cents. A 1,000.00 payment at
                // a 0.0145 medicare rate gives 14.50, and a payment of 1,234.57 gives 17.901265,
                // which rounds to 17.90.
                decimal expectedMedicare = (trdPayAmount * _qtrMedRate).Round(2, MidpointRounding.AwayFromZero);
                decimal expectedFica = (trdPayAmount * _qtrFicaEmployeeRate).Round(2, MidpointRounding.AwayFromZero);
                
                // Without a FICA deduction on the employee the withholding is not checked against
                // the rate and is not subtracted from the net amount. A nonzero amount only raises
                // a warning.
                if (emp.PrDedsList?.Rows.FirstOrDefault(f => f.Deduction.IsEquivalentTo(FicaDedCode)) is null)
                {
                    if (trdpay.FICAWH.GetValueOrDefault() != decimal.Zero)
                    {
                        warnings += $"{Environment.NewLine}Warning: Employee {trdpay.EmpNbr} on {trdpay.EffDate.Date:MM/dd/yyyy} Fica should be zero because employee has no FICA Deduction.";
                    }
                }
                else
                {
                    grossEarnings -= trdpay.FICAWH.GetValueOrDefault();
                    // A difference of up to five cents is accepted so rounding on the source side
                    // doesn't raise a warning. A recorded 14.55 against an expected 14.50 passes,
                    // 14.56 does not.
                    if (Math.Abs(expectedFica - trdpay.FICAWH.GetValueOrDefault()) > .05m)
                    {
                        warnings += $"{Environment.NewLine}Warning: Employee {trdpay.EmpNbr} on {trdpay.EffDate.Date:MM/dd/yyyy} Fica should be {expectedFica:C2} but was {trdpay.FICAWH.GetValueOrDefault():C2}";
                    }
                }

                if (emp.PrDedsList?.Rows.FirstOrDefault(f => f.Deduction.IsEquivalentTo(MedicareDedCode)) is null)
                {
                    if (trdpay.MedWH.GetValueOrDefault() != decimal.Zero)
                    {
                        warnings += $"{Environment.NewLine}Warning: Employee {trdpay.EmpNbr} on {trdpay.EffDate.Date:MM/dd/yyyy} Medicare should be zero because employee has no Medicare Deduction.";
                    }
                }
                else
                {
                    grossEarnings -= trdpay.MedWH.GetValueOrDefault();
                    
                    if (Math.Abs(expectedMedicare - trdpay.MedWH.GetValueOrDefault()) > .05m)
                    {
                        warnings += $"{Environment.NewLine}Warning: Employee {trdpay.EmpNbr} on {trdpay.EffDate.Date:MM/dd/yyyy} Medicare should be {expectedMedicare:C2} but was {trdpay.MedWH.GetValueOrDefault():C2}";
                    }
                }
            }
            else
            {
                // For a FICA-exempt payment any social security or medicare withholding is an
                // error rather than a warning, and it blocks the result through hasErrors.
                if (trdpay.FICAWH.GetValueOrDefault() != decimal.Zero)
                {
                    hasErrors = true;
                    errors += $"{Environment.NewLine}Error: Employee {trdpay.EmpNbr} on {trdpay.EffDate.Date:MM/dd/yyyy} Fica should be Zero but was {trdpay.FICAWH.GetValueOrDefault():C2}.";
                }

                if (trdpay.MedWH.GetValueOrDefault() != decimal.Zero)
                {
                    hasErrors = true;
                    errors += $"{Environment.NewLine}Error: Employee {trdpay.EmpNbr} on {trdpay.EffDate.Date:MM/dd/yyyy} Medicare should be Zero but was {trdpay.MedWH.GetValueOrDefault():C2}.";
                }
            }

            grossEarnings -= trdpay.StateWH.GetValueOrDefault();
            grossEarnings -= trdpay.FedWH.GetValueOrDefault();
            grossEarnings -= trdpay.CityWH.GetValueOrDefault();

            // The net check runs on every non-election-worker row, exempt or not. FICA and
            // medicare are subtracted only when the matching deduction exists, while state,
            // federal and city withholding are always subtracted.
            if (grossEarnings < 0)
            {
                hasErrors = true;
                errors += $"{Environment.NewLine}Error: Employee {trdpay.EmpNbr} on {trdpay.EffDate.Date:MM/dd/yyyy} did not have enough earnings to cover all the withholdings. Net amount = {grossEarnings:C2}.";
            }
        }

        if (hasErrors)
        {
            // Once any error exists, the returned text is the error list alone and the collected
            // warnings are dropped, so a caller sees warnings only when there are no errors.
            warnings = errors;
        }

        return (hasErrors, warnings);
    }

    private async Task SetDefaultIrsPaymentsAsync(QuarterlyTax curItem, QuarterlyTaxYearAndQuarter selectedQtr)
    {
        (DateTime quarterStartDate, DateTime quarterEndDate) = PdfFormBuilderBase.GetQuarterDateRange(selectedQtr.PrQuarter.GetValueOrDefault(), selectedQtr.PrYear.GetValueOrDefault());
        PrTaxData qtrTaxData = new PrTaxData();
        await qtrTaxData.LoadTaxData(WahooConnection, quarterStartDate, quarterEndDate);
        List<string> ficaMatchEmployees = await GetFicaMatchEmployees();
        
        // Get the default payment amounts to pay this QTR
        curItem.IrsDepositsList = CreateDepositsByDay(qtrTaxData, ficaMatchEmployees);
        // A negative prior-quarter balance that is not being refunded is carried in as a deposit
        // dated on the first day of this quarter. A balance of -250.00 becomes a 250.00 deposit at
        // index 0, ahead of the daily deposits.
        if (PrevQtrRecord is not null && PrevQtrRecord.SendRefund is false && PrevQtrRecord.Balance < 0)
        {
            curItem.IrsDepositsList.Insert(0, new DatedAmount
            {
                DaDate = quarterStartDate,
                DaAmount = PrevQtrRecord.Balance * -1,
                Description = "Overpayment from previous quarter"
            });
        }
    }
    
    // Left out of the build: another copy of the window's load and close: the built overrides in QuarterlyTaxFormsViewModel.LoadAndClose.cs load the quarters, employees and deductions; this one calls GetFilledQtyYearTableAsync, PreparingOnClosing and ClosingCancelCheck, which exist nowhere in this program.
#if REPEATED_COPY
    public override async Task OnLoadedAsync(object? passed)
    {
        QtrYearList = await GetFilledQtyYearTableAsync(CurrentFiscalYear);
    }

    public override async Task<bool> OnClosingAsync()
    {
        // Returns false without the cancel check when PreparingOnClosing is false, and otherwise
        // lets ClosingCancelCheck decide. CurrentItem is assumed non-null here.
        if(PreparingOnClosing is false)
        {
            return false;
        }
        return await ClosingCancelCheck(CurrentItem!);
    }
#endif

    // Printed forms
    private async Task PrintAsync(int selected)
    {
        // Can't do anything if no quarter was selected
        if (SelectedQtrYearToCalculate is null)
        {
            return;
        }

        // Quarterly record should exist as well
        if (CurrentItem is null)
        {
            return;
        }
        
        // A quarter whose employer id still equals the uncalculated marker has no computed
        // figures, so printing stops here. The comparison ignores case.
        if (CurrentItem.EmployerId.Equals(UncalcedEmployerId, StringComparison.OrdinalIgnoreCase))
        {
            WpfMessageBox.Show(WpfWindow!, "Please calculate quarterly taxes before printing the quarterly tax forms.", "Quarterly Taxes Not Calculated", MessageBoxButton.OK, 
                MessageBoxImage.Warning);
            return;
        }
        
        try
        {
            // The same year and quarter are passed under several key names because different
            // report definitions read different parameter names. Both rates come from the loaded
            // quarter.
            string formScreenKeys = $"@vYear={SelectedQtrYearToCalculate.PrYear!}|" +
                                    $"vYear={SelectedQtrYearToCalculate.PrYear!}|" +
                                    $"taxyear={SelectedQtrYearToCalculate.PrYear!}|" +
                                    $"prtaxqtr={SelectedQtrYearToCalculate.PrQuarter!}|" +
                                    $"prtaxyear={SelectedQtrYearToCalculate.PrYear!}|" +
                                    $"p_PRTaxQtr={SelectedQtrYearToCalculate.PrQuarter!}|" +
                                    $"p_PRTaxYear={SelectedQtrYearToCalculate.PrYear!}|" +
                                    $"ficapct={_qtrFicaEmployeeRate}|" +
                                    $"MESCMax=9500|" +
                                    $"v_MESCMax=9500|" +
                                    $"UIAEmployersNbr={UiaEmployerNumber}|" +
                                    $"medpct={_qtrMedRate}";

            // Get the report and load it
            switch (selected)
            {
                // Selections 1 and 2 both print the federal form and differ only in the flag
                // passed to Print941Async. Selections 3 to 5 load stored reports by id. Any other
                // value does nothing.
                case 1:
                    await Print941Async(CurrentItem, false);
                    break;
                case 2:
                    await Print941Async(CurrentItem, true);
                    break;
                case 3:
                    ReportLoader.LoadReportAutomatically(304, WpfWindow!, formScreenKeys);
                    break;
                case 4:
                    ReportLoader.LoadReportAutomatically(347, WpfWindow!, formScreenKeys);
                    break;
                case 5:
                    ReportLoader.LoadReportAutomatically(346, WpfWindow!, formScreenKeys);
                    break;
                default:
                    return;
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, message: "There was an issue creating the selected form to print.");
            WpfMessageBox.Show(WpfWindow!, "There was an issue creating the selected form to print. Please try again.", "Form Creation Error", 
                icon: MessageBoxImage.Error, exception: ex);
        }
    }
    
    /// <summary>
    // Left out of the build: repeats of properties QuarterlyTaxFormsViewModel.cs declares (built there, with their starting values).
#if REPEATED_COPY
    /// CanUncalculate is re-raised on every change of the current record so bindings to it refresh.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanUncalculate))]
    private QuarterlyTax? _currentItem;

    [ObservableProperty] 
    [NotNull] 
    private ObservableCollection<StateQuarterlyTaxReport>? _stateTaxReportList;

    [ObservableProperty] 
    [NotNull] 
    private WahooTable<QuarterlyTax>? _quarterlyTaxTable;
    
    [ObservableProperty] 
    private WahooTable<QuarterlyTaxYearAndQuarter>? _qtrYearList;

    [ObservableProperty] 
    private QuarterlyTaxYearAndQuarter? _selectedQtrYearToCalculate;

    [ObservableProperty] 
    private string? _mi1028Path;
    
    [ObservableProperty]
    private string? _uiaEmployerNumber;

    [ObservableProperty] 
    private int _selectedFedForm;

    [ObservableProperty] 
    private int _selectedStateForm;

    [ObservableProperty] 
    private string? _selectedState;

    /// <summary>
#endif

    /// Only Michigan has a state wage report and e-file option. Every other value, including null,
    /// empties the list and turns e-file off, so StateTaxReportList must be set before
    /// SelectedState changes.
    /// </summary>
    partial void OnSelectedStateChanged(string? value)
    {
        if (string.Equals(value, @"MI", StringComparison.OrdinalIgnoreCase))
        {
            StateTaxReportList!.Clear();
            // Id 5 is the selection number PrintAsync maps to report 346.
            StateTaxReportList.Add(new StateQuarterlyTaxReport(5, "Michigan MIUI Wage Detail Report"));
            HasEfile = true;
        }
        else
        {
            StateTaxReportList!.Clear();
            HasEfile = false;
        }
    }
    // Left out of the build: repeats of properties QuarterlyTaxFormsViewModel.cs declares, and hand-written repeats of the commands [RelayCommand] generates on the methods they name.
#if REPEATED_COPY
    [ObservableProperty] 
    private bool _hasEfile;
    
    [ObservableProperty]
    private QuarterlyTax? _prevQtrRecord;

    [ObservableProperty]
    private string? _prevQtrCarryOver;
    
    [ObservableProperty]
    private string? _employeeTypesToExclude;

    private IAsyncRelayCommand? _printFedFormCommand;
    private IAsyncRelayCommand? _printStateFormCommand;
    private IRelayCommand<SfDataGrid>? _addIrsPaymentCommand;
    private IRelayCommand<object>? _deleteIrsPaymentCommand;
    private IAsyncRelayCommand? _resetIrsPaymentsCommand;
    private IAsyncRelayCommand? _enterPaymentsCommand;
    private IAsyncRelayCommand? _createEfileCommand;
    private IAsyncRelayCommand? _uncalculate941Command;
    
    /// <summary>
    /// Commands are created lazily on first access and the same instance is reused afterwards.
    /// </summary>
    public IAsyncRelayCommand PrintFedFormCommand => _printFedFormCommand ??= new AsyncRelayCommand(PrintFedFormAsync);
    
    public IAsyncRelayCommand PrintStateFormCommand => _printStateFormCommand ??= new AsyncRelayCommand(PrintStateFormAsync);

    public IRelayCommand<SfDataGrid> AddIrsPaymentCommand => _addIrsPaymentCommand ??= new RelayCommand<SfDataGrid>(AddIrsPayment);

    public IRelayCommand<object> DeleteIrsPaymentCommand => _deleteIrsPaymentCommand ??= new RelayCommand<object>(DeleteIrsPayment);
    
    public IAsyncRelayCommand ResetIrsPaymentsCommand => _resetIrsPaymentsCommand ??= new AsyncRelayCommand(ResetIrsPaymentsAsync);
    
    public IAsyncRelayCommand EnterPaymentsCommand => _enterPaymentsCommand ??= new AsyncRelayCommand(EnterPaymentsAsync);

    public IAsyncRelayCommand CreateEfileCommand => _createEfileCommand ??= new AsyncRelayCommand(CreateEfileAsync);

    public IAsyncRelayCommand Uncalculate941Command => _uncalculate941Command ??= new AsyncRelayCommand(Uncalculate941);
#endif

}
