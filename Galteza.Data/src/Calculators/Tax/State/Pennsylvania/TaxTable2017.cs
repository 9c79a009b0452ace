/*
 * Gives the 2017 year, SUI wage base and flat rate for the Pennsylvania Calculate.
 */
using Galteza.Data;

namespace Galteza.Data.Calculators.Tax.State.Pennsylvania
{
	public class TaxTable2017 : TaxTable
	{
		public override int Year { get { return 2017; } }
		public override decimal SuiWageBase { get { return 9_750.00M; } }
		public override decimal Rate { get { return .0307M; } }
	}
}
