/*
 * Supplies the fixed federal payroll figures for tax year 2019 through the ITaxTable contract:
 * flat rates and wage bases as constant properties, plus bracket rows and per-pay-frequency
 * allowance amounts produced by iterator properties. The class holds no fields or state. Each
 * enumeration of Brackets, Allowances or AlienAllowances builds new row objects, so changing a row
 * a caller received cannot affect later reads. The bracket rows are grouped by filing status.
 * Within each group the rows run from a zero-rate floor up to an open-ended top row.
 */
using System;
using System.Collections.Generic;
namespace Galteza.Data.Calculators.Tax.Federal;
/// <summary>
/// Effective January 1, 2019
/// </summary>
public sealed class TaxTable2019 : ITaxTable
{
    /// <summary>
    /// Derived from EffectiveDate rather than stored, so moving the effective date also moves the
    /// reported year.
    /// </summary>
    public DateTime EffectiveDate => new DateTime(2019, 1, 1);
    public int Year => EffectiveDate.Year;
    /// <summary>
    /// Wage base for the social security portion of FICA, next to the 6.2 employee and employer
    /// percentages below.
    /// </summary>
    public decimal SocialSecurityWageBase => 132900M;
    public decimal FicaEmployeePercentage => 6.2M;
    /// <summary>
    /// Returns the employee rate rather than its own literal, so editing the employee percentage
    /// changes the employer percentage as well.
    /// </summary>
    public decimal FicaEmployerPercentage => FicaEmployeePercentage;
    public decimal MedicarePercentage => 1.450M;
    public decimal AdditionalMedicarePercentage => 0.900M;
    /// <summary>
    /// Threshold paired with AdditionalMedicarePercentage, kept separate from the social security
    /// wage base.
    /// </summary>
    public decimal AdditionalMedicareWageBase => 200000M;
    public decimal FutaEmployerPercentage => 0.6M;
    public decimal FutaWageBase => 7000M;
    public decimal ElectionWorkerFicaMinWages => 1800M;
    public decimal ElectionWorkerFederalMinWages => 600M;
    /// <summary>
    /// Uses a different scale from the other percentage properties here (0.22 rather than a figure
    /// like 6.2), so check how the consumer reads it before changing its form.
    /// </summary>
    public decimal SupplementalWagePercentage => 0.22M;
    /// <summary>
    /// Rows for one status tile the whole range: each row's Minimum equals the Maximum of the row
    /// before it. Base is the tax already built up over all lower rows at their Percentage. For
    /// Single 50000 this gives 4543 + (50000 − 43275) × 22% = 6022.50.
    /// </summary>
    public IEnumerable<TaxTableEntry> Brackets
    {
        // An iterator with no cached list, so every enumeration rebuilds all 40 rows; materialize
        // it once if it is scanned repeatedly.
        get
        {
            // Zero-rate floor. Amounts up to 3800 carry no tax under these rows.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 0M, Maximum = 3800M, Base = 0M, Percentage = 0M };
            // Base is 0 because the only row below this one has a 0 rate.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 3800M, Maximum = 13500M, Base = 0M, Percentage = 10M };
            // 970 = (13500 − 3800) × 10%. At exactly 13500 this row and the previous one both give
            // 970, so the result does not depend on which row a shared boundary falls into.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 13500M, Maximum = 43275M, Base = 970.00M, Percentage = 12M };
            // 4543 = 970 + (43275 − 13500) × 12% = 970 + 3573.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 43275M, Maximum = 88000M, Base = 4543.00M, Percentage = 22M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 88000M, Maximum = 164525M, Base = 14382.50M, Percentage = 24M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 164525M, Maximum = 207900M, Base = 32748.50M, Percentage = 32M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 207900M, Maximum = 514100M, Base = 46628.50M, Percentage = 35M };
            // Maximum of decimal.MaxValue makes this the open-ended top row. 153798.50 = 46628.50
            // + (514100 − 207900) × 35%.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 514100M, Maximum = decimal.MaxValue, Base = 153798.50M, Percentage = 37M };

            // The joint-filing rows use wider bands but follow the same chaining rule as the
            // Single rows.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 0M, Maximum = 11800M, Base = 0M, Percentage = 0M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 11800M, Maximum = 31200M, Base = 0M, Percentage = 10M };
            // 1940 = (31200 − 11800) × 10%.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 31200M, Maximum = 90750M, Base = 1940M, Percentage = 12M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 90750M, Maximum = 180200M, Base = 9086.00M, Percentage = 22M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 180200M, Maximum = 333250M, Base = 28765.00M, Percentage = 24M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 333250M, Maximum = 420000M, Base = 65497.00M, Percentage = 32M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 420000M, Maximum = 624150M, Base = 93257.00M, Percentage = 35M };
            // 164709.50 = 93257 + (624150 − 420000) × 35% = 93257 + 71452.50.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 624150M, Maximum = decimal.MaxValue, Base = 164709.50M, Percentage = 37.0M };

            // These rows repeat the MarriedFilingJoint figures exactly, so an edit to one group
            // must be copied to the other.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 0M, Maximum = 11800M, Base = 0M, Percentage = 0M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 11800M, Maximum = 31200M, Base = 0M, Percentage = 10M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 31200M, Maximum = 90750M, Base = 1940M, Percentage = 12M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 90750M, Maximum = 180200M, Base = 9086.00M, Percentage = 22M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 180200M, Maximum = 333250M, Base = 28765.00M, Percentage = 24M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 333250M, Maximum = 420000M, Base = 65497.00M, Percentage = 32M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 420000M, Maximum = 624150M, Base = 93257.00M, Percentage = 35M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 624150M, Maximum = decimal.MaxValue, Base = 164709.50M, Percentage = 37.0M };

            // These rows repeat the Single figures row for row.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 0M, Maximum = 3800M, Base = 0M, Percentage = 0M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 3800M, Maximum = 13500M, Base = 0M, Percentage = 10M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 13500M, Maximum = 43275M, Base = 970.00M, Percentage = 12M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 43275M, Maximum = 88000M, Base = 4543.00M, Percentage = 22M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 88000M, Maximum = 164525M, Base = 14382.50M, Percentage = 24M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 164525M, Maximum = 207900M, Base = 32748.50M, Percentage = 32M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 207900M, Maximum = 514100M, Base = 46628.50M, Percentage = 35M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 514100M, Maximum = decimal.MaxValue, Base = 153798.50M, Percentage = 37M };

            // These rows also repeat the Single figures row for row.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 0M, Maximum = 3800M, Base = 0M, Percentage = 0M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 3800M, Maximum = 13500M, Base = 0M, Percentage = 10M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 13500M, Maximum = 43275M, Base = 970.00M, Percentage = 12M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 43275M, Maximum = 88000M, Base = 4543.00M, Percentage = 22M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 88000M, Maximum = 164525M, Base = 14382.50M, Percentage = 24M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 164525M, Maximum = 207900M, Base = 32748.50M, Percentage = 32M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 207900M, Maximum = 514100M, Base = 46628.50M, Percentage = 35M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 514100M, Maximum = decimal.MaxValue, Base = 153798.50M, Percentage = 37M };
        }
    }
    /// <summary>
    /// One amount for each of the seven pay frequencies. Each amount equals 4200 divided by the
    /// number of periods per year, rounded to the nearest 0.10: weekly 4200/52 = 80.77 → 80.80,
    /// biweekly /26 = 161.54 → 161.50, semimonthly /24 = 175, daily /260 = 16.15 → 16.20.
    /// </summary>
    public IEnumerable<AllowanceValue> Allowances
    {
        get
        {
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Weekly, Value = 80.80M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.BiWeekly, Value = 161.50M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.SemiMonthly, Value = 175.00M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Monthly, Value = 350.00M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Quarterly, Value = 1050.00M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Annually, Value = 4200.00M };
            // Daily rests on 260 periods per year: 4200/260 = 16.15, which rounds to 16.20.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Daily, Value = 16.20M };
        }
    }
    /// <summary>
    /// Same seven frequencies, built from an annual 8000 in the same way: weekly 8000/52 = 153.85 →
    /// 153.80, monthly 8000/12 = 666.67 → 666.70, daily 8000/260 = 30.77 → 30.80.
    /// </summary>
    public IEnumerable<AllowanceValue> AlienAllowances
    {
        get
        {
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Weekly, Value = 153.80M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.BiWeekly, Value = 307.70M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.SemiMonthly, Value = 333.30M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Monthly, Value = 666.70M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Quarterly, Value = 2000.00M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Annually, Value = 8000.00M };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Daily, Value = 30.80M };
        }
    }
}
