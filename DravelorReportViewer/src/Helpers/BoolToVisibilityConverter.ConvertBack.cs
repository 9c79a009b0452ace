using System;
using System.Windows;

namespace DravelorReportViewer.Helpers
{
    public partial class BoolToVisibilityConverter
    {
        /// <summary>
        /// Visible gives true, Hidden or Collapsed false; "Invert" in the parameter flips it, as in
        /// Convert.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var invert = false;
            if (parameter != null)
            {
                var parameters = parameter.ToString().ToUpperInvariant().Split(',');
                invert = Array.Exists(parameters, part => part == "INVERT");
            }

            return (value is Visibility visibility && visibility == Visibility.Visible) ^ invert;
        }
    }
}
