/*
 * Runs the Customers maintenance window: it loads every customer and all customer contacts,
 * attaches each customer's contacts and default GL account to its record, and hands the rows to
 * the grid, filtered to active customers when filtering is on. The base class calls the overrides
 * for add, cancel, save, delete, reload, refresh, filter and document management. Those overrides
 * share the customers table, the record held during an add, and the busy and grid-update state, so
 * each one pairs ShowBusy with HideBusy and DataGridBeginUpdate with DataGridEndUpdate. Relay
 * commands handle keyboard shortcuts, transaction history and contact rows.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using Galteza.Data.CustomData;
using WelraBex.Common;
using SharedCode;
using System.Data;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.Customers;

public partial class CustomersViewModel : CogMaintBaseViewModel<Galteza.Data.Tables.Customers>
{
    #region Fields and Properties
    /// <summary>
    /// GL account control settings taken from the account data after loading, for the window's
    /// account entry.
    /// </summary>
    [ObservableProperty]
    private Galteza.Data.Common.AccountControlSettings _accountControlSet;

    /// <summary>
    /// Bound filter options for the view; nothing in this class reads or writes them.
    /// </summary>
    [ObservableProperty]
    private FilterSettings _filteredSettings;

    /// <summary>
    /// Index of the selected tab; an add resets it to the first tab.
    /// </summary>
    [ObservableProperty]
    private int _selectedTabIndex;

    /// <summary>
    /// Lower bound for the history search; null means no lower limit. Loading sets it to the fiscal
    /// year start when one is configured.
    /// </summary>
    [ObservableProperty]
    private DateTime? _historyBeginDate;

    /// <summary>
    /// Upper bound for the history search; null means today is used.
    /// </summary>
    [ObservableProperty]
    private DateTime? _historyEndDate;

    //Offering both a parameter and parameter-less constructor, helps to support design time when requesting the design time data. 
    public CustomersViewModel(ILogger<CustomersViewModel> logger, GlAcctData pglAcctData) : this()
    {
        // Both dependencies are nullable, so the parameterless path used at design time leaves
        // them null and every use below goes through a null-conditional.
        _logger = logger;
        // Supplies account id lookups and account settings; refresh loads its data before the
        // per-customer account lookups.
        _glAcctData = pglAcctData;
    }

    /// <summary>
    /// Null when the parameterless constructor is used alone, which is why every log call uses ?.
    /// </summary>
    private readonly ILogger<CustomersViewModel>? _logger;
    /// <summary>
    /// Holds every customer contact from one query; refresh splits its rows out to each customer's
    /// own contacts table.
    /// </summary>
    private readonly WahooTable<Galteza.Data.Tables.Contacts> _customerContactsList = new();
    /// <summary>
    /// Master list of all customers loaded by refresh; the grid shows either this list or a
    /// filtered copy of it.
    /// </summary>
    private readonly WahooTable<Galteza.Data.Tables.Customers> _customersTable = new();
    private readonly GlAcctData? _glAcctData;
    /// <summary>
    /// Record that was current before an add started; cancel restores it, and a save or cancel
    /// clears it.
    /// </summary>
    private Galteza.Data.Tables.Customers? _holdPreviousRecord;
    /// <summary>
    /// GL transactions for the current customer, filled by ShowHistory and cleared whenever the
    /// customer changes or an add starts.
    /// </summary>
    public WahooTable<Galteza.Data.Tables.GLTrans> CustomerTransactionHistory { get; } = new();
    /// <summary>
    /// One IPC message object reused for every document management request; its fields are
    /// overwritten before each send.
    /// </summary>
    private readonly DocumentDataForIpc _documentDataForIpc = new();
    #endregion

    #region Contructors
    /// <summary>
    /// The parameterized constructor calls this one first, so these defaults are in place before
    /// the logger and account data are stored.
    /// </summary>
    public CustomersViewModel()
    {
        AllowFiltering = true;
        // Filtering starts on unless the user setting asks to show inactive items.
        IsFiltered = !AppSettings.UsrShowInactiveItems;
        ShowDocManagementButton = StaticData.SysGaltezaDocumentsEnabled;
    }
    #endregion

    #region Relay Commands
    /// <summary>
    /// Maps a hotkey string from the view to the matching command. Before dispatching, it tells the
    /// window's PermitAccountControl to force its record update, so edits still in that control
    /// reach the record before a save, move or other command acts on it.
    /// </summary>
    [RelayCommand]
    private void KeyboardShortcut(string command)
    {
        (WpfWindow as CustomersWindow)?.PermitAccountControl.ForceRecordUpdate();

        // Matching is done on the upper-cased string, so "alt+s" and "ALT+S" both save; a string
        // that matches no case does nothing.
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
            case "ALT+L":
                // Passes the current filter flag so the filter hotkey command gets the window's
                // present state.
                FilterHotKeyCommand.Execute(IsFiltered!);
                break;
            case "ALT+O":
                DocManagementCommand.Execute(null);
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
            case "CTRL+N":
                AddNewContactCommand.Execute(null);
                break;
        }
    }

    /// <summary>
    /// Loads the current customer's GL transactions for the chosen date range, newest first.
    /// Nothing happens for a missing or unsaved customer, because no transactions can exist for it
    /// yet.
    /// </summary>
    [RelayCommand]
    private async Task ShowHistoryAsync()
    {
        if (CurrentItem == null
            || CurrentItem.IsNewRecord())
        {
            return;
        }

        // Only the date parts are compared, so a time of day on either picker cannot make a
        // same-day range look reversed.
        var beginDate = HistoryBeginDate?.Date;
        var endDate = HistoryEndDate?.Date;
        // If either date is null this comparison is false, so an open-ended range always passes
        // and the query supplies the missing bound.
        if (beginDate > endDate)
        {
            WpfMessageBox.Show(WpfWindow, "End date must be greater than or equal to Begin date.",
                "Incorrect Date Range",
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        ShowBusy("Searching for record");

        try
        {
            // The code comes from the column's original value, so an unsaved edit to the code
            // still finds the transactions stored under the saved code. Each apostrophe is doubled
            // so the value fits inside the quoted SQL literal.
            var custCode = _customersTable.GetColumnOriginalValue(CurrentItem, "CustomerCode")?.ToString()?.Replace("'", "''");
            // Dates are written as invariant yyyyMMdd, eight digits from year to day, which
            // compare in date order. A null begin date falls back to the fixed early date in the
            // code and a null end date falls back to today.
            await CustomerTransactionHistory.PrepareWahooQueryAndReadResults(
                $"select * from GLTrans where SOE in ('ARI','ARP') and SOEType in ('REV','BNK') and CustomerCode='{custCode}' AND " +
                $"EffDate >= '{(HistoryBeginDate ?? new DateTime(1900, 1, 1)).Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND EffDate <= '{(HistoryEndDate ?? DateTime.Today).Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' order by EffDate desc");

            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Cannot modify the current record because it was not found.");
            WpfMessageBox.Show(WpfWindow, "Cannot modify the current record because it was not found.", "Item Not Found",
                MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
    }

    /// <summary>
    /// Adds a blank contact to the current customer and moves the contacts grid to it so the user
    /// can type straight away. The row is linked and typed before any grid work, so the row is
    /// complete even when the window is not a CustomersWindow.
    /// </summary>
    [RelayCommand]
    private void AddNewContact()
    {
        if (CurrentItem?.CustomerContacts == null)
        {
            return;
        }

        // NewRow(true) creates the row in the customer's contacts table; the later lookups rely on
        // it already being part of the grid's source.
        var newRow = CurrentItem.CustomerContacts.NewRow(true);
        newRow.ContactLink = CurrentItem.CustomerID;
        newRow.Type = (int)ContactTypes.Customer;

        if (WpfWindow is not CustomersWindow customersWindow)
        {
            return;
        }

        customersWindow.ContactsGrid.SelectedItem = newRow;

        // A negative index means the grid could not place the row, so the cell move and scroll
        // below are skipped and only expand, scroll to record and focus run.
        var rowIndex = Syncfusion.UI.Xaml.Grid.GridIndexResolver.ResolveToRowIndex(customersWindow.ContactsGrid,newRow);
        
        if (rowIndex >= 0)
        {
            // Column 1 puts the cursor in the first editable cell of the new row.
            customersWindow.ContactsGrid.MoveCurrentCell(new(rowIndex, 1));
        }

        customersWindow.ContactsGrid.ExpandAndScrollToRecord(newRow);
        customersWindow.ContactsGrid.Focus();

        if (rowIndex >= 0)
        {
            customersWindow.ContactsGrid.ScrollInView(new(rowIndex, 0));
        }
    }

    /// <summary>
    /// Removes the selected contact from the current customer's contacts table; the database change
    /// happens only when the customer is saved.
    /// </summary>
    [RelayCommand]
    private async Task DeleteContactAsync(object param)
    {
        // Permission and confirmation come first, so the user may be asked to confirm even when no
        // contact is selected and nothing is then deleted.
        if (!UserCanDelete
            || !await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected Contact?", "WelraBex", MenuId.Customers))
        {
            return;
        }

        if (CurrentItem?.CustomerContacts == null || param is not Galteza.Data.Tables.Contacts selectedItem)
        {
            return;
        }

        CurrentItem.CustomerContacts.DeleteRow(selectedItem);
    }
    #endregion

    #region Public Overrides
    /// <summary>
    /// Counts a customer as changed when the base check finds a change or any of its contacts has
    /// changes, so contact-only edits still trigger the unsaved-changes prompt and block deletion.
    /// </summary>
    public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
    {
        return base.CheckIfWahooRecordHasPendingChanges(record)
               || (record is Galteza.Data.Tables.Customers cust
                   && cust.CustomerContacts != null && cust.CustomerContacts.HasChanges());
    }

    /// <summary>
    /// Starts a new customer. The previous record is kept for cancel, and an unsaved change on it
    /// stops the add. The grid update opened here stays open until the save or cancel closes it.
    /// </summary>
    public override async Task OnAddAsync()
    {
        try
        {
            State = "New";
            _holdPreviousRecord = CurrentItem;
            // True means the user chose not to continue from the pending changes, so the add stops
            // with the old record still current.
            if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
            {
                return;
            }

            DataGridBeginUpdate();
            // If NewRow did not produce a new record the method stops, and CanChangeCode and the
            // other add state are left unchanged.
            CurrentItem = _customersTable.NewRow(true);
            if (CurrentItem?.IsNewRecord() != true)
            {
                return;
            }

            // CanChangeCode depends on the record being new, so the view is told to re-read it now
            // that it is.
            OnPropertyChanged(nameof(CanChangeCode));

            // A new customer gets its own empty contacts table, configured like the others, so
            // contacts can be added before the first save.
            CurrentItem.CustomerContacts = new WahooTable<Galteza.Data.Tables.Contacts>();
            WahooTableConfiguration(CurrentItem.CustomerContacts);

            // Clears the history of the previous customer, which has nothing to do with the new
            // one.
            CustomerTransactionHistory.Rows.Clear();
            // New customers start with status "A", so they stay visible when the active-only
            // filter is on.
            CurrentItem.CustomerStatus = "A";

            SelectedTabIndex = 0;
            IsAdding = true;
            // Set last, after the defaults above, so the record ends up marked as new.
            CurrentItem.WahooModified = WahooRecordStatus.NewRecord;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "An error occurred while trying to create a new customer.");
            WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new customer. Please try again.",
                "Unable To Create New Customer",
                MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
    }

    /// <summary>
    /// Abandons an add after confirmation: undoes the contacts and the new row, closes the grid
    /// update opened by the add, and returns to the record that was current before it.
    /// </summary>
    public override async Task OnCancelAddAsync(Galteza.Data.Tables.Customers customer)
    {
        if (customer == null)
        {
            return;
        }

        try
        {
            if (!await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", "WelraBex",
                    MenuId.Customers))
            {
                return;
            }

            if (customer.CustomerContacts != null)
            {
                // Each contact row is undone one by one before the customer row, so no changed
                // contact is left behind.
                foreach (var cont in customer.CustomerContacts.Rows)
                {
                    customer.CustomerContacts.UndoRow(cont);
                }
            }

            UndoTableChanges(_customersTable, customer, true);
            DataGridEndUpdate();
            // A null held record is passed on as is when nothing was current before the add.
            await SetCurrentItem(_holdPreviousRecord);
            _holdPreviousRecord = null;
            await base.OnCancelAddAsync(customer);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with canceling the new customer.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new customer.", "Cancel Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
    }

    /// <summary>
    /// Runs on every change of the current customer. It drops the old customer's history and grid
    /// filters, then updates the document indicator for the new customer.
    /// </summary>
    public override async Task OnCurrentItemChangedAsync(Galteza.Data.Tables.Customers oldValue, Galteza.Data.Tables.Customers newValue)
    {
        CustomerTransactionHistory.Rows.Clear();

        if (WpfWindow is CustomersWindow customersWindow)
        {
            customersWindow.HistoryGrid.ClearFilters();
            customersWindow.ContactsGrid.ClearFilters();
        }
        
        // Uses CurrentItem rather than newValue; the result drives IsDocAvailable, the flag for
        // whether the customer has documents.
        var chkImageResult = await CheckIfDocumentExists("AR", DocumentRefTypes.Customer, CurrentItem?.CustomerID);
        IsDocAvailable = chkImageResult;

        await base.OnCurrentItemChangedAsync(oldValue, newValue);
    }

    /// <summary>
    /// Opens Document Management for the current customer over IPC after checking the user's rights
    /// on that menu item. The edit and delete rights found there are passed along in the message.
    /// </summary>
    public override async Task OnDocManagementAsync()
    {
        if (CurrentItem != null)
        {
            try
            {
                // The same call returns the edit and delete rights sent in the IPC message below;
                // false means no access at all.
                if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out var userCanEdit, out var userCanDelete, MenuId.DocumentManagement_Customers))
                {
                    WpfMessageBox.Show(WpfWindow,
                        "You do not have permission to open Document Management for Customers." + Environment.NewLine +
                        "Please contact your administrator.",
                        "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }

                ShowBusy("Loading Document Management");
                // Set before sending because the user is about to open the document window for
                // this customer.
                IsDocAvailable = true;

                _documentDataForIpc.RefType1 = (byte)DocumentRefTypes.Customer;
                _documentDataForIpc.RefInt1 = CurrentItem.CustomerID;
                _documentDataForIpc.Soe = "AR";
                _documentDataForIpc.UserCanEdit = userCanEdit;
                _documentDataForIpc.UserCanDelete = userCanDelete;
                // OpenWithID asks the document window to open on the reference type and customer
                // ID set above.
                _documentDataForIpc.Command = DocumentCommands.OpenWithID;

                await SendCallIpcToDocumentWindow(_documentDataForIpc, true);

                await base.OnDocManagementAsync();
                HideBusy();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with loading document management.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with loading document management.", "Load Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error, ex);
                HideBusy(true);
            }
        }
        else
        {
            WpfMessageBox.Show(WpfWindow, "No Customer was selected.", "No Customer Selected", MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Deletes a customer and its contacts in one database transaction after confirmation. New rows
    /// are just dropped, modified rows are refused, and customers still in use are kept. The
    /// finally block hides the busy indicator on every path, including the early null return.
    /// </summary>
    public override async Task OnDeleteAsync(Galteza.Data.Tables.Customers item)
    {
        try
        {
            ShowBusy("Deleting Customer");

            if (item == null)
            {
                return;
            }

            if (!await ShowDeleteConfirmationAsync(
                    WpfWindow,
                    "Are you sure you want to delete the selected item?",
                    "WelraBex",
                    MenuId.Customers))
            {
                HideBusy();
                return;
            }

            // If the current item is a new record, cancel the add operation and return.
            if (item.IsNewRecord())
            {
                // A row never saved only needs removing from the local table; then the first
                // record becomes current and the add flag follows whether that record is new.
                _customersTable.DeleteRow(item);
                await OnFirstAsync();
                IsAdding = CurrentItem?.IsNewRecord() ?? false;
                HideBusy();
                return;
            }

            // If the item being deleted has been modified, show error message return. 
            if (CheckIfWahooRecordHasPendingChanges(item))
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Unable to delete, the record you are deleting has been modified.",
                    "Issue Deleting Customer",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            ShowBusy("Verifying the Customer is not being used");
            // Returns true when the code is still in use elsewhere; the user is informed by that
            // check, and the record stays.
            if (await CheckIfItemExistsAsync(item.CustomerCode,
                    DataTypesToVerify.Customers,
                    WahooConnection,
                    WpfWindow,
                    false,
                    true))
            {
                HideBusy();
                // Do not allow the deletion, retain the record and return.
                return;
            }

            // Grid position saved so the selection lands near the same row after the list is
            // rebuilt.
            int? holdIndex = GetDataGridIndex;
            int transid = await WahooConnection!.TransactionMaintAsync(0, TransactionActionEnum.Begin);

            try
            {
                if (item.CustomerContacts != null)
                {
                    // Every contact is marked deleted so the update below removes them all from
                    // the database.
                    foreach (var row in item.CustomerContacts.Rows)
                    {
                        item.CustomerContacts.DeleteRow(row);
                    }

                    // Set the connection to the caller connection
                    item.CustomerContacts.PortalInterfaceCalls = WahooConnection;
                    // Call the update to use the same connection string as the caller. This will delete all contacts in the deleted list.
                    await item.CustomerContacts.UpdateAsync(transid);
                }

                _customersTable.DeleteRow(item);
                // The customers table's own connection is put back after the update; the contacts
                // table keeps the shared one.
                ISqlInterfaceCalls? oldconn = _customersTable.PortalInterfaceCalls;
                _customersTable.PortalInterfaceCalls = WahooConnection;
                await _customersTable.UpdateAsync(transid);
                _customersTable.PortalInterfaceCalls = oldconn;

                await WahooConnection.TransactionMaintAsync(transid, TransactionActionEnum.Commit);
                // Re-runs the filter with the current flag so the grid no longer shows the deleted
                // row.
                await OnFilterAsync(IsFiltered!);
                SetDataGridIndex(holdIndex);
                State = "Search";
                IsAdding = false;
            }
            catch
            {
                // On any failure the transaction is rolled back and the list reloaded from the
                // database, so nothing partly deleted remains. The exception is then rethrown to
                // the outer handler, which reports it.
                await WahooConnection.TransactionMaintAsync(transid, TransactionActionEnum.Rollback);
                await OnRefreshAsync(false);
                SetDataGridIndex(holdIndex);
                throw;
            }
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue deleting the selected customer.");
            WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected customer. Please try again.", "Issue Deleting Customer",
                MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
        finally
        {
            HideBusy(true);
        }
    }

    /// <summary>
    /// When the parameter is a bool, this rebuilds the grid source from the master list, keeping
    /// only status "A" rows when filtered, and tries to keep the same customer selected. Other
    /// parameter types go straight to the base class.
    /// </summary>
    public override async Task OnFilterAsync(object param)
    {
        if (param is bool filtered)
        {
            ShowBusy("Filtering Items");
            IsFiltered = filtered;

            var keepItem = CurrentItem;
            // The filtered view is a new collection built from the master list; the unfiltered
            // view is the master list itself.
            GridItemsSource = filtered ? _customersTable.Rows.Where(wh => wh.CustomerStatus == "A").ToWahooObservableCollection() : _customersTable.Rows;

            // Reselection is skipped in other states, such as New, so an unsaved new record is
            // left current.
            if (State is "Search" or "Modify")
            {
                if (GridItemsSource is SynchronizedObservableCollection<Galteza.Data.Tables.Customers> filteredData && keepItem != null)
                {
                    // Looks up the kept customer by ID; if filtering hid it, the first record
                    // becomes current instead.
                    await SetCurrentItem(filteredData.FirstOrDefault(fd => fd.CustomerID == keepItem.CustomerID));
                    if (CurrentItem == null)
                    {
                        await OnFirstAsync();
                    }

                    OnPropertyChanged(nameof(CurrentItem));
                }
            }

            HideBusy();
        }

        await base.OnFilterAsync(param);
    }

    /// <summary>
    /// Reloads one saved customer and its contacts from the database, recomputes its default
    /// account, and marks it unmodified. If the row no longer exists it is removed from the list
    /// instead.
    /// </summary>
    public override async Task OnReloadRecordAsync(Galteza.Data.Tables.Customers customers)
    {
        if (customers == null || customers.IsNewRecord())
        {
            return;
        }

        try
        {
            // Re-reads just this row; the query text is passed with the row to RefreshRow.
            await _customersTable.RefreshRow(customers, "select * from Customers");
            // Account id and number are derived, not stored columns, so they are rebuilt from the
            // eight account segments after each reload.
            customers.DefaultAccountId = _glAcctData?.GetAccountId(customers.Acct1, customers.Acct2, customers.Acct3,
                customers.Acct4,
                customers.Acct5, customers.Acct6, customers.Acct7, customers.Acct8);
            customers.DefaultAccountNumber = _glAcctData?.GetGlAcctsFromId(customers.DefaultAccountId);

            if (customers.CustomerContacts != null)
            {
                await customers.CustomerContacts.RefreshTable(
                    "select * from Contacts where Type=2 " +
                    $"AND ContactLink={customers.CustomerID}");
            }

            // Cleared after the derived fields are set, so filling them does not leave the record
            // looking edited.
            customers.WahooModified = WahooRecordStatus.UnmodifiedRecord;
            await base.OnReloadRecordAsync(customers);
        }
        catch (WahooReadIndexNotFoundException)
        {
            if (customers.CustomerContacts != null)
            {
                await customers.CustomerContacts.DeleteRecords();
            }

            _customersTable.Rows.Remove(customers);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue reloading the customer record.");
            WpfMessageBox.Show(WpfWindow, "There was an issue reloading the customer record.", "Reload Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
    }

    /// <summary>
    /// Reloads all customers and contacts from the database and rebuilds each customer's contacts
    /// and default account. The customer that was current before, found by ID, is made current
    /// again. A failure here closes the window, since the screen cannot work without its data.
    /// </summary>
    public override async Task OnRefreshAsync(bool reload)
    {
        try
        {
            ShowBusy("Loading Customers");

            //Remember these because the the sql query will load new instances of these 
            int? currentItemIndex = CurrentItem?.CustomerID;

            // An unsaved change that the user chooses to keep stops the reload so it is not
            // overwritten.
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
            {
                return;
            }
                
            await base.OnRefreshAsync(reload);
                
            // Notifications are off while the contact list fills, since it is not bound to the UI
            // and only serves as a source below.
            _customerContactsList.Rows.SuppressChangeNotifications = true;
            _customersTable.Rows.Clear();
            await _customerContactsList.PrepareWahooQueryAndReadResults(
                "select * from Contacts where Type=2");
                
            _customerContactsList.Rows.SuppressChangeNotifications = false;
            DataGridBeginUpdate();
            // This begin-update is closed after the grid source is replaced.
            await _customersTable.PrepareWahooQueryAndReadResults("select * from Customers");
            if (_glAcctData != null)
            {
                // Account data must be loaded before the loop below, which looks up each
                // customer's account id and number.
                await _glAcctData.LoadDataAsync(WahooConnection);
            }

            // Customers are processed in parallel; each gets a fresh contacts table holding only
            // the contacts whose ContactLink equals its CustomerID. For example, a customer with
            // ID 12 receives exactly the loaded contacts linked to 12.
            _customersTable.Rows.AsParallel().ForAll(cust =>
            {
                cust.DefaultAccountId = _glAcctData?.GetAccountId(cust.Acct1, cust.Acct2, cust.Acct3, cust.Acct4, cust.Acct5, cust.Acct6, cust.Acct7, cust.Acct8);
                cust.DefaultAccountNumber = _glAcctData?.GetGlAcctsFromId(cust.DefaultAccountId);
                cust.CustomerContacts = new WahooTable<Galteza.Data.Tables.Contacts>();
                WahooTableConfiguration(cust.CustomerContacts);

                if ( _customerContactsList.SqlResults != null)
                {
                    // Builds the table's query mapping from the results already read, so the
                    // per-customer table can later update and refresh without running its own
                    // query first.
                    cust.CustomerContacts.BuildMapData(
                        _customerContactsList.SqlResults,
                        "select * from Contacts where Type=2 " +
                        $"AND ContactLink={cust.CustomerID}",
                        "Contacts");
                }

                cust.CustomerContacts.Rows.AddRange(_customerContactsList.Rows.Where(wh => wh.ContactLink == cust.CustomerID));
                // Filling the derived fields and contacts would otherwise leave every record
                // marked as changed.
                cust.WahooModified = WahooRecordStatus.UnmodifiedRecord;
            });

            // Loading resets the filter to the user's setting, dropping any filter toggle made
            // before the reload.
            IsFiltered = !AppSettings.UsrShowInactiveItems;
            GridItemsSource = IsFiltered ? _customersTable.Rows.Where(wh => wh.CustomerStatus == "A").ToWahooObservableCollection() : _customersTable.Rows;
            DataGridEndUpdate();

            // Null when the previous customer no longer exists or nothing was current; the null is
            // passed to SetCurrentItem.
            var item = _customersTable.Rows.FirstOrDefault(fd => fd.CustomerID == currentItemIndex);
            await SetCurrentItem(item);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue with loading the customers table.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with loading the customers table. Please try again.",
                    "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            // Marked complete before closing so the close is not held up waiting for a load that
            // failed.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
        finally
        {
            HideBusy(true);
        }
    }

    /// <summary>
    /// Validates and saves one customer and its contacts, returning true on success. It checks, in
    /// order, a code is present, the code has no apostrophe or double quote, each contact has a
    /// name, a changed code is unique and accepted by the code-change step, and the account id is
    /// not zero. Any failed check shows a warning and returns false before anything is written.
    /// </summary>
    public override async Task<bool> OnSaveChangesAsync(Galteza.Data.Tables.Customers param, bool showSuccessMessage,
        bool stayOnRecord)
    {
        try
        {
            ShowBusy("Saving changes to Customer.");
            if (string.IsNullOrEmpty(param?.CustomerCode))
            {
                WpfMessageBox.Show(WpfWindow,
                    "The customer code was not entered." + Environment.NewLine +
                    "Please make sure that the customer code is entered.", "Cannot save", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            if (!Validators.IsValidCode(param.CustomerCode))
            {
                WpfMessageBox.Show(WpfWindow,
                    "The customer code contains an invalid character." + Environment.NewLine +
                    "Please make sure that the customer code does not contain either an apostrophe (') or a double quote (\").",
                    "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            if (param.CustomerContacts != null && param.CustomerContacts.Rows.Any(contact => string.IsNullOrEmpty(contact.Name)))
            {
                WpfMessageBox.Show(WpfWindow,
                    "A customer contact name was not entered." + Environment.NewLine +
                    "Please make sure that each contact has a name.",
                    "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            // The original value is what the database holds, so a code that was not edited skips
            // the uniqueness check and the code-change step.
            object origCode = _customersTable.GetColumnOriginalValue(param, "CustomerCode");
            if (!param.CustomerCode.Equals(origCode))
            {
                bool dupKey = true;
                // Uniqueness is checked against loaded rows other than this one first; only if
                // none match is the database asked, which also catches customers not in the loaded
                // list.
                if (_customersTable.Rows.FirstOrDefault(fd => fd.CustomerCode.Equals(param.CustomerCode) && fd.CustomerID != param.CustomerID) == null)
                {
                    if (await _customersTable.PortalInterfaceCalls!.ExecuteScalerAsync("select customercode from customers where customercode='" + param.CustomerCode.Replace("'", "''") + "'") == null)
                    {
                        dupKey = false;
                    }
                }

                if (dupKey)
                {
                    WpfMessageBox.Show(WpfWindow,
                        "There is already a customer with the code " + param.CustomerCode + "." +
                        Environment.NewLine + "Please make sure that the customer code is unique.", "Cannot save",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }

                // Runs for new and existing records alike; a false result stops the save with
                // nothing written.
                if (!await ChangeItemCodeAsync(param.CustomerCode, origCode, param.IsNewRecord(), "code",
                        "ChangeCustomerCode"))
                {
                    HideBusy(false);
                    return false;
                }
            }

            // A zero id means the entered account segments matched no GL account.
            if (param.DefaultAccountId == 0)
            {
                WpfMessageBox.Show(WpfWindow,
                    "Invalid Permit Account number.", "Cannot save",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            DataGridBeginUpdate();
            await _customersTable.UpdateAsync(param);
            
            if (param.CustomerContacts != null)
            {
                // An empty schema means the contacts table has never run a query, as with one
                // created during an add. This prepares one without reading rows so UpdateAsync can
                // write the contacts.
                if (param.CustomerContacts.SqlSchema.Length == 0)
                {
                    await param.CustomerContacts.PrepareWahooQueryOnly(
                        "select * from Contacts where ContactLink =-1");
                }

                // Runs after the customer row is written, so every contact, including ones added
                // before the customer was first saved, carries the ID held after that write.
                foreach (var contacts in param.CustomerContacts.Rows)
                {
                    contacts.ContactLink = param.CustomerID;
                }

                await param.CustomerContacts.UpdateAsync();
                // Each contact is marked unmodified after the update so later pending-change
                // checks do not flag the rows just saved.
                foreach (var cont in param.CustomerContacts.Rows)
                {
                    cont.WahooModified = WahooRecordStatus.UnmodifiedRecord;
                }
            }

            // Re-filtering in Modify state keeps this customer selected while the filtered view is
            // rebuilt to match any status change.
            if (IsFiltered)
            {
                State = "Modify";
                await OnFilterAsync(true);
            }

            if (showSuccessMessage)
            {
                await ShowSaveConfirmationAsync(WpfWindow,
                    "The changes made to this customer have been saved successfully.", "Changes saved successfully",
                    MenuId.Customers);
            }

            var wasAdding = IsAdding;
            IsAdding = false;
            _holdPreviousRecord = null;
            await OnReloadRecordAsync(param);
            DataGridEndUpdate();
            // An add left one extra begin-update open, so a save that finishes an add closes two.
            if (wasAdding) DataGridEndUpdate();

            // Without stayOnRecord the current item stays as the reload and filter leave it.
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
            _logger?.LogError(ex, "There was an issue with saving the changes made to the customer.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with saving the changes made to the customer.",
                "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            // Reloads from the database after a failed save so the record matches stored data
            // rather than a partly applied edit.
            await OnReloadRecordAsync(param);

            return false;
        }
    }

    /// <summary>
    /// Startup order matters: security rights and table configuration come before the first
    /// refresh, which needs configured tables. The passed string picks the starting customer by
    /// code only after the rows exist.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.Customers);
            WahooTableConfiguration(_customersTable);
            WahooTableConfiguration(_customerContactsList);
            WahooTableConfiguration(CustomerTransactionHistory);

            State = "Search";

            await OnRefreshAsync(false);
            // The passed value is read as a customer code; a null parameter is passed on as null.
            SetCurrentItemFromDelphiStringParameter(_customersTable, passed?.ToString(), "CustomerCode");

            AccountControlSet = _glAcctData?.AccountCtrlSettings;

            if (StaticData.SysFiscalYearStartDate.HasValue)
            {
                HistoryBeginDate = StaticData.SysFiscalYearStartDate;
                // The history range defaults to one fiscal year: one year after the start, minus a
                // day, gives the last day of that year. For example, a year starting on the first
                // of a month ends on the last day of the month before, one year later.
                HistoryEndDate = StaticData.SysFiscalYearStartDate.Value.AddYears(1).AddDays(-1);
            }

            SearchWindowOnTop();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Customers.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Customers.",
                "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
    }
    #endregion
} // End Class
