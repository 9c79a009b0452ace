/*
 * Builds a Mission Square contributions text file from payroll deduction history. OnLoadedAsync
 * configures the tables and fills the payroll picker; LoadPayrollDataAsync loads plans, employees
 * and retirement deduction types and re-ticks the codes saved last time. CalculateMSDataAsync
 * saves the ticked codes, reads DedHist for the chosen payroll and builds one ContributionSet per
 * employee per deduction code. CreateMSFileAsync then groups those sets by plan number and writes
 * them out. The two commands share _selectedPayroll and CalculatedMsRecordList, so a calculation
 * must run before a file can carry any plan records.
 */
using System.ComponentModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.UI.Xaml.Grid;
using WahooORM;
using PayrollInfo = Galteza.Data.Tables.PayrollInfo;
using System.IO;

namespace WelraBex.Modules.Payroll;

public partial class MissionSquareExportViewModel() : GaltezaBaseViewModel
{
    /// <summary>
    /// Stays null when the parameterless primary constructor is used, which is why every use goes
    /// through ?.
    /// </summary>
    private readonly ILogger<MissionSquareExportViewModel>? _logger;
    /// <summary>
    /// Set only by CalculateMSDataAsync; CreateMSFileAsync reads it for the file name and each
    /// plan's payroll date.
    /// </summary>
    private PayrollInfo? _selectedPayroll;

    public MissionSquareExportViewModel(ILogger<MissionSquareExportViewModel> logger) : this()
    {
        this._logger = logger;
    }

    /// <summary>
    /// Lookup tables filled by LoadPayrollDataAsync and searched during calculation and file
    /// creation.
    /// </summary>
    private WahooTable<PrFile> _employeeTable = new();
    public WahooTable<DedTypes> DeductionsTable { get; set; } = new();
    private WahooTable<GLTrans> _payrollEarningsTable = new();
    private WahooTable<MissionSquarePlan> _missionPlansTable = new();
    /// <summary>
    /// Holds the DedHist rows returned by the query in CalculateMSDataAsync for the chosen payroll
    /// and deduction codes.
    /// </summary>
    private WahooTable<DedHist> _deductionHistoryPostTaxTable = new();
    private WahooTable<PayrollInfo> _payrollListTable = new();
    private WahooTable<PrDeds> _employeeDeductionListTable = new();

    /// <summary>
    /// Changing the id also raises a change notice for SelectedPayrollName, so the displayed
    /// description follows the selection.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SelectedPayrollName))]
    private int _selectedPayrollId;

    [ObservableProperty] private SynchronizedObservableCollection<PayrollInfo>? _payrollInfoList;

    /// <summary>
    /// Falls back to an empty string when the list is not loaded yet or no payroll has the selected
    /// id.
    /// </summary>
    public string SelectedPayrollName => PayrollInfoList?.FirstOrDefault(pr => pr.PayrollID == SelectedPayrollId)?.Description ?? "";

    [ObservableProperty]
    private SynchronizedObservableCollection<ContributionSet>? _calculatedMsRecordList;

