/*
 * Supplies Georgia's 2018 withholding figures to the shared TaxTable base as plain data. It holds
 * the year, an unemployment wage base, a standard deduction and personal allowance per filing
 * status, one dependent allowance, and six graduated brackets for each of five filing statuses.
 * The collections are built by iterators on every read, so the class keeps no instance state and
 * the empty constructor has nothing to initialise. The three collections list statuses in
 * different orders, so any pairing between them has to go by FilingStatus. Bracket rows carry the
 * running tax in TaxBase, so a wage needs only its own row, not a sum over the rows below it.
 */
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Georgia;

/// <summary>
/// Georgia withholding figures for tax year 2018. All values match the 2017 table, so a correction
/// to one year's figures may need the same change here.
/// </summary>
public class TaxTable2018 : TaxTable
{
    public override int Year => 2018;
    /// <summary>
    /// Wage base for unemployment tax, the same as in 2017.
    /// </summary>
    public override decimal SuiWageBase => 9_500;

    #region Constructor

    /// <summary>
    /// Nothing to set, since every figure below is an expression body or an iterator evaluated when
    /// read.
    /// </summary>
    public TaxTable2018() {}

    #endregion

    #region Properties

    /// <summary>
    /// The deduction amount per filing status is carried in StartingAmount. The getter is an
    /// iterator, so each call yields new objects.
    /// </summary>
    public override IEnumerable<TaxableWithholding> StandardDeductions
    {
        // Five entries, one per filing status, so a filter on FilingStatus finds exactly one.
        get
        {
            // Married with one income gets 3,000, twice the 1,500 given to two-income and separate
            // married filers.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome, StartingAmount = 3_000 };
            // Single and head of household share 2,300 here, as they share 2,700 in
            // PersonalAllowances.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, StartingAmount = 2_300 };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold, StartingAmount = 2_300 };
            // MarriedWithTwoIncomes and MarriedFilingSeperate both take 1,500, and they also match
            // in allowances and brackets, so the two statuses get the same figures throughout this
            // table.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes, StartingAmount = 1_500 };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate, StartingAmount = 1_500 };
        }
    }

