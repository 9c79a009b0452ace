using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CogUiFramework.Converters
{
    public class BooleanInverterConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Rejecting other target types sends the binding UnsetValue through the catch
                // below rather than a wrong-typed value.
                if (targetType != typeof(bool) && targetType != typeof(bool?))
                {
                    throw new InvalidOperationException("The target must be a boolean");
                }

                // A null value converts to false, so null yields true.
                return !System.Convert.ToBoolean(value, culture); //>>>>> IMPORTANT: type bool? is accepted with this version and only this one
            }
            catch // If a problem occurs when converting, we return the DependencyProperty.UnsetValue to tell the binding target that no value is provided
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // No target type check on the way back, so any value that converts to a boolean is
                // accepted.
                return !System.Convert.ToBoolean(value, culture);
            }
            catch // If a problem occurs when converting, we return the DependencyProperty.UnsetValue to tell the binding target that no value is provided
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
