/*
 * Code-behind for the health-care report window. It sets the report view model as the window's
 * data context and, on load, hands it the main tax reporting view model taken from Tag. It also
 * disposes the employee grid when the window closes.
 */
using System;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.Data;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Helpers;


namespace WelraBex.Modules.HumanResources
{
    public partial class HealthCareReportWindow : CogBaseWindow
    {
        protected readonly HealthCareReportViewModel reportViewModel;

        public HealthCareReportWindow(HealthCareReportViewModel vm) : base(vm)
        {
            DataContext = vm;
            // Both are set before InitializeComponent, so bindings built from the XAML already
            // have the view model.
            reportViewModel = vm;

          InitializeComponent();
        }


        /// <summary>
        /// This constructor leaves reportViewModel null, which Window_Loaded checks for.
        /// </summary>
        public HealthCareReportWindow() 
        {
            InitializeComponent();
        }


        protected override void OnClosed(EventArgs e)
        {
            EmployeesDataGrid.Dispose();
            base.OnClosed(e);
        }

        private void closebtn_Click(object sender, RoutedEventArgs e)
        {
			Close();
		}

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // MainViewModel stays unset unless Tag holds the main view model, and the employee
            // load then finds no plan.
            if (Tag is HealthcareTaxReportingViewModel mainViewModel)
            {
                if (reportViewModel is not null)
                    reportViewModel.MainViewModel = mainViewModel;
            }
            // The first year is picked only when the list has entries.
            if (cmbYear.Items.Count > 0)
                cmbYear.SelectedIndex = 0;

        }
    }
}
