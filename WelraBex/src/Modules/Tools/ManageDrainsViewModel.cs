using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using WahooORM;

namespace WelraBex.Modules.Tools;

public partial class ManageDrainsViewModel : CogMaintBaseViewModel<Drains>
{
    //These variables are used to hold values on the record for
    //rollbacks, in case a transaction fails.
    private Drains? _holdPreviousRecord;

    /// <summary>
    /// Single table instance shared by the grid, add, save and delete, so rows added or removed
    /// here show up directly in the grid.
    /// </summary>
    private readonly WahooTable<Drains> _drainsTable = new();

    private readonly ILogger<ManageDrainsViewModel>? _logger;

    private readonly GlAcctData? _glAcctData;
    
    [ObservableProperty]
    public partial AccountControlSettings? AccountControlSet { get; set; }

    [ObservableProperty]
    public partial FilterSettings? RevenueFilteredSettings { get; set; }

    [ObservableProperty]
    public partial FilterSettings? AssetFilteredSettings { get; set; }

    public ManageDrainsViewModel()
    {
    }

    public ManageDrainsViewModel(ILogger<ManageDrainsViewModel>? logger,
                                 GlAcctData? pglAcctData = null)
        :this()
    {
        _logger = logger;
        _glAcctData = pglAcctData;
    }

