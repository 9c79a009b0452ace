/*
 * Backs a healthcare tax reporting screen: on load it reads the healthcare plans and every
 * employee whose Type is not 'Z', then reads each employee's dependents and monthly IRS health
 * rows, creating twelve monthly rows (Jan to Dec) when none exist. Choosing an employee clears
 * three bulk-edit fields, and setting any of them copies the value onto every monthly row of that
 * employee. Plans are edited in a child dialog that binds to this same view model; a cancelled
 * dialog discards newly added plans. SaveAllChangesAsync checks dependents and writes dependents,
 * monthly rows and employees under one transaction. Report and e-file windows share this view
 * model, with IsEfile set before either opens.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.Data.Extensions;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Tables;
using Syncfusion.SfGrid.WPF;
using Syncfusion.Windows.Controls.Input;
using Syncfusion.Windows.Shared;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using WahooORM;

namespace WelraBex.Modules.HumanResources;

public partial class HealthcareTaxReportingViewModel : GaltezaBaseViewModel
{
#region Constructor/Dependencies

    // Dependencies
    private readonly ILogger<HealthcareTaxReportingViewModel>? _logger;

    // Constructor
    public HealthcareTaxReportingViewModel(
            ILogger<HealthcareTaxReportingViewModel>? logger
        )
        : this()
    {
        // The logger may be null; every log call goes through ?. so the view model still works
        // without one.
        _logger = logger;
    }

    [ObservableProperty]
    private List<PlanStartMonthInfo>? _planMonthList;

    // Properties
    public CogBaseWindow? PlanWindow
    { get; set; }

    /// <summary>
    /// Filled and sorted in OnLoadedAsync; each row then carries its own dependents table, monthly
    /// IRS table and matching plan.
    /// </summary>
    public WahooTable<PrFile> EmployeeList
    { get; } = [];

    /// <summary>
    /// Lookup used by the IrsOfferCode setter and LoadPlanDefaults; when it is null, the setter
    /// writes null onto every monthly row.
    /// </summary>
    public List<AcaOfferCode>? IrsOfferCodes
    { get; set; }

    /// <summary>
    /// Lookup for the SafeHarborCode setter, matched on each definition's OfferCode member.
    /// </summary>
    public List<SafeHarborCodeDefinition>? IrsSafeHarborCodes
    { get; set; }

    /// <summary>
    /// Read once on load, with null IrsOfferCode values replaced by empty strings; the plans dialog
    /// edits these rows directly.
    /// </summary>
    public WahooTable<HealthcarePlans> HealthcarePlanList
    { get; } = [];

    /// <summary>
    /// The plan shown in the plans dialog; when it is null, SavePlanAsync only closes the dialog.
    /// </summary>
    [ObservableProperty]
    private HealthcarePlans? _selectedPlan;

    /// <summary>
    /// Set to false by PrintAndEfile and true by GenerateEfile just before the report window opens
    /// with this view model.
    /// </summary>
    [ObservableProperty]
    private bool _isEfile;

    /// <summary>
    /// Starts from UserCanEdit on load, is turned off while SaveAllChangesAsync runs and back on
    /// when it exits.
    /// </summary>
    [ObservableProperty]
    private bool _isSaveEnabled;

    private PrFile? _selectedEmployee;

    public PrFile? SelectedEmployee
    {
        get => _selectedEmployee;
        set
        {
            // The three resets go through their setters, and each setter returns early on null or
            // 0.00, so switching employees clears the bulk fields without overwriting the new
            // employee's monthly rows.
            SetProperty(ref _selectedEmployee, value);
            IrsOfferCode = null;
            SafeHarborCode = null;
            AllMonthlyShareAmount = 0.00m;
        }
    }
    
    private decimal _allMonthlyShareAmount;
    public decimal AllMonthlyShareAmount
    {
        get => _allMonthlyShareAmount;
        set
        {
            SetProperty(ref _allMonthlyShareAmount, value);
            // 0.00 is the reset value, so setting it only updates the field and leaves every
            // monthly amount unchanged.
            if (value == 0.00m) return;
            if (SelectedEmployee?.EmpIrsHealthInfoList == null) return;

            foreach (IrsHealthDetails d in SelectedEmployee.EmpIrsHealthInfoList.Rows)
            {
                // Every monthly row gets the same amount, e.g. setting 125.50 gives all twelve
                // rows 125.50.
                d.MonthlyShareAmt = value;
            }
        }
    }

    private string? _irsOfferCode;
    
    public string? IrsOfferCode
    {
        get => _irsOfferCode;
        set
        {
            SetProperty(ref _irsOfferCode, value);
            // Clearing the field returns here, so the rows keep whatever offer codes they had.
            if (value == null) return;
            // The match is exact and case-sensitive; a value missing from the list leaves
            // offerCode null, and null is then written to every row.
            AcaOfferCode? offerCode = IrsOfferCodes?.FirstOrDefault(code=>code.OfferCode == value);

            if (SelectedEmployee?.EmpIrsHealthInfoList == null) return;

            foreach (IrsHealthDetails d in SelectedEmployee.EmpIrsHealthInfoList.Rows)
            {
                d.OfferCode = offerCode?.OfferCode;
            }
        }
    }

    private string? _safeHarborCode;
    
    public string? SafeHarborCode
    {
        get => _safeHarborCode;
        set
        {
            SetProperty(ref _safeHarborCode, value);
            if (value == null) return;
            // Same rule as the offer code: an unmatched or null lookup writes null to every
            // monthly row.
            SafeHarborCodeDefinition? safeHarborCode = IrsSafeHarborCodes?.FirstOrDefault(code=>code.OfferCode == value);

            if (SelectedEmployee?.EmpIrsHealthInfoList == null) return;

            foreach (IrsHealthDetails d in SelectedEmployee.EmpIrsHealthInfoList.Rows)
            {
                d.SafeHarborCode = safeHarborCode?.OfferCode;
            }
        }
    }

#endregion

#region Commands

    [RelayCommand]
    private async Task SavePlanAsync()
    {
        // Closing without setting DialogResult makes ShowDialog return false in LoadHealthPlans,
        // which then drops newly added plans.
        if (SelectedPlan == null)
        {
            if (PlanWindow != null)
                PlanWindow.Close();
            return;
        }
        if (string.IsNullOrEmpty(SelectedPlan.PlanName))
        {
            // A blank name keeps the dialog open so the user can fill it in.
            WpfMessageBox.Show(PlanWindow, "You need to specify a plan name", "Need Plan Name");
            return;
        }

        try
        {
            // DialogResult is set to true only after the plan table is written, so LoadHealthPlans
            // keeps added rows only on a successful save.
            await HealthcarePlanList.UpdateAsync();

            if (PlanWindow != null)
            {
                PlanWindow.DialogResult = true;
                PlanWindow.Close();
            }
        }
        catch (Exception error)
        {
            _logger?.LogError(error, "There was an issue with saving the plan.");
            WpfMessageBox.Show(PlanWindow, "There was an issue with saving the plan.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, error);
            // Closing here also leaves DialogResult unset, so the caller treats the failed save
            // like a cancel.
            PlanWindow?.Close();
        }
    }

    [RelayCommand]
    private void NewPlan()
    {
        // A new row is only started when the current plan has a name, so repeated clicks cannot
        // stack unnamed plans.
        if (string.IsNullOrEmpty(SelectedPlan?.PlanName)) return;
        SelectedPlan = HealthcarePlanList.NewRow();
        // Empty string matches the normalisation applied to plans read on load.
        SelectedPlan.IrsOfferCode = string.Empty;
        
        if (PlanWindow is HealthPlansWindow healthPlansWindow)
            healthPlansWindow.PlanNameTextBox.Focus();
    }

    [RelayCommand]
    private async Task DeletePlanAsync()
    {
        if (SelectedPlan == null
            || !await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?")
           )
            return;

        // Selection moves to the row before the deleted one, e.g. deleting row 1 of A,B,C selects
        // A; deleting row 0 is bumped to 1 so the new first row is selected (B, after A is gone).
        int selectedIndex = HealthcarePlanList.Rows.IndexOf(SelectedPlan);

        if (selectedIndex == 0)
        {
            selectedIndex = 1;
        }

        HealthcarePlanList.DeleteRow(SelectedPlan);

        // When the deleted plan was the only row, the list is now empty and no plan stays selected.
        SelectedPlan = HealthcarePlanList.Rows.Count > 0 ? HealthcarePlanList.Rows[selectedIndex - 1] : null;
    }

    [RelayCommand]
    private void LoadHealthPlans()
    {
        // The dialog's DataContext is this view model, so its edits land directly in SelectedPlan
        // and HealthcarePlanList.
        if (GaltezaWindowService.CogLoadWindow<HealthPlansWindow>(WpfWindow, this) is not HealthPlansWindow window) 
            return;
        window.DataContext = this;
        
        // Shown as a centred child dialog that cannot be minimized and does not save its position.
        window.IsChildWindow = true;
        window.ShowMainWindowButton = Visibility.Collapsed;
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        window.SaveWindowPosition = false;
        window.ShowMinimizeButton = false;
        
        // ShowDialog returns false both on Cancel and on any close that did not set DialogResult
        // to true.
        if (window.ShowDialog() == false)
        {
            // If the user clicked on Cancel in the plans screen, remove any newly added plans. Plans already exist
            // will remain as is.
            foreach(HealthcarePlans plan in HealthcarePlanList.Rows)
            {
                if(plan.WahooModified.HasFlag(WahooRecordStatus.Added))
                    HealthcarePlanList.DeleteRow(plan);
            }
        }
    }

    [RelayCommand]
    private void PrintAndEfile()
    {
        // Only OK continues; Cancel or closing the message leaves IsEfile and the windows
        // untouched.
        if (!WpfMessageBox.Show(WpfWindow,
                    "Please make sure to click on Save Changes before running the reports. This will help make sure that the data on the reports is accurate.",
                    "Healthcare Tax Reporting",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Information)
                .Equals(MessageBoxResult.OK)) return;
        
        // IsEfile must be set before the window opens because the window receives this view model.
        IsEfile = false;
        GaltezaWindowService.CogShowWindow<HealthCareReportWindow>(WpfWindow!, this);
    }

    [RelayCommand]
    private void GenerateEfile()
    {
        if (!WpfMessageBox.Show(WpfWindow,
                "Please make sure to click on Save Changes before running the reports. This will help make sure that the data in the e-file is accurate.",
                "Healthcare Tax Reporting",
                MessageBoxButton.OKCancel,
                MessageBoxImage.Information)
            .Equals(MessageBoxResult.OK)) return;
        IsEfile = true;
        GaltezaWindowService.CogShowWindow<HealthCareReportWindow>(WpfWindow!, this);
    }

    [RelayCommand]
    private void Open1094CInfoWindow()
    {
        GaltezaWindowService.CogShowWindow<Healthcare1094CInfoWindow>(WpfWindow!, this);
    }

    [RelayCommand]
    private static void GoToAcaPortal()
    {
        // UseShellExecute makes the operating system open the address in the default browser.
        Process.Start(new ProcessStartInfo
        {
            FileName = "https://la.www4.irs.gov/airp/aca/ui/app/home",
            UseShellExecute = true
        });
    }

    [RelayCommand]
    private void OpenValidationWindow()
    {
        GaltezaWindowService.CogShowWindow<HealthcareValidationWindow>(WpfWindow!, this);
    }

    [RelayCommand]
    private void NewDependentAdded()
    {
        if (SelectedEmployee == null) return;
        // The new row gets the employee number, the key the dependents query filters on when the
        // screen loads.
        Depend? newRow = SelectedEmployee.DependentsList?.NewRow();
        if (newRow != null)
            newRow.EmpNbr = SelectedEmployee.EmpNbr;
        ((HealthcareTaxReportingWindow)WpfWindow).CoveredDependentsGrid.ExpandAndScrollToRecord(newRow);
    }

    [RelayCommand]
    private async Task SaveAllChangesAsync()
    {
        // Save is disabled while the loop runs and re-enabled on every validation exit, on a
        // failed write and at the end. Every table is written under one transaction, so a failed
        // write rolls back the employees already written.
        IsSaveEnabled = false;
        // Begins a transaction; the returned id is passed to every write and to the final commit
        // or rollback.
        int transId = await WahooConnection.TransactionMaintAsync(0, SharedCode.TransactionActionEnum.BeginTrans);
        try
        {
            // Order per employee: check all dependents, write dependents, write monthly rows; the
            // employee table is written once after the loop.
            foreach (PrFile emp in EmployeeList.Rows)
            {
                if (emp.DependentsList != null)
                {
                    foreach (Depend dependent in emp.DependentsList.Rows)
                    {
                        // Validation runs one employee at a time. Employees earlier in the list have
                        // already had their dependents and monthly rows written before a later
                        // employee fails a check; those writes are committed, as their rows now show
                        // them saved.
                        if (string.IsNullOrEmpty(dependent.LastName))
                        {
                            WpfMessageBox.Show(WpfWindow,
                                $"A covered individual for {emp.FullName} is missing a last name. Please enter a last name and try again.",
                                "No Last Name",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                            await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.CommitTrans);
                            IsSaveEnabled = true;
                            return;
                        }

                        if (string.IsNullOrEmpty(dependent.FirstName))
                        {
                            WpfMessageBox.Show(WpfWindow,
                                $"A covered individual for {emp.FullName} is missing a first name. Please enter a first name and try again.",
                                "No First Name",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                            await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.CommitTrans);
                            IsSaveEnabled = true;
                            return;
                        }

                        // A covered individual passes this check with either an SSN or a date of
                        // birth.
                        if (string.IsNullOrEmpty(dependent.SSN) && !dependent.DOB.HasValue)
                        {
                            WpfMessageBox.Show(WpfWindow,
                                $"A covered individual for {emp.FullName} is missing both an SSN and a date of birth. Please enter one of these items and try again.",
                                "Missing Information",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                            await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.CommitTrans);
                            IsSaveEnabled = true;
                            return;
                        }
                    }

                    // Written only after every dependent of this employee has passed all three
                    // checks.
                    await emp.DependentsList.UpdateAsync(transId);
                }

                if (emp.EmpIrsHealthInfoList != null)
                {
                    
                    await emp.EmpIrsHealthInfoList.UpdateAsync(transId);
            }
                
            }

            // Employee rows are written only once every employee's dependents have passed.
            await EmployeeList.UpdateAsync(transId);
            await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.CommitTrans);
        }
        catch (Exception error)
        {
            // Any exception from a write or commit rolls back the whole transaction before Save is
            // re-enabled.
            await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.RollbackTrans);
            IsSaveEnabled = true;
            _logger?.LogError(error, "There was an issue with saving the changes.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with saving the changes.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, error);
            return;
        }
        WpfMessageBox.Show(WpfWindow, "The changes made have been saved successfully.", "Changes saved successfully", MessageBoxButton.OK, MessageBoxImage.Information);
        IsSaveEnabled = true;
    }

    [RelayCommand]
    private void LoadPlanDefaults()
    {
        HealthcarePlans? healthPlan = SelectedEmployee?.EmpHealthcarePlan;
        if (healthPlan == null) return;
        // This lookup ignores case, and the list's own spelling is assigned, so the IrsOfferCode
        // setter's exact match then finds it and copies it to every month.
        AcaOfferCode? offerCode = IrsOfferCodes?.FirstOrDefault(l1 => string.Equals(l1.OfferCode, healthPlan.IrsOfferCode, StringComparison.OrdinalIgnoreCase));

        IrsOfferCode = offerCode?.OfferCode;
        // A null plan share becomes 0.00, which the setter treats as a reset, so the monthly
        // amounts stay unchanged.
        AllMonthlyShareAmount = healthPlan.EmpMonthlyShare.GetValueOrDefault();
    }

    [RelayCommand]
    private async Task DeleteDependent(object param)
    {

        // Nothing is deleted unless a dependent is selected and the user confirms.
        if (SelectedDepend == null
            || !await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected dependent?")
           )
            return;
        // Removes the dependent by its position in the selected employee's list; the deletion is
        // written at the next SaveAllChangesAsync.
        SelectedEmployee?.DependentsList?.DeleteRow(SelectedEmployee.DependentsList.Rows.IndexOf(SelectedDepend));
    }
    
    [ObservableProperty]
    private Depend? _selectedDepend;

#endregion
    
#region Events

    public async override Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            ShowBusy("Please wait while data is being collected");

            // Rights are refreshed first so IsSaveEnabled starts from the current UserCanEdit.
            RefreshUserSecurityRights(MenuId.HealthcareTaxReporting);

            IsSaveEnabled = UserCanEdit;

            // Load the list of plans from the database, we need them to display info in the main employee grid
            WahooTableConfiguration(HealthcarePlanList);
            // Plans are read before employees because each employee's EmpHealthcarePlan is looked
            // up in this list.
            await HealthcarePlanList.PrepareWahooQueryAndReadResults("select * from HealthcarePlans");

            foreach (HealthcarePlans plan in HealthcarePlanList.Rows)
            {
                if (plan.IrsOfferCode == null)
                    plan.IrsOfferCode = string.Empty;
            }
            
            WahooTableConfiguration(EmployeeList);
            // Notifications stay off through the read and sort, then are turned back on.
            EmployeeList.Rows.SuppressChangeNotifications = true;
            await EmployeeList.PrepareWahooQueryAndReadResults("select * from PrFile where Type <> 'Z'");
            EmployeeList.Rows.Sort(st => st, new EmployeeNumberCompare());
            EmployeeList.Rows.SuppressChangeNotifications = false;
            foreach (PrFile emp in EmployeeList.Rows)
            {
                // Single quotes are doubled so the employee number stays a valid SQL string
                // literal in both queries.
                string? quotedEmpNbr = emp.EmpNbr?.Replace("'", "''");

                WahooTable<Depend> dependentsWahooTable = [];
                WahooTableConfiguration(dependentsWahooTable);
                await dependentsWahooTable.PrepareWahooQueryAndReadResults($"select SequenceNbr, FirstName, LastName, SSN, DOB, EmpNbr, CoveredMonths from Depend where EmpNbr = '{quotedEmpNbr}'");
                emp.DependentsList = dependentsWahooTable;

                if (emp.DependentsList.Rows.Count != 0)
                {
                    foreach (Depend navDependItem in emp.DependentsList.Rows)
                    {
                        // Called on each dependent after its CoveredMonths column has been read.
                        navDependItem.SetCoveredMonths();
                    }
                }
                
                // set properties
                WahooTable<IrsHealthDetails> irsReportHealthTable = [];
                WahooTableConfiguration(irsReportHealthTable);
                await irsReportHealthTable.PrepareWahooQueryAndReadResults($"select * from IrsHealthDetails where EmpNbr = '{quotedEmpNbr}'");
                emp.EmpIrsHealthInfoList = irsReportHealthTable;
                // Matched on PlanId; an employee with no matching plan gets null, and
                // LoadPlanDefaults then does nothing.
                emp.EmpHealthcarePlan = HealthcarePlanList.Rows.FirstOrDefault(fd => fd.PlanId == emp.HealthcarePlanId);

                // An employee with no stored monthly rows gets twelve new ones, index 0 to 11
                // mapped to Jan to Dec; they are added rows until SaveAllChangesAsync writes them.
                if (emp.EmpIrsHealthInfoList.Rows.Count == 0)
                {
                    for (int i = 0; i < 12; i++)
                    {
                        IrsHealthDetails row = emp.EmpIrsHealthInfoList.NewRow();
                        row.EmpNbr = emp.EmpNbr;
                        row.MonthCode = GetMonthCodeFromIndex(i);
                    }
                }
            }

            // Goes through the setter, so the bulk-edit fields start cleared for the first
            // employee.
            SelectedEmployee = EmployeeList.Rows.FirstOrDefault();
            HideBusy();
        }
        catch (Exception error)
        {
            HideBusy(true);
            _logger?.LogError(error, "Unable to load Healthcare Tax Reporting.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Healthcare Tax Reporting.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, error);
        }
    }

#endregion

#region Methods

    public void LoadHealthPlanInfo()
    {
        // With no plans in the table, a new row is added and selected so the dialog always has a
        // plan to edit.
        SelectedPlan = HealthcarePlanList.Rows.FirstOrDefault() ?? HealthcarePlanList.NewRow();
    }


    /// <summary>
    /// Takes the integer value of the index of the month being passed and returns a string of the month code
    /// </summary>
    /// <param name="index">This is a 0 based index, the months run from 0-11.</param>
    /// <returns>A string of the month code</returns>
    public static string GetMonthCodeFromIndex(int index)
    {
        // Any index outside 0 to 11 gives an empty string rather than throwing.
        return index switch
        {
            0 => "Jan",
            1 => "Feb",
            2 => "Mar",
            3 => "Apr",
            4 => "May",
            5 => "Jun",
            6 => "Jul",
            7 => "Aug",
            8 => "Sep",
            9 => "Oct",
            10 => "Nov",
            11 => "Dec",
            _ => string.Empty
        };
    }
#endregion
}
