/*
 * Holds one dependent on a healthcare report summary and keeps the covered months two ways: the
 * CoveredMonths text and twelve boolean month flags marked WahooIgnore. SetCoveredMonths fills the
 * flags from the text. Each flag's change hook passes its month token back to
 * Depend.ReplaceCoveredMonthsString to rewrite the text. FirstName and LastName are read-only
 * views of FullName, split on spaces.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class HealthcareReportSummaryDepend : WahooRecord
    {
        [PrimaryKey]
        [AutoGen]
        public int DependentId { get; set; }

        public string? FullName { get; set; }
        /// <summary>
        /// Both name parts are computed on each read and have no setter, so FullName is the only
        /// stored name.
        /// </summary>
        public string FirstName
        {
            get
            {
                if (string.IsNullOrEmpty(FullName))
                    return string.Empty;
                // Takes the text before the first space, so "Ann Marie Lee" gives "Ann". A name
                // that starts with a space gives an empty first name.
                return FullName.Split(' ')[0];
            }
        }
        public string LastName
        {
            get
            {
                if (string.IsNullOrEmpty(FullName))
                    return string.Empty;
                // Only the last word is used, so "Ann Marie Lee" gives "Lee" and a single-word
                // name gives an empty last name.
                var parts = FullName.Split(' ');
                return parts.Length > 1 ? parts[parts.Length - 1] : string.Empty;
            }
        }

        /// <summary>
        /// Flags are only set to true here, never cleared, so a month missing from the text keeps
        /// whatever flag it already had. Tokens must match exactly: "Jan,Feb" sets two flags, but "
        /// Feb" or "feb" sets none. An empty token from a trailing comma falls through the switch.
        /// </summary>
        public void SetCoveredMonths()
        {
            if (string.IsNullOrEmpty(CoveredMonths))
                return;

            // Split runs once before the loop, so setting a flag does not change the tokens being
            // walked, even though its hook reassigns CoveredMonths.
            foreach (var item in CoveredMonths.Split(','))
            {
                switch (item)
                {
                    case "Jan": Jan = true; break;
                    case "Feb": Feb = true; break;
                    case "Mar": Mar = true; break;
                    case "Apr": Apr = true; break;
                    case "May": May = true; break;
                    case "Jun": Jun = true; break;
                    case "Jul": Jul = true; break;
                    case "Aug": Aug = true; break;
                    case "Sep": Sep = true; break;
                    case "Oct": Oct = true; break;
                    case "Nov": Nov = true; break;
                    case "Dec": Dec = true; break;
                }
            }
        }

        public DateTime? DOB { get; set; }
        public string? SSN { get; set; }
        public string? CoveredMonths { get; set; }

        public int RptYear { get; set; }
        [ObservableProperty]
        int _healthcareSummaryId;


        /// <summary>
        /// The property: target attaches WahooIgnore to each generated month property, which
        /// CoveredMonths does not carry.
        /// </summary>
        [ObservableProperty]
        [property: WahooIgnore]
        bool _jan;
        [ObservableProperty]
        [property: WahooIgnore]
        bool _feb;
        [ObservableProperty]
        [property:WahooIgnore]
        bool _mar;
        [ObservableProperty]
        [property: WahooIgnore]
        bool _apr;
        [ObservableProperty]
        [property: WahooIgnore]
        bool _may;
        [ObservableProperty]
        [property: WahooIgnore]
        bool _jun;
        [ObservableProperty]
        [property: WahooIgnore]
        bool _jul;
        [ObservableProperty]
        [property: WahooIgnore]
        bool _aug;
        [ObservableProperty]
        [property: WahooIgnore]
        bool _sep;
        [ObservableProperty]
        [property: WahooIgnore]
        bool _oct;
        [ObservableProperty]
        [property: WahooIgnore]
        bool _nov;
        [ObservableProperty]
        [property: WahooIgnore]
        bool _dec;

        /// <summary>
        /// The generated setter calls this only when the value differs from the old one, so setting
        /// Jan to true twice calls it once. Each hook passes its three-letter month with a trailing
        /// comma, such as "Jan,".
        /// </summary>
        partial void OnJanChanged(bool value)
        {
            CoveredMonths = Depend.ReplaceCoveredMonthsString(value, "Jan,", CoveredMonths);
        }
        partial void OnFebChanged(bool value)
        {
            CoveredMonths = Depend.ReplaceCoveredMonthsString(value, "Feb,", CoveredMonths);
        }
        partial void OnMarChanged(bool value)
        {
            CoveredMonths = Depend.ReplaceCoveredMonthsString(value, "Mar,", CoveredMonths);
        }
        partial void OnAprChanged(bool value)
        {
            CoveredMonths = Depend.ReplaceCoveredMonthsString(value, "Apr,", CoveredMonths);
        }
        partial void OnMayChanged(bool value)
        {
            CoveredMonths = Depend.ReplaceCoveredMonthsString(value, "May,", CoveredMonths);
        }
        partial void OnJunChanged(bool value)
        {
            CoveredMonths = Depend.ReplaceCoveredMonthsString(value, "Jun,", CoveredMonths);
        }
        partial void OnJulChanged(bool value)
        {
            CoveredMonths = Depend.ReplaceCoveredMonthsString(value, "Jul,", CoveredMonths);
        }
        partial void OnAugChanged(bool value)
        {
            CoveredMonths = Depend.ReplaceCoveredMonthsString(value, "Aug,", CoveredMonths);
        }
        partial void OnSepChanged(bool value)
        {
            CoveredMonths = Depend.ReplaceCoveredMonthsString(value, "Sep,", CoveredMonths);
        }
        partial void OnOctChanged(bool value)
        {
            CoveredMonths = Depend.ReplaceCoveredMonthsString(value, "Oct,", CoveredMonths);
        }
        partial void OnNovChanged(bool value)
        {
            CoveredMonths = Depend.ReplaceCoveredMonthsString(value, "Nov,", CoveredMonths);
        }
        partial void OnDecChanged(bool value)
        {
            CoveredMonths = Depend.ReplaceCoveredMonthsString(value, "Dec,", CoveredMonths);
        }

    }
}
