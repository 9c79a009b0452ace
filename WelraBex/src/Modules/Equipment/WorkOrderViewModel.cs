/*
 * Maintains equipment work orders for a WPF maintenance window. It loads a date-bounded list of
 * work orders, or a single one, along with its lookup tables. Each selected order is reloaded with
 * its tasks and parts, and saves write header, tasks, parts, PM and meter rows back in one
 * database transaction. Control runs from OnLoadedAsync into OnRefreshAsync, and each selection
 * change then goes through OnCurrentItemChangedAsync and OnReloadRecordAsync, which attach WOLine
 * and WoLineBomTable to the record. Adding parks the prior record in _holdPreviousRecord until a
 * save or cancel, and closing an order during save first opens a meter-readings dialog.
 * ReadOnlyFlag, CannotDeleteFlag, CanNew and CanDelete are computed, so their change notifications
 * are raised again after every step that swaps CurrentItem or IsAdding.
 */
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Syncfusion.SfSkinManager;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Utility;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;
using Syncfusion.XlsIO.Implementation.PivotAnalysis;
using WelraBex.Common;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Modules.SharedView;
using WahooORM;
using WpfMessageBox = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox;
using GaltezaWindowService = CogUiFramework.Services.GaltezaWindowService;
using PickListEntry = Galteza.Data.Tables.PickLists;
using TransactionActionEnum = SharedCode.TransactionActionEnum;


namespace WelraBex.Modules.Equipment;

public partial class WorkOrderViewModel : CogMaintBaseViewModel<WoWSearchFields>
{
    /// <summary>
    /// Stays null when the parameterless constructor is used on its own, which is why every log
    /// call goes through the null-conditional operator.
    /// </summary>
    private readonly ILogger<WorkOrderViewModel>? _logger;

    /// <summary>
    /// Set by OnAddAsync just before CurrentItem is cleared for the new row. OnCancelAddAsync makes
    /// it current again, and a successful save drops it.
    /// </summary>
    private WoWSearchFields? _holdPreviousRecord;

    /// <summary>
    /// Written once by OnLoadedAsync when a work order number is passed in. OnRefreshAsync uses it
    /// as the record to select on its next run and then clears it, so later refreshes fall back to
    /// the current item's WONbr.
    /// </summary>
    private int? _initialWoNbr; // Used to track when loading individually from the IPC command

    /// <summary>
    /// Holds the comma-joined messages from the last ValidateRecord call, read by
    /// OnSaveChangesAsync for its error box. It is empty after a passing validation.
    /// </summary>
    private string _invalidFields = string.Empty;

    /// <summary>
    /// Holds only the per-order aggregated task names and descriptions. OnRefreshAsync copies these
    /// onto the matching rows of _workOrderTable by WONbr.
    /// </summary>
    private readonly WahooTable<WoWSearchFields> _woForSearch = [];
    /// <summary>
    /// The master list of loaded work orders. GridItemsSource is either its Rows or a filtered copy
    /// of them, so rows added, deleted or refreshed here are the ones the grid works from.
    /// </summary>
    private readonly WahooTable<WoWSearchFields> _workOrderTable = [];

    /// <summary>
    /// Filled only by LoadHistoryAsync. Both history tables are cleared on every current-item
    /// change, so they never show another order's history.
    /// </summary>
    public WahooTable<GLTrans> LaborActivityTable { get; } = [];
    public WahooTable<GLTrans> PartsActivityTable { get; } = [];
    /// <summary>
    /// Both pick-list tables hold active entries of one set plus a blank entry. They are reloaded
    /// after the pull-down edit window closes so new or removed entries appear at once.
    /// </summary>
    public WahooTable<PickListEntry> ReasonLookupTable { get; } = [];
    public WahooTable<PickListEntry> GarageLookupTable { get; } = [];
    public WahooTable<Equipmen> EquipmentTable { get; } = [];
    public WahooTable<Inventor> InventorTable { get; } = [];
    public WahooTable<PrFile> MechanicsTable { get; } = [];
    /// <summary>
    /// PM entries of the equipment chosen for the current order; each interval is the equipment's
    /// own value or, when that is null, the PM task's value.
    /// </summary>
    public WahooTable<EquPmWithName> EquPmTable { get; } = [];
    /// <summary>
    /// A working copy of EquipmentTable for selection. While adding, disposed equipment is removed
    /// from it, and cancel, save and refresh each rebuild it from the full table.
    /// </summary>
    public SynchronizedObservableCollection<Equipmen> EquList { get; } = [];

    /// <summary>
    /// One instance is reused for every document-management call, and each call overwrites all of
    /// the fields it sends.
    /// </summary>
    private readonly DocumentDataForIpc _documentDataForIpc = new();

    /// <summary>
    /// Chains to the parameterless constructor so the filter and printing settings are applied
    /// before the logger is stored.
    /// </summary>
    public WorkOrderViewModel(ILogger<WorkOrderViewModel> logger) : this()
    {
        _logger = logger;
    }

    public WorkOrderViewModel()
    {
        AllowPrinting = true;
        AllowFiltering = true;
        // Closed orders are hidden by default unless the user setting asks to show inactive items.
        // OnRefreshAsync recomputes this after each load.
        IsFiltered = !AppSettings.UsrShowInactiveItems;
        ShowDocManagementButton = StaticData.SysGaltezaDocumentsEnabled;
    }

    [ObservableProperty] private Equipmen? selectedEquipment;
    /// <summary>
    /// Reloads the PM list only while a new order is being added; for existing orders the list is
    /// loaded in OnCurrentItemChangedAsync instead.
    /// </summary>
    partial void OnSelectedEquipmentChanged(Equipmen? value)
    {
        if (IsAdding)
            LoadEquPmsAsync(value);
    }

    /// <summary>
    /// Both dates bound the WODate range queried in OnRefreshAsync. When null they are given
    /// defaults there, and a reversed range is reset.
    /// </summary>
    [ObservableProperty] private DateTime? beginDate;
    [ObservableProperty] private DateTime? endDate;

    /// <summary>
    /// Checks whether the current work order does not allow edits.
    /// </summary>
    public bool ReadOnlyFlag => UserCanEdit && CurrentItem != null
        ? CurrentItem.ClosedFlag == true
        : true;

    /// <summary>
    /// Checks whether the current work order does not allow deletes.
    /// </summary>
    public bool CannotDeleteFlag => UserCanDelete && CurrentItem != null
        ? CurrentItem.ClosedFlag == true
        : true;

    /// <summary>
    /// Checks whether the Print button can execute.
    /// </summary>
    public bool CanPrint => CurrentItem != null && !IsAdding;

    /// <summary>
    /// Shows the work order number if it has already been reserved.
    /// </summary>
    public int? WoNumberDisplay => CurrentItem is { WONbr: > 0 } ? CurrentItem.WONbr : null;

    /// <summary>
    /// Determines whether if the user is not adding and the user is not loading only a single record. If both are false, this will change to true and CanNew should not be allowed.
    /// </summary>
    public bool NotAddingAndNotSingle => !IsAdding && !IsLoadSingle;

    /// <summary>
    /// Determines whether the CanNew method should be allowed to run.
    /// </summary>
    public new bool CanNew => CanAddItem && !IsLoadSingle;

    /// <summary>
    /// Determines whether the CanDelete method should be allowed to run.
    /// </summary>
    public new bool CanDelete => CanDeleteItem && !IsLoadSingle;

    /// <summary>
    /// Determines whether the user can open Pull Down Items
    /// </summary>
    [ObservableProperty] private bool canOpenPullDownItems;

    /// <summary>
    /// Returns the tab control index
    /// </summary>
    [ObservableProperty] private int selectedTabIndex;

    /// <summary>
    /// Set only by OnLoadedAsync when a work order number is passed. It switches the refresh query
    /// to that single order, turns filtering off and blocks New and Delete through CanNew and
    /// CanDelete.
    /// </summary>
    public bool IsLoadSingle { get; set; }

    /// <summary>
    /// Resets the fields back to clean after editing or saving
    /// </summary>
    public void OnCheckClosed()
    {
        // ReadOnlyFlag and CannotDeleteFlag are computed from ClosedFlag and raise no
        // notifications of their own, so the UI has to be told after the flag may have changed.
        OnPropertyChanged(nameof(ReadOnlyFlag));
        OnPropertyChanged(nameof(CannotDeleteFlag));
    }

