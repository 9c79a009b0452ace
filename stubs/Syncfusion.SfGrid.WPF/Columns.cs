// Stand-ins for the Syncfusion grid columns (Syncfusion.UI.Xaml.Grid, Syncfusion.SfGrid.WPF): each
// is a DataGrid column bound to the data item's MappingName property (or DisplayBinding), with
// HeaderText as its header; text, numeric, date, check-box, template and hyperlink columns show
// and edit their values with the matching WPF element.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Syncfusion.Windows.Shared;

namespace Syncfusion.UI.Xaml.Grid;

public abstract class GridColumn : DataGridBoundColumn
{
    public static readonly DependencyProperty MappingNameProperty =
        DependencyProperty.Register(nameof(MappingName), typeof(string), typeof(GridColumn), new PropertyMetadata(null, OnBindingSourceChanged));
    public string MappingName
    {
        get => (string)GetValue(MappingNameProperty);
        set => SetValue(MappingNameProperty, value);
    }

    public static readonly DependencyProperty HeaderTextProperty =
        DependencyProperty.Register(nameof(HeaderText), typeof(string), typeof(GridColumn), new PropertyMetadata(null, (d, e) => ((GridColumn)d).Header = e.NewValue));
    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    public static readonly DependencyProperty AllowEditingProperty =
        DependencyProperty.Register(nameof(AllowEditing), typeof(bool), typeof(GridColumn), new PropertyMetadata(true, (d, e) => ((GridColumn)d).IsReadOnly = !(bool)e.NewValue));
    public bool AllowEditing
    {
        get => (bool)GetValue(AllowEditingProperty);
        set => SetValue(AllowEditingProperty, value);
    }

    public static readonly DependencyProperty IsHiddenProperty =
        DependencyProperty.Register(nameof(IsHidden), typeof(bool), typeof(GridColumn),
            new PropertyMetadata(false, (d, e) => ((GridColumn)d).Visibility = (bool)e.NewValue ? Visibility.Collapsed : Visibility.Visible));
    public bool IsHidden
    {
        get => (bool)GetValue(IsHiddenProperty);
        set => SetValue(IsHiddenProperty, value);
    }

    public static readonly DependencyProperty AllowSortingProperty =
        DependencyProperty.Register(nameof(AllowSorting), typeof(bool), typeof(GridColumn), new PropertyMetadata(true, (d, e) => ((GridColumn)d).CanUserSort = (bool)e.NewValue));
    public bool AllowSorting
    {
        get => (bool)GetValue(AllowSortingProperty);
        set => SetValue(AllowSortingProperty, value);
    }

    /// <summary>
    /// In this stub the flag is only stored, so nothing reads it and no filter button appears in
    /// the header; filtering comes only from FilterPredicates. In Syncfusion the flag controls the
    /// column's filter pop-up.
    /// </summary>
    public static readonly DependencyProperty AllowFilteringProperty =
        DependencyProperty.Register(nameof(AllowFiltering), typeof(bool), typeof(GridColumn), new PropertyMetadata(true));
    public bool AllowFiltering
    {
        get => (bool)GetValue(AllowFilteringProperty);
        set => SetValue(AllowFilteringProperty, value);
    }

    public static readonly DependencyProperty TextAlignmentProperty =
        DependencyProperty.Register(nameof(TextAlignment), typeof(TextAlignment), typeof(GridColumn), new PropertyMetadata(TextAlignment.Left));
    public TextAlignment TextAlignment
    {
        get => (TextAlignment)GetValue(TextAlignmentProperty);
        set => SetValue(TextAlignmentProperty, value);
    }

    public static readonly DependencyProperty UpdateTriggerProperty =
        DependencyProperty.Register(nameof(UpdateTrigger), typeof(UpdateTrigger), typeof(GridColumn), new PropertyMetadata(UpdateTrigger.OnLostFocus, OnBindingSourceChanged));
    public UpdateTrigger UpdateTrigger
    {
        get => (UpdateTrigger)GetValue(UpdateTriggerProperty);
        set => SetValue(UpdateTriggerProperty, value);
    }

