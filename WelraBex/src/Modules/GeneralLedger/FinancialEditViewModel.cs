/*
 * Edits the budget and balance sheet of one financial record in a WPF window. OnLoadedAsync reads
 * the record named by the passed id, its fund and the GL accounts, then builds a FinancialData
 * loader (fdbs) that fills the revenue, expense and adjustment lists through InitializeBudget and
 * the three balance sheet tabs by line category. Commands change these rows in memory; deleting a
 * budget row or a balance sheet line writes that deletion at once, while SaveBudgetAsync writes
 * everything else through fdbs and then the financial table. The trend panel works in two steps:
 * SelectionChanged fills the twelve month boxes M1 to M12 from the selected grid cells, and
 * ApplyTrend writes them back through reflection over the Budget properties T1 to T72.
 * OnClosingAsync checks the RecordChanged flags and asks before unsaved work is dropped.
 */
using System.Reflection;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.ScrollAxis;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;
using CogUiFramework.Services;
using WelraBex.Common;
using WelraBex.Modules.SharedView;
using Galteza.Data.Tables;
using MenuId = Galteza.Data.Tables.MenuId;

namespace WelraBex.Modules.GeneralLedger;

public partial class FinancialEditViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Label of the add button. ResetButtonText replaces it whenever the main tab changes, and the
    /// padding spaces are part of the label text.
    /// </summary>
    [ObservableProperty]
    private string _addButtonLabel = "  Add Account ";
    /// <summary>
    /// The fund, fiscal year and fiscal year start header texts are set once, at the end of a
    /// successful OnLoadedAsync.
    /// </summary>
    [ObservableProperty]
    private string? _fundString;
    [ObservableProperty]
    private string? _fiscalYearString;
    [ObservableProperty]
    private string? _fiscalYearStartString;
    /// <summary>
    ///  borrowed from the manage budgets view model
    ///  used in go buttons
    /// </summary>
    [ObservableProperty]
    private AccountControlSettings? _accountControlSet;
    /// <summary>
    /// Selects the balance sheet sub tab: 0 is assets, 1 is liabilities and 2 is equity or fund
    /// balance. AddAccount and AddLine both branch on this value. With any other value AddAccount
    /// rejects the account, and AddLine creates the row but adds it to no tab.
    /// </summary>
    [ObservableProperty]
    private int _balanceSheetTabIndex;
    /// <summary>
    ///  Object that the go button subsequently uses to make an acct choice
    /// </summary>
    [ObservableProperty]
    private FdBalanceSheetLineItem? _glAcctsRecord;
    /// <summary>
    /// MSQ Balance sheet object handling load-up and save of balance sheet data
    /// </summary>
    public FinancialData? fdbs;
    /// <summary>
    /// This is the export path (used in an Add execution)
    /// </summary>
    public FdBalanceSheetLine? SelectedLine { get => field; set { SetProperty(ref field, value); if (WpfWindow is FinancialEditWindow tw) { tw.assetlinegrid.ClearFilters(); tw.liabiliteslinegrid.ClearFilters(); tw.equitylinegrid.ClearFilters(); } GlAcctsRecord?.GlAcctId = 0; } }
    /// <summary>
    /// The account item inside SelectedLine. AddAccount selects each new item here, and
    /// DeleteBalanceSheetLineSubvalueAsync removes this item from its line.
    /// </summary>
    [ObservableProperty]
    private FdBalanceSheetLineItem? _selectedLineItem;
    /// <summary>
    /// Main tab index: 0 is revenue, 1 is expense, 2 is adjustments and 3 is the balance sheet.
    /// AddLine, ApplyTrend, CellEndEdit and ResetButtonText all branch on it.
    /// </summary>
    [ObservableProperty]
    private int _selectedMainTab;
    /// <summary>
    /// Account id picked in the account control. AddAccount refuses values of zero or less and sets
    /// this back to 0 after each successful add.
    /// </summary>
    [ObservableProperty]
    private int _selectedAcctId;
    //export path cont-d
    [ObservableProperty]
    private SynchronizedObservableCollection<GLAccts>? _leftoverAccounts;
    /// <summary>
    /// The three tab collections are filled in OnLoadedAsync by LineCategory. "A" goes to assets,
    /// "L" goes to liabilities, and any other category goes to the equity tab.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<FdBalanceSheetLine> _assetLinesTab = new();
    [ObservableProperty]
    private SynchronizedObservableCollection<FdBalanceSheetLine> _liabilitesLinesTab = new();
    [ObservableProperty]
    private SynchronizedObservableCollection<FdBalanceSheetLine> _equityFundLinesTab = new();
    public decimal? OldBudget { get; set; }
    /// <summary>
    /// Budget rows that are not originals (IsOriginal false) for the current fund, of both revenue
    /// and expense. InitializeBudget sorts them by EffDate.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<FdBudget>? _adjustmentsList;
    /// <summary>
    /// AddLine scrolls a grid to this row only when its BudgetId is not 0. ResetLineitem sets it to
    /// null.
    /// </summary>
    [ObservableProperty]
    private FdBudget _selectedBudgetLine = new();
    /// <summary>
    /// InitializeBudget replaces the revenue and expense lists with filtered rows from fdbs.
    /// CellEndEdit replaces them again with copies sorted by LineNum.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<FdBudget>? _budgetRevenueList = new();
    [ObservableProperty]
    private SynchronizedObservableCollection<FdBudget>? _budgetExpenseList = new();
    /// <summary>
    /// Runtime properties of Budget, taken in reflection order. ApplyTrendValue reaches the month
    /// values by position from StartingTrendIndex, so it expects T1 to T72 to follow one another in
    /// this list.
    /// </summary>
    private List<System.Reflection.PropertyInfo>? BudgetProperties = typeof(Budget).GetRuntimeProperties().ToList();
    /// <summary>
    /// Position of the property named T1 in BudgetProperties. It stays 0 when no such property is
    /// found.
    /// </summary>
    private int StartingTrendIndex;
    /// <summary>
    /// Both services are null when the view model is built with the parameterless constructor.
    /// Logging then does nothing, and OnLoadedAsync stops with a message.
    /// </summary>
    private readonly ILogger<FinancialEditViewModel>? _logger;
    private readonly GlAcctData? glAcctsData;
    [ObservableProperty]
    private Financials? _selectedFinancial;
    /// <summary>
    /// Holds the single Financials row read in OnLoadedAsync. SaveBudgetAsync writes it with
    /// UpdateAsync after fdbs has saved.
    /// </summary>
    private readonly WahooTable<Financials> _financialTable = new();
    [ObservableProperty]
    private SynchronizedObservableCollection<GLAccts>? _revenueAccts;
    [ObservableProperty]
    private SynchronizedObservableCollection<GLAccts>? _expenseAccts;
    /// <summary>
    /// Whole percent typed by the user. ApplyTrend divides it by 100, so 5 becomes 0.05, and sets
    /// it back to 0 after a successful apply.
    /// </summary>
    [ObservableProperty]
    private decimal? _percentChange;
    /// <summary>
    /// M1 to M12 hold the text of the twelve month boxes. SetTrendValue reads empty text as 0,
    /// reads "*" as keeping each row's own value, and parses any other text as a new value.
    /// </summary>
    [ObservableProperty]
    private string? _m1 = string.Empty;
    [ObservableProperty]
    private string? _m2 = string.Empty;
    [ObservableProperty]
    private string? _m3 = string.Empty;
    [ObservableProperty]
    private string? _m4 = string.Empty;
    [ObservableProperty]
    private string? _m5 = string.Empty;
    [ObservableProperty]
    private string? _m6 = string.Empty;
    [ObservableProperty]
    private string? _m7 = string.Empty;
    [ObservableProperty]
    private string? _m8 = string.Empty;
    [ObservableProperty]
    private string? _m9 = string.Empty;
    [ObservableProperty]
    private string? _m10 = string.Empty;
    [ObservableProperty]
    private string? _m11 = string.Empty;
    [ObservableProperty]
    private string? _m12 = string.Empty;
    /// <summary>
    /// Filter for the asset account picker (type "A"). OnLoadedAsync also limits it to the current
    /// fund number.
    /// </summary>
    [ObservableProperty]
    private FilterSettings? _filteredSettings = new()
    {
        ExcludeRetired = true,
        ValidAccountTypes = "A"
    };
    /// <summary>
    /// Filter for the liability account picker (type "L"). OnLoadedAsync also limits it to the
    /// current fund.
    /// </summary>
    [ObservableProperty]
    private FilterSettings? _filteredLiabilitySettings = new()
    {
        ExcludeRetired = true,
        ValidAccountTypes = "L"
    };
    /// <summary>
    /// Filter for the equity and fund balance picker. Its type string is "EF", and OnLoadedAsync
    /// also limits it to the current fund.
    /// </summary>
    [ObservableProperty]
    private FilterSettings? _filteredEquitySettings = new()
    {
        ExcludeRetired = true,
        ValidAccountTypes = "EF"
    };
    /// <summary>
    /// Cells saved by SelectionChanged. ApplyTrend works only on these and returns at once if no
    /// selection has been made yet.
    /// </summary>
    private List<GridCellInfo>? SelectedGridCells { get; set; }
    public FinancialCreationViewModel? Lbdvm { get; set; }
    public decimal Total { get; set; }
    /// <summary>
    /// Gets or sets the confirmation dialog used for user interactions with CMBs
    /// </summary>
    public ConfirmationDialog? ConfirmationDialog { get; set; }

    /// <summary>
    /// Chains to the parameterless constructor, so the T1 lookup runs before the logger and the GL
    /// account data are stored.
    /// </summary>
    public FinancialEditViewModel(ILogger<FinancialEditViewModel> logger, GlAcctData glacct) :this()
    {
        _logger = logger;
        glAcctsData = glacct;
    }

    public FinancialEditViewModel()
    {
        // Finds the position of T1 and stops at the first match. If BudgetProperties were null,
        // the comparison with a null count would be false and the loop would not run.
        for (var i = 0; i < BudgetProperties?.Count; i++)
        {
            if (BudgetProperties[i].Name == "T1")
            {
                StartingTrendIndex = i; break;
            }
        }
    }
    /// <summary>
    /// Used to add a GL account to the export path
    /// </summary>
    [RelayCommand]
    private void AddAccount()
    {
        // Returns without a message when no balance sheet line is selected or the account record
        // has not been created by OnLoadedAsync.
        if (SelectedLine == null || GlAcctsRecord == null) { return; }
        var acctId = SelectedAcctId;
        if (acctId <= 0)
        {
            WpfMessageBox.Show(WpfWindow!,
                $" No account selected. {Environment.NewLine} Please select an account to add.",
                "No Account Selected",
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }
        // A line whose LineItems is null cannot take accounts, so the method returns quietly.
        if (SelectedLine.LineItems == null) { return; }
        // If the id is unknown, pgla is null and glString is null. The fund check below then fails
        // unless the fund number is also null, and even in that case IsAnyType returns false for a
        // null account, so nothing is added.
        var pgla = glAcctsData?.GetGlAcctsFromId(acctId);
        var glString = pgla?.Acct1;
        var fundNumber = SelectedFinancial?.Fund?.FundNumber;
        // The account's first segment must equal the fund number exactly; this comparison is case
        // sensitive.
        if (glString != fundNumber)
        {
            WpfMessageBox.Show(WpfWindow!,
                $" Account does not exists in current fund. {Environment.NewLine} Please select a different account.",
                "Invalid Account Selected",
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        string typeM = string.Empty;
        var typeCheck = false;
        // Each tab accepts only accounts that have a subaccount of its type at the configured
        // level. The equity tab tries "F" first and then "E", so either one is enough.
        switch (BalanceSheetTabIndex)
        {
            case 0: typeM = "assets"; typeCheck = IsAnyType(pgla, "A"); break;
            case 1: typeM = "liabilities"; typeCheck = IsAnyType(pgla, "L"); break;
            case 2:
            {
                typeM = "equity or fund balance"; typeCheck = IsAnyType(pgla, "F");
                if (!typeCheck) typeCheck = IsAnyType(pgla, "E");
                break;
            }
        }

        if (!typeCheck)
        {
            WpfMessageBox.Show(WpfWindow!,
                $" The account you are trying to add does not have any subaccounts that are {typeM}. {Environment.NewLine} Please select a different account to add.",
                "No Account Types",
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        // The name falls back to the display account when AcctName is empty, which matches how
        // OnLoadedAsync names items that are already saved.
        var addition = new FdBalanceSheetLineItem
        {
            GlAcctId = acctId,
            LineItemName = pgla?.AcctName,
        };
        if (string.IsNullOrEmpty(addition.LineItemName)) addition.LineItemName = pgla?.DisplayAccount;
        addition.AccountDisplay = pgla?.DisplayAccount;
        SelectedLine.LineItems.Add(addition);
        // The |= keeps any flags already on the line and adds RecordChanged. OnClosingAsync checks
        // that flag, and the new item is only in memory until a save.
        SelectedLine.WahooModified |= WahooRecordStatus.RecordChanged;
        SelectedLineItem = addition;
        // Clears the picker and the chosen id so the next add starts from an empty selection.
        GlAcctsRecord?.GlAcctId = 0;
        SelectedAcctId = 0;
    }
    /// <summary>
    /// Add line. Handles new lines added as well
    /// as adjustments added to the budget as well
    /// </summary>
    [RelayCommand]
    private void AddLine()
    {
        {if(SelectedMainTab == 3)//if balence sheet
            {
                // Balance sheet tab: creates an empty line through fdbs's balance sheet table. It
                // returns with nothing added when no data is loaded or no financial is selected.
                FdBalanceSheetLine? category = fdbs?.BalanceSheetTable.NewRow();
                if (category == null || SelectedFinancial == null) return;
                category.FinancialId = SelectedFinancial.FinancialId;
                category.LineName = "";
                category.LineItems = [];
                // The category letter follows the sub tab. Equity lines get "E", which the load
                // and delete code put on the equity tab like any other letter that is not "A" or
                // "L".
                switch (BalanceSheetTabIndex)
                {
                    case 0: category.LineCategory = "A"; AssetLinesTab?.Add(category); break;
                    case 1: category.LineCategory = "L"; LiabilitesLinesTab?.Add(category); break;
                    case 2: category.LineCategory = "E"; EquityFundLinesTab?.Add(category); break;
                }
                // Selecting the new line also clears the filters on all three line grids, through
                // the SelectedLine setter, so the empty line stays visible.
                SelectedLine = category;
                return;
            }
        }
        // On every other tab the add line dialog opens with this view model as its data. A result
        // other than true, including cancel, only refreshes the account picker settings.
        var result = GaltezaWindowService.CogShowDialog<FinancialAddLineWindow>(WpfWindow!, this);
        if (result != true)
        {
            // A copy of the shared account control settings is switched to Search mode and
            // assigned. Because it is a new object, the bindings see a new value and the settings
            // held by glAcctsData are not switched.
            var tempSettings = glAcctsData?.AccountCtrlSettings.Copy();
            if (tempSettings != null)
            {
                tempSettings.SearchType = AccountSearchMode.Search;

                AccountControlSet = tempSettings;
            }
            return;
        }

        // After the dialog succeeds on the revenue tab, the grid scrolls to SelectedBudgetLine
        // when that row has a BudgetId and can be found in the grid.
        if (SelectedMainTab == 0)
        {
            if (WpfWindow?.FindName("revenuegrid") is SfDataGrid sfDataGrid && SelectedBudgetLine != null && SelectedBudgetLine.BudgetId != 0)
            {
                var rowIndex = GridIndexResolver.ResolveToRowIndex(sfDataGrid, SelectedBudgetLine);
                if (rowIndex >= 0)
                {
                    sfDataGrid.ScrollInView(new RowColumnIndex(rowIndex, 0));
                }
            }
        }
        // The same scroll is done on the expense grid for the expense tab.
        if (SelectedMainTab == 1)
        {
            if (WpfWindow?.FindName("expensegrid") is SfDataGrid sfDataGrid && SelectedBudgetLine != null && SelectedBudgetLine.BudgetId != 0)
            {
                var rowIndex = GridIndexResolver.ResolveToRowIndex(sfDataGrid, SelectedBudgetLine);
                if (rowIndex >= 0)
                {
                    sfDataGrid.ScrollInView(new RowColumnIndex(rowIndex, 0));
                }
            }
        }
        // On the adjustments tab all three budget lists are rebuilt from fdbs so the new
        // adjustment appears in EffDate order.
        if (SelectedMainTab == 2)
        {
            InitializeBudget();
        }

        var tempSettings1 = glAcctsData?.AccountCtrlSettings.Copy();
        if (tempSettings1 != null)
        {
            tempSettings1.SearchType = AccountSearchMode.Search;

            AccountControlSet = tempSettings1;
        }
    }
    /// <summary>
    /// Applies a percentage change to selected budget rows
    /// and sets the M1-M12 to a new set amount
    /// </summary>
    [RelayCommand]
    public void ApplyTrend()
    {
        if (SelectedGridCells == null) return;
        var percentChange = 0m;
        // A null or zero percent skips both the warning and the scaling. The month boxes are still
        // applied to every selected cell.
        if (PercentChange != null && PercentChange != 0m)
        {
            percentChange = (PercentChange ?? 0m) / 100;
            if (WpfMessageBox.Show(WpfWindow!,
                $" The selected budget rows are going to have their budget {Environment.NewLine} change by {PercentChange}%. Are you sure you want to continue? ",
                    "Budget Change Warning",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning)
                != MessageBoxResult.Yes) return;
        }
        try
        {
            ShowBusy("Applying Changes");

            // Null boxes become empty strings, which SetTrendValue turns into 0 for that month.
            var monthTexts = new string[] { M1 ?? string.Empty, M2 ?? string.Empty, M3 ?? string.Empty, M4 ?? string.Empty,
                                    M5 ?? string.Empty, M6 ?? string.Empty, M7 ?? string.Empty, M8 ?? string.Empty,
                                    M9 ?? string.Empty, M10 ?? string.Empty, M11 ?? string.Empty, M12 ?? string.Empty};

            // Tracks rows that have already been scaled, because several selected cells can belong
            // to the same row.
            var scaledRows = new HashSet<Budget>();
            foreach (var cell in SelectedGridCells)
            {
                if (cell.RowData is not Budget row) continue;

                if (percentChange != 0 && scaledRows.Add(row))
                {
                    // Scales the yearly amount in place. Example: 1000 with 5% becomes 1000 * 1.05
                    // = 1050. Each row is scaled once, even when several of its cells are
                    // selected.
                    row.BudgetAmt = row.BudgetAmt * (1 + percentChange);
                }

                // Each amount column owns a block of twelve T properties: LaborAmt is T1 to T12
                // (offset 0), EquipAmt T13 to T24, MatAmt T25 to T36, VchAmt T37 to T48, MiscAmt
                // T49 to T60 and BudgetAmt T61 to T72. The same mapping is used in
                // SelectionChanged.
                switch (cell.Column.MappingName)
                {
                    case "LaborAmt":
                        ApplyTrendValue(row, 0, monthTexts); break;
                    case "EquipAmt":
                        ApplyTrendValue(row, 12, monthTexts); break;
                    case "MatAmt":
                        ApplyTrendValue(row, 24, monthTexts); break;
                    case "VchAmt":
                        ApplyTrendValue(row, 36, monthTexts); break;
                    case "MiscAmt":
                        ApplyTrendValue(row, 48, monthTexts); break;
                    case "BudgetAmt":
                        ApplyTrendValue(row, 60, monthTexts); break;
                }
            }

            // Refills the month boxes from the grid of the current tab, the revenue grid for tab 0
            // and the expense grid otherwise, so they show the values after they were brought to
            // 100.
            SelectionChanged(
                SelectedMainTab == 0 ? (WpfWindow as FinancialEditWindow)?.revenuegrid : (WpfWindow as FinancialEditWindow)?.expensegrid, null);

            // Zeroing the percent means a second apply will not scale the same rows again unless a
            // new percent is typed.
            PercentChange = 0m;

            WpfMessageBox.Show(WpfWindow!,
                "Selected budget rows updated successfully.",
                "Changes Applied Successfully",
                MessageBoxButton.OK, MessageBoxImage.Information);
            // The success path closes the busy indicator with HideBusy(); the catch block uses
            // HideBusy(true).
            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(exception: ex, message: " There was an issue updating the selected budget rows.");
            WpfMessageBox.Show(WpfWindow!,
                " There was an issue updating the selected budget rows.",
                "Error",
                MessageBoxButton.OK, MessageBoxImage.Error,
                MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
    }
    /// <summary>
    /// Deletes the selected line item from the balance sheet.
    /// </summary>
    [RelayCommand]
    private async Task DeleteBalanceSheetLineAsync()
    {
        try
        {
            // Needs a selected line, loaded data and delete rights. Without any one of these the
            // command does nothing and shows no message.
            if (SelectedLine != null && fdbs != null && UserCanDelete)
            {
                var result = await ShowDeleteConfirmationAsync(WpfWindow!, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.GeneralLedger);
                if (result)
                {
                    // DeleteRow followed by DeleteRecords removes the line from storage at once,
                    // without waiting for SaveBudgetAsync.
                    fdbs.BalanceSheetTable.DeleteRow(SelectedLine);
                    await fdbs.BalanceSheetTable.DeleteRecords();
                    // Removes the line from the tab chosen by the same rule as loading, so any
                    // category other than "A" or "L" is looked for on the equity tab.
                    switch (SelectedLine.LineCategory.ToUpper())
                    {
                        case "A": AssetLinesTab?.Remove(SelectedLine); break;
                        case "L": LiabilitesLinesTab?.Remove(SelectedLine); break;
                        default: EquityFundLinesTab?.Remove(SelectedLine); break;
                    }
                    // The item is cleared before the line. Setting the line to null also clears
                    // the three grid filters.
                    SelectedLineItem = null;
                    SelectedLine = null;
                }
            }
            
        }
        catch (Exception ex)
        {
            _logger?.LogError(exception: ex, message: " There was an issue with deleting the balance sheet line.");
            WpfMessageBox.Show(WpfWindow!,
                " Issue deleting balance sheet line.",
                "Error",
                MessageBoxButton.OK, MessageBoxImage.Error,
                MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
    }
    /// <summary>
    /// Deletes the selected account line item from the selected balance sheet line
    /// </summary>
    [RelayCommand]
    private async Task DeleteBalanceSheetLineSubvalueAsync()
    {
        try
        {
            // Needs both an item and its line plus delete rights; otherwise nothing happens.
            if (SelectedLineItem != null && SelectedLine != null && UserCanDelete)
            {
                var result = await ShowDeleteConfirmationAsync(WpfWindow!, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.GeneralLedger);
                if (result)
                {
                    // Only the in-memory list changes here. The line is marked as modified, so
                    // this removal counts as unsaved work on close.
                    SelectedLine.LineItems?.Remove(SelectedLineItem);
                    SelectedLine.WahooModified |= WahooRecordStatus.RecordChanged;
                }
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(exception: ex, message: "There was an issue with deleting the account line.");
            WpfMessageBox.Show(WpfWindow!,
                "Issue deleting account line.",
                "Error",
                MessageBoxButton.OK, MessageBoxImage.Error,
                MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
    }
    /// <summary>
    /// Deletes an adjustment to the budget
    /// </summary>
    /// <param name="param">The passed budget item of the delete button</param>
    /// <param name="token"></param>
    [RelayCommand]
    private async Task DeleteLineAsync(object param, CancellationToken token)
    {
        // The delete button passes its bound row. Any other kind of argument is ignored, as is a
        // user without delete rights or data that is not loaded.
        if (param is not FdBudget deletedItem) return;
        if (UserCanDelete != true || fdbs is null) return;
        if (await ShowDeleteConfirmationAsync(WpfWindow!, "Are you sure you want to delete the selected item? " + Environment.NewLine + "All adjustments for this account will also be deleted.", "WelraBex", MenuId.GeneralLedger))
        {
            try
            {
                ShowBusy("Deleting Line");

                fdbs.BudgetTable.DeleteRow(deletedItem);
                // Deleting an original revenue row also deletes every revenue adjustment with the
                // same GlAcctId. For example, removing the revenue row for account 12 removes the
                // adjustments for account 12 whose IsExpense is false, while expense adjustments
                // for 12 are kept.
                if (deletedItem is not null && deletedItem.IsOriginal && !deletedItem.IsExpense)
                {
                    BudgetRevenueList?.Remove(deletedItem);
                    var linesToRemove = AdjustmentsList?.Where(wh => wh.GlAcctId == deletedItem.GlAcctId && !wh.IsExpense).ToList();

                    if (linesToRemove is not null)
                    {
                        foreach (var line in linesToRemove)
                        {
                            fdbs.BudgetTable.DeleteRow(line);
                            AdjustmentsList?.Remove(line);
                        }
                    }
                }
                else if (deletedItem is not null && deletedItem.IsOriginal && deletedItem.IsExpense)
                {
                    BudgetExpenseList?.Remove(deletedItem);
                    var linesToRemove = AdjustmentsList?.Where(wh => wh.GlAcctId == deletedItem.GlAcctId && wh.IsExpense).ToList();

                    if (linesToRemove is not null)
                    {
                        foreach (var line in linesToRemove)
                        {
                            fdbs.BudgetTable.DeleteRow(line);
                            AdjustmentsList?.Remove(line);
                        }
                    }
                }
                else
                {
                    // An adjustment row removes only itself from the list.
                    AdjustmentsList?.Remove(deletedItem);
                }
                // A single DeleteRecords call runs after all the DeleteRow calls above and writes
                // the deletions, without waiting for SaveBudgetAsync.
                await fdbs.BudgetTable.DeleteRecords();
                HideBusy(false);
            }
            catch (Exception ex)
            {
                HideBusy(true);

                _logger?.LogError(exception: ex, message: " There was an issue with deleting the selected line.");
                WpfMessageBox.Show(WpfWindow!,
                    $" There was an issue deleting the selected line. {Environment.NewLine} Please try again.",
                    "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error,
                    MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }
    }
    /// <summary>
    /// Saves the budget data to the dbs
    /// </summary>
    [RelayCommand]
    private async Task SaveBudgetAsync()
    {
        try
        {
            ShowBusy("Saving Budget");
            // fdbs is null when OnLoadedAsync stopped before creating it, so nothing can be saved.
            if (fdbs == null)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow!,
                    " Error saving changes due to blank internal data. Please close and re-open the program.",
                    "Unable to Save",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Budget and balance sheet data are written through fdbs first, and the financial
            // record after them.
            await fdbs.SaveFinancialData();

            await _financialTable.UpdateAsync();
            await ShowSaveConfirmationAsync(WpfWindow!, "Changes saved successfully.", "Changes saved successfully", MenuId.GeneralLedger);
            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(exception: ex, message: " There was an issue with saving the budget.");
            WpfMessageBox.Show(WpfWindow!,
                " There was an issue with saving the budget.",
                "Error",
                MessageBoxButton.OK, MessageBoxImage.Error,
                MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
    }

    /// <summary>
    /// Called after a grid cell edit with the column name and the row. Only the LineNum column on
    /// the revenue or expense tab changes anything.
    /// </summary>
    public void CellEndEdit(string columnName, Budget? rowData)
    {
        if (rowData == null) return;
        if (columnName.ToUpper() == "LINENUM")
        {
            // Marks the edited row so the sort below can break the tie between it and the row that
            // already has the same number.
            rowData.LineNumberToChange = true;
            SynchronizedObservableCollection<FdBudget>? budgetLines = null;
            if (SelectedMainTab == 0) { budgetLines = BudgetRevenueList; }
            if (SelectedMainTab == 1) { budgetLines = BudgetExpenseList; }
            if (budgetLines == null) return;
            // Moving up puts the edited row before the row it ties with, and moving down puts it
            // after. For example, with rows 1 to 5, changing row 4 to 2 gives the order 1, edited,
            // old 2, old 3, old 5. Changing row 2 to 4 gives 1, old 3, old 4, edited, old 5.
            if (rowData!.LineNum < rowData.OldLine)
                budgetLines = budgetLines.OrderBy(ob => ob.LineNum).ThenByDescending(tb => tb.LineNumberToChange)
                    .ToWahooObservableCollection();
            else
                budgetLines = budgetLines.OrderBy(ob => ob.LineNum).ThenBy(tb => tb.LineNumberToChange)
                    .ToWahooObservableCollection();
            // Numbers the rows 1, 2, 3 and so on in the sorted order and clears each flag, so the
            // sequence has no gaps or repeats.
            var i = 1;
            foreach (var budgetLine in budgetLines)
            {
                budgetLine.LineNum = i++;
                budgetLine.LineNumberToChange = false;
            }

            // Replaces the bound list with one sorted by the new numbers so the grid shows the new
            // order.
            if (SelectedMainTab == 0 && BudgetRevenueList != null)
            {
                BudgetRevenueList = BudgetRevenueList.OrderBy(ob => ob.LineNum).ToWahooObservableCollection();
            }
            if (SelectedMainTab == 1 && BudgetExpenseList != null)
            {
                BudgetExpenseList = BudgetExpenseList.OrderBy(ob => ob.LineNum).ToWahooObservableCollection();
            }
        }
    }
    /// <summary>
    /// Clears the line, item and budget row selections and the picked account. Clearing
    /// SelectedLine also clears the grid filters.
    /// </summary>
    public void ResetLineitem()
    {
        SelectedLine = null;
        SelectedLineItem = null;
        SelectedBudgetLine = null;
        GlAcctsRecord?.GlAcctId = 0;
    }
    public void ResetButtonText()
    {
        // An unknown tab index keeps the current label.
        AddButtonLabel = SelectedMainTab switch
        {
            0 => "  Add Account ",
            1 => "  Add Account ",
            2 => "Add Adjustment",
            3 => "   Add Line   ",
            _ => AddButtonLabel
        };
    }
    //reads category and checks for subtype of primary type
    private bool IsAnyType(GLAccts? pgla, string pAccttype)
    {
        // Returns true when this account is at the level AccountControlSet uses and its type
        // matches, ignoring case. Otherwise it searches the children depth first and stops at the
        // first match. For example, with levels used set to 2, a level 1 account passes when any
        // child at level 2 has type "A".
        if (pgla != null)
        {
            if (pgla.AcctLevel == AccountControlSet?.AccountLevelsUsed && 
                string.Equals(pgla.AcctType, pAccttype, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (pgla.ChildAccountList != null && pgla.ChildAccountList.Any())
            {
                foreach (var glac in pgla.ChildAccountList)
                {
                    var hasType = IsAnyType(glac, pAccttype);
                    if (hasType) return hasType;
                }
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Turns one month box into a value for one row. Empty text gives 0, "*" keeps the row's value,
    /// and text equal to the row's current value also keeps it. Any other text is parsed with
    /// decimal.Parse, so "12.5" gives 12.5 and "abc" gives 0.
    /// </summary>
    public decimal? SetTrendValue(string? mstring, decimal? trend)
    {
        if (string.IsNullOrEmpty(mstring)) return 0.0M;
        if (mstring == "*") return trend;
        if (!string.Equals(mstring, trend?.ToString(), StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(mstring))
        {
            decimal? ptrend;
            try
            {
                ptrend = decimal.Parse(mstring);
            }
            catch (Exception)
            {
                return 0.0M;
            }

            return ptrend;
        }

        return trend;
    }

    /// <summary>
    /// Writes the twelve boxes into one block of T properties and then makes the twelve values
    /// total 100. The propoffset argument selects the block, so offset 12 with x equal to 0 writes
    /// T13.
    /// </summary>
    private void ApplyTrendValue(Budget row, int propoffset, string[] textboxvalues)
    {
        if (BudgetProperties == null) return;

        decimal?[] trends = new decimal?[12];
        for (var x = 0; x < 12; x++)
        {
            // Each month is set from SetTrendValue, given the box text and the current property
            // value, and is then read back into trends.
            BudgetProperties[x + propoffset + StartingTrendIndex]
                .SetValue(row, SetTrendValue(textboxvalues[x], (BudgetProperties[x + propoffset + StartingTrendIndex].GetValue(row) as decimal?)));
            trends[x] = (BudgetProperties[x + propoffset + StartingTrendIndex].GetValue(row) as decimal?);
        }

        // While the total is over 100, months are zeroed from the last one backwards. For example,
        // 50, 30, 30 with the rest 0 zeroes months 12 down to 3, leaving a total of 80 with index
        // 1.
        var total = trends.Sum();
        var index = 11;
        while (total > 100)
        {
            trends[index] = 0;
            index--;
            total = trends.Sum();
        }

        // The remainder goes to the month after the last zeroed one. In the example, index becomes
        // 2 and that month gets 0 + 100 - 80 = 20, giving 50, 30, 20. A total of 90 with nothing
        // zeroed adds 10 to month 12.
        if (total != 100)
        {
            if (index < 11) index++;
            trends[index] = trends[index] + 100 - total;
        }
        //update row
        for (var x = 0; x < 12; x++)
        {
            // Writes the adjusted values back over the values set in the first loop.
            BudgetProperties[x + propoffset + StartingTrendIndex].SetValue(row, trends[x]);
        }
    }

    /// <summary>
    /// Handles the grid selection event. ApplyTrend also calls it directly with the grid and null
    /// event arguments.
    /// </summary>
    public void SelectionChanged(object? sender, GridSelectionChangedEventArgs? e)
    {
        if (sender is not SfDataGrid sfData)
            return;
        SelectedGridCells = sfData?.GetSelectedCells();
        if (SelectedGridCells == null) return;
        // An empty selection leaves the month boxes and their old values unchanged.
        if (SelectedGridCells!.Count == 0) return;

        // Clears the twelve boxes so MergeIntoMonthBoxes starts again from the first selected row on each new
        // selection.
        M1 = M2 = M3 = M4 = M5 = M6 = M7 = M8 = M9 = M10 = M11 = M12 = string.Empty;
        foreach (var cell in SelectedGridCells)
        {
            if (cell.RowData is not Budget row) continue;

            // Each selected amount cell merges its column's twelve T values into the boxes, using
            // the same column mapping as ApplyTrend.
            switch (cell.Column.MappingName)
            {
                case "LaborAmt":
                    MergeIntoMonthBoxes(row.T1.ToString(), row.T2.ToString(), row.T3.ToString(), row.T4.ToString(),
                        row.T5.ToString(), row.T6.ToString(), row.T7.ToString(), row.T8.ToString(),
                        row.T9.ToString(), row.T10.ToString(), row.T11.ToString(), row.T12.ToString());
                    break;
                case "EquipAmt":
                    MergeIntoMonthBoxes(row.T13.ToString(), row.T14.ToString(), row.T15.ToString(), row.T16.ToString(), row.T17.ToString(), row.T18.ToString(),
                        row.T19.ToString(), row.T20.ToString(), row.T21.ToString(), row.T22.ToString(), row.T23.ToString(), row.T24.ToString());
                    break;
                case "MatAmt":
                    MergeIntoMonthBoxes(row.T25.ToString(), row.T26.ToString(), row.T27.ToString(), row.T28.ToString(), row.T29.ToString(), row.T30.ToString(),
                        row.T31.ToString(), row.T32.ToString(), row.T33.ToString(), row.T34.ToString(), row.T35.ToString(), row.T36.ToString());
                    break;
                case "VchAmt":
                    MergeIntoMonthBoxes(row.T37.ToString(), row.T38.ToString(), row.T39.ToString(), row.T40.ToString(), row.T41.ToString(), row.T42.ToString(),
                        row.T43.ToString(), row.T44.ToString(), row.T45.ToString(), row.T46.ToString(), row.T47.ToString(), row.T48.ToString());
                    break;
                case "MiscAmt":
                    MergeIntoMonthBoxes(row.T49.ToString(), row.T50.ToString(), row.T51.ToString(), row.T52.ToString(), row.T53.ToString(), row.T54.ToString(),
                        row.T55.ToString(), row.T56.ToString(), row.T57.ToString(), row.T58.ToString(), row.T59.ToString(), row.T60.ToString());
                    break;
                case "BudgetAmt":
                    MergeIntoMonthBoxes(row.T61.ToString(), row.T62.ToString(), row.T63.ToString(), row.T64.ToString(), row.T65.ToString(), row.T66.ToString(),
                        row.T67.ToString(), row.T68.ToString(), row.T69.ToString(), row.T70.ToString(), row.T71.ToString(), row.T72.ToString());
                    break;
            }
        }
    }
    /// <summary>
    /// Sets the M1 - M!2 for applyt trend opanel to agreed value calculadada en selection changed
    /// </summary>
    /// <param name="s1"></param>
    /// <param name="s2"></param>
    /// <param name="s3"></param>
    /// <param name="s4"></param>
    /// <param name="s5"></param>
    /// <param name="s6"></param>
    /// <param name="s7"></param>
    /// <param name="s8"></param>
    /// <param name="s9"></param>
    /// <param name="s10"></param>
    /// <param name="s11"></param>
    /// <param name="s12"></param>
    private void MergeIntoMonthBoxes(string s1, string s2, string s3, string s4, string s5, string s6, string s7, string s8, string s9, string s10, string s11, string s12)
    {
        // For each month, an empty box takes the row's value and a different value turns the box
        // into "*". For example, rows with T1 "10" and "20" give M1 "10" and then "*". A null
        // month turns into "" and leaves the box open for the next row.
        if (string.IsNullOrEmpty(M1)) { M1 = s1; }
        else if (!M1.Equals(s1, StringComparison.OrdinalIgnoreCase)) M1 = "*";
        if (string.IsNullOrEmpty(M2)) { M2 = s2; }
        else if (!M2.Equals(s2, StringComparison.OrdinalIgnoreCase)) M2 = "*";
        if (string.IsNullOrEmpty(M3)) { M3 = s3; }
        else if (!M3.Equals(s3, StringComparison.OrdinalIgnoreCase)) M3 = "*";
        if (string.IsNullOrEmpty(M4)) { M4 = s4; }
        else if (!M4.Equals(s4, StringComparison.OrdinalIgnoreCase)) M4 = "*";
        if (string.IsNullOrEmpty(M5)) { M5 = s5; }
        else if (!M5.Equals(s5, StringComparison.OrdinalIgnoreCase)) M5 = "*";
        if (string.IsNullOrEmpty(M6)) { M6 = s6; }
        else if (!M6.Equals(s6, StringComparison.OrdinalIgnoreCase)) M6 = "*";
        if (string.IsNullOrEmpty(M7)) { M7 = s7; }
        else if (!M7.Equals(s7, StringComparison.OrdinalIgnoreCase)) M7 = "*";
        if (string.IsNullOrEmpty(M8)) { M8 = s8; }
        else if (!M8.Equals(s8, StringComparison.OrdinalIgnoreCase)) M8 = "*";
        if (string.IsNullOrEmpty(M9)) { M9 = s9; }
        else if (!M9.Equals(s9, StringComparison.OrdinalIgnoreCase)) M9 = "*";
        if (string.IsNullOrEmpty(M10)) { M10 = s10; }
        else if (!M10.Equals(s10, StringComparison.OrdinalIgnoreCase)) M10 = "*";
        if (string.IsNullOrEmpty(M11)) { M11 = s11; }
        else if (!M11.Equals(s11, StringComparison.OrdinalIgnoreCase)) M11 = "*";
        if (string.IsNullOrEmpty(M12)) { M12 = s12; }
        else if (!M12.Equals(s12, StringComparison.OrdinalIgnoreCase)) M12 = "*";
    }

    /// <summary>
    /// Gets passed data from cog view help
    /// </summary>
    /// <param name="passed"></param>
    /// <returns></returns>
    public async override Task OnLoadedAsync(object? passed)
    {
        // The base class load runs before anything else here.
        await base.OnLoadedAsync(passed);
        try
        {
            ShowBusy("Loading Window");
            //sort permissions
            if (StaticData.SysProductId == 1)
            {
                RefreshUserSecurityRights(MenuId.DailyDeposits);
            }
            else
            {
                RefreshUserSecurityRights(MenuId.GeneralLedger);
            }
            WahooTableConfiguration(_financialTable); // for importing just one record
            // The passed value is the financial id, and null becomes 0. Any value that is not an
            // int makes the cast throw, which the catch block handles by closing the window.
            var finId = (int?)passed ?? 0;
            WahooTable<Funds> fundTable = new();
            WahooTableConfiguration(fundTable);
            // Change notifications on both tables' rows are turned off while they are filled.
            _financialTable.Rows.SuppressChangeNotifications = true;
            fundTable.Rows.SuppressChangeNotifications = true;
            //passed is the financial id
            await _financialTable.PrepareWahooQueryAndReadResults($"select * from {nameof(Financials)} where financialid={finId}");
            // Without GL account data the window stays open but nothing further is loaded.
            if (glAcctsData == null)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow!,
                    " No GL Accts found",
                    "No Accounts Found",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Stop);
                return;
            }

            await glAcctsData.LoadDataAsync(WahooConnection, true);
            SelectedFinancial = _financialTable.Rows.FirstOrDefault();
            if (SelectedFinancial == null)
            {
                WpfMessageBox.Show(WpfWindow!,
                        " No budget found",
                        "No budget found",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy(true);
                return;
            }
            // The fund is read by the FundId of the selected financial.
            await fundTable.PrepareWahooQueryAndReadResults($"select * from {nameof(Funds)} where fundid={SelectedFinancial.FundId}");
            if (fundTable.Rows.Count == 0)
            {
                WpfMessageBox.Show(WpfWindow!,
                        " The selected fund does not exist",
                        "No Fund Found",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy(true);
                return;
            }
            foreach (var finDat in fundTable.Rows)
            {
                // The fund number is the first segment of the account found through the fund's
                // account link. AddAccount and InitializeBudget compare account Acct1 values with
                // this number.
                var fundAccount = await CogMsdbHelpers.ResolveAccountLink(finDat.AccountLink, WahooConnection);
                if (fundAccount != null)
                {
                    finDat.FundNumber = fundAccount.Acct1;
                }
            }
            SelectedFinancial.Fund = fundTable.Rows.FirstOrDefault();
            GlAcctsRecord = new FdBalanceSheetLineItem();

            // The picker gets a copy of the shared account control settings switched to Search
            // mode.
            var tempSettings = glAcctsData.AccountCtrlSettings.Copy();
            tempSettings.SearchType = AccountSearchMode.Search;

            AccountControlSet = tempSettings;
            // fdbs loads the budget and balance sheet rows for this financial id, using the GL
            // account data that was just loaded.
            fdbs = new FinancialData(WahooConnection, SelectedFinancial.FinancialId);
            await fdbs.LoadFinancialData(glAcctsData);
            if (FilteredSettings != null)
            {
                // Limits each picker to the current fund. The filter objects are changed in place,
                // so OnPropertyChanged is raised by hand for the bindings.
                FilteredSettings.ValidFund = new List<string>(1) { SelectedFinancial.Fund?.FundNumber ?? string.Empty };
                OnPropertyChanged(nameof(FilteredSettings));
            }

            if (FilteredEquitySettings != null)
            {
                FilteredEquitySettings.ValidFund = new List<string>(1) { SelectedFinancial.Fund?.FundNumber ?? string.Empty };
                OnPropertyChanged(nameof(FilteredEquitySettings));
            }

            if (FilteredLiabilitySettings != null)
            {
                FilteredLiabilitySettings.ValidFund = new List<string>(1) { SelectedFinancial.Fund?.FundNumber ?? string.Empty };
                OnPropertyChanged(nameof(FilteredLiabilitySettings));
            }
            // InitializeBudget needs fdbs and SelectedFinancial.Fund, so it runs only after both
            // are set.
            InitializeBudget();

            //this is required to resolve a prob with the retrieved fiscal years
            //by default the dat will be set for the year year+1, instead its done here
            var editDate = SelectedFinancial.FiscalYear.AddYears(1).AddDays(-1);
            if (editDate.Year > SelectedFinancial.FiscalYear.Year) SelectedFinancial.FiscalYearInt = SelectedFinancial.FiscalYear.Year+1;
            else SelectedFinancial.FiscalYearInt = SelectedFinancial.FiscalYear.Year;
            FundString = $"Fund: {SelectedFinancial.Fund?.FundNumber} - {SelectedFinancial.Fund?.Description}";
            FiscalYearString = $"Fiscal Year : {SelectedFinancial.FiscalYearInt}";
            FiscalYearStartString = $"Fiscal Year Start: {SelectedFinancial.FiscalYear:MM/dd/yyyy}";

            // Places each loaded line on its tab and refreshes its items' account display and name
            // from the GL accounts.
            foreach (var balanceset in fdbs.BalanceSheetTable.Rows)
            {
                // A line with no items skips the account lookup but is still shown.
                if (balanceset.LineItems != null)
                foreach (var acct in balanceset.LineItems)
                {
                    var accts = glAcctsData.GetGlAcctsFromId(acct.GlAcctId);
                    if (accts != null)
                    {
                        acct.AccountDisplay = accts.DisplayAccount;
                        acct.LineItemName = accts.AcctName;
                        if (string.IsNullOrEmpty(acct.LineItemName)) acct.LineItemName = accts.DisplayAccount;
                    }
                }
                switch (balanceset.LineCategory.ToUpper())
                {
                    case "A": AssetLinesTab?.Add(balanceset); break;
                    case "L": LiabilitesLinesTab?.Add(balanceset); break; 
                    default: EquityFundLinesTab?.Add(balanceset); break;
                }
            }
            // Resets the record to Loaded after the assignments above, so OnClosingAsync starts
            // with a clear RecordChanged flag for it.
            SelectedFinancial.WahooModified = WahooRecordStatus.Loaded;
            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(exception: ex, message: " There was an issue with opening budget window.");
            WpfMessageBox.Show(WpfWindow!,
                $" Problem opening budget window. {Environment.NewLine} Please try again.",
                "Error",
                MessageBoxButton.OK, MessageBoxImage.Error,
                MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            // On a load failure the error is logged and shown, the load is marked completed and
            // the window is closed.
            IsLoadedCompleted = true;
            WpfWindow?.Close();
        }
    }

    public void InitializeBudget()
    {
        try
        {
            // The old collections are cleared and then replaced by rows from fdbs whose account
            // Acct1 matches the fund number, ignoring case.
            BudgetRevenueList?.Clear();
            BudgetExpenseList?.Clear();
            AdjustmentsList?.Clear();
            BudgetRevenueList = fdbs?.BudgetTable.Rows.Where(wh => string.Equals(wh.Account?.Acct1, SelectedFinancial?.Fund?.FundNumber, StringComparison.OrdinalIgnoreCase) && 
                wh is { IsOriginal: true, IsExpense: false }).ToWahooObservableCollection();
            BudgetExpenseList = fdbs?.BudgetTable.Rows.Where(wh =>  string.Equals(wh.Account?.Acct1, SelectedFinancial?.Fund?.FundNumber, StringComparison.OrdinalIgnoreCase) && 
                wh is { IsOriginal: true, IsExpense: true }).ToWahooObservableCollection();
            // Adjustments are every row that is not an original, whether revenue or expense.
            AdjustmentsList = fdbs?.BudgetTable.Rows.Where(wh => string.Equals(wh.Account?.Acct1, SelectedFinancial?.Fund?.FundNumber, StringComparison.OrdinalIgnoreCase) && !wh.IsOriginal).ToWahooObservableCollection();

            if (BudgetRevenueList != null)
            {
                foreach (var item in BudgetRevenueList)
                {
                    //Setting the account display for the UI comboboxes
                    if (string.IsNullOrEmpty(item.Account?.Acct2))
                        item.DisplayAccount = item.Account?.Acct1;
                    else
                        if (string.IsNullOrEmpty(item.Account?.Acct3))
                        item.DisplayAccount = item.Account?.Acct1 + "+" + item.Account?.Acct2;
                    else
                    {
                        item.DisplayAccount = item.Account?.Acct3;
                        if (!string.IsNullOrEmpty(item.Account?.Acct4))
                            item.DisplayAccount = item.DisplayAccount + "+" + item.Account?.Acct4;
                        if (!string.IsNullOrEmpty(item.Account?.Acct5))
                            item.DisplayAccount = item.DisplayAccount + "+" + item.Account?.Acct5;
                        if (!string.IsNullOrEmpty(item.Account?.Acct6))
                            item.DisplayAccount = item.DisplayAccount + "+" + item.Account?.Acct6;
                        if (!string.IsNullOrEmpty(item.Account?.Acct7))
                            item.DisplayAccount = item.DisplayAccount + "+" + item.Account?.Acct7;
                        if (!string.IsNullOrEmpty(item.Account?.Acct8))
                            item.DisplayAccount = item.DisplayAccount + "+" + item.Account?.Acct8;
                    }

                    if (item.IsExpense)
                    {
                        if (SelectedFinancial?.DetailMode ?? false)
                        {
                            item.BudgetAmt = item.VchAmt.GetValueOrDefault() + item.MiscAmt.GetValueOrDefault() + item.EquipAmt.GetValueOrDefault()
                                + item.LaborAmt.GetValueOrDefault() + item.MatAmt.GetValueOrDefault();
                        }
                    }

                    ResetAmounts(item);
                }
            }
            if (BudgetExpenseList != null)
            {
                foreach (var item in BudgetExpenseList)
                {
                    //Setting the account display for the UI comboboxes
                    if (string.IsNullOrEmpty(item.Account?.Acct2))
                        item.DisplayAccount = item.Account?.Acct1;
                    else
                        if (string.IsNullOrEmpty(item.Account?.Acct3))
                        item.DisplayAccount = item.Account?.Acct1 + "+" + item.Account?.Acct2;
                    else
                    {
                        item.DisplayAccount = item.Account?.Acct3;
                        if (!string.IsNullOrEmpty(item.Account?.Acct4))
                            item.DisplayAccount = item.DisplayAccount + "+" + item.Account?.Acct4;
                        if (!string.IsNullOrEmpty(item.Account?.Acct5))
                            item.DisplayAccount = item.DisplayAccount + "+" + item.Account?.Acct5;
                        if (!string.IsNullOrEmpty(item.Account?.Acct6))
                            item.DisplayAccount = item.DisplayAccount + "+" + item.Account?.Acct6;
                        if (!string.IsNullOrEmpty(item.Account?.Acct7))
                            item.DisplayAccount = item.DisplayAccount + "+" + item.Account?.Acct7;
                        if (!string.IsNullOrEmpty(item.Account?.Acct8))
                            item.DisplayAccount = item.DisplayAccount + "+" + item.Account?.Acct8;
                    }

                    // In detail mode an expense row's BudgetAmt is recomputed as the sum of its
                    // five part amounts, with nulls counted as 0. For example, labor 100 and
                    // material 50 give 150.
                    if (SelectedFinancial?.DetailMode ?? false)
                    {
                        item.BudgetAmt = item.VchAmt.GetValueOrDefault() + item.MiscAmt.GetValueOrDefault() + item.EquipAmt.GetValueOrDefault()
                            + item.LaborAmt.GetValueOrDefault() + item.MatAmt.GetValueOrDefault();
                    }

                    // Runs after the sum, so a total of zero is stored as null.
                    ResetAmounts(item);
                }
            }
            if (AdjustmentsList != null)
            {
                // Adjustments get display names only; their amounts are not changed.
                foreach (var item in AdjustmentsList)
                {
                    //Setting the account display for the UI comboboxes
                    if (string.IsNullOrEmpty(item.Account?.Acct2))
                        item.DisplayAccount = item.Account?.Acct1;
                    else
                        if (string.IsNullOrEmpty(item.Account?.Acct3))
                        item.DisplayAccount = item.Account?.Acct1 + "+" + item.Account?.Acct2;
                    else
                    {
                        item.DisplayAccount = item.Account?.Acct3 + "+" + item.Account?.Acct4;
                        if (!string.IsNullOrEmpty(item.Account?.Acct5))
                            item.DisplayAccount = item.DisplayAccount + "+" + item.Account?.Acct5;
                        if (!string.IsNullOrEmpty(item.Account?.Acct6))
                            item.DisplayAccount = item.DisplayAccount + "+" + item.Account?.Acct6;
                        if (!string.IsNullOrEmpty(item.Account?.Acct7))
                            item.DisplayAccount = item.DisplayAccount + "+" + item.Account?.Acct7;
                        if (!string.IsNullOrEmpty(item.Account?.Acct8))
                            item.DisplayAccount = item.DisplayAccount + "+" + item.Account?.Acct8;
                    }
                }
            }
            // Replaces the adjustment collection with a copy sorted by effective date.
            AdjustmentsList = AdjustmentsList?.OrderBy(st=>st.EffDate).ToWahooObservableCollection();
        }
        catch (Exception ex)
        {
            // On an error the lists may be only partly built; the error is logged and shown.
            _logger?.LogError(exception: ex, message: "There was an issue initializing the budget.");
            WpfMessageBox.Show(WpfWindow!,
                "There was an issue initializing the budget.",
                "Error",
                MessageBoxButton.OK, MessageBoxImage.Error,
                MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
    }

    /// <summary>
    /// Zero amounts are stored as null. ApplyTrend's scaling leaves a null BudgetAmt null.
    /// </summary>
    public void ResetAmounts(Budget row)
    {
        if (row.LaborAmt == 0) row.LaborAmt = null;
        if (row.EquipAmt == 0) row.EquipAmt = null;
        if (row.VchAmt == 0) row.VchAmt = null;
        if (row.MiscAmt == 0) row.MiscAmt = null;
        if (row.MatAmt == 0) row.MatAmt = null;
        if (row.BudgetAmt == 0) row.BudgetAmt = null;
    }
    /// <summary>
    /// Used to close the budget edit view.
    /// Asks for confirmation when there are unsaved changes.
    /// </summary>
    /// <returns></returns>
    public async override Task<bool> OnClosingAsync()
    {
        // The window closes without a prompt when no row in the six collections and not the
        // financial record has RecordChanged. Rows already removed from these collections are not
        // checked.
        if(BudgetExpenseList?.Any(an=>an.WahooModified.HasFlag(WahooRecordStatus.RecordChanged)) != true &&
            BudgetRevenueList?.Any(an=>an.WahooModified.HasFlag(WahooRecordStatus.RecordChanged)) != true &&
            AdjustmentsList?.Any(an=>an.WahooModified.HasFlag(WahooRecordStatus.RecordChanged))!= true &&
            AssetLinesTab?.Any(an=>an.WahooModified.HasFlag(WahooRecordStatus.RecordChanged))!=true &&
            EquityFundLinesTab?.Any(an=>an.WahooModified.HasFlag(WahooRecordStatus.RecordChanged))!=true &&
            LiabilitesLinesTab?.Any(an=>an.WahooModified.HasFlag(WahooRecordStatus.RecordChanged))!=true &&
            SelectedFinancial?.WahooModified.HasFlag(WahooRecordStatus.RecordChanged) != true) return await base.OnClosingAsync();
        var result = WpfMessageBox.Show(WpfWindow!,
            "There are unsaved changes. Are you sure you want to close the window?",
            "Unsaved Changes",
            MessageBoxButton.YesNo, MessageBoxImage.Warning);
        // Answering anything other than Yes keeps the window open by returning false.
        return result != MessageBoxResult.Yes ? false : await base.OnClosingAsync();
    }
}
