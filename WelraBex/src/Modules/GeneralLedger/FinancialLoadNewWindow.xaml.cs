/*
 * Supports the window for starting a new financial. The window uses its view model as DataContext
 * and passes the fund picked in the multi-column drop-down to
 * OnSelectedFundForNewFinancialChanged. A separate Freezable proxy exposes that view model type
 * through a dependency property, so it can be declared as a XAML resource and still take part in
 * bindings. On close the window disposes its data grid.
 */
using CogUiFramework.CogUiBase.CogWindow;
using Galteza.Data.Tables;
using Syncfusion.UI.Xaml.Grid;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace WelraBex.Modules.GeneralLedger
{
    public class FinancialLoadNewViewModelProxy : Freezable
    {
        /// <summary>
        /// Freezable requires this factory, and WPF calls it whenever the proxy is cloned.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new FinancialLoadNewViewModelProxy();
        }

        //*** Proxy
        public FinancialLoadNewViewModel ViewModel
        {
            get => (FinancialLoadNewViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        /// <summary>
        /// The default is null, so the proxy holds no view model until a binding or the setter
        /// supplies one.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(nameof(ViewModel), typeof(FinancialLoadNewViewModel),
                typeof(FinancialLoadNewViewModelProxy), new UIPropertyMetadata(null));
    }

    /// <summary>
    /// Interaction logic for FinancialLoadNewWindow.xaml
    /// </summary>
    public partial class FinancialLoadNewWindow : CogBaseWindow
    {
        public FinancialLoadNewWindow(FinancialLoadNewViewModel vm) : base(vm)
        {
            // DataContext is set before InitializeComponent, so bindings created while the XAML
            // loads already see the view model.
            DataContext = vm;
            InitializeComponent();
        }

        public FinancialLoadNewWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispose the specific SfDataGrid
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            FinancialDataGrid.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Event that gets called when the fund combobox value changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void SfMultiColumnDropDownControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as FinancialLoadNewViewModel)?.OnSelectedFundForNewFinancialChanged(e.SelectedItem);
        }
    }
}
