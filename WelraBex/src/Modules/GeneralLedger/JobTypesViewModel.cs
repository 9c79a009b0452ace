/*
 * Maintains the JobTypes table in a search-and-edit window, with one WahooTable whose rows feed
 * the grid. Add, cancel, delete, refresh, save and reload each wrap their table work in busy
 * indicators and error dialogs. _holdPreviousRecord keeps the record shown before an add so a
 * cancel can return to it. A save validates the code and checks for duplicates in memory and in
 * the database, renaming through ChangeItemCodeAsync when the code changed, then writes and
 * reloads the row. A delete of a stored row runs inside a connection transaction. OnLoadedAsync
 * configures the table before the first refresh reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger
{
    public class JobTypesViewModel : CogMaintBaseViewModel<JobTypes>
    {
        /// <summary>
        /// Set in OnAddAsync, restored by OnCancelAddAsync, and cleared after a cancel or a
        /// successful save.
        /// </summary>
        private JobTypes? _holdPreviousRecord;
        private readonly ILogger<JobTypesViewModel>? _logger;
        /// <summary>
        /// Chains to the parameterless constructor. When that constructor is used alone, _logger
        /// stays null, which is why every log call uses ?.
        /// </summary>
        public JobTypesViewModel(ILogger<JobTypesViewModel> logger) : this()
        {
            _logger = logger;
        }
        /// <summary>
        /// The only table this view model works on. Its Rows collection is bound to the grid in
        /// OnRefreshAsync.
        /// </summary>
        private readonly WahooTable<JobTypes> _jobTypesTable = new();
        public JobTypesViewModel()
        {
        }
        /// <summary>
        /// The only rule is a non-empty JobTypeCode. A null record fails as well.
        /// </summary>
        private static bool ValidateRecord(JobTypes? param)
        {
            return !string.IsNullOrEmpty(param?.JobTypeCode);
        }
        public override async Task OnAddAsync()
        {
            try
            {
                State = "New";
                // The current record is captured before CurrentItem is replaced, so a cancel can
                // go back to it.
                _holdPreviousRecord = CurrentItem;
                // When the pending-changes check reports true, the add stops and the grid and
                // current item are left as they were.
                if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord)) return;
                // Paired with DataGridEndUpdate in OnCancelAddAsync and OnSaveChangesAsync.
                DataGridBeginUpdate();
                CurrentItem = _jobTypesTable.NewRow();
                // New rows start with status "A" and the Added flag, which OnDeleteAsync tests to
                // skip the database.
                CurrentItem.ActiveStatus = "A";
                IsAdding = true;
                CurrentItem.WahooModified = WahooRecordStatus.Added;
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "An error occurred while trying to create a new Job Type.");
                WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new Job Type. Please try again.", "Unable To Create New Job Type.", icon: MessageBoxImage.Error, exception: e);
            }
        }
        public override async Task OnCancelAddAsync(JobTypes? param)
        {
            try
            {
                // Nothing changes for a null record or a declined confirmation.
                if (param is null || !await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", "WelraBex", MenuId.GeneralLedger_JobTypes))
                    return;
                // Reverts this row's changes in the table, then ends the grid update begun in
                // OnAddAsync.
                UndoTableChanges(_jobTypesTable, param, true);
                DataGridEndUpdate();
                await SetCurrentItem(_holdPreviousRecord);
                _holdPreviousRecord = null;
                await base.OnCancelAddAsync(param);
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "There was an issue with canceling the new Job Type.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new Job Type.", "Cancel Error", icon: MessageBoxImage.Error, exception: e);
            }
        }
        public override async Task OnDeleteAsync(JobTypes? item)
        {
            if (item == null)
                return;
            try
            {
                ShowBusy("Deleting Job Type.");
                // Declining the confirmation only hides the busy indicator.
                if (!await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.GeneralLedger_JobTypes)) { HideBusy(); return; }
                // A row flagged Added was never stored, so it is only removed from the in-memory
                // table and the view moves to the first record, with no transaction.
                if (item.WahooModified.HasFlag(WahooRecordStatus.Added))
                {
                    _jobTypesTable.DeleteRow(item);
                    await OnFirstAsync();
                    IsAdding = item.WahooModified.HasFlag(WahooRecordStatus.Added);
                    HideBusy();
                    return;
                }
                // A stored row with unsaved edits cannot be deleted.
                if (CheckIfWahooRecordHasPendingChanges(item))
                {
                    HideBusy(); WpfMessageBox.Show(WpfWindow, $"Unable to delete, the Job Type you are deleting has been modified.", "Issue Deleting Customer", icon: MessageBoxImage.Error);
                    return;
                }

                ShowBusy("Verifying the Job Type is not being used.");
                // When the code is found in use, the delete stops before any transaction is
                // opened.
                if (await CheckIfItemExistsAsync(item.JobTypeCode, DataTypesToVerify.JobTypeCode, WahooConnection, WpfWindow, false))
                {
                    HideBusy(true);
                    return;
                }
                
                // The grid position is kept so the selection can be restored after either a commit
                // or a rollback.
                var holdIndex = GetDataGridIndex;
                // Opens a transaction whose id is passed to UpdateAsync and later to commit or
                // rollback.
                var transId = await WahooConnection.TransactionMaintAsync(0);
                try
                {
                    _jobTypesTable.DeleteRow(item);
                    // The table's connection is swapped to WahooConnection for the update, so the
                    // delete runs on the connection holding the transaction, then restored.
                    var oldConn = _jobTypesTable.PortalInterfaceCalls;
                    _jobTypesTable.PortalInterfaceCalls = WahooConnection;
                    await _jobTypesTable.UpdateAsync(transId);
                    _jobTypesTable.PortalInterfaceCalls = oldConn;
                    await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Commit);
                    SetDataGridIndex(holdIndex);
                    State = "Search";
                    IsAdding = false;
                }
                catch
                {
                    // On failure the transaction is rolled back and the rows are re-read, so the
                    // removed row reappears. The exception is rethrown to the outer handler, which
                    // shows the error.
                    await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Rollback);
                    await OnRefreshAsync(false);
                    SetDataGridIndex(holdIndex);
                    throw;
                }

            }
            catch (Exception e)
            {
                State = "Search";
                _logger?.LogError(e, "Error deleting Job Type.");
                WpfMessageBox.Show(WpfWindow, "Error deleting Job Type.", "Deletion Error", icon: MessageBoxImage.Error, exception: e);
            }
            finally
            {
                // Runs on every path, including the early returns above.
                HideBusy(true);
            }
        }
        public override async Task OnReloadRecordAsync(JobTypes jobtype)
        {
            if (jobtype == null) return;
            try
            {
                ShowBusy("Refreshing Record");
                await base.OnReloadRecordAsync(jobtype);
                // Re-reads this row with the same query used for loading.
                await _jobTypesTable.RefreshRow(jobtype, "select * from JobTypes");
            }
            catch (WahooReadIndexNotFoundException)
            {
                // A row no longer found in the database is dropped from the in-memory rows instead
                // of raising an error dialog.
                _jobTypesTable.Rows.Remove(jobtype);
            }
            catch (Exception e)
            {
                State = "Search";
                _logger?.LogError(e, "Cannot refresh the current record because it was not found.");
                WpfMessageBox.Show(WpfWindow, "Cannot refresh the current record because it was not found.", "Refresh Error", icon: MessageBoxImage.Error, exception: e);
                return;
            }
            finally
            {
                HideBusy();
            }
        }
        public override async Task OnRefreshAsync(bool reload)
        {
            try
            {
                ShowBusy("Loading Job Types");
                // The id is kept so the same record is reselected after the reload. If that record
                // is gone, FirstOrDefault yields null.
                var currentItemIndex = CurrentItem?.JobTypesId;
                // The reload is abandoned when the current record has pending changes.
                if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                    return;
                await base.OnRefreshAsync(reload);
                await _jobTypesTable.PrepareWahooQueryAndReadResults("select * from JobTypes");
                GridItemsSource = _jobTypesTable.Rows;
                await SetCurrentItem(_jobTypesTable.Rows.FirstOrDefault(fd => fd.JobTypesId == currentItemIndex));
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "There was an issue with loading the Job Types table.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with loading the Job Types table. Please try again.", "Load Error", icon: MessageBoxImage.Error, exception: e);
                // A load failure marks loading complete, then closes the window.
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
            finally
            {
                HideBusy();
            }
        }
        public override async Task<bool> OnSaveChangesAsync(JobTypes? param, bool showSuccessMessage, bool stayOnRecord)
        {
            try
            {
                ShowBusy("Saving changes to Job Type.");
                // The first entry of the row's original data, read as a string. It is null when
                // that entry is missing or not a string.
                var originalCode = param?.WahooOrigdata?[0] as string;
                // A null record or an empty code is rejected with a warning before any other
                // check.
                if (param == null || !ValidateRecord(param))
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow, "The job code is missing. Please make sure the job code is filled in.",
                        "Cannot save", icon: MessageBoxImage.Warning);
                    return false;
                }

                // Codes rejected by Common.Validators.IsValidCode stop the save. The message names
                // apostrophes and double quotes.
                if (!Common.Validators.IsValidCode(param.JobTypeCode))
                {
                    WpfMessageBox.Show(WpfWindow, "The job code contains an invalid character." + Environment.NewLine + "Please make sure that the job code does not contain either an apostrophe (') or a double quote (\").",
                        "Cannot save", icon: MessageBoxImage.Warning);
                    HideBusy();
                    return false;
                }
                // *** If New Record, check if record already exists, if it does, show message and return false.
                if (param.IsNewRecord())
                {
                    // For a new record, a code already in the database blocks the save. The
                    // exception is a code equal to originalCode, ignoring case.
                    if (await CheckIfItemExistsAsync(param.JobTypeCode, DataTypesToVerify.JobTypeCode, WahooConnection, WpfWindow, true, false))
                    {
                        if (!param.JobTypeCode.Equals(originalCode, StringComparison.OrdinalIgnoreCase))
                        {
                            WpfMessageBox.Show(WpfWindow, "There is already a job using the same code." + Environment.NewLine + "Please make sure that the job code is unique.",
                                "Duplicate job code", icon: MessageBoxImage.Warning);
                            HideBusy();
                            return false;
                        }
                    }
                }
                // When the code differs from the table's original value (case-sensitive), a rename
                // is in progress. For example, if "MAINT" is edited to "REPAIR", dupKey starts
                // true. It becomes false only if no other in-memory row has "REPAIR" and the
                // database query also returns null.
                var origCode = _jobTypesTable.GetColumnOriginalValue(param, nameof(param.JobTypeCode));
                if(!param.JobTypeCode.Equals(origCode))
                {
                    var dupKey = true;
                    if(_jobTypesTable.Rows.FirstOrDefault(fd=>fd.JobTypeCode.Equals(param.JobTypeCode) && fd.JobTypesId!=param.JobTypesId)==null)
                    {
                        // Single quotes in the code are doubled inside the SQL literal.
                        if(await _jobTypesTable.PortalInterfaceCalls!.ExecuteScalerAsync("select JobTypeCode from JobTypes where JobTypeCode='" + param.JobTypeCode.Replace("'", "''") + "'")==null)
                        {
                            dupKey = false;
                        }
                    }
                    if(dupKey)
                    {
                        WpfMessageBox.Show(WpfWindow, "There is already a job type with the code "+param.JobTypeCode+"." + Environment.NewLine + "Please make sure that the code is unique.",
                            "Cannot save", icon: MessageBoxImage.Warning);
                        HideBusy();
                        return false;
                    }
                    // A false result from ChangeItemCodeAsync aborts the save before the row is
                    // written.
                    if(!await ChangeItemCodeAsync(param.JobTypeCode,origCode,param.IsNewRecord(),"code","ChangeJobTypeCode",false))
                    {
                        HideBusy();
                        return false;
                    }
                }
                DataGridBeginUpdate();
                // The row is written only after every validation and rename step has passed.
                await _jobTypesTable.UpdateAsync(param);
                if (showSuccessMessage)
                    await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this job have been saved successfully.", "Changes saved successfully", MenuId.GeneralLedger_JobTypes);
                IsAdding = false;
                _holdPreviousRecord = null;
                // The row is re-read after saving so the grid shows the stored values. A row that
                // has disappeared is removed from the rows by OnReloadRecordAsync.
                await OnReloadRecordAsync(param);
                DataGridEndUpdate();
                DataGridEndUpdate();
                // With stayOnRecord, the saved row becomes the current item again.
                if (stayOnRecord)
                    await SetCurrentItem(param);
                // CanDeleteItem is re-announced after IsAdding and the row state changed.
                OnPropertyChanged(nameof(CanDeleteItem));
                await base.OnSaveChangesAsync(param, showSuccessMessage, stayOnRecord);
                HideBusy();
                return true;
            }
            catch (Exception e)
            {
                // Any failure moves to the Search state and reports false to the caller.
                State = "Search";
                _logger?.LogError(e, " Error saving the Job Type.");
                WpfMessageBox.Show(WpfWindow, " There was an issue saving the Job Type.", "Save Error", icon: MessageBoxImage.Error, exception: e);
                HideBusy();
                return false;
            }
        }
        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                // Order matters here: security rights and table configuration come before the
                // first OnRefreshAsync reads rows.
                await base.OnLoadedAsync(passed);
                State = "Search";
                RefreshUserSecurityRights(MenuId.GeneralLedger_JobTypes);
                WahooTableConfiguration(_jobTypesTable);
                await OnRefreshAsync(false);
                // The passed value, as text, selects the row with a matching JobTypeCode. A null
                // value is passed through as null.
                SetCurrentItemFromDelphiStringParameter(_jobTypesTable, passed?.ToString(), nameof(JobTypes.JobTypeCode));
                SearchWindowOnTop();
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "Unable to load Job Types.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Job Types.", "Load Error", icon: MessageBoxImage.Error, exception: e);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
    }
}
