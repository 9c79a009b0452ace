/*
 * One receipt line tied to a chosen invoice and invoice line. The generated change hooks copy the
 * invoice number, bill code, description and, in some cases, the amount. SelectedInvoice should be
 * set before SelectedInvoiceLine, since a -1 line reads its amount from the selected invoice.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Customers
{
    public partial class PaymentPostReceiptLine : ObservableObject
    {
        public Int32? InvoiceNbr { get; set; }
        public String BillCode { get; set; }
        public String Description { get; set; }
        public Decimal? Amount { get; set; }
        [ObservablePropertyAttribute]
        private PaymentPostInvoice selectedInvoice;
        [ObservablePropertyAttribute]
        private PaymentPostInvoiceLine selectedInvoiceLine;
        public Galteza.Data.Tables.Post ArTransaction { get; set; }
        public Galteza.Data.Tables.Post BnkTransaction { get; set; }

        public Boolean IsNew { get; set; }
        public Boolean IsDelete { get; set; }
        public Boolean IsWriteOff { get; set; }

        public Int32? SavedSelectedInvoiceNbr { get; set; }
        public Int32? SavedSelectedInvoiceLineTransId { get; set; }

        partial void OnSelectedInvoiceChanged(PaymentPostInvoice value)
        {
            this.InvoiceNbr = value?.SOEControlNbr;
        }
        partial void OnSelectedInvoiceLineChanged(PaymentPostInvoiceLine value)
        {
            this.BillCode = value?.BillCode;
            this.Description = value?.Description;
            // A -1 line, which the invoice totals skip, takes the whole invoice's balance due.
            // Otherwise only new lines take the line's balance and existing lines keep their
            // amount. A null value goes to the else branch, so a new line's Amount becomes null.
            if (value?.TransactionId == -1)
            {
                Amount = SelectedInvoice?.BalanceDue;
            }
            else if (IsNew == true) Amount = value?.BalanceDue;
        }
    }
}
