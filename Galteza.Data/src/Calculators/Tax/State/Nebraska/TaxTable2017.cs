/*
 * Supplies the 2017 Nebraska figures to TaxTable: an allowance amount of 1,960 and two bracket
 * ladders of seven rows each, one for Married and one for Single. Each row covers StartingAmount
 * up to but not including MaximumWage. The iterator rebuilds the rows on every enumeration, so
 * each Calculate call reads fresh instances.
 */
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Nebraska
{
    public class TaxTable2017 : TaxTable
    {
        public override int Year => 2017;

        public override decimal SuiWageBase => 9_000m;

        /// <summary>
        /// GetPersonalAllowance multiplies this by the allowance count, so three allowances remove
        /// 5,880 from annualized wages.
        /// </summary>
        protected override decimal PersonalAllowances => 1_960m;

        /// <summary>
        /// Within a status, each row's MaximumWage must equal the next row's StartingAmount, or the
        /// Single lookup in TaxTable throws for wages in a gap or overlap.
        /// </summary>
        protected override IEnumerable<TaxableWithholding> TaxableWithholdings
        {
            get
            {
                // A zero-rate first row: Married taxable wages below 7,100 yield no withholding.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    TaxBase = 0.00m,
                    StartingAmount = 0.00m,
                    MaximumWage = 7_100.00m,
                    TaxRate = .0000m
                };

                // At exactly 7,100 this row is chosen, and with a TaxBase of zero the tax is still
                // zero, so the boundary is continuous.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    TaxBase = 0.00m,
                    StartingAmount = 7_100.00m,
                    MaximumWage = 10_610.00m,
                    TaxRate = .0226m
                };

                // TaxBase is the tax accumulated below StartingAmount: 3,510 × .0226 = 79.326 from
                // the previous row, rounded to 79.33.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    TaxBase = 79.33m,
                    StartingAmount = 10_610.00m,
                    MaximumWage = 26_420.00m,
                    TaxRate = .0322m
                };
                // 588.41 = 79.33 + 15,810 × .0322 (509.082), rounded.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    TaxBase = 588.41m,
                    StartingAmount = 26_420.00m,
                    MaximumWage = 41_100.00m,
                    TaxRate = .0491m
                };

                // 1,309.20 = 588.41 + 14,680 × .0491 (720.788), rounded.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    TaxBase = 1_309.20m,
                    StartingAmount = 41_100.00m,
                    MaximumWage = 50_990.00m,
                    TaxRate = .0620m
                };
                // 1,922.38 = 1,309.20 + 9,890 × .0620 (613.18).
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    TaxBase = 1_922.38m,
                    StartingAmount = 50_990.00m,
                    MaximumWage = 67_620.00m,
                    TaxRate = .0659m
                };

                // In this open-ended top row, a MaximumWage of decimal.MaxValue keeps every higher
                // wage inside a bracket; 3,018.30 = 1,922.38 + 16,630 × .0659, rounded.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    TaxBase = 3_018.30m,
                    StartingAmount = 67_620.00m,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = .0695m
                };

                // Single rows follow the same pattern, with a zero-tax band that ends at 2,975.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 0.00m,
                    StartingAmount = 0.00m,
                    MaximumWage = 2_975.00m,
                    TaxRate = .0000m
                };

                // Only wages above 2,975 are taxed, so the base is zero.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 0.00m,
                    StartingAmount = 2_975.00m,
                    MaximumWage = 5_480.00m,
                    TaxRate = .0226m
                };

                // 56.61 = 2,505 × .0226 (56.613), rounded.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 56.61m,
                    StartingAmount = 5_480.00m,
                    MaximumWage = 17_790.00m,
                    TaxRate = .0322m
                };

                // 452.99 = 56.61 + 12,310 × .0322 (396.382), rounded; a Single taxable wage of
                // 20,000 gives 452.99 + 2,210 × .0491 = 561.501 a year.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 452.99m,
                    StartingAmount = 17_790.00m,
                    MaximumWage = 25_780.00m,
                    TaxRate = .0491m
                };

                // 845.30 = 452.99 + 7,990 × .0491 (392.309), rounded.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 845.30m,
                    StartingAmount = 25_780.00m,
                    MaximumWage = 32_730.00m,
                    TaxRate = .0620m
                };

                // 1,276.20 = 845.30 + 6,950 × .0620 (430.90).
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 1_276.20m,
                    StartingAmount = 32_730.00m,
                    MaximumWage = 61_470.00m,
                    TaxRate = .0659m
                };

                // 3,170.17 = 1,276.20 + 28,740 × .0659 (1,893.966), rounded; every wage from
                // 61,470 up is taxed at .0695 on the excess.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 3_170.17m,
                    StartingAmount = 61_470.00m,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = .0695m
                };
            }
        }
    }
}
