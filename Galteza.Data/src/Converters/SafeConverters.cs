/*
 * Turns strings into decimal, double, short, int, char, bool and DateTime without throwing. Each
 * method returns a fallback for null or empty input, and swallows any exception from the matching
 * Convert call to return the same fallback. The non-nullable versions fall back to 0, '\0' or
 * false, so a caller cannot tell a failed parse from a real zero or false; the decimal,
 * nullable-char and DateTime versions return null instead.
 */
namespace Galteza.Data.Converters
{
    public static class SafeConverters
    {
        public static decimal? SafeConvertStringToDecimal(string input)
        {
            if (string.IsNullOrEmpty(input)) return null;

            decimal? returnValue = null;

            try
            {
                // Convert.ToDecimal parses with the current culture, so "1,5" reads as 1.5 under a
                // comma-decimal culture and as 15 where the comma groups thousands;
                // whitespace-only input throws and gives null.
                returnValue = Convert.ToDecimal(input);
            }
            catch
            {
                // ignored
            }

            return returnValue;
        }

        public static double SafeConvertStringToDouble(string input)
        {
            if (string.IsNullOrEmpty(input)) return 0;

            double returnValue = 0;

            try
            {
                returnValue = Convert.ToDouble(input);
            }
            catch
            {
                // ignored
            }

            return returnValue;
        }

        public static short SafeConvertStringToShort(string input)
        {
            if (string.IsNullOrEmpty(input)) return 0;

            short returnValue = 0;

            try
            {
                // Text outside the range -32768 to 32767, such as "40000", raises
                // OverflowException here, and the method returns 0.
                returnValue = Convert.ToInt16(input);
            }
            catch
            {
                // ignored
            }

            return returnValue;
        }

        public static int SafeConvertStringToInt(string input)
        {
            if (string.IsNullOrEmpty(input)) return 0;

            var returnValue = 0;

            try
            {
                returnValue = Convert.ToInt32(input);
            }
            catch
            {
                // ignored
            }

            return returnValue;
        }

        public static char SafeConvertStringToChar(string input)
        {
            if (string.IsNullOrEmpty(input)) return '\0';

            char returnValue = '\0';

            try
            {
                // Convert.ToChar(string) needs exactly one character, so "ab" throws and the
                // result is '\0'.
                returnValue = Convert.ToChar(input);
            }
            catch
            {
                // ignored
            }

            return returnValue;
        }

        public static char? SafeConvertStringToNullableChar(string input)
        {
            if (string.IsNullOrEmpty(input)) return null;

            char? returnValue = null;

            try
            {
                returnValue = Convert.ToChar(input);
            }
            catch
            {
                // ignored
            }

            return returnValue;
        }

        public static bool SafeConvertStringToBool(string input)
        {
            if (string.IsNullOrEmpty(input)) return false;

            var returnValue = false;

            try
            {
                // Only "True" or "False" parse, in any letter case and with surrounding whitespace
                // allowed; "1" or "yes" throw and give false.
                returnValue = Convert.ToBoolean(input);
            }
            catch
            {
                // ignored
            }

            return returnValue;
        }

        public static DateTime? SafeConvertStringToDateTime(string input)
        {
            if (string.IsNullOrEmpty(input)) return null;

            DateTime? returnValue = null;

            try
            {
                // Parsing uses the current culture, so the same day-and-month text can map to
                // different dates on machines with different settings.
                returnValue = Convert.ToDateTime(input);
            }
            catch
            {
                // ignored
            }

            return returnValue;
        }
    }
}
