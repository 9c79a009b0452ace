/*
 * Code-behind for the payroll adjustments window: it binds the given view model, scrolls a grid so
 * that a newly selected row is in view, and disposes both grids when the window is closed.
 */
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.ScrollAxis;

namespace WelraBex.Modules.Payroll;

public partial class PayrollAdjustmentsWindow : CogBaseWindow
{
    public PayrollAdjustmentsWindow()
    {
        InitializeComponent();
    }

    public PayrollAdjustmentsWindow(PayrollAdjustmentsViewModel vm) : base(vm)
    {
        this.DataContext = vm;
        this.InitializeComponent();
    }

    private void DataGrid_ScrollOnSelectionChanged(object sender, GridSelectionChangedEventArgs e)
    {
        if (sender is not SfDataGrid dataGrid)
            return;

        // Only the first added item is checked, and it must be a GridRowInfo; on a deselection or
        // a non-row item, nothing scrolls.
        if (e.AddedItems.Cast<object>().FirstOrDefault() is not GridRowInfo rowInfo)
            return;

        dataGrid.ScrollInView(new RowColumnIndex(rowInfo.RowIndex, 0));
    }

    protected override void OnClosed(EventArgs e)
    {
        this.EmployeesDataGrid.Dispose();
        this.DedHistDataGrid.Dispose();

        base.OnClosed(e);
    }
}
