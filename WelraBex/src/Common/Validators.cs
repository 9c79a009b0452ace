using Galteza.Data.CustomData;

namespace WelraBex.Common
{
    /// <summary>
    /// Code, EIN and SSN validation utilities.
    /// </summary>
    public static class Validators
    {
        /// <summary>
        /// Validates a code for use in the system. Rejects codes containing
        /// single quote or double quote characters.
        /// </summary>
        public static bool IsValidCode(string code)
        {
            // A null code throws rather than returning false.
            return !code.Contains('\'') && !code.Contains('"');
        }

        /// <summary>
        /// Returns True if the inputted employer identification number is valid.
        /// Rejects known invalid prefixes.
        /// </summary>
        public static bool IsValidEin(string ein)
        {
            if (string.IsNullOrEmpty(ein)) return false;
            // Inputs under nine characters are rejected before FixSsn is called.
            if (ein.Length < 9) return false;
            var numberOnly = ein.FixSsn();

            // EIN must be exactly 9 digits
            if (numberOnly?.Length != 9) return false;
            // The parse below relies on this check and only ever sees digits.
            if (numberOnly.Any(ch => !char.IsDigit(ch))) return false;

            // Rejected prefixes are the first two EIN digits.
            int prefix;
            if (!int.TryParse(numberOnly.AsSpan(0, 2), out prefix))
                return false;

            // The prefix is compared as a number, so "07" matches case 7 and 07-1234567 is
            // rejected.
            switch (prefix)
            {
                case 0:
                case 7:
                case 8:
                case 9:
                case 17:
                case 18:
                case 19:
                case 28:
                case 29:
                case 49:
                case 69:
                case 70:
                case 78:
                case 79:
                case 89:
                case 96:
                case 97:
                    return false;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Returns True if the inputted social security number is valid.
        /// </summary>
        public static bool IsValidSsn(string ssn)
        {
            if (string.IsNullOrEmpty(ssn) || ssn.Length < 9) return false;
            var numberOnly = ssn.FixSsn();
            if (numberOnly?.Length != 9) return false;
            if (numberOnly.Any(ch => !char.IsDigit(ch))) return false;

            // Hard-coded well-known invalid SSNs
            if (numberOnly == "078051120") return false;
            if (numberOnly == "219099999") return false;

            // Cannot start with 9
            if (numberOnly[0] == '9') return false;

            // Cannot have area number of 000 or 666
            int areaNum;
            // The area is the first three digits, so 666123456 gives 666 and is rejected.
            if (!int.TryParse(numberOnly.AsSpan(0, 3), out areaNum)) return false;
            if (areaNum == 0 || areaNum == 666) return false;

            // Cannot have group number of 00
            int groupNumber;
            // The group is the fourth and fifth digits, so 123001234 gives 00 and is rejected.
            if (!int.TryParse(numberOnly.AsSpan(3, 2), out groupNumber)) return false;
            if (groupNumber == 0) return false;

            // Cannot have serial number of 0000
            int serialNumber;
            // The serial is the last four digits.
            if (!int.TryParse(numberOnly.AsSpan(5, 4), out serialNumber)) return false;
            if (serialNumber == 0) return false;

            return true;
        }
    }
}
