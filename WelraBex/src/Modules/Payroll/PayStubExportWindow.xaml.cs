/*
 * Code-behind for the pay stub export window. The view model passed in becomes both the data
 * context and the field the closing handler checks. The employees grid is disposed once the window
 * has closed.
 */
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.ComponentModel;
using System.Windows;

namespace WelraBex.Modules.Payroll
{
    public partial class PayStubExportWindow : CogBaseWindow
    {
        public PayStubExportWindow(PayStubExportViewModel vm) : base(vm)
        {
            DataContext = vm;
            PayStubExpViewModel = vm;          

            InitializeComponent();
        }
        public PayStubExportWindow()
        {
            InitializeComponent();
        }
        protected readonly PayStubExportViewModel? PayStubExpViewModel;    

        protected override void OnClosed(EventArgs e)
        {
            EmployeesDataGrid.Dispose();
            base.OnClosed(e);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Blocks closing while the view model reports a run whose token is missing or has no
            // cancellation requested; with no view model (parameterless constructor) closing
            // always proceeds.
            if (PayStubExpViewModel?.IsRunning == true && PayStubExpViewModel?.CancelToken?.IsCancellationRequested != true)
            {
                e.Cancel = true;
            }
        }
    }
}
