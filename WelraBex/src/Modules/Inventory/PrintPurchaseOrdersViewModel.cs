/*
 * Lists purchase orders in a date range and builds PDFs from the ones the user selects. On load,
 * the tables are configured and ReloadData runs. ReloadData queries headers, category-1 addresses
 * and vendors, then links each header to its ship-to, bill-to and vendor record and gives it an
 * empty line table. The PDF command loads each selected header's lines and groups headers into
 * batches of up to 750. It builds one PDF per batch and opens it in a viewer when the build
 * succeeds. The _isClosed flag lets that loop stop between headers once the window has closed.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging;
using WahooORM;
using WelraBex.Common;

namespace WelraBex.Modules.Inventory;

public partial class PrintPurchaseOrdersViewModel : GaltezaBaseViewModel
{
	/// <summary>
	/// Null when the parameterless constructor is used; every use goes through ?. so logging is
	/// then skipped.
	/// </summary>
	private readonly ILogger<PrintPurchaseOrdersViewModel>? _logger;

	public PrintPurchaseOrdersViewModel(ILogger<PrintPurchaseOrdersViewModel> logger) : this()
	{
		_logger = logger;
	}

	public WahooTable<POHeader> PoHeaderTable { get; } = [];
	private readonly WahooTable<VendFile> _vendTable = [];
	private readonly WahooTable<Address> _addressTable = [];

	public PrintPurchaseOrdersViewModel()
	{
	}
	
	/// <summary>
	/// Set only by OnClosingAsync after the base close succeeds; checked once per selected record
	/// in the PDF loop.
	/// </summary>
	private bool _isClosed;

	[ObservableProperty]
	private DateTime? _endDate;

	[ObservableProperty]
	private DateTime? _beginDate;

	[ObservableProperty]
	private ObservableCollection<object>? _selectedRecords;

	[RelayCommand]
	private void Close()
	{
		WpfWindow.Close();
	}

	/// <summary>
	/// The parameter must equal "True" exactly (ordinal, case-sensitive) to print the inventory
	/// barcode, so "true" prints none.
	/// </summary>
	[RelayCommand]
	private async Task CreatePurchaseOrderPdfAsync(string printInvBarcode)
	{
		try
		{
			ShowBusy("Generating Purchase Orders");

			if (WpfWindow is PrintPurchaseOrdersWindow printWindow)
				printWindow.HistoryDataGrid.ClearFilters();
			
			if (SelectedRecords is null || SelectedRecords.Count == 0)
			{
				HideBusy();
				WpfMessageBox.Show(WpfWindow, " No purchase orders selected. Please select at least 1 purchase order to generate a pdf.", "No Purchase Orders Selected", MessageBoxButton.OK, MessageBoxImage.Stop);
				return;
			}

			if (SelectedRecords.Count > 30)
			{
				if (WpfMessageBox.Show(WpfWindow, $" You have selected {SelectedRecords.Count} Purchase Orders to print. {Environment.NewLine} Are you sure you would like to proceed?", "Confirmation To Print", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
				{
					HideBusy();
					return;
				}
			}

			int selectedCount = SelectedRecords.Count;
			int count = 0;

			bool printInventoryBarcode;
			if (printInvBarcode.Equals("True"))
				printInventoryBarcode = true;
			else
				printInventoryBarcode = false;
			PurchaseOrderPdfDocumentBuilder documentBuilder = new(WahooConnection, printInventoryBarcode);

			// Capacity matches the batch size of 750, so the list never has to grow.
			List<POHeader> headerGroup = new(750);
			for (int i = 0; i < selectedCount; i++)
			{
				// On close, the pending batch's loaded lines are cleared and disposed and no PDF
				// is built for it. PDFs from earlier batches have already been shown.
				if (_isClosed)
				{
					foreach (POHeader headerItem in headerGroup)
					{
						headerItem.POLine?.Rows.Clear();
						headerItem.POLine?.Dispose();
					}

					headerGroup.Clear();
					return;
				}

				object item = SelectedRecords[i];

				// Records that are not POHeader are skipped without counting, so the progress
				// count can end below selectedCount.
				if (item is POHeader poHeader)
				{
					count++;
					ShowBusy($"Generating Purchase Orders - Count {count} of {selectedCount}");
					if (poHeader.POLine != null)
					{
						poHeader.POLine.Rows.SuppressChangeNotifications = true;
						await poHeader.POLine.PrepareWahooQueryAndReadResults($"select * from POLines where POHeaderId='{poHeader.POHeaderId}' order by PoLineNumber", 0);
					}
					headerGroup.Add(poHeader);
					HideBusy();
					// Every 750th header flushes a batch. For example, 1600 headers give PDFs for
					// 1–750 and 751–1500, and the last 100 go through the block after the loop.
					if (count % 750 == 0)
					{
						ShowBusy("Building Purchase Orders PDF");
						string filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Temp", @"WelraBex\", $"{Path.GetFileNameWithoutExtension(Path.GetRandomFileName())}.pdf");
						if (await documentBuilder.BuildPurchaseOrderPdf(filename, headerGroup))
						{
							// Index 749 is the last header, because this branch only runs when the
							// list holds exactly 750.
							StartCogPdfViewer cogPdf = new(filename, null, $"Purchase Order {headerGroup[0].PONumber} - {headerGroup[749].PONumber}.pdf");
							cogPdf.DisplayPdf();
						}

						// Line rows are dropped after each batch, so only one batch's lines are
						// held at once. A later run reloads them by query.
						foreach (POHeader headerItem in headerGroup)
						{
							headerItem.POLine?.Rows.Clear();
						}
						headerGroup.Clear();
						HideBusy();
						filename = null;
					}

					poHeader = null;
				}
				item = null;
			}

			// Builds the final partial batch; ^1 is its last header whatever its size.
			if (headerGroup.Count > 0)
			{
				ShowBusy("Building Purchase Orders PDF");
				string filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Temp", @"WelraBex\", $"{Path.GetFileNameWithoutExtension(Path.GetRandomFileName())}.pdf");
				if (await documentBuilder.BuildPurchaseOrderPdf(filename, headerGroup))
				{
					StartCogPdfViewer cogPdf = new(filename, null, $"PurchaseOrder {headerGroup[0].PONumber} - {headerGroup[^1].PONumber}.pdf");
					cogPdf.DisplayPdf();
				}

				foreach (POHeader headerItem in headerGroup)
				{
					headerItem.POLine?.Rows.Clear();
				}
				headerGroup.Clear();
				HideBusy();
				filename = null;
			}

			HideBusy(true);
		}
		catch (Exception ex)
		{
			HideBusy(true);
			_logger?.LogError(ex, "There was an issue with loading Purchase Orders.");
			WpfMessageBox.Show(WpfWindow, "There was an issue with loading Purchase Orders.", "General error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
		}
	}

	[RelayCommand]
	public async Task ReloadData()
	{
		try
		{
			ShowBusy("Loading Purchase Orders");
			// Missing dates default to a begin date two years before the fiscal year start (or
			// now) and an end date of today.
			if (BeginDate is null || BeginDate < DateTime.MinValue)
				BeginDate = (StaticData.SysFiscalYearStartDate ?? DateTime.Now).AddYears(-2);

			if (EndDate is null || EndDate > DateTime.MaxValue)
				EndDate = DateTime.Today;

			// A reversed range resets both dates to the defaults rather than swapping them.
			if (EndDate < BeginDate)
			{
				BeginDate = (StaticData.SysFiscalYearStartDate ?? DateTime.Now).AddYears(-2);
				EndDate = DateTime.Today;
			}

			PoHeaderTable.Rows.SuppressChangeNotifications = true;
			// The :s format writes the dates as sortable yyyy-MM-ddTHH:mm:ss text.
			await PoHeaderTable.PrepareWahooQueryAndReadResults($"select * from POHeader where PODate Between '{BeginDate:s}' and '{EndDate:s}' order by PONumber Desc");
			await _addressTable.PrepareWahooQueryAndReadResults("Select * from Address where Category=1");
			await _vendTable.PrepareWahooQueryAndReadResults("Select * from VendFile");

			// Runs in parallel, and each lambda writes only to its own header. Lookups are linear
			// scans, and an unmatched id or code leaves the link null. The new POLine table stays
			// empty until the PDF command fills it.
			PoHeaderTable.Rows.AsParallel()
				.ForAll(poHeader =>
				{
					//- Get Ship To Record
					poHeader.ShipTo = _addressTable.Rows.FirstOrDefault(fd => fd.AddressId == poHeader.ShipToAddressId);
					poHeader.BillTo = _addressTable.Rows.FirstOrDefault(fd => fd.AddressId == poHeader.BillToAddressId);
					poHeader.VendorRecord = _vendTable.Rows.FirstOrDefault(fd => string.Equals(fd.VndCode, poHeader.VendorCode, StringComparison.CurrentCulture));

					poHeader.POLine = new();
					WahooTableConfiguration(poHeader.POLine);
				});

			PoHeaderTable.Rows.SuppressChangeNotifications = false;
			HideBusy();
		}
		catch (Exception ex)
		{
			HideBusy(true);
			_logger?.LogError(ex, "There was an issue with loading Purchase Orders.");
			WpfMessageBox.Show(WpfWindow, "There was an issue with loading Purchase Orders.", "General error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
		}
	}

	public override async Task<bool> OnClosingAsync()
	{
		bool closed = await base.OnClosingAsync();
		if (closed) _isClosed = true;
		return closed;
	}

	/// <summary>
	/// The tables must be configured before ReloadData runs queries on them.
	/// </summary>
	public override async Task OnLoadedAsync(object passsed)
	{
		try
		{
			ShowBusy("Loading Purchase Orders");
			await base.OnLoadedAsync(passsed);

			RefreshUserSecurityRights(MenuId.PrintPurchaseOrders);

			WahooTableConfiguration(PoHeaderTable);
			WahooTableConfiguration(_vendTable);
			WahooTableConfiguration(_addressTable);

			await ReloadData();

			HideBusy();
		}
		catch (Exception ex)
		{
			HideBusy(true);
			_logger?.LogError(ex, "Unable to load Print Purchase Orders.");
			WpfMessageBox.Show(WpfWindow, "Unable to load Print Purchase Orders.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
		}
	}
}
