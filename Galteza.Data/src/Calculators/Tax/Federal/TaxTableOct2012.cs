/*
 * Hard-coded federal payroll figures behind ITaxTable. Every property is computed on each read and
 * nothing is stored, so instances are interchangeable. Rates and wage bases are constants.
 * Brackets returns a fresh array of rows grouped by filing status. Allowances yields one
 * per-period amount for each payroll frequency, and AlienAllowances yields null. Rate figures are
 * whole percent values, not fractions.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.Federal
{
    // https://www.payroll-taxes.com/2012-income-tax-brackets/?payPeriod=Monthly&filingStatus=Single&taxYear=2012
    // https://www.payroll-taxes.com/2012-allowances/
    public sealed class TaxTableOct2012 : ITaxTable
    {
        /// <summary>
        /// Each read builds the same date, and Year reads its year part, so changing this date also
        /// changes Year.
        /// </summary>
        public DateTime EffectiveDate => new DateTime(2012, 10, 1); 
        public int Year => EffectiveDate.Year;

        /// <summary>
        /// Annual wage ceiling, in the same money units as the bracket limits.
        /// </summary>
        public decimal SocialSecurityWageBase => 110100M;
        /// <summary>
        /// In percent units, so 4.2 means 4.2 per hundred; the employee and employer rates differ
        /// here, 4.2 against 6.2.
        /// </summary>
        public decimal FicaEmployeePercentage => 4.2M;
        public decimal FicaEmployerPercentage => 6.2M;

        /// <summary>
        /// Also in percent units: 1.45 of 10000 is 145, and 0.9 of a 50000 excess over the 200000
        /// figure below is 450.
        /// </summary>
        public decimal MedicarePercentage  => 1.450M;
        public decimal AdditionalMedicarePercentage => 0.900M;
        public decimal AdditionalMedicareWageBase => 200000;

        /// <summary>
        /// 0.8 percent of the full 7000 base comes to 56.
        /// </summary>
        public decimal FutaEmployerPercentage => 0.8M;
        public decimal FutaWageBase => 7000;

        public decimal ElectionWorkerFicaMinWages => 1550;
        public decimal ElectionWorkerFederalMinWages => 600;

        /// <summary>
        /// Every read returns a new array with seven rows for each of five statuses: Single,
        /// MarriedFilingJoint, WidowerWithDependentChild, MarriedFilingSeperate and
        /// HeadOfHousehold. Other FilingStatus values have no rows. Within a status, each row's
        /// Minimum equals the prior row's Maximum, the first row starts at 0 and the last ends at
        /// decimal.MaxValue, so the rows cover every amount from 0 upward with no gaps. Base is the
        /// tax built up below Minimum. For Single, (10850 − 2150) × 10 / 100 = 870, and 870 +
        /// (37500 − 10850) × 15 / 100 = 4867.50.
        /// </summary>
        public IEnumerable<TaxTableEntry> Brackets
        {
            get
            {
                // Worked example: a Single income of 20000 falls in the 10850 to 37500 row, giving
                // 870 + 9150 × 15 / 100 = 2242.50. The HeadOfHousehold and MarriedFilingSeperate
                // rows repeat the Single numbers, and the WidowerWithDependentChild rows repeat
                // MarriedFilingJoint, so each set has to be edited on its own.
                return new TaxTableEntry[]
                {
                    // for case CheckType.Single:  - First
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 0, Maximum = 2150, Base = 0, Percentage = 0 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 2150, Maximum = 10850, Base = 0, Percentage = 10 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 10850, Maximum = 37500, Base = 870, Percentage = 15 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 37500, Maximum = 87800, Base = 4867.50M, Percentage = 25 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 87800, Maximum = 180800, Base = 17442.50M, Percentage = 28 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 180800, Maximum = 390500, Base = 43482.50M, Percentage = 33 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.Single, Minimum = 390500, Maximum = decimal.MaxValue, Base = 112683.50M, Percentage = 35 },

                    // Case CheckType.MarriedCombined:  Second
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 0, Maximum = 8100, Base = 0, Percentage = 0 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 8100, Maximum = 25500, Base = 0, Percentage = 10 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 25500, Maximum = 78800, Base = 1740, Percentage = 15 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 78800, Maximum = 150800, Base = 9735, Percentage = 25 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 150800, Maximum = 225550, Base = 27735, Percentage = 28 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 225550, Maximum = 396450, Base = 48665, Percentage = 33 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingJoint, Minimum = 396450, Maximum = decimal.MaxValue, Base = 105062, Percentage = 35 },

                    // case CheckType.HH: Fourth
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 0, Maximum = 8100, Base = 0, Percentage = 0 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 8100, Maximum = 25500, Base = 0, Percentage = 10 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 25500, Maximum = 78800, Base = 1740, Percentage = 15 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 78800, Maximum = 150800, Base = 9735, Percentage = 25 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 150800, Maximum = 225550, Base = 27735, Percentage = 28 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 225550, Maximum = 396450, Base = 48665, Percentage = 33 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.WidowerWithDependentChild, Minimum = 396450, Maximum = decimal.MaxValue, Base = 105062, Percentage = 35 },

                    // case CheckType.Married: Third // Married Filing Seperate
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 0, Maximum = 2150, Base = 0, Percentage = 0 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 2150, Maximum = 10850, Base = 0, Percentage = 10 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 10850, Maximum = 37500, Base = 870, Percentage = 15 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 37500, Maximum = 87800, Base = 4867.50M, Percentage = 25 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 87800, Maximum = 180800, Base = 17442.50M, Percentage = 28 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 180800, Maximum = 390500, Base = 43482.50M, Percentage = 33 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.MarriedFilingSeperate, Minimum = 390500, Maximum = decimal.MaxValue, Base = 112683.50M, Percentage = 35 },

                    // case CheckType.AuxFour:  Sixth
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 0, Maximum = 2150, Base = 0, Percentage = 0 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 2150, Maximum = 10850, Base = 0, Percentage = 10 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 10850, Maximum = 37500, Base = 870, Percentage = 15 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 37500, Maximum = 87800, Base = 4867.50M, Percentage = 25 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 87800, Maximum = 180800, Base = 17442.50M, Percentage = 28 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 180800, Maximum = 390500, Base = 43482.50M, Percentage = 33 },
                    new TaxTableEntry { TaxFilingStatus = FilingStatus.HeadOfHousehold, Minimum = 390500, Maximum = decimal.MaxValue, Base = 112683.50M, Percentage = 35 }
                };
            }
        }

        /// <summary>
        /// This is an iterator, so each enumeration yields seven fresh entries, one per
        /// PayrollFrequency, Weekly first and Daily last. Each Value is the Annually figure of 3800
        /// spread over the periods in a year and rounded to cents: 3800 / 52 = 73.08, / 26 =
        /// 146.15, / 24 = 158.33, / 12 = 316.67, / 4 = 950, and / 260 = 14.62 for Daily.
        /// </summary>
        public IEnumerable<AllowanceValue> Allowances
        {
            get
            {
                yield return new AllowanceValue() { PayrollFrequency = PayrollFrequency.Weekly, Value = 73.08M };

                yield return new AllowanceValue() { PayrollFrequency = PayrollFrequency.BiWeekly, Value = 146.15M };

                yield return new AllowanceValue() { PayrollFrequency = PayrollFrequency.SemiMonthly, Value = 158.33M };

                yield return new AllowanceValue() { PayrollFrequency = PayrollFrequency.Monthly, Value = 316.67M };

                yield return new AllowanceValue() { PayrollFrequency = PayrollFrequency.Quarterly, Value = 950.00M };

                yield return new AllowanceValue() { PayrollFrequency = PayrollFrequency.Annually, Value = 3800.00M };

                yield return new AllowanceValue() { PayrollFrequency = PayrollFrequency.Daily, Value = 14.62M };
            }
        }

        /// <summary>
        /// Returns null, not an empty sequence, so a caller must check for null before enumerating
        /// it or calling LINQ on it.
        /// </summary>
        public IEnumerable<AllowanceValue> AlienAllowances
        {
            get
            {
                return null;
            }
        }
    }
}
