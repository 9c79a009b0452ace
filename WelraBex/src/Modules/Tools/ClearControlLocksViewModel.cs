/*
 * Lists the current menu locks and journal locks and lets the user clear one of each, either from
 * the grids or by refreshing them. OnLoadedAsync and LoadLocksAsync fill MenuLockMonitorTable and
 * LocksListJournals. ReloadJournalLocks also caches the raw JournalLocks rows in
 * _journalLocksList, which ClearJournalStatusAsync needs to find the lock it acts on. Each unlock
 * command first runs its checks, then clears any work data tied to the lock, then verifies the
 * clear by querying again. On success the tool ends the application; on any failure it shows a
 * message and closes only this window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.Equipment;
using WelraBex.Modules.FixedAssets;
using WelraBex.Modules.Inventory;
using WelraBex.Modules.Payables;
using WelraBex.Modules.Payroll;
using SharedCode;
using WahooORM;

namespace WelraBex.Modules.Tools
{
    public partial class ClearControlLocksViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Leaves _logger null, which is why every logging call uses the null-conditional operator.
        /// </summary>
        public ClearControlLocksViewModel()
        { }

        /// <summary>
        /// Chains to the parameterless constructor and keeps the injected logger for the error
        /// paths.
        /// </summary>
        public ClearControlLocksViewModel(ILogger<ClearControlLocksViewModel> logger) : this()
        {
            _logger = logger;
        }

        #region Observable Properties

        /// <summary>
        /// Typed as object because the grid hands over its selected item; UnlockMenuItemsAsync
        /// accepts it only when it is a MenuLockDisplay.
        /// </summary>
        [ObservableProperty] private object _selectedMenuRecord;

        /// <summary>
        /// Holds the selected journal grid row; ClearJournalStatusAsync acts only when it is a
        /// Locks instance.
        /// </summary>
        [ObservableProperty] private object _selectedJournalRecord;

        #endregion

        #region Public Properties

        /// <summary>
        /// Filled by LoadMenuLocks through a query whose rows are enumerated as MenuLockDisplay.
        /// </summary>
        public WahooTable<MenuLockDisplay> MenuLockMonitorTable { get; } = new();

        /// <summary>
        /// Display rows built from _journalLocksList; each carries the LockId as CntrlId so the
        /// selection can be matched back to its source row.
        /// </summary>
        public ObservableCollection<Locks> LocksListJournals { get; } = [];

        #endregion

        #region Commands

        /// <summary>
        /// Closes only this window, unlike the successful unlock paths, which end the application.
        /// </summary>
        [RelayCommand]
        private void Close()
        {
            WpfWindow.Close();
        }

        /// <summary>
        /// Refreshes both grids in the same order used at load time.
        /// </summary>
        [RelayCommand]
        private async Task LoadLocksAsync()
        {
            ShowBusy("Loading locks");
            await LoadMenuLocks();
            await ReloadJournalLocks();
            HideBusy();
        }

        [RelayCommand]
        private async Task UnlockMenuItemsAsync()
        {
            // If nothing is selected, or the selection is not a menu lock row, the command warns
            // and stops before anything is shown as busy.
            if (SelectedMenuRecord is not MenuLockDisplay lockRow)
            {
                _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "No menu item selected to unlock.", "No Menu Item Selected", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // A non-admin may clear only a lock whose UserId matches their own and whose machine
            // name matches this machine, compared without regard to case; otherwise the whole
            // utility closes.
            if (!StaticData.GaltezaUserIsAdmin)
            {
                if (lockRow.UserId != StaticData.GaltezaUserId ||
                    !string.Equals(lockRow.MachineName, SecurityRepository.GetMachineName(), StringComparison.OrdinalIgnoreCase))
                {
                    _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Only an administrator can unlock a menu item that was opened by another user or on another machine.",
                        "Unable to Unlock", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(true);
                    WpfWindow.Close();
                    return;
                }
            }

            // Declared outside both try blocks so the inner catch blocks can pass the same id to a
            // rollback; it is still 0 if starting the transaction itself threw.
            int transactionId = 0;
            try
            {
                ShowBusy($"Unlocking {lockRow.DisplayName}");

                // A lock owned by the current user is refused when the main window's view model
                // reports IsDelphi; locks of other users skip this test.
                if (StaticData.GaltezaUserId == lockRow.UserId &&
                    Application.Current?.MainWindow?.DataContext is MainViewModel mainVm && mainVm.IsDelphi)
                {
                    _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"Cannot unlock {lockRow.DisplayName} because it is still open.",
                        $"{lockRow.DisplayName} Currently Open",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(true);
                    WpfWindow.Close();
                    return;
                }

                // Maps the locked menu to the window type that serves it and asks whether such a
                // window is open; CheckMenuItemInUse shows its own warning, and menus not listed
                // map to false and go straight on.
                bool checkWindowOpen = (MenuId)lockRow.MenuId switch
                {
                    MenuId.WorkOrderMaintenance => CheckMenuItemInUse<WorkOrderWindow>(lockRow.DisplayName),
                    MenuId.PreventMaintenanceOrders => CheckMenuItemInUse<PreventiveMaintenanceWindow>(lockRow.DisplayName),
                    MenuId.FixedAssetsCalculate => CheckMenuItemInUse<FixedAssetsCalculationWindow>(lockRow.DisplayName),
                    MenuId.FixedAssetMaint => CheckMenuItemInUse<FixedAssetsWindow>(lockRow.DisplayName),
                    MenuId.FixedAssetsUncalc => CheckMenuItemInUse<UncalculateFixedAssetsWindow>(lockRow.DisplayName),
                    MenuId.ItemMaintImportBarcode => CheckMenuItemInUse<ImportBarcodeWindow>(lockRow.DisplayName),
                    MenuId.POMaintHeader => CheckMenuItemInUse<PurchaseOrdersWindow>(lockRow.DisplayName),
                    MenuId.InvRestockCalc => CheckMenuItemInUse<RestockInventoryCalcWindow>(lockRow.DisplayName),
                    MenuId.VendorAchFile => CheckMenuItemInUse<CreateVendorAchFileWindow>(lockRow.DisplayName),
                    MenuId.PayInvoices => CheckMenuItemInUse<PayInvoicesWindow>(lockRow.DisplayName),
                    MenuId.RenumberChecks => CheckMenuItemInUse<RenumberChecksWindow>(lockRow.DisplayName),
                    MenuId.UnPayInvoices => CheckMenuItemInUse<UnpayInvoicesWindow>(lockRow.DisplayName),
                    MenuId.VendorMaint => CheckMenuItemInUse<VendorWindow>(lockRow.DisplayName),
                    MenuId.VoidChecks => CheckMenuItemInUse<VoidApChecksWindow>(lockRow.DisplayName),
                    MenuId.CalcBanks => CheckMenuItemInUse<BankCalculationWindow>(lockRow.DisplayName),
                    MenuId.BanksMaint => CheckMenuItemInUse<BankTypesWindow>(lockRow.DisplayName),
                    MenuId.UncalcBanks => CheckMenuItemInUse<UncalculateBanksWindow>(lockRow.DisplayName),
                    MenuId.ImportMyWork => CheckMenuItemInUse<ImportMyWorkWindow>(lockRow.DisplayName),
                    MenuId.MainUnimportTimecard => CheckMenuItemInUse<UnimportTimecardWindow>(lockRow.DisplayName),
                    MenuId.PrintQFormsX9970 => CheckMenuItemInUse<QuarterlyTaxFormsWindow>(lockRow.DisplayName),
                    MenuId.YREndW2Forms => CheckMenuItemInUse<W2FormsWindow>(lockRow.DisplayName),
                    _ => false
                };

                if (checkWindowOpen)
                {
                    HideBusy(true);
                    WpfWindow.Close();
                    return;
                }

                // Pay Invoices keeps its work rows in APPay and payroll calculation in DedCalc.
                string menuCtrlField = (MenuId)lockRow.MenuId switch
                {
                    MenuId.PayInvoices => "AP",
                    MenuId.PayrollCalculation or MenuId.PayrollCalculations => "PR",
                    _ => string.Empty
                };

                // For Pay Invoices, every APPay row is deleted inside a transaction and committed.
                // The table is then read back outside the transaction, and any value returned is
                // treated as a failed clear, so the lock row is left in place.
                if (string.Equals(menuCtrlField, "AP", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        transactionId = await WahooConnection.TransactionMaintAsync();

                        _ = await WahooConnection.ExecuteNonQueryAsync("Delete From APPay", transactionId);

                        _ = await WahooConnection.TransactionMaintAsync(transactionId, TransactionActionEnum.Commit);

                        // Runs after the commit, so it sees the committed state; a returned
                        // SOEControlNbr means the delete did not empty the table.
                        int? value = await WahooConnection.ExecuteScalerAsync<int?>("SELECT SOEControlNbr FROM APPay");

                        if (value.HasValue)
                        {
                            HideBusy(true);

                            _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue unlocking Pay Invoices. Exiting utility.",
                                "Unlock Error", MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            WpfWindow.Close();
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The rollback runs for any failure in the block, including the read-back
                        // after a commit.
                        _ = await WahooConnection.TransactionMaintAsync(transactionId, TransactionActionEnum.Rollback);
                        HideBusy(true);

                        _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"There was an issue unlocking Pay Invoices. {Environment.NewLine}Exiting utility.", "Unlock Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error, ex);
                        WpfWindow.Close();
                        return;
                    }
                }
                else if (string.Equals(menuCtrlField, "PR", StringComparison.OrdinalIgnoreCase))
                {
                    // Same pattern as the AP branch, applied to DedCalc for both payroll
                    // calculation menus: delete all rows, commit, then read back DedTypesId to
                    // confirm the table is empty.
                    try
                    {
                        transactionId = await WahooConnection.TransactionMaintAsync();

                        _ = await WahooConnection.ExecuteNonQueryAsync("Delete From DedCalc", transactionId);

                        _ = await WahooConnection.TransactionMaintAsync(transactionId, TransactionActionEnum.Commit);

                        int? value = await WahooConnection.ExecuteScalerAsync<int?>("SELECT DedTypesId FROM DedCalc");

                        if (value.HasValue)
                        {
                            HideBusy(true);

                            _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                                $"There was an issue unlocking Payroll Calculation. {Environment.NewLine}Exiting utility.", "Unlock Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            WpfWindow.Close();
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        _ = await WahooConnection.TransactionMaintAsync(transactionId, TransactionActionEnum.Rollback);
                        HideBusy(true);

                        _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                            $"There was an issue unlocking Payroll Calculation. {Environment.NewLine}Exiting utility.", "Unlock Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
                        WpfWindow.Close();
                        return;
                    }
                }

                // Reached only after any work table has been cleared and verified. It uses the
                // MonitorId property name as the column name, so the property must match the
                // column in the MenuLockMonitor table.
                string sqlDeleteLock = $"DELETE FROM {WahooTableSchema.GetTableNameFor<MenuLockMonitor>()} " +
                                       $"WHERE {nameof(MenuLockDisplay.MonitorId)} = {lockRow.MonitorId}";
                _ = await WahooConnection.ExecuteNonQueryAsync(sqlDeleteLock);
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue with unlocking the selected Menu Item.");

                _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"There was an issue with unlocking the selected Menu Item. Unable to unlock. {Environment.NewLine}Exiting utility.", "Unlock Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex);
                WpfWindow.Close();
                return;
            }

            // The busy indicator is hidden, the success message names the menu, and ExitCommand
            // then runs, matching the message text.
            HideBusy(true);
            _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"{lockRow.DisplayName} was successfully unlocked. Exiting WelraBex.", $"{lockRow.DisplayName} Unlocked", MessageBoxButton.OK,
                MessageBoxImage.Information);
            ExitCommand.Execute(null);
        }

        /// <summary>
        /// Check if Window is Open and not able to unlock.
        /// </summary>
        private bool CheckMenuItemInUse<T>(string displayName) where T : Window
        {
            // T is a Window type; when no window of that type is open the method returns false
            // with no message, so the caller goes on to unlock.
            if (!GaltezaWindowService.IsWindowOpen<T>())
            {
                return false;
            }

            // The warning is shown here, so callers only close the utility when true comes back.
            _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                $"{displayName} can not be unlocked because it is currently open.", $"{displayName} Currently Open", MessageBoxButton.OK, MessageBoxImage.Warning);

            return true;
        }

        [RelayCommand]
        private async Task ClearJournalStatusAsync()
        {
            // A null selection gets a warning; a non-null selection of another type returns
            // silently on the next line.
            if (SelectedJournalRecord == null)
            {
                _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "No journal was selected for unlocking.", "No Journal Selected",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (SelectedJournalRecord is not Locks journalLock) return;

            try
            {
                ShowBusy("Clearing Journal Lock");

                // Looks up the JournalLocks row by the selected CntrlId. If it no longer exists,
                // the lock is treated as already cleared: the user is told it was unlocked, and
                // the window closes and the program shuts down without further work.
                if (!(await WahooConnection.ExecuteScalerAsync<int?>($"SELECT LockId FROM JournalLocks Where LockId = {journalLock.CntrlId}")).HasValue)
                {
                    HideBusy(true);
                    _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                        $"The selected journal was successfully unlocked. {Environment.NewLine}Exiting {GaltezaConstants.GaltezaProductFamily}.", "Unlock Successful",
                        MessageBoxButton.OK, MessageBoxImage.Warning);

                    WpfWindow.Close();
                    ShutdownProgram(WpfWindow);
                    return;
                }

                // The row comes from the cache loaded by ReloadJournalLocks, not from the
                // database, so it holds values as they were when the grid was filled; if no cached
                // row matches, the command returns.
                JournalLocks? lockRow = _journalLocksList.FirstOrDefault(fd => fd.LockId == journalLock.CntrlId);

                if (lockRow is null) return;

                // Built with the lock's menu and its owner's UserId, so later unlock calls act on
                // that lock.
                JournalLock unlockerLock = new(WahooConnection, WpfWindow, (MenuId)lockRow.MenuId) { UserId = lockRow.UserId };

                #region relating to journal maint by soe

                // The SOE code picks one of three paths. One group deletes that journal's Post
                // rows and verifies the delete before unlocking. A second group only unlocks. Any
                // other code is set back to pending and checked through JrnlStatus.
                switch (journalLock.Soe)
                {
                    case "BF":
                    case "CE":
                    case "GJ":
                    case "RJ":
                    case "TV":
                    case "EWH":
                    case "FA1":
                    case "LBR":
                    case "MTL":
                    case "GLJ":
                    case "VCH":
                    {
                        try
                        {
                            // Deletes Post rows matching both journal number and SOE, so another
                            // SOE's rows with the same JrnlNbr are kept.
                            _ = await WahooConnection.ExecuteNonQueryAsync($"DELETE FROM Post WHERE JrnlNbr = {lockRow.JrnlNbr} AND SOE='{lockRow.Soe}'");
                            // Repeats the same filter; getting any JrnlNbr back means rows
                            // survived the delete, and the unlock is abandoned.
                            int? systemChkNbr = await WahooConnection.ExecuteScalerAsync<int?>(
                                $"SELECT DISTINCT(JrnlNbr) FROM Post WHERE JrnlNbr = {lockRow.JrnlNbr} AND SOE='{lockRow.Soe}'");

                            if (systemChkNbr.HasValue)
                            {
                                HideBusy(true);

                                _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"There was an issue unlocking {lockRow.Soe} journal {lockRow.JrnlNbr}.{Environment.NewLine}Exiting utility.",
                                    "Unlock Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                                WpfWindow.Close();
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            HideBusy(true);
                            _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"There was an issue unlocking {lockRow.Soe} journal {lockRow.JrnlNbr}.{Environment.NewLine}Exiting utility.",
                                "Unlock Error",
                                MessageBoxButton.OK, MessageBoxImage.Error, ex);
                            WpfWindow.Close();
                            return;
                        }

                        // Runs outside the inner try, so a failure here is reported by the outer
                        // catch with its more general message.
                        await unlockerLock.UnlockAsync(lockRow.Soe, lockRow.JrnlNbr, journalLock.Machine);
                        break;
                    }
                    case "FA":
                    case "FB":
                    case "EQU":
                    case "COR":
                    {
                        try
                        {
                            // Unlocks without touching Post; failures get the same message text as
                            // the Post path.
                            await unlockerLock.UnlockAsync(lockRow.Soe, lockRow.JrnlNbr, journalLock.Machine);
                        }
                        catch (Exception ex)
                        {
                            HideBusy(true);
                            _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"There was an issue unlocking {lockRow.Soe} journal {lockRow.JrnlNbr}.{Environment.NewLine}Exiting utility.",
                                "Unlock Error",
                                MessageBoxButton.OK, MessageBoxImage.Error, ex);
                            WpfWindow.Close();
                            return;
                        }

                        break;
                    }
                    default:
                    {
                        // Takes the machine name from the cached row, which is the same value
                        // shown as Machine in the grid.
                        await unlockerLock.MakeJournalPendingAsync(lockRow.Soe, lockRow.JrnlNbr, lockRow.MachineName);

                        // Success requires JrnlStatus to read exactly 0. A null result, for
                        // example when the lock row is gone, is also "not 0" and is reported as an
                        // error.
                        if ((await WahooConnection.ExecuteScalerAsync<int?>(
                                $"SELECT JrnlStatus FROM JournalLocks Where LockId = {journalLock.CntrlId}"))
                            is not 0)
                        {
                            HideBusy(true);
                            _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                                $"There was an issue unlocking Journal {journalLock.JrnlNbr}. {Environment.NewLine}Exiting utility.",
                                "Unlock Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            WpfWindow.Close();
                            return;
                        }

                        break;
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Catches failures that escape the inner blocks, such as the existence query,
                // building the JournalLock, or the unlock calls outside an inner try.
                HideBusy(true);
                _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"There was an issue with automatically fixing the status of journal {journalLock.JrnlNbr}. {Environment.NewLine}Exiting utility.",
                    "Issue fixing active journal status",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex);
                WpfWindow.Close();
                return;
            }

            // Reached only after every path through the switch breaks; the window closes before
            // ShutdownProgram receives it.
            HideBusy(true);
            _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"Successfully unlocked Journal {journalLock.JrnlNbr}. {Environment.NewLine}" +
                                                                                     $"Exiting {GaltezaConstants.GaltezaProductFamily}.", "Unlock Successful",
                MessageBoxButton.OK, MessageBoxImage.Information);
            WpfWindow.Close();
            ShutdownProgram(WpfWindow);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called on load and on refresh; each call re-runs the query into the same table.
        /// </summary>
        private async Task LoadMenuLocks()
        {
            ShowBusy($"Loading Menu Locks");

            // Change notifications stay off while rows load and DisplayName is filled in, then are
            // turned back on at the end.
            MenuLockMonitorTable.Rows.SuppressChangeNotifications = true;
            // The LEFT JOIN keeps locks whose UserId has no Users row, with UserName left empty.
            // The filter hides the lock held by this tool's own menu so it cannot be cleared from
            // here.
            await MenuLockMonitorTable.PrepareWahooQueryAndReadResults("SELECT m.*, u.UserName " +
                                                                       $"FROM {WahooTableSchema.GetTableNameFor<MenuLockMonitor>()} AS m LEFT JOIN {WahooTableSchema.GetTableNameFor<Users>()} AS u ON m.{nameof(Users.UserId)} = u.{nameof(Users.UserId)} " +
                                                                       $"WHERE MenuId <> {(int)MenuId.ClearControlLocks}");

            foreach (MenuLockDisplay lockRow in MenuLockMonitorTable.Rows)
            {
                // DisplayName is not in the query; it is looked up from the numeric MenuId for
                // each row and used later in messages and titles.
                lockRow.DisplayName = GaltezaMenuController.GetMenuItemDisplayName(lockRow.MenuId);
            }

            MenuLockMonitorTable.Rows.SuppressChangeNotifications = false;
            HideBusy();
        }

        /// <summary>
        /// Clears the displayed list before reloading so repeated refreshes do not add duplicate
        /// rows.
        /// </summary>
        private async Task ReloadJournalLocks()
        {
            LocksListJournals.Clear();

            JournalLock journalLock = new(WahooConnection, WpfWindow);

            //This controls whether the locks for the users journals or for all users is pulled.
            _journalLocksList = await journalLock.ListLocksAsync(!StaticData.GaltezaUserIsAdmin, null, null, !StaticData.GaltezaUserIsAdmin);

            // Keeps the JournalLocks rows in _journalLocksList and projects each one into a
            // display row.
            foreach (JournalLocks journalLocksRow in _journalLocksList)
            {
                // JrnlStatus 1 shows as "Active"; any other value, such as 0, shows as "Pending".
                LocksListJournals.Add(new Locks
                {
                    CntrlId = journalLocksRow.LockId,
                    Soe = journalLocksRow.Soe,
                    JrnlNbr = journalLocksRow.JrnlNbr,
                    Machine = journalLocksRow.MachineName,
                    LockDate = journalLocksRow.LockDate,
                    LockType = journalLocksRow.JrnlStatus == 1 ? "Active" : "Pending"
                });
            }
        }

        #endregion

        #region View Events

        /// <summary>
        /// Order matters: the base load and security refresh come first, and the table is
        /// configured before LoadMenuLocks reads into it.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);

                // Refresh user security rights
                base.RefreshUserSecurityRights(MenuId.ClearControlLocks);

                ShowBusy("Loading Data");

                WahooTableConfiguration(MenuLockMonitorTable);

                await LoadMenuLocks();
                await ReloadJournalLocks();

                // With nothing to show in either grid, the user is told so, the load is marked
                // complete, and the window closes. The HideBusy below still runs afterwards.
                if (MenuLockMonitorTable.Rows.Count <= 0 && LocksListJournals.Count <= 0)
                {
                    HideBusy();
                    _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                        "No journals or menu items are currently locked or can be unlocked.",
                        "Unable to Load", MessageBoxButton.OK, MessageBoxImage.Warning);
                    IsLoadedCompleted = true;
                    WpfWindow.Close();
                }

                HideBusy();
            }
            catch (Exception e)
            {
                // Load failures are logged and reported, but the window is left open.
                HideBusy(true);
                _logger?.LogError(e, "Unable to load Clear Control Locks.");

                _ = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to load Clear Control Locks.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, e);
            }
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// Written only by ReloadJournalLocks and read by ClearJournalStatusAsync; it starts empty,
        /// so a journal unlock before any load finds no row.
        /// </summary>
        private List<JournalLocks> _journalLocksList = [];

        /// <summary>
        /// Null when the parameterless constructor is used, so every call uses the null-conditional
        /// operator.
        /// </summary>
        private readonly ILogger<ClearControlLocksViewModel>? _logger;

        #endregion
    }
}
