/*
 * Window for creating the vendor ACH file. The view-model constructor sets the data context before
 * loading the XAML, and closing the window disposes both grids.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System;
using System.Windows;

namespace WelraBex.Modules.Payables
{
    public partial class CreateVendorAchFileWindow : CogUiFramework.CogUiBase.CogWindow.CogBaseWindow
    {
        public CreateVendorAchFileWindow(CreateVendorAchFileViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// This constructor leaves DataContext unset.
        /// </summary>
        public CreateVendorAchFileWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Both grids are disposed before the base close handling runs.
            AchGrid.Dispose();
            VendorsGrid.Dispose();

            base.OnClosed(e);
        }
    }
}