    /// <summary>
    /// Validates the work order meets standards for saving.
    /// </summary>
    /// <param name="wo">The work order that is being validated.</param>
    private bool ValidateRecord(WorkOrde wo)
    {
        // Every failing rule adds a message instead of stopping at the first one, so the user sees
        // all problems in one box.
        List<string> errors = [];
        // GetValueOrDefault makes a null EquId and an EquId of 0 fail the same way.
        if (wo.EquId.GetValueOrDefault() == 0) { errors.Add("No equipment number is specified for this work order"); }
        // A null task table and an empty one both report "No tasks added". The per-task checks run
        // only when at least one task exists.
        if (wo.WOLine?.Rows is not { Count: > 0 }) { errors.Add("No tasks added"); }
        else
            foreach (WOLines _woLine in wo.WOLine.Rows)
            {
                // Each failing task adds its own message, so two tasks with no equipment produce
                // two entries in the joined text.
                if (_woLine.WOLineNbr <= 0) { errors.Add("Task is missing a task number"); }
                if (_woLine.EquipmenId.GetValueOrDefault() == 0) { errors.Add($"No equipment number specified for task {_woLine.WOLineNbr}"); }
            }

        // Parts are checked through the flat parts table of the whole order, not the per-task
        // tables. The task number in the message comes from the linked WoTask and is blank when no
        // task is linked.
        WahooTable<EquWOLineBOM>? table = wo.WoLineBomTable;
        if (table?.Rows is { Count: > 0 })
            foreach (EquWOLineBOM woLineBom in table.Rows)
                if (woLineBom.InventoryId == 0)
                    errors.Add($"No inventory code specified for part on task {woLineBom.WoTask?.WOLineNbr}");

        // For example, a missing equipment number and no tasks yield "No equipment number is
        // specified for this work order, No tasks added". The record is valid only when the list
        // is empty.
        _invalidFields = string.Join(", ", errors);
        return errors.Count <= 0;
    }

    /// <summary>
    /// Fills in the parts for context on the work order task
    /// </summary>
    /// <param name="woLine">The task work order line</param>
    private async Task FillPartsFromEquPmAsync(WOLines woLine)
    {
        // Does nothing when the order has no parts table or the task has no PM chosen, so no
        // template is read.
        if (CurrentItem?.WoLineBomTable == null || woLine.EquPmId == null)
            return;

        using WahooTable<EquPmParts> equPmPartsTable = [];
        // The temporary table is configured like the view model's own tables before it is queried,
        // and it is disposed when the method ends.
        this.WahooTableConfiguration(equPmPartsTable);
        // Reads the template parts defined for the task's PM.
        await equPmPartsTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(EquPmParts)} WHERE EquPmId = {woLine.EquPmId}");

        // Snapshots the parts already on this task, matched by reference through WoTask. Applying
        // a PM a second time then updates those rows instead of adding duplicates.
        List<EquWOLineBOM> addedPartsList = [.. CurrentItem.WoLineBomTable.Rows.Where(wh => wh.WoTask == woLine)];

        // Notifications on the flat parts table are held back while rows are added in a loop, and
        // re-enabled after it.
        CurrentItem.WoLineBomTable.Rows.SuppressChangeNotifications = true;
        foreach (var part in equPmPartsTable.Rows)
        {
            // Template parts whose inventory id is not in InventorTable are skipped without a
            // message.
            Inventor? inv = InventorTable.Rows.FirstOrDefault(fd => fd.InventorId == part.InvId);
            if (inv == null) continue;

            // An existing part is matched by inventory id, and only the first match on this task
            // is used.
            EquWOLineBOM? woLineBom = addedPartsList.FirstOrDefault(fd => fd.InventoryId == inv.InventorId);
            if (woLineBom == null)
            {
                // The row is created through the order's flat parts table, which the save writes.
                // It is linked to the task by WOLinesId and WoTask and also added to the task's
                // own parts table, creating that table if needed.
                woLineBom = CurrentItem.WoLineBomTable.NewRow(true);
                woLineBom.WOLinesId = woLine.WOLinesId;
                woLineBom.WoTask = woLine;
                woLineBom.InventoryId = inv.InventorId;
                woLine.EquWOLineBOMTable ??= [];
                woLine.EquWOLineBOMTable.Rows.Add(woLineBom);
            }

            // Quantity is always overwritten from the template. Notes are copied only when the
            // part has none, so text the user typed is kept.
            woLineBom.PartQty = part.Qty;
            if (string.IsNullOrEmpty(woLineBom.OtherInfo))
                woLineBom.OtherInfo = part.Notes;
        }

