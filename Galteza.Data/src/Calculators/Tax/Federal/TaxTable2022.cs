/*
 * Supplies the fixed federal payroll figures for 2022 through the ITaxTable members, with a Social
 * Security wage base of 147,000, Medicare and unemployment rates and bases, election-worker
 * thresholds, a supplemental rate, withholding brackets by filing status and allowances by pay
 * frequency. Every scalar is an expression-bodied property, and Year comes from EffectiveDate
 * rather than a separate literal. Rates are whole percentages except SupplementalWagePercentage,
 * which is a fraction. Brackets, Allowances and AlienAllowances are yield-based getters, so each
 * enumeration constructs fresh objects in a fixed order, and changes a caller makes to a returned
 * object do not reach later enumerations.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.Federal;

/// <summary>
/// The Internal Revenue Service (IRS) tax table for year 2022.
/// </summary>
public sealed class TaxTable2022 : ITaxTable
{
    // Effective 2022-01-01
    // https://taxsummaries.pwc.com/united-states/individual/other-taxes	

    /// <summary>
    /// Tax table effective date.
    /// </summary>
    public DateTime EffectiveDate => new DateTime(2022, 01, 01);	

    /// <summary>
    /// Tax table year.
    /// </summary>
    public int Year => EffectiveDate.Year;

    /// <summary>
    /// Social Security wage base.
    /// </summary>
    public decimal SocialSecurityWageBase => 147_000;

    /// <summary>
    /// Social Security percentage withheld from employee wages.
    /// </summary>
    public decimal FicaEmployeePercentage => 6.2M;

    /// <summary>
    /// Social Security percentage paid from the employer.
    /// </summary>
    public decimal FicaEmployerPercentage => FicaEmployeePercentage;

    /// <summary>
    /// Medicare percentage withheld from employee wages.
    /// </summary>
    public decimal MedicarePercentage => 1.45M;

    /// <summary>
    /// Additional Medicare percentage withheld from employee wages.
    /// </summary>
    /// <remarks>
    /// After the employer withholds on wages over $200,000 for the rest of the calendar year,
    /// 0.9% is the only remainder of Medicare withholding.
    /// </remarks>
    public decimal AdditionalMedicarePercentage => 0.9M;

    /// <summary>
    /// Additional Medicare wage base to reach the additional yearly withholding threshold.
    /// </summary>
    public decimal AdditionalMedicareWageBase => 200_000;

    /// <summary>
    /// Federal unemployment percentage paid by the employer.
    /// </summary>
    public decimal FutaEmployerPercentage => 0.6M;

    /// <summary>
    /// Federal unemployment wage base.
    /// </summary>
    public decimal FutaWageBase => 7_000;

    /// <summary>
    /// Election worker minimum FICA wages for Social Security and Medicare withholding.
    /// </summary>
    public decimal ElectionWorkerFicaMinWages => 1_950;

    /// <summary>
    /// Election worker minimum federal wages for income tax withholding.
    /// </summary>
    public decimal ElectionWorkerFederalMinWages => 600;

    /// <summary>
    /// Supplemental wage payment percentage.
    /// </summary>
    /// <remarks>
    /// Supplement wages are: bonus, vacation, commission. If the wage is under $1 million,
    /// and the employee is NOT a highly compensated employee use 22%,
    /// otherwise use 37% for employees designated as highly compensated employees.
    /// </remarks>
    public decimal SupplementalWagePercentage => 0.22M;

    /// <summary>
    /// Federal income tax withholding brackets.
    /// </summary>
    public IEnumerable<TaxTableEntry> Brackets
    {
        // Single
        get
        {
            // The Single group starts at 0 and its rows rise by Minimum, with each Maximum
            // repeated as the next Minimum. An amount exactly on a boundary, such as 3,800, is
            // named by two rows, so which one applies depends on how the rows are compared. This
            // row's 0% rate and Base of 0 mean nothing accrues below 3,800.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 0.00M, Maximum = 3_800.00M, Base = 0.00M, Percentage = 0.00M };
            // The rate 10M means 10%. This row's full width adds (13,500 − 3,800) × 10% = 970,
            // which becomes the next row's Base.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 3_800.00M, Maximum = 13_500.00M, Base = 0.00M, Percentage = 10M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 13_500.00M, Maximum = 43_275.00M, Base = 970.00M, Percentage = 12M };
            // For 60,000, reading the row as Base plus Percentage of the excess over Minimum gives
            // 4,543 + (60,000 − 43,275) × 22% = 8,222.50. At 88,000 the same reading reaches 4,543
            // + 44,725 × 22% = 14,382.50, the next row's Base.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 43_275.00M, Maximum = 88_000.00M, Base = 4_543.00M, Percentage = 22M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 88_000.00M, Maximum = 164_525.00M, Base = 14_382.50M, Percentage = 24M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 164_525.00M, Maximum = 207_900.00M, Base = 32_748.50M, Percentage = 32M };
            // This Base is the running total: 32,748.50 + (207,900 − 164,525) × 32% = 46,628.50.
            // Any change to a lower row's range or rate must be carried into every Base above it.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 207_900.00M, Maximum = 514_100.00M, Base = 46_628.50M, Percentage = 35M };
            // decimal.MaxValue as Maximum leaves the last range open-ended. Its Base is 46,628.50
            // + (514,100 − 207,900) × 35% = 153,798.50.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 514_100.00M, Maximum = decimal.MaxValue, Base = 153_798.50M, Percentage = 37M };

            // Married Filing Joint
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 0.00M, Maximum = 11_800.00M, Base = 0.00M, Percentage = 0.00M };
            // In the Married Filing Joint group, the 0% band ends at 11,800, and this row
            // contributes (31,200 − 11,800) × 10% = 1,940 to the next Base.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 11_800.00M, Maximum = 31_200.00M, Base = 0.00M, Percentage = 10M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 31_200.00M, Maximum = 90_750.00M, Base = 1_940.00M, Percentage = 12M };
            // For 200,000 this row's own Base is not enough: the amount lies in the next row,
            // where 28,765 + (200,000 − 180,200) × 24% = 33,517. The 28,765 itself equals 9,086 +
            // 89,450 × 22%.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 90_750.00M, Maximum = 180_200.00M, Base = 9_086.00M, Percentage = 22M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 180_200.00M, Maximum = 333_250.00M, Base = 28_765.00M, Percentage = 24M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 333_250.00M, Maximum = 420_000.00M, Base = 65_497.00M, Percentage = 32M };
            // This Base follows from the row below: 65,497 + (420,000 − 333,250) × 32% = 93,257.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 420_000.00M, Maximum = 624_150.00M, Base = 93_257.00M, Percentage = 35M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 624_150.00M, Maximum = decimal.MaxValue, Base = 164_709.50M, Percentage = 37.0M };

            // Widower with Dependent Child
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 0.00M, Maximum = 11_800.00M, Base = 0.00M, Percentage = 0.00M };
            // The Widower with Dependent Child rows carry the same numbers as Married Filing
            // Joint, written out again, so both groups must be edited together to stay equal.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 11_800.00M, Maximum = 31_200.00M, Base = 0.00M, Percentage = 10M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 31_200.00M, Maximum = 90_750.00M, Base = 1_940.00M, Percentage = 12M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 90_750.00M, Maximum = 180_200.00M, Base = 9_086.00M, Percentage = 22M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 180_200.00M, Maximum = 333_250.00M, Base = 28_765.00M, Percentage = 24M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 333_250.00M, Maximum = 420_000.00M, Base = 65_497.00M, Percentage = 32M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 420_000.00M, Maximum = 624_150.00M, Base = 93_257.00M, Percentage = 35M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 624_150.00M, Maximum = decimal.MaxValue, Base = 164_709.50M, Percentage = 37.0M };

            // Married Filing Seperate
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 0.00M, Maximum = 3800.00M, Base = 0.00M, Percentage = 0.00M };
            // These rows duplicate the Single ranges, rates and Bases.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 3_800.00M, Maximum = 13_500.00M, Base = 0.00M, Percentage = 10M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 13_500.00M, Maximum = 43_275.00M, Base = 970.00M, Percentage = 12M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 43_275.00M, Maximum = 88_000.00M, Base = 4_543.00M, Percentage = 22M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 88_000.00M, Maximum = 164_525.00M, Base = 14_382.50M, Percentage = 24M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 164_525.00M, Maximum = 207_900.00M, Base = 32_748.50M, Percentage = 32M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 207_900.00M, Maximum = 514_100.00M, Base = 46_628.50M, Percentage = 35M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 514_100.00M, Maximum = decimal.MaxValue, Base = 153_798.50M, Percentage = 37M };

            // Head of Household
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 0.00M, Maximum = 3_800M, Base = 0.00M, Percentage = 0.00M };
            // Head of Household also uses the Single numbers, for example Base 970 at 13,500. With
            // eight rows for each of five statuses, the getter yields forty entries.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 3_800.00M, Maximum = 13_500.00M, Base = 0.00M, Percentage = 10M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 13_500.00M, Maximum = 43_275.00M, Base = 970.00M, Percentage = 12M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 43_275.00M, Maximum = 88_000.00M, Base = 4_543.00M, Percentage = 22M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 88_000.00M, Maximum = 164_525.00M, Base = 14_382.50M, Percentage = 24M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 164_525.00M, Maximum = 207_900.00M, Base = 32_748.50M, Percentage = 32M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 207_900.00M, Maximum = 514_100.00M, Base = 46_628.50M, Percentage = 35M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 514_100.00M, Maximum = decimal.MaxValue, Base = 153_798.50M, Percentage = 37M };
        }
    }

    /// <summary>
    /// Allowance amounts.
    /// </summary>
    public IEnumerable<AllowanceValue> Allowances
    {
        // Yields seven AllowanceValue entries, one for each payroll frequency, with new objects on
        // each enumeration.
        get
        {
            // The values come from an annual 4,200 divided by periods per year and rounded to ten
            // cents: 4,200 / 52 = 80.77 → 80.80, and 4,200 / 26 = 161.54 → 161.50. Semi-monthly,
            // monthly, quarterly and annual divide evenly to 175, 350, 1,050 and 4,200.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Weekly, Value = 80.80M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.BiWeekly, Value = 161.50M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.SemiMonthly, Value = 175.00M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Monthly, Value = 350.00M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Quarterly, Value = 1_050.00M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Annually, Value = 4_200.00M };
            // The Daily value matches 4,200 / 260 = 16.15, rounded to 16.20.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Daily, Value = 16.20M };

        }
    }

    /// <summary>
    /// Alien allowance amounts.
    /// </summary>
    public IEnumerable<AllowanceValue> AlienAllowances
    {
        // Uses the same frequency order as Allowances, scaled from an annual 8,000.
        get
        {
            // The values follow 8,000 / 52 = 153.846 → 153.80, 8,000 / 26 = 307.69 → 307.70, 8,000
            // / 24 = 333.33 → 333.30, 8,000 / 12 = 666.67 → 666.70 and 8,000 / 4 = 2,000.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Weekly, Value = 153.80M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.BiWeekly, Value = 307.70M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.SemiMonthly, Value = 333.30M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Monthly, Value = 666.70M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Quarterly, Value = 2_000.00M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Annually, Value = 8_000.00M };
            // The Daily value matches 8,000 / 260 = 30.77, rounded to 30.80, the same divisor as
            // the Daily regular allowance.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Daily, Value =30.80M };
        }
    }
}
