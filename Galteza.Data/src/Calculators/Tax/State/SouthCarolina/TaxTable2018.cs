/*
 * Supplies South Carolina's 2018 inputs for the base TaxTable: the SUI wage base, a capped
 * standard deduction, the value per exemption and a six-bracket table with 2,290-wide steps.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.SouthCarolina
{
	public class TaxTable2018 : TaxTable
	{
		public override int Year { get { return 2018; } }
		public override decimal SuiWageBase { get { return 14000M; } }
		/// <summary>
		/// The deduction is 10% of annualized wages up to 3,150. Wages of 25,000 give 2,500, and
		/// wages of 40,000 give 4,000, which is cut to 3,150.
		/// </summary>
		public override decimal StandardDeduction(decimal annualizedWages) { return Math.Min(3150M, annualizedWages * .1M); }
		public override decimal ExemptionValue { get { return 2440M; } }
		public override IEnumerable<TaxableWithholding> Table
		{
			get
			{
				yield return new TaxableWithholding { StartingAmount = 0M, MaximumWage = 2290M, TaxBase = 0M, TaxRate = 0.014M };
				// TaxBase sums the full lower brackets: 2,290 × 0.014 = 32.06, then 32.06 + 2,290
				// × 0.03 = 100.76, and so on up to 444.26.
				yield return new TaxableWithholding { StartingAmount = 2290M, MaximumWage = 4580M, TaxBase = 32.06M, TaxRate = 0.03M };
				yield return new TaxableWithholding { StartingAmount = 4580M, MaximumWage = 6870M, TaxBase = 100.76M, TaxRate = 0.04M };
				yield return new TaxableWithholding { StartingAmount = 6870M, MaximumWage = 9160M, TaxBase = 192.36M, TaxRate = 0.05M };
				yield return new TaxableWithholding { StartingAmount = 9160M, MaximumWage = 11450M, TaxBase = 306.86M, TaxRate = 0.06M };
				// The top bracket begins at 11,450 and is capped only by decimal.MaxValue.
				yield return new TaxableWithholding { StartingAmount = 11450M, MaximumWage = decimal.MaxValue, TaxBase = 444.26M, TaxRate = 0.07M };
			}
		}
	}
}
