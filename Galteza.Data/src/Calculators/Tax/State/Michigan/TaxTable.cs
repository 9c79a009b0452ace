/*
 * Computes Michigan withholding at a flat rate. Calculate annualizes gross wages by pay frequency,
 * subtracts Exemption for each allowance and applies the Tax rate. It clamps a negative result to
 * zero and converts the annual figure back to one pay period. The year subclasses supply the
 * Exemption and Tax values.
 */
using System;

namespace Galteza.Data.Calculators.Tax.State.Michigan
{
    public abstract class TaxTable : TaxTableHeader, IStateTaxCalculator
    {
        #region Properties

        public virtual Decimal Exemption { get; }

        public virtual Decimal Tax { get; }

        public override StateOrProvince State { get; internal set; } = StateOrProvince.MI;

        #endregion

        protected virtual Decimal GetDeductions(Int32 exemptions)
        {
            return exemptions * Exemption;
        }

        public Decimal Calculate(StateTaxCalcParams taxCalcParams)
        {
            if (taxCalcParams.GrossWages < Decimal.Zero)
            {
                throw new ArgumentOutOfRangeException("GrossWages cannot be a negative number");
            }

            if (taxCalcParams.PersonalAllowances < Decimal.Zero)
            {
                throw new ArgumentOutOfRangeException("PersonalAllowances cannot be a negative number");
            }

            var wages = PayrollFrequencies.CalculateAnnualized(taxCalcParams.PayPeriodFrequency, taxCalcParams.GrossWages);

            // With the 2019 values, 50000 annual wages and 2 allowances give (50000 - 8100) *
            // .0425 = 1780.75 a year.
            var finalTax = (wages - GetDeductions(taxCalcParams.PersonalAllowances)) * Tax;

            // Clamping before deannualizing stops allowances larger than wages from producing a
            // negative amount.
            return PayrollFrequencies.CalculateDeannualized(taxCalcParams.PayPeriodFrequency, Math.Max(Decimal.Zero, finalTax));
        }
    }
}
