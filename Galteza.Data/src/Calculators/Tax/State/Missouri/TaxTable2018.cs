/*
 * Supplies Missouri's 2018 values to the Missouri TaxTable base: a 12500 SUI wage base, four rate
 * and amount settings, and three lists of TaxableWithholding rows keyed by filing status. Each
 * list covers Single, HeadOfHousehold, MarriedWithOneIncome and MarriedWithTwoIncomes, so a lookup
 * by any of these statuses finds one row. The lists are iterators and build new rows on each
 * enumeration.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Missouri
{
    public class TaxTable2018 : TaxTable
    {
        public override Int32 Year => 2018;

        /// <summary>
        /// 12500 is an integer literal and converts to Decimal exactly.
        /// </summary>
        public override Decimal SuiWageBase => 12500;

        /// <summary>
        /// These four protected values are read by the base class. As fractions, .015M is 1.5%,
        /// .005M is 0.5% and .059M is 5.9%.
        /// </summary>
        protected override Decimal TaxRate => .015M;

        /// <summary>
        /// TaxAmount is a whole amount, 1028, unlike the three fractional values around it.
        /// </summary>
        protected override Decimal TaxAmount => 1028M;

        protected override Decimal TaxIncrement => .005M;

        protected override Decimal TaxCap => .059M;

        /// <summary>
        /// StartingAmount holds the amount for each status: 10000 for MarriedWithOneIncome and 5000
        /// for the other three.
        /// </summary>
        protected override IEnumerable<TaxableWithholding> FederalWithholdings
        {
            get
            {
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = 5000M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithTwoIncomes,
                    StartingAmount = 5000M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    StartingAmount = 5000M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithOneIncome,
                    StartingAmount = 10000M
                };
            }
        }

        /// <summary>
        /// MarriedWithOneIncome at 24000 is twice the 12000 for Single and MarriedWithTwoIncomes;
        /// HeadOfHousehold sits at 18000.
        /// </summary>
        protected override IEnumerable<TaxableWithholding> StandardDeductions
        {
            get
            {
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = 12000M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithOneIncome,
                    StartingAmount = 24000M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithTwoIncomes,
                    StartingAmount = 12000M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    StartingAmount = 18000M
                };
            }
        }

        /// <summary>
        /// Every status is listed with StartingAmount and AdditionalAmount both set to zero.
        /// </summary>
        protected override IEnumerable<TaxableWithholding> PersonalAllowances
        {
            get
            {
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = Decimal.Zero,
                    AdditionalAmount = Decimal.Zero
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithTwoIncomes,
                    StartingAmount = Decimal.Zero,
                    AdditionalAmount = Decimal.Zero
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithOneIncome,
                    StartingAmount = Decimal.Zero,
                    AdditionalAmount = Decimal.Zero
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    StartingAmount = Decimal.Zero,
                    AdditionalAmount = Decimal.Zero
                };
            }
        }
    }
}
