// Stand-in for Syncfusion.UI.Xaml.Grid.SfGridBase and SfDataGrid (Syncfusion.SfGrid.WPF): WPF's
// DataGrid with the Syncfusion option properties mapped onto the DataGrid's own (editing, sorting,
// resizing, selection, column sizing), a view with records (ICollectionViewAdv), details views
// shown as row details, grouping by GroupColumnDescriptions, search and the events the callers
// handle.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.ScrollAxis;
using Syncfusion.UI.Xaml.Grid.Helpers;
using SelectionHelper = Syncfusion.UI.Xaml.Grid.Helpers.SelectionHelper;

namespace Syncfusion.UI.Xaml.Grid;

public class SfGridBase : DataGrid
{
    // The Syncfusion name for the DataGrid's own property.
    public static new readonly DependencyProperty AutoGenerateColumnsProperty = DataGrid.AutoGenerateColumnsProperty;

    public static readonly DependencyProperty AllowEditingProperty =
        DependencyProperty.Register(nameof(AllowEditing), typeof(bool), typeof(SfGridBase), new PropertyMetadata(false, (d, e) => ((DataGrid)d).IsReadOnly = !(bool)e.NewValue));
    public bool AllowEditing
    {
        get => (bool)GetValue(AllowEditingProperty);
        set => SetValue(AllowEditingProperty, value);
    }

    public static readonly DependencyProperty AllowSortingProperty =
        DependencyProperty.Register(nameof(AllowSorting), typeof(bool), typeof(SfGridBase), new PropertyMetadata(true, (d, e) => ((DataGrid)d).CanUserSortColumns = (bool)e.NewValue));
    public bool AllowSorting
    {
        get => (bool)GetValue(AllowSortingProperty);
        set => SetValue(AllowSortingProperty, value);
    }

    public static readonly DependencyProperty AllowTriStateSortingProperty =
        DependencyProperty.Register(nameof(AllowTriStateSorting), typeof(bool), typeof(SfGridBase), new PropertyMetadata(false));
    public bool AllowTriStateSorting
    {
        get => (bool)GetValue(AllowTriStateSortingProperty);
        set => SetValue(AllowTriStateSortingProperty, value);
    }

    public static readonly DependencyProperty AllowDraggingColumnsProperty =
        DependencyProperty.Register(nameof(AllowDraggingColumns), typeof(bool), typeof(SfGridBase), new PropertyMetadata(false, (d, e) => ((DataGrid)d).CanUserReorderColumns = (bool)e.NewValue));
    public bool AllowDraggingColumns
    {
        get => (bool)GetValue(AllowDraggingColumnsProperty);
        set => SetValue(AllowDraggingColumnsProperty, value);
    }

    public static readonly DependencyProperty AllowResizingColumnsProperty =
        DependencyProperty.Register(nameof(AllowResizingColumns), typeof(bool), typeof(SfGridBase), new PropertyMetadata(false, (d, e) => ((DataGrid)d).CanUserResizeColumns = (bool)e.NewValue));
    public bool AllowResizingColumns
    {
        get => (bool)GetValue(AllowResizingColumnsProperty);
        set => SetValue(AllowResizingColumnsProperty, value);
    }

    public static readonly DependencyProperty AllowResizingHiddenColumnsProperty =
        DependencyProperty.Register(nameof(AllowResizingHiddenColumns), typeof(bool), typeof(SfGridBase), new PropertyMetadata(false));
    public bool AllowResizingHiddenColumns
    {
        get => (bool)GetValue(AllowResizingHiddenColumnsProperty);
        set => SetValue(AllowResizingHiddenColumnsProperty, value);
    }

    public static readonly DependencyProperty GridCopyOptionProperty =
        DependencyProperty.Register(nameof(GridCopyOption), typeof(GridCopyOption), typeof(SfGridBase),
            new PropertyMetadata(GridCopyOption.CopyData, (d, e) => ((DataGrid)d).ClipboardCopyMode = (GridCopyOption)e.NewValue switch
            {
                GridCopyOption.None => DataGridClipboardCopyMode.None,
                _ => DataGridClipboardCopyMode.ExcludeHeader
            }));
    public GridCopyOption GridCopyOption
    {
        get => (GridCopyOption)GetValue(GridCopyOptionProperty);
        set => SetValue(GridCopyOptionProperty, value);
    }

    public static readonly DependencyProperty GridPasteOptionProperty =
        DependencyProperty.Register(nameof(GridPasteOption), typeof(GridPasteOption), typeof(SfGridBase), new PropertyMetadata(GridPasteOption.PasteData));
    public GridPasteOption GridPasteOption
    {
        get => (GridPasteOption)GetValue(GridPasteOptionProperty);
        set => SetValue(GridPasteOptionProperty, value);
    }

    /// <summary>
    /// GridSelectionMode.None maps to WPF's Single mode, so a row can still be selected, unlike
    /// Syncfusion, where None turns selection off. Multiple maps to Extended, so a plain click
    /// replaces the selection instead of toggling the clicked row as Syncfusion's Multiple does.
    /// </summary>
    public static new readonly DependencyProperty SelectionModeProperty =
        DependencyProperty.Register(nameof(SelectionMode), typeof(GridSelectionMode), typeof(SfGridBase),
            new PropertyMetadata(GridSelectionMode.Single, (d, e) => ((DataGrid)d).SetValue(DataGrid.SelectionModeProperty,
                (GridSelectionMode)e.NewValue is GridSelectionMode.Multiple or GridSelectionMode.Extended ? DataGridSelectionMode.Extended : DataGridSelectionMode.Single)));
    public new GridSelectionMode SelectionMode
    {
        get => (GridSelectionMode)GetValue(SelectionModeProperty);
        set => SetValue(SelectionModeProperty, value);
    }

