/*
 * Computes Kansas withholding for one pay period. Gross wages are annualized and reduced by the
 * per-allowance amount times the allowance count. The result is matched to one bracket for the
 * filing status and taxed as that bracket's base plus its rate on the excess over its start. The
 * tax is then de-annualized and rounded to a whole amount. Derived classes supply the allowance
 * amount and the brackets.
 */
namespace Galteza.Data.Calculators.Tax.State.Kansas;

using Galteza.Data.Calculators.Tax;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Extensions;

public abstract class TaxTable : TaxTableHeader
{
    protected abstract decimal PersonalAllowance { get; }

    public override StateOrProvince State => StateOrProvince.KS;

    protected abstract IEnumerable<TaxableWithholding> TaxableWithholdings { get; }

    public virtual decimal Calculate(decimal grossWages, PayrollFrequency frequency, FilingStatus filingStatus, int personalAllowances = 1)
    {
        if (grossWages < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(grossWages) + " cannot be a negative number");
        }

        if (personalAllowances < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(personalAllowances) + " cannot be a negative number");
        }

        var annualizedWages = PayrollFrequencies.CalculateAnnualized(frequency, grossWages);

        annualizedWages -= this.GetPersonalAllowance(personalAllowances);

        // Allowances at or above annual wages yield no tax, so brackets never need to cover zero
        // or negative amounts.
        if (annualizedWages <= decimal.Zero)
        {
            return decimal.Zero;
        }

        var bracket = this.GetTaxWithholding(filingStatus, annualizedWages);
        // For example, taxable 35,500 in a bracket starting at 30,000 with base 900 and rate 0.05
        // gives 900 + 5,500 × 0.05 = 1,175 per year.
        var incomeTax = bracket.TaxBase + ((annualizedWages - bracket.StartingAmount) * bracket.TaxRate);

        return
            PayrollFrequencies.CalculateDeannualized(
                    frequency,
                    incomeTax)
                .Round(0, MidpointRounding.ToEven);
    }

    /// <summary>
    /// Zero allowances give a zero deduction.
    /// </summary>
    protected virtual decimal GetPersonalAllowance(int personalAllowances = 1)
    {
        return
            this.PersonalAllowance * personalAllowances;
    }

    /// <summary>
    /// Ranges run from the start, inclusive, up to the maximum, exclusive. Single throws unless
    /// exactly one bracket for the status contains the wage, so a status's brackets must neither
    /// overlap nor leave gaps.
    /// </summary>
    protected virtual TaxableWithholding GetTaxWithholding(FilingStatus filingStatus, decimal taxableWages)
    {
        return
            this.TaxableWithholdings
                .Where(d => d.FilingStatus == filingStatus)
                .Where(d => d.StartingAmount <= taxableWages)
                .Where(d => taxableWages < d.MaximumWage)
                .Select(d => d)
                .Single();
    }
}
