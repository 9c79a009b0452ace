// Stand-ins for the event arguments and helper types of Syncfusion.UI.Xaml.Grid and
// Syncfusion.UI.Xaml.ScrollAxis (Syncfusion.SfGrid.WPF) that the callers handle.
using System.Collections;
using System.Windows;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.ScrollAxis;

namespace Syncfusion.UI.Xaml.ScrollAxis
{
    /// <summary>A row and column position in the grid. Row 0 is the header row.</summary>
    public struct RowColumnIndex : IEquatable<RowColumnIndex>
    {
        public RowColumnIndex(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }

        public static RowColumnIndex Empty => new(-1, -1);
        public bool IsEmpty => RowIndex < 0 && ColumnIndex < 0;

        public bool Equals(RowColumnIndex other) => other.RowIndex == RowIndex && other.ColumnIndex == ColumnIndex;
        public override bool Equals(object obj) => obj is RowColumnIndex other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(RowIndex, ColumnIndex);
        public override string ToString() => $"R{RowIndex}C{ColumnIndex}";
    }
}

namespace Syncfusion.UI.Xaml.Grid
{
    public class GridSelectionChangedEventArgs : EventArgs
    {
        public GridSelectionChangedEventArgs(IList addedItems, IList removedItems)
        {
            AddedItems = addedItems.Cast<object>().ToList();
            RemovedItems = removedItems.Cast<object>().ToList();
        }

        public IList<object> AddedItems { get; }
        public IList<object> RemovedItems { get; }
    }

    public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);

    /// <summary>Selection change of a multi-column drop-down.</summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public object SelectedItem { get; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class GridCellDoubleTappedEventArgs : EventArgs
    {
        public GridCellDoubleTappedEventArgs(object record, GridColumn column, RowColumnIndex rowColumnIndex)
        {
            Record = record;
            Column = column;
            RowColumnIndex = rowColumnIndex;
        }

        public object Record { get; }
        public GridColumn Column { get; }
        public RowColumnIndex RowColumnIndex { get; }
    }

    public class GridDetailsViewExpandedEventArgs : EventArgs
    {
        public GridDetailsViewExpandedEventArgs(object record) => Record = record;
        public object Record { get; }
    }

    public class GridDetailsViewCollapsedEventArgs : EventArgs
    {
        public GridDetailsViewCollapsedEventArgs(object record) => Record = record;
        public object Record { get; }
    }

    public class GroupChangedEventArgs : EventArgs
    {
        public GroupChangedEventArgs(VirtualGroup group) => Group = group;
        public VirtualGroup Group { get; }
    }

    public class GridItemsSourceChangedEventArgs : EventArgs
    {
        public GridItemsSourceChangedEventArgs(ICollectionViewAdv oldView, ICollectionViewAdv newView)
        {
            OldView = oldView;
            NewView = newView;
        }

        public ICollectionViewAdv OldView { get; }
        public ICollectionViewAdv NewView { get; }
    }

    public class GridFilterEventArgs : EventArgs
    {
        public GridFilterEventArgs(GridColumn column, IList<FilterPredicate> filterPredicates)
        {
            Column = column;
            FilterPredicates = filterPredicates;
        }

        public GridColumn Column { get; }
        public IList<FilterPredicate> FilterPredicates { get; }
    }

    /// <summary>The sort columns added and removed by a sort change.</summary>
    public class GridDataSortColumnsChangedEventArgs : EventArgs
    {
        public GridDataSortColumnsChangedEventArgs(IList<SortColumnDescription> addedItems, IList<SortColumnDescription> removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IList<SortColumnDescription> AddedItems { get; }
        public IList<SortColumnDescription> RemovedItems { get; }
    }

    public class GridSortColumnsChangedEventArgs : GridDataSortColumnsChangedEventArgs
    {
        public GridSortColumnsChangedEventArgs(IList<SortColumnDescription> addedItems, IList<SortColumnDescription> removedItems)
            : base(addedItems, removedItems)
        {
        }
    }

    public class CurrentCellEndEditEventArgs : EventArgs
    {
        public CurrentCellEndEditEventArgs(RowColumnIndex rowColumnIndex) => RowColumnIndex = rowColumnIndex;
        public RowColumnIndex RowColumnIndex { get; }
    }

    public class CurrentCellValidatedEventArgs : EventArgs
    {
        public CurrentCellValidatedEventArgs(object originalSender, object rowData, GridColumn column, object oldValue, object newValue)
        {
            OriginalSender = originalSender;
            RowData = rowData;
            Column = column;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OriginalSender { get; }
        public object RowData { get; }
        public GridColumn Column { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    /// <summary>A cell of the grid: its column and row's data item.</summary>
    public class GridCellInfo
    {
        public GridCellInfo(GridColumn column, object rowData)
        {
            Column = column;
            RowData = rowData;
        }

        public GridColumn Column { get; }
        public object RowData { get; }
    }
}
