using System;
using System.Collections.Generic;
using System.Linq;

namespace Galteza.Data.Calculators.Tax.State.Kentucky;

/// <summary>
/// Base of the yearly Kentucky tables: annualized wages less the standard deduction are taxed
/// band by band (each Bracket taxes the next Amount of wages at its Percentage; the last one takes
/// everything left), the Exemption credit per allowance comes off the tax, and the result is
/// spread back over the pay period.
/// </summary>
public abstract class TaxTable : TaxTableHeader, IStateTaxCalculator
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.KY;

    protected abstract IEnumerable<TaxableWithholding> Brackets { get; }

    /// <summary>
    /// Yearly tax credit for each allowance.
    /// </summary>
    protected abstract decimal Exemption { get; }

    protected abstract decimal StandardDeduction { get; }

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

        var remaining = PayrollFrequencies.CalculateAnnualized(taxCalcParams.PayPeriodFrequency, taxCalcParams.GrossWages)
                        - StandardDeduction;

        var brackets = Brackets.ToList();
        var tax = decimal.Zero;
        for (var i = 0; i < brackets.Count && remaining > decimal.Zero; i++)
        {
            var taxed = i == brackets.Count - 1 ? remaining : Math.Min(remaining, brackets[i].Amount);
            tax += taxed * brackets[i].Percentage;
            remaining -= taxed;
        }

        tax -= taxCalcParams.PersonalAllowances * Exemption;

        // Credits above the tax give zero rather than a negative withholding.
        return PayrollFrequencies.CalculateDeannualized(taxCalcParams.PayPeriodFrequency, Math.Max(decimal.Zero, tax));
    }
}
