/*
 * Supplies the 2017 Hawaii withholding figures to the shared TaxTable base: the year, the
 * SuiWageBase amount, a per-allowance amount, and graduated brackets for single and married
 * filers. The brackets come from an iterator, so rows are built only as a caller enumerates them,
 * and each pass creates new objects. Each row stores its own rate plus a precomputed tax at its
 * floor, so a caller can price income within one row without summing the rows beneath it.
 */
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Hawaii
{
    public class TaxTable2017 : TaxTable
    {
        public override int Year => 2017;
        public override decimal SuiWageBase => 44_000;

        /// <summary>
        /// Annual amount per allowance. It is protected, so only TaxTable and its subclasses can
        /// read it.
        /// </summary>
        protected override decimal Allowance => 1_144;

        /// <summary>
        /// Rows are grouped by filing status and listed from the lowest floor upward. Each row's
        /// ceiling equals the next row's floor, so the ranges leave no gap. Married floors and
        /// ceilings are exactly double the single ones, at the same rates.
        /// </summary>
        protected override IEnumerable<TaxableWithholding> TaxRates
        {
            get
            {
                // TaxBase is the tax on all income below FloorAmount, rounded to whole dollars.
                // The first row starts at zero because nothing lies below it. Rates are written as
                // a percentage times 0.01, so 1.4 becomes 0.014.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    FloorAmount = 0.00m,
                    CeilingAmount = 2_400m,
                    TaxRate = 1.4m * 0.01m,
                    TaxBase = 0
                };
                // 34 is 2,400 × 0.014 = 33.60, rounded to the dollar.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    FloorAmount = 2_400m,
                    CeilingAmount = 4_800m,
                    TaxRate = 3.2m * 0.01m,
                    TaxBase = 34m
                };
                // 33.60 + 2,400 × 0.032 = 110.40, shown as 110. Each later TaxBase rounds the
                // unrounded running sum, not the previous rounded figure.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    FloorAmount = 4_800m,
                    CeilingAmount = 9_600m,
                    TaxRate = 5.5m * 0.01m,
                    TaxBase = 110m
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    FloorAmount = 9_600m,
                    CeilingAmount = 14_400m,
                    TaxRate = 6.4m * 0.01m,
                    TaxBase = 374m
                };
                // 374.40 + 4,800 × 0.064 = 681.60, which rounds to 682.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    FloorAmount = 14_400m,
                    CeilingAmount = 19_200m,
                    TaxRate = 6.8m * 0.01m,
                    TaxBase = 682m
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    FloorAmount = 19_200m,
                    CeilingAmount = 24_000m,
                    TaxRate = 7.2m * 0.01m,
                    TaxBase = 1_008m
                };
                // 1,008.00 + 4,800 × 0.072 = 1,353.60, rounded to 1,354.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    FloorAmount = 24_000m,
                    CeilingAmount = 36_000m,
                    TaxRate = 7.6m * 0.01m,
                    TaxBase = 1_354m
                };
                // This is the top single bracket. Using decimal.MaxValue as the ceiling leaves no
                // upper limit, and 2,266 is 1,353.60 + 12,000 × 0.076 = 2,265.60, rounded.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    FloorAmount = 36_000m,
                    CeilingAmount = decimal.MaxValue,
                    TaxRate = 7.9m * 0.01m,
                    TaxBase = 2_266m
                };

                // Married brackets begin here. The 67 on the next row is 4,800 × 0.014 = 67.20,
                // rounded.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    FloorAmount = 0.00m,
                    CeilingAmount = 4_800m,
                    TaxRate = 1.4m * 0.01m,
                    TaxBase = 0
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    FloorAmount = 4_800m,
                    CeilingAmount = 9_600m,
                    TaxRate = 3.2m * 0.01m,
                    TaxBase = 67m
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    FloorAmount = 9_600m,
                    CeilingAmount = 19_200m,
                    TaxRate = 5.5m * 0.01m,
                    TaxBase = 221m
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    FloorAmount = 19_200m,
                    CeilingAmount = 28_800m,
                    TaxRate = 6.4m * 0.01m,
                    TaxBase = 749m
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    FloorAmount = 28_800m,
                    CeilingAmount = 38_400m,
                    TaxRate = 6.8m * 0.01m,
                    TaxBase = 1_363m
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    FloorAmount = 38_400m,
                    CeilingAmount = 48_000m,
                    TaxRate = 7.2m * 0.01m,
                    TaxBase = 2_016m
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    FloorAmount = 48_000m,
                    CeilingAmount = 72_000m,
                    TaxRate = 7.6m * 0.01m,
                    TaxBase = 2_707m
                };
                // 4,531 is 2,707.20 + 24,000 × 0.076 = 4,531.20, rounded. As in the single table,
                // the last row has no upper bound.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    FloorAmount = 72_000m,
                    CeilingAmount = decimal.MaxValue,
                    TaxRate = 7.9m * 0.01m,
                    TaxBase = 4_531m
                };
            }
        }
    }
}