    public static new readonly DependencyProperty SelectionUnitProperty =
        DependencyProperty.Register(nameof(SelectionUnit), typeof(GridSelectionUnit), typeof(SfGridBase),
            new PropertyMetadata(GridSelectionUnit.Row));
    public new GridSelectionUnit SelectionUnit
    {
        get => (GridSelectionUnit)GetValue(SelectionUnitProperty);
        set => SetValue(SelectionUnitProperty, value);
    }

    public SfGridBase()
    {
        IsReadOnly = true;
        CanUserReorderColumns = false;
        CanUserResizeColumns = false;
        CanUserAddRows = false;
        CanUserDeleteRows = false;
        base.SelectionMode = DataGridSelectionMode.Single;
    }

    /// <summary>With tri-state sorting a third click on a descending column removes its sort.</summary>
    protected override void OnSorting(DataGridSortingEventArgs eventArgs)
    {
        if (AllowTriStateSorting && eventArgs.Column.SortDirection == ListSortDirection.Descending)
        {
            eventArgs.Handled = true;
            eventArgs.Column.SortDirection = null;
            var view = CollectionViewSource.GetDefaultView(ItemsSource);
            var path = eventArgs.Column.SortMemberPath;
            var existing = view?.SortDescriptions.FirstOrDefault(s => s.PropertyName == path);
            if (view != null && existing.HasValue && existing.Value.PropertyName == path)
                view.SortDescriptions.Remove(existing.Value);
            return;
        }
        base.OnSorting(eventArgs);
    }
}

public class SfDataGrid : SfGridBase, IDisposable
{
    public static readonly DependencyProperty AllowDeletingProperty =
        DependencyProperty.Register(nameof(AllowDeleting), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(false, (d, e) => ((DataGrid)d).CanUserDeleteRows = (bool)e.NewValue));
    public bool AllowDeleting
    {
        get => (bool)GetValue(AllowDeletingProperty);
        set => SetValue(AllowDeletingProperty, value);
    }

    /// <summary>
    /// This value is only stored in this stub, and no filter icons or filter pop-ups appear in the
    /// column headers, unlike Syncfusion, where it turns on filtering from the headers. Filtering
    /// here follows each column's FilterPredicates whatever this value is.
    /// </summary>
    public static readonly DependencyProperty AllowFilteringProperty =
        DependencyProperty.Register(nameof(AllowFiltering), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(false));
    public bool AllowFiltering
    {
        get => (bool)GetValue(AllowFilteringProperty);
        set => SetValue(AllowFilteringProperty, value);
    }

    /// <summary>
    /// This value is only stored in this stub, so a user cannot group by dragging a column header
    /// as in Syncfusion. Grouping here follows GroupColumnDescriptions whatever this value is.
    /// </summary>
    public static readonly DependencyProperty AllowGroupingProperty =
        DependencyProperty.Register(nameof(AllowGrouping), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(false));
    public bool AllowGrouping
    {
        get => (bool)GetValue(AllowGroupingProperty);
        set => SetValue(AllowGroupingProperty, value);
    }

    public static readonly DependencyProperty CanMaintainScrollPositionProperty =
        DependencyProperty.Register(nameof(CanMaintainScrollPosition), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(false));
    public bool CanMaintainScrollPosition
    {
        get => (bool)GetValue(CanMaintainScrollPositionProperty);
        set => SetValue(CanMaintainScrollPositionProperty, value);
    }

    public static readonly DependencyProperty ColumnSizerProperty =
        DependencyProperty.Register(nameof(ColumnSizer), typeof(GridLengthUnitType), typeof(SfDataGrid),
            new PropertyMetadata(GridLengthUnitType.None, (d, e) => ((DataGrid)d).ColumnWidth = (GridLengthUnitType)e.NewValue switch
            {
                GridLengthUnitType.Star => new DataGridLength(1, DataGridLengthUnitType.Star),
                GridLengthUnitType.None => new DataGridLength(150),
                _ => DataGridLength.Auto
            }));
    public GridLengthUnitType ColumnSizer
    {
        get => (GridLengthUnitType)GetValue(ColumnSizerProperty);
        set => SetValue(ColumnSizerProperty, value);
    }

    public static readonly DependencyProperty EnableDataVirtualizationProperty =
        DependencyProperty.Register(nameof(EnableDataVirtualization), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(false));
    public bool EnableDataVirtualization
    {
        get => (bool)GetValue(EnableDataVirtualizationProperty);
        set => SetValue(EnableDataVirtualizationProperty, value);
    }

    public static readonly DependencyProperty LiveDataUpdateModeProperty =
        DependencyProperty.Register(nameof(LiveDataUpdateMode), typeof(LiveDataUpdateMode), typeof(SfDataGrid), new PropertyMetadata(LiveDataUpdateMode.Default));
    public LiveDataUpdateMode LiveDataUpdateMode
    {
        get => (LiveDataUpdateMode)GetValue(LiveDataUpdateModeProperty);
        set => SetValue(LiveDataUpdateModeProperty, value);
    }

    public static readonly DependencyProperty ScrollModeProperty =
        DependencyProperty.Register(nameof(ScrollMode), typeof(ScrollMode), typeof(SfDataGrid), new PropertyMetadata(ScrollMode.None));
    public ScrollMode ScrollMode
    {
        get => (ScrollMode)GetValue(ScrollModeProperty);
        set => SetValue(ScrollModeProperty, value);
    }

