using System.Windows;
using System.Windows.Controls;

namespace CogUiFramework.CogUiBase;

/// <summary>
/// Text box of an edit panel beside a CogDataGrid: TextMode filters what may be typed or pasted,
/// Example shows a sample entry as the tool tip.
/// </summary>
public class CogDataGridTextBoxItem : TextBox
{
    public static readonly DependencyProperty TextModeProperty = DependencyProperty.Register(nameof(TextMode), typeof(CogTextMode),
        typeof(CogDataGridTextBoxItem), new PropertyMetadata(CogTextMode.Text));
    public CogTextMode TextMode
    {
        get => (CogTextMode)GetValue(TextModeProperty);
        set => SetValue(TextModeProperty, value);
    }

    public static readonly DependencyProperty ExampleProperty = DependencyProperty.Register(nameof(Example), typeof(string),
        typeof(CogDataGridTextBoxItem), new PropertyMetadata(string.Empty, OnExampleChanged));
    public string Example
    {
        get => (string)GetValue(ExampleProperty);
        set => SetValue(ExampleProperty, value);
    }

    public CogDataGridTextBoxItem()
    {
        CogTextModeFilter.Attach(this, () => TextMode);
    }

    private static void OnExampleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var box = (CogDataGridTextBoxItem)d;
        box.ToolTip = string.IsNullOrEmpty(e.NewValue as string) ? null : "Example: " + e.NewValue;
    }
}
