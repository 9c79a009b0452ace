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
        // Numbers are written in the current culture. FromCsv reads them with the current-culture
        // TryParse, so text written under one culture is read back under the same one.
        return string.Empty + Height.ToString(System.Globalization.CultureInfo.CurrentCulture) + "," + Width.ToString(System.Globalization.CultureInfo.CurrentCulture) + "," +
            Top.ToString(System.Globalization.CultureInfo.CurrentCulture) + "," + Left.ToString(System.Globalization.CultureInfo.CurrentCulture) + "," + CogWindowState.ToString();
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
        _ = double.TryParse(csvvalues[0], out Height);
        _ = double.TryParse(csvvalues[1], out Width);
        _ = double.TryParse(csvvalues[2], out Top);
        _ = double.TryParse(csvvalues[3], out Left);
        _ = Enum.TryParse(csvvalues[4], out CogWindowState);
    }
}
