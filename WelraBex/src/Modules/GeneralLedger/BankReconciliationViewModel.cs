/*
 * Drives a window for reconciling a bank account against a statement, or for undoing earlier
 * reconciliation. The user picks an account from BankAccountInfoTable and GetBankRecTransactions
 * fills ActivityTable from a stored procedure, pre-marking rows as cleared and adding them to the
 * running deposit and payment totals through UpdateTotals. StatementDifference compares those
 * totals with the entered statement balances. ReconcileAsync writes every row back with the
 * statement date, and SaveBankRecForLaterAsync writes the rows without stamping that date. Each
 * write pass runs inside one database transaction that is committed on success or rolled back on
 * error. ChangeReconcileMode switches between the two workflows and discards the loaded rows and
 * totals.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using WelraBex.Common;
using SharedCode;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger;

public partial class BankReconciliationViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Optional; it is only used to log a failure in OnLoadedAsync, and the null-conditional call
    /// there makes a missing logger harmless.
    /// </summary>
    private readonly ILogger<BankReconciliationViewModel>? _logger;
    /// <summary>
    /// Filled once in OnLoadedAsync with the accounts whose IsClosed is 0; it is the source for
    /// BankAccountToReconcile.
    /// </summary>
    public WahooTable<Galteza.Data.Tables.BankAccountInfo> BankAccountInfoTable { get; } = [];
    /// <summary>
    /// Rows are replaced by each GetBankRecTransactions call and cleared on a mode switch; both
    /// save commands and ReconcileAsync write back every row they contain.
    /// </summary>
    public WahooTable<BankRecTransactions> ActivityTable { get; } = [];
    [ObservableProperty]
    private string _selectedUnrecDateMode = "0"; //Default

    /// <summary>
    /// Every mode-dependent label is listed here so that a flip refreshes the title, button text,
    /// captions and icon in one step.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(WinTitle))]
    [NotifyPropertyChangedFor(nameof(ReconModeButtonText))]
    [NotifyPropertyChangedFor(nameof(ReconBankSelection))]
    [NotifyPropertyChangedFor(nameof(ReconClearedTransactions))]
    [NotifyPropertyChangedFor(nameof(SaveTransactionLabel))]
    [NotifyPropertyChangedFor(nameof(IconPath))]
    private bool _reconcileMode = true; //used for Unreconcile false

    /// <summary>
    /// Setting this refreshes CanGetTransactions, which is false while no account is chosen.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanGetTransactions))]
    private Galteza.Data.Tables.BankAccountInfo? _bankAccountToReconcile;

    /// <summary>
    /// This and the next three balances all feed StatementDifference and CanReconcile, so each
    /// change re-evaluates whether reconciling is allowed.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(StatementDifference))]
    [NotifyPropertyChangedFor(nameof(CanReconcile))]
    private decimal _statementStartingBalance;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(StatementDifference))]
    [NotifyPropertyChangedFor(nameof(CanReconcile))]
    private decimal _statementEndingBalance;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(StatementDifference))]
    [NotifyPropertyChangedFor(nameof(CanReconcile))]
    private decimal _totalPayments;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(StatementDifference))]
    [NotifyPropertyChangedFor(nameof(CanReconcile))]
    private decimal _totalDeposits;

    /// <summary>
    /// Used as the upper date bound when loading in reconcile mode, and written as the cleared date
    /// of every checked row by ReconcileAsync.
    /// </summary>
    [ObservableProperty]
    private DateTime _statementDate = DateTime.Now.LastDayOfMonth().Date;

    /// <summary>
    /// EndDate and StartDate bound the query only in unreconcile mode, and the load is refused when
    /// EndDate is before StartDate.
    /// </summary>
    [ObservableProperty]
    private DateTime _endDate = DateTime.Now.LastDayOfMonth().Date;

    [ObservableProperty]
    private DateTime _startDate = new(DateTime.Now.Year, DateTime.Now.Month, 1);

    /// <summary>
    /// Loaded rows that are pre-marked as cleared are appended here; the collection is not emptied
    /// before a new load.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<object> _selectedTransactions = [];

    public BankReconciliationViewModel()
    {
        //default constructor for WPF
    }


    /// <summary>
    /// These six labels only switch text on ReconcileMode; IconPath returns a resource markup
    /// string, not a resolved resource.
    /// </summary>
    public string WinTitle => !ReconcileMode ? "Bank Reconciliation - Unreconcile" : "Bank Reconciliation - Reconcile";
    public string ReconModeButtonText => !ReconcileMode ? "Go to Reconcile" : "Go to Unreconcile";
    public string IconPath => !ReconcileMode ? "{DynamicResource ReconUIcon}" : "{DynamicResource ReconRIcon}";
    public string ReconBankSelection => !ReconcileMode ? "Bank to Unreconcile" : "Bank to Reconcile";
    public string ReconClearedTransactions => !ReconcileMode ? "Reconciled Transactions" : "Unreconciled Transactions";
    public string SaveTransactionLabel => !ReconcileMode ? "Save Unreconciled Transactions" : "Save for Later";
    /// <summary>
    /// The result is zero when the statement balances out, e.g. start 1000 + deposits 500 -
    /// payments 300 - ending 1200 = 0.
    /// </summary>
    public decimal StatementDifference => StatementStartingBalance + TotalDeposits - TotalPayments - StatementEndingBalance;
    /// <summary>
    /// Requires an exact zero difference, at least one non-zero total so that an empty load cannot
    /// pass, and reconcile mode.
    /// </summary>
    public bool CanReconcile => StatementDifference == 0m && (TotalDeposits != 0 || TotalPayments != 0) && ReconcileMode;
    public bool CanGetTransactions => BankAccountToReconcile is not null;

    /// <summary>
    /// Chains to the parameterless constructor before storing the logger.
    /// </summary>
    public BankReconciliationViewModel(ILogger<BankReconciliationViewModel>? logger)
        : this() //call default constructor
    {
        _logger = logger;
    }

    //escapes single quotes for values placed inside SQL string literals
    private static string? SqlText(object? value) => value?.ToString()?.Replace("'", "''");

    /// <summary>
    /// Loaded rows belong to the other workflow, so they, the totals and the grid filters are all
    /// reset after the flip.
    /// </summary>
    [RelayCommand]
    private void ChangeReconcileMode()
    {
        ReconcileMode = !ReconcileMode;
        ActivityTable.Rows.Clear();
        ClearTotals();
        ClearAllFilters();
    }

    [RelayCommand]
    private async Task SaveBankRecForLaterAsync()
    {
        // The transaction is opened before either branch; the id it returns ties every later
        // command to it until commit or rollback.
        int transid = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.StartTransaction);
        if (ReconcileMode)//in reconcile mode
        {
            try
            {
                ShowBusy("Saving current bank reconciliation status");

                //perform updates manually

                foreach (BankRecTransactions trans in ActivityTable.Rows)
                {
                       // Nullable Equals(null) is true when no cleared date is set, which is sent
                       // as SQL NULL; otherwise only the date part is sent as yyyyMMdd.
                       string checkCleared;
                       if (trans.CheckCleared.Equals(null))
                        { checkCleared = "@CheckCleared = NULL"; }
                        else
                        { checkCleared = $"@CheckCleared = N'{trans.CheckCleared?.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'"; }

                    //database command to perform update
                if (BankAccountToReconcile is not null)
                {

                    // The row is identified by bank id, check number, check date, code, amount and
                    // check type; invariant culture keeps the date pattern and the decimal point
                    // the same on any machine.
                    string cmd = $"EXEC [dbo].[UpdateBankRecTrans] " +
                        $"@bankid = {BankAccountToReconcile.BankAccountInfoId}," +
                        $"@CheckNumber = N'{SqlText(trans.CheckNumber)}'," +
                        $"@CheckDate = N'{trans.CheckDate.ToString("s", CultureInfo.InvariantCulture)}'," +
                        $"@Code = N'{SqlText(trans.Code)}'," +
                        $"@Amount = N'{trans.Amount.ToString(CultureInfo.InvariantCulture)}'," +
                        $"{checkCleared}," +
                        $"@CheckType = {trans.CheckType}";
                    // Runs inside the open transaction, so a failure on any row lets the catch
                    // roll back every earlier row.
                    await WahooConnection.ExecuteNonQueryAsync(cmd, transid);
                        }
                    }
                // Commits only after every row has been written; the success message and window
                // close follow the commit.
                await WahooConnection.TransactionMaintAsync(transid, TransactionActionEnum.CommitTransaction);

                // Reconcile mode keeps each row's current cleared date as it is, unlike
                // ReconcileAsync, which overwrites it with StatementDate.
                WpfMessageBox.Show(WpfWindow,
                    "The bank reconciliation has been saved successfully.",
                    "Bank reconciliation saved successfully",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);

                //close the window
                WpfWindow.Close();
            }
            catch (Exception err)
            {
                // Rolls back the whole pass, and the exception is passed to the message box for
                // display.
                await WahooConnection.TransactionMaintAsync(transid, TransactionActionEnum.RollbackTransaction);
                WpfMessageBox.Show(WpfWindow,
                    @"There was an issue with saving the bank reconciliation.",
                    @"Issue saving bank reconciliation",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    MessageBoxResult.OK,
                    MessageBoxOptions.None, 0, err
                );
            }
            finally
            {
                HideBusy();
            }
        }
        else //in unreconcile mode
        {
            try
            {
                ShowBusy("Saving bank unreconciliation status");


                //perform updates manually

                foreach (BankRecTransactions trans in ActivityTable.Rows)
                {
                    // Only rows the user unchecked are written, and they always get a NULL cleared
                    // date; rows left checked are not sent.
                    if (trans.Cleared is false)
                    {
                        if (BankAccountToReconcile is not null)
                        {

                            // The same row key as the reconcile branch, with the cleared date
                            // forced to NULL.
                            string cmd = $"EXEC [dbo].[UpdateBankRecTrans] " +
                $"@bankid = {BankAccountToReconcile.BankAccountInfoId}," +
                $"@CheckNumber = N'{SqlText(trans.CheckNumber)}'," +
                $"@CheckDate = N'{trans.CheckDate.ToString("s", CultureInfo.InvariantCulture)}'," +
                $"@Code = N'{SqlText(trans.Code)}'," +
                $"@Amount = N'{trans.Amount.ToString(CultureInfo.InvariantCulture)}'," +
                $"@CheckCleared = NULL, " +
                $"@CheckType = {trans.CheckType}";
                            await WahooConnection.ExecuteNonQueryAsync(cmd, transid);

                        }
                    }
                }

                // Commits the whole unreconcile pass as one unit before telling the user and
                // closing.
                await WahooConnection.TransactionMaintAsync(transid, TransactionActionEnum.CommitTransaction);


                WpfMessageBox.Show(WpfWindow,
                    "The bank unreconciliation has been saved successfully.",
                    "Bank unreconciliation saved successfully",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                //close the window
                WpfWindow.Close();
            }
            catch (Exception err)
            {
                // Rolls back every row already sent in this pass.
                await WahooConnection.TransactionMaintAsync(transid, TransactionActionEnum.RollbackTransaction);
                WpfMessageBox.Show(WpfWindow,
                    @"There was an issue with saving the bank unreconciliation.",
                    @"Issue saving bank unreconciliation",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    MessageBoxResult.OK,
                    MessageBoxOptions.None, 0, err
                );
            }
            finally
            {
                HideBusy();
            }
        }
    }

    [RelayCommand]
    private async Task ReconcileAsync()
    {
        //Prompt for confirmation of total 0 balance, should fix most issues with mid-recs
        if (StatementEndingBalance == 0m || StatementStartingBalance == 0m)
        {
            // Answering No returns before any transaction is opened, so nothing is written.
            MessageBoxResult result = WpfMessageBox.Show(WpfWindow,
                            $"Either your starting balance or ending balance is zero. This is not common for bank reconciliation. {Environment.NewLine} {Environment.NewLine} " +
                            $"Do you wish to continue?",
                            "Bank Reconciliation Warning",
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question);

            if (result == MessageBoxResult.No) { return; }
        }

        //Do transaction stuff
        int transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.StartTransaction);
        try
        {
            // The busy indicator is inside the try so that the finally always hides it.
            ShowBusy("Reconciling transactions");

            //perform updates manually
            foreach (BankRecTransactions trans in ActivityTable.Rows)
            {
                // Checked rows get the statement date and unchecked rows lose any cleared date, so
                // the saved state matches the checkboxes exactly.
                trans.CheckCleared = !trans.Cleared ? null : StatementDate;
                string checkCleared;
                // Same NULL-or-yyyyMMdd choice as in the save command, with the branches in
                // reverse order.
                if (!trans.CheckCleared.Equals(null))
                { checkCleared = $"@CheckCleared = N'{trans.CheckCleared?.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'"; }
                else
                { checkCleared = "@CheckCleared = NULL"; }

                //database command to perform update
                if (BankAccountToReconcile is not null)
                {

                    // Writes the row with its new cleared date under the shared transaction id.
                    string cmd = $"EXEC [dbo].[UpdateBankRecTrans] " +
                        $"@bankid = {BankAccountToReconcile.BankAccountInfoId}," +
                        $"@CheckNumber = N'{SqlText(trans.CheckNumber)}'," +
                        $"@CheckDate = N'{trans.CheckDate.ToString("s", CultureInfo.InvariantCulture)}'," +
                        $"@Code = N'{SqlText(trans.Code)}'," +
                        $"@Amount = N'{trans.Amount.ToString(CultureInfo.InvariantCulture)}'," +
                        $"{checkCleared}," +
                        $"@CheckType = {trans.CheckType}";
                    await WahooConnection.ExecuteNonQueryAsync(cmd, transId);
                }
            }

            // Nothing is committed until every row has been updated.
            await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.CommitTransaction);

            WpfMessageBox.Show(WpfWindow,
                "The current bank account has been successfully reconciled.",
                "Bank account reconciled successfully",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            //close
            WpfWindow.Close();
        }
        catch (Exception err)
        {
            // Undoes all updates from this pass; the in-memory CheckCleared values set above stay
            // changed.
            await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.RollbackTransaction);
            WpfMessageBox.Show(WpfWindow,
                        @"There was an issue reconciling the bank account.",
                        @"Issue reconciling bank account",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        MessageBoxResult.OK,
                        MessageBoxOptions.None, 0, err
                    );
        }
        finally
        {
            HideBusy();
        }
    }

    [RelayCommand]
    private async Task GetBankRecTransactions()
    {
        //we chose "ReconcileMode" because we want to get the unreconciled transactions
        if (ReconcileMode)
        {
            // Reconcile mode loads from the account's opening date through StatementDate, so older
            // uncleared items still appear.
            try
            {
                ShowBusy("Loading transactions to reconcile");
                // Totals are reset before the checks below, so even a refused load leaves them at
                // zero.
                ClearTotals(); //reset the totals
                // Both guards return early; the finally still hides the busy indicator.
                if (BankAccountToReconcile is null)
                {
                    WpfMessageBox.Show(WpfWindow,
                        @"The bank account to reconcile is empty. Please select a bank account to reconcile.",
                        @"Issue loading bank account transactions",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        MessageBoxResult.OK,
                        MessageBoxOptions.None, 0, null);
                    return;
                }

                // The opening date is the query's start date and cannot be left out.
                if (BankAccountToReconcile.OpeningDate == null)
                {
                    WpfMessageBox.Show(WpfWindow,
                        @"The bank account to reconcile does not have an opening date. Please select a bank account to reconcile with an opening date.",
                        @"Issue loading bank account transactions",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        MessageBoxResult.OK,
                        MessageBoxOptions.None, 0, null);
                    return;
                }

                // Suppresses per-row change notifications while the query fills the collection,
                // then restores them after the read.
                ActivityTable.Rows.SuppressChangeNotifications = true;

                //need to get all unreconciled
                await ActivityTable.PrepareWahooQueryAndReadResults(
                    $"EXEC [dbo].[GetBankRecTransactions] @bankid = {BankAccountToReconcile.BankAccountInfoId}," +
                    @$"@startdate = N'{BankAccountToReconcile.OpeningDate.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'," +
                    @$"@enddate = N'{StatementDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'," +
                    "@recordtypes = 4, @datetype = 0");

                ActivityTable.Rows.SuppressChangeNotifications = false;

                //auto mark any currently uncleared records as cleared? but respect "0000-00-00"
                foreach (BankRecTransactions trans in ActivityTable.Rows)
                {
                    // Only rows whose cleared date equals this fixed DateTime are pre-checked;
                    // rows with a null or any other date are left unchecked and out of the totals.
                    if (trans.CheckCleared == new DateTime(1900, 1, 1))
                    {
                        trans.Cleared = true;
                        UpdateTotals(trans);
                        SelectedTransactions.Add(trans);
                    }
                }
                // Clears grid filters so every loaded row is visible after a load.
                ClearAllFilters();
                return;

            }
            catch (Exception err)
            {
                WpfMessageBox.Show(WpfWindow,
                                  @"There was an issue loading transactions for the selected bank account.",
                                  @"Issue loading bank account transactions",
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Error,
                                  MessageBoxResult.OK,
                                  MessageBoxOptions.None, 0, err
                              );
                return;
            }
            finally
            {
                HideBusy();
            }
        }
        else
        {
            try
            {
                ShowBusy("Loading transactions to unreconcile");
                ClearTotals(); //reset the totals
                if (BankAccountToReconcile is null)
                {
                    WpfMessageBox.Show(WpfWindow,
                        @"The bank account to reconcile is empty. Please select a bank account to reconcile.",
                        @"Issue loading bank account transactions",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        MessageBoxResult.OK,
                        MessageBoxOptions.None, 0, null);
                    return;
                }
                // The check runs before any query, so a reversed range loads nothing.
                if (EndDate < StartDate)
                {
                    WpfMessageBox.Show(WpfWindow,
                        @"The bank account to reconcile an ending date before the start date. Please correct and try again.",
                        @"Issue loading bank account transactions",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        MessageBoxResult.OK,
                        MessageBoxOptions.None, 0, null);
                    return;
                }

                // Unreconcile mode uses the user's StartDate and EndDate and the date type from
                // SelectedUnrecDateMode; here notifications are restored only after the marking
                // loop.
                ActivityTable.Rows.SuppressChangeNotifications = true;

                //need to get all reconciled
                await ActivityTable.PrepareWahooQueryAndReadResults(
                    $"EXEC [dbo].[GetBankRecTransactions] @bankid = {BankAccountToReconcile.BankAccountInfoId}," +
                    $"@startdate = N'{StartDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'," +
                    $"@enddate = N'{EndDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'," +
                    "@recordtypes = 1," +
                    $"@datetype ={(int.TryParse(SelectedUnrecDateMode, out int dateType) ? dateType : 0)}");


                //auto mark any currently uncleared records as cleared? but respect "0000-00-00"
                foreach (BankRecTransactions trans in ActivityTable.Rows)
                {
                    // Any row with a cleared date is pre-checked and counted, so the totals start
                    // at the full amount already reconciled.
                    if (trans.CheckCleared is not null)
                    {
                        trans.Cleared = true;
                        UpdateTotals(trans);
                        SelectedTransactions.Add(trans);
                    }
                }
                ClearAllFilters();
                ActivityTable.Rows.SuppressChangeNotifications = false;
                return;
            }
            catch (Exception err)
            {
                WpfMessageBox.Show(WpfWindow,
                                  @"There was an issue loading transactions for the selected bank account.",
                                  @"Issue loading bank account transactions",
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Error,
                                  MessageBoxResult.OK,
                                  MessageBoxOptions.None, 0, err
                              );
                return;
            }
            finally
            {
                HideBusy();
            }
        }
    }

    /// <summary>
    /// Does nothing unless the bound window is a BankReconciliationWindow.
    /// </summary>
    public void ClearAllFilters()
    {
        //assumes the open window
        if (WpfWindow is not BankReconciliationWindow window) { return; }
        // Reaches into the window's grid directly, so this depends on that window exposing
        // BankRecTransGrid.
        window.BankRecTransGrid.ClearFilters();
    }

    /// <summary>
    /// Adds a row's amount to the matching total when the row is cleared, and subtracts it when it
    /// is not, so a check followed by an uncheck of the same row nets to zero.
    /// </summary>
    public void UpdateTotals(BankRecTransactions? currentTrans)
    {
        // The null-forgiving operator means a null argument throws here rather than being skipped.
        decimal currentTransAmt = currentTrans!.Amount;
        // Example: an uncleared row of 200 contributes -200, which removes what a cleared call had
        // added.
        if (!currentTrans.Cleared) //negative amounts when unreconciled
        { currentTransAmt *= -1; }

        // Transaction types not listed in this switch change neither total.
        switch (currentTrans.TransactionType)
        {
            case BankRecTransactionTypes.DisbursementJournal:
            case BankRecTransactionTypes.PurchaseJournal:
            case BankRecTransactionTypes.CashDisbursementJournal:
            case BankRecTransactionTypes.InterOfficeDisbursementJournal:
            case BankRecTransactionTypes.PennyLine:
            case BankRecTransactionTypes.CreditCard:
                TotalPayments += currentTransAmt;
                break;
            case BankRecTransactionTypes.DepositEntry:
                TotalDeposits += currentTransAmt;
                break;
            // The sign of the raw Amount, not of the adjusted value, decides whether a general
            // journal row is a deposit or a payment.
            case BankRecTransactionTypes.GeneralJournal:
                if (currentTrans.Amount >= 0)
                {
                    TotalDeposits += currentTransAmt;
                }
                else
                {
                    // Subtracting makes a negative entry count as a positive payment: a cleared
                    // row of -50 gives -50, and TotalPayments -= -50 adds 50.
                    TotalPayments -= currentTransAmt;
                }
                break;
        }
    }

    /// <summary>
    /// Setting the properties rather than the fields raises change notifications, so
    /// StatementDifference and CanReconcile refresh.
    /// </summary>
    private void ClearTotals()
    {
        TotalDeposits = 0m;
        TotalPayments = 0m;
    }

    /// <summary>
    /// Runs when the window loads; on any failure it logs, shows the error and closes the window.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            // The base load runs first, before the tables are configured or queried.
            await base.OnLoadedAsync(passed);
            ShowBusy("Loading bank reconciliation information");

            WahooTableConfiguration(ActivityTable);
            // Security rights are refreshed for the bank reconciliation menu entry before any
            // account data is read.
            RefreshUserSecurityRights(Galteza.Data.Tables.MenuId.BankReconciliation);

            WahooTableConfiguration(BankAccountInfoTable);
            BankAccountInfoTable.Rows.SuppressChangeNotifications = true;

            // Only accounts not marked closed are offered for selection.
            await BankAccountInfoTable.PrepareWahooQueryAndReadResults("select * from BankAccountInfo where IsClosed = 0");

            BankAccountInfoTable.Rows.SuppressChangeNotifications = false;

            // Hidden here on success and again in the catch, since there is no finally block.
            HideBusy();
        }
        catch(Exception ex)
        {
            // The logger may be null, in which case nothing is logged.
            _logger?.LogError(ex, "Unable to load Bank Reconciliation.");
            WpfMessageBox.Show(WpfWindow,
                "Unable to load Bank Reconciliation.",
                "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
            HideBusy();
            // Marks loading as completed before closing, even though the load failed.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }
}
