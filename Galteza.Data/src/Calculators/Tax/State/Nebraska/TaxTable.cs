/*
 * Computes Nebraska withholding for one pay period. Calculate annualizes gross wages and subtracts
 * the allowance amount that a derived year table supplies. It then picks the single bracket row
 * for the filing status whose half-open range holds the result, and applies the row's base plus
 * its rate on the excess. The result is floored at zero and converted back to the pay period.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galteza.Data.Calculators.Tax.State.Nebraska
{
    public abstract class TaxTable : TaxTableHeader
    {
        public override StateOrProvince State => StateOrProvince.NE;

        protected abstract decimal PersonalAllowances { get; }

        protected abstract IEnumerable<TaxableWithholding> TaxableWithholdings { get; }

        public virtual decimal Calculate(decimal grossWages, PayrollFrequency frequency, FilingStatus filingStatus = FilingStatus.Single, int personalAllowances = 1)
        {
            if (grossWages < decimal.Zero)
            {
                throw new ArgumentOutOfRangeException("grossWages cannot be a negative number");
            }

            if (personalAllowances < decimal.Zero)
            {
                throw new ArgumentOutOfRangeException("personalAllowances cannot be a negative number");
            }

            decimal annualizedWages = PayrollFrequencies.CalculateAnnualized(frequency, grossWages);
            // Subtracting allowances can push wages below zero; GetTaxWithholding then returns an
            // empty row instead of searching the table.
            annualizedWages -= GetPersonalAllowance(personalAllowances);

            TaxableWithholding bracket = GetTaxWithholding(filingStatus, annualizedWages);

            // Example: Single wages at 18,040 after allowances fall in 17,790–25,780, giving
            // 452.99 + 250 × .0491 = 465.265 a year before deannualizing.
            decimal calculatedWithholding = bracket.TaxBase + (annualizedWages - bracket.StartingAmount) * bracket.TaxRate;
            return PayrollFrequencies.CalculateDeannualized(frequency, Math.Max(0, calculatedWithholding));
        }

        internal virtual decimal GetPersonalAllowance(int personalAllowances = 1)
            => personalAllowances * PersonalAllowances;

        internal virtual TaxableWithholding GetTaxWithholding(FilingStatus filingStatus, decimal taxableWages)
        {
            if (taxableWages < decimal.Zero)
            {
                return new TaxableWithholding();
            }

            // Single throws when no row covers the wages or when rows overlap, so each status's
            // rows must run from zero to decimal.MaxValue with no gaps.
            return (from d in TaxableWithholdings
                    where d.FilingStatus == filingStatus
                       && d.StartingAmount <= taxableWages
                       && taxableWages < d.MaximumWage
                    select d)
                    .Single();
        }
    }
}
