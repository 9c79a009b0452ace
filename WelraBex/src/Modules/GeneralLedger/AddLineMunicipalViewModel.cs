/*
 * Dialog view model that, for the financial editor passed in on load, either records an adjustment
 * against an existing budget line or adds a new original budget line for a chosen GL account.
 * OnLoadedAsync reads the editor's selected tab and picks the mode. In adjustment mode it offers
 * the editor's BudgetList for picking. In account mode it sets up the account picker filters.
 * AddNewLineAsync branches on the same tab, validates the selection and writes the row.
 * NewAdjustment_PropertyChanged keeps NewTotal in step while amounts are typed.
 * ReleasePropertyNotify must run before the dialog goes away so the handler subscriptions are
 * dropped.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiBase = CogUiFramework.CogUiBase;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class AddLineMunicipalViewModel : GaltezaBaseViewModel
    {
        #region ObservableProperties
        /// <summary>
        /// True in account mode and false in adjustment mode; set only in OnLoadedAsync.
        /// </summary>
        [ObservableProperty]
        private bool onBudgetLine;

        /// <summary>
        /// In account mode this holds the placeholder FdBudget created on load, and AddNewLineAsync
        /// fills its Account from SelectAcctId. In adjustment mode it is the line picked from
        /// SelectableBudgetLines.
        /// </summary>
        [ObservableProperty]
        private FdBudget? selectedBudgetLine;

        /// <summary>
        /// Gets or sets the pre-computed list of budget/financial items that this user can link to.
        /// </summary>
        [ObservableProperty]
        private SynchronizedObservableCollection<FdBudget>? selectableBudgetLines;

        /// <summary>
        /// Picker settings built in OnLoadedAsync, with SearchType set to PickValidAccountNumber;
        /// assigned only in account mode.
        /// </summary>
        [ObservableProperty]
        private AccountControlSettings? accountControlSet;

        /// <summary>
        /// Account picked in account mode. A change re-raises HasExpense and HasRevenue, and each
        /// of those runs a GL lookup through HasValidChildren.
        /// </summary>
        [NotifyPropertyChangedFor(nameof(HasExpense))]
        [NotifyPropertyChangedFor(nameof(HasRevenue))]
        [ObservableProperty]
        private int selectAcctId;

        [ObservableProperty]
        private string? boxText;

        [ObservableProperty]
        private string? editLineText;

        [ObservableProperty]
        private SynchronizedObservableCollection<FdBudget>? budgetList;

        [ObservableProperty]
        private bool onAdjustments;

        /// <summary>
        /// Bounded by MinEffDate and MaxEffDate, which OnLoadedAsync derives from the fiscal year.
        /// </summary>
        [ObservableProperty]
        private DateTime selectedEffDate = DateTime.Today;

        [ObservableProperty]
        private DateTime minEffDate;

        [ObservableProperty]
        private DateTime maxEffDate;

        /// <summary>
        /// Holds the amounts being entered for an adjustment. The parameterless constructor creates
        /// it and subscribes NewAdjustment_PropertyChanged, and AddNewLineAsync sets it to null
        /// once the adjustment row is built.
        /// </summary>
        [ObservableProperty]
        private FdBudget? newAdjustment;

        /// <summary>
        /// Running preview of the selected line's amounts plus the pending adjustment, recomputed
        /// by NewAdjustment_PropertyChanged and AddAdjustments.
        /// </summary>
        [ObservableProperty]
        private FdBudget newTotal = new FdBudget();

        [ObservableProperty]
        private decimal? currAdjustments = 0.0m;

        /// <summary>
        /// Source of BudgetAmt for a new line. CreateBudgetLine uses RevenueAmount or ExpenseAmount
        /// depending on the row's IsExpense.
        /// </summary>
        [ObservableProperty]
        private decimal? revenueAmount = 0.0m;

        [ObservableProperty]
        private decimal? expenseAmount = 0.0m;

        /// <summary>
        /// Limits the picker to account types R and X, the same codes HasValidChildren tests for.
        /// OnLoadedAsync adds the fund restriction later by mutating this instance.
        /// </summary>
        [ObservableProperty]
        private FilterSettings? filteredSettings = new FilterSettings() { ExcludeRetired = true, ValidAccountTypes = "RX" };

        #endregion ObservableProperties

        /// <summary>
        /// Both are recomputed on every read, so each binding refresh performs account lookups.
        /// </summary>
        public bool HasExpense => HasValidChildren(SelectAcctId, true);
        public bool HasRevenue => HasValidChildren(SelectAcctId, false);

        /// <summary>
        /// Financial editor that opened this dialog, taken from the argument of OnLoadedAsync. Most
        /// operations here read or modify its collections and its fdbs tables.
        /// </summary>
        public FinancialEditMunicipalViewModel? Cbvm { get; set; }

        private readonly ILogger<AddLineMunicipalViewModel>? _logger;
        private readonly GlAcctData? glAcctsData;

        /// <summary>
        /// Chains to the parameterless constructor first, so NewAdjustment and its handler exist
        /// before the logger and GL data are stored.
        /// </summary>
        public AddLineMunicipalViewModel(ILogger<AddLineMunicipalViewModel> logger, GlAcctData glacct) : this()
        {
            _logger = logger;
            glAcctsData = glacct;
        }

        public AddLineMunicipalViewModel()
        {
            NewAdjustment = new FdBudget();
            NewAdjustment.PropertyChanged += NewAdjustment_PropertyChanged;
        }

        /// <summary>
        /// Commits the dialog. Any validation failure shows a message and closes the window without
        /// a DialogResult. Only the success path at the end sets DialogResult to true, and both
        /// branches run through to that same success path.
        /// </summary>
        [RelayCommand]
        private async Task AddNewLineAsync()
        {
            // Reaching this branch means Cbvm is non-null, because the null-conditional comparison
            // is false whenever Cbvm is null.
            if (Cbvm?.SelectedMainTab == (int)FdDataTabIndex.Adjustments)
            {
                if (SelectedBudgetLine?.Account == null)
                {
                    CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, " No budget line selected. The adjustment will be discarded.", "No Budget Line Selected", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                    WpfWindow.Close();
                    return;
                }

                // Only the year part is compared. A date later than MaxEffDate but in the same
                // calendar year passes this check.
                if (SelectedEffDate.Year > MaxEffDate.Year)
                {
                    CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, " Invalid date selected. The adjustment will be discarded.", "Invalid Date", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                    WpfWindow.Close();
                    return;
                }

                try
                {
                    // From here on, edits to the chosen line also recompute NewTotal; the
                    // subscription is removed in ReleasePropertyNotify.
                    SelectedBudgetLine.PropertyChanged += NewAdjustment_PropertyChanged;

                    if (Cbvm.fdbs != null)
                    {
                        // The adjustment row copies account, expense flag and name from the
                        // selected line, and takes its date from SelectedEffDate rather than the
                        // fiscal year.
                        var newrow = Cbvm.fdbs.BudgetTable.NewRow(true);
                        newrow.Account = this.SelectedBudgetLine.Account;
                        newrow.FinancialId = Cbvm.SelectedFinancial?.FinancialId ?? 0;
                        newrow.IsExpense = this.SelectedBudgetLine.IsExpense;
                        newrow.EffDate = this.SelectedEffDate;
                        newrow.Name = this.SelectedBudgetLine.Name;

                        // asigned the accounts gl acct id so the new budget line is linked to the account
                        if (this.SelectedBudgetLine.Account != null)
                        {
                            newrow.GlAcctId = this.SelectedBudgetLine.Account.AutoIncrementID;
                        }

                        // Component amounts are copied only for a financial in detail mode;
                        // BudgetAmt is copied in both cases.
                        if (Cbvm.SelectedFinancial?.DetailMode == true) // Note on Detail Mode Budget -- labor, equipment, etc... are not supported  any more.
                        {
                            // Add data from the NewAdjustment to the new row in the remapped fields
                            newrow.LaborAmt = this.NewAdjustment?.LaborAmt;
                            newrow.EquipAmt = this.NewAdjustment?.EquipAmt;
                            newrow.MatAmt = this.NewAdjustment?.MatAmt;
                            newrow.VchAmt = this.NewAdjustment?.VchAmt;
                            newrow.MiscAmt = this.NewAdjustment?.MiscAmt;
                        }

                        // Budget amt - to - date
                        newrow.BudgetAmt = this.NewAdjustment?.BudgetAmt;

                        // Get the display string from account
                        newrow.DisplayAccount = newrow.Account?.Acct3 + "+" + newrow.Account?.Acct4;

                        // mark as adjustments
                        newrow.IsOriginal = false;

                        // The adjustment row is added to the editor's AdjustmentsList only; this
                        // branch makes no UpdateAsync call.
                        Cbvm.AdjustmentsList?.Add(newrow);
                    }

                    var matchingbl = Cbvm?.BudgetList?.FirstOrDefault(fd => fd.GlAcctId == SelectedBudgetLine.GlAcctId);

                    // Clearing this ends the adjustment entry. Because ReleasePropertyNotify later
                    // finds it null, the unsubscribe from this object is skipped there.
                    NewAdjustment = null;
                }
                catch (Exception ex)
                {
                    HideBusy(true);
                    _logger?.LogError(ex, " There was an issue adding the adjustment.");
                    CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, " There was an issue adding the adjustment. " + Environment.NewLine + " Please try again.", "Error", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 1, ex);
                    ReleasePropertyNotify();
                    WpfWindow.Close();
                    return;
                }
            }
            else
            {
                // A zero SelectAcctId means no account was picked; SelectedBudgetLine is never
                // null here after a normal load because OnLoadedAsync creates it.
                if (SelectedBudgetLine == null || SelectAcctId == 0)
                {
                    CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, " No budget line selected. The new line will be discarded.", "No Budget Line Selected", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                    WpfWindow.Close();
                    return;
                }

                try
                {
                    if (Cbvm == null) { throw new ArgumentNullException(); }
                    if (Cbvm.fdbs != null)
                    {
                        // The placeholder line takes its account from the picked id. The checks
                        // below run in order: fund match, account exists, not already budgeted,
                        // full-level account, not a closing account.
                        SelectedBudgetLine.Account = glAcctsData?.GetGlAcctsFromId(SelectAcctId);

                        // Check the proper fund
                        if (SelectedBudgetLine.Account?.Acct1 != Cbvm.SelectedFinancial?.Fund?.FundNumber)
                        {
                            CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, " The Selected account number is not in the current fund.  Please select a different account number to add to the budget", "Account Not in Fund", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                            WpfWindow.Close();
                            return;
                        }

                        if (SelectedBudgetLine.Account == null)
                        {
                            CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, " The Selected account number does not exists.  Please select a different account number to add to the budget", "Invalid Account Number", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                            WpfWindow.Close();
                            return;
                        }

                        // Check if account is already in the budget
                        var existbudgetline = Cbvm?.fdbs?.BudgetTable.Rows.FirstOrDefault(fd => fd.GlAcctId == SelectAcctId);
                        // Any existing row with this GlAcctId blocks the add, whether it is an
                        // original line or an adjustment, since all BudgetTable rows are searched.
                        if (existbudgetline != null)
                        {
                            CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, " The selected account number already exists in the budget.  Please select a different account number to add to the budget.", "Account Already Exists", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                            WpfWindow.Close();
                            return;
                        }

                        // Check for valid partial accounts -- only full account numbers can be added to the budget.
                        var selectedAccount = glAcctsData?.GetGlAcctsFromId(SelectAcctId);
                        if (selectedAccount != null)
                        {
                            // An account counts as full only when its level equals the number of
                            // levels the system uses; for example, with seven levels a level-5
                            // roll-up account is rejected.
                            if (selectedAccount.AcctLevel != AppSettings.SysNumberOfAccountLevelsUsed)
                            {
                                CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, " The selected account number is a partial account number.  Please select only full account numbers to add to the budget.  Unable to add account to the budget.", "Invalid Selected Account", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                                WpfWindow.Close();
                                return;
                            }

                        }

                        // Don't allow to add expense or revenue closing into budget
                        if (SelectedBudgetLine.Account.AutoIncrementID == Cbvm?.SelectedFinancial?.Fund?.ExpenseCreditLink
                        || SelectedBudgetLine.Account.AutoIncrementID == Cbvm?.SelectedFinancial?.Fund?.RevenueCreditLink)
                        {
                            CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, " The Selected account number is an expense or revenue closing account.  Unable to add account to the budget. ", "Cannot Add account", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                            WpfWindow.Close();
                            return;
                        }

                        // Exact match on X, so the account's type decides the expense flag that
                        // CreateBudgetLine puts on the row.
                        bool isexpense = SelectedBudgetLine.Account?.AcctType == "X";
                        await CreateBudgetLine(isexpense);
                    }
                }
                catch (Exception ex)
                {
                    HideBusy(true);
                    _logger?.LogError(ex, " There was an issue adding the budget line.");
                    CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, " There was an issue adding the budget line. " + Environment.NewLine + " Please try again.", "Error", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 1, ex);
                    WpfWindow.Close();
                    return;
                }
            }

            // Shared success path for both modes. It releases the handler subscriptions before
            // setting DialogResult, which closes the dialog.
            HideBusy(true);
            CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, " Successfully added the selected account to the list. ", "Account Added", System.Windows.MessageBoxButton.OK, MessageBoxImage.Information);
            ReleasePropertyNotify();
            // A true result lets the financial editor take its success path (scroll to the line,
            // rebuild the adjustments).
            WpfWindow.DialogResult = true;
        }

        /// <summary>
        /// Recomputes NewTotal whenever NewAdjustment or the subscribed SelectedBudgetLine raises
        /// PropertyChanged. It does nothing until both exist.
        /// </summary>
        private void NewAdjustment_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (NewAdjustment == null || SelectedBudgetLine == null) { return; }

            if (NewAdjustment != null)
            {
                // Null amounts count as zero. For example, an adjustment of 100 on a line whose
                // TotalWithAdj is 1,000 gives a NewTotal.BudgetAmt of 1,100.
                NewTotal.BudgetAmt = (NewAdjustment.BudgetAmt ?? 0) + (SelectedBudgetLine.TotalWithAdj ?? 0);
            }

            if (Cbvm != null)
            {
                // Detail mode on an expense line overrides the BudgetAmt set above with the sum of
                // the five component totals.
                if (Cbvm.SelectedFinancial?.DetailMode == true && SelectedBudgetLine.IsExpense)
                {
                    if (NewAdjustment != null)
                    {
                        NewTotal.LaborAmt = (NewAdjustment.LaborAmt ?? 0) + (SelectedBudgetLine.LaborAmt ?? 0);
                        NewTotal.EquipAmt = (NewAdjustment.EquipAmt ?? 0) + (SelectedBudgetLine.EquipAmt ?? 0);
                        NewTotal.MatAmt = (NewAdjustment.MatAmt ?? 0) + (SelectedBudgetLine.MatAmt ?? 0);
                        NewTotal.VchAmt = (NewAdjustment.VchAmt ?? 0) + (SelectedBudgetLine.VchAmt ?? 0);
                        NewTotal.MiscAmt = (NewAdjustment.MiscAmt ?? 0) + (SelectedBudgetLine.MiscAmt ?? 0);
                        // The adjustment's own BudgetAmt is rebuilt from its components. For
                        // example, labor 100 plus materials 50 gives 150.
                        NewAdjustment.BudgetAmt = (NewAdjustment.LaborAmt ?? 0) + (NewAdjustment.EquipAmt ?? 0) + (NewAdjustment.MatAmt ?? 0) + (NewAdjustment.VchAmt ?? 0) + (NewAdjustment.MiscAmt ?? 0);
                    }
                    // The components were just set from null-coalesced sums, so this sum is
                    // non-null in this path. For example, line labor 400 and materials 200 with
                    // the 100/50 adjustment gives 750.
                    NewTotal.BudgetAmt = NewTotal.LaborAmt + NewTotal.EquipAmt + NewTotal.MatAmt + NewTotal.VchAmt + NewTotal.MiscAmt;
                }
            }
        }

        /// <summary>
        /// Tests whether an account is, or has level-7 descendants of, the wanted type: X when
        /// isexpensetest is true, otherwise R. The comparison upper-cases the account's type first.
        /// An unknown id gives false.
        /// </summary>
        public bool HasValidChildren(int glaid, bool isexpensetest = false)
        {
            var acc = glAcctsData?.GetGlAcctsFromId(glaid);
            if (acc == null) { return false; }

            string childrenAcctType = isexpensetest ? "X" : "R";
            // A level-7 account is tested directly, since it has no level-7 children to gather.
            if (acc.AcctLevel == 7)
                return acc.AcctType?.ToUpper() == childrenAcctType;

            var level7Accounts = new List<GLAccts>();
            // GetLevelChildren fills the list through ref; the result is true as soon as any
            // gathered account matches the type.
            glAcctsData?.GetLevelChildren(acc, 7, ref level7Accounts);
            return level7Accounts.FirstOrDefault(fd => fd?.AcctType?.ToUpper() == childrenAcctType) != null;
        }

        /// <summary>
        /// Builds, lists, selects and saves one original budget line for the picked account. It
        /// returns silently if the line, the editor or its tables are missing.
        /// </summary>
        public async Task CreateBudgetLine(bool isexpense)
        {
            if (this.SelectedBudgetLine == null || Cbvm == null || Cbvm.fdbs == null) { return; }

            var newrow = Cbvm.fdbs.BudgetTable.NewRow(true);

            newrow.FinancialId = Cbvm.SelectedFinancial?.FinancialId ?? 0;

            // Set isexpense only if expense
            if (isexpense) { newrow.IsExpense = true; }

            newrow.Account = this.SelectedBudgetLine.Account;

            // Original lines are dated at the fiscal year value, unlike adjustments, which use
            // SelectedEffDate.
            newrow.EffDate = Cbvm.SelectedFinancial?.FiscalYear ?? DateTime.Today;
            newrow.Name = this.SelectedBudgetLine.Account?.AcctName;

            // Validate the selected account id
            if (SelectAcctId == 0)
            {
                // The row from NewRow has already been created at this point but is returned
                // without being added to the list or saved.
                CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Select a valid account number", "Invalid Account", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            if (SelectedBudgetLine.GlAcctId != SelectAcctId)
            {
                SelectedBudgetLine.GlAcctId = SelectAcctId;
            }
            // Keeping SelectedBudgetLine.GlAcctId equal to SelectAcctId makes the new row and the
            // placeholder refer to the same account.
            newrow.GlAcctId = this.SelectedBudgetLine.GlAcctId;

            // mark as original
            newrow.IsOriginal = true;

            // Set to the respective amount from the edit controls
            newrow.BudgetAmt = newrow.IsExpense ? ExpenseAmount : RevenueAmount;

            // Set to null if 0
            if (newrow.BudgetAmt == 0.0m)
            {
                // A zero amount is stored as null, so an untouched amount field saves no value.
                newrow.BudgetAmt = null;
            }

            // Get the display string from account
            newrow.DisplayAccount = newrow.Account?.DisplayAccount.Substring(4);

            // Every new original line gets the same T1–T72 defaults.
            SetTrendValues(newrow);

            Cbvm.BudgetList?.Add(newrow);
            // The sort key is a string made of the bool and Acct4, so it starts with False or
            // True. Non-expense lines sort ahead of expense lines, each ordered by Acct4. The
            // result is assigned to the editor as a new collection.
            Cbvm.BudgetList = Cbvm.BudgetList?.OrderBy(st => st.IsExpense + st.Account?.Acct4).ToWahooObservableCollection();         
            Cbvm.SelectedBudgetLine = newrow;

            // The row is saved only after it is listed and selected, so a failure here reaches the
            // caller's catch with the row already visible in the editor.
            await Cbvm.fdbs.BudgetTable.UpdateAsync(newrow, 0);
        }

        /// <summary>
        /// Recomputes the selected line's TotalWithAdj as its base BudgetAmt plus all non-original
        /// rows for the same account dated on or before SelectedEffDate. For example, base 1,000
        /// with adjustments 200 and -50 gives 1,150.
        /// </summary>
        public void AddAdjustments()
        {
            var sumadjustments = Cbvm?.fdbs?.BudgetTable.Rows
                .Where(wh => wh.GlAcctId == SelectedBudgetLine?.GlAcctId && !wh.IsOriginal && wh.EffDate <= SelectedEffDate)
                .Sum(sm => sm.BudgetAmt);

            // Sum skips null amounts. A missing editor or table yields a null sum, which becomes 0
            // here.
            decimal adjustmentTotal = sumadjustments.GetValueOrDefault();

            if (SelectedBudgetLine != null)
            {
                SelectedBudgetLine.TotalWithAdj = adjustmentTotal + (SelectedBudgetLine.BudgetAmt ?? 0);

                // Lifted nullable addition: if NewAdjustment or its BudgetAmt is null,
                // NewTotal.BudgetAmt becomes null. This is computed before the zero-to-null step
                // below.
                NewTotal.BudgetAmt = SelectedBudgetLine.TotalWithAdj + NewAdjustment?.BudgetAmt;

                if (SelectedBudgetLine.TotalWithAdj == 0.0m)
                {
                    SelectedBudgetLine.TotalWithAdj = null;
                }
            }
        }

        /// <summary>
        /// Fills the 72 trend slots in six repeating blocks of twelve: eight slots of revtrend then
        /// four of exptrend.
        /// </summary>
        public void SetTrendValues(Budget newrow)
        {
            // With scale 4 these are 8.3333 and 8.3334. Each block of twelve sums to 8 × 8.3333 +
            // 4 × 8.3334 = 100.0000 exactly.
            var revtrend = new decimal(83333, 0, 0, false, 4);
            var exptrend = new decimal(83334, 0, 0, false, 4);

            newrow.T1 = newrow.T2 = newrow.T3 = newrow.T4 = newrow.T5 = newrow.T6 = newrow.T7 = newrow.T8 = revtrend;
            newrow.T9 = newrow.T10 = newrow.T11 = newrow.T12 = exptrend;
            newrow.T13 = newrow.T14 = newrow.T15 = newrow.T16 = newrow.T17 = newrow.T18 = newrow.T19 = newrow.T20 = revtrend;
            newrow.T21 = newrow.T22 = newrow.T23 = newrow.T24 = exptrend;
            newrow.T25 = newrow.T26 = newrow.T27 = newrow.T28 = newrow.T29 = newrow.T30 = newrow.T31 = newrow.T32 = revtrend;
            newrow.T33 = newrow.T34 = newrow.T35 = newrow.T36 = exptrend;
            newrow.T37 = newrow.T38 = newrow.T39 = newrow.T40 = newrow.T41 = newrow.T42 = newrow.T43 = newrow.T44 = revtrend;
            newrow.T45 = newrow.T46 = newrow.T47 = newrow.T48 = exptrend;
            newrow.T49 = newrow.T50 = newrow.T51 = newrow.T52 = newrow.T53 = newrow.T54 = newrow.T55 = newrow.T56 = revtrend;
            newrow.T57 = newrow.T58 = newrow.T59 = newrow.T60 = exptrend;
            newrow.T61 = newrow.T62 = newrow.T63 = newrow.T64 = newrow.T65 = newrow.T66 = newrow.T67 = newrow.T68 = revtrend;
            newrow.T69 = newrow.T70 = newrow.T71 = newrow.T72 = exptrend;
        }

        /// <summary>
        /// Detaches NewAdjustment_PropertyChanged from whichever of the two objects is still set; a
        /// null object is skipped.
        /// </summary>
        public void ReleasePropertyNotify()
        {
            if (SelectedBudgetLine != null)
            {
                SelectedBudgetLine.PropertyChanged -= NewAdjustment_PropertyChanged;
            }

            if (NewAdjustment != null)
            {
                NewAdjustment.PropertyChanged -= NewAdjustment_PropertyChanged;
            }
        }

        #region BaseViewModel methods
        /// <summary>
        /// Prepares the dialog from the editor passed in. Each early exit sets IsLoadedCompleted
        /// and closes the window.
        /// </summary>
        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                ShowBusy("Generating unused budget lines");

                await base.OnLoadedAsync(passed);

                // cast to the view model
                this.Cbvm = passed as FinancialEditMunicipalViewModel;

                // A null or wrong-typed argument fails the cast, and the dialog closes without
                // loading.
                if (Cbvm == null)
                {
                    HideBusy(false);
                    IsLoadedCompleted = true;
                    WpfWindow.Close();
                    return;
                }

                // for account control
                if (glAcctsData != null)
                {
                    // GL data must be loaded before the lookups used by HasValidChildren and
                    // AddNewLineAsync.
                    await glAcctsData.LoadDataAsync(WahooConnection);
                }

                // Set the value from the fiscal year
                MinEffDate = Cbvm.SelectedFinancial?.FiscalYear ?? DateTime.Today;
                SelectedEffDate = MinEffDate;
                // The range spans one fiscal year: from MinEffDate to one day before the same date
                // a year later.
                MaxEffDate = MinEffDate.AddYears(1);
                MaxEffDate = MaxEffDate.AddDays(-1);

                BudgetList = new SynchronizedObservableCollection<FdBudget>();
                // The list assigned first is replaced at once, so BudgetList refers to the
                // editor's own collection.
                BudgetList = Cbvm.BudgetList;

                // A fresh placeholder gives account mode an object whose Account AddNewLineAsync
                // can fill.
                SelectedBudgetLine = new FdBudget();

                // Budget Line control mode
                if (Cbvm.SelectedMainTab == (int)FdDataTabIndex.Adjustments)
                {
                    // Adjustment mode: the picker shows the editor's existing budget lines instead
                    // of GL accounts.
                    this.OnBudgetLine = false;
                    this.BoxText = "Please select a budget line to adjust.";
                    this.EditLineText = "Adjustment";

                    // Turn on select account picker
                    OnAdjustments = true;

                    // Add all the budget list to the selectable budget lines
                    SelectableBudgetLines = BudgetList;
                }
                else // Account Control mode
                {
                    this.OnBudgetLine = true;
                    this.BoxText = "Please select a account number from the list to add to the budget.";
                    this.EditLineText = "Budget";

                    // Turn off select account picker
                    OnAdjustments = false;

                    var fundacct = new GLAccts();
                    // Account mode needs both the fund and the GL data; without either the dialog
                    // closes.
                    if (Cbvm.SelectedFinancial?.Fund != null && glAcctsData != null)
                    {
                        fundacct = glAcctsData.GetGlAcctsFromId(Cbvm.SelectedFinancial.Fund.AccountLink);
                    }
                    else
                    {
                        IsLoadedCompleted = true;
                        WpfWindow.Close();
                        return;
                    }

                    // Set the correct fund for the picker
                    FilteredSettings.ValidFund = new List<string> { Cbvm?.SelectedFinancial?.Fund?.FundNumber ?? string.Empty };
                    // Mutating ValidFund inside the existing object raises no notification by
                    // itself, so the property change is raised by hand for bindings to re-read it.
                    OnPropertyChanged(nameof(FilteredSettings));

                    // Only allow revenue and expense accounts
                    var acctsettings = glAcctsData.AccountCtrlSettings.Copy();
                    // The picker settings come from the GL data's AccountCtrlSettings through
                    // Copy, with the search mode switched to picking a valid account number.
                    acctsettings.SearchType = AccountSearchMode.PickValidAccountNumber;
                    this.AccountControlSet = acctsettings;
                }

                HideBusy(false);
            }
            catch (Exception ex)
            {
                // Any load failure is logged, reported with the exception attached, and ends with
                // the dialog closed and marked as loaded.
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Add Lines.");
                CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to load Add Lines.", "Load Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, innerException: ex);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
        #endregion BaseViewModel methods
    }
}
