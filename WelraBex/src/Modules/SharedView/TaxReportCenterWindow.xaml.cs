/*
 * Code-behind for the tax report center window; it keeps the view model it was built with and
 * disposes the IrsPdfFormGrid control when the window closes.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using System;
using System.Windows;
using System.Windows.Controls;
using WahooORM;

namespace WelraBex.Modules.SharedView
{
    public partial class TaxReportCenterWindow : CogBaseWindow
    {
        /// <summary>
        /// Set only by the view-model constructor; null when the parameterless constructor is used.
        /// </summary>
        protected TaxReportCenterViewModel TaxRepViewModel;

        
        public TaxReportCenterWindow(TaxReportCenterViewModel vm)
            : base(vm)
        {
            DataContext = TaxRepViewModel = vm;
            InitializeComponent();
        }

        public TaxReportCenterWindow()
        {
            InitializeComponent();
        }

        #region Event Handling

        private void closebtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Disposed on every close, whether it came from the close button or any other path.
            IrsPdfFormGrid.Dispose();
            base.OnClosed(e);
        }

        #endregion
    }
}
