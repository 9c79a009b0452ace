/*
 * Code-behind for the preventive-maintenance window. The view-model constructor sets the data
 * context before the XAML loads. On close, each Syncfusion data grid is disposed before the base
 * window's close logic runs. A shared selection handler scrolls any grid to its newly selected
 * row.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Tools.Controls;
using CogUiFramework;
using Galteza.Data.Tables;


namespace WelraBex.Modules.Equipment;

public partial class PreventiveMaintenanceWindow : CogBaseWindow
{
    public PreventiveMaintenanceWindow(PreventiveMaintenanceViewModel vm) : base(vm)
    {
        // Set before InitializeComponent so bindings resolve against the view model as the XAML
        // loads.
        this.DataContext = vm;

        this.InitializeComponent();
    }

    /// <summary>
    /// This constructor leaves DataContext unset.
    /// </summary>
    public PreventiveMaintenanceWindow()
    {
        InitializeComponent();
    }


    protected override void OnClosed(EventArgs e)
    {
        PmTasksDataGrid.Dispose();
        TaskGroupsDataGrid.Dispose();
        TaskGroupLinesDataGrid.Dispose();

        EquListDataGrid.Dispose();
        TaskListForEquPmDataGrid.Dispose();
        EquPmsForEquDataGrid.Dispose();
        EquPmsForTaskDataGrid.Dispose();
        PmPartsDataGrid.Dispose();
        EquPmPartsDataGrid.Dispose();

        base.OnClosed( e );
    }

    
    private void DataGrid_ScrollOnSelectionChanged(object sender, Syncfusion.UI.Xaml.Grid.GridSelectionChangedEventArgs e)
    {
        var grid = sender as Syncfusion.UI.Xaml.Grid.SfDataGrid;
        if (grid is null) return;

        // Only the first added row is scrolled to; if no row was added, the handler does nothing.
        if (e.AddedItems.FirstOrDefault() is not GridRowInfo sel) return;

        grid.ScrollInView(new Syncfusion.UI.Xaml.ScrollAxis.RowColumnIndex(sel.RowIndex, 0));
    }
}
