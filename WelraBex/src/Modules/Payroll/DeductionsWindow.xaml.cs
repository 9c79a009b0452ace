/*
 * Code-behind for the deductions window. It binds the view model, returns to the first tab when a
 * tab is hidden, rebuilds the default parameter titles when a combo box selection changes, and
 * disposes the grid when the window closes.
 */
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Common;
using Syncfusion.UI.Xaml.Grid;
using System.Windows;
using System.Windows.Controls;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace WelraBex.Modules.Payroll;

public partial class DeductionsWindow : CogBaseWindow {
    private readonly DeductionsViewModel _vm;
    
    public DeductionsWindow(DeductionsViewModel vm) : base(vm) {
        DataContext = vm;
        _vm = vm;
        InitializeComponent();
    }
    
    /// <summary>
    /// With this constructor _vm stays null, so the combo box handler does nothing.
    /// </summary>
    public DeductionsWindow() {
        InitializeComponent();
    }

    private void TabItemExt_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
        // When a tab is hidden, the selection moves to the first tab.
        if (e.Property.Name.Equals("IsVisible") && e.NewValue.Equals(false)) {
            DeductionTabs.SelectedIndex = 0;
        }
    }

    private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        if (_vm?.CurrentItem != null) _vm.GetDefaultParamTitles(_vm.CurrentItem);
    }

    protected override void OnClosed(EventArgs e) {
        // The grid is disposed before the base close handling runs.
        MainDataGrid.Dispose();
        base.OnClosed(e);        
    }
}