    public static readonly DependencyProperty UsePLINQProperty =
        DependencyProperty.Register(nameof(UsePLINQ), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(false));
    public bool UsePLINQ
    {
        get => (bool)GetValue(UsePLINQProperty);
        set => SetValue(UsePLINQProperty, value);
    }

    public static readonly DependencyProperty ShowRowHeaderProperty =
        DependencyProperty.Register(nameof(ShowRowHeader), typeof(bool), typeof(SfDataGrid),
            new PropertyMetadata(false, (d, e) => ((DataGrid)d).HeadersVisibility = (bool)e.NewValue ? DataGridHeadersVisibility.All : DataGridHeadersVisibility.Column));
    public bool ShowRowHeader
    {
        get => (bool)GetValue(ShowRowHeaderProperty);
        set => SetValue(ShowRowHeaderProperty, value);
    }

    /// <summary>Height of the column header row.</summary>
    public double HeaderRowHeight
    {
        get => ColumnHeaderHeight;
        set => ColumnHeaderHeight = value;
    }

    public static new readonly DependencyProperty SelectedItemsProperty =
        DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(SfDataGrid),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemsChanged));

    /// <summary>
    /// The selected items; a bound list is kept in step with the grid's selection, and the items it
    /// holds when bound or is given later are selected (those this grid shows; grids may share one
    /// list). The grid owns a list of its own: while the bound value is null, the grid's own list is
    /// handed to the binding.
    /// </summary>
    public new IList SelectedItems
    {
        get => (IList)GetValue(SelectedItemsProperty);
        set => SetValue(SelectedItemsProperty, value);
    }

    private readonly ObservableCollection<object> _ownSelectedItems = new();

    private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var grid = (SfDataGrid)d;
        if (e.OldValue is INotifyCollectionChanged oldList)
            oldList.CollectionChanged -= grid.OnSelectedItemsListChanged;
        if (e.NewValue == null)
        {
            grid.Dispatcher.BeginInvoke(() =>
            {
                if (grid.SelectedItems == null)
                    grid.SetCurrentValue(SelectedItemsProperty, grid._ownSelectedItems);
            });
            return;
        }
        if (e.NewValue is INotifyCollectionChanged newList)
            newList.CollectionChanged += grid.OnSelectedItemsListChanged;
        if (e.NewValue is not IList list || grid.SelectionMode is GridSelectionMode.Single or GridSelectionMode.None)
            return;
        var wanted = list.Cast<object>().ToList();
        grid.Dispatcher.BeginInvoke(() => grid.SelectShown(wanted));
    }

    private void SelectShown(IEnumerable<object> wanted)
    {
        foreach (var item in wanted.Where(i => Items.Contains(i) && !base.SelectedItems.Contains(i)))
            base.SelectedItems.Add(item);
    }

    /// <summary>
    /// Items added to or removed from the selection list by its owner are selected or unselected (on
    /// the grid's thread).
    /// </summary>
    private void OnSelectedItemsListChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.BeginInvoke(() => OnSelectedItemsListChanged(sender, e));
            return;
        }
        if (SelectionMode is GridSelectionMode.Single or GridSelectionMode.None)
            return;
        if (e.Action == NotifyCollectionChangedAction.Reset)
            UnselectAll();
        foreach (var item in e.OldItems ?? Array.Empty<object>())
            base.SelectedItems.Remove(item);
        SelectShown(e.NewItems?.Cast<object>() ?? []);
    }

    public static readonly DependencyProperty SortColumnDescriptionsProperty =
        DependencyProperty.Register(nameof(SortColumnDescriptions), typeof(ObservableCollection<SortColumnDescription>), typeof(SfDataGrid),
            new PropertyMetadata(null, OnSortColumnDescriptionsReplaced));

    /// <summary>The columns the view is sorted by.</summary>
    public ObservableCollection<SortColumnDescription> SortColumnDescriptions
    {
        get => (ObservableCollection<SortColumnDescription>)GetValue(SortColumnDescriptionsProperty);
        set => SetValue(SortColumnDescriptionsProperty, value);
    }

    private static void OnSortColumnDescriptionsReplaced(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var grid = (SfDataGrid)d;
        if (e.OldValue is ObservableCollection<SortColumnDescription> old)
            old.CollectionChanged -= grid.OnSortColumnDescriptionsChanged;
        if (e.NewValue is ObservableCollection<SortColumnDescription> now)
            now.CollectionChanged += grid.OnSortColumnDescriptionsChanged;
        grid.OnSortColumnsDescriptionsApply();
    }

    public static readonly DependencyProperty RowSelectionBrushProperty =
        DependencyProperty.Register(nameof(RowSelectionBrush), typeof(Brush), typeof(SfDataGrid), new PropertyMetadata(null, OnRowSelectionLookChanged));
    public Brush RowSelectionBrush
    {
        get => (Brush)GetValue(RowSelectionBrushProperty);
        set => SetValue(RowSelectionBrushProperty, value);
    }

    public static readonly DependencyProperty RowSelectionBrushOpacityProperty =
        DependencyProperty.Register(nameof(RowSelectionBrushOpacity), typeof(double), typeof(SfDataGrid), new PropertyMetadata(1d, OnRowSelectionLookChanged));
    public double RowSelectionBrushOpacity
    {
        get => (double)GetValue(RowSelectionBrushOpacityProperty);
        set => SetValue(RowSelectionBrushOpacityProperty, value);
    }

    /// <summary>A selected row is drawn with RowSelectionBrush at RowSelectionBrushOpacity.</summary>
    private static void OnRowSelectionLookChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var grid = (SfDataGrid)d;
        if (grid.RowSelectionBrush == null)
            return;
        var brush = grid.RowSelectionBrush.CloneCurrentValue();
        brush.Opacity = grid.RowSelectionBrushOpacity;
        grid.Resources[SystemColors.HighlightBrushKey] = brush;
        grid.Resources[SystemColors.InactiveSelectionHighlightBrushKey] = brush;
    }

    /// <summary>
    /// This value is only stored in this stub, and no busy indicator is shown, unlike Syncfusion.
    /// </summary>
    public static readonly DependencyProperty ShowBusyIndicatorProperty =
        DependencyProperty.Register(nameof(ShowBusyIndicator), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(false));
    public bool ShowBusyIndicator
    {
        get => (bool)GetValue(ShowBusyIndicatorProperty);
        set => SetValue(ShowBusyIndicatorProperty, value);
    }

    /// <summary>
    /// This value is only stored in this stub, and no group drop area is shown above the headers,
    /// unlike Syncfusion.
    /// </summary>
    public static readonly DependencyProperty ShowGroupDropAreaProperty =
        DependencyProperty.Register(nameof(ShowGroupDropArea), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(false));
    public bool ShowGroupDropArea
    {
        get => (bool)GetValue(ShowGroupDropAreaProperty);
        set => SetValue(ShowGroupDropAreaProperty, value);
    }

    /// <summary>
    /// This value is only stored in this stub, and rows cannot be dragged and dropped, unlike
    /// Syncfusion when it is true.
    /// </summary>
    public static readonly DependencyProperty AllowDraggingRowsProperty =
        DependencyProperty.Register(nameof(AllowDraggingRows), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(false));
    public bool AllowDraggingRows
    {
        get => (bool)GetValue(AllowDraggingRowsProperty);
        set => SetValue(AllowDraggingRowsProperty, value);
    }

    public static readonly DependencyProperty AllowSwipingProperty =
        DependencyProperty.Register(nameof(AllowSwiping), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(false));
    public bool AllowSwiping
    {
        get => (bool)GetValue(AllowSwipingProperty);
        set => SetValue(AllowSwipingProperty, value);
    }

    public static readonly DependencyProperty IsAltClickSelectionEnabledProperty =
        DependencyProperty.Register(nameof(IsAltClickSelectionEnabled), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(false));
    public bool IsAltClickSelectionEnabled
    {
        get => (bool)GetValue(IsAltClickSelectionEnabledProperty);
        set => SetValue(IsAltClickSelectionEnabledProperty, value);
    }

    public static readonly DependencyProperty CurrentCellActivationProperty =
        DependencyProperty.Register(nameof(CurrentCellActivation), typeof(CurrentCellActivation), typeof(SfDataGrid), new PropertyMetadata(CurrentCellActivation.Click));
    public CurrentCellActivation CurrentCellActivation
    {
        get => (CurrentCellActivation)GetValue(CurrentCellActivationProperty);
        set => SetValue(CurrentCellActivationProperty, value);
    }

    public static readonly DependencyProperty GroupsExpandedProperty =
        DependencyProperty.Register(nameof(GroupsExpanded), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(true));

    /// <summary>Whether the group headers show open; set by ExpandAllGroup and CollapseAllGroup.</summary>
    public bool GroupsExpanded
    {
        get => (bool)GetValue(GroupsExpandedProperty);
        set => SetValue(GroupsExpandedProperty, value);
    }

    private GridCollectionView _view;

    /// <summary>The grid's columns, by position or mapping name.</summary>
    public new Columns Columns { get; } = new();

    public GridColumnSizer GridColumnSizer { get; }

    public SfDataGrid()
    {
        Columns.Attach(this);
        SetCurrentValue(SelectedItemsProperty, _ownSelectedItems);
        GridColumnSizer = new GridColumnSizer(this);
        HeadersVisibility = DataGridHeadersVisibility.Column;
        RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.Collapsed;
        DetailsViewDefinition = new ObservableCollection<ViewDefinition>();
        DetailsViewDefinition.CollectionChanged += (_, _) => RowDetailsTemplate = DetailsViewDefinition.Count > 0 ? BuildDetailsTemplate() : null;
        GroupColumnDescriptions = new ObservableCollection<GroupColumnDescription>();
        GroupColumnDescriptions.CollectionChanged += (_, _) => ApplyGrouping();
        SortColumnDescriptions = new ObservableCollection<SortColumnDescription>();
        SearchHelper = new SearchHelper(this);
        SelectionController = new GridSelectionController(this);
        GroupStyle.Add(BuildGroupStyle());
        AddHandler(Expander.ExpandedEvent, new RoutedEventHandler(OnGroupExpanderChanged));
        AddHandler(Expander.CollapsedEvent, new RoutedEventHandler(OnGroupExpanderChanged));
        LoadingRowDetails += OnLoadingRowDetails;
        LoadingRow += (_, e) =>
        {
            var record = _view?.GetRecord(e.Row.Item);
            if (record != null)
                e.Row.DetailsVisibility = record.IsExpanded ? Visibility.Visible : Visibility.Collapsed;
        };
    }

    /// <summary>The definitions of the details views shown under each record.</summary>
    public ObservableCollection<ViewDefinition> DetailsViewDefinition { get; }

    public ObservableCollection<GroupColumnDescription> GroupColumnDescriptions { get; }

    /// <summary>
    /// The view of the items source, also as a property a binding can carry to a view model
    /// (Mode=OneWayToSource); null while there is none.
    /// </summary>
    public static readonly DependencyProperty ViewProperty =
        DependencyProperty.Register(nameof(View), typeof(ICollectionViewAdv), typeof(SfDataGrid), new FrameworkPropertyMetadata(null));

    /// <summary>The view of the items source; null while there is none. It follows the items source, so a set is ignored.</summary>
    public ICollectionViewAdv View
    {
        get => _view;
        set { }
    }

    public SearchHelper SearchHelper { get; }

    public GridSelectionController SelectionController { get; }

    /// <summary>The current cell's column and data item, or null.</summary>
    public GridCellInfo CurrentCellInfo
        => CurrentCell.IsValid ? new GridCellInfo(CurrentCell.Column as GridColumn, CurrentCell.Item) : null;

    public new event GridSelectionChangedEventHandler SelectionChanged;
    public event EventHandler<GridCellDoubleTappedEventArgs> CellDoubleTapped;
    public event EventHandler<GridDetailsViewExpandedEventArgs> DetailsViewExpanded;
    public event EventHandler<GridDetailsViewCollapsedEventArgs> DetailsViewCollapsed;
    public event EventHandler<GroupChangedEventArgs> GroupExpanded;
    public event EventHandler<GroupChangedEventArgs> GroupCollapsed;
    public event EventHandler<GridItemsSourceChangedEventArgs> ItemsSourceChanged;
    public event EventHandler<GridFilterEventArgs> FilterChanged;
    public event EventHandler<GridSortColumnsChangedEventArgs> SortColumnsChanged;
    public event EventHandler<CurrentCellEndEditEventArgs> CurrentCellEndEdit;
    public event EventHandler<CurrentCellValidatedEventArgs> CurrentCellValidated;
    public event EventHandler<CurrentCellDropDownSelectionChangedEventArgs> CurrentCellDropDownSelectionChanged;

    protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
    {
        base.OnItemsSourceChanged(oldValue, newValue);
        var oldView = _view;
        _view = newValue == null ? null : new GridCollectionView(Items);
        SetCurrentValue(ViewProperty, _view);
        ApplyColumnFilters();
        ApplyGrouping();
        ItemsSourceChanged?.Invoke(this, new GridItemsSourceChangedEventArgs(oldView, _view));
    }

    protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
    {
        base.OnSelectionChanged(e);
        if (!ReferenceEquals(e.OriginalSource, this))
            return;
        if (SelectedItems is IList bound && !ReferenceEquals(bound, base.SelectedItems))
        {
            foreach (var item in e.RemovedItems)
                bound.Remove(item);
            foreach (var item in e.AddedItems)
            {
                if (!bound.Contains(item))
                    bound.Add(item);
            }
        }
        SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs(
            e.AddedItems.Cast<object>().Select(ToRowInfo).ToList(),
            e.RemovedItems.Cast<object>().Select(ToRowInfo).ToList()));
    }

    protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
    {
        // Generated columns are grid columns too, so callers see MappingName and HeaderText.
        var type = Nullable.GetUnderlyingType(e.PropertyType) ?? e.PropertyType;
        GridColumn column = type == typeof(bool) ? new GridCheckBoxColumn()
            : type == typeof(DateTime) ? new GridDateTimeColumn()
            : type == typeof(decimal) || type == typeof(double) || type == typeof(float) ? new GridNumericColumn()
            : new GridTextColumn();
        column.MappingName = e.PropertyName;
        column.HeaderText = e.PropertyName;
        column.AllowEditing = AllowEditing;
        e.Column = column;
        base.OnAutoGeneratingColumn(e);
    }

    protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
    {
        base.OnMouseDoubleClick(e);
        var cell = FindParent<DataGridCell>(e.OriginalSource as DependencyObject);
        if (cell == null)
            return;
        var item = cell.DataContext;
        var rowIndex = GridIndexResolver.ResolveToRowIndex(this, item);
        CellDoubleTapped?.Invoke(this, new GridCellDoubleTappedEventArgs(item, cell.Column as GridColumn, new RowColumnIndex(rowIndex, cell.Column?.DisplayIndex ?? -1)));
    }

    protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
    {
        base.OnCellEditEnding(e);
        if (e.Cancel)
            return;
        var item = e.Row.Item;
        var column = e.Column as GridColumn;
        var rowIndex = GridIndexResolver.ResolveToRowIndex(this, item);
        Dispatcher.BeginInvoke(() =>
        {
            // OldValue and NewValue are always null in this stub, while Syncfusion passes the
            // cell's value before and after the edit.
            CurrentCellValidated?.Invoke(this, new CurrentCellValidatedEventArgs(this, item, column, null, null));
            CurrentCellEndEdit?.Invoke(this, new CurrentCellEndEditEventArgs(new RowColumnIndex(rowIndex, e.Column.DisplayIndex)));
        });
    }

    private GridRowInfo ToRowInfo(object item) => new(GridIndexResolver.ResolveToRowIndex(this, item), item);

    /// <summary>Makes the cell at rowColumnIndex current.</summary>
    public void MoveCurrentCell(RowColumnIndex rowColumnIndex, bool needToClearSelection = true)
        => SelectionController.MoveCurrentCell(rowColumnIndex, needToClearSelection);

    /// <summary>Scrolls the row (and column) of rowColumnIndex into view.</summary>
    public void ScrollInView(RowColumnIndex rowColumnIndex)
    {
        var item = SelectionHelper.GetRecordAtRowIndex(this, rowColumnIndex.RowIndex);
        if (item == null)
            return;
        var column = Columns.FirstOrDefault(c => c.DisplayIndex == rowColumnIndex.ColumnIndex);
        if (column != null)
            ScrollIntoView(item, column);
        else
            ScrollIntoView(item);
    }

    /// <summary>The cells of the selection: every selected cell, or each column of a selected row.</summary>
    public List<GridCellInfo> GetSelectedCells()
    {
        if (SelectedCells.Count > 0)
            return SelectedCells.Select(c => new GridCellInfo(c.Column as GridColumn, c.Item)).ToList();
        return base.SelectedItems.Cast<object>().SelectMany(item => Columns.Select(c => new GridCellInfo(c, item))).ToList();
    }

    /// <summary>Removes every filter from the view, the columns' predicates included.</summary>
    public void ClearFilters()
    {
        foreach (var column in Columns)
            column.FilterPredicates.Clear();
        if (_view == null)
            return;
        _view.Filter = null;
        _columnFilterSet = false;
        FilterChanged?.Invoke(this, new GridFilterEventArgs(null, new List<FilterPredicate>()));
    }

    /// <summary>Removes a column's filter predicates (the view refilters).</summary>
    public void ClearFilter(GridColumn column) => column?.FilterPredicates.Clear();

    public void ClearFilter(string mappingName) => ClearFilter(Columns[mappingName]);

    /// <summary>Opens the groups holding record, scrolls it into view and selects it.</summary>
    public void ExpandAndScrollToRecord(object record)
    {
        if (record == null)
            return;
        if (_view != null)
        {
            foreach (var group in _view.Groups.OfType<VirtualGroup>().Where(g => !g.IsExpanded && g.Items?.Contains(record) == true))
            {
                group.IsExpanded = true;
                GroupExpanded?.Invoke(this, new GroupChangedEventArgs(group));
            }
        }
        UpdateLayout();
        ScrollIntoView(record);
        SelectedItem = record;
    }

    /// <summary>Shows the print dialog and prints the grid as it is shown.</summary>
    public void ShowPrintPreview()
    {
        // This prints straight from the system print dialog with no preview window, unlike
        // Syncfusion, whose ShowPrintPreview opens a print preview of the grid.
        var dialog = new PrintDialog();
        if (dialog.ShowDialog() == true)
            dialog.PrintVisual(this, "Grid");
    }

    public void ExpandDetailsViewAt(int recordIndex) => SetDetailsExpanded(recordIndex, true);

    public void CollapseDetailsViewAt(int recordIndex) => SetDetailsExpanded(recordIndex, false);

    public void ExpandAllDetailsView()
    {
        if (_view == null || DetailsViewDefinition.Count == 0)
            return;
        for (var i = 0; i < _view.Records.Count; i++)
            SetDetailsExpanded(i, true);
    }

    public void CollapseAllDetailsView()
    {
        if (_view == null)
            return;
        for (var i = 0; i < _view.Records.Count; i++)
            SetDetailsExpanded(i, false);
    }

    private void SetDetailsExpanded(int recordIndex, bool expanded)
    {
        var records = _view?.Records;
        if (records == null || recordIndex < 0 || recordIndex >= records.Count || DetailsViewDefinition.Count == 0)
            return;
        var record = records[recordIndex];
        if (record.IsExpanded == expanded)
            return;
        record.IsExpanded = expanded;
        if (ItemContainerGenerator.ContainerFromItem(record.Data) is DataGridRow row)
            row.DetailsVisibility = expanded ? Visibility.Visible : Visibility.Collapsed;
        if (expanded)
            DetailsViewExpanded?.Invoke(this, new GridDetailsViewExpandedEventArgs(record.Data));
        else
            DetailsViewCollapsed?.Invoke(this, new GridDetailsViewCollapsedEventArgs(record.Data));
    }

    public void ExpandAllGroup() => SetAllGroups(true);

    public void CollapseAllGroup() => SetAllGroups(false);

    private void SetAllGroups(bool expanded)
    {
        GroupsExpanded = expanded;
        if (_view == null)
            return;
        foreach (var group in _view.Groups.OfType<VirtualGroup>().Where(g => g.IsExpanded != expanded))
        {
            group.IsExpanded = expanded;
            if (expanded)
                GroupExpanded?.Invoke(this, new GroupChangedEventArgs(group));
            else
                GroupCollapsed?.Invoke(this, new GroupChangedEventArgs(group));
        }
    }

    private void OnGroupExpanderChanged(object sender, RoutedEventArgs e)
    {
        if (e.OriginalSource is not Expander { Tag: "SfGroupExpander" } expander || _view == null)
            return;
        var group = _view.Groups.OfType<VirtualGroup>().FirstOrDefault(g => ReferenceEquals(g.Group, expander.DataContext));
        if (group == null || group.IsExpanded == expander.IsExpanded)
            return;
        group.IsExpanded = expander.IsExpanded;
        if (expander.IsExpanded)
            GroupExpanded?.Invoke(this, new GroupChangedEventArgs(group));
        else
            GroupCollapsed?.Invoke(this, new GroupChangedEventArgs(group));
    }

    /// <summary>
    /// Filters the view by the columns' FilterPredicates: a record stays when, for every column
    /// with predicates, its value meets them (Or predicates: any; And predicates: all).
    /// </summary>
    internal void ApplyColumnFilters()
    {
        if (_view == null)
            return;
        var filtered = Columns.OfType<GridColumn>().Where(c => c.FilterPredicates.Count > 0 && !string.IsNullOrEmpty(c.MappingName)).ToList();
        if (filtered.Count == 0)
        {
            if (_columnFilterSet)
                _view.Filter = null;
            _columnFilterSet = false;
            return;
        }
        _columnFilterSet = true;
        _view.Filter = item => filtered.All(column =>
        {
            var value = GridCellValue.GetRaw(item, column.MappingName);
            var ors = column.FilterPredicates.Where(p => p.PredicateType == PredicateType.Or).ToList();
            var ands = column.FilterPredicates.Where(p => p.PredicateType == PredicateType.And).ToList();
            return (ors.Count == 0 || ors.Any(p => p.Matches(p.FilterMode == ColumnFilter.DisplayText ? GridCellValue.Get(item, column) : value)))
                && ands.All(p => p.Matches(p.FilterMode == ColumnFilter.DisplayText ? GridCellValue.Get(item, column) : value));
        });
        FilterChanged?.Invoke(this, new GridFilterEventArgs(null, filtered.SelectMany(c => c.FilterPredicates).ToList()));
    }

    private bool _columnFilterSet;

    private void ApplyGrouping()
    {
        if (_view == null)
            return;
        _view.GroupDescriptions.Clear();
        foreach (var description in GroupColumnDescriptions)
            _view.GroupDescriptions.Add(new PropertyGroupDescription(description.ColumnName));
    }

    private void OnSortColumnsDescriptionsApply()
    {
        if (_view == null)
            return;
        _view.SortDescriptions.Clear();
        foreach (var description in SortColumnDescriptions ?? new ObservableCollection<SortColumnDescription>())
            _view.SortDescriptions.Add(new SortDescription(description.ColumnName, description.SortDirection));
    }

    private void OnSortColumnDescriptionsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        OnSortColumnsDescriptionsApply();
        SortColumnsChanged?.Invoke(this, new GridSortColumnsChangedEventArgs(
            e.NewItems?.OfType<SortColumnDescription>().ToList() ?? new List<SortColumnDescription>(),
            e.OldItems?.OfType<SortColumnDescription>().ToList() ?? new List<SortColumnDescription>()));
    }

    protected override void OnSorting(DataGridSortingEventArgs eventArgs)
    {
        base.OnSorting(eventArgs);
        var column = eventArgs.Column;
        var added = column.SortDirection.HasValue
            ? new List<SortColumnDescription> { new() { ColumnName = column.SortMemberPath, SortDirection = column.SortDirection.Value } }
            : new List<SortColumnDescription>();
        SortColumnsChanged?.Invoke(this, new GridSortColumnsChangedEventArgs(added, new List<SortColumnDescription>()));
    }

    private static GroupStyle BuildGroupStyle()
    {
        var expander = new FrameworkElementFactory(typeof(Expander));
        expander.SetValue(FrameworkElement.TagProperty, "SfGroupExpander");
        expander.SetBinding(Expander.HeaderProperty, new Binding("Name"));
        expander.SetBinding(Expander.IsExpandedProperty, new Binding(nameof(GroupsExpanded))
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(SfDataGrid), 1),
            Mode = BindingMode.OneWay
        });
        expander.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
        var template = new ControlTemplate(typeof(GroupItem)) { VisualTree = expander };
        var containerStyle = new Style(typeof(GroupItem));
        containerStyle.Setters.Add(new Setter(Control.TemplateProperty, template));
        return new GroupStyle { ContainerStyle = containerStyle };
    }

    /// <summary>
    /// The details of a record show, for each GridViewDefinition, a grid of the record's
    /// RelationalColumn collection, with the columns of the definition's grid when it has any.
    /// </summary>
    private DataTemplate BuildDetailsTemplate()
    {
        var host = new FrameworkElementFactory(typeof(StackPanel));
        host.SetValue(FrameworkElement.MarginProperty, new Thickness(20, 2, 2, 2));
        return new DataTemplate { VisualTree = host };
    }

    private void OnLoadingRowDetails(object sender, DataGridRowDetailsEventArgs e)
    {
        if (e.DetailsElement is not Panel panel)
            return;
        panel.Children.Clear();
        foreach (var definition in DetailsViewDefinition.OfType<GridViewDefinition>())
        {
            var grid = new SfDataGrid
            {
                AutoGenerateColumns = definition.DataGrid == null || definition.DataGrid.Columns.Count == 0,
                AllowEditing = definition.DataGrid?.AllowEditing ?? false
            };
            if (definition.DataGrid != null)
            {
                foreach (var column in definition.DataGrid.Columns.OfType<GridColumn>())
                    grid.Columns.Add(column.CloneForDetails());
            }
            grid.SetBinding(ItemsSourceProperty, new Binding(definition.RelationalColumn) { Source = e.Row.Item });
            panel.Children.Add(grid);
        }
    }

    internal static T FindParent<T>(DependencyObject element) where T : DependencyObject
    {
        while (element != null && element is not T)
            element = element is Visual or System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
        return element as T;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>Drops the items source and the view.</summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
            return;
        LoadingRowDetails -= OnLoadingRowDetails;
        ItemsSource = null;
        _view = null;
    }
}

