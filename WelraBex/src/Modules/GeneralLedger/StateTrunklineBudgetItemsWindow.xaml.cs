/*
 * Hosts StateTrunklineBudgetItemsViewModel in a WPF window and disposes the data grid when the
 * window closes.
 */
using System;
using WelraBex.Common;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.GeneralLedger
{
    /// <summary>
    /// Interaction logic for StateTrunklineBudgetItemsWindow.xaml
    /// </summary>
    public partial class StateTrunklineBudgetItemsWindow : CogBaseWindow
    {
        public StateTrunklineBudgetItemsWindow(StateTrunklineBudgetItemsViewModel vm) : base(vm)
        {
            // DataContext is assigned before InitializeComponent, so the XAML bindings resolve
            // against the view model.
            DataContext = vm;
            InitializeComponent();
        }

        public StateTrunklineBudgetItemsWindow()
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
