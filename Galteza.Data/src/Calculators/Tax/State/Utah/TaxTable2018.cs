/*
 * Supplies Utah's 2018 values to the shared TaxTable base. These are the state code, a fixed SUI
 * wage base of 34300, two rates that callers may reassign, and per-filing-status base allowance
 * and standard deduction amounts.
 */
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Utah
{
    public class TaxTable2018 : TaxTable
    {
        #region TaxTable

        public override StateOrProvince State { get; internal set; } = StateOrProvince.UT;
        public override decimal SuiWageBase { get { return 34300m; } }
        public override decimal TaxRateA { get; set; } = 0.0495m;
        public override decimal TaxRateB { get; set; } = 0.013m;
        /// <summary>
        /// Each read of these properties yields new objects, Single then Married, and each Married
        /// amount is exactly twice the Single one (720 vs 360, 14256 vs 7128).
        /// </summary>
        protected override IEnumerable<TaxableWithholding> BaseAllowances
        {
            get
            {
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, StartingAmount = 360m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Married, StartingAmount = 720m };
            }
        }
        protected override IEnumerable<TaxableWithholding> StandardDeductions
        {
            get
            {
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, StartingAmount = 7128m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Married, StartingAmount = 14256m };
            }
        }

        #endregion
    }
}
