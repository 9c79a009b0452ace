/*
 * Lets a user pick a calculated payroll and reverse its calculation by deleting its deduction
 * history, general-ledger transactions and journal descriptions. OnLoadedAsync applies security
 * rights, configures SourceTable and calls OnRefreshAsync, which loads payrolls dated from the
 * fiscal year start and selects the newest into CurrentItem. The uncalculate command checks
 * CurrentItem, the pay date, quarterly taxes and cleared checks. It then locks the PRC and PR
 * journals, deletes the payroll's rows in one transaction, and queries again to confirm nothing is
 * left. Locks are released on success and in the failure handlers, and leftover rows raise the
 * exception types declared below.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.CogUiBase.CogWindow;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Common.Pdf;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Syncfusion.UI.Xaml.Grid;
using WahooORM;

namespace WelraBex.Modules.Payroll
{
    public partial class UncalculatePayrollDeductionsViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Nullable because the parameterless constructor leaves it unset; every logging call uses
        /// ?. so logging is skipped in that case.
        /// </summary>
        private readonly ILogger<UncalculatePayrollDeductionsViewModel>? _logger;

        /// <summary>
        /// Filled by OnRefreshAsync with one row per distinct payroll; CurrentItem is taken from
        /// these rows.
        /// </summary>
        public WahooTable<PayrollInfo> SourceTable { get; } = new WahooTable<PayrollInfo>();

        /// <summary>
        /// The generated CurrentItem property is the selection the uncalculate command acts on.
        /// </summary>
        [ObservableProperty] private PayrollInfo currentItem;

        /// <summary>
        /// Chains to the parameterless constructor first, then stores the logger.
        /// </summary>
        public UncalculatePayrollDeductionsViewModel(
            ILogger<UncalculatePayrollDeductionsViewModel> logger
            ) : this()
        {
            _logger = logger;
        }

        public UncalculatePayrollDeductionsViewModel()
        {
        }
        /// <summary>
        /// The generated command runs the whole uncalculation; each early return below leaves the
        /// database untouched.
        /// </summary>
        [RelayCommand]
        private async Task UncalculatePayrollAsync()
        {
            if (CurrentItem is null)
            {
                WpfMessageBox.Show(WpfWindow, "No payroll selected. Please select a calculated payroll.", "No Payroll Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A PayrollID of zero or less is refused before any query is run.
            if (CurrentItem.PayrollID <= 0)
            {
                WpfMessageBox.Show(WpfWindow, "Cannot uncalculate this payroll because it is too old.", "Cannot Uncalculate", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Any answer other than Yes cancels, so closing the box has the same effect as No.
            if (WpfMessageBox.Show(WpfWindow, "Are you sure you want to uncalculate the selected payroll?", "Uncalculate the selected payroll", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            // Holds only the journal locks actually acquired, so each failure path releases
            // exactly those.
            List<JournalLock> lockedJournalList = [];
            // The busy indicator is already shown here, so every return from this point on must
            // call HideBusy first.
            ShowBusy("Uncalculating the selected payroll");

            var closeDate = StaticCode.ValidateEffDate(CurrentItem.PayDate);
            // Only these three results block the uncalculation; any other result of the date check
            // continues.
            if (closeDate is StaticCode.DateCheckResult.BeforeFiscalYear or StaticCode.DateCheckResult.BeforeLastReconciliation or StaticCode.DateCheckResult.Error)
            {
                WpfMessageBox.Show(WpfWindow, "Your payroll date is before the fiscal year start.", "Date out of Range", MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy();
                return;
            }

            try
            {
                // Flag4 holds the PayrollID on payroll GL rows; a result of 0 is treated as no PRC
                // journal found.
                var prcJournalNbr = await WahooConnection.ExecuteScalerAsync<int>($"SELECT TOP(1) JrnlNbr FROM {GLTrans.TableName_Secure} WHERE SOE = 'PRC' AND Flag4 = {CurrentItem.PayrollID}");
                if (prcJournalNbr == 0)
                {
                    WpfMessageBox.Show(WpfWindow, "There was an issue finding the PRC journal created during the payroll calculation process.", "Cannot find PRC journal", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy();
                    return;
                }

                // The quarter number and the pay year together select the QuarterlyTax row for
                // this employer.
                var quarter = PdfFormBuilderBase.GetQuarterNumberFromDate(CurrentItem.PayDate);

                // check for quarterly payroll calculations
                if (await WahooConnection.ExecuteScalerAsync($"SELECT QtId FROM QuarterlyTax WHERE PrYear = {CurrentItem.PayDate.Year} AND PrQtr = {quarter} AND EmployerId = '{AppSettings.OrgEmployerIdNumber?.Replace("'", "''")}'") is not null)
                {
                    WpfMessageBox.Show(WpfWindow, "The quarterly taxes have been calculated for the quarter that contains the selected payroll. The payroll may not be uncalculated.", "Quarterly Taxes Calculated", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy();
                    return;
                }

                // check for cleared checks
                if (await WahooConnection.ExecuteScalerAsync($"SELECT TOP 1 DedHistID FROM {DedHist.TableName_Secure} WHERE PayrollID = {CurrentItem.PayrollID} AND (CheckCleared IS NOT NULL OR DedCheckCleared IS NOT NULL)") is not null)
                {
                    // Cleared checks only trigger a warning; the user may still continue.
                    if (WpfMessageBox.Show(WpfWindow, $"One or more checks from the selected payroll are cleared.{Environment.NewLine}If you uncalculate the payroll and recalculate, you will need to reconcile these checks again.{Environment.NewLine}{Environment.NewLine}Would you like to continue?", "Payroll Check Cleared", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    { 
                        HideBusy();
                        return; 
                    }
                }

                // The PRC journal is locked first; if that fails the list is still empty, so the
                // unlock loop releases nothing.
                var prcJournalStatus = new JournalLock(WahooConnection, WpfWindow, MenuId.UncalculatePayroll);
                if ((await prcJournalStatus.LockAsync("PRC", prcJournalNbr)).success == false)
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow, $"PRC journal {prcJournalNbr} is currently in use.{Environment.NewLine}Unable to load journal.", "Journal in Use", MessageBoxButton.OK, MessageBoxImage.Error);
                    foreach (var j in lockedJournalList)
                        await j.UnlockAsync();
                    return;
                }
                lockedJournalList.Add(prcJournalStatus);

                var prJournalStatus = new JournalLock(WahooConnection, WpfWindow, MenuId.UncalculatePayroll);
                // The PR journal is locked under the PRC journal number, the same number the
                // GLTrans and JrnlDscr deletes below match for PR rows.
                if ((await prJournalStatus.LockAsync("PR", prcJournalNbr)).success == false)
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow, $"PR journal {prcJournalNbr} is currently in use.{Environment.NewLine}Unable to load journal.", "Journal in Use", MessageBoxButton.OK, MessageBoxImage.Error);
                    foreach (var j in lockedJournalList)
                        await j.UnlockAsync();
                    return;
                }
                lockedJournalList.Add(prJournalStatus);

                // The same transId is passed to all three deletes, so they commit or roll back
                // together.
                var transId = await WahooConnection.TransactionMaintAsync(0, SharedCode.TransactionActionEnum.BeginTransaction);
                try
                {
                    // Deduction history is removed for the whole payroll, keyed only by PayrollID.
                    await WahooConnection.ExecuteNonQueryAsync("Delete from dedhist where PayrollID =" + CurrentItem.PayrollID.ToString(), transId);
                    await WahooConnection.ExecuteNonQueryAsync("Delete from GLTrans where Flag4 = " + CurrentItem.PayrollID.ToString() + " and SOE IN ('PRC', 'PR') and JrnlNbr = " + prcJournalNbr, transId);
                    // PR descriptions are limited to the PRC journal number, while PRC
                    // descriptions are removed for any journal of this payroll.
                    await WahooConnection.ExecuteNonQueryAsync($"Delete from JrnlDscr where SOE = 'PR' and PayrollID = {CurrentItem.PayrollID} and JrnlNbr = {prcJournalNbr}; " +
                        $"DELETE FROM JrnlDscr WHERE SOE = 'PRC' AND PayrollID = {CurrentItem.PayrollID}", transId);

                    await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.CommitTransaction);
                }
                catch
                {
                    // After the rollback the exception is rethrown, so the outer catch logs it and
                    // releases the locks.
                    await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.RollbackTransaction);
                    throw;
                }

                // Checks again after the commit. PR rows that have an SOEControlNbr are left out
                // of this check, so only uncontrolled PR rows count as leftovers. A leftover
                // journal number throws into the outer catch.
                var leftoverPrJournalNbr = await WahooConnection.ExecuteScalerAsync<int?>($"SELECT Distinct(JrnlNbr) FROM {GLTrans.TableName_Secure} WHERE SOE = 'PR' AND SOEControlNbr IS NULL AND Flag4 = {CurrentItem.PayrollID}");
                if (leftoverPrJournalNbr is not null)
                    throw new PrUncalculationException(leftoverPrJournalNbr);

                var leftoverPrcJournalNbr = await WahooConnection.ExecuteScalerAsync<int?>($"SELECT Distinct(JrnlNbr) FROM {GLTrans.TableName_Secure} WHERE SOE = 'PRC' AND Flag4 = {CurrentItem.PayrollID}");
                if (leftoverPrcJournalNbr is not null)
                    throw new PrcUncalculationException(leftoverPrcJournalNbr);

                // Any deduction history still tied to the payroll means the delete did not take
                // effect.
                var leftoverDedHistJournalNbr = await WahooConnection.ExecuteScalerAsync<int?>($"SELECT Distinct(JrnlNbr) FROM {DedHist.TableName_Secure} WHERE PayrollID = {CurrentItem.PayrollID}");
                if (leftoverDedHistJournalNbr is not null)
                    throw new DedHistUncalculationException(leftoverDedHistJournalNbr);

                // Locks are released only after all three checks pass; on failure the catch block
                // releases them instead.
                foreach (var j in lockedJournalList)
                    await j.UnlockAsync();

                HideBusy();
                WpfMessageBox.Show(WpfWindow, "The selected payroll was successfully uncalculated.", "Uncalculated payroll", MessageBoxButton.OK, MessageBoxImage.Information);
                // Reloads the grid and selects the newest payroll again.
                await OnRefreshAsync();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue with uncalculating the selected payroll.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with uncalculating the selected payroll. Please try again.", "Issue Uncalculating Payroll", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
                // Releases whichever locks were taken before the failure; if none were taken, the
                // list is empty.
                foreach (var j in lockedJournalList)
                    await j.UnlockAsync();
            }
        }
        [RelayCommand]
        private void Cancel()
        {
            // Closing the window also runs UncalculatePayrollWindow.OnClosed, which disposes the
            // grid.
            WpfWindow.Close();
        }
        public async Task OnRefreshAsync()
        {
            try
            {
                ShowBusy("Loading Payroll Data");
                // Change notifications are suppressed during the bulk read and turned back on
                // afterwards.
                SourceTable.Rows.SuppressChangeNotifications = true;
                // The join with dedhist can produce several rows per payroll; distinct collapses
                // them into one. The fiscal-year date uses the sortable "s" format, and an unset
                // date falls back to DateTime.MinValue, so no payroll is filtered out by date in
                // that case. Newest pay dates come first.
                await SourceTable.PrepareWahooQueryAndReadResults($"SELECT distinct PayDate, Description, LowEarningsEffDate, HighEarningsEffDate, PayrollInfo.PayrollID " +
                    $"FROM {PayrollInfo.TableName_Secure} left join (select * from dedhist) as dh on payrollinfo.PayrollID = dh.PayrollID" +
                    $" where empnbr is not null and paydate >='{StaticData.SysFiscalYearStartDate.GetValueOrDefault():s}'" +
                    $" order by PayDate Desc, Description Desc");
                SourceTable.Rows.SuppressChangeNotifications = false;
                // With rows ordered newest first, the most recent payroll becomes the default
                // selection. An empty result sets CurrentItem to null, which the uncalculate
                // command rejects.
                CurrentItem = SourceTable.Rows.FirstOrDefault()!;
                // Clears any grid filter left from before the reload, so filtering cannot hide the
                // refreshed rows.
                if (WpfWindow is UncalculatePayrollWindow w)
                    w.DataGrid.ClearFilters();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with loading the payroll data.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with loading the payroll data. Please try again.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
            }
            finally
            {
                // Runs on both success and error, so the busy indicator set above is always
                // hidden.
                HideBusy();
            }
        }
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                // Order matters: base loading runs first, then rights and table configuration,
                // because OnRefreshAsync reads into SourceTable.
                await base.OnLoadedAsync(passed);

                RefreshUserSecurityRights(MenuId.UncalculatePayroll);

                WahooTableConfiguration(SourceTable);

                await OnRefreshAsync(); // Call an async version to refresh search results
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Uncalculate Payroll Deductions.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Uncalculate Payroll Deductions.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
                // If loading fails, the window is closed after the error is shown.
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
    }

    /// <summary>
    /// Each of these exceptions carries the journal number that was found left over after the
    /// delete. The verification step throws them, and the command's catch block catches them.
    /// </summary>
    [Serializable()]
    public class PrcUncalculationException : Exception
    {
        public PrcUncalculationException(int? journalNbr) : base($"The PRC journal {journalNbr} was not deleted successfully.")
        {
        }
    }
    [Serializable()]
    public class PrUncalculationException : Exception
    {
        public PrUncalculationException(int? journalNbr) : base($"The PR journal {journalNbr} was not deleted successfully.")
        {
        }
    }
    [Serializable()]
    public class DedHistUncalculationException : Exception
    {
        public DedHistUncalculationException(int? journalNbr) : base($"The deduction history records for journal {journalNbr} were not deleted successfully.")
        {
        }
    }
}
