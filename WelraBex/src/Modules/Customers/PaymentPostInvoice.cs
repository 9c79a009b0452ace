/*
 * An invoice record whose generated observable properties hold header values, and whose
 * CalculateTotals rolls its lines up into the applied, written-off and balance totals. Change
 * notification covers only the generated properties, so IsRemove and PrepayReceiptNbr raise no
 * change events.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;

namespace WelraBex.Modules.Customers
{
    public partial class PaymentPostInvoice : WahooRecord
    {
        [ObservablePropertyAttribute]
        private Int32? _SOEControlNbr;

        [ObservablePropertyAttribute]
        private String invoiceNbr;

        [ObservablePropertyAttribute]
        private DateTime? invoiceDate;

        [ObservablePropertyAttribute]
        private String customerCode;

        [ObservablePropertyAttribute]
        private Decimal? appliedAmount;

        [ObservablePropertyAttribute]
        private Decimal? writtenOffAmount;

        [ObservablePropertyAttribute]
        private Decimal? balanceDue;
        [ObservablePropertyAttribute]
        private String requisitionNbr;

        [ObservablePropertyAttribute]
        private ObservableCollection<PaymentPostInvoiceLine> invoiceLines;

        [ObservablePropertyAttribute]
        private Boolean isPrepayment;

        public Boolean IsRemove { get; set; }
        public String PrepayReceiptNbr { get; set; }

        public void CalculateTotals()
        {
            // Lines whose TransactionId is -1 are left out of every total. For example, lines
            // applying 10 and null plus a -1 line applying 5 give AppliedAmount 10.
            var invoice = this.InvoiceLines?
                .Where(wh => wh.TransactionId != -1)
                .ToList();
            // A null InvoiceLines makes all three totals null, while an empty collection makes
            // them 0.
            this.AppliedAmount = invoice?.Sum(s => s.AmountApplied ?? 0.0m);
            this.WrittenOffAmount = invoice?.Sum(s => s.WriteOffAmount ?? 0.0m);
            this.BalanceDue = invoice?.Sum(s => s.BalanceDue ?? 0.0m);
        }
    }
}
