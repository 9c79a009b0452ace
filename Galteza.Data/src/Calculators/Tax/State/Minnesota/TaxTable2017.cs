/*
 * Gives Minnesota's 2017 figures as data for the Minnesota TaxTable base: a 4050 allowance, a
 * 32000 SUI wage base and bracket rows for Single and Married filers. Each status has five rows in
 * ascending order, and each row's MaximumWage equals the next row's StartingAmount. The first row
 * is taxed at zero and the last is open-ended at Decimal.MaxValue. The class does not override
 * ReciprocalStates.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Minnesota
{
    /// <summary>
    /// Minnesota 2017 Tax Table
    /// </summary>
    public class TaxTable2017 : TaxTable
    {
        public override Int32 Year => 2017;

        public override Decimal SuiWageBase => 32000M;

        public override Decimal Allowance => 4050M;

        /// <summary>
        /// The getter is an iterator, so each enumeration runs it again and yields new
        /// TaxableWithholding objects. In each row, TaxBase equals the tax built up by the lower
        /// rows of that status up to StartingAmount, rounded to cents. Changing a bracket edge or
        /// rate therefore means recomputing every later TaxBase for that status.
        /// </summary>
        public override IEnumerable<TaxableWithholding> TaxableWithholdings
        {
            get
            {
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = .00M,
                    MaximumWage = 2300M,
                    TaxRate = .000M,
                    TaxBase = .00M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = 2300M,
                    MaximumWage = 27690M,
                    TaxRate = .0535M,
                    TaxBase = .00M
                };

                // TaxBase 1358.37 is (27690 - 2300) * .0535 = 1358.365, rounded.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = 27690M,
                    MaximumWage = 85700M,
                    TaxRate = .0705M,
                    TaxBase = 1358.37M
                };

                // TaxBase 5448.08 is 1358.37 + (85700 - 27690) * .0705 = 5448.075, rounded.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = 85700M,
                    MaximumWage = 159210M,
                    TaxRate = .0785M,
                    TaxBase = 5448.08M
                };

                // A MaximumWage of Decimal.MaxValue leaves this top Single row with no upper
                // limit.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = 159210M,
                    MaximumWage = Decimal.MaxValue,
                    TaxRate = .0985M,
                    TaxBase = 11218.62M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    StartingAmount = .00M,
                    MaximumWage = 8650M,
                    TaxRate = .000M,
                    TaxBase = .00M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    StartingAmount = 8650M,
                    MaximumWage = 45760M,
                    TaxRate = .0535M,
                    TaxBase = .00M
                };

                // The Married TaxBase 1985.39 is (45760 - 8650) * .0535 = 1985.385, rounded.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    StartingAmount = 45760M,
                    MaximumWage = 156100M,
                    TaxRate = .0705M,
                    TaxBase = 1985.39M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    StartingAmount = 156100M,
                    MaximumWage = 270160M,
                    TaxRate = .0785M,
                    TaxBase = 9764.36M
                };

                // TaxBase 18718.07 is 9764.36 + (270160 - 156100) * .0785 = 9764.36 + 8953.71.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    StartingAmount = 270160M,
                    MaximumWage = Decimal.MaxValue,
                    TaxRate = .0985M,
                    TaxBase = 18718.07M
                };
            }
        }
    }
}
