/*
 * View model for maintaining payroll pay types stored in the PRTypes table, shown in a grid with a
 * single current record. OnLoadedAsync configures the tables and calls OnRefreshAsync, which reads
 * all pay types and bank codes and resolves each row's GL account from its eight account segments.
 * Add, cancel, delete, save and reload then work on the current row, with _holdPreviousRecord
 * carrying the selection from an add to its save or cancel. Keyboard shortcuts map to the same
 * commands after the account control pushes its pending edit into the record.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;
using AcctControlSettings = Galteza.Data.Common.AccountControlSettings;

namespace WelraBex.Modules.Payroll
{
    public partial class PayTypesViewModel : CogMaintBaseViewModel<DisplayPrTypes>
    {
        /// <summary>
        /// Used alone, this leaves the logger and GL data null; every use of them is
        /// null-conditional, so logging is skipped, account resolution is skipped, and a save
        /// clears all account segments.
        /// </summary>
        public PayTypesViewModel()
        {
        }

        public PayTypesViewModel(ILogger<PayTypesViewModel> logger, GlAcctData glAcctData) : this()
        {
            _logger = logger;
            _glAcctData = glAcctData;
        }

        /// <summary>
        /// Holds the record that was current before an add; cancelling restores it, and both save
        /// and cancel clear it.
        /// </summary>
        private DisplayPrTypes? _holdPreviousRecord;
        /// <summary>
        /// Pay type rows; OnRefreshAsync makes this table's Rows the grid's items source.
        /// </summary>
        private readonly WahooORM.WahooTable<DisplayPrTypes> _prTypesTable = new();
        /// <summary>
        /// Bank codes read during refresh, with a default BnkTypes row inserted at index 0 ahead of
        /// them.
        /// </summary>
        public WahooTable<BnkTypes> BankTypesTable { get; } = new();
        private readonly ILogger<PayTypesViewModel>? _logger;
        private readonly GlAcctData? _glAcctData;

        /// <summary>
        /// Assigned from the GL data's account control settings at the end of each refresh; null
        /// when there is no GL data.
        /// </summary>
        [ObservableProperty]
        private Galteza.Data.Common.AccountControlSettings? _accountControlSet;

        [ObservableProperty]
        private Galteza.Data.Common.FilterSettings _filteredSettings = new Galteza.Data.Common.FilterSettings { ExcludeRetired = true };

        #region Keyboard Shortcut
        /// <summary>
        /// Matches the command text case-insensitively against the Alt shortcuts; any other string
        /// runs nothing.
        /// </summary>
        [RelayCommand]
        public void KeyboardShortcut(string command)
        {
            //Inorder to ensure data is correct for some controls, we need to disable the other control,
            //but before performing the action of the button.  The disabling will make the data change
            //Once a keyboard shortcut is actioned
            (WpfWindow as PayTypesWindow)?.AcctControl.ForceRecordUpdate();

            switch (command.ToUpper())
            {
                case "ALT+E":
                    //edit does not change the data
                    FindCommand.Execute(null);
                    break;
                case "ALT+S":
                    SaveChangesCommand.Execute(null);
                    break;
                case "ALT+N":
                    AddCommand.Execute(null);
                    break;
                case "ALT+C":
                    CancelAddCommand.Execute(null);
                    break;
                case "ALT+D":
                    DeleteCommand.Execute(null);
                    break;
                case "ALT+R":
                    //refresh does not change data
                    RefreshCommand.Execute(null);
                    break;
                case "ALT+HOME":
                    FirstCommand.Execute(null);
                    break;
                case "ALT+LEFT":
                    PreviousCommand.Execute(null);
                    break;
                case "ALT+RIGHT":
                    NextCommand.Execute(null);
                    break;
                case "ALT+END":
                    LastCommand.Execute(null);
                    break;
            }
        }


        #endregion

        #region OnAdd
        /// <summary>
        /// Starts a new pay type: holds the current record, stops if the pending-changes check says
        /// so, then creates a row and applies defaults before the base add runs.
        /// </summary>
        public override async Task OnAddAsync()
        {
            // The value 1 written into PRFactor for every new row.
            const int TaxableYes = 1;
            try
            {
                State = "New";
                _holdPreviousRecord = CurrentItem;
                // A true result ends the add here, before the grid update begins or a row is
                // created.
                if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
                    return;
                DataGridBeginUpdate();
                CurrentItem = _prTypesTable.NewRow(true);
                // Stops if NewRow returned null or a row not flagged as new, leaving IsAdding
                // unchanged.
                if (!CurrentItem?.IsNewRecord() ?? true) return;
                IsAdding = true;
                // Raised by name right after IsAdding changes so bindings re-read CanChangeCode.
                OnPropertyChanged("CanChangeCode");
                if(CurrentItem != null)
                {
                    // All flags start false; W2LineId 1 lies inside the 1–5 range that
                    // OnSaveChangesAsync accepts, so a new row passes that check without edits.
                    CurrentItem.Taxable = false;
                    CurrentItem.IsAmount = false;
                    CurrentItem.IsDefault = false;
                    CurrentItem.MersExempt = false;
                    CurrentItem.CompTimeFlag = false;
                    CurrentItem.AllowComptime = false;
                    CurrentItem.FixedRateFlag = false;
                    CurrentItem.AllowExtraFlag = false;
                    CurrentItem.PRFactor = TaxableYes;
                    CurrentItem.W2LineId = 1;
                    // Marks the row as added; OnDeleteAsync uses this flag to decide whether
                    // IsAdding stays set after a delete.
                    CurrentItem.WahooModified = WahooORM.WahooRecordStatus.Added;
                    CurrentItem.TaxableEditable = true;
                    CurrentItem.CompCheckboxesVisible = true;
                    CurrentItem.BankHeaderVisible = true;
                    CurrentItem.DefaultCheckboxVisible = true;
                }
                await base.OnAddAsync();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "An error occurred while trying to create a new Pay Type.");
                WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new Pay Type. Please try again.", "Unable To Create New Pay Type", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }
        #endregion
        #region OnCancelAdd
        /// <summary>
        /// Does nothing when there is no record or the user declines the confirmation.
        /// </summary>
        public override async Task OnCancelAddAsync(DisplayPrTypes param)
        {
            if (param == null || !await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", "WelraBex", MenuId.PayTypes))
                return;
            try
            {
                // Reverts the table's changes for this row; DataGridEndUpdate then closes the
                // update opened in OnAddAsync.
                UndoTableChanges(_prTypesTable, param, true);
                DataGridEndUpdate();
                if (_glAcctData != null)
                {
                    // This ensures that the account search for GL accounts matches unsaved changes, but updates AcctId after reading params from the undo.
                    param.AcctId = _glAcctData.GetAccountId(param.Acct1, param.Acct2, param.Acct3, param.Acct4, param.Acct5, param.Acct6, param.Acct7, param.Acct8);
                    param.PayTypeAccount = _glAcctData.GetGlAcctsFromId(param.AcctId);
                    // Set after the recomputed account fields are assigned, so the record ends up
                    // marked unchanged.
                    param.WahooModified = WahooRecordStatus.Unchanged;
                }
                // Reselects the record held when the add began, then drops the hold.
                await SetCurrentItem(_holdPreviousRecord);
                _holdPreviousRecord = null;
                await base.OnCancelAddAsync(param);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with canceling the new Pay Types.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new Pay Types.", "Cancel Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }

        #endregion
        #region OnDelete
        /// <summary>
        /// New rows are only removed from the local table. Saved rows must be unmodified and
        /// unused, and are deleted inside a database transaction.
        /// </summary>
        public override async Task OnDeleteAsync(DisplayPrTypes param)
        {
            if (param == null) return;
            try
            {
                ShowBusy("Deleting Pay Type");
                // Declining hides the busy indicator and leaves the record untouched.
                if (!await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.PayTypes))
                {
                    HideBusy();
                    return;
                }
                // An unsaved row has nothing in the database, so it is removed locally and the
                // first record is selected. IsAdding then follows whether that record is itself
                // still an unsaved add. The finally block hides the busy indicator.
                if (param.IsNewRecord())
                {
                    _prTypesTable.DeleteRow(param);
                    await OnFirstAsync();
                    IsAdding = CurrentItem?.WahooModified.HasFlag(WahooRecordStatus.Added) == true;
                    return;
                }
                // An existing record with unsaved edits is not deleted; the user is told and
                // nothing changes.
                if (CheckIfWahooRecordHasPendingChanges(param)) { HideBusy(); WpfMessageBox.Show(WpfWindow, "Unable to delete, the Pay Type you are deleting has been modified.", "Issue Deleting Pay Type", MessageBoxButton.OK, MessageBoxImage.Error); return; }

                ShowBusy("Verifying the Pay Type is not being used");
                // A true result means this PRCode is still in use elsewhere, so the delete stops.
                if (await CheckIfItemExistsAsync(param.PRCode, DataTypesToVerify.PayTypesCode, WahooConnection, WpfWindow, false, true)) { HideBusy(); return;}

                // Grid position kept so the selection lands at the same index after a delete, or
                // after the refresh that follows a failed one.
                int? holdIndex = GetDataGridIndex;

                // The returned transaction id is passed back to end or abort this transaction.
                int maintDelTransId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.tranBegin);

                try
                {
                    _prTypesTable.DeleteRow(param);

                    // The table's connection is swapped to WahooConnection so the delete is
                    // written under the transaction begun on it, then the previous connection is
                    // put back.
                    ISqlInterfaceCalls oldConn = _prTypesTable.PortalInterfaceCalls;
                    _prTypesTable.PortalInterfaceCalls = WahooConnection;                
                    await _prTypesTable.UpdateAsync(maintDelTransId);
                    _prTypesTable.PortalInterfaceCalls = oldConn;

                    await WahooConnection.TransactionMaintAsync(maintDelTransId, TransactionActionEnum.tranEnd);
                    SetDataGridIndex(holdIndex);
                    State = "Search";
                    IsAdding = false;                
                }
                catch
                {
                    // On failure the transaction is aborted and the grid reloaded from the
                    // database. The error is rethrown to the outer handler, which logs it and
                    // tells the user.
                    await WahooConnection.TransactionMaintAsync(maintDelTransId, TransactionActionEnum.tranAbort);
                    await OnRefreshAsync(false);
                    SetDataGridIndex(holdIndex);
                    throw;
                }       
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue deleting the selected Pay Type.");
                WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected Pay Type.", "Deletion Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
            finally
            {
                HideBusy(true);
            }
        }
        #endregion
        #region OnRefresh
        /// <summary>
        /// Refreshing runs the base refresh first, then may stop on the pending-changes check.
        /// Otherwise it remembers the current PRTypesId, clears the selection, reloads both tables,
        /// resolves accounts and reselects.
        /// </summary>
        public override async Task OnRefreshAsync(bool reload)
        {
            try
            {
                await base.OnRefreshAsync(reload);
                if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                    return;
                int? itemCode = CurrentItem?.PRTypesId;
                CurrentItem = null;
                ShowBusy("Loading payroll types");
                State = "Search";
                RefreshUserSecurityRights(MenuId.PayTypes);
                GridItemsSource = _prTypesTable.Rows;
                DataGridBeginUpdate();
                // Notifications are suppressed during the bulk read so the grid is not updated
                // once per row.
                _prTypesTable.Rows.SuppressChangeNotifications = true;
                await _prTypesTable.PrepareWahooQueryAndReadResults("select * from PRTypes ORDER BY PRCode", "PRTypes");
                _prTypesTable.Rows.SuppressChangeNotifications = false;
                BankTypesTable.Rows.SuppressChangeNotifications = true;
                await BankTypesTable.PrepareWahooQueryAndReadResults("select BankCode from BnkTypes");
                BankTypesTable.Rows.SuppressChangeNotifications = false;
                // A default-constructed bank row marked Unchanged is put at the top of the bank
                // list.
                BnkTypes NoneBank = new BnkTypes { WahooModified = WahooRecordStatus.Unchanged };
                BankTypesTable.Rows.Insert(0, NoneBank);
                if (_glAcctData != null)
                {
                    // GL data is loaded before any account lookup. Each row's AcctId comes from
                    // its eight segments, and PayTypeAccount from that id. WahooModified is set to
                    // Unchanged before and after these assignments.
                    await _glAcctData.LoadDataAsync(WahooConnection);
                    foreach (DisplayPrTypes item in _prTypesTable.Rows)
                    {
                        item.WahooModified = WahooRecordStatus.Unchanged;
                        item.AcctId = _glAcctData.GetAccountId(item.Acct1, item.Acct2, item.Acct3, item.Acct4, item.Acct5, item.Acct6, item.Acct7, item.Acct8);
                        item.PayTypeAccount = _glAcctData.GetGlAcctsFromId(item.AcctId);
                        item.WahooModified = WahooRecordStatus.Unchanged;
                    }                
                }
                DataGridEndUpdate();
                // Reselects by the remembered id. If the id was 7 and a row with PRTypesId 7 is
                // still present, it becomes current again; if none was selected or the row is
                // gone, the current item becomes null.
                await SetCurrentItem(_prTypesTable.Rows.FirstOrDefault(fd => fd.PRTypesId == itemCode));
                AccountControlSet = _glAcctData?.AccountCtrlSettings;
                HideBusy();           
            }
            catch (Exception ex)
            {
                HideBusy();
                _logger?.LogError(ex, "There was an issue with loading the payroll types table.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with loading the payroll types table. Please try again.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }
        #endregion
        #region OnReloadRecord
        /// <summary>
        /// Null and unsaved records have no database row to re-read, so they are skipped.
        /// </summary>
        public override async Task OnReloadRecordAsync(DisplayPrTypes item)
        {
            if (item == null || item.IsNewRecord())
                return;
            try
            {
                // Re-reads this row; if the database no longer has it, the not-found exception
                // removes it from the local table instead.
                await _prTypesTable.RefreshRow(item, "select * from PRTypes");
                if (_glAcctData != null)
                {
                    item.AcctId = _glAcctData.GetAccountId(item.Acct1, item.Acct2, item.Acct3, item.Acct4, item.Acct5, item.Acct6, item.Acct7, item.Acct8);
                }
                // Without GL data, AcctId keeps its re-read value and PayTypeAccount becomes null.
                item.PayTypeAccount = _glAcctData?.GetGlAcctsFromId(item.AcctId);

                // After the re-read and account assignments, the row is marked unchanged.
                item.WahooModified = WahooRecordStatus.Unchanged;

                await base.OnReloadRecordAsync(item);
            }
            catch (WahooReadIndexNotFoundException)
            {
                _prTypesTable.Rows.Remove(item);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue reloading the Payroll Types record.");
                WpfMessageBox.Show(WpfWindow, "There was an issue reloading the Payroll Types record.", "Reload Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }
        #endregion
        #region OnSaveChanges
        /// <summary>
        /// Validates in order: code present, code characters, W2 line, account. Each failure shows
        /// a warning and returns false without writing. Only then does it check a changed code,
        /// copy account segments, write and reload.
        /// </summary>
        public override async Task<bool> OnSaveChangesAsync(DisplayPrTypes param, bool showSuccessMessage, bool stayOnRecord)
        {
            if (param == null) return false;
            try
            {
                ShowBusy("Saving changes to Pay Type.");
                if (string.IsNullOrEmpty(param.PRCode))
                {
                    WpfMessageBox.Show(WpfWindow, "The Payroll code was not entered." + Environment.NewLine + "Please make sure that the Payroll code is entered.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy();
                    return false;
                }
                if (!Validators.IsValidCode(param.PRCode))
                {
                    WpfMessageBox.Show(WpfWindow, "The Payroll code contains an invalid character." + Environment.NewLine + "Please make sure that the Payroll code does not contain either an apostrophe (') or a double quote (\").", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy();
                    return false;
                }
                // Only 1 to 5 inclusive pass; null, 0 or 6 are rejected.
                if (param.W2LineId == null || param.W2LineId < 1 || param.W2LineId > 5)
                {
                    WpfMessageBox.Show(WpfWindow, "The W2 wages type was not entered or is invalid." + Environment.NewLine + "Please make sure that a valid W2 wages type is entered.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy();
                    return false;
                }
                // An AcctId of 0 is rejected as no account chosen.
                if (param.AcctId == 0)
                {
                    WpfMessageBox.Show(WpfWindow, "Invalid default account number selected.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy();
                    return false;
                }

                // Duplicate checks and the code-change step run only when PRCode differs from the
                // table's original value for this row.
                object origCode = _prTypesTable.GetColumnOriginalValue(param, "PRCode");
                if (!param.PRCode.Equals(origCode))
                {
                    //Check for duplicate
                    bool dupKey = true;
                    // Another loaded row with the same code, ignoring this row's own PRTypesId, is
                    // a duplicate without asking the database. Only when none is found locally is
                    // PRTypes queried, with apostrophes doubled in the literal. A null scalar
                    // result means the code is free.
                    if (_prTypesTable.Rows.FirstOrDefault(fd => fd.PRCode.Equals(param.PRCode) && fd.PRTypesId != param.PRTypesId)
                        is null)
                    {
                        //We only search the database if the Wahoo table we have loaded doesn't already contain the code.
                        if (await _prTypesTable.PortalInterfaceCalls.ExecuteScalerAsync("select PRCode from PRTypes where PRCode='" + param.PRCode.Replace("'", "''") + "'") == null) dupKey = false;
                    }
                    if (dupKey)
                    {
                        WpfMessageBox.Show(WpfWindow, "There is already a payroll type with the code " + param.PRCode + "." + Environment.NewLine + "Please make sure that the payroll code is unique.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                        HideBusy();
                        return false;
                    }
                    // A false result from the code-change step aborts the save.
                    if (!await ChangeItemCodeAsync(param.PRCode, origCode, param.IsNewRecord(), "code", "ChangePayTypeCode"))
                    {
                        HideBusy();
                        return false;
                    }
                }

                // The eight account segments are copied from the GL record for AcctId; if there is
                // no match or no GL data, all eight are cleared to null.
                GLAccts? cGlAccts = _glAcctData?.GetGlAcctsFromId(param.AcctId);
                if (cGlAccts != null)
                {
                    param.Acct1 = cGlAccts.Acct1;
                    param.Acct2 = cGlAccts.Acct2;
                    param.Acct3 = cGlAccts.Acct3;
                    param.Acct4 = cGlAccts.Acct4;
                    param.Acct6 = cGlAccts.Acct6;
                    param.Acct7 = cGlAccts.Acct7;
                    param.Acct8 = cGlAccts.Acct8;
                    param.Acct5 = cGlAccts.Acct5;
                }
                else
                {

                    param.Acct1 = param.Acct2 = param.Acct3 = param.Acct4 = param.Acct5 = param.Acct6 = param.Acct7 = param.Acct8 = null;
                }
                DataGridBeginUpdate();
                await _prTypesTable.UpdateAsync(param);
                if (showSuccessMessage) await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this Payroll Type have been saved successfully.", "Changes saved successfully", MenuId.PayTypes);
                IsAdding = false;
                _holdPreviousRecord = null;
                // Re-reads the saved row so its account fields are recomputed and it is marked
                // unchanged.
                await OnReloadRecordAsync(param);
                DataGridEndUpdate();
                DataGridEndUpdate();
                // Only when stayOnRecord is set is the saved record made current again.
                if (stayOnRecord) await SetCurrentItem(param);
                HideBusy();
                return true;
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue with saving the Pay Type.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with saving the Pay Type.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Both tables are configured before the refresh that reads them. The passed value, as a
        /// string, then selects a record by PRCode, and the search window is brought to the front.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);
                RefreshUserSecurityRights(MenuId.PayTypes);
                WahooTableConfiguration(_prTypesTable);
                WahooTableConfiguration(BankTypesTable);
                await OnRefreshAsync(false);
                SetCurrentItemFromDelphiStringParameter(_prTypesTable, passed?.ToString(), "PRCode");
                SearchWindowOnTop();
            }
            catch (Exception ex)
            {
                HideBusy();
                _logger?.LogError(ex, "Unable to load Payroll Types.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Payroll Types.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }
    }
}
