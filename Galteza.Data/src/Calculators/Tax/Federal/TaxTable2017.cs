/*
 * Supplies the 2017 federal payroll figures through ITaxTable. It holds percent-valued rates and
 * wage bases, a flat list of income-tax brackets tagged by filing status, and one allowance amount
 * per pay frequency. Nothing is kept in fields, and every property builds its value again on each
 * read, so changes a caller makes to returned entries do not carry into later reads. Within one
 * filing status the brackets are contiguous, the top row runs to decimal.MaxValue, and Base equals
 * the tax accumulated up to Minimum: for Single, 9325 × 10% = 932.50, and 932.50 + 28625 × 15% =
 * 5226.25, so 50000.00 falls in the 25% row and gives 5226.25 + 9750 × 25% = 7663.75. A value
 * equal to a boundary lies in both neighbouring rows, and both give the same tax there, but only
 * while Base stays consistent with the row below it. The MarriedFilingSeperate and HeadOfHousehold
 * rows repeat the Single figures, and WidowerWithDependentChild repeats MarriedFilingJoint.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.Federal;

/// <summary>
/// Sealed and stateless: an instance carries nothing beyond constant getters, so any two instances
/// return equal figures.
/// </summary>
public sealed class TaxTable2017 : ITaxTable
{
    #region Metadata

    /// <summary>
    /// Built from constants on every read; Year is derived from it, so the two always agree and the
    /// year is set in one place.
    /// </summary>
    public DateTime EffectiveDate => new(2017, 1, 1);
    public int Year => EffectiveDate.Year;

    // https://www.contractcalculator.com/2017_payroll_tax_rates.htm

    public decimal SocialSecurityWageBase => 127200.00M;
    /// <summary>
    /// Rates are written as percents, not fractions, so 6.2 means 6.2% and has to be divided by 100
    /// against wages: 1000.00 × 6.2 / 100 = 62.00.
    /// </summary>
    public decimal FicaEmployeePercentage => 6.2M;
    /// <summary>
    /// Defined as the employee rate, so changing FicaEmployeePercentage changes both shares
    /// together.
    /// </summary>
    public decimal FicaEmployerPercentage => FicaEmployeePercentage;

    public decimal MedicarePercentage => 1.450M;
    /// <summary>
    /// Kept apart from the base Medicare rate, with its own threshold in
    /// AdditionalMedicareWageBase; as a percent, 0.900 means 0.9%.
    /// </summary>
    public decimal AdditionalMedicarePercentage => 0.900M;
    public decimal AdditionalMedicareWageBase => 200000.00M;

    /// <summary>
    /// As a percent, 0.6 against the 7000.00 wage base below gives 7000.00 × 0.6 / 100 = 42.00 at
    /// that base.
    /// </summary>
    public decimal FutaEmployerPercentage => 0.6M;

    /// <summary>
    ///     FUTA wage base.
    /// </summary>
    public decimal FutaWageBase => 7000.00M;

    /// <summary>
    /// FICA and federal purposes use separate election-worker thresholds, so the two amounts can be
    /// changed independently.
    /// </summary>
    public decimal ElectionWorkerFicaMinWages => 1700.00M;
    public decimal ElectionWorkerFederalMinWages => 600.00M;

    #endregion

    #region ITaxTable Members

    /// <summary>
    ///     Tax table entries.
    /// </summary>
    public IEnumerable<TaxTableEntry> Brackets =>
    [
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 0.00M, Maximum = 2300.00M, Base = 0.00M, Percentage = 0.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 2300.00M, Maximum = 11625.00M, Base = 0.00M, Percentage = 10.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 11625.00M, Maximum = 40250.00M, Base = 932.50M, Percentage = 15.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 40250.00M, Maximum = 94200.00M, Base = 5226.25M, Percentage = 25.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 94200.00M, Maximum = 193950.00M, Base = 18713.75M, Percentage = 28.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 193950.00M, Maximum = 419000.00M, Base = 46643.75M, Percentage = 33.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 419000.00M, Maximum = 420700.00M, Base = 120910.25M, Percentage = 35.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 420700.00M, Maximum = decimal.MaxValue, Base = 121505.25M, Percentage = 39.6M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 0.00M, Maximum = 8650.00M, Base = 0.00M, Percentage = 0.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 8650.00M, Maximum = 27300.00M, Base = 0.00M, Percentage = 10.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 27300.00M, Maximum = 84550.00M, Base = 1865.00M, Percentage = 15.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 84550.00M, Maximum = 161750.00M, Base = 10452.50M, Percentage = 25.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 161750.00M, Maximum = 242000.00M, Base = 29752.50M, Percentage = 28.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 242000.00M, Maximum = 425350.00M, Base = 52222.50M, Percentage = 33.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 425350.00M, Maximum = 479350.00M, Base = 112728.00M, Percentage = 35.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 479350.00M, Maximum = decimal.MaxValue, Base = 131628.00M, Percentage = 39.6M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 0.00M, Maximum = 8650.00M, Base = 0.00M, Percentage = 0.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 8650.00M, Maximum = 27300.00M, Base = 0.00M, Percentage = 10.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 27300.00M, Maximum = 84550.00M, Base = 1865.00M, Percentage = 15.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 84550.00M, Maximum = 161750.00M, Base = 10452.50M, Percentage = 25.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 161750.00M, Maximum = 242000.00M, Base = 29752.50M, Percentage = 28.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 242000.00M, Maximum = 425350.00M, Base = 52222.50M, Percentage = 33.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 425350.00M, Maximum = 479350.00M, Base = 112728.00M, Percentage = 35.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 479350.00M, Maximum = decimal.MaxValue, Base = 131628.00M, Percentage = 39.6M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 0.00M, Maximum = 2300.00M, Base = 0.00M, Percentage = 0.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 2300.00M, Maximum = 11625.00M, Base = 0.00M, Percentage = 10.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 11625.00M, Maximum = 40250.00M, Base = 932.50M, Percentage = 15.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 40250.00M, Maximum = 94200.00M, Base = 5226.25M, Percentage = 25.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 94200.00M, Maximum = 193950.00M, Base = 18713.75M, Percentage = 28.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 193950.00M, Maximum = 419000.00M, Base = 46643.75M, Percentage = 33.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 419000.00M, Maximum = 420700.00M, Base = 120910.25M, Percentage = 35.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 420700.00M, Maximum = decimal.MaxValue, Base = 121505.25M, Percentage = 39.6M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 0.00M, Maximum = 2300.00M, Base = 0.00M, Percentage = 0.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 2300.00M, Maximum = 11625.00M, Base = 0.00M, Percentage = 10.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 11625.00M, Maximum = 40250.00M, Base = 932.50M, Percentage = 15.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 40250.00M, Maximum = 94200.00M, Base = 5226.25M, Percentage = 25.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 94200.00M, Maximum = 193950.00M, Base = 18713.75M, Percentage = 28.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 193950.00M, Maximum = 419000.00M, Base = 46643.75M, Percentage = 33.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 419000.00M, Maximum = 420700.00M, Base = 120910.25M, Percentage = 35.00M },
        new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 420700.00M, Maximum = decimal.MaxValue, Base = 121505.25M, Percentage = 39.6M },
    ];

    /// <summary>
    ///     Withholding allowances described in "Table 5"
    /// </summary>
    public IEnumerable<AllowanceValue> Allowances
    {
        // The iterator creates seven new entries each time the sequence is enumerated, one per
        // PayrollFrequency. FilingStatus is not set, so each entry keeps that property's default.
        get
        {
            // The amounts follow the annual 4050.00 spread over the periods and rounded to the
            // tenth: 4050 / 52 = 77.88 gives 77.90, and the bi-weekly value is exactly twice that.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Weekly, Value = 77.90M };      // A
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.BiWeekly, Value = 155.80M };    // B
            // 4050 / 24 = 168.75, which rounds to 168.80.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.SemiMonthly, Value = 168.80M }; // D
            // 4050 / 12 = 337.50 and, below it, 4050 / 4 = 1012.50 divide exactly, so neither
            // needs rounding.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Monthly, Value = 337.50M };     // C
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Quarterly, Value = 1012.50M };  // E
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Annually, Value = 4050.00M };   // F
            // Matches 4050 / 260 = 15.58, rounded to 15.60.
            yield return new AllowanceValue { PayrollFrequency = PayrollFrequency.Daily, Value = 15.60M };        // G
        }
    }

    /// <summary>
    /// No alien figures for this year. The property returns null rather than an empty sequence, so
    /// a foreach over it without a null check throws NullReferenceException.
    /// </summary>
    public IEnumerable<AllowanceValue>? AlienAllowances => null;

    #endregion
}
