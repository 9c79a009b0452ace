using System.Windows;
using System.CodeDom.Compiler;
using System;
using System.Runtime.ConstrainedExecution;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Controls.Input;
using Syncfusion.Windows.Controls.Grid;
using CogUiFramework.CogUiBase;
using WahooORM;

namespace WelraBex.Modules.Inventory
{
    /// <summary>
    /// Interaction logic for RestockInventoryCalcWindow.xaml
    /// </summary>
    public partial class RestockInventoryCalcWindow : CogUiFramework.CogUiBase.CogWindow.CogBaseWindow
    {
        protected RestockInventoryCalcViewModel RSIViewModel;
        /// <summary>
        /// Constructor for WPF.
        /// </summary>
        /// <param name="vm"></param>
        public RestockInventoryCalcWindow(RestockInventoryCalcViewModel vm) : base(vm)
        {
            DataContext = vm;
            RSIViewModel = vm;
            InitializeComponent();
        }
        /// <summary>
        /// Default constructor.
        /// </summary>
        public RestockInventoryCalcWindow()
        {
            InitializeComponent();
        }

        // Called when the window has been closed
        protected override void OnClosed(EventArgs e)
        {
            // Dispose the SfGrid to release resources
            reorderitemsgrid.Dispose();

            base.OnClosed(e);
        }
    }
}
