/*
 * Supplies Alabama's 2018 withholding data as fixed rows: an SUI wage base, dependent allowances
 * by income band, standard deductions and personal allowances by filing status, and rate rows by
 * filing status. Each collection is an iterator, so every enumeration yields new
 * TaxableWithholding objects and nothing is cached or shared between reads. Rows only carry
 * amounts; choosing a row and applying Increment, IncrementDivisor, TaxAmount or TaxRate is done
 * by the consumers of these properties.
 */
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Alabama;

public class TaxTable2018 : TaxTable
{
    public override int Year => 2018;

    public override decimal SuiWageBase => 8000;

    /// <summary>
    /// Three income bands with no FilingStatus set, so every row carries that property's default
    /// value; the amount falls from 1000 to 500 to 300 as income rises. Adjacent bands share their
    /// boundary values (20000 and 100000), so which row an income exactly on a boundary falls in
    /// depends on how the consumer compares floor and ceiling. decimal.MaxValue leaves the top band
    /// open-ended.
    /// </summary>
    public override IEnumerable<TaxableWithholding> DependentAllowances
    {
        get
        {
            yield return new() { FloorAmount = 0.00M, CeilingAmount = 20000.00M, StartingAmount = 1000.00M };

            yield return new() { FloorAmount = 20000.00M, CeilingAmount = 100000.00M, StartingAmount = 500.00M };

            yield return new() { FloorAmount = 100000.00M, CeilingAmount = decimal.MaxValue, StartingAmount = 300.00M };
        }
    }

    /// <summary>
    /// Each filing status has three bands that share their boundary values. For most statuses there
    /// is a flat amount up to 20499, a middle band up to 30000 that starts from that same amount,
    /// and a lower flat amount above 30000.
    /// </summary>
    public override IEnumerable<TaxableWithholding> StandardDeductions
    {
        get
        {
            yield return new()
            {
                FilingStatus = FilingStatus.NoExemptions,
                FloorAmount = 0.00M,
                CeilingAmount = 20499.00M,
                StartingAmount = 2500.00M
            };

            // Only the middle bands set Increment and IncrementDivisor; the outer bands leave them
            // at their defaults and carry just a flat StartingAmount.
            yield return new()
            {
                FilingStatus = FilingStatus.NoExemptions,
                FloorAmount = 20499.00M,
                CeilingAmount = 30000.00M,
                StartingAmount = 2500.00M,
                Increment = 25.00M,
                IncrementDivisor = 500.00M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.NoExemptions,
                FloorAmount = 30000.00M,
                CeilingAmount = decimal.MaxValue,
                StartingAmount = 2000.00M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.Single,
                FloorAmount = 0.00M,
                CeilingAmount = 20499.00M,
                StartingAmount = 2500.00M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.Single,
                FloorAmount = 20499.00M,
                CeilingAmount = 30000.00M,
                StartingAmount = 2500.00M,
                Increment = 25.00M,
                IncrementDivisor = 500.00M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.Single,
                FloorAmount = 30000.00M,
                CeilingAmount = decimal.MaxValue,
                StartingAmount = 2000.00M
            };

            // Married filing separately uses a narrower middle band, 10249 to 15000 with an
            // Increment of 88 per 250. Its starting amounts are exactly half the Married ones:
            // 3750 against 7500, and 2000 against 4000.
            yield return new()
            {
                FilingStatus = FilingStatus.MarriedFilingSeperate,
                FloorAmount = 0.00M,
                CeilingAmount = 10249.00M,
                StartingAmount = 3750.00M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.MarriedFilingSeperate,
                FloorAmount = 10249.00M,
                CeilingAmount = 15000.00M,
                StartingAmount = 3750.00M,
                Increment = 88.00M,
                IncrementDivisor = 250.00M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.MarriedFilingSeperate,
                FloorAmount = 15000.00M,
                CeilingAmount = decimal.MaxValue,
                StartingAmount = 2000.00M
            };

            // Married has the largest deduction amounts in this table, 7500 falling to 4000, with
            // an Increment of 175 per 500 across the middle band.
            yield return new()
            {
                FilingStatus = FilingStatus.Married,
                FloorAmount = 0.00M,
                CeilingAmount = 20499.00M,
                StartingAmount = 7500.00M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.Married,
                FloorAmount = 20499.00M,
                CeilingAmount = 30000.00M,
                StartingAmount = 7500.00M,
                Increment = 175.00M,
                IncrementDivisor = 500.00M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.Married,
                FloorAmount = 30000.00M,
                CeilingAmount = decimal.MaxValue,
                StartingAmount = 4000.00M
            };

            // Head of family starts at 4700 and ends at the same 2000 as Single and NoExemptions,
            // with an Increment of 135 per 500.
            yield return new()
            {
                FilingStatus = FilingStatus.HeadOfFamily,
                FloorAmount = 0.00M,
                CeilingAmount = 20499.00M,
                StartingAmount = 4700.00M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.HeadOfFamily,
                FloorAmount = 20499.00M,
                CeilingAmount = 30000.00M,
                StartingAmount = 4700.00M,
                Increment = 135.00M,
                IncrementDivisor = 500.00M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.HeadOfFamily,
                FloorAmount = 30000.00M,
                CeilingAmount = decimal.MaxValue,
                StartingAmount = 2000.00M
            };
        }
    }

