/*
 * Drives a window that edits one financial record of a fund: its balance sheet lines with their
 * account items, its original budget rows and their adjustments, and the twelve-month spread
 * behind each budget amount. OnLoadedAsync must run first; it reads the record by the id it is
 * passed, resolves the fund number, builds fdbs and fills the budget lists and the three balance
 * sheet collections that the commands later read. Commands add, delete and save rows through the
 * tables held by fdbs; deletes mark rows in a table and then call DeleteRecords. SelectionChanged
 * stores the selected budget grid cells and merges their monthly values into M1 to M12. ApplyTrend
 * writes the edited boxes back to those same cells and adjusts each twelve-month set to total 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using WelraBex.Modules.SharedView;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.ScrollAxis;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger;

public partial class FinancialEditMunicipalViewModel : GaltezaBaseViewModel
{
    #region ObservableProperties

    /// <summary>
    /// Header strings built in OnLoadedAsync after the financial record and its fund are read.
    /// </summary>
    [ObservableProperty] private string _fundString;
    [ObservableProperty] private string _fiscalYearString;
    [ObservableProperty] private string _fiscalYearStartString;
    /// <summary>
    /// Starts with the budget tab's label; ResetButtonText swaps it when the main tab changes.
    /// </summary>
    [ObservableProperty] private string _addButtonLabel = "  Add Account ";
    #endregion

    /// <summary>
    /// Balance sheet line currently picked on any of the three balance sheet grids; AddAccount adds
    /// items to it and the delete commands remove it or its items.
    /// </summary>
    public FdBalanceSheetLine SelectedLine
    {
        get => _selectedLine;
        set
        {
            SetProperty(ref _selectedLine, value);
            // Every change of line clears the filters on all three line grids; the grids are left
            // alone when the window is not a FinancialEditMunicipalWindow.
            var financialEdit = WpfWindow as FinancialEditMunicipalWindow;
            financialEdit?.assetlinegrid.ClearFilters();
            financialEdit?.liabiliteslinegrid.ClearFilters();
            financialEdit?.equitylinegrid.ClearFilters();
        }
    }

    /// <summary>
    /// Selecting an item copies its account id into SelectedAcctId and ShowSelectedAcctId, and
    /// clearing it zeroes both, so deleting a line or calling ResetLineitem also clears the account
    /// selection.
    /// </summary>
    public FdBalanceSheetLineItem SelectedLineItem
    {
        get => _selectedLineItem;
        set
        {
            SetProperty(ref _selectedLineItem, value);
            if (SelectedLineItem != null)
            {
                // An item without an account id leaves the previous account selection in place
                // rather than zeroing it.
                if (SelectedLineItem.GlAcctId is not null)
                {
                    var acctId = (int)SelectedLineItem.GlAcctId;
                    ShowSelectedAcctId = SelectedAcctId = acctId;
                }
            }
            else
                ShowSelectedAcctId = SelectedAcctId = 0;
        }
    }

    // Settings for account selection filter
    [ObservableProperty] private AccountControlSettings _accountControlSet;
    /// <summary>
    /// Account picked in the account selector; AddAccount treats zero or less as nothing picked.
    /// </summary>
    [ObservableProperty] private int _selectedAcctId;
    [ObservableProperty] private int _showSelectedAcctId;
    /// <summary>
    /// Balance sheet sub-tab: 0 assets, 1 liabilities, 2 equity or fund balance, as used by
    /// AddAccount and AddLine.
    /// </summary>
    [ObservableProperty] private int _balanceSheetTabIndex;

    /// <summary>
    /// Loaded data for the selected financial record, created in OnLoadedAsync and null until then;
    /// the commands that use its tables check for null first.
    /// </summary>
    public FinancialData? fdbs;

    private FdBalanceSheetLine _selectedLine;
    public decimal? OldBudget { get; set; }

    private FdBalanceSheetLineItem _selectedLineItem;
    /// <summary>
    /// Main tab index, compared against FdDataTabIndex values to choose what AddLine and
    /// ResetButtonText do.
    /// </summary>
    [ObservableProperty] private int _selectedMainTab;

    // Filtered account lists
    [ObservableProperty] private SynchronizedObservableCollection<GLAccts> _leftoverAccounts;

    // Budget Tab Stuff
    [ObservableProperty] private FdBudget _selectedBudgetLine = new();

    /// <summary>
    /// Original budget rows of the current fund, rebuilt by InitializeBudget; AdjustmentsList below
    /// holds the non-original rows of the same fund.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<FdBudget> _budgetList = new();

    [ObservableProperty]
    private SynchronizedObservableCollection<FdBudget> _adjustmentsList;

    /// <summary>
    /// Reflection list of Budget properties; with StartingTrendIndex it lets ApplyTrendValue reach
    /// T1 through T72 by position, which requires those properties to follow one another in this
    /// list's order.
    /// </summary>
    List<PropertyInfo> BudgetProperties = typeof(Budget).GetRuntimeProperties().ToList();
    /// <summary>
    /// Position of T1 in BudgetProperties, found by the constructor; stays 0 if no property is
    /// named T1.
    /// </summary>
    private int StartingTrendIndex;

    /// <summary>
    /// The single Financials row read in OnLoadedAsync; its Fund supplies the fund number that
    /// filters budget rows and account pickers and that AddAccount checks against.
    /// </summary>
    [ObservableProperty]
    private Financials _selectedFinancial;

    [ObservableProperty]
    private SynchronizedObservableCollection<GLAccts> _revenueAccts;

    [ObservableProperty]
    private SynchronizedObservableCollection<GLAccts> _expenseAccts;

    /// <summary>
    /// Percent typed by the user for ApplyTrend; 5 means a 5% increase, and null or 0 skips both
    /// the prompt and the scaling.
    /// </summary>
    [ObservableProperty] private decimal? _percentChange;

    /// <summary>
    /// M1 to M12 are the twelve month boxes of the trend editor: empty, one shared value, or * when
    /// the selected cells disagree, as produced by SelectionChanged and read back by ApplyTrend.
    /// </summary>
    [ObservableProperty] private string _m1 = string.Empty;

    [ObservableProperty] private string _m2 = string.Empty;

    [ObservableProperty] private string _m3 = string.Empty;

    [ObservableProperty] private string _m4 = string.Empty;

    [ObservableProperty] private string _m5 = string.Empty;

    [ObservableProperty] private string _m6 = string.Empty;

    [ObservableProperty] private string _m7 = string.Empty;

    [ObservableProperty] private string _m8 = string.Empty;

    [ObservableProperty] private string _m9 = string.Empty;

    [ObservableProperty] private string _m10 = string.Empty;

    [ObservableProperty] private string _m11 = string.Empty;

    [ObservableProperty] private string _m12 = string.Empty;
    /// <summary>
    /// Table holding the Financials row; OnLoadedAsync reads it and SaveBudgetAsync writes its
    /// changes.
    /// </summary>
    readonly WahooTable<Financials> _financialTable = new();

    /// <summary>
    /// Cells selected in the budget grid, captured by SelectionChanged; ApplyTrend does nothing
    /// while this is null.
    /// </summary>
    List<GridCellInfo> SelectedGridCells { get; set; }
    public decimal Total { get; set; }

    /// <summary>
    /// Account filters for the asset, liability and equity pickers; OnLoadedAsync limits each to
    /// the current fund, and the equity filter takes both E and F types to match AddAccount's
    /// equity check.
    /// </summary>
    [ObservableProperty] private FilterSettings _filteredSettings = new FilterSettings { ExcludeRetired = true, ValidAccountTypes = "A" };

    [ObservableProperty] private FilterSettings _filteredLiabilitySettings = new FilterSettings { ExcludeRetired = true, ValidAccountTypes = "L" };

    [ObservableProperty] private FilterSettings _filteredEquitySettings = new FilterSettings { ExcludeRetired = true, ValidAccountTypes = "EF" };
    public ConfirmationDialog ConfirmationDialog { get; set; }
    private readonly ILogger<FinancialEditMunicipalViewModel> _logger;
    private readonly GlAcctData? glAcctsData;
    /// <summary>
    /// Chains to the parameterless constructor so the T1 position is found before the injected
    /// services are stored.
    /// </summary>
    public FinancialEditMunicipalViewModel(ILogger<FinancialEditMunicipalViewModel> logger,
        GlAcctData glacct) : this()
    {
        _logger = logger;
        glAcctsData = glacct;
    }

    /// <summary>
    /// Scans BudgetProperties for T1 once; the first match wins.
    /// </summary>
    public FinancialEditMunicipalViewModel()
    {
        for (int j = 0; j < BudgetProperties.Count; j++)
        {
            if (BudgetProperties[j].Name == "T1")
            {
                StartingTrendIndex = j;
                break;
            }
        }
    }

    /// <summary>
    /// Adds the selected account as an item of SelectedLine after a series of checks: an account is
    /// picked, it belongs to the current fund, it is at the full account level, and it or one of
    /// its descendants has a type that suits the current balance sheet sub-tab. Each failed check
    /// shows a message and adds nothing; the fund and level failures also clear the picked account.
    /// </summary>
    [RelayCommand]
    private void AddAccount()
    {
        // Check if a balance sheet line is selected
        if (SelectedLine == null)
            return;
        // Check if an account is selected
        if (SelectedAcctId <= 0)
        {
            WpfMessageBox.Show(WpfWindow, " No account selected. " + Environment.NewLine + " Please select an account to add.", @"No Account Selected",
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        // Check for balance sheet lineitem collection
        if (SelectedLine != null && SelectedLine.LineItems != null)
        {
            // Check if no account is selected
            if (SelectedAcctId == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Select a valid account number", @"Invalid Account", MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // Get the data for the selected account
            var selectedGlAcct = glAcctsData?.GetGlAcctsFromId(SelectedAcctId);

            // Check if account is assigned to the selected fund
            if (selectedGlAcct?.Acct1 != SelectedFinancial?.Fund?.FundNumber)
            {
                WpfMessageBox.Show(WpfWindow, " Account does not exists in current fund. " + Environment.NewLine + " Please select a different account.", @"Invalid Account Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                SelectedAcctId = 0;
                return;
            }

            // Check that account is a full account
            if (selectedGlAcct?.AcctLevel != AppSettings.SysNumberOfAccountLevelsUsed)
            {
                // The level must equal the system's count of account levels in use, so summary
                // accounts are refused.
                WpfMessageBox.Show(WpfWindow, " You can only add full accounts to the balance sheet. " + Environment.NewLine + " Please select a different account.", @"Invalid Account Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                SelectedAcctId = 0;
                return;
            }

            // Setup
            var accounttypedesc = string.Empty;
            var accounttypematch = false;
            // Check if the selected account is of the correct type for the Balance Sheet tab it is being added to
            switch (BalanceSheetTabIndex)
            {
                // Tab 0 accepts A, tab 1 L and tab 2 F or E; any other index leaves the match
                // false, and the message below then shows an empty type description.
                case 0:
                    accounttypedesc = "assets";
                    accounttypematch = IsAnyType(selectedGlAcct, "A");
                    break;
                case 1:
                    accounttypedesc = "liabilities";
                    accounttypematch = IsAnyType(selectedGlAcct, "L");
                    break;
                case 2:
                    accounttypedesc = "equity or fund balance";
                    accounttypematch = IsAnyType(selectedGlAcct, "F");
                    if (!accounttypematch)
                        accounttypematch = IsAnyType(selectedGlAcct, "E");
                    break;
            }

            // Inform the user if no accounts of the correct type were found
            if (!accounttypematch)
            {
                WpfMessageBox.Show(WpfWindow, $" The account you are trying to add does not have any subaccounts that are {accounttypedesc}. {Environment.NewLine} Please select a different account to add.", "No Account Types", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The item takes the account's name, falling back to its display form when the name is
            // empty, and always records the display form for the grid.
            var newLineitem = new FdBalanceSheetLineItem { GlAcctId = SelectedAcctId, LineItemName = selectedGlAcct?.AcctName };
            if (string.IsNullOrEmpty(newLineitem.LineItemName))
                newLineitem.LineItemName = selectedGlAcct?.DisplayAccount;
            newLineitem.AccountDisplay = selectedGlAcct?.DisplayAccount;
            SelectedLine.LineItems.Add(newLineitem);
            // Selecting the new item also copies its account id into the account selection through
            // the SelectedLineItem setter.
            SelectedLineItem = newLineitem;
        }
    }

    /// <summary>
    /// On the balance sheet tab this creates an empty line for the current sub-tab directly; on the
    /// other tabs it opens AddLineMunicipalWindow with this view model and then scrolls or reloads
    /// for that tab.
    /// </summary>
    [RelayCommand]
    private void AddLine()
    {
        if (SelectedMainTab == (int)FdDataTabIndex.BalanceSheet)
        {
            // Create a new Balance Sheet line
            var newline = fdbs?.BalanceSheetTable.NewRow(true);
            // Nothing is added when fdbs is not loaded or no financial record is selected.
            if (newline == null || SelectedFinancial == null)
                return;
            newline.FinancialId = SelectedFinancial.FinancialId;
            newline.LineName = "";
            // An empty item list lets AddAccount add to the new line at once, since it only adds
            // when LineItems is not null.
            newline.LineItems = [];
            // Add the line to the correct balance sheet collection ie Assets, Liabilities, equity
            switch (BalanceSheetTabIndex)
            {
                // The category letter matches the ones OnLoadedAsync and DeleteBalanceSheetLine
                // switch on to pick the collection.
                case 0:
                    newline.LineCategory = "A";
                    AssetLinesTab?.Add(newline);
                    break;
                case 1:
                    newline.LineCategory = "L";
                    LiabilitesLinesTab?.Add(newline);
                    break;
                case 2:
                    newline.LineCategory = "E";
                    EquityFundLinesTab?.Add(newline);
                    break;
            }
            
            // Selecting the new line runs the SelectedLine setter, which clears the three grids'
            // filters.
            SelectedLine = newline;

            return;
        }
        // Open Add Line Dialog
        var result = GaltezaWindowService.CogShowDialog<AddLineMunicipalWindow>(WpfWindow, this);
        // When the dialog does not return true, only the account selector is reset.
        if (result != true)
        {
            //Reset Account Selector Settings
            var searchSet = glAcctsData?.AccountCtrlSettings.Copy();
            if(searchSet != null)
            {
                // The copy's search mode is set to all accounts before it is assigned to
                // AccountControlSet.
                searchSet.SearchType = Galteza.Data.Tables.AccountSearchMode.AllAccounts;
                AccountControlSet = searchSet;
            }
            return;
        }

        if (SelectedMainTab == (int)FdDataTabIndex.Budget)
        {
            // The grid is looked up by name in the window; if it is not found no scrolling is
            // attempted.
            var grid = WpfWindow.FindName("budgetgrid") as SfDataGrid;

            if (grid is not null)
            {
                // Only a budget line with a non-zero BudgetId is looked up; a negative resolved
                // index means the row is not in the grid and no scroll happens.
                if (SelectedBudgetLine is not null && SelectedBudgetLine.BudgetId != 0)
                {
                    var index = GridIndexResolver.ResolveToRowIndex(grid, SelectedBudgetLine);
                    if (index >= 0)
                    {
                        grid.ScrollInView(new RowColumnIndex(index, 0));
                    }
                }
            }
        }

        // Setup based on current tab
        if(SelectedMainTab == (int)FdDataTabIndex.Adjustments)
            InitializeBudget();

        //Reset Account Selector Settings
        var settings = glAcctsData?.AccountCtrlSettings.Copy();
        // The accepted path ends with the same selector reset as the cancelled one.
        if(settings != null)
        {
            settings.SearchType = Galteza.Data.Tables.AccountSearchMode.AllAccounts;
            AccountControlSet = settings;
        }
    }

    /// <summary>
    /// Applies the month boxes to every selected budget cell: each box replaces the matching month
    /// of that cell's twelve-month set, * keeps each row's own value, and an empty box gives 0.
    /// With a non-zero PercentChange the user is asked first and BudgetAmt of each touched Budget
    /// row is scaled.
    /// </summary>
    [RelayCommand]
    public void ApplyTrend()
    {
        if (SelectedGridCells == null)
            return;

        var percentChange = 0m;
        if (PercentChange is not null and not 0)
        {
            // Example: PercentChange 5 gives 0.05, so a BudgetAmt of 1000 becomes 1000 × 1.05 =
            // 1050; a null BudgetAmt stays null.
            percentChange = (decimal)PercentChange / 100;
            var result = WpfMessageBox.Show(WpfWindow, $" The selected budget rows are going to have their budget {Environment.NewLine} change by {PercentChange}%. Are you sure you want to continue? ", @"Budget Change Warning",
                MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result != MessageBoxResult.Yes)
                return;
        }

        try
        {
            ShowBusy("Applying Changes");

            // Null boxes become empty strings, which SetTrendValue turns into 0.
            var newvaluearr = new[] { M1 ?? string.Empty, M2 ?? string.Empty, M3 ?? string.Empty, M4 ?? string.Empty, M5 ?? string.Empty, M6 ?? string.Empty, M7 ?? string.Empty, M8 ?? string.Empty, M9 ?? string.Empty, M10 ?? string.Empty, M11 ?? string.Empty, M12 ?? string.Empty };
            var scaledRows = new HashSet<Budget>();
            foreach (var cell in SelectedGridCells)
            {
                   if(cell.RowData is Budget budget)
                   {
                       // Scaling happens once per row, even when several of its cells are
                       // selected.
                       if(percentChange != 0 && scaledRows.Add(budget))
                       {
                           budget.BudgetAmt = budget.BudgetAmt * (1 + percentChange);
                       }
                       // Each amount column owns twelve consecutive trend properties: LaborAmt T1
                       // to T12 (offset 0), EquipAmt T13 to T24, MatAmt T25 to T36, VchAmt T37 to
                       // T48, MiscAmt T49 to T60 and BudgetAmt T61 to T72, the same blocks
                       // SelectionChanged reads. Cells of other columns are left alone.
                       switch (cell.Column.MappingName)
                       {
                           case nameof(budget.LaborAmt):
                               ApplyTrendValue(budget, 0, newvaluearr);
                               break;

                           case nameof(budget.EquipAmt):
                               ApplyTrendValue(budget, 12, newvaluearr);
                               break;

                           case nameof(budget.MatAmt):
                               ApplyTrendValue(budget, 24, newvaluearr);
                               break;

                           case nameof(budget.VchAmt):
                               ApplyTrendValue(budget, 36, newvaluearr);
                               break;

                           case nameof(budget.MiscAmt):
                               ApplyTrendValue(budget, 48, newvaluearr);
                               break;

                           case nameof(budget.BudgetAmt):
                               ApplyTrendValue(budget, 60, newvaluearr);
                               break;
                       }
                   }
               }

            // Re-reading the selection from the budget grid rebuilds the month boxes from the
            // updated rows; SelectionChanged does not use its event args, so passing null is fine.
            SelectionChanged((WpfWindow as FinancialEditMunicipalWindow)?.budgetgrid, null);
            // Resetting the percent means a later run skips scaling unless a new percent is typed.
            PercentChange = 0;
            WpfMessageBox.Show(WpfWindow, " Selected budget rows updated successfully.", @"Changes Applied Successfully", MessageBoxButton.OK, MessageBoxImage.Information);
            // The busy indicator is hidden only after the success message is closed.
            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, " There was an issue updating the selected budget rows.");
            WpfMessageBox.Show(WpfWindow, " There was an issue updating the selected budget rows.", @"Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    /// <summary>
    /// Removes the selected balance sheet line from its table and then from whichever collection
    /// shows it, after a delete-rights check and a confirmation.
    /// </summary>
    [RelayCommand]
    public async Task DeleteBalanceSheetLine()
    {
        // Security check
        if (SelectedLine == null || fdbs == null)
            return;
        // Users without delete rights get no message; the command just returns.
        if (!UserCanDelete)
            return;
        // Confirm user action
        var result = await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?");
        if (!result)
            return;
        // Remove balance sheet line
        try
        {
            // The line is deleted in the table and DeleteRecords is awaited right away, before the
            // collections are updated.
            fdbs.BalanceSheetTable.DeleteRow(SelectedLine);
            await fdbs.BalanceSheetTable.DeleteRecords();
            // Any category other than A or L is treated as equity, matching how OnLoadedAsync
            // distributed the lines.
            switch (SelectedLine.LineCategory.ToUpper())
            {
                case "A":
                    AssetLinesTab?.Remove(SelectedLine);
                    break;
                case "L":
                    LiabilitesLinesTab?.Remove(SelectedLine);
                    break;
                default:
                    EquityFundLinesTab?.Remove(SelectedLine);
                    break;
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, " There was an issue with deleting the balance sheet line.");
            WpfMessageBox.Show(WpfWindow, " Issue deleting balance sheet line.", @"Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            return;
        }

        // Clearing both selections zeroes the account selection and clears the grid filters
        // through their setters; a failed delete returns earlier and keeps the selection.
        SelectedLineItem = null;
        SelectedLine = null;
    }

    /// <summary>
    /// Removes the selected account item from its line's collection only; unlike the line and
    /// budget deletes, no table method is called here, and the line stays selected.
    /// </summary>
    [RelayCommand]
    private async Task DeleteBalanceSheetLineSubvalueAsync()
    {
        // Security check
        if (SelectedLineItem == null || SelectedLine == null)
            return;
        if (!UserCanDelete)
            return;
        // Confirm user action
        var result = await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?");
        if (!result)
            return;
        // Remove lineitem
        try
        {
            SelectedLine.LineItems?.Remove(SelectedLineItem);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with deleting the account line.");
            WpfMessageBox.Show(WpfWindow, "Issue deleting account line.", @"Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    /// <summary>
    /// Deletes a budget row passed as the command parameter. An original row takes every adjustment
    /// of the same GL account with it; an adjustment is removed alone. All rows are marked in
    /// BudgetTable first and removed by a single DeleteRecords call.
    /// </summary>
    [RelayCommand]
    private async Task DeleteLineAsync(object param, System.Threading.CancellationToken token)
    {
        // Any parameter that is not an FdBudget is ignored.
        if (param is not FdBudget deletedItem)
            return;
        if (!UserCanDelete || fdbs == null)
            return;

        // Confirm user action
        var result = await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?" + Environment.NewLine + "All adjustments for this account will also be deleted.");
        if (!result)
            return;

        try
        {
            ShowBusy("Deleting Line");

            // Remove the selected row from both the budget table and the corresponding list
            fdbs.BudgetTable.DeleteRow(deletedItem);

            if (deletedItem.IsOriginal)
            {
                BudgetList?.Remove(deletedItem);
                // ToList copies the matches so AdjustmentsList can be changed in the loop below
                // while they are enumerated.
                var adjustmentsToDelete = AdjustmentsList
                    ?.Where(wh => wh.GlAcctId == deletedItem.GlAcctId)
                    .ToList();

                if (adjustmentsToDelete != null)
                {
                    foreach (var adjustment in adjustmentsToDelete)
                    {
                        fdbs.BudgetTable.DeleteRow(adjustment);
                        AdjustmentsList?.Remove(adjustment);
                    }
                }
            }
            else
            {
                // An adjustment leaves BudgetList and the other adjustments untouched.
                AdjustmentsList?.Remove(deletedItem);
            }

            // Runs after the lists are updated, so a failure here leaves the rows already gone
            // from BudgetList and AdjustmentsList.
            await fdbs.BudgetTable.DeleteRecords();

            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, " There was an issue with deleting the selected line.");
            WpfMessageBox.Show(WpfWindow, " There was an issue deleting the selected line. " + Environment.NewLine + " Please try again.", @"Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    /// <summary>
    /// Writes all pending changes held by fdbs and then the Financials row; a missing fdbs is
    /// reported and nothing is saved.
    /// </summary>
    [RelayCommand]
    private async Task SaveBudgetAsync()
    {
        try
        {
            ShowBusy("Saving Budget" );

            if (fdbs == null)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, " Error saving changes due to blank internal data. Please close and re-open the program.", @"Unable to Save", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            await fdbs.SaveFinancialData();
            await _financialTable.UpdateAsync();

            // The confirmation is awaited before the busy indicator is hidden.
            await ShowSaveConfirmationAsync(WpfWindow, "Changes saved successfully.", "Changes saved successfully");

            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, " There was an issue with saving the budget.");
            WpfMessageBox.Show(WpfWindow, " There was an issue with saving the budget.", @"Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    /// <summary>
    /// Clears the three selections; through the setters this also zeroes the account ids and clears
    /// the balance sheet grid filters.
    /// </summary>
    public void ResetLineitem()
    {
        SelectedLine = null;
        SelectedLineItem = null;
        SelectedBudgetLine = null;
    }

    /// <summary>
    /// Any tab index not listed keeps the current label.
    /// </summary>
    public void ResetButtonText()
    {
        AddButtonLabel = SelectedMainTab switch
        {
            (int)FdDataTabIndex.Budget => "  Add Account ",
            (int)FdDataTabIndex.Adjustments => "Add Adjustment",
            (int)FdDataTabIndex.BalanceSheet => "   Add Line   ",
            _ => AddButtonLabel
        };
    }

    /// <summary>
    /// Recursive test: true when the account itself is at the level AccountControlSet reports as
    /// used and has the given type, ignoring case, or when any descendant passes the same test.
    /// Example: a summary account whose full-level child has type a matches A. A null account gives
    /// false, as does a childless account of another level or type.
    /// </summary>
    private bool IsAnyType(GLAccts pgla, string pAccttype)
    {
        if (pgla == null)
            return false;
        // full account
        if (pgla.AcctLevel == AccountControlSet?.AccountLevelsUsed && string.Equals(pgla.AcctType, pAccttype, StringComparison.OrdinalIgnoreCase))
            return true;
        // subaccounts
        if (pgla.ChildAccountList != null && pgla.ChildAccountList.Any())
        {
            // Loop through each subaccount; recurse if needed
            foreach (var glacct in pgla.ChildAccountList)
            {
                if (IsAnyType(glacct, pAccttype))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Turns one month box into the value to store: empty gives 0, * or text equal to the current
    /// value returns the current value, and other text is parsed as a decimal, giving 0 when it
    /// cannot be parsed. Example: current 8.5 with box 10 gives 10; box abc gives 0.
    /// </summary>
    public decimal? SetTrendValue(string mstring, decimal? trend)
    {
        if (string.IsNullOrEmpty(mstring))
            return 0;
        if (mstring == "*")
            return trend;
        decimal? mvalue;
        if (!string.Equals(mstring, trend.ToString(), StringComparison.OrdinalIgnoreCase) &&
            !string.IsNullOrEmpty(mstring))
        {
            try
            {
                // decimal.Parse follows the current culture's number format.
                mvalue = decimal.Parse(mstring);
            }
            catch (Exception)
            {
                // ignored
                mvalue = 0;
            }
        }
        else
            return trend;

        return mvalue;
    }

    /// <summary>
    /// Writes the twelve box values into the trend properties starting at the given offset, then
    /// forces their sum to 100: months are zeroed from month 12 backwards while the sum is above
    /// 100, and whatever is still missing is added to one month. The adjusted array is written back
    /// at the end.
    /// </summary>
    private void ApplyTrendValue(Budget row, int propoffset, string[] textboxvalues)
    {
        if (BudgetProperties is null)
            return;

        var arr = new decimal?[12];
        for (var j = 0; j < 12; j++)
        {
            // Each property is read, passed through SetTrendValue with the box for that month,
            // written, and read back into arr.
            BudgetProperties[j + propoffset + StartingTrendIndex].SetValue(row, SetTrendValue(textboxvalues[j], BudgetProperties[j + propoffset + StartingTrendIndex].GetValue(row) as decimal?));
            arr[j] = BudgetProperties[j + propoffset + StartingTrendIndex].GetValue(row) as decimal?;
        }

        // Sum skips null months.
        var total = arr.Sum();
        var index = 11;
        // Example: twelve months of 10 total 120; zeroing month 12 gives 110, zeroing month 11
        // gives 100, and the loop stops with index 9. If every month gets zeroed the sum is 0 and
        // index ends at -1.
        while (total > 100)
        {
            arr[index] = 0;
            index -= 1;
            total = arr.Sum();
        }

        // if less than 100, adjust last non zero value
        if (total != 100)
        {
            // After zeroing, index sits one below the last month zeroed, so stepping up lands the
            // remainder there; with no zeroing it lands on month 12. Example: eleven months of 9
            // and month 12 of 20 total 119; month 12 is zeroed to reach 99, index goes from 10
            // back to 11, and month 12 gets 1. A starting sum of 95 adds 5 to month 12.
            if (index < 11)
                index += 1;
            arr[index] += 100 - total;
        }

        for (var j = 0; j < 12; j++)
            BudgetProperties[j + propoffset + StartingTrendIndex].SetValue(row, arr[j]);
    }

    /// <summary>
    /// Grid selection handler: stores the selected cells for ApplyTrend and rebuilds M1 to M12 from
    /// them. An empty selection returns before the boxes are cleared, so they keep their previous
    /// values while SelectedGridCells holds the empty list.
    /// </summary>
    public void SelectionChanged(object sender, GridSelectionChangedEventArgs e)
    {
        if (sender is not SfDataGrid selectedgrid)
            return;

        SelectedGridCells = selectedgrid.GetSelectedCells();
        if (SelectedGridCells == null)
            return;
        if (SelectedGridCells.Count == 0)
            return;
        M1 = string.Empty;
        M2 = string.Empty; ;
        M3 = string.Empty;
        M4 = string.Empty;
        M5 = string.Empty;
        M6 = string.Empty;
        M7 = string.Empty;
        M8 = string.Empty;
        M9 = string.Empty;
        M10 = string.Empty;
        M11 = string.Empty;
        M12 = string.Empty;
        foreach (var cell in SelectedGridCells)
        {
            if (cell.RowData is not Budget row)
                continue;
            // The column of each cell picks which twelve trend values feed the boxes; cells of
            // different amount columns all merge into the same twelve boxes.
            switch (cell.Column.MappingName)
            {
                case nameof(row.LaborAmt):
                    MergeIntoMonthBoxes(row.T1.ToString(), row.T2.ToString(), row.T3.ToString(), row.T4.ToString(),
                        row.T5.ToString(), row.T6.ToString(), row.T7.ToString(), row.T8.ToString(),
                        row.T9.ToString(), row.T10.ToString(), row.T11.ToString(), row.T12.ToString());
                    break;

                case nameof(row.EquipAmt):
                    MergeIntoMonthBoxes(row.T13.ToString(), row.T14.ToString(), row.T15.ToString(), row.T16.ToString(),
                        row.T17.ToString(), row.T18.ToString(), row.T19.ToString(), row.T20.ToString(),
                        row.T21.ToString(), row.T22.ToString(), row.T23.ToString(), row.T24.ToString());
                    break;

                case nameof(row.MatAmt):
                    MergeIntoMonthBoxes(row.T25.ToString(), row.T26.ToString(), row.T27.ToString(), row.T28.ToString(),
                        row.T29.ToString(), row.T30.ToString(), row.T31.ToString(), row.T32.ToString(),
                        row.T33.ToString(), row.T34.ToString(), row.T35.ToString(), row.T36.ToString());
                    break;

                case nameof(row.VchAmt):
                    MergeIntoMonthBoxes(row.T37.ToString(), row.T38.ToString(), row.T39.ToString(), row.T40.ToString(),
                        row.T41.ToString(), row.T42.ToString(), row.T43.ToString(), row.T44.ToString(),
                        row.T45.ToString(), row.T46.ToString(), row.T47.ToString(), row.T48.ToString());
                    break;

                case nameof(row.MiscAmt):
                    MergeIntoMonthBoxes(row.T49.ToString(), row.T50.ToString(), row.T51.ToString(), row.T52.ToString(),
                        row.T53.ToString(), row.T54.ToString(), row.T55.ToString(), row.T56.ToString(),
                        row.T57.ToString(), row.T58.ToString(), row.T59.ToString(), row.T60.ToString());
                    break;

                case nameof(row.BudgetAmt):
                    MergeIntoMonthBoxes(row.T61.ToString(), row.T62.ToString(), row.T63.ToString(), row.T64.ToString(),
                        row.T65.ToString(), row.T66.ToString(), row.T67.ToString(), row.T68.ToString(),
                        row.T69.ToString(), row.T70.ToString(), row.T71.ToString(), row.T72.ToString());
                    break;
            }

            // Consolidate Method
            void MergeIntoMonthBoxes(string s1, string s2, string s3, string s4, string s5, string s6, string s7, string s8,
                string s9, string s10, string s11, string s12)
            {
                // Each box takes the first non-empty value seen and turns into * when a later cell
                // differs. A null trend value prints as an empty string, so it leaves an empty box
                // empty but turns a filled box into *. Example: T1 of 10 in one row and 12 in
                // another gives M1 = *.
                if (string.IsNullOrEmpty(M1))
                    M1 = s1;
                else if (!M1.Equals(s1, StringComparison.OrdinalIgnoreCase))
                    M1 = "*";
                if (string.IsNullOrEmpty(M2))
                    M2 = s2;
                else if (!M2.Equals(s2, StringComparison.OrdinalIgnoreCase))
                    M2 = "*";
                if (string.IsNullOrEmpty(M3))
                    M3 = s3;
                else if (!M3.Equals(s3, StringComparison.OrdinalIgnoreCase))
                    M3 = "*";
                if (string.IsNullOrEmpty(M4))
                    M4 = s4;
                else if (!M4.Equals(s4, StringComparison.OrdinalIgnoreCase))
                    M4 = "*";
                if (string.IsNullOrEmpty(M5))
                    M5 = s5;
                else if (!M5.Equals(s5, StringComparison.OrdinalIgnoreCase))
                    M5 = "*";
                if (string.IsNullOrEmpty(M6))
                    M6 = s6;
                else if (!M6.Equals(s6, StringComparison.OrdinalIgnoreCase))
                    M6 = "*";
                if (string.IsNullOrEmpty(M7))
                    M7 = s7;
                else if (!M7.Equals(s7, StringComparison.OrdinalIgnoreCase))
                    M7 = "*";
                if (string.IsNullOrEmpty(M8))
                    M8 = s8;
                else if (!M8.Equals(s8, StringComparison.OrdinalIgnoreCase))
                    M8 = "*";
                if (string.IsNullOrEmpty(M9))
                    M9 = s9;
                else if (!M9.Equals(s9, StringComparison.OrdinalIgnoreCase))
                    M9 = "*";
                if (string.IsNullOrEmpty(M10))
                    M10 = s10;
                else if (!M10.Equals(s10, StringComparison.OrdinalIgnoreCase))
                    M10 = "*";
                if (string.IsNullOrEmpty(M11))
                    M11 = s11;
                else if (!M11.Equals(s11, StringComparison.OrdinalIgnoreCase))
                    M11 = "*";
                if (string.IsNullOrEmpty(M12))
                    M12 = s12;
                else if (!M12.Equals(s12, StringComparison.OrdinalIgnoreCase))
                    M12 = "*";
            }
        }
    }
    
    /// <summary>
    /// Rebuilds BudgetList and AdjustmentsList from the BudgetTable rows whose account's first
    /// segment equals the fund number, ignoring case, split by IsOriginal, then sorts both lists.
    /// Errors are logged and shown, not rethrown.
    /// </summary>
    public void InitializeBudget()
    {
        try
        {
            // Clear lists
            BudgetList?.Clear();
            AdjustmentsList?.Clear();
            BudgetList = fdbs?.BudgetTable.Rows
                .Where(wh => string.Equals(wh.Account?.Acct1, SelectedFinancial?.Fund?.FundNumber, StringComparison.OrdinalIgnoreCase) && wh.IsOriginal)
                .ToWahooObservableCollection();

            AdjustmentsList = fdbs?.BudgetTable.Rows.Where(wh => string.Equals(wh.Account?.Acct1, SelectedFinancial?.Fund?.FundNumber, StringComparison.OrdinalIgnoreCase) && !wh.IsOriginal)
                .ToWahooObservableCollection();

            if(BudgetList is not null)
            {
                foreach (var item in BudgetList)
                {
                    // The display form drops its first four characters; rows with no account get a
                    // null display.
                    item.DisplayAccount = item.Account?.DisplayAccount.Substring(4);
                    // Only original rows have their zero amounts turned into nulls.
                    ResetAmounts(item);
                }
            }
            if (AdjustmentsList is not null)
            {
                foreach (var item in AdjustmentsList)
                {
                    item.DisplayAccount = item.Account?.DisplayAccount.Substring(4);
                }
            }

            // Rows sort first on the text of IsExpense, then on account segments joined into one
            // string. From two levels on, the first segment is left out because the filter above
            // already made it equal to the fund number for every row. A level count outside 1 to 7
            // leaves BudgetList in table order.
            switch (AppSettings.SysNumberOfAccountLevelsUsed)
            {
                case 1:
                    BudgetList = BudgetList?.OrderBy(st => st.IsExpense.ToString() + st.Account?.Acct1)
                        .ToWahooObservableCollection();
                    break;
                case 2:
                    BudgetList = BudgetList?.OrderBy(st => st.IsExpense.ToString() + st.Account?.Acct2)
                        .ToWahooObservableCollection();
                    break;
                case 3:
                    BudgetList = BudgetList?.OrderBy(st =>
                            st.IsExpense.ToString() + st.Account?.Acct2 + st.Account?.Acct3)
                        .ToWahooObservableCollection();
                    break;
                case 4:
                    BudgetList = BudgetList?.OrderBy(st =>
                            st.IsExpense.ToString() + st.Account?.Acct2 + st.Account?.Acct3 + st.Account?.Acct4)
                        .ToWahooObservableCollection();
                    break;
                case 5:
                    BudgetList = BudgetList?.OrderBy(st =>
                            st.IsExpense.ToString() + st.Account?.Acct2 + st.Account?.Acct3 + st.Account?.Acct4 +
                            st.Account?.Acct5)
                        .ToWahooObservableCollection();
                    break;
                case 6:
                    BudgetList = BudgetList?.OrderBy(st =>
                            st.IsExpense.ToString() + st.Account?.Acct2 + st.Account?.Acct3 + st.Account?.Acct4 +
                            st.Account?.Acct5 + st.Account?.Acct6)
                        .ToWahooObservableCollection();
                    break;
                case 7:
                    BudgetList = BudgetList?.OrderBy(st =>
                            st.IsExpense.ToString() + st.Account?.Acct2 + st.Account?.Acct3 + st.Account?.Acct4 +
                            st.Account?.Acct5 + st.Account?.Acct6 + st.Account?.Acct7)
                        .ToWahooObservableCollection();
                    break;
            }

            // Adjustments are ordered by EffDate only.
            AdjustmentsList = AdjustmentsList?.OrderBy(st => st.EffDate)
                .ToWahooObservableCollection();

        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue initializing the budget.");
            WpfMessageBox.Show(WpfWindow, "There was an issue initializing the budget.", @"Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }
    /// <summary>
    /// Turns each zero amount into null; amounts that are already null or non-zero are left as they
    /// are.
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
    /// Loads everything the window needs for the financial record whose id is passed: security
    /// rights, the record and its fund, GL accounts, fdbs, the fund-limited pickers, the budget
    /// lists, header strings and the balance sheet collections. A missing record or fund stops
    /// loading with a message, and any exception closes the window.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            ShowBusy("Loading Window");

            // Set Window ID
            if(StaticData.SysProductId == 1)
                RefreshUserSecurityRights(MenuId.FinancialEditMunicipalWindow);
            else
                RefreshUserSecurityRights(MenuId.FinancialEditCc);

            WahooTableConfiguration(_financialTable);
            // A null argument becomes id 0; a boxed value of any type other than int makes the
            // cast throw into the catch below, which closes the window.
            var financialId = (int?)passed ?? default;
            var funds = new WahooTable<Funds>();
            WahooTableConfiguration(funds);

            _financialTable.Rows.SuppressChangeNotifications = true;
            funds.Rows.SuppressChangeNotifications = true;
            
            
            await _financialTable.PrepareWahooQueryAndReadResults($"select * from {nameof(Financials)} where financialid={financialId}");
            // Without the account service the window stays open but nothing else loads; the busy
            // indicator is hidden before the message.
            if (glAcctsData is null)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, @" No GL Accts found", "No Accounts Found", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                await glAcctsData.LoadDataAsync(WahooConnection, true);

                // Only the first row is used; the query selects a single id.
                SelectedFinancial = _financialTable.Rows.FirstOrDefault();
                if(SelectedFinancial is null)
                {
                    WpfMessageBox.Show(WpfWindow, @" No budget found", "No budget found", MessageBoxButton.OK, MessageBoxImage.Error);
                    HideBusy(true);
                    return;
                }
                
                await funds.PrepareWahooQueryAndReadResults($"select * from {nameof(Funds)} where fundid={SelectedFinancial.FundId}");

                if (funds.Rows.Count == 0)
                {
                    WpfMessageBox.Show(WpfWindow, @" The selected fund does not exist", "No Fund Found", MessageBoxButton.OK, MessageBoxImage.Error);
                    HideBusy(true);
                    return;
                }

                foreach (var fund in funds.Rows)
                {
                    // Each fund's number is taken from the first segment of the account its link
                    // resolves to; an unresolved link leaves FundNumber unchanged.
                    var fundAccount = await CogMsdbHelpers.ResolveAccountLink(fund.AccountLink, WahooConnection);

                    if (fundAccount != null)
                        fund.FundNumber = fundAccount.Acct1;
                }

                SelectedFinancial.Fund = funds.Rows.FirstOrDefault();

                // The picker gets a copy of the account settings switched to all accounts, the
                // same reset AddLine performs.
                var settings = glAcctsData.AccountCtrlSettings.Copy();
                settings.SearchType = Galteza.Data.Tables.AccountSearchMode.AllAccounts;
                AccountControlSet = settings;
                fdbs = new FinancialData(WahooConnection, SelectedFinancial.FinancialId);
                // fdbs must be loaded before InitializeBudget and the balance sheet loop below,
                // which read its tables.
                await fdbs.LoadFinancialData(glAcctsData);

                if(FilteredSettings != null)
                {
                    // Changing ValidFund on the existing object does not go through the generated
                    // property setter, so the change is announced by hand for each filter.
                    FilteredSettings.ValidFund = new(1) { SelectedFinancial.Fund?.FundNumber ?? string.Empty };
                    OnPropertyChanged(nameof(FilteredSettings));
                }
                if (FilteredEquitySettings != null)
                {
                    FilteredEquitySettings.ValidFund = new(1) { SelectedFinancial.Fund?.FundNumber ?? string.Empty };
                    OnPropertyChanged(nameof(FilteredEquitySettings));
                }
                if (FilteredLiabilitySettings != null)
                {
                    FilteredLiabilitySettings.ValidFund = new(1) { SelectedFinancial.Fund?.FundNumber ?? string.Empty };
                    OnPropertyChanged(nameof(FilteredLiabilitySettings));
                }
                // Runs after SelectedFinancial.Fund is set, since its row filter compares against
                // the fund number.
                InitializeBudget();

                // A fiscal year that ends in a later calendar year is labelled by its ending year.
                // Example: a start of 07/01/2023 ends 06/30/2024, giving 2024; a start of
                // 01/01/2024 ends 12/31/2024, also giving 2024.
                if (SelectedFinancial.FiscalYear.AddYears(1).AddDays(-1).Year > SelectedFinancial.FiscalYear.Year)
                    SelectedFinancial.FiscalYearInt = SelectedFinancial.FiscalYear.Year + 1;
                else
                    SelectedFinancial.FiscalYearInt = SelectedFinancial.FiscalYear.Year;
                FundString = $"Fund: {(SelectedFinancial.Fund?.FundNumber + " - " + SelectedFinancial.Fund?.Description)}";
                FiscalYearString = $"Fiscal Year: {SelectedFinancial.FiscalYearInt}";
                FiscalYearStartString = $"Fiscal Year Start: {SelectedFinancial.FiscalYear:MM/dd/yyyy}";

                // Add Balance Sheet Lines and Sub-Lines to the observable collections
                foreach (var line in fdbs.BalanceSheetTable.Rows)
                {
                    // Correct GL accounts and add proper names for all subitems/account items
                    if (line.LineItems == null)
                        continue;
                    // Each item's display and name are refreshed from the loaded GL accounts, with
                    // the name falling back to the display form when empty; items whose account is
                    // not found keep their stored values.
                    foreach (var lineitem in line.LineItems)
                    {
                        var resolvedgl = glAcctsData.GetGlAcctsFromId(lineitem.GlAcctId);
                        if (resolvedgl != null)
                        {
                            lineitem.AccountDisplay = resolvedgl.DisplayAccount;
                            lineitem.LineItemName = resolvedgl.AcctName;
                            if (string.IsNullOrEmpty(lineitem.LineItemName))
                                lineitem.LineItemName = resolvedgl.DisplayAccount;
                        }
                    }

                    // Add balancesheetlines to specific observablecollections to be displayed appropriately on furthur tabs
                    switch (line.LineCategory.ToUpper())
                    {
                        // Lines with a category other than A or L, ignoring case, go to the equity
                        // collection.
                        case "A":
                            AssetLinesTab?.Add(line);
                            break;
                        case "L":
                            LiabilitesLinesTab?.Add(line);
                            break;
                        default:
                            EquityFundLinesTab?.Add(line);
                            break;
                    }
                }

                HideBusy();
            }
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Modify Financials.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Modify Financials.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }

    /// <summary>
    /// The three collections shown on the asset, liability and equity sub-tabs: filled in
    /// OnLoadedAsync, added to by AddLine and pruned by DeleteBalanceSheetLine.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<FdBalanceSheetLine> _assetLinesTab = new();

    [ObservableProperty]
    private SynchronizedObservableCollection<FdBalanceSheetLine> _liabilitesLinesTab = new();

    [ObservableProperty]
    private SynchronizedObservableCollection<FdBalanceSheetLine> _equityFundLinesTab = new();
}