    [RelayCommand]
    private async Task CreateMSFileAsync()
    {
        // The suggested name is "MS", the pay date as eight digits (month, day, year), then "RC";
        // with no payroll calculated yet the null date adds nothing and the name is "MSRC".
        var saveFile = new SaveFileDialog
        {
            FileName = "MS" + _selectedPayroll?.PayDate.ToString("MMddyyyy") + "RC",
            DefaultExt = ".txt",
            Filter = "Text document (.txt)|*.txt",
            ClientGuid = FileDialogGuids.MissionSquare
        };

        bool? result = saveFile.ShowDialog();

        if (result == true)
        {
            this.ShowBusy("Saving the Mission Square Contributions File");
            // Yields once so the busy message can appear before the file work starts.
            await Task.Delay(1);

            // File.CreateText replaces any existing file with the chosen name.
            await using var sr = File.CreateText(saveFile.FileName);

            // Contributions whose plan was not found carry plan number 0 and so fall into one
            // group together.
            var plans = CalculatedMsRecordList?.GroupBy(gb => gb.IcmarcPlanNumber);
            if (plans != null && _selectedPayroll != null)
            {
                foreach (var plan in plans)
                {
                    var planRecord = new PlanRecordSet();
                    var missionPlan = _missionPlansTable.Rows.FirstOrDefault(fd => fd.PlanNumber == plan.Key);

                    planRecord.PayrollDate = _selectedPayroll.PayDate;
                    planRecord.IcmarcPlanNumber = plan.Key;
                    planRecord.PlanName = missionPlan?.PlanName;
                    // The employer id from settings goes through FixSsn and then Convert.ToInt32,
                    // which throws if the result is not a number that fits in an int.
                    planRecord.IrsNumber = Convert.ToInt32(Galteza.Data.CustomData.NumberFormatExtensions.FixSsn(Galteza.Data.AppSettings.OrgEmployerIdNumber));
                    // Remittance is the plan's summed contributions; for example, 100.00 and 50.25
                    // give 150.25.
                    planRecord.TotalRemittance = plan.Sum(sm => sm.ContributionAmount);

                    // Each plan gets two header lines, followed by two lines for each of its
                    // contributions.
                    await sr.WriteLineAsync(planRecord.ToLine1());
                    await sr.WriteLineAsync(planRecord.ToLine2());

                    foreach (var item in plan)
                    {
                        // Loan repayments ("L") use the loan line layouts; every other type uses
                        // the standard contribution layout.
                        if (item.ContributionType == "L")
                        {
                            await sr.WriteLineAsync(item.ToLoanLine1());
                            await sr.WriteLineAsync(item.ToLoanLine2());
                        }
                        else
                        {
                            await sr.WriteLineAsync(item.ToLine1());
                            await sr.WriteLineAsync(item.ToLine2());
                        }
                    }
                }
            }

            sr.Close();

            this.HideBusy(false);

            // The success message appears even when nothing was calculated and the file holds no
            // lines.
            _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow, "Successfully created the Mission Square file.",
                "File created successfully", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    [RelayCommand]
    private async Task CalculateMSDataAsync()
    {
        try
        {
            // A fresh list replaces the previous results before any new rows are added.
            CalculatedMsRecordList = new();
            this.ShowBusy("Creating the Mission Square Contributions");
            (WpfWindow as MissionSquareExportWindow)?.sfGrid.ClearFilters();

            // The comma-joined codes are stored under MissionSquare/DeductionList, and
            // LoadPayrollDataAsync reads them back to re-tick the same codes.
            var strDeds = string.Join(",", DeductionsTable.Rows.Where(d => d.IsSelectedForCalc).Select(t => t.DedCode));
            var conn = await StaticData.CreateWahooConnection();
            await NamedPairController.SetValue("MissionSquare", "DeductionList", strDeds, conn);

            // Builds a SQL IN list with single quotes doubled; codes A and B'X become ('A',
            // 'B''X').
            var item = string.Concat("('", string.Join("', '", DeductionsTable.Rows.Where(d => d.IsSelectedForCalc).Select(t => t.DedCode?.Replace("'", "''"))), "')");
            _selectedPayroll = PayrollInfoList?.FirstOrDefault(fd => fd.PayrollID == SelectedPayrollId);

            var sqlPayHist = $@"select * from {TableNames.DedHist} where PayrollID={SelectedPayrollId} and DedCode in {item}";
            await _deductionHistoryPostTaxTable.PrepareWahooQueryAndReadResults(sqlPayHist);

            // Grouping first by employee and then by code gives one contribution per employee per
            // deduction code, with that code's amounts summed.
            foreach (var employeeDeductions in _deductionHistoryPostTaxTable.Rows.GroupBy(gb => gb.EmpNbr))
            {
                // Employee numbers match case-insensitively; if no employee matches, the name is
                // null and the SSN text is null.
                var employee = _employeeTable.Rows.FirstOrDefault(fd => string.Equals(fd.EmpNbr, employeeDeductions.Key, StringComparison.OrdinalIgnoreCase));

                foreach (var code in employeeDeductions.GroupBy(gb => gb.DedCode))
                {
                    var ded = DeductionsTable.Rows.FirstOrDefault(fd => string.Equals(fd.DedCode, code.Key, StringComparison.OrdinalIgnoreCase));
                    // Codes missing from DeductionsTable, or with no plan id or a zero plan id,
                    // produce no record.
                    if (ded != null && ded.MissionSquarePlanId.GetValueOrDefault() is var dedPlanId and not 0)
                    {
                        var plan = _missionPlansTable.Rows.FirstOrDefault(fd => fd.PlanNumber == dedPlanId);
                        // The source code is the first two characters of the contribution type; a
                        // type shorter than two characters throws, and the catch below handles it.
                        var contribSet = new ContributionSet
                        {
                            ContributionAmount = code.Sum(sm => sm.Amount) ?? decimal.Zero,
                            ParticipantName = employee?.LastFirstFullName,
                            FundId = plan?.FundId,
                            LocationId = plan?.LocationId,
                            IcmarcPlanNumber = plan?.PlanNumber ?? 0,
                            SourceCodeForContributionType = ded?.MissionSquareContributionType?[..2],
                            ContributionType = "C"
                        };

                        // A loan deduction is written as type "L", with loan number 0 and a blank
                        // payoff indicator.
                        if (ded?.MissionSquareLoanFlag == true)
                        {
                            contribSet.ContributionType = "L";
                            contribSet.LoanNumber = 0;
                            contribSet.LoanPayoffIndicator = string.Empty;
                        }

                        var ssnDigits = employee?.SSN?.Replace("-", string.Empty);
                        // Dashes are removed before the conversion; a null SSN converts to 0,
                        // while any other non-numeric text throws and ends the calculation.
                        contribSet.ParticipantSsn = Convert.ToInt32(ssnDigits);
                        contribSet.DedCode = ded?.DedCode;
                        CalculatedMsRecordList.Add(contribSet);
                    }
                }
            }

            this.HideBusy(false);
        }
        catch (Exception ex)
        {
            // Records added before the failure remain in CalculatedMsRecordList.
            this.HideBusy(false);
            _logger?.LogError(ex, "There was an issue with calculating the data.");
            _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow, "There was an issue with calculating the data.",
                "Calculation Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    public class MonthType
    {
        public string Name { get; set; }

        public int Number { get; set; }

        public MonthType(string monthName, int monthNumber)
        {
            Name = monthName;
            Number = monthNumber;
        }
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            // The busy indicator is hidden in the finally block, whether loading succeeds or
            // fails.
            ShowBusy("Loading data");
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.MissionSquare);

            // Every table is configured here before any query runs against it, including the
            // queries in the commands.
            WahooTableConfiguration(_employeeTable);
            WahooTableConfiguration(DeductionsTable);
            WahooTableConfiguration(_payrollListTable);
            WahooTableConfiguration(_payrollEarningsTable);
            WahooTableConfiguration(_missionPlansTable);
            WahooTableConfiguration(_deductionHistoryPostTaxTable);
            WahooTableConfiguration(_employeeDeductionListTable);

            // Lists only payrolls that have deduction history, with the newest PayrollID first.
            const string selectSql = @"SELECT PayrollID, PayDate, Description, HighEarningsEffDate, LowEarningsEffDate FROM PayrollInfo WHERE PayrollID IN (SELECT DISTINCT PayrollID FROM DedHist) ORDER BY PayrollID DESC";

            // Notifications are off during the bulk read and switched back on right after it.
            _payrollListTable.Rows.SuppressChangeNotifications = true;
            await _payrollListTable.PrepareWahooQueryAndReadResults(selectSql);
            _payrollListTable.Rows.SuppressChangeNotifications = false;

            // With no matching payrolls, PayrollInfoList stays null and SelectedPayrollName stays
            // empty.
            if (_payrollListTable.Rows.Count > 0)
            {
                PayrollInfoList = _payrollListTable.Rows;
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Mission Square.");
            _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow, "Unable to load Mission Square.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
        finally
        {
            HideBusy();
        }
    }

    [RelayCommand]
    private async Task LoadPayrollDataAsync()
    {
        ShowBusy("Loading Employee Data");
        var grid = WpfWindow as MissionSquareExportWindow;
        // Clears the deduction grid's filters before its rows are reloaded.
        grid?.dedcodegrid.ClearFilters();
        _employeeTable.Rows.SuppressChangeNotifications = true;
        _employeeDeductionListTable.Rows.SuppressChangeNotifications = true;
        DeductionsTable.Rows.SuppressChangeNotifications = true;
        _missionPlansTable.Rows.SuppressChangeNotifications = true;

        await _missionPlansTable.PrepareWahooQueryAndReadResults("select * from MissionSquarePlan");
        await _employeeTable.PrepareWahooQueryAndReadResults("select * from PrFile");
        // Only deduction types with RetirementPlan=2 are offered for Mission Square.
        await DeductionsTable.PrepareWahooQueryAndReadResults("select * from DedTypes where RetirementPlan=2 order by DedCode");

        foreach (var item in DeductionsTable.Rows)
        {
            // A null loan flag becomes false, so the calculation's "== true" test and the grid see
            // a definite value.
            if (item.MissionSquareLoanFlag == null)
            {
                item.MissionSquareLoanFlag = false;
            }

            // Every row is marked Modified, whether or not its flag was changed.
            item.WahooModified = WahooRecordStatus.Modified;
        }

        DeductionsTable.Rows.SuppressChangeNotifications = false;

        _employeeTable.Rows.SuppressChangeNotifications = false;
        _employeeDeductionListTable.Rows.SuppressChangeNotifications = false;

        var conn = await StaticData.CreateWahooConnection();

        string? deductionList = await NamedPairController.GetValue<string>("MissionSquare", "DeductionList", conn);

        // With nothing saved yet, the method returns early with every code left unticked, hiding
        // the busy indicator on this path too.
        if (deductionList == null)
        {
            HideBusy();
            return;
        }

        var items = deductionList.Split(',');
        foreach (var item in items)
        {
            // Saved codes are matched case-sensitively, and a saved code that no longer exists is
            // ignored.
            var ded = DeductionsTable.Rows.FirstOrDefault(ded => ded.DedCode.Equals(item));
            if (ded != null) ded.IsSelectedForCalc = true;
        }

        HideBusy();
    }
}
