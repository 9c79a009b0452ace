/*
 * A WahooRecord row holding a deduction check's total, payee name, effective date, check number
 * and bank address code.
 */
using System;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger
{
    public class DedTots : WahooRecord
    {
        public decimal? DedCheckTot { get; set; }
        public string? Name { get; set; }
        public DateTime EffDate { get; set; }
        public string? DedCheckNbr { get; set; }
        public string? BankAddressCode { get; set; }
        /// <summary>
        /// Replaces a null check number, name or bank address code with an empty string; the
        /// nullable DedCheckTot is left as it is.
        /// </summary>
        public void ResolveNulls()
        {
            if (DedCheckNbr == null)
            {
                DedCheckNbr = string.Empty;
            }
            if (Name == null)
            {
                Name = string.Empty;
            }
            if (BankAddressCode == null)
            {
                BankAddressCode = string.Empty;
            }
        }
    }
}
