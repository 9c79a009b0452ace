/*
 * Maintains TLMBgt budget items keyed by Activity in a WPF window, working through one WahooTable
 * whose Rows collection is bound to the grid. OnLoadedAsync configures that table and binds it,
 * then OnRefreshAsync reads every row from TLMBgt. OnAddAsync creates an unsaved row and remembers
 * the prior selection, so OnCancelAddAsync can restore it; a successful save clears it. Saving
 * checks that Activity is present, valid and unique, both in memory and in the database, before
 * writing. Deleting an unsaved row only removes it locally, while a stored row is deleted inside a
 * database transaction.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger
{
    public class StateTrunklineBudgetItemsViewModel : CogMaintBaseViewModel<TLMBgt>
    {
        /// <summary>
        /// Selection captured by OnAddAsync; OnCancelAddAsync restores it, and both cancel and a
        /// successful save set it back to null.
        /// </summary>
        private TLMBgt _holdPreviousRecord;
        /// <summary>
        /// Stays null when the parameterless constructor is used, which is why every log call goes
        /// through _logger?.
        /// </summary>
        private readonly ILogger<StateTrunklineBudgetItemsViewModel> _logger;
        private readonly WahooTable<TLMBgt> _trunklineBudgetTable = new();
        public StateTrunklineBudgetItemsViewModel() : base()
        {
        }

        /// <summary>
        /// Chains to this() so base construction runs before the logger is stored.
        /// </summary>
        public StateTrunklineBudgetItemsViewModel(ILogger<StateTrunklineBudgetItemsViewModel> logger) : this()
        {
            _logger = logger;
        }

        /// <summary>
        /// The only rule is a non-empty Activity; a null record also fails, because param?.Activity
        /// yields null.
        /// </summary>
        private static bool ValidateRecord(TLMBgt param)
        {
            if (string.IsNullOrEmpty(param?.Activity))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// If the pending-changes check reports true, no row is created and the method returns
        /// after State has already been set to "New".
        /// </summary>
        public override async Task OnAddAsync()
        {
            try
            {
                State = "New";
                _holdPreviousRecord = CurrentItem;
                if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
                {
                    return;
                }
                // Begins a grid update that OnCancelAddAsync ends with DataGridEndUpdate.
                DataGridBeginUpdate();
                CurrentItem = _trunklineBudgetTable.NewRow(true);
                // If the new row lacks the New flag, IsAdding is left unchanged and the flag is
                // not forced onto it.
                if (!CurrentItem.WahooModified.HasFlag(WahooRecordStatus.New))
                {
                    return;
                }
                IsAdding = true;
                // Assigns exactly New, replacing any other status flags NewRow set on the row.
                CurrentItem.WahooModified = WahooRecordStatus.New;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "An error occurred while trying to create a new State Trunkline Budget Item.");
                _ = WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new State Trunkline Budget Item.", "Unable To Create New State Trunkline Budget Item", MessageBoxButton.OK, MessageBoxImage.Hand, ex: ex);
            }
        }

        /// <summary>
        /// Nothing happens unless a record is given and the user confirms; the new row is then
        /// undone, the grid update begun in OnAddAsync is ended, and the earlier selection is
        /// restored.
        /// </summary>
        public override async Task OnCancelAddAsync(TLMBgt param)
        {
            if (param == null || !await ShowCancelConfirmationAsync(WpfWindow, message: $"Are you sure you want to cancel?", title: "WelraBex", menuId: MenuId.StateTrunklineBudgetItem))
            {
                return;
            }
            try
            {
                UndoTableChanges(_trunklineBudgetTable, param, true);
                DataGridEndUpdate();
                await SetCurrentItem(_holdPreviousRecord);
                _holdPreviousRecord = null;
                await base.OnCancelAddAsync(param);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with canceling the new State Trunkline Budget Item.");
                _ = WpfMessageBox.Show(WpfWindow, message: $"There was an issue with canceling the State Trunkline Budget Item.", caption: "Cancel Error", button: MessageBoxButton.OK, icon: MessageBoxImage.Hand, defaultResult: MessageBoxResult.OK, ex: ex);
            }
        }

        public override async Task OnDeleteAsync(TLMBgt param)
        {
            if (param == null)
            {
                return;
            }
            ShowBusy($"Deleting State Trunkline Budget Item.");
            if (!await ShowDeleteConfirmationAsync(WpfWindow, message: $"Are you sure you want to delete the selected item?", title: "WelraBex", menuId: MenuId.StateTrunklineBudgetItem))
            {
                HideBusy(false);
                return;
            }
            // A row that was never saved exists only in the table, so it is removed locally
            // without a transaction and the first record is selected; IsAdding is recomputed
            // because that record may also be unsaved.
            if (param.WahooModified.HasFlag(WahooRecordStatus.New))
            {
                _trunklineBudgetTable.DeleteRow(param);
                await OnFirstAsync();
                IsAdding = CurrentItem?.WahooModified.HasFlag(WahooRecordStatus.New) == true;
                HideBusy(false);
                return;
            }
            // A stored row with unsaved edits is not deleted; the user is told why.
            if (CheckIfWahooRecordHasPendingChanges(param))
            {
                HideBusy(false);
                _ = WpfMessageBox.Show(WpfWindow, message: $"Unable to delete, the State Trunkline Budget Item you are deleting has been modified.", caption: "Issue Deleting State Trunkline Budget Item.", button: MessageBoxButton.OK, icon: MessageBoxImage.Hand, defaultResult: MessageBoxResult.OK, ex: null);
                return;
            }
            // Grid position is kept so the selection stays in place after deletion, or after a
            // reload on failure.
            int? holdIndex = GetDataGridIndex;
            int transId = await WahooConnection.TransactionMaintAsync(0, SharedCode.TransactionActionEnum.BeginTransaction);
            try
            {
                _trunklineBudgetTable.DeleteRow(param);
                // The table's connection is swapped for WahooConnection so UpdateAsync runs on the
                // connection that owns transId, then swapped back.
                var oldConn = _trunklineBudgetTable.PortalInterfaceCalls;
                _trunklineBudgetTable.PortalInterfaceCalls = WahooConnection;
                await _trunklineBudgetTable.UpdateAsync(transId);
                _trunklineBudgetTable.PortalInterfaceCalls = oldConn;
                _ = await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.CommitTransaction);
                SetDataGridIndex(holdIndex);
                State = "Search";
                IsAdding = false;
            }
            catch (Exception ex)
            {
                // DeleteRow has already removed the row locally, so after rollback a full refresh
                // brings the grid back in line with the database.
                _ = await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.RollbackTransaction);
                await OnRefreshAsync(false);
                SetDataGridIndex(holdIndex);
                _logger?.LogError(ex, "There was an issue deleting the selected State Trunkline Budget Item.");
                _ = WpfMessageBox.Show(WpfWindow, message: $"There was an issue deleting the selected State Trunkline Budget Item. Please try again.", caption: "Issue Deleting State Trunkline Budget Item.", button: MessageBoxButton.OK, icon: MessageBoxImage.Hand, defaultResult: MessageBoxResult.OK, ex: ex);
            }
            finally
            {
                HideBusy(false);
            }
            HideBusy(false);
        }

        public override async Task OnRefreshAsync(bool reload)
        {
            try
            {
                ShowBusy("Loading Data");
                // The Activity is kept so the same item can be reselected after the reload; if no
                // row matches, FirstOrDefault yields null and nothing is selected.
                string currentItemActivity = CurrentItem?.Activity;
                // Returning here still runs the finally block, so the busy indicator is hidden.
                if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                {
                    return;
                }

                await base.OnRefreshAsync(reload);
                await _trunklineBudgetTable.PrepareWahooQueryAndReadResults($@"select * from TLMBgt", 0);
                await SetCurrentItem(_trunklineBudgetTable.Rows.FirstOrDefault(fd => fd.Activity == currentItemActivity));
                // Notifies bindings of CanDeleteItem once the selection has been set again.
                OnPropertyChanged("CanDeleteItem");
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue with loading State Trunkline Budget Items.");
                _ = WpfMessageBox.Show(WpfWindow, message: $"There was an issue with loading State Trunkline Budget Items. Please try again.", caption: "Load Error", button: MessageBoxButton.OK, icon: MessageBoxImage.Hand, defaultResult: MessageBoxResult.OK, ex: ex);
                // Set before Close when loading fails, so the window is closed rather than left
                // empty.
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
            finally
            {
                HideBusy(true);
            }
        }

        public override async Task OnReloadRecordAsync(TLMBgt param)
        {
            if (param == null)
            {
                return;
            }
            // An unsaved row has no database copy to read back, so it is skipped.
            if (param.WahooModified.HasFlag(WahooRecordStatus.New))
            {
                return;
            }
            try
            {
                await _trunklineBudgetTable.RefreshRow(param, "select * from TLMBgt");
            }
            catch (WahooReadIndexNotFoundException)
            {
                // The row could no longer be read by its index, so it is dropped from the grid's
                // collection.
                _ = _trunklineBudgetTable.Rows.Remove(param);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue reloading the State Trunkline Budget Item record.");
                _ = WpfMessageBox.Show(WpfWindow, message: $"There was an issue reloading the State Trunkline Budget Item record.", caption: "Reload Error", button: MessageBoxButton.OK, icon: MessageBoxImage.Hand, defaultResult: MessageBoxResult.OK, ex: ex);
            }
        }

        public override async Task<bool> OnSaveChangesAsync(TLMBgt param, bool showSuccessMessage, bool stayOnRecord)
        {
            try
            {
                ShowBusy("Saving changes to State Trunkline Budget Item.");
                if (!ValidateRecord(param) || param == null)
                {
                    HideBusy(false);
                    _ = WpfMessageBox.Show(WpfWindow, $"The activity is missing. Please make sure the activity is filled in.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                // Validators.IsValidCode rejects the characters named in the message, such as
                // apostrophes and double quotes.
                if (!Validators.IsValidCode(param.Activity))
                {
                    _ = WpfMessageBox.Show(WpfWindow, $"The Activity contains an invalid character.{Environment.NewLine}Please make sure that the Activity does not contain either an apostrophe (') or a double quote (\").", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    HideBusy(false);
                    return false;
                }
                // Uniqueness is checked only when Activity differs from its original value, so
                // editing other columns skips the database query.
                object origActivityValue = _trunklineBudgetTable.GetColumnOriginalValue(param, "Activity");
                if (!param.Activity.Equals(origActivityValue))
                {
                    bool dupKey = true;
                    // Example: renaming "A" to "B" is a duplicate if another in-memory row
                    // (different TLMBgtId) has "B" or the database returns a row for "B"; both
                    // lookups must come back empty to clear dupKey. Apostrophes are doubled inside
                    // the SQL literal.
                    if (_trunklineBudgetTable.Rows.FirstOrDefault(fd => fd.Activity.Equals(param.Activity) && fd.TLMBgtId != param.TLMBgtId) == null && await _trunklineBudgetTable.PortalInterfaceCalls.ExecuteScalerAsync($"select Activity from TLMBgt where Activity='{param.Activity.Replace("'", "''")}'", 0) == null)
                    {
                        dupKey = false;
                    }
                    if (dupKey)
                    {
                        _ = WpfMessageBox.Show(WpfWindow, $"There is already a budget item with activity {param.Activity}.{Environment.NewLine}Please make sure that the activity is unique.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        HideBusy(false);
                        return false;
                    }
                }
                DataGridBeginUpdate();
                await _trunklineBudgetTable.UpdateAsync(param, 0);
                if (showSuccessMessage)
                {
                    await ShowSaveConfirmationAsync(WpfWindow, message: $"The changes made to this state trunkline budget item have been saved successfully.", title: "Changes saved successfully", menuId: MenuId.StateTrunklineBudgetItem);
                }
                // After writing, the record is no longer being added, the held selection is
                // dropped, and the row is read back from the database.
                IsAdding = false;
                _holdPreviousRecord = null;
                await OnReloadRecordAsync(param);
                DataGridEndUpdate();
                DataGridEndUpdate();
                // With stayOnRecord the saved row is selected again after the reload.
                if (stayOnRecord)
                {
                    await SetCurrentItem(param);
                }
                await base.OnSaveChangesAsync(param, showSuccessMessage, stayOnRecord);
                HideBusy(false);
                return true;
            }
            catch (Exception ex)
            {
                // Returning false tells the caller the save did not happen.
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue saving the changes to the selected State Trunkline Budget Item.");
                _ = WpfMessageBox.Show(WpfWindow, message: $"There was an issue saving the changes to the selected State Trunkline Budget Item. Please try again.", caption: "Save Error", button: MessageBoxButton.OK, icon: MessageBoxImage.Hand, defaultResult: MessageBoxResult.OK, ex: ex);
                return false;
            }
        }

        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                // Order matters: rights are refreshed and the table configured before its Rows are
                // bound and filled by OnRefreshAsync.
                await base.OnLoadedAsync(passed);
                State = "Search";
                RefreshUserSecurityRights(MenuId.StateTrunklineBudgetItem);
                WahooTableConfiguration(_trunklineBudgetTable);
                GridItemsSource = _trunklineBudgetTable.Rows;
                await OnRefreshAsync(false);
                SearchWindowOnTop();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Unable to load State Trunkline Budget.");
                _ = WpfMessageBox.Show(WpfWindow, $"Unable to load State Trunkline Budget."
                                               , "Load Error"
                                               , MessageBoxButton.OK
                                               , MessageBoxImage.Hand
                                               , ex: ex);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
    }
}
