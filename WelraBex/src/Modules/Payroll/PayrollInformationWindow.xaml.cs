using CommunityToolkit.Mvvm.Messaging;
using CogUiFramework.CogUiBase.CogWindow;
using System;
using System.Windows.Controls;

namespace WelraBex.Modules.Payroll
{
    /// <summary>
    /// Interaction logic for PayrollInformationWindow.xaml
    /// </summary>
    public partial class PayrollInformationWindow
    {
        /// <summary>
        /// Creates a new instance of the PayrollInformationWindow
        /// </summary>
        /// <param name="vm">View model passed to the payroll info window</param>
        public PayrollInformationWindow(PayrollInformationViewModel vm) : base(vm)
        {
            // DataContext is set before InitializeComponent so bindings resolve against the view
            // model on the first pass.
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Creates a new instance of the PayrollInformationWindow
        /// </summary>
        public PayrollInformationWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The grid is disposed before the base close handling runs.
            MainDataGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
