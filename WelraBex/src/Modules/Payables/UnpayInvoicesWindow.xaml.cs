using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;


using WelraBex.Common;

using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.Payables
{
    /// <summary>
    /// Interaction logic for UnpayInvoicesWindow.xaml
    /// </summary>
    public partial class UnpayInvoicesWindow : CogBaseWindow
    {
        /// <summary>
        /// Constructor taking in this window's WPF ViewModel as a parameter
        /// </summary>
        /// <param name="vm">The WPF ViewModel for this window</param>
        public UnpayInvoicesWindow(UnpayInvoicesViewModel vm) : base(vm)
        {
            // Set before InitializeComponent so the XAML bindings see the view model.
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Fallback constructor - used when this Window gets serialized by DatasetViewer.
        /// (DatasetViewer uses a dummy ViewModel as base class instead.).
        /// </summary>
        public UnpayInvoicesWindow()
        {
            // Leaves DataContext unset, so nothing binds until one is supplied.
            InitializeComponent();
        }

        /// <summary>
        /// Dispose remaining references to DataGrid event handlers to allow GC of this Window
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // The details view definitions are cleared before Dispose so the nested grids let go
            // of their references too.
            UnpayInvoicesGrid.DetailsViewDefinition.Clear();

            // Releases the grid's event handlers so the closed window can be garbage collected.
            UnpayInvoicesGrid.Dispose();

            base.OnClosed(e);
        }
    }
}
