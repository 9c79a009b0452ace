/*
 * Backs a WPF maintenance screen for devices and their product rows. Devices are held in a parent
 * table, and each device row carries its own child table of products. OnLoadedAsync configures the
 * parent table and calls OnRefreshAsync. That method reads all devices, then reads each device's
 * products, and adds an unsaved default product row when a device has none. OnSaveChangesAsync
 * validates the device, writes it, copies its DeviceID onto every product row, writes the products
 * and reloads the record. The activate and deactivate commands save the current item before
 * changing ProductActive, and _holdPreviousRecord links OnAddAsync to OnCancelAddAsync so a
 * cancelled add returns to the record shown before.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.Tools;

public partial class DevicesViewModel : CogMaintBaseViewModel<GALTEZADevices>
{
    /// <summary>
    /// Optional, and null when the parameterless constructor is used, so every log call goes
    /// through ?. and is skipped in that case.
    /// </summary>
    private readonly ILogger<DevicesViewModel>? _logger;
    /// <summary>
    /// Parent table of devices; each loaded row gets its own GaltezaDeviceProductTable, built in
    /// OnRefreshAsync, OnReloadRecordAsync or OnAddAsync.
    /// </summary>
    private readonly WahooTable<GALTEZADevices> _galtezaDeviceTable = new();
    /// <summary>
    /// Record that was current when OnAddAsync started; OnCancelAddAsync returns to it, and both a
    /// cancel and a successful save clear it.
    /// </summary>
    private GALTEZADevices? _holdPreviousRecord;

    public DevicesViewModel()
    {
    }

    public DevicesViewModel(ILogger<DevicesViewModel> logger) : this() =>
        _logger = logger;

    /// <summary>
    /// The RelayCommand attribute generates a bindable command property for this method, which
    /// takes the product row as its command parameter.
    /// </summary>
    [RelayCommand]
    private async Task ActivateDeviceProduct(GALTEZADeviceProduct param)
    {
        try
        {
            // The current device is saved first without a success message; when validation or the
            // write fails, nothing is activated. The save reloads the record and replaces its
            // product table, so the device and product are looked up again by ID below.
            if (await OnSaveChangesAsync(CurrentItem, showSuccessMessage: false, stayOnRecord: true))
            {
                // FirstOrDefault yields null when no loaded device has this DeviceID, and the
                // null-conditional check below then does nothing.
                var device = _galtezaDeviceTable.Rows.FirstOrDefault(dev => dev.DeviceID == param.DeviceID);

                if (device?.GaltezaDeviceProductTable != null)
                {
                    // Matches on ProductID within the device's freshly read product rows.
                    var deviceproduct = device.GaltezaDeviceProductTable.Rows.FirstOrDefault(fd => fd.ProductID == param.ProductID);
                    if (deviceproduct != null)
                    {
                        deviceproduct.ProductActive = true;
                        await device.GaltezaDeviceProductTable.UpdateAsync(deviceproduct);
                    }

                    // The row passed in is also marked active and written, even when no matching
                    // row was found above.
                    param.ProductActive = true;
                    await device.GaltezaDeviceProductTable.UpdateAsync(param);
                }
            }
        }
        catch (Exception ex)
        {
            // Logged and shown to the user; the exception is not rethrown, so the command
            // completes.
            _logger?.LogError(ex, "A problem occurred while activating device.");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "A problem occured wh activating device.", "Device Activation Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    [RelayCommand]
    private async Task DeactivateDeviceProduct(GALTEZADeviceProduct param)
    {
        try
        {
            // Unlike activation, this save passes true for showSuccessMessage, so the save
            // confirmation appears before the deactivation writes happen.
            if (await OnSaveChangesAsync(CurrentItem, true, true))
            {
                var device = _galtezaDeviceTable.Rows.FirstOrDefault(dev => dev.DeviceID == param.DeviceID);

                if (device?.GaltezaDeviceProductTable != null)
                {
                    var deviceproduct = device.GaltezaDeviceProductTable.Rows.FirstOrDefault(fd => fd.ProductID == param.ProductID);
                    // DeviceGuid and RegistrationDate are cleared on the matching row and written
                    // with it, before the row passed in is written below.
                    if (deviceproduct != null)
                    {
                        deviceproduct.ProductActive = false;
                        deviceproduct.DeviceGuid = null;
                        deviceproduct.RegistrationDate = null;
                        await device.GaltezaDeviceProductTable.UpdateAsync(deviceproduct);
                    }

                    // The row passed in is marked inactive and written after the matching row.
                    param.ProductActive = false;
                    await device.GaltezaDeviceProductTable.UpdateAsync(param);
                }
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "A problem occurred while deactivating a device.");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "A problem occurred while deactivating a device.", "Device Deactivation Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    /// <summary>
    /// A device counts as changed when the base check reports changes, or when any of its product
    /// rows has pending changes or is a new record.
    /// </summary>
    public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
    {
        if (base.CheckIfWahooRecordHasPendingChanges(record))
            return true;

        // Only devices with a product table are checked; a null table contributes no child
        // changes.
        if (record is GALTEZADevices device && device.GaltezaDeviceProductTable != null)
            return device.GaltezaDeviceProductTable.Rows.Any(deviceProduct => deviceProduct.HasPendingChanges() || deviceProduct.IsNewRecord());

        return false;
    }

    public override async Task OnAddAsync()
    {
        try
        {
            // State is set before the pending-changes check below, so it is already "New" if that
            // check stops the add.
            State = "New";

            // Saved before anything else so OnCancelAddAsync can return to this record.
            _holdPreviousRecord = CurrentItem;

            // The add stops here, before the grid enters update mode, when the previous record
            // still has pending changes.
            if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
                return;

            DataGridBeginUpdate();

            // NewRow creates the row inside the parent table; if the row is not flagged as new,
            // the method returns without a product table.
            CurrentItem = _galtezaDeviceTable.NewRow(createdFromNew: true);

            if (!CurrentItem.IsNewRecord())
                return;

            OnPropertyChanged(nameof(CanChangeCode));

            // A new device gets an empty child table with AutoRefresh on, prepared for queries
            // without reading rows, so the default product can be added locally.
            CurrentItem.GaltezaDeviceProductTable = new WahooTable<GALTEZADeviceProduct>() { AutoRefresh = true };
            WahooTableConfiguration(CurrentItem.GaltezaDeviceProductTable);
            WahooTableConfiguration(CurrentItem.GaltezaDeviceProductTable);
            await CurrentItem.GaltezaDeviceProductTable.PrepareWahooQueryOnly($"select * from pfadeviceproduct where ID=-1");

            // A default product row is added only when one of the two features is enabled; when
            // both are on, ProductName takes the timecard label.
            if (StaticData.SysGaltezaWorksEnabled || StaticData.SysBarcodePrinterEnabled)
            {
                var dp = CurrentItem.GaltezaDeviceProductTable.NewRow(createdFromNew: true);
                dp.ProductID = 1;
                dp.ProductActive = false;
                // A four-character code, so the default row passes the length check in
                // OnSaveChangesAsync.
                dp.DeviceCode = "0000";
                // At this point this is the new row's DeviceID; OnSaveChangesAsync copies the
                // device's DeviceID onto every product row again after writing the device.
                dp.DeviceID = CurrentItem.DeviceID;
                dp.ProductName = StaticData.SysGaltezaWorksEnabled ? "Timecard" : "Barcode Scanner";
                OnPropertyChanged(nameof(CanChangeCode));
            }

            IsAdding = true;
            CurrentItem.WahooModified = WahooRecordStatus.modified;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "An error occurred while trying to create a new Device.");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new Device. Please try again.", "Unable To Create New Device", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    public override async Task OnCancelAddAsync(GALTEZADevices? param)
    {
        // Nothing is undone when param is null or the user declines the confirmation.
        if (param == null || !await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", "WelraBex", MenuId.ToolsTimeCardClockMaint))
            return;

        if (param.GaltezaDeviceProductTable != null)
        {
            foreach (var galtezaDeviceProduct in param.GaltezaDeviceProductTable.Rows)
            {
                // Only product rows flagged as added are undone; rows that were loaded from the
                // database stay in the table.
                if (galtezaDeviceProduct.WahooModified.HasFlag(WahooRecordStatus.added))
                    param.GaltezaDeviceProductTable.UndoRow(galtezaDeviceProduct);
            }
        }

        // The device row itself is undone in the parent table after its added product rows.
        UndoTableChanges(_galtezaDeviceTable, param, true);

        // Pairs with the DataGridBeginUpdate call in OnAddAsync.
        DataGridEndUpdate();

        OnPropertyChanged(nameof(CanDeleteItem));
        // Returns to the record shown before the add, then clears the hold so a later cancel
        // cannot reuse it.
        await SetCurrentItem(_holdPreviousRecord);
        _holdPreviousRecord = null;
        await base.OnCancelAddAsync(param);
    }

    public override async Task OnDeleteAsync(GALTEZADevices? param)
    {
        if (param == null)
            return;

        try
        {
            // The busy indicator is hidden on each early exit below and again in finally.
            ShowBusy("Deleting Device.");

            if (!await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.ToolsTimeCardClockMaint))
            {
                HideBusy();
                return;
            }
            else if (param.IsNewRecord())
            {
                // A device that was never saved is only removed from the local table, with no
                // transaction; the view then moves to the first record.
                _galtezaDeviceTable.DeleteRow(param);

                await OnFirstAsync();
                // If the first record is itself new, the screen stays in add mode; with no current
                // item, it leaves add mode.
                IsAdding = CurrentItem?.IsNewRecord() ?? false;

                HideBusy();
                return;
            }
            else if (CheckIfWahooRecordHasPendingChanges(param))
            {
                // Devices with unsaved edits, including edits to product rows, are refused here.
                HideBusy();
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to delete, the Device you are deleting has been modified.", "Issue Deleting Device", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            else
            {
                ShowBusy("Verifying the Device is not being used");

                // A device with any active product row is refused, so its products must be
                // deactivated before the device can be deleted.
                if (param.GaltezaDeviceProductTable?.Rows.FirstOrDefault(fd => fd.ProductActive) != null)
                {
                    HideBusy();
                    CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to delete, the Device you are deleting is active.", "Issue Deleting Device", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            // The grid position is kept so the selection can be restored after a commit or a
            // rollback.
            var currentItemIndex = GetDataGridIndex;
            
            // sysVal is the value returned when the transaction begins; the product writes, device
            // write, commit and rollback below all pass it, so the child and parent deletes are
            // committed together.
            var sysVal = await WahooConnection.TransactionMaintAsync(0, SharedCode.TransactionActionEnum.transaction_begin);
            try
            {
                if (param.GaltezaDeviceProductTable != null)
                {
                    // Mark the child rows for delete
                    foreach (var deviceProduct in param.GaltezaDeviceProductTable.Rows)
                        param.GaltezaDeviceProductTable.DeleteRow(deviceProduct);

                    // Product rows are marked for delete first and written on WahooConnection
                    // inside the same transaction as the device delete.
                    param.GaltezaDeviceProductTable.PortalInterfaceCalls = WahooConnection;
                    await param.GaltezaDeviceProductTable.UpdateAsync(sysVal);
                }

                // Now try to perform the delete
                _galtezaDeviceTable.DeleteRow(param);

                // Change the SQL connection so the SQL will return the results
                var hold = _galtezaDeviceTable.PortalInterfaceCalls;
                // The parent table's connection is swapped for this write only; the previous value
                // is put back right after.
                _galtezaDeviceTable.PortalInterfaceCalls = WahooConnection;
                await _galtezaDeviceTable.UpdateAsync(sysVal);
                _galtezaDeviceTable.PortalInterfaceCalls = hold;

                // Commit happens only after both the product and device writes return.
                await WahooConnection.TransactionMaintAsync(sysVal, SharedCode.TransactionActionEnum.transaction_commit);

                SetDataGridIndex(currentItemIndex);

                // A successful delete returns the screen to search mode and leaves add mode.
                State = "Search";
                IsAdding = false;
            }
            catch (Exception)
            {
                // Don't need to undo child table work due to roll back
                await WahooConnection.TransactionMaintAsync(sysVal, SharedCode.TransactionActionEnum.transaction_rollback);

                // Refresh the table
                await OnRefreshAsync(false);

                // The grid position is restored after the reload, before the error is passed on.
                SetDataGridIndex(currentItemIndex);

                // Rethrown so the outer handler hides the busy indicator, logs the error and shows
                // the message.
                throw;
            }
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue deleting the selected Device.");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected device. Please try again.", "Issue Deleting Device", icon: MessageBoxImage.Error, ex: ex);
        }
        finally
        {
            HideBusy(true);
        }
    }

    public override async Task OnRefreshAsync(bool reload)
    {
        try
        {
            ShowBusy("Loading Devices");
            // The DeviceID is kept rather than the grid index, so the same device can be found
            // again after the reload; it is null when nothing is selected.
            var currentItemIndex = CurrentItem?.DeviceID;

            // The refresh is abandoned when the current record has pending changes; finally still
            // hides the busy indicator.
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                return;
            await base.OnRefreshAsync(reload);

            // The grid is bound to the table's Rows before they are read again.
            GridItemsSource = _galtezaDeviceTable.Rows;

            DataGridBeginUpdate();
            await _galtezaDeviceTable.PrepareWahooQueryAndReadResults($"select * from GALTEZADevices");

            foreach (var dev in _galtezaDeviceTable.Rows)
            {
                // Each device gets a new, empty product table before its products are read.
                dev.GaltezaDeviceProductTable = [];
                WahooTableConfiguration(dev.GaltezaDeviceProductTable);
                // Products are read with one query per device, so 10 devices cost 11 reads: one
                // for devices and ten for products.
                await dev.GaltezaDeviceProductTable.PrepareWahooQueryAndReadResults($"select * from GALTEZADeviceProduct where DeviceID = {dev.DeviceID}");

                // A device with no stored products gets an unsaved default row with the same
                // values OnAddAsync uses. Here it is added whether or not either feature is
                // enabled.
                if (dev.GaltezaDeviceProductTable.Rows.Count == 0)
                {
                    var dp = dev.GaltezaDeviceProductTable.NewRow(createdFromNew: true);
                    dp.ProductID = 1;
                    dp.ProductActive = false;
                    dp.DeviceCode = "0000";
                    dp.DeviceID = dev.DeviceID;
                    dp.ProductName = StaticData.SysGaltezaWorksEnabled ? "Timecard" : "Barcode Scanner";
                }

                // Every product name is overwritten with the label of the enabled feature; when
                // neither feature is on, the names as read or defaulted stay.
                foreach (var deviceproduct in dev.GaltezaDeviceProductTable.Rows)
                {
                    if (StaticData.SysGaltezaWorksEnabled)
                        deviceproduct.ProductName = "Timecard";
                    else if (StaticData.SysBarcodePrinterEnabled)
                        deviceproduct.ProductName = "Barcode Scanner";
                }
            }
            DataGridEndUpdate();

            // Reselects by DeviceID; FirstOrDefault gives null when nothing was selected or the
            // device is gone.
            await SetCurrentItem(_galtezaDeviceTable.Rows.FirstOrDefault(fd => fd.DeviceID == currentItemIndex));
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with loading the Devices.");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue with loading the Devices. Please try again.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            // A failed load closes the window after marking loading as completed.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
        finally
        {
            HideBusy(true);
        }
    }

    public override async Task OnReloadRecordAsync(GALTEZADevices item)
    {
        // A null item or a new record has nothing in the database to reload.
        if (item == null || item.IsNewRecord())
            return;

        try
        {
            await _galtezaDeviceTable.RefreshRow(item, $"select * from GALTEZADevices");

            if (item.GaltezaDeviceProductTable != null)
            {
                await item.GaltezaDeviceProductTable.RefreshTable($"select * from pfadeviceproduct where DeviceID={item.DeviceID}");
            }
            // The product rows are rebuilt from a new table, with the same default-row and naming
            // rules as OnRefreshAsync.
            item.GaltezaDeviceProductTable = [];
            WahooTableConfiguration(item.GaltezaDeviceProductTable);
            await item.GaltezaDeviceProductTable.PrepareWahooQueryAndReadResults($"select * from GALTEZADeviceProduct where DeviceID = {item.DeviceID}");

            if (item.GaltezaDeviceProductTable.Rows.Count == 0)
            {
                var dp = item.GaltezaDeviceProductTable.NewRow(createdFromNew: true);
                dp.ProductID = 1;
                dp.ProductActive = false;
                dp.DeviceCode = "0000";
                dp.DeviceID = item.DeviceID;
                dp.ProductName = StaticData.SysGaltezaWorksEnabled ? "Timecard" : "Barcode Scanner";
            }

            foreach (var deviceproduct in item.GaltezaDeviceProductTable.Rows)
            {
                if (StaticData.SysGaltezaWorksEnabled)
                    deviceproduct.ProductName = "Timecard";
                else if (StaticData.SysBarcodePrinterEnabled)
                    deviceproduct.ProductName = "Barcode Scanner";
            }

            // After the rebuild, the device is marked as matching the database before the base
            // reload runs.
            item.WahooModified = WahooRecordStatus.exists;
            await base.OnReloadRecordAsync(item);
        }
        catch (WahooReadIndexNotFoundException)
        {
            // When the device can no longer be read, its product records are deleted and the
            // device is dropped from the local table.
            if (item.GaltezaDeviceProductTable != null)
                await item.GaltezaDeviceProductTable.DeleteRecords();

            _galtezaDeviceTable.Rows.Remove(item);
            //Do not display a message as the RefreshAsync should've been called
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue reloading the Device record.");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue reloading the Device record.", "Reload Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    public override async Task<bool> OnSaveChangesAsync(GALTEZADevices? param, bool showSuccessMessage, bool stayOnRecord)
    {
        try
        {
            ShowBusy("Saving changes to Device.");

            // A null param also fails this check, so param is non-null from here on.
            if (string.IsNullOrEmpty(param?.DeviceName))
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"The Device name was not entered.{Environment.NewLine}Please make sure that the Device name is entered.", "Cannot save", icon: MessageBoxImage.Warning);
                HideBusy();
                return false;
            }

            if (param.GaltezaDeviceProductTable != null)
            {
                foreach (var deviceProduct in param.GaltezaDeviceProductTable.Rows)
                {
                    // Every product code must be exactly four characters: "" gives the required
                    // message, "12" or "12345" gives the length message, and nothing is written.
                    if (deviceProduct.DeviceCode.Length != 4)
                    {
                        var message = deviceProduct.DeviceCode.Length == 0 ? "Access code is required." : "Access code must be 4 characters long.";
                        CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, message, "Save Error", icon: MessageBoxImage.Error);
                        HideBusy();
                        return false;
                    }
                }
            }

            // A name that fails Validators.IsValidCode stops the save before any write.
            if (!Validators.IsValidCode(param.DeviceName))
            {
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"The Device name contains an invalid character.{Environment.NewLine}Please make sure that the Device name does not contain either an apostrophe (') or a double quote (\").", "Cannot save", icon: MessageBoxImage.Warning);
                HideBusy();
                return false;
            }

            DataGridBeginUpdate();

            //Update the record within the table
            await _galtezaDeviceTable.UpdateAsync(param);

            // The device row is written before its products, and each product row then takes
            // param.DeviceID as it stands after that write, before the product table is written.
            if (param.GaltezaDeviceProductTable != null)
            {
                foreach (var product in param.GaltezaDeviceProductTable.Rows)
                {
                    product.DeviceID = param.DeviceID;
                }

                await param.GaltezaDeviceProductTable.UpdateAsync();
            }

            if (showSuccessMessage)
            {
                await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this Device have been saved successfully.", "Changes saved successfully", MenuId.ToolsTimeCardClockMaint);
            }

            // Leaving add mode and clearing the held record means a later cancel has no earlier
            // record to return to.
            IsAdding = false;
            _holdPreviousRecord = null;

            // Rereads the device and rebuilds its product table; callers such as the activate and
            // deactivate commands depend on that rebuilt table.
            await OnReloadRecordAsync(param);
            DataGridEndUpdate();
            DataGridEndUpdate();

            if (stayOnRecord)
            {
                // Reselects the saved device only when the caller asks to stay on it.
                await SetCurrentItem(param);
            }

            HideBusy();
            return true;
        }
        catch (Exception ex)
        {
            // Any failure hides the busy indicator, shows the error and returns false, so callers
            // such as the activate command skip their writes.
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue with saving the changes made to the Device.");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue with saving the changes made to the Device.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            return false;
        }
    }

    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            // Runs in order: base load, then the user's rights for the menu, then configuration of
            // the parent table before the first refresh reads from it.
            await base.OnLoadedAsync(passed);

            RefreshUserSecurityRights(MenuId.ToolsTimeCardClockMaint);

            WahooTableConfiguration(_galtezaDeviceTable);

            State = "Search";
            await OnRefreshAsync(false);

            SearchWindowOnTop();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Device Manager.");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to load Device Manager.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }
}
