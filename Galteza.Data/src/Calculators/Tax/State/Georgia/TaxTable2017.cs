/*
 * Supplies the fixed 2017 figures for one state tax table: a year, a wage base, standard
 * deductions and personal allowances for each filing status, a flat dependent allowance, and
 * graduated withholding brackets for each filing status. Each collection is an iterator property,
 * so every enumeration builds new TaxableWithholding objects, and callers cannot alter the table
 * by changing what they receive. The brackets hold running totals in TaxBase, so each row pairs
 * its StartingAmount-to-MaximumWage range with a precomputed amount for everything below it.
 */
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Georgia;

/// <summary>
/// Only overrides members of TaxTable and holds no fields of its own, so every instance returns
/// identical data.
/// </summary>
public class TaxTable2017 : TaxTable
{
    public override int Year => 2017;
    /// <summary>
    /// A single 9,500 figure with no filing-status split, unlike the collections below.
    /// </summary>
    public override decimal SuiWageBase => 9_500;

    #region Constructor

    public TaxTable2017() {}

    #endregion

    #region Properties

    /// <summary>
    /// Each entry carries the deduction amount in StartingAmount; TaxBase, MaximumWage and TaxRate
    /// are not set. Married with two incomes and married filing separately each get 1,500, half the
    /// one-income figure of 3,000.
    /// </summary>
    public override IEnumerable<TaxableWithholding> StandardDeductions
    {
        get
        {
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome, StartingAmount = 3_000 };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, StartingAmount = 2_300 };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold, StartingAmount = 2_300 };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes, StartingAmount = 1_500 };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate, StartingAmount = 1_500 };
        }
    }

    /// <summary>
    /// Uses the same StartingAmount convention as StandardDeductions. Every married status receives
    /// 3,700 here, including the two that get only 1,500 in StandardDeductions, while Single and
    /// HeadOfHousehold share 2,700.
    /// </summary>
    public override IEnumerable<TaxableWithholding> PersonalAllowances
    {
        get
        {
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single,  StartingAmount = 2_700 };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold,  StartingAmount = 2_700 };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome,  StartingAmount = 3_700 };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes,  StartingAmount = 3_700 };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate,  StartingAmount = 3_700 };
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// One amount for every filing status, not split by status as the two collections above are.
    /// </summary>
    public override decimal DependentAllowances => 3_000;

    /// <summary>
    /// Six rows for each of five filing statuses, 30 in all. Within a status, each row's
    /// MaximumWage equals the next row's StartingAmount, the rate climbs by 0.01 per row, and the
    /// last row is capped at decimal.MaxValue, so no wage falls above it.
    /// </summary>
    public override IEnumerable<TaxableWithholding> TaxableWithholdings
    {
        get
        {
            // TaxBase is the tax on all lower rows: 750 × 0.01 = 7.50, then 7.50 + 1,500 × 0.02 =
            // 37.50, and so on up to 230.00. Under TaxBase + (wage − StartingAmount) × TaxRate, a
            // wage of 4,000 gives 82.50 + 250 × 0.04 = 92.50. At a shared boundary such as 750,
            // both adjoining rows give 7.50. Changing any bound or rate means recomputing every
            // TaxBase after it.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 0.00m, StartingAmount = 0.00m,      MaximumWage = 750.00m,     TaxRate = 0.01m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 7.50m, StartingAmount = 750.00m,  MaximumWage = 2_250.00m,    TaxRate = 0.02m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 37.50m, StartingAmount = 2_250.00m,  MaximumWage = 3_750.00m,    TaxRate = 0.03m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 82.50m, StartingAmount = 3_750.00m,  MaximumWage = 5_250.00m,    TaxRate = 0.04m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 142.50m, StartingAmount = 5_250.00m,  MaximumWage = 7_000.00m,   TaxRate = 0.05m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 230.00m, StartingAmount = 7_000.00m,  MaximumWage = decimal.MaxValue,   TaxRate = 0.06m };

            // HeadOfHousehold rows are identical to the MarriedWithOneIncome rows below. Widths of
            // 1,000, 2,000, 2,000, 2,000 and 3,000 give TaxBase values of 10, 50, 110, 190 and
            // 340.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = 0.00m, StartingAmount = 0.00m,     MaximumWage = 1_000.00m,  TaxRate = 0.01m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = 10.00m, StartingAmount = 1_000.00m,  MaximumWage = 3_000.00m,  TaxRate = 0.02m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = 50.00m, StartingAmount = 3_000.00m,  MaximumWage = 5_000.00m,  TaxRate = 0.03m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = 110.00m, StartingAmount = 5_000.00m,  MaximumWage = 7_000.00m,  TaxRate = 0.04m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = 190.00m, StartingAmount = 7_000.00m,  MaximumWage = 10_000.00m,  TaxRate = 0.05m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = 340.00m, StartingAmount = 10_000.00m,  MaximumWage = decimal.MaxValue,   TaxRate = 0.06m };

            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = 0.00m, StartingAmount = 0.00m,     MaximumWage = 1_000.00m,  TaxRate = 0.01m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = 10.00m, StartingAmount = 1_000.00m,  MaximumWage = 3_000.00m,  TaxRate = 0.02m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = 50.00m, StartingAmount = 3_000.00m,  MaximumWage = 5_000.00m,  TaxRate = 0.03m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = 110.00m, StartingAmount = 5_000.00m,  MaximumWage = 7_000.00m,  TaxRate = 0.04m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = 190.00m, StartingAmount = 7_000.00m,  MaximumWage = 10_000.00m,  TaxRate = 0.05m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = 340.00m, StartingAmount = 10_000.00m,  MaximumWage = decimal.MaxValue,   TaxRate = 0.06m };

            // MarriedFilingSeperate and MarriedWithTwoIncomes share the same half-width rows: 500
            // × 0.01 = 5, then 5 + 1,000 × 0.02 = 25, up to 95 + 1,500 × 0.05 = 170.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = 0.00m, StartingAmount = 0.00m,     MaximumWage = 500.00m,   TaxRate = 0.01m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = 5.00m, StartingAmount = 500.00m,  MaximumWage = 1_500.00m,  TaxRate = 0.02m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = 25.00m, StartingAmount = 1_500.00m,  MaximumWage = 2_500.00m,  TaxRate = 0.03m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = 55.00m, StartingAmount = 2_500.00m,  MaximumWage = 3_500.00m,  TaxRate = 0.04m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = 95.00m, StartingAmount = 3_500.00m,  MaximumWage = 5_000.00m,  TaxRate = 0.05m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = 170.00m, StartingAmount = 5_000.00m,  MaximumWage = decimal.MaxValue,   TaxRate = 0.06m };

            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = 0.00m, StartingAmount = 0.00m,     MaximumWage = 500.00m,   TaxRate = 0.01m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = 5.00m, StartingAmount = 500.00m,  MaximumWage = 1_500.00m,  TaxRate = 0.02m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = 25.00m, StartingAmount = 1_500.00m,  MaximumWage = 2_500.00m,  TaxRate = 0.03m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = 55.00m, StartingAmount = 2_500.00m,  MaximumWage = 3_500.00m,  TaxRate = 0.04m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = 95.00m, StartingAmount = 3_500.00m,  MaximumWage = 5_000.00m,  TaxRate = 0.05m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = 170.00m, StartingAmount = 5_000.00m,  MaximumWage = decimal.MaxValue,   TaxRate = 0.06m };
        }
    }

    #endregion
}
