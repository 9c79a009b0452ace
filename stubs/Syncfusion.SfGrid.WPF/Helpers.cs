// Stand-ins for Syncfusion.UI.Xaml.Grid.GridIndexResolver, Syncfusion.UI.Xaml.Grid.Helpers.SelectionHelper and
// Syncfusion.UI.Xaml.Utility.GridUtil (Syncfusion.SfGrid.WPF). Row indexes count the header row as
// row 0, so a record's row index is its record index plus one.
using System.Windows;
using System.Windows.Media;
using Syncfusion.Data;

namespace Syncfusion.UI.Xaml.Grid
{
    public static class GridIndexResolver
    {
        /// <summary>The row index of a data item in the view, or -1 when it is not shown.</summary>
        public static int ResolveToRowIndex(this SfDataGrid dataGrid, object data)
        {
            var records = dataGrid?.View?.Records;
            if (records == null || data == null)
                return -1;
            for (var i = 0; i < records.Count; i++)
            {
                if (ReferenceEquals(records[i].Data, data) || Equals(records[i].Data, data))
                    return i + 1;
            }
            return -1;
        }

        /// <summary>The row index of a record index.</summary>
        public static int ResolveToRowIndex(this SfDataGrid dataGrid, int recordIndex) => recordIndex < 0 ? -1 : recordIndex + 1;

        /// <summary>The record index of a row index; -1 for the header row.</summary>
        public static int ResolveToRecordIndex(SfDataGrid dataGrid, int rowIndex) => rowIndex - 1;
    }
}

namespace Syncfusion.UI.Xaml.Grid.Helpers
{
    public static class SelectionHelper
    {
        public static RecordEntry GetRecordEntryAtRowIndex(SfDataGrid dataGrid, int rowIndex)
        {
            var records = dataGrid?.View?.Records;
            var recordIndex = rowIndex - 1;
            return records != null && recordIndex >= 0 && recordIndex < records.Count ? records[recordIndex] : null;
        }

        public static object GetRecordAtRowIndex(SfDataGrid dataGrid, int rowIndex) => GetRecordEntryAtRowIndex(dataGrid, rowIndex)?.Data;

        public static int GetFirstRowIndex(this SfDataGrid dataGrid) => dataGrid?.View?.Records.Count > 0 ? 1 : -1;

        public static int GetLastRowIndex(this SfDataGrid dataGrid) => dataGrid?.View?.Records.Count is > 0 and var count ? count : -1;

        public static int GetFirstColumnIndex(SfDataGrid dataGrid)
            => dataGrid == null || dataGrid.Columns.Count == 0 ? -1 : dataGrid.Columns.Where(c => c.Visibility == Visibility.Visible).Select(c => c.DisplayIndex).DefaultIfEmpty(-1).Min();

        /// <summary>The first visible column; the flow direction does not change which one that is.</summary>
        public static int GetFirstColumnIndex(SfDataGrid dataGrid, FlowDirection flowDirection) => GetFirstColumnIndex(dataGrid);
    }
}

namespace Syncfusion.UI.Xaml.Utility
{
    public static class GridUtil
    {
        /// <summary>The first element under element, depth first, whose type is type or derives from it.</summary>
        public static DependencyObject FindDescendantChildByType(DependencyObject element, Type type)
        {
            if (element == null)
                return null;
            if (element is FrameworkElement fe)
                fe.ApplyTemplate();
            var count = element is Visual or System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(element) : 0;
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (type.IsInstanceOfType(child))
                    return child;
                var found = FindDescendantChildByType(child, type);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
