/*
 * Code-behind for the uncalculate banks window: the view-model constructor binds the view model as
 * DataContext, and closing the window disposes the grid before base close handling runs.
 */
using CogUiFramework.CogUiBase;

namespace WelraBex.Modules.Payroll
{
    /// <summary>
    /// Interaction logic for UncalculateBanksWindow.xaml
    /// </summary>
    public partial class UncalculateBanksWindow
    {
        public UncalculateBanksWindow(UncalculateBanksViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        public UncalculateBanksWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            DataGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
