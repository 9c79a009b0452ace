/*
 * Hosts the departments window: the view model goes to the base and becomes DataContext before the
 * XAML loads, and the grid is disposed on close.
 */
using System;
using System.Windows;
using Syncfusion.Windows.Shared;

namespace WelraBex.Modules.Payroll
{
    /// <summary>
    /// Interaction logic for <c>DepartmentsWindow.xaml</c>
    /// </summary>
    public partial class DepartmentsWindow
    {
        public DepartmentsWindow(DepartmentsViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        public DepartmentsWindow() => InitializeComponent();

        protected override void OnClosed(EventArgs e)
        {
            MainDataGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
