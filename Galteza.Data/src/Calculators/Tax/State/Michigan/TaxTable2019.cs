/*
 * Supplies Michigan's 2019 values to the flat-rate calculation in the base TaxTable: 4050 per
 * exemption at 4.25%, a 9500 SUI wage base and six reciprocal states.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Michigan
{
    public class TaxTable2019 : TaxTable
    {
        public override IEnumerable<StateOrProvince> ReciprocalStates
        {
            get
            {
                return new List<StateOrProvince>
                {
                    StateOrProvince.IL,
                    StateOrProvince.IN,
                    StateOrProvince.KY,
                    StateOrProvince.MN,
                    StateOrProvince.OH,
                    StateOrProvince.WI
                };
            }
        }

        public override Int32 Year => 2019;

        public override Decimal SuiWageBase => 9500M;

        /// <summary>
        /// With 3 exemptions the annual deduction comes to 3 * 4050 = 12150.
        /// </summary>
        public override Decimal Exemption => 4050M;

        public override Decimal Tax => .0425M;
    }
}