/// <summary>A details view definition.</summary>
public abstract class ViewDefinition : DependencyObject
{
    public string RelationalColumn { get; set; }
}

/// <summary>A details view shown as a grid of the record's RelationalColumn collection.</summary>
public class GridViewDefinition : ViewDefinition
{
    public SfDataGrid DataGrid { get; set; }
}

/// <summary>Search over the grid's cells, moving from the current cell onwards.</summary>
public class SearchHelper
{
    private readonly SfDataGrid _grid;

    internal SearchHelper(SfDataGrid grid)
    {
        _grid = grid;
    }

    public string SearchText { get; private set; } = string.Empty;

    /// <summary>The cell found by the last FindNext.</summary>
    public RowColumnIndex CurrentRowColumnIndex { get; private set; } = RowColumnIndex.Empty;

    public void ClearSearch()
    {
        SearchText = string.Empty;
        CurrentRowColumnIndex = RowColumnIndex.Empty;
    }

    /// <summary>
    /// Finds the next cell after the last match whose shown text contains text, wrapping to the
    /// top once. Rows count from 1 (row 0 is the header), columns in display order from 0.
    /// </summary>
    public bool FindNext(string text)
    {
        if (string.IsNullOrEmpty(text) || _grid.View == null)
            return false;
        if (!string.Equals(text, SearchText, StringComparison.Ordinal))
        {
            SearchText = text;
            CurrentRowColumnIndex = RowColumnIndex.Empty;
        }
        var records = _grid.View.Records;
        var columns = _grid.Columns.OfType<GridColumn>().Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
        if (records.Count == 0 || columns.Count == 0)
            return false;
        var startRecord = CurrentRowColumnIndex.IsEmpty ? 0 : CurrentRowColumnIndex.RowIndex - 1;
        var startColumn = CurrentRowColumnIndex.IsEmpty ? 0 : columns.FindIndex(c => c.DisplayIndex == CurrentRowColumnIndex.ColumnIndex) + 1;
        var total = records.Count * columns.Count;
        var position = startRecord * columns.Count + Math.Max(startColumn, 0);
        for (var step = 0; step < total; step++)
        {
            var p = (position + step) % total;
            var record = records[p / columns.Count];
            var column = columns[p % columns.Count];
            var value = GridCellValue.Get(record.Data, column);
            if (value != null && value.Contains(text, StringComparison.CurrentCultureIgnoreCase))
            {
                // The match is only recorded in CurrentRowColumnIndex, and no text is highlighted,
                // unlike Syncfusion, whose FindNext highlights the matching cell.
                CurrentRowColumnIndex = new RowColumnIndex(p / columns.Count + 1, column.DisplayIndex);
                return true;
            }
        }
        return false;
    }
}

