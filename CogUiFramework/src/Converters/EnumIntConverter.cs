/*
 * Converts between an enum member and its name or number, using the enum Type passed as the
 * binding parameter; when the parameter is not a Type, or the value is null or empty, Convert
 * gives null and ConvertBack gives 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CogUiFramework.Converters
{
    public class EnumIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Enum? retVal = null;
            var name = value?.ToString();
            // Enum.Parse accepts a member name or a numeric string, so an int 2 becomes "2" and
            // then the member whose value is 2; an unknown name throws.
            if (parameter is Type t && !string.IsNullOrEmpty(name))
            {
                retVal = (Enum)Enum.Parse(t, name);
            }

            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var ret = 0;
            var name = value?.ToString();
            if (parameter is Type t && !string.IsNullOrEmpty(name))
            {
                ret = (int)Enum.Parse(t, name);
            }

            return ret;
        }
    }
}
