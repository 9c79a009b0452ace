/*
 * Small value helpers for month-end dates, rounding, blank-aware number text for PDFs, inclusive
 * range and array membership checks, and pointer offsets.
 */
using System.Collections;
using System.Linq;

namespace Galteza.Data.Extensions;

public static class Extensions
{
    /// <summary>
    /// For example, the 15th of February in a leap year moves back to the 1st, forward to the 1st
    /// of March, and one day back to the 29th. The time of day is kept.
    /// </summary>
    public static DateTime LastDayOfMonth(this DateTime date)
    {
	// Set the date to the first day of the next month, then subtract one day
	var nextMonth = date.AddDays(1 - date.Day).AddMonths(1);
	return nextMonth.AddDays(-1);
    }

    /// <summary>
    /// The default is banker's rounding, so 2.345 becomes 2.34 and 2.355 becomes 2.36.
    /// </summary>
    public static decimal Round(this decimal val, int decimals = 2,
	MidpointRounding rounding = MidpointRounding.ToEven) => Math.Round(val, decimals, rounding);

    public static string DecimalToStringForPdf(this decimal val, string format = "F2",
	bool printBlankOnEmpty = true)
    {
	if (!printBlankOnEmpty) {
	    return val.ToString(format);
	}
	// With printBlankOnEmpty set, zero prints as an empty string. The nullable overloads map null
	// to zero, so null prints blank as well.
	return val != 0 ? val.ToString(format) : string.Empty;
    }
	
    public static string DecimalToStringForPdf(this decimal? val, bool printBlankOnEmpty = true) =>
	DecimalToStringForPdf(val ?? 0, "F2", printBlankOnEmpty);

    public static string DecimalToStringForPdf(this decimal? val, string format,
	bool printBlankOnEmpty = true) => DecimalToStringForPdf(val ?? 0, format, printBlankOnEmpty);

    /// <summary>
    /// Both ends are inclusive and use the type's default comparer.
    /// </summary>
    public static bool IsBetween<T>(this T item, T start, T end) =>
	Comparer<T>.Default.Compare(item, start) >= 0 && Comparer<T>.Default.Compare(item, end) <= 0;

    public static bool IsInArray<T>(this T item, T[] values) => values.Contains(item);
    
    public static nint OffsetWith(this nint pointer, long offset)
    {
	return new IntPtr(pointer.ToInt64() + offset);
    }
}
