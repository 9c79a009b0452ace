// Stand-in for Syncfusion.Windows.Controls.Input.SfMaskedEdit (Syncfusion.SfInput.WPF): a TextBox
// that lays typed characters into Mask ('0' '9' '#' digit, 'L' '?' letter, 'A' 'a' letter or
// digit, '&' 'C' any character; anything else is a literal) when focus leaves. Value is the masked
// text, converted to ValueDataType.
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Controls.Input;

public class SfMaskedEdit : TextBox
{
    private bool _updating;

    public static readonly DependencyProperty MaskProperty =
        DependencyProperty.Register(nameof(Mask), typeof(string), typeof(SfMaskedEdit), new PropertyMetadata(string.Empty));
    public string Mask
    {
        get => (string)GetValue(MaskProperty);
        set => SetValue(MaskProperty, value);
    }

    public static readonly DependencyProperty PromptCharProperty =
        DependencyProperty.Register(nameof(PromptChar), typeof(char), typeof(SfMaskedEdit), new PropertyMetadata('_'));
    public char PromptChar
    {
        get => (char)GetValue(PromptCharProperty);
        set => SetValue(PromptCharProperty, value);
    }

    public static readonly DependencyProperty ValueDataTypeProperty =
        DependencyProperty.Register(nameof(ValueDataType), typeof(Type), typeof(SfMaskedEdit), new PropertyMetadata(typeof(string)));
    public Type ValueDataType
    {
        get => (Type)GetValue(ValueDataTypeProperty);
        set => SetValue(ValueDataTypeProperty, value);
    }

    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(object), typeof(SfMaskedEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));
    public object Value
    {
        get => GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var edit = (SfMaskedEdit)d;
        if (edit._updating)
            return;
        edit._updating = true;
        edit.Text = edit.ApplyMask(Convert.ToString(e.NewValue) ?? string.Empty);
        edit._updating = false;
    }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        if (_updating)
            return;
        _updating = true;
        Value = ToValue(Text);
        _updating = false;
    }

    /// <summary>
    /// The mask is laid over the text only here, when focus leaves, so text stays unmasked while it
    /// is typed, unlike Syncfusion, which keeps the literals and prompt characters in place during
    /// input.
    /// </summary>
    protected override void OnLostFocus(RoutedEventArgs e)
    {
        base.OnLostFocus(e);
        var masked = ApplyMask(Text);
        if (masked == Text)
            return;
        _updating = true;
        Text = masked;
        Value = ToValue(masked);
        _updating = false;
    }

    private object ToValue(string text)
    {
        if (ValueDataType == null || ValueDataType == typeof(string))
            return text;
        try
        {
            return string.IsNullOrWhiteSpace(text) ? null : Convert.ChangeType(text, ValueDataType);
        }
        catch (FormatException)
        {
            return null;
        }
    }

    private static bool Accepts(char maskChar, char c) => maskChar switch
    {
        '0' or '9' or '#' => char.IsDigit(c),
        'L' or '?' => char.IsLetter(c),
        'A' or 'a' => char.IsLetterOrDigit(c),
        '&' or 'C' => true,
        _ => false
    };

    private static bool IsPlaceholder(char maskChar) => maskChar is '0' or '9' or '#' or 'L' or '?' or 'A' or 'a' or '&' or 'C';

    /// <summary>
    /// Lays the characters of text that fit the mask's placeholders into the mask, in order;
    /// placeholders left over show PromptChar. Example: mask "(000) 000-0000" and "5551234567"
    /// give "(555) 123-4567". Without a mask, or with no usable character, the text is returned.
    /// </summary>
    public string ApplyMask(string text)
    {
        if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(text))
            return text;
        var source = text.Where(c => Mask.Any(m => IsPlaceholder(m) && Accepts(m, c))).ToList();
        if (source.Count == 0)
            return text;
        var result = new StringBuilder();
        var next = 0;
        foreach (var m in Mask)
        {
            if (!IsPlaceholder(m))
            {
                result.Append(m);
                continue;
            }
            while (next < source.Count && !Accepts(m, source[next]))
                next++;
            result.Append(next < source.Count ? source[next++] : PromptChar);
        }
        return result.ToString();
    }
}
