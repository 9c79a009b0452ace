/*
 * Loads scanned barcode records up to an end date, builds a GLTrans for each one, validates it,
 * and sorts the records into five grid lists: receives, charges, physicals, meter readings and
 * scan mappings. OnLoadedAsync must run first, because it fills the inventory, equipment, account,
 * fund, work-order and meter tables that CreateGlTransAsync and ValidateBarcodeTransAsync search.
 * LoadBarcodeDataAsync builds and validates every scan, listing receives before charges are
 * validated. Grid edits come back through the selection and property-change handlers, which
 * recompute PriceEach and revalidate. ImportBarcodeAsync locks an existing journal, writes
 * balanced GLTrans pairs for the selected rows, saves inventory, barcode and meter changes, and
 * releases the locks held in _lockedJournalList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.Equipment;
using Syncfusion.UI.Xaml.Grid;
using WahooORM;
using DateTime = System.DateTime;

namespace WelraBex.Modules.Inventory;

/// <summary>
///     A view model that represents an Import Barcode into Journal.
/// </summary>
public partial class ImportBarcodeViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Stays null when the parameterless constructor is used, so every log call here goes through
    /// the null-conditional operator.
    /// </summary>
    private readonly ILogger<ImportBarcodeViewModel>? _logger;

    /// <summary>
    /// Sets up nothing beyond the field initializers. The lookup tables stay empty until
    /// OnLoadedAsync runs.
    /// </summary>
    public ImportBarcodeViewModel()
    {

    }

    /// <summary>
    /// Chains to the parameterless constructor, then stores the logger, which may itself be null.
    /// </summary>
    public ImportBarcodeViewModel(ILogger<ImportBarcodeViewModel>? logger)
        : this()
    {
        _logger = logger;
    }

    /// <summary>
    /// When true, the next load builds random rows with CreateTestData instead of querying the
    /// database. LoadBarcodeDataAsync sets it back to false after that single load.
    /// </summary>
    public bool UseDemoData { get; set; }

    /// <summary>
    /// Work-order lines joined to their equipment code, read once in OnLoadedAsync. Work-order
    /// charge validation matches a scan's RefValueOne and WOLine against WONbr and WOLineNbr here.
    /// </summary>
    public WahooTable<WoLineWithEqu> WOLinesTable { get; } = new();

    /// <summary>
    /// Holds only number, equipment code, equipment id and description, read in OnLoadedAsync.
    /// Work-order charges and work-order meter readings resolve RefValueOne through it.
    /// </summary>
    public WahooTable<WorkOrde> WorkOrderTable { get; } = new();
    

    /// <summary>
    /// Holds every scan read by the last load. The five grid lists hold the same row objects, so an
    /// edit made through a list is seen here. After a journal saves, import deletes from this table
    /// every row flagged Deleted.
    /// </summary>
    private readonly WahooTable<BarCodeTrans> _barcodeTable = new();

    /// <summary>
    /// Null until OnLoadedAsync fills it from the inventory repository. Lookups use
    /// null-conditional access, so before then they simply find no inventory record.
    /// </summary>
    private WahooTable<Inventor>? _invTable;

    /// <summary>
    /// The items the scan map's item drop-down picks from.
    /// </summary>
    public WahooTable<Inventor>? InvTable => _invTable;

    /// <summary>
    /// Scratch table for the last RCV price query in CreateGlTransAsync. Only its first row is
    /// read, straight after each query.
    /// </summary>
    private readonly WahooTable<GLTrans> _glTransTable = new();

    /// <summary>
    /// FundNumber in each row is overwritten during OnLoadedAsync with level 1 of the fund's linked
    /// account. Physical validation finds a fund and its adjustment links through that value.
    /// </summary>
    private readonly WahooTable<Funds> _fundTable = new();

    /// <summary>
    /// After OnLoadedAsync, holds the chart accounts at the configured posting level. Charge
    /// account checks, account-type charges, physical adjustment links and the ICA line of a
    /// receive all search it.
    /// </summary>
    private readonly WahooTable<GLAccts> _glAccounts = new();

    /// <summary>
    /// Every equipment record from the repository, disposed ones included. EquipmentDisplay holds
    /// only the subset without a disposal date.
    /// </summary>
    private WahooTable<Equipmen>? _equTable;

    /// <summary>
    /// All meter rows, read once at load. Meter validation compares scans with the last mile and
    /// hour rows, and import hands this table to CreateOrUpdateMeter. It is saved with one
    /// UpdateAsync after the journal.
    /// </summary>
    private readonly WahooTable<EquMeter> _equMeterTable = new();

    /// <summary>
    /// Filled at the end of OnLoadedAsync with the equipment that has no disposal date.
    /// </summary>
    [ObservableProperty] private SynchronizedObservableCollection<Equipmen>? _equipmentDisplay = new();

    /// <summary>
    /// Journals that already hold INV lines stamped with the current end date, plus a New Journal
    /// entry numbered 0 that each database load adds.
    /// </summary>
    public WahooTable<JrnlDscr> JournalList { get; } = new();

    /// <summary>
    /// The journal that import posts into. Its JrnlNbr decides whether a lock is taken and which
    /// journal GlTransJournal loads.
    /// </summary>
    [ObservableProperty] private JrnlDscr? _selectedJournal;

    /// <summary>
    /// Current row in the charges grid. Changing it sets DeleteMode from the new row and
    /// revalidates the row being left. The four Selected fields that follow work the same way for
    /// their own tabs.
    /// </summary>
    [ObservableProperty] private BarCodeTrans? _selectedCharge = new();

    [ObservableProperty] private BarCodeTrans? _selectedReceive = new();

    [ObservableProperty] private BarCodeTrans? _selectedPhysical = new();

    [ObservableProperty] private BarCodeTrans? _selectedMeterReading = new();

    [ObservableProperty] private BarCodeTrans? _selectedScanMapping = new();

    /// <summary>
    /// Template built at load from the first DEE account with level 4 set and level 5 empty: levels
    /// 1 to 4 copied, levels 5 to 7 set to "0". GetLookupAccount returns this same object after
    /// rewriting levels 5 to 7.
    /// </summary>
    public GLAccts? DeeAcct { get; set; }

    /// <summary>
    /// The same kind of template for DFE. GetLookupAccount uses it only for inventory of type F.
    /// </summary>
    public GLAccts? DfeAcct { get; set; }

    /// <summary>
    /// Rows multi-selected in the charges grid. DeleteSelectedItem and ImportBarcodeAsync act only
    /// on the objects in these five collections, and each item is cast to BarCodeTrans.
    /// </summary>
    public ObservableCollection<object> SelectedCharges { get; set; } = new();

    public ObservableCollection<object> SelectedReceives { get; set; } = new();

    public ObservableCollection<object> SelectedPhysicals { get; set; } = new();

    public ObservableCollection<object> SelectedMeterReadings { get; set; } = new();

    public ObservableCollection<object> SelectedScanMappings { get; set; } = new();

    /// <summary>
    /// Button caption follows DeleteMode: true means the next press deletes, false means it
    /// undeletes.
    /// </summary>
    public string DeleteText => DeleteMode ? " Delete " : " Undelete ";

    public string DeleteToolTip =>
        DeleteMode ? " Adds the selected transaction to the delete list " : " Removes the selected transaction from the delete list ";

    /// <summary>
    /// Also raises change notifications for DeleteText and DeleteToolTip, so caption and tooltip
    /// refresh together. OnLoadedAsync sets it to true, each newly selected row sets it from its
    /// Deleted flag, and every delete press flips it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DeleteText))]
    [NotifyPropertyChangedFor(nameof(DeleteToolTip))]
    private bool deleteMode;

    /// <summary>
    /// Inclusive upper limit on scan EffDate for a load. OnLoadedAsync starts it at today. Import
    /// writes it into every journal line's ExtraDate1 and into a journal description that is still
    /// empty.
    /// </summary>
    [ObservableProperty] private DateTime? endDate;

    /// <summary>
    /// Charge scans from the last load. ResetBarcodeData empties all five lists before each load
    /// and after a successful import.
    /// </summary>
    public SynchronizedObservableCollection<BarCodeTrans>? ChargesList { get; set; } = new();

    public SynchronizedObservableCollection<BarCodeTrans>? ReceivesList { get; set; } = new();

    public SynchronizedObservableCollection<BarCodeTrans>? PhysicalList { get; set; } = new();

    public SynchronizedObservableCollection<BarCodeTrans>? MeterReadingList { get; set; } = new();

    public SynchronizedObservableCollection<BarCodeTrans>? ScanMappingList { get; set; } = new();

    /// <summary>
    /// Kept equal to TabIndex == 2, both by OnTabIndexChanged and at the start of every load.
    /// </summary>
    [ObservableProperty] private bool displayButton;

    /// <summary>
    /// DeleteSelectedItem picks which selection collection to act on from this value. When a load
    /// finds no receives, it moves the value to the first non-empty list.
    /// </summary>
    [ObservableProperty] private int tabIndex;

    /// <summary>
    /// Journal locks this view model holds. Import releases and clears them when a lock attempt
    /// fails, when nothing was handled, when the journal doesn't balance, after a save, and in its
    /// catch block. Closing the window does the same.
    /// </summary>
    private readonly List<JournalLock>? _lockedJournalList = new();

    /// <summary>
    /// Selecting a row with a creation error or no Transaction revalidates nothing, because
    /// ValidateBarcodeTransAsync returns early for such rows. A row with BarCodeTransId 0 is never
    /// revalidated when the user leaves it.
    /// </summary>
    partial void OnSelectedChargeChanged(BarCodeTrans? oldValue, BarCodeTrans? newValue)
    {
        if (newValue != null)
        {
            // Selecting a row that is already deleted turns the button to Undelete. A live row
            // turns it to Delete.
            DeleteMode = !newValue.Deleted;
        }

        if (oldValue != null && oldValue.BarCodeTransId != 0)
        {
            // The record being left is revalidated so edits made in the grid show their errors.
            ValidateBarcodeTransAsync(oldValue);
        }
    }

    /// <summary>
    /// Same selection rule as the charges handler, for the receives grid.
    /// </summary>
    partial void OnSelectedReceiveChanged(BarCodeTrans? oldValue, BarCodeTrans? newValue)
    {
        if (newValue != null)
        {
            DeleteMode = !newValue.Deleted;
        }

        if (oldValue != null && oldValue.BarCodeTransId != 0)
        {
            ValidateBarcodeTransAsync(oldValue);
        }
    }

    /// <summary>
    /// Same selection rule as the charges handler, for the physicals grid.
    /// </summary>
    partial void OnSelectedPhysicalChanged(BarCodeTrans? oldValue, BarCodeTrans? newValue)
    {
        if (newValue != null)
        {
            DeleteMode = !newValue.Deleted;
        }

        if (oldValue != null && oldValue.BarCodeTransId != 0)
        {
            ValidateBarcodeTransAsync(oldValue);
        }
    }

    /// <summary>
    /// Same selection rule as the charges handler, for the meter readings grid.
    /// </summary>
    partial void OnSelectedMeterReadingChanged(BarCodeTrans? oldValue, BarCodeTrans? newValue)
    {
        if (newValue != null)
        {
            DeleteMode = !newValue.Deleted;
        }

        if (oldValue != null && oldValue.BarCodeTransId != 0)
        {
            ValidateBarcodeTransAsync(oldValue);
        }
    }

    /// <summary>
    /// Same selection rule as the charges handler, for the scan mappings grid.
    /// </summary>
    partial void OnSelectedScanMappingChanged(BarCodeTrans? oldValue, BarCodeTrans? newValue)
    {
        if (newValue != null)
        {
            DeleteMode = !newValue.Deleted;
        }

        if (oldValue != null && oldValue.BarCodeTransId != 0)
        {
            ValidateBarcodeTransAsync(oldValue);
        }
    }

    partial void OnTabIndexChanged(int value)
    {
        // Only the physicals tab (index 2) shows the extra button.
        DisplayButton = value == 2;
    }

    /// <summary>
    /// Rebuilds everything from the database, or from demo rows. The lists and selections are
    /// cleared, every scan gets its GLTrans from CreateGlTransAsync, and each type is then
    /// validated and listed, with receives ahead of charges. Last, the starting tab is chosen and
    /// grid filters are cleared.
    /// </summary>
    [RelayCommand]
    private async Task LoadBarcodeDataAsync()
    {
        // ShowBusy and HideBusy bracket the load. Each early return hides the busy indicator
        // before its message box.
        ShowBusy("Loading Barcode Data");

        DisplayButton = TabIndex == 2;
        // Argument 0 also sets the five selected rows to null. That fires each selection handler,
        // which revalidates the row being dropped before the lists are emptied.
        ResetBarcodeData(0);

        // This check runs after the clear, so a missing end date leaves the screen empty.
        if (EndDate == null)
        {
            HideBusy(false);
            WpfMessageBox.Show(WpfWindow,
                " No end date specified." + Environment.NewLine +
                " Please enter a ending date.",
                "Load Barcode Data Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            return;
        }

        try
        {
            // Demo mode skips every database read, including the journal list, so JournalList and
            // SelectedJournal keep what they held before.
            if (UseDemoData)
            {
                CreateTestData();
            }
            else
            {
                // EndDate is written into the SQL text in yyyyMMdd form. Rows come back ordered by
                // EffDate, then TransType, and each list receives its rows in that order.
                await _barcodeTable.PrepareWahooQueryAndReadResults(
                    $"Select * from {nameof(BarCodeTrans)} " +
                    $"where EffDate <= '{EndDate:yyyyMMdd}' order by EffDate, TransType");

                // The subquery picks the distinct journal numbers of INV GLTrans lines whose
                // ExtraDate1 equals the end date.
                await JournalList.PrepareWahooQueryAndReadResults($"select * from JrnlDscr " +
                                                                  $"where jrnlnbr in (select distinct (JrnlNbr) from GLTrans " +
                                                                  $"where soe='INV' and ExtraDate1='{EndDate:yyyyMMdd}')");
                // Journal number 0 stands for a new journal. After sorting, the last entry, the
                // highest existing journal, is selected by default.
                JournalList.Rows.Add(new JrnlDscr
                {
                    JrnlDescription = "New Journal",
                    JrnlNbr = 0
                });

                // After an ascending sort, the New Journal entry with number 0 comes ahead of
                // every existing journal. Change notifications, suppressed in OnLoadedAsync, are
                // switched back on only once the list is complete.
                JournalList.Rows.Sort(sr => sr.JrnlNbr);
                JournalList.Rows.SuppressChangeNotifications = false;
                SelectedJournal = JournalList.Rows.LastOrDefault();
            }

            // Demo mode lasts for a single load.
            UseDemoData = false;

            // An empty result ends the load here, with the lists still cleared.
            if (_barcodeTable.Rows.Count == 0)
            {
                HideBusy(false);
                WpfMessageBox.Show(WpfWindow,
                    $"No barcode data found with an end date of {EndDate}." + Environment.NewLine +
                    "Please enter a new ending date.",
                    "Load Barcode Data Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // Every record gets its GLTrans and inventory or equipment lookups first. The
            // validation passes below read InventoryRecord and Transaction, and they skip any
            // record whose creation failed.
            foreach (BarCodeTrans bctrans in _barcodeTable.Rows)
            {
                // For charges and physicals, this awaits an on-hand lookup and a
                // last-receive-price query for each scan before moving on.
                await CreateGlTransAsync(bctrans);
                if (bctrans.Transaction != null)
                {
                    // After this, any change notification for Qty or Amount on the scan's GLTrans
                    // reaches Transaction_PropertyChanged, which recomputes PriceEach. Rows that
                    // failed creation still carry a Transaction and are subscribed as well.
                    bctrans.Transaction.PropertyChanged += Transaction_PropertyChanged;
                }
            }

            // Mapping validation compares MappingCode with every row of _barcodeTable, which is
            // complete by this point.
            foreach (BarCodeTrans physical in _barcodeTable.Rows.Where(wh => wh.TransType == (int)BarCodeTransType.ScanMapping))
            {
                ValidateBarcodeTransAsync(physical);
                ScanMappingList!.Add(physical);
            }

            foreach (BarCodeTrans physical in _barcodeTable.Rows.Where(wh => wh.TransType == (int)BarCodeTransType.MeterReading))
            {
                ValidateBarcodeTransAsync(physical);
                MeterReadingList!.Add(physical);
            }

            // Receives must be listed before charges are validated. The charge check looks in
            // ReceivesList for pending receives of the same code.
            foreach (BarCodeTrans bctrans in _barcodeTable.Rows.Where(wh => wh.TransType == (int)BarCodeTransType.Receive))
            {
                // For purchase-order receives, RefValueOne holds the POHeaderId. The header is
                // read with its own configured table, and its lines are then filtered to the
                // scan's inventory code. PurchaseOrder is attached only when such a line exists,
                // and receive validation reports its absence.
                if (bctrans.RefType == (int)BarCodeReferenceType.PurchaseOrder)
                {
                    var poheadertable = new WahooTable<POHeader>(WahooConnection);
                    this.WahooTableConfiguration(poheadertable);
                    poheadertable.Rows.SuppressChangeNotifications = true;
                    await poheadertable.PrepareWahooQueryAndReadResults(
                        $"select PONumber,POHeaderId,PODate from {nameof(POHeader)} where PoHeaderId={bctrans.RefValueOne}");
                    poheadertable.Rows.SuppressChangeNotifications = false;
                    if (poheadertable.Rows.Count > 0)
                    {
                        POHeader po = poheadertable.Rows[0];
                        po.POLine = new WahooTable<POLines>();
                        this.WahooTableConfiguration(po.POLine);
                        po.POLine.Rows.SuppressChangeNotifications = true;
                        // Single quotes in the inventory code are doubled so the code fits inside
                        // the quoted SQL literal. A null inventory code yields an empty literal.
                        await po.POLine.PrepareWahooQueryAndReadResults(
                            $"select * from {nameof(POLines)} where PONumber={po.PONumber} and InventoryCode='{bctrans.InventoryRecord?.Code?.Replace("'", "''")}'");
                        po.POLine.Rows.SuppressChangeNotifications = false;
                        if (po.POLine.Rows.Count > 0)
                        {
                            bctrans.PurchaseOrder = po;
                        }
                    }
                }

                ValidateBarcodeTransAsync(bctrans);
                // A receive is listed right after its own validation, so each charge validated
                // below sees every receive already in ReceivesList.
                ReceivesList!.Add(bctrans);
            }

            // Charge validation fills Amount, Qty and PriceEach on the GLTrans while they are
            // still null, and resolves the account to charge from RefType.
            foreach (BarCodeTrans physical in _barcodeTable.Rows.Where(wh => wh.TransType == (int)BarCodeTransType.Charge))
            {
                // Validation runs before the handler is attached. The WOLinesRecord assignment
                // made during this first validation therefore can't reach
                // BarCodeTrans_PropertyChanged.
                ValidateBarcodeTransAsync(physical);
                // The handler is removed before it is added so a record never carries two
                // subscriptions.
                physical.PropertyChanged -= BarCodeTrans_PropertyChanged;
                physical.PropertyChanged += BarCodeTrans_PropertyChanged;

                ChargesList!.Add(physical);
            }

            // Physical validation looks for other physical scans of the same code across
            // _barcodeTable, which holds them all.
            foreach (BarCodeTrans physical in _barcodeTable.Rows.Where(wh => wh.TransType == (int)BarCodeTransType.Physical))
            {
                ValidateBarcodeTransAsync(physical);
                PhysicalList!.Add(physical);
            }

            // Receives take the first tab. Without receives the first non-empty list is shown,
            // falling back to scan mappings.
            if (ReceivesList!.Count == 0)
            {
                // Each test falls through to the next list in tab order, so tab 4 is shown even
                // when every list is empty.
                if (ChargesList!.Count != 0)
                {
                    TabIndex = 1;
                }
                else if (PhysicalList!.Count != 0)
                {
                    TabIndex = 2;
                }
                else if (MeterReadingList!.Count != 0)
                {
                    TabIndex = 3;
                }
                else
                {
                    TabIndex = 4;
                }
            }

            // Filters from the previous load would otherwise hide rows of the new one.
            ClearAllFilters();
        }
        catch (Exception e)
        {
            // Rows added before the failure stay in their lists. The exception goes to the log and
            // into the message box.
            HideBusy(true);
            _logger?.LogError(e, "An error occurred when loading the barcode data.");
            WpfMessageBox.Show(WpfWindow,
                "An error occurred when loading the barcode data. Please try again.",
                "Load Barcode Data Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0,
                e);
        }

        HideBusy(true);
    }

    /// <summary>
    /// Removes physical scans whose count matched: an error-free physical whose adjustment Qty is 0
    /// gets its item's PIDate stamped, its scan row deleted, and its entry removed from
    /// PhysicalList. The barcode table is saved first, and the inventory table only if that save
    /// reports success.
    /// </summary>
    [RelayCommand]
    private async Task ClearUnchangedPhysicalAsync()
    {
        ShowBusy("Removing all cleared physicals");

        int recordcount = 0;

        try
        {
            // Rows with errors stay whatever their quantity. Rows that failed creation were never
            // validated, so their Qty is null and they are not cleared either.
            foreach (BarCodeTrans physical in PhysicalList!)
            {
                if (physical.HasErrors)
                {
                    continue;
                }

                // Only error-free physicals whose adjustment is 0 are cleared. The count is
                // confirmed by stamping the item's physical date and deleting the scan.
                if (physical.Transaction?.Qty == 0)
                {
                    // The item is found in _invTable by id. For loaded scans this is the same row
                    // that CreateGlTransAsync stored in InventoryRecord.
                    Inventor? inv = _invTable?.Rows.FirstOrDefault(fd =>
                        fd.InventorId == physical.InventoryRecord?.InventorId);
                    if (inv != null)
                    {
                        inv.PIDate = physical.EffDate;
                        // The Modified flag is combined with |=, so status bits already set on the
                        // row are kept.
                        inv.WahooModified |= WahooRecordStatus.Modified;
                    }

                    // The scan row is deleted from _barcodeTable and only disappears from the
                    // database with the UpdateAsync that follows.
                    _barcodeTable.DeleteRow(physical);
                    PhysicalList.Remove(physical);
                    recordcount++;
                }
            }

            // Inventory physical dates are saved only if removing the scans succeeded.
            if (await _barcodeTable.UpdateAsync() && _invTable != null)
            {
                await _invTable.UpdateAsync();
            }
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "An error occurred when removing the cleared physical scans.");
            WpfMessageBox.Show(WpfWindow,
                "An error occurred when removing the cleared physical scans. Please try again.",
                "Import Barcode Startup Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0,
                e);
            HideBusy(true);
            return;
        }

        // The count covers only physicals removed by this call. The success message is shown even
        // when it is 0.
        HideBusy(false);
        WpfMessageBox.Show(WpfWindow,
            $"Successfully removed the cleared physical scans" + Environment.NewLine +
            $" {recordcount} physical scans cleared",
            "Physicals Successfully removed",
            MessageBoxButton.OK,
            MessageBoxImage.Information);
    }

    /// <summary>
    /// Sets Deleted to DeleteMode on every row selected in the current tab, sets CanImport to the
    /// opposite, and then clears that selection. With no selection on the tab, nothing changes, not
    /// even DeleteMode. A TabIndex outside 0 to 4 skips the switch but still flips DeleteMode.
    /// </summary>
    [RelayCommand]
    private void DeleteSelectedItem()
    {
        switch (TabIndex)
        {
            case 0:
                // Tab order is receives, charges, physicals, meter readings, scan mappings.
                if (SelectedReceives!.Count <= 0)
                {
                    return;
                }

                // With DeleteMode true the rows become deleted and not importable. With false,
                // both flags are reversed.
                foreach (BarCodeTrans transdata in SelectedReceives)
                {
                    // A deleted scan can't import. Undeleting makes it importable again.
                    transdata.Deleted = DeleteMode;
                    transdata.CanImport = !DeleteMode;
                }

                // Clearing the selection means the next press acts only on rows the user selects
                // again.
                SelectedReceives.Clear();

                break;

            case 1:
                if (SelectedCharges!.Count <= 0)
                {
                    return;
                }

                foreach (BarCodeTrans transdata in SelectedCharges)
                {
                    transdata.Deleted = DeleteMode;
                    transdata.CanImport = !DeleteMode;
                }

                SelectedCharges.Clear();

                break;

            case 2:
                if (SelectedPhysicals!.Count <= 0)
                {
                    return;
                }

                foreach (BarCodeTrans transdata in SelectedPhysicals)
                {
                    transdata.Deleted = DeleteMode;
                    transdata.CanImport = !DeleteMode;
                }

                SelectedPhysicals.Clear();

                break;

            case 3:
                if (SelectedMeterReadings!.Count <= 0)
                {
                    return;
                }

                foreach (BarCodeTrans transdata in SelectedMeterReadings)
                {
                    transdata.Deleted = DeleteMode;
                    transdata.CanImport = !DeleteMode;
                }

                SelectedMeterReadings.Clear();

                break;

            case 4:
                if (SelectedScanMappings!.Count <= 0)
                {
                    return;
                }

                foreach (BarCodeTrans transdata in SelectedScanMappings)
                {
                    transdata.Deleted = DeleteMode;
                    transdata.CanImport = !DeleteMode;
                }

                SelectedScanMappings.Clear();

                break;
        }

        // DeleteMode flips after each use, so the same button alternates between Delete and
        // Undelete.
        DeleteMode = !DeleteMode;
    }

    /// <summary>
    /// Posts the rows in the five selection collections into one INV journal, in this order: scan
    /// mappings, meter readings, physicals, receives, charges. A deleted row only adds to
    /// recordcount, and a row with errors is skipped. Each accepted row is marked Deleted, so the
    /// barcode table drops it after the journal saves. The journal is saved only when some row was
    /// handled and the journal balances.
    /// </summary>
    [RelayCommand]
    private async Task ImportBarcodeAsync()
    {
        ShowBusy("Importing Barcode Data");
        // recordcount counts handled rows, deleted ones included, and decides whether anything was
        // selected. newrecordcount grows as journal lines are created and is used only in the
        // results message.
        int recordcount = 0;
        int newrecordcount = 0;
        // Set when a scan mapping or a physical changes an inventory row. _invTable is saved only
        // then.
        bool inventoryupdated = false;

        // With no journal selected the number becomes -1. 0 is the "New Journal" entry, and only
        // an existing journal (greater than 0) is locked.
        int? journalnbr = SelectedJournal?.JrnlNbr ?? -1;
        // A JrnlNbr of 0 or the -1 fallback skips locking.
        if (journalnbr > 0)
        {
            // The lock is tied to the connection, the window and the import screen's menu id.
            JournalLock journalLock = new JournalLock(WahooConnection,
                WpfWindow,
                MenuId.frmImportBarcodeGun);

            // LockAsync returns a tuple whose success member is false when the journal can't be
            // locked. The import then stops before any journal is loaded.
            if (!(await journalLock.LockAsync("INV", (int)journalnbr)).success)
            {
                HideBusy(false);
                WpfMessageBox.Show(WpfWindow,
                    $"INV Journal {(int)journalnbr} is currently in use." + Environment.NewLine +
                    "Unable to load journal, canceling import.",
                    "Journal In Use",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                // Every lock already held is released before leaving, so no journal stays locked
                // after a failed attempt.
                foreach (JournalLock jl in _lockedJournalList!)
                {
                    // Every lock held from earlier attempts is released here as well, not just the
                    // one that failed.
                    await jl.UnlockAsync();
                }

                _lockedJournalList!.Clear();

                return;
            }

            // Kept in the list so the later exit paths, including the catch block, can release it.
            _lockedJournalList!.Add(journalLock);
        }

        try
        {
            // Declared with using inside the try block, so the journal is disposed whenever that
            // block is left, on every path.
            using var glJournal = new GlTransJournal("INV", WahooConnection, StaticData.GaltezaUserId);

            // The cast can't fail, because the ?? -1 fallback leaves journalnbr with a value.
            await glJournal.LoadAsync((int)journalnbr, "INV");

            // Scan mappings post no journal lines. An accepted mapping copies MappingCode into the
            // item's ScanCode.
            foreach (object? selected in SelectedScanMappings)
            {
                var map = selected as BarCodeTrans;
                // Scans marked deleted still count as handled. An import that only deletes is not
                // reported as empty. Accepted scans are also marked Deleted so that the barcode
                // rows are removed after the journal saves.
                if (map!.Deleted)
                {
                    recordcount++;
                    continue;
                }

                if (map.HasErrors)
                {
                    continue;
                }

                recordcount++;
                if (map.InventoryRecord != null)
                {
                    // InventoryRecord is the _invTable row itself, so the new ScanCode is saved by
                    // the later _invTable.UpdateAsync.
                    map.InventoryRecord.ScanCode = map.MappingCode;
                    map.InventoryRecord.WahooModified = WahooRecordStatus.Modified;
                }

                // Marked Deleted even when there was no inventory record to update, so the scan is
                // still removed after the save.
                map.Deleted = true;
                inventoryupdated = true;
            }

            // Meter readings post no journal lines. An accepted reading adds a mile entry from
            // RefValueTwo, an hour entry from Quantity, or both.
            foreach (object? selected in SelectedMeterReadings)
            {
                var meterread = selected as BarCodeTrans;
                if (meterread!.Deleted)
                {
                    recordcount++;
                    continue;
                }

                if (meterread.HasErrors)
                {
                    continue;
                }

                recordcount++;
                meterread.Deleted = true;
                if (meterread.RefValueTwo != null)
                {
                    // Each reading is dated with its adjusted date when one was set during
                    // validation, otherwise with the current time. The mile reading comes from
                    // RefValueTwo and the hour reading from Quantity.
                    meterread.EffDate = meterread.NewMlEffDate ?? DateTime.Now;
                    if (meterread.EquipmentRecord != null && meterread.RefValueTwo != null)
                    {
                        // The reading goes into _equMeterTable with source BarcodeGun. That table
                        // is saved after the journal and barcode rows.
                        MetersViewModel.CreateOrUpdateMeter(_equMeterTable,
                            meterread.EquipmentRecord!.EquipmenId,
                            MeterTypes.Mile,
                            meterread.EffDate,
                            (decimal)meterread.RefValueTwo!,
                            MeterSources.BarcodeGun, false, false);
                    }
                }

                if (meterread.Quantity != null)
                {
                    // EffDate on the scan is assigned again here, so after a reading with both
                    // values it holds the hour date.
                    meterread.EffDate = meterread.NewHrEffDate ?? DateTime.Now;
                    if (meterread.EquipmentRecord != null && meterread.Quantity != null)
                    {
                        MetersViewModel.CreateOrUpdateMeter(_equMeterTable,
                            meterread.EquipmentRecord.EquipmenId,
                            MeterTypes.Hour,
                            meterread.EffDate,
                            (decimal)meterread.Quantity,
                            MeterSources.BarcodeGun, false, false);
                    }
                }
            }

            // Accepted physicals always stamp PIDate. Only those with a nonzero adjustment Qty add
            // journal lines.
            foreach (object? selected in SelectedPhysicals)
            {
                var physical = selected as BarCodeTrans;
                if (physical!.Deleted)
                {
                    recordcount++;
                    continue;
                }

                if (physical.HasErrors)
                {
                    continue;
                }

                // A physical with no value is rejected here unless CanChangeEqu is set. Validation
                // never sets that flag for physicals.
                if (physical.Transaction?.Amount == 0 && !physical.CanChangeEqu)
                {
                    physical.ErrorMessage = "No value found";
                    physical.HasErrors = true;
                    continue;
                }

                recordcount++;
                physical.Deleted = true;
                inventoryupdated = true;
                if (physical.InventoryRecord != null)
                {
                    // EffDate on the transaction was copied from the scan in CreateGlTransAsync.
                    physical.InventoryRecord.PIDate = physical.Transaction?.EffDate;
                    physical.InventoryRecord.WahooModified = WahooRecordStatus.Modified;
                }

                if (physical.Transaction != null)
                {
                    if (physical.Transaction.Qty != 0)
                    {
                        newrecordcount++;

                        // The first line of the pair posts against the item's credit accounts with
                        // the transaction's own SOEType and Flag3, which CreateGlTransAsync set to
                        // CR and 2.
                        GLTrans newTrans = glJournal.NewTransaction();
                        newTrans.PostDate = DateTime.Today;
                        newTrans.PostBy = StaticData.GaltezaUserName.SafeSubstring(0, 24);
                        if (physical.InventoryRecord != null)
                        {
                            newTrans.Acct1 = physical.InventoryRecord.CreditAcct1 ?? string.Empty;
                            newTrans.Acct2 = physical.InventoryRecord.CreditAcct2;
                            newTrans.Acct3 = physical.InventoryRecord.CreditAcct3;
                            newTrans.Acct4 = physical.InventoryRecord.CreditAcct4;
                            newTrans.Acct5 = physical.InventoryRecord.CreditAcct5;
                            newTrans.Acct6 = physical.InventoryRecord.CreditAcct6;
                            newTrans.Acct7 = physical.InventoryRecord.CreditAcct7;
                        }

                        newTrans.EffDate = physical.Transaction.EffDate;
                        newTrans.SOEType = physical.Transaction.SOEType;
                        newTrans.Flag3 = physical.Transaction.Flag3;
                        newTrans.Description = physical.Transaction.Description;
                        newTrans.Amount = 0;
                        if (physical.CanChangeEqu == false)
                        {
                            // Amounts and prices are only posted when CanChangeEqu is false.
                            // Otherwise both lines post a zero amount and only move quantity.
                            newTrans.Amount =
                                Math.Round((0 - physical.Transaction.PriceEach * physical.Transaction.Qty) ?? 0, 2);
                            newTrans.PriceEach = Math.Round(physical.Transaction.PriceEach ?? 0, 2);
                        }
                        
                        // The physical pair posts the adjustment reversed. This line carries minus
                        // Qty against the inventory credit accounts. The second line carries plus
                        // Qty against the adjustment account, so the two amounts cancel. For
                        // example, Qty 2 at 1.50 gives -3.00 here and +3.00 below.
                        newTrans.Qty = 0 - physical.Transaction.Qty;
                        newTrans.InvCode = physical.Transaction.InvCode;
                        newTrans.InvenType = physical.Transaction.InvenType;

                        newrecordcount++;
                        if (glJournal._journalTable.Rows.Count != 0)
                        {
                            GLTrans newTrans2 = glJournal.NewTransaction();
                            newTrans2.PostDate = DateTime.Today;
                            newTrans2.PostBy = StaticData.GaltezaUserName.SafeSubstring(0, 24);
                            newTrans2.Acct1 = physical.Transaction.Acct1;
                            newTrans2.Acct2 = physical.Transaction.Acct2;
                            newTrans2.Acct3 = physical.Transaction.Acct3;
                            newTrans2.Acct4 = physical.Transaction.Acct4;
                            newTrans2.Acct5 = physical.Transaction.Acct5;
                            newTrans2.Acct6 = physical.Transaction.Acct6;
                            newTrans2.Acct7 = physical.Transaction.Acct7;
                            newTrans2.EffDate = physical.Transaction.EffDate;
                            // The adjustment side always posts as CHG with Flag3 2. It uses the
                            // fund adjustment account that validation set on the transaction
                            // through SetAccount.
                            newTrans2.SOEType = "CHG";
                            newTrans2.Flag3 = 2;
                            newTrans2.Description = physical.Transaction.Description;
                            newTrans2.Amount = 0;
                            if (physical.CanChangeEqu == false)
                            {
                                newTrans2.Amount =
                                    Math.Round((physical.Transaction.PriceEach * physical.Transaction.Qty) ?? 0, 2);
                                newTrans2.PriceEach = Math.Round(physical.Transaction.PriceEach ?? 0, 2);
                            }

                            newTrans2.Qty = physical.Transaction.Qty;
                            newTrans2.InvCode = physical.Transaction.InvCode;
                            newTrans2.InvenType = physical.Transaction.InvenType;
                        }
                    }
                }
            }

            // Each accepted receive posts a line to the inventory credit accounts that validation
            // copied onto the transaction, with SOEType RCV from CreateGlTransAsync. It is paired
            // with a CIC line to the ICA account.
            foreach (object? selected in SelectedReceives)
            {
                var physical = selected as BarCodeTrans;
                if (physical!.Deleted)
                {
                    recordcount++;
                    continue;
                }

                if (physical.HasErrors)
                {
                    continue;
                }

                recordcount++;
                physical.Deleted = true;
                newrecordcount++;

                // The line is created before the Transaction null check. A receive without a
                // Transaction would add a line carrying only its post and change stamps.
                GLTrans newTrans = glJournal.NewTransaction();
                newTrans.PostDate = DateTime.Today;
                newTrans.PostBy = StaticData.GaltezaUserName.SafeSubstring(0, 24);
                newTrans.ChangedBy = StaticData.GaltezaUserName.SafeSubstring(0, 24);
                newTrans.ChangedDate = DateTime.Now;
                if (physical.Transaction != null)
                {
                    newTrans.Acct1 = physical.Transaction.Acct1;
                    newTrans.Acct2 = physical.Transaction.Acct2;
                    newTrans.Acct3 = physical.Transaction.Acct3;
                    newTrans.Acct4 = physical.Transaction.Acct4;
                    newTrans.Acct5 = physical.Transaction.Acct5;
                    newTrans.Acct6 = physical.Transaction.Acct6;
                    newTrans.Acct7 = physical.Transaction.Acct7;
                    newTrans.EffDate = physical.Transaction.EffDate;
                    newTrans.SOEType = physical.Transaction.SOEType;
                    newTrans.Description = physical.Transaction.Description;
                    // Receive debit at the receive accounts with the full amount. The second line
                    // credits the internal ICA account with the same amount and quantity reversed,
                    // so the pair nets to zero.
                    newTrans.Amount = Math.Round(physical.Transaction.Amount ?? 0, 2);
                    newTrans.Qty = physical.Transaction.Qty;
                    newTrans.PostBy = StaticData.GaltezaUserName.SafeSubstring(0, 24);
                    newTrans.InvCode = physical.Transaction.InvCode;
                    newTrans.PriceEach = Math.Round(physical.Transaction.PriceEach ?? 0, 2);
                    newTrans.Units = physical.Transaction.Units;
                    newTrans.InvCode2 = string.Empty;
                    newTrans.InvenType2 = string.Empty;
                    newTrans.SOEControlNbr = 0;
                    newTrans.JobTypeCode = physical.Transaction.JobTypeCode;

                    // PurchaseOrder is set only for purchase-order receives matched to a PO line
                    // at load, and validation then copied that PO's number and date onto the
                    // transaction.
                    if (physical.PurchaseOrder != null)
                    {
                        newTrans.PONbr = physical.Transaction.PONbr;
                        newTrans.PODate = physical.Transaction.PODate;
                    }

                    newTrans.InvenType = physical.Transaction.InvenType;

                    if (glJournal._journalTable.Rows.Count != 0)
                    {
                        GLTrans newTrans2 = glJournal.NewTransaction();
                        newrecordcount++;
                        // The ICA account used is the first one in the loaded chart with level 7
                        // set and no level 8.
                        GLAccts? internalAccount = _glAccounts.Rows.FirstOrDefault(fd =>
                            (fd.Acct7 != null) && string.IsNullOrEmpty(fd.Acct8) && fd.AcctContent == "ICA");
                        if (internalAccount != null)
                        {
                            newTrans2.Acct1 = internalAccount.Acct1;
                            newTrans2.Acct2 = internalAccount.Acct2;
                            newTrans2.Acct3 = internalAccount.Acct3;
                            newTrans2.Acct4 = internalAccount.Acct4;
                            newTrans2.Acct5 = internalAccount.Acct5;
                            newTrans2.Acct6 = internalAccount.Acct6;
                            newTrans2.Acct7 = internalAccount.Acct7;
                        }

                        newTrans2.EffDate = physical.Transaction.EffDate;
                        newTrans2.SOEControlNbr = 0;
                        newTrans2.SOEType = "CIC";
                        newTrans2.Description = physical.Transaction.Description;
                        // The CIC line negates both amount and quantity, so a 9.00 receive of 4
                        // gives -9.00 and -4 here.
                        newTrans2.Amount = Math.Round((0 - physical.Transaction.Amount) ?? 0, 2);
                        newTrans2.Qty = 0 - physical.Transaction.Qty;
                        newTrans2.PostDate = DateTime.Today;
                        newTrans2.PostBy = StaticData.GaltezaUserName.SafeSubstring(0, 24);
                        newTrans2.ChangedDate = DateTime.Now;
                        newTrans2.ChangedBy = StaticData.GaltezaUserName.SafeSubstring(0, 24);
                        newTrans2.InvCode = physical.Transaction.InvCode;
                        newTrans2.PriceEach = Math.Round(physical.Transaction.PriceEach ?? 0, 2);
                        newTrans2.Units = physical.Transaction.Units;
                        newTrans2.InvCode2 = string.Empty;
                        newTrans2.InvenType2 = string.Empty;
                        if (physical.PurchaseOrder != null)
                        {
                            newTrans.PONbr = physical.Transaction.PONbr;
                            newTrans.PODate = physical.Transaction.PODate;
                        }

                        newTrans2.InvenType = physical.Transaction.InvenType;
                    }
                }
            }

            // A charge with errors or without a Transaction is skipped and not counted.
            foreach (object? selected in SelectedCharges)
            {
                var charge = selected as BarCodeTrans;
                if (charge!.Deleted)
                {
                    recordcount++;
                    continue;
                }

                // Each accepted charge posts a CHG line to the account that validation resolved,
                // paired with a CR line against the item's credit accounts.
                if (!charge.HasErrors && (charge.Transaction != null))
                {
                    recordcount++;
                    charge.Deleted = true;
                    GLTrans newTrans = glJournal.NewTransaction();
                    newrecordcount++;

                    newTrans.PostDate = DateTime.Today;
                    newTrans.PostBy = StaticData.GaltezaUserName.SafeSubstring(0, 24);
                    newTrans.Acct1 = charge.Transaction!.Acct1;
                    newTrans.Acct2 = charge.Transaction.Acct2;
                    newTrans.Acct3 = charge.Transaction.Acct3;
                    newTrans.Acct4 = charge.Transaction.Acct4;
                    newTrans.Acct5 = charge.Transaction.Acct5;
                    newTrans.Acct6 = charge.Transaction.Acct6;
                    newTrans.Acct7 = charge.Transaction.Acct7;
                    newTrans.EffDate = charge.Transaction.EffDate;
                    newTrans.InvCode2 = string.Empty;
                    newTrans.InvenType2 = string.Empty;
                    newTrans.SOEControlNbr = 0;
                    // The SOEType is fixed at CHG here rather than copied from the transaction,
                    // though CreateGlTransAsync set the same value.
                    newTrans.SOEType = "CHG";
                    newTrans.Flag3 = charge.Transaction.Flag3;
                    newTrans.Description = charge.Transaction.Description;
                    // A charge debits the resolved equipment, account or work-order account. Its
                    // pair credits the inventory credit accounts with amount and quantity negated.
                    newTrans.Amount = Math.Round(charge.Transaction.Amount ?? 0, 2);
                    newTrans.Qty = charge.Transaction.Qty;
                    newTrans.PostBy = StaticData.GaltezaUserName.SafeSubstring(0, 24);
                    newTrans.ChangedBy = StaticData.GaltezaUserName.SafeSubstring(0, 24);
                    newTrans.ChangedDate = DateTime.Now;
                    newTrans.InvCode = charge.Transaction.InvCode;
                    newTrans.Units = charge.Transaction.Units;
                    // Equipment code: the transaction's own code is kept when it matches the
                    // equipment record, ignoring case. Otherwise the record's code wins if there
                    // is one.
                    if (string.Equals(charge.Transaction.EquNbr ?? string.Empty, charge.EquipmentRecord?.Code,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        newTrans.EquNbr = charge.Transaction.EquNbr;
                    }
                    else
                    {
                        newTrans.EquNbr =
                            charge.EquipmentRecord == null ? charge.Transaction.EquNbr : charge.EquipmentRecord.Code;
                    }

                    newTrans.PriceEach = Math.Round(charge.Transaction.PriceEach ?? 0, 2);

                    if ((charge.Transaction.WONbr != null) &&
                        (charge.Transaction.WOLineNbr != null))
                    {
                        newTrans.WONbr = charge.Transaction.WONbr;
                        newTrans.WOLineNbr = charge.Transaction.WOLineNbr;
                    }

                    newTrans.InvenType = charge.Transaction.InvenType;
                    // Flag1 and Flag2 keep the scan's TransType and RefType on the posted line.
                    newTrans.Flag1 = charge.TransType;
                    newTrans.Flag2 = charge.RefType;

                    if (glJournal._journalTable.Rows.Count != 0)
                    {
                        GLTrans newTrans2 = glJournal.NewTransaction();
                        newrecordcount++;
                        if (charge.InventoryRecord != null)
                        {
                            newTrans2.Acct1 = charge.InventoryRecord.CreditAcct1 ?? string.Empty;
                            newTrans2.Acct2 = charge.InventoryRecord.CreditAcct2;
                            newTrans2.Acct3 = charge.InventoryRecord.CreditAcct3;
                            newTrans2.Acct4 = charge.InventoryRecord.CreditAcct4;
                            newTrans2.Acct5 = charge.InventoryRecord.CreditAcct5;
                            newTrans2.Acct6 = charge.InventoryRecord.CreditAcct6;
                            newTrans2.Acct7 = charge.InventoryRecord.CreditAcct7;
                        }

                        newTrans2.EffDate = charge.Transaction.EffDate;
                        newTrans2.InvCode2 = string.Empty;
                        newTrans2.InvenType2 = string.Empty;
                        newTrans2.SOEType = "CR";
                        newTrans2.Description = charge.Transaction.Description;
                        // The CR line negates amount and quantity. For example, a 15.00 charge of
                        // 3 becomes -15.00 and -3.
                        newTrans2.Amount = Math.Round((0 - charge.Transaction.Amount) ?? 0, 2);
                        newTrans2.Qty = 0 - charge.Transaction.Qty;
                        newTrans2.PostDate = DateTime.Today;
                        newTrans2.PostBy = StaticData.GaltezaUserName.SafeSubstring(0, 24);
                        newTrans2.ChangedBy = StaticData.GaltezaUserName.SafeSubstring(0, 24);
                        newTrans2.ChangedDate = DateTime.Now;
                        newTrans2.InvCode = charge.Transaction.InvCode;
                        newTrans2.Units = charge.Transaction.Units;
                        newTrans2.SOEControlNbr = 0;
                        if (string.Equals(charge.Transaction.EquNbr ?? string.Empty, charge.EquipmentRecord?.Code,
                            StringComparison.OrdinalIgnoreCase))
                        {
                            newTrans2.EquNbr = charge.Transaction.EquNbr;
                        }
                        else
                        {
                            newTrans2.EquNbr =
                                charge.EquipmentRecord == null ? charge.Transaction.EquNbr : charge.EquipmentRecord.Code;
                        }

                        newTrans2.PriceEach = Math.Round(charge.Transaction.PriceEach ?? 0, 2);

                        if ((charge.Transaction.WONbr != null) &&
                            (charge.Transaction.WOLineNbr != null))
                        {
                            newTrans2.WONbr = charge.Transaction.WONbr;
                            newTrans2.WOLineNbr = charge.Transaction.WOLineNbr;
                        }

                        newTrans2.InvenType = charge.Transaction.InvenType;
                    }
                }
            }

            // No journal is saved in this case. Locks are released and the user is told that
            // nothing valid was selected.
            if (recordcount == 0)
            {
                foreach (JournalLock jl in _lockedJournalList!)
                {
                    await jl.UnlockAsync();
                }

                _lockedJournalList.Clear();

                HideBusy(false);
                WpfMessageBox.Show(WpfWindow,
                    "No valid transactions selected. " + Environment.NewLine +
                    "At least one transaction must be selected. ",
                    "No Transactions Selected",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // Saving is refused unless the debits and credits balance. All locks are released
            // first.
            if (glJournal.VerifyJournalBalance() != 0)
            {
                foreach (JournalLock jl in _lockedJournalList!)
                {
                    await jl.UnlockAsync();
                }

                _lockedJournalList.Clear();

                HideBusy(false);
                WpfMessageBox.Show(WpfWindow,
                    "The Inventory journal is not valid, cannot continue saving the journal.",
                    "Import Failed",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                return;
            }

            var resultsbuilder = new StringBuilder();

            // A journal that already has a description keeps it. Only an empty one takes the
            // scanner date text.
            string desc = "Scanner Imported Date " + EndDate?.ToString("MM/dd/yyyy");
            if (string.IsNullOrEmpty(glJournal.Description))
            {
                glJournal.Description = desc;
            }

            // The balance check runs before this loop. For state inventory lines the amount moves
            // into StateAmount and Amount becomes 0, so state value is kept out of the journal's
            // balance. Every line is stamped with the import end date in ExtraDate1, which is how
            // the load routine finds journals for the same end date.
            foreach (GLTrans transdata in glJournal._journalTable.Rows)
            {
                // The same EndDate goes on every line in _journalTable, whether or not this import
                // created it.
                transdata.ExtraDate1 = EndDate;

                // InvenType was copied from the inventory Type in CreateGlTransAsync, so "S" marks
                // state inventory.
                if (transdata.InvenType == "S")
                {
                    transdata.StateAmount = transdata.Amount;
                    transdata.Amount = 0;
                }
            }

            // Save runs after the ExtraDate1 and state-amount changes, so both reach the stored
            // lines.
            await glJournal.Save();

            // newrecordcount stays 0 when only mappings, meter readings, zero-adjustment physicals
            // or deletions were handled.
            if (newrecordcount != 0)
            {
                resultsbuilder.Append($" INV Journal {glJournal._jrnlnbr} has added {newrecordcount} INV entries.");
            }
            else
            {
                resultsbuilder.Append("Selected scanner data successfully imported and deleted");
            }

            // Inventory changes (scan codes, physical dates) are saved only after the journal
            // saves.
            if (inventoryupdated && _invTable != null)
            {
                await _invTable.UpdateAsync();
            }

            // Accepted and user-deleted scans are both removed from the barcode table here.
            _barcodeTable.DeleteRows(_barcodeTable.Rows.Where(wh => wh.Deleted));
            // The rows deleted here are the user-deleted scans plus every accepted one. Rows with
            // errors stay for a later import.
            await _barcodeTable.UpdateAsync();

            // Meter rows added in the meter loop are saved last, after the barcode rows.
            await _equMeterTable.UpdateAsync();


            // Locks are released on every exit path: success, validation failure and exception.
            foreach (JournalLock jl in _lockedJournalList!)
            {
                await jl.UnlockAsync();
            }

            _lockedJournalList.Clear();

            // Empties the lists and the barcode table, so the user must load again to see the
            // scans that remain.
            ResetBarcodeData(0);

            HideBusy(false);
            WpfMessageBox.Show(WpfWindow,
                resultsbuilder.ToString(),
                "Import Results",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }
        catch (Exception e)
        {
            foreach (JournalLock jl in _lockedJournalList!)
            {
                await jl.UnlockAsync();
            }

            _lockedJournalList.Clear();

            HideBusy(true);
            _logger?.LogError(e, "An error occurred when importing the selected records.");
            WpfMessageBox.Show(WpfWindow,
                "An error occurred when importing the selected records. Please try again.",
                "Import Barcode Import Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0,
                e);
        }
    }

    /// <summary>
    /// The flag lasts for one load only, because LoadBarcodeDataAsync resets it.
    /// </summary>
    [RelayCommand]
    private async Task LoadDemoDataAsync()
    {
        UseDemoData = true;
        await LoadBarcodeDataAsync();
    }

    /// <summary>
    /// Static, so it touches nothing but the GLTrans that raised the event. It reacts to any change
    /// notification for Qty or Amount on that object, whether it comes from a grid edit or from
    /// validation assigning those properties.
    /// </summary>
    private static void Transaction_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        var trans = sender as GLTrans;
        // Events from anything other than a GLTrans are ignored.
        if (trans == null)
        {
            return;
        }

        switch (e.PropertyName)
        {
            case nameof(trans.Qty):
            case nameof(trans.Amount):
                // Any edit to Qty or Amount in the grid lands here. The two stay in step through
                // PriceEach, which the import then rounds to two places.
                decimal qty = trans.Qty ?? 1;
                decimal amt = trans.Amount ?? 0;

                // Unit price is derived as Amount / Qty. For example, Qty 4 and Amount 10 give
                // 2.5. A null Qty counts as 1, so the price equals the amount. A zero Qty also
                // leaves the price equal to the amount instead of dividing by zero.
                trans.PriceEach = qty == 0 ? amt : amt / qty;

                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Attached only to charge scans at load. Scans whose RefType is not WorkOrder return at once.
    /// </summary>
    private void BarCodeTrans_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (!(sender is BarCodeTrans barCodeTrans && barCodeTrans.RefType == (int)BarCodeReferenceType.WorkOrder))
        {
            return;
        }

        // This applies only to work-order charges (RefType 2). When the user picks a different
        // work-order line, its order and line numbers are written back to the scan and the record
        // is revalidated. The inequality test stops the handler from firing again on its own
        // change.
        if (e.PropertyName == nameof(BarCodeTrans.WOLinesRecord) &&
            barCodeTrans.WOLinesRecord != null &&
            (barCodeTrans.WOLinesRecord.WONbr != barCodeTrans.RefValueOne
             || barCodeTrans.WOLinesRecord.WOLineNbr != barCodeTrans.WOLine))
        {
            barCodeTrans.RefValueOne = barCodeTrans.WOLinesRecord.WONbr;
            barCodeTrans.WOLine = barCodeTrans.WOLinesRecord.WOLineNbr;
            ValidateBarcodeTransAsync(barCodeTrans);
        }
    }

    /// <summary>
    /// Builds the account to charge for equipment from the DFE template when the inventory type is
    /// F, ignoring case, and from the DEE template otherwise. It returns null only when the chosen
    /// template is null, meaning OnLoadedAsync found no account of that content. The caller then
    /// checks the result's DisplayAccount against _glAccounts.
    /// </summary>
    private GLAccts? GetLookupAccount(Inventor? inv, string? equcode)
    {
        GLAccts? lookupaccount = null;

        // Type "F" selects the DFE base account. Every other type, including none, selects DEE.
        if (inv?.Type?.ToUpper() == "F")
        {
            // The lookup finds the account that matches the DFE base on levels 1 to 4, has the
            // equipment code at level 6, and has a level 7. If none exists, Acct5 and Acct7 keep
            // their template value of "0".
            GLAccts? defaultAccount =
                _glAccounts.Rows.FirstOrDefault(fd =>
                    string.Equals(fd.Acct1, DfeAcct?.Acct1, StringComparison.CurrentCulture) &&
                    string.Equals(fd.Acct2, DfeAcct?.Acct2, StringComparison.CurrentCulture) &&
                    string.Equals(fd.Acct3, DfeAcct?.Acct3, StringComparison.CurrentCulture) &&
                    string.Equals(fd.Acct4, DfeAcct?.Acct4, StringComparison.CurrentCulture) &&
                    string.Equals(fd.Acct6, equcode, StringComparison.CurrentCulture) &&
                    !string.IsNullOrEmpty(fd.Acct7));

            if (DfeAcct != null)
            {
                // The method returns the shared DfeAcct or DeeAcct object itself and changes it in
                // place. Each call overwrites Acct6 with the equipment code and may replace Acct5
                // and Acct7. A value returned earlier therefore always shows the latest call.
                lookupaccount = DfeAcct;
                lookupaccount.Acct6 = equcode;
                // For example, equipment code 115 with a chart account whose Acct5 is 10, Acct6 is
                // 115 and Acct7 is 2000 returns the template with Acct5 10, Acct6 115 and Acct7
                // 2000.
                if (defaultAccount != null)
                {
                    lookupaccount.Acct5 = defaultAccount.Acct5;
                    lookupaccount.Acct7 = defaultAccount.Acct7;
                }
                else
                {
                    lookupaccount.Acct5 = "0";
                    lookupaccount.Acct7 = "0";
                }
            }
        }
        else
        {
            // Same lookup as the DFE branch, built from the DEE template's levels 1 to 4.
            GLAccts? defaultAccount =
                _glAccounts.Rows.FirstOrDefault(fd =>
                    string.Equals(fd.Acct1, DeeAcct?.Acct1, StringComparison.CurrentCulture) &&
                    string.Equals(fd.Acct2, DeeAcct?.Acct2, StringComparison.CurrentCulture) &&
                    string.Equals(fd.Acct3, DeeAcct?.Acct3, StringComparison.CurrentCulture) &&
                    string.Equals(fd.Acct4, DeeAcct?.Acct4, StringComparison.CurrentCulture) &&
                    string.Equals(fd.Acct6, equcode, StringComparison.CurrentCulture) &&
                    !string.IsNullOrEmpty(fd.Acct7));
            if (DeeAcct != null)
            {
                lookupaccount = DeeAcct;
                lookupaccount.Acct6 = equcode;
                if (defaultAccount != null)
                {
                    lookupaccount.Acct5 = defaultAccount.Acct5;
                    lookupaccount.Acct7 = defaultAccount.Acct7;
                }
                else
                {
                    lookupaccount.Acct5 = "0";
                    lookupaccount.Acct7 = "0";
                }
            }
        }

        return lookupaccount;
    }

    /// <summary>
    /// Does nothing unless WpfWindow is an ImportBarcodeWindow. Otherwise it clears the filters on
    /// all five grids.
    /// </summary>
    private void ClearAllFilters()
    {
        if (WpfWindow is not ImportBarcodeWindow importBarcodeWindow)
        {
            return;
        }

        importBarcodeWindow.Chargesgrid.ClearFilters();
        importBarcodeWindow.meterreadinggrid.ClearFilters();
        importBarcodeWindow.physicalgrid.ClearFilters();
        importBarcodeWindow.receivesgrid.ClearFilters();
        importBarcodeWindow.scanmapgrid.ClearFilters();
    }

    /// <summary>
    /// Runs synchronously and returns nothing. It resets and recomputes HasErrors and ErrorMessage,
    /// fills missing quantities, amounts and prices on the GLTrans, and sets the account for
    /// charges and physicals and the credit accounts for receives. It depends on the tables from
    /// OnLoadedAsync, on ReceivesList for charges, and on _barcodeTable for duplicate checks.
    /// </summary>
    public void ValidateBarcodeTransAsync(BarCodeTrans bctrans)
    {
        // Records that failed in CreateGlTransAsync keep their creation error and are never
        // revalidated. Reselecting them in the grid changes nothing.
        if (bctrans.CreationError || bctrans.Transaction == null)
        {
            return;
        }

        switch (bctrans.TransType)
        {
            case (int)BarCodeTransType.MeterReading:
            case (int)BarCodeTransType.ScanMapping:
                break;

            default:
                // Charges, receives and physicals must fall in the current fiscal year. Meter
                // readings and scan mappings are exempt.
                if (StaticCode.ValidateEffDate(bctrans.EffDate) == StaticCode.DateCheckResult.Error ||
                    StaticCode.ValidateEffDate(bctrans.EffDate) == StaticCode.DateCheckResult.BeforeFiscalYear)
                {
                    // The date failure returns before the reset below, so its message replaces all
                    // earlier text.
                    bctrans.ErrorMessage = "Eff Date is not in the current fiscal year";
                    bctrans.HasErrors = true;
                    return;
                }

                break;
        }

        // Errors are reset only after the date check. Every check below appends to ErrorMessage,
        // except the few that assign it, which drop earlier text.
        bctrans.HasErrors = false;
        bctrans.ErrorMessage = string.Empty;

        switch (bctrans.TransType)
        {
            case (int)BarCodeTransType.Charge:
                // Both totals start at 0 and take the on-hand values that CreateGlTransAsync
                // stored on the transaction.
                decimal qtyonhand = default;
                decimal amountonhand = default;
                bool hasPendingReceives = false;

                // Units are refreshed from the inventory record on every validation.
                bctrans.Transaction.Units = bctrans.InventoryRecord?.Units;

                // A charge is blocked while a receive for the same inventory code is pending. This
                // only works because the load routine fills ReceivesList before it validates
                // charges.
                if (ReceivesList!.Where(wh => wh.InvCodeId == bctrans.InvCodeId)
                    .Any())
                {
                    hasPendingReceives = true;
                }

                // Any receive in ReceivesList with the same InvCodeId counts, including ones
                // marked Deleted or carrying errors.
                if (hasPendingReceives)
                {
                    bctrans.ErrorMessage += " There are pending receives for this code";
                    bctrans.HasErrors = true;
                }

                // ExtraCurrency1 and ExtraPRRate carry the on-hand amount and quantity read in
                // CreateGlTransAsync. They are 0 when no on-hand record was found.
                amountonhand += bctrans.Transaction!.ExtraCurrency1 ?? 0;
                qtyonhand += bctrans.Transaction!.ExtraPRRate ?? 0;

                // The test reads the transaction Amount. A charge whose Amount was already filled
                // by an earlier validation or a grid edit is not flagged, even with nothing on
                // hand.
                if (amountonhand == 0 && (bctrans.Transaction.Amount ?? 0) == 0)
                {
                    bctrans.ErrorMessage += " No value on hand";
                    bctrans.HasErrors = true;

                    // Encumbrance holds the unit price of the most recent RCV entry for this code,
                    // loaded in CreateGlTransAsync. It lets an item with no on-hand value still be
                    // charged at the last receive price, and this clears the error set just above.
                    if (bctrans.Transaction.Encumbrance != null)
                    {
                        bctrans.Transaction.PriceEach = bctrans.Transaction.Encumbrance ?? 0;
                        // amountonhand becomes the last receive price times the scanned Quantity.
                        // For example, 3.20 times 5 gives 16.00, which the null-Amount branch
                        // below then uses as the charge amount.
                        amountonhand = (bctrans.Transaction.PriceEach * bctrans.Quantity) ?? 0;

                        bctrans.HasErrors = false;
                        bctrans.ErrorMessage = string.Empty;
                        bctrans.CanUseAmount = false;
                    }
                    else
                    {
                        bctrans.ErrorMessage +=
                            " Could not find a receive record for this inventory";
                    }
                }

                // Quantity checks run only when SuppressQtyCheck is false. A missing inventory
                // record skips them.
                if (bctrans.InventoryRecord?.SuppressQtyCheck == false)
                {
                    if (qtyonhand == 0)
                    {
                        bctrans.ErrorMessage += " No quantity on hand";
                        bctrans.HasErrors = true;
                    }
                    else if (bctrans.Quantity != 0)
                    {
                        // After a grid edit, the transaction Qty can differ from the scanned
                        // Quantity, and then the edited Qty is tested against stock. For example,
                        // with 5 on hand, a scan of 2 edited to 6 fails, while a scan of 6 edited
                        // to 4 passes.
                        if (bctrans.Transaction.Qty != null &&
                            bctrans.Transaction.Qty != bctrans.Quantity)
                        {
                            if (bctrans.Transaction.Qty > qtyonhand)
                            {
                                bctrans.ErrorMessage += $" Scanned quantity of {bctrans.Quantity} is more than the current quantity of {qtyonhand}";
                                bctrans.HasErrors = true;
                            }
                        }
                        else if (bctrans.Quantity > qtyonhand)
                        {
                            bctrans.ErrorMessage += $" Scanned quantity of {bctrans.Quantity} is more than the current quantity of {qtyonhand}";
                            bctrans.HasErrors = true;
                        }
                    }
                }

                // Amount and Qty are filled only while both are still null. The first validation
                // prices the charge, and later runs keep the priced or edited values.
                if (bctrans.Transaction.Amount == null)
                {
                    if (bctrans.Transaction.Qty == null)
                    {
                        if (qtyonhand == 0)
                        {
                            bctrans.Transaction.Amount = amountonhand;
                        }

                        if (qtyonhand != 0)
                        {
                            // The charge amount is valued at average on-hand cost. For example,
                            // 100.00 on hand over 20 units is 5.00 each, so a scan of 3 gives
                            // 15.00. When qtyonhand is 0, the amount is the whole on-hand value.
                            bctrans.Transaction.Amount = amountonhand / qtyonhand * bctrans.Quantity;
                        }   

                        // Qty takes the scanned Quantity only now, after the amount has been
                        // chosen.
                        bctrans.Transaction.Qty = bctrans.Quantity;

                        if (bctrans.InventoryRecord?.FixedSellPrice != null)
                        {
                            if (bctrans.InventoryRecord.FixedSellPrice != 0)
                            {
                                // A non-zero fixed sell price replaces the average cost. For
                                // example, a price of 2.50 and a scan of 3 give 7.50. A price of 0
                                // is ignored.
                                bctrans.Transaction.Amount = bctrans.InventoryRecord.FixedSellPrice * bctrans.Quantity;
                            }
                        }

                        if (bctrans.Transaction.Qty != 0)
                        {
                            // For example, 15.00 over a Qty of 3 gives 5.00. With Qty 0 the price
                            // is left unchanged.
                            bctrans.Transaction.PriceEach = bctrans.Transaction.Amount / bctrans.Transaction.Qty;
                        }
                    }
                }

                // Reset before the reference switch. Only the Account case turns CanChangeEqu off,
                // and only the work-order case sets IsWorkOrder.
                bctrans.IsWorkOrder = false;
                bctrans.CanChangeEqu = true;

                switch (bctrans.RefType)
                {
                    // For RefType Equipment, RefValueOne holds the equipment id. The record is
                    // looked up only when none is cached on the scan yet.
                    case (int)BarCodeReferenceType.Equipment:
                        GLAccts? lookupaccount;

                        if (bctrans.EquipmentRecord == null)
                        {
                            bctrans.EquipmentRecord = _equTable?.Rows.FirstOrDefault(fd =>
                            fd.EquipmenId == bctrans.RefValueOne);
                        }

                        if (bctrans.EquipmentRecord == null)
                        {
                            bctrans.ErrorMessage += " No equipment found";
                            bctrans.HasErrors = true;
                        }
                        else
                        {
                            if (bctrans.EquipmentRecord.DisposalDate != null)
                            {
                                // Equipment disposed strictly before the transaction date fails.
                                // Disposal on the same day passes.
                                if (bctrans.EquipmentRecord.DisposalDate < bctrans.Transaction.EffDate)
                                {
                                    bctrans.ErrorMessage += " Equipment has been disposed";
                                    bctrans.HasErrors = true;
                                    break;
                                }
                            }

                            // State inventory, type "S", may not be charged to equipment or a work
                            // order. This assignment replaces any earlier messages.
                            if (string.Equals(bctrans.InventoryRecord?.Type, "S", StringComparison.OrdinalIgnoreCase))
                            {
                                bctrans.ErrorMessage = " Unable to charge state inventory to equipment";
                                bctrans.HasErrors = true;
                                break;
                            }

                            // Returns the shared DEE or DFE template with the equipment code at
                            // level 6. Checking it against the chart right away matters, because
                            // the next call overwrites the same object.
                            lookupaccount = GetLookupAccount(bctrans.InventoryRecord, bctrans.EquipmentRecord.Code);

                            if (lookupaccount == null)
                            {
                                bctrans.ErrorMessage += " No DEE/DFE/STL account number found";
                                bctrans.HasErrors = true;
                            }
                            else
                            {
                                // The built account is accepted only if an account with the same
                                // display number exists in the loaded chart. Otherwise the charge
                                // gets an error.
                                GLAccts? result =
                                    _glAccounts.Rows.FirstOrDefault(fd =>
                                        string.Equals(fd.DisplayAccount, lookupaccount.DisplayAccount,
                                            StringComparison.OrdinalIgnoreCase));

                                if (result != null)
                                {
                                    bctrans.DisplayAccount = result.DisplayAccount;
                                    bctrans.Transaction.EquNbr = bctrans.EquipmentRecord.Code;
                                    CogMsdbHelpers.SetAccount(bctrans.Transaction, result);
                                }
                                else
                                {
                                    bctrans.ErrorMessage += " No account number found";
                                    bctrans.HasErrors = true;
                                }
                            }
                        }

                        break;

                    // For RefType Account, RefValueOne holds the AutoIncrementID of a posting
                    // account, and the charge goes to that account with no equipment.
                    case (int)BarCodeReferenceType.Account:
                        {
                            bctrans.CanChangeEqu = false;
                            bctrans.GlAcctsRecord =
                                _glAccounts.Rows.FirstOrDefault(fd =>
                                    fd.AutoIncrementID == bctrans.RefValueOne);
                            if (bctrans.GlAcctsRecord == null)
                            {
                                bctrans.ErrorMessage += " The GL Account was not found";
                                bctrans.HasErrors = true;
                                break;
                            }

                            bctrans.DisplayAccount = bctrans.GlAcctsRecord.DisplayAccount;
                            CogMsdbHelpers.SetAccount(bctrans.Transaction, bctrans.GlAcctsRecord);
                            break;
                        }
                    // RefType 2 is the work-order case: RefValueOne is the work-order number and
                    // WOLine the task line.
                    case 2:
                        {
                            bctrans.IsWorkOrder = true;
                            // The work order is looked up again only when RefValueOne no longer
                            // matches the cached record, for example after the user picks a
                            // different line.
                            if (bctrans.WorkOrderRecord?.WONbr != bctrans.RefValueOne)
                            {
                                bctrans.WorkOrderRecord =
                                    WorkOrderTable.Rows.FirstOrDefault(fd =>
                                        fd.WONbr == bctrans.RefValueOne);
                            }

                            bctrans.WOLinesRecord =
                                WOLinesTable.Rows.FirstOrDefault(fd =>
                                    fd.WONbr == bctrans.RefValueOne &&
                                    fd.WOLineNbr == bctrans.WOLine);

                            // WONbr and WOLineNbr are copied even when a lookup fails, so a
                            // missing record leaves them null. Import only copies them when both
                            // are set.
                            bctrans.Transaction.WONbr = bctrans.WorkOrderRecord?.WONbr;
                            bctrans.Transaction.WOLineNbr = bctrans.WOLinesRecord?.WOLineNbr;

                            if (bctrans.WorkOrderRecord == null)
                            {
                                bctrans.ErrorMessage += " WO # not found or is closed";
                                bctrans.HasErrors = true;
                                break;
                            }

                            // The equipment comes from the work order's EquId and replaces any
                            // equipment already on the scan.
                            bctrans.EquipmentRecord =
                                _equTable?.Rows.FirstOrDefault(fd =>
                                    fd.EquipmenId == bctrans.WorkOrderRecord.EquId);

                            if (bctrans.EquipmentRecord == null)
                            {
                                bctrans.ErrorMessage += " No equipment found";
                                bctrans.HasErrors = true;
                                break;
                            }


                            if (bctrans.EquipmentRecord.DisposalDate != null)
                            {
                                if (bctrans.EquipmentRecord.DisposalDate < bctrans.Transaction?.EffDate)
                                {
                                    bctrans.ErrorMessage += " Equipment has been disposed";
                                    bctrans.HasErrors = true;
                                    break;
                                }
                            }

                            if (string.Equals(bctrans.InventoryRecord?.Type, "S", StringComparison.OrdinalIgnoreCase))
                            {
                                bctrans.ErrorMessage = " Unable to charge state inventory to equipment";
                                bctrans.HasErrors = true;
                                break;
                            }

                            lookupaccount = GetLookupAccount(bctrans.InventoryRecord, bctrans.EquipmentRecord.Code);

                            if (lookupaccount == null)
                            {
                                bctrans.ErrorMessage += " No DEE/DFE/STL account number found";
                                bctrans.HasErrors = true;
                                break;
                            }

                            GLAccts? result =
                                _glAccounts.Rows.FirstOrDefault(fd =>
                                    string.Equals(fd.DisplayAccount, lookupaccount.DisplayAccount,
                                        StringComparison.OrdinalIgnoreCase));

                            // The account is set before the task-line check. A charge missing its
                            // work-order line still carries the account but also carries an error.
                            if (result != null)
                            {
                                bctrans.DisplayAccount = result.DisplayAccount;
                                CogMsdbHelpers.SetAccount(bctrans.Transaction!, result);
                                if (bctrans.WOLinesRecord == null)
                                {
                                    bctrans.ErrorMessage += " WO task # not found";
                                    bctrans.HasErrors = true;
                                    break;
                                }
                            }
                            else
                            {
                                bctrans.ErrorMessage += " No account number found";
                                bctrans.HasErrors = true;
                            }

                            break;
                        }
                }

                break;

            // For receives, Quantity is the scanned count and Amount is the scanned unit price.
            // Qty and PriceEach are filled only while null, so grid edits survive revalidation.
            case 1: //Receive
                if (bctrans.Transaction.Qty == null)
                {
                    bctrans.Transaction.Qty = bctrans.Quantity;
                }

                if (bctrans.Transaction.PriceEach == null)
                {
                    bctrans.Transaction.PriceEach = bctrans.Amount;
                }

                // The receive amount is Quantity times the scanned Amount, which acts as the unit
                // price. For example, 4 at 2.25 gives 9.00. When an inventory record exists, the
                // amount is recomputed below from the possibly edited Qty and PriceEach.
                bctrans.Transaction.Amount = bctrans.Quantity * bctrans.Amount;
                // Units are copied from the item on every validation, or set to null when there is
                // no inventory record.
                bctrans.Transaction.Units = bctrans.InventoryRecord?.Units;

                if (bctrans.Transaction.PriceEach == 0)
                {
                    bctrans.ErrorMessage += "No unit price entered";
                    bctrans.HasErrors = true;
                }

                if (bctrans.Transaction.Qty == 0)
                {
                    bctrans.ErrorMessage += " No quantity entered";
                    bctrans.HasErrors = true;
                }

                // RefType 3 ties a receive to a purchase order. The load routine sets
                // PurchaseOrder only when the PO has a line for this inventory code.
                if (bctrans.RefType == (int)BarCodeReferenceType.PurchaseOrder)
                {
                    if (bctrans.PurchaseOrder != null)
                    {
                        bctrans.Transaction.PONbr = bctrans.PurchaseOrder.PONumber.ToString();
                        bctrans.Transaction.PODate = bctrans.PurchaseOrder.PODate;
                    }
                    else
                    {
                        bctrans.ErrorMessage += " Purchase order or line not found ";
                        bctrans.HasErrors = true;
                    }
                }

                // A missing CreditAcct1 stops validation before the amount is recomputed or any
                // account is set. The Quantity times Amount value from above then stays.
                if (bctrans.InventoryRecord != null)
                {
                    if (bctrans.InventoryRecord.CreditAcct1 == null)
                    {
                        bctrans.ErrorMessage += " No credit account found";
                        bctrans.HasErrors = true;
                        break;
                    }

                    // For example, an edited Qty of 5 at a PriceEach of 2.25 gives 11.25,
                    // replacing the scanned 4 times 2.25.
                    bctrans.Transaction.Amount = bctrans.Transaction.Qty * bctrans.Transaction.PriceEach;
                    bctrans.Transaction.Acct1 = bctrans.InventoryRecord.CreditAcct1;
                    bctrans.Transaction.Acct2 = bctrans.InventoryRecord.CreditAcct2;
                    bctrans.Transaction.Acct3 = bctrans.InventoryRecord.CreditAcct3;
                    bctrans.Transaction.Acct4 = bctrans.InventoryRecord.CreditAcct4;
                    bctrans.Transaction.Acct5 = bctrans.InventoryRecord.CreditAcct5;
                    bctrans.Transaction.Acct6 = bctrans.InventoryRecord.CreditAcct6;
                    bctrans.Transaction.Acct7 = bctrans.InventoryRecord.CreditAcct7;
                }

                break;

            // For physicals, the counted Rate is compared with the scanned Quantity, and the
            // adjustment posts to the fund adjustment account for the item's type. A nonzero
            // adjustment needs a value.
            case 2: //Physicals
                // FundNumber was replaced at load with level 1 of the fund's linked account. That
                // lets it match the inventory credit account's level 1.
                Funds? fund = _fundTable.Rows.FirstOrDefault(fd =>
                    string.Equals(fd.FundNumber, bctrans.InventoryRecord?.CreditAcct1,
                        StringComparison.OrdinalIgnoreCase));
                if (fund == null)
                {
                    bctrans.ErrorMessage = "Fund not found";
                    bctrans.HasErrors = true;
                    break;
                }

                // accountid stays 0 when the chosen link is null, and the search below then looks
                // for AutoIncrementID 0.
                int accountid = 0;

                // The inventory type chooses the fund's adjustment account link. Unknown types
                // fall back to the parts link. Type "I" is rejected just below.
                switch (bctrans.InventoryRecord?.Type?.ToUpper())
                {
                    case "P":
                        accountid = fund.PartsAdjustLink ?? 0;
                        break;

                    case "R":
                        accountid = fund.RoadMAdjustLink ?? 0;
                        break;

                    case "S":
                        accountid = fund.StateAdjustLink ?? 0;
                        break;

                    case "F":
                        accountid = fund.FuelAdjustLink ?? 0;
                        break;

                    case "I":
                        break;

                    default:
                        accountid = fund.PartsAdjustLink ?? 0;
                        break;
                }

                if (string.Equals(bctrans.InventoryRecord?.Type, "I",
                    StringComparison.OrdinalIgnoreCase))
                {
                    bctrans.ErrorMessage += " The inventory type is inactive";
                    bctrans.HasErrors = true;
                    break;
                }

                bctrans.GlAcctsRecord =
                    _glAccounts.Rows.FirstOrDefault(fd =>
                        fd.AutoIncrementID == accountid);

                if (bctrans.GlAcctsRecord == null)
                {
                    bctrans.ErrorMessage += " The fund internal account was not found";
                    bctrans.HasErrors = true;
                    break;
                }

                // Only one physical scan per inventory code is allowed. Every duplicate is
                // flagged, not just the later ones.
                BarCodeTrans? duplicatepid = _barcodeTable.Rows.FirstOrDefault(fd =>
                    fd.TransType == (int)BarCodeTransType.Physical &&
                    fd.InvCodeId == bctrans.InvCodeId
                    && fd.BarCodeTransId != bctrans.BarCodeTransId);
                if (duplicatepid != null)
                {
                    bctrans.ErrorMessage += " There are multiple physical scans for this inventory code. Please delete all but one scan.";
                    bctrans.HasErrors = true;
                    break;
                }

                bctrans.DisplayAccount = bctrans.GlAcctsRecord.DisplayAccount;

                if (bctrans.Transaction != null)
                {
                    CogMsdbHelpers.SetAccount(bctrans.Transaction, bctrans.GlAcctsRecord);
                    // The physical adjustment quantity is Rate minus the scanned Quantity. For
                    // example, Rate 5 and Quantity 3 give an adjustment of 2, and Rate 3 with
                    // Quantity 3 gives 0. A zero adjustment is what ClearUnchangedPhysical treats
                    // as an unchanged count.
                    bctrans.Transaction.Qty = bctrans.Rate - bctrans.Quantity;
                    // Amount is taken from the scanned Amount only while the transaction Amount is
                    // null. Later runs keep the current value.
                    decimal amount = bctrans.Transaction.Amount ?? 0;
                    if (bctrans.Transaction.Amount == null)
                    {
                        amount = bctrans.Amount ?? 0;
                        bctrans.Transaction.Amount = amount;
                    }
                }

                // CanUseAmount ends up false for an unchanged count and true whenever there is an
                // adjustment to value.
                bctrans.CanUseAmount = false;

                if (bctrans.Transaction == null ||
                    bctrans.Transaction.Qty != 0)
                {
                    bctrans.CanUseAmount = true;
                    // When CanChangeEqu is false, a zero value with a nonzero adjustment is an
                    // error unless UseCurrentAmount finds a price. The on-hand value is tried
                    // first and the last receive price second, each divided by Rate, or by
                    // Quantity when Rate is 0. Without UseCurrentAmount the "No value found" error
                    // stays.
                    if (bctrans.Transaction?.Amount == 0)
                    {
                        if (bctrans.CanChangeEqu == false)
                        {
                            bctrans.ErrorMessage += "No value found";
                            bctrans.HasErrors = true;

                            bctrans.CanUseAmount = true;
                            if (bctrans.Transaction.ExtraCurrency1 == 0 &&
                                bctrans.Transaction.ExtraCurrency1 == null)
                            {
                                break;
                            }

                            if (bctrans.UseCurrentAmount)
                            {
                                if (bctrans.Transaction.ExtraCurrency1 != 0)
                                {
                                    if (bctrans.Transaction.ExtraCurrency1 != null)
                                    {
                                        // Unit price uses Rate as divisor and falls back to
                                        // Quantity when Rate is 0. For example, a current value of
                                        // 30.00 over Rate 6 gives 5.00 each.
                                        if (bctrans.Rate != 0)
                                        {
                                            bctrans.Transaction.PriceEach =
                                                bctrans.Transaction.ExtraCurrency1 / bctrans.Rate;
                                        }
                                        else
                                        {
                                            bctrans.Transaction.PriceEach =
                                                bctrans.Transaction.ExtraCurrency1 / bctrans.Quantity;
                                        }
                                        

                                        bctrans.Transaction.Amount = bctrans.Transaction.Qty *
                                                                bctrans.Transaction.PriceEach;
                                        bctrans.HasErrors = false;
                                        bctrans.ErrorMessage = string.Empty;

                                        break;
                                    }
                                }

                                if (bctrans.Transaction.Encumbrance != null)
                                {
                                    if (bctrans.Rate != 0)
                                    {
                                        bctrans.Transaction.PriceEach =
                                        bctrans.Transaction.Encumbrance / bctrans.Rate;
                                    }
                                    else
                                    {
                                        bctrans.Transaction.PriceEach =
                                        bctrans.Transaction.Encumbrance / bctrans.Quantity;
                                    }

                                    bctrans.Transaction.Amount = bctrans.Transaction.PriceEach *
                                                                 bctrans.Transaction.Qty;
                                    bctrans.HasErrors = false;
                                    bctrans.ErrorMessage = string.Empty;
                                    break;
                                }

                                bctrans.ErrorMessage += " Could not find a receive record for this inventory";
                                bctrans.HasErrors = true;

                                break;
                            }
                        }
                    }
                    else
                    {
                        // An entered value is treated as the total for the counted Rate. For
                        // example, Amount 12.00 with Rate 4 gives 3.00 each. With Rate 0 the whole
                        // Amount becomes PriceEach.
                        if (bctrans.Transaction != null)
                        {
                            if (bctrans.Rate != 0)
                            {
                                bctrans.Transaction.PriceEach = bctrans.Transaction.Amount / bctrans.Rate;
                            }
                            else
                            {
                                bctrans.Transaction.PriceEach = bctrans.Transaction.Amount;
                            }

                            // Rounding to two places happens after PriceEach is taken from the
                            // unrounded amount.
                            bctrans.Transaction.Amount = Math.Round(bctrans.Transaction.Amount ?? 0, 2);
                        }

                        // UseCurrentAmount is turned off once the entered amount differs from the
                        // on-hand amount.
                        if (bctrans.Transaction?.ExtraCurrency1 != bctrans.Transaction?.Amount)
                        {
                            bctrans.UseCurrentAmount = false;
                        }
                    }
                }

                break;

            // For meter readings, RefValueTwo is the mile reading and Quantity the hour reading.
            // Either may be null, and only the ones present are checked.
            case 3: // Meter Reading
                if (bctrans.EquipmentRecord != null)
                {
                    if (bctrans.RefValueTwo != null)
                    {
                        // Quantity and amount editing are turned off first. Each comes back on
                        // only for its own date error, mile for quantity and hour for amount.
                        bctrans.CanUseQuantity = false;
                        bctrans.CanUseAmount = false;

                        EquMeter? milemeter =
                            _equMeterTable.Rows.FirstOrDefault(fd =>
                                fd.EquId == bctrans.EquipmentRecord.EquipmenId && fd.MeterType == (int)MeterTypes.Miles);

                        if (milemeter != null)
                        {
                            // A mile reading dated before the last mile meter read is an error.
                            // When UseCurrentQuantity is set, the reading is instead dated the day
                            // after the last read, and an existing NewMlEffDate is left as it is.
                            if (milemeter.Date > bctrans.EffDate)
                            {
                                if (bctrans.UseCurrentQuantity)
                                {
                                    // ??= keeps a date that was already chosen, so repeated
                                    // validation never moves it. A last read on a given day yields
                                    // the following day.
                                    bctrans.NewMlEffDate ??= milemeter.Date.AddDays(1);
                                }
                                else
                                {
                                    bctrans.ErrorMessage =
                                        " New miles read has a date that is prior to last meter read date";
                                    bctrans.HasErrors = true;
                                    bctrans.CanUseQuantity = true;
                                }
                            }

                            // A reading below the last recorded value is flagged, but an equal
                            // reading passes.
                            if (milemeter.Value > bctrans.RefValueTwo)
                            {
                                bctrans.ErrorMessage +=
                                    " Scanned meter read is less than last mileage read";
                                bctrans.HasErrors = true;
                            }
                        }
                    }

                    if (bctrans.Quantity != null)
                    {
                        EquMeter? hourmeter =
                            _equMeterTable.Rows.FirstOrDefault(fd =>
                                fd.EquId == bctrans.EquipmentRecord.EquipmenId && fd.MeterType == (int)MeterTypes.Hours);

                        if (hourmeter != null)
                        {
                            // For hours the same rule applies, driven by UseCurrentAmount and
                            // NewHrEffDate.
                            if (hourmeter.Date > bctrans.EffDate)
                            {
                                if (bctrans.UseCurrentAmount)
                                {
                                    bctrans.NewHrEffDate ??= hourmeter.Date.AddDays(1);
                                }
                                else
                                {
                                    bctrans.ErrorMessage =
                                        " New hour read has a date that is prior to last hour read date";
                                    bctrans.HasErrors = true;
                                    bctrans.CanUseAmount = true;
                                }
                            }

                            if (hourmeter.Value > bctrans.Quantity)
                            {
                                bctrans.ErrorMessage +=
                                    " Scanned hour read is less than last hour read";
                                bctrans.HasErrors = true;
                            }
                        }
                    }
                }

                break;

            case 4: // Mapping
                // For scan mappings, the scan's MappingCode may not already be another item's
                // ScanCode. The inventory lookup ignores case, but the pending lookup in
                // _barcodeTable compares exactly.
                Inventor? upc =
                    _invTable?.Rows.FirstOrDefault(fd =>
                        string.Equals(fd.ScanCode, bctrans.MappingCode, StringComparison.OrdinalIgnoreCase));
                // The scan code may already exist only on this same item. Otherwise it is taken,
                // or another pending mapping in the batch claims it first. The first mapping with
                // that code is the one that wins.
                if (upc != null)
                {
                    if (string.Equals(bctrans.MappingCode, upc.ScanCode, StringComparison.OrdinalIgnoreCase) &&
                        bctrans.InventoryRecord?.InventorId == upc.InventorId)
                    {
                        // Scan code belongs to current inventory
                    }
                    else
                    {
                        bctrans.HasErrors = true;
                        bctrans.ErrorMessage = "Scan code already exists";

                        // The first row in _barcodeTable with this MappingCode wins. When that row
                        // is another scan, the pending message replaces the "already exists"
                        // message.
                        BarCodeTrans? dupUpc =
                            _barcodeTable.Rows.FirstOrDefault(fd =>
                                string.Equals(fd.MappingCode, bctrans.MappingCode));
                        if (dupUpc?.BarCodeTransId != bctrans.BarCodeTransId)
                        {
                            bctrans.HasErrors = true;
                            bctrans.ErrorMessage = "Scan code is pending for another inventory item";
                        }
                    }
                }
                else
                {
                    BarCodeTrans? dupUpc =
                        _barcodeTable.Rows.FirstOrDefault(fd =>
                            string.Equals(fd.MappingCode, bctrans.MappingCode));
                    if (dupUpc?.BarCodeTransId != bctrans.BarCodeTransId)
                    {
                        bctrans.HasErrors = true;
                        bctrans.ErrorMessage = "Scan code is pending for another inventory item";
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Resets the scan's error state, marks it importable, and gives it a fresh GLTrans dated with
    /// the scan's EffDate under SOE INV. It then attaches inventory or equipment records and reads
    /// the on-hand and last-receive values that validation uses. A failure here sets CreationError,
    /// which makes ValidateBarcodeTransAsync skip the row from then on.
    /// </summary>
    public async Task CreateGlTransAsync(BarCodeTrans bctrans)
    {
        bctrans.HasErrors = false;
        bctrans.ErrorMessage = string.Empty;
        bctrans.CanImport = true;
        // A new GLTrans is built on each call, so values from an earlier validation start over.
        bctrans.Transaction = new GLTrans
        {
            EffDate = bctrans.EffDate, 
            SOE = "INV"
        };

        // Meter readings (type 3) reference equipment, not inventory. All other types need an
        // inventory record that isn't type "I", or they are marked as creation errors.
        if (bctrans.TransType != (int)BarCodeTransType.MeterReading)
        {
            Inventor? inv = _invTable?.Rows.FirstOrDefault(fd => fd.InventorId == bctrans.InvCodeId);
            if (inv != null)
            {
                bctrans.InventoryRecord = inv;
            }

            if (bctrans.InventoryRecord == null)
            {
                bctrans.ErrorMessage = " Inventory Record not found";
                bctrans.CreationError = true;
                bctrans.HasErrors = true;
                return;
            }

            if (string.Equals(bctrans.InventoryRecord.Type, "I", StringComparison.OrdinalIgnoreCase))
            {
                bctrans.ErrorMessage = " Inventory type is ignore";
                bctrans.CreationError = true;
                bctrans.HasErrors = true;
                return;
            }

            bctrans.Transaction.InvCode = bctrans.InventoryRecord.Code;
            bctrans.Transaction.Description = bctrans.InventoryRecord.Description;
            bctrans.Transaction.InvenType = bctrans.InventoryRecord.Type;
        }

        switch (bctrans.TransType)
        {
            case (int)BarCodeTransType.Charge:
                // ExtraPRRate and ExtraCurrency1 receive the on-hand base quantity and amount, and
                // stay null when nothing comes back. ConfigureAwait(false) means the code after
                // this await may continue on a thread-pool thread rather than the UI thread.
                WelraBex.Common.InventoryOnHand? onhand =
                    await CogMsdbHelpers.GetInventoryOnHand(WahooConnection, null, bctrans.InvCodeId,
                        true, true, false, false).ConfigureAwait(false);

                if (onhand != null)
                {
                    bctrans.Transaction.ExtraPRRate = onhand.BaseQty;
                    bctrans.Transaction.ExtraCurrency1 = onhand.BaseAmt;
                }

                // The most recent RCV price for this code becomes Encumbrance, the fallback unit
                // price used when nothing is on hand.
                await _glTransTable.PrepareWahooQueryAndReadResults(
                    @$"select top(1) PriceEach from GLTrans where soe='INV' and SOEType='RCV' and InvCode='{bctrans.InventoryRecord?.Code?.Replace("'", "''")}' order by EffDate desc");

                // Only the first row is read. With no RCV history, Encumbrance stays null and
                // validation reports the missing receive record.
                GLTrans? trans = _glTransTable.Rows.FirstOrDefault();
                if (trans != null)
                {
                    bctrans.Transaction.JobTypeQty = trans.Qty;
                    bctrans.Transaction.Encumbrance = trans.PriceEach;
                }

                bctrans.Transaction.SOEType = "CHG";

                break;

            case (int)BarCodeTransType.Receive:
                bctrans.Transaction.SOEType = "RCV";
                break;

            case (int)BarCodeTransType.Physical:
                onhand =
                    await CogMsdbHelpers.GetInventoryOnHand(WahooConnection, null, bctrans.InvCodeId,
                        true, true, false, false).ConfigureAwait(false);

                if (onhand != null)
                {
                    bctrans.Transaction.ExtraPRRate = onhand.BaseQty;
                    bctrans.Transaction.ExtraCurrency1 = onhand.BaseAmt;
                }

                await _glTransTable.PrepareWahooQueryAndReadResults(
                    @$"select top(1) PriceEach from GLTrans where soe='INV' and SOEType='RCV' and InvCode='{bctrans.InventoryRecord?.Code?.Replace("'", "''")}' order by EffDate desc");

                trans = _glTransTable.Rows.FirstOrDefault();
                if (trans != null)
                {
                    bctrans.Transaction.JobTypeQty = trans.Qty;
                    bctrans.Transaction.Encumbrance = trans.PriceEach;
                }

                // Physicals use SOEType CR with Flag3 2, which import copies onto the first line
                // of the physical pair.
                bctrans.Transaction.SOEType = "CR";
                bctrans.Transaction.Flag3 = 2;

                break;

            case (int)BarCodeTransType.MeterReading:
                // Meter readings with RefType 2 find the equipment through the work order's
                // equipment code. Other RefTypes use RefValueOne as the equipment id.
                if (bctrans.RefType != (int)BarCodeReferenceType.WorkOrder)
                {
                    bctrans.EquipmentRecord = _equTable?.Rows.FirstOrDefault(fd =>
                        fd.EquipmenId == bctrans.RefValueOne);

                    if (bctrans.EquipmentRecord == null)
                    {
                        bctrans.HasErrors = true;
                        bctrans.CreationError = true;
                        bctrans.ErrorMessage = "Equipment record not found ";
                        break;
                    }
                }
                else
                {
                    bctrans.WorkOrderRecord =
                        WorkOrderTable.Rows.FirstOrDefault(fd =>
                            fd.WONbr == bctrans.RefValueOne);

                    if (bctrans.WorkOrderRecord != null)
                    {
                        bctrans.Transaction.WONbr = bctrans.WorkOrderRecord.WONbr;
                    }
                    else
                    {
                        bctrans.HasErrors = true;
                        bctrans.ErrorMessage += " Work order not found";
                        break;
                    }

                    if (string.IsNullOrEmpty(bctrans.WorkOrderRecord?.EquNbr))
                    {
                        bctrans.HasErrors = true;
                        bctrans.ErrorMessage += " Work order equ # not found";
                        break;
                    }

                    bctrans.EquipmentRecord =
                        _equTable?.Rows.FirstOrDefault(fd =>
                            fd.Code.Equals(bctrans.WorkOrderRecord.EquNbr, StringComparison.OrdinalIgnoreCase));

                    if (bctrans.EquipmentRecord == null)
                    {
                        bctrans.ErrorMessage += " No equipment found";
                        bctrans.HasErrors = true;
                        bctrans.CreationError = true;
                        break;
                    }
                }

                // Equipment disposed before the scan date is a creation error, so the reading is
                // never revalidated.
                if (bctrans.EquipmentRecord.DisposalDate != null)
                {
                    // Same rule as in validation: disposal strictly before EffDate fails. Here it
                    // also sets CreationError, so the reading is never revalidated.
                    if (bctrans.EquipmentRecord.DisposalDate < bctrans.Transaction.EffDate)
                    {
                        bctrans.HasErrors = true;
                        bctrans.CreationError = true;
                        bctrans.ErrorMessage = "Equipment has already been disposed";
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Copies the stored scan columns and the shared InventoryRecord reference from bct into dest.
    /// Transaction, the error flags and the other lookup records are not copied.
    /// </summary>
    public static void CopyBarcodeTrans(BarCodeTrans dest, BarCodeTrans bct)
    {
        dest.BarCodeTransId = bct.BarCodeTransId;
        dest.EffDate = bct.EffDate;
        dest.TransType = bct.TransType;
        dest.InvCodeId = bct.InvCodeId;
        dest.RefType = bct.RefType;
        dest.RefValueOne = bct.RefValueOne;
        dest.RefValueTwo = bct.RefValueTwo;
        dest.Quantity = bct.Quantity;
        dest.Amount = bct.Amount;
        dest.UserId = bct.UserId;
        dest.WOLine = bct.WOLine;
        dest.MappingCode = bct.MappingCode;
        dest.Deleted = bct.Deleted;
        dest.InventoryRecord = bct.InventoryRecord;
        dest.Rate = bct.Rate;
    }

    /// <summary>
    /// Clearing _barcodeTable.Rows here is what lets a reload or demo load start from an empty row
    /// set.
    /// </summary>
    public void ResetBarcodeData(int clearlistsonly)
    {
        // Passing 0 also clears the five selected records. Any other value clears only the lists,
        // the table and the grid filters.
        if (clearlistsonly == 0)
        {
            SelectedCharge = null;
            SelectedReceive = null;
            SelectedPhysical = null;
            SelectedMeterReading = null;
            SelectedScanMapping = null;
        }

        ChargesList!.Clear();
        ReceivesList!.Clear();
        PhysicalList!.Clear();
        MeterReadingList!.Clear();
        ScanMappingList!.Clear();
        _barcodeTable.Rows.Clear();
        ClearAllFilters();
    }

    /// <summary>
    /// Builds 30 rows in _barcodeTable for demo mode from random indexes into the inventory,
    /// equipment and account tables, so OnLoadedAsync must already have filled those tables.
    /// </summary>
    public void CreateTestData()
    {
        int dolcharge = 5;
        int dolitem = 10000;

        var rand = new Random();
        int recordcount = 30;
        int trandskip = 0;
        int selectedline = 0;

        for (int i = 0; i < recordcount; i++)
        {
            int eq = rand.Next(1, _equTable?.Rows.Count - 1 ?? 1);
            int inv = rand.Next(1, _invTable?.Rows.Count - 1 ?? 1);
            int code = rand.Next(1, _glAccounts.Rows.Count - 1);

            int transtype = rand.Next(0, 3); // equ, gl, wo
            int sequence = rand.Next(1, 50);
            // Test rows cycle through the five record types in turn. Row 15 is forced to be a
            // receive for the last charged code, so that charge shows the pending receive error.
            int trantype = i % 5;
            int chargetype = rand.Next(1, 3);
            int hourmile = rand.Next(1, 5);
            int worow = WorkOrderTable.Rows.Count;
            int wolrow = rand.Next(1, worow);
            int wolinerow = rand.Next(1, WOLinesTable.Rows.Count + 1);

            var newrow = _barcodeTable.NewRow(true);

            // Ids run from 0 to 29, and the selection handlers never revalidate the row with id 0.
            newrow.BarCodeTransId = i;
            newrow.EffDate = DateTime.Today;
            newrow.TransType = trantype;
            newrow.InvCodeId = _invTable?.Rows[inv].InventorId ?? 0;
            newrow.Quantity = hourmile;
            newrow.UserId = 101;

            if (i == 15)
            {
                newrow.TransType = 1;
                newrow.InvCodeId = selectedline;
            }

            switch (newrow.TransType)
            {
                case 0:
                    selectedline = newrow.InvCodeId;
                    switch (transtype)
                    {
                        case 0:
                            newrow.RefType = 0;
                            newrow.RefValueOne = _equTable?.Rows[eq].EquipmenId;
                            break;

                        case 1:
                            newrow.RefType = 1;
                            newrow.RefValueOne = _glAccounts.Rows[code].AutoIncrementID;
                            break;

                        case 2:
                            newrow.RefType = 2;
                            newrow.RefValueOne = 2802;
                            newrow.WOLine = 2; //Set Work task #
                            break;
                    }

                    break;

                case 1:
                    transtype = 1;
                    newrow.Amount = sequence;
                    switch (transtype)
                    {
                        case 1:
                            break;

                        case 2:
                            newrow.RefType = 2;
                            newrow.RefValueOne = 5295;
                            break;
                    }

                    break;

                case 2:
                    // Rate ranges over 0 to 4 and Amount over 0 to 14, so demo physicals include
                    // unchanged counts, zero values and Rate 0.
                    newrow.Rate = rand.Next(0, 5);
                    newrow.Amount = rand.Next(0, 15);

                    break;

                case 3:
                    newrow.RefType = 1;
                    newrow.RefValueOne = _equTable?.Rows[eq].EquipmenId;
                    // Meter rows put 1 or 2 in RefValueTwo as the mile reading, with Quantity from
                    // 1 to 4 as the hour reading.
                    newrow.RefValueTwo = chargetype;
                    if (chargetype == 1)
                    {
                        newrow.Amount = dolcharge;
                    }
                    else
                    {
                        newrow.Amount = dolitem;
                    }

                    if (trandskip == 2)
                    {
                        newrow.WOLine = 2; //Set Work task #
                    }

                    trandskip++;
                    break;

                case 4:
                    // Codes are "test" plus a number below 20000, so two demo rows can share a
                    // code and raise the pending-code error.
                    newrow.MappingCode = "test" + rand.Next(1, 20000);
                    break;
            }
        }
    }

    /// <summary>
    /// Only awaits a one-millisecond delay and changes no state. Journal locks are released in
    /// OnClosingAsync.
    /// </summary>
    public async Task CloseWindowAsync()
    {
        await Task.Delay(1);
    }

    /// <summary>
    /// Fills the lookup tables, builds the DEE and DFE templates, rewrites fund numbers, sets
    /// EndDate to today and turns on DeleteMode. Any failure is logged and reported, and the window
    /// is then closed.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            ShowBusy("Loading Window");
            await base.OnLoadedAsync(passed);

            RefreshUserSecurityRights(MenuId.frmImportBarcodeGun);

            // The number of account levels in use decides which chart accounts count as posting
            // accounts in the reload below.
            int acctlevelused = AppSettings.SysNumberOfAccountLevelsUsed;

            _invTable = await InventoryRepository.GetAllInventory(WahooConnection);

            _equTable = await TCEquipmentRepository.GetAllEquipment(WahooConnection);
            EndDate = DateTime.Today;

            // Each table is configured for this view model's connection, with change notifications
            // suppressed during its read. The lookup tables get notifications back after their
            // reads, and JournalList gets them during each barcode load.
            this.WahooTableConfiguration(JournalList);
            JournalList.Rows.SuppressChangeNotifications = true;

            this.WahooTableConfiguration(_barcodeTable);
            _barcodeTable.Rows.SuppressChangeNotifications = true;

            this.WahooTableConfiguration(_glTransTable);
            _glTransTable.Rows.SuppressChangeNotifications = true;

            this.WahooTableConfiguration(_fundTable);
            _fundTable.Rows.SuppressChangeNotifications = true;

            this.WahooTableConfiguration(_equMeterTable);
            _equMeterTable.Rows.SuppressChangeNotifications = true;

            this.WahooTableConfiguration(WorkOrderTable);
            WorkOrderTable.Rows.SuppressChangeNotifications = true;

            this.WahooTableConfiguration(WOLinesTable);
            WOLinesTable.Rows.SuppressChangeNotifications = true;

            this.WahooTableConfiguration(_glAccounts);
            _glAccounts.Rows.SuppressChangeNotifications = true;

            // This first query serves only the templates: DEE and DFE accounts with level 4 set
            // and level 5 null.
            await _glAccounts.PrepareWahooQueryAndReadResults(
                $"select AutoIncrementID, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8, AcctName, AcctContent, RetiredAccount from glaccts where AcctContent in ('DEE','DFE') and acct5 is null and acct4 is not null");

            // The first query loads only DEE and DFE accounts with level 4 set and level 5 empty.
            // They are copied into templates with levels 5 to 7 set to "0" before the table is
            // cleared and reloaded. Copying keeps the templates apart from the reload.
            GLAccts? dee = _glAccounts.Rows.FirstOrDefault(dee => string.Equals(dee.AcctContent, "DEE"));
            // The first DEE row found becomes the template. With no DEE account, DeeAcct stays
            // null and GetLookupAccount returns null for non-F items.
            if (dee != null)
            {
                DeeAcct = new GLAccts()
                {
                    AutoIncrementID = dee.AutoIncrementID,
                    Acct1 = dee.Acct1,
                    Acct2 = dee.Acct2,
                    Acct3 = dee.Acct3,
                    Acct4 = dee.Acct4,
                    Acct5 = "0",
                    Acct6 = "0",
                    Acct7 = "0"
                };
            }

            GLAccts? dfe = _glAccounts.Rows.FirstOrDefault(dee => string.Equals(dee.AcctContent, "DFE"));
            if (dfe != null)
            {
                DfeAcct = new GLAccts()
                {
                    AutoIncrementID = dfe.AutoIncrementID,
                    Acct1 = dfe.Acct1,
                    Acct2 = dfe.Acct2,
                    Acct3 = dfe.Acct3,
                    Acct4 = dfe.Acct4,
                    Acct5 = "0",
                    Acct6 = "0",
                    Acct7 = "0"
                };
            }

            // The template rows are dropped here, so the reload below holds only posting-level
            // accounts.
            _glAccounts.Rows.Clear();

            // Only posting-level accounts are loaded. For example, a level setting of 7 selects
            // accounts with Acct7 set and acct8 empty.
            await _glAccounts.PrepareWahooQueryAndReadResults(
                $"select * from {nameof(GLAccts)} where Acct{acctlevelused} is not null " +
                $"and acct{acctlevelused + 1} is null order by Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7");


            _glAccounts.Rows.SuppressChangeNotifications = false;

            await _fundTable.PrepareWahooQueryAndReadResults("select * from Funds");
            _fundTable.Rows.SuppressChangeNotifications = false;

            // Only the columns validation needs are read: number, equipment code, equipment id and
            // description.
            await WorkOrderTable.PrepareWahooQueryAndReadResults("select WONbr,EquNbr,EquId," +
                                                                 "DescriptionOfWork from WorkOrde");
            WorkOrderTable.Rows.SuppressChangeNotifications = false;

            // The left join keeps work-order lines that have no matching equipment, leaving their
            // EquCode null.
            await WOLinesTable.PrepareWahooQueryAndReadResults(
                "SELECT wol.*, equ.Code AS EquCode " +
                "FROM WOLines AS wol " +
                "LEFT JOIN Equipmen AS equ ON wol.EquipmenId = equ.EquipmenId",
                nameof(WOLines));

            WOLinesTable.Rows.SuppressChangeNotifications = false;

            await _equMeterTable.PrepareWahooQueryAndReadResults("select * from EquMeter");
            _equMeterTable.Rows.SuppressChangeNotifications = false;

            // Each fund runs its own awaited account resolution. Funds whose link doesn't resolve
            // keep their original FundNumber.
            foreach (Funds fund in _fundTable.Rows)
            {
                // FundNumber is rewritten to level 1 of the fund's linked account. Physical
                // validation matches on this value.
                GLAccts? result = await CogMsdbHelpers.ResolveAccountLink(fund.AccountLink, WahooConnection);

                if (result != null)
                {
                    fund.FundNumber = result.Acct1;
                }
            }

            // Add the equipment that has no disposal date.
            if (EquipmentDisplay != null)
            {
                if (_equTable is { Rows.Count: > 0 })
                {
                    EquipmentDisplay.AddRange(_equTable.Rows.Where(wh => wh.DisposalDate == null));
                }
            }

            // Starts in delete mode, so the button first reads Delete.
            DeleteMode = true;
            HideBusy(false);
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "Unable to load Import Barcode Gun.");
            WpfMessageBox.Show(WpfWindow,
                "Unable to load Import Barcode Gun.",
                "Load Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0,
                e);
            // Marks loading as completed and then closes the window, if there is one.
            base.IsLoadedCompleted = true;
            base.WpfWindow?.Close();
        }
    }

    /// <summary>
    /// Releases every journal lock still held before the base class decides whether closing goes
    /// ahead, so the locks are gone even if the base returns false.
    /// </summary>
    public override async Task<bool> OnClosingAsync()
    {
        // Journal locks are released when the window closes.
        foreach (JournalLock jl in _lockedJournalList!)
        {
            await jl.UnlockAsync();
        }

        _lockedJournalList.Clear();

        return await base.OnClosingAsync();
    }
}
