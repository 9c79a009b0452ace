using System.Windows;
using System.Windows.Media;
using Syncfusion.UI.Xaml.Grid;

namespace CogUiFramework.CogUiBase.CogWindow;

public partial class CogMaintSearchWindow
{
    /// <summary>
    /// Setting MainDataGrid points the search box at it. A grid that is in no layout (a maintenance
    /// window that keeps it as a resource) is shown in this window; a grid the maintenance window
    /// shows itself stays there and is searched in place.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.Property != MainDataGridProperty) return;

        var grid = e.NewValue as SfDataGrid;
        SearchControl.DataGridForSearch = grid;
        if (ReferenceEquals(MyContentPresenter.Content, e.OldValue))
            MyContentPresenter.Content = null;
        if (grid is not null && grid.Parent is null && VisualTreeHelper.GetParent(grid) is null)
            MyContentPresenter.Content = grid;
    }
}