    /// <summary>
    /// Personal allowances sit in StartingAmount: 2,700 for Single and head of household, 3,700 for
    /// the married statuses.
    /// </summary>
    public override IEnumerable<TaxableWithholding> PersonalAllowances
    {
        get
        {
            // This list starts with Single, while StandardDeductions starts with
            // MarriedWithOneIncome, so a lookup must match on FilingStatus rather than on
            // position.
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
    /// One flat figure regardless of filing status.
    /// </summary>
    public override decimal DependentAllowances => 3_000;

    /// <summary>
    /// Six contiguous brackets per status: a bracket's MaximumWage is the next one's
    /// StartingAmount, and the last bracket is open-ended at decimal.MaxValue. TaxBase must equal
    /// the cumulative tax at StartingAmount. For example, head of household at 12,000 gives 340 +
    /// 2,000 × 0.06 = 460.
    /// </summary>
    public override IEnumerable<TaxableWithholding> TaxableWithholdings
    {
        // Thirty rows, six per status, grouped by status and ascending by StartingAmount within
        // each group, so filtering on FilingStatus yields one status's bands in order.
        get
        {
            // Single TaxBase values accumulate as 7.50, 37.50, 82.50, 142.50 and 230, from bracket
            // widths 750, 1,500, 1,500, 1,500 and 1,750 at 1% to 5%.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 0.00m, StartingAmount = 0.00m,      MaximumWage = 750.00m,     TaxRate = 0.01m };
            // A Single wage of 1,000 lands here: 7.50 + (1,000 − 750) × 0.02 = 12.50.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 7.50m, StartingAmount = 750.00m,  MaximumWage = 2_250.00m,    TaxRate = 0.02m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 37.50m, StartingAmount = 2_250.00m,  MaximumWage = 3_750.00m,    TaxRate = 0.03m };
            // Single at 5,000: 82.50 + 1,250 × 0.04 = 132.50.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 82.50m, StartingAmount = 3_750.00m,  MaximumWage = 5_250.00m,    TaxRate = 0.04m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 142.50m, StartingAmount = 5_250.00m,  MaximumWage = 7_000.00m,   TaxRate = 0.05m };
            // Every Single wage from 7,000 up uses this row, so at 10,000 the tax is 230 + 3,000 ×
            // 0.06 = 410.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.Single, TaxBase = 230.00m, StartingAmount = 7_000.00m,  MaximumWage = decimal.MaxValue,   TaxRate = 0.06m };

            // 10, 50, 110, 190 and 340 come from widths 1,000, 2,000, 2,000, 2,000 and 3,000 at 1%
            // to 5%.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = 0.00m, StartingAmount = 0.00m,     MaximumWage = 1_000.00m,  TaxRate = 0.01m };
            // Head of household at 2,000 gives 10 + 1,000 × 0.02 = 30, against 7.50 + 1,250 × 0.02
            // = 32.50 for Single at the same wage.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = 10.00m, StartingAmount = 1_000.00m,  MaximumWage = 3_000.00m,  TaxRate = 0.02m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = 50.00m, StartingAmount = 3_000.00m,  MaximumWage = 5_000.00m,  TaxRate = 0.03m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = 110.00m, StartingAmount = 5_000.00m,  MaximumWage = 7_000.00m,  TaxRate = 0.04m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = 190.00m, StartingAmount = 7_000.00m,  MaximumWage = 10_000.00m,  TaxRate = 0.05m };
            // At exactly 10,000 the row before gives 190 + 3,000 × 0.05 = 340 and this row gives
            // 340 + 0, so an edge wage gets the same tax whichever row matches.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = 340.00m, StartingAmount = 10_000.00m,  MaximumWage = decimal.MaxValue,   TaxRate = 0.06m };

            // Same brackets as head of household.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = 0.00m, StartingAmount = 0.00m,     MaximumWage = 1_000.00m,  TaxRate = 0.01m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = 10.00m, StartingAmount = 1_000.00m,  MaximumWage = 3_000.00m,  TaxRate = 0.02m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = 50.00m, StartingAmount = 3_000.00m,  MaximumWage = 5_000.00m,  TaxRate = 0.03m };
            // Married with one income at 6,000: 110 + 1,000 × 0.04 = 150.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = 110.00m, StartingAmount = 5_000.00m,  MaximumWage = 7_000.00m,  TaxRate = 0.04m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = 190.00m, StartingAmount = 7_000.00m,  MaximumWage = 10_000.00m,  TaxRate = 0.05m };
            // Married with one income at 15,000: 340 + 5,000 × 0.06 = 640.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = 340.00m, StartingAmount = 10_000.00m,  MaximumWage = decimal.MaxValue,   TaxRate = 0.06m };

            // 5, 25, 55, 95 and 170 come from widths 500, 1,000, 1,000, 1,000 and 1,500 at 1% to
            // 5%.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = 0.00m, StartingAmount = 0.00m,     MaximumWage = 500.00m,   TaxRate = 0.01m };
            // A separate filer at 1,000 pays 5 + 500 × 0.02 = 15, more than the 12.50 a Single
            // filer pays at that wage, because these bands are narrower.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = 5.00m, StartingAmount = 500.00m,  MaximumWage = 1_500.00m,  TaxRate = 0.02m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = 25.00m, StartingAmount = 1_500.00m,  MaximumWage = 2_500.00m,  TaxRate = 0.03m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = 55.00m, StartingAmount = 2_500.00m,  MaximumWage = 3_500.00m,  TaxRate = 0.04m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = 95.00m, StartingAmount = 3_500.00m,  MaximumWage = 5_000.00m,  TaxRate = 0.05m };
            // The 6% rate starts at 5,000 for this status, against 7,000 for Single and 10,000 for
            // head of household.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = 170.00m, StartingAmount = 5_000.00m,  MaximumWage = decimal.MaxValue,   TaxRate = 0.06m };

            // Same brackets as married filing separately.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = 0.00m, StartingAmount = 0.00m,     MaximumWage = 500.00m,   TaxRate = 0.01m };
            // At 1,000 this row gives 5 + 500 × 0.02 = 15, the same as the separate-filer row.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = 5.00m, StartingAmount = 500.00m,  MaximumWage = 1_500.00m,  TaxRate = 0.02m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = 25.00m, StartingAmount = 1_500.00m,  MaximumWage = 2_500.00m,  TaxRate = 0.03m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = 55.00m, StartingAmount = 2_500.00m,  MaximumWage = 3_500.00m,  TaxRate = 0.04m };
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = 95.00m, StartingAmount = 3_500.00m,  MaximumWage = 5_000.00m,  TaxRate = 0.05m };
            // At 8,000: 170 + 3,000 × 0.06 = 350.
            yield return new TaxableWithholding { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = 170.00m, StartingAmount = 5_000.00m,  MaximumWage = decimal.MaxValue,   TaxRate = 0.06m };
        }
    }

    #endregion
}