    private BindingBase _displayBinding;

    /// <summary>
    /// The binding the cells show (instead of one built from MappingName). A plain property, as
    /// DataGrid's own Binding, so a Binding given in XAML is kept rather than applied to it.
    /// </summary>
    public BindingBase DisplayBinding
    {
        get => _displayBinding;
        set
        {
            _displayBinding = value;
            RefreshBinding();
        }
    }

    /// <summary>The column's filter conditions; a change refilters the grid.</summary>
    public System.Collections.ObjectModel.ObservableCollection<Syncfusion.Data.FilterPredicate> FilterPredicates
    {
        get
        {
            if (_filterPredicates != null)
                return _filterPredicates;
            _filterPredicates = new System.Collections.ObjectModel.ObservableCollection<Syncfusion.Data.FilterPredicate>();
            _filterPredicates.CollectionChanged += (_, _) => (DataGridOwnerOf(this) as SfDataGrid)?.ApplyColumnFilters();
            return _filterPredicates;
        }
    }

    private System.Collections.ObjectModel.ObservableCollection<Syncfusion.Data.FilterPredicate> _filterPredicates;

    private static DataGrid DataGridOwnerOf(DataGridColumn column)
        => typeof(DataGridColumn).GetProperty("DataGridOwner", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(column) as DataGrid;

    /// <summary>Whether the user may resize the column.</summary>
    public bool AllowResizing
    {
        get => CanUserResize;
        set => CanUserResize = value;
    }

    /// <summary>How the column takes its width (Star shares the rest of the grid's width).</summary>
    public GridLengthUnitType ColumnSizer
    {
        get => _columnSizer;
        // Only Star and AutoWithLastColumnFill change the width, each to one star share, so every
        // column set to AutoWithLastColumnFill stretches, not only the last one. Every other kind
        // leaves Width as it was, unlike Syncfusion, which sizes such columns to their cells or
        // header.
        set
        {
            _columnSizer = value;
            Width = value switch
            {
                GridLengthUnitType.Star or GridLengthUnitType.AutoWithLastColumnFill => new DataGridLength(1, DataGridLengthUnitType.Star),
                _ => Width
            };
        }
    }

    private GridLengthUnitType _columnSizer;

    /// <summary>Name of the stacked header group the column sits under.</summary>
    public string ColumnGroupName { get; set; }

    public bool AllowPullToRefresh { get; set; }

    /// <summary>The header template used when the column has no HeaderTemplate of its own.</summary>
    public DataTemplate DefaultHeaderTemplate
    {
        get => HeaderTemplate;
        set => HeaderTemplate = value;
    }

    private static void OnBindingSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        => ((GridColumn)d).RefreshBinding();

    /// <summary>Builds the cell binding from DisplayBinding, else from MappingName.</summary>
    protected virtual void RefreshBinding()
    {
        if (DisplayBinding != null)
        {
            Binding = DisplayBinding;
        }
        else if (!string.IsNullOrEmpty(MappingName))
        {
            var binding = new Binding(MappingName)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateTrigger == UpdateTrigger.OnTextChanged ? System.Windows.Data.UpdateSourceTrigger.PropertyChanged : System.Windows.Data.UpdateSourceTrigger.LostFocus
            };
            ConfigureBinding(binding);
            Binding = binding;
        }
        if (!string.IsNullOrEmpty(MappingName))
            SortMemberPath = MappingName;
    }

    internal void RefreshBindingInternal() => RefreshBinding();

