/*
 * Holds New Mexico's 2017 withholding figures: 4,050 per personal allowance, a SuiWageBase of
 * 24,300, and bands keyed by FilingStatus, eight for Married and eight for Single. Each band's
 * TaxBase is the tax accrued below its StartingAmount, and the bands chain continuously. For
 * example, the Married band from 8,650 reaches 8,000 × 0.017 = 136 at 16,650, which is the next
 * row's base.
 */
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.NewMexico
{
    public class TaxTable2017 : TaxTable
    {
        public override int Year => 2017;
        public override decimal SuiWageBase => 24300m;
        protected override decimal PersonalAllowances => 4050m;
        protected override IEnumerable<TaxableWithholding> TaxableWithholdings
        {
            get
            {
                // The first Married band has a zero rate, so amounts below 8,650 carry no tax.
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase = 0.00m, StartingAmount = 0m, MaximumWage = 8650.00m, TaxRate = 0m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase = 0.00m, StartingAmount = 8650.00m, MaximumWage = 16650.00m, TaxRate = 0.017m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase =  136.0m, StartingAmount = 16650.00m, MaximumWage = 24650.00m, TaxRate = 0.032m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase =  392.00m, StartingAmount = 24650.00m, MaximumWage = 32650.00m, TaxRate = 0.047m };
                // The last four Married bands all use 0.049 and chain their bases, so together
                // they act as one flat band: 768 + 16,000 × 0.049 = 1,552.
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase = 768.00m, StartingAmount = 32650.00m, MaximumWage = 48650.00m, TaxRate = 0.049m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase = 1552.00m, StartingAmount = 48650.00m, MaximumWage = 72650.00m, TaxRate = 0.049m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase = 2728.00m, StartingAmount = 72650.00m, MaximumWage = 108650.00m, TaxRate = 0.049m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Married, TaxBase = 4492.00m, StartingAmount = 108650.00m, MaximumWage = decimal.MaxValue, TaxRate = 0.049m };
                // The Single rows repeat the Married pattern with lower boundaries, starting with
                // a zero-rate band below 2,300.
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 0.00m, StartingAmount = 0m, MaximumWage = 2300.00m, TaxRate = 0m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 0.00m, StartingAmount = 2300.00m, MaximumWage = 7800.00m, TaxRate = 0.017m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase =  93.50m, StartingAmount = 7800.00m, MaximumWage = 13300.00m, TaxRate = 0.032m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 269.50m, StartingAmount = 13300.00m, MaximumWage = 18300.00m, TaxRate = 0.047m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 504.50m, StartingAmount = 18300.00m, MaximumWage = 28300.00m, TaxRate = 0.049m };
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 994.50m, StartingAmount = 28300.00m, MaximumWage = 44300.00m, TaxRate = 0.049m };
                // For example, 50,000 in this band gives 1,778.50 + 5,700 × 0.049 = 2,057.80, the
                // same as 994.50 + 21,700 × 0.049 from the band below.
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase =  1778.50m, StartingAmount = 44300.00m, MaximumWage = 67300.00m, TaxRate = 0.049m };
                // This is the open-ended top band for Single filers, bounded by decimal.MaxValue.
                yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 2905.50m, StartingAmount = 67300.00m, MaximumWage = decimal.MaxValue, TaxRate = 0.049m };
            }
        }
    }
}
