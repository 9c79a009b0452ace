/*
 * Code-behind for the employee W4 window. It binds the view model, disposes the grid when the
 * window closes, and on each grid selection change runs UpdateTaxForms, blocking until it ends.
 */
#region

using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;

#endregion

namespace WelraBex.Modules.HumanResources
{
    /// <summary>
    /// Interaction logic for EmployeeW4Window.xaml
    /// </summary>
    public partial class EmployeeW4Window
    {
        protected EmployeeW4ViewModel? EmployeeW4viewModel;

        public EmployeeW4Window(EmployeeW4ViewModel vm) : base(vm)
        {
            DataContext = vm;
            EmployeeW4viewModel = vm;
            InitializeComponent();
        }
        
        /// <summary>
        /// This constructor leaves EmployeeW4viewModel null, so the selection handler does nothing.
        /// </summary>
        public EmployeeW4Window()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            EmpGrid.Dispose();
            base.OnClosed(e);
        }

        private void SfDataGrid_OnSelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            if (EmployeeW4viewModel?.SelectedEmp is null) return;
          
            Task.Run(async () => await EmployeeW4viewModel.UpdateTaxForms()).Wait();
        }
    }
}
