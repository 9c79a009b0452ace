// Stand-ins for Syncfusion.Windows.Shared.DoubleTextBox, IntegerTextBox and CurrencyTextBox
// (Syncfusion.Shared.WPF): TextBoxes with a typed Value that follows the text. The text is parsed
// when it changes and written back formatted when focus leaves; ValueChanged is raised as the
// Syncfusion controls do, with the dependency-property change arguments.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Shared;

public abstract class NumberTextBoxBase : TextBox
{
    private bool _updating;

    public static readonly DependencyProperty UseNullOptionProperty =
        DependencyProperty.Register(nameof(UseNullOption), typeof(bool), typeof(NumberTextBoxBase), new PropertyMetadata(false));
    public bool UseNullOption
    {
        get => (bool)GetValue(UseNullOptionProperty);
        set => SetValue(UseNullOptionProperty, value);
    }

    public static readonly DependencyProperty CultureProperty =
        DependencyProperty.Register(nameof(Culture), typeof(CultureInfo), typeof(NumberTextBoxBase), new PropertyMetadata(CultureInfo.CurrentCulture, OnFormatChanged));
    public CultureInfo Culture
    {
        get => (CultureInfo)GetValue(CultureProperty);
        set => SetValue(CultureProperty, value);
    }

    public static readonly DependencyProperty NumberDecimalDigitsProperty =
        DependencyProperty.Register(nameof(NumberDecimalDigits), typeof(int), typeof(NumberTextBoxBase), new PropertyMetadata(-1, OnFormatChanged));
    public int NumberDecimalDigits
    {
        get => (int)GetValue(NumberDecimalDigitsProperty);
        set => SetValue(NumberDecimalDigitsProperty, value);
    }

    /// <summary>Raised after Value changed, with the old and new value.</summary>
    public event PropertyChangedCallback ValueChanged;

    protected abstract object BoxedValue { get; set; }
    protected abstract object BoxedNullValue { get; }
    protected abstract bool TryParse(string text, out object value);
    protected abstract string Format(object value);

    protected static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var box = (NumberTextBoxBase)d;
        if (!box._updating)
        {
            box._updating = true;
            box.Text = e.NewValue == null ? string.Empty : box.Format(e.NewValue);
            box._updating = false;
        }
        box.ValueChanged?.Invoke(d, e);
    }

    private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var box = (NumberTextBoxBase)d;
        if (box.BoxedValue != null && !box.IsKeyboardFocusWithin)
            box.RefreshText();
    }

    private void RefreshText()
    {
        _updating = true;
        Text = BoxedValue == null ? string.Empty : Format(BoxedValue);
        _updating = false;
    }

    /// <summary>
    /// Any typed text is accepted, and text that does not parse leaves Value as it was until focus
    /// leaves and the text is rewritten from Value, whereas Syncfusion's number boxes refuse
    /// keystrokes that do not fit a number.
    /// </summary>
    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        if (_updating)
            return;
        _updating = true;
        try
        {
            if (string.IsNullOrWhiteSpace(Text))
                BoxedValue = UseNullOption ? BoxedNullValue : TryParse("0", out var zero) ? zero : null;
            else if (TryParse(Text, out var value))
                BoxedValue = value;
        }
        finally
        {
            _updating = false;
        }
    }

    protected override void OnLostFocus(RoutedEventArgs e)
    {
        base.OnLostFocus(e);
        RefreshText();
    }
}

public class DoubleTextBox : NumberTextBoxBase
{
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(double?), typeof(DoubleTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValuePropertyChanged));
    public double? Value
    {
        get => (double?)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public static readonly DependencyProperty NullValueProperty =
        DependencyProperty.Register(nameof(NullValue), typeof(double?), typeof(DoubleTextBox), new PropertyMetadata(null));
    public double? NullValue
    {
        get => (double?)GetValue(NullValueProperty);
        set => SetValue(NullValueProperty, value);
    }

    public static readonly DependencyProperty MinValueProperty =
        DependencyProperty.Register(nameof(MinValue), typeof(double), typeof(DoubleTextBox), new PropertyMetadata(double.MinValue));
    public double MinValue
    {
        get => (double)GetValue(MinValueProperty);
        set => SetValue(MinValueProperty, value);
    }

    public static readonly DependencyProperty MaxValueProperty =
        DependencyProperty.Register(nameof(MaxValue), typeof(double), typeof(DoubleTextBox), new PropertyMetadata(double.MaxValue));
    public double MaxValue
    {
        get => (double)GetValue(MaxValueProperty);
        set => SetValue(MaxValueProperty, value);
    }

    protected override object BoxedValue { get => Value; set => Value = (double?)value; }
    protected override object BoxedNullValue => NullValue;

    protected override bool TryParse(string text, out object value)
    {
        value = null;
        if (!double.TryParse(text, NumberStyles.Any, Culture, out var d))
            return false;
        value = Math.Min(Math.Max(d, MinValue), MaxValue);
        return true;
    }

    /// <summary>Fewest and most decimal places shown when NumberDecimalDigits is not set (-1: unset).</summary>
    public int MinimumNumberDecimalDigits { get; set; } = -1;
    public int MaximumNumberDecimalDigits { get; set; } = -1;

    /// <summary>
    /// NumberDecimalDigits places when set; else the places the value needs, kept between the
    /// minimum and maximum (two places when neither is set).
    /// </summary>
    protected override string Format(object value)
    {
        var number = (double)value;
        if (NumberDecimalDigits >= 0 || (MinimumNumberDecimalDigits < 0 && MaximumNumberDecimalDigits < 0))
            return number.ToString(NumberDecimalDigits >= 0 ? "N" + NumberDecimalDigits : "N2", Culture);
        var text = number.ToString("R", CultureInfo.InvariantCulture);
        var dot = text.IndexOf('.');
        var needed = dot < 0 || text.Contains('E') ? 0 : text.Length - dot - 1;
        var digits = Math.Max(MinimumNumberDecimalDigits < 0 ? 0 : MinimumNumberDecimalDigits, needed);
        if (MaximumNumberDecimalDigits >= 0)
            digits = Math.Min(digits, MaximumNumberDecimalDigits);
        return number.ToString("N" + digits, Culture);
    }
}

