/*
 * Gives Minnesota's 2018 figures as data for the Minnesota TaxTable base: a 4150 allowance, a
 * 32000 SUI wage base, MI and ND as reciprocal states, and bracket rows for Single and Married
 * filers. Each status has five ascending rows, and each row's MaximumWage equals the next row's
 * StartingAmount. The first row has a zero rate and the last runs to Decimal.MaxValue.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Minnesota
{
    /// <summary>
    /// Minnesota 2018 Tax Table
    /// </summary>
    public class TaxTable2018 : TaxTable
    {
        public override Int32 Year => 2018;

        /// <summary>
        /// A new two-state list is built on every get, so changes a caller makes to it do not carry
        /// over.
        /// </summary>
        public override IEnumerable<StateOrProvince> ReciprocalStates
        {
            get
            {
                return new List<StateOrProvince>
                {
                    StateOrProvince.MI,
                    StateOrProvince.ND
                };
            }
        }

        public override Decimal SuiWageBase => 32000M;

        public override Decimal Allowance => 4150M;

        /// <summary>
        /// The getter is an iterator and yields fresh rows on each enumeration. Each row's TaxBase
        /// is the tax accumulated below its StartingAmount, rounded to cents. A change to one
        /// bracket's edge or rate shifts every later TaxBase of the same filing status.
        /// </summary>
        public override IEnumerable<TaxableWithholding> TaxableWithholdings
        {
            get
            {
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = .00M,
                    MaximumWage = 2350M,
                    TaxRate = .000M,
                    TaxBase = .00M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = 2350M,
                    MaximumWage = 28240M,
                    TaxRate = .0535M,
                    TaxBase = .00M
                };

                // TaxBase 1385.12 is (28240 - 2350) * .0535 = 1385.115, rounded.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = 28240M,
                    MaximumWage = 87410M,
                    TaxRate = .0705M,
                    TaxBase = 1385.12M
                };

                // TaxBase 5556.61 is 1385.12 + (87410 - 28240) * .0705 = 5556.605, rounded.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = 87410M,
                    MaximumWage = 162370M,
                    TaxRate = .0785M,
                    TaxBase = 5556.61M
                };

                // TaxBase 11440.97 is 5556.61 + (162370 - 87410) * .0785 = 5556.61 + 5884.36.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = 162370M,
                    MaximumWage = Decimal.MaxValue,
                    TaxRate = .0985M,
                    TaxBase = 11440.97M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    StartingAmount = .00M,
                    MaximumWage = 8850M,
                    TaxRate = .000M,
                    TaxBase = .00M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    StartingAmount = 8850M,
                    MaximumWage = 46700M,
                    TaxRate = .0535M,
                    TaxBase = .00M
                };

                // The Married TaxBase 2024.98 is (46700 - 8850) * .0535 = 2024.975, rounded.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    StartingAmount = 46700M,
                    MaximumWage = 159230M,
                    TaxRate = .0705M,
                    TaxBase = 2024.98M
                };

                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    StartingAmount = 159230M,
                    MaximumWage = 275550M,
                    TaxRate = .0785M,
                    TaxBase = 9958.35M
                };

                // TaxBase 19089.47 is 9958.35 + (275550 - 159230) * .0785 = 9958.35 + 9131.12, and
                // Decimal.MaxValue leaves this row without an upper limit.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Married,
                    StartingAmount = 275550M,
                    MaximumWage = Decimal.MaxValue,
                    TaxRate = .0985M,
                    TaxBase = 19089.47M
                };
            }
        }
    }
}
