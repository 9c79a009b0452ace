/*
 * Inverts a bool for WPF bindings in both directions; any value or target type it cannot handle
 * gives DependencyProperty.UnsetValue instead of an exception.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DravelorReportViewer.Helpers
{
    public class BooleanInverterConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only Convert checks the target type; a non-bool target throws here, and the
                // catch below turns that into UnsetValue.
                if (targetType != typeof(bool) && targetType != typeof(bool?))
                    throw new InvalidOperationException("The target must be a boolean");

                return !System.Convert.ToBoolean(value, culture);
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return !System.Convert.ToBoolean(value, culture);
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
