using System;
using System.Collections.Generic;
using System.Linq;

namespace Galteza.Data.Calculators.Tax.State.Hawaii;

/// <summary>
/// Base of the yearly Hawaii tables: annualized wages less Allowance for each allowance fall in
/// one of the filing status's TaxRates rows (FloorAmount up to CeilingAmount); the tax is its
/// TaxBase plus TaxRate on the amount over FloorAmount, spread back over the pay period.
/// </summary>
public abstract class TaxTable : TaxTableHeader, IStateTaxCalculator
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.HI;

    /// <summary>
    /// Yearly amount taken off annualized wages for each allowance.
    /// </summary>
    protected abstract decimal Allowance { get; }

    protected abstract IEnumerable<TaxableWithholding> TaxRates { get; }

    public decimal Calculate(StateTaxCalcParams taxCalcParams)
    {
        if (taxCalcParams.GrossWages < decimal.Zero)
        {
            throw new ArgumentOutOfRangeException("GrossWages cannot be a negative number");
        }

        if (taxCalcParams.PersonalAllowances < 0)
        {
            throw new ArgumentOutOfRangeException("PersonalAllowances cannot be a negative number");
        }

        var wages = PayrollFrequencies.CalculateAnnualized(taxCalcParams.PayPeriodFrequency, taxCalcParams.GrossWages)
                    - (taxCalcParams.PersonalAllowances * Allowance);

        if (wages <= decimal.Zero)
        {
            return decimal.Zero;
        }

        // Rows are half-open (a ceiling is the next row's floor). Single throws for a filing
        // status the table has no rows for (only Single and Married are listed).
        var row = TaxRates
            .Where(r => r.FilingStatus == taxCalcParams.FilingStatus)
            .Single(r => r.FloorAmount <= wages && wages < r.CeilingAmount);

        var tax = row.TaxBase + ((wages - row.FloorAmount) * row.TaxRate);

        return PayrollFrequencies.CalculateDeannualized(taxCalcParams.PayPeriodFrequency, tax);
    }
}
