/*
 * Registers the Syncfusion license in the application constructor, so it is in place before any
 * Syncfusion control is created.
 */
using System.Windows;
using Syncfusion.Licensing;
namespace WpfSqlPerformance
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
        }
    }
}
