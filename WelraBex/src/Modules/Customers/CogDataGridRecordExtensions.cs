using CogUiFramework.CogUiBase;

namespace WelraBex.Modules;

/// <summary>
/// ExpandAndScrollToRecord as the maintenance windows of Customers and Human Resources call it
/// on their grids: a record just added (or found) becomes the grid's selected row, any details
/// view is opened, and the row is scrolled into view.
/// </summary>
public static class CogDataGridRecordExtensions
{
    public static void ExpandAndScrollToRecord(this CogDataGrid grid, object record)
    {
        if (grid is null || record is null)
            return;
        grid.SelectedItem = record;
        grid.ExpandAllDetailsView();
        grid.ScrollIntoView(record);
    }
}
