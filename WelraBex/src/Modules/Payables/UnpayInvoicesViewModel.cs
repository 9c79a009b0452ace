/*
 * Lists payment journals from the current fiscal year and lets the user reverse one by deleting
 * its journal description and GLTrans rows. OnLoadedAsync fills JournalsForUnpay with one row per
 * journal. It then runs a second query for each journal that totals its payment and discount lines
 * per vendor into JournalTransactions. The unpay command refuses journals with any cleared payment
 * and asks for confirmation. It then runs both deletes in one database transaction that is
 * committed or rolled back as a whole, and closes the window only on success.
 */
using System.Globalization;
using System.Windows;

using CogUiFramework.Behaviors;
using CogUiFramework.CogUiBase.WpfMessageBox;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Microsoft.Extensions.Logging;

using WelraBex.Common;

using Galteza.Data.CustomData;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;

using WahooORM;
using SharedCode;

namespace WelraBex.Modules.Payables
{
    public partial class UnpayInvoicesViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Null when the parameterless constructor is used, which is why errors are logged with
        /// null-conditional calls.
        /// </summary>
        private readonly ILogger<UnpayInvoicesViewModel>? _logger;

        public WahooTable<ApJournalForUnPay> JournalsForUnpay { get; } = new();

        /// <summary>
        /// UnpayInvoicesAsync reads its journal from the command parameter, not from this property.
        /// </summary>
        [ObservableProperty]
        public partial ApJournalForUnPay? SelectedJournalToUnpay { get; set; }

        /// <summary>
        /// Constructor that takes a load of dependencies 
        /// </summary>
        /// <param name="logger">Logging</param>
        public UnpayInvoicesViewModel(ILogger<UnpayInvoicesViewModel> logger) : this()
        {
            _logger = logger;
        }

        /// <summary>
        /// Raw constructor used by the designer, DatasetViewer and constructor chaining
        /// </summary>
        public UnpayInvoicesViewModel()
        {
            // Nothing here.
        }

        /// <summary>
        /// Executes when the Cancel button is clicked
        /// </summary>
        [RelayCommand]
        private async Task CancelAsync()
        {
            WpfWindow.Close();
        }

