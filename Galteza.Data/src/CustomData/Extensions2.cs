/*
 * Formats identifiers and money for fixed-width output. Dashes and parentheses are stripped, and
 * nine-digit strings are regrouped as NN-NNNNNNN or NNN-NN-NNNN. ZIP text is split into a
 * five-character base and the rest, decimal amounts become whole-cent strings, and an int gets a
 * doubled-alternate-digit sum.
 */
using System.Text;
using Galteza.Data.Extensions;

namespace Galteza.Data.CustomData;

public static class NumberFormatExtensions
{
    public static string? ToEin(this string original)
    {
        // Parsing to long drops leading zeros, so "01-2345678" becomes 12345678, which has eight
        // digits, and the original text comes back unchanged; "123456789" becomes "12-3456789".
        var isValidNumber = long.TryParse(original.FixSsn(), out var result);
        if (isValidNumber == false) return original;


        var fixedString = result.ToString();

        return fixedString.Length == 9 ? $"{fixedString[..2]}-{fixedString[2..]}" : original;
    }

    public static string ToSsn(this string? original)
    {
        var isValidNumber = long.TryParse(original.FixSsn(), out var result);
        // A null input makes FixSsn return null and TryParse fail, so null comes back.
        if (isValidNumber == false) return original;


        var fixedString = result.ToString();
        if (fixedString.Length != 9) return original;

        var newNumber = new StringBuilder(11);
        newNumber.Append(fixedString.AsSpan(0, 3));
        newNumber.Append('-');
        newNumber.Append(fixedString.AsSpan(3, 2));
        newNumber.Append('-');
        newNumber.Append(fixedString.AsSpan(5, 4));
        return newNumber.ToString();
    }

    public static string? FixSsn(this string? original) => original?.NotNull().Replace("-", null);

    /// <summary>
    /// Spaces are kept, so "(12) 34-56" becomes "12 3456".
    /// </summary>
    public static string? FixPhone(this string? original) => original?.NotNull().Replace("-", null).Replace("(", null).Replace(")", null);

    /// <summary>
    /// Returns the first five characters once dashes are removed. Input shorter than five
    /// characters, such as an empty foreign ZIP, is padded with spaces to five.
    /// </summary>
    public static string? ZipBase(this string? original) => original?.NotNull().Replace("-", null).TrimAndPadRight(5);

    /// <summary>
    /// The length test runs on the text before dashes are removed: "12345-6789" has length 10,
    /// loses its dash to become "123456789", and returns "6789". Null, or text of five characters
    /// or fewer, gives an empty string.
    /// </summary>
    public static string ZipExtension(this string? original) => original?.Length > 5 ? original.NotNull().Replace("-", null).Substring(5) : string.Empty;

    /// <summary>
    /// Scales to cents and rounds to a whole number: 1234.567 becomes 123456.7 and then "123457"; a
    /// negative amount keeps its minus sign.
    /// </summary>
    public static string ToElectronicFormat(this decimal value) => (value * 100).ToString("0"); // "round off to whole number, right justified, incorrect filler is OK" 

    public static int GetCheckSum(this int pinNum)
    {
        // Digits are taken from the right: those at even positions counting from 0 are kept, and
        // the others are doubled, with a two-digit product reduced to the sum of its digits. For
        // 1234 the digits give 4, 3→6, 2, 1→2, sum 14; for 58 they give 8, 5→10→1, sum 9.
        var pinLength = Math.Abs(pinNum).ToString().Length;
        var digitValues = new int[pinLength];

        for (var i = 0; i < pinLength; i++)
        {
            var returnNum = 0;
            if (i % 2 == 0)
            {
                returnNum = pinNum % 10;
            }
            else
            {
                returnNum = (pinNum % 10) * 2;
                if (returnNum >= 10)
                {
                    returnNum = returnNum / 10 + returnNum % 10;
                }
            }

            digitValues[pinLength - (1 + i)] = returnNum;
            pinNum = pinNum / 10;
        }

        return digitValues.Sum();
    }
}