/// <summary>Moves the grid's current cell.</summary>
public class GridSelectionController
{
    private readonly SfDataGrid _grid;

    internal GridSelectionController(SfDataGrid grid)
    {
        _grid = grid;
    }

    /// <summary>Makes the cell at rowColumnIndex current, scrolls it into view and selects its row.</summary>
    public CurrentCellManager CurrentCellManager => new(_grid);

    public void MoveCurrentCell(RowColumnIndex rowColumnIndex, bool needToClearSelection = true)
    {
        var records = _grid.View?.Records;
        var recordIndex = GridIndexResolver.ResolveToRecordIndex(_grid, rowColumnIndex.RowIndex);
        if (records == null || recordIndex < 0 || recordIndex >= records.Count)
            return;
        var item = records[recordIndex].Data;
        var column = _grid.Columns.FirstOrDefault(c => c.DisplayIndex == rowColumnIndex.ColumnIndex) ?? _grid.Columns.FirstOrDefault();
        if (needToClearSelection)
            _grid.UnselectAll();
        _grid.SelectedItem = item;
        _grid.ScrollIntoView(item, column);
        if (column != null)
            _grid.CurrentCell = new DataGridCellInfo(item, column);
    }
}

/// <summary>Reads a cell's value as text from the data item by the column's mapping name.</summary>
internal static class GridCellValue
{
    public static object GetRaw(object item, string mappingName)
    {
        object value = item;
        foreach (var part in mappingName.Split('.'))
        {
            if (value == null)
                return null;
            value = value.GetType().GetProperty(part)?.GetValue(value);
        }
        return value;
    }

