/*
 * Hosts the financial selection grid for FinancialLoadViewModel and sets it as DataContext before
 * InitializeComponent, so XAML bindings see it at once; on close, the grid is disposed before the
 * base close handling runs.
 */
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace WelraBex.Modules.GeneralLedger
{
    /// <summary>
    /// Interaction logic for FinancialLoadWindow.xaml
    /// </summary>
    public partial class FinancialLoadWindow : CogBaseWindow
    {
        public FinancialLoadWindow(FinancialLoadViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        public FinancialLoadWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispose the specific SfDataGrid
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            financialgrid.Dispose();
            base.OnClosed(e);
        }
    }
}
