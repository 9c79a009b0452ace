/*
 * Code-behind for the barcode label window. The view-model constructor sets DataContext before
 * InitializeComponent builds the XAML. On close, HistoryDataGrid is disposed before the base close
 * handling runs.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using System;
using System.Windows;

namespace WelraBex.Modules.Inventory
{
    /// <summary>
    /// Interaction logic for PrintBarcodeLabelsWindow.xaml
    /// </summary>
    public partial class PrintBarcodeLabelsWindow : CogBaseWindow
    {
        public PrintBarcodeLabelsWindow(PrintBarcodeLabelsViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }
        public PrintBarcodeLabelsWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            HistoryDataGrid.Dispose();

            base.OnClosed(e);
        }
    }
}
