/*
 * Window for exporting vendor payments; the view-model constructor binds the model first, and
 * closing disposes the payments grid.
 */
using System;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payables
{
	/// <summary>
	/// Interaction logic for ExportVendorPaymentsWindow.xaml
	/// </summary>
	public partial class ExportVendorPaymentsWindow : CogBaseWindow
	{
		public ExportVendorPaymentsWindow(ExportVendorPaymentsViewModel vm) : base(vm)
		{
			// The data context is set before InitializeComponent, so the XAML bindings find the
			// view model while loading.
			this.DataContext = vm;
			InitializeComponent();
		}

		public ExportVendorPaymentsWindow()
		{
			InitializeComponent();
		}

		protected override void OnClosed(EventArgs e)
		{
            // The grid is disposed before the base close handling runs.
            PaymentsGrid.Dispose();
            base.OnClosed(e);
		}
	}
}
