/*
 * Drives the main menu window and hosts a native module on its own STA thread, passing calls both
 * ways between the two. OnLoadedAsync verifies the license, builds the user's menu, clears this
 * machine's menu locks, offers to fix active journals and opens the IPC manager. Only then does it
 * set DllReadyInit, which lets _initGaltezaDll start InitGaltezaDllThread. That thread creates
 * function pointers for three callbacks, builds the license bits, calls GALTEZAInitialize and
 * signals DllInitFinished before pumping messages. Afterwards the native side calls delphiCallBack
 * to open WPF windows and reports, and GaltezaSettingsCallback to read or write settings, while
 * WPF code reaches the native side only through _delphiDispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CogUiFramework.CogUiBase.Help;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.Customers;
using WelraBex.Modules.Equipment;
using WelraBex.Modules.GeneralLedger;
using WelraBex.Modules.HumanResources;
using WelraBex.Modules.Inventory;
using WelraBex.Modules.Payables;
using WelraBex.Modules.Payroll;
using WelraBex.Modules.SharedView;
using WelraBex.Modules.Tools;
using WahooORM;

namespace WelraBex.Modules;

public partial class MainViewModel : GaltezaBaseViewModel
{
	/// <summary>
	/// Signalled by InitGaltezaDllThread once GALTEZAInitialize has returned; OnLoadedAsync waits on it
	/// before hiding the busy indicator.
	/// </summary>
	private static readonly EventWaitHandle DllInitFinished = new AutoResetEvent(false);
	/// <summary>
	/// Signalled at the end of OnLoadedAsync so the native thread is only created after the menu,
	/// locks and IPC manager are ready; _initGaltezaDll blocks on it until then.
	/// </summary>
	private static readonly EventWaitHandle DllReadyInit = new AutoResetEvent(false);

	/// <summary>
	/// Native signature for help requests. InitGaltezaDllThread binds it to HelpCallBackFunction,
	/// so help reached from native forms and from ShowMenuHelp takes the same path.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	private delegate void HelpCallback(int helpIndex);

	/// <summary>
	/// Native signature of the general request callback, bound to delphiCallBack. Both strings are
	/// marshalled as ANSI C strings, and the action and formId arguments choose what delphiCallBack
	/// does with the remaining values.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	private delegate void Callback(int formId, int action,
		[MarshalAs(UnmanagedType.LPStr)] string s1,
		[MarshalAs(UnmanagedType.LPStr)] string s2,
		DateTime d1, DateTime d2, int i1, int i2, long c1, long c2);

	/// <summary>
	/// Native signature of the settings callback, bound to GaltezaSettingsCallback. The set flag
	/// crosses as a single byte, and the returned string is marshalled back to the native side as
	/// an ANSI C string.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
	[return: MarshalAs(UnmanagedType.LPStr)]
	private delegate string MemoryCallback(int settingId, [MarshalAs(UnmanagedType.I1)] byte set,
		[MarshalAs(UnmanagedType.LPStr)] string value);

	/// <summary>
	/// Function pointers handed to GALTEZAInitialize. The matching delegate fields below keep the
	/// delegates rooted; if they were collected the native side would call into freed thunks.
	/// </summary>
	private nint _delphiCallBack;
	private nint _helpCallBack;
	private nint _memoryCallBack;
	private HelpCallback? _helpDelegate;
	private Callback? _callbackDelegate;
	private MemoryCallback? _memoryCallBackDelegate;

	/// <summary>
	/// Dispatcher of the STA thread that owns the native module. Every call into DelphiInterop goes
	/// through it, and it stays null until _initGaltezaDll finds it, so callbacks that arrive earlier
	/// are dropped.
	/// </summary>
	private Dispatcher? _delphiDispatcher;

	/// <summary>
	/// Null when the parameterless constructor is used, which is why every log call in the class
	/// goes through the null-conditional operator.
	/// </summary>
	private readonly ILogger<MainViewModel>? _logger;

	/// <summary>
	/// Set to true only in delphiCallBack, right before ExitCommand runs for the formId 0 / i1
	/// 12345 request.
	/// </summary>
	public bool IsDelphi { get; set; }

	/// <summary>
	/// Leaves _logger null, so logging is skipped for instances built this way.
	/// </summary>
	public MainViewModel()
	{
	}

	/// <summary>
	/// Backs the generated SelectedMenuItem property. MenuHeaderItemClicked sets it, and so does
	/// BuildMenuList on both its success path and its failure path.
	/// </summary>
	[ObservableProperty]
	private MenuItem selectedMenuItem;

	/// <summary>
	/// Reads StaticCode.UserMenuList on every access. BuildMenuList replaces that list object, so
	/// OnLoadedAsync raises PropertyChanged for this name by hand afterwards.
	/// </summary>
	public IEnumerable<MenuItem> MenuCategoryList
		=> StaticCode.UserMenuList;

	[ObservableProperty]
	private string menuTitle = string.Empty;

	/// <summary>
	/// Holds the text built by RefreshJournalStatus. It stays empty when the current user has no
	/// journal lock.
	/// </summary>
	[ObservableProperty]
	private string journalStatus = string.Empty;

	/// <summary>
	/// PostingMenuItemList, MaintenanceMenuItemList and UtilitiesMenuItemList hold the children of
	/// the selected top-level item whose MenuCategory is 1, 2 or 3. MenuHeaderItemClicked rebuilds
	/// all three.
	/// </summary>
	public SynchronizedObservableCollection<MenuItem> PostingMenuItemList { get; } = [];

	public SynchronizedObservableCollection<MenuItem> MaintenanceMenuItemList { get; } = [];

	public SynchronizedObservableCollection<MenuItem> UtilitiesMenuItemList { get; } = [];

	public MainViewModel(ILogger<MainViewModel> logger) : this()
	{
		_logger = logger;
	}

	/// <summary>
	/// An item already marked as favourite returns at once, so the controller is called only for
	/// items not yet in favourites.
	/// </summary>
	[RelayCommand]
	private async Task AddFavoritesAsync(MenuItem param, CancellationToken token)
	{
		if (param.IsFavorite)
		{
			return;
		}

		await GaltezaMenuController.AddFavoritesAsync(param, WahooConnection);
	}

	/// <summary>
	/// Asks the update service for the available versions, then checks the database version. Admins
	/// also get a database update check. The client version is compared, and stale local files are
	/// looked for. Each path that starts an update or installation closes the main window. The "up
	/// to date" message appears only when none of these checks found anything.
	/// </summary>
	[RelayCommand]
	private async Task CheckForUpdatesAsync()
	{
		try
		{
			ShowBusy("Checking For Updates");

			CheckVersionResults results = new();

			// This first call passes the real user id. When it returns false the method ends
			// without a message, and the finally block still hides the busy indicator.
			if (!await UpdateManager.CheckForUpdates(WpfWindow, _logger, WahooConnection, results, StaticData.GaltezaUserId))
			{
				return;
			}

			if (results.GaltezaVersions.Count == 0)
			{
				WpfMessageBox.Show(null, "There was a problem determining the available versions.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			// Takes the highest DBVersion row. A database above 8121 stops the client, because it
			// closes the main window.
			int dbVersion = await WahooConnection.ExecuteScalerAsync<int>("Select TOP(1) DBVersion FROM DBVersion ORDER BY DBVersion DESC");

			if (dbVersion > 8121)
			{
				WpfMessageBox.Show(null, "Your version of WelraBex is out of date with the current database version. WelraBex needs to close.", "Version Out Of Date", MessageBoxButton.OK, MessageBoxImage.Error);
				WpfWindow.Close();
				return;
			}

			bool manualUpdateAvailable = false;
			bool updateFound = false;
			
			if (StaticData.GaltezaUserIsAdmin && results.GaltezaVersions.Count > 0)
			{
				var checkForUpdates = await UpdateManager.CheckForDatabaseUpdates(WpfWindow, _logger, WahooConnection, results);
				// An update found suppresses the "up to date" message.
				updateFound = checkForUpdates.HasFlag(DbUpdateCheckResult.UpdateAvailable);
				// When a manual database update is available, the client version comparison below
				// is skipped.
				manualUpdateAvailable = (checkForUpdates & DbUpdateCheckResult.ManualUpdateAvailable) == DbUpdateCheckResult.ManualUpdateAvailable;

				// Installing means a database update is already under way. The window closes here,
				// before the client version is compared.
				if (checkForUpdates.HasFlag(DbUpdateCheckResult.Installing))
				{
					WpfWindow.Close();
					return;
				}
			}
			
			if (!manualUpdateAvailable)
			{
				var progVersion = results.GaltezaVersions.FirstOrDefault(fd => fd.GaltezaDb == 8121);

				var executingName = Assembly.GetExecutingAssembly().GetName().Version?.ToString();

				if (!string.Equals(progVersion?.GaltezaVersion, executingName, StringComparison.OrdinalIgnoreCase))
				{
					updateFound = true;
					var msgBoxResult = WpfMessageBox.Show(null, $"A new version of the WelraBex client is available.{Environment.NewLine}Would you like to update now?", "WelraBex", MessageBoxButton.YesNo, MessageBoxImage.Warning);

					if (msgBoxResult == MessageBoxResult.Yes)
					{
						// A Yes answer switches to a single-version update aimed at progVersion.
						// The check runs again with user id 0 before UpdateWindow opens.
						results.UpdateMode = UpdateCheckMode.Single;
						results.UpdateVersion = progVersion;

						if (!await UpdateManager.CheckForUpdates(WpfWindow, _logger, WahooConnection, results, 0))
						{
							WpfMessageBox.Show(null, "There was a problem checking for updates.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
							return;
						}

						GaltezaWindowService.CogShowDialog<UpdateWindow>(null, results);

						WpfWindow.Close();
						return;
					}
				}
			}

			// Any row in RemoteTable means local files differ from the remote set. The update then
			// runs in Auto mode without asking the user.
			if (results.RemoteTable.Rows.Count > 0)
			{
				WpfMessageBox.Show(WpfWindow, "Detected that your local files are out of date, attempting to update the system from the internet.", "Out of date files", (MessageBoxButton)5, MessageBoxImage.Information, MessageBoxResult.OK, 3);
				results.UpdateMode = UpdateCheckMode.Auto;
				GaltezaWindowService.CogShowDialog<UpdateWindow>(null, results);

				WpfWindow.Close();
				return;
			}

			// updateFound is true when either the admin database check or the client version
			// comparison found an update, so this message is skipped in both cases.
			if (!updateFound)
			{
				WpfMessageBox.Show(WpfWindow, "WelraBex is up to date.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
			}
		}
		catch (ActivityLoggingFailedException loggingEx)
		{
			// Each catch hides the busy indicator with true, and the finally block then calls
			// HideBusy again without an argument.
			HideBusy(true);
			_logger?.LogError(loggingEx, "There was an issue with writing the activity log.");
			WpfMessageBox.Show(WpfWindow, "There was an issue with writing the activity log.", "Activity Log", MessageBoxButton.OK, MessageBoxImage.Error, loggingException: loggingEx);
		}
		catch (Exception ex)
		{
			HideBusy(true);
			_logger?.LogError(ex, "There was a problem checking for updates.");
			WpfMessageBox.Show(WpfWindow, "There was a problem checking for updates.", "Check For Updates Error", MessageBoxButton.OK, MessageBoxImage.Error, loggingException: ex);
		}
		finally
		{
			HideBusy();
		}
	}

	[RelayCommand]
	private void DisplayDatabaseConnectionInfo()
	{
		// The connection string is parsed so that the window receives only its DataSource, not the
		// whole string.
		SqlConnectionStringBuilder builder = new(StaticData.SqlConnectionString);
		GaltezaWindowService.CogShowWindow<ViewUserWindow>(WpfWindow, builder.DataSource);
	}

	[RelayCommand]
	private void MenuHeaderItemClicked(MenuItem menuItem)
	{
		// Clears IsSelected on every top-level item first, so only menuItem ends up marked as
		// selected at the end of the method.
		foreach (MenuItem menIt in StaticCode.UserMenuList)
		{
			menIt.IsSelected = false;
		}

		SelectedMenuItem = menuItem;

		// Set the collections
		PostingMenuItemList.SuppressChangeNotifications = true;
		MaintenanceMenuItemList.SuppressChangeNotifications = true;
		UtilitiesMenuItemList.SuppressChangeNotifications = true;

		PostingMenuItemList.Clear();
		MaintenanceMenuItemList.Clear();
		UtilitiesMenuItemList.Clear();

		// Splits the children by MenuCategory. For example, children with categories 1, 1, 3 and 4
		// put two items in Posting and one in Utilities. The category 4 child appears in no list.
		PostingMenuItemList.AddRange(menuItem.MenuItems.Where(menItem => menItem.MenuCategory == 1));
		MaintenanceMenuItemList.AddRange(menuItem.MenuItems.Where(menItem => menItem.MenuCategory == 2));
		UtilitiesMenuItemList.AddRange(menuItem.MenuItems.Where(menItem => menItem.MenuCategory == 3));

		PostingMenuItemList.SuppressChangeNotifications = false;
		MaintenanceMenuItemList.SuppressChangeNotifications = false;
		UtilitiesMenuItemList.SuppressChangeNotifications = false;

		menuItem.IsSelected = true;
	}

	/// <summary>
	/// The three shown lists are handed to the controller along with the item, so the lists can be
	/// changed along with the stored favourites.
	/// </summary>
	[RelayCommand]
	private async Task RemoveFavoritesAsync(MenuItem param)
	{
		// Custom Reports is a fixed entry of Favorites.
		if (param.MenuIdentifier == (int)MenuId.CustomReports)
		{
			return; // cant remove favorites
		}

		await GaltezaMenuController.RemoveFavoritesAsync(param, PostingMenuItemList, MaintenanceMenuItemList, UtilitiesMenuItemList, WahooConnection);
	}

	[RelayCommand]
	private static void ShowMenuVideo(MenuItem param)
	{
		if (param.IsVideoAvailable)
		{
			Process.Start(new ProcessStartInfo
			{
				FileName = param.VideoUrl,
				UseShellExecute = true
			});
		}
	}

	[RelayCommand]
	private static void ShowMenuHelp(MenuItem param)
	{
		if (param.IsHelpAvailable)
		{
			HelpCallBackFunction(param.HelpIndex);
		}
	}

	[ObservableProperty]
	private bool newReleaseNotesAvailable;

	[RelayCommand]
	private async Task ViewReleaseNotesAsync()
	{
		GaltezaWindowService.CogShowDialog<ViewReleaseNotes>(this.WpfWindow, null);
		NewReleaseNotesAvailable = false;
		AppSettings.UsrHasNewReleaseNotes = false;
		await AppSettings.SaveSettings(StaticData.GaltezaUserId, WahooConnection);
	}

	/// <summary>
	/// Bits are numbered upward from the low bit of byte 0. Position 2 gives byte 0 mask 0x04.
	/// Position 9 gives byte 1 (9 / 8) mask 0x02 (1 &lt;&lt; 9 % 8). A position at or beyond eight
	/// times the array length throws IndexOutOfRangeException.
	/// </summary>
	private static void SetBitPos(ref byte[] rawBytes, int position)
	{
		int whichByte = position / 8;
		int whichBit = position % 8;
		int isSet = 1 << whichBit;
		rawBytes[whichByte] = (byte)(rawBytes[whichByte] | isSet);
	}

	/// <summary>
	/// Invokes the close on the native thread and then shuts its dispatcher down, which lets
	/// Dispatcher.Run in InitGaltezaDllThread return. It runs on a worker so the caller is not blocked
	/// by Invoke.
	/// </summary>
	public void CloseGaltezaDll()
	{
		// Nothing happens if the native thread was never started or has already ended. Otherwise
		// CloseGALTEZADll runs on that thread, and the dispatcher is shut down only after it
		// returns.
		if (_delphiDispatcher?.Thread != null && _delphiDispatcher.Thread.IsAlive)
		{
			Task.Run(() =>
			{
				_delphiDispatcher.Invoke(DelphiInterop.CloseGALTEZADll);

				_delphiDispatcher.InvokeShutdown();
			});
		}
	}

	/// <summary>
	/// Runs when the native module calls back through _delphiCallBack. Action 0 or 1 opens forms.
	/// Action 2 or 3 loads a report. Action 4 opens the report center. Action 7 prints barcodes.
	/// Action 8 opens tax reports. Action 11 does W-4 work. Any other action does nothing. Because
	/// the method is async void, the outer catch blocks are the only place its exceptions are
	/// handled.
	/// </summary>
	public async void delphiCallBack(int formId, int action, string s1, string s2, DateTime d1, DateTime d2, int i1, int i2, long c1, long c2)
	{
		try
		{
			// Calls that arrive before _initGaltezaDll has found the native dispatcher are
			// dropped.
			if (_delphiDispatcher == null)
			{
				return;
			}

			// Remembers the window that is active on the native thread and shows the WPF window
			// through the application dispatcher. The synchronous Invoke blocks until a modal
			// dialog closes. Afterwards the remembered native window is brought back to the
			// foreground, if there was one.
			async Task ShowFromDelphiAsync(Action showWindow)
			{
				nint oldWin = await _delphiDispatcher!.InvokeAsync(DelphiInterop.GetActiveWindow);

				Application.Current.Dispatcher?.Invoke(() =>
				{
					Application.Current.MainWindow?.Activate();
					showWindow();
				});

				await _delphiDispatcher!.InvokeAsync(() =>
				{
					if (oldWin != IntPtr.Zero)
					{
						DelphiInterop.SetForegroundWindow(oldWin);
					}
				});
			}

			switch (action)
			{
				case 0:
				case 1:
					// formId 0 with action 0 or 1 is a control request rather than a form. Only i1
					// equal to 12345 does anything: it activates the main window and runs
					// ExitCommand.
					if (formId == 0)
					{
						if (i1 == 12345)
						{
							Application.Current.Dispatcher?.Invoke(() =>
							{
								Application.Current.MainWindow?.Activate();

								// Force the error message and close
								IsDelphi = true;
								ExitCommand.Execute(null);
							});
						}

						break;
					}

					// These three ids are handled before the menu lookup, so they need no user
					// menu entry and are not guarded by IsRunning.
					switch ((MenuId)formId)
					{
						case MenuId.VerifyW2Deductions:
							nint oldWinVprcd = await _delphiDispatcher.InvokeAsync(DelphiInterop.GetActiveWindow);

							Application.Current.Dispatcher?.Invoke(() =>
							{
								Application.Current.MainWindow?.Activate();
								GaltezaWindowService.CogShowDialog<VerifyPrCalcDeductionsWindow>(null, i1);
							});

							// Errors while bringing the native window back to the foreground are
							// swallowed here, once the dialog has already been shown.
							try
							{
								await _delphiDispatcher.InvokeAsync(() =>
								{
									if (oldWinVprcd != IntPtr.Zero)
									{
										DelphiInterop.SetForegroundWindow(oldWinVprcd);
									}
								});
							}
							catch
							{
								// ignored
							}

							break;

						case MenuId.GaltezaDocuments:
							nint oldWinGaltezaDocs = await _delphiDispatcher.InvokeAsync(DelphiInterop.GetActiveWindow);

							// s1 is upper-cased to pick the module. For example, "emp" sets the
							// Payroll reference type with Soe "PR" and checks PrDocuments rights.
							// An unmatched code leaves the IPC data at its defaults with both
							// rights false and still sends it.
							DocumentDataForIpc documentDataIpc = new DocumentDataForIpc();

							bool userCanEdit = false;
							bool userCanDelete = false;

							switch (s1.ToUpper())
							{
								case "AP":
									documentDataIpc.RefType1 = (byte)RefType1.AccountsPayable;
									documentDataIpc.Soe = s1;

									// A permission denial returns from the whole callback, so the
									// native foreground window is not restored on that path.
									if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out userCanEdit, out userCanDelete, MenuId.AccountsPayableDocuments))
									{
										WpfMessageBox.Show(WpfWindow, $"You do not have permission to open Payables Documents.{Environment.NewLine}Please contact your administrator.", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Stop);
										return;
									}
									break;
								case "EMP":
									documentDataIpc.RefType1 = (byte)RefType1.Payroll;

									// This is always payroll
									documentDataIpc.Soe = "PR";

									if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out userCanEdit, out userCanDelete, MenuId.PrDocuments))
									{
										WpfMessageBox.Show(WpfWindow, $"You do not have permission to open Payroll Documents.{Environment.NewLine}Please contact your administrator.", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Stop);
										return;
									}
									break;
								case "EQM":
									documentDataIpc.RefType1 = (byte)RefType1.EquipmentMaintenance;
									documentDataIpc.Soe = "EQU";

									if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out userCanEdit, out userCanDelete, MenuId.EquipmentDocuments))
									{
										WpfMessageBox.Show(WpfWindow, $"You do not have permission to open Equipment Documents.{Environment.NewLine}Please contact your administrator.", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Stop);
										return;
									}

									break;
								case "WOM":
									documentDataIpc.RefType1 = (byte)RefType1.WorkOrderMaintenance;
									documentDataIpc.Soe = "EQU";
									if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out userCanEdit, out userCanDelete, MenuId.EquipmentDocuments))
									{
										WpfMessageBox.Show(WpfWindow, $"You do not have permission to open Equipment Documents.{Environment.NewLine}Please contact your administrator.", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Stop);
										return;
									}
									break;
								case "INV":
									documentDataIpc.RefType1 = (byte)RefType1.AccountsPayable;
									documentDataIpc.Soe = s1;

									if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out userCanEdit, out userCanDelete, MenuId.InventoryDocuments))
									{
										WpfMessageBox.Show(WpfWindow, $"You do not have permission to open Inventory Documents.{Environment.NewLine}Please contact your administrator.", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Stop);
										return;
									}
									break;
								case "PR":
									documentDataIpc.RefType1 = (byte)RefType1.AccountsPayable;
									documentDataIpc.Soe = s1;

									if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out userCanEdit, out userCanDelete, MenuId.PrDocuments))
									{
										WpfMessageBox.Show(WpfWindow, $"You do not have permission to open Payroll Documents.{Environment.NewLine}Please contact your administrator.", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Stop);
										return;
									}
									break;
								case "CRJ":
								case "ARP":
									documentDataIpc.RefType1 = (byte)RefType1.AccountsPayable;
									documentDataIpc.Soe = s1;

									if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out userCanEdit, out userCanDelete, MenuId.CustomersDocuments))
									{
										WpfMessageBox.Show(WpfWindow, $"You do not have permission to open Customers Documents.{Environment.NewLine}Please contact your administrator.", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Stop);
										return;
									}
									break;
							}

							// Every document request carries i1 as RefInt1, along with the edit
							// and delete rights found by the matching case, and asks for a new
							// document.
							documentDataIpc.RefInt1 = i1;
							documentDataIpc.UserCanEdit = userCanEdit;
							documentDataIpc.UserCanDelete = userCanDelete;
							documentDataIpc.Command = DocumentCommands.NewDocument;

							await SendCallIpcToDocumentWindow(documentDataIpc, true);

							await _delphiDispatcher.InvokeAsync(() =>
							{
								if (oldWinGaltezaDocs != IntPtr.Zero)
								{
									DelphiInterop.SetForegroundWindow(oldWinGaltezaDocs);
								}
							});
							break;

						// The rights check runs inside the action passed to ShowFromDelphiAsync,
						// on the application dispatcher. The native foreground window is restored
						// even when permission is denied.
						case MenuId.Supervisors:
							await ShowFromDelphiAsync(() =>
							{
								if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out _, out _, MenuId.SupervisorsAdjustmentsExceptions))
								{
									WpfMessageBox.Show(WpfWindow, $"You do not have permission to open Supervisors.{Environment.NewLine}Please contact your administrator.", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Stop);
									return;
								}

								GaltezaWindowService.CogShowDialog<SupervisorsWindow>(null, i1);
							});
							break;

						default:
							// Searches the children of every top-level menu for formId and stops
							// at the first match. No match means the user's menu does not contain
							// this option, so a permission message is shown.
							MenuItem? menuItem = null;

							foreach (MenuItem menit in StaticCode.UserMenuList)
							{
								menuItem = menit.MenuItems.FirstOrDefault(l => l.MenuIdentifier == formId);

								if (menuItem != null)
								{
									break;
								}
							}

							if (menuItem == null)
							{
								Application.Current.Dispatcher?.Invoke(() =>
								{
									Application.Current.MainWindow?.Activate();
								});

								WpfMessageBox.Show(WpfWindow, $"You requested an option that you do not have permission to use.{Environment.NewLine}Please contact your administrator.", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Information);
								break;
							}

							// IsRunning is set to true below, and a request for the same item is
							// ignored while the flag is true. The catch that follows swallows
							// every error, so the flag is always reset afterwards.
							if (menuItem.IsRunning)
							{
								break;
							}

							// Any value of CanChange or CanDelete other than false gives 1. These
							// bytes reach the native form only in the default branch below.
							byte bChange = (byte)(menuItem.CanChange != false ? 1 : 0);
							byte bDelete = (byte)(menuItem.CanDelete != false ? 1 : 0);
							menuItem.IsRunning = true;

							try
							{
								switch ((MenuId)menuItem.MenuIdentifier)
								{
									case MenuId.EmployeeInfo:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<EmployeeInfoWindow>(Application.Current.MainWindow, s1));
										break;

									case MenuId.Customers:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<CustomersWindow>(Application.Current.MainWindow, s1));
										break;

									case MenuId.JobTypes:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<JobTypesWindow>(Application.Current.MainWindow, s1));
										break;

									case MenuId.MaintainTrunks:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<StateTrunklineBudgetItemsWindow>(Application.Current.MainWindow, s1));
										break;

									case MenuId.PayTypes:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<PayTypesWindow>(Application.Current.MainWindow, s1));
										break;

									case MenuId.BillCodes:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<BillCodesWindow>(Application.Current.MainWindow, s1));
										break;

									case MenuId.Deductions:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<DeductionsWindow>(Application.Current.MainWindow, s1));
										break;

									case MenuId.MaintainChartOfAccounts:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<AccountsWindow>(Application.Current.MainWindow, s1));
										break;

									case MenuId.Vendors:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<VendorWindow>(Application.Current.MainWindow, s1));
										break;

									// The two pulldown ids pass s2, not s1, and show the dialog
									// with a null owner.
									case MenuId.PulldownMaintenance:
									case MenuId.PulldownListMaintenance:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<PullDownItemsWindow>(null, s2));
										break;

									// The menu's purchase order, inventory and equipment maintenance entries
									// (51, 52, 57), not their module headings (131, 49, 56).
									case MenuId.PurchaseOrderPost:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<PurchaseOrdersWindow>(Application.Current.MainWindow, s1));
										break;

									case MenuId.MaintainCheckBook:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<SoeWindow>(Application.Current.MainWindow, s1));
										break;

									case MenuId.InventoryMaintenance:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<InventoryWindow>(Application.Current.MainWindow, s1));
										break;

									case MenuId.EquipmentMaintenance:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<EquipmentWindow>(Application.Current.MainWindow, s1));
										break;

									case MenuId.WorkOrders:
										await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<WorkOrderWindow>(Application.Current.MainWindow, s1));
										break;

									// Ids without a WPF window are sent back to the native side,
									// which opens its own modal form on its own thread with the
									// change and delete rights computed above.
									default:
										await _delphiDispatcher.InvokeAsync(() => DelphiInterop.GALTEZAFormModal(formId, action, s1, s2, d1, d2, i1, i2, c1, c2, bChange, bDelete));
										break;
								}
							}
							catch
							{
								// ignored
							}

							menuItem.IsRunning = false;
							break;
					}

					break;

				case 2:
				case 3:
					if (formId == 0)
					{
						break;
					}

					// Both actions load the report for formId with s1. Action 3 adds a true
					// argument that action 2 leaves at its default.
					if (action == 3)
					{
						ReportLoader.LoadReportAutomatically(formId, WpfWindow, s1, true);
					}
					else
					{
						ReportLoader.LoadReportAutomatically(formId, WpfWindow, s1);
					}

					break;

				case 4:
					if (formId == 0)
					{
						break;
					}

					// The wait cursor covers the menu lookup. Leaving the using block, including
					// through the break after a permission denial, disposes the cursor.
					using (var waitCursor = new OverrideCursor(System.Windows.Input.Cursors.Wait))
					{
						MenuItem? menuitem = null;

						foreach (MenuItem menit in StaticCode.UserMenuList)
						{
							menuitem = menit.MenuItems.FirstOrDefault(l => l.MenuIdentifier == formId);

							if (menuitem != null)
							{
								break;
							}
						}

						if (menuitem == null)
						{
							WpfMessageBox.Show(WpfWindow, $"You requested an option that you do not have permission to use.{Environment.NewLine}Please contact your administrator. ", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Information);
							break;
						}

						// Cleared on every call, so a command line from an earlier request never
						// carries over when s1 is empty.
						menuitem.ExecuteCommandLine = string.Empty;

						if (!string.IsNullOrEmpty(s1))
						{
							menuitem.ExecuteCommandLine = s1;
						}

						Application.Current.Dispatcher?.Invoke(() =>
						{
							Application.Current.MainWindow?.Activate();
							GaltezaWindowService.CogShowWindow<ReportCenterWindow>(null, menuitem);
						});
					}

					break;

				case 7:
					// Packs s1, i1, d1 and c1 in that order as the parameter of the barcode
					// dialog.
					var printParams = new Tuple<string, int, DateTime, long>(s1, i1, d1, c1);

					await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<PrintBarcodesWindow>(null, printParams));
					break;

				case 8:
					// s1 must be an enum member name or a numeric value that Enum.TryParse
					// accepts. Anything else ends the request silently.
					if (!Enum.TryParse(s1, out PdfFormType type))
					{
						break;
					}

					var taxReportParams = new Tuple<PdfFormType, int, int>(type, i1, i2);

					await ShowFromDelphiAsync(() => GaltezaWindowService.CogShowDialog<TaxReportCenterWindow>(null, taxReportParams));
					break;

				case 11:
					try
					{
						// The W-4 view model comes from the service container and is loaded for
						// i1. An i2 of 1 or 2 calls ViewW4InfoAsync, with its flag true only for
						// 2. An i2 of 3 opens the template dialog. Any other i2 only loads, and a
						// missing service does nothing.
						var viewModel = App.GetIoC().GetService(typeof(W4TemplateViewModel)) as W4TemplateViewModel;

						if (viewModel != null)
						{
							viewModel.WahooConnection = WahooConnection;
							viewModel.WpfWindow = WpfWindow;
							await viewModel.OnLoadedAsync(i1);

							if (i2 == 1 || i2 == 2)
							{
								await viewModel.ViewW4InfoAsync(i2 == 2);
							}
							else if (i2 == 3)
							{
								GaltezaWindowService.CogShowDialog<W4TemplateWindow>(WpfWindow, i1);
							}
						}
					}
					catch (Exception ex)
					{
						_logger?.LogError(ex, "An error occurred while doing w4 processing.");
						WpfMessageBox.Show(WpfWindow, "An error occurred while doing w4 processing. Please try again.", "W4 Main Calls", MessageBoxButton.OK, MessageBoxImage.Error, loggingException: ex);
					}

					break;
			}
		}
		catch (ActivityLoggingFailedException loggingEx)
		{
			_logger?.LogError(loggingEx, "There was an issue with writing the activity log.");
			WpfMessageBox.Show(WpfWindow, "There was an issue with writing the activity log.", "Loading Issue", MessageBoxButton.OK, MessageBoxImage.Error, loggingException: loggingEx);
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "There was an issue with performing the selected interop request.");
			WpfMessageBox.Show(WpfWindow, "There was an issue with performing the selected interop request. Please try again.", "Loading Issue", MessageBoxButton.OK, MessageBoxImage.Error, loggingException: ex);
		}
	}

	/// <summary>
	/// Answers reads and writes from the native side. Id 1000 returns a connection string. Id 1001
	/// validates a date. Ids outside the GaltezaSettingsId range get the string "NULL". Any other
	/// id is written when set is 1 and read otherwise.
	/// </summary>
	public string GaltezaSettingsCallback(int settingId, byte set, string value)
	{
		string returnValue = "NULL";

		if (settingId == 1000)
		{
			switch (set)
			{
				// set 0 selects the admin connection string and set 1 the user one. A null string
				// becomes "NULL", and anything else gets the OLE DB provider and catalog prefix
				// added in front.
				case 0:
					returnValue = StaticData.AdminConnectionString!;
					break;
				case 1:
					returnValue = StaticData.UserConnectionString!;
					break;
			}

			returnValue = returnValue == null
				? "NULL"
				: "Provider=SQLOLEDB.1;Initial Catalog = cogmsdb;" + returnValue;

			return returnValue;
		}

		if (settingId == 1001)
		{
			// An empty value returns "-1". Text that DateTime.Parse cannot read under the current
			// culture throws back to the native caller. A valid date returns the integer form of
			// what ValidateEffDate gives back.
			var dateValue = !string.IsNullOrEmpty(value) ? DateTime.Parse(value) : (DateTime?)null;

			if (dateValue == null)
			{
				return (-1).ToString();
			}

			var returnDate = StaticCode.ValidateEffDate(dateValue.Value);

			return ((int)returnDate).ToString();
		}

		// Ids outside 0 to the largest GaltezaSettingsId value are rejected before they reach
		// AppSettings.
		if (settingId < 0 ||
			settingId > Enum.GetValues<GaltezaSettingsId>().Cast<int>().Max())
		{
			return returnValue;
		}

		// A write stores the value and saves all settings synchronously, because the native caller
		// waits for a string. It then returns the value read back from AppSettings.
		if (set == 1)
		{
			AppSettings.SetSingleSetting(settingId, value);
			AsyncHelper.RunSync(() => AppSettings.SaveSettings(StaticData.GaltezaUserId, WahooConnection));
			return AppSettings.GetSingleSetting(settingId);
		}

		// System values come from StaticData and everything else from AppSettings. A null fiscal
		// year start date comes back as an empty string, not "NULL".
		returnValue = settingId switch
		{
			(int)GaltezaSettingsId.SysProductId => StaticData.SysProductId.ToString(),
			(int)GaltezaSettingsId.SysGaltezaWorksEnabled => StaticData.SysGaltezaWorksEnabled.ToString(),
			(int)GaltezaSettingsId.SysGaltezaDocumentsEnabled => StaticData.SysGaltezaDocumentsEnabled.ToString(),
			(int)GaltezaSettingsId.SysBarcodePrinterEnabled => StaticData.SysBarcodePrinterEnabled.ToString(),
			(int)GaltezaSettingsId.SysFiscalYearStartMonthNumber => StaticData.SysFiscalYearStartMonthNumber.ToString(),
			(int)GaltezaSettingsId.SysFiscalYearStartDate => StaticData.SysFiscalYearStartDate?.ToShortDateString() ?? string.Empty,
			_ => AppSettings.GetSingleSetting(settingId),
		};

		return returnValue;
	}

	/// <summary>
	/// Uses the online help page when the user setting asks for it and the local help file
	/// otherwise. An index of 0 opens the table of contents, and any other index opens that topic
	/// id.
	/// </summary>
	public static void HelpCallBackFunction(int helpIndex)
	{
		if (AppSettings.UsrUseOnlineHelpOnly)
		{
			Process.Start(new ProcessStartInfo
			{
				FileName = $"http://help.accounting-docs.example/index.htm?context={helpIndex.ToString()}",
				UseShellExecute = true
			});
		}
		else
		{
			Help.ShowHelp("GALTEZAHelp.chm",
				helpIndex == 0 ? HelpNavigator.TableOfContents : HelpNavigator.TopicId,
				helpIndex.ToString());
		}
	}

	/// <summary>
	/// Starts a background STA thread that runs _initGaltezaDll and returns at once. Nothing native
	/// starts until OnLoadedAsync sets DllReadyInit.
	/// </summary>
	public void InitGaltezaDll()
	{
		_logger?.LogTrace("Creating Delphi starter thread");
		var dllinitThread = new Thread(_initGaltezaDll);
		_logger?.LogTrace("Created Delphi starter thread");
		dllinitThread.SetApartmentState(ApartmentState.STA);
		dllinitThread.IsBackground = true;
		_logger?.LogTrace("Set Delphi starter thread to STA");
		_logger?.LogTrace("Starting Delphi starter thread");
		dllinitThread.Start();
		_logger?.LogTrace("Started Delphi starter thread");
	}

	/// <summary>
	/// Blocks until OnLoadedAsync sets DllReadyInit, then starts the native thread. That thread is
	/// a foreground thread by default, so it keeps the process alive until CloseGaltezaDll shuts
	/// its dispatcher down.
	/// </summary>
	public void _initGaltezaDll()
	{
		_logger?.LogTrace("Waiting for DllReadyInit");
		DllReadyInit.WaitOne();
		_logger?.LogTrace("Received DllReadyInit signal, creating Delphi thread");
		Thread thread = new Thread(InitGaltezaDllThread);
		_logger?.LogTrace("Created Delphi thread, setting Delphi thread to STA");
		thread.SetApartmentState(ApartmentState.STA);
		_logger?.LogTrace("Starting Delphi thread");
		thread.Start();
		_logger?.LogTrace("Started Delphi thread, getting Delphi dispatcher");

		// Dispatcher.FromThread returns null until a dispatcher exists on that thread, and
		// Dispatcher.Run creates it after GALTEZAInitialize returns. This loop therefore spins for
		// the whole native initialization, and delphiCallBack drops requests made during that
		// time.
		_delphiDispatcher = null;
		while (_delphiDispatcher is null)
		{
			_delphiDispatcher = Dispatcher.FromThread(thread)!;
		}

		_logger?.LogTrace("Got Delphi dispatcher");
	}

	/// <summary>
	/// Body of the native STA thread. The callbacks must be created before GALTEZAInitialize, and
	/// Dispatcher.Run then keeps the thread pumping messages until CloseGaltezaDll shuts it down.
	/// </summary>
	public void InitGaltezaDllThread()
	{
		_logger?.LogTrace("Delphi thread entry");

		// Keeping each delegate in a field ties its lifetime to this view model. Only then can the
		// function pointer be taken, and GALTEZAInitialize needs all three pointers.
		_helpDelegate = HelpCallBackFunction;
		_helpCallBack = Marshal.GetFunctionPointerForDelegate(_helpDelegate);
		_callbackDelegate = delphiCallBack;
		_delphiCallBack = Marshal.GetFunctionPointerForDelegate(_callbackDelegate);
		_memoryCallBackDelegate = GaltezaSettingsCallback;
		_memoryCallBack = Marshal.GetFunctionPointerForDelegate(_memoryCallBackDelegate);

		_logger?.LogTrace("Got callbacks, setting license code");

		string userName = StaticData.GaltezaUserName;

		// 15 zero bytes. Product 1 sets bit 2 or bit 9 only for the addons its flags include, and
		// every other product sets both. Both bits give byte 0 = 0x04 and byte 1 = 0x02.
		byte[] licCode = new byte[15];
		System.Array.Fill<byte>(licCode, 0);

		if (StaticData.SysProductId == 1)
		{
			MunicipalAddonsBits addon = (MunicipalAddonsBits)AppSettings.SysProductAddon;

			if (addon.HasFlag(MunicipalAddonsBits.LawEnforcement))
			{
				SetBitPos(ref licCode, 2);
			}

			if (addon.HasFlag(MunicipalAddonsBits.Fire))
			{
				SetBitPos(ref licCode, 9);
			}
		}
		else
		{
			SetBitPos(ref licCode, 2);
			SetBitPos(ref licCode, 9);
		}

		_logger?.LogTrace("Set license code, getting DPI");

		// 96 is used except on OS version 6.0 or 6.1. There, the non-public static
		// SystemParameters.DpiX is read by reflection, falling back to 96 if the property is
		// missing or not an int.
		int dpiXVal = 96;
		Version? osVersion = Environment.OSVersion.Version;

		if (osVersion != null && osVersion.Major == 6 && osVersion.Minor <= 1)
		{
			dpiXVal = (typeof(SystemParameters).GetProperty("DpiX", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null, null) as int?).GetValueOrDefault(96);
		}

		_logger?.LogTrace("Got DPI");

		int userId = StaticData.GaltezaUserId;

		_logger?.LogTrace("Initializing Delphi (extern)");
		// Blocks this thread until the native side has initialized with the three callback
		// pointers, the user, the DPI and the license bits.
		DelphiInterop.GALTEZAInitialize(_helpCallBack, _delphiCallBack, _memoryCallBack, userName, dpiXVal, licCode, userId);
		_logger?.LogTrace("Initialized Delphi (extern), signaling DllInitFinished");

		// Releases OnLoadedAsync, then pumps messages so that work queued through
		// _delphiDispatcher runs here. An exception from Dispatcher.Run is swallowed and the
		// thread ends.
		DllInitFinished.Set();
		_logger?.LogTrace("Signaled DllInitFinished, running Dispatcher");

		try
		{
			Dispatcher.Run();
		}
		catch
		{
			// ignored            
		}
		_logger?.LogTrace("Delphi thread exit");
	}

	/// <summary>
	/// An empty id list returns null without touching the database. Otherwise one transaction
	/// holding an exclusive table lock finds the lowest MonitorId among the restricted ids. If none
	/// exists, it inserts a lock for this user, machine and newMenuId and returns no row, which
	/// gives null. Otherwise it returns the blocking row. For example, ids 51 and 52 become "IN
	/// (51,52)".
	/// </summary>
	private static async Task<MenuLockMonitor?> CheckIfMenuItemRestricted(MenuId[] restrictedMenuIds, int newMenuId, ISqlInterfaceCalls wahooConn)
	{
		if (restrictedMenuIds.Length == 0)
		{
			return null;
		}

		string sqlQuery =
			$"BEGIN TRANSACTION ML1; " +
			$"DECLARE @restrictedEntryId int; " +
			$"SET @restrictedEntryId = (SELECT TOP 1 MonitorId FROM MenuLockMonitor WITH (TABLOCKX) " +
			$"WHERE MenuId IN ({string.Join(',', restrictedMenuIds.Select(s => (int)s))}) ORDER BY MonitorId); " +
			$"IF (@restrictedEntryId IS NULL) " +
			$"INSERT INTO MenuLockMonitor (UserId, MachineName, MenuId, EntryDate) " +
			$"VALUES ({StaticData.GaltezaUserId}, '{SecurityRepository.GetMachineName()?.Replace("'", "''")}', {newMenuId}, GETDATE()) " +
			$"ELSE " +
			$"SELECT * FROM MenuLockMonitor WHERE MonitorId = @restrictedEntryId; " +
			$"COMMIT TRANSACTION ML1;";

		WahooTable<MenuLockMonitor> menuLockTable = new(wahooConn)
		{
			UserId = StaticData.GaltezaUserId
		};

		using (menuLockTable)
		{
			await menuLockTable.PrepareWahooQueryAndReadResults(sqlQuery);
			return menuLockTable.Rows.FirstOrDefault();
		}
	}

	/// <summary>
	/// Removes only this user's lock for menuId on this machine. Single quotes in the machine name
	/// are doubled inside the SQL literal.
	/// </summary>
	private static async Task UnlockMenuItemAsync(int menuId, ISqlInterfaceCalls wahooConn)
	{
		string unlockQuery =
			$"DELETE FROM MenuLockMonitor " +
			$"WHERE UserId = {StaticData.GaltezaUserId} " +
			$"AND MenuId = {menuId} " +
			$"AND MachineName = '{SecurityRepository.GetMachineName()?.Replace("'", "''")}'";

		await wahooConn.ExecuteNonQueryAsync(unlockQuery);
	}

	/// <summary>
	/// Reads the first MachineName recorded in LoginMonitor for the current user.
	/// </summary>
	private static async Task<string?> GetOtherMachineLoggedIn(ISqlInterfaceCalls wahooConn)
		=> await wahooConn.ExecuteScalerAsync<string>(
			$"SELECT TOP 1 MachineName FROM LoginMonitor " +
			$"WHERE UserId = {StaticData.GaltezaUserId} ");

	/// <summary>
	/// Items without a BitmapUri keep their current icon. Others load a relative pack URI into the
	/// WelraBex assembly's Assets folder.
	/// </summary>
	private static void AddMenuImage(MenuItem item)
	{
		if (string.IsNullOrEmpty(item.BitmapUri))
		{
			return;
		}

		var uri = new Uri($"/WelraBex;component/Assets/{item.BitmapUri}", UriKind.Relative);
		item.MenuIcon = new BitmapImage(uri);
	}

	/// <summary>
	/// Replaces the shared menu list and loads icons for the top-level items only. An empty result
	/// gets a "No Menu Items" placeholder. The default category from the user's settings is shown,
	/// or the first item when that id is not present.
	/// </summary>
	private async Task BuildMenuList()
	{
		try
		{
			ShowBusy("Please wait while we build the menu items.");

			StaticCode.UserMenuList = await GaltezaMenuController.GetUserMenuListAsync(WahooConnection, StaticData.GaltezaUserPermissions, StaticData.GaltezaUserId);

			foreach (var menu in StaticCode.UserMenuList)
			{
				AddMenuImage(menu);
			}

			int defaultMenuItemId = AppSettings.UsrDefaultMenuCategory;

			if (StaticCode.UserMenuList.Count == 0)
			{
				StaticCode.UserMenuList.Add(new MenuItem
				{
					DisplayName = "No Menu Items"
				});
			}

			MenuItem menuToShow = StaticCode.UserMenuList.FirstOrDefault(menItem => menItem.MenuIdentifier == defaultMenuItemId) ?? StaticCode.UserMenuList[0];

			SelectedMenuItem = menuToShow;

			MenuHeaderItemClicked(menuToShow);
		}
		catch (Exception)
		{
			// On failure a placeholder is added to whatever list StaticCode.UserMenuList already
			// holds, and MenuHeaderItemClicked is not run, so the three category lists are left as
			// they were.
			var mi = new MenuItem
			{
				DisplayName = "No Menu Items"
			};

			StaticCode.UserMenuList.Add(mi);

			SelectedMenuItem = mi;
		}
		finally
		{
			HideBusy();
		}
	}

	/// <summary>
	/// Deletes every menu lock for this user on this machine, whatever its menu id. Failures are
	/// only logged, so loading continues.
	/// </summary>
	public async Task ClearProgramLocks()
	{
		// clearing program locks
		try
		{
			string machineName = SecurityRepository.GetMachineName();
			await WahooConnection.ExecuteNonQueryAsync($"DELETE FROM MenuLockMonitor " +
													 $"WHERE UserId = {StaticData.GaltezaUserId} " +
													 $"AND MachineName = '{machineName?.Replace("'", "''")}'");
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "There was an issue clearing program locks.");
		}
	}

	/// <summary>
	/// Reaches the view model through the main window's DataContext. It does nothing when the main
	/// window is missing or bound to another type.
	/// </summary>
	public static async Task RefreshOnChildWindowClosed()
	{
		if ((Application.Current.MainWindow is FrameworkElement frm) && frm.DataContext is MainViewModel dataContext)
		{
			await dataContext.RefreshJournalStatus();
		}
	}

	/// <summary>
	/// Lists the user's journal locks and asks about each one with status 1. On Yes, a JournalLock
	/// built for that lock's MenuId sets the journal to pending. A failed fix shows no message.
	/// </summary>
	private async Task FixJournalStatusesAsync()
	{
		var jl = new JournalLock(WahooConnection, WpfWindow, 0);
		var activeLocks = await jl.ListLocksAsync(true, null, null, true);

		foreach (var activeLock in activeLocks.Where(wh => wh.JrnlStatus == 1))
		{
			string message = $"You currently have {activeLock.Soe} journal {activeLock.JrnlNbr} loaded with an active status.{Environment.NewLine}Do you want to fix the status of this journal now?";
			var answer = WpfMessageBox.Show(WpfWindow, message, "Active journal loaded", MessageBoxButton.YesNo, MessageBoxImage.Warning);

			if (answer == MessageBoxResult.Yes)
			{
				jl = new JournalLock(WahooConnection, WpfWindow, (MenuId)activeLock.MenuId);
				bool success = (await jl.MakeJournalPendingAsync(activeLock.Soe, activeLock.JrnlNbr, null)).Item1;

				if (success)
				{
					WpfMessageBox.Show(WpfWindow, $"Successfully fixed the status of {activeLock.Soe} journal {activeLock.JrnlNbr}.", "Active journal status fixed", MessageBoxButton.OK, MessageBoxImage.Information);
				}
			}
		}
	}

	/// <summary>
	/// The text is cleared before the query, so it stays empty when the user holds no lock. Only
	/// the first lock is described. For example, status 1 on AP journal 42 reads "AP journal 42 is
	/// active", and any other status reads "pending".
	/// </summary>
	public async Task RefreshJournalStatus()
	{
		JournalStatus = string.Empty;
		JournalLock jl = new JournalLock(WahooConnection, null!, 0);
		var journalLock = (await jl.ListLocksAsync(true, null, null, false)).FirstOrDefault();

		if (journalLock != null)
		{
			JournalStatus = $"{journalLock.Soe} journal {journalLock.JrnlNbr} is {(journalLock.JrnlStatus == 1 ? "active" : "pending")}";
		}
	}

	public override async Task OnLoadedAsync(object? passed)
	{
		try
		{
			await base.OnLoadedAsync(passed);

			_logger?.LogTrace("Base loaded");

			var version = Assembly.GetExecutingAssembly().GetName().Version;
			string versionString = $"{version?.Major}.{version?.Minor}.{version?.Build}.{version?.Revision}";

			// WpfWindow must be the MainMenu window. Any other type throws InvalidCastException,
			// which the outer catch reports as a load error.
			MainMenu mmenu = (MainMenu)WpfWindow;

			mmenu.AboutTxt.Text = versionString;

			_logger?.LogTrace("Initializing Delphi DLL");
			
			// The starter thread begins here, but it waits on DllReadyInit, so the native module
			// starts only after everything below has completed.
			InitGaltezaDll();

			_logger?.LogTrace("Initialized Delphi DLL");

			try
			{
				// A license that fails verification, or an error during the check, shows a message
				// but does not stop loading.
				ShowBusy("Loading Menu Items");

				_logger?.LogTrace("Verifying license");

				bool licenseStatus = await LicenseHelpers.VerifyLicense(WpfWindow, WahooConnection, StaticData.ActivationCode);

				_logger?.LogTrace("Verified license");

				if (!licenseStatus)
				{
					WpfMessageBox.Show(WpfWindow, $"You are running an unlicensed version of WelraBex. Please contact Contoso Software to purchase a valid license of WelraBex.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Warning);
					GaltezaWindowService.CogShowDialog<ApplyLicenseWindow>(WpfWindow, null);
				}
			}
			catch (Exception ex)
			{
				_logger?.LogError(ex, "There was an issue with verifying the license for WelraBex. Check your network and try loading WelraBex again.");
				WpfMessageBox.Show(WpfWindow, $"There was an issue with verifying the license for WelraBex. Check your network and try loading WelraBex again.", "Issue Verifying License", MessageBoxButton.OK, MessageBoxImage.Error, loggingException: ex);
			}

			_logger?.LogTrace("Building menu list");
			
			await BuildMenuList();

			_logger?.LogTrace("Built menu list");
			
			OnPropertyChanged("MenuCategoryList");

			NewReleaseNotesAvailable = AppSettings.UsrHasNewReleaseNotes;

			_logger?.LogTrace("Viewing release notes if available");

			if (NewReleaseNotesAvailable)
			{
				await ViewReleaseNotesAsync();
			}

			_logger?.LogTrace("Viewed release notes if available");

			_logger?.LogTrace("Getting reports for user");

			StaticCode.UserReportList = await GaltezaReportController.GetReportsForUser(WahooConnection);

			_logger?.LogTrace("Got reports for user");

			MenuTitle = AppSettings.OrgName != null ? "WelraBex - " + AppSettings.OrgName : "WelraBex";

			_logger?.LogTrace("Loading barcode printer info");
			
			var printerinfo = LookupListRepository.LoadBarcodePrinterInfo();

			_logger?.LogTrace("Loaded barcode printer info");

			// The barcode printer flag comes from the lookup list. GaltezaSettingsCallback later
			// returns this flag to the native side.
			StaticData.SysBarcodePrinterEnabled = printerinfo.Count > 0;

			_logger?.LogTrace("Clearing program locks");
			
			await ClearProgramLocks();

			_logger?.LogTrace("Cleared program locks");

			_logger?.LogTrace("Fixing journal statuses");
			
			await FixJournalStatusesAsync();

			_logger?.LogTrace("Fixed journal statuses");

			_logger?.LogTrace("Refreshing journal status");
			
			await RefreshJournalStatus();

			_logger?.LogTrace("Refreshed journal status");

			// start service
			_logger?.LogTrace("Opening IPC manager");
			
			// The IPC manager is taken from a new service scope and opened only when that scope
			// can supply a CogIpcManager.
			using (var scope = App.GetIoC().CreateScope())
			{
				var provider = scope.ServiceProvider;

				_logger?.LogTrace("Getting IPC manager service");

				if (provider.GetService(typeof(CogIpcManager)) is CogIpcManager mgr)
				{
					_logger?.LogTrace("Got IPC manager service");
				
					mgr.Open();
				}
			}

			_logger?.LogTrace("Opened IPC manager");

			_logger?.LogTrace("Setting DllReadyInit");

			// Setting this releases _initGaltezaDll. An exception thrown earlier in this method
			// skips it, and the native module is not started in that case.
			DllReadyInit.Set();

			_logger?.LogTrace("Set DLLReadyInit");
			
			_logger?.LogTrace("Waiting for Delphi to finish init");

			// The wait happens on a worker thread so the UI thread stays responsive while
			// GALTEZAInitialize runs.
			await Task.Run(() =>
			{
				DllInitFinished.WaitOne();
			});

			_logger?.LogTrace("Delphi init finished");

			// The busy indicator is hidden here, after the native module has signalled
			// DllInitFinished.
			HideBusy();
		}
		catch (Exception ex)
		{
			_logger?.LogError(ex, "Unable to load WelraBex.");
			HideBusy(true);
			WpfMessageBox.Show(WpfWindow, "Unable to load WelraBex.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, loggingException: ex);
		}
	}
}
