using System;
using System.Collections.Generic;
using System.Linq;

namespace Galteza.Data.Calculators.Tax.State.Minnesota;

/// <summary>
/// Base of the yearly Minnesota tables: annualized wages less Allowance for each allowance are
/// taxed by the filing status's bands, TaxBase plus TaxRate on the amount over the band's
/// StartingAmount, then spread back over the pay period.
/// </summary>
public abstract class TaxTable : TaxTableHeader, IStateTaxCalculator
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.MN;

    /// <summary>
    /// Yearly amount taken off annualized wages for each allowance.
    /// </summary>
    public abstract decimal Allowance { get; }

    public abstract IEnumerable<TaxableWithholding> TaxableWithholdings { get; }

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

        // Allowances above wages give zero rather than a negative withholding.
        if (wages <= decimal.Zero)
        {
            return decimal.Zero;
        }

        // Bands are half-open, so a wage equal to MaximumWage takes the next band. Single throws
        // for a filing status the table has no bands for (only Single and Married are listed).
        var band = TaxableWithholdings
            .Where(w => w.FilingStatus == taxCalcParams.FilingStatus)
            .Single(w => w.StartingAmount <= wages && wages < w.MaximumWage);

        var tax = band.TaxBase + ((wages - band.StartingAmount) * band.TaxRate);

        return PayrollFrequencies.CalculateDeannualized(taxCalcParams.PayPeriodFrequency, Math.Max(decimal.Zero, tax));
    }
}
