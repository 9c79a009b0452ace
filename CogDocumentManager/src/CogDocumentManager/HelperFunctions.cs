/*
 * Independent static helpers that turn dates into strings, match file metadata against rows
 * already loaded in a table, and normalise whitespace. They share no state and need no call order.
 */
using Galteza.Data.Tables;

using System;
using System.Linq;
using System.Text.RegularExpressions;

using WahooORM;

namespace CogDocumentManager;
//-------------------------------------------------------------------------------------
public static partial class HelperFunctions
{
    /// <summary>
    /// Obfuscated password string that changes daily based on the current date.
    /// </summary>
    /// <param name="myDay">The date upon which the password is based</param>
    /// <returns></returns>
    public static string GetDailyPassword(DateTime myDay)
    {
        // Every word has at least five letters, so capitalIndex, which runs from 0 to 4, always
        // falls inside the chosen word.
        string[] assortedWords =
        [
            "festoon", "finagle", "acumen", "impetus", "wisdom", "quirky", "jetsam", "bastion", "kindle", "bibble", "dream",
            "scion", "magnate", "melange", "comfort", "sonder", "burgeon", "meldrop", "carouse", "myriad", "timorous",
            "nauseant", "dainty", "paradigm", "defile", "noisome", "visceral", "eschew", "fatuous", "wittol", "quire",
            "apricate", "acnestis", "belief", "bravery", "fiction", "justice"
        ];
        string[] numbersOrSymbols = ["!", "%", ":"];

        DateTime dateOffset = new(1970, 1, 1);
        // Counts whole days from dateOffset, dropping the time of day, so any moment within the
        // same day gives the same count.
        int daysSinceEpoc = (myDay - dateOffset).Days;
        // Each index is the same day count taken modulo a different length. For example, a count
        // of 13 gives symbol index 1, leading number 5 and capital index 3.
        int symbolIndex = daysSinceEpoc % numbersOrSymbols.Length;
        int leadingNumber = daysSinceEpoc % 8;
        int wordIndex = daysSinceEpoc % assortedWords.Length;
        int capitalIndex = daysSinceEpoc % 5;
        int endingNumber;

        string myWord = assortedWords[wordIndex];
        // Rebuilds the word with only the letter at capitalIndex upper-cased, so index 3
        // capitalises the fourth letter.
        string sillyWord = string.Concat(myWord.AsSpan(0, capitalIndex), myWord.Substring(capitalIndex, 1).ToUpper(), myWord.AsSpan(capitalIndex + 1));

        // The trailing digit follows the year, not the day count, so it changes only when the year
        // does.
        endingNumber = myDay.Year % 8;

        // Both numbers have 2 added, so each prints as a single digit from 2 to 9.
        return $"{leadingNumber + 2}{sillyWord}{numbersOrSymbols[symbolIndex]}{endingNumber + 2}";
    }
    //-------------------------------------------------------------------------------------
    public static string GetQuarterlyDirectory(DateTime entryDate)
    {
        // Month is always 1 to 12, so the empty default arm is never reached for a real DateTime.
        string quarter = entryDate.Month switch
        {
            1 or 2 or 3 => "1",
            4 or 5 or 6 => "2",
            7 or 8 or 9 => "3",
            10 or 11 or 12 => "4",
            _ => string.Empty,
        };

        // Year and quarter digit are joined with no separator, so an August entry gives the
        // four-digit year followed by 3.
        return $"{entryDate.Year}{quarter}";
    }

    /// <summary>
    /// Returns the id of the first row in metadataTable.Rows that matches all four values, or null
    /// when none does.
    /// </summary>
    public static int? HasDuplicates(string originalFilename, DateTime fileDate, long fileSize, int pageCount, WahooTable<DocumentFile> metadataTable)
    {
        // The filename comparison ignores case, but date, size and page count must be exactly
        // equal, so a file date differing by one second counts as a different file.
        DocumentFile? dupFile =
            metadataTable.Rows.FirstOrDefault(df =>
            string.Equals(df.OriginalFilename, originalFilename, StringComparison.OrdinalIgnoreCase) &&
            df.FileDate == fileDate &&
            df.FileSize == fileSize &&
            df.PageCount == pageCount
            );

        return dupFile?.DocumentFileId;
    }

    /// <summary>
    /// Replaces each run of whitespace with a single space.
    /// </summary>
    /// <param name="originalString"></param>
    /// <returns></returns>
    public static string RemoveExtraWhitespaces(string originalString)
    {
        // Null and empty input both return string.Empty, so callers never get null back.
        if (!string.IsNullOrEmpty(originalString))
        {
            return (WhiteSpaceRegex().Replace(originalString, " "));
        }
        else
            return string.Empty;
    }

    /// <summary>
    /// \s+ also matches tabs and line breaks. A leading or trailing run becomes one space instead
    /// of being trimmed.
    /// </summary>
    [GeneratedRegex(@"\s+")]
    private static partial Regex WhiteSpaceRegex();
}
