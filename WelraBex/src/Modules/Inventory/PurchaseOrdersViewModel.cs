/*
 * Maintains purchase orders: a header grid filtered by date range, plus cached vendor, ship/bill
 * address and inventory lookup tables that are loaded on each refresh. Selecting a header reloads
 * it with its lines, and received quantities summed from GL transactions are laid over those
 * lines. Return lines point to their source line through OriginalPoId, so changing or deleting a
 * source line first offers to delete its returns. Line edits go through UpdatePoLineNumbers, which
 * keeps numbering contiguous from 1. Saving validates the record, normalises addresses and dates,
 * may auto-approve and assign a PO number, writes the header before the lines, and then reloads
 * the record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Converters;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.Payroll;
using SharedCode;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Shared;
using Syncfusion.XlsIO;
using WahooORM;

namespace WelraBex.Modules.Inventory;

public partial class PurchaseOrdersViewModel : CogMaintBaseViewModel<POHeader>
{
	/// <summary>
	/// Stays null when the parameterless constructor is used on its own, which is why every log
	/// call goes through the null-conditional operator.
	/// </summary>
	private readonly ILogger<PurchaseOrdersViewModel>? _logger;

	/// <summary>
	/// Holds the PO number parsed from the value passed to OnLoadedAsync. OnRefreshAsync selects
	/// that PO once and then resets this to 0, so later refreshes reselect by header id instead.
	/// </summary>
	private int _poNumber;

	/// <summary>
	/// Holds the record that was shown before Add was pressed. OnCancelAddAsync returns to it, and
	/// a successful save clears it.
	/// </summary>
	private POHeader? _holdPreviousRecord;

	/// <summary>
	/// Holds the messages from the most recent ValidateRecord call. OnSaveChangesAsync displays up
	/// to five of them.
	/// </summary>
	private List<string> _invalidFields = [];

	/// <summary>
	/// Marks the line that AddReturn works from. Lines created by AddPoLine and AddReturn become
	/// selected, and the selection is cleared whenever the current header changes.
	/// </summary>
	[ObservableProperty]
	private POLines? selectedLine;

	/// <summary>
	/// Passed to the PDF builder when the purchase order is printed.
	/// </summary>
	[ObservableProperty]
	private bool printInventoryBarcodes;

	/// <summary>
	/// Set to true on a header change when the user has delete rights or the line total is within
	/// the approval limit. It is also set when a save auto-approves.
	/// </summary>
	[ObservableProperty]
	private bool userApprove;

	/// <summary>
	/// Lower bound of the header query. When null, OnRefreshAsync defaults it to two years before
	/// the fiscal year start, or two years before now if no fiscal start is set.
	/// </summary>
	[ObservableProperty]
	private DateTime? beginDate;

	[ObservableProperty]
	private DateTime? endDate;

	/// <summary>
	/// Returns null until a positive number is assigned, so an unsaved new PO shows a blank number.
	/// Because the value is computed, callers raise its change notification by hand after they
	/// change PONumber or CurrentItem.
	/// </summary>
	public int? PoNumberDisplay => CurrentItem?.PONumber > 0
		? CurrentItem.PONumber
		: null;

	/// <summary>
	/// Default ship-to for new POs. OnLoadedAsync seeds it from the ini file only when that id
	/// exists in AddressTable, and each save with a non-zero ship-to updates it.
	/// </summary>
	private int? _mostRecentShipToId;

	private int? _mostRecentBillToId;

	/// <summary>
	/// Serves as the grid's item source (see OnLoadedAsync). Rows outside the BeginDate–EndDate
	/// range are not loaded.
	/// </summary>
	public WahooTable<POHeader> PoHeaderTable { get; } = new();

	public WahooTable<VendFile> VendTable { get; } = new();

	public WahooTable<Inventor> InventorTable { get; } = new();

	public WahooTable<Address> AddressTable { get; } = new();

	/// <summary>
	/// Stores the per-user default bill-to and ship-to address ids under the USERSETTINGS section.
	/// </summary>
	private readonly IniFile _iniFile = new(GaltezaLocalFilePaths.GlobalSettingsIniFilePath);

	/// <summary>
	/// Reused as the request payload every time document management is opened.
	/// </summary>
	private readonly DocumentDataForIpc _documentDataForIpc = new();

	/// <summary>
	/// Set in OnLoadedAsync from the user's rights to the address utility menu. AddNewAddressAsync
	/// refuses to run when it is false.
	/// </summary>
	[ObservableProperty]
	private bool _canOpenAddressMaint;

	/// <summary>
	/// Chains to the parameterless constructor so the printing and document button settings apply
	/// in both construction paths.
	/// </summary>
	public PurchaseOrdersViewModel(ILogger<PurchaseOrdersViewModel> logger) : this()
	{
		_logger = logger;
	}

	public PurchaseOrdersViewModel()
	{
		AllowPrinting = true;
		ShowDocManagementButton = StaticData.SysGaltezaDocumentsEnabled;
	}

	public void UpdatePoLineNumbers(POLines? row = null)
	{
		if (CurrentItem?.POLine == null)
		{
			return;
		}

		if (row != null)
		{
			var newLineNbr = row.POLineNumber;
			// No change in position, so the renumbering pass is skipped as well.
			if (newLineNbr == row.OldLine)
			{
				return;
			}

			// Zero or negative targets are rejected by restoring OldLine, so the grid shows the
			// previous number again.
			if (newLineNbr < 1)
			{
				row.POLineNumber = row.OldLine;
				WpfMessageBox.Show(WpfWindow, "The inventory item could not be reordered. Line number must be at least 1.", "Invalid Line Number", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			// Moving up: every other line from the new position up to the old one shifts down one
			// slot by incrementing its number.
			if (newLineNbr < row.OldLine)
			{
				foreach (var wh in CurrentItem.POLine.Rows.Where(wh => wh != row && wh.POLineNumber >= newLineNbr && wh.POLineNumber < row.OldLine))
				{
					wh.POLineNumber++;
				}
			}
			else
			{
				foreach (var wh in CurrentItem.POLine.Rows.Where(wh => wh != row && wh.POLineNumber > row.OldLine && wh.POLineNumber <= newLineNbr))
				{
					wh.POLineNumber--;
				}
			}
		}

		// The rows are sorted and copied before any number is reassigned. OldLine is then synced,
		// so the next move is measured from the clean numbering.
		var i = 1;
		foreach (var line in CurrentItem.POLine.Rows.OrderBy(ob => ob.POLineNumber).ToList())
		{
			line.POLineNumber = i++;
			line.OldLine = line.POLineNumber;
		}
	}

	/// <summary>
	/// Runs after a line column edit. If the new value is null or equals the table's original value
	/// for that column, nothing happens. Otherwise, if the line has returns, the user must confirm
	/// removing them; declining writes the original value back to the row through reflection.
	/// </summary>
	public void DeleteReturnsAsync(string columnName, POLines row)
	{
		if (CurrentItem?.POLine == null)
		{
			return;
		}

		var holdValue = CurrentItem.POLine.GetColumnOriginalValue(row, columnName);
		// When no property has the given column name, the value comparison is skipped and the
		// returns check still runs.
		var property = typeof(POLines).GetProperty(columnName);
		if (property != null)
		{
			var value = property.GetValue(row);
			if (value == null || value.Equals(holdValue))
			{
				return;
			}
		}

		// Return lines are identified by OriginalPoId matching this line's POLineID.
		var rows = CurrentItem.POLine.Rows.Where(wh => wh.OriginalPoId == row.POLineID).ToList();
		if (rows.Count != 0)
		{
			var result = WpfMessageBox.Show(WpfWindow, "Changing the " + columnName + " will remove all the returns for this PO line. Do you wish to continue?", "Returns Deletion", MessageBoxButton.YesNo, MessageBoxImage.Warning);
			if (result != MessageBoxResult.Yes)
			{
				property?.SetValue(row, holdValue);
				return;
			}

			// Notifications are suppressed for the bulk delete and renumber, then re-enabled in
			// the same order.
			CurrentItem.POLine.Rows.SuppressChangeNotifications = true;
			CurrentItem.POLine.DeleteRows(rows);
			UpdatePoLineNumbers();
			CurrentItem.POLine.Rows.SuppressChangeNotifications = false;
		}
	}

	/// <summary>
	/// Applies a newly chosen inventory item to a line. Each rejection path resets InventoryCode to
	/// OldCode, which undoes the selection in the grid. The duplicate check ignores the row itself
	/// and any return line, and compares codes case-insensitively.
	/// </summary>
	public async Task UpdatePoLineFromInv(Inventor invItem, POLines row)
	{
		if (CurrentItem?.POLine == null)
		{
			return;
		}

		try
		{
			var selectedCode = CurrentItem.POLine.Rows
				.FirstOrDefault(fd => row != fd && !fd.IsReturn && invItem.Code.Equals(fd.InventoryCode, StringComparison.OrdinalIgnoreCase));

			if (selectedCode != null)
			{
				WpfMessageBox.Show(WpfWindow, $"The inventory item with code {invItem.Code} already exists in the purchase order.{Environment.NewLine}Select a different inventory item.",
					"Item Already Exists", MessageBoxButton.OK, MessageBoxImage.Warning);
				row.InventoryCode = row.OldCode;
				return;
			}

			// An ActiveStatus of "I" marks an inactive item.
			if (invItem.ActiveStatus.Equals("I", StringComparison.OrdinalIgnoreCase))
			{
				WpfMessageBox.Show(WpfWindow, $"The inventory item with code {invItem.Code} is inactive.{Environment.NewLine}Select an active inventory item.",
					"Inactive Inventory Item", MessageBoxButton.OK, MessageBoxImage.Warning);
				row.InventoryCode = row.OldCode;
				return;
			}

			var rows = CurrentItem.POLine.Rows
				.Where(wh => wh.OriginalPoId == row.POLineID).ToList();

			if (rows.Count != 0)
			{
				var result = WpfMessageBox.Show(WpfWindow, $"Changing the inventory code will remove all returns for this PO line.{Environment.NewLine}Do you wish to continue?",
					"Changing Inventory Code", MessageBoxButton.YesNo, MessageBoxImage.Warning);

				if (result != MessageBoxResult.Yes)
				{
					row.InventoryCode = row.OldCode;
					return;
				}

				CurrentItem.POLine.Rows.SuppressChangeNotifications = true;
				CurrentItem.POLine.DeleteRows(rows);
				UpdatePoLineNumbers();
				CurrentItem.POLine.Rows.SuppressChangeNotifications = false;
			}

			// get the amount and mpn for the row.
			if (CurrentItem.VendorCode.Equals(invItem.VendorCode1, StringComparison.OrdinalIgnoreCase))
			{
				// Only the first of the four vendor slots whose code matches the PO's vendor is
				// used. An empty slot part number falls back to the item's manufacturer number. A
				// slot price that is not positive leaves PriceEach unchanged.
				row.ManufactureNbr = string.IsNullOrEmpty(invItem.VendorPartNbr1) ? invItem.ManufactureNbr : invItem.VendorPartNbr1;
				if (invItem.VendorLastPrice1 > 0)
				{
					row.PriceEach = invItem.VendorLastPrice1;
				}
			}
			else if (CurrentItem.VendorCode.Equals(invItem.VendorCode2, StringComparison.OrdinalIgnoreCase))
			{
				row.ManufactureNbr = string.IsNullOrEmpty(invItem.VendorPartNbr2) ? invItem.ManufactureNbr : invItem.VendorPartNbr2;
				if (invItem.VendorLastPrice2 > 0)
				{
					row.PriceEach = invItem.VendorLastPrice2;
				}
			}
			else if (CurrentItem.VendorCode.Equals(invItem.VendorCode3, StringComparison.OrdinalIgnoreCase))
			{
				row.ManufactureNbr = string.IsNullOrEmpty(invItem.VendorPartNbr3) ? invItem.ManufactureNbr : invItem.VendorPartNbr3;
				if (invItem.VendorLastPrice3 > 0)
				{
					row.PriceEach = invItem.VendorLastPrice3;
				}
			}
			else if (CurrentItem.VendorCode.Equals(invItem.VendorCode4, StringComparison.OrdinalIgnoreCase))
			{
				row.ManufactureNbr = string.IsNullOrEmpty(invItem.VendorPartNbr4) ? invItem.ManufactureNbr : invItem.VendorPartNbr4;
				if (invItem.VendorLastPrice4 > 0)
				{
					row.PriceEach = invItem.VendorLastPrice4;
				}
			}
			else
			{
				// When no slot matches, the price becomes the on-hand average cost BaseAmt /
				// BaseQty. For example, 250 / 10 gives 25 each. If either value is null or zero,
				// PriceEach is left as it was.
				row.ManufactureNbr = invItem.ManufactureNbr;
				var inv = await CogMsdbHelpers.GetInventoryOnHand(WahooConnection, null, invItem.InventorId);

				// for the purchase order prefer the average cost.
				if (inv != null && inv.BaseQty.HasValue && inv.BaseQty != 0 && inv.BaseAmt.HasValue && inv.BaseAmt != 0)
				{
					row.PriceEach = inv.BaseAmt / inv.BaseQty;
				}
			}

			// Received values belonged to the previous item, so they are cleared. Amount is
			// recomputed, and a null price or quantity gives a null amount. OldCode moves forward
			// so that a later rejection reverts to this code.
			row.DateReceived = null;
			row.QtyReceived = null;
			row.Description = invItem.Description;
			row.Amount = row.PriceEach * row.Quantity;
			row.OldCode = row.InventoryCode;
		}
		catch (Exception exception)
		{
			HideBusy(true);
			_logger?.LogError(exception, "There was an issue with changing the inventory code.");
			WpfMessageBox.Show(WpfWindow, "There was an issue with changing the inventory code. Please try again.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
		}
	}

	/// <summary>
	///     Workaround for binding issue where NewValue is always the old amount.
	/// </summary>
	private bool ValidateRecord(POHeader po)
	{
		// Collects every problem instead of stopping at the first one. The list is published to
		// _invalidFields for the caller, and the record is valid only when the list is empty.
		_invalidFields.Clear();
		var invalidFields = new List<string>();

		if (string.IsNullOrEmpty(po.VendorCode))
		{
			invalidFields.Add("Vendor code is missing");
		}

		// This pattern is true both when POLine is null and when it has no rows.
		if (po.POLine?.Rows is not { Count: > 0 })
		{
			invalidFields.Add("No PO lines found. Make sure there is at least 1 PO line");
		}

		// Each approval level needs both an approver and a date once its flag is set. The second
		// level adds the same messages as the first.
		if (po.ApprovedFlag)
		{
			if (string.IsNullOrEmpty(po.ApprovedBy))
			{
				invalidFields.Add("Approved by cannot be blank if the PO is approved");
			}

			if (!po.ApprovedDate.HasValue)
			{
				invalidFields.Add("Approved date cannot be blank if the PO is approved");
			}
		}

		if (po.ApprovedFlag2)
		{
			if (string.IsNullOrEmpty(po.ApprovedBy2))
			{
				invalidFields.Add("Approved by cannot be blank if the PO is approved");
			}

			if (!po.ApprovedDate2.HasValue)
			{
				invalidFields.Add("Approved date cannot be blank if the PO is approved");
			}
		}

		if (po.POLine != null)
		{
			foreach (var row in po.POLine.Rows)
			{
				// A line passes if at least one of inventory code, description or MPN is
				// non-empty; a line with all three blank adds its line number to the messages.
				if (string.IsNullOrEmpty(row.InventoryCode) && string.IsNullOrEmpty(row.Description) && string.IsNullOrEmpty(row.ManufactureNbr))
				{
					invalidFields.Add($"Line #{row.POLineNumber} must have at least one of the following fields: inventory code, MPN, or description");
				}
			}
		}

		_invalidFields = invalidFields;
		return invalidFields.Count == 0;
	}

	/// <summary>
	/// Enabled only while adding; the enabled state is re-queried after header changes and saves.
	/// It does nothing when there is no current item or a number is already assigned, so a new PO
	/// gets at most one number from this command.
	/// </summary>
	[RelayCommand(CanExecute = nameof(IsAdding))]
	private async Task ReserveNextPoNumberAsync()
	{
		if (CurrentItem is not { PONumber: <= 0 })
		{
			return;
		}

		try
		{
			CurrentItem.PONumber = await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, "INV");
			// PONumber changed under the computed display property, so its notification must be
			// raised here.
			OnPropertyChanged(nameof(PoNumberDisplay));
		}
		catch (Exception exception)
		{
			_logger?.LogError(exception, "There was an error acquiring the next PO number.");
			WpfMessageBox.Show(WpfWindow, "There was an error acquiring the next PO number.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
		}
	}

	[RelayCommand]
	private void AddReturn()
	{
		// Editing rights, add mode and read-only data each block creating returns.
		if (!UserCanEdit || IsAdding || CurrentItem?.IsDataReadOnly == true)
		{
			return;
		}

		if (SelectedLine == null)
		{
			WpfMessageBox.Show(WpfWindow, "Select a PO line to return.", "No PO Line Selected", MessageBoxButton.OK, MessageBoxImage.Error);
			return;
		}

		if (CurrentItem?.POLine == null || CurrentItem.IsDataReadOnly)
		{
			return;
		}

		if (SelectedLine.IsReturn)
		{
			WpfMessageBox.Show(WpfWindow, "Cannot create a return for a return line.", "Cannot Create Return", MessageBoxButton.OK, MessageBoxImage.Error);
			return;
		}

		// An unsaved line has no POLineID yet, so a return created now would have nothing to link
		// to.
		if (SelectedLine.IsNewRecord())
		{
			WpfMessageBox.Show(WpfWindow, "Save this purchase order before creating returns for this line.", "Cannot Create Return", MessageBoxButton.OK, MessageBoxImage.Error);
			return;
		}

		if (string.IsNullOrEmpty(SelectedLine.InventoryCode) && string.IsNullOrEmpty(SelectedLine.ManufactureNbr))
		{
			WpfMessageBox.Show(WpfWindow, "Returns can only be created for lines with an inventory code or MPN.", "Cannot Create Return", MessageBoxButton.OK, MessageBoxImage.Error);
			return;
		}

		// Sums the quantities of existing returns, which are stored as negatives. Example: a line
		// of 10 with one return of -3 gives -3, and the new return is -(10 + -3) = -7, so the line
		// nets to zero.
		var amount = CurrentItem.POLine.Rows.Where(wh => wh.OriginalPoId == SelectedLine.POLineID).Sum(sm => sm.Quantity ?? 0);

		try
		{
			// Renumbering first keeps the new line at max + 1 contiguous with the rest.
			UpdatePoLineNumbers();
			var newRow = CurrentItem.POLine.NewRow();
			newRow.OriginalPoId = SelectedLine.POLineID;
			newRow.InventoryCode = SelectedLine.InventoryCode;
			newRow.ManufactureNbr = SelectedLine.ManufactureNbr;
			newRow.PriceEach = SelectedLine.PriceEach;
			newRow.Quantity = -((SelectedLine.Quantity ?? 0) + amount);
			newRow.Description = "Return - " + SelectedLine.Description;
			// The memo names the inventory code when there is one; otherwise it falls back to the
			// MPN and description.
			newRow.MemoText = string.IsNullOrEmpty(SelectedLine.InventoryCode) ?
				"Return for item " + newRow.ManufactureNbr + " " + newRow.Description :
				"Return for inventory code " + newRow.InventoryCode;
			var lineNumber = CurrentItem.POLine.Rows.Max(mx => mx.POLineNumber);
			newRow.POLineNumber = lineNumber + 1;
			newRow.OldLine = newRow.POLineNumber;
			SelectedLine = newRow;
			// Brings the new row into view when the view is the purchase orders window.
			if (WpfWindow is PurchaseOrdersWindow win)
			{
				win.PoLinesGrid.ExpandAndScrollToRecord(newRow);
			}
		}
		catch (Exception exception)
		{
			HideBusy(true);
			_logger?.LogError(exception, "Error adding the return.");
			WpfMessageBox.Show(WpfWindow, "Error adding the return.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
		}
	}

	/// <summary>
	/// Stops if the record has pending changes, so the PDF reflects saved data. The file is written
	/// under a random name in the local temp folder and then opened in the viewer under a readable
	/// name.
	/// </summary>
	[RelayCommand]
	private async Task PrintPurchaseOrderAsync()
	{
		if (CurrentItem != null)
		{
			if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
			{
				return;
			}

			try
			{
				ShowBusy("Generating purchase order PDF");
				var builder = new PurchaseOrderPdfDocumentBuilder(WahooConnection, PrintInventoryBarcodes);

				var destFile = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, $"{Path.GetFileNameWithoutExtension(Path.GetRandomFileName())}.pdf");
				if (await builder.BuildPurchaseOrderPdf(destFile, [CurrentItem]))
				{
					var pdfViewer = new StartCogPdfViewer(destFile, null, $"Purchase Order {CurrentItem.PONumber}.pdf");
					pdfViewer.DisplayPdf();
				}
			}
			catch (Exception exception)
			{
				WpfMessageBox.Show(WpfWindow, "There was an issue printing the selected Purchase Order.", "Issue Printing Purchase Order", MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
			}

			// Reached after both success and a caught failure, so the busy indicator is always
			// cleared.
			HideBusy();
		}
		else
		{
			WpfMessageBox.Show(WpfWindow, "No Purchase Order selected.", "No Purchase Order To Print", MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}

	/// <summary>
	/// Adds a blank line numbered one past the current maximum and tied to the header's number and
	/// id. OnAddAsync calls this, so every new PO starts with one line.
	/// </summary>
	[RelayCommand]
	private void AddPoLine()
	{
		if (!UserCanEdit || CurrentItem?.POLine == null || CurrentItem.IsDataReadOnly)
		{
			return;
		}

		try
		{
			UpdatePoLineNumbers();
			var newRow = CurrentItem.POLine.NewRow();
			newRow.PONumber = CurrentItem.PONumber;
			newRow.POHeaderId = CurrentItem.POHeaderId;
			var lineNumber = CurrentItem.POLine.Rows.Max(mx => mx.POLineNumber);
			newRow.POLineNumber = lineNumber + 1;
			newRow.OldLine = newRow.POLineNumber;
			SelectedLine = newRow;
			if (SelectedLine != null)
			{
				if (WpfWindow is PurchaseOrdersWindow win)
				{
					win.PoLinesGrid.ExpandAndScrollToRecord(SelectedLine);
				}
			}
		}
		catch (Exception exception)
		{
			_logger?.LogError(exception, "There was an issue with adding a new purchase order line.");
			WpfMessageBox.Show(WpfWindow, "There was an issue with adding a new purchase order line. Please try again.", "Adding Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
		}
	}

	/// <summary>
	/// Unsaved lines are removed and renumbered straight away. A return line is deleted on its own.
	/// A source line with returns needs confirmation; on Yes, saved returns are marked deleted,
	/// while unsaved ones are just removed from the collection.
	/// </summary>
	[RelayCommand]
	private async Task DeletePoLineAsync(POLines param)
	{
		if (CurrentItem?.POLine == null || await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected line?", "WelraBex", MenuId.PurchaseOrders) == false)
		{
			return;
		}

		try
		{
			if (param.IsNewRecord())
			{
				CurrentItem.POLine.DeleteRow(param);
				UpdatePoLineNumbers();
				return;
			}

			if (param.IsReturn)
			{
				CurrentItem.POLine.DeleteRow(param);
			}
			else
			{
				var rows = CurrentItem.POLine.Rows.Where(wh => wh.OriginalPoId == param.POLineID).ToList();
				if (rows.Count > 0)
				{
					ShowBusy("Deleting PO line");
					var result = WpfMessageBox.Show(WpfWindow, $"Deleting the PO line will remove all the returns tied to this line.{Environment.NewLine}Do you wish to continue?",
						"Returns Deletion", MessageBoxButton.YesNo, MessageBoxImage.Warning);
					if (result != MessageBoxResult.Yes)
					{
						HideBusy();
						return;
					}

					// removing returns
					CurrentItem.POLine.Rows.SuppressChangeNotifications = true;
					CurrentItem.POLine.DeleteRow(param);
					CurrentItem.POLine.DeleteRows(rows.Where(wh => !wh.IsNewRecord()));
					CurrentItem.POLine.Rows.RemoveRange(rows.Where(wh => wh.IsNewRecord()));
					CurrentItem.POLine.Rows.SuppressChangeNotifications = false;
					HideBusy();
				}
				else
				{
					CurrentItem.POLine.DeleteRow(param);
				}
			}

			UpdatePoLineNumbers();
		}
		catch (Exception exception)
		{
			_logger?.LogError(exception, "There was an issue with deleting the PO line.");
			WpfMessageBox.Show(WpfWindow, "There was an issue with deleting the PO line. Please try again.", "Deletion Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
		}
	}

	/// <summary>
	/// Opens the address window modally, passing -1 when no address id is given. It then reloads
	/// the category 1 addresses sorted by display text, with a blank entry first. The header's
	/// ship-to and bill-to ids are held across the reload and written back afterwards.
	/// </summary>
	[RelayCommand]
	private async Task AddNewAddressAsync(int? addressId)
	{
		if (!CanOpenAddressMaint)
		{
			WpfMessageBox.Show(WpfWindow, "You do not have permission to open Purchase Order Address." + Environment.NewLine + "Please contact your administrator.",
				"Permission Denied", MessageBoxButton.OK, MessageBoxImage.Error);
			return;
		}

		var window = GaltezaWindowService.CogLoadWindow<AddressWindow>(WpfWindow, new Tuple<int, int>(1, addressId ?? -1), null, false);

		if (window is AddressWindow { BaseWindowViewModel : AddressViewModel vm })
		{
			var holdBillAddId = CurrentItem?.BillToAddressId;
			var holdShipAddId = CurrentItem?.ShipToAddressId;
			ShowBusy(string.Empty);

			if (window is AddressWindow aw)
			{
				aw.ShowMainWindowButton = Visibility.Collapsed;
				aw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				aw.SaveWindowPosition = false;
				aw.ShowMinimizeButton = false;
			}

			window.Hide();
			window.ShowDialog();
			HideBusy();
			try
			{
				// The record status is captured before the reload so it can be restored after the
				// ids are reassigned.
				var wahooState = CurrentItem?.WahooModified ?? WahooRecordStatus.Current;
				AddressTable.Rows.SuppressChangeNotifications = true;
				await AddressTable.PrepareWahooQueryAndReadResults($"select * from {nameof(Address)} where Category = 1");
				AddressTable.Rows.Sort(ee => ee.FullAddressForDisplay, StringComparer.Ordinal);
				// The added first entry is forced to id 0 with blank code and name, giving the "no
				// address" choice that a save converts to null.
				AddBlankItemToCollection(AddressTable.Rows);
				if (AddressTable.Rows.Count != 0)
				{
					AddressTable.Rows[0].AddressId = 0;
					AddressTable.Rows[0].AddressCode = string.Empty;
					AddressTable.Rows[0].Name = string.Empty;
				}

				AddressTable.Rows.SuppressChangeNotifications = false;
				if (CurrentItem != null)
				{
					CurrentItem.ShipToAddressId = holdShipAddId;
					CurrentItem.BillToAddressId = holdBillAddId;
					// When an id is present, the status captured earlier is put back, so the
					// header's modification status stays as it was before the dialog.
					if (CurrentItem.BillToAddressId > 0)
					{
						CurrentItem.WahooModified = wahooState;
					}

					if (CurrentItem.ShipToAddressId > 0)
					{
						CurrentItem.WahooModified = wahooState;
					}
				}
			}
			catch (Exception ex)
			{
				HideBusy();
				_logger?.LogError(ex, "There was an issue with loading the address table.");
				WpfMessageBox.Show(WpfWindow,
					"There was an issue with loading the address table. Please try again.",
					"Adding Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
			}
		}
	}

	/// <summary>
	/// Adds line table changes to the base header check, so edited lines alone count as unsaved
	/// work.
	/// </summary>
	public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
	{
		if (base.CheckIfWahooRecordHasPendingChanges(record))
		{
			return true;
		}

		if (record is POHeader po)
		{
			return po.POLine != null && po.POLine.HasChanges();
		}

		return false;
	}

	/// <summary>
	/// Prompts about unsaved changes before starting. DataGridBeginUpdate here is matched by the
	/// end calls in OnSaveChangesAsync or OnCancelAddAsync. The lines table is prepared with an id
	/// of -1 to get an empty line set; the header receives today's dates and the remembered
	/// addresses. Focus moves to the date field at input priority after the first line is added.
	/// </summary>
	public override async Task OnAddAsync()
	{
		if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
		{
			return;
		}

		_holdPreviousRecord = CurrentItem;
		await base.OnAddAsync();

		State = BaseWindowValues.New;
		IsAdding = true;
		DataGridBeginUpdate();
		var newRow = PoHeaderTable.NewRow();
		newRow.PODate = DateTime.Today;
		newRow.POPostDate = newRow.PODate;
		newRow.POCompleteFlag = false;
		newRow.OrderedBy = StaticData.GaltezaUserLastName;
		newRow.POLine = new WahooTable<POLines>();
		WahooTableConfiguration(newRow.POLine);
		await newRow.POLine.PrepareWahooQueryOnly($"SELECT * FROM {nameof(POLines)} WHERE POLineID = -1");
		newRow.ShipToAddressId = _mostRecentShipToId;
		newRow.BillToAddressId = _mostRecentBillToId;
		newRow.WahooModified = WahooRecordStatus.New;
		CurrentItem = newRow;
		AddPoLine();
		if (WpfWindow is PurchaseOrdersWindow win)
		{
			await Application.Current.Dispatcher.InvokeAsync(() => win.PoDateEdit.Focus(), DispatcherPriority.Input);
		}
	}

	/// <summary>
	/// Clears the new lines, undoes the header, closes the grid update opened by OnAddAsync and
	/// returns to the record shown before Add.
	/// </summary>
	public override async Task OnCancelAddAsync(POHeader po)
	{
		if (po == null || await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", "WelraBex", MenuId.PurchaseOrders) == false)
		{
			return;
		}

		po.POLine?.Rows.Clear();
		UndoTableChanges(PoHeaderTable, po, true);
		DataGridEndUpdate();
		await SetCurrentItem(_holdPreviousRecord);
		_holdPreviousRecord = null;
		await base.OnCancelAddAsync(po);
	}

	/// <summary>
	/// Requires rights to inventory documents, which are checked separately from PO rights. Those
	/// rights and the header id are sent with an Open command to the document window.
	/// </summary>
	public override async Task OnDocManagementAsync()
	{
		if (CurrentItem != null)
		{
			try
			{
				var hasAccess = SecurityRepository.GetUserSecurityRightsForMenuItem(out var userCanEdit, out var userCanDelete, MenuId.Inventory_Documents);
				if (!hasAccess)
				{
					WpfMessageBox.Show(WpfWindow, "You do not have permission to open Document Management for Inventory." + Environment.NewLine + "Please contact your administrator.",
						"Permission Denied", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				ShowBusy("Loading Document Management");
				IsDocAvailable = true;
				_documentDataForIpc.RefType1 = (byte)DocumentRefTypes.PurchaseOrder;
				_documentDataForIpc.RefInt1 = CurrentItem?.POHeaderId ?? 0;
				_documentDataForIpc.Soe = "INV";
				_documentDataForIpc.UserCanEdit = userCanEdit;
				_documentDataForIpc.UserCanDelete = userCanDelete;
				_documentDataForIpc.Command = DocumentCommands.Open;
				await SendCallIpcToDocumentWindow(_documentDataForIpc, true);
				await base.OnDocManagementAsync();

				HideBusy();
			}
			catch (Exception exception)
			{
				_logger?.LogError(exception, "There was an issue with loading document management.");
				WpfMessageBox.Show(WpfWindow, "There was an issue with loading document management.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
				HideBusy(true);
			}
		}
		else
		{
			WpfMessageBox.Show(WpfWindow, "No purchase order was selected.", "No Purchase Order Selected", MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}

	/// <summary>
	/// A new record is only removed locally. A saved record has its lines and then its header
	/// deleted inside one transaction; any failure rolls back, reloads, restores the grid position
	/// and rethrows to the outer handler, which reports the error.
	/// </summary>
	public override async Task OnDeleteAsync(POHeader param)
	{
		if (param == null)
		{
			return;
		}

		ShowBusy("Deleting purchase order");
		try
		{
			if (await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.PurchaseOrders) == false)
			{
				HideBusy();
				return;
			}

			if (param.IsNewRecord())
			{
				PoHeaderTable.Rows.Remove(param);
				await OnFirstAsync();
				// After moving to the first record, add mode follows whether that record is itself
				// unsaved.
				IsAdding = CurrentItem?.IsNewRecord() ?? false;
				return;
			}

			var holdIndex = GetDataGridIndex;
			var transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
			try
			{
				if (param.POLine != null)
				{
					param.POLine.Rows.SuppressChangeNotifications = true;
					param.POLine.DeleteRows(param.POLine.Rows);
					param.POLine.Rows.SuppressChangeNotifications = false;
					await param.POLine.UpdateAsync(transId);
				}

				PoHeaderTable.DeleteRow(param);
				await PoHeaderTable.UpdateAsync(transId);
				await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
			}
			catch
			{
				await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
				await OnRefreshAsync(false);
				SetDataGridIndex(holdIndex);
				throw;
			}

			SetDataGridIndex(holdIndex);
			State = BaseWindowValues.Search;
			IsAdding = false;
			await base.OnDeleteAsync(param);
		}
		catch (Exception exception)
		{
			HideBusy(true);
			_logger?.LogError(exception, "There was an issue with deleting the selected purchase order.");
			WpfMessageBox.Show(WpfWindow, "There was an issue with deleting the selected purchase order. Please try again.",
				"Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
		}
		finally
		{
			HideBusy(true);
		}
	}

	/// <summary>
	/// Refreshes the header row, links the ship-to, bill-to and vendor from the cached tables, and
	/// reloads the lines by line number. Received quantities are then summed per inventory code
	/// from GL rows for this PO number. Example: rows of 4 and 6 for code ABC give QtyReceived 10
	/// and the latest EffDate. If the header no longer exists, its lines are deleted and the header
	/// is dropped from the grid.
	/// </summary>
	public override async Task OnReloadRecordAsync(POHeader? po)
	{
		if (po == null || po.IsNewRecord())
		{
			return;
		}

		try
		{
			ShowBusy("Loading purchase order");
			await base.OnReloadRecordAsync(po);
			await PoHeaderTable.RefreshRow(po, "SELECT * FROM POHeader");
			po.ShipTo = AddressTable.Rows.FirstOrDefault(fd => fd.AddressId == po.ShipToAddressId);
			po.BillTo = AddressTable.Rows.FirstOrDefault(fd => fd.AddressId == po.BillToAddressId);
			po.VendorRecord = VendTable.Rows.FirstOrDefault(fd => fd.VndCode.Equals(po.VendorCode, StringComparison.OrdinalIgnoreCase));
			// An existing lines table is reused; a new one is created only when none is attached.
			po.POLine ??= new WahooTable<POLines>();
			WahooTableConfiguration(po.POLine);
			po.POLine.Rows.SuppressChangeNotifications = true;
			await po.POLine.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(POLines)} WHERE POHeaderId = {po.POHeaderId} ORDER BY POLineNumber");
			using var qtyTable = new WahooTable<SubGlTrans>();
			WahooTableConfiguration(qtyTable);
			await qtyTable.PrepareWahooQueryAndReadResults("SELECT IQ.InvCode, SUM(COALESCE(IQ.Qty, 0)) AS QtyReceived, SUM(COALESCE(IQ.Amount, 0)) AS Amount, MAX(IQ.EffDate) AS DateReceived " +
				$"FROM (SELECT Qty, Amount, InvCode, EffDate FROM GLTrans WHERE SOE IN ('AP', 'INV') AND SOEType IN ('DST', 'RCV') AND PONbr = '{po.PONumber}' AND InvCode IS NOT NULL AND InvCode <> '') AS IQ " +
				"GROUP BY IQ.InvCode");

			foreach (var qtyRow in qtyTable.Rows)
			{
				// Totals go to the first non-return line with the matching code, compared
				// case-insensitively; codes with no such line are skipped.
				var poRow = po.POLine.Rows.FirstOrDefault(fd => string.Equals(fd.InventoryCode, qtyRow.InvCode, StringComparison.OrdinalIgnoreCase) && !fd.IsReturn);
				if (poRow != null)
				{
					poRow.QtyReceived = qtyRow.QtyReceived;
					poRow.DateReceived = qtyRow.DateReceived;
					poRow.WahooModified = WahooRecordStatus.CurrentCheckConcurrency;
				}
			}

			// Sets the baselines that line moves and rejected item changes revert to.
			foreach (var row in po.POLine.Rows)
			{
				row.OldLine = row.POLineNumber;
				row.OldCode = row.InventoryCode;
			}

			po.POLine.Rows.SuppressChangeNotifications = false;
		}
		catch (WahooReadIndexNotFoundException)
		{
			if (po.POLine != null)
			{
				po.POLine.Rows.SuppressChangeNotifications = true;
				po.POLine.DeleteRows(po.POLine.Rows);
				po.POLine.Rows.SuppressChangeNotifications = false;
				await po.POLine.DeleteRecords();
			}

			PoHeaderTable.Rows.Remove(po);
		}
		catch (Exception exception)
		{
			HideBusy(true);
			State = BaseWindowValues.Search;
			_logger?.LogError(exception, "Cannot refresh the current record because it was not found.");
			WpfMessageBox.Show(WpfWindow, "Cannot refresh the current record because it was not found.", "Refresh Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
		}
		finally
		{
			// Runs on every path, so the number display and busy state are refreshed even after
			// errors.
			OnPropertyChanged(nameof(PoNumberDisplay));
			HideBusy();
		}
	}

	/// <summary>
	/// Stops if the current record has unsaved changes. Otherwise it reloads all four tables and
	/// reselects the previous header by id. The query's upper bound is the day after EndDate and
	/// exclusive, so an EndDate of the 15th includes all of the 15th. Open POs, including those
	/// with a null flag, sort before complete ones, and then by PO number descending.
	/// </summary>
	public override async Task OnRefreshAsync(bool reload)
	{
		var currentItemIndex = CurrentItem?.POHeaderId;
		try
		{
			if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
			{
				return;
			}

			CurrentItem = null;
			ShowBusy("Loading purchase orders");
			await base.OnRefreshAsync(reload);
			DataGridBeginUpdate();

			BeginDate ??= (StaticData.SysFiscalYearStartDate ?? DateTime.Now).AddYears(-2);
			EndDate ??= DateTime.Today;
			// An inverted range resets both dates to their defaults rather than swapping them.
			if (EndDate < BeginDate)
			{
				BeginDate = (StaticData.SysFiscalYearStartDate ?? DateTime.Now).AddYears(-2);
				EndDate = DateTime.Today;
			}

			PoHeaderTable.Rows.SuppressChangeNotifications = true;
			VendTable.Rows.SuppressChangeNotifications = true;
			InventorTable.Rows.SuppressChangeNotifications = true;
			AddressTable.Rows.SuppressChangeNotifications = true;
			await PoHeaderTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(POHeader)} WHERE" +
				$" PODate >= '{BeginDate.GetValueOrDefault(DateTime.Today).ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND PODate < '{EndDate.GetValueOrDefault(DateTime.Today).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'" +
				" ORDER BY COALESCE(POCompleteFlag, 0), PONumber DESC");
			await VendTable.PrepareWahooQueryAndReadResults("Select * from VendFile");
			await AddressTable.PrepareWahooQueryAndReadResults($"Select * from {nameof(Address)} where Category=1");
			await InventorTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(Inventor)} ORDER BY ActiveStatus, Code");
			// Lookups are linked in parallel; each iteration writes only to its own header.
			PoHeaderTable.Rows.AsParallel().ForAll(poh =>
			{
				poh.ShipTo = AddressTable.Rows.FirstOrDefault(fd => fd.AddressId == poh.ShipToAddressId);
				poh.BillTo = AddressTable.Rows.FirstOrDefault(fd => fd.AddressId == poh.BillToAddressId);
				poh.VendorRecord = VendTable.Rows.FirstOrDefault(fd => fd.VndCode.Equals(poh.VendorCode, StringComparison.OrdinalIgnoreCase));
			});
			// The blank vendor and address rows are inserted after linking, so no header is linked
			// to them.
			var blankVendor = new VendFile() { VendFileId = 0 };
			VendTable.Rows.Insert(0, blankVendor);
			var blankAddress = new Address() { AddressId = 0 };
			AddressTable.Rows.Insert(0, blankAddress);
			AddressTable.Rows.SuppressChangeNotifications = false;
			PoHeaderTable.Rows.SuppressChangeNotifications = false;
			VendTable.Rows.SuppressChangeNotifications = false;
			InventorTable.Rows.SuppressChangeNotifications = false;
			DataGridEndUpdate();
			// A PO number passed at load is selected once and then cleared, so later refreshes
			// fall back to the previous header id.
			if (_poNumber > 0)
			{
				await SetCurrentItem(PoHeaderTable.Rows.FirstOrDefault(fd => fd.PONumber == _poNumber));
				_poNumber = 0;
			}
			else
			{
				await SetCurrentItem(PoHeaderTable.Rows.FirstOrDefault(fd => fd.POHeaderId == currentItemIndex));
			}

			OnPropertyChanged(nameof(CanDeleteItem));
			HideBusy();
		}
		catch (Exception exception)
		{
			State = BaseWindowValues.Search;
			HideBusy();
			_logger?.LogError(exception, "There was a problem loading the purchase orders.");
			WpfMessageBox.Show(WpfWindow, "There was a problem loading the purchase orders.", "Refresh Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
		}
	}

	/// <summary>
	/// Clears grid and drop-down filters and the line selection. The new header is reloaded only
	/// when it has no unsaved changes, so pending edits are not overwritten. Toolbar buttons follow
	/// whether CurrentItem is set, and the reserve-number command is re-queried.
	/// </summary>
	public override async Task OnCurrentItemChangedAsync(POHeader? oldValue, POHeader? newValue)
	{
		OnPropertyChanged(nameof(PoNumberDisplay));
		if (WpfWindow is PurchaseOrdersWindow win)
		{
			win.PoLinesGrid.ClearFilters();
			win.MultiColumnShipTo.GetDropDownGrid()?.ClearFilters();
			win.MultiColumnVen.GetDropDownGrid()?.ClearFilters();
		}

		SelectedLine = null;
		UserApprove = false;
		if (newValue != null)
		{
			if (!CheckIfWahooRecordHasPendingChanges(newValue))
			{
				await OnReloadRecordAsync(newValue);
			}

			if (newValue.POLine != null)
			{
				// When the approval limit is null, the comparison is false, so only users with
				// delete rights can approve.
				if (UserCanDelete || newValue.POLine.Rows.Sum(sm => sm.Amount ?? 0) <= AppSettings.SysPOApproveLimit)
				{
					UserApprove = true;
				}
			}
		}

		if (CustomMaintToolbarButtons != null)
		{
			if (CurrentItem == null)
			{
				foreach (var mtb in CustomMaintToolbarButtons)
				{
					mtb.Enabled = false;
				}
			}
			else
			{
				foreach (var mtb in CustomMaintToolbarButtons)
				{
					mtb.Enabled = true;
				}
			}
		}

		IsDocAvailable = await CheckIfDocumentExists("INV", DocumentRefTypes.PurchaseOrder, CurrentItem?.POHeaderId);
		ReserveNextPoNumberCommand.NotifyCanExecuteChanged();
		await base.OnCurrentItemChangedAsync(oldValue, newValue);
	}

	/// <summary>
	/// Validates, checks changed inventory codes, normalises addresses and dates, applies
	/// auto-approval and the PO number, writes the header and then the lines, and reloads. Returns
	/// false on validation failure or error; in every case the reserve command is re-queried.
	/// </summary>
	public override async Task<bool> OnSaveChangesAsync(POHeader? param, bool showSuccessMessage, bool stayOnRecord)
	{
		if (param == null)
		{
			return false;
		}

		try
		{
			ShowBusy("Saving Record");

			// Check if record is valid. 
			// Need to do this because the cost for example is bound to oldValue instead of newValue if changed from keyboard, not on lostfocus.
			if (!ValidateRecord(param))
			{
				// get the reasons
				// Write the reasons for the invalid data
				var reason = string.Empty;
				// Seven problems, for example, show the first five followed by "Plus 2 additional
				// issues".
				if (_invalidFields.Count <= 5)
				{
					reason = string.Join(Environment.NewLine, _invalidFields);
				}
				else
				{
					reason = string.Join(Environment.NewLine, _invalidFields.Take(5));
					reason += $"{Environment.NewLine}Plus {_invalidFields.Count - 5} additional issues";
				}

				HideBusy();
				WpfMessageBox.Show(WpfWindow,
					$"There is incorrect data in the current purchase order. Please resolve the following problems: {Environment.NewLine}{reason}.",
					"WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}

			// Only lines whose inventory code differs from the table's original value are checked
			// against the cached inventory list; codes missing from that list pass.
			if (param.POLine != null)
			{
				foreach (var poLine in param.POLine.Rows)
				{
					if (poLine.HasPendingChanges() && !string.IsNullOrEmpty(poLine.InventoryCode))
					{
						var holdValue = param.POLine.GetColumnOriginalValue(poLine, nameof(POLines.InventoryCode));
						if (!poLine.InventoryCode.Equals(holdValue))
						{
							var inv = InventorTable.Rows.FirstOrDefault(fd => fd.Code.Equals(poLine.InventoryCode, StringComparison.OrdinalIgnoreCase));
							if (inv != null && inv.ActiveStatus == "I")
							{
								HideBusy();
								WpfMessageBox.Show(WpfWindow, $"Inventory item {poLine.InventoryCode} is inactive.{Environment.NewLine}Please select a active inventory item.",
									"Inactive Inventory Item", MessageBoxButton.OK,
									MessageBoxImage.Error);
								return false;
							}
						}
					}
				}
			}

			DataGridBeginUpdate();
			// An id of 0, which is the blank entry, is stored as null. A real id becomes the
			// default for the next new PO and is saved to the ini file.
			if (param.BillToAddressId == 0)
			{
				param.BillToAddressId = null;
			}
			else if (param.BillToAddressId != null)
			{
				_mostRecentBillToId = param.BillToAddressId;
				if (_mostRecentBillToId != 0)
				{
					_iniFile.IniWriteValue("USERSETTINGS", "InventoryBillToAddressId", $"{_mostRecentBillToId}");
				}
			}

			if (param.ShipToAddressId == 0)
			{
				param.ShipToAddressId = null;
			}
			else if (param.ShipToAddressId != null)
			{
				_mostRecentShipToId = param.ShipToAddressId;
				if (_mostRecentShipToId != 0)
				{
					_iniFile.IniWriteValue("USERSETTINGS", "InventoryShipToAddressId", $"{_mostRecentShipToId}");
				}
			}

			// set the default value if there is no value set
			param.POCompleteFlag ??= false;
			// A post date or PO date whose minute is not zero is cut to its date.
			if (param.POPostDate.GetValueOrDefault(DateTime.Today).Minute != 0)
			{
				param.POPostDate = param.POPostDate.GetValueOrDefault().Date;
			}

			if (param.PODate.Minute != 0)
			{
				param.PODate = param.PODate.Date;
			}

			// Auto approval of POs
			var isAutoApproved = false;
			// The total is null when there are no lines, which makes the limit comparison false.
			// Example: a limit of 500 and lines totalling 420 on an unapproved PO set both
			// approval levels to auto-approved with today's date.
			var totalPoCost = param.POLine?.Rows.Sum(sm => sm.Amount ?? 0);

			if (AppSettings.SysPOApproveLimit.HasValue && totalPoCost <= AppSettings.SysPOApproveLimit && !param.ApprovedFlag)
			{
				param.ApprovedFlag = true;
				param.ApprovedBy = "Auto Approve";
				param.ApprovedDate = DateTime.Today;
				param.ApprovedFlag2 = true;
				param.ApprovedBy2 = param.ApprovedBy;
				param.ApprovedDate2 = param.ApprovedDate;
				UserApprove = true;
				isAutoApproved = true; // confirms auto-approval happened
			}

			// A number is drawn only for a new record that has no reserved number.
			if (param.IsNewRecord() && param.PONumber <= 0)
			{
				// Get the next PO number.
				param.PONumber = await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, "INV");
			}

			// The header is written first; its PONumber and POHeaderId are then copied to every
			// line before the lines are written.
			await PoHeaderTable.UpdateAsync(param);
			if (param.POLine != null)
			{
				// update all the lines to have the po number.
				foreach (var row in param.POLine.Rows)
				{
					row.PONumber = param.PONumber;
					row.POHeaderId = param.POHeaderId;
					// A non-inventory line with zero received is stored with no received quantity.
					if (string.IsNullOrEmpty(row.InventoryCode) && row.QtyReceived == 0)
					{
						row.QtyReceived = null;
					}
				}

				await param.POLine.UpdateAsync();
			}

			_holdPreviousRecord = null;
			// Reloading brings back the stored values and the received totals from GL rows.
			await OnReloadRecordAsync(param);
			if (IsAdding)
			{
				// A new PO inside the loaded date range stays in the grid, and the two sorts
				// follow the refresh query's order. Outside that range, the PO is removed from the
				// grid and not reselected.
				if (BeginDate.HasValue && param.PODate >= BeginDate && param.PODate < EndDate.GetValueOrDefault(DateTime.Now).AddDays(1).Date)
				{
					PoHeaderTable.Rows.Sort(po => -po.PONumber, Comparer<int>.Default);
					PoHeaderTable.Rows.Sort(po => po.POCompleteFlag ?? false, Comparer<bool>.Default);
				}
				else
				{
					// Make sure the tabbing goes back to the search page and close down the window.
					// Remove the new record when doing this.
					var newRecord = CurrentItem;
					CurrentItem = null;
					if (newRecord != null)
					{
						PoHeaderTable.Rows.Remove(newRecord);
					}

					stayOnRecord = false;
				}
			}

			var wasAdding = IsAdding;
			IsAdding = false;
			DataGridEndUpdate();
			// A save that ends an add closes the grid update opened by OnAddAsync as well as the
			// one opened above.
			if (wasAdding) DataGridEndUpdate();
			if (stayOnRecord)
			{
				await SetCurrentItem(param);
			}

			if (showSuccessMessage)
			{
				await ShowSaveConfirmationAsync(WpfWindow,
					isAutoApproved // appears only if auto-approved
						? $"The changes made to this purchase order have been saved successfully.{Environment.NewLine}The purchase order has been automatically approved."
						: "The changes made to this purchase order have been saved successfully.",
					"Changes saved successfully", MenuId.PurchaseOrders);
			}

			HideBusy(true);
			return true;
		}
		catch (Exception exception)
		{
			State = BaseWindowValues.Search;
			HideBusy(true);
			_logger?.LogError(exception, " Error saving the record.");
			WpfMessageBox.Show(WpfWindow, " There was an issue saving the record.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
			return false;
		}
		finally
		{
			ReserveNextPoNumberCommand.NotifyCanExecuteChanged();
		}
	}

	/// <summary>
	/// Parses an optional PO number to select, loads rights, configures the tables, binds the grid
	/// and refreshes. Remembered bill-to and ship-to ids are kept only if they exist in the freshly
	/// loaded addresses. If loading fails, the window is marked loaded and closed.
	/// </summary>
	public override async Task OnLoadedAsync(object? passed)
	{
		try
		{
			await base.OnLoadedAsync(passed);
			if (passed != null)
			{
				// A value that does not parse leaves _poNumber at 0, so the refresh selects
				// normally.
				int.TryParse(passed.ToString(), out _poNumber);
			}

			RefreshUserSecurityRights(MenuId.PurchaseOrderPost);
			CanOpenAddressMaint = SecurityRepository.GetUserSecurityRightsForMenuItem(out _, out _, MenuId.Utility_Addresses);
			WahooTableConfiguration(PoHeaderTable);
			WahooTableConfiguration(VendTable);
			WahooTableConfiguration(InventorTable);
			WahooTableConfiguration(AddressTable);
			GridItemsSource = PoHeaderTable.Rows;
			State = BaseWindowValues.Search;
			ShowBusy("Loading purchase orders");
			await OnRefreshAsync(false);

			var billToAddressId = _iniFile.IniReadValue("USERSETTINGS", "InventoryBillToAddressId").SafeConvertStringToInt();
			var shipToAddressId = _iniFile.IniReadValue("USERSETTINGS", "InventoryShipToAddressId").SafeConvertStringToInt();
			_mostRecentBillToId = AddressTable.Rows.FirstOrDefault(fd => fd.AddressId == billToAddressId)?.AddressId;
			_mostRecentShipToId = AddressTable.Rows.FirstOrDefault(fd => fd.AddressId == shipToAddressId)?.AddressId;

			// Search form window should be always on top by default
			SearchWindowOnTop();
			HideBusy(true);
		}
		catch (Exception exception)
		{
			HideBusy(true);
			_logger?.LogError(exception, "Unable to load Purchase Orders.");
			WpfMessageBox.Show(WpfWindow, "Unable to load Purchase Orders.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
			IsLoadedCompleted = true;
			WpfWindow.Close();
		}
	}
}
