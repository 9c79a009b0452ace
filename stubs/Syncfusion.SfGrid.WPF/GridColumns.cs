// Stand-in for Syncfusion.UI.Xaml.Grid.Columns (Syncfusion.SfGrid.WPF): the grid's column list,
// indexed by position or by mapping name, kept in step with the underlying DataGrid's columns
// (columns the DataGrid generates itself are added here too).
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Grid;

public class Columns : ObservableCollection<GridColumn>
{
    private DataGrid _owner;
    private bool _syncing;

    internal void Attach(DataGrid owner)
    {
        _owner = owner;
        owner.Columns.CollectionChanged += OnOwnerColumnsChanged;
        foreach (var column in owner.Columns.OfType<GridColumn>().Where(c => !Contains(c)))
            Items.Add(column);
    }

    /// <summary>The column with this mapping name, or null.</summary>
    public GridColumn this[string mappingName] => this.FirstOrDefault(c => c.MappingName == mappingName);

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        base.OnCollectionChanged(e);
        if (_owner == null || _syncing)
            return;
        _syncing = true;
        try
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    _owner.Columns.Clear();
                    foreach (var column in this)
                        _owner.Columns.Add(column);
                    break;
                default:
                    foreach (GridColumn column in e.OldItems ?? Array.Empty<GridColumn>())
                        _owner.Columns.Remove(column);
                    var at = e.NewStartingIndex;
                    foreach (GridColumn column in e.NewItems ?? Array.Empty<GridColumn>())
                    {
                        if (_owner.Columns.Contains(column))
                            continue;
                        if (at >= 0 && at <= _owner.Columns.Count)
                            _owner.Columns.Insert(at++, column);
                        else
                            _owner.Columns.Add(column);
                    }
                    break;
            }
        }
        finally
        {
            _syncing = false;
        }
    }

    private void OnOwnerColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (_syncing)
            return;
        _syncing = true;
        try
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Clear();
                foreach (var column in _owner.Columns.OfType<GridColumn>())
                    Add(column);
                return;
            }
            foreach (var column in e.OldItems?.OfType<GridColumn>() ?? Enumerable.Empty<GridColumn>())
                Remove(column);
            foreach (var column in e.NewItems?.OfType<GridColumn>() ?? Enumerable.Empty<GridColumn>())
            {
                if (!Contains(column))
                    Add(column);
            }
        }
        finally
        {
            _syncing = false;
        }
    }
}

/// <summary>Works out the widths of the grid's auto-sized columns again.</summary>
public class GridColumnSizer
{
    private readonly SfDataGrid _grid;

    internal GridColumnSizer(SfDataGrid grid)
    {
        _grid = grid;
    }

    /// <summary>Forgets the widths worked out for auto-sized columns.</summary>
    public void ResetAutoCalculationforAllColumns()
    {
        foreach (var column in _grid.Columns.Where(c => c.Width.IsAuto || c.Width.IsSizeToCells || c.Width.IsSizeToHeader))
        {
            var width = column.Width;
            column.Width = 0;
            column.Width = width;
        }
    }

    /// <summary>Lays the columns out again.</summary>
    public void Refresh() => _grid.UpdateLayout();
}
