using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using CogUiFramework.CogUiBase;
using Microsoft.Data.SqlClient;
using WelraBex.Modules.HumanResources;

namespace WelraBex.Modules.HumanResources;

/// <summary>
/// Turns header text into a column width, measured in the system message font.
/// </summary>
public class ColumnWidthConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // If the value is a data grid, calculate the width of the parameter text.
        if (value is CogDataGrid grid)
        {
            if (parameter is string text)
            {
                // The DPI scale lets FormattedText measure in device-independent units that match
                // the grid's monitor.
                var dpiScale = VisualTreeHelper.GetDpi(grid);

                var formattedText = new FormattedText(
                    text,
                    System.Globalization.CultureInfo.GetCultureInfo("en-us"), // Culture for text formatting
                    FlowDirection.LeftToRight,
                    new Typeface(
                        SystemFonts.MessageFontFamily,
                        SystemFonts.MessageFontStyle,
                        SystemFonts.MessageFontWeight,
                        FontStretches.Normal), // Typeface for text
                    SystemFonts.MessageFontSize, // Font size
                    Brushes.Black, // Text color
                    dpiScale.PixelsPerDip
                );
                // Measured width plus 12 units of padding, so the header text does not touch the
                // column edges.
                return formattedText.WidthIncludingTrailingWhitespace + 12; // Add padding for aesthetic spacing
            }
            // When no text is passed as the parameter, the grid itself is returned and is not
            // converted to a width.
            return value ?? SystemFonts.MessageFontSize;
        }
        return value ?? SystemFonts.MessageFontSize; // Default behavior for other bindings
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Only used for one-way width bindings.
        throw new NotSupportedException("ConvertBack is not supported.");
    }
}
