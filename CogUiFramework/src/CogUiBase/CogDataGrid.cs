/*
 * Extends the Syncfusion data grid with a fixed set of default options and with keyboard and
 * double-click toggling of row detail views and groups. A running count of expanded detail views
 * plus expanded groups backs HasExpandedDetails, so bindings can tell whether anything is open.
 * Expand and collapse events adjust the count one step at a time, except during a bulk toggle,
 * which turns that tracking off and sets the count itself. The count is recomputed from the view
 * whenever the items source or its collection changes.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Helpers;

namespace CogUiFramework.CogUiBase;

public partial class CogDataGrid : SfDataGrid
{
    public static readonly DependencyProperty AddNewRowCommandProperty = DependencyProperty.Register(nameof(AddNewRowCommand), typeof(ICommand), typeof(CogDataGrid), new PropertyMetadata(null));
    public ICommand AddNewRowCommand
    {
        get => (ICommand)GetValue(AddNewRowCommandProperty);
        set => SetValue(AddNewRowCommandProperty, value);
    }

    public static readonly DependencyProperty CanAddNewRowProperty = DependencyProperty.Register(nameof(CanAddNewRow), typeof(bool), typeof(CogDataGrid), new PropertyMetadata(true));
    public bool CanAddNewRow
    {
        get => (bool)GetValue(CanAddNewRowProperty);
        set => SetValue(CanAddNewRowProperty, value);
    }

    /// <summary>
    /// Set only through ExpandedDetailsViewCount, so it is true exactly when that count is above
    /// zero.
    /// </summary>
    public static readonly DependencyProperty HasExpandedDetailsProperty = DependencyProperty.Register(nameof(HasExpandedDetails), typeof(bool), typeof(CogDataGrid), new PropertyMetadata(false));
    public bool HasExpandedDetails
    {
        get => (bool)GetValue(HasExpandedDetailsProperty);
        private set => SetValue(HasExpandedDetailsProperty, value);
    }

    /// <summary>
    /// Counts expanded groups as well as expanded detail views, because both the group and details
    /// handlers adjust it.
    /// </summary>
    private int _expandedDetailsViewCount;

    /// <summary>
    /// The setter returns early on an unchanged value, so HasExpandedDetails is only written when
    /// the count actually changes.
    /// </summary>
    private int ExpandedDetailsViewCount {
        get => _expandedDetailsViewCount;
        set {
            if (value == _expandedDetailsViewCount)
                return;
            _expandedDetailsViewCount = value;
            HasExpandedDetails = value > 0;
        }
    }

    public RelayCommand ToggleAllExpandedCommand { get; }

    /// <summary>
    /// While false, the four expand and collapse handlers leave the count alone. ToggleAllExpanded
    /// clears it so the events raised by a bulk expand or collapse are not counted one by one on
    /// top of the value it sets directly.
    /// </summary>
    private bool _updateExpandedDetailsViewCount = true;

    /// <summary>
    /// SetCurrentValue applies these as defaults without becoming local values, so attributes set
    /// in XAML on an instance still take precedence.
    /// </summary>
    public CogDataGrid()
    {
        // Inherit base Syncfusion base grid style
        SetCurrentValue(DefaultStyleKeyProperty, typeof(SfDataGrid));

        // Grid base Options:
        SetCurrentValue(SfGridBase.AllowDraggingColumnsProperty, true);
        SetCurrentValue(AllowDeletingProperty, false);
        SetCurrentValue(SfGridBase.AllowEditingProperty, false);
        SetCurrentValue(AllowFilteringProperty, true);
        SetCurrentValue(AllowGroupingProperty, false);
        SetCurrentValue(SfGridBase.AllowResizingColumnsProperty, true);
        SetCurrentValue(SfGridBase.AllowResizingHiddenColumnsProperty, true);
        SetCurrentValue(SfGridBase.AllowSortingProperty, true);
        SetCurrentValue(SfGridBase.AllowTriStateSortingProperty, true);
        SetCurrentValue(SfGridBase.AutoGenerateColumnsProperty, false);
        SetCurrentValue(CanMaintainScrollPositionProperty, true);
        SetCurrentValue(ColumnSizerProperty, GridLengthUnitType.Star);
        SetCurrentValue(EnableDataVirtualizationProperty, true);
        SetCurrentValue(SfGridBase.GridCopyOptionProperty, GridCopyOption.CopyData);
        SetCurrentValue(SfGridBase.GridPasteOptionProperty, GridPasteOption.PasteData);
        SetCurrentValue(LiveDataUpdateModeProperty, LiveDataUpdateMode.AllowChildViewUpdate);
        SetCurrentValue(ScrollModeProperty, ScrollMode.Async);
        SetCurrentValue(SfGridBase.SelectionModeProperty, GridSelectionMode.Single);
        SetCurrentValue(SfGridBase.SelectionUnitProperty, GridSelectionUnit.Row);
        SetCurrentValue(UsePLINQProperty, true);

        // The application resource is used only if it exists and is a double; otherwise the grid
        // keeps its own row heights.
        if (Application.Current.Resources["MinHeaderRowHeight"] is double headerHeight)
            HeaderRowHeight = headerHeight;
        if (Application.Current.Resources["MinSfGridRowHeight"] is double rowHeight)
            RowHeight = rowHeight;

        InputBindings.Add(new KeyBinding { Key = Key.F2 });
        InputBindings.Add(new KeyBinding { Key = Key.F2, Modifiers = ModifierKeys.Control });
        PreviewKeyDown += DataGrid_ExpandDetailsOnKeyDown;
        CellDoubleTapped += DataGrid_ExpandDetailsOnCellDoubleTapped;
        DetailsViewExpanded += CogDataGrid_DetailsViewExpanded;
        DetailsViewCollapsed += CogDataGrid_DetailsViewCollapsed;
        GroupExpanded += CogDataGrid_GroupExpanded;
        GroupCollapsed += CogDataGrid_GroupCollapsed;
        ItemsSourceChanged += CogDataGrid_ItemsSourceChanged;
        ToggleAllExpandedCommand = new RelayCommand(ToggleAllExpanded);
    }

    protected override void Dispose(bool disposing)
    {
        PreviewKeyDown -= DataGrid_ExpandDetailsOnKeyDown;
        CellDoubleTapped -= DataGrid_ExpandDetailsOnCellDoubleTapped;
        DetailsViewExpanded -= CogDataGrid_DetailsViewExpanded;
        DetailsViewCollapsed -= CogDataGrid_DetailsViewCollapsed;
        GroupExpanded -= CogDataGrid_GroupExpanded;
        GroupCollapsed -= CogDataGrid_GroupCollapsed;
        ItemsSourceChanged -= CogDataGrid_ItemsSourceChanged;
        base.Dispose(disposing);
    }

    /// <summary>
    /// Maps the current item to a view row index, where a negative index means it has no row. Only
    /// record rows are toggled, so group headers are skipped. The row index is then converted to
    /// the record index that ExpandDetailsViewAt and CollapseDetailsViewAt expect.
    /// </summary>
    private static void ToggleCurrentItemExpanded(SfDataGrid dg)
    {
        var rowIndex = GridIndexResolver.ResolveToRowIndex(dg, dg.CurrentItem);
        if (rowIndex < 0)
            return;
        if (SelectionHelper.GetRecordEntryAtRowIndex(dg, rowIndex) is not RecordEntry recordEntry)
            return;
        var recordIndex = GridIndexResolver.ResolveToRecordIndex(dg, rowIndex);
        if (recordEntry.IsExpanded)
            dg.CollapseDetailsViewAt(recordIndex);
        else
            dg.ExpandDetailsViewAt(recordIndex);
    }

    /// <summary>
    /// Acts as an all-or-nothing switch. With a count of 0 it expands everything and recounts from
    /// the view. With any other count, for example 3, it collapses everything and sets the count to
    /// 0.
    /// </summary>
    private void ToggleAllExpanded()
    {
        _updateExpandedDetailsViewCount = false;
        if (ExpandedDetailsViewCount == 0)
        {
            ExpandAllDetailsView();
            ExpandAllGroup();
            CountExpandedItems();
        }
        else
        {
            CollapseAllDetailsView();
            CollapseAllGroup();
            ExpandedDetailsViewCount = 0;
        }
        _updateExpandedDetailsViewCount = true;
    }

    /// <summary>
    /// Adds expanded records to expanded top-level groups: 2 expanded records and 1 expanded
    /// VirtualGroup give 3. With no View, or null collections, the missing parts count as 0.
    /// </summary>
    private void CountExpandedItems()
    {
        int expandedCount = View != null
            ? (View.Records?.Count(r => r.IsExpanded) ?? 0)
              + (((ICollectionView)View).Groups?.Count(g => g is VirtualGroup { IsExpanded: true }) ?? 0)
            : 0;
        ExpandedDetailsViewCount = expandedCount;
    }

    /// <summary>
    /// Reacts only when the grid has detail view definitions or group descriptions. F2 toggles the
    /// current row and Ctrl+F2 toggles everything. The key is marked handled so the grid does not
    /// process it further.
    /// </summary>
    private static void DataGrid_ExpandDetailsOnKeyDown(object sender, KeyEventArgs e)
    {
        if (sender is not CogDataGrid dg
            || (dg is not { DetailsViewDefinition.Count: > 0 } && dg is not { GroupColumnDescriptions.Count: > 0 }))
            return;
        if (e.Key != Key.F2)
            return;
        if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
            dg.ToggleAllExpanded();
        else
            ToggleCurrentItemExpanded(dg);
        e.Handled = true;
    }

    /// <summary>
    /// Unlike the key handler, this requires detail view definitions and ignores grouping.
    /// </summary>
    private static void DataGrid_ExpandDetailsOnCellDoubleTapped(object sender, GridCellDoubleTappedEventArgs e)
    {
        if (sender is SfDataGrid { DetailsViewDefinition.Count: > 0 } dg)
            ToggleCurrentItemExpanded(dg);
    }

    /// <summary>
    /// The four handlers below keep the count in step with single expand and collapse actions. They
    /// do nothing while a bulk toggle has tracking off.
    /// </summary>
    private void CogDataGrid_DetailsViewCollapsed(object sender, GridDetailsViewCollapsedEventArgs e)
    {
        if (_updateExpandedDetailsViewCount)
            ExpandedDetailsViewCount--;
    }

    private void CogDataGrid_DetailsViewExpanded(object sender, GridDetailsViewExpandedEventArgs e)
    {
        if (_updateExpandedDetailsViewCount)
            ExpandedDetailsViewCount++;
    }

    private void CogDataGrid_GroupExpanded(object sender, GroupChangedEventArgs e)
    {
        if (_updateExpandedDetailsViewCount)
            ExpandedDetailsViewCount++;
    }

    private void CogDataGrid_GroupCollapsed(object sender, GroupChangedEventArgs e)
    {
        if (_updateExpandedDetailsViewCount)
            ExpandedDetailsViewCount--;
    }

    /// <summary>
    /// Moves the collection-changed subscription from the old view to the new one. Removing before
    /// adding means a repeated notification for the same view cannot attach the handler twice. The
    /// new view's expansion state is then counted from scratch.
    /// </summary>
    private void CogDataGrid_ItemsSourceChanged(object sender, GridItemsSourceChangedEventArgs e)
    {
        if (e.OldView is INotifyCollectionChanged oldView)
            oldView.CollectionChanged -= CogDataGrid_ViewOnCollectionChanged;
        if (e.NewView is INotifyCollectionChanged newView)
        {
            newView.CollectionChanged -= CogDataGrid_ViewOnCollectionChanged;
            newView.CollectionChanged += CogDataGrid_ViewOnCollectionChanged;
            CountExpandedItems();
        }
    }

    /// <summary>
    /// Any change to the view's contents can add or drop expanded rows and groups, so the count is
    /// rebuilt rather than adjusted.
    /// </summary>
    private void CogDataGrid_ViewOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        CountExpandedItems();
    }
}
