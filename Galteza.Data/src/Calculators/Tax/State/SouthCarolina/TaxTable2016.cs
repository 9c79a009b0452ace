/*
 * Supplies South Carolina's 2016 inputs for the base TaxTable: the SUI wage base, a capped
 * standard deduction, the value per exemption and a six-bracket withholding table.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.SouthCarolina
{
	public class TaxTable2016 : TaxTable
	{
		public override int Year { get { return 2016; } }
		public override decimal SuiWageBase { get { return 14000M; } }
		/// <summary>
		/// The deduction is 10% of annualized wages, capped at 2,600. Wages of 20,000 give 2,000,
		/// and wages of 30,000 give 3,000, which is cut to 2,600.
		/// </summary>
		public override decimal StandardDeduction(decimal annualizedWages) { return Math.Min(2600M, annualizedWages * .1M); }
		public override decimal ExemptionValue { get { return 2300M; } }
		public override IEnumerable<TaxableWithholding> Table
		{
			get
			{
				yield return new TaxableWithholding { StartingAmount = 0M, MaximumWage = 2000M, TaxBase = 0M, TaxRate = 0.02M };
				// Each TaxBase adds up the full lower brackets: 2,000 × 0.02 = 40, then 40 + 2,000
				// × 0.03 = 100, and so on up to 400.
				yield return new TaxableWithholding { StartingAmount = 2000M, MaximumWage = 4000M, TaxBase = 40M, TaxRate = 0.03M };
				yield return new TaxableWithholding { StartingAmount = 4000M, MaximumWage = 6000M, TaxBase = 100M, TaxRate = 0.04M };
				yield return new TaxableWithholding { StartingAmount = 6000M, MaximumWage = 8000M, TaxBase = 180M, TaxRate = 0.05M };
				yield return new TaxableWithholding { StartingAmount = 8000M, MaximumWage = 10000M, TaxBase = 280M, TaxRate = 0.06M };
				// The top bracket starts at 10,000 and is capped only by decimal.MaxValue.
				yield return new TaxableWithholding { StartingAmount = 10000M, MaximumWage = decimal.MaxValue, TaxBase = 400M, TaxRate = 0.07M };
			}
		}
	}
}
