/*
 * Supplies the 2018 federal payroll figures through ITaxTable, in the same shape as the 2017
 * table: percent-valued rates and wage bases, status-tagged income-tax brackets, and allowance
 * amounts per pay frequency. Each property builds its value again on every read, so no state is
 * shared between calls or callers. Within one filing status the brackets are contiguous, the top
 * row runs to decimal.MaxValue, and Base equals the tax accumulated up to Minimum: for Single,
 * 952.50 + (42400 − 13225) × 12% = 4453.50, so 50000.00 falls in the 22% row and gives 4453.50 +
 * 7600 × 22% = 6125.50. The MarriedFilingSeperate and HeadOfHousehold rows repeat Single, and
 * WidowerWithDependentChild repeats MarriedFilingJoint. Unlike 2017, the allowances carry a
 * FilingStatus, and an alien allowance list is supplied instead of null.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.Federal;

/// <summary>
/// Stateless like the 2017 table; every member is a constant getter or a property that rebuilds its
/// result.
/// </summary>
public sealed class TaxTable2018 : ITaxTable
{
    #region Metadata

    /// <summary>
    /// Year reads from this date, so changing the date alone moves both values.
    /// </summary>
    public DateTime EffectiveDate => new(2018, 1, 1);
    public int Year => EffectiveDate.Year;

    // https://www.contractcalculator.com/2018_payroll_tax_rates.htm

    public decimal SocialSecurityWageBase => 128400.00M;
    /// <summary>
    /// Percent, not fraction: 6.2 stands for 6.2% of wages.
    /// </summary>
    public decimal FicaEmployeePercentage => 6.2M;
    /// <summary>
    /// Tied to the employee rate, so the two shares cannot drift apart unless this line is changed.
    /// </summary>
    public decimal FicaEmployerPercentage => FicaEmployeePercentage;

    /// <summary>
    /// Both Medicare rates are percents: 1.450 is 1.45% and 0.900 is 0.9%. The additional rate has
    /// its own threshold on the line after it.
    /// </summary>
    public decimal MedicarePercentage => 1.450M;
    public decimal AdditionalMedicarePercentage => 0.900M;
    /// <summary>
    /// Written as an amount in dollars like the other wage bases, not as a percent.
    /// </summary>
    public decimal AdditionalMedicareWageBase => 200000.00M;

    /// <summary>
    /// With the 7000.00 wage base below, 7000.00 × 0.6 / 100 = 42.00 at that base.
    /// </summary>
    public decimal FutaEmployerPercentage => 0.6M;

    /// <summary>
    ///     FUTA wage base.
    /// </summary>
    public decimal FutaWageBase => 7000.00M;

    /// <summary>
    /// 1800.00 here, against 1700.00 in the 2017 table; the federal threshold stays at 600.00.
    /// </summary>
    public decimal ElectionWorkerFicaMinWages => 1800.00M;
    public decimal ElectionWorkerFederalMinWages => 600.00M;

    #endregion

    #region ITaxTable Members

    /// <summary>
    ///     Tax table entries.
    /// </summary>
    public IEnumerable<TaxTableEntry> Brackets =>
    [
        // SINGLES
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 0.00M, Maximum = 3700.00M, Base = 0.00M, Percentage = 0.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 3700.00M, Maximum = 13225.00M, Base = 0.00M, Percentage = 10.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 13225.00M, Maximum = 42400.00M, Base = 952.50M, Percentage = 12.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 42400.00M, Maximum = 86200.00M, Base = 4453.50M, Percentage = 22.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 86200.00M, Maximum = 161200.00M, Base = 14089.50M, Percentage = 24.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 161200.00M, Maximum = 203700.00M, Base = 32089.50M, Percentage = 32.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 203700.00M, Maximum = 503700.00M, Base = 45689.50M, Percentage = 35.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 503700.00M, Maximum = decimal.MaxValue, Base = 150689.50M, Percentage = 37.00M },
        // MARRIED
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 0.00M, Maximum = 11550.00M, Base = 0.00M, Percentage = 0.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 11550.00M, Maximum = 30600.00M, Base = 0.00M, Percentage = 10.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 30600.00M, Maximum = 88950.00M, Base = 1905.00M, Percentage = 12.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 88950.00M, Maximum = 176550.00M, Base = 8907.00M, Percentage = 22.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 176550.00M, Maximum = 326550.00M, Base = 28179.00M, Percentage = 24.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 326550.00M, Maximum = 411550.00M, Base = 64179.00M, Percentage = 32.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 411550.00M, Maximum = 611550.00M, Base = 91379.00M, Percentage = 35.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 611550.00M, Maximum = decimal.MaxValue, Base = 161379.00M, Percentage = 37.00M },
        // WIDOWER
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 0.00M, Maximum = 11550.00M, Base = 0.00M, Percentage = 0.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 11550.00M, Maximum = 30600.00M, Base = 0.00M, Percentage = 10.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 30600.00M, Maximum = 88950.00M, Base = 1905.00M, Percentage = 12.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 88950.00M, Maximum = 176550.00M, Base = 8907.00M, Percentage = 22.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 176550.00M, Maximum = 326550.00M, Base = 28179.00M, Percentage = 24.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 326550.00M, Maximum = 411550.00M, Base = 64179.00M, Percentage = 32.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 411550.00M, Maximum = 611550.00M, Base = 91379.00M, Percentage = 35.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 611550.00M, Maximum = decimal.MaxValue, Base = 161379.00M, Percentage = 37.00M },
        // SEPERATED
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 0.00M, Maximum = 3700.00M, Base = 0.00M, Percentage = 0.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 3700.00M, Maximum = 13225.00M, Base = 0.00M, Percentage = 10.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 13225.00M, Maximum = 42400.00M, Base = 952.50M, Percentage = 12.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 42400.00M, Maximum = 86200.00M, Base = 4453.50M, Percentage = 22.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 86200.00M, Maximum = 161200.00M, Base = 14089.50M, Percentage = 24.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 161200.00M, Maximum = 203700.00M, Base = 32089.50M, Percentage = 32.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 203700.00M, Maximum = 503700.00M, Base = 45689.50M, Percentage = 35.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 503700.00M, Maximum = decimal.MaxValue, Base = 150689.50M, Percentage = 37.00M },
        // HEADS OF HOUSEHOLD
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 0.00M, Maximum = 3700.00M, Base = 0.00M, Percentage = 0.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 3700.00M, Maximum = 13225.00M, Base = 0.00M, Percentage = 10.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 13225.00M, Maximum = 42400.00M, Base = 952.50M, Percentage = 12.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 42400.00M, Maximum = 86200.00M, Base = 4453.50M, Percentage = 22.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 86200.00M, Maximum = 161200.00M, Base = 14089.50M, Percentage = 24.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 161200.00M, Maximum = 203700.00M, Base = 32089.50M, Percentage = 32.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 203700.00M, Maximum = 503700.00M, Base = 45689.50M, Percentage = 35.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 503700.00M, Maximum = decimal.MaxValue, Base = 150689.50M, Percentage = 37.00M }
    ];

    /// <summary>
    ///     Withholding allowances described in "Table 5"
    /// </summary>
    public IEnumerable<AllowanceValue> Allowances
    {
        // The iterator yields fourteen new entries on each enumeration: seven tagged Single, then
        // seven tagged MarriedFilingJoint. No entry is tagged WidowerWithDependentChild,
        // MarriedFilingSeperate or HeadOfHousehold.
        get
        {
            // The amounts follow the annual 4150.00 over the periods: 4150 / 52 = 79.81 gives
            // 79.80, and the bi-weekly value is exactly twice that.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Weekly, Value = 79.80M, FilingStatus = FilingStatus.Single };      // A
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.BiWeekly, Value = 159.60M, FilingStatus = FilingStatus.Single };    // B
            // 4150 / 24 = 172.92, which rounds to the tenth as 172.90.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.SemiMonthly, Value = 172.90M, FilingStatus = FilingStatus.Single }; // D
            // 4150 / 12 = 345.83, kept to the cent rather than rounded to the tenth like the other
            // rows; the quarterly 4150 / 4 = 1037.50 is exact.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Monthly, Value = 345.83M, FilingStatus = FilingStatus.Single };     // C
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Quarterly, Value = 1037.50M, FilingStatus = FilingStatus.Single };  // E
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Annually, Value = 4150.00M, FilingStatus = FilingStatus.Single };   // F
            // Matches 4150 / 260 = 15.96, rounded to 16.00.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Daily, Value = 16.00M, FilingStatus = FilingStatus.Single };        // G

            // MARRIED
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Weekly, Value = 79.80M, FilingStatus = FilingStatus.MarriedFilingJoint };
            // Each married amount equals the Single amount for the same frequency, so a lookup
            // under either status returns the same number.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.BiWeekly, Value = 159.60M, FilingStatus = FilingStatus.MarriedFilingJoint };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.SemiMonthly, Value = 172.90M, FilingStatus = FilingStatus.MarriedFilingJoint };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Monthly, Value = 345.83M, FilingStatus = FilingStatus.MarriedFilingJoint };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Quarterly, Value = 1037.50M, FilingStatus = FilingStatus.MarriedFilingJoint };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Annually, Value = 4150.00M, FilingStatus = FilingStatus.MarriedFilingJoint };
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Daily, Value = 16.00M, FilingStatus = FilingStatus.MarriedFilingJoint };
        }
    }

    /// <summary>
    /// Returns a sequence rather than null, unlike 2017. These entries carry no FilingStatus, so
    /// each keeps that property's default.
    /// </summary>
    public IEnumerable<AllowanceValue> AlienAllowances
    {
        // The seven entries are built again on each enumeration and follow an annual 7850.00.
        get
        {
            // 7850 / 52 = 150.96 gives 151.00, and 7850 / 26 = 301.92 gives 301.90, so here
            // bi-weekly is not exactly twice weekly.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Weekly, Value = 151.00M };   // A
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.BiWeekly, Value = 301.90M }; // B
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.SemiMonthly, Value = 327.10M }; // D
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Monthly, Value = 654.20M };  // C
            // 7850 / 4 = 1962.50 is exact, while monthly 7850 / 12 = 654.17 rounds up to 654.20
            // and semi-monthly 7850 / 24 = 327.08 to 327.10.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Quarterly, Value = 1962.50M }; // E
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Annually, Value = 7850.00M };  // F
            // Matches 7850 / 260 = 30.19, rounded to 30.20.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Daily, Value = 30.20M };       // G
        }
    }

    #endregion
}