    public static string Get(object item, GridColumn column)
    {
        if (item == null || string.IsNullOrEmpty(column.MappingName))
            return null;
        var value = GetRaw(item, column.MappingName);
        return value switch
        {
            null => null,
            IFormattable f when column is GridNumericColumn n => f.ToString("N" + n.NumberDecimalDigits, null),
            DateTime d => d.ToShortDateString(),
            _ => value.ToString()
        };
    }
}

/// <summary>The grid's current cell position.</summary>
public class CurrentCellManager
{
    private readonly SfDataGrid _grid;

    internal CurrentCellManager(SfDataGrid grid)
    {
        _grid = grid;
    }

    /// <summary>Row (record index plus one) and display column of the current cell, or of the selected row.</summary>
    public RowColumnIndex CurrentRowColumnIndex
    {
        get
        {
            var item = _grid.CurrentCell.IsValid ? _grid.CurrentCell.Item : _grid.SelectedItem;
            var row = GridIndexResolver.ResolveToRowIndex(_grid, item);
            return row < 0 ? RowColumnIndex.Empty : new RowColumnIndex(row, _grid.CurrentCell.Column?.DisplayIndex ?? 0);
        }
    }
}

public enum CurrentCellActivation
{
    Click
}

/// <summary>A row of a selection change: its row index and data item.</summary>
public class GridRowInfo
{
    public GridRowInfo(int rowIndex, object rowData)
    {
        RowIndex = rowIndex;
        RowData = rowData;
    }

    public int RowIndex { get; }
    public object RowData { get; }
}

/// <summary>The rows area of a grid.</summary>
public class VisualContainer
{
    private readonly SfDataGrid _grid;

    internal VisualContainer(SfDataGrid grid)
    {
        _grid = grid;
    }

    /// <summary>The header row plus one row per record.</summary>
    public int RowCount => (_grid.View?.Records.Count ?? 0) + 1;
}

public static class GridHelper
{
    public static VisualContainer GetVisualContainer(SfDataGrid dataGrid) => new(dataGrid);
}

public class CurrentCellDropDownSelectionChangedEventArgs : EventArgs
{
    public CurrentCellDropDownSelectionChangedEventArgs(RowColumnIndex rowColumnIndex, object selectedItem)
    {
        RowColumnIndex = rowColumnIndex;
        SelectedItem = selectedItem;
    }

    public RowColumnIndex RowColumnIndex { get; }
    public object SelectedItem { get; }
}
