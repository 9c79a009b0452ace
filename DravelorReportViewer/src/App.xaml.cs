/*
 * Sets up the application at startup. It stores a resource path prefix in shared global storage,
 * hooks a handler for exceptions raised on the UI dispatcher, and registers the control library
 * license before any window is shown.
 */
using DravelorReportViewer.Helpers;
using System.Windows.Threading;
using Syncfusion.Licensing;
using System.Windows;

namespace DravelorReportViewer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public App() : base()
        {
            GlobalStorage.Instance.PreUriString = "/DravelorReportViewer;component/";
            // The handler is attached in the constructor, so exceptions thrown on the UI thread
            // during the rest of startup also reach it.
            Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);
            var key = "YOUR-SYNCFUSION-LICENSE-KEY";
            SyncfusionLicenseProvider.RegisterLicense(key);
        }

        void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var ex = e.Exception;
            // The exception is logged before the blocking message box. Handled is left false, so
            // WPF still treats the exception as unhandled once the box closes.
            ExceptionLogger.LogException<App>(ex);
            MessageBox.Show("An error has occurred in WelraBex. The error was: " + e.Exception.Message,
                "WelraBex error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }
}
