/*
 * Computes New Jersey income tax withholding for one pay period. Gross wages are annualized and
 * reduced by a fixed amount per personal allowance. The result is matched to a band of the derived
 * class's table for the chosen rate letter, taxed as that band's base plus its rate on the excess,
 * and then converted back to a per-period amount. Derived year classes supply the allowance amount
 * and the bands.
 */
using Galteza.Data.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galteza.Data.Calculators.Tax.State.NewJersey
{
    public abstract class TaxTable : TaxTableHeader
    {
        public override StateOrProvince State => StateOrProvince.NJ;
        /// <summary>
        /// Returns the amount of tax to withhold for one pay period of the given payroll frequency.
        /// </summary>
        public virtual decimal Calculate(decimal grossWages, PayrollFrequency frequency, Rate rate = Rate.A, int personalAllowances = 1)
        {
            if(grossWages < 0)
            {
                throw new ArgumentOutOfRangeException($"{nameof(grossWages)} cannot be a negative number");
            }
            if (personalAllowances < 0)
            {
                throw new ArgumentOutOfRangeException($"{nameof(personalAllowances)} cannot be a negative number");
            }

            // Annualize wages
            var annualWages = PayrollFrequencies.CalculateAnnualized(frequency, grossWages);

            // 1. Calculate Allowances
            var totalAllow = GetPersonalAllowance(personalAllowances);

            // 2. Allowance subtraction
            annualWages = annualWages - totalAllow;

            // 3. Calculate tax to withhold
            if (annualWages <= 0)
            {
                return 0;
            }

            // 4. Get taxable withholding
            var taxableWithholding = GetTaxWithholding(rate, annualWages);

            // TaxBase covers all wages below StartingAmount. For 49,000 annualized under Rate A in
            // the 2017 table, this gives 795 + 9,000 × 0.061 = 1,344.
            var withholding = taxableWithholding.TaxBase + ((annualWages - taxableWithholding.StartingAmount) * taxableWithholding.TaxRate);

            // Math.Max keeps the per-period result from going negative, whatever the band values
            // are.
            return Math.Max(0, PayrollFrequencies.CalculateDeannualized(frequency, withholding));
        }
        public abstract decimal PersonalAllowances { get; }
        internal virtual decimal GetPersonalAllowance(int numOfPersonalAllowances)
        {
            return PersonalAllowances * numOfPersonalAllowances;
        }
        internal virtual TaxableWithholding GetTaxWithholding(Rate filingStatus, decimal taxableWages)
        {
            if(taxableWages < 0)
            {
                return new TaxableWithholding();
            }
            // Bands are half-open, with StartingAmount inclusive and MaximumWage exclusive, so a
            // wage on a boundary picks the higher band. Single throws unless exactly one band of
            // the given rate matches.
            return TaxableWithholdings.Where(d => d.Rate == filingStatus).Where(d => d.StartingAmount <= taxableWages).Where(d => taxableWages < d.MaximumWage).Select(d => d).Single();
        }
        public abstract IEnumerable<TaxableWithholding> TaxableWithholdings { get; }
    }
}
