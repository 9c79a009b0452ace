/*
 * Code-behind for the positive pay window, which takes a PositivePayViewModel as its data context
 * and disposes the transaction grid on close.
 */
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules.GeneralLedger
{
    /// <summary>
    /// Interaction logic for PositivePayWindow.xaml
    /// </summary>
    public partial class PositivePayWindow : CogUiFramework.CogUiBase.CogWindow.CogBaseWindow
    {
        public PositivePayWindow(PositivePayViewModel vm) : base(vm)
        {
            // Set before InitializeComponent so the XAML bindings find the view model as elements
            // are built.
            DataContext = vm;
            InitializeComponent();
        }
        /// <summary>
        /// Leaves DataContext unset.
        /// </summary>
        public PositivePayWindow() { InitializeComponent(); }

        protected override void OnClosed(EventArgs e)
        {
            // The grid is disposed before the base close handling runs.
            BankRecTransGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
