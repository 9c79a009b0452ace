/*
 * Hosts the pay types view: the view-model constructor binds the window to its model, and closing
 * the window disposes the main grid.
 */
using System;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payroll
{
    public partial class PayTypesWindow : CogBaseWindow
    {
        public PayTypesWindow(PayTypesViewModel vm) : base(vm)
        {
            // Set before InitializeComponent so the XAML bindings resolve against the model while
            // the markup loads.
            this.DataContext = vm;

            InitializeComponent();
        }

        public PayTypesWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            MainDataGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
