using System;
using System.Windows;

namespace CogUiFramework.CogUiBase.CogWindow;

public class WindowLocationState
{
    public double Height;
    public double Width;
    public double Top;
    public double Left;
    public WindowState CogWindowState;

    public string ToCsv()
    {
        // Numbers are written in the invariant culture, and FromCsv reads them the same way. A
        // decimal-comma culture would put extra commas in the line, and it would never be read back.
        return string.Empty + Height.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Width.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
            Top.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Left.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + CogWindowState.ToString();
    }

    public void FromCsv(string csvline)
    {
        string[] csvvalues = csvline.Split(',');
        // A line without exactly five fields leaves every field unchanged.
        if( csvvalues.Length != 5 )
        {
            return;
        }

        // A field that fails to parse becomes 0, or WindowState.Normal for the state, because
        // TryParse sets its out value to default on failure.
        _ = double.TryParse(csvvalues[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out Height);
        _ = double.TryParse(csvvalues[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out Width);
        _ = double.TryParse(csvvalues[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out Top);
        _ = double.TryParse(csvvalues[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out Left);
        _ = Enum.TryParse(csvvalues[4], out CogWindowState);
    }
}