    /// <summary>
    /// One row per filing status with only StartingAmount set, so no income band applies.
    /// NoExemptions gets 0, Single and married filing separately get 1500, and head of family and
    /// Married get 3000.
    /// </summary>
    public override IEnumerable<TaxableWithholding> PersonalAllowances
    {
        get
        {
            yield return new()
            {
                FilingStatus = FilingStatus.NoExemptions,
                StartingAmount = 0.00M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.Single,
                StartingAmount = 1500.00M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.MarriedFilingSeperate,
                StartingAmount = 1500.00M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.HeadOfFamily,
                StartingAmount = 3000.00M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.Married,
                StartingAmount = 3000.00M
            };
        }
    }

    /// <summary>
    /// Three rate rows per filing status at 2%, 4% and 5%, in rising order. NoExemptions, Single,
    /// HeadOfFamily and MarriedFilingSeperate share the amounts 500, 2500 and 3000. Married doubles
    /// each amount to 1000, 5000 and 6000 while keeping the same rates.
    /// </summary>
    public override IEnumerable<TaxableWithholding> TaxableWithholdings
    {
        get
        {
            // TaxRate is stored as a fraction, with 0.02 meaning 2%, unlike the whole-number
            // percentages that the federal FUTA calculation divides by 100.
            yield return new()
            {
                FilingStatus = FilingStatus.NoExemptions,
                TaxAmount = 500.00M,
                TaxRate = 0.02M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.NoExemptions,
                TaxAmount = 2500.00M,
                TaxRate = 0.04M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.NoExemptions,
                TaxAmount = 3000.00M,
                TaxRate = 0.05M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.Single,
                TaxAmount = 500.00M,
                TaxRate = 0.02M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.Single,
                TaxAmount = 2500.00M,
                TaxRate = 0.04M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.Single,
                TaxAmount = 3000.00M,
                TaxRate = 0.05M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.HeadOfFamily,
                TaxAmount = 500.00M,
                TaxRate = 0.02M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.HeadOfFamily,
                TaxAmount = 2500.00M,
                TaxRate = 0.04M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.HeadOfFamily,
                TaxAmount = 3000.00M,
                TaxRate = 0.05M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.MarriedFilingSeperate,
                TaxAmount = 500.00M,
                TaxRate = 0.02M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.MarriedFilingSeperate,
                TaxAmount = 2500.00M,
                TaxRate = 0.04M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.MarriedFilingSeperate,
                TaxAmount = 3000.00M,
                TaxRate = 0.05M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.Married,
                TaxAmount = 1000.00M,
                TaxRate = 0.02M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.Married,
                TaxAmount = 5000.00M,
                TaxRate = 0.04M
            };

            yield return new()
            {
                FilingStatus = FilingStatus.Married,
                TaxAmount = 6000.00M,
                TaxRate = 0.05M
            };
        }
    }
}
