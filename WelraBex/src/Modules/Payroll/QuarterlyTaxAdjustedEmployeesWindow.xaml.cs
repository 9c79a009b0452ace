/*
 * Hosts the quarterly tax adjusted employees view, binds it to its view model and disposes the
 * employee grid when the window closes.
 */
using System;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payroll
{
    public partial class QuarterlyTaxAdjustedEmployeesWindow : CogBaseWindow
    {
        public QuarterlyTaxAdjustedEmployeesWindow(QuarterlyTaxAdjustedEmployeesViewModel vm) : base(vm)
        {
            this.DataContext = vm;
            InitializeComponent();
        }

        public QuarterlyTaxAdjustedEmployeesWindow()
        {
            InitializeComponent();
        }
        protected override void OnClosed(EventArgs e)
        {
            // The grid is disposed before base.OnClosed runs the base window's own close handling.
            employeegrid.Dispose();
            base.OnClosed(e);
        }
    }
}