    /// <summary>A copy of this column for a details grid (a column belongs to one grid).</summary>
    internal GridColumn CloneForDetails()
    {
        var copy = (GridColumn)Activator.CreateInstance(GetType());
        foreach (var property in new[] { MappingNameProperty, HeaderTextProperty, AllowEditingProperty, IsHiddenProperty, TextAlignmentProperty })
            copy.SetValue(property, GetValue(property));
        copy.DisplayBinding = DisplayBinding;
        copy.Width = Width;
        if (this is GridTemplateColumn template && copy is GridTemplateColumn t)
        {
            t.CellTemplate = template.CellTemplate;
            t.EditTemplate = template.EditTemplate;
        }
        return copy;
    }

    /// <summary>Lets a column add a format or converter to the binding built from MappingName.</summary>
    protected virtual void ConfigureBinding(Binding binding)
    {
    }

    /// <summary>The binding of the cell, or a one-way copy for a read-only display.</summary>
    protected BindingBase CellBinding(bool forDisplay)
    {
        if (Binding is Binding b && forDisplay && b.Mode == BindingMode.TwoWay)
        {
            return new Binding(b.Path.Path)
            {
                Mode = BindingMode.OneWay,
                StringFormat = b.StringFormat,
                Converter = b.Converter,
                ConverterParameter = b.ConverterParameter,
                ConverterCulture = b.ConverterCulture
            };
        }
        return Binding;
    }

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
        var text = new TextBlock { TextAlignment = TextAlignment, Margin = new Thickness(2, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center };
        if (Binding != null)
            BindingOperations.SetBinding(text, TextBlock.TextProperty, CellBinding(true));
        return text;
    }

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
        var box = new TextBox { TextAlignment = TextAlignment, BorderThickness = new Thickness(0), Padding = new Thickness(0) };
        if (Binding != null)
            BindingOperations.SetBinding(box, TextBox.TextProperty, Binding);
        return box;
    }

    protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
    {
        if (editingElement is TextBox box)
        {
            box.Focus();
            box.SelectAll();
            return box.Text;
        }
        return base.PrepareCellForEdit(editingElement, editingEventArgs);
    }
}

public class GridTextColumn : GridColumn
{
}

public class GridNumericColumn : GridColumn
{
    public GridNumericColumn()
    {
        TextAlignment = TextAlignment.Right;
    }

    public static readonly DependencyProperty NumberDecimalDigitsProperty =
        DependencyProperty.Register(nameof(NumberDecimalDigits), typeof(int), typeof(GridNumericColumn), new PropertyMetadata(2, (d, _) => ((GridColumn)d).RefreshBindingOf()));
    public int NumberDecimalDigits
    {
        get => (int)GetValue(NumberDecimalDigitsProperty);
        set => SetValue(NumberDecimalDigitsProperty, value);
    }

    public static readonly DependencyProperty NumberGroupSeparatorProperty =
        DependencyProperty.Register(nameof(NumberGroupSeparator), typeof(string), typeof(GridNumericColumn), new PropertyMetadata(null, (d, _) => ((GridColumn)d).RefreshBindingOf()));
    public string NumberGroupSeparator
    {
        get => (string)GetValue(NumberGroupSeparatorProperty);
        set => SetValue(NumberGroupSeparatorProperty, value);
    }

    public static readonly DependencyProperty PatternProperty =
        DependencyProperty.Register(nameof(Pattern), typeof(NumberPattern), typeof(GridNumericColumn), new PropertyMetadata(NumberPattern.Numeric, (d, _) => ((GridColumn)d).RefreshBindingOf()));
    public NumberPattern Pattern
    {
        get => (NumberPattern)GetValue(PatternProperty);
        set => SetValue(PatternProperty, value);
    }

    public bool UseNativeCulture { get; set; }

    /// <summary>
    /// "N2" by default; "C2" for Currency and "P2" for Percent (the digits follow
    /// NumberDecimalDigits). An empty NumberGroupSeparator drops the thousands separator.
    /// </summary>
    protected override void ConfigureBinding(Binding binding)
    {
        var letter = Pattern switch { NumberPattern.Currency => "C", NumberPattern.Percent => "P", _ => "N" };
        if (NumberGroupSeparator != null)
        {
            var culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            culture.NumberFormat.NumberGroupSeparator = NumberGroupSeparator;
            culture.NumberFormat.CurrencyGroupSeparator = NumberGroupSeparator;
            culture.NumberFormat.PercentGroupSeparator = NumberGroupSeparator;
            binding.ConverterCulture = culture;
        }
        binding.StringFormat = "{0:" + letter + NumberDecimalDigits + "}";
    }
}

