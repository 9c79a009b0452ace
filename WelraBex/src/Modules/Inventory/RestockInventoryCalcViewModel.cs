/*
 * Finds active inventory items whose stock plus open orders has fallen below their minimum for the
 * purchase order month, proposes a vendor, quantity and price for each, and turns the rows a user
 * selects into purchase orders. OnLoadedAsync runs first: it configures the tables, loads active
 * vendors and category-1 addresses, and restores the saved bill-to and ship-to choices.
 * FindReorderItemsAsync fills ReorderItemsList from one SQL query and uses
 * GetPreferredReorderSource to choose among four vendor slots. RestockInventoryCalcAsync groups
 * the selected rows by vendor and writes one header with its lines per group, all inside a single
 * transaction, then can print the orders as a PDF. ReorderItem recalculates its error state and
 * keeps Amount and PriceEach consistent as its properties change.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Converters;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using MimeKit;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WahooORM;

namespace WelraBex.Modules.Inventory
{
    public partial class RestockInventoryCalcViewModel : GaltezaBaseViewModel
    {
        private readonly ILogger<RestockInventoryCalcViewModel> _logger;

		/// <summary>
		/// Chains to the parameterless constructor. When the parameterless one is used alone,
		/// _logger stays null, which is why every log call here uses the null-conditional operator.
		/// </summary>
		public RestockInventoryCalcViewModel(ILogger<RestockInventoryCalcViewModel> logger) : this()
		{
			_logger = logger;
		}

		public RestockInventoryCalcViewModel()
		{
		}

		#region ObservableProperties

		/// <summary>
		/// PoDate supplies the month that chooses between normal and alternate minimums in the
		/// query, and it becomes each generated header's PODate. Both commands refuse to run while
		/// it is null.
		/// </summary>
		[ObservableProperty]
		private DateTime? _poDate;

		/// <summary>
		/// BillToAddressId and ShipToAddressId are copied onto every generated header. Null or zero
		/// blocks PO generation. Nonzero values are written to the settings file after a commit and
		/// restored on load.
		/// </summary>
		[ObservableProperty]
		private int? _billToAddressId;

		[ObservableProperty]
		private int? _shipToAddressId;

		[ObservableProperty]
		private int _tabIndex;

		[ObservableProperty]
		private ReorderItem _selectedReorderItem;

		/// <summary>
		/// Holds the grid's chosen rows as plain objects. RestockInventoryCalcAsync casts them to
		/// ReorderItem, and it returns without any message while this is null.
		/// </summary>
		[ObservableProperty]
		private ObservableCollection<object> _selectedReorderItems;

		#endregion ObservableProperties

		#region WahooObjects

		public WahooTable<Address> AddressTable { get; } = new();

		public WahooTable<LookupVendFile> VendorsLookupTable { get; } = new();

		/// <summary>
		/// Only active vendors (VndStatus 'A') are loaded here, so a vendor code that is missing or
		/// inactive is never chosen as a reorder source and gets no blanket PO or contact.
		/// </summary>
		private readonly WahooTable<VendFile> _vendorsTable = new();
		private readonly WahooTable<InventorForList> _inventorTable = new();
		/// <summary>
		/// _pOHeaderTable and _pOLinesTable collect the new rows for every generated order. They
		/// are saved with the transaction id opened by RestockInventoryCalcAsync.
		/// </summary>
		private readonly WahooTable<POHeader> _pOHeaderTable = new();
		private readonly WahooTable<POLines> _pOLinesTable = new();
		private readonly WahooTable<GLSOE> _glSOETable = new();

		public SynchronizedObservableCollection<ReorderItem> ReorderItemsList { get; set; } = new();

		#endregion WahooObjects

		#region ProgramVariables

		public List<JournalLock> lockedjournallist = new();

		#endregion ProgramVariables

		#region ParameterProperties
		#endregion ParameterProperties

		#region RelayCommands

		/// <summary>
		/// Rebuilds ReorderItemsList from scratch. The previous rows are cleared before the date is
		/// checked, so a missing date leaves the list empty.
		/// </summary>
		[RelayCommand]
		public async Task FindReorderItemsAsync()
		{
			ShowBusy("Finding Reorder Items");

			ResetReorderItemsData();

			if (PoDate == null)
			{
				HideBusy();
				WpfMessageBox.Show(WpfWindow,
								   "No purchase order date specified." + Environment.NewLine + "Please enter a purchase order date.",
								   "Restock Inventory Calc Error",
								   MessageBoxButton.OK,
								   MessageBoxImage.Hand);

				return;
			}

			try
			{
				// The date is written into the SQL as an invariant yyyyMMdd literal, so MONTH()
				// reads it the same way whatever the client culture is. For example, a mid-March
				// date yields 3.
				string poDateText = PoDate.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);

				_inventorTable.Rows.SuppressChangeNotifications = true;
				// The query repeats one rule. When the PO month lies between AltMinQtyStartMo and
				// AltMinQtyEndMo, the effective minimum is AltMinQty and the effective maximum is
				// ReorderQty if that is nonzero. Otherwise MinQty and MaxQty apply. Missing month
				// bounds become 0, and MONTH() is always 1 to 12, so an item with no alternate
				// window always uses MinQty and MaxQty. Only active items qualify: both effective
				// values must be nonzero and TotalQty plus TotalOnOrder must be below the
				// effective minimum. A null in either total makes that test unknown, which
				// excludes the item.
				await _inventorTable.PrepareWahooQueryAndReadResults(
					@"SELECT InventorId, Code, ManufactureNbr, [Type], MaxQty, ReorderQty, MinQty, AltMinQty, AltMinQtyStartMo, AltMinQtyEndMo, OrigStartDate, OrigQty, OrigValue, [Description], Units,
							Price, Bin, FixedSellPrice, VendorCode1, VendorCode2, VendorCode3, VendorCode4, VendorPartNbr1, VendorPartNbr2, VendorPartNbr3, VendorPartNbr4, VendorLastPrice1, VendorLastPrice2,
							VendorLastPrice3, VendorLastPrice4, VendorMinOrderQty1, VendorMinOrderQty2, VendorMinOrderQty3, VendorMinOrderQty4, Code1Preference, Code2Preference, Code3Preference,
							Code4Preference, CAST(GETDATE() AS DATE) AS EndDate, CASE WHEN MONTH('" + poDateText + @"') between COALESCE(AltMinQtyStartMo, 0) AND COALESCE(AltMinQtyEndMo, 0)
								THEN COALESCE(AltMinQty, 0) ELSE COALESCE(MinQty, 0) END AS CalcMinQty, CASE WHEN MONTH('" + poDateText + @"') between COALESCE(AltMinQtyStartMo, 0) AND COALESCE(AltMinQtyEndMo, 0)
								AND COALESCE(ReorderQty, 0) <> 0 THEN COALESCE(ReorderQty, 0) ELSE COALESCE(MaxQty, 0) END AS CalcEffMax, ISS.InvInventorId, ISS.InvCode, ISS.TotalQty,  ISS.TotalAmount,
								ISS.TotalStateAmount, ISS.TotalPendingQtyBC, ISS.TotalPendingQtyTC, ISS.TotalOnOrder FROM Inventor
								LEFT JOIN [dbo].InventorySupplyStatus AS ISS ON Inventor.Code = ISS.InvCode
									WHERE ActiveStatus = 'A' AND CASE WHEN MONTH('" + poDateText + @"') BETWEEN COALESCE(AltMinQtyStartMo, 0) AND COALESCE(AltMinQtyEndMo, 0)
									THEN COALESCE(AltMinQty, 0) ELSE COALESCE(MinQty, 0) END <> 0 AND CASE WHEN MONTH('" + poDateText + @"') BETWEEN COALESCE(AltMinQtyStartMo, 0) AND COALESCE(AltMinQtyEndMo, 0)
									AND COALESCE(ReorderQty, 0) <> 0 THEN COALESCE(ReorderQty, 0) ELSE COALESCE(MaxQty, 0) END <> 0 AND (ISS.TotalQty + ISS.TotalOnOrder) < CASE WHEN MONTH('" + poDateText + @"') BETWEEN COALESCE(AltMinQtyStartMo, 0)
									AND COALESCE(AltMinQtyEndMo, 0) THEN COALESCE(AltMinQty, 0) ELSE COALESCE(MinQty, 0) END ORDER BY Code"
				, timeoutseconds: 0);
				_inventorTable.Rows.SuppressChangeNotifications = false;

				// Change notifications stay off while rows are added in bulk. The finally block
				// turns them back on even when the loop throws or returns early.
				if (ReorderItemsList != null) { ReorderItemsList.SuppressChangeNotifications = true; }

				foreach (InventorForList inventor in _inventorTable.Rows)
				{
					// Each returned inventory row becomes one ReorderItem. Null text columns
					// become empty strings, so the grid shows empty text rather than null.
					ReorderItem newReorderItem = new(inventor.Code ?? "")
					{
						VndCode = inventor.VendorCode1 ?? "",
						Description = inventor.Description ?? "",
						Bin = inventor.Bin ?? "",
					};

					// These five locals start null and are passed by reference. They end holding
					// the winning slot's code, part number, price, minimum order quantity and
					// preference, or stay null when no slot names an active vendor.
					string? lowVendorCode = null;
					string? lowVendorPartNbr = null;
					decimal? lowVendorLastPrice = null;
					decimal? lowVendorMinOrderQty = null;
					int? lowVendorPref = null;

					// The four vendor slots are checked in order, and each call may replace the
					// current choice. The first vendor that passes the checks is always taken. A
					// later one replaces it only by the preference and price rule in
					// GetPreferredReorderSource.
					GetPreferredReorderSource(inventor.VendorCode1 ?? "", inventor.VendorPartNbr1, inventor.VendorLastPrice1, inventor.VendorMinOrderQty1, inventor.Code1Preference,
											 ref lowVendorCode, ref lowVendorPartNbr, ref lowVendorLastPrice, ref lowVendorMinOrderQty, ref lowVendorPref);
					GetPreferredReorderSource(inventor.VendorCode2 ?? "", inventor.VendorPartNbr2, inventor.VendorLastPrice2, inventor.VendorMinOrderQty2, inventor.Code2Preference,
											 ref lowVendorCode, ref lowVendorPartNbr, ref lowVendorLastPrice, ref lowVendorMinOrderQty, ref lowVendorPref);
					GetPreferredReorderSource(inventor.VendorCode3 ?? "", inventor.VendorPartNbr3, inventor.VendorLastPrice3, inventor.VendorMinOrderQty3, inventor.Code3Preference,
											 ref lowVendorCode, ref lowVendorPartNbr, ref lowVendorLastPrice, ref lowVendorMinOrderQty, ref lowVendorPref);
					GetPreferredReorderSource(inventor.VendorCode4 ?? "", inventor.VendorPartNbr4, inventor.VendorLastPrice4, inventor.VendorMinOrderQty4, inventor.Code4Preference,
											 ref lowVendorCode, ref lowVendorPartNbr, ref lowVendorLastPrice, ref lowVendorMinOrderQty, ref lowVendorPref);

					// With a chosen vendor, the price is that vendor's last price. Without one,
					// the item's FixedSellPrice is shown, but the empty ReorderSource still flags
					// the row as an error below.
					if (!String.IsNullOrEmpty(lowVendorCode))
					{
						newReorderItem.ReorderSource = lowVendorCode ?? "";
						newReorderItem.PartNbr = lowVendorPartNbr ?? "";
						newReorderItem.PriceEach = lowVendorLastPrice ?? 0m;
						newReorderItem.VndMinOrderQty = lowVendorMinOrderQty ?? 0m;
						// This lookup uses the same table and case-insensitive comparison as
						// GetPreferredReorderSource, so the chosen vendor's record is found here.
						VendFile? vendorRecord = _vendorsTable.Rows.FirstOrDefault(vnd => vnd.VndCode.Equals(lowVendorCode ?? "", StringComparison.OrdinalIgnoreCase));
						newReorderItem.BlanketPO = vendorRecord?.VndBlanketPO ?? "";
						newReorderItem.VndContact = vendorRecord?.VndContact ?? "";
					}
					else
					{
						newReorderItem.ReorderSource = "";
						newReorderItem.PartNbr = "";
						newReorderItem.PriceEach = inventor.FixedSellPrice ?? 0m;
						newReorderItem.VndMinOrderQty = 0m;
						newReorderItem.BlanketPO = "";
						newReorderItem.VndContact = "";
					}

					// The vendor part number, when present, replaces the item's own manufacturer
					// number, and that value is later copied to the PO line.
					if (!String.IsNullOrEmpty(newReorderItem.PartNbr))
					{
						newReorderItem.ManufactureNbr = newReorderItem.PartNbr;
					}
					else
					{
						newReorderItem.ManufactureNbr = inventor.ManufactureNbr;
					}

					// The quantity needed is the effective maximum minus stock plus open orders. A
					// null in any operand makes it null, and the row then ends with a quantity of
					// zero.
					decimal? totalOrQty = (inventor.TotalQty + inventor.TotalOnOrder);

					decimal? newQtyToOrder = inventor.CalcEffMax - totalOrQty;

					decimal? newMinOrderQty = newReorderItem.VndMinOrderQty;

					// A positive vendor minimum order quantity rounds the need up to a whole
					// multiple of it. A need of 35 with a minimum of 12 gives 35 / 12 = 2.916...,
					// which truncates to 2; the remainder is nonzero, so it becomes 3, and 3 × 12
					// = 36 is ordered. An exact multiple such as 24 stays 24.
					if (newMinOrderQty > 0m)
					{
						decimal? newFraction = (newQtyToOrder ?? 0m) / newMinOrderQty;

						decimal? newMinOrderConversion = Decimal.Truncate((decimal)newFraction);
						decimal? newQtyConversion = (newFraction - Decimal.Truncate((decimal)newFraction));
						if (newQtyConversion != 0) { newMinOrderConversion = (newMinOrderConversion + 1); }
						newQtyToOrder = (newMinOrderConversion * newMinOrderQty);
					}

					// Negative or null results are stored as zero, which marks a row that has a
					// vendor as an error below.
					if (newQtyToOrder >= 0m)
					{
						newReorderItem.QtyToOrder = newQtyToOrder;
					}
					else
					{
						newReorderItem.QtyToOrder = 0m;
					}

					// The ReorderItem change hooks have already run as each property above was
					// set. The checks below restate their rule, so the final error state does not
					// depend on the order in which the hooks fired.
					newReorderItem.Amount = (newReorderItem.PriceEach ?? 0m) * (newReorderItem.QtyToOrder ?? 0m);

					if (string.IsNullOrEmpty(newReorderItem.ReorderSource))
					{
						newReorderItem.HasErrors = true;
						newReorderItem.ErrorMessage = "No reorder source is specified for this reorder item.";
					}
					else
					{
						if (newReorderItem.QtyToOrder == null || newReorderItem.QtyToOrder == 0m)
						{
							newReorderItem.HasErrors = true;
							newReorderItem.ErrorMessage = "No qty to order is specified for this reorder item.";
						}
						else
						{
							newReorderItem.HasErrors = false;
							newReorderItem.ErrorMessage = "";
						}
					}

					ReorderItemsList?.Add(newReorderItem);
				}

				// An empty result is reported as an error and returns inside the try, so the
				// finally block still restores notifications and hides the busy indicator.
				if (ReorderItemsList?.Count == 0)
				{
					WpfMessageBox.Show(WpfWindow,
									   $"No Reorder items found for generating {PoDate:MM/dd/yyyy} purchase orders." + Environment.NewLine + "Please try again.",
									   "Restock Inventory Calc Error",
									   MessageBoxButton.OK,
									   MessageBoxImage.Hand);

					return;
				}

				// Clears grid filters left from an earlier search, so they do not hide the new
				// rows.
				ClearAllFilters();
			}
			catch (Exception exc)
			{
				// A failure part-way through discards any rows already added, so a half-built list
				// is not shown.
				ResetReorderItemsData();

				_logger?.LogError(exc, "An error occurred when finding reorder items.");

				WpfMessageBox.Show(WpfWindow,
								   "An error occurred when finding reorder items." + Environment.NewLine + "Please try again.",
								   "Restock Inventory Calc Error",
								   MessageBoxButton.OK,
								   MessageBoxImage.Error,
								   MessageBoxResult.None,
								   MessageBoxOptions.None,
								   0,
								   exc);
			}
			finally
			{
				if (ReorderItemsList != null) { ReorderItemsList.SuppressChangeNotifications = false; }
				HideBusy(true);
			}

			return;
		}

		/// <summary>
		/// Validation runs in this order before any write: date, bill-to address, ship-to address,
		/// the INV control record, whether the next number is free, the selection, and the user's
		/// confirmation. Each failure returns with nothing written.
		/// </summary>
		[RelayCommand]

		public async Task RestockInventoryCalcAsync(ReorderItem? x)
		{
			if (PoDate == null)
			{
				HideBusy();
				WpfMessageBox.Show(WpfWindow,
								   "No purchase order date specified." + Environment.NewLine + "Please enter a purchase order date.",
								   "Restock Inventory Calc Error",
								   MessageBoxButton.OK,
								   MessageBoxImage.Hand);

				return;
			}

			if (BillToAddressId == null || BillToAddressId == 0)
			{
				HideBusy();
				WpfMessageBox.Show(WpfWindow,
								   "No bill to address selected." + Environment.NewLine + "Please select a bill to address.",
								   "Restock Inventory Calc Error",
								   MessageBoxButton.OK,
								   MessageBoxImage.Hand);

				return;
			}

			if (ShipToAddressId == null || ShipToAddressId == 0)
			{
				HideBusy();
				WpfMessageBox.Show(WpfWindow,
								   "No ship to address selected." + Environment.NewLine + "Please select a ship to address.",
								   "Restock Inventory Calc Error",
								   MessageBoxButton.OK,
								   MessageBoxImage.Hand);

				return;
			}

			// Purchase Order Numbering

			int? invPONbr = await WahooConnection.ExecuteScalerAsync<int?>("SELECT SOEControlNbr FROM GLSOE WHERE SOE = 'INV'", 0, false);

			// The INV record in GLSOE holds the last PO number used. A null result means the
			// record does not exist. A value of 0 means numbering has not started, and once the
			// user confirms, the first PO gets number 1.
			if (invPONbr == null)
			{
				WpfMessageBox.Show(WpfWindow,
								   "Unable to Generate Purchase Orders: Error while" + Environment.NewLine + "retrieving the last purchase order number used." + Environment.NewLine + "(GLSOE: INV Record Not Found).",
								   "Restock Inventory Calc Error",
								   MessageBoxButton.OK,
								   MessageBoxImage.Hand);

				return;
			}

			if (invPONbr == 0)
			{
				if (WpfMessageBox.Show(WpfWindow,
								   "Initial purchase order number is not set," + Environment.NewLine + "Will start with PO number one. OK?",
								   "Restock Inventory Calc Confirmation",
								   MessageBoxButton.YesNo,
								   MessageBoxImage.Question) == MessageBoxResult.No)
				{
					return;
				}
			}

			// If the PO number already exists then there is a major problem!
			int? testingPoNbr = await WahooConnection.ExecuteScalerAsync<int?>($"SELECT POHeaderId FROM POHeader WHERE PONumber = " + (invPONbr + 1), 0, false);

			// A header that already holds the last number plus one means the control number is
			// behind the data. For example, control 1040 with PO 1041 already on file stops here,
			// before any transaction is opened.
			if (testingPoNbr != null)
			{
				WpfMessageBox.Show(WpfWindow,
								   "The next purchase order number found has already been used." + Environment.NewLine + "Use Source Of Entry Maintenance for SOE INV and set the" + Environment.NewLine + "Control Number to one before the desired starting PO Number.",
								   "Restock Inventory Calc Error",
								   MessageBoxButton.OK,
								   MessageBoxImage.Hand);

				return;
			}

			// Check/get number of selected Reorder Items in the Reorder items collection
			if (SelectedReorderItems == null) { return; }
			// A null SelectedReorderItems returns silently just above, while an empty selection
			// gets this message.
			if (SelectedReorderItems.Count <= 0)
			{
				WpfMessageBox.Show(WpfWindow,
								   "No valid reorder items selected." + Environment.NewLine + "At least one valid reorder item must be selected." + Environment.NewLine + "Please try again.",
								   "Restock Inventory Calc Error",
								   MessageBoxButton.OK,
								   MessageBoxImage.Hand);

				return;
			}

			// PO Generation
			if (WpfMessageBox.Show(WpfWindow,
							   "Generate Purchase Orders For The Selected Reorder Items Now?",
							   "Restock Inventory Calculation Confirmation",
							   MessageBoxButton.YesNo,
							   MessageBoxImage.Question) != MessageBoxResult.Yes)
			{
				return;
			}
			ShowBusy("Generating Purchase Orders For The Selected Items");

			// Generate P.O.s

			int genPOCount = 0;
			// These counters feed the summary message. Items in a group without a vendor are added
			// to noInvCodeCount, and items with errors are added to hasOtherErrorCount.
			int itemsOrderedCount = 0;
			int noInvCodeCount = 0;
			int hasOtherErrorCount = 0;
			int autoApprovedCount = 0;

			int POLineNbr = 0;

			// Each header generated in this run is collected here with its POLine rows and passed
			// to the PDF builder if the user chooses to print.
			List<POHeader> poHeadersGenerated = new();

			int transid = 0;

			// Opens the transaction whose id is passed to every later number request and table
			// update. It is committed once after all groups, or cancelled on an exception or when
			// no order was made.
			transid = await WahooConnection.TransactionMaintAsync(0, SharedCode.TransactionActionEnum.ADD);

			try
			{
				// Group the selected items by the reorder source (vendor code) to generate purchase orders
				if (SelectedReorderItems != null)
				{
					// Rows are grouped by ReorderSource, so each vendor gets one PO and rows
					// without a source fall into their own group.
					IEnumerable<IGrouping<string, ReorderItem>> reorderItemsGroup = FunctionalExtensions.ToList<ReorderItem>(SelectedReorderItems).ToList().GroupBy(gb => gb.ReorderSource);

					#region Grouped Items

					foreach (var group in reorderItemsGroup)
					{
						if (group == null) { return; }

						// skip iteration if PO date is null.
						if (PoDate == null) { continue; }

						// skip iteration if BillTo address is null or 0
						if (BillToAddressId == null || BillToAddressId == 0) { continue; }

						// skip iteration if ShipTo address is null or 0
						if (ShipToAddressId == null || ShipToAddressId == 0) { continue; }

						// Else we can procced with the purchase order generation

						// Create a PO header for this reorder source

						int? cntNoInvCode = group.Count(v => string.IsNullOrEmpty(v.ReorderSource));
						// ReorderSource is the group key, so in any group either every item lacks
						// a source or none does. A sourceless group is therefore counted in full
						// and skipped.
						if (cntNoInvCode > 0)
						{
							noInvCodeCount += (int)cntNoInvCode;
						}
						else
						{
							// A group in which every item has errors produces no header. A group
							// with at least one clean item gets a PO, and its error rows are
							// counted later, while its lines are built.
							int? cntHasErrors = group.Count(y => y.HasErrors);
							// Don't generate a PO if all of the items in the group have errors
							if (cntHasErrors == group.Count())
							{
								hasOtherErrorCount += (int)cntHasErrors;
							}
							else
							{
								// Get the next inv PO No
								invPONbr = await WahooConnection.ExecuteScalerAsync<int?>("GetNextSOEControlUpdateLocked 'INV'", transid, false);

								// The number is requested with the open transaction's id. A null
								// or zero result throws, and the catch block then cancels the
								// transaction.
								if (!(invPONbr != null && invPONbr != 0))
								{
									throw new Exception("Unable to secure a valid purchase order number for reorder item");
								}

								// The new header is added to _pOHeaderTable, and that table is
								// saved once the header is filled.
								POHeader newPOHeader = _pOHeaderTable.NewRow(addToRowCollection: true);
								newPOHeader.VendorCode = group.Key ?? string.Empty;
								newPOHeader.PONumber = invPONbr.GetValueOrDefault();
								newPOHeader.PODate = PoDate ?? DateTime.Today;
								newPOHeader.POPostDate = DateTime.Today;
								newPOHeader.POCompleteFlag = false;
								// The blanket PO and vendor contact come from the group's first
								// item. During the search both were looked up from the vendor
								// record of the row's ReorderSource, so rows of one vendor
								// normally carry the same values.
								newPOHeader.ReferencePONbr = group.ToArray()[0].BlanketPO;
								newPOHeader.OrderedBy = StaticData.GaltezaUserLastName;
								newPOHeader.Department = null;
								newPOHeader.VerbalFlag = false;
								newPOHeader.ExpectedCompleteDate = null;
								newPOHeader.BillToAddressId = BillToAddressId;
								newPOHeader.ShipToAddressId = ShipToAddressId;
								newPOHeader.ShipTo = AddressTable.Rows.FirstOrDefault(fd => fd.AddressId == newPOHeader.ShipToAddressId);
								newPOHeader.BillTo = AddressTable.Rows.FirstOrDefault(fd => fd.AddressId == newPOHeader.BillToAddressId);
								newPOHeader.VendorRecord = _vendorsTable.Rows.FirstOrDefault(fd => string.Equals(fd.VndCode, newPOHeader.VendorCode, StringComparison.CurrentCulture));
								newPOHeader.RequisitionNbr = null;
								newPOHeader.VendorContact = group.ToArray()[0].VndContact ?? string.Empty;

								decimal? newOrderTotal = group.Sum(grp => grp.Amount ?? 0m);

								// Both approval levels are set together when the group's total is
								// within the system limit. With a limit of 500, a total of 420 is
								// auto approved and a total of 520 is left unapproved. A null
								// limit never auto approves.
								if (newOrderTotal <= AppSettings.SysPOApproveLimit && AppSettings.SysPOApproveLimit != null)
								{
									newPOHeader.ApprovedFlag = true;
									newPOHeader.ApprovedBy = "Auto Approve";
									newPOHeader.ApprovedDate = DateTime.Today;
									newPOHeader.ApprovedFlag2 = true;
									newPOHeader.ApprovedBy2 = "Auto Approve";
									newPOHeader.ApprovedDate2 = DateTime.Today;

									autoApprovedCount++;
								}
								else
								{
									newPOHeader.ApprovedFlag = false;
									newPOHeader.ApprovedBy = string.Empty;
									newPOHeader.ApprovedDate = null;
									newPOHeader.ApprovedFlag2 = false;
									newPOHeader.ApprovedBy2 = string.Empty;
									newPOHeader.ApprovedDate2 = null;
								}

								genPOCount++; // this variable is for count and success message

								// Update the POHeader table
								await _pOHeaderTable.UpdateAsync(transid);
								// Line numbers restart for each header and advance only for rows
								// without errors. If an order's second item has errors, the
								// remaining lines are still numbered 1, 2 and so on without a gap.
								POLineNbr = 0;
								// Update the POLines table
								if (newPOHeader.POLine == null)
								{
									// A header without a POLine table gets a newly configured one
									// here, which holds its lines for the PDF builder.
									newPOHeader.POLine = new WahooTable<POLines>();
									base.WahooTableConfiguration(newPOHeader.POLine);
								}

								foreach (var item in group)
								{
									if (item.HasErrors)
									{
										hasOtherErrorCount++;
									}
									else
									{
										// CreatePOLine
										POLines rowDataPOLine = _pOLinesTable.NewRow(addToRowCollection: true);
										POLineNbr++;

										// The header was saved before this loop, and each line
										// copies the POHeaderId the header holds after that save.
										rowDataPOLine.POHeaderId = newPOHeader.POHeaderId;
										rowDataPOLine.PONumber = invPONbr.GetValueOrDefault();
										rowDataPOLine.POLineNumber = POLineNbr;
										rowDataPOLine.Description = (item.Description ?? string.Empty).Trim();
										rowDataPOLine.Quantity = item.QtyToOrder.GetValueOrDefault();
										rowDataPOLine.PriceEach = item.PriceEach.GetValueOrDefault();
										rowDataPOLine.Amount = item.Amount.GetValueOrDefault();
										rowDataPOLine.ExpectedDate = null;
										rowDataPOLine.InventoryCode = item.InvCode ?? string.Empty;
										rowDataPOLine.QtyReceived = 0m;
										rowDataPOLine.DateReceived = null;
										rowDataPOLine.LineCompleteFlag = false;
										rowDataPOLine.MemoText = string.Empty;
										rowDataPOLine.ManufactureNbr = item.ManufactureNbr ?? string.Empty;

										// The line is kept both in _pOLinesTable, which is saved,
										// and in the header's POLine table, which is used for
										// printing.
										newPOHeader.POLine.Rows.Add(rowDataPOLine);

										itemsOrderedCount++;
									}
								}

								// Lines are saved for each group right after that group's header.
								await _pOLinesTable.UpdateAsync(transid);

								// Collect the PO for printing later
								poHeadersGenerated.Add(newPOHeader);
							}
						}
					}

					#endregion Grouped Items
				}

				// If every group was skipped, the transaction is cancelled and the user gets the
				// same message as for an empty selection.
				if (genPOCount == 0)
				{
					HideBusy(true);
					await WahooConnection.TransactionMaintAsync(transid, SharedCode.TransactionActionEnum.CANCEL);
					WpfMessageBox.Show(WpfWindow,
									   "No valid reorder items selected." + Environment.NewLine + "At least one valid reorder item must be selected." + Environment.NewLine + "Please try again.",
									   "Restock Inventory Calc Error",
									   MessageBoxButton.OK,
									   MessageBoxImage.Hand);

					return;
				}

				else
				{
					// A final save of the lines runs before the commit. The addresses are written
					// to the settings file only after the commit, so a run that fails earlier
					// leaves the saved choices unchanged.
					await _pOLinesTable.UpdateAsync(transid);

					await WahooConnection.TransactionMaintAsync(transid, SharedCode.TransactionActionEnum.COMMIT);

					// Save the BillTo and ShipTo addresses used into the program configuration
					IniFile ini = new(GaltezaLocalFilePaths.GlobalSettingsIniFilePath);

					if (BillToAddressId != null && BillToAddressId != 0)
					{
						ini.IniWriteValue("USERSETTINGS", "InventoryBillToAddressId", BillToAddressId.ToString() ?? string.Empty);
					}

					if (ShipToAddressId != null && ShipToAddressId != 0)
					{
						ini.IniWriteValue("USERSETTINGS", "InventoryShipToAddressId", ShipToAddressId.ToString() ?? string.Empty);
					}
				}

				// show success message
				if (WpfMessageBox.Show($"Purchase Orders Generated Successfully" + Environment.NewLine +
									   "--------------------------------------" + Environment.NewLine +
									   $"Purchase Orders Generated:\t\t{genPOCount}" + Environment.NewLine +
									   $"Purchase Orders Auto Approved:\t\t{autoApprovedCount}" + Environment.NewLine +
									   $"Items Ordered:\t\t\t\t{itemsOrderedCount}" + Environment.NewLine +
									   $"Items Skipped With No Reorder Source:\t{noInvCodeCount}" + Environment.NewLine +
									   $"Items Skipped With Other Errors:\t\t{hasOtherErrorCount}" + Environment.NewLine +
									   $"Purchase Order Date:\t\t\t{PoDate:MM/dd/yyyy}" + Environment.NewLine +
									   $"Ordered By:\t\t\t\t" + StaticData.GaltezaUserName + Environment.NewLine +
									   Environment.NewLine +
									   "Would You Like To Print These Purchase Orders Now?", "Restock Inventory Calc Successful", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					// Print file
					PurchaseOrderPdfDocumentBuilder poBuilder = new PurchaseOrderPdfDocumentBuilder(WahooConnection, false);

					// The PDF is written to a randomly named .pdf file under the local application
					// data Temp\WelraBex folder, so repeated prints get distinct files.
					string outputFilePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp", "WelraBex\\"), Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".pdf");

					bool poPdfBuildSuccess = await poBuilder.BuildPurchaseOrderPdf(outputFilePath, poHeadersGenerated);
					if (poPdfBuildSuccess)
					{
						StartCogPdfViewer startViewer = new StartCogPdfViewer(outputFilePath, null, "PurchaseOrder.pdf");

						startViewer.DisplayPdf();
					}
					else
					{
						WpfMessageBox.Show($"The Purchase Orders could not be printed.",
										   $"Purchase Orders Not Printed",
										   MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
				}

				// After a successful run the list is cleared, so the same search results cannot be
				// ordered a second time.
				ResetReorderItemsData();
			}
			catch (Exception exc)
			{
				HideBusy(true);

				// Any exception cancels the transaction using the id opened above.
				await WahooConnection.TransactionMaintAsync(transid, SharedCode.TransactionActionEnum.CANCEL);

				_logger?.LogError(exc, "An error occurred while generating puchase orders for the selected reorder items.");

				WpfMessageBox.Show(WpfWindow,
								   "An error occurred while generating purchase orders for the selected reorder items." + Environment.NewLine + "(" + exc.Message + ")." + Environment.NewLine + "Please try again.",
								   "Restock Inventory Calc Error",
								   MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.None, MessageBoxOptions.None, 0, exc);
			}
			finally
			{
				HideBusy(true);
			}

			return;
		}
		#endregion RelayCommands

		#region RegularMethods

		/// <summary>
		/// Returns without effect unless the view model's window is a RestockInventoryCalcWindow.
		/// </summary>
		public void ClearAllFilters()
		{
			// Check reorder items grid object
			if (WpfWindow is not RestockInventoryCalcWindow calcWindow) { return; }
			calcWindow.reorderitemsgrid.ClearFilters();
		}

		/// <summary>
		/// A nonzero clearlistsonly keeps SelectedReorderItem. Every caller in this class passes
		/// the default 0, so the selection is cleared too. Besides the visible rows, the raw query
		/// rows in _inventorTable are cleared and the grid filters are reset.
		/// </summary>
		public void ResetReorderItemsData(int clearlistsonly = 0)
		{
			if (clearlistsonly == 0)
			{
				SelectedReorderItem = null;
			}

			if (ReorderItemsList != null)
			{
				foreach (var item in ReorderItemsList)
				{
					ReorderItemsList?.Remove(item);
				}
				ReorderItemsList?.Clear();
				_inventorTable.Rows.Clear();

				ClearAllFilters();
			}
		}

		/// <summary>
		/// Updates the running choice through its ref parameters only when this vendor slot should
		/// replace it. A lower preference number ranks higher, and a null preference ranks below
		/// any number. Example: slot 1 has preference 2 and price 10, slot 2 preference 1 and price
		/// 12, slot 3 preference 1 and price 11, and slot 4 no preference and price 5. Slot 2
		/// replaces slot 1 by preference, slot 3 replaces slot 2 by equal preference and a lower
		/// price, and slot 4 does not replace slot 3 because its null preference ranks below 1.
		/// </summary>
		private void GetPreferredReorderSource(string vndCode, string vndPartNbr, decimal? vndLastPrice, decimal? vndMinOrderQty, int? vndPreference,
											  ref string? lowVendorCode, ref string? lowVendorPartNbr, ref decimal? lowVendorLastPrice, ref decimal? lowVendorMinOrderQty, ref int? lowVendorPref)
		{
			// Check if the vendor code is valid
			if (string.IsNullOrEmpty(vndCode)) { return; }

			// Check if the vendor exists in this database
			VendFile? vendor = _vendorsTable.Rows.FirstOrDefault(vnd => vnd.VndCode.Equals(vndCode ?? "", StringComparison.OrdinalIgnoreCase));
			// Only vendors loaded into _vendorsTable count. A code not found there, compared
			// without regard to letter case, is skipped.
			if (vendor == null)
			{
				return;
			}

			// Preferences have precedence
			// Keep the current selection unless this vendor has a better preference,
			// or an equal or no worse preference with a lower last price
			if (lowVendorCode != null &&
						!(vndPreference != null && (lowVendorPref == null || vndPreference < lowVendorPref)) &&
						!(((vndPreference == null && lowVendorPref == null) || (vndPreference != null && lowVendorPref == null) || vndPreference <= lowVendorPref) &&
						  vndLastPrice != null && (lowVendorLastPrice == null || vndLastPrice < lowVendorLastPrice)))
			{
				return;
			}

			lowVendorCode = vndCode;
			lowVendorPartNbr = vndPartNbr;
			lowVendorLastPrice = vndLastPrice;
			lowVendorMinOrderQty = vndMinOrderQty;
			lowVendorPref = vndPreference;
		}

        #endregion RegularMethods

        #region PartialMethods
        /// <summary>
        /// The address rows must be loaded before the saved bill-to and ship-to IDs are matched
        /// against them, and every table is configured before it is used.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                ShowBusy("Loading Window");

                await base.OnLoadedAsync(passed);

                // Refresh user security rights
                RefreshUserSecurityRights(MenuId.InventoryRestockInventoryCalc);

                // Set defaults
                PoDate = DateTime.Today;

                // Pre-load Lookups

                // Address lookup list
                AddressTable.Rows.SuppressChangeNotifications = true;
                base.WahooTableConfiguration(AddressTable);
                await AddressTable.PrepareWahooQueryAndReadResults(
                    @"SELECT AddressId, AddressCode, [Name], Address1, Address2, City, State, ZipCode, Category FROM Address WHERE Category = 1");
                AddressTable.Rows.SuppressChangeNotifications = false;

                VendorsLookupTable.Rows.SuppressChangeNotifications = true;
                base.WahooTableConfiguration(VendorsLookupTable);
                await VendorsLookupTable.PrepareWahooQueryAndReadResults(@"SELECT VndCode, VndName FROM VendFile WHERE VndStatus = 'A'");
                VendorsLookupTable.Rows.SuppressChangeNotifications = false;

                _vendorsTable.Rows.SuppressChangeNotifications = true;
                base.WahooTableConfiguration(_vendorsTable);
                await _vendorsTable.PrepareWahooQueryAndReadResults(@"SELECT VendFileId, VndCode, VndName, VndStatus, VndBlanketPO, VndContact FROM VendFile WHERE VndStatus = 'A'");
                _vendorsTable.Rows.SuppressChangeNotifications = false;

                // The inventory table is only configured here; FindReorderItemsAsync runs its
                // query later.
                base.WahooTableConfiguration(_inventorTable);

                base.WahooTableConfiguration(_pOHeaderTable);
                await _pOHeaderTable.PrepareWahooQueryOnly(@"SELECT * FROM POHeader WHERE POHeaderId = -1"); // Query POHeader table to load all columns

                base.WahooTableConfiguration(_pOLinesTable);
                await _pOLinesTable.PrepareWahooQueryOnly(@"SELECT * FROM POLines WHERE POLineId = -1"); // Query POLines table to load all columns

				// Load BillTo and ShipTo settings from the default configuration file
				IniFile ini = new(GaltezaLocalFilePaths.GlobalSettingsIniFilePath);

				int billToAddressId = SafeConverters.SafeConvertStringToInt(ini.IniReadValue("USERSETTINGS", "InventoryBillToAddressId"));
				int shipToAddressId = SafeConverters.SafeConvertStringToInt(ini.IniReadValue("USERSETTINGS", "InventoryShipToAddressId"));

				// A saved ID is used only if it matches a loaded category-1 address. Otherwise the
				// property becomes null and the user must choose again.
				BillToAddressId = AddressTable.Rows.FirstOrDefault(fd => fd.AddressId == billToAddressId)?.AddressId;
				ShipToAddressId = AddressTable.Rows.FirstOrDefault(fd => fd.AddressId == shipToAddressId)?.AddressId;

				HideBusy();
            }
            catch (Exception exc)
            {
                HideBusy(true);

                _logger?.LogError(exc, "Unable to load Restock Inventory Calc.");

                WpfMessageBox.Show(WpfWindow,
                                   "Unable to load Restock Inventory Calc.",
                                   "Load Error",
                                   MessageBoxButton.OK,
                                   MessageBoxImage.Error,
                                   MessageBoxResult.None,
                                   MessageBoxOptions.None,
                                   0,
                                   exc);

                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }

		public override async Task<bool> OnClosingAsync()
		{
			// Temporary rows are cleared only when the base class allows the close, so a cancelled
			// close keeps the list.
			bool CanClose = await base.OnClosingAsync();
			if (CanClose)
			{
				// Cleanup temporary data
				ResetReorderItemsData();
			}
			return CanClose;
		}

		#endregion PartialMethods

		#region Inner Classes

		public partial class ReorderItem : WahooRecord
		{
			/// <summary>
			/// Holds one proposed order line. The partial On...Changed hooks below keep HasErrors,
			/// ErrorMessage, Amount and PriceEach in step as properties are set, including during
			/// FindReorderItemsAsync's own assignments.
			/// </summary>
			public ReorderItem(string invcode)
			{
				InvCode = invcode;
			}

			[ObservableProperty]
			private string? _invCode;

			[ObservableProperty]
			[property: WahooIgnore]
			private bool _hasErrors;

			[ObservableProperty]
			private string? _errorMessage;

			[ObservableProperty]
			private string? _manufactureNbr;

			[ObservableProperty]
			private string? _vndCode;

			[ObservableProperty]
			private string? _description;

			[ObservableProperty]
			private string? _bin;

			[ObservableProperty]
			private string? _reorderSource;

			[ObservableProperty]
			private string? _partNbr;

			[ObservableProperty]
			private decimal? _priceEach;

			[ObservableProperty]
			private decimal? _amount;

			[ObservableProperty]
			private decimal? _vndMinOrderQty;

			[ObservableProperty]
			private decimal? _qtyToOrder;

			[ObservableProperty]
			private string? _blanketPO;

			[ObservableProperty]
			private string? _vndContact;

			[ObservableProperty]
			private int? _poHeaderId;

			/// <summary>
			/// A missing source is reported before a zero or missing quantity, and only a row that
			/// has both a source and a quantity is free of errors.
			/// </summary>
			partial void OnReorderSourceChanged(string? oldValue, string? newValue)
			{
				if (oldValue == newValue) { return; }

				if (string.IsNullOrEmpty(newValue))
				{
					HasErrors = true;
					ErrorMessage = "No reorder source is specified for this reorder item.";
					return;
				}

				if (QtyToOrder == null || QtyToOrder == 0m)
				{
					HasErrors = true;
					ErrorMessage = "No qty to order is specified for this reorder item.";
					return;
				}

				HasErrors = false;
				ErrorMessage = "";
			}

			/// <summary>
			/// On a row with a source, a zero or missing quantity also sets PriceEach and Amount to
			/// zero. Otherwise Amount becomes PriceEach times the new quantity, so 6 at 2.50 gives
			/// 15.00. A row without a source still has its Amount recomputed.
			/// </summary>
			partial void OnQtyToOrderChanged(decimal? oldValue, decimal? newValue)
			{
				// If the value is exactly the same then it's not actually changed and we can return
				if (oldValue == newValue) { return; }

				if (string.IsNullOrEmpty(ReorderSource))
				{
					HasErrors = true;
					ErrorMessage = "No reorder source is specified for this reorder item.";
				}
				else
				{
					if (newValue == null || newValue == 0m)
					{
						PriceEach = 0m;
						Amount = 0m;
						HasErrors = true;
						ErrorMessage = "No qty to order is specified for this reorder item.";
						return;
					}
					else
					{
						HasErrors = false;
						ErrorMessage = "";
					}
				}
				Amount = PriceEach * newValue;
			}
			/// <summary>
			/// Setting PriceEach recomputes Amount, and setting Amount recomputes PriceEach. The
			/// equality checks stop the two hooks from calling each other without end. Example:
			/// with quantity 4, setting the price to 7.5 gives Amount 30, whose hook computes 30 /
			/// 4 = 7.5, which equals PriceEach, so it stops.
			/// </summary>
			partial void OnPriceEachChanged(decimal? oldValue, decimal? newValue)
			{
				// If the value is exactly the same then it's not actually changed and we can return
				if (oldValue == newValue) { return; }

				if (newValue == null) { return; }

				// Update the total when PriceEach changes or it does not reflect changes in the Grid, e.g Amount
				decimal? newTotal = newValue * QtyToOrder;

				if (newTotal == Amount) { return; }

				Amount = newTotal;
			}

			/// <summary>
			/// A null Amount, or a zero or missing quantity, leaves PriceEach unchanged, so no
			/// division by zero takes place.
			/// </summary>
			partial void OnAmountChanged(decimal? oldValue, decimal? newValue)
			{
				// If the value is exactly the same then it's not actually changed and we can return
				if (oldValue == newValue) { return; }

				// Getting back the unit cost value from the amount
				if (newValue == null) { return; }

				if (QtyToOrder != null && QtyToOrder != 0m)
				{
					decimal? newQty = newValue / QtyToOrder;

					if (newQty == PriceEach) { return; }

					PriceEach = newQty;
				}
			}
		}

		/// <summary>
		/// Adds the query's computed columns and the InventorySupplyStatus totals to Inventor, so
		/// one row of the joined result fills one object. The property names match the SELECT
		/// aliases.
		/// </summary>
		public class InventorForList : Inventor
		{
			/// <summary>
			/// EndDate is the server's current date from the query. CalcMinQty and CalcEffMax are
			/// the effective minimum and maximum for the PO month, and CalcEffMax sizes the order.
			/// </summary>
			public DateTime? EndDate { get; set; }
			public decimal? CalcMinQty { get; set; }
			public decimal? CalcEffMax { get; set; }

			public int? InvInventorId { get; set; }  // From [InventorySupplyStatus]
			public string? InvCode { get; set; }
			public decimal? TotalQty { get; set; }
			public decimal? TotalAmount { get; set; }
			public decimal? TotalStateAmount { get; set; }
			public decimal? TotalPendingQtyBC { get; set; }
			public decimal? TotalPendingQtyTC { get; set; }
			public decimal? TotalOnOrder { get; set; }
		}

		public partial class LookupVendFile : WahooRecord
		{
			/// <summary>
			/// Holds only a code and name for the vendor lookup list, separate from the fuller
			/// VendFile rows in _vendorsTable.
			/// </summary>
			[ObservableProperty]
			private string? _vndCode = string.Empty;

			[ObservableProperty]
			private string? _vndName;
		}

		#endregion Inner Classes
	}
}
