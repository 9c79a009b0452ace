/*
 * Opens WPF windows and dialogs of a given type. All paths except OpenDialog go through
 * CreateWindow, which sets the owner, the start position and the Tag. ShowWindow either brings an
 * open single-instance window forward or creates and shows a new one. ShowThreadedWindow runs the
 * window on a thread of its own. The dialog methods block until the window closes.
 */
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using DravelorReportViewer.Interfaces;

namespace DravelorReportViewer.Helpers
{
    /// <summary>
    /// Opens the viewer's windows and dialogs. The tag parameter goes to the window's Tag, where the
    /// dialogs pick up the view model when they load.
    /// </summary>
    public class WindowService : IShowWindowService
    {
        public void ShowWindow<T>(object windowOwner, object tagParameter = null, object windowPlacement = null, bool allowMultipleInstances = false) where T : Window, new()
        {
            // Passing a null data context leaves DataContext as the window sets it itself.
            ShowWindow<T>(windowOwner, null, tagParameter, windowPlacement, allowMultipleInstances);
        }

        public void ShowWindow<T>(object windowOwner, object dataContext, object tagParameter, object windowPlacement = null, bool allowMultipleInstances = false) where T : Window, new()
        {
            // A single-instance window already open is brought forward instead of opening another.
            if (!allowMultipleInstances)
            {
                // OfType also matches subclasses of T. With no current Application there is
                // nothing to find, so a new window is opened.
                var open = Application.Current?.Windows.OfType<T>().FirstOrDefault();
                if (open != null)
                {
                    if (open.WindowState == WindowState.Minimized)
                        open.WindowState = WindowState.Normal;
                    open.Activate();
                    return;
                }
            }

            // DataContext is set after CreateWindow and before Show, so bindings resolve against
            // it when the window first loads.
            var window = CreateWindow<T>(windowOwner, tagParameter, windowPlacement);
            if (dataContext != null)
                window.DataContext = dataContext;
            window.Show();
        }

        /// <summary>
        /// The window gets a thread and dispatcher of its own, which end when it closes; it has no
        /// owner because the owner lives on another thread.
        /// </summary>
        public void ShowThreadedWindow<T>(object windowOwner, object tagParameter = null, object windowPlacement = null, bool allowMultipleInstances = false) where T : Window, new()
        {
            var thread = new Thread(() =>
            {
                var window = CreateWindow<T>(null, tagParameter, windowPlacement);
                // Closed runs on this window's thread, so CurrentDispatcher is its own dispatcher.
                // Shutting it down ends Dispatcher.Run below and lets the thread finish.
                window.Closed += (_, _) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                window.Show();
                Dispatcher.Run();
            });
            // WPF windows need an STA thread. As a background thread, it does not keep the process
            // alive after the main windows close.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        public bool? ShowDialog<T>(object windowOwner, object tagParameter = null) where T : Window, new()
        {
            // If the owner is not loaded, CreateWindow still applies CenterOwner through its
            // placement branch, but the window then has no owner.
            var window = CreateWindow<T>(windowOwner, tagParameter, WindowStartupLocation.CenterOwner);
            return window.ShowDialog();
        }

        public T OpenDialog<T>(DialogViewModelBase<T> viewModel, IDialogWindow window, object windowOwner)
        {
            if (windowOwner is Window owner)
                window.Owner = owner;
            window.DataContext = viewModel;
            // ShowDialog blocks until the window closes. The result returned is the view model's
            // DialogResult, not the window's.
            window.ShowDialog();
            return viewModel.DialogResult;
        }

        private static T CreateWindow<T>(object windowOwner, object tagParameter, object windowPlacement) where T : Window, new()
        {
            var window = new T();
            // An owner that is not loaded yet is skipped. With an owner and no placement given,
            // the window is centred on it.
            if (windowOwner is Window owner && owner.IsLoaded)
            {
                window.Owner = owner;
                window.WindowStartupLocation = windowPlacement is WindowStartupLocation location ? location : WindowStartupLocation.CenterOwner;
            }
            else if (windowPlacement is WindowStartupLocation location)
                window.WindowStartupLocation = location;

            if (tagParameter != null)
                window.Tag = tagParameter;
            return window;
        }
    }
}
