/*
 * Loads inventory rows and the barcode printer list when the window opens, then prints labels for
 * the selected inventory rows to the chosen printer. OnLoadedAsync fills InventoryTable and
 * preselects the first printer. PrintBarcodeLabel reads SelectedPrinter, SelectedRecords and
 * MaxQuantityForIndividualLabels, validates them, and writes each row's label text over its own
 * CogZebraController connection. A busy indicator is shown at the start of each operation and
 * hidden on every path that returns.
 */
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.Tools;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using WahooORM;
using WelraBex.Scanner;

namespace WelraBex.Modules.Inventory
{
    /// <summary>
    /// Viewmodel for printing inventory barcode labels
    /// </summary>
    public partial class PrintBarcodeLabelsViewModel : GaltezaBaseViewModel
    {
        [ObservableProperty]
        SynchronizedObservableCollection<CogBarcodePrinterInfo> barcodePrinterList;
        [ObservableProperty]
        CogBarcodePrinterInfo selectedPrinter;
        [ObservableProperty]
        ObservableCollection<object> selectedRecords;
        [ObservableProperty]
        int numberOfLabels;
        /// <summary>
        /// Passed as the final argument of every CreateLabel call; it starts at 1, and printing
        /// refuses a value of 0.
        /// </summary>
        [ObservableProperty]
        int maxQuantityForIndividualLabels = 1;
        public WahooORM.WahooTable<Inventor> InventoryTable { get; } = new WahooORM.WahooTable<Inventor>();

        private readonly ILogger<PrintBarcodeLabelsViewModel> _logger;

        /// <summary>
        /// Chains to the parameterless constructor; when that one is used directly _logger stays
        /// null, which is why every log call goes through ?..
        /// </summary>
        public PrintBarcodeLabelsViewModel(ILogger<PrintBarcodeLabelsViewModel> logger) : this() { _logger = logger; }

        public PrintBarcodeLabelsViewModel() { }

        [RelayCommand]
        void Close()
        {
            WpfWindow.Close();
        }

        /// <summary>
        /// Print Barcode Labels
        /// </summary>
        [RelayCommand]
        void PrintBarcodeLabel()
        {
            ShowBusy("Printing Barcode Labels");
            (WpfWindow as PrintBarcodeLabelsWindow)?.HistoryDataGrid.ClearFilters();
            var printerInfo = SelectedPrinter?.ConnectionString?.Split(":");
            System.Net.IPAddress? ip = null;
            int port;
            
            // At least three parts are required; anything shorter is treated as no valid printer.
            if (printerInfo != null && printerInfo.Length > 2 && printerInfo[1] != null)
            {
                ip = IPAddress.Parse(printerInfo[1]);
                port = Int32.Parse(printerInfo[2]);
            }
            else
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, " Please select a valid printer.", "Invalid printer.", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            // Checks run in the order printer, selection, quantity, and each one hides the busy
            // indicator before showing its message so the indicator does not stay up behind it.
            if (SelectedRecords == null || SelectedRecords.Count == 0)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, " No inventory items Selected. Please select at least 1 inventory item to print.", "No Inventory Selected", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            if (MaxQuantityForIndividualLabels == 0)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, " The number of labels to print per inventory is 0. "+ Environment.NewLine + " Please enter at least 1 label per inventory.", "Invalid Number of Labels", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            // Records that are not Inventor are skipped without notice; each Inventor gets its own
            // label job.
            foreach (var item in SelectedRecords)
            {
                if (item is Inventor)
                {

                    try
                    {
                        Inventor? row = item as Inventor;
                        var location = "";

                        if (row != null)
                        {
                            // Maps the known type codes to display text; any other code prints as
                            // it is, and a null type prints as empty.
                            string type = row.Type switch
                            {
                                "P" => "Part",
                                "S" => "State",
                                "R" => "Road Mat",
                                "F" => "Fuel",
                                "Oth" => "Other",
                                "I" => "Inactive",
                                _ => row.Type ?? string.Empty,
                            };
                            // The comparison is exact and case-sensitive, so only "Large" selects
                            // 4; any other value, or no printer, selects 3.
                            int labelSize = string.Equals(SelectedPrinter?.LabelSize, "Large") ? 4 : 3;
                            // location receives the label text built by CreateLabel and is what
                            // gets written to the printer; the bin field becomes e.g. "A3 / Yard"
                            // when MainLocation is set, otherwise just the bin.
                            location = BarcodeLabelHelpers.CreateLabel(labelSize, row.Code, row.Description ?? string.Empty, !string.IsNullOrEmpty(row.MainLocation) ? row.Bin + " / " + row.MainLocation : row.Bin ?? string.Empty, DateTime.Today.ToShortDateString(), row.ManufactureNbr ?? string.Empty, row.Units ?? string.Empty, row.Category ?? string.Empty, type, MaxQuantityForIndividualLabels);
                        }
                        // A new connection is opened, written and closed for every record.
                        CogZebraController controller = new CogZebraController();
                        controller.Open(ip, port);
                        controller.Write(location, 0);
                        controller.Close();
                    }
                    catch (System.IO.IOException ex)
                    {
                        // The first failing record ends the loop, so records before it have
                        // already been written and later ones are not attempted.
                        HideBusy(true);
                        _logger?.LogError(ex, "There was an error printing to the selected printer.");
                        WpfMessageBox.Show(WpfWindow, "There was an error printing to the selected printer.", "General IO error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxOptions.None, 0,ex);
                        return;
                    }
                    catch (Exception ex)
                    {
                        HideBusy(true);
                        _logger?.LogError(ex, "There was an error printing to the selected printer.");
                        WpfMessageBox.Show(WpfWindow, "There was an error printing to the selected printer.", "General error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxOptions.None, 0, ex);
                        return;
                    }
                }
            }
            HideBusy();
        }

        /// <summary>
        /// Handles loading data on window loaded
        /// </summary>
        public override async Task OnLoadedAsync(object passsed)
        {

            try
            {
                ShowBusy("Loading Inventory");
                await base.OnLoadedAsync(passsed);
                RefreshUserSecurityRights(MenuId.InventoryLookup);
                WahooTableConfiguration(InventoryTable);

                // Change notifications are switched off during the bulk read and switched back on
                // once it completes.
                InventoryTable.Rows.SuppressChangeNotifications = true;
                await InventoryTable.PrepareWahooQueryAndReadResults($"select Code,Category,Name,Type,Description,Units,MainLocation,Bin,ManufactureNbr,ActiveStatus from Inventor ORDER BY Code", 0);
                InventoryTable.Rows.SuppressChangeNotifications = false;

                // print barcode printer lookups
                BarcodePrinterList = LookupListRepository.LoadBarcodePrinterInfo();
                // Preselects the first printer so a print can run without the user choosing one; a
                // null or empty list leaves SelectedPrinter unset.
                if(BarcodePrinterList != null && BarcodePrinterList.Count > 0) { SelectedPrinter = BarcodePrinterList.FirstOrDefault(); }
                HideBusy();
            }
            catch (Exception ex)
            {
                // Any failure in base loading, rights, the query or the printer lookup lands here,
                // and the steps after the failing one are skipped.
                HideBusy(true);

                _logger?.LogError(ex, "Unable to load Print Barcode Labels.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Printe Barcode Labels.", "Load Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxOptions.None, 0, ex);
            }
        }


    }
}
