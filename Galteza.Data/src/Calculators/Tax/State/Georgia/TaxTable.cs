/*
 * Computes Georgia state income tax withholding for one pay period from an abstract table whose
 * yearly subclasses supply the deduction, allowance and bracket rows. Calculate annualizes the
 * gross wages and subtracts the standard deduction, personal allowances and dependent allowances
 * it gets from the helper methods. It then picks the one bracket that holds the remainder and
 * converts the annual tax back to the pay frequency.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galteza.Data.Calculators.Tax.State.Georgia
{
    public abstract class TaxTable : TaxTableHeader
    {
        public override StateOrProvince State => StateOrProvince.GA;

        public abstract IEnumerable<TaxableWithholding> StandardDeductions { get; }

        public abstract IEnumerable<TaxableWithholding> PersonalAllowances { get; }

        public abstract decimal DependentAllowances { get; }

        public abstract IEnumerable<TaxableWithholding> TaxableWithholdings { get; }

        public virtual decimal Calculate(
            decimal grossWages,
            PayrollFrequency frequency,
            FilingStatus filingStatus = FilingStatus.Single,
            int personalAllowances = 1,
            int dependentAllowances = 0)
        {
            if (grossWages < 0.00m)
            {
                throw new ArgumentOutOfRangeException("grossWages cannot be a negative number");
            }
            if (personalAllowances < 0.0m)
            {
                throw new ArgumentOutOfRangeException("personalAllowances cannot be a negative number");
            }
            if (dependentAllowances < 0.0m)
            {
                throw new ArgumentOutOfRangeException("dependentAllowances cannot be a negative number");
            }

            decimal annualizedGrossPay = PayrollFrequencies.CalculateAnnualized(frequency, grossWages);
            decimal taxableWages = annualizedGrossPay;
            taxableWages -= this.GetStandardDeduction(filingStatus);
            taxableWages -= this.GetPersonalAllowance(filingStatus, personalAllowances);
            taxableWages -= this.GetDependentAllowance(filingStatus, dependentAllowances);

            // Deductions can exceed the annualized wages, and returning here keeps the bracket
            // lookup from running on a non-positive amount.
            if (taxableWages <= 0.00m)
            {
                return 0.00m;
            }

            TaxableWithholding bracket = this.GetTaxWithholding(filingStatus, taxableWages);
            // Example: taxable 15000 for a row starting at 7000 with base 230 and rate 0.06 gives
            // 230 + 8000 × 0.06 = 710 a year.
            decimal annualTax = bracket.TaxBase + (taxableWages - bracket.StartingAmount) * bracket.TaxRate;

            return PayrollFrequencies.CalculateDeannualized(frequency, annualTax);
        }

        internal virtual decimal GetStandardDeduction(FilingStatus filingStatus)
        {
            // Single throws unless exactly one row matches the filing status, so each subclass
            // must list every status once; the deduction amount is held in StartingAmount.
            return this.StandardDeductions.Where(d => d.FilingStatus == filingStatus).Select(d => d.StartingAmount).Single();
        }

        internal virtual decimal GetPersonalAllowance(FilingStatus filingStatus, int personalAllowances = 1)
        {
            // A married-one-income filer claiming exactly one allowance is priced with the
            // married-filing-separate row instead.
            if (personalAllowances == 1 && FilingStatus.MarriedWithOneIncome == filingStatus)
            {
                filingStatus = FilingStatus.MarriedFilingSeperate;
            }
            return this.PersonalAllowances.Where(d => d.FilingStatus == filingStatus).Select(d => d.StartingAmount).Single() * personalAllowances;
        }

        internal virtual decimal GetDependentAllowance(FilingStatus filingStatus, int dependentAllowances = 0)
        {
            return this.DependentAllowances * dependentAllowances;
        }

        internal virtual TaxableWithholding GetTaxWithholding(FilingStatus filingStatus, decimal taxableWages)
        {
            if (taxableWages < 0.00m)
            {
                return new TaxableWithholding();
            }

            // StartingAmount is inclusive and MaximumWage exclusive, so a status's rows must be
            // contiguous and non-overlapping or Single throws; taxable 750 lands in the row
            // starting at 750, not the one ending there.
            return this.TaxableWithholdings
                .Where(d => d.FilingStatus == filingStatus)
                .Where(d => d.StartingAmount <= taxableWages)
                .Where(d => (taxableWages < d.MaximumWage))
                .Select(d => d)
                .Single();
        }
    }
}
