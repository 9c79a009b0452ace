// Stand-ins for Syncfusion.Windows.Controls.CellTemplateConverter and SfEditable
// (Syncfusion.SfGrid.WPF as the XAML names it): a converter that hands the value through, and an
// editable text box with suggestions from ItemsSource (by TextMemberPath).
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Syncfusion.Windows.Controls;

public class CellTemplateConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
}

public enum AutoCompleteMode
{
    None,
    Suggest,
    Append,
    SuggestAppend
}

public class SfEditable : ComboBox
{
    public SfEditable()
    {
        IsEditable = true;
        IsTextSearchEnabled = true;
    }

    public AutoCompleteMode AutoCompleteMode { get; set; }
    public bool ShowClearButton { get; set; }

    /// <summary>Path of the item property shown and searched.</summary>
    public string TextMemberPath
    {
        get => DisplayMemberPath;
        set
        {
            DisplayMemberPath = value;
            TextSearch.SetTextPath(this, value);
        }
    }
}
