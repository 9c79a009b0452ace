/*
 * Shows a payroll export window: the constructor that takes a view model passes it to the base
 * window and binds the markup to it, and closing the window disposes its three grids before the
 * base close handling runs.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules.Payroll
{
    /// <summary>
    /// Interaction logic for MersExportWindow.xaml
    /// </summary>
    public partial class MersExportWindow : CogUiFramework.CogUiBase.CogWindow.CogBaseWindow
    {
        public MersExportWindow(MersExportViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// This constructor sets no DataContext, so the markup's bindings have no view model unless
        /// one is assigned later.
        /// </summary>
        public MersExportWindow() : base()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            payrollgrid.Dispose();
            dedcodegrid.Dispose();
            sfGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
