/*
 * Holds wage bases, tax amounts and three dates as a WahooORM record, all as plain properties that
 * raise no change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class PRSumTaxByDAY : WahooRecord
    {
        [PrimaryKey]
        [AutoGen]
        public int PRSumTaxID { get; set; }
        /// <summary>
        /// These three dates are non-nullable, so on a record that has not been set each one holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime Effdate { get; set; }
        public DateTime LowEarnDate { get; set; }
        public DateTime HighEarnDate { get; set; }
        public decimal  FedWages { get; set; }
        public decimal  FicaWages { get; set; }

        public decimal MedWages { get; set; }
        public decimal NonTaxWages { get; set; }
        public decimal GrossWages { get; set; }
            
        public decimal  FedTax { get; set; }
        public decimal  FicaTax { get; set; }
        public decimal  MedTax { get; set; }
        public decimal  DeferredTax { get; set; }

        public decimal ExemptTax { get; set; }
        public decimal FicaMedMatch { get; set; }

        /// <summary>
        /// SickPay is the only flag; every other column is a date or a decimal amount.
        /// </summary>
        public bool SickPay { get; set; }
        public decimal MedExemptTax { get; set; }

    }
}
