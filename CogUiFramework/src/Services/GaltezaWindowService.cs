/*
 * Opens, prepares and shows WPF windows resolved from the application's dependency-injection
 * container, running that work through the application dispatcher. Three of the four entry points
 * first consult IsWindowOpen: unless multiple instances are allowed, open windows of the requested
 * type are restored and brought forward instead of a new one being resolved. A new window comes
 * from a fresh service scope and is given an owner, startup location, tag and optional menu id
 * before it is shown, left unshown for the caller, or run modally.
 */
using System;
using System.Linq;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.DependencyInjection;

namespace CogUiFramework.Services
{
    /// <summary>
    /// Window handling service with multi-instance support
    /// </summary>
    public static class GaltezaWindowService
    {
        /// <summary>
        /// Returns the existing or newly shown window of type T, or null when there is no
        /// dispatcher, no container or no registration for T.
        /// </summary>
        public static Window? CogShowWindow<T>(
            object? windowOwner,
            object? tagParameter = null,
            object? windowPlacement = null,
            bool allowMultipleInstances = false, int? menuId = null) where T : Window, new()
        {
            // Invoke runs the lambda synchronously on the UI thread, so callers on worker threads
            // can use this method; with no dispatcher the null-conditional makes the result null.
            return Application.Current.Dispatcher?.Invoke(() =>
            {
                // Handle single instance windows
                if (!allowMultipleInstances && IsWindowOpen<T>())
                {
                    // Every open instance of T is restored and raised, not just one, and the last
                    // one in the application's window list is returned.
                    foreach (var w in Application.Current.Windows.OfType<T>())
                    {
                        if (w.WindowState.Equals(WindowState.Minimized))
                        {
                            w.WindowState = WindowState.Normal;
                        }
                        if (w.IsVisible)
                        {
                            w.Activate();
                            // Setting Topmost true and then false pulls the window above others
                            // without leaving it pinned on top.
                            w.Topmost = true;
                            w.Topmost = false;
                        }
                        else
                        {
                            w.Show();
                            w.Activate();
                            w.Topmost = true;
                            w.Topmost = false;
                        }
                    }
                    return Application.Current.Windows.OfType<T>().LastOrDefault();
                }

                // The scope is disposed when the lambda returns, after the window has been shown;
                // a null container makes scope null and the method return null.
                using var scope = CogApplication.GetIoC?.CreateScope();
                if (scope?.ServiceProvider.GetService(typeof(T)) is T window)
                {
                    if (windowOwner != null)
                    {
                        // An owner object that is not a Window becomes a null Owner rather than an
                        // error.
                        var owner = windowOwner as Window;
                        window.Owner = owner;
                    }
                    // The menu id reaches only CogBaseWindow instances whose BaseWindowViewModel
                    // is already set; other windows ignore it.
                    if (menuId != null &&
                        window is CogBaseWindow baseWindow)
                    {
                        if (baseWindow.BaseWindowViewModel != null)
                        {
                            baseWindow.BaseWindowViewModel.WindowMenuId = menuId.Value;
                        }
                    }

                    // windowPlacement must hold a boxed WindowStartupLocation, otherwise this cast
                    // throws.
                    if (windowPlacement != null)
                        window.WindowStartupLocation = (WindowStartupLocation)windowPlacement;

                    if (tagParameter != null)
                        window.Tag = tagParameter;

                    if (window.WindowState == WindowState.Minimized)
                    {
                        window.WindowState = WindowState.Normal;
                    }

                    window.Show();
                    window.Activate();
                    window.Topmost = true;
                    window.Topmost = false;
                    return window;
                }

                return null;
            });
        }

        /// <summary>
        /// Follows the same flow as CogShowWindow, except that a new instance is resolved only
        /// after the user answers Yes to a question showing message; an already open instance is
        /// raised without asking.
        /// </summary>
        public static Window? CogShowWindowWithMessage<T>(
            object? windowOwner,
            string message,
            object? tagParameter = null,
            object? windowPlacement = null,
            bool allowMultipleInstances = false, int? menuId = null) where T : Window, new()
        {
            return Application.Current.Dispatcher?.Invoke(() =>
            {
                // Handle single instance windows
                if (!allowMultipleInstances && IsWindowOpen<T>())
                {
                    foreach (var w in Application.Current.Windows.OfType<T>())
                    {
                        if (w.WindowState.Equals(WindowState.Minimized))
                        {
                            w.WindowState = WindowState.Normal;
                        }
                        if (w.IsVisible)
                        {
                            w.Activate();
                            w.Topmost = true;
                            w.Topmost = false;
                        }
                        else
                        {
                            w.Show();
                            w.Activate();
                            w.Topmost = true;
                            w.Topmost = false;
                        }
                    }
                    return Application.Current.Windows.OfType<T>().LastOrDefault();
                }

                // No is the preselected answer, so accepting the default declines to open the
                // window.
                const MessageBoxResult dialogResult = MessageBoxResult.No;

                var userResponse = WpfMessageBox.Show(
                    null,
                    message,
                    "Close When Done Confirmation",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    dialogResult, 0);

                // Any answer other than Yes returns null without resolving a window.
                if (userResponse != MessageBoxResult.Yes)
                {
                    return null;
                }

                using var scope = CogApplication.GetIoC?.CreateScope();
                if (scope?.ServiceProvider.GetService(typeof(T)) is T window)
                {
                    if (windowOwner != null)
                    {
                        var owner = windowOwner as Window;
                        window.Owner = owner;
                    }

                    if (menuId != null &&
                        window is CogBaseWindow baseWindow)
                    {
                        if (baseWindow.BaseWindowViewModel != null)
                        {
                            baseWindow.BaseWindowViewModel.WindowMenuId = menuId.Value;
                        }
                    }
                    if (windowPlacement != null)
                        window.WindowStartupLocation = (WindowStartupLocation)windowPlacement;

                    if (tagParameter != null)
                        window.Tag = tagParameter;

                    if (window.WindowState == WindowState.Minimized)
                    {
                        window.WindowState = WindowState.Normal;
                    }

                    window.Show();
                    window.Activate();
                    window.Topmost = true;
                    window.Topmost = false;
                    return window;
                }

                return null;
            });
        }

