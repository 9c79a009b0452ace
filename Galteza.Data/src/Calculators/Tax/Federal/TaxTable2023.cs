using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.Federal;

/// <summary>
/// Encapsulates the values for a single tax year.
/// </summary>
public sealed class TaxTable2023
    : ITaxTable
{
    #region Properties

    /// <summary>
    /// Gets the effective date of the tax table.
    /// </summary>
    public DateTime EffectiveDate => new(2023, 1, 1);

    /// <summary>
    /// Gets the effective tax year of the tax table, based on the
    /// EffectiveDate property.
    /// </summary>
    public int Year => EffectiveDate.Year;

    #region Social Security, FICA, and Additional Medicare

    /// <summary>
    /// Gets the Social Security wage base for the effective tax year.
    /// </summary>
    public decimal SocialSecurityWageBase => 160200M;

    /// <summary>
    /// Gets the FICA percentage for employees for the effective tax year.
    /// </summary>
    public decimal FicaEmployeePercentage => 6.2M;

    /// <summary>
    /// Gets the FICA percentage for employers for the effective tax year.
    /// </summary>
    public decimal FicaEmployerPercentage => FicaEmployeePercentage;

    /// <summary>
    /// Gets the Medicare percentage for the effective tax year.
    /// </summary>
    public decimal MedicarePercentage => 1.450M;

    /// <summary>
    /// Gets the additional Medicare percentage for the effective tax year.
    /// </summary>
    public decimal AdditionalMedicarePercentage => 0.900M;

    /// <summary>
    /// Gets the additional Medicare wage base for the effective tax year.
    /// </summary>
    public decimal AdditionalMedicareWageBase => 200000M;

    #endregion

    #region FUTA

    /// <summary>
    /// Gets the FUTA percentage for the effective tax year.
    /// </summary>
    public decimal FutaEmployerPercentage => 0.6M;

    /// <summary>
    /// Gets the FUTA wage base for the effective tax year.
    /// </summary>
    public decimal FutaWageBase => 7000M;

    #endregion

    /// <summary>
    /// Gets the election worker FICA minimum wages.
    /// </summary>
    public decimal ElectionWorkerFicaMinWages => 1950M;

    /// <summary>
    /// Gets the election worker federal minimum wages.
    /// </summary>
    public decimal ElectionWorkerFederalMinWages => 600M;

    /// <summary>
    /// Gets the 2023 normal supplement wage percentage.
    /// </summary>
    public decimal SupplementalWagePercentage => 0.22M;

    #region Tax Brackets

    /// <summary>
    /// Gets an enumerable collect of the tax brackets.
    /// </summary>
    public IEnumerable<TaxTableEntry> Brackets => new TaxTableEntry[]
    {
        #region FilingStatus.Single

        new() { TaxFilingStatus = FilingStatus.Single, Minimum = 0M, Maximum = 3800M, Base = 0M, Percentage = 0 },
        new() { TaxFilingStatus = FilingStatus.Single, Minimum = 3800M, Maximum = 13500M, Base = 0M, Percentage = 10M },
        new() { TaxFilingStatus = FilingStatus.Single, Minimum = 13500M, Maximum = 43275M, Base = 970.00M, Percentage = 12M },
        new() { TaxFilingStatus = FilingStatus.Single, Minimum = 43275M, Maximum = 88000M, Base = 4543.00M, Percentage = 22M },
        new() { TaxFilingStatus = FilingStatus.Single, Minimum = 88000M, Maximum = 164525M, Base = 14382.50M, Percentage = 24M },
        new() { TaxFilingStatus = FilingStatus.Single, Minimum = 164525M, Maximum = 207900M, Base = 32748.50M, Percentage = 32M },
        new() { TaxFilingStatus = FilingStatus.Single, Minimum = 207900M, Maximum = 514100M, Base = 46628.50M, Percentage = 35M },
        new() { TaxFilingStatus = FilingStatus.Single, Minimum = 514100M, Maximum = decimal.MaxValue, Base = 153798.50M, Percentage = 37M },

        #endregion

        #region FilingStatus.MarriedFilingJointly

        new() { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 0M, Maximum = 11800M, Base = 0M, Percentage = 0 },
        new() { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 11800M, Maximum = 31200M, Base = 0M, Percentage = 10M },
        new() { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 31200M, Maximum = 90750M, Base = 1940M, Percentage = 12M },
        new() { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 90750M, Maximum = 180200M, Base = 9086.00M, Percentage = 22M },
        new() { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 180200M, Maximum = 333250M, Base = 28765.00M, Percentage = 24M },
        new() { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 333250M, Maximum = 420000M, Base = 65497.00M, Percentage = 32M },
        new() { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 420000M, Maximum = 624150M, Base = 93257.00M, Percentage = 35M },
        new() { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 624150M, Maximum = decimal.MaxValue, Base = 164709.50M, Percentage = 37.0M },

        #endregion

        #region FilingStatus.WidowerWithChild

        new() { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 0M, Maximum = 11800M, Base = 0M, Percentage = 0 },
        new() { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 11800M, Maximum = 31200M, Base = 0M, Percentage = 10M },
        new() { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 31200M, Maximum = 90750M, Base = 1940M, Percentage = 12M },
        new() { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 90750M, Maximum = 180200M, Base = 9086.00M,  Percentage = 22M },
        new() { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 180200M, Maximum = 333250M, Base = 28765.00M, Percentage = 24M },
        new() { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 333250M, Maximum = 420000M, Base = 65497.00M, Percentage = 32M },
        new() { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 420000M, Maximum = 624150M, Base = 93257.00M, Percentage = 35M },
        new() { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 624150M, Maximum = decimal.MaxValue, Base = 164709.50M, Percentage = 37.0M },

        #endregion

        #region FilingStatus.MarriedFilingSeperately

        new() { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 0M, Maximum = 3800M, Base = 0M, Percentage = 0 },
        new() { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 3800M, Maximum = 13500M, Base = 0M, Percentage = 10M },
        new() { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 13500M, Maximum = 43275M, Base = 970.00M, Percentage = 12M },
        new() { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 43275M, Maximum = 88000M, Base = 4543.00M, Percentage = 22M },
        new() { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 88000M, Maximum = 164525M, Base = 14382.50M, Percentage = 24M },
        new() { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 164525M, Maximum = 207900M, Base = 32748.50M, Percentage = 32M },
        new() { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 207900M, Maximum = 514100M, Base = 46628.50M, Percentage = 35M },
        new() { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 514100M, Maximum = decimal.MaxValue, Base = 153798.50M, Percentage = 37M },

        #endregion

        #region FilingStatus.HeadOfHousehold

        new() { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 0M, Maximum = 3800M, Base = 0M, Percentage = 0 },
        new() { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 3800M, Maximum = 13500M, Base = 0M, Percentage = 10M },
        new() { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 13500M, Maximum = 43275M, Base = 970.00M, Percentage = 12M },
        new() { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 43275M, Maximum = 88000M, Base = 4543.00M, Percentage = 22M },
        new() { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 88000M, Maximum = 164525M, Base = 14382.50M, Percentage = 24M },
        new() { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 164525M, Maximum = 207900M, Base = 32748.50M, Percentage = 32M },
        new() { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 207900M, Maximum = 514100M, Base = 46628.50M, Percentage = 35M },
        new() { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 514100M, Maximum = decimal.MaxValue, Base = 153798.50M, Percentage = 37M },

        #endregion
    };

    #endregion

    #region Tax Allowances

    /// <summary>
    /// Gets an enumerable collection of the tax allowance collection.
    /// </summary>
    public IEnumerable<AllowanceValue> Allowances
    {
        // Each read runs this iterator again and yields new AllowanceValue instances, so changing
        // an item a caller got does not change later reads. Nothing is cached, and the sequence is
        // built lazily as the caller enumerates it.
        get
        {
            // Each per-period value here is the annual figure of 4200.00 divided by that
            // frequency's number of periods and rounded to one decimal place. For weekly pay, 4200
            // / 52 = 80.769, which rounds to 80.80. Keep the rows consistent with the annual row
            // when editing any one of them.
            yield return new() { PayrollFrequency = PayrollFrequency.Weekly, Value = 80.80M };
            // For bi-weekly pay, 4200 / 26 = 161.538, which rounds to 161.50.
            yield return new() { PayrollFrequency = PayrollFrequency.BiWeekly, Value = 161.50M };
            // For semi-monthly pay, 4200 / 24 = 175.00 exactly, which is half the monthly value.
            yield return new() { PayrollFrequency = PayrollFrequency.SemiMonthly, Value = 175.00M };
            // For monthly pay, 4200 / 12 = 350.00. Quarterly and annual follow as 3 and 12 times
            // this value.
            yield return new() { PayrollFrequency = PayrollFrequency.Monthly, Value = 350.00M };
            // For quarterly pay, 350 × 3 = 1050.00.
            yield return new() { PayrollFrequency = PayrollFrequency.Quarterly, Value = 1050.00M };
            // This annual amount is the source that every other row in this sequence is derived
            // from.
            yield return new() { PayrollFrequency = PayrollFrequency.Annually, Value = 4200.00M };
            // For daily pay, 4200 / 260 = 16.154, which rounds to 16.20. Each frequency appears
            // exactly once in this sequence.
            yield return new() { PayrollFrequency = PayrollFrequency.Daily, Value = 16.20M };
        }
    }

    /// <summary>
    /// Gets an enumerable collection of the allowance value collections
    /// for a resident alien.
    /// </summary>
    public IEnumerable<AllowanceValue> AlienAllowances
    {
        // Like Allowances, this getter is an iterator that yields fresh instances on every
        // enumeration. It uses a separate annual figure of 8000.00, divided per period in the same
        // way.
        get
        {
            // For weekly pay, 8000 / 52 = 153.846, which rounds to 153.80.
            yield return new() { PayrollFrequency = PayrollFrequency.Weekly, Value = 153.80M };
            // For bi-weekly pay, 8000 / 26 = 307.692, which rounds to 307.70.
            yield return new() { PayrollFrequency = PayrollFrequency.BiWeekly, Value = 307.70M };
            // For semi-monthly pay, 8000 / 24 = 333.333, which rounds to 333.30.
            yield return new() { PayrollFrequency = PayrollFrequency.SemiMonthly, Value = 333.30M };
            // For monthly pay, 8000 / 12 = 666.667, which rounds to 666.70. This is why quarterly
            // is not simply 3 × 666.70 but is taken from the annual figure instead.
            yield return new() { PayrollFrequency = PayrollFrequency.Monthly, Value = 666.70M };
            // For quarterly pay, 8000 / 4 = 2000.00 exactly.
            yield return new() { PayrollFrequency = PayrollFrequency.Quarterly, Value = 2000.00M };
            // This annual amount is the source that the other resident alien rows are divided
            // from.
            yield return new() { PayrollFrequency = PayrollFrequency.Annually, Value = 8000.00M };
            // For daily pay, 8000 / 260 = 30.769, which rounds to 30.80.
            yield return new() { PayrollFrequency = PayrollFrequency.Daily, Value = 30.80M };
        }
    }

    #endregion

    #endregion
}
