/*
 * Hosts a window bound to a CallLogViewModel: when the road name combo box pushes a bound value to
 * its source, the view model is asked to set the road segment, and closing the window disposes
 * both data grids before the base close runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.Windows.Tools.Controls;
using WelraBex.Controls;
using Syncfusion.UI.Xaml.Grid;
using Galteza.Data;
using Galteza.Data.Tables;


namespace WelraBex.Modules.Customers
{
    /// <summary>
    ///     Interaction logic for CallLogWindow.xaml
    /// </summary>
    public partial class CallLogWindow : CogBaseWindow
    {
        private readonly CallLogViewModel _vm;
        public CallLogWindow(CallLogViewModel vm) : base(vm)
        {
            DataContext = vm;
            _vm = vm;
            InitializeComponent();
        }

        public CallLogWindow() : base()
        {
            InitializeComponent();
        }

        private void RoadNameComboBox_SourceUpdated(object? sender, DataTransferEventArgs e)
        {
            // The view model is null when the parameterless constructor was used, so the update is
            // then ignored.
            _vm?.SetRoadSegment();
        }

        protected override void OnClosed(EventArgs e)
        {
            MainDataGrid.Dispose();
            CallActivitiesDataGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
