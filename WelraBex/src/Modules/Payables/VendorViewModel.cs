/*
 * Runs the vendor maintenance window. It loads every vendor row, attaches to each one its own
 * contacts table split from one shared contacts read, and handles add, cancel, save, delete,
 * reload, filtering, document management and a payment history query. _vendorsList is the source
 * of all rows, and GridItemsSource is either its Rows or an active-only copy of them.
 * _holdPreviousRecord carries the record shown before an add into cancel, and _invalidFields
 * carries ValidateRecord's findings into the save message. OnLoadedAsync configures the tables and
 * then calls OnRefreshAsync, so the lists are filled before any filter, save or delete reads them.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.ScrollAxis;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;
using Galteza.Data.Common;

namespace WelraBex.Modules.Payables
{
    public partial class VendorViewModel : CogMaintBaseViewModel<VendFile>
    {
        /// <summary>
        /// Holds general ledger account data. It turns a vendor's eight account segments into
        /// AccountId and turns an id back into segments. When it is null, OnLoadedAsync closes the
        /// window, and refresh and reload skip the segment-to-id step.
        /// </summary>
        private readonly GlAcctData _glAcctData;
        /// <summary>
        /// Set to the current record when an add starts, so OnCancelAddAsync can return to it. Save
        /// and cancel both clear it.
        /// </summary>
        private VendFile? _holdPreviousRecord;
        private readonly ILogger<VendorViewModel> _logger;
        /// <summary>
        /// Every vendor row read by OnRefreshAsync. Filtering never removes rows from it; it only
        /// changes which collection the grid shows.
        /// </summary>
        readonly WahooTable<VendFile> _vendorsList = [];
        /// <summary>
        /// Contact rows whose Type equals ContactsType.Other, read once per refresh and then handed
        /// out to vendors by matching ContactLink to VendFileId.
        /// </summary>
        readonly WahooTable<Contacts> _vendorContactsList = [];
        /// <summary>
        /// Ledger transactions for the current vendor. They are cleared whenever the current item
        /// changes or a vendor is added, so rows only appear after ShowHistory runs for the record
        /// now shown.
        /// </summary>
        public WahooTable<GLTrans> VendorTransactionHistory { get; } = [];
        /// <summary>
        /// Comma-separated names of missing required fields. ValidateRecord appends to it, and
        /// OnSaveChangesAsync shows it and then resets it to empty.
        /// </summary>
        private string _invalidFields = string.Empty;
        /// <summary>
        /// A single request object reused for every document-management call; each call overwrites
        /// all the fields it sends.
        /// </summary>
        readonly DocumentDataForIpc _documentDataForIpc = new();
        /// <summary>
        /// The generated AccountControlSet property is reassigned from the account data each time a
        /// refresh loads it.
        /// </summary>
        [ObservableProperty]
        AccountControlSettings accountControlSet;
        /// <summary>
        /// Defaults set in the constructor: retired accounts are excluded and valid account types
        /// are limited to the fixed string "AXL".
        /// </summary>
        [ObservableProperty]
        FilterSettings filteredSettings;
        /// <summary>
        /// Lower bound of the history query. A null value falls back to the fixed earliest date
        /// written in ShowHistoryAsync. OnLoadedAsync sets it to the fiscal year start when one is
        /// configured.
        /// </summary>
        [ObservableProperty]
        DateTime? historyBeginDate;
        /// <summary>
        /// Upper bound of the history query; a null value falls back to today.
        /// </summary>
        [ObservableProperty]
        DateTime? historyEndDate;
        /// <summary>
        /// Chains to the parameterless constructor first, so the filter and document defaults are
        /// set before the logger and account data are stored.
        /// </summary>
        public VendorViewModel(ILogger<VendorViewModel> logger,
            GlAcctData pglAcctData) : this()
        {
            _logger = logger;
            _glAcctData = pglAcctData;
        }
        /// <summary>
        /// Sets the defaults only. Used alone, it leaves _logger null, which is why every log call
        /// is written as _logger?.
        /// </summary>
        public VendorViewModel()
        {
            AllowFiltering = true;
            // Filtering starts on, meaning only active vendors are listed, unless the user's
            // setting asks to show inactive items.
            IsFiltered = !AppSettings.UsrShowInactiveItems;
            FilteredSettings = new FilterSettings { ExcludeRetired = true, ValidAccountTypes = "AXL" };

            // The document button is shown only when documents are enabled system-wide.
            ShowDocManagementButton = StaticData.SysGaltezaDocumentsEnabled;

        }
#pragma warning restore CS8618
        /// <summary>
        /// Maps a shortcut string to a command. The match ignores case because of ToUpper, and a
        /// string with no match does nothing. The command string must not be null, since ToUpper is
        /// called on it.
        /// </summary>
        [RelayCommand]
        private void KeyboardShortcut(string command)
        {
            (WpfWindow as VendorWindow)?.AcctControl.ForceRecordUpdate();
            // Runs after the window's account control is forced to update the record, so any save
            // or navigation triggered below acts on that updated state.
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
                    // Unlike the other shortcuts, this one passes the current IsFiltered value as
                    // the command parameter instead of null.
                    FilterHotKeyCommand.Execute(IsFiltered);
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
                // CTRL+N adds a contact to the current vendor, while ALT+N adds a new vendor.
                case "CTRL+N":
                    AddNewContactCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Does nothing when no vendor is selected. The vendor code is passed as one parameter
        /// string, so a code of ABC becomes "p_VendorCode=ABC".
        /// </summary>
        [RelayCommand]
        private void RunVendorHistoryReport()
        {
            if (CurrentItem != null)
            {
                ReportLoader.LoadReportAutomatically((int)MenuId.VendorHistoryReport, null, $"p_VendorCode={CurrentItem.VndCode}");
            }
        }
        [RelayCommand]
        private async Task ShowHistoryAsync()
        {
            // With no vendor selected, nothing is queried and the existing history rows stay as
            // they are.
            if (CurrentItem == null)
            {
                return;
            }
            ShowBusy("Searching for record");
            try
            {
                // Uses the code as originally loaded rather than the edited VndCode, so history is
                // looked up under the stored code even when a new code has been typed but not yet
                // saved.
                object currentcode = _vendorsList.GetColumnOriginalValue(CurrentItem, nameof(VendFile.VndCode));

                // Selects AP rows of type PAY or DST for the vendor, newest first. Single quotes
                // in the code are doubled, so O'NEIL is sent as O''NEIL. Both bounds are formatted
                // as yyyyMMdd with the invariant culture, so the strings do not depend on the
                // user's regional settings.
                await VendorTransactionHistory.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(GLTrans)} WHERE SOE='AP' AND SOEType IN ('PAY','DST') AND VendorCode='{currentcode?.ToString()?.Replace("'", "''")}' AND " +
                    $"EffDate >= '{(HistoryBeginDate?.Date ?? new DateTime(1900, 1, 1)).ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND EffDate <= '{(HistoryEndDate?.Date ?? DateTime.Today).ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' ORDER BY EffDate DESC");

                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Cannot modify the current record because it was not found.");
                WpfMessageBox.Show(WpfWindow, "Cannot modify the current record because it was not found.", "Item Not Found", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }
        }

        /// <summary>
        /// Adds a blank contact row linked to the current vendor. The row is added even when the
        /// window is not a VendorWindow; only the focusing steps are skipped in that case.
        /// </summary>
        [RelayCommand]
        private void AddNewContact()
        {
            if (CurrentItem?.VendorContacts == null)
            {
                return;
            }
            Contacts newrow = CurrentItem.VendorContacts.NewRow(true);
            // For a vendor that is still new, this id may not be its final one. OnSaveChangesAsync
            // rewrites ContactLink on every contact after the vendor row is updated.
            newrow.ContactLink = CurrentItem.VendFileId;
            newrow.Type = (int)ContactTypes.Vendor;
            if (WpfWindow is not VendorWindow vendorwin)
            {
                return;
            }
            vendorwin.ContactsDataGrid.SelectedItem = newrow;
            // A negative index means the row was not found in the grid. The current-cell move is
            // then skipped, but focus and scrolling still happen.
            int rowIndex = GridIndexResolver.ResolveToRowIndex(vendorwin.ContactsDataGrid, newrow);
            if (rowIndex >= 0)
            {
                // Places the cursor in column 1 of the new row so the user can start typing into
                // it.
                vendorwin.ContactsDataGrid.MoveCurrentCell(new RowColumnIndex(rowIndex, 1));
            }
            vendorwin.ContactsDataGrid.Focus();
            vendorwin.ContactsDataGrid.ExpandAndScrollToRecord(newrow);
        }
        /// <summary>
        /// Removes one contact from the current vendor's table. The change is saved together with
        /// the vendor on the next save.
        /// </summary>
        [RelayCommand]
        private async Task DeleteContact(Contacts param)
        {
            // Only an explicit false answer stops the delete. A confirmation result that is not a
            // bool lets the delete go ahead.
            if (CurrentItem?.VendorContacts == null || await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected contact?", menuId: MenuId.Vendor) is bool deletemsg && !deletemsg)
            {
                return;
            }
            CurrentItem.VendorContacts.DeleteRow(param);
        }

        /// <summary>
        /// Returns false for a null record, and when the code or name is empty. A record missing
        /// both fields leaves "Vendor Code, Vendor Name" in _invalidFields; a record missing only
        /// the name leaves "Vendor Name".
        /// </summary>
        bool ValidateRecord(VendFile? param)
        {
            if (param == null)
            {
                return false;
            }
            bool valid = true;
            if (string.IsNullOrEmpty(param.VndCode))
            {
                _invalidFields += "Vendor Code";
                valid = false;
            }
            if (string.IsNullOrEmpty(param.VndName))
            {
                if (_invalidFields?.Length > 0)
                {
                    _invalidFields += ", Vendor Name";
                }
                else
                {
                    _invalidFields += "Vendor Name";
                }
                valid = false;
            }
            return valid;
        }
        /// <summary>
        /// Extends the base check so that edits to a vendor's contacts alone also count as pending
        /// changes. OnDeleteAsync relies on this to refuse deleting a modified record.
        /// </summary>
        public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
        {
            if (base.CheckIfWahooRecordHasPendingChanges(record))
            {
                return true;
            }
            VendFile vendfile = record as VendFile;
            // A record that is not a VendFile, or that has no contacts table, counts as changed
            // only if the base check says so.
            return vendfile is not null && vendfile.VendorContacts is not null && vendfile.VendorContacts.HasChanges();
        }
        public override async Task OnCurrentItemChangedAsync(VendFile oldValue, VendFile newValue)
        {
            // The old vendor's history rows and the grid filters are cleared, so nothing from the
            // previous record stays visible on the new one.
            VendorTransactionHistory.Rows.Clear();
            VendorWindow vendorwin = WpfWindow as VendorWindow;
            if (vendorwin != null)
            {
                vendorwin.HistoryDataGrid.ClearFilters();
                vendorwin.ContactsDataGrid.ClearFilters();
            }
            // Checks for stored documents using CurrentItem's id, which is null when nothing is
            // selected.
            IsDocAvailable = await CheckIfDocumentExists(DocumentSoePrefix.Payables, DocumentRefTypes.VendorId, CurrentItem?.VendFileId);
            await base.OnCurrentItemChangedAsync(oldValue, newValue);
        }
        /// <summary>
        /// Starts a new vendor. It remembers the current record, stops if the pending-changes check
        /// returns true, creates a row, gives it an empty contacts table and default values, and
        /// marks it new.
        /// </summary>
        public override async Task OnAddAsync()
        {
            try
            {
                State = "New";

                _holdPreviousRecord = CurrentItem;
                if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                {
                    return;
                }
                DataGridBeginUpdate();
                CurrentItem = _vendorsList.NewRow(true);
                // Stops the add when the created row does not carry the IsNew flag.
                if (CurrentItem?.WahooModified.HasFlag(WahooRecordStatus.IsNew) != true)
                {
                    return;
                }
                IsAdding = true;
                // Raises a change notification for CanChangeCode by name, so the window rereads it
                // now that IsAdding has changed.
                OnPropertyChanged("CanChangeCode");
                CurrentItem.VendorContacts = [];
                WahooTableConfiguration(CurrentItem.VendorContacts);
                // Prepares the empty contacts table with a ContactLink = -1 query.
                // OnSaveChangesAsync repeats this same preparation for a contacts table that has
                // no schema.
                await CurrentItem.VendorContacts.PrepareWahooQueryOnly($"select * from {nameof(Contacts)} where {nameof(Contacts.ContactLink)} =-1");
                // Status "A" is the value the active-only filter keeps, so a new vendor shows up
                // under the default filter.
                CurrentItem.VndStatus = "A";
                CurrentItem.VndEFTPFlag = false;
                CurrentItem.UseVnd1099AddrFlag = false;
                CurrentItem.Vnd1099Flag = false;
                CurrentItem.VndContractFlag = false;
                CurrentItem.VndPOFlag = false;
                VendorTransactionHistory.Rows.Clear();
                // Set last, so the record ends as IsNew whatever the assignments above did to its
                // status.
                CurrentItem.WahooModified = WahooRecordStatus.IsNew;

            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "An error occurred while trying to create a new Vendor.");
                WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new Vendor.", "Unable To Create New Vendor", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);

            }
        }
        /// <summary>
        /// Undoes a pending add. Every contact row and the vendor row are undone, grid updates are
        /// ended, and the record held before the add becomes current again.
        /// </summary>
        public override async Task OnCancelAddAsync(VendFile? item)
        {
            // A null item, or an explicit false answer to the prompt, leaves everything as it is.
            if (item is null || await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", menuId: MenuId.Vendor) is bool cancelmsg && !cancelmsg)
            {
                return;
            }
            try
            {
                if (item.VendorContacts != null)
                {
                    foreach (Contacts vc in item.VendorContacts.Rows)
                    {
                        item.VendorContacts.UndoRow(vc);
                    }
                }
                UndoTableChanges(_vendorsList, item, true);
                // Matches the DataGridBeginUpdate call made in OnAddAsync.
                DataGridEndUpdate();
                await SetCurrentItem(_holdPreviousRecord);
                _holdPreviousRecord = null;
                State = "Modify";
                await base.OnCancelAddAsync(item);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with canceling the new Vendor.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new Vendor.", "Cancel Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }
        }
        /// <summary>
        /// Deletes a vendor. A new unsaved row is only dropped from the list. A saved row must have
        /// no pending changes and must pass the in-use check. Its contacts and the vendor row are
        /// then deleted in one transaction, and the list is refiltered. The finally block hides the
        /// busy indicator on every path.
        /// </summary>
        public override async Task OnDeleteAsync(VendFile? item)
        {
            if (item == null)
            {
                return;
            }
            ShowBusy("Deleting vendor");
            try
            {
                if (await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", menuId: MenuId.Vendor) is bool deletemsg && !deletemsg)
                {
                    HideBusy();
                    return;
                }
                // A row that was never saved needs no database work. It is removed from the list
                // and the first record is shown.
                if (item.IsNewRecord())
                {
                    _vendorsList.DeleteRow(item);
                    await OnFirstAsync();
                    // IsAdding reflects whether the record now shown is itself an unsaved new row.
                    IsAdding = CurrentItem?.IsNewRecord() == true;
                    HideBusy();
                    return;
                }
                if (CheckIfWahooRecordHasPendingChanges(item))
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow, "Unable to delete, the record you are deleting has been modified.",
                        "Issue Deleting Vendor");
                    return;
                }
                ShowBusy("Verifying the vendor is not being used");
                // A true result from the in-use check stops the delete.
                if (await CheckIfItemExistsAsync(item.VndCode, DataTypesToVerify.Vendors, WahooConnection, WpfWindow, false, true))
                {
                    HideBusy(true);
                    return;
                }
                HideBusy();
                // The grid position is kept so the cursor goes back to the same index after the
                // list is rebuilt.
                int? holdIndex = GetDataGridIndex;
                // Opening with id 0 returns a new transaction id. Both updates below use it, so
                // the contacts deletion and the vendor deletion commit or roll back together.
                int transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Open);
                try
                {
                    if (item.VendorContacts != null)
                    {
                        foreach (Contacts vc in item.VendorContacts.Rows)
                        {
                            item.VendorContacts.DeleteRow(vc);
                        }
                        item.VendorContacts.PortalInterfaceCalls = WahooConnection;
                        await item.VendorContacts.UpdateAsync(transId);
                    }

                    _vendorsList.DeleteRow(item);
                    ISqlInterfaceCalls oldconn = _vendorsList.PortalInterfaceCalls;
                    // The vendor table's connection is switched to WahooConnection for this update
                    // and set back to its earlier value right afterwards.
                    _vendorsList.PortalInterfaceCalls = WahooConnection;
                    await _vendorsList.UpdateAsync(transId);
                    _vendorsList.PortalInterfaceCalls = oldconn;
                    await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
                    // Rebuilds GridItemsSource with the current filter state so the deleted row
                    // drops out of the grid.
                    await OnFilterAsync(IsFiltered);
                    SetDataGridIndex(holdIndex);
                    State = "Search";
                    IsAdding = false;
                    HideBusy();
                }
                catch
                {
                    // On any failure the transaction is rolled back and vendors are reloaded
                    // without clearing the lists first. The exception is then rethrown to the
                    // outer handler, which shows the error message.
                    await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                    await OnRefreshAsync(false);
                    SetDataGridIndex(holdIndex);
                    throw;
                }
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue deleting the selected Vendor.");
                WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected Vendor.", "Issue Deleting Vendor", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }
            finally
            {
                HideBusy(true);
            }
        }
        /// <summary>
        /// Opens document management for the current vendor, but only when the user has rights on
        /// the vendor-documents menu item. Those rights are passed along as the edit and delete
        /// flags.
        /// </summary>
        public override async Task OnDocManagementAsync()
        {
            if (CurrentItem != null)
            {
                try
                {
                    if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out bool userCanEdit, out bool userCanDelete,
                        MenuId.MaintenanceVendorDocs))
                    {
                        WpfMessageBox.Show(WpfWindow,
                            $"You do not have permission to open Document Management for Payables.{Environment.NewLine}Please contact your administrator.",
                            "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Stop);
                        return;
                    }
                    ShowBusy("Loading Document Management");
                    IsDocAvailable = true;
                    _documentDataForIpc.RefType1 = (byte?)Galteza.Data.Enums.DocumentRefTypes.VendorId;
                    // CurrentItem was checked above, so the 0 fallback only guards the nullable
                    // id.
                    _documentDataForIpc.RefInt1 = CurrentItem?.VendFileId ?? 0;
                    _documentDataForIpc.Soe = DocumentSoePrefix.Payables;
                    _documentDataForIpc.UserCanEdit = userCanEdit;
                    _documentDataForIpc.UserCanDelete = userCanDelete;
                    _documentDataForIpc.Command = DocumentCommands.Filter;
                    await SendCallIpcToDocumentWindow(_documentDataForIpc, true);
                    await base.OnDocManagementAsync();
                    HideBusy();
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "There was an issue with loading document management.");
                    WpfMessageBox.Show(WpfWindow, "There was an issue with loading document management.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
                    HideBusy(true);
                }
            }
            else
            {
                WpfMessageBox.Show(WpfWindow, "No Vendor was selected.", "No Vendor Selected", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Reloads vendors and contacts, stopping first if the pending-changes check returns true.
        /// Notifications are suppressed while rows are read and distributed. The active filter is
        /// then reset from the user's setting, and the previously current vendor is selected again
        /// by its code.
        /// </summary>
        public override async Task OnRefreshAsync(bool reload)
        {
            try
            {
                ShowBusy("Loading Vendors.");
                if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                {
                    HideBusy();
                    return;
                }
                string currentItemCode = CurrentItem?.VndCode;
                await base.OnRefreshAsync(reload);
                // Only a reload clears both lists before reading. A refresh with false reads into
                // the lists without clearing them first.
                if (reload)
                {
                    _vendorsList.Rows.Clear();
                    _vendorContactsList.Rows.Clear();
                }
                DataGridBeginUpdate();
                _vendorsList.Rows.SuppressChangeNotifications = true;
                await _vendorsList.PrepareWahooQueryAndReadResults($"select * from {nameof(VendFile)}");
                WahooTableConfiguration(_vendorContactsList);
                // Reads only contact rows whose Type equals ContactsType.Other; these are the
                // contacts attached to vendors below.
                await _vendorContactsList.PrepareWahooQueryAndReadResults($"select * from {nameof(Contacts)} where {nameof(Contacts.Type)}={(byte)ContactsType.Other}");
                _vendorContactsList.Rows.SuppressChangeNotifications = true;

                if (_glAcctData != null)
                {
                    // The account data is loaded before the per-vendor loop because that loop
                    // resolves every vendor's AccountId from it.
                    await _glAcctData.LoadDataAsync(WahooConnection);
                    AccountControlSet = _glAcctData.AccountCtrlSettings;
                }
                // Prepares every vendor in parallel. Null PO and 1099 flags become false,
                // AccountId is resolved from the eight segments, and DefaultAccountNumber is
                // derived from that id. Each vendor then gets its own contacts table built from
                // the shared results. For example, a vendor with VendFileId 42 receives exactly
                // the contacts whose ContactLink is 42.
                _vendorsList.Rows.AsParallel().ForAll(vendor =>
                {
                    vendor.VndPOFlag ??= false;
                    vendor.Vnd1099Flag ??= false;

                    if (_glAcctData != null)
                    {
                        vendor.AccountId = _glAcctData.GetAccountId(vendor.Acct1, vendor.Acct2, vendor.Acct3,
                            vendor.Acct4, vendor.Acct5, vendor.Acct6, vendor.Acct7, vendor.Acct8);
                    }
                    vendor.DefaultAccountNumber = _glAcctData?.GetGlAcctsFromId(vendor.AccountId);

                    vendor.WahooModified = WahooRecordStatus.IsLoaded;
                    vendor.VendorContacts = [];
                    WahooTableConfiguration(vendor.VendorContacts);
                    if (_vendorContactsList.SqlResults != null)
                    {
                        vendor.VendorContacts.BuildMapData(_vendorContactsList.SqlResults,
                          $"select * from {nameof(Contacts)} where {nameof(Contacts.ContactLink)}={vendor.VendFileId}", nameof(Contacts));
                    }
                    vendor.VendorContacts.Rows.AddRange(_vendorContactsList.Rows.Where(clc => clc.ContactLink.Equals(vendor.VendFileId)));
                });
                // The filter state is reset from the user's setting on every refresh. When
                // filtering is on, only vendors with status "A" are shown.
                IsFiltered = !AppSettings.UsrShowInactiveItems;
                GridItemsSource = IsFiltered
                    ? _vendorsList.Rows.Where(wh => wh.VndStatus == "A").ToWahooObservableCollection()
                    : _vendorsList.Rows;
                _vendorsList.Rows.SuppressChangeNotifications = false;
                _vendorContactsList.Rows.SuppressChangeNotifications = false;
                DataGridEndUpdate();
                // Selects the vendor that was current before the refresh by its code. When that
                // code is gone, or none was current, nothing is selected.
                await SetCurrentItem(_vendorsList.Rows.FirstOrDefault(vd => vd.VndCode == currentItemCode));
                HideBusy();

            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue loading the Vendors.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading the Vendors. Please try again.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
                // A failed load closes the window. IsLoadedCompleted is set before Close is
                // called.
                IsLoadedCompleted = true;
                WpfWindow?.Close();
            }
        }
        /// <summary>
        /// Rereads one saved vendor and its contacts. It then applies the same flag defaults and
        /// account resolution as OnRefreshAsync and marks the vendor as loaded. Null and new
        /// records are skipped.
        /// </summary>
        public override async Task OnReloadRecordAsync(VendFile? vendorrecord)
        {
            if (vendorrecord is null || vendorrecord.IsNewRecord())
            {
                return;
            }
            try
            {
                await _vendorsList.RefreshRow(vendorrecord, $"select * from {nameof(VendFile)}");

                vendorrecord.VndPOFlag ??= false;
                vendorrecord.Vnd1099Flag ??= false;
                if (_glAcctData != null)
                {
                    vendorrecord.AccountId = _glAcctData.GetAccountId(vendorrecord.Acct1, vendorrecord.Acct2, vendorrecord.Acct3,
                        vendorrecord.Acct4, vendorrecord.Acct5, vendorrecord.Acct6, vendorrecord.Acct7, vendorrecord.Acct8);
                }
                vendorrecord.DefaultAccountNumber = _glAcctData?.GetGlAcctsFromId(vendorrecord.AccountId);

                vendorrecord.WahooModified = WahooRecordStatus.IsLoaded;

                if (vendorrecord.VendorContacts != null)
                {
                    // Rereads this vendor's contacts with the same Type filter used by the
                    // refresh, narrowed to its own ContactLink.
                    await vendorrecord.VendorContacts.RefreshTable($"select * from {nameof(Contacts)} where {nameof(Contacts.Type)}={(byte)ContactsType.Other}" +
                      $" AND {nameof(Contacts.ContactLink)}={vendorrecord.VendFileId}");
                }

                await base.OnReloadRecordAsync(vendorrecord);
            }
            catch (WahooReadIndexNotFoundException)
            {
                if (vendorrecord.VendorContacts != null)
                {
                    await vendorrecord.VendorContacts.DeleteRecords();
                }
                _vendorsList.Rows.Remove(vendorrecord);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue reloading the Vendor record.");
                WpfMessageBox.Show(WpfWindow, "There was an issue reloading the Vendor record.", "Reload Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }
        }
        /// <summary>
        /// Saves a vendor after a fixed series of checks: required fields, a nonzero AccountId, the
        /// ACH bank numbers, the routing format, contact names, and code uniqueness. The account
        /// segments are then written from AccountId, the vendor and its contacts are updated, and
        /// the record is reloaded. Returns true only when all of these steps finish.
        /// </summary>
        public override async Task<bool> OnSaveChangesAsync(VendFile? param, bool showSuccessMessage, bool stayOnRecord)
        {
            try
            {
                ShowBusy("Saving changes to record.");
                if (param == null)
                {
                    return false;
                }
                // The code is stored uppercase, so the uniqueness checks below compare uppercase
                // codes.
                param.VndCode = param.VndCode.ToUpper();
                if (ValidateRecord(param) == false)
                {
                    WpfMessageBox.Show(WpfWindow,
                        "There is incorrect data in the current vendor. Please check the following fields: " +
                        _invalidFields + ".", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
                    _invalidFields = string.Empty;
                    HideBusy();
                    return false;
                }
                // An AccountId of 0 is rejected as having no valid default account.
                if (param.AccountId == 0)
                {
                    WpfMessageBox.Show(WpfWindow, "Invalid default account number selected.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy();
                    return false;
                }
                // Vendors paid by ACH must have both a routing number and an account number.
                if (param.PaymentSource == (byte)Galteza.Data.Common.PaymentSourceTypes.ACH)
                {
                    if (string.IsNullOrEmpty(param.VndRoutingNbr))
                    {
                        WpfMessageBox.Show(WpfWindow, "The Bank routing number for ACH was not entered. " + Environment.NewLine +
                            "Please make sure there is a Bank routing number for ACH " + Environment.NewLine +
                            "entered for vendors with an ACH Payment Source.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                        HideBusy();
                        return false;
                    }
                    if (string.IsNullOrEmpty(param.VndAccountNbr))
                    {
                        WpfMessageBox.Show(WpfWindow, "The Bank account number for ACH was not entered. " + Environment.NewLine +
                            "Please make sure there is a Bank account number for ACH " + Environment.NewLine +
                            "entered for vendors with an ACH Payment Source.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                        HideBusy();
                        return false;
                    }
                }
                if (!string.IsNullOrEmpty(param.VndRoutingNbr))
                {
                    // Applies to any vendor that has a routing number, not only ACH vendors. The
                    // number must be exactly 10 characters, and its first character must be C or S
                    // in either case. For example, "c123456789" passes, while a bare nine-digit
                    // number fails on length.
                    if (param.VndRoutingNbr.Length != 10 || !"CS".Contains(char.ToUpper(param.VndRoutingNbr[0])))
                    {
                        WpfMessageBox.Show(WpfWindow, "Invalid Bank routing number for ACH. " + Environment.NewLine +
                            "The Bank routing number for ACH must start with " + Environment.NewLine +
                            "a C (for checking) or an S (for savings) account " + Environment.NewLine + "followed by a nine digit routing number.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                        HideBusy();
                        return false;
                    }
                }
                if (param.VendorContacts != null && param.VendorContacts.Rows.Any(vc => string.IsNullOrEmpty(vc.Name)))
                {
                    WpfMessageBox.Show(WpfWindow, "Each vendor contact must have a name.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy();
                    return false;
                }
                // Code changes are only checked when the code differs from the value as originally
                // loaded; an unchanged code skips the whole block.
                object origCode = _vendorsList.GetColumnOriginalValue(param, nameof(VendFile.VndCode));
                if (param.VndCode.Equals(origCode) == false)
                {
                    bool dupKey = true;
                    // The code is treated as unique only when no other vendor in memory has it and
                    // the database scalar lookup also returns null.
                    if (_vendorsList.Rows.FirstOrDefault(fd => (fd.VndCode.Equals(param.VndCode))
                        && (fd.VendFileId != param.VendFileId)) == null)
                    {
                        if ((await _vendorsList.PortalInterfaceCalls.ExecuteScalerAsync
                            ($"select {nameof(VendFile.VndCode)} from {nameof(VendFile)} where {nameof(VendFile.VndCode)}='" + param.VndCode.Replace("'", "''") + "'") == null))
                        {
                            dupKey = false;
                        }
                    }
                    if (dupKey)
                    {
                        WpfMessageBox.Show(WpfWindow, "There is already a vendor with the code " + param.VndCode + ". Ensure that the vendor code is unique.",
                            "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                        HideBusy();
                        return false;
                    }
                    // Changes the stored code through the ChangeVendorCode stored procedure name;
                    // a false result aborts the save.
                    if (!await ChangeItemCodeAsync(param.VndCode, origCode, param.IsNewRecord(), "code", nameof(GaltezaStoredProcedures.ChangeVendorCode)))
                    {
                        HideBusy();
                        return false;
                    }
                }

                // The eight segments are rewritten from AccountId. A null result from the account
                // data clears all eight segments.
                var accounts = _glAcctData?.GetGlAcctsFromId(param.AccountId);

                if (accounts != null)
                {
                    param.Acct1 = accounts.Acct1;
                    param.Acct2 = accounts.Acct2;
                    param.Acct3 = accounts.Acct3;
                    param.Acct4 = accounts.Acct4;
                    param.Acct5 = accounts.Acct5;
                    param.Acct6 = accounts.Acct6;
                    param.Acct7 = accounts.Acct7;
                    param.Acct8 = accounts.Acct8;
                }
                else
                {
                    param.Acct1 = param.Acct2 = param.Acct3 = param.Acct4 = param.Acct5 = param.Acct6 = param.Acct7 = param.Acct8 = null;
                }
                DataGridBeginUpdate();
                // The vendor row is updated before its contacts. Every contact's ContactLink is
                // then set from VendFileId, which also covers contacts added while the vendor was
                // new.
                await _vendorsList.UpdateAsync(param);
                if (param.VendorContacts != null)
                {
                    // Array == compares references, so this is true only when SqlSchema holds the
                    // shared empty array instance. The table is then prepared the same way
                    // OnAddAsync prepares it.
                    if (param.VendorContacts.SqlSchema == Array.Empty<SqlColumn>())
                    {
                        await param.VendorContacts.PrepareWahooQueryOnly($"select * from {nameof(Contacts)} where {nameof(Contacts.ContactLink)} =-1");
                    }
                    foreach (Contacts vc in param.VendorContacts.Rows)
                    {
                        vc.ContactLink = param.VendFileId;
                    }
                    await param.VendorContacts.UpdateAsync();
                    // Saved contacts are marked as loaded so they no longer count as pending
                    // changes.
                    foreach (Contacts vc in param.VendorContacts.Rows)
                    {
                        vc.WahooModified = WahooRecordStatus.IsLoaded;
                    }
                }

                // Rereads the vendor and its contacts from the database, recomputing AccountId and
                // DefaultAccountNumber.
                await OnReloadRecordAsync(param);

                DataGridEndUpdate();
                DataGridEndUpdate();
                IsAdding = false;
                _holdPreviousRecord = null;
                // State is set to Modify first, so OnFilterAsync reselects this vendor in the
                // rebuilt list. A vendor saved with a status other than "A" is not in that list,
                // so the first record is selected instead.
                if (IsFiltered)
                {
                    State = "Modify";
                    await OnFilterAsync(true);
                }
                param.WahooModified = WahooRecordStatus.IsLoaded;
                if (showSuccessMessage)
                {
                    await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this vendor have been saved successfully.",
                        menuId: MenuId.Vendor);
                }
                if (stayOnRecord)
                {
                    await SetCurrentItem(param);
                }
                await base.OnSaveChangesAsync(param, showSuccessMessage, stayOnRecord);
                HideBusy();
                return true;
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue saving the selected record.");
                WpfMessageBox.Show(WpfWindow, "There was an issue saving the selected record.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
                // Rereads the record after a failed save so its stored values are shown again. New
                // records are left as they are, because OnReloadRecordAsync skips them.
                await OnReloadRecordAsync(param);
                return false;
            }
        }   
        /// <summary>
        /// A bool parameter turns active-only filtering on or off and rebuilds GridItemsSource. A
        /// parameter of any other type skips this work but still reaches the base method.
        /// </summary>
        public override async Task OnFilterAsync(object? param)
        {
            if (param is bool filterstate)
            {
                ShowBusy("Filtering Items");
                IsFiltered = filterstate;
                VendFile keepItem = CurrentItem;
                GridItemsSource = filterstate
                    ? _vendorsList.Rows.Where(wh => wh.VndStatus == "A").ToWahooObservableCollection()
                    : _vendorsList.Rows;
                // Only the Search and Modify states try to keep the current vendor. In other
                // states the current item is left as it is.
                switch (State)
                {
                    case "Search":
                    case "Modify":
                        // Reselects the vendor by VendFileId in the new source, only when that
                        // source is a SynchronizedObservableCollection. If the vendor was filtered
                        // out, the first record is shown instead.
                        if (GridItemsSource is SynchronizedObservableCollection<VendFile> col && keepItem != null)
                        {
                            await SetCurrentItem(col.FirstOrDefault(fd => fd.VendFileId == keepItem.VendFileId));
                            if (CurrentItem == null)
                            {
                                await OnFirstAsync();
                            }
                            OnPropertyChanged("CurrentItem");
                        }
                        break;
                }
                HideBusy();
            }
            await base.OnFilterAsync(param);
        }
        /// <summary>
        /// Prepares the window. Without account data the window closes at once. Otherwise it sets
        /// the Search state, reads security rights, configures the tables and loads the vendors. It
        /// then sets the history range to the fiscal year and selects the vendor passed in, if any.
        /// </summary>
        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);
                if (_glAcctData == null)
                {
                    WpfMessageBox.Show(WpfWindow, " No GL Accts data found. Window unable to open.", "GL Accts Not Found",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    IsLoadedCompleted = true;
                    WpfWindow?.Close();
                    return;
                }
                State = "Search";
                RefreshUserSecurityRights(MenuId.Vendor);
                WahooTableConfiguration(_vendorsList);
                // Both tables are configured before OnRefreshAsync runs, so the vendor read and
                // later history queries use the configured tables.
                WahooTableConfiguration(VendorTransactionHistory);
                await OnRefreshAsync(false);
                if (StaticData.SysFiscalYearStartDate.HasValue)
                {
                    HistoryBeginDate = StaticData.SysFiscalYearStartDate;
                    // The range covers one fiscal year: the end is the start plus one year minus
                    // one day. For example, a year starting on the first day of a month ends on
                    // the last day of the previous month one year later.
                    HistoryEndDate = StaticData.SysFiscalYearStartDate.Value.AddYears(1).AddDays(-1);
                }
                // Runs after the refresh so that the passed string can be matched against the
                // loaded vendors' VndCode values.
                SetCurrentItemFromDelphiStringParameter(_vendorsList, passed?.ToString(), nameof(VendFile.VndCode));
                SearchWindowOnTop();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Vendors.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Vendors.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
                IsLoadedCompleted = true;
                WpfWindow?.Close();
            }
        }
    }
}
