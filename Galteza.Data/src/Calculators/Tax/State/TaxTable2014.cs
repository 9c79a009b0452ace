/*
 * Supplies the per-state header rows for 2014 as a lazily built sequence behind ITaxTable. Each
 * header pairs a StateOrProvince with a SuiWageBase, and a few rows also carry a
 * FutaReductionRate. The Year on every row is read from the Year property, so the rows and the
 * table always agree on the year. Callers should pick rows by State rather than by position.
 */
using System.Collections.Generic;
using Galteza.Data.Calculators.Tax;

namespace Galteza.Data.Calculators.Tax.State
{
    /// <summary>
    /// Holds no fields, so one instance can be shared and enumerated any number of times, and each
    /// pass yields the same values.
    /// </summary>
    public class TaxTable2014 : ITaxTable
    {
        /// <summary>
        /// Every header below reads this getter, so changing this one constant relabels all 53 rows
        /// at once.
        /// </summary>
        public int Year
        {
            get { return 2014; }
        }

        /// <summary>
        /// Written as an iterator, so nothing is built until enumeration starts. Each new foreach
        /// creates fresh TaxTableHeader objects, so a caller that edits a yielded header does not
        /// change what later enumerations return. Each state code appears exactly once, so Single
        /// or a dictionary keyed on State will not meet a duplicate.
        /// </summary>
        public IEnumerable<TaxTableHeader> Entries
        {
            get
            {
                // Rows that set only Year, State and SuiWageBase leave FutaReductionRate at
                // whatever TaxTableHeader initializes it to. Only eight rows here assign it.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.AL, SuiWageBase = 8000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.AK, SuiWageBase = 37400 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.AZ, SuiWageBase = 7000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.AR, SuiWageBase = 12000 };
                // CA is the first of the eight rows that set FutaReductionRate; the others are CT,
                // IN, KY, NY, NC, OH and VI. The M suffix makes these decimal literals, so 0.012M
                // is stored exactly rather than as a binary fraction.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.CA, SuiWageBase = 7000, FutaReductionRate = 0.012M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.CO, SuiWageBase = 11700 };
                // CT has the largest FutaReductionRate in this table, 0.017M. IN has 0.015M and
                // the other six have 0.012M.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.CT, SuiWageBase = 15000, FutaReductionRate = 0.017M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.DE, SuiWageBase = 18500 };
                // DC, PR and VI are members of StateOrProvince like the states, and they get rows
                // of the same shape here.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.DC, SuiWageBase = 9000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.FL, SuiWageBase = 8000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.GA, SuiWageBase = 9500 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.HI, SuiWageBase = 40400 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.ID, SuiWageBase = 35200 };
                // IL's 12960 and PA's 8750 are the only bases here not rounded to the hundred, so
                // they are easy to mistype when copying rows into another year's table.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.IL, SuiWageBase = 12960 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.IN, SuiWageBase = 9500, FutaReductionRate = 0.015M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.IA, SuiWageBase = 26800 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.KS, SuiWageBase = 8000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.KY, SuiWageBase = 9600, FutaReductionRate = 0.012M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.LA, SuiWageBase = 7700 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.ME, SuiWageBase = 12000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.MD, SuiWageBase = 8500 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.MA, SuiWageBase = 14000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.MI, SuiWageBase = 9500 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.MN, SuiWageBase = 29000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.MS, SuiWageBase = 14000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.MO, SuiWageBase = 13000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.MT, SuiWageBase = 29000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.NE, SuiWageBase = 9000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.NV, SuiWageBase = 27400 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.NH, SuiWageBase = 14000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.NJ, SuiWageBase = 31500 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.NM, SuiWageBase = 23400 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.NY, SuiWageBase = 10300, FutaReductionRate = 0.012M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.NC, SuiWageBase = 21400, FutaReductionRate = 0.012M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.ND, SuiWageBase = 33600 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.OH, SuiWageBase = 9000, FutaReductionRate = 0.012M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.OK, SuiWageBase = 18700 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.OR, SuiWageBase = 35000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.PA, SuiWageBase = 8750 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.PR, SuiWageBase = 7000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.RI, SuiWageBase = 20600 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.SC, SuiWageBase = 12000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.SD, SuiWageBase = 14000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.TN, SuiWageBase = 9000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.TX, SuiWageBase = 9000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.UT, SuiWageBase = 30800 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.VT, SuiWageBase = 16000 };
                // VI sits between VT and VA, so the list is not alphabetical by code; anything
                // that needs sorted output must sort by State itself.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.VI, SuiWageBase = 22500, FutaReductionRate = 0.012M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.VA, SuiWageBase = 8000 };
                // WA's 41300 is the largest base in this table, and AZ, CA and PR share the
                // smallest, 7000.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.WA, SuiWageBase = 41300 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.WV, SuiWageBase = 12000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.WI, SuiWageBase = 14000 };
                // WY is the final row and the iterator ends after it, so a state missing from this
                // list simply yields no 2014 header.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.WY, SuiWageBase = 24500 };
            }
        }
    }
}
