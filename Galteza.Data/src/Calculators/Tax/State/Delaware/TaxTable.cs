/*
 * Computes Delaware state income tax withholding for one pay period, and reports the state's SUI
 * wage base by year. Calculate runs the whole path: it annualizes gross wages through
 * PayrollFrequencies, subtracts the standard deduction for the filing status, finds the one
 * bracket holding the remainder, applies that bracket's base and rate, subtracts the allowance
 * credit, and converts back. The deduction and bracket tables are iterators that build new rows on
 * every read, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galteza.Data.Calculators.Tax.State.Delaware
{
    public class TaxTable : TaxTableHeader
    {
        public override StateOrProvince State { get; internal set; } = StateOrProvince.DE;
        public override decimal SuiWageBase
        {
            get
            {
                // Year is inherited. 2016 and 2017 share one figure, and any year other than 2016
                // to 2018 throws instead of using a default.
                switch (Year)
                {
                    case 2016:
                    case 2017:
                        return 18500.00M;
                    case 2018:
                        return 16500.00M;
                    default:
                        throw new NotImplementedException($"SUI Wage Base is not configured for Delaware for {Year}");
                }
            }
        }
        /// <summary>
        /// Worked example with an annualized figure of 30000 and Single: 30000 - 3250 = 26750,
        /// which falls in the 25000 to 60000 bracket. That gives 1001 + 1750 * 0.0555 = 1098.125.
        /// One allowance takes off 110, leaving 988.125 before de-annualizing. No rounding happens
        /// here.
        /// </summary>
        public virtual decimal Calculate(decimal grossWages, PayrollFrequency frequency, FilingStatus filingStatus = FilingStatus.Single, int personalAllowances = 1)
        {
            if (grossWages < 0)
                throw new ArgumentOutOfRangeException("grossWages cannot be a negative number");
            if (personalAllowances < 0)
                throw new ArgumentOutOfRangeException("personalAllowances cannot be a negative number");

            var taxableWages = PayrollFrequencies.CalculateAnnualized(frequency, grossWages);
            taxableWages = taxableWages - GetStandardDeduction(filingStatus);
            // Returning here keeps GetTaxWithholding from seeing a negative amount, which no
            // bracket matches and which would make Single throw.
            if (taxableWages <= 0)
                return 0.00M;
            var tax = GetTaxWithholding(taxableWages);
            var withholding = tax.TaxBase + ((taxableWages - tax.StartingAmount) * tax.TaxRate);
            // The allowance is a credit against tax, not a deduction from wages. The check below
            // keeps the result at zero when the credit exceeds the tax.
            withholding = withholding - GetPersonalAllowance(personalAllowances);
            if (withholding <= 0)
                return 0.00M;
            return PayrollFrequencies.CalculateDeannualized(frequency, withholding);
        }

        /// <summary>
        /// Single() throws InvalidOperationException for any filing status other than the three
        /// listed in StandardDeductions.
        /// </summary>
        internal virtual decimal GetStandardDeduction(FilingStatus filingStatus)
        {
            return StandardDeductions.Where(d => d.FilingStatus == filingStatus)
                .Select(d => d.StartingAmount).Single();
        }
        internal virtual decimal GetPersonalAllowance(int personalAllowances = 1)
        {
            return PersonalAllowanceValue * personalAllowances;
        }
        /// <summary>
        /// Ranges are half-open: StartingAmount is inclusive and MaximumWage is exclusive. A
        /// boundary value such as 5000 matches only the 5000 to 10000 row. A gap or an overlap in
        /// the table would make Single throw.
        /// </summary>
        internal virtual TaxableWithholding GetTaxWithholding(decimal taxableWages)
        {
            return TaxableWithholdings
                .Where(d => d.StartingAmount <= taxableWages)
                .Where(d => taxableWages < d.MaximumWage)
                .Select(d => d).Single();
        }
        //State Standard Deductions
        private IEnumerable<TaxableWithholding> StandardDeductions
        {
            // Only StartingAmount is used, and it carries the deduction amount. The other fields
            // of TaxableWithholding keep their defaults.
            get
            {
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedFilingSeperate,
                    StartingAmount = 3250.00M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = 3250.00M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedFilingJoint,
                    StartingAmount = 6500.00M
                };
            }
        }

        public decimal PersonalAllowanceValue { get; } = 110.00M;
        /// <summary>
        /// Each TaxBase is the tax owed at the top of the previous bracket, so the formula in
        /// Calculate stays continuous across boundaries. For example, 66 = 3000 * 0.022, and 261 =
        /// 66 + 5000 * 0.039. Wages below 2000 fall in a zero-rate row.
        /// </summary>
        private IEnumerable<TaxableWithholding> TaxableWithholdings
        {
            get
            {
                yield return new TaxableWithholding
                {
                    TaxBase = 0.00M,
                    StartingAmount = 0.00M,
                    MaximumWage = 2000.00M,
                    TaxRate = 0.00M
                };
                yield return new TaxableWithholding
                {
                    TaxBase = 0.00M,
                    StartingAmount = 2000.00M,
                    MaximumWage = 5000.00M,
                    TaxRate = 0.022M
                };
                yield return new TaxableWithholding
                {
                    TaxBase = 66.00M,
                    StartingAmount = 5000.00M,
                    MaximumWage = 10000.00M,
                    TaxRate = 0.039M
                };
                yield return new TaxableWithholding
                {
                    TaxBase = 261.00M,
                    StartingAmount = 10000.00M,
                    MaximumWage = 20000.00M,
                    TaxRate = 0.048M
                };
                yield return new TaxableWithholding
                {
                    TaxBase = 741.00M,
                    StartingAmount = 20000.00M,
                    MaximumWage = 25000.00M,
                    TaxRate = 0.052M
                };
                yield return new TaxableWithholding
                {
                    TaxBase = 1001.00M,
                    StartingAmount = 25000.00M,
                    MaximumWage = 60000.00M,
                    TaxRate = 0.0555M
                };
                // A MaximumWage of decimal.MaxValue leaves this bracket open for every larger
                // value.
                yield return new TaxableWithholding
                {
                    TaxBase = 2943.50M,
                    StartingAmount = 60000.00M,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = 0.066M
                };
            }
        }
    }
}
