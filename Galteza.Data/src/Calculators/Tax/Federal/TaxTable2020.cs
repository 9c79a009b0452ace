/*
 * Supplies the fixed federal payroll figures for tax year 2020 through ITaxTable, in the same
 * layout as TaxTable2019. Rates and wage bases are constant properties. Bracket rows and
 * per-frequency allowances are rebuilt on every enumeration by iterator properties, and no state
 * is kept. Compared with TaxTable2019, only SocialSecurityWageBase and ElectionWorkerFicaMinWages
 * differ. Every bracket row and allowance amount is the same, so a change meant for both years has
 * to be made in both classes.
 */
using System;
using System.Collections.Generic;
namespace Galteza.Data.Calculators.Tax.Federal;
/// <summary>
/// Effective January 1, 2020
/// </summary>
public sealed class TaxTable2020 : ITaxTable
{
    public DateTime EffectiveDate => new DateTime(2020, 1, 1);
    /// <summary>
    /// Tied to EffectiveDate, so it always reports 2020 while that date stands.
    /// </summary>
    public int Year => EffectiveDate.Year;
    /// <summary>
    /// Raised from 132900 in TaxTable2019.
    /// </summary>
    public decimal SocialSecurityWageBase => 137700M;
    public decimal FicaEmployeePercentage => 6.2M;
    /// <summary>
    /// Mirrors the employee rate, so an edit to FicaEmployeePercentage also changes this value.
    /// </summary>
    public decimal FicaEmployerPercentage => FicaEmployeePercentage;
    public decimal MedicarePercentage => 1.450M;
    public decimal AdditionalMedicarePercentage => 0.900M;
    public decimal AdditionalMedicareWageBase => 200000M;
    public decimal FutaEmployerPercentage => 0.6M;
    public decimal FutaWageBase => 7000M;
    /// <summary>
    /// The only other figure besides SocialSecurityWageBase that differs from TaxTable2019, which
    /// uses 1800.
    /// </summary>
    public decimal ElectionWorkerFicaMinWages => 1900M;
    public decimal ElectionWorkerFederalMinWages => 600M;
    /// <summary>
    /// This rate uses a different scale from the percentage figures above it (0.22 rather than a
    /// figure like 22).
    /// </summary>
    public decimal SupplementalWagePercentage => 0.22M;
    /// <summary>
    /// For each filing status, Minimum equals the previous row's Maximum. Base carries the tax
    /// already accrued below, so Base + (amount − Minimum) × Percentage/100 stays continuous across
    /// boundaries. For MarriedFilingJoint 100000: 9086 + (100000 − 90750) × 22% = 11121.
    /// </summary>
    public IEnumerable<TaxTableEntry> Brackets
    {
        // Yields 40 new entries per enumeration, with no cached list behind it.
        get
        {
            // The 0% row keeps amounts at or below 3800 tax-free.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 0M, Maximum = 3800M, Base = 0M, Percentage = 0M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 3800M, Maximum = 13500M, Base = 0M, Percentage = 10M };
            // 970 comes from the 10% band: (13500 − 3800) × 0.10.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 13500M, Maximum = 43275M, Base = 970.00M, Percentage = 12M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 43275M, Maximum = 88000M, Base = 4543.00M, Percentage = 22M };
            // 14382.50 = 4543 + (88000 − 43275) × 22% = 4543 + 9839.50.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 88000M, Maximum = 164525M, Base = 14382.50M, Percentage = 24M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 164525M, Maximum = 207900M, Base = 32748.50M, Percentage = 32M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 207900M, Maximum = 514100M, Base = 46628.50M, Percentage = 35M };
            // Open-ended top row. Nothing has a Maximum above decimal.MaxValue.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 514100M, Maximum = decimal.MaxValue, Base = 153798.50M, Percentage = 37M };

            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 0M, Maximum = 11800M, Base = 0M, Percentage = 0M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 11800M, Maximum = 31200M, Base = 0M, Percentage = 10M };
            // 1940 = (31200 − 11800) × 10%, the tax accrued over the first taxed band.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 31200M, Maximum = 90750M, Base = 1940M, Percentage = 12M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 90750M, Maximum = 180200M, Base = 9086.00M, Percentage = 22M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 180200M, Maximum = 333250M, Base = 28765.00M, Percentage = 24M };
            // 65497 = 28765 + (333250 − 180200) × 24% = 28765 + 36732.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 333250M, Maximum = 420000M, Base = 65497.00M, Percentage = 32M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 420000M, Maximum = 624150M, Base = 93257.00M, Percentage = 35M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 624150M, Maximum = decimal.MaxValue, Base = 164709.50M, Percentage = 37.0M };

            // Copies the MarriedFilingJoint rows figure for figure.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 0M, Maximum = 11800M, Base = 0M, Percentage = 0M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 11800M, Maximum = 31200M, Base = 0M, Percentage = 10M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 31200M, Maximum = 90750M, Base = 1940M, Percentage = 12M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 90750M, Maximum = 180200M, Base = 9086.00M, Percentage = 22M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 180200M, Maximum = 333250M, Base = 28765.00M, Percentage = 24M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 333250M, Maximum = 420000M, Base = 65497.00M, Percentage = 32M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 420000M, Maximum = 624150M, Base = 93257.00M, Percentage = 35M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 624150M, Maximum = decimal.MaxValue, Base = 164709.50M, Percentage = 37.0M };

            // Copies the Single rows figure for figure.
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 0M, Maximum = 3800M, Base = 0M, Percentage = 0M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 3800M, Maximum = 13500M, Base = 0M, Percentage = 10M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 13500M, Maximum = 43275M, Base = 970.00M, Percentage = 12M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 43275M, Maximum = 88000M, Base = 4543.00M, Percentage = 22M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 88000M, Maximum = 164525M, Base = 14382.50M, Percentage = 24M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 164525M, Maximum = 207900M, Base = 32748.50M, Percentage = 32M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 207900M, Maximum = 514100M, Base = 46628.50M, Percentage = 35M };
            yield return new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 514100M, Maximum = decimal.MaxValue, Base = 153798.50M, Percentage = 37M };

            // Copies the Single rows figure for figure as well.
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
    /// Annual 4200 spread over each frequency's periods per year (52, 26, 24, 12, 4, 1, 260) and
    /// rounded to the nearest 0.10. For example, quarterly is 4200/4 = 1050.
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
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Daily, Value = 16.20M };
        }
    }
    /// <summary>
    /// Annual 8000 split the same way: biweekly 8000/26 = 307.69 → 307.70, semimonthly 8000/24 =
    /// 333.33 → 333.30, quarterly 2000.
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
