/*
 * Base view model for module windows. On load it hooks the window's Closed event and opens a
 * database connection. On close it deletes this user's MenuLockMonitor row for the window's menu
 * and machine. It also offers shared static message-box helpers; the async ones can stay hidden
 * based on a per-user byte kept for each menu entry. It refreshes the edit and delete flags from
 * the security repository, and can start the separate document manager process and pass it data
 * over IPC.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.DependencyInjection;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Common;

public partial class GaltezaBaseViewModel : CogBaseWindowViewModel
{
    /// <summary>
    /// Starts true and stays so until RefreshUserSecurityRights overwrites it with the rights read
    /// for a menu item.
    /// </summary>
    [ObservableProperty]
    bool _userCanEdit = true;

    /// <summary>
    /// Starts false, so delete stays off until RefreshUserSecurityRights grants it.
    /// </summary>
    [ObservableProperty]
    bool _userCanDelete;

    /// <summary>
    /// OnLoadedAsync replaces this with a connection from StaticData. WahooTableConfiguration
    /// copies whichever instance is current when it is called.
    /// </summary>
    public ISqlInterfaceCalls WahooConnection = new DirectSqlCalls(string.Empty);

    public override async Task OnLoadedAsync(object passed)
    {
        // With no window attached, nothing is subscribed, so closing never removes the menu
        // monitor row.
        if (WpfWindow != null)
        {
            WpfWindow.Closed += WpfWindow_Closed;
        }

        WahooConnection = await StaticData.CreateWahooConnection();
    }

    /// <summary>
    /// The task from RemoveMenuMonitorEntry is not awaited, so the handler returns while the delete
    /// is still running.
    /// </summary>
    private void WpfWindow_Closed(object sender, EventArgs e)
    {
        RemoveMenuMonitorEntry();
    }

    private async Task RemoveMenuMonitorEntry()
    {
        // Detaching first stops the window's event list from keeping this view model reachable
        // after the close.
        WpfWindow.Closed -= WpfWindow_Closed;

        // A WindowMenuId of -1 skips the delete entirely.
        if (WindowMenuId != -1)
        {
            // Opens and disposes its own connection rather than using WahooConnection, so the
            // delete does not depend on the view model's connection state.
            using (ISqlInterfaceCalls wahooConn = await Galteza.Data.Common.StaticData.CreateWahooConnection())
            {
                // Single quotes in the machine name are doubled so they stay inside the SQL string
                // literal, e.g. PC'1 becomes PC''1. A null machine name interpolates as an empty
                // string.
                string sql = $"DELETE FROM {nameof(MenuLockMonitor)} " +
                             $"WHERE UserId = {Galteza.Data.Common.StaticData.GaltezaUserId} " +
                             $"AND MenuId = {WindowMenuId} " +
                             $"AND MachineName = '{SecurityRepository.GetMachineName()?.Replace("'", "''")}'";
                await wahooConn.ExecuteNonQueryAsync(sql);
            }
        }
    }

    /// <summary>
    /// Call after OnLoadedAsync so the table gets the loaded connection rather than the initial
    /// one.
    /// </summary>
    public void WahooTableConfiguration<TY>(WahooTable<TY> table) where TY : new()
    {
        table.PortalInterfaceCalls = WahooConnection;
        table.UserId = StaticData.GaltezaUserId;
    }


    /// <summary>
    /// Reports the shutdown and then closes the main window through Exit, which skips the close
    /// confirmation.
    /// </summary>
    public static void ShutdownProgram(Window ownerWindow)
    {
        WpfMessageBox.Show(ownerWindow, "WelraBex needs to close.", "Complete repair", MessageBoxButton.OK,
            MessageBoxImage.Information);
        Exit();
    }

    /// <summary>
    /// Only warns; it neither exits nor waits for anything beyond the OK button.
    /// </summary>
    public static void SingleUserWarning(Window ownerWindow)
    {
        WpfMessageBox.Show(ownerWindow, "Please make sure you are the only user logged into WelraBex." + Environment.NewLine +
                                        "All other users should be logged out while you are using this utility." + Environment.NewLine +
                                        "This utility will exit WelraBex when you close.", "Single User Confirmation", MessageBoxButton.OK,
            MessageBoxImage.Warning);
    }

    public static void ShutdownProgram(Window ownerWindow, string message, string title, bool closeMain)
    {
        WpfMessageBox.Show(ownerWindow, message, title, MessageBoxButton.OK,
            MessageBoxImage.Information);
        // When closeMain is true the main window is closed without setting
        // App.SkipCloseConfirmation. When it is false, Exit sets that flag first.
        if (closeMain)
        {
            Application.Current?.Dispatcher?.Invoke(() => { Application.Current.MainWindow?.Close(); });
        }
        else
        {
            Exit();
        }
    }

    /// <summary>
    /// Runs through the dispatcher so it can be called from any thread. The flag is set before
    /// Close so the closing main window already sees it. With no current Application or dispatcher,
    /// nothing happens.
    /// </summary>
    [RelayCommand]
    private static void Exit()
    {
        Application.Current?.Dispatcher?.Invoke(() =>
        {
            App.SkipCloseConfirmation = true;
            Application.Current.MainWindow?.Close();
        });
    }

    /// <summary>
    /// Both flags come from one security lookup for the given menu item. Three further property
    /// names are then raised so bindings built on these flags are re-read.
    /// </summary>
    public void RefreshUserSecurityRights(MenuId menuItemToCheckSecurityFor)
    {
        SecurityRepository.GetUserSecurityRightsForMenuItem(out bool userCanEdit, out bool userCanDelete, menuItemToCheckSecurityFor);
        UserCanDelete = userCanDelete;
        UserCanEdit = userCanEdit;
        OnPropertyChanged("CanChangeItem");
        OnPropertyChanged("CanDeleteItem");
        OnPropertyChanged("CanAddItem");
    }

    /// <summary>
    /// The synchronous confirmations always show the box; they never consult the suppression bytes.
    /// </summary>
    public static bool ShowCancelConfirmation(Window ownerWindow, string message = "Are you sure you want to cancel?",
        string title = "WelraBex")
    {
        return WpfMessageBox.Show(ownerWindow, message, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
    }

    public static bool ShowDeleteConfirmation(Window ownerWindow,
        string message = "Are you sure you want to delete the selected item?",
        string title = "WelraBex") =>
        WpfMessageBox.Show(ownerWindow, message, title, MessageBoxButton.YesNo, MessageBoxImage.Question) ==
        MessageBoxResult.Yes;

    /// <summary>
    /// If the user hid cancel prompts for this menu, no box appears and the result counts as Yes,
    /// so this returns true.
    /// </summary>
    public static async Task<bool> ShowCancelConfirmationAsync(Window ownerWindow,
        string message = "Are you sure you want to cancel?",
        string title = "WelraBex", MenuId menuId = MenuId.Undefined)
    {
        MessageBoxResult result = await ShowMessageWithSuppressOptionAsync(
            ownerWindow,
            menuId,
            SuppressMessageFlags.Cancel,
            message,
            title,
            MessageBoxButton.YesNo,
            MessageBoxImage.Question,
            MessageBoxResult.Yes
        );

        return result == MessageBoxResult.Yes;
    }

    public static async Task<bool> ShowDeleteConfirmationAsync(Window ownerWindow,
        string message = "Are you sure you want to delete the selected item?",
        string title = "WelraBex",
        MenuId menuId = MenuId.Undefined)
    {
        MessageBoxResult result = await ShowMessageWithSuppressOptionAsync(
            ownerWindow,
            menuId,
            SuppressMessageFlags.Delete,
            message,
            title,
            MessageBoxButton.YesNo,
            MessageBoxImage.Question,
            MessageBoxResult.Yes
        );

        return result == MessageBoxResult.Yes;
    }

    /// <summary>
    /// Uses the Save flag; with OK and no default result, a hidden notice is reported as OK and the
    /// result is discarded anyway.
    /// </summary>
    public static async Task ShowSaveConfirmationAsync(Window ownerWindow,
        string message = "The changes made to this item have been saved successfully.",
        string title = "Changes saved successfully",
        MenuId menuId = MenuId.Undefined)
    {
        await ShowMessageWithSuppressOptionAsync(
            ownerWindow,
            menuId,
            SuppressMessageFlags.Save,
            message,
            title,
            MessageBoxButton.OK,
            MessageBoxImage.Information
        );
    }

    public static async Task<MessageBoxResult> ShowMessageWithSuppressOptionAsync(Window ownerWindow, MenuId menuId, SuppressMessageFlags flags,
        string message, string title,
        MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None,
        MessageBoxResult defaultResult = MessageBoxResult.None)
    {
        // The user's byte for this menu entry says which prompts they chose to hide; a hidden
        // prompt answers with its default result (Yes for the cancel and delete questions). A user
        // with no saved preferences (a NULL column) has none hidden.
        byte[] suppressed = StaticCode.UserSuppressMessages ?? [];
        // The enum value is the index into the byte array. An index below zero or past its end
        // means nothing is hidden for that menu.
        int index = (int)menuId;
        // Every bit in flags must be set in the stored byte. For example, a byte holding Cancel
        // and Delete hides a Delete prompt but not a Save notice. Passing None always shows the
        // box.
        if (flags != SuppressMessageFlags.None && index >= 0 && index < suppressed.Length &&
            ((SuppressMessageFlags)suppressed[index] & flags) == flags)
        {
            // OK-only messages pass no default, so a hidden one still reports OK instead of None.
            return defaultResult == MessageBoxResult.None ? MessageBoxResult.OK : defaultResult;
        }

        // WpfMessageBox moves to the UI thread itself when called from another one.
        return await Task.FromResult(WpfMessageBox.Show(ownerWindow, message, title, button, image, defaultResult));
    }

    public async Task SendCallIpcToDocumentWindow(DocumentDataForIpc ipcData, bool hasIpcData = true)
    {
        // The named mutex stands in for a running document manager. If this call creates it, no
        // other process held that name.
        Mutex appMutex = new Mutex(true, GaltezaConstants.DocManagerMutexName, out bool createdNew);
        if (createdNew)
        {
            // Closing right away lets go of the name so the document manager can create and hold
            // it when it starts.
            appMutex.Close();
            CommandLineParameters commandLineParameters = new CommandLineParameters();
            commandLineParameters.LoadFromGlobal();

            // The current global command-line parameters are handed on to the child process as a
            // byte string after DATA=.
            string paramToRun = $"RUN DATA={commandLineParameters.ToByteString()}";

            // A null base directory leaves just the executable name as the path.
            var startInformation = new ProcessStartInfo(Path.Combine(GaltezaLocalFilePaths.BaseAppDirectoryPath ?? string.Empty, "CogDocumentManager.exe"),
                paramToRun) { UseShellExecute = false };
            // A null Process here shows the "finding" error and returns without sending any IPC
            // data.
            if (System.Diagnostics.Process.Start(startInformation) != null)
            {
                //Allow time to start and detect Mutex
                await Task.Delay(1000);
                // Polling after the first second allows up to six checks 750 ms apart, about 5.5
                // seconds in all. Seeing the mutex already exists means the child has started.
                int tries = 0;
                while (tries < 6)
                {
                    appMutex = new Mutex(true, GaltezaConstants.DocManagerMutexName, out createdNew);
                    if (!createdNew) //Checking it exists
                    {
                        break;
                    }

                    appMutex.Close();
                    await Task.Delay(750);
                    tries++;
                }

                // tries reaches 6 only when every check created the mutex anew, i.e. the document
                // manager never claimed the name.
                if (tries == 6) //If it doesn't yet exist, exit
                {
                    WpfMessageBox.Show(WpfWindow, "There was an issue with starting document management.", "Start Error", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }
            }
            else
            {
                WpfMessageBox.Show(WpfWindow, "There was an issue finding document management.", "Start Error", MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }
        }

        // With hasIpcData false the call only makes sure the document manager is running.
        if (hasIpcData)
        {
            using IServiceScope serviceScope = App.GetIoC().CreateScope();
            // The IPC manager is resolved from a fresh DI scope. If it is not registered, or
            // ipcData or its bytes are null, nothing is written.
            if (serviceScope.ServiceProvider.GetService(typeof(CogIpcManager)) is CogIpcManager manager)
            {
                byte[] data = ipcData?.ToByteArray();
                if (data != null)
                {
                    manager.WriteIpcBytes(data, data.Length);
                }
            }
        }
    }
}
