using System;

namespace Galteza.Data.Calculators.Tax.State.NorthCarolina;

/// <summary>
/// Base of the yearly North Carolina tables: a flat rate on annualized wages less the standard
/// deduction for the filing status and AllowanceValue for each allowance.
/// </summary>
public abstract class TaxTable : TaxTableHeader, IStateTaxCalculator
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.NC;

    /// <summary>
    /// Yearly amount taken off annualized wages for each allowance.
    /// </summary>
    public abstract decimal AllowanceValue { get; }

    /// <summary>
    /// Flat rate as a fraction, applied to the annual taxable wages.
    /// </summary>
    public abstract decimal TaxRate { get; }

    public abstract decimal StandardDeduction(FilingStatus taxStatus);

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
                    - StandardDeduction(taxCalcParams.FilingStatus)
                    - (taxCalcParams.PersonalAllowances * AllowanceValue);

        // Deductions above wages give zero rather than a negative withholding.
        return PayrollFrequencies.CalculateDeannualized(taxCalcParams.PayPeriodFrequency, Math.Max(decimal.Zero, wages * TaxRate));
    }
}
