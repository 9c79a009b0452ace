using System.ComponentModel;
using System.Windows;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WahooORM;
using WelraBex.Common;
using Syncfusion.Data;
using Syncfusion.Data.Extensions;
using Syncfusion.Windows.Shared;

namespace WelraBex.Modules.Equipment;

public partial class PreventiveMaintenanceViewModel : GaltezaBaseViewModel
{
    private readonly ILogger<PreventiveMaintenanceViewModel>? _logger;

    public WahooTable<EquWithPms> EquTable { get; } = new();
    public WahooTable<Inventor> InvTable { get; } = new();
    public WahooTable<PmTask> PmTaskTable { get; } = new();
    public WahooTable<PmTaskGroup> PmGroupTable { get; } = new();
    public WahooTable<PmTaskGroupLine> PmGroupLineTable { get; } = new();
    public WahooTable<EquPm> EquPmTable { get; } = new();
    public WahooTable<PmParts> PmPartsTable { get; } = new();
    public WahooTable<EquPmParts> EquPmPartsTable { get; } = new();

    /// <summary>
    /// The current Pm Task.
    /// </summary>
    [ObservableProperty]
    private PmTask? _currentPmTask;

    /// <summary>
    /// The current part for the current task in the PM Tasks tab.
    /// </summary>
    [ObservableProperty]
    private PmParts? _currentPmPart;

    /// <summary>
    /// The current pm task in the Equipment tab.
    /// </summary>
    [ObservableProperty]
    private PmTask? _currentTaskForEquPm;

    /// <summary>
    /// The current equ pm in the Equipment tab.
    /// </summary>
    [ObservableProperty]
    private EquPm? _currentEquPm;

    /// <summary>
    /// The current task group in the Task Groups tab.
    /// </summary>
    [ObservableProperty]
    private PmTaskGroup? _currentTaskGroup;

    /// <summary>
    /// The current equipment in the Equipment tab.
    /// </summary>
    [ObservableProperty]
    private Equipmen? _currentEqu;

    /// <summary>
    /// The current item in the equipment pm view in the Equipment tab.
    /// </summary>
    [ObservableProperty]
    private EquPmParts? _currentEquPmPart;

    /// <summary>
    /// The task to add to the current group when the add task button is clicked.
    /// </summary>
    [ObservableProperty]
    private PmTask? _taskToAddToGroup;

    /// <summary>
    /// The task to add to the current equipment when the add task button is clicked.
    /// </summary>
    [ObservableProperty]
    private PmTask? _taskToAddToEqu;

    /// <summary>
    /// The task group to add to the current equipment when the add group button is clicked.
    /// </summary>
    [ObservableProperty]
    private PmTaskGroup? _groupToAddToEqu;

    /// <summary>
    /// The equipment to add the current task to when the add equipment button is clicked.
    /// </summary>
    [ObservableProperty]
    private Equipmen? _equToAddToTask;

    /// <summary>
    /// The copied item in the Equipment tab.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanPasteToEquipment))]
    private object? _copiedItem;

    public bool CanPasteToEquipment
    {
        get
        {
            if (!UserCanEdit)
                return false;
            if (CopiedItem is EquWithPms cthEqu)
                return cthEqu.HasPms;
            return false;
        }
    }

    [ObservableProperty]
    private List<Inventor>? _activeInvItems;

    #region Views

    /// <summary>
    /// View for the parts of the current Pm Task in the PM Tasks tab.
    /// </summary>
    [ObservableProperty]
    private ICollectionViewAdv? _pmPartsView;

    /// <summary>
    /// View for the task lines of the current task group in the Task Groups tab.
    /// </summary>
    [ObservableProperty]
    private ICollectionViewAdv? _groupLinesView;

    /// <summary>
    /// View for the Pm Tasks for the current piece of equipment in the Equipment tab.
    /// </summary>
    [ObservableProperty]
    private ICollectionViewAdv? _equPmViewForEqu;

    /// <summary>
    /// View for the equipment with the current Pm Task assigned to it in the Equipment tab.
    /// </summary>
    [ObservableProperty]
    private ICollectionViewAdv? _equPmViewForPmTask;

    /// <summary>
    /// View for the parts of the current piece of equipment in the Equipment tab.
    /// </summary>
    [ObservableProperty]
    private ICollectionViewAdv? _equPmPartsView;

    #endregion

    #region Tab Keyboard Navigation

    [ObservableProperty]
    private int _currentTabIndex;

    #endregion

    #region Constructors

    /// <summary>
    /// Required by the Designer.
    /// Do not use for anything else.
    /// </summary>
    public PreventiveMaintenanceViewModel()
    {
    }

    public PreventiveMaintenanceViewModel(ILogger<PreventiveMaintenanceViewModel> logger) : this()
    {
        _logger = logger;
    }

    #endregion

    #region Commands

    #region Tab Keyboard Navigation

    /// <summary>
    /// Creates a new row in the currently selected tab.
    /// </summary>
    [RelayCommand]
    private void InlineEditNewRow()
    {
        // Tab indexes: 0 is Equipment, 1 is PM Tasks, 2 is Task Groups. Any other tab does
        // nothing.
        switch (CurrentTabIndex)
        {
            case 0:
                AddInvToEquPmPartsCommand.Execute(null);
                break;
            case 1:
                CreateNewPmTaskCommand.Execute(null);
                break;
            case 2:
                CreateNewTaskGroupCommand.Execute(null);
                break;
            default:
                break;
        }
    }

    #endregion

