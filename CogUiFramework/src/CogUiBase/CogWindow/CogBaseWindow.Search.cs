using System.Windows;
using SfGrid = Syncfusion.UI.Xaml.Grid;

namespace CogUiFramework.CogUiBase.CogWindow;

public partial class CogBaseWindow
{
    /// <summary>
    /// Name (or resource key) of the grid a maintenance window lists its records in. The search
    /// window searches and shows that grid.
    /// </summary>
    public const string MainDataGridName = "MainDataGrid";

    /// <summary>
    /// Once the window's markup is loaded, a grid named MainDataGrid (placed in the layout, or kept
    /// as a resource under that key) becomes DataGridForSearch unless one was set already.
    /// </summary>
    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
        DataGridForSearch ??= (FindName(MainDataGridName) ?? TryFindResource(MainDataGridName)) as SfGrid.SfDataGrid;
    }
}
