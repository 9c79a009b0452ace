using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using WelraBex.Common;
using System.Threading.Tasks;
using WahooORM;
using Galteza.Data.Enums;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Helpers;
using Syncfusion.UI.Xaml.ScrollAxis;
using System.Linq;
using Syncfusion.UI.Xaml.TreeView;

namespace WelraBex.Modules.SharedView;

/// <summary>   Pull down items view model. </summary>
public partial class PullDownItemsViewModel : GaltezaBaseViewModel
{
    private bool _executeCommand = false;
    private readonly ILogger<PullDownItemsViewModel>? _logger;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanSaveItem))]
    private PickLists? _currentItem;

    /// <summary>   Gets or sets the hold previous record. </summary>
    private PickLists? _holdPreviousRecord;
    [ObservableProperty]
    private bool _allowPickListSetChanges = false;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanAddNewPickListItem))]
    private bool _isAdding;

    /// <summary>   Gets a value indicating whether this object can save item. </summary>
    public bool CanSaveItem => UserCanEdit && CurrentItem is not null;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanAddNewPickListItem))]
    private string? _selectedPickListSet;

    /// <summary>   Gets or sets the identifier of the pull down item to select after loading. </summary>
    public int PassedDropDownId { get; set; }

    /// <summary>   Gets the pick list constants list. </summary>
    public List<string> PickListConstantsList { get; } =
        ["Call Categories", "EquSpecs", "Garage Locations", "Ordinance Descrs", "Townships", "Work Order Reason"];
    /// <summary>   Gets the pick lists table. </summary>
    public WahooTable<PickLists> PickListsTable { get; } = new();

    [ObservableProperty]
    private bool _textBoxEnabled;

    /// <summary>   Gets a value indicating whether this <see cref="PullDownItemsViewModel"/> can add new pick list item. </summary>
    public bool CanAddNewPickListItem => !string.IsNullOrEmpty(SelectedPickListSet) && !IsAdding;

    /// <summary>   The constructor the one below chains to. </summary>
    public PullDownItemsViewModel()
    {
    }

    /// <summary>   Initializes a new instance of the <see cref="PullDownItemsViewModel"/> class. </summary>
    public PullDownItemsViewModel(ILogger<PullDownItemsViewModel>? logger) : this()
    {
        _logger = logger;
    }

    /// <summary>   Local save changes. </summary>
    [RelayCommand]
    private Task LocalSaveChangesAsync(object? param) => LocalOnSaveChangesAsync();

    /// <summary>   Adds a new record. </summary>
    [RelayCommand]
    private void Add()
    {
        // Users without edit rights get no new row and no change in state.
        if (!UserCanEdit) return;
        // The current row is kept so that CancelAdd can return to it if the new row is discarded.
        _holdPreviousRecord = CurrentItem;
        var newItem = PickListsTable.NewRow(true);
        newItem.PickListSet = SelectedPickListSet ?? string.Empty;
        newItem.IsActive = true;
        newItem.IsEditing = true;
        CurrentItem = newItem;
        IsAdding = true;
    }

    /// <summary>   Cancel add. </summary>
    [RelayCommand]
    private void CancelAdd()
    {
        try
        {
            // UndoRow is given a blank row when nothing is selected, so the call never receives
            // null. The returned row is marked unmodified.
            PickListsTable.UndoRow(CurrentItem ?? new PickLists())
                .WahooModified = WahooRecordStatus.Unmodified;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue cancelling the pull down item changes.");
            WpfMessageBox.Show(this.WpfWindow,
                "There was an issue cancelling the pull down item changes.", "Cancel Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
        finally
        {
            if (CurrentItem is not null) CurrentItem.IsEditing = false;
            // The held record is restored only when an add was in progress. A cancelled edit stays
            // on the same row.
            if (IsAdding)
            {
                CurrentItem = _holdPreviousRecord;
            }
            // The finally block runs even when the undo throws, so the adding state is always
            // cleared.
            _holdPreviousRecord = null;
            IsAdding = false;
        }
    }

    /// <summary>   Deletes a given param. </summary>
    /// <param name="param">    The parameter. </param>
    /// <returns>   An asynchronous result. </returns>
    [RelayCommand]
    private async Task DeleteAsync(PickLists? param)
    {
        if (!UserCanEdit || param is null)
            return;
        // A row that was never saved is removed locally, with no usage check and no confirmation.
        if (param.IsNewRecord())
        {
            PickListsTable.DeleteRow(param);
            CurrentItem = PickListsTable.Rows.FirstOrDefault();
            // The unsaved row is gone, so the view leaves add mode.
            IsAdding = false;
            return;
        }

        var dataType = param.PickListSet.ToUpper() switch
        {
            "CALL CATEGORIES" => DataTypesToVerify.CallCategories,
            "EQUSPECS" => DataTypesToVerify.Equspecs,
            "GARAGE LOCATIONS" => DataTypesToVerify.Garagelocations,
            "ORDINANCE DESCRS" => DataTypesToVerify.Ordinancedescrs,
            "TOWNSHIPS" => DataTypesToVerify.Townships,
            "WORK ORDER REASON" => DataTypesToVerify.WorkOrderReasons,
            _ => DataTypesToVerify.None
        };

        if (dataType != DataTypesToVerify.None)
        {
            // These sets are checked for use by PickListID, the others by the entry text. A true
            // result means the item is in use, and the delete is abandoned.
            if (dataType is DataTypesToVerify.CallCategories or
                DataTypesToVerify.Equspecs or DataTypesToVerify.Ordinancedescrs or DataTypesToVerify.Townships)
            {
                if (await DatabaseHelpers.CheckIfItemExists(param.PickListID.ToString(), dataType, WahooConnection, WpfWindow, this, false, true))
                    return;
            }
            else if (await DatabaseHelpers.CheckIfItemExists(param.PickListEntry, dataType, WahooConnection, WpfWindow, this, false, true))
                return;
        }

        if (await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.PullDownItems))
        {
            // The row is removed from the table first, then DeleteRecords writes that removal to
            // the database, and only after the user confirms.
            PickListsTable.DeleteRow(param);
            await PickListsTable.DeleteRecords();
            CurrentItem = PickListsTable.Rows.FirstOrDefault();
        }
    }

    /// <summary>   Handles a change of the selected pick list set. </summary>
    /// <param name="value">    The value. </param>
    partial void OnSelectedPickListSetChanged(string? value)
    {
        // While OnLoadedAsync sets the set name, this flag is false so the change does not start a
        // second load. The load there is awaited directly instead. Loads started here are not
        // awaited.
        if (_executeCommand)
            // ReSharper disable once AsyncVoidLambda
            _ = LoadPickListSetAsync(value);
    }

    /// <summary>   Loads pick list set asynchronous. </summary>
    /// <param name="param">    The parameter. </param>
    /// <returns>   An asynchronous result. </returns>
    private async Task LoadPickListSetAsync(string? param)
    {
        // Suppress change notifications while we load the rows.
        PickListsTable.Rows.SuppressChangeNotifications = true;
        // Quotes are doubled so the set name stays inside the SQL literal. For example, Men's
        // becomes Men''s.
        var pickListSet = param?.Replace("'", "''");
        await PickListsTable.PrepareWahooQueryAndReadResults(
            $"select * from PickLists where picklistset = '{pickListSet}'");
        // Freshly read rows are marked unmodified and not editing, and a null IsActive becomes
        // false. This way loading alone never counts as a pending change.
        foreach (var pickList in PickListsTable.Rows)
        {
            pickList.IsActive ??= false;
            pickList.IsEditing = false;
            pickList.WahooModified = WahooRecordStatus.Unmodified;
        }
        PickListsTable.Rows.SuppressChangeNotifications = false;
        // -1 means no row was requested. The id is cleared after one use, so later loads select
        // the first row. If the id is not found, CurrentItem becomes null.
        if (PassedDropDownId != -1)
        {
            CurrentItem = PickListsTable.Rows.FirstOrDefault(fd =>
                fd.PickListID == PassedDropDownId);
            PassedDropDownId = -1;
        }
        else
        {
            CurrentItem = PickListsTable.Rows.FirstOrDefault();
        }
    }

    /// <summary>   Local change item code. </summary>
    /// <param name="newCode">      The new code. </param>
    /// <param name="oldCode">      The old code. </param>
    /// <param name="isNewRecord">  True if is new record, false if not. </param>
    /// <param name="dataType">     Type of the data. </param>
    /// <param name="changeSelf">   (Optional) True to change self. </param>
    /// <returns>   True if it succeeds, false if it fails. </returns>
    private async Task<bool> LocalChangeItemCode(string? newCode, object? oldCode, bool isNewRecord,
        DataTypesToVerify dataType, bool changeSelf = true)
    {
        // A null original value means there is nothing to cascade, so the save goes ahead. An
        // empty new value is refused.
        if (oldCode is null) return true;
        if (string.IsNullOrEmpty(newCode)) return false;
        // The non-short-circuit | evaluates both sides, but the effect is the same as ||. An
        // unchanged value or a new record needs no cascade, so it counts as success.
        if (newCode.Equals(oldCode) | isNewRecord) return true;
        var fieldName = "code";
        var fieldCaption = "Code";
        switch (dataType)
        {
            case DataTypesToVerify.CallCategories:
            case DataTypesToVerify.Equspecs:
            case DataTypesToVerify.Ordinancedescrs:
            case DataTypesToVerify.Townships:
                fieldName = "id";
                fieldCaption = "Id";
                break;
            case DataTypesToVerify.Garagelocations:
            case DataTypesToVerify.WorkOrderReasons:
                fieldName = "value";
                fieldCaption = "Value";
                break;
        }
        var result = WpfMessageBox.Show(this.WpfWindow,
            $"Changing the {fieldName} will also update all of the references to this {fieldName} " +
            $"which could cause any pending transactions to use the old {fieldName}." + Environment.NewLine +
            "Are you sure you want to continue?",
            $"{fieldCaption} was modified",
            MessageBoxButton.YesNo, MessageBoxImage.Warning);
        if (result.Equals(MessageBoxResult.Yes))
        {
            ShowBusy("Changing the " + fieldName);
            // Single quotes are doubled so the values sit inside SQL string literals. For example,
            // O'Neil becomes O''Neil.
            var oldValue = oldCode.ToString()?.Replace("'", "''");
            var newValue = newCode.Replace("'", "''");
            // Only garage locations and work order reasons have a rename procedure. Any other set
            // yields no SQL and the change is reported as failed. When changeSelf is false, a
            // trailing 0 argument is passed to the procedure.
            var strSql = dataType switch
            {
                DataTypesToVerify.Garagelocations => !changeSelf ? 
                    $@"DECLARE @return_value int EXEC @return_value = [ChangeGarageLocation] '{oldValue}', '{newValue}',0 SELECT 'Return Value'=@return_value" :
                    $@"DECLARE @return_value int EXEC @return_value = [ChangeGarageLocation] '{oldValue}', '{newValue}' SELECT 'Return Value'=@return_value",
                DataTypesToVerify.WorkOrderReasons => !changeSelf ?
                    $@"DECLARE @return_value int EXEC @return_value = [ChangeWorkOrderReason] '{oldValue}', '{newValue}',0 SELECT 'Return Value'=@return_value" :
                    $@"DECLARE @return_value int EXEC @return_value = [ChangeWorkOrderReason] '{oldValue}', '{newValue}' SELECT 'Return Value'=@return_value",

                _ => string.Empty
            };
            if (string.IsNullOrEmpty(strSql))
                return false;
            // Success requires the procedure to return exactly 0. A null or any other value is
            // reported as failure and the save stops.
            var rtncode = await WahooConnection.ExecuteScalerAsync<int?>(strSql);
            if (rtncode != 0)
            {
                WpfMessageBox.Show(this.WpfWindow,
                    $"There was an issue with changing the {fieldName}.", 
                    "Code not modified",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy(false);
                return false;
            }
            HideBusy(false);
        }
        else return false;
        return true;
    }

    /// <summary>   On save changes. </summary>
    /// <returns>   An asynchronous result. </returns>
    private async Task LocalOnSaveChangesAsync()
    {
        try
        {
            // Users without edit rights leave here silently, before any validation message.
            if (!UserCanEdit)
                return;
            if (string.IsNullOrEmpty(CurrentItem?.PickListEntry))
            {
                WpfMessageBox.Show(this.WpfWindow,
                    "The value was not entered." + Environment.NewLine +
                    "Please make sure that the value is entered.", "Cannot save",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var dataType = CurrentItem.PickListSet.ToUpper() switch
            {
                "CALL CATEGORIES" => DataTypesToVerify.CallCategories,
                "EQUSPECS" => DataTypesToVerify.Equspecs,
                "GARAGE LOCATIONS" => DataTypesToVerify.Garagelocations,
                "ORDINANCE DESCRS" => DataTypesToVerify.Ordinancedescrs,
                "TOWNSHIPS" => DataTypesToVerify.Townships,
                "WORK ORDER REASON" => DataTypesToVerify.WorkOrderReasons,
                _ => DataTypesToVerify.None
            };
            // Sets outside this mapping skip the checks below and go on to UpdateAsync.
            // The uniqueness check runs only for new rows or when the entry differs from the value
            // originally loaded at WahooOrigdata[2]. This lets an unchanged row be saved without
            // matching itself.
            if (dataType != DataTypesToVerify.None && (CurrentItem.IsNewRecord() ||
                CurrentItem.PickListEntry.Equals(CurrentItem.WahooOrigdata?[2]) == false))
            {
                if (await DatabaseHelpers.CheckIfItemExists(CurrentItem.PickListEntry, dataType, WahooConnection, WpfWindow, this, true))
                {
                    WpfMessageBox.Show(this.WpfWindow,
                        "There is already an item with the same value." + Environment.NewLine +
                        "Please make sure that the value is unique.", "Duplicate value",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    // The duplicate check may have shown the busy indicator, so it is hidden
                    // before returning.
                    HideBusy(false);
                    return;
                }
            }
            // For sets referenced by id, a rename needs no cascade. Only value-referenced sets,
            // garage locations and work order reasons, reach the cascade below.
            var changeSelf = dataType is DataTypesToVerify.CallCategories
                or DataTypesToVerify.Equspecs or DataTypesToVerify.Ordinancedescrs or DataTypesToVerify.Townships
                or DataTypesToVerify.None;
            if (CurrentItem.WahooOrigdata?[2] is not null && CurrentItem.IsNewRecord() == false &&
                CurrentItem.PickListEntry.Equals(CurrentItem.WahooOrigdata[2]) == false &&
                changeSelf == false)
            {
                // The cascade prompt is shown only if the old value is actually in use. If the
                // user declines or the procedure fails, nothing is saved.
                if (await DatabaseHelpers.CheckIfItemExists(CurrentItem.WahooOrigdata[2]?.ToString() ?? string.Empty, dataType,
                    WahooConnection, WpfWindow, this))
                {
                    if (!await LocalChangeItemCode(CurrentItem.PickListEntry, CurrentItem.WahooOrigdata[2],
                            CurrentItem.IsNewRecord(), dataType))
                    {
                        return;
                    }
                }
            }
            // From here on, changing the selected set reloads its rows.
            _executeCommand = true;
            await PickListsTable.UpdateAsync();
            ScrollToCurrentItem();
            if (CurrentItem is not null) CurrentItem.IsEditing = false;
            IsAdding = false;
            _holdPreviousRecord = null;
            OnPropertyChanged(nameof(CanAddNewPickListItem));
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to save Pull Down Item.");
            WpfMessageBox.Show(this.WpfWindow,
                "Unable to save Pull Down Item.",
                "Save Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            // A failed save clears the busy indicator with true, unlike the normal paths, which
            // pass false.
            HideBusy(true);
        }
    }

    private void ScrollToCurrentItem()
    {
        // This assumes the view model's window is a PullDownItemsWindow, so the cast throws for
        // any other window.
        var dataGrid = ((PullDownItemsWindow)WpfWindow).pickListGrid;
        var scrollToHandle = dataGrid.ResolveToRowIndex(CurrentItem);
        // If the current item has no grid row, for example when it is null, the view falls back to
        // the first row. When the grid has no rows, the index stays negative and nothing scrolls.
        if (scrollToHandle < 0)
        {
            scrollToHandle = dataGrid.GetFirstRowIndex();
        }
        if (scrollToHandle >= 0)
        {
            dataGrid.ScrollInView(new RowColumnIndex(scrollToHandle, 0));
            dataGrid.SelectedIndex = scrollToHandle - 1;
        }
    }

    /// <summary>   Executes the loaded asynchronous operation. </summary>
    /// <param name="passed">   The passed. </param>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            WahooTableConfiguration(PickListsTable);
            RefreshUserSecurityRights(MenuId.PullDownItems);
            var passedPickListSet = passed as string;
            if (!string.IsNullOrEmpty(passedPickListSet) &&
                !string.Equals(SelectedPickListSet, passedPickListSet))
            {
                // Notifications are muted while the passed set is assigned, because the explicit
                // awaited load below replaces the one the setter would start. The list is then
                // narrowed to that single set.
                _executeCommand = false;
                SelectedPickListSet = passedPickListSet;
                await LoadPickListSetAsync(passedPickListSet);
                PickListConstantsList.Clear();
                PickListConstantsList.Add(passedPickListSet);
                _executeCommand = true;
            }
            // With no set passed in, the first set in the list is selected. That goes through the
            // change handler, which loads it once _executeCommand is true.
            if (string.IsNullOrEmpty(passedPickListSet))
            {
                _executeCommand = true;
                SelectedPickListSet = PickListConstantsList.FirstOrDefault();
            }
            ScrollToCurrentItem();
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "Unable to load Pull Down Items.");
            WpfMessageBox.Show(this.WpfWindow,
                "Unable to load Pull Down Items.",
                "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex: e);
            HideBusy(true);
        }
    }

    public override async Task<bool> OnClosingAsync()
    {
        var result = await base.OnClosingAsync();
        // The unsaved-record prompt appears only when the base class allows closing, and answering
        // No keeps the window open.
        if (result)
        {
            if (CurrentItem?.HasPendingChanges() ?? false)
            {
                if (WpfMessageBox.Show(WpfWindow, "There are unsaved changes on this record. Are you sure you want to close the window?",
                        "Unsaved Changes", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                    return false;
            }
        }
        return result;
    }
}
