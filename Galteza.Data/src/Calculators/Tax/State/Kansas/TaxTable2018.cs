/*
 * Supplies the 2018 Kansas figures to the shared TaxTable base by overriding its year,
 * unemployment wage base, personal allowance and withholding brackets. The brackets form one list
 * covering three filing statuses: Married, Single and Head of Household. Each status has four
 * contiguous bands, starting with a zero-rate band. Each band's TaxBase equals the tax the lower
 * bands produce over their full width.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galteza.Data.Calculators.Tax.State.Kansas
{
    public class TaxTable2018 : TaxTable // Kansas
    {
        #region Year
        public override int Year => 2018;
        #endregion

        #region SuiWageBase
        public override decimal SuiWageBase => 14_000;
        #endregion

        #region PersonalAllowance
        protected override decimal PersonalAllowance => 2_250;
        #endregion

        #region TaxableWithholdings
        /// <summary>
        /// Built with yield return, so each enumeration creates new bracket objects. Within a
        /// status, each band's MaximumWage equals the next band's StartingAmount, so the bands
        /// leave no gaps.
        /// </summary>
        protected override IEnumerable<TaxableWithholding> TaxableWithholdings
        {
            get
            {
                // The first 7,500 of Married wages carries no tax, so this band and the next have
                // a TaxBase of zero.
                yield return new TaxableWithholding // MFJ
                {
                    FilingStatus = FilingStatus.Married,
                    TaxBase = 0.00M,
                    StartingAmount = 0.00M,
                    MaximumWage = 7_500.00M,
                    TaxRate = 0.000M
                };
                yield return new TaxableWithholding // MFJ
                {
                    FilingStatus = FilingStatus.Married,
                    TaxBase = 0.00M,
                    StartingAmount = 7_500.00M,
                    MaximumWage = 37_500.00M,
                    TaxRate = 0.031M
                };
                // The base is 930, which is (37,500 − 7,500) × 0.031. For example, a wage of
                // 50,000 comes to 930 + 12,500 × 0.0525 = 1,586.25.
                yield return new TaxableWithholding // MFJ
                {
                    FilingStatus = FilingStatus.Married,
                    TaxBase = 930.00M,
                    StartingAmount = 37_500.00M,
                    MaximumWage = 67_500.00M,
                    TaxRate = 0.0525M
                };
                // The base is 2,505, which is 930 + 30,000 × 0.0525. decimal.MaxValue leaves the
                // top band open-ended.
                yield return new TaxableWithholding // MFJ
                {
                    FilingStatus = FilingStatus.Married,
                    TaxBase = 2505.00M,
                    StartingAmount = 67_500.00M,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = 0.057M
                };
                // Single bands follow the same rates as Married, but the zero-rate band is 3,000
                // wide and the later bands are half as wide.
                yield return new TaxableWithholding // Single
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 0.00M,
                    StartingAmount = 0.00M,
                    MaximumWage = 3_000.00M,
                    TaxRate = 0.00M
                };
                yield return new TaxableWithholding // Single
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 0.00M,
                    StartingAmount = 3_000.00M,
                    MaximumWage = 18_000.00M,
                    TaxRate = 0.031M
                };
                // The base is 465, which is 15,000 × 0.031.
                yield return new TaxableWithholding // Single
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 465.00M,
                    StartingAmount = 18_000.00M,
                    MaximumWage = 33_000.00M,
                    TaxRate = 0.0525M
                };
                // The base is 1,252.50, which is 465 + 15,000 × 0.0525.
                yield return new TaxableWithholding // Single
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 1252.50M,
                    StartingAmount = 33_000.00M,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = 0.057M
                };
                // Head of Household bands repeat the Single figures exactly, so a change to one
                // status does not carry over to the other.
                yield return new TaxableWithholding // Head Of Household
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    TaxBase = 0.00M,
                    StartingAmount = 0.00M,
                    MaximumWage = 3_000.00M,
                    TaxRate = 0.00M
                };
                yield return new TaxableWithholding // Head Of Household
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    TaxBase = 0.00M,
                    StartingAmount = 3_000.00M,
                    MaximumWage = 18_000.00M,
                    TaxRate = 0.031M
                };
                yield return new TaxableWithholding // Head Of Household
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    TaxBase = 465.00M,
                    StartingAmount = 18_000.00M,
                    MaximumWage = 33_000.00M,
                    TaxRate = 0.0525M
                };
                // Same open top band and base of 1,252.50 as the Single list.
                yield return new TaxableWithholding // Head Of Household
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    TaxBase = 1252.50M,
                    StartingAmount = 33_000.00M,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = 0.057M
                };
            }
        }
        #endregion
    }
}
