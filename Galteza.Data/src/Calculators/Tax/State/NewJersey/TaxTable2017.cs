/*
 * Supplies the 2017 New Jersey figures for the base class's withholding calculation: a 1,000
 * deduction per personal allowance and a band table for rate letters A through E. Calculate
 * subtracts the allowances from annualized wages, and GetTaxWithholding then picks the one band
 * whose letter matches and whose range holds that amount. In every letter's bands, TaxBase equals
 * the previous band's TaxBase plus its width times its rate, so the tax rises continuously across
 * band boundaries.
 */
using Galteza.Data.Enums;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.NewJersey
{
    public class TaxTable2017 : TaxTable
    {
        public override int Year => 2017;
        /// <summary>
        /// Source : https://www.nj.gov/labor/employerservices/employer-taxation/taxrates/index-of-rates-reserve.html --> 2017 & 2018
        /// </summary>
        public override decimal SuiWageBase => 33_500;
        /// <summary>
        /// This amount is multiplied by the allowance count and subtracted from annualized wages
        /// before the band lookup, so three allowances remove 3,000 and zero allowances remove
        /// nothing.
        /// </summary>
        public override decimal PersonalAllowances => 1000;
        /// <summary>
        /// This getter is an iterator, so each enumeration builds new TaxableWithholding objects.
        /// The rows for one rate letter must cover 0 up to decimal.MaxValue with no gaps or
        /// overlaps, so that the lookup's Single finds exactly one match.
        /// </summary>
        public override IEnumerable<TaxableWithholding> TaxableWithholdings
        {
            get
            {

                // Rate A reaches 20,000 × 0.015 = 300 at its first boundary, which is the next
                // row's TaxBase. A wage of exactly 20,000 takes the second row and still yields
                // 300 + 0 × 0.02 = 300.
                yield return new TaxableWithholding() { Rate = Rate.A, TaxBase = 0.00M, StartingAmount = 0.00M, MaximumWage = 20000, TaxRate =  0.015M};
                yield return new TaxableWithholding() { Rate = Rate.A, TaxBase = 300, StartingAmount = 20000.00M, MaximumWage = 35000.00M, TaxRate = 0.02M };
                yield return new TaxableWithholding() { Rate = Rate.A, TaxBase = 600, StartingAmount =35000.00M, MaximumWage = 40000.00M, TaxRate = 0.039M };
                yield return new TaxableWithholding() { Rate = Rate.A, TaxBase = 795, StartingAmount = 40000.00M, MaximumWage = 75000.00M, TaxRate = 0.061M };
                yield return new TaxableWithholding() { Rate = Rate.A, TaxBase = 2930 , StartingAmount = 75000.00M, MaximumWage = 500000.00M, TaxRate = 0.07M };
                // The top band is open-ended through decimal.MaxValue. Its TaxBase of 32,680 is
                // 2,930 + 425,000 × 0.07.
                yield return new TaxableWithholding() { Rate = Rate.A, TaxBase = 32680, StartingAmount = 500000.00M, MaximumWage = decimal.MaxValue, TaxRate = 0.099M };


                // Rate B stretches the 2% band to 50,000, so its bases trail Rate A's: 300 +
                // 30,000 × 0.02 = 900 at 50,000.
                yield return new TaxableWithholding() { Rate = Rate.B, TaxBase = 0.00M, StartingAmount = 0.00M, MaximumWage = 20000.00M, TaxRate = 0.015M };
                yield return new TaxableWithholding() { Rate = Rate.B, TaxBase = 300.00M, StartingAmount = 20000.00M, MaximumWage = 50000.00M, TaxRate = 0.020M };
                yield return new TaxableWithholding() { Rate = Rate.B, TaxBase = 900.00M, StartingAmount = 50000.00M, MaximumWage = 70000.00M, TaxRate = 0.027M };
                yield return new TaxableWithholding() { Rate = Rate.B, TaxBase = 1440.00M, StartingAmount = 70000.00M, MaximumWage = 80000.00M, TaxRate = 0.039M };
                yield return new TaxableWithholding() { Rate = Rate.B, TaxBase = 1830.00M , StartingAmount = 80000.00M, MaximumWage = 150000.00M, TaxRate = 0.061M };
                yield return new TaxableWithholding() { Rate = Rate.B, TaxBase = 6100.00M, StartingAmount = 150000.00M, MaximumWage = 500000.00M, TaxRate = 0.070M };
                yield return new TaxableWithholding() { Rate = Rate.B, TaxBase = 30600.00M, StartingAmount = 500000.00M, MaximumWage = decimal.MaxValue, TaxRate = 0.099M };


                // Under Rate C, 40,000 taxable falls in the 40,000–50,000 band and gives 760 + 0 =
                // 760, where 760 = 300 + 20,000 × 0.023.
                yield return new TaxableWithholding() { Rate = Rate.C, TaxBase = 0.00M, StartingAmount = 0.00M, MaximumWage = 20000.00M, TaxRate = 0.015M };
                yield return new TaxableWithholding() { Rate = Rate.C, TaxBase = 300.00M, StartingAmount = 20000.00M, MaximumWage = 40000.00M, TaxRate = 0.023M };
                yield return new TaxableWithholding() { Rate = Rate.C, TaxBase = 760.00M, StartingAmount = 40000.00M, MaximumWage = 50000.00M, TaxRate = 0.028M };
                yield return new TaxableWithholding() { Rate = Rate.C, TaxBase = 1040.00M, StartingAmount = 50000.00M, MaximumWage = 60000.00M, TaxRate = 0.035M };
                yield return new TaxableWithholding() { Rate = Rate.C, TaxBase = 1390.00M , StartingAmount = 60000.00M, MaximumWage = 150000.00M, TaxRate = 0.056M };
                yield return new TaxableWithholding() { Rate = Rate.C, TaxBase = 6430.00M, StartingAmount = 150000.00M, MaximumWage = 500000.00M, TaxRate = 0.066M };
                yield return new TaxableWithholding() { Rate = Rate.C, TaxBase = 29530.00M, StartingAmount = 500000.00M, MaximumWage = decimal.MaxValue, TaxRate = 0.099M };


                // Rate D shares Rate C's boundaries but uses different rates, for example 300 +
                // 20,000 × 0.027 = 840 at 40,000.
                yield return new TaxableWithholding() { Rate = Rate.D, TaxBase = 0.00M, StartingAmount = 0.00M, MaximumWage = 20000.00M, TaxRate = 0.015M };
                yield return new TaxableWithholding() { Rate = Rate.D, TaxBase = 300.00M, StartingAmount = 20000.00M, MaximumWage = 40000.00M, TaxRate = 0.027M };
                yield return new TaxableWithholding() { Rate = Rate.D, TaxBase = 840.00M, StartingAmount = 40000.00M, MaximumWage = 50000.00M, TaxRate = 0.034M };
                yield return new TaxableWithholding() { Rate = Rate.D, TaxBase = 1180.00M, StartingAmount = 50000.00M, MaximumWage = 60000.00M, TaxRate = 0.043M };
                yield return new TaxableWithholding() { Rate = Rate.D, TaxBase = 1610.00M , StartingAmount = 60000.00M, MaximumWage = 150000.00M, TaxRate = 0.056M };
                yield return new TaxableWithholding() { Rate = Rate.D, TaxBase = 6650.00M, StartingAmount = 150000.00M, MaximumWage = 500000.00M, TaxRate = 0.065M };
                yield return new TaxableWithholding() { Rate = Rate.D, TaxBase = 29400.00M, StartingAmount = 500000.00M, MaximumWage = decimal.MaxValue, TaxRate = 0.099M };


                // Rate E has five bands instead of seven. For 60,000 taxable, it gives 600 +
                // 25,000 × 0.058 = 2,050.
                yield return new TaxableWithholding() { Rate = Rate.E, TaxBase = 0.00M, StartingAmount = 0.00M, MaximumWage = 20000.00M, TaxRate = 0.015M };
                yield return new TaxableWithholding() { Rate = Rate.E, TaxBase = 300.00M, StartingAmount = 20000.00M, MaximumWage = 35000.00M, TaxRate = 0.020M };
                yield return new TaxableWithholding() { Rate = Rate.E, TaxBase = 600.00M, StartingAmount = 35000.00M, MaximumWage = 100000.00M, TaxRate = 0.058M };
                yield return new TaxableWithholding() { Rate = Rate.E, TaxBase = 4370.00M, StartingAmount = 100000.00M, MaximumWage = 500000.00M, TaxRate = 0.065M };
                yield return new TaxableWithholding() { Rate = Rate.E, TaxBase = 30370.00M, StartingAmount = 500000.00M, MaximumWage = decimal.MaxValue, TaxRate = 0.099M };
            }
        }

    }
}
