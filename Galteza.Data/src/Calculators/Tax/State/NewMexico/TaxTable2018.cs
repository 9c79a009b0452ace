/*
 * Gives New Mexico's 2018 withholding figures: 4,050 per personal allowance, a SuiWageBase of
 * 24,200, and sixteen bands split evenly between Married and Single filers. The allowance and
 * bands hold the same values as TaxTable2017 in this namespace; only Year and SuiWageBase differ.
 * Within a filing status the bands abut, with each band's MaximumWage being the next band's
 * StartingAmount.
 */
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.NewMexico
{
    public class TaxTable2018 : TaxTable
    {
        public override int Year => 2018;
        /// <summary>
        /// This is 100 lower than the 24,300 in the 2017 table.
        /// </summary>
        public override decimal SuiWageBase => 24200m;
        protected override decimal PersonalAllowances => 4050m;
        protected override IEnumerable<TaxableWithholding> TaxableWithholdings
        {
            get
            {
                // Married wages under 8,650 fall in a zero-rate band and owe nothing.
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase = 0.00m, StartingAmount = 0m, MaximumWage = 8650.00m, TaxRate = 0m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase = 0.00m, StartingAmount = 8650.00m, MaximumWage = 16650.00m, TaxRate = 0.017m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase =  136.0m, StartingAmount = 16650.00m, MaximumWage = 24650.00m, TaxRate = 0.032m };
                // For example, 30,000 for a Married filer lands here and gives 392 + 5,350 × 0.047
                // = 643.45, where 392 itself is 136 + 8,000 × 0.032.
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase =  392.00m, StartingAmount = 24650.00m, MaximumWage = 32650.00m, TaxRate = 0.047m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase = 768.00m, StartingAmount = 32650.00m, MaximumWage = 48650.00m, TaxRate = 0.049m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase = 1552.00m, StartingAmount = 48650.00m, MaximumWage = 72650.00m, TaxRate = 0.049m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase = 2728.00m, StartingAmount = 72650.00m, MaximumWage = 108650.00m, TaxRate = 0.049m };
                // This is the top Married band, open-ended through decimal.MaxValue. At 108,650
                // the chained 0.049 bands reach 4,492 = 2,728 + 36,000 × 0.049.
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase = 4492.00m, StartingAmount = 108650.00m, MaximumWage = decimal.MaxValue, TaxRate = 0.049m };
                // The Single bands start with a zero-rate band below 2,300, then rise through the
                // same rate sequence as Married at lower thresholds.
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 0.00m, StartingAmount = 0m, MaximumWage = 2300.00m, TaxRate = 0m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 0.00m, StartingAmount = 2300.00m, MaximumWage = 7800.00m, TaxRate = 0.017m };
                // For example, 10,000 for a Single filer gives 93.50 + 2,200 × 0.032 = 163.90.
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase =  93.50m, StartingAmount = 7800.00m, MaximumWage = 13300.00m, TaxRate = 0.032m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 269.50m, StartingAmount = 13300.00m, MaximumWage = 18300.00m, TaxRate = 0.047m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 504.50m, StartingAmount = 18300.00m, MaximumWage = 28300.00m, TaxRate = 0.049m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 994.50m, StartingAmount = 28300.00m, MaximumWage = 44300.00m, TaxRate = 0.049m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase =  1778.50m, StartingAmount = 44300.00m, MaximumWage = 67300.00m, TaxRate = 0.049m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 2905.50m, StartingAmount = 67300.00m, MaximumWage = decimal.MaxValue, TaxRate = 0.049m };
            }
        }
    }
}
