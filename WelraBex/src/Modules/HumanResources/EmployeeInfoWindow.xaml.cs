/*
 * Hosts a window that binds to an employee view model and disposes its three data grids when
 * closed.
 */
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Controls;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.HumanResources
{
    public partial class EmployeeInfoWindow : CogBaseWindow
    {
        public EmployeeInfoWindow(EmployeeInfoViewModel vm) : base(vm)
        {
            // Set before InitializeComponent so XAML bindings find the view model as soon as they
            // load.
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Leaves DataContext unset, so bindings stay empty until one is assigned.
        /// </summary>
        public EmployeeInfoWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(System.EventArgs e)
        {
            // Grids are released before base cleanup runs.
            MainDataGrid.Dispose();
            EmploymentHistGrid.Dispose();
            DependentsGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