        /// <summary>
        /// Executes when the Unpay Invoices button is clicked.
        /// Will delete GlTrans rows and JrnlDscr rows.
        /// </summary>
        [RelayCommand]
        private async Task UnpayInvoicesAsync(object? param, CancellationToken token)
        {
            // A null parameter and a parameter of another type both give null here and end at the
            // warning below, before any database work.
            ApJournalForUnPay? journalToDelete = param as ApJournalForUnPay;

            // Check if a journal has been selected.
            if (journalToDelete is null)
            {
                WpfMessageBox.Show(WpfWindow, "Please select a journal to unpay from the list.", "No journal selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Check if the selected journal has any cleared payments in it.
            // If it has, payments will still need to be uncleared before the journal can be unpaid.
            int clearedPayments = journalToDelete.JournalTransactions.Count(x => x.CheckCleared != null);
            if (clearedPayments > 0)
            {
                HideBusy(true);

                WpfMessageBox.Show(WpfWindow,
                    $"The selected journal contains {clearedPayments} payment(s) that have been cleared.{System.Environment.NewLine}All cleared payments within the selected journal need to be unreconciled before it can be unpaid.",
                    "Unpay Invoices Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Only an explicit Yes goes on; answering No leaves the database unchanged.
            if (WpfMessageBox.Show(WpfWindow, $"Are you sure you want to unpay all of the invoices in journal {journalToDelete.JrnlNbr}?", "Unpay invoices",
                MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                // The returned id ties both deletes, the commit and any rollback to the same
                // transaction.
                int transid = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.ccSQL_Begin);

                try
                {
                    // Both deletes are limited to SOE 'AP', so rows from other sources that share
                    // the journal number are kept.
                    await WahooConnection.ExecuteNonQueryAsync("DELETE FROM JrnlDscr WHERE JrnlNbr=" + journalToDelete.JrnlNbr + " and SOE='AP'", transid);
                    await WahooConnection.ExecuteNonQueryAsync("DELETE FROM gltrans WHERE jrnlnbr=" + journalToDelete.JrnlNbr + " and SOE='AP'", transid);

                    // Reached only after both deletes succeed; an exception from either skips the
                    // commit and goes to the rollback below.
                    await WahooConnection.TransactionMaintAsync(transid, TransactionActionEnum.ccSQL_Commit);

                    WpfMessageBox.Show(WpfWindow, "All invoices that were paid in journal " + journalToDelete.JrnlNbr + " have been successfully unpaid.",
                        "Unpay invoices successful", MessageBoxButton.OK, MessageBoxImage.Information);

                    WpfWindow.Close();
                }
                catch (Exception err)
                {
                    // Undoes any delete already run, so the description is never removed while the
                    // transactions remain, or the reverse.
                    await WahooConnection.TransactionMaintAsync(transid, TransactionActionEnum.ccSQL_Rollback);

                    _logger?.LogError(err, "An error occurred when attempting to unpay the invoices in the selected journal.");
                    WpfMessageBox.Show(WpfWindow, "An error occurred when attempting to unpay the invoices in the selected journal. Please try again.",
                        "Unpay Invoices Failed", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
                }
            }
        }

        /// <summary>
        /// Called when the WPF window that uses this ViewModel is Loaded
        /// </summary>
        /// <param name="passed"></param>
        /// <returns></returns>
        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                ShowBusy("Please wait while the payment journals are loading");

                // First, perform base class 
                await base.OnLoadedAsync(passed);

                // refresh the security settings for this particular user/menuid in case they changed
                RefreshUserSecurityRights(MenuId.ManualChecks);

                // configure "Table2" neccessary for wahoo table to update on save
                WahooTableConfiguration(JournalsForUnpay);

                // Notifications stay paused while rows load and their transaction tables are
                // attached, and are turned back on after the loop.
                JournalsForUnpay.Rows.SuppressChangeNotifications = true;

                // Builds one row per journal. MIN gives the earliest effective date, and
                // MAX(CheckCleared) is null only when no line is cleared. Only PAY and DSC lines
                // dated on or after the fiscal year start are included, newest journal first. The
                // start date is formatted as yyyyMMdd with the invariant culture, so the literal
                // does not depend on the user's locale.
                await JournalsForUnpay.PrepareWahooQueryAndReadResults("SELECT DISTINCT Cast(GLTrans.JrnlNbr as int) as JrnlNbr, Cast(MIN(GLTrans.EffDate) as datetime) as EffDate, JrnlDscr.JrnlDescription, MAX(CheckCleared) AS CheckCleared " +
                    "FROM GLTrans LEFT JOIN JrnlDscr ON(JrnlDscr.SOE = GLTrans.SOE AND JrnlDscr.JrnlNbr = GLTrans.JrnlNbr) " +
                    "WHERE GLTrans.SOE = 'AP' AND GLTrans.SOEType IN ('PAY', 'DSC') " +
                    $"AND GLTrans.JrnlNbr IS NOT NULL AND EffDate >= '{StaticData.SysFiscalYearStartDate.GetValueOrDefault().ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' " +
                    "GROUP BY GLTrans.JrnlNbr, JrnlDscr.JrnlDescription ORDER BY JrnlNbr DESC, JrnlDescription");

                // One extra query runs for each journal, so load time grows with the number of
                // journals listed.
                foreach (ApJournalForUnPay journal in JournalsForUnpay.Rows)
                {
                    var journalTransactionsTable = new WahooTable<GLTrans>();
                    WahooTableConfiguration(journalTransactionsTable);

                    // Groups the journal's lines by vendor and sums their amounts; e.g. two lines
                    // for one vendor with Amount 100 and 50 become one row with Amount 150. ISNULL
                    // turns a missing minimum date into 0, so EffDate is never null.
                    await journalTransactionsTable.PrepareWahooQueryAndReadResults("SELECT SUM(Amount) AS Amount, SUM(DiscAmount) AS DiscAmount, ISNULL(MIN(EffDate),0) AS EffDate, MAX(VendorCode) AS VendorCode, MAX(CheckNbr) AS CheckNbr, MAX(CheckCleared) AS CheckCleared " +
                        "FROM GLTrans WHERE SOE = 'AP' AND SOEType IN ('PAY', 'DSC') " +
                        $"AND JrnlNbr = '{journal.JrnlNbr}' " +
                        "GROUP BY VendorCode ORDER BY VendorCode, CheckNbr DESC");

                    // Only the rows are kept on the journal; the temporary table object itself is
                    // discarded.
                    journal.JournalTransactions = journalTransactionsTable.Rows;
                }

                JournalsForUnpay.Rows.SuppressChangeNotifications = false;

                HideBusy();
            }
            catch (Exception err)
            {
                // On any load failure the busy indicator is cleared, the error is logged and
                // shown, and the window closes.
                HideBusy(true);

                _logger?.LogError(err, "Unable to load Unpay Invoices.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Unpay Invoices.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);

                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
    }
}
