// Stand-in for Syncfusion.UI.Xaml.Grid.SfMultiColumnDropDownControl (Syncfusion.SfGrid.WPF): an
// editable ComboBox whose drop-down is an SfDataGrid showing Columns (Themes/Generic.xaml).
// DisplayMember and ValueMember are the display and value paths; picking a row selects its item.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Syncfusion.UI.Xaml.Grid;

[TemplatePart(Name = "PART_DropDownGrid", Type = typeof(SfDataGrid))]
public class SfMultiColumnDropDownControl : ComboBox
{
    private SfDataGrid _grid;

    static SfMultiColumnDropDownControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(SfMultiColumnDropDownControl), new FrameworkPropertyMetadata(typeof(SfMultiColumnDropDownControl)));
        IsEditableProperty.OverrideMetadata(typeof(SfMultiColumnDropDownControl), new FrameworkPropertyMetadata(true));
    }

    public SfMultiColumnDropDownControl()
    {
        Columns = new ObservableCollection<GridColumn>();
        Columns.CollectionChanged += (_, e) =>
        {
            if (_grid == null)
                return;
            foreach (GridColumn column in e.OldItems ?? Array.Empty<GridColumn>())
                _grid.Columns.Remove(column);
            foreach (GridColumn column in e.NewItems ?? Array.Empty<GridColumn>())
            {
                if (!_grid.Columns.Contains(column))
                    _grid.Columns.Add(column);
            }
            _grid.AutoGenerateColumns = AutoGenerateColumns && Columns.Count == 0;
        };
        SelectedItems = new ObservableCollection<object>();
    }

    /// <summary>The columns the drop-down grid shows.</summary>
    public ObservableCollection<GridColumn> Columns { get; }

    public static readonly DependencyProperty AutoGenerateColumnsProperty =
        DependencyProperty.Register(nameof(AutoGenerateColumns), typeof(bool), typeof(SfMultiColumnDropDownControl), new PropertyMetadata(true));
    public bool AutoGenerateColumns
    {
        get => (bool)GetValue(AutoGenerateColumnsProperty);
        set => SetValue(AutoGenerateColumnsProperty, value);
    }

    public static readonly DependencyProperty AllowMultiSelectProperty =
        DependencyProperty.Register(nameof(AllowMultiSelect), typeof(bool), typeof(SfMultiColumnDropDownControl), new PropertyMetadata(false));
    public bool AllowMultiSelect
    {
        get => (bool)GetValue(AllowMultiSelectProperty);
        set => SetValue(AllowMultiSelectProperty, value);
    }

    public static readonly DependencyProperty SelectedItemsProperty =
        DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(SfMultiColumnDropDownControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
    public IList SelectedItems
    {
        get => (IList)GetValue(SelectedItemsProperty);
        set => SetValue(SelectedItemsProperty, value);
    }

    /// <summary>Path of the property shown in the text box.</summary>
    public string DisplayMember
    {
        get => DisplayMemberPath;
        set
        {
            DisplayMemberPath = value;
            TextSearch.SetTextPath(this, value);
        }
    }

    /// <summary>Path of the property SelectedValue reads.</summary>
    public string ValueMember
    {
        get => SelectedValuePath;
        set => SelectedValuePath = value;
    }

    /// <summary>Raised before the drop-down opens; setting Cancel keeps it closed.</summary>
    public event EventHandler<CancelEventArgs> PopupOpening;

    public new event SelectionChangedEventHandler SelectionChanged;

    /// <summary>The grid in the drop-down; null until the template is applied.</summary>
    public SfDataGrid GetDropDownGrid()
    {
        if (_grid == null)
            ApplyTemplate();
        return _grid;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        if (_grid != null)
            _grid.MouseLeftButtonUp -= OnGridPick;
        _grid = GetTemplateChild("PART_DropDownGrid") as SfDataGrid;
        if (_grid == null)
            return;
        _grid.AutoGenerateColumns = AutoGenerateColumns && Columns.Count == 0;
        foreach (var column in Columns.Where(c => !_grid.Columns.Contains(c)))
            _grid.Columns.Add(column);
        _grid.MouseLeftButtonUp += OnGridPick;
    }

    /// <summary>
    /// Only a left-button release in the grid commits a pick in this stub; keys pressed in the
    /// drop-down grid select nothing, unlike SfMultiColumnDropDownControl, where Enter picks the
    /// current row.
    /// </summary>
    private void OnGridPick(object sender, MouseButtonEventArgs e)
    {
        if (_grid.SelectedItem == null)
            return;
        SelectedItem = _grid.SelectedItem;
        if (AllowMultiSelect)
        {
            SelectedItems?.Clear();
            foreach (var item in _grid.SelectedItems)
                SelectedItems?.Add(item);
        }
        IsDropDownOpen = false;
    }

    protected override void OnDropDownOpened(EventArgs e)
    {
        var args = new CancelEventArgs();
        PopupOpening?.Invoke(this, args);
        if (args.Cancel)
        {
            IsDropDownOpen = false;
            return;
        }
        if (_grid != null)
            _grid.SelectedItem = SelectedItem;
        base.OnDropDownOpened(e);
    }

    protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
    {
        base.OnSelectionChanged(e);
        if (!ReferenceEquals(e.OriginalSource, this))
            return;
        SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(SelectedItem));
    }
}
