/*
 * Forwards timecard grid input to the view model: double-click or Enter runs
 * OpenUserTimecardCommand, and DayOfWeek filter changes are passed on only while missing-day
 * selection is shown. The view model is stored both as DataContext and in a field the handlers
 * read. The parameterless constructor leaves that field null, and the null-conditional calls skip
 * their work in that case.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Syncfusion.UI.Xaml.Grid;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payroll;

public partial class ViewTimecardsWindow: CogBaseWindow
{
    protected readonly ViewTimecardsViewModel ViewTimecardsVm;

    //Xaml stuff for load: must be no param and public
    public ViewTimecardsWindow() { InitializeComponent(); }
    public ViewTimecardsWindow(ViewTimecardsViewModel vm) : base(vm)
    {
        this.DataContext    = vm;
        this.ViewTimecardsVm     = vm;
        InitializeComponent();
    }


    void dataGrid_ItemsSourceChanged(object sender, Syncfusion.UI.Xaml.Grid.GridItemsSourceChangedEventArgs e)
    {
        // Refresh the DataGrid if needed
        var grid = sender as SfDataGrid;

        grid?.View?.Refresh();
    }

    private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        ViewTimecardsVm?.OpenUserTimecardCommand.Execute(null);
    }

    private void dataGrid_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
        {
            return;
        }

        ViewTimecardsVm?.OpenUserTimecardCommand.Execute(null);
    }

    private void dataGrid_FilterChanged(object sender, GridFilterEventArgs e)
    {
        if (ViewTimecardsVm?.ShowMissingDaySelection != true)
        {
            return;
        }

        // A filter change raised while IsFilterSetFromCheckbox is true is not forwarded. The flag
        // is then cleared below, so the next DayOfWeek filter change is forwarded.
        if (!ViewTimecardsVm.IsFilterSetFromCheckbox &&
            e.FilterPredicates != null &&
            e.Column.MappingName.Equals("DayOfWeek", StringComparison.OrdinalIgnoreCase))
        {
            ViewTimecardsVm.OnGridFilterChanged(e);
            return;
        }

        ViewTimecardsVm.IsFilterSetFromCheckbox = false;
    }

    protected override void OnClosed(EventArgs e)
    {
        // The grid is disposed before the base close handling runs.
        TimecardsDataGrid.Dispose();
        base.OnClosed(e);
    }
}
