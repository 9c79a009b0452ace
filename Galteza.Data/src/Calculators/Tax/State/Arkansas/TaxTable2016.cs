/*
 * Supplies the 2016 Arkansas figures to the shared calculation: a 50,000 rounding limit, a 12,000
 * SUI wage base, a 2,200 standard deduction, 26 per exemption, and a zero-rate entry plus six rate
 * brackets.
 */
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Arkansas
{
	public class TaxTable2016 : TaxTable
	{
		#region Properties

		public override StateOrProvince State { get; internal set; } = StateOrProvince.AR;

		public override int Year => 2016;

		public override decimal RoundingValue => 50_000.00m;

		public override decimal SuiWageBase => 12_000.00m;

		public override decimal StandardDeduction => 2_200.00m;

		public override decimal Exemption => 26.00m;

		/// <summary>
		/// Because this is an iterator, each read builds fresh bracket objects, and the lookup with
		/// Single walks the whole sequence.
		/// </summary>
		public override IEnumerable<TaxableWithholding> Brackets
		{
			get
			{
				// Covers amounts below zero at a 0% rate, with its ceiling left at the default.
				// Calculate returns 0 before looking such amounts up.
				yield return new TaxableWithholding
				{
					FloorAmount = decimal.MinValue,
					Percentage = 0.00m,
				};

				yield return new TaxableWithholding
				{
					FloorAmount = 0.00m,
					CeilingAmount = 4_299.00m,
					FlatAmount = 0.00m,
					Percentage = 0.009m,
				};

				yield return new TaxableWithholding
				{
					FloorAmount = 4_300.00m,
					CeilingAmount = 8_399.00m,
					FlatAmount = 64.49m,
					Percentage = 0.024m,
				};

				yield return new TaxableWithholding
				{
					FloorAmount = 8_400.00m,
					CeilingAmount = 12_599.00m,
					FlatAmount = 148.48m,
					Percentage = 0.034m,
				};

				yield return new TaxableWithholding
				{
					FloorAmount = 12_600.00m,
					CeilingAmount = 20_999.00m,
					FlatAmount = 274.47m,
					Percentage = 0.044m,
				};

				// For 27,850 of rounded taxable wages, 0.059 × 27,850 − 589.45 = 1,053.70 of
				// annual tax before exemption credits.
				yield return new TaxableWithholding
				{
					FloorAmount = 21_000.00m,
					CeilingAmount = 35_099.00m,
					FlatAmount = 589.45m,
					Percentage = 0.059m,
				};

				// A ceiling of decimal.MaxValue leaves this top bracket open-ended.
				yield return new TaxableWithholding
				{
					FloorAmount = 35_100.00m,
					CeilingAmount = decimal.MaxValue,
					FlatAmount = 940.44m,
					Percentage = 0.069m,
				};
			}
		}

		#endregion Properties
	}
}
