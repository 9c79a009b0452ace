/*
 * Splits each employee's pay for a chosen payroll across the funds (Acct1 accounts) that the pay
 * was posted to, and saves the resulting rows. OnLoadedAsync fills PayrollTable and preselects the
 * newest payroll. CreateFundBreakdownAsync then reads that payroll's per-fund GL totals and its
 * deduction history. For each employee it spreads every deduction, the combined direct-deposit
 * debit and the net pay over the funds through SpreadToFunds. All new rows collect in one table
 * and are saved in a single UpdateAsync before the window closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class FundBreakdownViewModel
    : GaltezaBaseViewModel
{
    /// <summary>
    /// Stays null when the parameterless constructor is used, so every log call goes through ?.
    /// </summary>
    private readonly ILogger<FundBreakdownViewModel>? _logger;

    public FundBreakdownViewModel(ILogger<FundBreakdownViewModel> logger) : this()
    {
        _logger = logger;
    }

    public FundBreakdownViewModel()
    {
    }

    [SuppressMessage("ReSharper", "SuggestBaseTypeForParameter")]
    public WahooTable<PayrollInfo> PayrollTable { get; } = [];
        
    [ObservableProperty]
    private PayrollInfo? _selectedPayroll;

    [RelayCommand]
    private async Task CreateFundBreakdownAsync()
    {
        // A payroll must be selected, because its PayrollID drives every query below.
        if (SelectedPayroll == null)
        {
            WpfMessageBox.Show(WpfWindow, "Please select a payroll to create a fund breakdown for.", "No Payroll Selected", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            return;
        }
            
        var payroll = SelectedPayroll;

        try
        {
            ShowBusy("Creating the fund breakdown for the selected payroll");

            using var prFundBreakdownTable = new WahooTable<PRFundBreakDown>();
            WahooTableConfiguration(prFundBreakdownTable);
            // One row is enough to tell whether a breakdown already exists for this payroll.
            await prFundBreakdownTable.PrepareWahooQueryAndReadResults($"SELECT TOP(1) * FROM {nameof(PRFundBreakDown)} WHERE PayrollID = {payroll.PayrollID}");
                
            if (prFundBreakdownTable.Rows.Count > 0)
            {
                if (WpfMessageBox.Show(WpfWindow, "The fund breakdown for the selected payroll already exists." + Environment.NewLine + "Would you like to recreate the fund breakdown for the selected payroll?",
                        "Payroll Fund Breakdown Already Exists", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                {
                    // Declining the rebuild leaves the existing breakdown untouched.
                    HideBusy();
                    return;
                }

                await WahooConnection.ExecuteNonQueryAsync($"DELETE FROM {nameof(PRFundBreakDown)} WHERE PayrollID = {payroll.PayrollID}");
                // Removes the row loaded by the existence check, so the table holds only the rows
                // added below.
                prFundBreakdownTable.Rows.Clear();
            }

            using var glTransEmpTable = new WahooTable<GLTrans>();
            WahooTableConfiguration(glTransEmpTable);
            // Each result row is one employee's summed PR amount for one fund account. The
            // ordering keeps an employee's funds together and in account order.
            await glTransEmpTable.PrepareWahooQueryAndReadResults($"SELECT Acct1, SUM(Amount) AS Amount, EmpNbr FROM {nameof(GLTrans)} WHERE SOE = 'PR' AND SOEType = 'PR' AND Flag4 = {payroll.PayrollID} GROUP BY EmpNbr, Acct1 ORDER BY EmpNbr, Acct1");

            // Without GL entries there are no funds to spread over, so nothing is created.
            if (glTransEmpTable.Rows.Count == 0)
            {
                WpfMessageBox.Show(WpfWindow, "No payroll entries were found for the selected payroll.", "No Payroll Entries Found", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                HideBusy();
                return;
            }

            using var dedHistTable = new WahooTable<DedHist>();
            WahooTableConfiguration(dedHistTable);
            // The left join adds each deduction's SParam1 and SParam2 as account and routing
            // numbers. A deduction that has both is treated as a direct-deposit debit.
            await dedHistTable.PrepareWahooQueryAndReadResults($"SELECT dh.DedCode, dh.Amount, dh.EmpNbr, prd.SParam1 AS DDAccountNbr, prd.SParam2 AS DDRoutingNbr FROM {nameof(DedHist)} AS dh LEFT JOIN {nameof(PrDeds)} AS prd ON dh.DedCode = prd.DedCode AND dh.EmpNbr = prd.EmpNbr WHERE PayrollID = {payroll.PayrollID} ORDER BY dh.EmpNbr, dh.DedCode");

            foreach (var employeeFunds in glTransEmpTable.Rows.GroupBy(trans => trans.EmpNbr))
            {
                // A null employee number is grouped under the empty string.
                var employeeNbr = employeeFunds.Key ?? string.Empty;

                var funds = employeeFunds
                    .ToList();

                // Gross pay is the sum of the employee's fund amounts and is the base for the
                // proportional split.
                var totalPay = funds
                    .Sum(fund => fund.Amount ?? 0);

                var totalDeducted = 0.0m;
                var totalDebit = 0.0m;
                var totalSpread = 0.0m;

                // Deductions are grouped three ways: plain deductions are spread one at a time,
                // direct-deposit ones are summed into a single Debit spread, and what is left of
                // gross becomes Net.
                foreach (var employeeDed in dedHistTable.Rows.Where(dh => dh.EmpNbr.Equals(employeeNbr)))
                {
                    var dedAmount = employeeDed.Amount ?? 0;
                    totalDeducted += dedAmount;

                    var accountNbr = employeeDed.DDAccountNbr;
                    var routingNbr = employeeDed.DDRoutingNbr;

                    if (!string.IsNullOrEmpty(accountNbr) && !string.IsNullOrEmpty(routingNbr))
                    {
                        // The first non-blank character of the routing number marks checking (C)
                        // or savings (S). An empty value yields '\0' and is rejected.
                        var routingStart = routingNbr.TrimStart().FirstOrDefault();

                        if (routingStart != 'C' && routingStart != 'S')
                        {
                            WpfMessageBox.Show(WpfWindow, $"The routing number for employee {employeeNbr} and deduction {employeeDed.DedCode} doesn't start with a C (for checking) or an S (for savings). Skipping this deduction.", "Payroll Fund Breakdown", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            // The deduction is already counted in totalDeducted but is never
                            // spread, so the gross-pay check below will report this employee.
                            continue;
                        }
                            
                        totalDebit += dedAmount;
                    }
                    else
                    {
                        totalSpread += SpreadToFunds(dedAmount, "Ded " + employeeDed.DedCode, employeeNbr, totalPay, funds, payroll, prFundBreakdownTable);
                    }
                }

                if (totalDebit != 0)
                {
                    totalSpread += SpreadToFunds(totalDebit, "Debit", employeeNbr, totalPay, funds, payroll, prFundBreakdownTable);
                }

                // Deductions, Debit and Net together add up to gross pay: e.g. gross 1000 and
                // deductions 300 give Net 700.
                var totalNet = totalPay - totalDeducted;

                if (totalNet != 0)
                {
                    totalSpread += SpreadToFunds(totalNet, "Net", employeeNbr, totalPay, funds, payroll, prFundBreakdownTable);
                }

                // Exact decimal comparison works here because SpreadToFunds hands any rounding
                // remainder to the last fund.
                if (totalSpread != totalPay)
                {
                    WpfMessageBox.Show(WpfWindow, $"Spread does not equal gross pay for employee {employeeNbr}.", "Payroll Fund Breakdown", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }

            // All rows for all employees are saved together after the loop finishes.
            await prFundBreakdownTable.UpdateAsync();

            WpfMessageBox.Show(WpfWindow, "The selected payroll fund breakdown was successfully created.",
                "Payroll Fund Breakdown Created", MessageBoxButton.OK, MessageBoxImage.Information);

            HideBusy();
            WpfWindow.Close();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue with creating the selected payroll fund breakdown.");

            WpfMessageBox.Show(WpfWindow,
                "There was an issue with creating the selected payroll fund breakdown. Please try again.",
                "Issue Creating Payroll Fund Breakdown", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    [RelayCommand]
    private void Cancel() => WpfWindow.Close();

    /// <summary>
    /// Adds one breakdown row per fund with the share amount × fund.Amount / totalPay, truncated to
    /// cents. The last fund also takes the remainder, so the rows add up to amount exactly.
    /// Example: amount 100 over three funds of 100 each (totalPay 300) gives 33.33, 33.33 and
    /// 33.34. Returns the total that was spread.
    /// </summary>
    private static decimal SpreadToFunds(decimal amount, string breakdownType, string employeeNbr, decimal totalPay, List<GLTrans> funds, PayrollInfo payroll, WahooTable<PRFundBreakDown> breakdownTable)
    {
        var totalSpread = 0.0m;

        for (var i = 0; i < funds.Count; i++)
        {
            var fund = funds[i];

            var fundBreakdown = breakdownTable.NewRow();
            fundBreakdown.PayrollID = payroll.PayrollID;
            fundBreakdown.PRPayDate = payroll.PayDate.Date;
            fundBreakdown.Fund = fund.Acct1;
            fundBreakdown.EmpNbr = employeeNbr;
            fundBreakdown.BreakdownType = breakdownType;

            // When totalPay is zero, Amount is not assigned here, and the last fund then receives
            // the whole remainder.
            if (totalPay != 0)
            {
                fundBreakdown.Amount = TruncateDecimal(amount * (fund.Amount ?? 0) / totalPay);
            }

            totalSpread += fundBreakdown.Amount;

            // The remainder step runs only on the last pass through the loop.
            if (i == funds.Count - 1)
            {
                var remainder = amount - totalSpread;

                if (remainder != 0)
                {
                    fundBreakdown.Amount += remainder;
                    totalSpread = amount;
                }
            }
        }

        return totalSpread;
    }
        
    /// <summary>
    /// Shifts two places, truncates toward zero and shifts back: 12.349 gives 12.34 and -1.239
    /// gives -1.23.
    /// </summary>
    private static decimal TruncateDecimal(decimal value) => Math.Truncate(value * 100) / 100;

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            ShowBusy("Loading payrolls");

            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.PayrollAccrual);

            WahooTableConfiguration(PayrollTable);

            // Change notifications are switched off during the bulk read and switched back on once
            // it finishes.
            PayrollTable.Rows.SuppressChangeNotifications = true;

            // Lists only payrolls that have at least one deduction-history row with an employee
            // number, newest pay date first.
            await PayrollTable.PrepareWahooQueryAndReadResults(
                $"SELECT DISTINCT PayDate, Description, LowEarningsEffDate, HighEarningsEffDate, pri.PayrollID FROM {nameof(PayrollInfo)} AS pri LEFT JOIN (SELECT PayrollID, EmpNbr FROM {nameof(DedHist)}) AS dh ON pri.PayrollID = dh.PayrollID WHERE dh.EmpNbr IS NOT NULL ORDER BY PayDate DESC, Description DESC");

            PayrollTable.Rows.SuppressChangeNotifications = false;
                
            // Preselects the newest payroll; this stays null when none are found.
            SelectedPayroll = PayrollTable.Rows.FirstOrDefault();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Fund Breakdown.");

            WpfMessageBox.Show(WpfWindow, "Unable to load Fund Breakdown.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
        finally
        {
            HideBusy();
        }
    }
}
