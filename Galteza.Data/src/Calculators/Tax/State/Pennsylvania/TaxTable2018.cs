/*
 * Keeps the 2017 rate of .0307 and raises only the SUI wage base to 10,000.00.
 */
using Galteza.Data;

namespace Galteza.Data.Calculators.Tax.State.Pennsylvania
{
	public class TaxTable2018 : TaxTable
	{
		public override int Year { get { return 2018; } }
		public override decimal SuiWageBase { get { return 10_000.00M; } }
		public override decimal Rate { get { return .0307M; } }
	}
}
