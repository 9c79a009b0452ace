/*
 * WahooRecord row of a vendor code, nullable amount, payee name, date, check number and bank
 * address code.
 */
using System;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger
{
    public class TotalsRecord : WahooRecord
    {
        public string? VndCode { get; set; }
        public decimal? Amount { get; set; }
        public string? Name { get; set; }
        public DateTime Date { get; set; }
        public string? CheckNbr { get; set; }
        public string? BankAddressCode { get; set; }

    }
}
