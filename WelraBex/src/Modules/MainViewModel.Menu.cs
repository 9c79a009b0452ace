using System.Reflection;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.SharedView;

namespace WelraBex.Modules;

/// <summary>
/// The command the main menu's entries bind: it opens the entry's target from MenuDispatchMap.
/// </summary>
public partial class MainViewModel
{
	private static readonly MethodInfo ShowWindowMethod = typeof(GaltezaWindowService).GetMethod(nameof(GaltezaWindowService.CogShowWindow))!;

	[RelayCommand]
	private async Task OpenMenuItemAsync(MenuItem? menuItem)
	{
		if (menuItem == null || menuItem.IsRunning)
		{
			return;
		}

		MenuTarget target = MenuDispatchMap.Find(menuItem.MenuIdentifier);

		try
		{
			menuItem.IsRunning = true;

			switch (target.Kind)
			{
				case MenuTargetKind.Window:
					await OpenMenuWindowAsync(menuItem, target);
					break;

				case MenuTargetKind.Native:
					await OpenNativeFormAsync(menuItem);
					break;

				case MenuTargetKind.Report:
					// The report centre picks its section from the entry, and a command line the
					// native module left on an earlier request must not carry over.
					menuItem.ExecuteCommandLine = string.Empty;
					GaltezaWindowService.CogShowWindow<ReportCenterWindow>(WpfWindow, target.TagFor?.Invoke(menuItem), null, false, menuItem.MenuIdentifier);
					break;

				case MenuTargetKind.DocumentManager:
					await OpenDocumentsAsync(menuItem, target);
					break;

				default:
					WpfMessageBox.Show(WpfWindow, $"{menuItem.DisplayName} is not available.", SystemText.CaptionAppName, MessageBoxButton.OK, MessageBoxImage.Information);
					break;
			}
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "Unable to open menu item {MenuId}.", menuItem.MenuIdentifier);
			WpfMessageBox.Show(WpfWindow, $"Unable to open {menuItem.DisplayName}.", SystemText.CaptionAppName, MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
		}
		finally
		{
			menuItem.IsRunning = false;
		}
	}

	/// <summary>
	/// An entry limited to one user at a time takes its lock row first; a row held elsewhere stops
	/// it, and the window's close removes this one (GaltezaBaseViewModel, by WindowMenuId).
	/// </summary>
	private async Task OpenMenuWindowAsync(MenuItem menuItem, MenuTarget target)
	{
		Type? windowType = MenuDispatchMap.FindWindowType(target);
		if (windowType == null)
		{
			WpfMessageBox.Show(WpfWindow, $"{menuItem.DisplayName} is not available.", SystemText.CaptionAppName, MessageBoxButton.OK, MessageBoxImage.Information);
			return;
		}

		MenuLockMonitor? heldBy = await CheckIfMenuItemRestricted(target.Restricted, menuItem.MenuIdentifier, WahooConnection);
		if (heldBy != null)
		{
			string where = heldBy.UserId == StaticData.GaltezaUserId
				? $"You have it open on {(await GetOtherMachineLoggedIn(WahooConnection)) ?? heldBy.MachineName}."
				: $"It is open on {heldBy.MachineName} since {heldBy.EntryDate:g}.";
			WpfMessageBox.Show(WpfWindow, $"{menuItem.DisplayName} can only be used by one user at a time. {where}", SystemText.CaptionAppName, MessageBoxButton.OK, MessageBoxImage.Information);
			return;
		}

		object? window = ShowWindowMethod.MakeGenericMethod(windowType)
			.Invoke(null, [WpfWindow, target.TagFor?.Invoke(menuItem), null, false, (int?)menuItem.MenuIdentifier]);

		if (window == null && target.Restricted.Length > 0)
		{
			await UnlockMenuItemAsync(menuItem.MenuIdentifier, WahooConnection);
		}
	}

	/// <summary>
	/// A form of the native module, shown modally on its own thread with the user's rights on the
	/// entry (1 = allowed; null counts as allowed, as in the native callback). It is awaited, so the
	/// menu stays responsive and the module's callbacks can reach the UI thread while the form is open.
	/// </summary>
	private async Task OpenNativeFormAsync(MenuItem menuItem)
	{
		if (_delphiDispatcher == null)
		{
			WpfMessageBox.Show(WpfWindow, $"{menuItem.DisplayName} is not ready yet. Please try again in a moment.", SystemText.CaptionAppName, MessageBoxButton.OK, MessageBoxImage.Information);
			return;
		}

		byte bChange = (byte)(menuItem.CanChange != false ? 1 : 0);
		byte bDelete = (byte)(menuItem.CanDelete != false ? 1 : 0);
		string commandLine = menuItem.ExecuteCommandLine ?? string.Empty;
		DateTime today = DateTime.Today;

		IsDelphi = true;
		try
		{
			await _delphiDispatcher.InvokeAsync(() => DelphiInterop.GALTEZAFormModal(menuItem.MenuIdentifier, 0, commandLine, string.Empty, today, today, 0, 0, 0, 0, bChange, bDelete));
		}
		finally
		{
			IsDelphi = false;
		}
	}

	private async Task OpenDocumentsAsync(MenuItem menuItem, MenuTarget target)
	{
		// The Documents add-on gates these entries as it hides every window's Documents button.
		if (!StaticData.SysGaltezaDocumentsEnabled)
		{
			WpfMessageBox.Show(WpfWindow, $"{menuItem.DisplayName} is not available.", SystemText.CaptionAppName, MessageBoxButton.OK, MessageBoxImage.Information);
			return;
		}

		if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out bool userCanEdit, out bool userCanDelete, (MenuId)menuItem.MenuIdentifier))
		{
			WpfMessageBox.Show(WpfWindow, $"You do not have permission to open {menuItem.DisplayName}.{Environment.NewLine}Please contact your administrator.", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Stop);
			return;
		}

		// The document links window picks its module by the module's menu id in RefInt1.
		MenuId module = (MenuId)menuItem.MenuIdentifier switch
		{
			MenuId.CustomersDocuments => MenuId.Customers,
			MenuId.EquipmentDocuments => MenuId.Equipment,
			MenuId.FixedAssetsDocuments => MenuId.FixedAssets,
			MenuId.GeneralLedgerDocuments => MenuId.GeneralLedger,
			MenuId.HumanResourcesDocuments => MenuId.HumanResources,
			MenuId.InventoryDocuments => MenuId.Inventory,
			MenuId.PayablesDocuments => MenuId.Payables,
			MenuId.PayrollDocuments => MenuId.Payroll,
			_ => (MenuId)menuItem.MenuIdentifier
		};

		var documentData = new DocumentDataForIpc
		{
			RefType1 = (byte?)target.DocumentRefType,
			RefInt1 = (int)module,
			Soe = target.DocumentSoe,
			UserCanEdit = userCanEdit,
			UserCanDelete = userCanDelete,
			Command = DocumentCommands.ManageLinksHover
		};

		await SendCallIpcToDocumentWindow(documentData, true);
	}
}
