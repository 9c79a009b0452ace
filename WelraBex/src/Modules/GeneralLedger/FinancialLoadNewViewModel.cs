/*
 * Backs the window where each fund's fiscal-year financials are added, cleared, opened for editing
 * and saved. OnLoadedAsync loads rights, configures both tables, loads the GL account tree and
 * then calls LoadGridDataAsync, which reads every Financials and Funds row and links each
 * financial to its fund. CreateFinancials adds at most one unsaved row. SaveFinancialsAsync walks
 * that fund's account tree into the five account lists and, in one transaction, writes the
 * financial with budget and balance sheet lines that are copied from an earlier year, built from
 * those lists, or left out. ClearFinancials only removes rows in memory, and the save deletes
 * their child rows.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using Galteza.Data;
using Galteza.Data.Common;
using SharedCode;
using System.Collections.Immutable;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Metadata;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using System.Xml.Linq;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class FinancialLoadNewViewModel : GaltezaBaseViewModel
    { 
        // Track which financial was last loaded for editing — used to enforce unload-before-delete.
        private int _financialIdInUse;
        /// <summary>
        /// Holds the budget and balance sheet tables of the financial being created.
        /// SaveFinancialsAsync assigns it before it fills the account lists, and CreateEmptyBudget
        /// and CreateBalanceSheetLines add rows to it. It is null until the first save with a new
        /// financial; the helpers reach it through ?., so they add nothing while it is null.
        /// </summary>
        private FinancialData _fdbs;

        /// <summary>
        /// Null when the designer constructor is used, so every call on it goes through ?..
        /// </summary>
        private readonly ILogger<FinancialLoadNewViewModel>? _logger;
        /// <summary>
        /// Supplies the GL account tree. OnLoadedAsync loads it, and SaveFinancialsAsync looks up
        /// the fund's account in it. The designer constructor leaves it null, and OnLoadedAsync
        /// checks for that.
        /// </summary>
        private readonly GlAcctData _glAcctData;

        /// <summary>
        /// Filled by LoadGridDataAsync with every fund. FundNumber comes from the joined GL
        /// account's Acct1, or is an empty string when the fund's AccountLink matches no account.
        /// </summary>
        public WahooTable<Funds> FundsTable { get; } = new WahooTable<Funds>();

        /// <summary>
        /// Holds every Financials row read from the database plus any unsaved new row.
        /// SaveFinancialsAsync reads its DelRows to find the financials whose child rows must be
        /// deleted.
        /// </summary>
        public WahooTable<Financials> FinancialTable { get; } = new WahooTable<Financials>();

        /// <summary>
        /// The financials listed as copy sources. LoadGridDataAsync and
        /// RefillExistingFinancialsList rebuild it from FinancialTable, optionally for one fund
        /// only, with non-retired rows ahead of retired ones.
        /// </summary>
        public SynchronizedObservableCollection<Financials> ExistingFinancials { get; } = new SynchronizedObservableCollection<Financials>();
        /// <summary>
        /// These five lists are rebuilt from the fund's account tree on each save of a new
        /// financial. CreateEmptyBudget and CreateBalanceSheetLines then read them, so they hold
        /// only the accounts of the last fund saved.
        /// </summary>
        public SynchronizedObservableCollection<GLAccts> RevenueAccts { get; } = new SynchronizedObservableCollection<GLAccts>();
        public SynchronizedObservableCollection<GLAccts> ExpenseAccts { get; } = new SynchronizedObservableCollection<GLAccts>();
        public SynchronizedObservableCollection<GLAccts> AssetAccts { get; } = new SynchronizedObservableCollection<GLAccts>();
        public SynchronizedObservableCollection<GLAccts> LiabilitiesAccts { get; } = new SynchronizedObservableCollection<GLAccts>();
        public SynchronizedObservableCollection<GLAccts> FundEquityAccts { get; } = new SynchronizedObservableCollection<GLAccts>();

        /// <summary>
        /// The row selected in the financials grid. CreateFinancials points it at the new row, and
        /// LoadGridDataAsync reselects the reloaded row that has the same FinancialId.
        /// </summary>
        [ObservableProperty]
        private Financials? _selectedFinancial;

        /// <summary>
        /// The earlier financial whose balance sheet and budget SaveFinancialsAsync copies when
        /// UsePreviousYear is set. It must belong to the same fund as the new financial.
        /// </summary>
        [ObservableProperty]
        private Financials? _selectedExistingFinancial;

        /// <summary>
        /// CreateEmpty, UsePreviousYear and UseDefault act as one choice: whenever one becomes
        /// true, its change handler sets the other two to false. Setting one to false changes
        /// nothing else, so all three can be false. SaveFinancialsAsync treats that case like
        /// CreateEmpty.
        /// </summary>
        [ObservableProperty]
        private bool _createEmpty;
        /// <summary>
        /// Clearing the other two re-enters their handlers with false, and those handlers do
        /// nothing, so the calls go no deeper.
        /// </summary>
        partial void OnCreateEmptyChanged(bool value) { if (value) { UsePreviousYear = false; UseDefault = false; } }

        [ObservableProperty]
        private bool _usePreviousYear;
        partial void OnUsePreviousYearChanged(bool value) { if (value) { CreateEmpty = false; UseDefault = false; } }

        /// <summary>
        /// The choice in effect when the window opens: lines are built from the fund's account
        /// tree.
        /// </summary>
        [ObservableProperty]
        private bool _useDefault = true;
        partial void OnUseDefaultChanged(bool value) { if (value) { CreateEmpty = false; UsePreviousYear = false; } }

        /// <summary>
        /// Leaves _logger and _glAcctData null.
        /// </summary>
        public FinancialLoadNewViewModel()
        {
            // For the designer.
        }

        /// <summary>
        /// Runtime constructor. It runs the parameterless constructor first.
        /// </summary>
        public FinancialLoadNewViewModel(ILogger<FinancialLoadNewViewModel> logger, GlAcctData glAcctData) : this()
        {
            _logger = logger;
            _glAcctData = glAcctData;
        }

        /// <summary>
        /// Checks run in a fixed order: permission, unsaved row, the reset of the in-use id,
        /// missing id, row in use, then a confirmation. Nothing here issues a database command. At
        /// the next save, SaveFinancialsAsync deletes the Budget and BalanceSheetLines rows for the
        /// ids in FinancialTable.DelRows. A stored row whose IsCreated is not true passes every
        /// check and is left as it is.
        /// </summary>
        [RelayCommand]
        private void ClearFinancials(Financials param)
        {
            if (!UserCanDelete)
            {
                _ = WpfMessageBox.Show(WpfWindow,
                    $"You do not have permission to delete this financial. {Environment.NewLine} Please contact your administrator.",
                    " Cannot Clear Financial", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // A row added by CreateFinancials and never saved has nothing stored, so it is simply
            // dropped from the table before the in-use and date checks.
            if (param.IsNewRecord())
            {
                FinancialTable.DeleteRow(param);
                return;
            }

            // When there are no open financial editors, clear the tracked id even if the
            // editor window was closed without firing CloseCommand (e.g. double-click close).
            if (Application.Current.Windows.OfType<FinancialEditWindow>().Any() == false)
            {
                _financialIdInUse = 0;
            }

            // Refuses a stored row that carries no id.
            if (param.FinancialId == 0)
            {
                _ = WpfMessageBox.Show(WpfWindow,
                    $"There are no financials created for this fund.{Environment.NewLine}" +
                    "Unable to clear selected financial.",
                    "Cannot Clear Financial", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // LoadFundAsync sets _financialIdInUse. The reset above clears it once no
            // FinancialEditWindow is open, so this check blocks only while an editor is showing.
            if (param.FinancialId == _financialIdInUse)
            {
                _ = WpfMessageBox.Show(WpfWindow,
                    $"This financial is currently being edited.{Environment.NewLine}" +
                    "Unable to clear selected financial.",
                    "Cannot Clear Financial", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Past years get a stronger warning. That warning is shown when ValidateEffDate on the
            // fiscal-year start returns BeforeFiscalYear, BeforeLastReconciliation or Error; any
            // other result shows the ordinary confirmation. In both cases only Yes continues.
            if (param.IsCreated == true)
            {
                StaticCode.DateCheckResult test = StaticCode.ValidateEffDate(param.FiscalYear);

                if (test == StaticCode.DateCheckResult.BeforeFiscalYear
                    || test == StaticCode.DateCheckResult.BeforeLastReconciliation
                    || test == StaticCode.DateCheckResult.Error)
                {
                    if (WpfMessageBox.Show(WpfWindow,
                        $"The selected fund's fiscal year start {param.FiscalYear:MM/dd/yyyy} is less than the " +
                        $"current fiscal year start of {StaticData.SysFiscalYearStartDate:MM/dd/yyyy}." +
                        $"{Environment.NewLine}" +
                        "You can still clear the years financial settings, but it is very unusual." +
                        $"{Environment.NewLine}" +
                        "Are you sure you want to clear the settings?",
                        "Previous Fiscal Year Warning", MessageBoxButton.YesNo, MessageBoxImage.Error) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                else
                {
                    Window owner = WpfWindow;
                    if (WpfMessageBox.Show(owner, $"It is a lot of work to setup a years financials." +
                        $"{Environment.NewLine}" +
                        $"Are you determined to clear all the settings for fund {param.Fund?.FundNumber} for fiscal year " +
                        $"starting {param.FiscalYear:MM/dd/yyyy}?",
                        "Confirm Fiscal Year Selected", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                try
                {
                    // Removed from both the table and the displayed list. The database rows stay
                    // until the next save.
                    FinancialTable.DeleteRow(param);
                    ExistingFinancials.Remove(param);
                }
                catch (Exception ex)
                {
                    HideBusy();
                    _logger?.LogError(ex, $" There was an issue clearing the financials.");
                    _ = WpfMessageBox.Show(WpfWindow, $" There was an issue clearing the financials. {Environment.NewLine}" +
                        $" Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                }
            }
        }

        /// <summary>
        /// Adds one unsaved row to FinancialTable and refuses while another new row exists,
        /// matching SaveFinancialsAsync, which handles only the first new row it finds. The
        /// fiscal-year start defaults to one year after the system start, or one year from now when
        /// that is null. For example, a system start of 07/01/2024 gives 07/01/2025, which ends
        /// 06/30/2026, so FiscalYearInt is 2026.
        /// </summary>
        [RelayCommand]
        private void CreateFinancials()
        {
            // Users without edit rights get no message; the command just does nothing.
            if (!UserCanEdit) { return; }
            if (FinancialTable.Rows.Any(ca => ca.IsNewRecord()))
            {
                _ = WpfMessageBox.Show(WpfWindow, "Cannot create another financial until the current financial has been saved.",
                    "Already adding", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            Financials newFinancial = FinancialTable.NewRow(forceNewRecord: true);

            //We can't have just 1 fiscal year, because it won't work if they change fund due to it copying from the accounting year
            newFinancial.FiscalYear = (StaticData.SysFiscalYearStartDate ?? DateTime.Now).AddYears(1);
            // FiscalYearInt names the year in which the fiscal year ends. A start of 07/01/2024
            // ends 06/30/2025, so it is 2025. A start of 01/01/2024 ends 12/31/2024, so it stays
            // 2024. The same rule appears below and in LoadGridDataAsync.
            if ((newFinancial.FiscalYear.AddYears(1).AddDays(-1)).Year > newFinancial.FiscalYear.Year)
            {
                newFinancial.FiscalYearInt = newFinancial.FiscalYear.Year + 1;
            }
            else
            {
                newFinancial.FiscalYearInt = newFinancial.FiscalYear.Year;
            }

            // IsCreated stays false until SaveFinancialsAsync has written the lines. Retired
            // starts false.
            newFinancial.IsCreated = false;
            newFinancial.Retired = false;
            SelectedFinancial = newFinancial;
            // Called without a fund, so the list shows every financial, the new row included.
            RefillExistingFinancialsList();
            ((FinancialLoadNewWindow)WpfWindow).FinancialDataGrid.ExpandAndScrollToRecord(newFinancial);
        }

        /// <summary>
        /// Writes all pending FinancialTable changes inside one database transaction begun through
        /// WahooConnection; for a new financial, its budget and balance sheet lines go in the same
        /// transaction. Validation failures return before the transaction begins, so nothing is
        /// written. An exception inside rolls back the transaction if one was begun and is rethrown
        /// to the outer catch, which logs it and shows it to the user.
        /// </summary>
        [RelayCommand]
        private async Task SaveFinancialsAsync()
        {
            try
            {
                ShowBusy("Saving Financials");
                // Stays 0 until a transaction begins. The inner catch uses that to decide whether
                // to roll back.
                int transId = 0;
                try
                {

                    // Ids of the financials removed by ClearFinancials. They are read before the
                    // table is updated and used after it to delete the matching Budget and
                    // BalanceSheetLines rows. For example, ids 12 and 15 give "12,15". An empty
                    // string skips those deletes.
                    string deletedIdsStr = string.Join(',', FinancialTable.DelRows.Select(f => f.FinancialId));
                    // Only the first new row is handled; CreateFinancials never allows more than
                    // one.
                    Financials? newFinancial = FinancialTable.Rows.FirstOrDefault(fd => fd.IsNewRecord());
                    if (newFinancial != null)
                    {
                        if (newFinancial.Fund == null)
                        {
                            HideBusy();
                            _ = WpfMessageBox.Show(WpfWindow, "No fund selected for the new financial. Select a fund from the dropdown.", "No Fund Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        // The question is asked only when the month differs from the configured
                        // start month. Answering No cancels the whole save.
                        if (newFinancial.FiscalYear.Month != StaticData.SysFiscalYearStartMonthNumber && WpfMessageBox.Show(WpfWindow,
                                "The entered fiscal year start month does not match the current start month in settings." + Environment.NewLine +
                                "This is unusual when creating financials for a fiscal year. Click Yes to continue or No to cancel.",
                                "Fiscal Year Start Mismatch", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        {
                            HideBusy();
                            return;
                        }

                        ShowBusy("Creating the budget and balance sheet");
                        //Create the budget and balance sheets
                        newFinancial.FundId = newFinancial.Fund.FundId;
                        // _fdbs is built for the new row's FinancialId and loaded before any line
                        // is added. The copy loop and the helper methods then append to its
                        // tables.
                        _fdbs = new FinancialData(WahooConnection, newFinancial.FinancialId);
                        await _fdbs.LoadFinancialData(_glAcctData);

                        // The fund's AccountLink names the top account of its subtree. Without
                        // that account the lists cannot be built, so the save stops before any
                        // transaction begins.
                        GLAccts? acct = _glAcctData?.GetGlAcctsFromId(newFinancial.Fund.AccountLink);
                        if (acct == null) 
                        {
                            _ = WpfMessageBox.Show(WpfWindow, $"Problem Loading requested fund information to create the new financials", "Loading Problem",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy();
                            return;
                        }
                        // Cleared so that accounts from a fund saved earlier in this window do not
                        // carry over.
                        RevenueAccts.Clear();
                        ExpenseAccts.Clear();
                        AssetAccts.Clear();
                        LiabilitiesAccts.Clear();
                        FundEquityAccts.Clear();
                        //Look at all the accts and summarize the needed accounts for the budget.
                        foreach (GLAccts acct2 in acct.ChildAccountList)
                        {
                            if (acct2.ChildAccountList != null)
                            {
                                foreach (GLAccts acct3 in acct2.ChildAccountList)
                                {
                                    if (acct3.ChildAccountList != null)
                                    {
                                        foreach (GLAccts acct4 in acct3.ChildAccountList)
                                        {
                                            if (acct4.ChildAccountList != null)
                                            {
                                                foreach (GLAccts acct5 in acct4.ChildAccountList)
                                                {
                                                    if (acct5.ChildAccountList != null)
                                                    {
                                                        foreach (GLAccts acct6 in acct5.ChildAccountList)
                                                        {
                                                            if (acct6.ChildAccountList != null)
                                                            {
                                                                foreach (GLAccts acct7 in acct6.ChildAccountList)
                                                                {                                                                 
                                                                    if (acct7.ChildAccountList != null)
                                                                    {
                                                                        if (acct7.AutoIncrementID != newFinancial.Fund.ExpenseCreditLink &&
                                                                                        acct7.AutoIncrementID != newFinancial.Fund.RevenueCreditLink)
                                                                        {
                                                                            if (acct7.AcctType?.ToUpper() == "R")
                                                                            {
                                                                                // continue moves on to the next acct7. The remaining
                                                                                // type tests could not match anyway, because one
                                                                                // AcctType value satisfies only one block.
                                                                                if (RevenueAccts.Any(an => an.AutoIncrementID == acct4.AutoIncrementID)) { continue; }
                                                                                RevenueAccts.Add(acct4);
                                                                            }

                                                                            if (acct7.AcctType?.ToUpper() == "X")
                                                                            {
                                                                                if (ExpenseAccts.Any(an => an.AutoIncrementID == acct4.AutoIncrementID)) { continue; }
                                                                                ExpenseAccts.Add(acct4);
                                                                            }

                                                                            if (acct7.AcctType?.ToUpper() == "A")
                                                                            {
                                                                                if (AssetAccts.Any(an => an.AutoIncrementID == acct3.AutoIncrementID)) { continue; }
                                                                                AssetAccts.Add(acct3);
                                                                            }

                                                                            if (acct7.AcctType?.ToUpper() == "L")
                                                                            {
                                                                                if (LiabilitiesAccts.Any(an => an.AutoIncrementID == acct3.AutoIncrementID)) { continue; }
                                                                                LiabilitiesAccts.Add(acct3);
                                                                            }

                                                                            if ((acct7.AcctType?.ToUpper() == "F") || (acct7.AcctType?.ToUpper() == "E"))
                                                                            {
                                                                                if (FundEquityAccts.Any(an => an.AutoIncrementID == acct3.AutoIncrementID)) { continue; }
                                                                                // Writes F or E onto the shared GLAccts object so
                                                                                // that CreateBalanceSheetLines can pick the line
                                                                                // category. The first level-seven account that
                                                                                // reaches an ancestor decides its value.
                                                                                acct3.AcctType = acct7.AcctType?.ToUpper() == "F" ? "F" : "E";
                                                                                FundEquityAccts.Add(acct3);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        } 
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Recomputed from FiscalYear as it stands at save time, using the same
                        // rule as CreateFinancials.
                        if ((newFinancial.FiscalYear.AddYears(1).AddDays(-1)).Year > newFinancial.FiscalYear.Year)
                        {
                            newFinancial.FiscalYearInt = newFinancial.FiscalYear.Year + 1;
                        }
                        else
                        {
                            newFinancial.FiscalYearInt = newFinancial.FiscalYear.Year;
                        }

                        // Copy branch. It requires a chosen earlier financial from the same fund
                        // and loads that financial's lines. Only then does it begin the
                        // transaction and write FinancialTable, and it builds the new lines after
                        // that write, so they read newFinancial.FinancialId as it stands
                        // afterwards.
                        if (UsePreviousYear)
                        {
                            if (SelectedExistingFinancial == null)
                            {
                                HideBusy();
                                _ = WpfMessageBox.Show(WpfWindow, "No existing financial selected for the new financial. Select an existing financial from the dropdown.",
                                    "No Existing Financial Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }

                            if (SelectedExistingFinancial.FundId != newFinancial.FundId)
                            {
                                HideBusy();
                                _ = WpfMessageBox.Show(WpfWindow, "The selected existing financial is not from the same fund." + Environment.NewLine + 
                                    "Make sure to select a financial that has the same fund as the new financial.",
                                    "Invalid Fund", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }

                            // Loaded before the transaction begins. A failure here reaches the
                            // outer catch with nothing written.
                            FinancialData previousFinancials = new(WahooConnection, SelectedExistingFinancial.FinancialId);
                            await previousFinancials.LoadFinancialData(_glAcctData);

                            transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
                            await FinancialTable.UpdateAsync(transId);

                            foreach (FdBalanceSheetLine line in previousFinancials.BalanceSheetTable.Rows)
                            {
                                // Balance sheet lines without a name are not copied.
                                if (!string.IsNullOrEmpty(line.LineName))
                                {
                                    FdBalanceSheetLine newLine = _fdbs.BalanceSheetTable.NewRow(forceNewRecord: true);
                                    newLine.LineCategory = line.LineCategory;
                                    newLine.LineName = line.LineName;
                                    newLine.LineItems = line.LineItems; // Assign the list of line items
                                    newLine.GlAcctsXml = line.GlAcctsXml;
                                    newLine.FinancialId = newFinancial.FinancialId;
                                }
                            }

                            if (previousFinancials.BudgetTable.Rows.Count > 0)
                            {
                                foreach (FdBudget budgetLine in previousFinancials.BudgetTable.Rows)
                                {
                                    // Each original line becomes one original line in the new
                                    // year. The earlier year's non-original rows are not copied;
                                    // their amounts are folded into this line below.
                                    if (budgetLine.IsOriginal)
                                    {
                                        FdBudget newBudgetLine = _fdbs.BudgetTable.NewRow(forceNewRecord: true);
                                        newBudgetLine.Account = budgetLine.Account;
                                        newBudgetLine.FinancialId = newFinancial.FinancialId;
                                        // The copied line takes effect at the new fiscal-year
                                        // start.
                                        newBudgetLine.EffDate = newFinancial.FiscalYear;
                                        if ((newFinancial.FiscalYear.AddYears(1).AddDays(-1)).Year > newFinancial.FiscalYear.Year)
                                        {
                                            newFinancial.FiscalYearInt = newFinancial.FiscalYear.Year + 1;
                                        }
                                        else
                                        {
                                            newFinancial.FiscalYearInt = newFinancial.FiscalYear.Year;
                                        }

                                        newBudgetLine.GlAcctId = budgetLine.GlAcctId;
                                        newBudgetLine.IsOriginal = true;
                                        newBudgetLine.IsExpense = budgetLine.IsExpense;
                                        newBudgetLine.LineNum = budgetLine.LineNum;

                                        // Example: an original amount of 1,000 with non-original
                                        // rows of 200 and -50 for the same GlAcctId gives 1,150.
                                        // With no such rows the sum is 0, and 1,000 carries over
                                        // unchanged.
                                        decimal? summation = previousFinancials.BudgetTable.Rows.Where(wh => wh.GlAcctId == budgetLine.GlAcctId && !wh.IsOriginal).Sum(sm => sm.BudgetAmt);
                                        newBudgetLine.BudgetAmt = budgetLine.BudgetAmt + summation;

                                        // All 72 T values are copied unchanged from the earlier
                                        // line.
                                        newBudgetLine.T1 = budgetLine.T1;
                                        newBudgetLine.T2 = budgetLine.T2;
                                        newBudgetLine.T3 = budgetLine.T3;
                                        newBudgetLine.T4 = budgetLine.T4;
                                        newBudgetLine.T5 = budgetLine.T5;
                                        newBudgetLine.T6 = budgetLine.T6;
                                        newBudgetLine.T7 = budgetLine.T7;
                                        newBudgetLine.T8 = budgetLine.T8;
                                        newBudgetLine.T9 = budgetLine.T9;
                                        newBudgetLine.T10 = budgetLine.T10;
                                        newBudgetLine.T11 = budgetLine.T11;
                                        newBudgetLine.T12 = budgetLine.T12;
                                        newBudgetLine.T13 = budgetLine.T13;
                                        newBudgetLine.T14 = budgetLine.T14;
                                        newBudgetLine.T15 = budgetLine.T15;
                                        newBudgetLine.T16 = budgetLine.T16;
                                        newBudgetLine.T17 = budgetLine.T17;
                                        newBudgetLine.T18 = budgetLine.T18;
                                        newBudgetLine.T19 = budgetLine.T19;
                                        newBudgetLine.T20 = budgetLine.T20;
                                        newBudgetLine.T21 = budgetLine.T21;
                                        newBudgetLine.T22 = budgetLine.T22;
                                        newBudgetLine.T23 = budgetLine.T23;
                                        newBudgetLine.T24 = budgetLine.T24;
                                        newBudgetLine.T25 = budgetLine.T25;
                                        newBudgetLine.T26 = budgetLine.T26;
                                        newBudgetLine.T27 = budgetLine.T27;
                                        newBudgetLine.T28 = budgetLine.T28;
                                        newBudgetLine.T29 = budgetLine.T29;
                                        newBudgetLine.T30 = budgetLine.T30;
                                        newBudgetLine.T31 = budgetLine.T31;
                                        newBudgetLine.T32 = budgetLine.T32;
                                        newBudgetLine.T33 = budgetLine.T33;
                                        newBudgetLine.T34 = budgetLine.T34;
                                        newBudgetLine.T35 = budgetLine.T35;
                                        newBudgetLine.T36 = budgetLine.T36;
                                        newBudgetLine.T37 = budgetLine.T37;
                                        newBudgetLine.T38 = budgetLine.T38;
                                        newBudgetLine.T39 = budgetLine.T39;
                                        newBudgetLine.T40 = budgetLine.T40;
                                        newBudgetLine.T41 = budgetLine.T41;
                                        newBudgetLine.T42 = budgetLine.T42;
                                        newBudgetLine.T43 = budgetLine.T43;
                                        newBudgetLine.T44 = budgetLine.T44;
                                        newBudgetLine.T45 = budgetLine.T45;
                                        newBudgetLine.T46 = budgetLine.T46;
                                        newBudgetLine.T47 = budgetLine.T47;
                                        newBudgetLine.T48 = budgetLine.T48;
                                        newBudgetLine.T49 = budgetLine.T49;
                                        newBudgetLine.T50 = budgetLine.T50;
                                        newBudgetLine.T51 = budgetLine.T51;
                                        newBudgetLine.T52 = budgetLine.T52;
                                        newBudgetLine.T53 = budgetLine.T53;
                                        newBudgetLine.T54 = budgetLine.T54;
                                        newBudgetLine.T55 = budgetLine.T55;
                                        newBudgetLine.T56 = budgetLine.T56;
                                        newBudgetLine.T57 = budgetLine.T57;
                                        newBudgetLine.T58 = budgetLine.T58;
                                        newBudgetLine.T59 = budgetLine.T59;
                                        newBudgetLine.T60 = budgetLine.T60;
                                        newBudgetLine.T61 = budgetLine.T61;
                                        newBudgetLine.T62 = budgetLine.T62;
                                        newBudgetLine.T63 = budgetLine.T63;
                                        newBudgetLine.T64 = budgetLine.T64;
                                        newBudgetLine.T65 = budgetLine.T65;
                                        newBudgetLine.T66 = budgetLine.T66;
                                        newBudgetLine.T67 = budgetLine.T67;
                                        newBudgetLine.T68 = budgetLine.T68;
                                        newBudgetLine.T69 = budgetLine.T69;
                                        newBudgetLine.T70 = budgetLine.T70;
                                        newBudgetLine.T71 = budgetLine.T71;
                                        newBudgetLine.T72 = budgetLine.T72;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Default and empty branch. The financial row is written first. With
                            // UseDefault, the lists built above become budget and balance sheet
                            // lines; otherwise the new financial gets no lines.
                            transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
                            await FinancialTable.UpdateAsync(transId);
                            if (UseDefault)
                            {
                                CreateEmptyBudget(newFinancial);
                                CreateBalanceSheetLines(newFinancial);
                            }
                        }

                        // Writes whatever lines were added to _fdbs, possibly none, in the same
                        // transaction. Only after that is the row marked as created and added to
                        // ExistingFinancials.
                        await _fdbs.SaveFinancialData(transId);
                        newFinancial.IsCreated = true;
                        ExistingFinancials.Add(newFinancial);
                    }
                    else
                    {
                        // Without a new row, only the edits and deletions in FinancialTable are
                        // written.
                        transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
                        await FinancialTable.UpdateAsync(transId);
                    }

                    // Child rows of the removed financials are deleted in the same transaction, so
                    // a failure rolls them back together with everything else.
                    if (!string.IsNullOrEmpty(deletedIdsStr))
                    {
                        // nameof yields the table names Budget and BalanceSheetLines. The list
                        // holds integer ids joined by commas.
                        await FinancialTable.PortalInterfaceCalls.ExecuteNonQueryAsync($"DELETE FROM {nameof(Budget)} WHERE FinancialId IN ({deletedIdsStr})", transactionId: transId);
                        await FinancialTable.PortalInterfaceCalls.ExecuteNonQueryAsync($"DELETE FROM {nameof(BalanceSheetLines)} WHERE FinancialId IN ({deletedIdsStr})", transactionId: transId);
                    }

                    // The commit runs only after every step above has succeeded.
                    await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
                }
                catch
                {
                    // Rolls back only a transaction that was begun. The validation returns never
                    // reach this point.
                    if (transId != 0)
                    {
                        await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                    }
                    throw;
                }

                // Shown only after the commit; a failure skips it and goes to the error dialog.
                await ShowSaveConfirmationAsync(WpfWindow, "The changes made to financials have been saved successfully.", "Changes saved successfully", MenuId.Maintenance);

                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy();
                _logger?.LogError(ex, "There was an issue saving the financials.");
                _ = WpfMessageBox.Show(WpfWindow, $"There was an issue saving the financials.", "Save Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }

        /// <summary>
        /// Opens the given financial in a FinancialEditWindow. Only one editor can be open at a
        /// time, and only when FinancialTable has no new row and no unsaved change. The id is then
        /// stored in _financialIdInUse, which makes ClearFinancials refuse that row, and the grid
        /// is reloaded.
        /// </summary>
        [RelayCommand]
        private async Task LoadFundAsync(Financials param)
        {
            if (Application.Current.Windows.OfType<FinancialEditWindow>().Any())
            {
                _ = WpfMessageBox.Show(WpfWindow,
                    $"You already have a budget loaded.{Environment.NewLine}" +
                    "Close the existing budget before loading a different one.",
                    "Budget Already Loaded", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (FinancialTable.Rows.Any(ca => ca.IsNewRecord()))
            {
                _ = WpfMessageBox.Show(WpfWindow,
                    $"Cannot edit the selected financial as there is a pending new financial.{Environment.NewLine}" +
                    "Click the Save button before editing financials.",
                    "New Financials Not Saved", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (FinancialTable.HasChanges())
            {
                _ = WpfMessageBox.Show(WpfWindow, 
                    $"Cannot edit the selected financial as there are pending changes.{Environment.NewLine}" +
                    "Click the Save button before editing financials.",
                    "Pending Changes", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The editor is owned by this window's owner and receives the FinancialId as its
            // parameter.
            GaltezaWindowService.CogShowWindow<FinancialEditWindow>(WpfWindow.Owner, param.FinancialId);
            _financialIdInUse = param.FinancialId;
            await LoadGridDataAsync();
        }

        /// <summary>
        /// Rereads every financial and fund and links each financial to its fund. It derives
        /// FiscalYearInt and DisplayString and rebuilds ExistingFinancials across all funds. Change
        /// notifications on FinancialTable and ExistingFinancials stay off during the rebuild. The
        /// finally block turns them back on and restores the selection, even after an error or the
        /// no-funds exit.
        /// </summary>
        private async Task LoadGridDataAsync()
        {
            // The selection is restored by FinancialId after the reread, not by object reference.
            int? holdSelectedFinancialId = SelectedFinancial?.FinancialId;

            try
            {
                ShowBusy("Loading Financial Budgets");
                ExistingFinancials.Clear();

                FinancialTable.Rows.SuppressChangeNotifications = true;
                await FinancialTable.PrepareWahooQueryAndReadResults(@"select * from Financials", 0);

                FundsTable.Rows.SuppressChangeNotifications = true;
                await FundsTable.PrepareWahooQueryAndReadResults(@"SELECT f.*, ISNULL(gla.Acct1, '') AS FundNumber FROM Funds AS f LEFT JOIN GLAccts AS gla ON gla.AutoIncrementID = f.AccountLink", 0);
                FundsTable.Rows.SuppressChangeNotifications = false;

                // With no funds the window closes at once; IsLoadedCompleted is set before Close.
                if (FundsTable.Rows.Count == 0)
                {
                    HideBusy();
                    _ = WpfMessageBox.Show(WpfWindow, "No funds were found, you need at least one fund to continue", "No Funds", MessageBoxButton.OK, MessageBoxImage.Error);
                    IsLoadedCompleted = true;
                    WpfWindow.Close();
                    return;
                }

                ExistingFinancials.SuppressChangeNotifications = true;
                foreach (Financials financial in FinancialTable.Rows)
                {
                    // Null when no fund matches FundId, which leaves the fund-number part of
                    // DisplayString empty.
                    financial.Fund = FundsTable.Rows.FirstOrDefault(fd => fd.FundId == financial.FundId);
                    if ((financial.FiscalYear.AddYears(1).AddDays(-1)).Year > financial.FiscalYear.Year)
                    {
                        financial.FiscalYearInt = financial.FiscalYear.Year + 1;
                    }
                    else
                    {
                        financial.FiscalYearInt = financial.FiscalYear.Year;
                    }
                    // Fund number, dash, FiscalYearInt. For example, fund 1000 with a 07/01/2024
                    // start shows 1000-2025.
                    financial.DisplayString = $"{financial.Fund?.FundNumber}" + "-" + $"{financial.FiscalYearInt.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)}";

                    financial.IsCreated = true;
                    if (financial.Retired == null)
                    {
                        financial.Retired = false;
                    }

                    // Reset after the assignments above so that the loaded rows start out marked
                    // unchanged.
                    financial.WahooModified = WahooRecordStatus.Unchanged;
                    ExistingFinancials.Add(financial);
                }

                // The later sort sets the main order, by fund number ignoring case. The year sort
                // orders rows within one fund only if the sort keeps equal keys in place.
                FinancialTable.Rows.SortDescending(f => f.FiscalYear);
                FinancialTable.Rows.Sort(f => f.Fund?.FundNumber, StringComparer.OrdinalIgnoreCase);

                ExistingFinancials.SortDescending(f => f.FiscalYear);
                // false sorts before true, so non-retired financials are listed first.
                ExistingFinancials.Sort(f => f.Retired ?? false);
            }
            catch (Exception ex)
            {
                HideBusy();
                _logger?.LogError(ex, "There was an issue loading the budget list.");
                _ = WpfMessageBox.Show(WpfWindow, "There was an issue loading the budget list.", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
            finally
            {
                FinancialTable.Rows.SuppressChangeNotifications = false;
                ExistingFinancials.SuppressChangeNotifications = false;
                if (holdSelectedFinancialId != null)
                {
                    // Null when the previously selected row is not among the reread rows.
                    SelectedFinancial = FinancialTable.Rows.FirstOrDefault(fd => fd.FinancialId == holdSelectedFinancialId);
                }
                HideBusy(false);
            }
        }

        /// <summary>
        /// Fills the 72 T values in six blocks of twelve. Each block has eight values of 8.3333 and
        /// four of 8.3334, which add up to exactly 100 (66.6664 + 33.3336).
        /// </summary>
        private static void SetTrendValues(Budget newRow)
        {
            newRow.T1 = 8.3333M; newRow.T2 = 8.3333M; newRow.T3 = 8.3333M; newRow.T4 = 8.3333M; newRow.T5 = 8.3333M; newRow.T6 = 8.3333M;
            newRow.T7 = 8.3333M; newRow.T8 = 8.3333M; newRow.T9 = 8.3334M; newRow.T10 = 8.3334M; newRow.T11 = 8.3334M; newRow.T12 = 8.3334M;

            newRow.T13 = 8.3333M; newRow.T14 = 8.3333M; newRow.T15 = 8.3333M; newRow.T16 = 8.3333M; newRow.T17 = 8.3333M; newRow.T18 = 8.3333M;
            newRow.T19 = 8.3333M; newRow.T20 = 8.3333M; newRow.T21 = 8.3334M; newRow.T22 = 8.3334M; newRow.T23 = 8.3334M; newRow.T24 = 8.3334M;

            newRow.T25 = 8.3333M; newRow.T26 = 8.3333M; newRow.T27 = 8.3333M; newRow.T28 = 8.3333M; newRow.T29 = 8.3333M; newRow.T30 = 8.3333M;
            newRow.T31 = 8.3333M; newRow.T32 = 8.3333M; newRow.T33 = 8.3334M; newRow.T34 = 8.3334M; newRow.T35 = 8.3334M; newRow.T36 = 8.3334M;

            newRow.T37 = 8.3333M; newRow.T38 = 8.3333M; newRow.T39 = 8.3333M; newRow.T40 = 8.3333M; newRow.T41 = 8.3333M; newRow.T42 = 8.3333M;
            newRow.T43 = 8.3333M; newRow.T44 = 8.3333M; newRow.T45 = 8.3334M; newRow.T46 = 8.3334M; newRow.T47 = 8.3334M; newRow.T48 = 8.3334M;

            newRow.T49 = 8.3333M; newRow.T50 = 8.3333M; newRow.T51 = 8.3333M; newRow.T52 = 8.3333M; newRow.T53 = 8.3333M; newRow.T54 = 8.3333M;
            newRow.T55 = 8.3333M; newRow.T56 = 8.3333M; newRow.T57 = 8.3334M; newRow.T58 = 8.3334M; newRow.T59 = 8.3334M; newRow.T60 = 8.3334M;

            newRow.T61 = 8.3333M; newRow.T62 = 8.3333M; newRow.T63 = 8.3333M; newRow.T64 = 8.3333M; newRow.T65 = 8.3333M; newRow.T66 = 8.3333M;
            newRow.T67 = 8.3333M; newRow.T68 = 8.3333M; newRow.T69 = 8.3334M; newRow.T70 = 8.3334M; newRow.T71 = 8.3334M; newRow.T72 = 8.3334M;
        }

        /// <summary>
        /// Adds one original budget line to _fdbs.BudgetTable for each expense account, then one
        /// for each revenue account. Each line gets the default trend values; no budget amount is
        /// set here. Line numbers restart at 1 for revenue, so three expense accounts are numbered
        /// 1 to 3 and two revenue accounts 1 to 2. Nothing is added while _fdbs is null.
        /// </summary>
        private void CreateEmptyBudget(Financials? newFinancial)
        {
            int lineNum = 1;
            foreach (GLAccts acct in ExpenseAccts)
            {
                FdBudget? newRow = _fdbs?.BudgetTable.NewRow(forceNewRecord: true);
                if (newRow != null)
                {
                    newRow.Account = acct;
                    if (newFinancial != null)
                    {
                        newRow.FinancialId = newFinancial.FinancialId;
                        newRow.EffDate = newFinancial.FiscalYear;
                    }
                    newRow.Name = acct.AcctName;
                    newRow.GlAcctId = acct.AutoIncrementID;
                    newRow.IsOriginal = true;
                    newRow.IsExpense = true;
                    newRow.LineNum = lineNum; lineNum++;
                    newRow.DisplayAccount = acct.DisplayAccount;
                    SetTrendValues(newRow);
                }
            }

            lineNum = 1;
            foreach (GLAccts acct in RevenueAccts)
            {
                FdBudget? newRow = _fdbs?.BudgetTable.NewRow(forceNewRecord: true);
                if (newRow != null)
                {
                    newRow.Account = acct;
                    newRow.Name = acct.AcctName;
                    newRow.GlAcctId = acct.AutoIncrementID;
                    newRow.IsOriginal = true;
                    if (newFinancial != null)
                    {
                        newRow.EffDate = newFinancial.FiscalYear;
                        newRow.FinancialId = newFinancial.FinancialId;
                    }
                    newRow.IsExpense = false;
                    newRow.DisplayAccount = acct.DisplayAccount;
                    newRow.LineNum = lineNum; lineNum++;
                    SetTrendValues(newRow);
                }
            }
        }

        /// <summary>
        /// Adds one balance sheet line per account in the asset, liability and fund equity lists,
        /// in that order. The category is A, L, or the F or E that SaveFinancialsAsync stored on
        /// the account. Each line holds a single item pointing at its account. A blank account name
        /// is replaced by DisplayAccount on the shared GLAccts object itself, so the change shows
        /// wherever that object is used. A null LineItems leaves the line with no item.
        /// </summary>
        private void CreateBalanceSheetLines(Financials newFinancial)
        {
            foreach (GLAccts acct in AssetAccts)
            {
                FdBalanceSheetLine? newRow = _fdbs?.BalanceSheetTable.NewRow(forceNewRecord: true);
                if (newRow != null)
                {
                    if (string.IsNullOrEmpty(acct.AcctName))
                    {
                        acct.AcctName = acct.DisplayAccount;
                    }
                    newRow.LineName = acct.AcctName;
                    newRow.LineCategory = "A";
                    if (newFinancial != null)
                    {
                        newRow.FinancialId = newFinancial.FinancialId;
                    }
                    newRow.LineItems?.Add(new FdBalanceSheetLineItem { GlAcctId = acct.AutoIncrementID });
                }
            }

            foreach (GLAccts acct in LiabilitiesAccts)
            {
                if (string.IsNullOrEmpty(acct.AcctName))
                {
                    acct.AcctName = acct.DisplayAccount;
                }
                FdBalanceSheetLine? newRow = _fdbs?.BalanceSheetTable.NewRow(forceNewRecord: true);
                if (newRow != null)
                {
                    newRow.LineName = acct.AcctName;
                    newRow.LineCategory = "L";
                    if (newFinancial != null)
                    {
                        newRow.FinancialId = newFinancial.FinancialId;
                    }
                    newRow.LineItems?.Add(new FdBalanceSheetLineItem { GlAcctId = acct.AutoIncrementID });
                }
            }

            foreach (GLAccts acct in FundEquityAccts)
            {
                if (string.IsNullOrEmpty(acct.AcctName))
                {
                    acct.AcctName = acct.DisplayAccount;
                }
                FdBalanceSheetLine? newRow = _fdbs?.BalanceSheetTable.NewRow(forceNewRecord: true);
                if (newRow != null)
                {
                    newRow.LineName = acct.AcctName;
                    newRow.LineCategory = acct.AcctType?.ToUpper() == "F" ? "F" : "E";
                    if (newFinancial != null)
                    {
                        newRow.FinancialId = newFinancial.FinancialId;
                    }
                    newRow.LineItems?.Add(new FdBalanceSheetLineItem { GlAcctId = acct.AutoIncrementID });
                }
            }
        }

        /// <summary>
        /// Narrows ExistingFinancials to the chosen fund and clears the chosen copy source if it
        /// belongs to another fund. Arguments that are not Funds are ignored.
        /// </summary>
        public void OnSelectedFundForNewFinancialChanged(object selected)
        {
            if (selected is Funds fundSelected)
            {
                RefillExistingFinancialsList(fundSelected.FundId);
                if (SelectedExistingFinancial?.FundId != fundSelected.FundId)
                {
                    SelectedExistingFinancial = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds ExistingFinancials from FinancialTable, including any unsaved new row. A null
        /// fundId keeps every row. Notifications stay off during the rebuild and the sorts.
        /// </summary>
        private void RefillExistingFinancialsList(int? fundId = null)
        {
            ExistingFinancials.SuppressChangeNotifications = true;
            ExistingFinancials.Clear();

            foreach (Financials fn in FinancialTable.Rows)
            {
                if (fundId != null && fn.FundId != fundId) { continue; }
                ExistingFinancials.Add(fn);
            }
            ExistingFinancials.SortDescending(f => f.FiscalYear);
            ExistingFinancials.Sort(f => f.Retired ?? false);
            ExistingFinancials.SuppressChangeNotifications = false;
        }

        /// <summary>
        /// Order: base load, security rights, table setup, GL account tree, then LoadGridDataAsync.
        /// Any failure is logged and shown, and the window closes with IsLoadedCompleted set.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);

                ShowBusy("Loading Financials");

                RefreshUserSecurityRights(MenuId.Maintenance);  // Load rights + Lock columns

                WahooTableConfiguration(FundsTable);
                WahooTableConfiguration(FinancialTable);

                // Skipped when _glAcctData is null, as it is with the designer constructor.
                if (_glAcctData != null)
                {
                    await _glAcctData.LoadDataAsync(WahooConnection);
                }
                await LoadGridDataAsync();

                HideBusy(false);
            }
            catch (Exception ex)
            {
                HideBusy();
                _logger?.LogError(ex, "Unable to load Financials Selection.");
                _ = WpfMessageBox.Show(WpfWindow, "Unable to load Financials Selection.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }

        /// <summary>
        /// The base class decides first. The unsaved-changes question is asked only when the base
        /// allows closing and FinancialTable has changes, and any answer other than Yes keeps the
        /// window open.
        /// </summary>
        public override async Task<bool> OnClosingAsync()
        {
            bool backLook = await base.OnClosingAsync();

            if (backLook && FinancialTable.HasChanges())
            {
                if (WpfMessageBox.Show(WpfWindow, $"There are unsaved changes. Are you sure you want to close the window?", "Unsaved Changes", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    return false; // Do not close the window
                }
            }
            return backLook;
        }

        /// <summary>
        /// Sets the selected row's Fund to the fund of the chosen copy source, whatever row is
        /// selected. For a new row this makes the same-fund check in SaveFinancialsAsync pass,
        /// because that method takes FundId from Fund.
        /// </summary>
        partial void OnSelectedExistingFinancialChanged(Financials? value)
        {
            if (value != null && SelectedFinancial != null)
            {
                SelectedFinancial.Fund = FundsTable.Rows.FirstOrDefault(fd => fd.FundId == value.FundId);
            }
        }
    }
}
