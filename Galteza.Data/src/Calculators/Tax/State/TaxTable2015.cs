/*
 * Supplies the per-state header rows for 2015 with the same shape, order and set of states as the
 * 2014 table, so the two can be matched row by row on State. Entries is a lazy iterator that
 * builds new TaxTableHeader objects on every enumeration, each stamped with this table's Year. The
 * same eight states as in 2014 set a FutaReductionRate, and each of those rates is higher here.
 */
using System.Collections.Generic;
using Galteza.Data.Calculators.Tax;

namespace Galteza.Data.Calculators.Tax.State
{
    /// <summary>
    /// Implements ITaxTable with no instance state, so it can be created on demand or shared.
    /// </summary>
    public class TaxTable2015 : ITaxTable
    {
        /// <summary>
        /// All rows below read this getter, so each one is stamped 2015. A table for another year
        /// needs only this constant and the row values changed.
        /// </summary>
        public int Year { get { return 2015; } }

        /// <summary>
        /// Rows are rebuilt on every pass, so a caller that filters this repeatedly pays for a
        /// fresh build each time. Edits to a yielded header never reach later passes.
        /// </summary>
        public IEnumerable<TaxTableHeader> Entries
        {
            get
            {
                // AL keeps the same 8000 base as in 2014, as do AZ, AR, DE, DC and IL among
                // others.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.AL, SuiWageBase = 8000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.AK, SuiWageBase = 38700 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.AZ, SuiWageBase = 7000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.AR, SuiWageBase = 12000 };
                // Each rate set in this table is exactly 0.003 above the 2014 rate for the same
                // state. For example, CA goes from 0.012M to 0.015M.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.CA, SuiWageBase = 7000, FutaReductionRate = 0.015M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.CO, SuiWageBase = 11800 };
                // CT has the highest FutaReductionRate in either table, 0.020M. IN follows at
                // 0.018M and the remaining six sit at 0.015M.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.CT, SuiWageBase = 15000, FutaReductionRate = 0.020M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.DE, SuiWageBase = 18500 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.DC, SuiWageBase = 9000 };
                // FL's base falls from 8000 in 2014 to 7000 here. OK's falls from 18700 to 17000,
                // and these are the only two bases that drop; the rest stay level or rise.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.FL, SuiWageBase = 7000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.GA, SuiWageBase = 9500 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.HI, SuiWageBase = 40900 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.ID, SuiWageBase = 36000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.IL, SuiWageBase = 12960 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.IN, SuiWageBase = 9500, FutaReductionRate = 0.018M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.IA, SuiWageBase = 27300 };
                // KS has the largest rise between the two years, from 8000 to 12000. SC and ND
                // each rise by 2000.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.KS, SuiWageBase = 12000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.KY, SuiWageBase = 9900, FutaReductionRate = 0.015M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.LA, SuiWageBase = 7700 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.ME, SuiWageBase = 12000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.MD, SuiWageBase = 8500 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.MA, SuiWageBase = 15000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.MI, SuiWageBase = 9500 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.MN, SuiWageBase = 30000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.MS, SuiWageBase = 14000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.MO, SuiWageBase = 13000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.MT, SuiWageBase = 29500 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.NE, SuiWageBase = 9000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.NV, SuiWageBase = 27800 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.NH, SuiWageBase = 14000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.NJ, SuiWageBase = 32000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.NM, SuiWageBase = 23400 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.NY, SuiWageBase = 10500, FutaReductionRate = 0.015M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.NC, SuiWageBase = 21700, FutaReductionRate = 0.015M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.ND, SuiWageBase = 35600 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.OH, SuiWageBase = 9000, FutaReductionRate = 0.015M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.OK, SuiWageBase = 17000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.OR, SuiWageBase = 35700 };
                // PA's base becomes 9000, which leaves IL's 12960 as the only base in this table
                // not rounded to the hundred.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.PA, SuiWageBase = 9000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.PR, SuiWageBase = 7000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.RI, SuiWageBase = 21200 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.SC, SuiWageBase = 14000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.SD, SuiWageBase = 15000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.TN, SuiWageBase = 9000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.TX, SuiWageBase = 9000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.UT, SuiWageBase = 31300 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.VT, SuiWageBase = 16400 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.VI, SuiWageBase = 22900, FutaReductionRate = 0.015M };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.VA, SuiWageBase = 8000 };
                // WA's 42100 is again the largest base, and FL now joins AZ, CA and PR at the
                // smallest, 7000.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.WA, SuiWageBase = 42100 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.WV, SuiWageBase = 12000 };
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.WI, SuiWageBase = 14000 };
                // This is the last row; a state absent from the list yields no 2015 header.
                yield return new TaxTableHeader
                { Year = Year, State = StateOrProvince.WY, SuiWageBase = 24700 };
            }
        }
    }
}
