/*
 * Computes Arkansas withholding from figures that year-specific subclasses supply. Wages are
 * annualized and reduced by the standard deduction, then rounded to a multiple of 50 when under
 * RoundingValue. The result is taxed by its bracket less that bracket's flat amount, reduced by
 * exemption credits, and deannualized.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galteza.Data.Calculators.Tax.State.Arkansas
{
	public abstract class TaxTable : TaxTableHeader
	{
		#region Properties

		public override StateOrProvince State { get; internal set; } = StateOrProvince.AR;

		public virtual decimal RoundingValue { get; }

		public virtual decimal StandardDeduction { get; }

		public virtual decimal Exemption { get; }

		public virtual IEnumerable<TaxableWithholding> Brackets { get; }

		#endregion Properties

        #region Constructors

        protected TaxTable()
        {
        }

        #endregion Constructors

        #region Methods

        public virtual decimal Calculate(decimal grossWages, PayrollFrequency frequency, int exemptions = 0)
		{
			if (grossWages < 0)
                throw new ArgumentOutOfRangeException("grossWages cannot be a negative number");

			if (exemptions < 0)
				throw new ArgumentOutOfRangeException("exemptions cannot be a negative number");

			decimal taxableWages = PayrollFrequencies.CalculateAnnualized(frequency, grossWages);
			taxableWages -= this.StandardDeduction;

			if (taxableWages < this.RoundingValue)
				taxableWages = this.ApplyMidpoint(taxableWages);

			// Returns before the bracket lookup, so amounts at or below zero never reach it.
			if (taxableWages <= 0)
				return 0;

			TaxableWithholding bracket = this.GetBracket(taxableWages);
			taxableWages = bracket.Percentage * taxableWages - bracket.FlatAmount;
			// Each exemption takes Exemption off the tax, so 2 exemptions at 26 remove 52.
			taxableWages -= GetExemptions(taxableWages, exemptions);

			// A negative result after credits becomes 0.
			return Math.Max(0, PayrollFrequencies.CalculateDeannualized(frequency, taxableWages));
		}

		private TaxableWithholding GetBracket(decimal taxableWages)
		{
			// Single throws unless exactly one bracket covers the amount, with the floor inclusive
			// and the ceiling exclusive.
			return this.Brackets.Single(x => x.FloorAmount <= taxableWages
					&& x.CeilingAmount > taxableWages);
		}

		private decimal GetExemptions(decimal taxableWages, int exemptions)
		{
			return this.Exemption * exemptions;
		}

		private decimal ApplyMidpoint(decimal taxableWages)
		{
			double wages = (double)taxableWages;
			// If the leading two digits exceed 50, the amount rounds down to a multiple of 50,
			// otherwise up. For example, 6,234 reads as 62.34 and becomes 6,200, while 27,830
			// reads as 27.83 and becomes 27,850.
			double exp = Math.Floor(Math.Log10(wages) - 1);

			// wages is XX.YY * 10 to the exp power (for example, 4057 is 40.57 * 10^2)

			if (wages / Math.Pow(10, exp) > 50)
				return (decimal)(Math.Floor(wages / 50) * 50);
			else
				return (decimal)(Math.Ceiling(wages / 50) * 50);
		}

        #endregion Methods
    }
}
