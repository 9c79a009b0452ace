/*
 * Code-behind for the meter change dialog: it binds the window to a MeterChangeViewModel, and
 * Cancel_Click closes it with a false result. The view model sets the true result itself after a
 * successful change.
 */
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using SharedCode;
namespace WelraBex.Modules.Equipment
{
    /// <summary>
    /// Interaction logic for MeterChangeWindow.xaml
    /// </summary>
    public partial class MeterChangeWindow : CogBaseWindow
    {
        public MeterChangeWindow(MeterChangeViewModel vm) : base(vm)
        {
            this.DataContext = vm;
            InitializeComponent();
        }
        public MeterChangeWindow()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
    }
}
