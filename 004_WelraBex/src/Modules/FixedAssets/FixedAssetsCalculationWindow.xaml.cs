using CogUiFramework.CogUiBase.CogDataGridFilter;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.CommCog;
using Galteza.Data.Methods;
using Galteza.Data.Tables;
using WelraBex.Modules.CorporateActions;
using WelraBex.Modules.DataPricing.Refreshers;
using WelraBex.Modules.Reports.HistoricalNetAssets;
using WelraBex.UserControls;
using WelraBex.Utilities.AppDbQueries;
using WelraBex.Utilities.AppDbQueries.FixedAssets;
using WelraBex.Utilities.AppDbQueries.Funds;
using WelraBex.Utilities.SaveMethods;
using WelraBex.Utilities.SaveMethods.FixedAssets;
using WelraBex.Utilities.SaveMethods.Funds;
using WelraBex.Utilities.Validations;
using WelraBex.Utilities.Warnings;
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

            // Set before InitializeComponent so bindings in the markup resolve against the view
            // model on first load.
            DataContext = vm;

            InitializeComponent();

        }

        /// <summary>
        /// Parameterless constructor leaves DataContext unset, so the grids have nothing bound
        /// until one is assigned.
        /// </summary>
        public FixedAssetsCalculationWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Both grids are disposed before the base close handling runs, while the window's
            // elements are still in place.
            FAGrid.Dispose();
            FundGrid.Dispose();

            base.OnClosed(e);
        }
    }
}
