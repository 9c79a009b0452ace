using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WelraBex.Modules.Equipment;

/// <summary>
/// Shows a code (an equipment code or a fleet vehicle id) as trimmed text; no value shows as empty
/// text. The vehicle assignment window's resource "CodeConverter".
/// </summary>
public class CodeConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value?.ToString()?.Trim() ?? string.Empty;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => Binding.DoNothing;
}

/// <summary>
/// Joins the bound values' texts with a space, leaving out empty ones: category "TRUCK" and code
/// "12" show as "TRUCK 12". The vehicle assignment window's resource "JoinTextConverter".
/// </summary>
public class JoinTextConverter : IMultiValueConverter
{
    public object Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
        => string.Join(" ", values.Where(v => v is not null && v != DependencyProperty.UnsetValue)
            .Select(v => v!.ToString()?.Trim())
            .Where(s => !string.IsNullOrEmpty(s)));

    public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        => targetTypes.Select(_ => Binding.DoNothing).ToArray();
}
