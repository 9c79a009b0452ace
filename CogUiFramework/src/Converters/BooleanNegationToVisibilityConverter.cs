using System.Windows.Data;
using System.Windows;
using System;
using System.Globalization;
using System.Windows.Controls;

namespace CogUiFramework.Converters
{
    public class BooleanNegationToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // Anything that is not a bool, including null, counts as false and shows the element.
            return (!(value is bool) || (bool)value == false) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // Hidden and Collapsed both map back to true, so a round trip from true is lossless
            // but not from non-bool input.
            return (value is Visibility && ((Visibility)value) != Visibility.Visible);
        }
    }
}