/// <summary>A numeric column for quantities.</summary>
public class GridQuantityTextBoxColumn : GridNumericColumn
{
}

public class GridDateTimeColumn : GridColumn
{
    public static readonly DependencyProperty PatternProperty =
        DependencyProperty.Register(nameof(Pattern), typeof(DateTimePattern), typeof(GridDateTimeColumn), new PropertyMetadata(DateTimePattern.ShortDate, (d, _) => ((GridColumn)d).RefreshBindingOf()));
    public DateTimePattern Pattern
    {
        get => (DateTimePattern)GetValue(PatternProperty);
        set => SetValue(PatternProperty, value);
    }

    public static readonly DependencyProperty CustomPatternProperty =
        DependencyProperty.Register(nameof(CustomPattern), typeof(string), typeof(GridDateTimeColumn), new PropertyMetadata(null, (d, _) => ((GridColumn)d).RefreshBindingOf()));
    public string CustomPattern
    {
        get => (string)GetValue(CustomPatternProperty);
        set => SetValue(CustomPatternProperty, value);
    }

    public static readonly DependencyProperty FormatStringProperty =
        DependencyProperty.Register(nameof(FormatString), typeof(string), typeof(GridDateTimeColumn), new PropertyMetadata(null, (d, _) => ((GridColumn)d).RefreshBindingOf()));
    public string FormatString
    {
        get => (string)GetValue(FormatStringProperty);
        set => SetValue(FormatStringProperty, value);
    }

    public bool ShowDateTimePicker { get; set; } = true;
    public bool UseNativeCulture { get; set; }
    public DateTimePickerMode PickerMode { get; set; }
    public DateTimePickerMode PickerStartMode { get; set; }

    /// <summary>
    /// FormatString wins; else CustomPattern when Pattern is CustomPattern; else the short date and
    /// time ("g") for DateTime, or the short date ("d").
    /// </summary>
    protected override void ConfigureBinding(Binding binding)
    {
        var format = !string.IsNullOrEmpty(FormatString) ? FormatString
            : Pattern == DateTimePattern.CustomPattern && !string.IsNullOrEmpty(CustomPattern) ? CustomPattern
            : Pattern == DateTimePattern.DateTime ? "g"
            : "d";
        binding.StringFormat = "{0:" + format + "}";
    }

    /// <summary>
    /// The editor is WPF's DatePicker, which sets only a date, so a value picked there has no time
    /// of day. PickerMode, PickerStartMode and UseNativeCulture are not read here, unlike
    /// Syncfusion, which edits these cells with its own date-time editor.
    /// </summary>
    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
        if (!ShowDateTimePicker)
            return base.GenerateEditingElement(cell, dataItem);
        var picker = new DatePicker();
        if (Binding is Binding b)
            BindingOperations.SetBinding(picker, DatePicker.SelectedDateProperty, new Binding(b.Path.Path) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = b.UpdateSourceTrigger });
        return picker;
    }
}

public enum DateTimePickerMode
{
    Day,
    Month,
    Year,
}

/// <summary>A date column.</summary>
public class GridDateColumn : GridDateTimeColumn
{
}

public class GridCheckBoxColumn : GridColumn
{
    public bool AllowClearingCheckBox { get; set; }
    public bool HeaderCheckBox { get; set; }

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
        var check = new CheckBox { IsHitTestVisible = false, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, IsThreeState = AllowClearingCheckBox };
        if (Binding != null)
            BindingOperations.SetBinding(check, System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, CellBinding(true));
        return check;
    }

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
        var check = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, IsThreeState = AllowClearingCheckBox };
        if (Binding != null)
            BindingOperations.SetBinding(check, System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, Binding);
        return check;
    }
}

