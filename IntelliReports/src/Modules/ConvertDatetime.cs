/*
 * Parses a string into a DateTime with the invariant culture, so the result does not depend on the
 * user's locale.
 */
namespace IntelliReports.Modules
{
    public static class ConvertDatetime
    {
        public static DateTime ToDateTime(this string s)
        {
            return DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