        /// <summary>
        /// Resolves and configures a window of type T without showing it, leaving Show to the
        /// caller; in single-instance mode an already open instance is still shown or activated.
        /// </summary>
        public static Window? CogLoadWindow<T>(object? windowOwner, object? tagParameter = null, object? windowPlacement = null,
            bool allowMultipleInstances = false) where T : Window, new()
        {
            return Application.Current.Dispatcher?.Invoke(() =>
            {
                // Handle single instance windows
                if (!allowMultipleInstances && IsWindowOpen<T>())
                {
                    Window? returnWindow = null;
                    foreach (var w in Application.Current.Windows.OfType<T>())
                    {
                        if (w.WindowState.Equals(WindowState.Minimized))
                        {
                            w.WindowState = WindowState.Normal;
                        }
                        // Unlike the show methods, this path does not toggle Topmost, so a visible
                        // window is only activated and a hidden one only shown.
                        if (w.IsVisible)
                        {
                            w.Activate();
                        }
                        else
                        {
                            w.Show();
                        }

                        // After the loop returnWindow holds the last instance visited.
                        returnWindow = w;
                    }

                    return returnWindow;
                }

                using var scope = CogApplication.GetIoC?.CreateScope();
                var window = scope?.ServiceProvider.GetService(typeof(T)) as T;

                // Owner and startup location are set only when an owner is passed; placement then
                // defaults to Manual, and it is ignored when there is no owner.
                if (windowOwner != null)
                {
                    var windowStartupLocation = WindowStartupLocation.Manual;
                    if (windowPlacement != null)
                        windowStartupLocation = (WindowStartupLocation)windowPlacement;

                    var owner = windowOwner as Window;
                    if (window != null)
                    {
                        window.Owner = owner;
                        window.WindowStartupLocation = windowStartupLocation;
                    }
                }

                if (tagParameter != null && window != null)
                    window.Tag = tagParameter;

                if (window != null &&
                    window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
                
                return window;
            });
        }

        /// <summary>
        /// Opens a window of type T modally and returns its DialogResult; there is no
        /// single-instance check, so every call resolves a window from the container.
        /// </summary>
        public static bool? CogShowDialog<T>(
            object? windowOwner,
            object? tagParameter = null, int? menuId = null) where T : Window, new()
        {
            var dialogResult = Application.Current.Dispatcher?.Invoke(() =>
            {
                using var scope = CogApplication.GetIoC?.CreateScope();
                var window = scope?.ServiceProvider.GetService(typeof(T)) as T;
                if (windowOwner != null)
                {
                    // A dialog with an owner is always centred on it, since this method takes no
                    // placement argument.
                    var windowStartupLocation = WindowStartupLocation.CenterOwner;
                    if (windowOwner != null)
                    {
                        var owner = windowOwner as Window;
                        if (window != null)
                        {
                            window.Owner = owner;
                            window.WindowStartupLocation = windowStartupLocation;
                        }
                    }
                }

                // Dialogs built on CogBaseWindow do not save their position and hide the minimize
                // and main-window buttons.
                if (window is CogBaseWindow baseWindow)
                {
                    baseWindow.SaveWindowPosition = false;
                    baseWindow.ShowMinimizeButton = false;
                    baseWindow.ShowMainWindowButton = Visibility.Collapsed;
                }

                if (menuId != null &&
                    window is CogBaseWindow cogBaseWindow)
                {
                    if (cogBaseWindow.BaseWindowViewModel != null)
                    {
                        cogBaseWindow.BaseWindowViewModel.WindowMenuId = menuId.Value;
                    }
                }

                if (window != null && tagParameter != null)
                    window.Tag = tagParameter;

                if (window != null && 
                    window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }

                // ShowDialog blocks until the window closes and then returns its DialogResult.
                return window?.ShowDialog();
            });

            // dialogResult is null when the dispatcher or window is missing or the dialog closed
            // without setting a result; otherwise the bool is returned.
            if (dialogResult != null)
                return (bool)dialogResult;

            return null;
        }

        /// <summary>
        /// Returns true if the passed window instance is
        /// open within the currently running application
        /// </summary>
        public static bool IsWindowOpen<T>(string name = "") where T : Window
        {
            // With no name any open T counts; otherwise Name must match exactly and with case, so
            // "Main" does not match "main".
            return string.IsNullOrEmpty(name)
               ? Application.Current.Windows.OfType<T>().Any()
               : Application.Current.Windows.OfType<T>().Any(w => w.Name.Equals(name));
        }
    }
}
