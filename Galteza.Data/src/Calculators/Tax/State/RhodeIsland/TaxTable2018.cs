/*
 * Supplies Rhode Island's 2018 figures for the base TaxTable: two SUI wage-base tiers, exemption
 * amounts and a three-bracket withholding table.
 */
using System.Collections.Generic;
using System.Collections;

namespace Galteza.Data.Calculators.Tax.State.RhodeIsland
{
    public class TaxTable2018 : TaxTable
    {
        public override int Year { get { return 2018; } }

        public override decimal SuiWageBase { get { return 23_000.00M; } }

        public override decimal ExemptionAmount { get { return 1000.00M; } }

        public override decimal ExemptionExclusionAmount { get { return 221_800.00M; } }

        public override decimal SUI_Wage_Base_Tier_2 { get { return 24_500.00M; } }

        public override IEnumerable<TaxableWithholding> TaxableWithholdings
        {
            get
            {
                // The brackets are contiguous, because each StartingAmount equals the previous
                // MaximumWage, and the last one is capped only by decimal.MaxValue.
                yield return new TaxableWithholding { TaxBase = 0.00M, StartingAmount = 0.00M, MaximumWage = 62_550.00M, TaxRate = 0.0375M };
                // TaxBase is the tax on the lower bracket, 62,550.00 × 0.0375 = 2,345.625, rounded
                // to 2,345.63. The next row adds 79,600.00 × 0.0475 = 3,781.00 to reach 6,126.63.
                yield return new TaxableWithholding { TaxBase = 2_345.63M, StartingAmount = 62_550.00M, MaximumWage = 142_150.00M, TaxRate = 0.0475M };
                yield return new TaxableWithholding { TaxBase = 6_126.63M, StartingAmount = 142_150.00M, MaximumWage = decimal.MaxValue, TaxRate = 0.0599M };
            }
        }
    }
}
