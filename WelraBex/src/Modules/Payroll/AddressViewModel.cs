/*
 * Maintains the address records of one category at a time in a WPF maintenance window, built on a
 * generic maintenance base view model. OnLoadedAsync takes a (category, address id) tuple,
 * configures AddressTable, loads that category's rows through OnRefreshAsync and selects the
 * requested record. Add, cancel, delete and save all work on the shared AddressTable, and
 * _holdPreviousRecord carries the selection from an add to its cancel. Saves check the code and
 * direct-deposit fields before writing, and deletes check for references and run inside a
 * connection transaction. Category 1 is handled as purchase-order addresses and any other category
 * as deduction addresses.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class AddressViewModel : CogMaintBaseViewModel<Address>
{
    /// <summary>
    /// Nullable because the parameterless constructor leaves it unset; every log call uses ?. so
    /// logging is simply skipped then.
    /// </summary>
    private readonly ILogger<AddressViewModel>? _logger;

    /// <summary>
    /// Chains to the parameterless constructor first, then keeps the injected logger.
    /// </summary>
    public AddressViewModel(ILogger<AddressViewModel> logger) : this()
    {
        _logger = logger;
    }

    public AddressViewModel()
    {
    }

    /// <summary>
    /// Shared row set: OnRefreshAsync fills it and binds it to the grid, and every CRUD method
    /// adds, removes or writes rows through it.
    /// </summary>
    public WahooTable<Address> AddressTable { get; set; } = new();

    [ObservableProperty]
    private string _windowTitle = "Address";

    [ObservableProperty]
    private int _helpId;

    /// <summary>
    /// True for any category other than 1; it chooses MenuId.AddressPayroll over
    /// MenuId.AddressTable for rights and confirmations, and help id 42 over 1180.
    /// </summary>
    [ObservableProperty]
    private bool _isPayrollAddress;

    /// <summary>
    /// Selection in effect before OnAddAsync created a row; OnCancelAddAsync returns to it, and a
    /// completed cancel or save clears it.
    /// </summary>
    private Address? _holdPreviousRecord;
    /// <summary>
    /// Stays -1 unless OnLoadedAsync receives a tuple; it filters the refresh query and is stamped
    /// onto new rows.
    /// </summary>
    private int Category { get; set; } = -1;

    #region Validation

    /// <summary>
    /// Fails for a null record as well as for a null or empty code.
    /// </summary>
    private bool ValidateRecord(Address? param) => !string.IsNullOrEmpty(param?.AddressCode);

    #endregion

    #region MaintBaseViewModel

    #region CRUD Operations

    public override async Task OnAddAsync()
    {
        try
        {
            await base.OnAddAsync();

            State = "New";

            // Captured before the pending-changes check, so when that check stops the add this
            // field still holds the current item.
            _holdPreviousRecord = CurrentItem;

            if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
            {
                return;
            }

            // The grid update begun here is closed by DataGridEndUpdate in OnCancelAddAsync or
            // OnSaveChangesAsync.
            DataGridBeginUpdate();

            Address? newAddress = AddressTable.NewRow(true);

            // When NewRow does not yield a new record the add stops here, leaving IsAdding
            // unchanged.
            if (!newAddress.IsNewRecord())
            {
                return;
            }

            // Raised so bindings re-read CanChangeCode now that a new row is being added.
            OnPropertyChanged(nameof(CanChangeCode));

            IsAdding = true;

            // Stamping the window's category means the row matches the Category filter of the
            // refresh query once it is saved.
            newAddress.Category = Category;

            newAddress.WahooModified = WahooRecordStatus.Updated;

            CurrentItem = newAddress;
        }
        catch (Exception oErr)
        {
            _logger?.LogError(oErr, "An error occurred while trying to create a new Address.");
            WpfMessageBox.Show(WpfWindow,
                "An error occurred while trying to create a new Address. Please try again.",
                "Unable To Create A New Address", exception: oErr);
        }
    }

    public override async Task OnCancelAddAsync(Address param)
    {
        // Does nothing for a null record or when the user declines the confirmation.
        if (param == null || !await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?",
                "WelraBex",
                IsPayrollAddress ? MenuId.AddressPayroll : MenuId.AddressTable))
        {
            return;
        }

        try
        {
            UndoTableChanges(AddressTable, param, true);

            DataGridEndUpdate();

            // May restore null when nothing was selected before the add.
            await SetCurrentItem(_holdPreviousRecord);

            _holdPreviousRecord = null;

            await base.OnCancelAddAsync(param);
        }
        catch (Exception oErr)
        {
            _logger?.LogError(oErr, "There was an issue with canceling the new Address.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new Address.", "Cancel Error", exception: oErr);
        }
    }

    public override async Task OnDeleteAsync(Address param)
    {
        if (param == null) return;

        try
        {
            ShowBusy("Deleting Address");
            if (!await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?",
                    "WelraBex",
                    IsPayrollAddress ? MenuId.AddressPayroll : MenuId.AddressTable))
            {
                HideBusy();
                return;
            }

            // A new row was never written to the database, so it is only dropped locally;
            // selection moves to the first row and IsAdding follows whether that row is also new.
            if (param.IsNewRecord())
            {
                AddressTable.DeleteRow(param);
                await OnFirstAsync();
                IsAdding = CurrentItem?.IsNewRecord() ?? false;
                HideBusy();
                return;
            }

            // A record with unsaved edits is refused rather than deleted.
            if (CheckIfWahooRecordHasPendingChanges(param))
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Unable to delete, the Address you are deleting has been modified.",
                    "Issue Deleting Address", exception: null);
                return;
            }

            // Ensure record isn't being used in other tables.
            ShowBusy("Verifying the Address is not being used");

            // Category 1 addresses are referenced by purchase order headers as ship-to or bill-to;
            // a one-row probe into a throwaway table is enough to detect any reference. Other
            // categories go through CheckIfItemExistsAsync instead.
            if (param.Category == 1)
            {
                WahooTable<Address> exists = new();

                // Configured the same way OnLoadedAsync configures AddressTable, so the probe can
                // run its query.
                WahooTableConfiguration(exists);

                exists.Rows.SuppressChangeNotifications = true;

                // ReSharper disable once StringLiteralTypo
                await exists.PrepareWahooQueryAndReadResults(
                    $"select top 1 POHeaderid from {TableNames.POHeader}" +
                    $" where ShipToAddressId={param.AddressId} or BillToAddressId={param.AddressId}", 0);

                // Notifications are switched back on right after the read.
                exists.Rows.SuppressChangeNotifications = false;

                if (exists.Rows.Any())
                {
                    HideBusy(true);
                    WpfMessageBox.Show(WpfWindow, "The data cannot be altered because it is currently being referenced in other records.", "Data in use");
                    return;
                }
            }
            else if (await CheckIfItemExistsAsync(param.AddressCode, DataTypesToVerify.Address, WahooConnection,
                         WpfWindow, false, true))
            {
                HideBusy(true);
                return;
            }

            // Saved so the grid returns to the same position after the row disappears, whether the
            // delete commits or is rolled back and reloaded.
            int? holdIndex = GetDataGridIndex;

            // The returned transaction id is passed to UpdateAsync and then to the Commit or Undo
            // call.
            int transId = await WahooConnection.TransactionMaintAsync(action: TransactionActionEnum.Open);

            try
            {
                AddressTable.DeleteRow(param);

                // The table's connection is swapped for WahooConnection, which owns the open
                // transaction, and put back once UpdateAsync finishes.
                var oldConn = AddressTable.PortalInterfaceCalls;

                AddressTable.PortalInterfaceCalls = WahooConnection;

                await AddressTable.UpdateAsync(transId);

                AddressTable.PortalInterfaceCalls = oldConn;

                await WahooConnection.TransactionMaintAsync(transId, action: TransactionActionEnum.Commit);

                SetDataGridIndex(holdIndex);

                State = "Search";

                IsAdding = false;
            }
            catch
            {
                // Rolls back, reloads from the database to bring back the row already removed
                // locally, restores the grid position and rethrows so the outer handler logs and
                // reports it.
                await WahooConnection.TransactionMaintAsync(transId, action: TransactionActionEnum.Undo);
                await OnRefreshAsync(false);
                SetDataGridIndex(holdIndex);
                throw;
            }
        }
        catch (Exception oErr)
        {
            HideBusy(true);
            _logger?.LogError(oErr, "There was an issue deleting the selected Address.");
            WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected Address. Please try again.",
                "Issue Deleting Payroll Address", exception: oErr);
        }
        finally
        {
            // Runs on every path, including the early returns above.
            HideBusy(true);
        }
    }

    public override async Task OnRefreshAsync(bool reload)
    {
        try
        {
            ShowBusy("Loading Addresses");

            // Kept so the same address can be reselected by id after the reload; if it is null or
            // no longer present, FirstOrDefault yields null and no item is selected.
            int? currentItemId = CurrentItem?.AddressId;

            // Pending changes stop the refresh; the finally block still hides the busy indicator.
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
            {
                return;
            }

            await base.OnRefreshAsync(reload);

            DataGridBeginUpdate();

            // Suppressed during the bulk read and re-enabled only after the rows are bound to the
            // grid.
            AddressTable.Rows.SuppressChangeNotifications = true;

            // Only rows of this window's category are loaded, sorted by code.
            await AddressTable.PrepareWahooQueryAndReadResults($"select * from {TableNames.Address} where Category={Category} order by AddressCode", 0);

            GridItemsSource = AddressTable.Rows;

            AddressTable.Rows.SuppressChangeNotifications = false;

            DataGridEndUpdate();

            await SetCurrentItem(AddressTable.Rows.FirstOrDefault(r => r.AddressId == currentItemId));
        }
        catch (Exception oErr)
        {
            HideBusy(true);
            _logger?.LogError(oErr, "There was an issue with loading the Address table.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with loading the Address table. Please try again.",
                "Load Error", exception: oErr);
        }
        finally
        {
            HideBusy(true);
        }
    }

    public override async Task OnReloadRecordAsync(Address param)
    {
        // A new record has nothing stored to reload.
        if (param == null || param.IsNewRecord())
        {
            return;
        }

        try
        {
            await AddressTable.RefreshRow(param, "select * from Address");
            await base.OnReloadRecordAsync(param);
        }
        catch (WahooReadIndexNotFoundException)
        {
            // When the row can no longer be read back, the local copy is dropped instead of
            // reporting an error.
            AddressTable.Rows.Remove(param);
        }
        catch (Exception oErr)
        {
            _logger?.LogError(oErr, "There was an issue reloading the Address record.");
            WpfMessageBox.Show(WpfWindow, "There was an issue reloading the Address record.", "Reload Error", exception: oErr);
        }
    }

    /// <summary>
    /// Checks run in order: null, empty code, invalid characters, duplicate code for new records,
    /// code change with its duplicate search and rename, then direct-deposit fields; the first
    /// failure shows a message and returns false, and true is returned only after the write.
    /// </summary>
    public override async Task<bool> OnSaveChangesAsync(Address param, bool showSuccessMessage, bool stayOnRecord)
    {
        try
        {
            ShowBusy("Saving changes to Address.");

            // Check required fields
            if (param == null)
            {
                HideBusy(true);
                return false;
            }

            if (!ValidateRecord(param))
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow,
                    $"The Address code was not entered.{Environment.NewLine}" +
                    "Please make sure that the Address code is entered.", "Cannot save");
                return false;
            }

            if (!Validators.IsValidCode(param.AddressCode))
            {
                WpfMessageBox.Show(WpfWindow,
                    $"The Address code contains an invalid character.{Environment.NewLine}Please make sure that the Address code does not contain either an apostrophe (') or a double quote (\").",
                    "Cannot save");
                HideBusy();
                return false;
            }

            // New records are checked through CheckIfItemExistsAsync; the message asks for a code
            // unique across all categories.
            if (param.IsNewRecord())
            {
                if (await CheckIfItemExistsAsync(param.AddressCode, DataTypesToVerify.Address, WahooConnection,
                        WpfWindow, true, false))
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow,
                        $"There is already a Address using the same code.{Environment.NewLine}Please make sure that the Address code is unique across all categories.", "Duplicate Address code");
                    return false;
                }
            }

            // Checking to see if the key (Code) has changed
            object? origCode = AddressTable.GetColumnOriginalValue(param, nameof(Address.AddressCode));

            if (!param.AddressCode.Equals(origCode))
            {
                // Assumed duplicate until the searches show otherwise.
                bool dupKey = true;

                // Look locally first
                var found = AddressTable.Rows.FirstOrDefault(fd =>
                    fd.AddressCode.Equals(param.AddressCode) && !(fd.AddressId == param.AddressId));

                // Look remotely on SqlDb if not found locally
                if (found == null)
                {
                    // The remote lookup covers every Category and reports a duplicate
                    // only when a row comes back.
                    if (await AddressTable.PortalInterfaceCalls.ExecuteScalerAsync(
                            $"select {nameof(Address.AddressCode)} from {TableNames.Address} where {nameof(Address.AddressCode)}='{param.AddressCode}'") == null)
                    {
                        dupKey = false;
                    }
                }

                if (dupKey)
                {
                    WpfMessageBox.Show(WpfWindow, $"There is already a address with the code {param.AddressCode}.{Environment.NewLine}Please make sure that the code is unique across all categories.",
                        "Cannot save");
                    HideBusy();
                    return false;
                }
                // Runs only after both searches find no duplicate; a false result cancels the
                // save.
                if (!await ChangeItemCodeAsync(param.AddressCode, origCode, param.IsNewRecord(), "code", "ChangeAddressCode", false, false))
                {
                    HideBusy();
                    return false;
                }
            }

            // Direct-deposit fields are checked only when a routing number is entered.
            if (!string.IsNullOrEmpty(param.DDRoutingNbr))
            {
                const string accountType = "CS";

                // Example: C123456789 and c123456789 pass, being ten characters with a leading C
                // after upper-casing; S12345678 (nine characters) or X123456789 fail.
                if (param.DDRoutingNbr.Length != 10 || !accountType.Contains(char.ToUpper(param.DDRoutingNbr[0])))
                {
                    WpfMessageBox.Show(WpfWindow,
                        $"Invalid Bank routing number for Direct Deposit. {Environment.NewLine}" +
                        "The Bank routing number for Direct Deposit must start with " +
                        $"{Environment.NewLine}a C (for checking) or an S (for savings) account " +
                        $"{Environment.NewLine}followed by a nine digit routing number.", "Cannot save");
                    HideBusy();
                    return false;
                }

                // An account number is required whenever a routing number is present.
                if (string.IsNullOrEmpty(param.DDAccountNbr))
                {
                    WpfMessageBox.Show(WpfWindow,
                        "The Bank account number for Direct Deposit was not entered. " +
                        $"{Environment.NewLine}Please make sure there is a Bank account number for Direct Deposit " +
                        $"{Environment.NewLine}entered if there is a routing number entered.", "Cannot save");
                    HideBusy();
                    return false;
                }
            }

            DataGridBeginUpdate();

            // Writes only this record's changes.
            await AddressTable.UpdateAsync(param);

            if (showSuccessMessage)
            {
                await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this Address have been saved successfully.", "Changes saved successfully",
                    IsPayrollAddress ? MenuId.AddressPayroll : MenuId.AddressTable);
            }

            IsAdding = false;

            // The add is complete, so there is no earlier selection left to return to.
            _holdPreviousRecord = null;

            // Prepares the DataGrid to be sorted, grouped, etc. after the record is reloaded (OnReloadRecordAsync)
            // so the current record stays selected.
            await OnReloadRecordAsync(param);

            DataGridEndUpdate();

            DataGridEndUpdate();

            if (stayOnRecord)
            {
                // Reselects the saved record only when the caller asks to stay on it.
                await SetCurrentItem(param);
            }

            HideBusy();

            return true;
        }
        catch (Exception oErr)
        {
            HideBusy(true);
            _logger?.LogError(oErr, "There was an issue with saving the changes made to the Address.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with saving the changes made to the Address.", "Save Error", exception: oErr);
            // Reloads the record after a failed save so it reflects its stored values; for new
            // records OnReloadRecordAsync returns without reading.
            await OnReloadRecordAsync(param);
            return false;
        }
    }

    #endregion

    #endregion

    #region GaltezaBaseViewModel

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            // Item1 is the category and Item2 the address id to select; any other argument leaves
            // Category at -1 and the default title.
            if (passed is Tuple<int, int> param)
            {
                Category = param.Item1;

                IsPayrollAddress = Category != 1;

                WindowTitle = (Category == 1 ? "Purchase Order" : "Deduction") + " Address";
            }

            await base.OnLoadedAsync(passed);

            // Must precede OnRefreshAsync, which reads through this table.
            WahooTableConfiguration(AddressTable);

            State = "Search";

            ShowBusy("Please wait while the addresses are being loaded");

            // Rights are loaded before the refresh, using the menu id chosen by the category.
            RefreshUserSecurityRights(IsPayrollAddress ? MenuId.AddressPayroll : MenuId.AddressTable);

            await OnRefreshAsync(false);

            if (passed is Tuple<int, int> param2)
            {
                HelpId = IsPayrollAddress ? 42 : /*Address*/1180;

                // Runs after the refresh so the requested row is already loaded; the id is passed
                // as a string.
                SetCurrentItemFromDelphiStringParameter(AddressTable, param2.Item2.ToString(), nameof(Address.AddressId));
            }

            SearchWindowOnTop();

            HideBusy(true);
        }
        catch (Exception oErr)
        {
            HideBusy(true);
            _logger?.LogError(oErr, "Unable to load Address table.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Address table.", "Load Error", exception: oErr);
        }
    }

    #endregion
}
