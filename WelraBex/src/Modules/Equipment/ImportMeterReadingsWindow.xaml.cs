/*
 * Code-behind for a window with two data grids, one for readings and one for errors. Its view
 * model can bracket bulk changes to both grids with BeginDataGridInit and EndDataGridInit. The
 * grids are disposed when the window closes.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules.Equipment
{
    /// <summary>
    /// Interaction logic for ImportMeterReadingsWindow.xaml
    /// </summary>
    public partial class ImportMeterReadingsWindow : CogBaseWindow
    {
        public ImportMeterReadingsWindow(ImportMeterReadingsViewModel vm) : base(vm)
        {
            this.DataContext = vm;
            InitializeComponent();
        }
        public ImportMeterReadingsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be followed by EndDataGridInit, which ends the init on the same two views.
        /// </summary>
        public void BeginDataGridInit()
        {
            ReadingsDataGrid.View.BeginInit(true);
            ErrorsDataGrid.View.BeginInit(true);
        }
        public void EndDataGridInit()
        {
            ReadingsDataGrid.View.EndInit();
            ErrorsDataGrid.View.EndInit();
            // Column widths are recalculated only after EndInit has run on both views, so
            // auto-sizing measures the rows that were actually loaded.
            ReadingsDataGrid.GridColumnSizer.ResetAutoCalculationforAllColumns();
            ReadingsDataGrid.GridColumnSizer.Refresh();
            ErrorsDataGrid.GridColumnSizer.ResetAutoCalculationforAllColumns();
            ErrorsDataGrid.GridColumnSizer.Refresh();
        }
        protected override void OnClosed(EventArgs e)
        {
            ErrorsDataGrid.Dispose(); // Dispose the data grids to prevent memory leaks and more specifically hook up leaks.
            ReadingsDataGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
