/*
 * Runs a WPF maintenance screen for billing codes, backed by a BillingCodes table, a Funds table
 * and shared GL account data. OnLoadedAsync configures both tables and then calls OnRefreshAsync,
 * which reads funds, bill codes and GL accounts and works out each bill code's credit and debit
 * account ids from its eight stored account segment columns. The grid shows either every row of
 * _billCodesTable or a copy holding only rows whose ActiveStatus is "A", depending on IsFiltered.
 * Saving validates the row, checks that both accounts share a fund that exists and that the code
 * is unique, copies the segments back from the chosen accounts, and writes the row.
 * _holdPreviousRecord links Add to Cancel and Save: Add stores the record that was current, Cancel
 * returns to it, and both Cancel and Save clear it.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using Syncfusion.Windows.Controls.Input;
using WahooORM;

namespace WelraBex.Modules.Customers;

public partial class BillCodesViewModel : CogMaintBaseViewModel<BillingCodes>
{
	#region Properties

    /// <summary>
    /// Taken from the GL account data in OnLoadedAsync, so it stays null until load finishes, or
    /// for good when no GL account data was injected.
    /// </summary>
    [ObservableProperty]
    private AccountControlSettings? _accountControlSet;

    /// <summary>
    /// The constructor and OnLoadedAsync give this and DebitFilteredSettings the same instance, so
    /// changing a property on one changes it for both account pickers.
    /// </summary>
    [ObservableProperty]
    private FilterSettings? _creditFilteredSettings;

	[ObservableProperty]
    private FilterSettings? _debitFilteredSettings;

    /// <summary>
    /// The record that was current when Add began, so that cancelling the add can return to it.
    /// </summary>
    private BillingCodes? _holdPreviousRecord;
    
    /// <summary>
    /// Optional: when null, errors are only shown to the user and not logged.
    /// </summary>
    private readonly ILogger<BillCodesViewModel>? _logger;
    /// <summary>
    /// When null, every account lookup below yields null through the null-conditional calls, so
    /// account ids and account objects stay null.
    /// </summary>
    private readonly GlAcctData? _glAcctData;

    /// <summary>
    /// Amount can be typed only while no per-unit price is set; once PriceEach has a value,
    /// UpdateAmount computes it. The property is computed, so it is re-announced by name wherever
    /// its inputs may change.
    /// </summary>
    public bool CanChangeAmount => CurrentItem?.PriceEach == null;

    #endregion Properties

    #region Constructor
    
    /// <summary>
    /// Chains to the parameterless constructor first, so the filter defaults are in place before
    /// the dependencies are stored.
    /// </summary>
    public BillCodesViewModel(ILogger<BillCodesViewModel> logger, GlAcctData? pglAcctData) : this()
    {
        _logger = logger;
        _glAcctData = pglAcctData;
    }
	
	/// <summary>
	/// Used at save to confirm that an account's fund exists; FundNumber is filled in during
	/// refresh from each fund's linked account.
	/// </summary>
	private readonly WahooTable<Funds> _fundsTable = new();
    /// <summary>
    /// Holds every bill code row; the grid shows either its Rows or a filtered copy of them.
    /// </summary>
    private readonly WahooTable<BillingCodes> _billCodesTable = new();

    public BillCodesViewModel()
    {
        AllowFiltering = true;
        // Being filtered means inactive rows are hidden, so the initial state follows the user's
        // show-inactive setting.
        IsFiltered = !AppSettings.UsrShowInactiveItems;
        // Initial picker settings; OnLoadedAsync replaces them with a single instance that sets
        // only ExcludeRetired.
        CreditFilteredSettings = new FilterSettings { ValidAccountTypes = "A", ExcludeRetired = true };
        DebitFilteredSettings = CreditFilteredSettings;
    }
    #endregion Constructor

    /// <summary>
    /// Both account controls push any pending typed input into the record first, so a save or move
    /// started by a hotkey sees the latest account. Matching ignores case through ToUpper, and a
    /// null or unknown command does nothing beyond that flush.
    /// </summary>
    [RelayCommand]
    public void KeyboardShortcut(string? command)
    {
        (WpfWindow as BillCodesWindow)?.CreditAcctControl.ForceRecordUpdate();
        (WpfWindow as BillCodesWindow)?.DebitAcctControl.ForceRecordUpdate();

        switch (command?.ToUpper())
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

            case "ALT+L":
            FilterHotKeyCommand.Execute(IsFiltered);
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

    /// <summary>
    /// Sets Amount to Qty times PriceEach, rounded to 2 places with midpoints away from zero, for
    /// example 3 × 0.125 = 0.375 becomes 0.38. If a price is set but the quantity is null, Amount
    /// is cleared. If there is no price, Amount is left alone for manual entry, which matches
    /// CanChangeAmount.
    /// </summary>
    public void UpdateAmount(BillingCodes billCode)
    {
        if (billCode.Qty != null && billCode.PriceEach != null)
        {
            billCode.Amount = Math.Round(billCode.Qty.GetValueOrDefault() * billCode.PriceEach.GetValueOrDefault(), 2, MidpointRounding.AwayFromZero);
        }
        else if (billCode.PriceEach != null)
        {
            billCode.Amount = null;
        }

        // Named by string because CanChangeAmount is computed and has no generated change
        // notification.
        OnPropertyChanged("CanChangeAmount");
    }

    #region Overrides

    /// <summary>
    /// State and the previous record are set before the pending-changes check, so they are already
    /// set even when that check ends the add.
    /// </summary>
    public override async Task OnAddAsync()
	{
        await base.OnAddAsync();
        State = "New";
        _holdPreviousRecord = CurrentItem;

        if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
        {
            return;
        }

        // Suspends grid updates for the new row; the matching end call comes in OnCancelAddAsync
        // or the extra end call in OnSaveChangesAsync when an add is saved.
        DataGridBeginUpdate();
        CurrentItem = _billCodesTable.NewRow(true);
        // Stops without setting defaults or IsAdding when NewRow did not yield a row flagged for
        // Add.
        if (((WahooRecord?)CurrentItem)?.WahooModified.HasFlag(WahooRecordStatus.Add) != true)
        {
            return;
        }

        OnPropertyChanged("CanChangeCode");
        // New codes start not taxable and with ActiveStatus "A", so they are visible while the
        // grid is filtered.
        CurrentItem.Taxable = false;
        CurrentItem.ActiveStatus = "A";
        IsAdding = true;
        CurrentItem.WahooModified = WahooRecordStatus.Add;
    }
    
    /// <summary>
    /// A new, unsaved row is simply dropped from the local table. An existing row must have no
    /// pending edits and must pass the usage check, and is then deleted inside a transaction on the
    /// window's connection. Any exception is logged and shown, and the finally block hides the busy
    /// indicator on every path.
    /// </summary>
    public override async Task OnDeleteAsync(BillingCodes? item)
    {
        try
        {
            ShowBusy("Deleting Bill Code");
            if (item != null)
            {
                bool confirmation = await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.MaintBillCodes);
                if (!confirmation)
                {
                    HideBusy();
                    return;
                }

                await base.OnDeleteAsync(item);
                // A new record was never written, so no transaction is needed; the row is removed
                // locally and the screen moves to the first record.
                if (item.IsNewRecord())
                {
                    _billCodesTable.DeleteRow(item);
                    await OnFirstAsync();
                    IsAdding = item.IsNewRecord();
                    HideBusy();
                    return;
                }

                // Refuses to delete a row with pending edits, so those edits are not silently
                // thrown away.
                if (CheckIfWahooRecordHasPendingChanges(item))
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow, "Unable to delete, the Bill Code you are deleting has been modified.", "Issue Deleting Bill Code", MessageBoxButton.OK, MessageBoxImage.Error, exception: null);
                    return;
                }

                ShowBusy("Verifying the Bill Code is not being used");
                // A true result from the usage check ends the delete without touching the row.
                bool validDeletion = await CheckIfItemExistsAsync(item.BillCode, DataTypesToVerify.BillCode, WahooConnection, WpfWindow, false, true);
                if (validDeletion)
                {
                    HideBusy();
                    return;
                }

                HideBusy();
                // Keeps the grid position so the selection can return to the same place after the
                // grid is rebuilt or refreshed.
                int? holdIndex = GetDataGridIndex;
                int transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
                try
                {
                    _billCodesTable.DeleteRow(item);
                    // Points the table at the window's connection for the write, so the delete
                    // runs inside the transaction begun on that connection; the previous
                    // connection is put back afterward.
                    var oldConn = _billCodesTable.PortalInterfaceCalls;
                    _billCodesTable.PortalInterfaceCalls = WahooConnection;
                    await _billCodesTable.UpdateAsync(transId);
                    _billCodesTable.PortalInterfaceCalls = oldConn;
                    await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
                    // The grid source is rebuilt after the commit, so the deleted row also leaves
                    // a filtered copy.
                    await OnFilterAsync(IsFiltered);
                    SetDataGridIndex(holdIndex);
                    State = "Search";
                    IsAdding = false;
                    await base.OnDeleteAsync(item);
                }
                catch
                {
                    // Rolls back, reloads the table so local rows match the database again,
                    // restores the selection, and rethrows so the outer handler logs the error and
                    // shows it.
                    await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                    await OnRefreshAsync(false);
                    SetDataGridIndex(holdIndex);
                    throw;
                }
            }
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue deleting the selected bill code.");
            WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected bill code.", "Issue Deleting Bill Code", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
        finally
        {
            HideBusy(true);
        }
    }

    public override async Task OnCancelAddAsync(BillingCodes? billCode)
    {
        // Goes on only for a non-null row and a confirmation result other than default.
        if (billCode == null || await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", "WelraBex", MenuId.MaintBillCodes) == default)
        {
            return;
        }

        UndoTableChanges(_billCodesTable, billCode, true);
        // Ends the grid update begun in OnAddAsync.
        DataGridEndUpdate();
        // Account objects are looked up again from the reverted ids, so the pickers show values
        // that match them.
        billCode.CreditAccount = _glAcctData?.GetGlAcctsFromId(billCode.CreditAccountId);
        billCode.DebitAccount = _glAcctData?.GetGlAcctsFromId(billCode.DebitAccountId);
        // Returns to the record that was current before Add.
        await SetCurrentItem(_holdPreviousRecord);
        _holdPreviousRecord = null;
        await base.OnCancelAddAsync(billCode);
    }
    
    /// <summary>
    /// A bool parameter rebuilds the grid source: true gives a new collection of rows whose
    /// ActiveStatus is "A", false gives the table's own Rows. In Search or Modify state the same
    /// record is reselected by BillingCodesId, and if it was filtered out the first record is
    /// selected. A parameter that is not a bool skips all of this and goes straight to the base
    /// handler.
    /// </summary>
    public override async Task OnFilterAsync(object? param)
    {
        if (param is bool isFiltered)
        {
            ShowBusy("Filtering Items");
            IsFiltered = isFiltered;
            var keepItem = CurrentItem;
            GridItemsSource = isFiltered ? _billCodesTable.Rows.Where(wh => wh.ActiveStatus == "A").ToWahooObservableCollection() : _billCodesTable.Rows;
            if (State is "Search" or "Modify" && GridItemsSource is SynchronizedObservableCollection<BillingCodes> list && keepItem != null)
            {
                await SetCurrentItem(list.FirstOrDefault(fd => fd.BillingCodesId == keepItem.BillingCodesId));
                if (CurrentItem == null)
                {
                    await OnFirstAsync();
                }
            }

            HideBusy();
        }

        await base.OnFilterAsync(param);
    }

    /// <summary>
    /// Each check that fails shows a warning, hides the busy indicator and returns false, in this
    /// order: code present, no quote characters, type present, status present. After that, any code
    /// other than NOBILL (ignoring case) needs both accounts in the same existing fund, and NOBILL
    /// needs the type CASH RECEIPTING.
    /// </summary>
    public override async Task<bool> OnSaveChangesAsync(BillingCodes? param, bool showSuccessMessage, bool stayOnRecord)
    {
        if (param == null)
        {
            return false;
        }

        try
        {
            ShowBusy("Saving Bill code");
            if (string.IsNullOrEmpty(param.BillCode))
            {
                WpfMessageBox.Show(WpfWindow, "The Bill code was not entered." + Environment.NewLine + "Please make sure that the Bill code is entered.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning, exception: null);
                HideBusy();
                return false;
            }

            if (!Validators.IsValidCode(param.BillCode))
            {
                WpfMessageBox.Show(WpfWindow, "The bill code contains an invalid character." + Environment.NewLine + "Please make sure that the bill code does not contain either an apostrophe (') or a double quote (\").", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning, exception: null);
                HideBusy();
                return false;
            }

            if (string.IsNullOrEmpty(param.BillCodeType))
            {
                WpfMessageBox.Show(WpfWindow, "The bill code type was not entered." + Environment.NewLine + "Please make sure that the bill code type is entered.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning, exception: null);
                HideBusy();
                return false;
            }

            if (string.IsNullOrEmpty(param.ActiveStatus))
            {
                WpfMessageBox.Show(WpfWindow, "The Active Status was not entered." + Environment.NewLine + "Please make sure that the Active Status is entered.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning, exception: null);
                HideBusy();
                return false;
            }

            if (!string.Equals(param.BillCode, "NOBILL", StringComparison.OrdinalIgnoreCase))
            {
                // A null id and a zero id both count as no account entered.
                if (param.CreditAccountId == null || param.CreditAccountId == default)
                {
                    WpfMessageBox.Show(WpfWindow, "The credit account number was not entered." + Environment.NewLine + "Please make sure that the credit account number is entered.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning, exception: null);
                    HideBusy();
                    return false;
                }

                if (param.DebitAccountId == null || param.DebitAccountId == default)
                {
                    WpfMessageBox.Show(WpfWindow, "The debit account number was not entered." + Environment.NewLine + "Please make sure that the debit account number is entered.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning, exception: null);
                    HideBusy();
                    return false;
                }

                GLAccts? credAcct = _glAcctData?.GetGlAcctsFromId(param.CreditAccountId);
                GLAccts? debtAcct = _glAcctData?.GetGlAcctsFromId(param.DebitAccountId);
                // Acct1 serves as the fund number here, the same segment refresh copies into each
                // fund's FundNumber.
                if (!string.Equals(credAcct?.Acct1, debtAcct?.Acct1, StringComparison.CurrentCulture))
                {
                    WpfMessageBox.Show(WpfWindow, "The bill code's credit and debit account are in different funds." + Environment.NewLine + "Please make sure the accounts are in the same fund.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning, exception: null);
                    HideBusy();
                    return false;
                }
                
                // Relies on FundNumber values set during OnRefreshAsync; a fund whose linked
                // account did not resolve keeps whatever FundNumber it was loaded with.
                if (!_fundsTable.Rows.Any(fd => string.Equals(fd.FundNumber, credAcct?.Acct1, StringComparison.CurrentCulture)))
                {
                    WpfMessageBox.Show(WpfWindow, "The bill code's credit account fund does not exist." + Environment.NewLine + "Please make sure the fund exists.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning, exception: null);
                    HideBusy();
                    return false;
                }

                if (!_fundsTable.Rows.Any(fd => string.Equals(fd.FundNumber, debtAcct?.Acct1, StringComparison.CurrentCulture)))
                {
                    WpfMessageBox.Show(WpfWindow, "The bill code's debit account fund does not exist." + Environment.NewLine + "Please make sure the fund exists.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning, exception: null);
                    HideBusy();
                    return false;
                }
            }
            else if (!param.BillCodeType.Equals("CASH RECEIPTING", StringComparison.OrdinalIgnoreCase))
            {
                WpfMessageBox.Show(WpfWindow, "The bill code type was invalid." + Environment.NewLine + "Please make sure that the no bill code has a type of cash receipting.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning, exception: null);
                HideBusy();
                return false;
            }

            // Uniqueness is checked only when the code differs from the table's original value.
            // Another local row with the same code (case-sensitive) marks a duplicate straight
            // away. Otherwise the database is queried, with apostrophes doubled inside the
            // literal, and any non-null result is also a duplicate.
            object origCode = _billCodesTable.GetColumnOriginalValue(param, "BillCode");
            if (!param.BillCode.Equals(origCode))
            {
                bool dupKey = true;
                if (_billCodesTable.Rows.FirstOrDefault(fd => fd.BillCode.Equals(param.BillCode) && fd.BillingCodesId != param.BillingCodesId) == null)
                {
                    object? dupKeyObj = await _billCodesTable.PortalInterfaceCalls.ExecuteScalerAsync("SELECT Billcode From BillingCodes WHERE BillCode='" + param.BillCode.Replace("'", "''") + "'");
                    if (dupKeyObj == null)
                    {
                        dupKey = false;
                    }
                }

                if (dupKey)
                {
                    WpfMessageBox.Show(WpfWindow, "There is already a bill code with the code " + param.BillCode + "." + Environment.NewLine + "Please make sure that the bill code is unique.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning, exception: null);
                    HideBusy();
                    return false;
                }
                
                // Passes the new and old codes and whether the row is new; a false result ends the
                // save without writing.
                bool itemChanged = await ChangeItemCodeAsync(param.BillCode, origCode, param.IsNewRecord(), "bill code", "ChangeBillCode", false, true);
                if (!itemChanged)
                {
                    HideBusy();
                    return false;
                }
            }
            
            // These checks also apply to NOBILL: a zero id is rejected here, while a null id
            // passes.
            if (param.CreditAccountId == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Invalid Credit Account number.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning, exception: null);
                HideBusy();
                return false;
            }
            
            if (param.DebitAccountId == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Invalid Debit Account number.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning, exception: null);
                HideBusy();
                return false;
            }

            // The stored CRAcct1 to CRAcct8 columns are filled from the chosen account's segments,
            // or all set to null if the id does not resolve. Refresh and reload later work out
            // CreditAccountId from these columns.
            GLAccts? creditAcct = _glAcctData?.GetGlAcctsFromId(param.CreditAccountId);
            if (creditAcct != null)
            {
                param.CRAcct1 = creditAcct.Acct1;
                param.CRAcct2 = creditAcct.Acct2;
                param.CRAcct3 = creditAcct.Acct3;
                param.CRAcct4 = creditAcct.Acct4;
                param.CRAcct5 = creditAcct.Acct5;
                param.CRAcct6 = creditAcct.Acct6;
                param.CRAcct7 = creditAcct.Acct7;
                param.CRAcct8 = creditAcct.Acct8;
            }
            else
            {
                param.CRAcct1 = param.CRAcct2 = param.CRAcct3 = param.CRAcct4 = param.CRAcct5 = param.CRAcct6 = param.CRAcct7 = param.CRAcct8 = null;
            }

            // Same copy for the debit side into DRAcct1 to DRAcct8.
            GLAccts? debitAcct = _glAcctData?.GetGlAcctsFromId(param.DebitAccountId);
            if (debitAcct != null)
            {
                param.DRAcct1 = debitAcct.Acct1;
                param.DRAcct2 = debitAcct.Acct2;
                param.DRAcct3 = debitAcct.Acct3;
                param.DRAcct4 = debitAcct.Acct4;
                param.DRAcct5 = debitAcct.Acct5;
                param.DRAcct6 = debitAcct.Acct6;
                param.DRAcct7 = debitAcct.Acct7;
                param.DRAcct8 = debitAcct.Acct8;
            }
            else
            {
                param.DRAcct1 = param.DRAcct2 = param.DRAcct3 = param.DRAcct4 = param.DRAcct5 = param.DRAcct6 = param.DRAcct7 = param.DRAcct8 = null;
            }

            DataGridBeginUpdate();
            await _billCodesTable.UpdateAsync(param);
            if (showSuccessMessage)
            {
                await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this bill code have been saved successfully.", "Changes saved successfully", MenuId.MaintBillCodes);
            }

            // IsAdding is read before it is cleared: an add began its own grid update in
            // OnAddAsync on top of the one begun here, so two end calls balance both.
            var wasAdding = IsAdding;
            IsAdding = false;
            _holdPreviousRecord = null;
            await OnReloadRecordAsync(param);
            DataGridEndUpdate();
            if (wasAdding) DataGridEndUpdate();
            // Rebuilds a filtered grid, so a row saved as inactive drops out of view; State
            // "Modify" makes OnFilterAsync keep the same row selected when it is still shown.
            if (IsFiltered)
            {
                State = "Modify";
                await OnFilterAsync(true);
            }

            if (stayOnRecord)
            {
                await SetCurrentItem(param);
            }

            HideBusy();
            return true;
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue with saving the changes made to the bill code.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with saving the changes made to the bill code.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            // Reloads the row from the database after a failure, so it shows stored values rather
            // than the rejected edits.
            await OnReloadRecordAsync(param);
            return false;
        }
    }
    
    /// <summary>
    /// Null rows and unsaved new rows are skipped because they have no stored copy to read.
    /// </summary>
    public override async Task OnReloadRecordAsync(BillingCodes? billCode)
    {
        if (billCode == null || billCode.IsNewRecord())
        {
            return;
        }
        
        try
        {
            await _billCodesTable.RefreshRow(billCode, "SELECT * FROM BillingCodes");
            // Works out account ids from the stored segment columns, in the same way as
            // OnRefreshAsync, then looks up the account objects from those ids.
            billCode.CreditAccountId = _glAcctData?.GetAccountId(billCode.CRAcct1, billCode.CRAcct2, billCode.CRAcct3, billCode.CRAcct4, billCode.CRAcct5, billCode.CRAcct6, billCode.CRAcct7, billCode.CRAcct8);
            billCode.CreditAccount = _glAcctData?.GetGlAcctsFromId(billCode.CreditAccountId);
            billCode.DebitAccountId = _glAcctData?.GetAccountId(billCode.DRAcct1, billCode.DRAcct2, billCode.DRAcct3, billCode.DRAcct4, billCode.DRAcct5, billCode.DRAcct6, billCode.DRAcct7, billCode.DRAcct8);
            billCode.DebitAccount = _glAcctData?.GetGlAcctsFromId(billCode.DebitAccountId);
            billCode.WahooModified = WahooRecordStatus.Modified;
            await base.OnReloadRecordAsync(billCode);
            OnPropertyChanged("CanChangeAmount");
        }
        catch (WahooReadIndexNotFoundException)
        {
            // The row no longer exists in the database, so it is removed from the local rows.
            _billCodesTable.Rows.Remove(billCode);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue reloading the bill code.");
            WpfMessageBox.Show(WpfWindow, "There was an issue reloading the bill code.", "Reload Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }
    
    public override async Task OnRefreshAsync(bool reload)
    {
        int? currentItemIndex = null;
        try
        {
            ShowBusy("Loading Bill codes");
            // Holds the current row's BillingCodesId, not a grid position, and uses it to reselect
            // that row after reloading.
            currentItemIndex = CurrentItem?.BillingCodesId;
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
            {
                return;
            }

            await DoCheckIfWahooRecordHasPendingChanges(CurrentItem);
            await base.OnRefreshAsync(reload);
            // Change notifications and grid updates are suspended while whole tables are read, and
            // the bill code rows and the grid are re-enabled once all rows are filled.
            _billCodesTable.Rows.SuppressChangeNotifications = true;
            DataGridBeginUpdate();
            _fundsTable.Rows.SuppressChangeNotifications = true;
            await _fundsTable.PrepareWahooQueryAndReadResults("Select * from Funds");
            await _billCodesTable.PrepareWahooQueryAndReadResults("select * from BillingCodes");
            // GL data must be loaded before the loops below, because they resolve every id through
            // it.
            if (_glAcctData != null)
            {
                await _glAcctData.LoadDataAsync(WahooConnection!, false);
            }

            // Gives each fund the Acct1 segment of its linked account as FundNumber, which is what
            // the save checks compare against.
            foreach (Funds fund in _fundsTable.Rows)
            {
                GLAccts? fundAccount = _glAcctData?.GetGlAcctsFromId(fund.AccountLink);
                if (fundAccount != null)
                {
                    fund.FundNumber = fundAccount.Acct1;
                }
            }

            // Runs in parallel; each pass writes only to its own row and reads the shared GL data.
            _billCodesTable.Rows.AsParallel().ForAll(bc =>
            {
                bc.WahooModified = WahooRecordStatus.Modified;
                bc.CreditAccountId = _glAcctData?.GetAccountId(bc.CRAcct1, bc.CRAcct2, bc.CRAcct3, bc.CRAcct4, bc.CRAcct5, bc.CRAcct6, bc.CRAcct7, bc.CRAcct8);
                bc.CreditAccount = _glAcctData?.GetGlAcctsFromId(bc.CreditAccountId);
                bc.DebitAccountId = _glAcctData?.GetAccountId(bc.DRAcct1, bc.DRAcct2, bc.DRAcct3, bc.DRAcct4, bc.DRAcct5, bc.DRAcct6, bc.DRAcct7, bc.DRAcct8);
                bc.DebitAccount = _glAcctData?.GetGlAcctsFromId(bc.DebitAccountId);
                bc.WahooModified = WahooRecordStatus.Modified;
            });

            // Each refresh resets the filter from the user setting, discarding any earlier toggle.
            IsFiltered = !AppSettings.UsrShowInactiveItems;
            GridItemsSource = IsFiltered ? _billCodesTable.Rows.Where(wh => wh.ActiveStatus == "A").ToWahooObservableCollection() : _billCodesTable.Rows;
            _billCodesTable.Rows.SuppressChangeNotifications = false;
            DataGridEndUpdate();
            // If the earlier row is gone, or nothing was selected, FirstOrDefault gives null.
            await SetCurrentItem(_billCodesTable.Rows.FirstOrDefault(fd => fd.BillingCodesId == currentItemIndex));
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue with loading the bill codes table.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with loading the bill codes table.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            // A failed load closes the window, with IsLoadedCompleted set before the close.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
        finally
        {
            HideBusy(true);
        }
    }
    
    public override Task OnCurrentItemChangedAsync(BillingCodes? oldValue, BillingCodes? newValue)
    {
        // CanChangeAmount depends on CurrentItem, so it is re-announced whenever the current item
        // changes.
        OnPropertyChanged("CanChangeAmount");
        return base.OnCurrentItemChangedAsync(oldValue, newValue);
    }
    
    /// <summary>
    /// Both tables are configured before OnRefreshAsync reads them, and only then is the record
    /// named by the passed string selected by its BillCode column. The account settings and picker
    /// filters are applied last, replacing the constructor's filter settings with one shared
    /// instance that sets only ExcludeRetired.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            ShowBusy("Loading Bill codes");
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.MaintBillCodes);
            WahooTableConfiguration(_billCodesTable);
            WahooTableConfiguration(_fundsTable);
            State = "Search";
            await OnRefreshAsync(false);
            SetCurrentItemFromDelphiStringParameter(_billCodesTable, passed?.ToString(), "BillCode");
            AccountControlSet = _glAcctData?.AccountCtrlSettings;
            CreditFilteredSettings = new FilterSettings { ExcludeRetired = true };
            DebitFilteredSettings = CreditFilteredSettings;
            HideBusy();
            SearchWindowOnTop();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Bill Codes.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Bill Codes.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }
    #endregion Overrides
}
