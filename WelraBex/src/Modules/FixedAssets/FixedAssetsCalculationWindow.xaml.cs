/*
 * Code-behind for a window holding two grids, FAGrid and FundGrid, whose view model becomes its
 * data context; closing the window disposes both grids before the base close logic runs.
 */
using CogUiFramework.CogUiBase.CogWindow;
using Galteza.Data.Tables;
using System;
using System.Windows;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Helpers;
using Syncfusion.Windows.Controls.ScrollAxis;
using WahooORM;



namespace WelraBex.Modules.FixedAssets
{
    /// <summary>
    /// Interaction logic for FixedAssetCalculationWindow.xaml
    /// </summary>
    public partial class FixedAssetsCalculationWindow : CogBaseWindow
    {
        public FixedAssetsCalculationWindow(FixedAssetsCalculationViewModel vm)
            :base(vm)
        {

            // Assigned before InitializeComponent so bindings built while the markup loads resolve
            // against the view model.
            DataContext = vm;

            InitializeComponent();

        }

        /// <summary>
        /// Sets no data context here.
        /// </summary>
        public FixedAssetsCalculationWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            FAGrid.Dispose();
            FundGrid.Dispose();

            base.OnClosed(e);
        }
    }
}
