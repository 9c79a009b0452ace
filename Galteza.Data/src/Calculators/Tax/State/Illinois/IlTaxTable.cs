/*
 * Computes Illinois withholding at a flat annual rate. Each yearly table supplies the rate, the
 * two per-allowance amounts and other year data. The shared Calculate method annualizes pay,
 * subtracts allowances, applies the rate and converts the result back to the pay period.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Illinois
{
    public abstract class TaxTable : TaxTableHeader
    {
        public override StateOrProvince State => StateOrProvince.IL;

        public abstract decimal AnnualTaxRate { get; }
        public abstract decimal BasicAllowance { get; }
        public abstract decimal AdditionalAllowance { get; }

        /// <summary>
        /// Arguments are checked before any arithmetic, so negative wages or counts throw rather
        /// than produce a figure. Example with the 2018 table, 50,000 in annualized wages and one
        /// basic allowance: 50,000 − 2,175 = 47,825, times 0.0495 = 2,367.3375 a year, which is
        /// then deannualized.
        /// </summary>
        public virtual decimal Calculate(decimal grossWages, PayrollFrequency frequency, int basicAllowances = 0,
            int additionalAllowances = 0)
        {
            if (grossWages < 0) throw new ArgumentOutOfRangeException($"{nameof(grossWages)} cannot be a negative number");
            if (additionalAllowances < 0) throw new ArgumentOutOfRangeException($"{nameof(additionalAllowances)} cannot be a negative number");
            if (basicAllowances < 0) throw new ArgumentOutOfRangeException($"{nameof(basicAllowances)} cannot be a negative number");

            var annualizedWages = PayrollFrequencies.CalculateAnnualized(frequency, grossWages) - basicAllowances * BasicAllowance - additionalAllowances * AdditionalAllowance;
            var annualizedTaxes = annualizedWages * AnnualTaxRate;
            // When allowances exceed annualized wages, the tax comes out negative, and this clamps
            // it to zero. The result is not rounded.
            return Math.Max(0, PayrollFrequencies.CalculateDeannualized(frequency, annualizedTaxes));
        }
    }

    public class TaxTable2016 : TaxTable
    {
        public override decimal AdditionalAllowance => 1000;
        public override decimal BasicAllowance => 2175;

        public override decimal AnnualTaxRate => 0.0375m;
        public override int Year => 2016;
        public override decimal SuiWageBase => 12960;
    }

    public class TaxTable2017 : TaxTable
    {
        public override decimal AdditionalAllowance => 1000;
        public override decimal BasicAllowance => 2175;

        public override decimal AnnualTaxRate => 0.0375m;
        public override int Year => 2017;
        public override decimal SuiWageBase => 12960;
    }

    public class TaxTable2018 : TaxTable
    {
        /// <summary>
        /// A new list is built on every read, so no list instance is shared between callers.
        /// </summary>
        public override IEnumerable<StateOrProvince> ReciprocalStates => new List<StateOrProvince>()
        {
            StateOrProvince.IN, StateOrProvince.KY, StateOrProvince.MI, StateOrProvince.WI
        };
        public override decimal AdditionalAllowance => 1000;
        public override decimal BasicAllowance => 2175;

        public override decimal AnnualTaxRate => 0.0495m;
        public override int Year => 2018;
        public override decimal SuiWageBase => 12960;
    }
}
