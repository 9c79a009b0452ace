/*
 * Backs an inventory maintenance window. It reads every Inventor row into one in-memory table and
 * shows either all rows or only active ones in the grid. OnLoadedAsync prepares the tables, loads
 * vendors and barcode printers, then hands off to OnRefreshAsync, which loads GL account data,
 * reads the inventory rows and resolves each row's eight credit-account segments into an account
 * id. Whenever the current item changes, on-hand figures are fetched to derive a per-unit price
 * and the negative flag, and the old fixed price and price date are kept for the save step. Saving
 * validates the row, copies the chosen account's segments back onto it, writes it and reloads it;
 * add, cancel and save share a saved previous record and a paired grid begin/end update.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using WahooORM;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;

namespace WelraBex.Modules.Inventory;

public partial class InventoryViewModel : CogMaintBaseViewModel<Galteza.Data.Tables.Inventor>
{
    #region Public Properties

    /// <summary>
    /// Stays null when only the parameterless constructor runs, which is why every log call goes
    /// through the null-conditional operator.
    /// </summary>
    private readonly ILogger<InventoryViewModel> _logger;
    /// <summary>
    /// Source of GL account data, account lookups and account control settings. When it is null,
    /// OnLoadedAsync closes the window and OnRefreshAsync throws before reading any rows.
    /// </summary>
    private readonly GlAcctData _glAcctData;

    /// <summary>
    /// Filled in OnLoadedAsync. If the product add-on flag is set and this list holds at least one
    /// printer, printing opens the barcode dialog instead of the report.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<CogBarcodePrinterInfo> _barcodePrinterList;

    /// <summary>
    /// Holds every Inventor row read by OnRefreshAsync. GridItemsSource is either these Rows or a
    /// filtered copy of them, and new rows, deletes and updates all go through this table.
    /// </summary>
    private readonly WahooTable<Galteza.Data.Tables.Inventor> _inventoryTable = [];

    /// <summary>
    /// Description of the type of inventory
    /// </summary>
    public SynchronizedObservableCollection<InventoryTypesList> TypesList { get; } =
    [
        new(string.Empty, null),
        new("P", "Part"),
        new("F", "Fuel"),
        new("R", "Road"),
        new("S", "State"),
        new("O", "Operating Stock"),
        new("C", "Culverts"),
        new("I", "Ignore"),
        new("G", "Sign"),
        new("OTH", "Other")
    ];

    /// <summary>
    /// GL History table that contains a list of refs per inventory. Loaded per inventory.
    /// </summary>
    public WahooTable<PartialGlTransRecords> HistoryTable { get; } = [];

    /// <summary>
    /// Vendor file Table that contains a list of all vendors.
    /// </summary>
    public WahooTable<VendFile> VendFileTable { get; } = [];

    /// <summary>
    /// Filtered Description GL accounts
    /// </summary>
    public FilterSettings FilteredSettings { get; }

    /// <summary>
    /// Copied from the GL account data after each refresh so the account control binds to the
    /// current settings.
    /// </summary>
    [ObservableProperty] private AccountControlSettings _accountControlSet;

    /// <summary>
    /// The ending date in the Inventory History
    /// </summary>
    [ObservableProperty] private DateTime _histDateEnd;

    /// <summary>
    /// The beginning date in the Inventory History
    /// </summary>
    [ObservableProperty] private DateTime _histDateBegin;

    /// <summary>
    /// Set when the amount or the quantity on hand is negative.
    /// </summary>
    [ObservableProperty] private bool _isNegative;

    /// <summary>
    /// When false the Code cannot be changed.
    /// </summary>
    [ObservableProperty] private bool _canEditCode;

    /// <summary>
    /// A single instance reused for every document-management call; OnDocManagementAsync overwrites
    /// all of the fields it sends each time.
    /// </summary>
    private readonly DocumentDataForIpc _documentDataForIpc = new();

    #endregion

    #region ctor

    /// <summary>
    /// Chains to the parameterless constructor first, so the filter and edit defaults are set
    /// before the dependencies are stored.
    /// </summary>
    public InventoryViewModel(ILogger<InventoryViewModel> logger, GlAcctData glAcctData) : this()
    {
        _logger = logger;
        _glAcctData = glAcctData;
    }

    public InventoryViewModel()
    {
        AllowFiltering = true;
        // Filtering starts on when the user setting hides inactive items; the grid then shows only
        // rows whose ActiveStatus is "A".
        IsFiltered = !AppSettings.UsrShowInactiveItems;
        ShowDocManagementButton = StaticData.SysGaltezaDocumentsEnabled;
        CanEditCode = true;
        // Limits the credit-account picker to non-retired type "A" accounts, the same account type
        // that OnSaveChangesAsync requires before it saves.
        FilteredSettings = new FilterSettings
        {
            ValidAccountTypes = "A",
            ExcludeRetired = true,
        };
        AllowFiltering = true;
        AllowPrinting = true;
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Fixed sell price as it was when the item became current. OnSaveChangesAsync compares it with
    /// the edited value to decide whether to stamp DateOfPrice.
    /// </summary>
    private decimal? _oldFixedPrice;
    /// <summary>
    /// The record that was current before an add began. Cancel restores it; a successful save or a
    /// cancel clears it.
    /// </summary>
    private Galteza.Data.Tables.Inventor _holdPreviousRecord;
    /// <summary>
    /// Code passed in when the window loads. OnRefreshAsync uses it once to select the matching row
    /// and then clears it, so later refreshes restore the selection by id instead.
    /// </summary>
    private string _codeParam;
    /// <summary>
    /// Price date as it was when the item became current, paired with _oldFixedPrice for the
    /// date-stamp rule in the save.
    /// </summary>
    private DateTime? _oldFsDate;

    #endregion

    #region Commands

    /// <summary>
    /// Key Command for the Hotkeys.
    /// </summary>
    [RelayCommand]
    public void KeyboardShortcut(string command)
    {
        (WpfWindow as InventoryWindow)?.AcctControl.ForceRecordUpdate();

        // The command is upper-cased, so matching ignores case. Any string not listed below falls
        // through and does nothing.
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
                // Passes the current filter state to the filter hot-key command rather than a
                // fixed value.
                FilterHotKeyCommand.Execute(IsFiltered);
                break;
            case "ALT+P":
                PrintServiceCallCommand.Execute(null);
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
        }
    }

    #endregion

    #region Print Command

    /// <summary>
    /// Returns early when the pending-changes check reports true. Otherwise it opens the barcode
    /// dialog or loads the report filtered by the current item's code, depending on the add-on flag
    /// and the printer list.
    /// </summary>
    [RelayCommand]
    private async Task PrintServiceCallAsync()
    {
        if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem)) { return; }

        // The stored setting is treated as a bit set, so HasFlag below tests a single add-on bit
        // regardless of which other bits are on.
        var addons = (HighwayAddonsBits)AppSettings.SysProductAddon;
        if (addons.HasFlag(HighwayAddonsBits.ModulePpAddon) &&
            BarcodePrinterList is not null && BarcodePrinterList.Count > 0)
        {
            // The dialog receives the item code, or an empty string when no item is current,
            // together with 1, the current time and 0.
            Tuple<string, int, DateTime, long> args = new(CurrentItem?.Code ?? string.Empty, 1, DateTime.Now, 0);
            _ = CogUiFramework.Services.GaltezaWindowService.CogShowDialog<PrintBarcodesWindow>(WpfWindow, args);
        }
        else { ReportLoader.LoadReportAutomatically(201, null, $"InvCode={CurrentItem?.Code}"); }
    }

    #endregion

    #region History Command

    /// <summary>
    /// Rejects a begin date later than the end date. Otherwise it reads GLTrans rows whose InvCode
    /// or InvCode2 matches the current item within the range, newest first, with change
    /// notifications suppressed while the rows load.
    /// </summary>
    [RelayCommand]
    private async Task LoadHistory()
    {
        if (HistDateBegin > HistDateEnd)
        {
            WpfMessageBox.Show(WpfWindow, " Begin date is greater than end date.", " Please enter a begin date that is before the end date. ");
            return;
        }

        try
        {
            ShowBusy("Loading Usage");
            HistoryTable.Rows.SuppressChangeNotifications = true;

            // Doubles each apostrophe so the code can sit inside the quoted SQL literal: a code
            // such as A'1 becomes A''1. With no current item the code is null and the literal is
            // empty.
            string code = CurrentItem?.Code?.Replace("'", "''");
            // .Date drops the time and the yyyyMMdd format compares whole days, so both ends of
            // the range are included whatever time the pickers hold.
            await HistoryTable.PrepareWahooQueryAndReadResults($@"Select SOE,SOEType,JrnlNbr,EffDate,Qty,Amount,Description,StateAmount,Acct1,Acct2,Acct3,Acct4,Acct5,Acct6,Acct7 from GLTrans where (InvCode='{code}' or InvCode2='{code}') " +
                                                              $"and EffDate >= '{HistDateBegin.Date:yyyyMMdd}' and EffDate <=  '{HistDateEnd.Date:yyyyMMdd}' order by EffDate DESC", 0);

            HistoryTable.Rows.SuppressChangeNotifications = false;
            HideBusy(false);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, " Unable to load usage");
            WpfMessageBox.Show(WpfWindow, " Error loading usage.", "Error", exception: ex);
        }
    }

    #endregion

    #region Load Image Command

    [RelayCommand]
    private async Task LoadImage()
    {
        // Without an image id there is nothing to fetch, and the item's current Image is left
        // unchanged.
        if (CurrentItem?.ImageID is null) { return; }

        try
        {
            ShowBusy("Loading Image");
            using WahooTable<Graphics> graphicsTable = new();
            // Gives the temporary table the same configuration that OnLoadedAsync applies to the
            // window's own tables, before it is queried. The using statement disposes it at the
            // end of the method.
            WahooTableConfiguration(graphicsTable);
            graphicsTable.Rows.SuppressChangeNotifications = true;
            await graphicsTable.PrepareWahooQueryAndReadResults($"SELECT Thumbnail FROM Graphics where GraphicID={CurrentItem.ImageID}", 0);

            // If no Graphics row matches the id, the current image is kept and no error is raised.
            if (graphicsTable.Rows.Count > 0)
            {
                CurrentItem.Image = graphicsTable.Rows[0].Thumbnail;
            }

            HideBusy(false);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, " Unable to load Image");
            WpfMessageBox.Show(WpfWindow, " Error loading Image.", "Error", exception: ex);
        }
    }

    #endregion

    #region Current Item Changed

    /// <summary>
    /// Clears the history rows and the filters on the history grid and the four vendor drop-downs,
    /// so nothing from the previous item carries over. It then refreshes the new item's on-hand
    /// figures, enables the custom toolbar buttons and the document flag, and calls the base last.
    /// </summary>
    public override async Task OnCurrentItemChangedAsync(Galteza.Data.Tables.Inventor oldValue, Galteza.Data.Tables.Inventor newValue)
    {
        HistoryTable.Rows.Clear();
        IsNegative = false;
        if (WpfWindow is InventoryWindow inWin)
        {
            inWin.HistoryDataGrid.ClearFilters();
            inWin.MultiColumnVen1?.GetDropDownGrid()?.ClearFilters();
            inWin.MultiColumnVen2?.GetDropDownGrid()?.ClearFilters();
            inWin.MultiColumnVen3?.GetDropDownGrid()?.ClearFilters();
            inWin.MultiColumnVen4?.GetDropDownGrid()?.ClearFilters();
        }
        if (newValue is not null)
        {
            // Snapshot taken before any edits; the save step compares against these two values to
            // decide whether the price date needs stamping.
            _oldFixedPrice = newValue.FixedSellPrice;
            _oldFsDate = newValue.DateOfPrice;
            InventoryOnHand oh = await CogMsdbHelpers.GetInventoryOnHand(WahooConnection, null, newValue.InventorId, true, true, true, true);
            if (oh is not null)
            {
                newValue.Amount = oh.BaseAmt ?? 0;
                newValue.Quantity = oh.BaseQty ?? 0;
                newValue.Pending = oh.PendingQty ?? 0;
                newValue.Ordered = oh.Ordered ?? 0;
                // Reset first so a zero quantity leaves PriceEach at 0 and never divides by zero.
                newValue.PriceEach = 0.00M;

                if (newValue.Quantity != decimal.Zero)
                {
                    // Average unit cost: an amount of 150 over a quantity of 60 gives 2.5.
                    newValue.PriceEach = newValue.Amount / newValue.Quantity;
                }
                // A negative amount always sets the flag, whatever the quantity check setting is.
                if (newValue.Amount < 0)
                {
                    IsNegative = true;
                }

                // The negative quantity test runs only when SuppressQtyCheck is explicitly false;
                // a null or true value skips it.
                if (newValue is not null && newValue.SuppressQtyCheck is not null && newValue.SuppressQtyCheck == false)
                {
                    if (newValue.Quantity is not null && newValue.Quantity < decimal.Zero)
                    {
                        IsNegative = true;
                    }
                }
                // A non-zero fixed sell price overrides the averaged cost: with the 2.5 above and
                // a fixed price of 3, PriceEach becomes 3. A fixed price of zero keeps 2.5.
                if (newValue.FixedSellPrice is not null)
                {
                    if (newValue.FixedSellPrice != decimal.Zero)
                    {
                        newValue.PriceEach = newValue.FixedSellPrice;
                    }
                }
            }
        }
        // The custom toolbar buttons are enabled only while an item is current, and all of them
        // are disabled otherwise.
        if (CustomMaintToolbarButtons is not null)
        {
            if (CurrentItem is null)
            {
                foreach (MaintToolbarButton tb in CustomMaintToolbarButtons)
                {
                    tb.Enabled = false;
                }
            }
            else
            {
                foreach (MaintToolbarButton tb in CustomMaintToolbarButtons)
                {
                    tb.Enabled = true;
                }
            }
        }
        // Looks up documents for the "INV" reference type using the current item's id; the result
        // drives the document button's availability.
        bool bResult = await CheckIfDocumentExists("INV", DocumentRefTypes.DocumentRefTypeInventor,
            CurrentItem?.InventorId);
        IsDocAvailable = bResult;
        await base.OnCurrentItemChangedAsync(oldValue, newValue);
    }

    #endregion

    #region On Add

    /// <summary>
    /// Keeps the current record in _holdPreviousRecord so cancel can return to it, and stops if the
    /// pending-changes check reports true. The grid update begun here is ended by cancel, or by the
    /// extra end call in the save step when IsAdding was set.
    /// </summary>
    public override async Task OnAddAsync()
    {
        try
        {
            State = "New";
            _holdPreviousRecord = CurrentItem;
            if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord)) { return; }
            DataGridBeginUpdate();
            CurrentItem = _inventoryTable.NewRow(true);

            // If NewRow did not produce a new record, the method leaves without setting IsAdding
            // or calling the base.
            if (CurrentItem?.IsNewRecord() != true) { return; }

            IsAdding = true;
            CurrentItem.ActiveStatus = "A";
            OnPropertyChanged("CanChangeCode");
            // Marks the row with AddRow status, unlike the ModifyRow status that refresh and
            // reload give to rows read from the database.
            CurrentItem.WahooModified = WahooRecordStatus.AddRow;
            await base.OnAddAsync();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "An error occurred while trying to create a new Inventory Item.");
            WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new Inventory Item. Please try again.",
                "Unable To Create New Inventory Item", exception: ex);
        }
    }

    #endregion

    #region On Cancel Add

    /// <summary>
    /// Acts only on a non-null row that the user confirms cancelling. It undoes the row's changes,
    /// ends the grid update begun in OnAddAsync, returns to the record held before the add and
    /// clears that hold.
    /// </summary>
    public override async Task OnCancelAddAsync(Inventor param)
    {
        try
        {
            if (param is not null && await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", "WelraBex", MenuId.Inventory))
            {
                UndoTableChanges(_inventoryTable, param);
                DataGridEndUpdate();
                await SetCurrentItem(_holdPreviousRecord);
                _holdPreviousRecord = null;
                // Users without edit rights get the code field locked again after the add ends.
                if (!UserCanEdit) { CanEditCode = false; }
                await base.OnCancelAddAsync(param);
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with canceling the new Inventory Item.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new Inventory Item.", "Cancel Error", exception: ex);
        }
    }

    #endregion

    #region Doc Management

    /// <summary>
    /// Requires the Document Management menu right. It sends a FormInitialize request for the
    /// current item's id under the "INV" reference, carrying the user's edit and delete rights;
    /// with no current item it only shows a message.
    /// </summary>
    public override async Task OnDocManagementAsync()
    {
        if (CurrentItem is not null)
        {
            try
            {
                bool bUserCanEdit;
                bool bUserCanDelete;
                // The two out flags are read from the security rights and passed straight into the
                // IPC data below.
                if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out bUserCanEdit, out bUserCanDelete, MenuId.DocumentManagement))
                {
                    WpfMessageBox.Show(WpfWindow, $"You do not have permission to open Document Management for Inventory.{Environment.NewLine}Please contact your administrator.",
                        "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                ShowBusy("Loading Document Management");
                IsDocAvailable = true;

                _documentDataForIpc.RefType1 = (byte)DocumentRefTypes.DocumentRefTypeInventor;
                // Falls back to id 0 when no item is current, although the outer check already
                // requires a current item.
                _documentDataForIpc.RefInt1 = CurrentItem?.InventorId ?? 0;
                _documentDataForIpc.Soe = "INV";
                _documentDataForIpc.UserCanEdit = bUserCanEdit;
                _documentDataForIpc.UserCanDelete = bUserCanDelete;
                _documentDataForIpc.Command = DocumentCommands.FormInitialize;
                await SendCallIpcToDocumentWindow(_documentDataForIpc, hasIpcData: true);
                await base.OnDocManagementAsync();
                HideBusy(false);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with loading document management.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with loading document management.", "Load Error", exception: ex);
                HideBusy(true);
            }
        }
        else
        {
            WpfMessageBox.Show(WpfWindow, "No Inventory Item was selected.", "No Inventory Item Selected");
        }
    }

    #endregion

    #region On Delete

    /// <summary>
    /// Does nothing for a null row and stops if the user does not confirm. An unsaved row is only
    /// dropped from the table. A saved row is refused if it has pending changes or if the existence
    /// check reports true; otherwise it is deleted inside a database transaction and the grid is
    /// rebuilt.
    /// </summary>
    public override async Task OnDeleteAsync(Inventor param)
    {
        if (param is null)
        {
            return;
        }

        ShowBusy("Deleting Inventory Item.");
        try
        {
            if (!await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.Inventory))
            {
                HideBusy(false);
                return;
            }

            // A row that was never saved has nothing in the database to delete, so it is removed
            // locally and the view moves to the first record.
            if (param.IsNewRecord())
            {
                _inventoryTable.DeleteRow(param);
                await OnFirstAsync();
                // IsAdding stays on only if the record moved to is itself still new.
                IsAdding = CurrentItem?.IsNewRecord() == true;
                HideBusy(false);
                return;
            }

            if (CheckIfWahooRecordHasPendingChanges(param))
            {
                HideBusy(false);
                WpfMessageBox.Show(WpfWindow, "Unable to delete, the Inventory Item you are deleting has been modified.", "Issue Deleting Inventory Item", exception: null);
                return;
            }

            if (await CheckIfItemExistsAsync(param.Code, DataTypesToVerify.Inventory, WahooConnection, WpfWindow, false, true))
            {
                HideBusy(false);
                return;
            }

            // Grid position is kept so the same index can be reselected after the grid source is
            // rebuilt, or after the refresh on failure.
            int? holdIndex = GetDataGridIndex;
            int transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.TrnBegin);
            try
            {
                _inventoryTable.DeleteRow(param);
                // Swaps the table onto WahooConnection so that UpdateAsync writes the delete under
                // transId, then restores the table's previous connection before the commit.
                ISqlInterfaceCalls oldConn = _inventoryTable.PortalInterfaceCalls;
                _inventoryTable.PortalInterfaceCalls = WahooConnection;
                await _inventoryTable.UpdateAsync(transId);
                _inventoryTable.PortalInterfaceCalls = oldConn;
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.TrnCommit);

                // OnFilterAsync, called next with the same bool, rebuilds the grid source by
                // ActiveStatus, so this assignment is replaced right away.
                GridItemsSource = IsFiltered
                    ? _inventoryTable.Rows.Where(wh => !string.Equals(wh.Type, "I", StringComparison.OrdinalIgnoreCase)).ToWahooObservableCollection()
                    : _inventoryTable.Rows;
                await OnFilterAsync(IsFiltered);
                SetDataGridIndex(holdIndex);
                State = "Search";
                IsAdding = false;
                await base.OnDeleteAsync(param);
            }
            catch
            {
                // On any failure the transaction is rolled back and the table is reloaded from the
                // database, so the locally removed row comes back. The exception is then rethrown
                // to the outer handler, which shows the message.
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.TrnRollback);
                await OnRefreshAsync(false);
                SetDataGridIndex(holdIndex);
                throw;
            }
            finally
            {
                HideBusy(true);
            }
            HideBusy(false);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue with deleting the selected Inventory Item.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with deleting the selected Inventory Item. Please try again.", "Error", exception: ex);
        }
        finally
        {
            HideBusy(true);
        }
    }

    #endregion

    #region On Filter

    /// <summary>
    /// Only a bool parameter changes filtering: true keeps rows whose ActiveStatus is exactly "A"
    /// (a case-sensitive match), and false shows every row. The base method runs for any parameter.
    /// </summary>
    public override async Task OnFilterAsync(object param)
    {
        if (param is bool f)
        {
            ShowBusy("Filtering Items");

            IsFiltered = f;

            Galteza.Data.Tables.Inventor keepItem = CurrentItem;
            GridItemsSource = f
                ? _inventoryTable.Rows.Where(wh => wh.ActiveStatus == "A").ToWahooObservableCollection()
                : _inventoryTable.Rows;
            // In Search or Modify state the same item is reselected by InventorId. If the filter
            // has hidden it, the view moves to the first record instead.
            if (State is "Search" or "Modify")
            {
                if (GridItemsSource is SynchronizedObservableCollection<Galteza.Data.Tables.Inventor> se && keepItem is not null)
                {
                    await SetCurrentItem(se.FirstOrDefault(fd => fd.InventorId == keepItem.InventorId));
                    if (CurrentItem is null)
                    {
                        await OnFirstAsync();
                    }
                }
            }
            HideBusy(false);
        }
        await base.OnFilterAsync(param);
    }

    #endregion

    #region On Refresh

    /// <summary>
    /// Remembers the current id and stops if the pending-changes check reports true. It then
    /// reloads GL data, reads all rows ordered by Code, enriches each row, and selects either the
    /// row matching the load-time code or the previously current id. A failure closes the window.
    /// </summary>
    public override async Task OnRefreshAsync(bool reload)
    {
        try
        {
            ShowBusy("Loading Inventory Data.");
            int? currentItemId = CurrentItem?.InventorId;
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem)) { return; }
            if (_glAcctData is null)
            {
                HideBusy(false);
                throw new Exception($"{nameof(_glAcctData)} is null");
            }

            await _glAcctData.LoadDataAsync(WahooConnection, reload);

            // Notifications stay off while every row is read and enriched, and are turned back on
            // once the grid source is set.
            _inventoryTable.Rows.SuppressChangeNotifications = true;
            await _inventoryTable.PrepareWahooQueryAndReadResults(@"SELECT * FROM Inventor ORDER BY Code");
            foreach (Galteza.Data.Tables.Inventor inv in _inventoryTable.Rows)
            {
                // The type comparison ignores case. Types in the data that are missing from the
                // fixed list are appended with no description so those rows can still show their
                // type.
                if (TypesList.FirstOrDefault(fd => string.Equals(fd.InventoryType, inv.Type, StringComparison.OrdinalIgnoreCase)) is null)
                {
                    TypesList.Add(new InventoryTypesList(inv.Type ?? string.Empty, null));
                }
                // Resolves the eight stored segments into an account id; a null lookup becomes 0,
                // which the save step rejects as an invalid credit account.
                inv.CreditAcctId = _glAcctData?.GetAccountId(inv.CreditAcct1, inv.CreditAcct2, inv.CreditAcct3, inv.CreditAcct4, inv.CreditAcct5, inv.CreditAcct6, inv.CreditAcct7, inv.CreditAcct8) ?? 0;
                // Rows read from the database carry ModifyRow status, which sets them apart from
                // rows created by OnAddAsync.
                inv.WahooModified = WahooRecordStatus.ModifyRow;
            }

            AccountControlSet = _glAcctData?.AccountCtrlSettings;

            // Every refresh resets the filter from the user setting, so a filter toggled by hand
            // does not survive a refresh.
            IsFiltered = !AppSettings.UsrShowInactiveItems;

            GridItemsSource = IsFiltered
                ? _inventoryTable.Rows.Where(wh => wh.ActiveStatus == "A").ToWahooObservableCollection()
                : _inventoryTable.Rows;

            _inventoryTable.Rows.SuppressChangeNotifications = false;

            // The load-time code is used once and then cleared; later refreshes fall back to the
            // saved id, and none is selected if that id has disappeared.
            if (!string.IsNullOrEmpty(_codeParam))
            {
                SetCurrentItemFromDelphiStringParameter(_inventoryTable, _codeParam, "Code");
                _codeParam = null;
            }
            else { await SetCurrentItem(_inventoryTable.Rows.FirstOrDefault(r => r.InventorId == currentItemId)); }

            await base.OnRefreshAsync(false);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue loading the Inventory table.");
            WpfMessageBox.Show(WpfWindow, "There was an issue loading the Inventory table. Please try again.", "Load Error", exception: ex);
            // Marks loading complete before closing, the same way OnLoadedAsync does when GL data
            // is missing.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
        finally
        {
            HideBusy(true);
        }
    }

    #endregion

    #region On Reload Record

    /// <summary>
    /// Skips null and unsaved rows. It re-reads the row from Inventor and recomputes CreditAcctId
    /// exactly as the refresh does; if the row no longer exists, it is removed from the table
    /// instead.
    /// </summary>
    public override async Task OnReloadRecordAsync(Galteza.Data.Tables.Inventor param)
    {
        if (param is null || param.IsNewRecord()) { return; }
        try
        {
            await _inventoryTable.RefreshRow(param, @"select * from Inventor");
            param.CreditAcctId = _glAcctData?.GetAccountId(param.CreditAcct1, param.CreditAcct2, param.CreditAcct3, param.CreditAcct4, param.CreditAcct5, param.CreditAcct6, param.CreditAcct7, param.CreditAcct8) ?? 0;
            param.WahooModified = WahooRecordStatus.ModifyRow;
            await base.OnReloadRecordAsync(param);
        }
        catch (WahooReadIndexNotFoundException) { _inventoryTable.Rows.Remove(param); }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue reloading the Inventory Item record.");
            WpfMessageBox.Show(WpfWindow, "There was an issue reloading the Inventory Item record.", "Reload Error", exception: ex);
        }
    }

    #endregion

    #region On Save Changes

    /// <summary>
    /// Runs the checks in order and stops at the first failure with a warning and false: code
    /// present, code valid, seasonal months paired, type present, credit account present, non-zero
    /// and of type "A", and a unique code when it changed. Only then are the row's fields
    /// normalised and written.
    /// </summary>
    public override async Task<bool> OnSaveChangesAsync(Galteza.Data.Tables.Inventor param, bool showSuccessMessage, bool stayOnRecord)
    {
        ShowBusy("Saving changes to Inventory Item.");
        if (string.IsNullOrEmpty(param?.Code))
        {
            WpfMessageBox.Show(WpfWindow, $"The Inventory code was not entered.{Environment.NewLine} Please make sure there is a code entered.",
                "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
            HideBusy(false);
            return false;
        }

        if (!WelraBex.Common.Validators.IsValidCode(param.Code))
        {
            WpfMessageBox.Show(WpfWindow, $"The Inventory code contains an invalid character.{Environment.NewLine}Please make sure that the Inventory code does not contain either an apostrophe (') or a double quote (\").",
                "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
            HideBusy(false);
            return false;
        }

        // A start month without an end month fails: start 4 with end null or 0 is rejected here.
        // Start 0 with end 0 passes, and both are stored as null further down.
        if (param?.AltMinQtyStartMo != 0 && (param?.AltMinQtyStartMo is not null && param?.AltMinQtyEndMo is null or 0))
        {
            WpfMessageBox.Show(WpfWindow, " Please enter an ending seasonal month.", "Cannot save",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            HideBusy(false);
            return false;
        }

        // The mirror case: an end month without a start month is rejected.
        if (param?.AltMinQtyEndMo != 0 && (param?.AltMinQtyEndMo is not null && param?.AltMinQtyStartMo is null or 0))
        {
            WpfMessageBox.Show(WpfWindow, " Please enter a starting seasonal month.", "Cannot save",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            HideBusy(false);
            return false;
        }

        if (string.IsNullOrEmpty(param.Type))
        {
            WpfMessageBox.Show(WpfWindow, "The type is missing. Please make sure there is a type selected.", "Cannot save",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            HideBusy(false);
            return false;
        }

        // 0 is the value that refresh and reload assign when the stored segments match no account,
        // so it is reported separately from a null id.
        if (param?.CreditAcctId == 0)
        {
            WpfMessageBox.Show(WpfWindow, "Invalid credit account selected.",
                "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
            HideBusy(false);
            return false;
        }

        if (param.CreditAcctId is null)
        {
            WpfMessageBox.Show(WpfWindow, "The credit account is missing. Please select a credit account.",
                "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
            HideBusy(false);
            return false;
        }

        // The account must exist in the GL data and be of type "A"; the same account is used
        // afterwards to rewrite the stored segments.
        GLAccts acct = _glAcctData?.GetGlAcctsFromId(param.CreditAcctId);
        if (acct is null || !string.Equals(acct.AcctType?.ToUpper(), "A", StringComparison.OrdinalIgnoreCase))
        {
            WpfMessageBox.Show(WpfWindow, "The credit account selected is not an asset account. Please select an asset account.",
                "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
            HideBusy(false);
            return false;
        }

        // The uniqueness and rename steps run only when Code differs from the column's original
        // value.
        object origCode = _inventoryTable.GetColumnOriginalValue(param, "Code");
        if (!param.Code.Equals(origCode))
        {
            bool dupKey = true;
            // Rows already in memory are checked first, leaving out the row being saved by its
            // InventorId. The database is queried only when no local match exists, and any
            // non-null result means the code is taken.
            if (_inventoryTable.Rows.FirstOrDefault(fd => fd.Code.Equals(param.Code) && fd.InventorId != param.InventorId) is null)
            {
                if (await _inventoryTable.PortalInterfaceCalls.ExecuteScalerAsync("select Code from Inventor where Code='" + param.Code + "'") is null) { dupKey = false; }
            }
            if (dupKey)
            {
                WpfMessageBox.Show(WpfWindow, $"There is already an Inventory Item with the code {param.Code}.{Environment.NewLine}Please make sure that the Inventory code is unique.",
                    "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            // The rename step must succeed before the row is written; if it returns false, the
            // save returns false as well.
            if (!await ChangeItemCodeAsync(param.Code, origCode, param.IsNewRecord(), "code", "ChangeInventoryCode"))
            {
                HideBusy(false);
                return false;
            }
        }

        try
        {
            // Stored segments are rewritten from the resolved account so they always agree with
            // CreditAcctId.
            param.CreditAcct1 = acct.Acct1;
            param.CreditAcct2 = acct.Acct2;
            param.CreditAcct3 = acct.Acct3;
            param.CreditAcct4 = acct.Acct4;
            param.CreditAcct5 = acct.Acct5;
            param.CreditAcct6 = acct.Acct6;
            param.CreditAcct7 = acct.Acct7;
            param.CreditAcct8 = acct.Acct8;
            DataGridBeginUpdate();
            // A changed fixed price with an untouched price date stamps the date with today. If
            // the user changed both, the user's date is kept.
            if (_oldFixedPrice != param.FixedSellPrice && _oldFsDate == param.DateOfPrice)
            {
                param.DateOfPrice = DateTime.Today;
            }
            if (param.AltMinQtyStartMo == 0) { param.AltMinQtyStartMo = null; }
            if (param.AltMinQtyEndMo == 0) { param.AltMinQtyEndMo = null; }
            // A new row gets BeginDate set to now when empty, and OrigStartDate takes that same
            // BeginDate.
            if (param.IsNewRecord() && param.BeginDate is null) { param.BeginDate = DateTime.Now; }
            if (param.IsNewRecord() && param.OrigStartDate is null) { param.OrigStartDate = param.BeginDate; }
            if (string.IsNullOrEmpty(param.ActiveStatus))
            {
                param.ActiveStatus = "A";
            }
            // A null Quantity also passes this test; the division then yields null and `?? 0`
            // stores 0. An amount of 90 over 30 gives 3, and a non-zero fixed price below replaces
            // it.
            if (param.Quantity != 0) { param.PriceEach = param.Amount / param.Quantity ?? 0; }
            if (param.FixedSellPrice is not null && param.FixedSellPrice != decimal.Zero)
            {
                param.PriceEach = param.FixedSellPrice;
            }
            await _inventoryTable.UpdateAsync(param);
            // IsAdding is captured before it is cleared, so the extra end call below balances the
            // grid update begun in OnAddAsync.
            var wasAdding = IsAdding;
            IsAdding = false;
            if (!UserCanEdit) { CanEditCode = false; }
            _holdPreviousRecord = null;
            // Reloads the saved row so it holds the stored values and ModifyRow status before the
            // grid update ends.
            await OnReloadRecordAsync(param);
            DataGridEndUpdate();
            if (wasAdding) DataGridEndUpdate();
            // Setting the state to Modify lets OnFilterAsync reselect the saved item, provided it
            // is still active.
            if (IsFiltered)
            {
                State = "Modify";
                await OnFilterAsync(true);
            }
            if (stayOnRecord) { await SetCurrentItem(param); }
            if (showSuccessMessage) { await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this Inventory Item have been saved successfully.", "Changes saved successfully", MenuId.Inventory); }
            HideBusy(true);
            return true;
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue with saving the Inventory Item.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with saving the Inventory Item.", "Save Error", exception: ex);
            return false;
        }
    }

    #endregion

    #region On Loaded

    /// <summary>
    /// Runs in this order: base load, GL data check, capture of the passed code, a history range
    /// from one year ago to today, security rights, table configuration, the vendor list with a
    /// blank entry, the printer list, and finally the refresh that selects the first record to
    /// show.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            ShowBusy("Loading Inventory");
            await base.OnLoadedAsync(passed);

            if (_glAcctData is null)
            {
                WpfMessageBox.Show(WpfWindow, " No GL Accts data found. Window unable to open.", "GL Accts Not Found", MessageBoxButton.OK, MessageBoxImage.Warning);
                IsLoadedCompleted = true;
                WpfWindow.Close();
                return;
            }
            // The passed value is stored as a string and read by the refresh below, which clears
            // it after use.
            if (passed is not null)
            {
                _codeParam = passed.ToString();
            }

            HistDateEnd = DateTime.Today;
            // The history window defaults to the year ending today, starting on the same calendar
            // day one year back.
            HistDateBegin = HistDateEnd.AddYears(-1);

            RefreshUserSecurityRights(MenuId.InventoryMaintenance);
            // All three tables are configured before any query runs against them.
            WahooTableConfiguration(_inventoryTable);
            WahooTableConfiguration(HistoryTable);
            WahooTableConfiguration(VendFileTable);
            VendFileTable.Rows.SuppressChangeNotifications = true;
            await VendFileTable.PrepareWahooQueryAndReadResults(@"SELECT VendFileId, VndCode, VndName FROM VendFile ORDER BY VndCode");
            AddBlankItemToCollection(VendFileTable.Rows);
            VendFileTable.Rows.SuppressChangeNotifications = false;

            State = "Search";
            if (!UserCanEdit) { CanEditCode = false; }
            BarcodePrinterList = LookupListRepository.LoadBarcodePrinterInfo();
            await OnRefreshAsync(false);
            SearchWindowOnTop();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Inventory.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Inventory", "Load Error", exception: ex);
        }
        finally
        {
            HideBusy(true);
        }
    }

    #endregion

    #region Partial Classes
    public partial class PartialGlTransRecords : WahooRecord
    {
        [PrimaryKey]
        [AutoGen]
        public int TransactionId { get; set; }

        [ObservableProperty] private string _sOEType;
        [ObservableProperty] private string _sOE = string.Empty;
        [ObservableProperty] private int _jrnlNbr;
        [ObservableProperty] private decimal? _qty;
        [ObservableProperty] private decimal? _amount;
        [ObservableProperty] private decimal? _stateAmount;
        [ObservableProperty] private DateTime _effDate;
        [ObservableProperty] private string _description;
        [ObservableProperty] private string _acct1 = string.Empty;
        [ObservableProperty] private string _acct2;
        [ObservableProperty] private string _acct3;
        [ObservableProperty] private string _acct4;
        [ObservableProperty] private string _acct5;
        [ObservableProperty] private string _acct6;
        [ObservableProperty] private string _acct7;

        /// <summary>
        /// Joins the non-empty account segments in order. When the user setting is on, the
        /// delimiter character goes before each segment after Acct1. With segments "10", "200", an
        /// empty one and "5" and delimiter '-', the result is "10-200-5"; with the setting off, it
        /// is "102005".
        /// </summary>
        public string DisplayAccount
        {
            get
            {
                string result = string.Empty;

                if (!string.IsNullOrEmpty(Acct1))
                {
                    result = Acct1;
                }
                if (!string.IsNullOrEmpty(Acct2))
                {
                    result += AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + Acct2 : Acct2;
                }
                if (!string.IsNullOrEmpty(Acct3))
                {
                    result += AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + Acct3 : Acct3;
                }
                if (!string.IsNullOrEmpty(Acct4))
                {
                    result += AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + Acct4 : Acct4;
                }
                if (!string.IsNullOrEmpty(Acct5))
                {
                    result += AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + Acct5 : Acct5;
                }
                if (!string.IsNullOrEmpty(Acct6))
                {
                    result += AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + Acct6 : Acct6;
                }
                if (!string.IsNullOrEmpty(Acct7))
                {
                    result += AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + Acct7 : Acct7;
                }
                return result;
            }
        }
    }

    /// <summary>
    /// Pairs a type code with its description. The blank first entry and any type codes found only
    /// in the data carry a null description.
    /// </summary>
    public class InventoryTypesList(string type, string desc)
    {
        public string InventoryType { get; } = type;

        public string InventoryTypeDesc { get; } = desc;
    }

    #endregion
}
