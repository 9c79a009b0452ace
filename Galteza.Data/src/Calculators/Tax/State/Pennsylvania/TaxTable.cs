/*
 * Computes a flat-rate tax for Pennsylvania: each year's table supplies Rate, and Calculate
 * multiplies non-negative gross wages by it.
 */
using System;
using Galteza.Data;

namespace Galteza.Data.Calculators.Tax.State.Pennsylvania
{
	public abstract class TaxTable : TaxTableHeader
	{
		public override StateOrProvince State { get { return StateOrProvince.PA; } }
		public abstract decimal Rate { get; }
		public virtual decimal Calculate(decimal grossWages)
		{
			if (grossWages < 0.00M)
				throw new ArgumentOutOfRangeException("grossWages cannot be a negative number");
			// Zero wages give 0; for example, 1,000.00 at .0307 gives 30.70.
			return Rate * grossWages;
		}
	}
}