public class GridTemplateColumn : GridColumn
{
    public static readonly DependencyProperty CellTemplateProperty =
        DependencyProperty.Register(nameof(CellTemplate), typeof(DataTemplate), typeof(GridTemplateColumn), new PropertyMetadata(null));
    public DataTemplate CellTemplate
    {
        get => (DataTemplate)GetValue(CellTemplateProperty);
        set => SetValue(CellTemplateProperty, value);
    }

    public static readonly DependencyProperty EditTemplateProperty =
        DependencyProperty.Register(nameof(EditTemplate), typeof(DataTemplate), typeof(GridTemplateColumn), new PropertyMetadata(null));
    public DataTemplate EditTemplate
    {
        get => (DataTemplate)GetValue(EditTemplateProperty);
        set => SetValue(EditTemplateProperty, value);
    }

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        => new ContentPresenter { Content = dataItem, ContentTemplate = CellTemplate };

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        => new ContentPresenter { Content = dataItem, ContentTemplate = EditTemplate ?? CellTemplate };
}

/// <summary>
/// Shows the value (or ContentDisplayString) as a hyperlink; a click runs Command with the data
/// item, unless CancelNavigationCommand can run for it.
/// </summary>
public class GridHyperlinkColumn : GridColumn
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(GridHyperlinkColumn), new PropertyMetadata(null));
    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public static readonly DependencyProperty CancelNavigationCommandProperty =
        DependencyProperty.Register(nameof(CancelNavigationCommand), typeof(ICommand), typeof(GridHyperlinkColumn), new PropertyMetadata(null));
    public ICommand CancelNavigationCommand
    {
        get => (ICommand)GetValue(CancelNavigationCommandProperty);
        set => SetValue(CancelNavigationCommandProperty, value);
    }

    public static readonly DependencyProperty ContentDisplayStringProperty =
        DependencyProperty.Register(nameof(ContentDisplayString), typeof(string), typeof(GridHyperlinkColumn), new PropertyMetadata(null));
    public string ContentDisplayString
    {
        get => (string)GetValue(ContentDisplayStringProperty);
        set => SetValue(ContentDisplayStringProperty, value);
    }

    public bool AllowEdit
    {
        get => AllowEditing;
        set => AllowEditing = value;
    }

    /// <summary>
    /// A click only runs Command (or stops at CancelNavigationCommand); the cell's text is never
    /// opened as a link, unlike Syncfusion, which opens the link itself.
    /// </summary>
    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
        var link = new Hyperlink();
        if (!string.IsNullOrEmpty(ContentDisplayString))
            link.Inlines.Add(new Run(ContentDisplayString));
        else
        {
            var run = new Run();
            if (Binding != null)
                BindingOperations.SetBinding(run, Run.TextProperty, CellBinding(true));
            link.Inlines.Add(run);
        }
        link.Click += (_, _) =>
        {
            if (CancelNavigationCommand?.CanExecute(dataItem) == true)
                return;
            if (Command?.CanExecute(dataItem) == true)
                Command.Execute(dataItem);
        };
        return new TextBlock(link) { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 2, 0) };
    }
}

internal static class GridColumnExtensions
{
    /// <summary>Rebuilds the binding after a format setting changed.</summary>
    public static void RefreshBindingOf(this GridColumn column) => column.RefreshBindingInternal();
}

/// <summary>Per-column cell margins used when the grid sizes its columns.</summary>
public static class ColumnSizerBase<T> where T : SfDataGrid
{
    public static void SetMargin(DataGridColumn column, Thickness margin)
    {
        if (column is GridColumn gridColumn)
        {
            var style = new Style(typeof(DataGridCell), gridColumn.CellStyle);
            style.Setters.Add(new Setter(Control.PaddingProperty, margin));
            gridColumn.CellStyle = style;
        }
    }
}
