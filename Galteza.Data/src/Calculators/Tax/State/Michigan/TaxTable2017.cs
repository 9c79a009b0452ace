/*
 * Supplies Michigan's 2017 values to the flat-rate calculation: 4000 per exemption, a 4.25% rate
 * and a 9500 SUI wage base.
 */
using System;

namespace Galteza.Data.Calculators.Tax.State.Michigan
{
    public class TaxTable2017 : TaxTable
    {
        public override Int32 Year => 2017;

        public override Decimal SuiWageBase => 9500M;

        public override Decimal Exemption => 4000M;

        public override Decimal Tax => .0425M;
    }
}