    /// <summary>
    /// Refreshes the view.
    /// </summary>
    [RelayCommand]
    private async Task RefreshAsync()
    {
        if (WindowHasPendingChanges())
        {
            // Yes saves first and stops if the save fails. No discards the edits by reloading.
            // Cancel or closing the box leaves everything as it is.
            switch (WpfMessageBox.Show(WpfWindow, "You have unsaved changes. Do you want to save them?", "Unsaved Changes",
                MessageBoxButton.YesNoCancel, MessageBoxImage.Warning))
            {
                case MessageBoxResult.No:
                    break;
                case MessageBoxResult.Yes:
                    if (!await SaveAsync())
                        return;
                    break;
                default:
                    return;
            }
        }

        try
        {
            await RefreshDataAsync();
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue loading the preventive maintenance data.");
            WpfMessageBox.Show(WpfWindow, "There was an issue loading the preventive maintenance data.", "Refresh Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
        }
    }

    /// <summary>
    /// Saves all the pending changes on the window.
    /// </summary>
    /// <returns>True if the operation completed successfully, false otherwise.</returns>
    [RelayCommand(CanExecute = nameof(UserCanEdit))]
    private async Task<bool> SaveAsync()
    {
        // No save is attempted before the first load finishes. The tables are not populated at
        // that point, and OnLoadedAsync sets this flag on failure so that closing the window skips
        // the save prompt.
        if (!IsLoadedCompleted)
            return false;

        // This returns true rather than false, so callers that wait on a save to continue
        // (refresh, close) go ahead without saving when the user has no edit rights.
        if (!UserCanEdit) // double check because CanExecute is cached
            return true;

        // Validate parts
        foreach (var part in PmPartsTable.Rows)
            if (part.IsNewOrModified() && part.Inv == null)
            {
                WpfMessageBox.Show(WpfWindow,
                    $"One or more of the required parts for maintenance task {part.Pm?.DisplayName} is missing an inventory code.",
                    "Invalid Parts", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

        // Validate equipment parts
        foreach (var equPart in EquPmPartsTable.Rows)
            if (equPart.IsNewOrModified() && equPart.Inv == null)
            {
                WpfMessageBox.Show(WpfWindow,
                    $"One or more of the required parts for equipment {equPart.EquPm?.Equipment?.Code} and maintenance task {equPart.EquPm?.EquPmTask?.DisplayName} is missing an inventory code.",
                    "Invalid Parts", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

        try
        {
            ShowBusy("Saving changes");
            var transId =
                await WahooConnection.TransactionMaintAsync(0, SharedCode.TransactionActionEnum.StartTransaction);
            try
            {
                // Saves run parents before children: PmTask, then PmParts, PmTaskGroup,
                // PmTaskGroupLine, EquPm, EquPmParts. Each child's foreign key is copied from its
                // parent object just before that child table is written, so a parent created
                // during this session has already been given its key. Moving a child update ahead
                // of its parent would write the key the child held when it was made, not the one
                // the parent received on save.
                await PmTaskTable.UpdateAsync(transId);

                // Because these are saved to tables that have relationships to
                // the first table before handling, these tables need to have their
                // keys updated before updating since the update needs to happen in a
                // specific order.

                // Handle part tables
                var pmPartsToRemove = new List<PmParts>();
                // A part whose Pm reference is null has no task to attach to. It is deleted here
                // rather than saved with a dangling PmId. This also removes parts that point at a
                // task deleted earlier in the session.
                foreach (var pmPart in PmPartsTable.Rows)
                    // Spell it out like this -- short-circuit acceptable here
                    if (pmPart.Pm != null)
                        pmPart.PmId = pmPart.Pm.PmId;
                    else
                        pmPartsToRemove.Add(pmPart);

                PmPartsTable.DeleteRows(pmPartsToRemove);

                await PmPartsTable.UpdateAsync(transId);
                await PmGroupTable.UpdateAsync(transId);

                var groupLinesToRemove = new List<PmTaskGroupLine>();
                // A group line missing its group or its task cannot be saved, so it is dropped.
                // The group and task keys are copied from the objects, because either parent may
                // have been created during this session.
                foreach (var groupLine in PmGroupLineTable.Rows)
                    // short-circuit acceptable here
                    if (groupLine != null && groupLine.Task != null && groupLine.Group != null)
                    {
                        groupLine.GroupId = groupLine.Group.GroupId;
                        groupLine.TaskId = groupLine.Task.PmId;
                    }
                    else
                    {
                        groupLinesToRemove.Add(groupLine);
                    }

                PmGroupLineTable.DeleteRows(groupLinesToRemove);

                await PmGroupLineTable.UpdateAsync(transId);

                // Handle EquPm tables
                var equPmsToRemove = new List<EquPm>();
                // The EquPm key for the task is copied from the task object, which may be one just
                // created or the survivor of a merge. An EquPm with no task is deleted.
                foreach (var equPm in EquPmTable.Rows)
                    if (equPm.EquPmTask != null)
                        equPm.PmId = equPm.EquPmTask.PmId;
                    else
                        equPmsToRemove.Add(equPm);

                EquPmTable.DeleteRows(equPmsToRemove);

                await EquPmTable.UpdateAsync(transId);

                var equPmPartsToRemove = new List<EquPmParts>();
                // This must run after EquPmTable.UpdateAsync, because it reads EquPmId from the
                // parent. For a newly added EquPm, that key is only set once the parent has been
                // saved.
                foreach (var equPmPart in EquPmPartsTable.Rows)
                    if (equPmPart.EquPm != null)
                        equPmPart.EquPmId = equPmPart.EquPm.EquPmId;
                    else
                        equPmPartsToRemove.Add(equPmPart);

                EquPmPartsTable.DeleteRows(equPmPartsToRemove);

                await EquPmPartsTable.UpdateAsync(transId);

                // Commit happens only after all six tables are written. Any exception before this
                // point rolls back the whole transaction, so a save either lands completely or not
                // at all.
                await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.CommitTransaction);
            }
            catch
            {
                await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.RollbackTransaction);
                // The exception is rethrown so the outer catch hides the busy indicator, logs the
                // error and returns false. Callers such as RefreshAsync and OnClosingAsync then
                // stop instead of discarding the user's edits.
                throw;
            }

            await ShowSaveConfirmationAsync(WpfWindow,
                "The changes to the preventive maintenance configuration have been saved successfully.",
                "Changes saved successfully", MenuId.PreventiveMaintenance);
            return true;
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "There was an issue saving the preventive maintenance configuration.");
            WpfMessageBox.Show(WpfWindow, "There was an issue saving the preventive maintenance configuration.",
                "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None,
                0, e);
            return false;
        }
        finally
        {
            HideBusy(false);
        }
    }

    /// <summary>
    /// Create a new pm task.
    /// </summary>
    [RelayCommand(CanExecute = nameof(UserCanEdit))]
    private void CreateNewPmTask()
    {
        if (!UserCanEdit)
            return;

        CurrentPmTask = PmTaskTable.NewRow();

        // Set focus on pm task name box
        ((PreventiveMaintenanceWindow)WpfWindow).PmTaskNameBox.Focus();
    }

    /// <summary>
    /// Delete the specified pm task.
    /// </summary>
    /// <param name="param">The pm task to delete.</param>
    [RelayCommand(CanExecute = nameof(UserCanDelete))]
    private async Task DeletePmTaskAsync(PmTask? param)
    {
        if (!UserCanDelete || param == null || !await ShowDeleteConfirmationAsync(WpfWindow,
                "Are you sure you want to delete the selected item?", "WelraBex",
                MenuId.PreventiveMaintenance))
            return;

        PmTaskTable.DeleteRow(param);

        //remove the parts for this PM
        PmPartsTable.DeleteRows(PmPartsTable.Rows.Where(wh => wh.Pm == param));

        //remove the Group Lines for this task
        PmGroupLineTable.DeleteRows(PmGroupLineTable.Rows.Where(wh => wh.Task == param));

        //remove the references in the equipments
        EquPmTable.Rows.SuppressChangeNotifications = true;
        EquPmPartsTable.Rows.SuppressChangeNotifications = true;
        // ToList takes a snapshot first, because DeleteEquPm removes rows from the collection
        // being filtered.
        foreach (var equPm in EquPmTable.Rows.Where(wh => wh.EquPmTask == param).ToList())
            DeleteEquPm(equPm);
        EquPmTable.Rows.SuppressChangeNotifications = false;
        EquPmPartsTable.Rows.SuppressChangeNotifications = false;
    }

    /// <summary>
    /// Adds a new part to the current row of the PM task.
    /// </summary>
    [RelayCommand(CanExecute = nameof(UserCanEdit))]
    private void AddInvToPmParts()
    {
        if (!UserCanEdit || CurrentPmTask == null)
            return;

        PmPartsTable.Rows.SuppressChangeNotifications = true;
        var newPart = PmPartsTable.NewRow();
        newPart.PmId = CurrentPmTask.PmId;
        newPart.Pm = CurrentPmTask;
        PmPartsTable.Rows.SuppressChangeNotifications = false;

        CurrentPmPart = newPart;

        ((PreventiveMaintenanceWindow)WpfWindow).PmPartsDataGrid.ExpandAndScrollToRecord(newPart);
    }

    /// <summary>
    /// Makes sure pm parts stay unique, duplicates are not allowed.
    /// </summary>
    /// <param name="param">The pm part to check.</param>
    [RelayCommand]
    private void EnforceUniquePmParts(PmParts param)
    {
        if (param.Inv == null)
            return;

        // Duplicates are matched on the same task and the same inventory item, excluding the row
        // itself. On a clash the part reverts to OldInv, the last accepted value, so OldInv must
        // be kept in step on every accepted change and on load.
        if (PmPartsTable.Rows.Any(pmp => pmp.Pm == param.Pm && !ReferenceEquals(pmp, param) && pmp.Inv == param.Inv))
        {
            var invCode = param.Inv.Code;

            // Revert back to old inv
            param.Inv = param.OldInv;

            WpfMessageBox.Show(WpfWindow, $"There is already a part with inventory code {invCode} for this task.",
                "Duplicate Part", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        else
        {
            param.OldInv = param.Inv;
        }
    }

    /// <summary>
    /// Removes a part from a maintenance task.
    /// </summary>
    /// <param name="param">The part to remove.</param>
    [RelayCommand(CanExecute = nameof(UserCanDelete))]
    private async Task RemovePmPartFromPmAsync(PmParts? param)
    {
        if (!UserCanDelete || param == null || !await ShowDeleteConfirmationAsync(WpfWindow,
                "Are you sure you want to delete the selected item?", "WelraBex",
                MenuId.PreventiveMaintenance))
            return;

        PmPartsTable.DeleteRow(param);
    }

    /// <summary>
    /// Creates a group of PM tasks.
    /// </summary>
    [RelayCommand(CanExecute = nameof(UserCanEdit))]
    private void CreateNewTaskGroup()
    {
        if (!UserCanEdit)
            return;

        CurrentTaskGroup = PmGroupTable.NewRow();

        // Set focus on group name box
        ((PreventiveMaintenanceWindow)WpfWindow).GroupNameBox.Focus();
    }

    /// <summary>
    /// Deletes the task group.
    /// </summary>
    /// <param name="param">The task group to delete.</param>
    [RelayCommand(CanExecute = nameof(UserCanDelete))]
    private async Task DeleteTaskGroupAsync(PmTaskGroup? param)
    {
        if (!UserCanDelete || param == null || !await ShowDeleteConfirmationAsync(WpfWindow,
                "Are you sure you want to delete the selected item?", "WelraBex",
                MenuId.PreventiveMaintenance))
            return;

        // The selection is cleared first, so the group-lines view does not keep filtering on a
        // deleted group.
        if (CurrentTaskGroup == param)
            CurrentTaskGroup = null;

        PmGroupTable.DeleteRow(param);
        PmGroupLineTable.DeleteRows(PmGroupLineTable.Rows.Where(wh => wh.Group == param));
    }

    /// <summary>
    /// Adds a pm task to a pm task group.
    /// </summary>
    [RelayCommand(CanExecute = nameof(UserCanEdit))]
    private void AddTaskToGroup()
    {
        if (!UserCanEdit || CurrentTaskGroup == null)
            return;

        if (TaskToAddToGroup == null)
        {
            WpfMessageBox.Show(WpfWindow, "Select a task to add to the group.", "No Task Selected",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (PmGroupLineTable.Rows.Any(a => a.Group == CurrentTaskGroup && a.Task == TaskToAddToGroup))
        {
            WpfMessageBox.Show(WpfWindow, "Cannot add the same task to a group more than once.",
                "Task Already in Group", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        {
            PmGroupLineTable.Rows.SuppressChangeNotifications = true;
            var newTaskGroupLine = PmGroupLineTable.NewRow();
            newTaskGroupLine.GroupId = CurrentTaskGroup.GroupId;
            newTaskGroupLine.Group = CurrentTaskGroup;
            newTaskGroupLine.TaskId = TaskToAddToGroup.PmId;
            newTaskGroupLine.Task = TaskToAddToGroup;
            PmGroupLineTable.Rows.SuppressChangeNotifications = false;
        }

        TaskToAddToGroup = null;
    }

    /// <summary>
    /// Removes a task from a task group.
    /// </summary>
    /// <param name="param">Task Group Line to delete from the current PmTaskGroup</param>
    [RelayCommand(CanExecute = nameof(UserCanDelete))]
    private async Task RemoveTaskFromGroupAsync(PmTaskGroupLine? param)
    {
        if (!UserCanDelete || param == null || !await ShowDeleteConfirmationAsync(WpfWindow,
                "Are you sure you want to delete the selected item?", "WelraBex",
                MenuId.PreventiveMaintenance))
            return;

        PmGroupLineTable.DeleteRow(param);
    }

    /// <summary>
    /// Adds a piece of equipment to the current task.
    /// </summary>
    [RelayCommand(CanExecute = nameof(UserCanEdit))]
    private void AddEquToTask()
    {
        if (!UserCanEdit || CurrentTaskForEquPm == null)
            return;

        if (EquToAddToTask == null)
        {
            WpfMessageBox.Show(WpfWindow, "Select a piece of equipment to assign the current task to.",
                "No Equipment Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        EquPmTable.Rows.SuppressChangeNotifications = true;
        EquPmPartsTable.Rows.SuppressChangeNotifications = true;
        var newEquPm = CreateEquPm(CurrentTaskForEquPm, EquToAddToTask);
        EquPmTable.Rows.SuppressChangeNotifications = false;
        EquPmPartsTable.Rows.SuppressChangeNotifications = false;

        if (newEquPm == null)
        {
            WpfMessageBox.Show(WpfWindow, "Cannot assign a task to the same piece of equipment more than once.",
                "Task Already Assigned to Equipment", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        CurrentEquPm = newEquPm;
        EquToAddToTask = null;
    }

    /// <summary>
    /// Adds a pm task to the current piece of equipment.
    /// </summary>
    [RelayCommand(CanExecute = nameof(UserCanEdit))]
    private void AddTaskToEqu()
    {
        if (!UserCanEdit || CurrentEqu == null)
            return;

        if (TaskToAddToEqu == null)
        {
            WpfMessageBox.Show(WpfWindow, "Select a task to add to the current piece of equipment.", "No Task Selected",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        EquPmTable.Rows.SuppressChangeNotifications = true;
        EquPmPartsTable.Rows.SuppressChangeNotifications = true;
        var newEquPm = CreateEquPm(TaskToAddToEqu, CurrentEqu);
        EquPmTable.Rows.SuppressChangeNotifications = false;
        EquPmPartsTable.Rows.SuppressChangeNotifications = false;

        if (newEquPm == null)
        {
            WpfMessageBox.Show(WpfWindow, "Cannot assign the same task to a piece of equipment more than once.",
                "Task Already Assigned to Equipment", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        CurrentEquPm = newEquPm;
        TaskToAddToEqu = null;
    }

    /// <summary>
    /// Adds pm tasks from a group to the current piece of equipment.
    /// </summary>
    [RelayCommand(CanExecute = nameof(UserCanEdit))]
    private void AddGroupToEqu()
    {
        if (!UserCanEdit || CurrentEqu == null)
            return;

        if (GroupToAddToEqu == null)
        {
            WpfMessageBox.Show(WpfWindow, "Select a task group to add to the current piece of equipment.",
                "No Task Group Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        EquPmTable.Rows.SuppressChangeNotifications = true;
        EquPmPartsTable.Rows.SuppressChangeNotifications = true;
        EquPm? newEquPm = null;
        foreach (var groupLine in PmGroupLineTable.Rows.Where(wh => wh.Group == GroupToAddToEqu))
            if (groupLine.Task != null)
                newEquPm = CreateEquPm(groupLine.Task, CurrentEqu) ?? newEquPm;
        EquPmTable.Rows.SuppressChangeNotifications = false;
        EquPmPartsTable.Rows.SuppressChangeNotifications = false;

        if (newEquPm != null)
            CurrentEquPm = newEquPm;

        GroupToAddToEqu = null;
    }

    /// <summary>
    /// Removes a pm task from the current piece of equipment.
    /// </summary>
    [RelayCommand(CanExecute = nameof(UserCanDelete))]
    private async Task RemoveEquPmAsync(EquPm? param)
    {
        if (!UserCanDelete || param == null || !await ShowDeleteConfirmationAsync(WpfWindow,
                "Are you sure you want to delete the selected item?", "WelraBex",
                MenuId.PreventiveMaintenance))
            return;

        DeleteEquPm(param);
        if (CurrentEquPm == param)
            CurrentEquPm = null;
    }

    /// <summary>
    /// Adds a part to the current equipment pm.
    /// </summary>
    [RelayCommand(CanExecute = nameof(UserCanEdit))]
    private void AddInvToEquPmParts()
    {
        if (!UserCanEdit || CurrentEquPm == null)
            return;

        EquPmPartsTable.Rows.SuppressChangeNotifications = true;
        var newPart = EquPmPartsTable.NewRow();
        // EquPmId is set from the assignment's PmId here; SaveAsync later overwrites it with
        // CurrentEquPm.EquPmId from the linked object.
        newPart.EquPmId = CurrentEquPm.PmId;
        newPart.EquPm = CurrentEquPm;
        EquPmPartsTable.Rows.SuppressChangeNotifications = false;

        CurrentEquPmPart = newPart;

        ((PreventiveMaintenanceWindow)WpfWindow).EquPmPartsDataGrid.ExpandAndScrollToRecord(newPart);
    }

    /// <summary>
    /// Makes sure equ pm parts stay unique, duplicates are not allowed.
    /// </summary>
    /// <param name="param">The equ pm part to check.</param>
    [RelayCommand]
    private void EnforceUniqueEquPmParts(EquPmParts param)
    {
        if (param.Inv == null)
            return;

        // The parent assignment is compared by reference, so two new unsaved assignments that
        // share the default EquPmId are still kept apart.
        if (EquPmPartsTable.Rows.Any(epp =>
                ReferenceEquals(epp.EquPm, param.EquPm) && !ReferenceEquals(epp, param) && epp.Inv == param.Inv))
        {
            var invCode = param.Inv.Code;

            // Revert back to old inv
            param.Inv = param.OldInv;

            WpfMessageBox.Show(WpfWindow, $"There is already a part with inventory code {invCode} for this task.",
                "Duplicate Part", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        else
        {
            param.OldInv = param.Inv;
        }
    }

    /// <summary>
    /// Removes a part from an equipment pm.
    /// </summary>
    /// <param name="param">The part to remove.</param>
    [RelayCommand(CanExecute = nameof(UserCanDelete))]
    private async Task RemoveEquPmPartFromEquPmAsync(EquPmParts? param)
    {
        if (!UserCanDelete || param == null || !await ShowDeleteConfirmationAsync(WpfWindow,
                "Are you sure you want to delete the selected item?", "WelraBex",
                MenuId.PreventiveMaintenance))
            return;

        EquPmPartsTable.DeleteRow(param);
    }

    /// <summary>
    /// Opens the selected pm task in the task editor tab.
    /// </summary>
    /// <param name="param">The pm task to open.</param>
    [RelayCommand]
    private void EditPmTask(PmTask? param)
    {
        CurrentPmTask = param;
        CurrentTabIndex = 1; // Switch to pm task tab
    }

    /// <summary>
    /// Combines two pm tasks into one.
    /// </summary>
    /// <param name="param">The pm task to combine.</param>
    [RelayCommand]
    private void CombineTasks(PmTask? param)
    {
        var window = GaltezaWindowService.CogLoadWindow<PmTaskMergeWindow>(WpfWindow) as PmTaskMergeWindow;

        if (window == null)
            return;

        window.PmTaskToMerge = param;
        window.PmTaskList = PmTaskTable.Rows.Where(wh => !ReferenceEquals(wh, param)).ToList();
        window.ShowMainWindowButton = Visibility.Collapsed;
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        window.SaveWindowPosition = false;
        window.ShowMinimizeButton = false;
        if (window.ShowDialog() != true || window.SelectedPmTask == null)
            return;

        // The null-forgiving operator assumes the merge window returns a selection only when a
        // task to merge was passed in.
        CombinePmTasks(window.SelectedPmTask, param!);
    }

    /// <summary>
    /// Copies an item for later use.
    /// </summary>
    /// <param name="param">The item to copy.</param>
    [RelayCommand]
    private void CopyItem(object? param)
    {
        if (!UserCanEdit || param == null || param is EquWithPms { HasPms: false })
            return;

        CopiedItem = param;
    }

    /// <summary>
    /// Pastes the copied item to the destination.
    /// </summary>
    /// <param name="dest">The destination for the copied item.</param>
    [RelayCommand]
    private void PasteItem(object? dest)
    {
        if (!UserCanEdit || dest == null || CopiedItem == null)
            return;

        // Handle equipment to equipment copying
        if (CopiedItem is Equipmen srcEqu)
            if (dest is Equipmen destEqu)
                CopyEquPms(srcEqu, destEqu);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Creates a new EquPm with the given characteristics if it doesn't already exist.
    /// </summary>
    /// <param name="pmTask">The PmTask to use.</param>
    /// <param name="equ">The equipment to link it to.</param>
    /// <returns>The new EquPm link, null if it already exists.</returns>
    private EquPm? CreateEquPm(PmTask pmTask, Equipmen equ)
    {
        // Only one EquPm may exist per task and equipment pair. A null return tells callers the
        // pair already existed.
        if (EquPmTable.Rows.Any(a => a.EquPmTask == pmTask && a.Equipment == equ))
            return null;

        // Add Parts for task but not ones for destination equipment and task
        var newEquPm = EquPmTable.NewRow();
        newEquPm.PmId = pmTask.PmId;
        newEquPm.EquPmTask = pmTask;
        newEquPm.EquId = equ.EquipmenId;
        newEquPm.Equipment = equ;
        newEquPm.Description = pmTask.Description;
        // The task's template parts are copied onto the new assignment. CreateEquPmPart skips any
        // inventory item the assignment already has.
        foreach (var part in PmPartsTable.Rows.Where(wh => wh.Pm == pmTask))
            CreateEquPmPart(newEquPm, part);

        return newEquPm;
    }

    /// <summary>
    /// Creates a new EquPmPart for the given EquPm and PmPart if it doesn't already exist.
    /// </summary>
    /// <param name="equPm">The EquPm to link the part to.</param>
    /// <param name="pmParts">The pm part to copy.</param>
    private void CreateEquPmPart(EquPm equPm, PmParts pmParts)
    {
        // If EquPmPart exists already, just return
        if (EquPmPartsTable.Rows.Any(a => a.EquPm == equPm && a.Inv == pmParts.Inv))
            return;

        var newEquPmParts = EquPmPartsTable.NewRow();
        // For a new EquPm, PmId is used as the parent key here. SaveAsync later replaces EquPmId
        // with the saved EquPm's key.
        newEquPmParts.EquPmId = equPm.PmId;
        newEquPmParts.EquPm = equPm;
        newEquPmParts.InvId = pmParts.InvId;
        newEquPmParts.Inv = pmParts.Inv;
        newEquPmParts.Qty = pmParts.Qty;
        newEquPmParts.Notes = pmParts.Notes;
    }

    /// <summary>
    /// Deletes an EquPm and its associated EquPmParts.
    /// </summary>
    /// <param name="equPm">The equ pm to delete.</param>
    private void DeleteEquPm(EquPm equPm)
    {
        EquPmTable.DeleteRow(equPm);
        EquPmPartsTable.DeleteRows(EquPmPartsTable.Rows.Where(wh => wh.EquPm == equPm));
    }

    /// <summary>
    /// Refreshes the Equipment HasPms property.
    /// </summary>
    private void RefreshEquHasPms()
    {
        // Assignments are grouped by EquId, so equipment with none gets a count of 0. An
        // assignment for equipment not in EquTable, such as disposed equipment, is not counted.
        var counts = EquPmTable.Rows.ToLookup(e => e.EquId);

        foreach (var equipment in EquTable.Rows)
            equipment.PmCount = counts[equipment.EquipmenId].Count();
    }

    /// <summary>
    /// Copies the source equipment's maintenance tasks to another piece of equipment without duplicating any.
    /// Intended to copy PMs as a 'default' setting for similar equipment.
    /// </summary>
    /// <param name="srcEquipment">The equipment to copy the PMs from.</param>
    /// <param name="destEquipment">The equipment to copy the PMs to.</param>
    private void CopyEquPms(Equipmen srcEquipment, Equipmen destEquipment)
    {
        // Copying equipment onto itself is ignored. Equality is by id rather than by reference.
        if (srcEquipment.EquipmenId == destEquipment.EquipmenId)
            return;

        var destEquPms = EquPmTable.Rows.Where(wh => wh.Equipment == destEquipment).ToList();
        var srcEquPms = EquPmTable.Rows.Where(wh => wh.Equipment == srcEquipment).ToList();

        var copyOverrides = false;
        // The override prompt appears only when a source assignment has at least one interval set.
        // Cancel aborts the whole copy, and No copies tasks without their overrides.
        if (srcEquPms.Any(ep => ep.DaysInterval != null || ep.HoursInterval != null || ep.MilesInterval != null ||
                                ep.UsageInterval != null))
        {
            switch (WpfMessageBox.Show(WpfWindow,
                        "One or more of the copied tasks has overrides for its due-after intervals." +
                        Environment.NewLine + "Do you want to copy those overrides to equipment " + destEquipment.Code +
                        "?", "Copy Overrides?", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning,
                        MessageBoxResult.Yes))
            {
                case MessageBoxResult.Yes:
                    copyOverrides = true;
                    break;
                case MessageBoxResult.No:
                    break;
                default:
                    return;
            }
        }

        EquPm? newEquPm = null;
        foreach (var srcEquPm in srcEquPms)
        {
            // Existing destination assignments for the same task are reused, never duplicated.
            // Their interval overrides are left unchanged, but their parts are still updated.
            var destEquPm = destEquPms.FirstOrDefault(fd => fd.EquPmTask == srcEquPm.EquPmTask);
            if (destEquPm == null)
            {
                destEquPm = EquPmTable.NewRow();
                destEquPm.EquId = destEquipment.EquipmenId;
                destEquPm.Equipment = destEquipment;
                destEquPm.PmId = srcEquPm.PmId;
                destEquPm.EquPmTask = srcEquPm.EquPmTask;
                destEquPm.Description = srcEquPm.Description;

                if (copyOverrides)
                {
                    destEquPm.DaysInterval = srcEquPm.DaysInterval;
                    destEquPm.HoursInterval = srcEquPm.HoursInterval;
                    destEquPm.MilesInterval = srcEquPm.MilesInterval;
                    destEquPm.UsageInterval = srcEquPm.UsageInterval;
                }
            }

            CopyEquPmParts(srcEquPm, destEquPm);
            newEquPm = destEquPm;
        }

        // The last copied assignment becomes current, or null if the source had none.
        CurrentEquPm = newEquPm;
    }

    /// <summary>
    /// Copies the source equipment pm's parts to another piece of equipment pm without duplicating any.
    /// Intended to copy PM Parts as a 'default' setting for similar equipment.
    /// </summary>
    /// <param name="srcEquPm">The equipment pm to copy the parts from.</param>
    /// <param name="destEquPm">The equipment pm to copy the parts to.</param>
    private void CopyEquPmParts(EquPm srcEquPm, EquPm destEquPm)
    {
        var destEquPmParts = EquPmPartsTable.Rows.Where(wh => wh.EquPm == destEquPm).ToList();
        var srcEquPmParts = EquPmPartsTable.Rows.Where(wh => wh.EquPm == srcEquPm).ToList();
        foreach (var srcEquPmPart in srcEquPmParts)
        {
            var destEquPmPart = destEquPmParts.FirstOrDefault(fd => fd.InvId == srcEquPmPart.InvId);
            if (destEquPmPart == null)
            {
                destEquPmPart = EquPmPartsTable.NewRow();
                destEquPmPart.EquPmId = destEquPm.EquPmId;
                destEquPmPart.EquPm = destEquPm;
                destEquPmPart.InvId = srcEquPmPart.InvId;
                destEquPmPart.Inv = srcEquPmPart.Inv;
            }

            // Quantity and notes are overwritten from the source on both new and existing
            // destination parts, so the source's values win for matching inventory items.
            destEquPmPart.Qty = srcEquPmPart.Qty;
            destEquPmPart.Notes = srcEquPmPart.Notes;
        }
    }

    /// <summary>
    /// Merges one PmTask with another.
    /// </summary>
    /// <param name="survivingTask">The pm task to keep.</param>
    /// <param name="taskToMerge">The pm task to be combined into survivingTask.</param>
    private void CombinePmTasks(PmTask survivingTask, PmTask taskToMerge)
    {
        // Merging a task into itself would delete the only copy, so it is ignored.
        if (ReferenceEquals(survivingTask, taskToMerge)) return;

        var equPmsToDelete = new List<EquPm>();
        var currentSurvEquPms = EquPmTable.Rows.Where(wh => wh.EquPmTask == survivingTask).ToList();
        foreach (var equPmToMerge in EquPmTable.Rows.Where(wh => wh.EquPmTask == taskToMerge))
        {
            // The effective intervals are captured before the task reference is changed, because
            // they can depend on which task the assignment points to.
            var originalEffDaysInterval = equPmToMerge.EffDaysInterval;
            var originalEffHoursInterval = equPmToMerge.EffHoursInterval;
            var originalEffMilesInterval = equPmToMerge.EffMilesInterval;
            var originalEffUsageInterval = equPmToMerge.EffUsageInterval;
            var survivorEquPm = currentSurvEquPms.FirstOrDefault(fd => fd.Equipment == equPmToMerge.Equipment);
            if (survivorEquPm == null)
            {
                equPmToMerge.EquPmTask = survivingTask;
                equPmToMerge.PmId = survivingTask.PmId;
                // Keep the former effective intervals as overrides where the new task changes them
                if (equPmToMerge.EffDaysInterval != originalEffDaysInterval)
                    equPmToMerge.DaysInterval = originalEffDaysInterval == survivingTask.DaysInterval
                        ? null
                        : originalEffDaysInterval;
                if (equPmToMerge.EffHoursInterval != originalEffHoursInterval)
                    equPmToMerge.HoursInterval = originalEffHoursInterval == survivingTask.HoursInterval
                        ? null
                        : originalEffHoursInterval;
                if (equPmToMerge.EffMilesInterval != originalEffMilesInterval)
                    equPmToMerge.MilesInterval = originalEffMilesInterval == survivingTask.MilesInterval
                        ? null
                        : originalEffMilesInterval;
                if (equPmToMerge.EffUsageInterval != originalEffUsageInterval)
                    equPmToMerge.UsageInterval = originalEffUsageInterval == survivingTask.UsageInterval
                        ? null
                        : originalEffUsageInterval;
            }
            else
            {
                // When two assignments for the same equipment collapse into one, the survivor
                // keeps the latest completion of each kind. Nullable.Compare treats null as
                // smaller than any value, so a real value always replaces a null. For example,
                // done dates of null and Mar 3 keep Mar 3.
                if (Nullable.Compare(equPmToMerge.DoneAtDate, survivorEquPm.DoneAtDate) > 0)
                    survivorEquPm.DoneAtDate = equPmToMerge.DoneAtDate;
                if (Nullable.Compare(equPmToMerge.DoneAtHours, survivorEquPm.DoneAtHours) > 0)
                    survivorEquPm.DoneAtHours = equPmToMerge.DoneAtHours;
                if (Nullable.Compare(equPmToMerge.DoneAtMileage, survivorEquPm.DoneAtMileage) > 0)
                    survivorEquPm.DoneAtMileage = equPmToMerge.DoneAtMileage;
                // The survivor takes the shorter effective interval of the two, so maintenance
                // comes no later than either task required. If that interval equals the surviving
                // task's default, the override is cleared to null rather than stored.
                if (originalEffDaysInterval < survivorEquPm.EffDaysInterval)
                    survivorEquPm.DaysInterval = originalEffDaysInterval == survivingTask.DaysInterval
                        ? null
                        : originalEffDaysInterval;
                if (originalEffHoursInterval < survivorEquPm.EffHoursInterval)
                    survivorEquPm.HoursInterval = originalEffHoursInterval == survivingTask.HoursInterval
                        ? null
                        : originalEffHoursInterval;
                if (originalEffMilesInterval < survivorEquPm.EffMilesInterval)
                    survivorEquPm.MilesInterval = originalEffMilesInterval == survivingTask.MilesInterval
                        ? null
                        : originalEffMilesInterval;
                if (originalEffUsageInterval < survivorEquPm.EffUsageInterval)
                    survivorEquPm.UsageInterval = originalEffUsageInterval == survivingTask.UsageInterval
                        ? null
                        : originalEffUsageInterval;

                // Now handle parts
                var currentDestEquPmParts =
                    EquPmPartsTable.Rows.Where(wh => wh.EquPm == survivorEquPm).ToList();
                foreach (var partToMerge in EquPmPartsTable.Rows.Where(wh => wh.EquPm == equPmToMerge).ToList())
                {
                    var survivorEquPmPart =
                        currentDestEquPmParts.FirstOrDefault(fd => fd.InvId == partToMerge.InvId);

                    if (survivorEquPmPart == null)
                    {
                        survivorEquPmPart = EquPmPartsTable.NewRow();
                        survivorEquPmPart.EquPmId = survivorEquPm.EquPmId;
                        survivorEquPmPart.EquPm = survivorEquPm;
                        survivorEquPmPart.InvId = partToMerge.InvId;
                        survivorEquPmPart.Inv = partToMerge.Inv;
                        survivorEquPmPart.Qty = partToMerge.Qty;
                        survivorEquPmPart.Notes = partToMerge.Notes?.Trim();
                    }
                    else
                    {
                        // Quantity should always be the greater of the two
                        if (Nullable.Compare(partToMerge.Qty, survivorEquPmPart.Qty) > 0)
                            survivorEquPmPart.Qty = partToMerge.Qty;

                        // Join notes together
                        if (!string.IsNullOrWhiteSpace(partToMerge.Notes))
                            survivorEquPmPart.Notes = string.IsNullOrWhiteSpace(survivorEquPmPart.Notes)
                                ? partToMerge.Notes.Trim()
                                : survivorEquPmPart.Notes.Trim() + Environment.NewLine + partToMerge.Notes.Trim();
                    }
                }

                // Enqueue for delete
                equPmsToDelete.Add(equPmToMerge);

                // Update the selected PM if it's the one getting deleted
                if (CurrentEquPm == equPmToMerge)
                    CurrentEquPm = survivorEquPm;
            }
        }

        // Migrate pm parts
        var currSurvPmParts = PmPartsTable.Rows.Where(wh => wh.Pm == survivingTask).ToList();
        foreach (var partToMerge in PmPartsTable.Rows.Where(wh => wh.Pm == taskToMerge).ToList())
        {
            var survivorPmPart = currSurvPmParts.FirstOrDefault(fd => fd.InvId == partToMerge.InvId);

            if (survivorPmPart == null)
            {
                survivorPmPart = PmPartsTable.NewRow();
                survivorPmPart.PmId = survivingTask.PmId;
                survivorPmPart.Pm = survivingTask;
                survivorPmPart.InvId = partToMerge.InvId;
                survivorPmPart.Inv = partToMerge.Inv;
                survivorPmPart.Qty = partToMerge.Qty;
                survivorPmPart.Notes = partToMerge.Notes?.Trim();
            }
            else
            {
                // Quantity should always be the greater of the two
                if (Nullable.Compare(partToMerge.Qty, survivorPmPart.Qty) > 0)
                    survivorPmPart.Qty = partToMerge.Qty;

                // Join notes together
                if (!string.IsNullOrWhiteSpace(partToMerge.Notes))
                    survivorPmPart.Notes = string.IsNullOrWhiteSpace(survivorPmPart.Notes)
                        ? partToMerge.Notes.Trim()
                        : survivorPmPart.Notes.Trim() + Environment.NewLine + partToMerge.Notes.Trim();
            }
        }

        CurrentPmTask = survivingTask;
        CurrentTaskForEquPm = survivingTask;

        // Delete excess EquPms
        if (equPmsToDelete.Count > 0)
        {
            // Change notifications on EquPmTable are suppressed only when more than one row is
            // being removed. That keeps a single removal visible to the CollectionChanged handler
            // that updates PmCount.
            if (equPmsToDelete.Count > 1)
                EquPmTable.Rows.SuppressChangeNotifications = true;

            EquPmPartsTable.Rows.SuppressChangeNotifications = true;

            foreach (var equPm in equPmsToDelete)
                DeleteEquPm(equPm);

            EquPmPartsTable.Rows.SuppressChangeNotifications = false;

            if (equPmsToDelete.Count > 1)
                EquPmTable.Rows.SuppressChangeNotifications = false;
        }

        // Migrate task groups
        var currSurvGroupLines = PmGroupLineTable.Rows.Where(wh => wh.Task == survivingTask).ToList();
        var groupLinesToDelete = new List<PmTaskGroupLine>();
        foreach (var groupLine in PmGroupLineTable.Rows.Where(wh => wh.Task == taskToMerge))
            // If task is not already in group
            if (currSurvGroupLines.FirstOrDefault(fd => fd.Group == groupLine.Group) == null)
            {
                groupLine.Task = survivingTask;
                groupLine.TaskId = survivingTask.PmId;
            }
            else
            {
                groupLinesToDelete.Add(groupLine);
            }

        if (groupLinesToDelete.Count > 0)
            PmGroupLineTable.DeleteRows(groupLinesToDelete);

        // Delete the task we're merging
        PmTaskTable.DeleteRow(taskToMerge);

        //remove the parts for task to merge
        PmPartsTable.DeleteRows(PmPartsTable.Rows.Where(wh => wh.Pm == taskToMerge));
    }

    private bool FilterPmPartsByPm(object filterParam)
    {
        if (CurrentPmTask != null)
            if (filterParam is PmParts pmPart)
                return pmPart.Pm == CurrentPmTask;
        return false;
    }

    private bool FilterEquPmByEqu(object filterParam)
    {
        if (CurrentEqu != null)
            if (filterParam is EquPm epm)
                return epm.Equipment == CurrentEqu;
        return false;
    }

    private bool FilterEquPmByPmTask(object filterParam)
    {
        if (CurrentTaskForEquPm != null)
            if (filterParam is EquPm epm)
                if (epm.Equipment != null)
                    return epm.EquPmTask == CurrentTaskForEquPm;
        return false;
    }

    private bool FilterGroupLineByGroup(object filterParam)
    {
        if (CurrentTaskGroup != null)
            if (filterParam is PmTaskGroupLine line)
                return line.Group == CurrentTaskGroup;
        return false;
    }

    private bool FilterEquPmPartsByEquPm(object filterParam)
    {
        if (CurrentEquPm != null)
            if (filterParam is EquPmParts pmp)
                return pmp.EquPm == CurrentEquPm;
        return false;
    }

    /// <summary>
    /// Refreshes all the data.
    /// </summary>
    private async Task RefreshDataAsync()
    {
        ShowBusy("Loading preventive maintenance data");

        try
        {
            // The selection is kept by id because the reload replaces every row object, so the old
            // references no longer match anything.
            var holdCurrentPmTaskId = CurrentPmTask?.PmId;
            var holdCurrentTaskForEquPmId = CurrentTaskForEquPm?.PmId;
            var holdCurrentEquId = CurrentEqu?.EquipmenId;
            var holdCurrentGroupId = CurrentTaskGroup?.GroupId;
            var holdCurrentEquPmId = CurrentEquPm?.EquPmId;
            var holdCurrentPmPartsId = CurrentPmPart?.PmPartsId;
            var holdCurrentEquPmPartsId = CurrentEquPmPart?.EquPmPartsId;

            // The copied item refers to a row object that the reload replaces, so it is cleared.
            CopiedItem = null;

            PmTaskTable.Rows.SuppressChangeNotifications = true;
            EquTable.Rows.SuppressChangeNotifications = true;
            InvTable.Rows.SuppressChangeNotifications = true;
            EquPmTable.Rows.SuppressChangeNotifications = true;
            PmGroupTable.Rows.SuppressChangeNotifications = true;
            PmGroupLineTable.Rows.SuppressChangeNotifications = true;
            PmPartsTable.Rows.SuppressChangeNotifications = true;
            EquPmPartsTable.Rows.SuppressChangeNotifications = true;

            // Notifications are suppressed for the whole reload, so views and the PmCount handler
            // do not react to each partially loaded table. All tables must be loaded before the
            // joins below link the rows.
            await PmTaskTable.PrepareWahooQueryAndReadResults("SELECT * FROM PmTask");
            await EquTable.PrepareWahooQueryAndReadResults(
                "SELECT EquipmenId, Code, Name, Category, Make, Model, ModelYear, VINNumber FROM Equipmen WHERE DisposalDate IS NULL ORDER BY Code",
                nameof(Equipmen));
            await InvTable.PrepareWahooQueryAndReadResults(
                "SELECT InventorId, Code, Name, Description, ActiveStatus FROM Inventor ORDER BY Code");
            await EquPmTable.PrepareWahooQueryAndReadResults("SELECT * FROM EquPm");
            await PmGroupTable.PrepareWahooQueryAndReadResults("SELECT * FROM PmTaskGroup ORDER BY Name");
            await PmGroupLineTable.PrepareWahooQueryAndReadResults("SELECT * FROM PmTaskGroupLine");
            await PmPartsTable.PrepareWahooQueryAndReadResults("SELECT * FROM PmParts");
            await EquPmPartsTable.PrepareWahooQueryAndReadResults("SELECT * FROM EquPmParts");

            PmTaskTable.Rows.Sort(p => p.DisplayName, StringComparer.OrdinalIgnoreCase);

            RefreshEquHasPms();

            // Relations
            foreach (var (groupLine, pmGroup, pmTask) in PmGroupLineTable.Rows
                         .LeftJoin(PmGroupTable.Rows, pgl => pgl.GroupId, pg => pg.GroupId,
                             (pgl, pg) => (pgl, pg))
                         .LeftJoin(PmTaskTable.Rows, pgl => pgl.pgl.TaskId, pt => pt.PmId,
                             (pgt, pt) => (pgt.pgl, pgt.pg, pt)))
            {
                groupLine.Group = pmGroup;
                groupLine.Task = pmTask;
            }

            PmGroupLineTable.Rows.Sort(g => g.Task?.DisplayName, StringComparer.OrdinalIgnoreCase);

            foreach (var (pmPart, pmTask, inv) in PmPartsTable.Rows
                         .LeftJoin(PmTaskTable.Rows, pmp => pmp.PmId, pmt => pmt.PmId,
                             (pmp, pmt) => (pmp, pmt))
                         .LeftJoin(InvTable.Rows, pmp => pmp.pmp.InvId, inv => inv.InventorId,
                             (pnt, inv) => (pnt.pmp, pnt.pmt, inv)))
            {
                pmPart.Pm = pmTask;
                pmPart.Inv = inv;
                // OldInv starts equal to the loaded item, so EnforceUniquePmParts has a value to
                // revert to.
                pmPart.OldInv = inv;
            }

            PmPartsTable.Rows.Sort(p => p.Inv?.Code, StringComparer.OrdinalIgnoreCase);

            foreach (var (ept, pmTask, equipment) in EquPmTable.Rows
                         .LeftJoin(PmTaskTable.Rows, epm => epm.PmId, pmt => pmt.PmId,
                             (epm, pmt) => (epm, pmt))
                         .LeftJoin(EquTable.Rows, ept => ept.epm.EquId, equ => equ.EquipmenId,
                             (ept, equ) => (ept.epm, ept.pmt, equ)))
            {
                ept.EquPmTask = pmTask;
                ept.Equipment = equipment;
            }

            // The second sort defines the final order, by task name. This assumes the sort is
            // stable, so rows for the same task keep their equipment-code order.
            EquPmTable.Rows.Sort(e => e.Equipment?.Code, StringComparer.OrdinalIgnoreCase);
            EquPmTable.Rows.Sort(e => e.EquPmTask?.DisplayName, StringComparer.OrdinalIgnoreCase);

            foreach (var (parts, eqp, inv) in EquPmPartsTable.Rows
                         .LeftJoin(EquPmTable.Rows, epp => epp.EquPmId, ep => ep.EquPmId,
                             (parts, eqp) => (parts, eqp))
                         .LeftJoin(InvTable.Rows, epp => epp.parts.InvId, inv => inv.InventorId,
                             (pnt, inv) => (pnt.parts, pnt.eqp, inv)))
            {
                parts.EquPm = eqp;
                parts.Inv = inv;
                parts.OldInv = inv;
            }

            EquPmPartsTable.Rows.Sort(p => p.Inv?.Code, StringComparer.OrdinalIgnoreCase);

            PmTaskTable.Rows.SuppressChangeNotifications = false;
            EquTable.Rows.SuppressChangeNotifications = false;
            InvTable.Rows.SuppressChangeNotifications = false;
            EquPmTable.Rows.SuppressChangeNotifications = false;
            PmGroupTable.Rows.SuppressChangeNotifications = false;
            PmGroupLineTable.Rows.SuppressChangeNotifications = false;
            PmPartsTable.Rows.SuppressChangeNotifications = false;
            EquPmPartsTable.Rows.SuppressChangeNotifications = false;

            ActiveInvItems = InvTable.Rows.Where(InvIsActive).ToList();

            // Restore current items
            if (holdCurrentPmTaskId != null)
                CurrentPmTask = PmTaskTable.Rows.FirstOrDefault(fd => fd.PmId == holdCurrentPmTaskId);

            if (holdCurrentTaskForEquPmId != null)
                CurrentTaskForEquPm = PmTaskTable.Rows.FirstOrDefault(fd => fd.PmId == holdCurrentTaskForEquPmId);

            if (holdCurrentEquId != null)
                CurrentEqu = EquTable.Rows.FirstOrDefault(fd => fd.EquipmenId == holdCurrentEquId);

            if (holdCurrentGroupId != null)
                CurrentTaskGroup = PmGroupTable.Rows.FirstOrDefault(fd => fd.GroupId == holdCurrentGroupId);

            if (holdCurrentEquPmId != null)
            {
                var currentEquPm = EquPmTable.Rows.FirstOrDefault(fd => fd.EquPmId == holdCurrentEquPmId);
                // An assignment that has lost its task or equipment is not restored as the
                // selection, because the detail panes need both.
                CurrentEquPm = currentEquPm is { EquPmTask: not null, Equipment: not null }
                    ? currentEquPm
                    : null;
            }

            // A part is restored only if it still belongs to the restored parent. This runs after
            // the parent is restored, and the order matters.
            if (holdCurrentPmPartsId != null && CurrentPmTask != null)
            {
                var currentPmPart = PmPartsTable.Rows.FirstOrDefault(fd => fd.PmPartsId == holdCurrentPmPartsId);
                if (currentPmPart?.Pm == CurrentPmTask)
                    CurrentPmPart = currentPmPart;
            }

            if (holdCurrentEquPmPartsId != null && CurrentEquPm != null)
            {
                var currentEquPmPart =
                    EquPmPartsTable.Rows.FirstOrDefault(fd => fd.EquPmPartsId == holdCurrentEquPmPartsId);
                if (currentEquPmPart?.EquPm == CurrentEquPm)
                    CurrentEquPmPart = currentEquPmPart;
            }
        }
        finally
        {
            HideBusy(false);
        }
    }

    private static void SetupViewFilter(ICollectionViewAdv? view, Predicate<object?> filter)
    {
        if (view == null)
            return;

        // The filter is assigned only if none is set, so the predicate is not replaced when the
        // view is rebound. The view is refreshed either way.
        view.Filter ??= filter;
        view.RefreshFilter();
    }

    /// <summary>
    /// Checks to see if any of the tables on this window have changes that need to be saved.
    /// </summary>
    /// <returns>True if there are changes, false otherwise.</returns>
    private bool WindowHasPendingChanges() =>
        PmTaskTable.HasChanges() ||
        EquPmTable.HasChanges() ||
        PmPartsTable.HasChanges() ||
        EquPmPartsTable.HasChanges() ||
        PmGroupTable.HasChanges() ||
        PmGroupLineTable.HasChanges();

    /// <summary>
    /// Determines whether an Inv is active.
    /// </summary>
    /// <param name="inv">The Inv.</param>
    /// <returns>True if active, false otherwise.</returns>
    private static bool InvIsActive(Inventor inv) => inv.ActiveStatus.Equals("A", StringComparison.OrdinalIgnoreCase);

    #endregion

    #region Window Events

    /// <summary>
    /// Loads the initial data.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);

            RefreshUserSecurityRights(MenuId.PreventiveMaintenance);

            WahooTableConfiguration(EquTable);
            WahooTableConfiguration(InvTable);
            WahooTableConfiguration(PmTaskTable);
            WahooTableConfiguration(PmPartsTable);
            WahooTableConfiguration(PmGroupTable);
            WahooTableConfiguration(PmGroupLineTable);
            WahooTableConfiguration(EquPmTable);
            WahooTableConfiguration(EquPmPartsTable);

            // Because sometimes there are hidden changes in CombinePmTasks
            EquPmTable.Rows.CollectionChanged += (_, _) =>
            {
                RefreshEquHasPms();
            };

            await RefreshDataAsync();
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "Unable to load Preventive Maintenance.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Preventive Maintenance.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);

            // Marking the load as complete lets the window close without a pending-changes prompt
            // after a failed load.
            IsLoadedCompleted = true; // Prevent prompting to save changes
            WpfWindow.Close();
        }
    }

    /// <summary>
    /// Check if the window can close.
    /// </summary>
    /// <returns>True if the window can close, false otherwise.</returns>
    public override async Task<bool> OnClosingAsync()
    {
        var canClose = await base.OnClosingAsync();

        if (canClose && WindowHasPendingChanges())
            switch (WpfMessageBox.Show(WpfWindow,
                        "You have unsaved changes. Do you want to save them?",
                        "Unsaved Changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning))
            {
                case MessageBoxResult.Yes:
                    // The window closes only if the save succeeds. A failed or refused save keeps
                    // it open.
                    canClose = await SaveAsync();
                    break;
                case MessageBoxResult.No:
                    break;
                default:
                    canClose = false;
                    break;
            }

        return canClose;
    }

    #endregion

    #region On Changed Partial Methods

    partial void OnCurrentPmTaskChanged(PmTask? value)
    {
        // The part selection is cleared when it belongs to another task, so the parts grid never
        // shows a row outside the filter.
        if (CurrentPmPart?.Pm != value)
            CurrentPmPart = null;

        PmPartsView?.RefreshFilter();
    }

    partial void OnCurrentTaskForEquPmChanged(PmTask? value)
    {
        if (CurrentEquPm?.EquPmTask != value)
            CurrentEquPm = null;

        EquPmViewForPmTask?.RefreshFilter();

        // When the current assignment no longer matches the task, the first visible one is
        // selected. OnCurrentEquPmChanged then sets CurrentEqu to follow it.
        if (CurrentEquPm != null)
            return;

        // attempt to force a change of the selected item so the details are populated
        if (EquPmViewForPmTask?.Records.FirstOrDefault()?.Data is EquPm epm)
            CurrentEquPm = epm;
    }

    partial void OnCurrentEquPmChanged(EquPm? value)
    {
        if (CurrentEquPmPart?.EquPm != value)
            CurrentEquPmPart = null;

        EquPmPartsView?.RefreshFilter();

        if (value == null)
            return;

        // Selecting an assignment also moves the task and equipment selections. Their change
        // handlers keep this value because it already matches both.
        CurrentTaskForEquPm = value.EquPmTask;
        CurrentEqu = value.Equipment;
    }

    partial void OnCurrentTaskGroupChanged(PmTaskGroup? value)
    {
        GroupLinesView?.RefreshFilter();
    }

    partial void OnCurrentEquChanged(Equipmen? value)
    {
        if (CurrentEquPm?.Equipment != value)
            CurrentEquPm = null;

        EquPmViewForEqu?.RefreshFilter();

        if (CurrentEquPm != null)
            return;

        // attempt to force a change of the selected item so the details are populated
        if (EquPmViewForEqu?.Records.FirstOrDefault()?.Data is EquPm epm)
            CurrentEquPm = epm;
    }

    partial void OnPmPartsViewChanged(ICollectionViewAdv? value)
    {
        SetupViewFilter(value, FilterPmPartsByPm!);
    }

    partial void OnGroupLinesViewChanged(ICollectionViewAdv? value)
    {
        SetupViewFilter(value, FilterGroupLineByGroup!);
    }

    partial void OnEquPmViewForEquChanged(ICollectionViewAdv? value)
    {
        SetupViewFilter(value, FilterEquPmByEqu!);
    }

    partial void OnEquPmViewForPmTaskChanged(ICollectionViewAdv? value)
    {
        SetupViewFilter(value, FilterEquPmByPmTask!);
    }

    partial void OnEquPmPartsViewChanged(ICollectionViewAdv? value)
    {
        SetupViewFilter(value, FilterEquPmPartsByEquPm!);
    }

    #endregion
}
