/*
 * Fixes a string to an exact width by padding the right with spaces or cutting the end.
 */
namespace WelraBex.Common;

public class TrimAndPad
{
    public static string TrimAndPadRight(string? original, int length)
    {
        var str = original;
        if (original is null) str = string.Empty;
        const char c = ' ';

        // "abcdef" at length 4 gives "abcd", and null at length 3 gives three spaces.
        return str.PadRight(length, c).Substring(0, length);
    }
}
