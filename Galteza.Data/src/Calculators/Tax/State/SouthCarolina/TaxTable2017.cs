/*
 * Supplies South Carolina's 2017 inputs for the base TaxTable: the SUI wage base, a capped
 * standard deduction, the value per exemption and a six-bracket table with 2,140-wide steps.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.SouthCarolina
{
	public class TaxTable2017 : TaxTable
	{
		public override int Year { get { return 2017; } }
		public override decimal SuiWageBase { get { return 14000M; } }
		/// <summary>
		/// The deduction is 10% of annualized wages up to 2,860. Wages of 20,000 give 2,000, and
		/// wages of 40,000 give 4,000, which is cut to 2,860.
		/// </summary>
		public override decimal StandardDeduction(decimal annualizedWages) { return Math.Min(2860M, annualizedWages * .1M); }
		public override decimal ExemptionValue { get { return 2370M; } }
		public override IEnumerable<TaxableWithholding> Table
		{
			get
			{
				yield return new TaxableWithholding { StartingAmount = 0M, MaximumWage = 2140M, TaxBase = 0M, TaxRate = 0.017M };
				// TaxBase carries the tax on the lower brackets: 2,140 × 0.017 = 36.38, then 36.38
				// + 2,140 × 0.03 = 100.58, and so on up to 421.58.
				yield return new TaxableWithholding { StartingAmount = 2140M, MaximumWage = 4280M, TaxBase = 36.38M, TaxRate = 0.03M };
				yield return new TaxableWithholding { StartingAmount = 4280M, MaximumWage = 6420M, TaxBase = 100.58M, TaxRate = 0.04M };
				yield return new TaxableWithholding { StartingAmount = 6420M, MaximumWage = 8560M, TaxBase = 186.18M, TaxRate = 0.05M };
				yield return new TaxableWithholding { StartingAmount = 8560M, MaximumWage = 10700M, TaxBase = 293.18M, TaxRate = 0.06M };
				// The last bracket starts where the fifth ends and is capped only by
				// decimal.MaxValue.
				yield return new TaxableWithholding { StartingAmount = 10700M, MaximumWage = decimal.MaxValue, TaxBase = 421.58M, TaxRate = 0.07M };
			}
		}
	}
}
