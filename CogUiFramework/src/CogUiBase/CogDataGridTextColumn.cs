using System.Windows;
using System.Windows.Controls;

namespace CogUiFramework.CogUiBase;

/// <summary>
/// Column for a text field of a Wahoo table: WahooField names the field (and stands as the
/// MappingName when none is given), TextMode filters what may be typed into a cell.
/// </summary>
public class CogDataGridTextColumn : CogDataColumn
{
    public static readonly DependencyProperty WahooFieldProperty = DependencyProperty.Register(nameof(WahooField), typeof(string),
        typeof(CogDataGridTextColumn), new PropertyMetadata(null, OnWahooFieldChanged));
    public string WahooField
    {
        get => (string)GetValue(WahooFieldProperty);
        set => SetValue(WahooFieldProperty, value);
    }

    public static readonly DependencyProperty TextModeProperty = DependencyProperty.Register(nameof(TextMode), typeof(CogTextMode),
        typeof(CogDataGridTextColumn), new PropertyMetadata(CogTextMode.Text));
    public CogTextMode TextMode
    {
        get => (CogTextMode)GetValue(TextModeProperty);
        set => SetValue(TextModeProperty, value);
    }

    /// <summary>Place of the column in the tab order of the edit fields that mirror the row.</summary>
    public static readonly DependencyProperty TabIndexProperty = DependencyProperty.Register(nameof(TabIndex), typeof(int),
        typeof(CogDataGridTextColumn), new PropertyMetadata(int.MaxValue));
    public int TabIndex
    {
        get => (int)GetValue(TabIndexProperty);
        set => SetValue(TabIndexProperty, value);
    }

    private static void OnWahooFieldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var column = (CogDataGridTextColumn)d;
        if (string.IsNullOrEmpty(column.MappingName) && e.NewValue is string field)
            column.MappingName = field;
    }

    protected override void PrepareEditingTextBox(TextBox box)
    {
        base.PrepareEditingTextBox(box);
        CogTextModeFilter.Attach(box, () => TextMode);
    }
}
