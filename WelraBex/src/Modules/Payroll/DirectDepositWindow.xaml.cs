/*
 * Code-behind for a window with three data grids, bound to an optional view model, that disposes
 * each grid when the window closes.
 */
using System;
using CogUiFramework.CogUiBase.CogWindow;
namespace WelraBex.Modules.Payroll
{
    public partial class DirectDepositWindow : CogBaseWindow
    {
        public DirectDepositWindow(DirectDepositViewModel vm) : base(vm)
        {
            // Set before InitializeComponent, so bindings built while the XAML loads resolve
            // against the view model.
            DataContext = vm;
            InitializeComponent();
        }
        public DirectDepositWindow() : base()
        {
            InitializeComponent();
        }
        protected override void OnClosed(EventArgs e)
        {
            PayrollDataGrid.Dispose();
            PrenoteDataGrid.Dispose();
            DirectDepositDataGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