    /// <summary>
    /// Checks only the name; the two account links are checked separately in OnSaveChangesAsync so
    /// each gets its own message.
    /// </summary>
    private static bool ValidateRecord(Drains? item)
    {
        if (string.IsNullOrEmpty(item?.Name))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Both account controls are forced to push their values into the record first, so a shortcut
    /// such as Alt+S saves what is typed rather than stale links.
    /// </summary>
    [RelayCommand]
    private void KeyboardShortcut(string? command)
    {
        (WpfWindow as ManageDrainsWindow)?.BankAcctControl.ForceRecordUpdate();
        (WpfWindow as ManageDrainsWindow)?.InterestAcctControl.ForceRecordUpdate();
        // Matching is case-insensitive because the command is upper-cased; an unknown command
        // falls through and does nothing.
        switch (command.ToUpper())
        {
            case "ALT+E":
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

    public override async Task OnAddAsync()
    {
        try
        {
            // State is set to New before the pending-changes check, so it stays New even when that
            // check returns early.
            State = "New";

            //when you add a new record, take the old current record, and hold it to a temp variable.
            _holdPreviousRecord = CurrentItem;

            //You need to check here to see if the record you are currently on has any changes that need to be saved first.
            if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
            {
                return;
            }

            DataGridBeginUpdate();
            // Anything but a row flagged NewRow is treated as a failed add, and IsAdding is left
            // unchanged.
            CurrentItem = _drainsTable.NewRow(true);
            if (!(CurrentItem?.WahooModified.HasFlag(WahooRecordStatus.NewRow) ?? false))
            {
                return;
            }
            
            IsAdding = true;
            // CanChangeCode depends on IsAdding, so its binding has to be refreshed by hand.
            OnPropertyChanged(nameof(CanChangeCode));                    

            //new row created. Set status and continue
            CurrentItem.WahooModified = WahooRecordStatus.NewRow;
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "An error occurred while trying to create a new Drain.");
            WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new Drain. Please try again.", "Unable To Create New Drain", icon: MessageBoxImage.Error, ex: e);
        }
    }

    public override async Task OnCancelAddAsync(Drains? param)
    {
        // A null record or a declined confirmation leaves everything as it was.
        if (param == null || !await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", "WelraBex"))
        {
            return;
        }

        try
        {
            // The unsaved row is undone before the grid update is closed, so the grid never shows
            // the discarded row as a live record.
            UndoTableChanges(_drainsTable, param, true);

            DataGridEndUpdate();

            // Returns to the record that was current before Add; the hold is cleared so a later
            // cancel cannot jump back to it.
            await SetCurrentItem(_holdPreviousRecord);
            _holdPreviousRecord = null;


            await base.OnCancelAddAsync(CurrentItem);
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue with canceling the new Drain.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new Drain.", "Cancel Error", icon: MessageBoxImage.Error, ex: e);
        }
    }

    public override async Task OnDeleteAsync(Drains? param)
    {
        if (param == null)
        {
            return;
        }

        try
        {
            ShowBusy("Deleting Drain.");

            if (!await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex"))
            {
                HideBusy();
                return;
            }

            // A row never written to the database is only removed from the table; no usage check
            // or transaction is needed.
            if (param.IsNewRecord())
            {
                _drainsTable.DeleteRow(param);
                await OnFirstAsync();
                // After moving to the first row, the adding flag follows whether that row is
                // itself still unsaved.
                IsAdding = CurrentItem?.IsNewRecord() ?? false;
                HideBusy();
                return;
            }

            // A modified record is refused rather than deleted, so unsaved edits are not lost
            // silently.
            if (CheckIfWahooRecordHasPendingChanges(param))
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Unable to delete, the Drain you are deleting has been modified.",
                                   "Issue Deleting Drain", icon: MessageBoxImage.Error);
                return;
            }

            ShowBusy("Verifying the Drain is not being used");
            //Call stored procedure to verify if item is being used.
            if (await CheckIfItemExistsAsync(param.DrainId.ToString(),
                                              DataTypesToVerify.Drains, WahooConnection, WpfWindow))
            {
                // Anything other than false from the usage check stops the delete; no transaction
                // has been opened yet.
                HideBusy(true);
                return;
            }
            HideBusy();

            //call stored procedure to delete any transactions.
            var holdIndex = GetDataGridIndex;
            int transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
            try
            {
                _drainsTable.DeleteRow(param);

                // The table is pointed at the shared connection for the update, so the delete runs
                // inside the transaction opened on WahooConnection, then its own connection is put
                // back.
                var oldConn = _drainsTable.PortalInterfaceCalls;
                _drainsTable.PortalInterfaceCalls = WahooConnection;
                await _drainsTable.UpdateAsync(transId);
                _drainsTable.PortalInterfaceCalls = oldConn;
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);

                SetDataGridIndex(holdIndex);

                State = "Search";
                IsAdding = false;
            }
            catch
            {
                // On failure the delete is rolled back and the table reloaded, because the row was
                // already removed from the in-memory table; the exception is rethrown for the
                // outer handler to report.
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                await OnRefreshAsync(false);
                SetDataGridIndex(holdIndex);
                throw;
            }
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "There was an issue with deleting the Drain.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with deleting the Drain.",
                                "Save Error", icon: MessageBoxImage.Error, ex: e);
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
            ShowBusy("Loading Drains");

            // Only the id is kept, since the row objects are replaced by the reload.
            var currentItemDrainId = CurrentItem?.DrainId;

            //When reloading the data, first thing is to check if the current record has
            //any changes that need to be saved or rolled back first.
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
            {
                return;
            }

            //if calling this, base might have data that needs to be populated too.
            await base.OnRefreshAsync(reload);

            // The grid is bound to the table rows before the read fills them.
            GridItemsSource = _drainsTable.Rows;

            DataGridBeginUpdate();

            //first get the _drinsTable populated
            await _drainsTable.PrepareWahooQueryAndReadResults("select * from Drains");

            if (_glAcctData != null)
            {
                await _glAcctData.LoadDataAsync(WahooConnection);
            }

            // "R" and "A" limit the two account pickers to the account types each link expects;
            // retired accounts are kept so existing links still resolve.
            RevenueFilteredSettings = new FilterSettings { ExcludeRetired = false, ValidAccountTypes = "R" };
            AssetFilteredSettings = new FilterSettings { ExcludeRetired = false, ValidAccountTypes = "A" };

            //now for each item row, attach the resolve accounts to the column.
            foreach (var d in _drainsTable.Rows)
            {
                // Without GL data loaded, both resolved accounts stay null.
                d.ResolvedBankAccount = _glAcctData?.GetGlAcctsFromId(d.BankAccountLink);
                d.ResolvedInterestRevenueAccount = _glAcctData?.GetGlAcctsFromId(d.InterestAccountLink);
            }
            
            AccountControlSet = _glAcctData?.AccountCtrlSettings;

            DataGridEndUpdate();
            
            //If possible set the new row to the same position it was before it was reloaded.
            await SetCurrentItem(_drainsTable.Rows.FirstOrDefault(d => d.DrainId == currentItemDrainId));
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue with loading the Drains table.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with loading the Drains table.",
                                "Load Error", icon: MessageBoxImage.Error, ex: e);
        }
        finally
        {
            HideBusy(true);
        }
    }

    public override async Task OnReloadRecordAsync(Drains? item)
    {
        // New rows have nothing in the database to reload from.
        if (item == null || item.IsNewRecord())
        {
            return;
        }

        try
        {
            //Fill out the current item with updated data.
            await _drainsTable.RefreshRow(item, "select * from Drains");
            // After the refresh the row is marked as filled from the database, which clears any
            // pending-change status.
            item.WahooModified = WahooRecordStatus.FilledOutRow;
            await base.OnReloadRecordAsync(item);
        }
        catch (WahooReadIndexNotFoundException)
        {
            //record was not found on reload. Must have been deleted. So remove from table rows
            _drainsTable.Rows.Remove(item);
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue reloading the Drain record.");
            WpfMessageBox.Show(WpfWindow, "There was an issue reloading the Drain record.",
                                "Reload Error", icon: MessageBoxImage.Error, ex: e);
        }
    }

    public override async Task<bool> OnSaveChangesAsync(Drains? param, bool showSuccessMessage, bool stayOnRecord)
    {
        if (param == null)
        {
            return false;
        }

        try
        {
            ShowBusy("Saving changes to Drain.");

            if (!ValidateRecord(param))
            {
                WpfMessageBox.Show(WpfWindow,
                                   "The Drain name was not entered." + Environment.NewLine + "Please make sure that the Drain name is entered.",
                                   "Cannot save", icon: MessageBoxImage.Warning);
                HideBusy();
                return false;
            }

            // A link of 0 means no account was chosen; a drain needs both accounts to be saved.
            if(param.BankAccountLink == 0)
            {
                WpfMessageBox.Show(WpfWindow,
                                   "The bank account number is invalid.",
                                   "Cannot save", icon: MessageBoxImage.Warning);
                HideBusy();
                return false;
            }

            if (param.InterestAccountLink == 0)
            {
                WpfMessageBox.Show(WpfWindow,
                                   "The interest revenue account number is invalid.",
                                   "Cannot save", icon: MessageBoxImage.Warning);
                HideBusy();
                return false;
            }

            DataGridBeginUpdate();
            // DataGridBeginUpdate here is balanced by the two DataGridEndUpdate calls below, one
            // of which also closes the update left open by OnAddAsync.
            await _drainsTable.UpdateAsync(param);

            if (showSuccessMessage)
            {
                await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this Drain have been saved successfully.", "Changes saved successfully");
            }

            IsAdding = false;
            _holdPreviousRecord = null;
            // Reloading after the save picks up values the database set, such as a new DrainId.
            await OnReloadRecordAsync(param);

            DataGridEndUpdate();
            DataGridEndUpdate();

            if (stayOnRecord)
            {
                await SetCurrentItem(param);
            }

            return true;
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue with saving the changes made to the Drain.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with saving the changes made to the Drain.",
                                "Save Error", icon: MessageBoxImage.Error, ex: e);

            //Reload the current record in the grid and show all the changes, so that the user can retry.
            await OnReloadRecordAsync(param);
            return false;
        }
        finally
        {
            HideBusy(true);
        }
    }

    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);

            //Sets up the state of the data, you most likely just
            //want to flag it to search, so the user knows they must
            //click the find button to search for a record.
            State = "Search";

            //Gets the security rights that are given to a user for the specified object
            //type. (When below is blank it knows it to get the menuid of the window type.
            //but you could specify the menuId if you wanted to.
            RefreshUserSecurityRights(MenuId.ManageDrains);

            //Verify that the column headers passed have the valid data, if not, throw exception on the window
            //and stop loading.
            WahooTableConfiguration(_drainsTable);
            
            GridItemsSource = _drainsTable.Rows;

            await OnRefreshAsync(false);
            
            //Move the current selected window on top of all windows
            SearchWindowOnTop();
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "Unable to load Manage Drains.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Manage Drains.", "Load Error", icon: MessageBoxImage.Error, ex: e);
        }
    }
}