        // Turns notifications back on so bound views refresh with the rows added above.
        CurrentItem.WoLineBomTable.Rows.SuppressChangeNotifications = false;
    }

    /// <summary>
    /// Clears all filters from column grids
    /// </summary>
    private void ClearAllFilters()
    {
        // The history grids exist only on WorkOrderWindow, so any other hosting window skips the
        // filter reset.
        if (WpfWindow is not WorkOrderWindow workOrderWindow) return;

        workOrderWindow.LaborHistGrid.ClearFilters();
        workOrderWindow.PartsHistGrid.ClearFilters();
    }

    /// <summary>
    /// Loads the pull-down lists that require a resync after adding/removing records
    /// </summary>
    /// <param name="setName">The pull-down set name used as a filter</param>
    /// <param name="table">The pull-down table</param>
    private async Task LoadPickListAsync(string setName, WahooTable<PickListEntry> table)
    {
        // Notifications are held back while the query replaces the rows and the blank entry is
        // added, then restored.
        table.Rows.SuppressChangeNotifications = true;
        // Only active entries of the named set are read, sorted by entry text. Single quotes in
        // the set name are doubled so they stay inside the SQL string literal.
        await table.PrepareWahooQueryAndReadResults($"SELECT PickListEntry FROM {nameof(PickLists)} WHERE PickListSet = '{setName?.Replace("'", "''")}' AND IsActive = 1 ORDER BY PickListEntry");
        // The blank entry is added after the query on every reload.
        AddBlankItemToCollection(table.Rows);
        table.Rows.SuppressChangeNotifications = false;
    }

    /// <summary>
    /// Opens the Pull Down List edit window for the specified set
    /// </summary>
    private async Task EditPickList(string setName, WahooTable<PickListEntry> table)
    {
        // CanOpenPullDownItems comes from the user's pull-down rights read in OnLoadedAsync.
        // Without them the user gets a message and nothing opens.
        if (!CanOpenPullDownItems)
        {
            WpfMessageBox.Show(WpfWindow!,
                              "You do not have permission to open " + $"Pull Down Items.{Environment.NewLine}" +
                              "Please contact your administrator.",
                              "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        try
        {
            // The loader can return a window of another type or none. The pattern match continues
            // only with a pull-down window whose view model is the expected type.
            Window? pullDownWindow = GaltezaWindowService.CogLoadWindow<PullDownItemsWindow>(WpfWindow, setName);
            if (pullDownWindow is PullDownItemsWindow pullDownItemsWindow && pullDownItemsWindow.BaseWindowViewModel is PullDownItemsViewModel pullDownItemsViewModel)
            {
                // Keeps the edit window on the set it was opened for and passes no preselected
                // entry id.
                pullDownItemsViewModel.AllowPickListSetChanges = false;
                pullDownItemsViewModel.PassedDropDownId = 0;

                // Shows the window centered, without a saved position or a minimize button.
                if (pullDownWindow is PullDownItemsWindow pdiw)
                {
                    pdiw.ShowMainWindowButton = Visibility.Visible;
                    pdiw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    pdiw.SaveWindowPosition = false;
                    pdiw.ShowMinimizeButton = false;
                }

                // ShowDialog blocks until the edit window closes, so the reload below sees any
                // entries added or removed there.
                pullDownWindow.ShowDialog();

                // Refreshes this form's pick list only after the dialog closes; a failure anywhere
                // above is logged and reported instead.
                await LoadPickListAsync(setName, table);
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with updating the {} pull down list.", setName);
            WpfMessageBox.Show(WpfWindow!,
                               $"There was an issue with updating the {setName} pull down list.",
                               "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    /// <summary>
    /// Populates the list of EquPM records for the new task selected equipment based on IsAdding and equipment has a record
    /// </summary>
    private async Task LoadEquPmsAsync(Equipmen? equ)
    {
        // No equipment means no PMs, so the list is emptied without a query.
        if (equ == null)
        {
            EquPmTable.Rows.Clear();
            return;
        }

        // The subquery keeps only this equipment's PM rows. The left join fills each interval from
        // PmTask only where the equipment row leaves it null; for example, an equipment days
        // interval of null and a task value of 30 gives 30.
        await EquPmTable.PrepareWahooQueryAndReadResults(
            $"SELECT EquPmId, COALESCE(e.DaysInterval, p.DaysInterval) AS DaysInterval, COALESCE(e.HoursInterval, p.HoursInterval) " +
            $"AS HoursInterval, COALESCE(e.MilesInterval, p.MilesInterval) AS MilesInterval, COALESCE(e.UsageInterval, p.UsageInterval) AS UsageInterval, " +
            $"Name, e.Description FROM (SELECT * FROM {nameof(EquPm)} WHERE EquId = {equ.EquipmenId}) AS e " +
            $"LEFT JOIN PmTask AS p ON e.PmId = p.PmId", nameof(EquPm));
    }

    /// <summary>
    /// Adds a work order line (task)
    /// A task is a single row on a work order that defines what maintenance or repair work should be performed on a specific piece of equipment.
    /// </summary>
    [RelayCommand]
    private void AddWoLine()
    {
        // Does nothing when there is no task table or the order cannot be edited.
        if (CurrentItem?.WOLine == null || ReadOnlyFlag) return;

        try
        {
            // A task takes its equipment from the header, so one cannot be added before equipment
            // is chosen.
            if (CurrentItem.EquId.HasValue == false)
            {
                WpfMessageBox.Show(WpfWindow!,
                    "Work Order must have an Equipment number assigned to add a task.",
                    "Work Orders Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The new task copies the header's work order number and equipment id.
            WOLines woLine = CurrentItem.WOLine.NewRow(true);
            woLine.WONbr = CurrentItem.WONbr;
            woLine.EquipmenId = CurrentItem.EquId;
            // The next task number is one past the highest so far; tasks numbered 1, 2 and 5 give
            // a new task number 6.
            woLine.WOLineNbr = CurrentItem.WOLine.Rows.Max(mx => mx.WOLineNbr) + 1;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue adding a new task.");
            WpfMessageBox.Show(WpfWindow!,
                "There was an issue adding a new task.",
                "Work Orders Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    /// <summary>
    /// Deletes the selected task from the task table.
    /// </summary>
    /// <param name="param">A textual description of the bound command parameter for an MVVM command.</param>
    [RelayCommand]
    private async Task DeleteWoLineAsync(WOLines param)
    {
        // Does nothing when there is no task table or the order cannot be edited.
        if (CurrentItem?.WOLine == null || ReadOnlyFlag) return;

        try
        {
            // Confirmation requester
            if (await ShowDeleteConfirmationAsync(WpfWindow!, "Are you sure you want to delete the selected task?"
                , menuId: MenuId.WorkOrder) == false)
                return;

            // Tasks not yet saved skip the reference check, since no ledger row can point at them
            // yet.
            if (param.IsNewRecord() == false)
            {
                // Verify the task is not being referenced
                ShowBusy("Verifying the task is not being referenced");
                // Ledger rows store the equipment as text, so the equipment row is looked up and
                // its text form, quote-escaped, is used in the query.
                var equ = EquipmentTable.Rows.FirstOrDefault(fd => fd.EquipmenId == param.EquipmenId);
                // EXISTS yields 1 as soon as any ledger row matches this equipment, work order and
                // task number, and 0 otherwise.
                bool hasReferences = await WahooConnection.ExecuteScalerAsync<bool>("SELECT CASE WHEN EXISTS (SELECT TOP 1 TransactionId " +
                                                                                    $"FROM GLTrans WHERE EquNbr = '{equ?.ToString()?.Replace("'", "''")}' AND " +
                                                                                    $"WONbr = {param.WONbr} AND WOLineNbr = {param.WOLineNbr}) THEN 1 ELSE 0 END " +
                                                                                    "AS HasReferences");

                HideBusy(false);
                // A referenced task is kept, and the user is told why.
                if (hasReferences)
                {
                    WpfMessageBox.Show(WpfWindow!
                                     , "Cannot delete this task because it is currently referenced in other records.",
                                     "Cannot Delete Task", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                ShowBusy("Deleting task");
            }

            // The task is removed from the order's task table. Its parts are handled next because
            // they live in two tables.
            CurrentItem.WOLine.DeleteRow(param);

            // Parts of the task are also deleted from the order's flat parts table, which the save
            // writes. The task's own parts table is then detached and disposed.
            if (param.EquWOLineBOMTable is { Rows.Count: > 0 } equWOLineBOMTable)
            {
                CurrentItem.WoLineBomTable?.DeleteRows(equWOLineBOMTable.Rows);
                param.EquWOLineBOMTable = null;
                equWOLineBOMTable.Dispose();
            }
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue deleting the selected task.");
            WpfMessageBox.Show(WpfWindow!,
                               "There was an issue deleting the selected task.",
                               "Work Orders Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
        finally
        {
            HideBusy(true);
        }
    }

    /// <summary>
    /// Adds a part to the selected task
    /// </summary>
    /// <param name="param">A textual description of the bound command parameter for an MVVM command.</param>
    [RelayCommand]
    private void AddPart(WOLines param)
    {
        // Does nothing for a read-only order, a missing parts table or no task parameter.
        if (ReadOnlyFlag || CurrentItem?.WoLineBomTable == null || param == null) return;

        try
        {
            // As in FillPartsFromEquPmAsync, the new part goes into the flat parts table for
            // saving and is also linked to the task and added to the task's own table.
            EquWOLineBOM woLineBom = CurrentItem.WoLineBomTable.NewRow(true);
            woLineBom.WOLinesId = param.WOLinesId;
            woLineBom.WoTask = param;

            param.EquWOLineBOMTable ??= [];
            param.EquWOLineBOMTable.Rows.Add(woLineBom);
        }
        catch (Exception ex)
        {
            HideBusy(false);
            _logger?.LogError(ex, "There was an issue with adding a parts line.");
            WpfMessageBox.Show(WpfWindow!,
                               "There was an issue with adding a parts line.",
                               "Work Orders Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    /// <summary>
    /// Deletes the selected part
    /// </summary>
    /// <param name="param">A textual description of the bound command parameter for an MVVM command.</param>
    [RelayCommand]
    private void DeletePartsLine(EquWOLineBOM param)
    {
        // Part deletion is gated by the delete flag, not the edit flag, so a user without delete
        // rights, or a closed order, keeps its parts.
        if (CannotDeleteFlag || CurrentItem?.WoLineBomTable == null) return;
        // Removes the part from both the flat parts table and the task's own table so the two stay
        // in step.
        CurrentItem.WoLineBomTable.DeleteRow(param);
        param.WoTask?.EquWOLineBOMTable?.Rows.Remove(param);
    }

    /// <summary>
    /// Loads the labor and parts history for this work order
    /// </summary>
    [RelayCommand]
    private async Task LoadHistoryAsync()
    {
        // Unsaved orders have no ledger history, so nothing is queried.
        if (CurrentItem == null || CurrentItem.IsNewRecord()) return;

        ShowBusy("Loading history");
        try
        {
            // Labor Header Grid
            string stmt =
                "SELECT SOE, EffDate, EmpNbr, EquNbr, Amount, Qty, HrsType, WOLineNbr, JrnlNbr, SOEControlNbr " +
                "FROM GLTrans " +
                $"WHERE WONbr = {CurrentItem.WONbr} AND SOE = 'PR' AND SOEType = 'PR' " +
                "UNION ALL (SELECT ISNULL(GLTEqu.SOE, '') AS SOE, ISNULL(GLTEqu.EffDate, '01/01/1980') AS EffDate, GLTEqu.EmpNbr, GLTEqu.EquNbr, GLTEqu.Amount, GLTEqu.Qty, GLTEqu.HrsType, GLTEqu.WOLineNbr, ISNULL(GLTEqu.JrnlNbr, 0) AS JrnlNbr, GLTEqu.SOEControlNbr " +
                $"FROM (SELECT * FROM GLTrans WHERE WONbr = {CurrentItem.WONbr} AND SOE = 'PR' AND SOEType = 'PR') AS GLTPR " +
                "LEFT JOIN (SELECT * FROM GLTrans WHERE SOE = 'EQU' AND SOEType = 'EQU') AS GLTEQU ON GLTPR.SOEControlNbr = GLTEQU.SOEControlNbr) " +
                "ORDER BY EffDate DESC, SOEControlNbr DESC, SOE DESC, EmpNbr, WOLineNbr DESC";
            // The labor query returns the order's payroll rows. It then adds, for each payroll
            // row, any equipment rows that share its SOEControlNbr; the left join leaves those
            // columns null when there is no match, and ISNULL gives SOE, EffDate and JrnlNbr fixed
            // values there.
            LaborActivityTable.Rows.SuppressChangeNotifications = true;
            await LaborActivityTable.PrepareWahooQueryAndReadResults(stmt);

            // Parts Header Grid
            stmt =
                "SELECT EffDate, SOE, SOEType, VendorCode, InvoiceNbr, [Description], InvCode, Qty, Amount, WOLineNbr, JrnlNbr, JrnlLine " +
                "FROM GLTrans " +
                $"WHERE WONbr = {CurrentItem.WONbr} AND ((SOE = 'INV' AND SOEType = 'CHG') OR (SOE NOT IN ('PR', 'EQU', 'INV') AND (InvCode IS NULL OR InvCode = ''))) " +
                "ORDER BY EffDate DESC, SOE, SOEType, WOLineNbr, InvCode, JrnlNbr, JrnlLine";
            // The parts query keeps inventory charge rows, plus rows from any source other than
            // payroll, equipment or inventory that carry no inventory code. Rows are newest first.
            PartsActivityTable.Rows.SuppressChangeNotifications = true;
            await PartsActivityTable.PrepareWahooQueryAndReadResults(stmt);
        }
        catch (Exception ex)
        {
            // On failure both history tables are emptied so neither grid shows a partial or stale
            // result.
            LaborActivityTable.Rows.Clear();
            PartsActivityTable.Rows.Clear();
            _logger?.LogError(ex, "There was an issue loading labor and parts history.");
            WpfMessageBox.Show(WpfWindow!,
                "There was an issue loading labor and parts history.",
                "Work Orders Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
        finally
        {
            // Notifications are restored in every path because both loads turned them off before
            // reading.
            LaborActivityTable.Rows.SuppressChangeNotifications = false;
            PartsActivityTable.Rows.SuppressChangeNotifications = false;
            HideBusy(true);
        }
    }

    /// <summary>
    /// Opens the Garage pull-down item edit window
    /// </summary>
    [RelayCommand]
    private async Task LoadGaragePickListWindowAsync(string garageCode)
    {
        // Saves the record's status before the edit window opens. After the pick list reloads, the
        // passed code is put back and the old status restored, so editing the pick list alone does
        // not change whether the record counts as modified.
        WahooRecordStatus? currentWahooModified = CurrentItem?.WahooModified;
        ShowBusy("Loading garage locations");
        await EditPickList("Garage Locations", GarageLookupTable);
        // Runs only when there was a current record before the edit window opened and one still
        // exists after it.
        if (currentWahooModified != null && CurrentItem != null)
        {
            CurrentItem.Garage = garageCode;
            CurrentItem.WahooModified = currentWahooModified.GetValueOrDefault();
        }
        HideBusy(true);
    }

    /// <summary>
    /// Opens the Work Order Reason pull-down item edit window
    /// </summary>
    [RelayCommand]
    private async Task LoadReasonPickListWindowAsync(string reasonCode)
    {
        ShowBusy("Loading work order reasons");
        // Same pattern as the garage window: remember the status, edit and reload the list, then
        // put back the code and the status.
        WahooRecordStatus? currentWahooModified = CurrentItem?.WahooModified;
        await EditPickList("Work Order Reason", ReasonLookupTable);
        if (currentWahooModified != null && CurrentItem != null)
        {
            CurrentItem.ReasonCode = reasonCode;
            CurrentItem.WahooModified = currentWahooModified.GetValueOrDefault();
        }
        HideBusy(true);
    }

    /// <summary>
    /// Prints the current record
    /// </summary>
    [RelayCommand]
    private void PrintWorkOrder()
    {
        // Nothing to print without a current record.
        if (CurrentItem == null) return;

        ShowBusy("Loading Work Order Report");
        try
        {
            // The parameter string joins name=value pairs with '|'. The date uses the short date
            // pattern of the current culture, and only this order's number is requested.
            ReportLoader.LoadReportAutomatically(117, null, $"p_PMDates={CurrentItem.WODate:d}|p_SpecificWOs={CurrentItem.WONbr}", true);
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow!,
                               "There was an issue printing the selected work order.",
                               "Issue Printing Work Order",
                               MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
        finally
        {
            HideBusy(true);
        }
    }

    /// <summary>
    /// Reserves the next WO number for Adding if the WO number has not been determined yet
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsAdding))]
    private async Task ReserveNextWoNumberAsync()
    {
        // A number is reserved only once per order; a record that already has a positive WONbr is
        // left alone. The command itself can run only while adding.
        if (CurrentItem == null || CurrentItem.WONbr > 0) return;
        try
        {
            // Takes the next number of the EQU series from the database and shows it at once
            // through WoNumberDisplay.
            CurrentItem.WONbr = await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, "EQU", 0);
            OnPropertyChanged(nameof(WoNumberDisplay));
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an error acquiring the next WO number.");
            WpfMessageBox.Show(WpfWindow!,
                               "There was an error acquiring the next WO number.",
                               "Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    /// <summary>
    /// Fills in the EquPm information for the newly added task.
    /// </summary>
    [RelayCommand]
    private void FillEquPmInfo(WOLines? param)
    {
        // Only new tasks with a PM chosen are filled, so editing a saved task's PM never rewrites
        // its name, description or parts.
        if (param == null) return;
        if (param.IsNewRecord() == false) return;
        if (param.EquPmId == null) return;

        // The name comes from the chosen PM only when it is an EquPmWithName row and is null
        // otherwise. The description is copied either way.
        param.TaskName = (param.SelectedEquPm as EquPmWithName)?.Name;
        param.Description = param.SelectedEquPm?.Description;
        // Adds or updates the PM's template parts on this task.
        FillPartsFromEquPmAsync(param);
    }

    /// <summary>
    /// Checks if the record being passed has pending changes compared to the data on the server
    /// </summary>
    /// <param name="record">The record to check for changes</param>
    /// <returns>Returns TRUE if the record has changed compared to the data on the server or FALSE if the data matches</returns>
    public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
    {
        // The base check runs first. A change found only in the task table or the parts table then
        // also counts as pending for a work order.
        if (base.CheckIfWahooRecordHasPendingChanges(record)) return true;

        // Check Work Order, Task, and Parts information separately
        return record is WorkOrde workOrder && (workOrder.WOLine != null && workOrder.WOLine.HasChanges() ||
                                                workOrder.WoLineBomTable != null && workOrder.WoLineBomTable.HasChanges());
    }

    /// <summary>
    /// Validates if the passed CurrentItem is new or modified. If so, shows a ShowPendingChangesConfirmationAsync confirmation and returns true if the record has been saved.
    /// </summary>
    /// <param name="oldValue">The original WahooRecord value which was the previous CurrentItem value.</param>
    /// <param name="newValue">The new WahooRecord value which is the new CurrentItem value.</param>
    public override async Task OnCurrentItemChangedAsync(WoWSearchFields oldValue, WoWSearchFields newValue)
    {
        // History belongs to the previous record, so it is cleared along with any grid filters.
        // LoadHistoryAsync fills it again on demand.
        LaborActivityTable.Rows.Clear();
        PartsActivityTable.Rows.Clear();
        ClearAllFilters(); // Clears any filter in the labor and parts activity grid before loading the work order
        OnPropertyChanged(nameof(CanPrint));
        OnPropertyChanged(nameof(WoNumberDisplay));

        // Selected Equipment
        Equipmen? equipment = newValue != null
            ? EquipmentTable.Rows.FirstOrDefault(fd => fd.EquipmenId == newValue.EquId)
            : null;

        // Equipment PMs
        await LoadEquPmsAsync(equipment);

        // The reload attaches the tasks and parts and refreshes ClosedFlag. The flag and
        // permission notifications are raised after it so they reflect the new record.
        await OnReloadRecordAsync(newValue);
        OnPropertyChanged(nameof(ReadOnlyFlag));
        OnPropertyChanged(nameof(CannotDeleteFlag));
        OnPropertyChanged(nameof(NotAddingAndNotSingle));
        OnPropertyChanged(nameof(CanNew));
        OnPropertyChanged(nameof(CanDelete));

        // Checks if there is a document available
        bool docExists = await CheckIfDocumentExists("EQU", DocumentRefTypes.WorkOrder, newValue?.WONbr);
        // The document button state follows whether documents exist for this order number.
        IsDocAvailable = docExists;

        // IsAdding may have changed with the new record, so the reserve-number command
        // re-evaluates whether it can run.
        ReserveNextWoNumberCommand.NotifyCanExecuteChanged();

        // The base handler runs last, after this record's tables and flags are in place.
        await base.OnCurrentItemChangedAsync(oldValue, newValue);
    }

    /// <summary>
    /// Creates a new work order
    /// </summary>
    public override async Task OnAddAsync()
    {
        try
        {
            // Adding goes ahead only when the pending-changes check returns false for the current
            // record.
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem) == false)
            {
                // The previous record is kept for cancel, and CurrentItem is cleared before the
                // new row exists.
                _holdPreviousRecord = CurrentItem;
                CurrentItem = null;
                // Grid updating is suspended here. The matching end comes from OnCancelAddAsync or
                // from the extra DataGridEndUpdate that OnSaveChangesAsync runs when it was
                // adding.
                DataGridBeginUpdate();

                WoWSearchFields newRow = _workOrderTable.NewRow(true);
                State = "New";
                IsAdding = true;
                // Equipment with a disposal date is removed from the selection list so it cannot
                // be chosen for a new order.
                EquList.RemoveRange(EquipmentTable.Rows.Where(wh => wh.DisposalDate != null));
                OnPropertyChanged(nameof(CanPrint));

                // A new order starts open, dated today, at priority 2 and posted by the current
                // user.
                newRow.ClosedFlag = false;
                newRow.WODate = DateTime.Today;
                newRow.Priority = 2;
                newRow.PostBy = StaticData.GaltezaUserId;
                // Each child table is configured and prepared with a key of -1 without reading any
                // rows, giving it a query shape for the rows added and written later.
                newRow.WOLine = [];
                WahooTableConfiguration(newRow.WOLine);
                await newRow.WOLine.PrepareWahooQueryOnly("SELECT * FROM WOLines WHERE WONbr = -1");
                newRow.WoLineBomTable = [];
                WahooTableConfiguration(newRow.WoLineBomTable);
                await newRow.WoLineBomTable.PrepareWahooQueryOnly("SELECT * FROM EquWOLineBOM WHERE WOLineBOMInx = -1");
                // Marks the header as new so the pending-changes and new-record checks treat it
                // that way.
                newRow.WahooModified = WahooRecordStatus.RecordWasNew;
                CurrentItem = newRow;
                SelectedTabIndex = 0;

                // The equipment box's inner TextBox is focused through the dispatcher at Input
                // priority, and only when it or its box is a tab stop.
                var equCodeBox = ((WorkOrderWindow)WpfWindow!).EquCodeBox;
                if (GridUtil.FindDescendantChildByType(equCodeBox, typeof(TextBox)) is TextBox tb && (equCodeBox.IsTabStop || tb.IsTabStop))
                    await WpfWindow!.Dispatcher.InvokeAsync(tb.Focus, DispatcherPriority.Input);

                OnPropertyChanged(nameof(NotAddingAndNotSingle));
                OnPropertyChanged(nameof(CanNew));
                OnPropertyChanged(nameof(CanDelete));

                // The base add handler runs only after the new row is current and its tables
                // exist.
                await base.OnAddAsync();
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "An error occurred while trying to create a new work order.");
            WpfMessageBox.Show(WpfWindow!,
                               "An error occurred while trying to create a new work order.",
                               "Work Orders Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    public override async Task OnCancelAddAsync(WoWSearchFields item)
    {
        // Nothing is undone unless there is an item and the user confirms the cancel.
        if (item is null || !await ShowCancelConfirmationAsync(WpfWindow!, menuId: MenuId.WorkOrder)) return;
        try
        {
            // The child tables are detached before the undo and disposed only after the previous
            // record is current again, so the undo never walks them.
            var task = item.WOLine;
            var bomTable = item.WoLineBomTable;
            item.WOLine = null;
            item.WoLineBomTable = null;
            UndoTableChanges(_workOrderTable, item, true);

            // Rebuilds the full equipment list, including the disposed items that adding removed.
            EquList.SuppressChangeNotifications = true;
            EquList.Clear();
            EquList.AddRange(EquipmentTable.Rows);
            EquList.SuppressChangeNotifications = false;

            // Ends the grid update that OnAddAsync began.
            DataGridEndUpdate();

            // Restores the record that was current before adding, which can be null.
            await SetCurrentItem(_holdPreviousRecord);
            _holdPreviousRecord = null;

            task?.Dispose();
            bomTable?.Dispose();
            State = "Modify";
            IsAdding = false;
            OnPropertyChanged(nameof(CanPrint));
            OnPropertyChanged(nameof(NotAddingAndNotSingle));
            OnPropertyChanged(nameof(CanNew));
            OnPropertyChanged(nameof(CanDelete));
            await base.OnCancelAddAsync(item);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with canceling the new work order.");
            WpfMessageBox.Show(WpfWindow!,
                               "There was an issue with canceling the new work order.",
                               "Work Orders Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    public override async Task OnDeleteAsync(WoWSearchFields item)
    {
        // Nothing is deleted unless there is an item and the user confirms.
        if (item is null || !await ShowDeleteConfirmationAsync(WpfWindow!, menuId: MenuId.WorkOrder)) return;
        try
        {
            // An unsaved order has nothing to delete on the server, so the user is told and the
            // method returns.
            if (item.IsNewRecord())
            {
                WpfMessageBox.Show(WpfWindow!,
                                   "Unable to delete, the work order you are deleting has not been saved.",
                                   "Work Orders Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Check if the WO is being used
            ShowBusy("Verifying the work order is not being used");
            // Looks for ledger rows with this equipment's text form and this work order number;
            // the quote escaping matches the task check.
            var equ = EquipmentTable.Rows.FirstOrDefault(fd => fd.EquipmenId == item.EquId);
            bool hasReferences = await WahooConnection.ExecuteScalerAsync<bool>("SELECT CASE WHEN EXISTS (SELECT TOP 1 TransactionId " +
                                                                                $"FROM GLTrans WHERE EquNbr = '{equ?.ToString()?.Replace("'", "''")}' AND " +
                                                                                $"WONbr = {item.WONbr}) THEN 1 ELSE 0 END " +
                                                                                "AS HasReferences");
            HideBusy(false);
            if (hasReferences)
            {
                WpfMessageBox.Show(WpfWindow!
                                 , "Cannot delete work order because it is currently being referenced in other records.",
                                 "Work Orders Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            ShowBusy("Deleting Work Order");
            // The grid position is kept so the selection lands near the same place after the
            // delete, or after a rollback.
            var holdIndex = GetDataGridIndex;

            // Starts a database transaction; the returned id ties each statement below to it.
            var transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.StartNew);
            try
            {
                // The list patterns mean "at least one row". Parts are deleted first because they
                // are found by joining to this order's tasks, which would no longer exist if the
                // tasks went first.
                if (item.WOLine?.Rows is [_, ..] || item.WoLineBomTable?.Rows is [_, ..])
                {
                    await WahooConnection.ExecuteNonQueryAsync($"DELETE wob FROM {nameof(EquWOLineBOM)} AS wob " +
                                                               $"INNER JOIN {nameof(WOLines)} AS wol ON wob.WOLinesId = wol.WOLinesId " +
                                                               $"WHERE wol.WONbr = {item.WONbr}; " +
                                                               $"DELETE FROM {nameof(WOLines)} WHERE WONbr = {item.WONbr};", transId);
                }

                // The header delete is written through the table inside the same transaction, then
                // everything is committed together.
                _workOrderTable.DeleteRow(item);
                await _workOrderTable.UpdateAsync(transId);
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
            }
            catch
            {
                // On any failure the transaction is rolled back, the list reloaded and the grid
                // position restored. The exception is then rethrown to the outer handler for
                // logging and the message.
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                await OnRefreshAsync(false);
                SetDataGridIndex(holdIndex);
                throw;
            }

            // The grid is pointed back at the full table and the current filter re-applied, so the
            // deleted row is gone from the view too.
            GridItemsSource = _workOrderTable.Rows;
            await OnFilterAsync(IsFiltered);

            SetDataGridIndex(holdIndex);
            IsAdding = false;
            OnPropertyChanged(nameof(CanPrint));
            await base.OnDeleteAsync(item);
            HideBusy(false);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue deleting the work order.");
            WpfMessageBox.Show(WpfWindow!,
                               "There was an issue deleting the work order.",
                               "Issue Deleting the Work Order", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
        finally
        {
            HideBusy(true);
            OnPropertyChanged(nameof(NotAddingAndNotSingle));
            OnPropertyChanged(nameof(CanNew));
            OnPropertyChanged(nameof(CanDelete));
        }
    }

    public override async Task OnFilterAsync(object? param)
    {
        // Only a bool parameter changes the view; any other value goes straight to the base
        // handler.
        if (param is bool show)
        {
            ShowBusy("Filtering Work Orders");
            IsFiltered = show;

            // The selection is remembered by record, because replacing the grid source can change
            // the current item.
            WoWSearchFields? keepItem = CurrentItem; // Needed to track selection after index changes finish
            // Filtering keeps only orders whose ClosedFlag is not true, in a new collection.
            // Unfiltered shows the table's own rows.
            var showData = show == true
                ? _workOrderTable.Rows.Where(wh => wh.ClosedFlag != true).ToWahooObservableCollection()
                : _workOrderTable.Rows;
            GridItemsSource = showData;

            // In search or modify state the same order, matched by WONbr, is selected again. If
            // the filter hides it, for example a closed order, the first row is selected instead.
            if (keepItem != null && State is "Search" or "Modify")
            {
                await SetCurrentItem(showData.FirstOrDefault(fd => fd.WONbr == keepItem.WONbr));
                if (CurrentItem == null)
                    await OnFirstAsync();
            }

            HideBusy(false);
        }

        await base.OnFilterAsync(param);
    }

    /// <summary>
    /// Refreshes the form after the user clicks the Refresh button, and is reloaded after saving the form contents.
    /// </summary>
    /// <param name="reload">Set to True only if the whole form is to be reloaded, False if just the key fields are to be refreshed.</param>
    public override async Task OnRefreshAsync(bool reload)
    {
        try
        {
            // The refresh is abandoned when the pending-changes check returns true, leaving the
            // form as it was.
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem)) return;

            ShowBusy("Loading Work Orders");
            int? currentItemIndex;
            // A number passed on load takes priority once; after that the current record's number
            // is used to reselect after reloading.
            if (_initialWoNbr != null)
            {
                currentItemIndex = _initialWoNbr;
                _initialWoNbr = null;
            }
            else
            {
                currentItemIndex = CurrentItem?.WONbr;
            }

            // Clear out the current item. So that when the user clicks cancel it'll allow the new fields to be shown
            CurrentItem = null;
            // The base refresh runs with no current item, then the grid stays suspended until the
            // sources are replaced.
            await base.OnRefreshAsync(reload);
            DataGridBeginUpdate();

            // Set dates if null
            DateTime today = DateTime.Today;
            // Defaults use the fiscal year start, or today when none is set. The range runs from
            // two years before that start to one millisecond before three years after it.
            BeginDate ??= StaticData.SysFiscalYearStartDate.GetValueOrDefault(today).AddYears(-2);
            EndDate ??= StaticData.SysFiscalYearStartDate.GetValueOrDefault(today).AddYears(3).AddMilliseconds(-1);

            // A reversed range is reset to the default begin date and today as the end.
            if (EndDate < BeginDate)
            {
                BeginDate = StaticData.SysFiscalYearStartDate.GetValueOrDefault(today).AddYears(-2);
                EndDate = today;
            }

            // Garage Picklist
            await LoadPickListAsync("Garage Locations", GarageLookupTable);

            // Work Order Reason Picklist
            await LoadPickListAsync("Work Order Reason", ReasonLookupTable);

            // Item Description drop down
            InventorTable.Rows.SuppressChangeNotifications = true;
            // Inventory is read including inactive items, ordered by status then code, so parts on
            // older orders still resolve.
            await InventorTable.PrepareWahooQueryAndReadResults("SELECT InventorId, Name, Code, Description, ActiveStatus " +
                                                                "FROM Inventor ORDER BY ActiveStatus, Code");
            InventorTable.Rows.SuppressChangeNotifications = false;

            // Mechanic Resolver Drop down
            MechanicsTable.Rows.SuppressChangeNotifications = true;
            // Only active employees flagged as work order resolvers are offered as mechanics.
            await MechanicsTable.PrepareWahooQueryAndReadResults("SELECT PrFileId, EmpNbr, LastName, FirstName " +
                                                                 "FROM PrFile WHERE WoResolver = 1 " +
                                                                 "AND ActiveStatus = 'A' ORDER BY EmpNbr");
            MechanicsTable.Rows.SuppressChangeNotifications = false;

            EquipmentTable.Rows.SuppressChangeNotifications = true;
            _workOrderTable.Rows.SuppressChangeNotifications = true;

            // Equipment drop-down
            await EquipmentTable.PrepareWahooQueryAndReadResults("SELECT EquipmenId, Code, Name, Make, Model, ModelYear, " +
                                                                 "VINNumber, DisposalDate " +
                                                                 "FROM Equipmen ORDER BY Code");
            string stmt;
            // The upper bound adds one day and compares with less-than on the date only. With the
            // default end of 23:59:59.999 on day D, this gives "WODate < D+1", which includes all
            // of day D. The invariant culture keeps the yyyyMMdd digits the same for every user.
            if (IsLoadSingle == false)
            {
                stmt = $"SELECT * FROM {nameof(WorkOrde)} WHERE WODate >= '{(BeginDate ?? today).ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' " +
                       $"AND WODate < '{(EndDate ?? today).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' ORDER BY WONbr DESC";
            }
            else
            {
                // A single load reads only the requested order number.
                stmt = $"SELECT * FROM {nameof(WorkOrde)} WHERE WONbr = {currentItemIndex}";
            }

            await _workOrderTable.PrepareWahooQueryAndReadResults(stmt, nameof(WorkOrde));

            //These fields are only saved in the WoWSearchFields table. This is not needed in the Work Order editing table for work order windows
            await _woForSearch.PrepareWahooQueryAndReadResults("SELECT WONbr, STRING_AGG(isnull(CONVERT(NVARCHAR(MAX), Description), ''), ', ') WITHIN GROUP(ORDER BY WoLineNbr) AS AggregateDescription, STRING_AGG(isnull(TaskName, ''), ', ') WITHIN GROUP(ORDER BY WoLineNbr) AS AggregateName FROM WOLines Group by WONbr");

            // The rows are processed in parallel. Each iteration writes only its own row and only
            // reads the aggregate table, so the order of processing does not matter.
            _workOrderTable.Rows.AsParallel().ForAll(wo =>
            {
                // A null ClosedFlag is treated as open, and each row is marked as just read so
                // loading never counts as a change.
                wo.ClosedFlag ??= false;
                wo.WahooModified = WahooRecordStatus.RecordWasRead;
                var foundWo = _woForSearch.Rows.FirstOrDefault(rw => rw.WONbr == wo.WONbr);
                if (foundWo == null) return;

                wo.AggregateDescription = foundWo.AggregateDescription;
                wo.AggregateName = foundWo.AggregateName;
            });

            // Apply Filter
            IsFiltered = !AppSettings.UsrShowInactiveItems && !IsLoadSingle;
            // The filtered source also sorts by number, newest first. The unfiltered source keeps
            // the query's descending order.
            GridItemsSource = IsFiltered
                ? _workOrderTable.Rows.Where(ob => ob.ClosedFlag != true).OrderByDescending(tb => tb.WONbr).ToWahooObservableCollection()
                : _workOrderTable.Rows;
            DataGridEndUpdate();

            // Reselects the remembered order by number; when it is no longer loaded, the current
            // item becomes null.
            await SetCurrentItem(_workOrderTable.Rows.FirstOrDefault(fd => fd.WONbr == currentItemIndex));

            // Notifications come back on only after the grid source and selection are set, and the
            // equipment list is rebuilt from the fresh equipment rows.
            _workOrderTable.Rows.SuppressChangeNotifications = false;
            EquipmentTable.Rows.SuppressChangeNotifications = false;
            EquList.SuppressChangeNotifications = true;
            EquList.Clear();
            EquList.AddRange(EquipmentTable.Rows);
            EquList.SuppressChangeNotifications = false;
            OnPropertyChanged(nameof(CanDeleteItem));
            OnPropertyChanged(nameof(NotAddingAndNotSingle));
            OnPropertyChanged(nameof(CanNew));
            OnPropertyChanged(nameof(CanDelete));

            HideBusy(false);
        }
        catch (Exception ex)
        {
            // A failed load leaves the form unusable, so the user is told, loading is marked
            // complete and the window is closed.
            State = "Search";
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue with loading the Work Order table.");
            WpfMessageBox.Show(WpfWindow!
                             , "There was an issue with loading the Work Order table. " +
                               Environment.NewLine + "Unable to continue. Work Orders will close."
                             , "Work Orders Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);

            IsLoadedCompleted = true;
            WpfWindow!.Close();
        }
        finally
        {
            HideBusy(true);
        }
    }

    /// <summary>
    /// Reload a record after going to a different record. This also occurs after the user clicks the Save button and when a record has been edited by another user.
    /// This will also allow refreshing only a single record, which is needed when saving records in a bulk update or parent/child save method.
    /// </summary>
    /// <param name="item">The TItem to reload the same item of data from the server.</param>
    public override async Task OnReloadRecordAsync(WoWSearchFields item)
    {
        // Null and unsaved records have nothing on the server to reload.
        if (item is null || item.IsNewRecord()) return;

        try
        {
            ShowBusy("Refreshing Record");
            // Re-reads the header row of this order from the server.
            await _workOrderTable.RefreshRow(item, $"SELECT * FROM {nameof(WorkOrde)}");

            // Tables are required for table header, tasks, and item/parts
            item.WOLine ??= [];
            // Child tables are created only when missing and configured every time before they are
            // queried.
            WahooTableConfiguration(item.WOLine);
            item.WoLineBomTable ??= [];
            WahooTableConfiguration(item.WoLineBomTable);

            // Task and Parts information
            item.WOLine.Rows.SuppressChangeNotifications = true;
            // Tasks are read in task-number order. Parts are read by joining to this order's
            // tasks, since parts carry only the task id.
            await item.WOLine.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(WOLines)} WHERE WONbr = {item.WONbr} ORDER BY WOLineNbr");
            item.WoLineBomTable.Rows.SuppressChangeNotifications = true;
            await item.WoLineBomTable.PrepareWahooQueryAndReadResults($"SELECT wob.* FROM {nameof(EquWOLineBOM)} AS wob INNER JOIN " +
                                                                      $"(SELECT * FROM {nameof(WOLines)} WHERE WONbr = {item.WONbr}) AS wol ON wob.WOLinesId = wol.WOLinesId");

            // Set the inventory code for each part item
            foreach (EquWOLineBOM woLineBom in item.WoLineBomTable.Rows)
            {
                // Links each part to its inventory row when found; that row is used below to sort
                // by code.
                var inv = InventorTable.Rows.FirstOrDefault(fd => fd.InventorId == woLineBom.InventoryId);
                if (inv != null) woLineBom.Inv = inv;

                // Seat the parts into their respective tasks
                var woLine = item.WOLine.Rows.FirstOrDefault(fd => fd.WOLinesId == woLineBom.WOLinesId);
                // Each part is attached to its task. Turning off notifications on the task's parts
                // table also marks that task for the sort pass below.
                if (woLine != null)
                {
                    woLineBom.WoTask = woLine;
                    woLine.EquWOLineBOMTable ??= [];
                    woLine.EquWOLineBOMTable.Rows.SuppressChangeNotifications = true;
                    woLine.EquWOLineBOMTable.Rows.Add(woLineBom);
                }
            }

            foreach (var tasks in item.WOLine.Rows)
            {
                // Only tasks whose parts table was marked above are sorted by inventory code,
                // ignoring case, and have notifications turned back on. Tasks with no parts are
                // skipped.
                if (tasks.EquWOLineBOMTable is { Rows.SuppressChangeNotifications: true } und)
                {
                    tasks.EquWOLineBOMTable.Rows.Sort(e => e.Inv?.Code, StringComparer.OrdinalIgnoreCase);
                    tasks.EquWOLineBOMTable.Rows.SuppressChangeNotifications = false;
                }
            }

            // Notifications on both order-level tables come back on once all parts are seated.
            item.WoLineBomTable.Rows.SuppressChangeNotifications = false;
            item.WOLine.Rows.SuppressChangeNotifications = false;

            // In order to modify the default value of closedFlag in DB, the nullable closedFlag needs to be set here.
            item.ClosedFlag ??= false;
            // Marks the reloaded record as read so it does not count as modified.
            item.WahooModified = WahooRecordStatus.RecordWasRead;

            await base.OnReloadRecordAsync(item);
            HideBusy(false);
        }
        catch (WahooReadIndexNotFoundException)
        {
            // The order no longer exists on the server, so its task rows are handled through
            // DeleteRecords and the order is dropped from the list without a message.
            HideBusy(true);
            if (item.WOLine is not null) await item.WOLine.DeleteRecords();
            _workOrderTable.Rows.Remove(item);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue reloading the work order.");
            WpfMessageBox.Show(WpfWindow!,
                               "There was an issue reloading the work order.",
                               "Work Orders Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    /// <summary>
    /// Saves the changes to the work order
    /// </summary>
    /// <param name="param">A textual description of the bound command parameter for an MVVM command.</param>
    /// <param name="showSuccessMessage">True or False value whether if the message should be shown</param>
    /// <param name="stayOnRecord">True or False to determine whether the record should remain the current record</param>
    public override async Task<bool> OnSaveChangesAsync(WoWSearchFields param, bool showSuccessMessage, bool stayOnRecord)
    {
        // A missing record reports failure without saving.
        if (param is null) return false;

        // Validation runs before anything is written, and the joined messages are shown.
        if (!ValidateRecord(param))
        {
            WpfMessageBox.Show(WpfWindow!, "Unable to save work order. Please resolve the following problems: " + _invalidFields + "."
                             , "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }

        try
        {
            // Both temporary tables live for the whole save. They stay empty unless the order is
            // being closed, and they are written in the save transaction below either way.
            ShowBusy("Saving changes to work order");
            using WahooTable<EquPm> equPmTable = [];
            WahooTableConfiguration(equPmTable);
            using WahooTable<EquMeter> equMeterTable = [];
            WahooTableConfiguration(equMeterTable);

            var equ = EquipmentTable.Rows.FirstOrDefault(fd => fd.EquipmenId == param.EquId);

            // The closing step runs only when the order is marked closed and is new or modified,
            // so an already closed, unchanged order skips the meter dialog.
            if (param.ClosedFlag == true && param.IsNewOrModified())
            {
                // Get + open equipment meter window if closing
                ILookup<int, EquPm>? equPms = null;
                List<WOLines>? wols = param.WOLine?.Rows.ToList();
                if (wols is { Count: > 0 })
                {
                    // Collects the PM ids used by the tasks. Duplicates are removed when the ids
                    // go into the IN list.
                    var equPmIds = wols.Where(wol => wol.EquPmId.HasValue).Select(wol => wol.EquPmId.GetValueOrDefault())
                                       .ToList();
                    if (equPmIds.Count > 0)
                    {
                        // Reads each PM's hours and miles intervals, falling back to PmTask
                        // values, along with its last done-at date, hours and mileage.
                        await equPmTable.PrepareWahooQueryAndReadResults("SELECT EquPmId, COALESCE(e.HoursInterval, p.HoursInterval) AS HoursInterval, COALESCE(e.MilesInterval, p.MilesInterval) " +
                                                                         "AS MilesInterval, DoneAtDate, DoneAtHours, DoneAtMileage " +
                                                                         $"FROM {nameof(EquPm)} AS e LEFT JOIN PmTask AS p ON e.PmId = p.PmId " +
                                                                         $"WHERE EquPmId IN ({string.Join(',', equPmIds.Distinct())})");
                        // Indexes the PM rows by id for the per-task update after the dialog.
                        equPms = equPmTable.Rows.ToLookup(e => e.EquPmId);
                    }
                }

                Window? workOrderMeterReadingsWindow = GaltezaWindowService.CogLoadWindow<WorkOrderMeterReadingsWindow>(WpfWindow);
                // If the readings window cannot be created, the save stops and reports failure
                // before anything is written.
                if (workOrderMeterReadingsWindow is not WorkOrderMeterReadingsWindow meterReadingsWindow) return false;

                meterReadingsWindow.ShowMainWindowButton = Visibility.Visible;
                meterReadingsWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                meterReadingsWindow.SaveWindowPosition = false;
                meterReadingsWindow.ShowMinimizeButton = false;

                meterReadingsWindow.WoDate = param.WODate;
                meterReadingsWindow.EquNbr = param.EquNbr ?? string.Empty;
                // The dialog is told whether any PMs exist and whether any has a nonzero hours or
                // miles interval.
                meterReadingsWindow.HasPms = equPmTable.Rows.Count > 0;
                meterReadingsWindow.NeedsHours = equPmTable.Rows.Any(e => e.HoursInterval.GetValueOrDefault() != 0);
                meterReadingsWindow.NeedsMiles = equPmTable.Rows.Any(e => e.MilesInterval.GetValueOrDefault() != 0);
                // The close date is the header's actual completion date, else the latest task
                // completion date, else now. For example, with no header date and tasks completed
                // on two days, the later day is used.
                meterReadingsWindow.CloseDate = param.ActualComplDate ?? wols?.Max(m => m.CompletedDate) ?? DateTime.Now;
                meterReadingsWindow.ClosingHours = wols?.Max(m => m.CompletedHours);
                meterReadingsWindow.ClosingMiles = wols?.Max(m => m.CompletedMiles);
                // Reads this equipment's meter rows. The current hours and miles come from the
                // first row of each meter type and become the proposed closing values when no task
                // recorded one.
                await equMeterTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(EquMeter)} WHERE EquId = {param.EquId}");
                meterReadingsWindow.CurrentHours = equMeterTable.Rows.FirstOrDefault(rw => rw.MeterType == (int)MeterTypes.Hours)?.Value;
                meterReadingsWindow.ClosingHours ??= meterReadingsWindow.CurrentHours == null ? null : meterReadingsWindow.CurrentHours;
                meterReadingsWindow.CurrentMiles = equMeterTable.Rows.FirstOrDefault(rw => rw.MeterType == (int)MeterTypes.Miles)?.Value;
                meterReadingsWindow.ClosingMiles ??= meterReadingsWindow.CurrentMiles == null ? null : meterReadingsWindow.CurrentMiles;

                // Cancelling the dialog cancels the whole save, and nothing is written.
                if (meterReadingsWindow.ShowDialog() != true) return false;

                if (equ is not null)
                {
                    // When hours or miles are needed, the equipment row is re-read so its meter
                    // change dates are current for the PM checks below.
                    if (meterReadingsWindow.NeedsHours || meterReadingsWindow.NeedsMiles)
                    {
                        await EquipmentTable.RefreshRow(equ, $"SELECT EquipmenId, Code, Name, Make, Model, ModelYear, VINNumber, HoursChangeDate, MilesChangeDate, DisposalDate FROM {nameof(Equipmen)}");
                    }

                    // Each entered reading is recorded as a work order meter entry on the close
                    // date. It is written through equMeterTable in the save transaction.
                    if (meterReadingsWindow.ClosingHours is { } closingHours)
                    {
                        MetersViewModel.CreateOrUpdateMeter(equMeterTable, equ.EquipmenId, MeterTypes.Hours, meterReadingsWindow.CloseDate.Date, closingHours, MeterSources.WO);
                    }

                    if (meterReadingsWindow.ClosingMiles is { } closingMiles)
                    {
                        MetersViewModel.CreateOrUpdateMeter(equMeterTable, equ.EquipmenId, MeterTypes.Miles, meterReadingsWindow.CloseDate.Date, closingMiles, MeterSources.WO);
                    }
                }

                // The header takes the dialog's close date, and every task gets that date plus the
                // closing hours and miles.
                param.ActualComplDate = meterReadingsWindow.CloseDate;
                wols?.ForEach(woLine =>
                {
                    woLine.CompletedDate = param.ActualComplDate;
                    woLine.CompletedHours = meterReadingsWindow.ClosingHours;
                    woLine.CompletedMiles = meterReadingsWindow.ClosingMiles;

                    if (woLine.EquPmId is { } eqPmId && equPms?[eqPmId].FirstOrDefault() is { } equPmRow)
                    {
                        // A PM's done-at values only move forward. They change when it has no date
                        // yet or its date is earlier than this task's completion date; if the PM
                        // was already done later, its date, hours and mileage are all kept.
                        bool paDoneAtThisTask = false;
                        if (equPmRow.DoneAtDate == null || equPmRow.DoneAtDate < woLine.CompletedDate)
                        {
                            paDoneAtThisTask = true;
                            equPmRow.DoneAtDate = woLine.CompletedDate;
                        }

                        // Hours are written only for PMs with a nonzero hours interval whose date
                        // advanced. The completion must also be on or after the equipment's hours
                        // change date, or there must be no such date; miles follow the same rule
                        // below.
                        if (equPmRow.HoursInterval.GetValueOrDefault() != 0 && paDoneAtThisTask &&
                            (woLine.CompletedDate >= equ?.HoursChangeDate || equ?.HoursChangeDate == null))
                        {
                            equPmRow.DoneAtHours = woLine.CompletedHours;
                        }

                        if (equPmRow.MilesInterval.GetValueOrDefault() != 0 && paDoneAtThisTask &&
                            (woLine.CompletedDate >= equ?.MilesChangeDate || equ?.MilesChangeDate == null))
                        {
                            equPmRow.DoneAtMileage = woLine.CompletedMiles;
                        }
                    }
                });
                equPms = null;
                wols = null;
                workOrderMeterReadingsWindow = null;
            }

            // An order without a reserved number gets one now, before the header is written.
            if (param.WONbr <= 0)
            {
                param.WONbr = await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, "EQU", 0);
                OnPropertyChanged(nameof(WoNumberDisplay));
            }

            // The stored equipment number is the chosen equipment's code in upper case.
            if (equ != null)
                param.EquNbr = equ.Code.ToUpper();

            // Header, tasks, parts, PMs and meters are all written in one transaction, so either
            // all are saved or none are.
            var transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.StartNew);
            try
            {
                // Grid updating is suspended for the save. It is ended after the reload on
                // success, or in the catch on failure.
                DataGridBeginUpdate();
                await _workOrderTable.UpdateAsync(param, transId);

                if (param.WOLine is not null)
                {
                    foreach (WOLines task in param.WOLine.Rows)
                    {
                        // Tasks are stamped with the header's number and equipment before writing,
                        // so a header change, or a number assigned above, reaches every task.
                        task.WONbr = param.WONbr;
                        task.EquipmenId = param.EquId;
                    }

                    await param.WOLine.UpdateAsync(transId);
                }

                if (param.WoLineBomTable is not null)
                {
                    foreach (EquWOLineBOM bom in param.WoLineBomTable.Rows)
                    {
                        // Parts take their task id from the linked task, or 0 when none is linked.
                        // The loop runs after the tasks are written, so it reads their current
                        // ids.
                        bom.WOLinesId = bom.WoTask?.WOLinesId ?? 0;
                    }

                    await param.WoLineBomTable.UpdateAsync(transId);
                }

                await equPmTable.UpdateAsync(transId);
                await equMeterTable.UpdateAsync(transId);

                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
            }
            catch (Exception ex)
            {
                // Rolls back every write in this transaction and rethrows with the original stack,
                // so the outer handler logs and reports it.
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                DataGridEndUpdate();
                ExceptionDispatchInfo.Capture(ex).Throw();
            }

            _holdPreviousRecord = null;
            // Remembers whether this save finished an add; in that case a second DataGridEndUpdate
            // is needed for the one begun in OnAddAsync.
            var wasAdding = IsAdding;
            IsAdding = false;
            // Rebuilds the equipment list, restoring disposed items removed while adding.
            EquList.SuppressChangeNotifications = true;
            EquList.Clear();
            EquList.AddRange(EquipmentTable.Rows);
            EquList.SuppressChangeNotifications = false;
            OnPropertyChanged(nameof(CanPrint));
            // Reloads the saved order from the server so tasks, parts and status reflect what was
            // stored.
            await OnReloadRecordAsync(param);
            // EndUpdate is called once for the save's BeginUpdate, and once more for the add's when adding.
            DataGridEndUpdate();
            if (wasAdding) DataGridEndUpdate();
            // When filtered, the filter is re-applied in modify state, so an order just closed
            // drops out of the list.
            if (IsFiltered) // Catch from pending changes
            {
                State = "Modify";
                await OnFilterAsync(true);
            }

            if (stayOnRecord)
                await SetCurrentItem(param);

            if (showSuccessMessage)
                await ShowSaveConfirmationAsync(WpfWindow!, "The changes to the work order have been saved successfully.", menuId: MenuId.WorkOrder);

            return true;
        }
        catch (Exception ex)
        {
            // A failed save returns the form to search state and reports false.
            State = "Search";
            HideBusy(true);
            _logger?.LogError(ex, "Error saving the work order.");
            WpfMessageBox.Show(WpfWindow!,
                "There was an issue saving the work order.",
                "Work Orders Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);

            return false;
        }
        finally
        {
            HideBusy(false);
            OnPropertyChanged(nameof(NotAddingAndNotSingle));
            OnPropertyChanged(nameof(CanNew));
            OnPropertyChanged(nameof(CanDelete));
        }
    }

    public override async Task OnDocManagementAsync()
    {
        if (CurrentItem == null) return;
        try
        {
            // Opening documents needs rights on the equipment documents menu, and the edit and
            // delete rights read here are passed on with the request.
            if (SecurityRepository.GetUserSecurityRightsForMenuItem(out bool userCanEdit, out bool userCanDelete, MenuId.EquipmentDocuments) == false)
            {
                WpfMessageBox.Show(WpfWindow!,
                                   "You do not have permission to open Document Management for Equipment." +
                                   $"{Environment.NewLine}Please contact your administrator.",
                                   "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            ShowBusy("Loading Document Management");
            // Marks documents as available once the document window is requested.
            IsDocAvailable = true;

            // The request identifies this order by reference type, WONbr and the EQU source, and
            // asks for its document list.
            _documentDataForIpc.RefType1 = (byte)DocumentRefTypes.WorkOrder;
            _documentDataForIpc.RefInt1 = CurrentItem.WONbr;
            _documentDataForIpc.Soe = "EQU";
            _documentDataForIpc.UserCanEdit = userCanEdit;
            _documentDataForIpc.UserCanDelete = userCanDelete;
            _documentDataForIpc.Command = DocumentCommands.ViewDocList;

            // Sends the request to the document window; the base handler runs only after it
            // returns.
            await SendCallIpcToDocumentWindow(_documentDataForIpc, true);
            await base.OnDocManagementAsync();
            HideBusy(false);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue with loading document management.");
            WpfMessageBox.Show(WpfWindow!,
                               "There was an issue with loading document management.",
                               "Document Management Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            ShowBusy("Loading Work Orders");
            await base.OnLoadedAsync(passed);
            // The form starts in search state before any single-order number is handled.
            State = "Search";

            // If the passed object is an int, then persist to call back with load single
            if (passed is int passedInt || (passed is string passedStr && int.TryParse(passedStr, out passedInt)))
            {
                // An int, or a string that parses as one, selects single-order mode: the number is
                // kept for the first refresh and the search window is closed.
                _initialWoNbr = passedInt;
                IsLoadSingle = true;
                CogMaintWin?._searchWindow?.Close();
            }

            // Check Save and New permission
            RefreshUserSecurityRights(MenuId.WorkOrder);

            // Pull-down rights are read once here and gate EditPickList for the life of the form.
            CanOpenPullDownItems = SecurityRepository.GetUserSecurityRightsForMenuItem(out _, out _, MenuId.PullDown);

            // Configure the tables
            WahooTableConfiguration(_workOrderTable);
            // All tables are configured before the first refresh, which queries every one of them.
            WahooTableConfiguration(_woForSearch);
            WahooTableConfiguration(EquipmentTable);
            WahooTableConfiguration(ReasonLookupTable);
            WahooTableConfiguration(GarageLookupTable);
            WahooTableConfiguration(InventorTable);
            WahooTableConfiguration(MechanicsTable);
            WahooTableConfiguration(EquPmTable);
            WahooTableConfiguration(LaborActivityTable);
            WahooTableConfiguration(PartsActivityTable);

            // Loads the lookups and work orders, then raises the permission and flag notifications
            // so the buttons match the loaded state.
            await OnRefreshAsync(false);
            OnPropertyChanged(nameof(CannotDeleteFlag));
            OnPropertyChanged(nameof(ReadOnlyFlag));
            OnPropertyChanged(nameof(NotAddingAndNotSingle));
            OnPropertyChanged(nameof(CanNew));
            OnPropertyChanged(nameof(CanDelete));

            SearchWindowOnTop();
            HideBusy(false);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Work Orders.");
            WpfMessageBox.Show(WpfWindow!
                             , "Unable to load Work Orders.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);

            // A failed load marks loading complete and closes the window, since the form cannot
            // work without its data.
            IsLoadedCompleted = true;
            WpfWindow!.Close();
        }
    }
}
