/*
 * Builds and sends barcode labels for the inventory items in the journals and purchase orders the
 * user selects. OnLoadedAsync configures the four tables, fills the journal and PO pick lists and
 * picks the first printer. Each change to either selection restarts a 50 ms timer. When the timer
 * fires, a guarded load sums quantities per inventory code into JournalToPrintTable and caps each
 * one. The print command then takes the rows with a positive Qty from that table and reads their
 * details into _inventoryTable. It sends one label job per item over its own printer connection.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WelraBex.Common;
using WelraBex.Modules.Tools;
using Syncfusion.UI.Xaml.Grid;
using WahooORM;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging;
using WelraBex.Scanner;
using System.IO;

namespace WelraBex.Modules.Inventory;

public partial class PrintBarcodesForJournalViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Tuple passed in by the caller; only Item2 is read, as the default label count when it is
    /// positive.
    /// </summary>
    private Tuple<string, int, DateTime, long> _printParams;
    private readonly WahooTable<Inventor> _inventoryTable = new();

    /// <summary>
    /// 0 when idle, 1 while LoadJournalAsync runs; set with CompareExchange and reset in its
    /// finally block.
    /// </summary>
    private int _loadLabelsReentrance;

    private readonly ILogger<PrintBarcodesForJournalViewModel> _logger;

    public WahooTable<GLTrans> JournalToPrintTableList { get; } = new();
    public WahooTable<PrintBarcodeItem> JournalToPrintTable { get; } = new();
    public WahooTable<POHeader> PurchaseOrderTable { get; } = new();

    public ObservableCollection<object> SelectedJournals { get; } = new();
    public ObservableCollection<object> SelectedPurchaseOrders { get; } = new();
    public ObservableCollection<object> SelectedLabels { get; } = new();

    [ObservableProperty]
    private SynchronizedObservableCollection<CogBarcodePrinterInfo> _barcodePrinterList;
    [ObservableProperty]
    private CogBarcodePrinterInfo _selectedPrinter;
    
    [ObservableProperty]
    private int _numberOfLabels;
    /// <summary>
    /// Upper bound applied to each loaded row's Qty; with the default 20, a summed quantity of 35
    /// becomes 20.
    /// </summary>
    [ObservableProperty]
    private int _maxQuantityForIndividualLabels = 20;
    
    [ObservableProperty]
    private GLTrans _selectedJournal;

    /// <summary>
    /// Debounce timer: every selection change restarts it, so a burst of changes less than 50 ms
    /// apart produces one load.
    /// </summary>
    private readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromMilliseconds(50) };

    public PrintBarcodesForJournalViewModel()
    {
        _timer.Tick += TimerOnTick;
        // Both selections share one handler, so a change to either rebuilds the combined label
        // list.
        SelectedJournals.CollectionChanged += SelectedJournalsOnCollectionChanged;
        SelectedPurchaseOrders.CollectionChanged += SelectedJournalsOnCollectionChanged;
    }

    public PrintBarcodesForJournalViewModel(ILogger<PrintBarcodesForJournalViewModel> logger) : this()
    {
        _logger = logger;
    }

    [RelayCommand]
    private async Task PrintBarcodeLabelAsync()
    {
        // The connection string must have at least three colon-separated parts: the address in the
        // second and the port in the third. Any further parts are ignored, and a null printer or
        // connection string gives null here.
        var printerParts = SelectedPrinter?.ConnectionString?.Split(':');
        IPAddress ipAddress;
        int port;
        if (printerParts == null
            || printerParts.Length < 3
            || !IPAddress.TryParse(printerParts[1], out ipAddress)
            || !int.TryParse(printerParts[2], out port))
        {
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(
                WpfWindow,
                "Please select a valid printer.",
                "Invalid Printer",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
            return;
        }

        // Rows whose Qty the user set to 0 or below are left out of printing.
        var invItemsToPrint = JournalToPrintTable.Rows.Where(wh => wh.Qty > 0).ToList();
        if (invItemsToPrint.Count == 0)
        {
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(
                WpfWindow,
                "There are no labels to print for the selected journal(s)/purchase order(s).",
                "No Labels to Print",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
            return;
        }

        // Case-insensitive sort so the labels come out in inventory-code order.
        invItemsToPrint.Sort((a, b) => string.Compare(a.InvCode, b.InvCode, StringComparison.OrdinalIgnoreCase));
        
        ShowBusy("Printing Barcode Labels");

        // Single quotes are doubled so each code fits inside a SQL string literal; Distinct keeps
        // repeated codes out of the IN list.
        var uniqueInvCodes = invItemsToPrint
            .Select(s => (s.InvCode ?? string.Empty).Replace("'", "''"))
            .Distinct();
        
        var invQuery = new System.Text.StringBuilder(
            @"SELECT Code, Type, Description, MainLocation, Bin, ManufactureNbr, Units, Category FROM Inventor WHERE Code IN ('");
        invQuery.AppendJoin("','", uniqueInvCodes);
        invQuery.Append("')");
        
        try
        {
            // Fills _inventoryTable, which the loop below searches once for each item to print.
            await _inventoryTable.PrepareWahooQueryAndReadResults(invQuery.ToString());
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "Unable to load inventory details for barcode labels.");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(
                WpfWindow,
                "There was an error loading the inventory details for the labels.",
                "Load Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                e);
            return;
        }

        // "Large" in any letter case selects label size 4; any other value selects 3.
        int labelSize = string.Equals(SelectedPrinter.LabelSize, "Large", StringComparison.OrdinalIgnoreCase) ? 4 : 3;

        foreach (var invTrans in invItemsToPrint)
        {
            try
            {
                // Codes are matched case-insensitively; an item with no Inventor row is skipped
                // silently and gets no label.
                var invData = _inventoryTable.Rows.FirstOrDefault(fd => fd.Code.Equals(invTrans.InvCode, StringComparison.OrdinalIgnoreCase));
                if (invData is null)
                    continue;

                // Single-letter type codes become display text; any other code passes through
                // unchanged, and null becomes empty.
                string itemType = invData.Type switch
                {
                    "P" => "Part",
                    "S" => "State",
                    "R" => "Road Mat",
                    "F" => "Fuel",
                    "Oth" => "Other",
                    "I" => "Inactive",
                    _ => invData.Type ?? string.Empty
                };

                var labelData = BarcodeLabelHelpers.CreateLabel(
                    lblsize: labelSize,
                    invCode: invData.Code,
                    invDesc: invData.Description,
                    invBinLoc: string.IsNullOrEmpty(invData.MainLocation) ? invData.Bin : $"{invData.Bin} / {invData.MainLocation}",
                    invDate: invTrans.EffDate.ToShortDateString(),
                    invMfg: invData.ManufactureNbr,
                    invUnits: invData.Units,
                    invCategory: invData.Category,
                    invType: itemType,
                    lblcount: invTrans.Qty);

                // A new connection is opened and closed for each item. An exception on any item
                // stops the remaining items, while labels already sent stay printed.
                CogZebraController logic = new();
                logic.Open(ipAddress, port);
                logic.Write(labelData);
                logic.Close();
            }
            catch (IOException e)
            {
                HideBusy(true);
                _logger?.LogError(e, $"There was an error printing to the selected printer.");
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(
                    WpfWindow,
                    "There was an error printing to the selected printer.",
                    "General IO error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    e);
                return;
            }
            catch (Exception e)
            {
                HideBusy(true);
                _logger?.LogError(e, $"There was an error printing to the selected printer.");
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(
                    WpfWindow,
                    "There was an error printing to the selected printer.",
                    "General error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    e);
                return;
            }
        }
        HideBusy();
    }

    [RelayCommand]
    private void Close()
    {
        WpfWindow.Close();
    }

    private void SelectedJournalsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Stop followed by Start restarts the full 50 ms interval instead of keeping the earlier
        // deadline.
        _timer.Stop();
        _timer.Start();
    }

    private void TimerOnTick(object sender, EventArgs e)
    {
        // Fire-and-forget; LoadJournalAsync catches its own exceptions and reports them in a
        // message box.
        _ = LoadJournalAsync();
    }

    private async Task LoadJournalAsync()
    {
        // If a load is already running, this tick returns before stopping the timer. The timer
        // therefore keeps ticking and retries every 50 ms until the running load finishes.
        if (Interlocked.CompareExchange(ref _loadLabelsReentrance, 1, 0) != 0)
            return;

        try
        {
            // Stopped first so no further tick fires during the awaits. A selection change made
            // during the load restarts the timer and leads to one more load.
            _timer.Stop();
            SelectedLabels.Clear();

            bool hasJournals = SelectedJournals.Count > 0;
            bool hasPOs = SelectedPurchaseOrders.Count > 0;

            if (!hasJournals && !hasPOs)
            {
                // With nothing selected, the label grid is simply emptied.
                JournalToPrintTable.Rows.Clear();
                return;
            }

            ShowBusy("Loading selected journals and POs");

            if (WpfWindow is PrintBarcodesForJournalWindow printWindow)
            {
                // Grid filters are cleared so they cannot hide the rows about to be loaded.
                printWindow.LabelsGrid.ClearFilters();
            }

            // Today's date as yyyyMMdd is used in the query when a code has no EffDate (MAX is
            // null).
            var currentDate = DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            // The outer query sums Qty per InvCode, then ROUND with 0, 1 truncates the sum before
            // the int cast. For example, 2.7 + 1.6 = 4.3 gives 4, and a null sum gives 0.
            System.Text.StringBuilder query = new($"SELECT ISNULL(CAST(ROUND(SUM(COALESCE(Qty, 0)), 0, 1) AS int), 0) AS Qty, InvCode, ISNULL(MAX(EffDate), '{currentDate}') AS EffDate, MAX(Description) AS Description FROM (" + @"SELECT Qty, InvCode, EffDate, Inventor.Description FROM GLTrans INNER JOIN Inventor ON GLTrans.InvCode = Inventor.Code WHERE ");

            if (hasJournals)
            {
                // Journal numbers are joined as a plain comma-separated list without quotes.
                query.Append("(SOE = 'INV' AND SOEType = 'RCV' AND JrnlNbr IN (");
                query.AppendJoin(',', SelectedJournals.Select(s => ((GLTrans)s).JrnlNbr));
                query.Append("))");
            }

            if (hasPOs)
            {
                // OR joins the two filters, so a GLTrans row matching either the journal or the PO
                // condition is counted once.
                if (hasJournals)
                {
                    query.Append(" OR ");
                }

                // For POs, both AP distribution rows and inventory receipt rows count, but only
                // those with a non-empty InvCode.
                query.Append("(((SOE = 'AP' and SOEType = 'DST') OR (SOE = 'INV' AND SOEType = 'RCV')) AND InvCode IS NOT NULL AND InvCode <> '' AND PONbr IN ('");
                query.AppendJoin("','", SelectedPurchaseOrders.Select(s => ((POHeader)s).PONumber.ToString().Replace("'", "''")));
                query.Append("'))");
            }

            // HAVING tests the untruncated sum. Receipts of 5 and -5 drop the code, while a sum of
            // 0.4 keeps it with Qty 0, which printing then skips.
            query.Append(") AS t GROUP BY InvCode HAVING SUM(COALESCE(Qty, 0)) > 0 ORDER BY InvCode");

            // Change notifications stay off while the rows are filled and capped, then are turned
            // back on.
            JournalToPrintTable.Rows.SuppressChangeNotifications = true;
            await JournalToPrintTable.PrepareWahooQueryAndReadResults(query.ToString());

            foreach (var entry in JournalToPrintTable.Rows)
            {
                if (entry.Qty > MaxQuantityForIndividualLabels)
                {
                    entry.Qty = MaxQuantityForIndividualLabels;
                }
            }
            JournalToPrintTable.Rows.SuppressChangeNotifications = false;

            if (WpfWindow is PrintBarcodesForJournalWindow printWindowSelectAll)
            {
                // All loaded rows are selected once the load completes.
                printWindowSelectAll.LabelsGrid?.SelectAll();
            }

            HideBusy();
        }
        catch (Exception exception)
        {
            HideBusy(true);
            _logger?.LogError(exception, "Load journals/POs failed");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(
                WpfWindow,
                "There was an issue with loading the selected journals and POs.",
                "Load Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                exception);
        }
        finally
        {
            // Reset in finally so a failed load does not block later loads.
            _loadLabelsReentrance = 0;
        }
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            ShowBusy("Loading Inventory Journals and POs");

            await base.OnLoadedAsync(passed);

            // Loads the user's rights for this screen's menu entry.
            RefreshUserSecurityRights(MenuId.PrintInventoryJournalBarcodes);

            // Configure wahootables
            WahooTableConfiguration(JournalToPrintTableList);
            // All four tables are configured before any of them is queried.
            WahooTableConfiguration(JournalToPrintTable);
            WahooTableConfiguration(PurchaseOrderTable);
            WahooTableConfiguration(_inventoryTable);

            // set the lookup lists
            const string journalQuery =
                "SELECT glt.JrnlNbr, EffDate, JrnlDescription FROM (SELECT DISTINCT JrnlNbr, EffDate FROM GLTrans WHERE SOE = 'INV' AND SOEType = 'RCV') AS glt LEFT JOIN (SELECT * FROM JrnlDscr WHERE SOE = 'INV') AS jd ON glt.JrnlNbr = jd.JrnlNbr ORDER BY glt.JrnlNbr DESC, glt.EffDate DESC";

            JournalToPrintTableList.Rows.SuppressChangeNotifications = true;
            // The journal list holds each distinct journal and date pair of inventory receipts,
            // plus its description when one exists, newest first.
            await JournalToPrintTableList.PrepareWahooQueryAndReadResults(journalQuery);
            JournalToPrintTableList.Rows.SuppressChangeNotifications = false;

            const string poQs =
                "SELECT PONumber, PODate, VendorCode FROM POHeader ORDER BY PONumber DESC";

            PurchaseOrderTable.Rows.SuppressChangeNotifications = true;
            // All purchase orders are loaded, highest number first.
            await PurchaseOrderTable.PrepareWahooQueryAndReadResults(poQs);
            PurchaseOrderTable.Rows.SuppressChangeNotifications = false;

            // get parameter values
            if (passed is Tuple<string, int, DateTime, long> parameters)
            {
                _printParams = parameters;
            }

            // load printer lists
            BarcodePrinterList = LookupListRepository.LoadBarcodePrinterInfo();
            // When no printers exist, SelectedPrinter stays null and printing shows the
            // invalid-printer warning.
            if (BarcodePrinterList is { Count: > 0 })
            {
                // set default values
                SelectedPrinter = BarcodePrinterList.FirstOrDefault();
                // A caller-supplied count is used when positive, otherwise 1; for example, Item2 =
                // 0 gives 1.
                NumberOfLabels = _printParams is {Item2: > 0} ? _printParams.Item2 : 1;
            }

            HideBusy();
        }
        catch (Exception generalException)
        {
            HideBusy(true);
            _logger?.LogError(generalException, "Unable to load Print Barcode Labels from Postings.");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(
                WpfWindow,
                "Unable to load Print Barcode Labels from Postings.",
                "Load Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                generalException);
            // Marked as loaded before closing, so the window can close after a failed load.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }
}
