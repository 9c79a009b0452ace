/*
 * Holds the 2018 Hawaii figures: a wage base, one allowance amount and graduated rate rows for
 * single and married filers. The rows are yielded afresh on each enumeration and describe brackets
 * by floor and ceiling instead of a starting amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galteza.Data.Calculators.Tax.State.Hawaii
{
    public class TaxTable2018 : TaxTable
    {
        public override int Year => 2018;

        /// <summary>
        /// A fixed figure for this table year that the rate rows do not use.
        /// </summary>
        public override decimal SuiWageBase => 45900m;

        /// <summary>
        /// One amount for every filing status, not split by status as the rate rows are.
        /// </summary>
        protected override decimal Allowance => 1144.0m;

        /// <summary>
        /// Only Single and Married rows are listed; each status has eight rows with rates rising
        /// from 0.014 to 0.079.
        /// </summary>
        protected override IEnumerable<TaxableWithholding> TaxRates
        {
            get
            {
                // Each CeilingAmount equals the next row's FloorAmount, so the single rows cover
                // every amount from 0 upward without gaps.
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, FloorAmount = 0.00m, CeilingAmount = 2400.0m, TaxRate = 0.014m, TaxBase = 0.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, FloorAmount = 2400.0m, CeilingAmount = 4800.0m, TaxRate = 0.032m, TaxBase = 34.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, FloorAmount = 4800.0m, CeilingAmount = 9600.0m, TaxRate = 0.055m, TaxBase = 110.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, FloorAmount = 9600.0m, CeilingAmount = 14400.0m, TaxRate = 0.064m, TaxBase = 374.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, FloorAmount = 14400.0m, CeilingAmount = 19200.0m, TaxRate = 0.068m, TaxBase = 682.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, FloorAmount = 19200.0m, CeilingAmount = 24000.0m, TaxRate = 0.072m, TaxBase = 1008.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, FloorAmount = 24000.0m, CeilingAmount = 36000.0m, TaxRate = 0.076m, TaxBase = 1354.00m };
                // Decimal.MaxValue leaves the top single row open-ended from 36000.
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, FloorAmount = 36000.0m, CeilingAmount = Decimal.MaxValue, TaxRate = 0.079m, TaxBase = 2266.00m };

                // Married floors and ceilings are double the single ones (4800 against 2400, up to
                // 72000 against 36000) at the same rates, and the married bases are likewise about
                // double.
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Married, FloorAmount = 0.00m, CeilingAmount = 4800.0m, TaxRate = 0.014m, TaxBase = 0.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Married, FloorAmount = 4800.0m, CeilingAmount = 9600.0m, TaxRate = 0.032m, TaxBase = 67.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Married, FloorAmount = 9600.0m, CeilingAmount = 19200.0m, TaxRate = 0.055m, TaxBase = 221.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Married, FloorAmount = 19200.0m, CeilingAmount = 28800.0m, TaxRate = 0.064m, TaxBase = 749.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Married, FloorAmount = 28800.0m, CeilingAmount = 38400.0m, TaxRate = 0.068m, TaxBase = 1363.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Married, FloorAmount = 38400.0m, CeilingAmount = 48000.0m, TaxRate = 0.072m, TaxBase = 2016.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Married, FloorAmount = 48000.0m, CeilingAmount = 72000.0m, TaxRate = 0.076m, TaxBase = 2707.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Married, FloorAmount = 72000.0m, CeilingAmount = Decimal.MaxValue, TaxRate = 0.079m, TaxBase = 4531.00m };
            }
        }
    }
}
