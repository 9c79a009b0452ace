using System.Windows;

namespace WpfDatabasePrep
{
    /// <summary>
    /// Interaction logic for App.xaml: opens DatabasePrep.
    /// </summary>
    public partial class App : Application
    {
    }
}
