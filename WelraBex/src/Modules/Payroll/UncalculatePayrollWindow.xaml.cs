/*
 * Window for the uncalculate payroll view model: it binds the view model as DataContext, exposes
 * the DataGrid whose filters the view model clears, and disposes that grid on close.
 */
using CogUiFramework.CogUiBase;
using System.Windows;
using Galteza.Data;
using Syncfusion.UI.Xaml.Grid;
using static Galteza.Data.AppSettings;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payroll
{
    public partial class UncalculatePayrollWindow : CogBaseWindow
    {
        public UncalculatePayrollWindow(UncalculatePayrollDeductionsViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }
        public UncalculatePayrollWindow()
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
