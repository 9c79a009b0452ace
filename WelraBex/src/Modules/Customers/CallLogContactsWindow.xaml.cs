/*
 * Code-behind for the call log contacts window. The view-model constructor sets the
 * CallLogContactsViewModel as the data context before the XAML loads, and closing the window
 * disposes the main grid before the base close handling runs.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System;

namespace WelraBex.Modules.Customers
{
    /// <summary>
    /// Interaction logic for CallLogContactsWindow.xaml
    /// </summary>
    public partial class CallLogContactsWindow
    {
        public CallLogContactsWindow(CallLogContactsViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        public CallLogContactsWindow()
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
