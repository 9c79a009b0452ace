// Stand-in for Syncfusion.Windows.PropertyGrid.PropertyGrid (Syncfusion.PropertyGrid.Wpf): lists
// the public properties of SelectedObject, except those named in HidePropertiesCollection, each
// with an editor bound to it (a check box for bool, a combo box for an enum, else a text box).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Syncfusion.Windows.PropertyGrid;

public class PropertyGrid : ScrollViewer
{
    private readonly Grid _rows = new() { Margin = new Thickness(2) };

    public PropertyGrid()
    {
        _rows.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        _rows.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        Content = _rows;
        VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        HidePropertiesCollection = new ObservableCollection<string>();
        HidePropertiesCollection.CollectionChanged += (_, _) => Rebuild();
    }

    public ObservableCollection<string> HidePropertiesCollection { get; }

    public static readonly DependencyProperty SelectedObjectProperty =
        DependencyProperty.Register(nameof(SelectedObject), typeof(object), typeof(PropertyGrid), new PropertyMetadata(null, (d, _) => ((PropertyGrid)d).Rebuild()));
    public object SelectedObject
    {
        get => GetValue(SelectedObjectProperty);
        set => SetValue(SelectedObjectProperty, value);
    }

    private void Rebuild()
    {
        _rows.Children.Clear();
        _rows.RowDefinitions.Clear();
        if (SelectedObject == null)
            return;
        var properties = TypeDescriptor.GetProperties(SelectedObject).Cast<PropertyDescriptor>()
            .Where(p => p.IsBrowsable && !HidePropertiesCollection.Contains(p.Name))
            .OrderBy(p => p.Category).ThenBy(p => p.DisplayName);
        foreach (var property in properties)
        {
            var row = _rows.RowDefinitions.Count;
            _rows.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var label = new TextBlock { Text = property.DisplayName, Margin = new Thickness(2, 2, 8, 2), VerticalAlignment = VerticalAlignment.Center, ToolTip = property.Description };
            Grid.SetRow(label, row);
            _rows.Children.Add(label);
            var editor = EditorFor(property);
            Grid.SetRow(editor, row);
            Grid.SetColumn(editor, 1);
            _rows.Children.Add(editor);
        }
    }

    /// <summary>
    /// Only three editors exist here: a check box for bool, a combo box of the enum's values, and a
    /// text box for every other type. Syncfusion's grid, unlike this stub, has its own editors for
    /// numbers, dates and colors.
    /// </summary>
    private FrameworkElement EditorFor(PropertyDescriptor property)
    {
        var binding = new Binding(property.Name) { Source = SelectedObject, Mode = property.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay };
        var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
        FrameworkElement editor;
        if (type == typeof(bool))
        {
            editor = new CheckBox { IsEnabled = !property.IsReadOnly, VerticalAlignment = VerticalAlignment.Center };
            editor.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, binding);
        }
        else if (type.IsEnum)
        {
            editor = new ComboBox { ItemsSource = Enum.GetValues(type), IsEnabled = !property.IsReadOnly };
            editor.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, binding);
        }
        else
        {
            editor = new TextBox { IsReadOnly = property.IsReadOnly };
            editor.SetBinding(TextBox.TextProperty, binding);
        }
        editor.Margin = new Thickness(2);
        return editor;
    }
}
