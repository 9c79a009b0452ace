/*
 * Converts an enum value to the text of its DescriptionAttribute when one is present and
 * non-empty, and otherwise to the value's name; conversions to any type other than string go to
 * the base EnumConverter.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Galteza.Data.Converters;

public class EnumDescriptionTypeConverter : EnumConverter
{
    public EnumDescriptionTypeConverter(Type type) : base(type)
    {
    }

    public override object ConvertTo(
        ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
    {
        if (destinationType != typeof(string)) return base.ConvertTo(context, culture, value, destinationType);
        if (value == null) return string.Empty;

        // A combined flags value such as "A, B" names no single field, so GetField returns null
        // and the result is an empty string.
        var fieldInfo = value.GetType().GetField(value.ToString() ?? string.Empty);

        if (fieldInfo == null) return string.Empty;

        var attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

        return attributes.Length > 0 && !string.IsNullOrEmpty(attributes[0].Description)
            ? attributes[0].Description
            : value.ToString();
    }
}