public class IntegerTextBox : NumberTextBoxBase
{
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(long?), typeof(IntegerTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValuePropertyChanged));
    public long? Value
    {
        get => (long?)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public static readonly DependencyProperty NullValueProperty =
        DependencyProperty.Register(nameof(NullValue), typeof(long?), typeof(IntegerTextBox), new PropertyMetadata(null));
    public long? NullValue
    {
        get => (long?)GetValue(NullValueProperty);
        set => SetValue(NullValueProperty, value);
    }

    public static readonly DependencyProperty MinValueProperty =
        DependencyProperty.Register(nameof(MinValue), typeof(long), typeof(IntegerTextBox), new PropertyMetadata(long.MinValue));
    public long MinValue
    {
        get => (long)GetValue(MinValueProperty);
        set => SetValue(MinValueProperty, value);
    }

    public static readonly DependencyProperty MaxValueProperty =
        DependencyProperty.Register(nameof(MaxValue), typeof(long), typeof(IntegerTextBox), new PropertyMetadata(long.MaxValue));
    public long MaxValue
    {
        get => (long)GetValue(MaxValueProperty);
        set => SetValue(MaxValueProperty, value);
    }

    protected override object BoxedValue { get => Value; set => Value = (long?)value; }
    protected override object BoxedNullValue => NullValue;

    protected override bool TryParse(string text, out object value)
    {
        value = null;
        if (!long.TryParse(text, NumberStyles.Any, Culture, out var l))
            return false;
        value = Math.Min(Math.Max(l, MinValue), MaxValue);
        return true;
    }

    protected override string Format(object value) => ((long)value).ToString(Culture);
}

public class CurrencyTextBox : NumberTextBoxBase
{
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(decimal?), typeof(CurrencyTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValuePropertyChanged));
    public decimal? Value
    {
        get => (decimal?)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public static readonly DependencyProperty NullValueProperty =
        DependencyProperty.Register(nameof(NullValue), typeof(decimal?), typeof(CurrencyTextBox), new PropertyMetadata(null));
    public decimal? NullValue
    {
        get => (decimal?)GetValue(NullValueProperty);
        set => SetValue(NullValueProperty, value);
    }

    protected override object BoxedValue { get => Value; set => Value = (decimal?)value; }
    protected override object BoxedNullValue => NullValue;

    /// <summary>Decimal places shown; -1 leaves it to the minimum and maximum (or the culture).</summary>
    public int CurrencyDecimalDigits { get; set; } = -1;
    public int MinimumCurrencyDecimalDigits { get; set; } = -1;
    public int MaximumCurrencyDecimalDigits { get; set; } = -1;
    public bool GroupSeperatorEnabled { get; set; } = true;

    /// <summary>
    /// Any parsed amount is kept as it is here, with no range check; Syncfusion's CurrencyTextBox
    /// also limits Value to its MinValue and MaxValue.
    /// </summary>
    protected override bool TryParse(string text, out object value)
    {
        value = null;
        if (!decimal.TryParse(text, NumberStyles.Any, Culture, out var m))
            return false;
        value = m;
        return true;
    }

    /// <summary>
    /// Currency text: CurrencyDecimalDigits places when set; else at least the minimum and at most
    /// the maximum places the value needs; without group separators when they are disabled.
    /// </summary>
    protected override string Format(object value)
    {
        var amount = (decimal)value;
        var format = (NumberFormatInfo)Culture.NumberFormat.Clone();
        if (!GroupSeperatorEnabled)
            format.CurrencyGroupSeparator = string.Empty;
        var digits = CurrencyDecimalDigits >= 0 ? CurrencyDecimalDigits : NumberDecimalDigits >= 0 ? NumberDecimalDigits : format.CurrencyDecimalDigits;
        if (CurrencyDecimalDigits < 0 && (MinimumCurrencyDecimalDigits >= 0 || MaximumCurrencyDecimalDigits >= 0))
        {
            var needed = BitConverter.GetBytes(decimal.GetBits(amount / 1.000000000000000000000000000000000m)[3])[2];
            digits = Math.Max(MinimumCurrencyDecimalDigits < 0 ? 0 : MinimumCurrencyDecimalDigits, needed);
            if (MaximumCurrencyDecimalDigits >= 0)
                digits = Math.Min(digits, MaximumCurrencyDecimalDigits);
        }
        return amount.ToString("C" + digits, format);
    }
}
