/*
 * Runs a dialog that either adds a dated adjustment to an existing budget line or adds a new
 * revenue or expense line for a chosen GL account, working on the FinancialEditViewModel passed to
 * OnLoadedAsync (Cbvm). OnLoadedAsync must run first: it loads the GL accounts and sets the
 * fiscal-year date range. Then, depending on Cbvm.SelectedMainTab, it either fills BudgetList for
 * adjustment mode (tab 2) or sets up the account picker filter for new-line mode. AddNewLineAsync,
 * exposed as the generated AddNewLineCommand, checks the selection, builds an FdBudget row from
 * Cbvm.fdbs.BudgetTable and adds it to the editor's adjustment, revenue or expense list, with
 * CreateBudgetLine building new lines. While the dialog is open, NewAdjustment_PropertyChanged
 * keeps NewTotal equal to the selected line plus the pending adjustment, and ReleasePropertyNotify
 * detaches that handler before the window closes.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class FinancialAddLineViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so every log call goes through
        /// ?..
        /// </summary>
        private readonly ILogger<FinancialAddLineViewModel>? _logger;
        /// <summary>
        /// Also null after the parameterless constructor; each use is null-conditional or guarded,
        /// and with no data HasValidChildren returns false.
        /// </summary>
        private readonly GlAcctData glAcctsData;

        [ObservableProperty] private bool _onBudgetLine;
        [ObservableProperty] private FdBudget _selectedBudgetLine = null!;
        /// <summary>
        /// Preview of the selected line's totals after the pending adjustment, rebuilt by
        /// NewAdjustment_PropertyChanged and AddAdjustments.
        /// </summary>
        [ObservableProperty] private FdBudget _newTotal = new FdBudget();
        [ObservableProperty] private AccountControlSettings _accountControlSet = null!;
        /// <summary>
        /// Changing the chosen account also raises change notices for HasExpense and HasRevenue, so
        /// both are read again against the new id.
        /// </summary>
        [ObservableProperty, NotifyPropertyChangedFor(nameof(HasExpense), nameof(HasRevenue))] private int _selectAcctId;
        [ObservableProperty] private string _boxText = null!;
        [ObservableProperty] private string _editLineText = null!;
        [ObservableProperty] private SynchronizedObservableCollection<FdBudget> _budgetList = null!;
        [ObservableProperty] private bool _onAdjustments;
        [ObservableProperty] private bool _onExpense;
        [ObservableProperty] private bool _overrideAcctType;
        [ObservableProperty] private DateTime _selectedEffDate = DateTime.Today;
        [ObservableProperty] private DateTime _minEffDate;
        [ObservableProperty] private DateTime _maxEffDate;
        /// <summary>
        /// Holds the amounts typed for an adjustment or, in detail mode, the component amounts of a
        /// new expense line; CreateBudgetLine and AddNewLineAsync copy from it.
        /// </summary>
        [ObservableProperty] private FdBudget _newAdjustment = null!;
        [ObservableProperty] private decimal? _currAdjustments = decimal.Zero;
        /// <summary>
        /// New-line amounts: CreateBudgetLine takes RevenueAmount or ExpenseAmount depending on the
        /// row's IsExpense flag.
        /// </summary>
        [ObservableProperty] private decimal? _revenueAmount = decimal.Zero;
        [ObservableProperty] private decimal? _expenseAmount = decimal.Zero;
        /// <summary>
        /// Retired accounts are excluded from the start; OnLoadedAsync narrows this further to one
        /// fund and the R and X account types.
        /// </summary>
        [ObservableProperty] private FilterSettings _filteredSettings = new() { ExcludeRetired = true };

        /// <summary>
        /// Not cached: each read calls HasValidChildren, which looks up the account and may walk
        /// its level-7 children.
        /// </summary>
        public bool HasExpense { get { return HasValidChildren(SelectAcctId, true); } }
        public bool HasRevenue { get { return HasValidChildren(SelectAcctId, false); } }

        /// <summary>
        /// Assigned in OnLoadedAsync from the passed object; the add paths read and write the
        /// editor's lists and tables through it.
        /// </summary>
        public FinancialEditViewModel? Cbvm { get; set; }

        /// <summary>
        /// Chains to the parameterless constructor first, so the NewAdjustment handler is already
        /// attached before the dependencies are stored.
        /// </summary>
        public FinancialAddLineViewModel(ILogger<FinancialAddLineViewModel> logger, GlAcctData glacct) : this()
        {
            _logger = logger;
            glAcctsData = glacct;
            _overrideAcctType = false;
        }

        /// <summary>
        /// Creates an empty NewAdjustment and attaches the total-recalculation handler;
        /// ReleasePropertyNotify is the matching detach.
        /// </summary>
        public FinancialAddLineViewModel()
        {
            NewAdjustment = new FdBudget();
            NewAdjustment.PropertyChanged += NewAdjustment_PropertyChanged;
        }

        /// <summary>
        /// A rejection that only returns leaves the dialog open for another try; the rejections
        /// that call WpfWindow.Close end it without a DialogResult.
        /// </summary>
        [RelayCommand]
        private async Task AddNewLineAsync()
        {
            // Tab 2 is adjustment mode. A null Cbvm falls through to the new-line branches, where
            // it is later turned into an exception.
            if (Cbvm?.SelectedMainTab == 2)
            {
                // OnLoadedAsync seeds SelectedBudgetLine with an empty FdBudget, so a null
                // Account, not a null line, is what shows that nothing was picked.
                if (SelectedBudgetLine?.Account == null)
                {
                    WpfMessageBox.Show(WpfWindow, " No budget line selected. The adjustment will be discarded.", "No Budget Line Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Only the year parts are compared, so a date later in the same calendar year as
                // MaxEffDate still passes this test.
                if (SelectedEffDate.Year > MaxEffDate.Year)
                {
                    WpfMessageBox.Show(WpfWindow, " Invalid date selected. The adjustment will be discarded.", "Invalid Date", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                try
                {
                    // Edits to the chosen line now also rerun the total recalculation;
                    // ReleasePropertyNotify removes this subscription on the normal exit and in
                    // the catch.
                    SelectedBudgetLine.PropertyChanged += NewAdjustment_PropertyChanged;
                    if (Cbvm.fdbs != null)
                    {
                        // Adjustment rows carry the line's account, name and expense flag but take
                        // their own effective date and amounts from NewAdjustment.
                        FdBudget temprow = Cbvm.fdbs.BudgetTable.NewRow(true);
                        temprow.Account = SelectedBudgetLine.Account;
                        temprow.FinancialId = Cbvm.SelectedFinancial?.FinancialId ?? 0;
                        temprow.IsExpense = SelectedBudgetLine.IsExpense;
                        temprow.EffDate = SelectedEffDate;
                        temprow.Name = SelectedBudgetLine.Name;
                        if (SelectedBudgetLine.Account != null)
                        {
                            temprow.GlAcctId = SelectedBudgetLine.Account.AutoIncrementID;
                        }
                        // Component amounts are copied only when the financial is in detail mode;
                        // BudgetAmt is copied in every case.
                        if (Cbvm.SelectedFinancial?.DetailMode == true)
                        {
                            temprow.LaborAmt = NewAdjustment?.LaborAmt;
                            temprow.EquipAmt = NewAdjustment?.EquipAmt;
                            temprow.MatAmt = NewAdjustment?.MatAmt;
                            temprow.VchAmt = NewAdjustment?.VchAmt;
                            temprow.MiscAmt = NewAdjustment?.MiscAmt;
                        }

                        temprow.BudgetAmt = NewAdjustment?.BudgetAmt;
                        // Only segments 3 and 4 are joined here; a null account or segment
                        // concatenates as an empty string, leaving "+" on its own.
                        temprow.DisplayAccount = temprow.Account?.Acct3 + "+" + temprow.Account?.Acct4;
                        temprow.IsOriginal = false;
                        // IsOriginal false marks this as an adjustment, which is what
                        // AddAdjustments sums; this method does not call UpdateAsync for it.
                        Cbvm.AdjustmentsList?.Add(temprow);
                    }
                    // With NewAdjustment cleared, NewAdjustment_PropertyChanged returns at its
                    // first check.
                    NewAdjustment = null;
                }
                catch (Exception ex)
                {
                    HideBusy(true);
                    _logger?.LogError(ex, " There was an issue adding the adjustment.");
                    WpfMessageBox.Show(WpfWindow, " There was an issue adding the adjustment. " + Environment.NewLine + " Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                    ReleasePropertyNotify();
                    WpfWindow.Close();
                    return;
                }
            }
            else if (SelectedBudgetLine == null || SelectAcctId == 0)
            {
                WpfMessageBox.Show(WpfWindow, " No budget line selected. The new line will be discarded.", "No Budget Line Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            else
            {
                try
                {
                    // Turns a missing editor into an exception so the catch below reports it and
                    // closes the dialog.
                    if (Cbvm == null) { throw new NullReferenceException(); }
                    if (Cbvm.fdbs != null)
                    {
                        // The chosen account is stored on the placeholder line; CreateBudgetLine
                        // later reads its name, parents and segments from here.
                        SelectedBudgetLine.Account = glAcctsData?.GetGlAcctsFromId(SelectAcctId);
                        // Runs before the null test below, so an account id that resolves to
                        // nothing normally fails here with the fund message, unless FundNumber is
                        // also null.
                        if (SelectedBudgetLine.Account?.Acct1 != Cbvm.SelectedFinancial?.Fund?.FundNumber)
                        {
                            WpfMessageBox.Show(WpfWindow, " The Selected account number is not in the current fund.  Please select a different account number to add to the budget", "Account Not in Fund", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        if (SelectedBudgetLine.Account == null)
                        {
                            WpfMessageBox.Show(WpfWindow, " The Selected account number does not exists.  Please select a different account number to add to the budget", "Invalid Account Number", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // An account at the deepest level in use is added directly after checks;
                        // any other account goes to the branch that checks its level-7 children
                        // through HasExpense or HasRevenue.
                        if (SelectedBudgetLine.Account?.AcctLevel == AppSettings.SysNumberOfAccountLevelsUsed)
                        {
                            // At this level any existing row for the account blocks it, whether it
                            // was added as revenue or expense.
                            if (Cbvm?.fdbs?.BudgetTable.Rows.FirstOrDefault(fd => fd.GlAcctId == SelectAcctId) != null)
                            {
                                WpfMessageBox.Show(WpfWindow, " The Selected account number already exists in the budget.  Please select a different account number to add to the budget", "Account already exists", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }

                            // Upper-casing makes this test accept either case; X and R are the
                            // only types passed on.
                            if (SelectedBudgetLine.Account?.AcctType?.ToUpper() != "X" && SelectedBudgetLine.Account?.AcctType?.ToUpper() != "R")
                            {
                                WpfMessageBox.Show(WpfWindow, " The Selected account number's acct type is " + SelectedBudgetLine.Account?.AcctType?.ToUpper() + ".  Unable to add account to the budget", "Invalid Account Type", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                            // The fund's two closing accounts are refused even though their type
                            // passed the check above.
                            if (SelectedBudgetLine.Account.AutoIncrementID == Cbvm?.SelectedFinancial?.Fund?.ExpenseCreditLink
                                || SelectedBudgetLine.Account.AutoIncrementID == Cbvm?.SelectedFinancial?.Fund?.RevenueCreditLink)
                            {
                                WpfMessageBox.Show(WpfWindow, " The Selected account number is an expense or revenue closing account.  Unable to add account to the budget. ", "Cannot Add account", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                            // The override skips the type-to-tab match: tab 1 still makes an
                            // expense line and any other tab a revenue line.
                            if (OverrideAcctType == true)
                            {
                                if (Cbvm?.SelectedMainTab == 1) { await CreateBudgetLine(true); } else { await CreateBudgetLine(false); }
                            }
                            else
                            {
                                if (Cbvm?.SelectedMainTab == 1)
                                {
                                    if (SelectedBudgetLine.Account?.AcctType != "X")
                                    {
                                        WpfMessageBox.Show(WpfWindow, " The Selected account number is not an expense account.  Unable to add account to the budget. ", "Cannot Add account", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }
                                    await CreateBudgetLine(true);
                                }
                                else
                                {
                                    if (SelectedBudgetLine.Account?.AcctType != "R")
                                    {
                                        WpfMessageBox.Show(WpfWindow, " The Selected account number is not an revenue account.  Unable to add account to the budget. ", "Cannot Add account", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }
                                    await CreateBudgetLine(false);
                                }
                            }
                        }
                        else
                        {
                            // A higher-level account is accepted only if a matching level-7 child
                            // exists, and the duplicate test here also considers the expense flag,
                            // so the same account can be both an expense and a revenue line.
                            if (Cbvm?.SelectedMainTab == 1)
                            {
                                if (HasExpense == true)
                                {
                                    if (Cbvm?.fdbs?.BudgetTable.Rows.FirstOrDefault(fd => fd.GlAcctId == SelectAcctId && fd.IsExpense == true) == null)
                                    {
                                        await CreateBudgetLine(true);
                                    }
                                    else
                                    {
                                        WpfMessageBox.Show(WpfWindow, " The selected account already exists in expense for the selected budget. " + Environment.NewLine + " Unable to add expense account", "Account Already Exists", MessageBoxButton.OK, MessageBoxImage.Warning);
                                        return;
                                    }
                                }
                                else
                                {
                                    // Unlike the leaf-level rejections, this one closes the dialog
                                    // instead of letting the user choose again.
                                    HideBusy(true);
                                    WpfMessageBox.Show(WpfWindow, " The selected account has no expense sub accounts. " + Environment.NewLine + " Unable to add account to expenses.", "Invalid Account", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    ReleasePropertyNotify();
                                    WpfWindow.Close();
                                    return;
                                }
                            }
                            else
                            {
                                if (HasRevenue == true)
                                {
                                    if (Cbvm?.fdbs?.BudgetTable.Rows.FirstOrDefault(fd => fd.GlAcctId == SelectAcctId && fd.IsExpense == false) == null)
                                    {
                                        await CreateBudgetLine(false);
                                    }
                                    else
                                    {
                                        HideBusy(true);
                                        WpfMessageBox.Show(WpfWindow, " The selected account already exists in revenues for the selected budget. " + Environment.NewLine + " Unable to add revenue account", "Account Already Exists", MessageBoxButton.OK, MessageBoxImage.Warning);
                                        ReleasePropertyNotify();
                                        WpfWindow.Close();
                                        return;
                                    }
                                }
                                else
                                {
                                    HideBusy(true);
                                    WpfMessageBox.Show(WpfWindow, " The selected account has no revenue sub accounts. " + Environment.NewLine + " Unable to add account to revenues.", "Invalid Account", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    ReleasePropertyNotify();
                                    WpfWindow.Close();
                                    return;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    HideBusy(true);
                    _logger?.LogError(ex, " There was an issue adding the budget line.");
                    WpfMessageBox.Show(WpfWindow, " There was an issue adding the budget line. " + Environment.NewLine + " Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                    WpfWindow.Close();
                    return;
                }
            }

            // Reached only when neither branch returned early or threw.
            HideBusy(true);
            WpfMessageBox.Show(WpfWindow, " Successfully added the selected account to the list. ", "Account Added", MessageBoxButton.OK, MessageBoxImage.Information);

            ReleasePropertyNotify();
            // A true result lets the financial editor take its success path (scroll to the line,
            // rebuild the adjustments).
            WpfWindow.DialogResult = true;
        }

        /// <summary>
        /// Attached to NewAdjustment and to the chosen line, so a change on either side refreshes
        /// NewTotal.
        /// </summary>
        private void NewAdjustment_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (NewAdjustment == null || SelectedBudgetLine == null)
            {
                return;
            }

            // For example, with a line total of 1000 and an adjustment of 25, NewTotal.BudgetAmt
            // becomes 1025; nulls count as 0.
            NewTotal.BudgetAmt = (NewAdjustment.BudgetAmt ?? 0) + (SelectedBudgetLine.TotalWithAdj ?? 0);
            if (Cbvm?.SelectedFinancial?.DetailMode == true)
            {
                // Only expense lines in detail mode are split into components; revenue lines keep
                // the single total computed above.
                if (SelectedBudgetLine.IsExpense == true)
                {
                    NewTotal.LaborAmt = (NewAdjustment.LaborAmt ?? 0) + (SelectedBudgetLine.LaborAmt ?? 0);
                    NewTotal.EquipAmt = (NewAdjustment.EquipAmt ?? 0) + (SelectedBudgetLine.EquipAmt ?? 0);
                    NewTotal.MatAmt = (NewAdjustment.MatAmt ?? 0) + (SelectedBudgetLine.MatAmt ?? 0);
                    NewTotal.VchAmt = (NewAdjustment.VchAmt ?? 0) + (SelectedBudgetLine.VchAmt ?? 0);
                    NewTotal.MiscAmt = (NewAdjustment.MiscAmt ?? 0) + (SelectedBudgetLine.MiscAmt ?? 0);
                    // The adjustment's own total is forced to its component sum, for example 100
                    // labor plus 50 material gives 150.
                    NewAdjustment.BudgetAmt = (NewAdjustment.LaborAmt ?? 0)
                        + (NewAdjustment.EquipAmt ?? 0)
                        + (NewAdjustment.MatAmt ?? 0)
                        + (NewAdjustment.VchAmt ?? 0)
                        + (NewAdjustment.MiscAmt ?? 0);
                    // Overwrites the total from above with the sum of component totals, which come
                    // from the line's component amounts and not from TotalWithAdj.
                    NewTotal.BudgetAmt = NewTotal.LaborAmt + NewTotal.EquipAmt + NewTotal.MatAmt + NewTotal.VchAmt + NewTotal.MiscAmt;
                }
            }
        }

        /// <summary>
        /// Answers whether an account is, or has below it, a level-7 account of type X (expense
        /// test) or R (revenue test), ignoring case; an unknown id or missing account data gives
        /// false.
        /// </summary>
        public bool HasValidChildren(int glaid, bool isexpensetest = false)
        {
            var glRow = glAcctsData?.GetGlAcctsFromId(glaid);
            if (glRow == null)
            {
                return false;
            }

            string targetAcctType = isexpensetest == true ? "X" : "R";
            // A level-7 account is judged by its own type alone.
            if (glRow.AcctLevel == 7)
            {
                return glRow.AcctType?.ToUpper() == targetAcctType;
            }
            else
            {
                var childRowslvl7 = new List<GLAccts>();
                // Collects the level-7 descendants into the list passed by ref; one match of the
                // target type is enough.
                glAcctsData?.GetLevelChildren(glRow, 7, ref childRowslvl7, false);
                return childRowslvl7.FirstOrDefault(fd => fd?.AcctType?.ToUpper() == targetAcctType) != null;
            }
        }

        /// <summary>
        /// Builds a new original budget line from the chosen account, adds it to the editor's
        /// revenue or expense list, selects it in the editor and saves it through
        /// BudgetTable.UpdateAsync.
        /// </summary>
        public async Task CreateBudgetLine(bool isexpense)
        {
            if (SelectedBudgetLine != null && Cbvm != null && Cbvm.fdbs != null)
            {
                FdBudget temprow = Cbvm.fdbs.BudgetTable.NewRow(true);
                temprow.FinancialId = Cbvm.SelectedFinancial?.FinancialId ?? 0;
                // The flag is set only for expenses; for revenue the row keeps whatever IsExpense
                // value NewRow gave it.
                if (isexpense == true) { temprow.IsExpense = true; }
                temprow.Account = SelectedBudgetLine.Account;
                // New lines are dated at the start of the fiscal year, falling back to today when
                // no financial is selected.
                temprow.EffDate = Cbvm.SelectedFinancial?.FiscalYear ?? DateTime.Today;
                temprow.Name = SelectedBudgetLine.Account?.AcctName;
                // A blank account name falls back to the nearest named ancestor, looking at most
                // three parents up; if all are blank the name stays empty.
                if (string.IsNullOrEmpty(temprow.Name))
                {
                    var lvl7row = temprow.Account?.Parent;
                    if (lvl7row != null)
                    {
                        if (!string.IsNullOrEmpty(lvl7row.AcctName))
                        {
                            temprow.Name = lvl7row.AcctName;
                        }
                        else
                        {
                            var lvl6row = lvl7row.Parent;
                            if (lvl6row != null)
                            {
                                if (!string.IsNullOrEmpty(lvl6row.AcctName))
                                {
                                    temprow.Name = lvl6row.AcctName;
                                }
                                else
                                {
                                    var lvl5row = lvl6row.Parent;
                                    if (lvl5row != null && !string.IsNullOrEmpty(lvl5row.AcctName))
                                    {
                                        temprow.Name = lvl5row.AcctName;
                                    }
                                }
                            }
                        }
                    }
                }

                // This check runs after the row is built, so on a zero id the new row is never
                // added or saved.
                if (SelectAcctId == 0)
                {
                    WpfMessageBox.Show(WpfWindow, "Select a valid account number", "Invalid Account", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Keeps the placeholder line's id in step with the picker before the row copies
                // it.
                if (SelectedBudgetLine.GlAcctId != SelectAcctId)
                {
                    SelectedBudgetLine.GlAcctId = SelectAcctId;
                }
                temprow.GlAcctId = SelectedBudgetLine.GlAcctId;
                // True marks a budgeted line, unlike adjustment rows, which AddAdjustments sums
                // separately.
                temprow.IsOriginal = true;
                if ((Cbvm.SelectedFinancial?.DetailMode ?? false) && temprow.IsExpense == true)
                {
                    temprow.LaborAmt = NewAdjustment?.LaborAmt;
                    temprow.EquipAmt = NewAdjustment?.EquipAmt;
                    temprow.MatAmt = NewAdjustment?.MatAmt;
                    temprow.VchAmt = NewAdjustment?.VchAmt;
                    temprow.MiscAmt = NewAdjustment?.MiscAmt;
                }

                // A zero amount is stored as null, so an unentered or zero amount leaves BudgetAmt
                // null.
                temprow.BudgetAmt = temprow.IsExpense ? ExpenseAmount : RevenueAmount;
                if (temprow.BudgetAmt == 0.0m)
                {
                    temprow.BudgetAmt = null;
                }
                // With no segment 2 only segment 1 is shown; with no segment 3, segments 1 and 2
                // are shown joined by "+".
                if (string.IsNullOrEmpty(temprow.Account?.Acct2))
                {
                    temprow.DisplayAccount = temprow.Account?.Acct1;
                }
                else if (string.IsNullOrEmpty(temprow.Account?.Acct3))
                {
                    temprow.DisplayAccount = temprow.Account?.Acct1 + "+" + temprow.Account?.Acct2;
                }
                else
                {
                    // Once segment 3 exists, segments 1 and 2 are dropped and each non-empty
                    // segment from 4 to 8 is appended, for example 10, 200, empty, 3 gives
                    // "10+200+3".
                    temprow.DisplayAccount = temprow.Account?.Acct3;
                    if (!string.IsNullOrEmpty(temprow.Account?.Acct4))
                    {
                        temprow.DisplayAccount = temprow.DisplayAccount + "+" + temprow.Account?.Acct4;
                    }
                    if (!string.IsNullOrEmpty(temprow.Account?.Acct5))
                    {
                        temprow.DisplayAccount = temprow.DisplayAccount + "+" + temprow.Account?.Acct5;
                    }
                    if (!string.IsNullOrEmpty(temprow.Account?.Acct6))
                    {
                        temprow.DisplayAccount = temprow.DisplayAccount + "+" + temprow.Account?.Acct6;
                    }
                    if (!string.IsNullOrEmpty(temprow.Account?.Acct7))
                    {
                        temprow.DisplayAccount = temprow.DisplayAccount + "+" + temprow.Account?.Acct7;
                    }
                    if (!string.IsNullOrEmpty(temprow.Account?.Acct8))
                    {
                        temprow.DisplayAccount = temprow.DisplayAccount + "+" + temprow.Account?.Acct8;
                    }
                }

                // Every new line gets the default trend spread before it is listed and saved.
                SetTrendValues(temprow);
                if (temprow.IsExpense == false)
                {
                    temprow.LineNum = (Cbvm.BudgetRevenueList?.Count ?? 0) + 1;
                    Cbvm.BudgetRevenueList?.Add(temprow);
                    // The sorted copy replaces the editor's collection through its setter instead
                    // of being changed in place.
                    Cbvm.BudgetRevenueList = Cbvm.BudgetRevenueList?.OrderBy(st => st.LineNum).ToWahooObservableCollection();
                }
                else
                {
                    temprow.LineNum = (Cbvm.BudgetExpenseList?.Count ?? 0) + 1;
                    Cbvm.BudgetExpenseList?.Add(temprow);
                    Cbvm.BudgetExpenseList = Cbvm.BudgetExpenseList?.OrderBy(st => st.LineNum).ToWahooObservableCollection();
                }

                // The editor selects the new row before saving; an exception from UpdateAsync
                // reaches AddNewLineAsync's catch with the row already listed.
                Cbvm.SelectedBudgetLine = temprow;
                await Cbvm.fdbs.BudgetTable.UpdateAsync(temprow);
            }
        }

        /// <summary>
        /// Works out the selected line's running total as of SelectedEffDate and the total that
        /// would follow with the pending adjustment.
        /// </summary>
        public void AddAdjustments()
        {
            // Sums the adjustment rows for the same account dated on or before SelectedEffDate;
            // null amounts are skipped and no matches give 0.
            var expenditures = Cbvm?.fdbs?.BudgetTable.Rows.Where(wh => wh.GlAcctId == SelectedBudgetLine?.GlAcctId
                                && wh.IsOriginal == false && wh.EffDate <= SelectedEffDate).Sum(sm => sm.BudgetAmt);
            decimal totalExpenditures = expenditures ?? 0;
            if (SelectedBudgetLine != null)
            {
                SelectedBudgetLine.TotalWithAdj = totalExpenditures + (SelectedBudgetLine.BudgetAmt ?? 0);
                // For example, a budget of 1000 with adjustments of 200 and -50 gives 1150, and a
                // pending 25 gives 1175; if the pending amount is null the new total is null.
                NewTotal.BudgetAmt = SelectedBudgetLine.TotalWithAdj + NewAdjustment?.BudgetAmt;
                // A zero running total is stored as null, after the new total has already used it.
                if (SelectedBudgetLine.TotalWithAdj == 0.0m)
                {
                    SelectedBudgetLine.TotalWithAdj = null;
                }
            }
        }

        /// <summary>
        /// Fills all 72 trend fields of the row with fixed values.
        /// </summary>
        public void SetTrendValues(Budget newrow)
        {
            // In each run of twelve, eight values of 8.3333 and four of 8.3334 add up to exactly
            // 100.0000.
            newrow.T1 = newrow.T2 = newrow.T3 = newrow.T4 = newrow.T5 = newrow.T6 = newrow.T7 = newrow.T8 = 8.3333m;
            newrow.T9 = newrow.T10 = newrow.T11 = newrow.T12 = 8.3334m;
            newrow.T13 = newrow.T14 = newrow.T15 = newrow.T16 = newrow.T17 = newrow.T18 = newrow.T19 = newrow.T20 = 8.3333m;
            newrow.T21 = newrow.T22 = newrow.T23 = newrow.T24 = 8.3334m;
            newrow.T25 = newrow.T26 = newrow.T27 = newrow.T28 = newrow.T29 = newrow.T30 = newrow.T31 = newrow.T32 = 8.3333m;
            newrow.T33 = newrow.T34 = newrow.T35 = newrow.T36 = 8.3334m;
            newrow.T37 = newrow.T38 = newrow.T39 = newrow.T40 = newrow.T41 = newrow.T42 = newrow.T43 = newrow.T44 = 8.3333m;
            newrow.T45 = newrow.T46 = newrow.T47 = newrow.T48 = 8.3334m;
            newrow.T49 = newrow.T50 = newrow.T51 = newrow.T52 = newrow.T53 = newrow.T54 = newrow.T55 = newrow.T56 = 8.3333m;
            newrow.T57 = newrow.T58 = newrow.T59 = newrow.T60 = 8.3334m;
            newrow.T61 = newrow.T62 = newrow.T63 = newrow.T64 = newrow.T65 = newrow.T66 = newrow.T67 = newrow.T68 = 8.3333m;
            newrow.T69 = newrow.T70 = newrow.T71 = newrow.T72 = 8.3334m;
        }

        /// <summary>
        /// Removing a handler that was never attached does nothing, so this can be called on any
        /// exit path.
        /// </summary>
        public void ReleasePropertyNotify()
        {
            if (SelectedBudgetLine != null)
            { SelectedBudgetLine.PropertyChanged -= NewAdjustment_PropertyChanged; }
            if (NewAdjustment != null)
            { NewAdjustment.PropertyChanged -= NewAdjustment_PropertyChanged; }
        }

        /// <summary>
        /// Sets up the dialog from the FinancialEditViewModel it is passed; a missing editor, fund
        /// or account data closes the window at once.
        /// </summary>
        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                ShowBusy("Generating unused budget lines");
                await base.OnLoadedAsync(passed);
                // Any other passed object leaves Cbvm null, and the dialog then closes without
                // loading.
                Cbvm = passed as FinancialEditViewModel;
                if (Cbvm == null)
                {
                    HideBusy(false);
                    IsLoadedCompleted = true;
                    WpfWindow.Close();
                    return;
                }

                if (glAcctsData != null)
                {
                    // Accounts are loaded before the dates and picker are set up, since
                    // HasValidChildren and the account lookups depend on them.
                    await glAcctsData.LoadDataAsync(WahooConnection, false);
                }

                // Adjustments are allowed from the fiscal-year start up to the day before the same
                // date one year later.
                MinEffDate = Cbvm.SelectedFinancial?.FiscalYear ?? DateTime.Today;
                SelectedEffDate = MinEffDate;
                MaxEffDate = MinEffDate.AddYears(1); MaxEffDate = MaxEffDate.AddDays(-1);
                BudgetList = new SynchronizedObservableCollection<FdBudget>();
                // Starts as an empty line so the add command can check its Account instead of the
                // line itself.
                SelectedBudgetLine = new FdBudget();
                // Adjustment mode lists every expense line, then every revenue line, for the user
                // to pick from.
                if (Cbvm.SelectedMainTab == 2)
                {
                    OnBudgetLine = false;
                    BoxText = "Please select a budget line to adjust.";
                    EditLineText = "Adjustment";
                    OnAdjustments = true;
                    if (Cbvm.BudgetExpenseList != null)
                    {
                        foreach (var budget in Cbvm.BudgetExpenseList)
                        { BudgetList.Add(budget); }
                    }

                    if (Cbvm.BudgetRevenueList != null)
                    {
                        foreach (var budget in Cbvm.BudgetRevenueList)
                        { BudgetList.Add(budget); }
                    }
                }
                else
                {
                    // Tab 0 means revenue and tab 1 expense; any other tab keeps the current
                    // value.
                    OnExpense = Cbvm?.SelectedMainTab switch
                    {
                        0 => false,
                        1 => true,
                        _ => OnExpense
                    };
                    OnBudgetLine = true;
                    BoxText = "Please select a account number from the list to add to the budget.";
                    EditLineText = "Budget";
                    OnAdjustments = false;
                    var fundAcct = new GLAccts();
                    // Without a selected fund or account data, new-line mode cannot limit the
                    // picker, so the dialog closes.
                    if (Cbvm?.SelectedFinancial?.Fund != null && glAcctsData != null)
                    {
                        fundAcct = glAcctsData.GetGlAcctsFromId(Cbvm.SelectedFinancial.Fund.AccountLink);
                    }
                    else
                    {
                        IsLoadedCompleted = true;
                        WpfWindow.Close();
                        return;
                    }

                    // Mutating the existing settings object does not raise a change for the
                    // property itself, so the notice is sent by hand.
                    FilteredSettings.ValidAccountTypes = "RX";
                    FilteredSettings.ValidFund = new List<string>(1) { Cbvm?.SelectedFinancial?.Fund?.FundNumber ?? string.Empty };
                    OnPropertyChanged(nameof(FilteredSettings));
                    var accsett = glAcctsData.AccountCtrlSettings.Copy();
                    accsett.SearchType = AccountSearchMode.Locator;
                    AccountControlSet = accsett;
                }

                HideBusy(false);
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Financial Add Lines.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Financial Add Lines.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                // Marks loading as finished even on failure before the window is closed.
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
    }
}
