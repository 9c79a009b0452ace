/*
 * Hosts the drain-interest spreading tool. After each filter change it keeps the view model's
 * FilteredDrainList in step with the rows the drain grid shows, and it disposes both grids when
 * the window closes.
 */
using CogUiFramework.CogUiBase.CogWindow;
using Galteza.Data.Tables;
using Syncfusion.Data;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Windows;


namespace WelraBex.Modules.Tools;

public partial class SpreadDrainInterestWindow : CogBaseWindow
{
    private readonly SpreadDrainInterestViewModel _drainInterestViewModel;

    public SpreadDrainInterestWindow(SpreadDrainInterestViewModel vm) : base(vm)
    {
        DataContext = vm;
        _drainInterestViewModel = vm;
        InitializeComponent();
    }

    /// <summary>
    /// Leaves the view model field null, so filter changes then update no list.
    /// </summary>
    public SpreadDrainInterestWindow()
    {
        InitializeComponent();
    }
   
    private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
    {
    }

    private void debitaccountgrid_FilterChanged(object sender, GridFilterEventArgs e)
    {
        // Rebuilds the list from the grid's filtered view, not the full source; each record's data
        // is cast to Drains.
        var recs = (sender as SfDataGrid)?.View.Records;
        _drainInterestViewModel?.FilteredDrainList.Clear();
        if (recs == null) return;
        foreach (var record in recs)
        {
            _drainInterestViewModel?.FilteredDrainList.Add((Drains)record.Data);
        }
    }

    protected override void OnClosed(EventArgs e)
    {
        DrainListGrid.Dispose();
        TransactionGrid.Dispose();

        base.OnClosed(e);
    }
}
