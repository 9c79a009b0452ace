/*
 * Number text box whose typing filter, focus-loss parsing and display formatting keep Text and
 * Value in step. Any change to Value or Decimals rewrites Text through ShowValue. Leaving the box
 * parses Text, rounds and clamps the result, stores it in Value, then shows it again.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CogUiFramework.CogUiBase.CogNumericTextBox;

/// <summary>
/// Text box for a number: Value (two-way by default) is the text read as a number rounded to
/// Decimals places, empty text is no value, and a number below MinValue is raised to it when the
/// box loses focus.
/// </summary>
public class CogNumericTextBox : TextBox
{
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(decimal?),
        typeof(CogNumericTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            (d, _) => ((CogNumericTextBox)d).ShowValue()));
    public decimal? Value
    {
        get => (decimal?)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(nameof(MinValue), typeof(decimal?),
        typeof(CogNumericTextBox), new PropertyMetadata(null));
    public decimal? MinValue
    {
        get => (decimal?)GetValue(MinValueProperty);
        set => SetValue(MinValueProperty, value);
    }

    /// <summary>
    /// Defaults to 2; a negative value is treated as 0 when rounding and formatting.
    /// </summary>
    public static readonly DependencyProperty DecimalsProperty = DependencyProperty.Register(nameof(Decimals), typeof(int),
        typeof(CogNumericTextBox), new PropertyMetadata(2, (d, _) => ((CogNumericTextBox)d).ShowValue()));
    public int Decimals
    {
        get => (int)GetValue(DecimalsProperty);
        set => SetValue(DecimalsProperty, value);
    }

    public CogNumericTextBox()
    {
        TextAlignment = TextAlignment.Right;
    }

    protected override void OnPreviewTextInput(TextCompositionEventArgs e)
    {
        var format = CultureInfo.CurrentCulture.NumberFormat;
        // Every character of the input must pass, or the whole input is dropped.
        foreach (var c in e.Text)
        {
            // Position is not checked, so text such as "1-2" can be typed; it then fails to parse
            // on focus loss and Value becomes null.
            var allowed = char.IsDigit(c)
                || (Decimals > 0 && format.NumberDecimalSeparator.Contains(c))
                || (format.NegativeSign.Contains(c) && (MinValue is null || MinValue < 0));
            if (!allowed)
            {
                e.Handled = true;
                return;
            }
        }
        base.OnPreviewTextInput(e);
    }

    protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        base.OnLostKeyboardFocus(e);
        decimal? value = null;
        // With Decimals 2, "3.456" becomes 3.46, and with MinValue 5, "3" becomes 5; empty or
        // unparseable text gives null.
        if (decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out var parsed))
        {
            // Math.Round rounds halves to even by default, so 2.345 becomes 2.34.
            parsed = Math.Round(parsed, Math.Max(0, Decimals));
            value = MinValue is { } min && parsed < min ? min : parsed;
        }
        Value = value;
        ShowValue();
    }

    private void ShowValue()
    {
        // For Decimals 2, 3.5 shows as "3.50" in the current culture; no value shows as empty
        // text.
        Text = Value?.ToString("F" + Math.Max(0, Decimals), CultureInfo.CurrentCulture) ?? string.Empty;
    }
}
