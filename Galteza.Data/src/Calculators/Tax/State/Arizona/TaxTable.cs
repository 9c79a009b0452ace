/*
 * Holds Arizona's state tax settings: a fixed list of reciprocal states, a SUI wage base keyed by
 * year, and a flat-rate withholding calculation.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Arizona
{
	public class TaxTable : TaxTableHeader
	{
		#region Properties

		public override StateOrProvince State { get; internal set; } = StateOrProvince.AZ;

		/// <summary>
		/// Builds a new list on every read.
		/// </summary>
		public override IEnumerable<StateOrProvince> ReciprocalStates
		{
			get
			{
				return new List<StateOrProvince>
				{
					StateOrProvince.CA,
					StateOrProvince.IN,
					StateOrProvince.OR,
					StateOrProvince.VA,
				};
			}
		}

		public override decimal SuiWageBase
		{
			get
			{
				// Only 2016 through 2018 have a value, and any other year throws.
				switch (this.Year)
				{
					case 2016:
					case 2017:
					case 2018:
						return 7_000.00m;
					default:
						throw new NotImplementedException($"SUI Wage Base is not configured for Arizona for {this.Year}");
				}
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Multiplies wages by the rate, so 1,000 at 0.02 gives 20. The rate itself is not checked.
		/// </summary>
		public virtual decimal Calculate(decimal grossWages, decimal taxRate)
		{
			if (grossWages < 0)
				throw new ArgumentOutOfRangeException("grossWages cannot be a negative number");

			return grossWages * taxRate;
		}

        #endregion Methods
    }
}
