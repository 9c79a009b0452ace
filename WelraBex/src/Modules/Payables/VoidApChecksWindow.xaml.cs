/*
 * Code-behind for the void-checks window: it binds the view model the same way as other windows
 * and, when closing, disposes the DataGrid before the base close logic runs.
 */
using System;
using WelraBex.Common;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.Payables
{
	public partial class VoidApChecksWindow
	{
        public VoidApChecksWindow(VoidApChecksViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }
        public VoidApChecksWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            DataGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
