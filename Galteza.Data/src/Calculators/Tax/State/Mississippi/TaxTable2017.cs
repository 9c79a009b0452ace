/*
 * Supplies Mississippi's 2017 data to the Mississippi TaxTable base: a 14000 SUI wage base, a
 * standard deduction per filing status and four rate brackets. The TaxableWithholding type serves
 * both lists. Deduction rows set only FilingStatus and StartingAmount, and bracket rows set only
 * FloorAmount, CeilingAmount and Percentage.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Mississippi
{
    public class TaxTable2017 : TaxTable
    {
        public override Int32 Year => 2017;

        public override Decimal SuiWageBase => 14000M;

        /// <summary>
        /// StartingAmount holds the deduction: 2300 for Single, 3400 for HeadOfFamily and 4600 for
        /// Married.
        /// </summary>
        protected override IEnumerable<TaxableWithholding> StandardDeductions
        {
            get
            {
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = 2300M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.HeadOfFamily,
                    StartingAmount = 3400M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    StartingAmount = 4600M
                };
            }
        }

        /// <summary>
        /// Brackets are listed from the highest floor down. Each CeilingAmount equals the
        /// FloorAmount of the row listed before it, so the ranges run from zero to Decimal.MaxValue
        /// without gaps.
        /// </summary>
        protected override IEnumerable<TaxableWithholding> Brackets
        {
            get
            {
                yield return new TaxableWithholding
                {
                    FloorAmount = 10000M,
                    CeilingAmount = Decimal.MaxValue,
                    Percentage = 0.05M
                };

                yield return new TaxableWithholding
                {
                    FloorAmount = 5000M,
                    CeilingAmount = 10000M,
                    Percentage = 0.04M
                };

                yield return new TaxableWithholding
                {
                    FloorAmount = 1000M,
                    CeilingAmount = 5000M,
                    Percentage = 0.03M
                };

                // The first 1000 carries a zero rate.
                yield return new TaxableWithholding
                {
                    FloorAmount = 0M,
                    CeilingAmount = 1000M,
                    Percentage = 0M
                };
            }
        }
    }
}
