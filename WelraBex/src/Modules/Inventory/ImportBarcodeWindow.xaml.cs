/*
 * Hosts the barcode import view model as a window: the view model constructor makes it the
 * DataContext and keeps it for the event handlers. Closing awaits the view model's close routine,
 * and a checked checkbox asks it to validate the selected physical item. Closing also disposes the
 * grids.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;
using System.ComponentModel;

namespace WelraBex.Modules.Inventory
{
    /// <summary>
    /// Interaction logic for ImportBarcodeWindow.xaml
    /// </summary>
    public partial class ImportBarcodeWindow : CogBaseWindow
    {
        
        protected ImportBarcodeViewModel? BCViewModel;

        public ImportBarcodeWindow(ImportBarcodeViewModel vm)
            : base(vm)
        {
            // DataContext is assigned before InitializeComponent, so bindings built during loading
            // resolve against this view model.
            this.DataContext = vm;
            BCViewModel = vm;
            InitializeComponent();
        }

        /// <summary>
        /// This constructor leaves BCViewModel null, so the closing and checkbox handlers do
        /// nothing.
        /// </summary>
        public ImportBarcodeWindow()
        {
            InitializeComponent();
        }
     
        /// <summary>
        /// Being async void, the handler returns at the await, so closing proceeds while
        /// CloseWindowAsync runs.
        /// </summary>
        private async void GaltezaWindow_Closing(object? sender, CancelEventArgs e)
        {
            if (BCViewModel != null)
            {
                await BCViewModel.CloseWindowAsync();
            }

        }
        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (BCViewModel?.SelectedPhysical == null)
            {
                return;
            }
            BCViewModel.ValidateBarcodeTransAsync(BCViewModel.SelectedPhysical);
        }
        protected override void OnClosed(EventArgs e)
        {
            // Explicitly dispose Syncfusion grid children so their native/unmanaged
            // handles are released before the parent window is torn down.
            receivesgrid.Dispose();
            Chargesgrid.Dispose();
            physicalgrid.Dispose();
            meterreadinggrid.Dispose();
            scanmapgrid.Dispose();
            base.OnClosed(e);
        }
    }
}
