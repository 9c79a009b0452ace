/*
 * Maintains the CallLogContacts table shown in the window's grid. OnLoadedAsync configures the
 * table, stores an optional contact id passed in, and refreshes. OnRefreshAsync reads the rows
 * into a WahooTable whose Rows collection is the grid source, then reselects a contact. Adding
 * opens a grid update, and OnSaveChangesAsync or OnCancelAddAsync closes it. _holdPreviousRecord
 * lets a cancelled add return to the earlier selection. Deleting a saved contact that call logs
 * still use first needs a replacement from a dialog and an update of CallLog; the row itself is
 * then deleted inside a transaction.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using Microsoft.Extensions.Logging;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.Customers;

public partial class CallLogContactsViewModel : CogMaintBaseViewModel<CallLogContacts>
{
    /// <summary>
    /// Backing table for the window. After OnRefreshAsync its Rows collection is the grid's items
    /// source, so rows added, removed or refreshed here show directly in the grid.
    /// </summary>
    private readonly WahooTable<CallLogContacts> _callLogContactsTable = new();
    /// <summary>
    /// The record that was selected when OnAddAsync began. OnCancelAddAsync reselects it, and a
    /// successful save or a cancel clears it.
    /// </summary>
    private CallLogContacts? _holdPreviousRecord;

    [ObservableProperty]
    private CallLogContacts? _selectedContact;

    [ObservableProperty]
    private bool _displayActivitySummary;

    [ObservableProperty]
    private bool _showOtherFundBox;

    /// <summary>
    /// A contact id passed in on load. OnRefreshAsync selects it once in place of the prior
    /// selection and then resets it, so 0 means none.
    /// </summary>
    private int _callContactId = 0;
    private readonly ILogger<CallLogContactsViewModel>? _logger;

    public CallLogContactsViewModel()
    {
    }

    public CallLogContactsViewModel(ILogger<CallLogContactsViewModel>? logger) : this()
    {
        _logger = logger;
    }

    public override async Task OnAddAsync()
    {
        try
        {
            State = "New";
            _holdPreviousRecord = CurrentItem;

            //make sure the data grid is in a valid state
            if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
            {
                return;
            }

            // Opens a grid update that stays open while the new record is edited.
            // OnSaveChangesAsync or OnCancelAddAsync closes it.
            DataGridBeginUpdate();
            CurrentItem = _callLogContactsTable.NewRow();

            // Only a row flagged New goes on to the adding state.
            if (CurrentItem is null || CurrentItem.WahooModified.HasFlag(WahooRecordStatus.New) == false)
            {
                return;
            }

            OnPropertyChanged("CanChangeCode");
            IsAdding = true;
            CurrentItem.WahooModified = WahooRecordStatus.New;
        }
        catch (Exception exception)
        {
            _logger?.LogError(exception, "An error occurred while trying to create a new call log contact.");

            WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new call log contact.",
                "Unable To Create New Contact", exception: exception);
        }
    }

    public override async Task OnRefreshAsync(bool reload)
    {
        try
        {
            ShowBusy("Loading Call Log Contacts");
            // The selected contact's id is kept so the same contact can be reselected after the
            // reload. It is null when nothing was selected.
            var holdIndex = CurrentItem?.ContactID;

            // When DoCheckIfWahooRecordHasPendingChanges reports true for the current record, the
            // refresh stops and the grid is left as it is.
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem)) return;

            await base.OnRefreshAsync(reload);

            // The rows are cleared and rebound before the read, so the query's results fill the
            // collection that the grid already shows.
            _callLogContactsTable.Rows.Clear();
            GridItemsSource = _callLogContactsTable.Rows;
            
            DataGridBeginUpdate();
            await _callLogContactsTable.PrepareWahooQueryAndReadResults(
                "select * from CallLogContacts where (ContactLastName is not null or ContactLastName <> '')");
            DataGridEndUpdate();

            // A passed id overrides the previous selection on one refresh only. For example,
            // passing 42 selects contact 42, and resetting the field to 0 lets later refreshes
            // keep the user's own choice.
            if (_callContactId != 0)
            {
                holdIndex = _callContactId;
                _callContactId = 0;
            }

            // FirstOrDefault gives null when the id is no longer in the table, so no row is
            // selected.
            await SetCurrentItem(_callLogContactsTable.Rows
                .FirstOrDefault(fd => fd.ContactID == holdIndex));
        }
        catch (Exception exception)
        {
            // When loading fails, the window goes back to the search state and closes after the
            // error is shown.
            State = "Search";

            _logger?.LogError(exception, "There was an issue with loading the call log contacts table.");

            WpfMessageBox.Show(WpfWindow, "There was an issue with loading the call log contacts table.",
                "Load Error", exception: exception);

            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
        finally
        {
            HideBusy(true);
        }
    }

    public override async Task<bool> OnSaveChangesAsync(CallLogContacts? item, bool showSuccessMessage, bool stayOnRecord)
    {
        try
        {
            ShowBusy("Saving changes to Call Log Contacts");
            
            // A null item also fails this check, so item is not null past this point.
            if (string.IsNullOrEmpty(item?.ContactLastName))
            {
                WpfMessageBox.Show(WpfWindow, "There is no last name entered, please enter a last name.", "Last name required",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            // Opens one grid update for this save. It is closed below, after the reload.
            DataGridBeginUpdate();
            
            await _callLogContactsTable.UpdateAsync(item!);

            if (showSuccessMessage)
            {
                await ShowSaveConfirmationAsync(WpfWindow,
                    "The changes made to this contact have been saved successfully.",
                    "Changes saved successfully",
                    MenuId.CallLogContacts);
            }

            // IsAdding is read before it is cleared, so the extra end-update below can still be
            // made.
            var wasAdding = IsAdding;
            IsAdding = false;
            _holdPreviousRecord = null;

            // Rereads the saved row. OnReloadRecordAsync skips any row still flagged New.
            await OnReloadRecordAsync(item);

            // Called once for the begin-update made by this save, and once more for the one made
            // by OnAddAsync when the record was being added.
            DataGridEndUpdate();
            if (wasAdding)
            {
                DataGridEndUpdate();
            }

            // The save stays on the item only when asked. Otherwise the selection is left as the
            // reload left it.
            if (stayOnRecord)
            {
                await SetCurrentItem(item);
            }

            HideBusy(false);
            return true;
        }
        catch (Exception exception)
        {
            HideBusy(true);
            _logger?.LogError(exception, "There was an issue with saving the changes made to the call log contacts.");

            WpfMessageBox.Show(WpfWindow, "There was an issue with saving the changes made to the call log contacts.",
                "Save Error", exception: exception);

            // After a failed save the item goes through OnReloadRecordAsync, which does nothing
            // for a row still flagged New.
            await OnReloadRecordAsync(item);
            return false;
        }
    }

    public override async Task OnCancelAddAsync(CallLogContacts? contact)
    {
        if (contact is null)
        {
            return;
        }

        try
        {
            // Declining the confirmation leaves the new row and the open grid update in place.
            if (await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", "WelraBex",
                    MenuId.CallLogContacts) == false)
            {
                return;
            }

            // Discards the row's changes in the table, then closes the grid update that OnAddAsync
            // opened.
            UndoTableChanges(_callLogContactsTable, contact);
            
            DataGridEndUpdate();

            // Returns the selection to the record shown before the add. This is null when nothing
            // was selected.
            await SetCurrentItem(_holdPreviousRecord);
            _holdPreviousRecord = null;

            await base.OnCancelAddAsync(contact);
        }
        catch (Exception exception)
        {
            _logger?.LogError(exception, "There was an issue with canceling the new call log contact.");

            WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new call log contact.",
                "Cancel Error", exception: exception);
        }
    }

    public override async Task OnDeleteAsync(CallLogContacts? item)
    {
        if (item is null)
        {
            return;
        }

        try
        {
            ShowBusy("Deleting Call Log Contact");
            var deleteResult = await ShowDeleteConfirmationAsync(WpfWindow,
                "Are you sure you want to delete the selected item?",
                "WelraBex",
                MenuId.CallLogContacts);

            if (deleteResult == false)
            {
                HideBusy(false);
                return;
            }

            // A row that was never saved only has to be removed from the table. No database call
            // is made, and the selection moves to the first row.
            if (item.WahooModified.HasFlag(WahooRecordStatus.New))
            {
                _callLogContactsTable.DeleteRow(item);
                await OnFirstAsync();
                
                // IsAdding stays true only when the row that is now current is also unsaved.
                IsAdding = CurrentItem?.WahooModified.HasFlag(WahooRecordStatus.New) == true;
                
                HideBusy(false);
                return;
            }

            // A saved row with pending edits is not deleted. The user is told, and nothing
            // changes.
            if (CheckIfWahooRecordHasPendingChanges(item))
            {
                HideBusy(false);
                WpfMessageBox.Show(WpfWindow, "Unable to delete, the record you are deleting has been modified.",
                    "Issue Deleting Contact", exception: null);

                return;
            }

            ShowBusy("Verifying the Call Log Contact is not being used");
            // When the contact is still referenced by call logs, the delete goes on only after a
            // replacement is chosen and the call logs are updated.
            if (await CheckIfItemExistsAsync(item.ContactID.ToString(), DataTypesToVerify.CallLogContacts,
                    WahooConnection, WpfWindow, false, false))
            {
                var didUpdateCallLogs = false;

                // The dialog receives the other contacts, leaving out the one being deleted. It
                // uses this view model as its data context.
                if (GaltezaWindowService.CogLoadWindow<CallLogContactDeleteWindow>(WpfWindow,
                        _callLogContactsTable.Rows.Where(contact => contact.ContactID != item.ContactID)) is
                    CallLogContactDeleteWindow window)
                {
                    window.DataContext = this;
                    window.ShowMainWindowButton = Visibility.Collapsed;
                    window.Owner = WpfWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.SaveWindowPosition = false;
                    window.ShowMinimizeButton = false;

                    if (window.ShowDialog() == true)
                    {
                        try
                        {
                            // Every call log that points at the deleted contact is repointed. If
                            // no replacement was chosen, GetValueOrDefault gives -1, so the logs
                            // of contact 7 would get CallContactID -1.
                            await WahooConnection.ExecuteNonQueryAsync(
                                $"UPDATE {nameof(CallLog)} SET CallContactID = {window.ReplacementContactId.GetValueOrDefault(-1)} WHERE CallContactID = {item.ContactID}");
                            didUpdateCallLogs = true;
                        }
                        catch (Exception exception)
                        {
                            _logger?.LogError(exception, "There was an issue updating the call logs.");

                            WpfMessageBox.Show(WpfWindow, "There was an issue updating the call logs.",
                                "Issue Updating Call Logs", exception: exception);
                        }
                    }
                }

                // The contact is kept if the dialog did not load, was cancelled, or the update
                // failed.
                if (!didUpdateCallLogs)
                {
                    HideBusy(false);
                    return;
                }
            }

            // The grid index is kept so that the same position can be selected again once the row
            // is gone.
            var holdIndex = GetDataGridIndex;

            // The row is deleted in its own transaction. On any failure the transaction is rolled
            // back, the table is reloaded and the index is restored before the exception reaches
            // the outer handler.
            var transId = await WahooConnection.TransactionMaintAsync();
            try
            {
                _callLogContactsTable.DeleteRow(item);
                await _callLogContactsTable.UpdateAsync(transId);
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);

                SetDataGridIndex(holdIndex);
                State = "Search";
                IsAdding = false;
            }
            catch
            {
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                await OnRefreshAsync(false);
                SetDataGridIndex(holdIndex);
                throw;
            }
        }
        catch (Exception exception)
        {
            HideBusy(true);
            _logger?.LogError(exception, "There was an issue deleting the selected contact.");

            WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected contact.",
                "Issue Deleting Contact", exception: exception);
        }
        finally
        {
            HideBusy(true);
        }
    }

    public override async Task OnReloadRecordAsync(CallLogContacts? callLogContacts)
    {
        // A null record or a row that was never saved has nothing to reload.
        if(callLogContacts is null)
        {
            return;
        }

        if (callLogContacts.WahooModified.HasFlag(WahooRecordStatus.New))
        {
            return;
        }

        try
        {
            // Rereads this row using the given base query. If the row no longer exists,
            // WahooReadIndexNotFoundException drops it from the table, and so from the grid,
            // without a message.
            await _callLogContactsTable.RefreshRow(callLogContacts, "select * from CallLogContacts");
            await base.OnReloadRecordAsync(callLogContacts);
        }
        catch(WahooReadIndexNotFoundException indexNotFoundException)
        {
            _callLogContactsTable.Rows.Remove(callLogContacts);
        }
        catch (Exception exception)
        {
            _logger?.LogError(exception, "There was an issue reloading the call log contact record.");

            WpfMessageBox.Show(WpfWindow, "There was an issue reloading the call log contact record.",
                "Reload Error", exception: exception);
        }
    }
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            // The table is configured before the first OnRefreshAsync reads into it.
            WahooTableConfiguration(_callLogContactsTable);

            // A passed int is a contact id to select after the first load. Any other value is
            // ignored.
            if (passed is int callContactId)
            {
                _callContactId = callContactId;
            }

            State = "Search";
            RefreshUserSecurityRights(MenuId.CallLogContacts);
            await OnRefreshAsync(false);

            SearchWindowOnTop();
        }
        catch (Exception exception)
        {
            _logger?.LogError(exception, "Unable to load Call Log Contacts.");

            WpfMessageBox.Show(WpfWindow, "Unable to load Call Log Contacts.", "Load Error",
                exception: exception);
        }
    }
}
