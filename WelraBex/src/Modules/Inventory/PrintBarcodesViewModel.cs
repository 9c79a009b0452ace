/*
 * Drives a dialog that prints barcode labels for one inventory item. OnLoadedAsync must run first:
 * it configures the inventory table, keeps the tuple it is passed, loads the printer list, and
 * preselects the first printer and a label count. PrintBarcodeLabelAsync then reads the item whose
 * code is the tuple's first item and builds a ZPL label from the item's fields, the tuple's date
 * and the chosen printer's label size. It sends the label over the connection parsed from that
 * printer's connection string, then closes the window. Errors in either step are logged and shown
 * in a message box.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CogUiFramework.CogUiBase.CogWindow;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using WelraBex.Modules.Tools;
using WahooORM;
using Galteza.Data.Tables;
using WelraBex.Scanner;

namespace WelraBex.Modules.Inventory
{
	public partial class PrintBarcodesViewModel : GaltezaBaseViewModel
	{
		private readonly WahooTable<Inventor> _inventoryTable = new WahooTable<Inventor>();
		/// <summary>
		/// Item1 is the inventory code queried, Item2 the preferred label count and Item3 the date
		/// printed on the label; it stays null if OnLoadedAsync received any other object.
		/// </summary>
		private Tuple<string, int, DateTime, long> _printParams;

		#region observableProperties
		[ObservableProperty] private SynchronizedObservableCollection<CogBarcodePrinterInfo> _barcodePrinterList = new SynchronizedObservableCollection<CogBarcodePrinterInfo>();
		[ObservableProperty] private CogBarcodePrinterInfo _selectedPrinter;
		[ObservableProperty] private int _numberOfLabels;
		#endregion

		private readonly ILogger<PrintBarcodesViewModel> _logger;

		public PrintBarcodesViewModel()
		{
		}
		public PrintBarcodesViewModel(ILogger<PrintBarcodesViewModel> logger) : this()
		{
			_logger = logger;
		}

		#region commands
		[RelayCommand]
		private async Task PrintBarcodeLabelAsync()
		{
			try
			{
				await _inventoryTable
					.PrepareWahooQueryAndReadResults($"select * from inventor where Code='{_printParams?.Item1?.Replace("'", "''")}'");

				// With no matching row nothing is printed and the window stays open.
				if (_inventoryTable.Rows.FirstOrDefault() is { } inventory)
				{
					// Unknown type codes pass through unchanged, and a null type becomes an empty
					// string.
					var unitType = inventory.Type switch
					{
						"P" => "Part",
						"S" => "State",
						"R" => "Road Mat",
						"F" => "Fuel",
						"Oth" => "Other",
						"I" => "Inactive",
						_ => inventory.Type ?? string.Empty
					};

					//parse printer connection string and create connection
					var addressAndPort = SelectedPrinter?.ConnectionString?.Split(':');
					var ipAddress = IPAddress.None;
					var port = 0;
					if (addressAndPort?[1] is not null 
					    && addressAndPort?[2] is not null)
					{
						ipAddress = IPAddress.Parse(addressAndPort[1]);
						port = int.Parse(addressAndPort[2]);
					}

					// Only the exact, case-sensitive text "Large" selects the large label;
					// anything else, including null, gives the small one.
					var labelSize = string.Equals(SelectedPrinter?.LabelSize, "Large")
						? ZebraLabelSize.Large
						: ZebraLabelSize.Small;

					var code = inventory.Code;
					var description = inventory.Description;

					// Bin "A3" with main location "WH1" gives "A3 / WH1", while an empty main
					// location leaves just "A3".
					var binLocation = string.IsNullOrEmpty(inventory.MainLocation)
						? inventory.Bin
						: $"{inventory.Bin} / {inventory.MainLocation}";

					var date = _printParams?.Item3.ToShortDateString();
					var supplierId = inventory.ManufactureNbr;
					var units = inventory.Units;
					var category = inventory.Category;
					var numberOfLabels = NumberOfLabels;

					var zplLabel = BarcodeLabelHelpers.CreateLabel((int)labelSize, 
						code, description, 
						binLocation, 
						date, 
						supplierId,
						units,
						category,
						unitType,
						numberOfLabels);

					var printController = new CogZebraController();
					printController.Open(ipAddress, port);
					printController.Write(zplLabel);
					printController.Close();

					// Reached only after the label was written and the connection closed, so a
					// failed print leaves the dialog open for another try.
					WpfWindow.Close();
				}
			}
			catch (IOException e)
			{
				_logger?.LogError(e, "There was an error printing to the selected printer.");
				CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an error printing to the selected printer. Please try again.", "General IO Error", ex: e);
			}
			catch (Exception e)
			{
				_logger?.LogError(e, "There was an error printing to the selected printer.");
				CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an error printing to the selected printer. Please try again.", "General Error", ex: e);
			}
		}

		[RelayCommand]
		private void Close()=> WpfWindow.Close();
		#endregion

        public override async Task OnLoadedAsync(object passed)
        {
			try
			{
				//base call to finish window setup
				await base.OnLoadedAsync(passed);

				WahooTableConfiguration(_inventoryTable);

				if(passed is Tuple<string, int, DateTime, long> printParams)
				{
					_printParams = printParams;
				}

				BarcodePrinterList = LookupListRepository.LoadBarcodePrinterInfo();
				if (BarcodePrinterList.Count != 0)
				{
					SelectedPrinter = BarcodePrinterList.FirstOrDefault();
					// The label count is set only when at least one printer exists; a missing
					// tuple or a non-positive Item2 falls back to one label.
					NumberOfLabels = _printParams is { Item2: > 0 } ? _printParams.Item2 : 1;
				}
			}
			catch (Exception e)
            {
                HideBusy();
                _logger?.LogError(e, "Unable to load Print Barcodes.");
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to load Print Barcodes.", "Load Error", ex: e);
            }
        }
	}
}
