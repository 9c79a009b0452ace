/*
 * Computes New Mexico withholding for one pay period. It annualizes gross wages and subtracts
 * allowances, then finds the bracket row for the filing status and applies its base plus a
 * marginal rate. The result is converted back to the pay period, and subclasses supply the
 * allowance amount and bracket rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galteza.Data.Calculators.Tax.State.NewMexico
{
    public abstract class TaxTable : TaxTableHeader
    {
        /// <summary>
        /// Annualized allowance per qualified dependent 
        /// or spouse being claimed.
        /// </summary>
        protected abstract decimal PersonalAllowances { get; }

        /// <summary>
        /// Rows for a filing status must not overlap or leave gaps, because the lookup below uses
        /// Single() and throws when zero or several rows match.
        /// </summary>
        protected abstract IEnumerable<TaxableWithholding> TaxableWithholdings { get; }

        public override StateOrProvince State => StateOrProvince.NM;

        public virtual decimal Calculate(
            decimal grossWages,
            PayrollFrequency frequency,
            FilingStatus filingStatus = FilingStatus.Single,
            int personalAllowances = 1)
        {
            if (grossWages < 0)
            {
                throw new ArgumentOutOfRangeException($"{nameof(grossWages)} cannot be a negative number");
            }

            if (personalAllowances < 0)
            {
                throw new ArgumentOutOfRangeException($"{nameof(personalAllowances)} cannot be a negative number");
            }

            decimal annualizedWages = PayrollFrequencies.CalculateAnnualized(frequency, grossWages);
            annualizedWages -= GetPersonalAllowance(personalAllowances);

            // When allowances cover all annual wages, nothing is withheld and no bracket lookup
            // happens.
            if (annualizedWages <= 0)
            {
                return 0;
            }

            TaxableWithholding taxableWithholding = GetTaxWithholding(filingStatus, annualizedWages);
            // For example, base 100, start 5000, rate 0.05 and wages 6000 give 100 + 1000 × 0.05 =
            // 150.
            decimal withheld = taxableWithholding.TaxBase + ((annualizedWages - taxableWithholding.StartingAmount) * taxableWithholding.TaxRate);
            return PayrollFrequencies.CalculateDeannualized(frequency, Math.Max(0, withheld));
        }

        protected virtual decimal GetPersonalAllowance(
            int personalAllowances = 1)
        {
            return personalAllowances * PersonalAllowances;
        }

        protected virtual TaxableWithholding GetTaxWithholding(
            FilingStatus filingStatus,
            decimal taxableWages)
        {
            // Negative wages get a default row instead of a bracket search.
            if (taxableWages < 0)
            {
                return new TaxableWithholding();
            }

            return TaxableWithholdings
                .Where(d => d.FilingStatus == filingStatus)
                .Where(d => d.StartingAmount <= taxableWages)
                .Where(d => taxableWages < d.MaximumWage)
                .Select(d => d)
                .Single();
        }
    }
}
