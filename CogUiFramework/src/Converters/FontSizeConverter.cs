/*
 * Scales a double font size by a factor picked from a string binding parameter, and divides by the
 * same factor when converting back, so a round trip returns the starting size.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace CogUiFramework.Converters
{
    public class FontSizeConverter : IValueConverter
    {
        /// <summary>
        /// Matching ignores case; any unlisted key, "medium" included, yields 1.0 and leaves the
        /// size unchanged.
        /// </summary>
        private static double ChooseScaleFactor(string sizeStr)
        {
            // Nice symmetric scale:
            //   tiny        0.5
            //   smallest    2/3
            //   smaller     0.8
            //     medium ==   
            //   bigger      1.25
            //   biggest     1.5
            //   extreme     2.0
            return sizeStr.ToLowerInvariant() switch
            {
                "tiny" => 0.5,
                "smallest" => 2.0 / 3.0,
                "smaller" => 0.8,
                //        medium
                "bigger" => 1.25,
                "biggest" => 1.5,
                "extreme" => 2.0,
                "menuitem" => 5.4,
                _ => 1.0
            };
        }

        public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            double fontSize;

            // A non-string parameter or a non-double value is passed through unchanged rather than
            // scaled.
            if (parameter is string sizeStr &&
                value is double d)
            {
                fontSize = d;
            }
            else
                return value!;

            // For example, 12 with "bigger" gives 12 × 1.25 = 15, and 10 with "menuitem" gives 54.
            double scale = ChooseScaleFactor(sizeStr);

            // Convert font size to scaled
            return fontSize * scale;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            double fontSize;

            if (parameter is string sizeStr &&
                value is double d)
            {
                fontSize = d;
            }
            else
                return value!;

            // Dividing undoes Convert: 15 with "bigger" gives 15 / 1.25 = 12.
            double scale = ChooseScaleFactor(sizeStr);

            // Back-convert font size used as base to reference size
            return fontSize / scale;
        }
    }
}
