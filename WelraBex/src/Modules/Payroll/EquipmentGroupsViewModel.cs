/*
 * Edits equipment groups that are stored only as EquGroup rows, each pairing a group name with an
 * equipment number. A refresh reads all those rows and gathers them by name into EquipGroupList
 * objects; each object holds its own EquGroups child table, and these objects fill the grid.
 * Adding, removing and renaming work on a group's child table; saving writes that table back with
 * the group name stamped onto every row. _holdPreviousRecord carries the prior selection from Add
 * to Cancel. Each DataGridBeginUpdate call made by Add is balanced by an EndUpdate in cancel, in
 * the delete of an unsaved group, or in the extra call on the first save.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.UI.Xaml.Grid;
using WahooORM;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// View model for the Equipment Groups window.
/// </summary>
public partial class EquipmentGroupsViewModel : CogMaintBaseViewModel<EquipGroupList>
{
    #region Private fields

    /// <summary>
    /// Flat read of every EquGroup row. OnLoadedAsync configures it before the first refresh, and
    /// every refresh reuses it.
    /// </summary>
    private readonly WahooTable<EquGroup> _equGroupsTable = new();
    /// <summary>
    /// Groups built in memory from the flat rows. Its Rows collection is the grid's items source,
    /// and the Add command inserts new groups here too.
    /// </summary>
    private readonly WahooTable<EquipGroupList> _groupTable = new();
    private readonly ILogger<EquipmentGroupsViewModel>? _logger;
    /// <summary>
    /// The record that was current when Add began. Cancel restores it, and both cancel and a
    /// successful save clear it.
    /// </summary>
    private EquipGroupList? _holdPreviousRecord;

    #endregion Private fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="EquipmentGroupsViewModel"/> class.
    /// </summary>
    public EquipmentGroupsViewModel() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="EquipmentGroupsViewModel"/> class.
    /// </summary>
    public EquipmentGroupsViewModel(ILogger<EquipmentGroupsViewModel>? logger) : this() => _logger = logger;

    #endregion Constructors

    #region Private methods

    /// <summary>
    /// Deletes the equipment.
    /// </summary>
    /// <param name="param">The parameter.</param>
    [RelayCommand]
    private void DeleteEquipment(EquGroup? param)
    {
        // Only marks the row as deleted in the current group's child table, and nothing happens
        // when no group is current. The database changes only when the group is saved.
        CurrentItem?.EquGroups.DeleteRow(param);
    }

    /// <summary>
    /// Adds the new equipment to a group.
    /// </summary>
    [RelayCommand]
    private void AddNewEquipment()
    {
        // No group is selected, so there is nothing to add the equipment to.
        if (CurrentItem == null)
        {
            return;
        }

        if(SelectedEqu == null)
        {
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow, $"No equipment selected.{Environment.NewLine}Please select a piece of equipment to add to the group.", "Select Equipment", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Compares the row's EquNbr with the equipment Code, ignoring case under the current
        // culture. Clearing SelectedEqu afterwards resets the picker.
        if (CurrentItem.EquGroups.Rows.FirstOrDefault(fd => string.Equals(fd.EquNbr, SelectedEqu.Code, StringComparison.CurrentCultureIgnoreCase)) != null)
        {
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow,
                $"The equipment is already in the group.{Environment.NewLine}Select a piece of equipment that is not already in the group.",
                "Cannot Add",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
            SelectedEqu = null;
            return;
        }

        // The group name copied here is overwritten from GroupName at save, so a rename made after
        // adding still applies to this row.
        EquGroup newRecord = CurrentItem.EquGroups.NewRow(true);
        newRecord.EquGroupName = CurrentItem.GroupName ?? string.Empty;
        newRecord.Equ = SelectedEqu;
        newRecord.EquNbr = SelectedEqu.Code;
        SelectedEqu = null;
    }

    /// <summary>
    /// Validates the record.
    /// </summary>
    /// <param name="param">The parameter.</param>
    private static bool ValidateRecord(EquipGroupList param)
    {
        // Only a null or empty name fails here; a name made only of spaces passes.
        return string.IsNullOrEmpty(param.GroupName) == false;
    }

    #endregion Private methods

    #region Public methods

    #region Wpf Window Events

    /// <summary>
    /// Called when [add asynchronous].
    /// </summary>
    public override async Task OnAddAsync()
    {
        try
        {
            State = "New";
            // Saved so that OnCancelAddAsync can return to this record.
            _holdPreviousRecord = CurrentItem;
            // A true result abandons the add and leaves the current record in place.
            if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
            {
                return;
            }

            // Balanced by DataGridEndUpdate in cancel, in the delete of an unsaved group, or in
            // the second call OnSaveChangesAsync makes for a new group.
            DataGridBeginUpdate();
            this.CurrentItem = _groupTable.NewRow(true);
            if (CurrentItem.IsNewRecord() == false)
            {
                return;
            }
            WahooTableConfiguration(this.CurrentItem.EquGroups);
            // Gives the new child table the EquGroup columns so rows can be added and later saved.
            // Refresh prepares the child tables of loaded groups with the same query.
            await this.CurrentItem.EquGroups.PrepareWahooQueryOnly("SELECT EquGroupId, EquGroupName, EquNbr FROM EquGroup WHERE EquGroupId = -1");
            this.IsAdding = true;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "An error occurred while trying to create a new equipment group.");

            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(
                this.WpfWindow,
                "An error occurred while trying to create a new equipment group. Please try again.",
                "Unable To Create New Equipment Group",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                exception: ex);
        }
    }

    /// <summary>
    /// Called when adding a new record has been cancelled asynchronous.
    /// </summary>
    /// <param name="param">The parameter.</param>
    public override async Task OnCancelAddAsync(EquipGroupList? param)
    {
        // Proceeds only when there is a record and the user confirms the cancel.
        if (param == null ||
            await ShowCancelConfirmationAsync(this.WpfWindow, "Are you sure you want to cancel?", "WelraBex",
                            MenuId.EquipmentGroups) == false)
        {
            return;
        }

        try
        {
            // Removes the unsaved group from _groupTable, then ends the grid update begun in
            // OnAddAsync.
            UndoTableChanges(_groupTable, param, true);
            DataGridEndUpdate();
            // The previous record is made current again before the abandoned group's child table
            // is disposed.
            await SetCurrentItem(_holdPreviousRecord);
            param.EquGroups.Dispose();
            _holdPreviousRecord = null;
            await base.OnCancelAddAsync(param);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with canceling the new Equipment Group.");

            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow, "There was an issue with canceling the new Equipment Group.", "Cancel Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    /// <summary>
    /// Called when [current item changed asynchronous].
    /// </summary>
    /// <param name="oldValue">The old value.</param>
    /// <param name="newValue">The new value.</param>
    public override Task OnCurrentItemChangedAsync(EquipGroupList? oldValue, EquipGroupList? newValue)
    {
        // Clears the equipment grid's filters when the group changes, so a filter set for one
        // group does not hide rows of the next.
        if (this.WpfWindow is EquipmentGroupsWindow equGroupsWindow)
        {
            equGroupsWindow.EquGrid.ClearFilters();
        }

        this.SelectedEqu = null;
        return base.OnCurrentItemChangedAsync(oldValue, newValue);
    }

    /// <summary>
    /// Called when [delete asynchronous].
    /// </summary>
    /// <param name="param">The parameter.</param>
    public override async Task OnDeleteAsync(EquipGroupList? param)
    {
        if (param == null)
        {
            return;
        }

        try
        {
            // Busy is shown before the confirmation; declining hides it and leaves everything
            // unchanged.
            this.ShowBusy("Deleting equipment group");
            if (await ShowDeleteConfirmationAsync(this.WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex",
                    MenuId.EquipmentGroups) == false)
            {
                this.HideBusy(false);
                return;
            }

            // An unsaved group has nothing in the database, so it is only undone in memory. The
            // grid update from Add is ended, and the first record becomes current.
            if (param.IsNewRecord())
            {
                this._groupTable.UndoRow(param);
                DataGridEndUpdate();
                await OnFirstAsync();
                this.IsAdding = this.CurrentItem?.IsNewRecord() ?? false;
                param.EquGroups.Dispose();
                return;
            }
            // Remembered so that the grid position can be restored after the group leaves the
            // list.
            int? holdIndex = this.GetDataGridIndex;
            param.EquGroups.Rows.SuppressChangeNotifications = true;
            // A group has no row of its own, so deleting it means deleting every EquGroup row
            // carrying its name. UpdateAsync then writes those deletes. Notifications are
            // suppressed during the bulk change.
            param.EquGroups.DeleteRows(param.EquGroups.Rows);
            try
            {
                // The group is removed from the grid only after the database update succeeds.
                await param.EquGroups.UpdateAsync();
                _groupTable.Rows.Remove(param);
                param.EquGroups.Rows.SuppressChangeNotifications = false;
                SetDataGridIndex(holdIndex);
                this.State = "Search";
                this.IsAdding = false;
            }
            catch
            {
                // On failure everything is reloaded so the grid matches the database. The
                // exception is then rethrown to the outer handler, which logs and reports it.
                await OnRefreshAsync(false);
                SetDataGridIndex(holdIndex);
                throw;
            }
        }
        catch (Exception ex)
        {
            // Busy is hidden here and again in finally, so the indicator is cleared on every path.
            this.HideBusy(true);
            _logger?.LogError(ex, "There was an issue deleting the selected equipment group.");

            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow, "There was an issue deleting the selected equipment group.", "Issue Deleting Equipment Group",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
        finally
        {
            this.HideBusy(true);
        }
    }

    /// <summary>
    /// Does the refresh.
    /// </summary>
    /// <param name="reload">if set to <c>true</c> [reload].</param>
    public override async Task OnRefreshAsync(bool reload)
    {
        try
        {
            try
            {
                this.ShowBusy("Loading equipment groups");
                // A true result stops the refresh, so unsaved edits are not replaced.
                if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                {
                    return;
                }
                // Groups exist only as names, so the current group is found again by name after
                // the list is rebuilt.
                string? currentItemIndex = CurrentItem?.GroupName;
                await base.OnRefreshAsync(reload);

                using (WahooTable<Equipmen> equTable = await TCEquipmentRepository.GetAllEquipment(WahooConnection))
                {
                    // Only equipment without a disposal date is offered for adding. Existing rows
                    // are linked against the full equipment table below, so rows for disposed
                    // equipment still resolve.
                    this.EquipmentList = equTable.Rows.Where(wh => wh.DisposalDate == null).ToWahooObservableCollection();
                    _equGroupsTable.Rows.SuppressChangeNotifications = true;
                    // Rows whose name contains "Last:" are skipped. Reading in name order makes
                    // the groups appear in name order.
                    await _equGroupsTable.PrepareWahooQueryAndReadResults("SELECT EquGroupId, EquGroupName, EquNbr FROM EquGroup WHERE EquGroupName NOT LIKE '%Last:%' ORDER BY EquGroupName");
                    _equGroupsTable.Rows.SuppressChangeNotifications = false;
                    _groupTable.Rows.SuppressChangeNotifications = true;
                    _groupTable.Rows.Clear();
                    foreach (EquGroup item in _equGroupsTable.Rows)
                    {
                        item.Equ = equTable.Rows.FirstOrDefault(fd => string.Equals(fd.Code, item.EquNbr, StringComparison.OrdinalIgnoreCase));
                        // Matching ignores case under the current culture. For example, rows named
                        // "Loaders" and "LOADERS" land in one group, which takes the spelling read
                        // first.
                        EquipGroupList? groupList = _groupTable.Rows.FirstOrDefault(fd => string.Equals(fd.GroupName, item.EquGroupName, StringComparison.CurrentCultureIgnoreCase));
                        if (groupList == null)
                        {
                            // Marked Loaded so that a group built from existing rows is not
                            // treated as new or changed.
                            groupList = new EquipGroupList
                            {
                                GroupName = item.EquGroupName,
                                WahooModified = WahooRecordStatus.Loaded
                            };
                            this.WahooTableConfiguration(groupList.EquGroups);
                            await groupList.EquGroups.PrepareWahooQueryOnly("SELECT EquGroupId, EquGroupName, EquNbr FROM EquGroup WHERE EquGroupId = -1");
                            _groupTable.Rows.Add(groupList);
                        }

                        // The same row object read into _equGroupsTable now also sits in this
                        // group's child table.
                        groupList.EquGroups.Rows.Add(item);
                    }
                    _groupTable.Rows.SuppressChangeNotifications = false;
                    this.GridItemsSource = _groupTable.Rows;
                    // If the remembered name no longer exists, FirstOrDefault yields null and no
                    // group is made current.
                    await SetCurrentItem(_groupTable.Rows.FirstOrDefault(fd => fd.GroupName == currentItemIndex));
                }
            }
            catch (Exception ex)
            {
                this.HideBusy(true);
                _logger?.LogError(ex, "There was an issue with loading the Equipment Groups table.");

                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow, "There was an issue with loading the Equipment Groups table.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
        }
        finally
        {
            this.HideBusy(true);
        }
    }

    /// <summary>
    /// Called when [reload record].
    /// </summary>
    /// <param name="param">The parameter.</param>
    public override async Task OnReloadRecordAsync(EquipGroupList? param)
    {
        // New or unnamed groups have nothing stored to reload.
        if (param == null || param.IsNewRecord())
        {
            return;
        }

        if (String.IsNullOrEmpty(param.GroupName))
        {
            return;
        }

        try
        {
            // Takes the stored name from a saved row, or from one pending deletion, so an unsaved
            // rename is discarded. For example, "Trucks" edited to "Haulers" but not saved reloads
            // as "Trucks".
            EquGroup? equGroup = param.EquGroups.Rows.FirstOrDefault(fd => fd.IsNewRecord() == false);
            equGroup ??= param.EquGroups.DelRows.FirstOrDefault(fd => fd.IsNewRecord() == false);
            if (equGroup != null)
            {
                param.GroupName = equGroup.EquGroupName;
            }

            // Apostrophes are doubled inside the SQL literal, so O'Brien is queried as 'O''Brien'.
            await param.EquGroups.PrepareWahooQueryAndReadResults(
                $"SELECT EquGroupId, EquGroupName, EquNbr FROM {nameof(EquGroup)} WHERE EquGroupName = '{param.GroupName?.Replace("'", "''")}'");
            foreach (EquGroup item in param.EquGroups.Rows)
            {
                // Links against EquipmentList, which excludes disposed equipment, so Equ stays
                // null for those rows after a reload, unlike after a refresh.
                item.Equ = this.EquipmentList.FirstOrDefault(fd => string.Equals(fd.Code, item.EquNbr, StringComparison.OrdinalIgnoreCase));
            }
            param.WahooModified = WahooRecordStatus.Loaded;
        }
        catch (WahooReadIndexNotFoundException)
        {
            await param.EquGroups.DeleteRecords();
            this._groupTable.Rows.Remove(param);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue reloading the Equipment Group record.");

            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow, "There was an issue reloading the Equipment Group record.", "Reload Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    /// <summary>
    /// Called when [save data asynchronous].
    /// </summary>
    /// <param name="param">The passed in parameter.</param>
    public override async Task<bool> OnSaveChangesAsync(EquipGroupList? param, bool showSuccessMessage, bool stayOnRecord)
    {
        if (param == null)
        {
            return false;
        }

        try
        {
            this.ShowBusy("Saving equipment group");
            // Checks run in this order: name present, name characters valid, at least one
            // equipment row, and then, for a changed name, uniqueness.
            if (ValidateRecord(param) == false)
            {
                this.HideBusy(false);
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow,
                    $"The group name was not entered.{Environment.NewLine}Make sure that the group name is entered.",
                    "Cannot save",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }

            // When Validators.IsValidCode rejects the name, the message blames an apostrophe or a
            // double quote.
            if (Validators.IsValidCode(param.GroupName ?? String.Empty) == false)
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow,
                    $"The group name contains an invalid character.{Environment.NewLine}Make sure that the group name does not contain either an apostrophe (') or a double quote (\").",
                    "Cannot save",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                this.HideBusy(false);
                return false;
            }

            if (param.EquGroups.Rows.Count == 0)
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow,
                    $"The group does not contain any equipment.{Environment.NewLine}Please make sure that at least one piece of equipment is in the group.",
                    "Cannot save",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                this.HideBusy(false);
                return false;
            }
            

            // Stamping the group name onto every child row is how a rename is stored, since the
            // name lives only in these rows.
            foreach(var record in param.EquGroups.Rows)
            {
                record.EquGroupName = param.GroupName ?? string.Empty;
            }

            if(param.EquGroups.Rows.Any(equGroup => string.IsNullOrEmpty(equGroup.EquGroupName)))
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow,
                    $"An Equipment Group name was not entered.{Environment.NewLine}Please make sure that each Equipment Group has a name.",
                    "Cannot save",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                this.HideBusy(false);
                return false;
            }

            // The first child row's stored name stands for the group's saved name. When GroupName
            // differs from it, uniqueness must be checked.
            object? originalGroupName = param.EquGroups.GetColumnOriginalValue(param.EquGroups.Rows.FirstOrDefault(), nameof(EquGroup.EquGroupName));

            if (param != null && param.GroupName != null && param.GroupName.Equals(originalGroupName) == false)
            {
                bool dupKey = true;
                // Loaded groups are checked first, ignoring case; the database is queried only
                // when none matches. For example, renaming to "Cranes" while a loaded group is
                // named "CRANES" is rejected without a query.
                if (this._groupTable.Rows.Any(fd => fd != param && fd.GroupName != null && fd.GroupName.Equals(param.GroupName, StringComparison.OrdinalIgnoreCase)) == false)
                {
                    // Any returned value means some row already uses the name.
                    object? dupKeyChk = await this.WahooConnection.ExecuteScalerAsync($"SELECT TOP(1) 1 FROM {nameof(EquGroup)} WHERE EquGroupName='{param.GroupName.Replace("'", "''")}'");
                    if (dupKeyChk == null)
                    {
                        dupKey = false;
                    }
                }

                if (dupKey)
                {
                    CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow,
                        $"There is already a group with the name {param.GroupName}.{Environment.NewLine}Make sure that the group name is unique.",
                        "Cannot save",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    this.HideBusy(false);
                    return false;
                }
            }

            // Captured before UpdateAsync, which writes the group's rows and so may change whether
            // it still counts as new.
            bool wasNewRecord = param.IsNewRecord();
            DataGridBeginUpdate();
            // Writes the child table's inserted, changed and deleted rows in one update.
            await param.EquGroups.UpdateAsync();
            param.WahooModified = WahooRecordStatus.Loaded;

            if (showSuccessMessage)
            {
                await ShowSaveConfirmationAsync(this.WpfWindow, "The changes made to this equipment group have been saved successfully.", "Changes saved successfully", MenuId.EquipmentGroups);
            }
            this.IsAdding = false;
            _holdPreviousRecord = null;

            // Re-reads the group's rows from the database by name and relinks their equipment.
            await OnReloadRecordAsync(param);
            DataGridEndUpdate();
            // Called again for a new group, because DataGridBeginUpdate also ran once before this
            // during Add.
            if (wasNewRecord)
            {
                DataGridEndUpdate();
            }
            if (stayOnRecord)
            {
                // Restores the saved group as current only when the caller asks to stay on it.
                await SetCurrentItem(param);
            }
            this.HideBusy(false);
            return true;
        }
        catch (Exception ex)
        {
            this.HideBusy(true);
            _logger?.LogError(ex, "There was an issue with saving the changes made to the equipment group.");

            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow, "There was an issue with saving the changes made to the equipment group.", "Save Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            // After a failed save the group is reloaded from the database, which drops the edits
            // that could not be saved.
            await OnReloadRecordAsync(param);
            return false;
        }
    }

    /// <summary>
    /// Called when [loaded asynchronous].
    /// </summary>
    /// <param name="passed">The passed.</param>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            // The child table must be configured before OnRefreshAsync reads into it.
            await base.OnLoadedAsync(passed);
            this.RefreshUserSecurityRights(MenuId.EquipmentGroups);
            this.WahooTableConfiguration(this._equGroupsTable);
            this.State = "Search";
            await OnRefreshAsync(false);

            this.SearchWindowOnTop();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Equipment Groups.");

            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this.WpfWindow,
                "Unable to load Equipment Groups.",
                "Load Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                exception: ex);

            // Load is marked complete before the window closes after a failure.
            base.IsLoadedCompleted = true;
            this.WpfWindow.Close();
        }
    }

    /// <summary>
    /// Records has pending changes.
    /// </summary>
    /// <param name="record">The record.</param>
    public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
    {
        // Besides the base check, changes inside the group's child table count as pending, because
        // group edits are stored only through that table.
        if (base.CheckIfWahooRecordHasPendingChanges(record))
        {
            return true;
        }

        // Applies only when the record is a group; any other record relies on the base check
        // alone.
        if(record is EquipGroupList equipGroupList && equipGroupList.EquGroups.HasChanges())
        {
            return true;
        }

        return false;
    }

    #endregion Wpf Window Events
    #endregion Public methods

    #region Observable Properties

    /// <summary>
    /// EquipmentList Property.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<Equipmen> _equipmentList = new SynchronizedObservableCollection<Equipmen>();

    /// <summary>
    /// SelectedEquGroup Property.
    /// </summary>
    [ObservableProperty]
    private EquGroup? _selectedEquGroup;


    /// <summary>
    /// SelectedEqu Property.
    /// </summary>
    [ObservableProperty]
    private Equipmen? _selectedEqu;
    #endregion
}
