/*
 * Maintains the payroll Departments table in a maintenance window. It loads every department row
 * plus a PrFile employee lookup list, and handles add, cancel, delete, reload and save for the
 * selected row. OnLoadedAsync configures both tables and then calls OnRefreshAsync, which fills
 * the rows the other operations work on. Adding keeps the previously selected row in
 * _holdPreviousRecord so that cancelling can return to it. Deletes run in a database transaction.
 * A save that renumbers an existing department updates PrFile and PayrollInfo references in the
 * same transaction as the department row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;
using CogUiFramework.CogUiBase.WpfMessageBox;

namespace WelraBex.Modules.Payroll
{
    /// <summary>
    /// Ties the shared maintenance base to Departments rows. CurrentItem, State, IsAdding and the
    /// busy and grid helpers used below are inherited from that base.
    /// </summary>
    public class DepartmentsViewModel : CogMaintBaseViewModel<Departments>
    {
        /// <summary>
        /// Holds the department rows read by OnRefreshAsync. It also becomes the grid's items
        /// source, so rows deleted or removed here leave the grid too.
        /// </summary>
        private readonly WahooTable<Departments> _departmentsTable = [];
        /// <summary>
        /// The row that was selected before OnAddAsync created a new one. OnCancelAddAsync restores
        /// it, and a successful save clears it.
        /// </summary>
        private Departments? _holdPreviousRecord;
        /// <summary>
        /// Stays null when the parameterless constructor is used, which is why every log call goes
        /// through ?.
        /// </summary>
        private readonly ILogger<DepartmentsViewModel>? _logger;

        /// <summary>
        /// Chains to the parameterless constructor so its setup runs before the logger is stored.
        /// </summary>
        public DepartmentsViewModel(ILogger<DepartmentsViewModel> logger) : this()
        {
            _logger = logger;
        }

        public DepartmentsViewModel()
        {
        }

        /// <summary>
        /// Employee lookup rows of type 'Z', ordered by EmpNbr, with a blank entry added;
        /// OnRefreshAsync fills it.
        /// </summary>
        public WahooTable<PrFile> PrFileTable { get; set; } = [];

        /// <returns>
        /// true if record is valid, else false.
        /// </returns>
        private bool ValidateRecord(Departments? param)
        {
            // A DeptNbr of -1 fails. A null record yields null, which differs from -1, so it
            // passes here; OnSaveChangesAsync checks for null separately.
            return param?.DeptNbr != -1;
        }

        public override async Task OnAddAsync()
        {
            try
            {
                // State is set before the pending-changes check, so it is already New if that
                // check stops the add.
                State = "New";

                _holdPreviousRecord = CurrentItem;

                // A true result means the current row's pending changes block the add. The grid
                // update has not begun yet, so nothing needs undoing.
                if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
                {
                    return;
                }

                // Begins a grid update that OnCancelAddAsync or OnSaveChangesAsync ends later.
                DataGridBeginUpdate();

                // Replaces the selection with a fresh row from the departments table. If the
                // result is not a new record, the add stops here.
                CurrentItem = _departmentsTable.NewRow(true);
                if (!(CurrentItem?.IsNewRecord() ?? false))
                {
                    return;
                }

                // Tells bindings to re-read CanChangeCode now that a new row is selected.
                OnPropertyChanged(nameof(CanChangeCode));

                IsAdding = true;

                // Marks the row for INSERT so that a later UpdateAsync writes it as a new record.
                CurrentItem!.WahooModified = WahooRecordStatus.INSERT;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "An error occurred while trying to create a new Department");

                _ = WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new Department. Please try again.", "Unable To Create New Department",
                            MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }

        public override async Task OnCancelAddAsync(Departments param)
        {
            try
            {
                // Confirmation is asked only when there is a row to discard. A null param goes
                // straight to undoing.
                if (param is not null)
                {
                    if (!await GaltezaBaseViewModel.ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", "WelraBex", MenuId.Departments))
                    {
                        return;
                    }
                }

                // Discards the new row's changes in the table before the grid update begun in
                // OnAddAsync is ended.
                UndoTableChanges(_departmentsTable, param!, true);

                DataGridEndUpdate();

                // Returns the selection to the row held when the add began, then clears the hold
                // so a later cancel cannot reuse it.
                await SetCurrentItem(_holdPreviousRecord);
                _holdPreviousRecord = null;
                await base.OnCancelAddAsync(param!);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with canceling the new Department.");
                _ = WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new Department.", "Cancel Error",
                            MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }

        public override async Task OnDeleteAsync(Departments? param)
        {
            // With no row selected there is nothing to delete; this return happens outside the
            // try, so busy is never shown.
            if (param is null)
            {
                return;
            }

            try
            {
                ShowBusy("Deleting Department");

                if (!await GaltezaBaseViewModel.ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.Departments))
                {
                    HideBusy(false);
                    return;
                }

                // A new row exists only locally, so removing it from the table is enough.
                // Selection moves to the first row, and IsAdding then follows whether that row is
                // itself new.
                if (param.IsNewRecord())
                {
                    // The record was never saved to the database, clear our local values.
                    _departmentsTable.DeleteRow(param);
                    await OnFirstAsync();

                    IsAdding = CurrentItem?.IsNewRecord() ?? false;
                    HideBusy(false);
                    return;
                }
                else
                {
                    // A saved row that has unsaved edits is refused for deletion, and a message
                    // explains why.
                    if (CheckIfWahooRecordHasPendingChanges(param))
                    {
                        HideBusy(false);
                        _ = WpfMessageBox.Show(WpfWindow, "Unable to delete, the Department you are deleting has been modified.", "Issue Deleting Department",
                                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, null);
                        return;
                    }

                    ShowBusy("Verifying the Department is not being used");
                    // When another record still uses this department number, the delete stops
                    // here.
                    if (await CheckIfItemExistsAsync(param.DeptNbr.ToString(), DataTypesToVerify.Department, WahooConnection, WpfWindow, false, true))
                    {
                        HideBusy(true);
                        return;
                    }
                    HideBusy(false);

                    // If we get here, then we can delete it.
                    int? holdIndex = GetDataGridIndex;
                    // Passing 0 starts a new transaction. The returned id is used by the update,
                    // commit and rollback calls below.
                    int transId = await WahooConnection.TransactionMaintAsync(0, SharedCode.TransactionActionEnum.Start);

                    try
                    {
                        _departmentsTable.DeleteRow(param);

                        // The table is pointed at WahooConnection only for this update, so the
                        // update runs on the connection that started the transaction; the old
                        // connection is then put back.
                        var oldConn = _departmentsTable.PortalInterfaceCalls;
                        _departmentsTable.PortalInterfaceCalls = WahooConnection;
                        await _departmentsTable.UpdateAsync(transId);
                        _departmentsTable.PortalInterfaceCalls = oldConn;

                        await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Commit);
                        SetDataGridIndex(holdIndex);
                        State = "Search";
                        IsAdding = false;
                    }
                    catch
                    {
                        // The row was already removed locally, so on failure the transaction is
                        // rolled back and the table is reread from the database. The exception is
                        // then rethrown to the outer handler for logging and a message.
                        await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.RolledBack);
                        await OnRefreshAsync(false);
                        SetDataGridIndex(holdIndex);
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue deleting the current Department.");
                _ = WpfMessageBox.Show(WpfWindow, "There was an issue deleting the current Department. Please try again.", "Deletion Error",
                            MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                return;
            }
            finally
            {
                // Runs after every path inside the try, including the early returns that already
                // hid busy.
                HideBusy(true);
            }
        }

        public override async Task OnRefreshAsync(bool reload)
        {
            try
            {
                ShowBusy("Loading Departments");

                // A true result for the current row's pending changes cancels the refresh before
                // anything is reread.
                if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                {
                    HideBusy(false);
                    return;
                }

                // Kept so the same department can be reselected after the reread. If 12 was
                // selected, the reread row with DeptNbr 12 becomes current; if none matches,
                // FirstOrDefault gives null and nothing is selected.
                short? currentItemDeptNbr = CurrentItem?.DeptNbr;

                await base.OnRefreshAsync(reload);

                DataGridBeginUpdate();
                await SetCurrentItem(null);

                // Change notifications are off during the bulk read, so bound views are not
                // updated row by row.
                _departmentsTable.Rows.SuppressChangeNotifications = true;
                await _departmentsTable.PrepareWahooQueryAndReadResults("select * from Departments");
                _departmentsTable.Rows.SuppressChangeNotifications = false;

                PrFileTable.Rows.SuppressChangeNotifications = true;
                await PrFileTable.PrepareWahooQueryAndReadResults("select EmpNbr, FirstName, LastName from PrFile where Type='Z' ORDER BY EmpNbr");
                // Adds a blank entry, then sets the EmpNbr of whichever row is first to an empty
                // string.
                AddBlankItemToCollection(PrFileTable.Rows);
                if (PrFileTable.Rows.Count > 0)
                {
                    PrFileTable.Rows[0].EmpNbr = string.Empty;
                }
                PrFileTable.Rows.SuppressChangeNotifications = false;

                DataGridEndUpdate();
                // The grid source is assigned only after the reread rows are in place.
                GridItemsSource = _departmentsTable.Rows;
                await SetCurrentItem(_departmentsTable.Rows.FirstOrDefault(fd => fd.DeptNbr == currentItemDeptNbr));
                HideBusy(false);
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue with loading the Payroll Departments table.");
                _ = WpfMessageBox.Show(WpfWindow, "There was an issue with loading the Payroll Departments table. Please try again.", "Load Error",
                            MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }

        public override async Task OnReloadRecordAsync(Departments item)
        {
            // Null rows and unsaved new rows have nothing in the database to reread.
            if (item is null)
            {
                return;
            }

            if (item.IsNewRecord())
            {
                return;
            }

            try
            {
                // Rereads this row's values from the database in place.
                await _departmentsTable.RefreshRow(item, "select * from Departments");
                await base.OnReloadRecordAsync(item);
            }
            catch (WahooReadIndexNotFoundException)
            {
                // When no matching database row is found, the local copy is dropped from the table
                // and from the grid bound to it.
                _departmentsTable.Rows.Remove(item);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue reloading the Department record.");
                _ = WpfMessageBox.Show(WpfWindow, "There was an issue reloading the Department record.", "Reload Error",
                            MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }

        public override async Task<bool> OnSaveChangesAsync(Departments param, bool showSuccessMessage, bool stayOnRecord)
        {
            // Set while the renumbering of the references waits for the department's own update.
            int transId = 0;
            try
            {
                ShowBusy("Saving changes to Department");

                // A DeptNbr of -1 or a null row is rejected before any database work.
                if (!ValidateRecord(param) || param is null)
                {
                    HideBusy(false);
                    _ = WpfMessageBox.Show(WpfWindow, "The Department number was not entered.\r\nPlease make sure that the Department number is entered.", "Cannot save",
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                // The shared validator checks the text form of the number.
                if (!Validators.IsValidCode(param.DeptNbr.ToString()))
                {
                    _ = WpfMessageBox.Show(WpfWindow, "The Department number contains an invalid character.\r\nPlease make sure that the Department number does not contain either an apostrophe (') or a double quote (\").", "Cannot save",
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    HideBusy(false);
                    return false;
                }

                // A null or empty name blocks the save.
                if (string.IsNullOrEmpty(param.Name))
                {
                    HideBusy(false);
                    _ = WpfMessageBox.Show(WpfWindow, "The Department name was not entered.\r\nPlease make sure that the Department name is entered.", "Cannot save",
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                // The duplicate check and the renumbering run only when DeptNbr differs from the
                // column's original value.
                object? origCode = _departmentsTable.GetColumnOriginalValue(param, "DeptNbr");
                if (!param.DeptNbr.Equals(origCode))
                {
                    var dupKey = true;
                    // Loaded rows are searched first, excluding this row by DepartmentsId. The
                    // database is queried only when no loaded row matches, and dupKey stays true
                    // unless that query also returns nothing.
                    var found = _departmentsTable.Rows.FirstOrDefault(fd => fd.DeptNbr.Equals(param.DeptNbr) && fd.DepartmentsId != param.DepartmentsId);
                    if (found is null)
                    {
                        object? result = await _departmentsTable.PortalInterfaceCalls!.ExecuteScalerAsync($"select DeptNbr from Departments where DeptNbr={param.DeptNbr}");
                        if (result is null)
                        {
                            dupKey = false;
                        }
                    }

                    if (dupKey)
                    {
                        _ = WpfMessageBox.Show(WpfWindow, "There is already a Department with the number " + param.DeptNbr.ToString() + ".\r\nPlease make sure that the Department number is unique.", "Duplicate Department Number",
                                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        HideBusy(false);
                        return false;
                    }

                    if (!param.IsNewRecord())
                    {
                        // Renumbering an existing department asks for confirmation. Answering No
                        // ends the save with nothing written.
                        if (WpfMessageBox.Show(WpfWindow, "Changing the Department Number will also update all of the references to this Department Number which could cause any pending transactions to use the old Department Number.\r\nAre you sure you want to continue?", "Department Number was modified",
                                   MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                        {
                            // Update other related tables, under the transaction the department's
                            // own update below joins.
                            transId = await WahooConnection.TransactionMaintAsync(0, SharedCode.TransactionActionEnum.Start);
                            // PrFile compares DeptNbr as a number, while PayrollInfo compares it
                            // as quoted text. For example, renumbering 5 to 7 runs "where
                            // DeptNbr=5" on PrFile and "where DeptNbr='5'" on PayrollInfo.
                            string cmd = "Update PrFile set DeptNbr=" + param.DeptNbr.ToString() + " where DeptNbr=" + origCode;
                            _ = await PrFileTable.PortalInterfaceCalls!.ExecuteScalerAsync(cmd, transId);
                            cmd = "Update PayrollInfo set DeptNbr='" + param.DeptNbr.ToString() + "' where DeptNbr='" + origCode?.ToString() + "'";
                            _ = await PrFileTable.PortalInterfaceCalls!.ExecuteScalerAsync(cmd, transId);
                        }
                        else
                        {
                            HideBusy(false);
                            return false;
                        }
                    }
                }

                DataGridBeginUpdate();

                // transId is 0 unless renumbering started a transaction. In that case the
                // department update joins it, and the commit below covers all three tables.
                await _departmentsTable.UpdateAsync(param, transId);
                if (transId != 0)
                {
                    await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Commit);
                    // Reset to 0 after the commit so the catch block does not roll back a
                    // transaction that was already committed.
                    transId = 0;
                }

                if (showSuccessMessage)
                {
                    await GaltezaBaseViewModel.ShowSaveConfirmationAsync(WpfWindow, "The changes made to this Department have been saved successfully.", "Changes saved successfully", MenuId.Departments);
                    HideBusy(false);
                }

                IsAdding = false;
                // The save ends the add, so there is no held row left to restore.
                _holdPreviousRecord = null;

                // Rereads the saved row from the database to pick up the stored values.
                await OnReloadRecordAsync(param);

                DataGridEndUpdate();
                DataGridEndUpdate();

                // The saved row is reselected only when stayOnRecord is set.
                if (stayOnRecord)
                {
                    await SetCurrentItem(param);
                }

                HideBusy(false);

                return true;
            }
            catch (Exception ex)
            {
                // Rolls back only a renumbering transaction that has not been committed.
                if (transId != 0)
                {
                    await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.RolledBack);
                }
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue saving the current Department.");
                _ = WpfMessageBox.Show(WpfWindow, "There was an issue saving the current Department. Please try again.", "Save Error",
                            MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                return false;
            }
        }

        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                await base.OnLoadedAsync(false);
                RefreshUserSecurityRights(MenuId.Departments);
                // Both tables are configured before OnRefreshAsync reads into them.
                WahooTableConfiguration(_departmentsTable);
                WahooTableConfiguration(PrFileTable);
                State = "Search";
                await OnRefreshAsync(false);
                SearchWindowOnTop();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Unable to load Departments.");
                _ = WpfMessageBox.Show(WpfWindow, "Unable to load Departments.", "Load Error",
                            MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }
    }
}
