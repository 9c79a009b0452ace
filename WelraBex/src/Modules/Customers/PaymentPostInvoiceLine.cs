using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Modules.Customers
{
    /// <summary>
    /// One open line of an AR invoice in payment posting: read by PaymentPostViewModel's invoice
    /// query (BalanceDue, SOEControlNbr, TransactionId, JobTypeCode, Description, Flag5), then
    /// filled from its AR/REV GLTrans rows. AmountApplied/WriteOffAmount are this receipt's
    /// amounts on the line; PrevPaid is what other receipts have already settled.
    /// </summary>
    public partial class PaymentPostInvoiceLine : WahooRecord
    {
        [ObservablePropertyAttribute]
        private Int32? _SOEControlNbr;

        [ObservablePropertyAttribute]
        private Int32 transactionId;

        [ObservablePropertyAttribute]
        private String jobTypeCode;

        [ObservablePropertyAttribute]
        private Int32? flag5;

        [ObservablePropertyAttribute]
        private String description;

        [ObservablePropertyAttribute]
        private Decimal? balanceDue;

        [ObservablePropertyAttribute]
        [property: WahooIgnore]
        private String invoiceNbr;

        [ObservablePropertyAttribute]
        [property: WahooIgnore]
        private String billCode;

        [WahooIgnore] public String Acct1 { get; set; }
        [WahooIgnore] public String Acct2 { get; set; }
        [WahooIgnore] public String Acct3 { get; set; }
        [WahooIgnore] public String Acct4 { get; set; }
        [WahooIgnore] public String Acct5 { get; set; }
        [WahooIgnore] public String Acct6 { get; set; }
        [WahooIgnore] public String Acct7 { get; set; }
        [WahooIgnore] public String Acct8 { get; set; }
        [WahooIgnore] public Int32? AcctId { get; set; }

        [ObservablePropertyAttribute]
        [property: WahooIgnore]
        private Decimal? origInvoiced;

        [ObservablePropertyAttribute]
        [property: WahooIgnore]
        private Decimal? prevPaid;

        /// <summary>A line read from the open invoices starts with nothing of this receipt on it, so Pay and Write off
        /// add back zero, not an unknown that would empty the balance.</summary>
        [ObservablePropertyAttribute]
        [property: WahooIgnore]
        private Decimal? amountApplied = decimal.Zero;

        [ObservablePropertyAttribute]
        [property: WahooIgnore]
        private Decimal? writeOffAmount = decimal.Zero;

        /// <summary>The amount typed against the line, before Pay/Write off applies it.</summary>
        [ObservablePropertyAttribute]
        [property: WahooIgnore]
        private Decimal? enteredAmount;

        [WahooIgnore] public Decimal? UnsavedAppliedAmount { get; set; }
        [WahooIgnore] public Decimal? UnsavedWriteOff { get; set; }

        [WahooIgnore] public Decimal? OrigBalanceDueWithoutThisJournal { get; set; }
        [WahooIgnore] public Boolean IsPrepayment { get; set; }

        [WahooIgnore] public GLTrans ArTransaction { get; set; }
        [WahooIgnore] public GLTrans RevTransaction { get; set; }

        [WahooIgnore] public List<PaymentPostReceiptLine> PaymentReceiptLines { get; set; }
        [WahooIgnore] public List<PaymentPostReceiptLine> WriteOffReceiptLines { get; set; }

        /// <summary>
        /// The entered amount becomes this receipt's payment on the line (the caller has already
        /// taken it off BalanceDue).
        /// </summary>
        public void ApplyPaymentToLine()
        {
            this.AmountApplied = this.EnteredAmount.GetValueOrDefault();
            this.UnsavedAppliedAmount = this.AmountApplied;
        }

        /// <summary>The entered amount becomes this receipt's write-off on the line.</summary>
        public void ApplyWriteOffToLine()
        {
            this.WriteOffAmount = this.EnteredAmount.GetValueOrDefault();
            this.UnsavedWriteOff = this.WriteOffAmount;
        }

        /// <summary>Marks the line's current payment and write-off as not yet saved.</summary>
        public void SetInvoiceLineAsUnsaved()
        {
            this.UnsavedAppliedAmount = this.AmountApplied;
            this.UnsavedWriteOff = this.WriteOffAmount;
        }

        /// <summary>
        /// After a reload, takes the saved amount of the receipt line back onto this line and
        /// recomputes the balance; nothing is left unsaved.
        /// </summary>
        public void RefreshInvoiceLine(PaymentPostReceiptLine line)
        {
            if (line is null)
                return;
            if (line.IsWriteOff)
                this.WriteOffAmount = line.Amount.GetValueOrDefault();
            else
                this.AmountApplied = line.Amount.GetValueOrDefault();
            if (!this.IsPrepayment)
                this.BalanceDue = this.OrigInvoiced.GetValueOrDefault() - this.PrevPaid.GetValueOrDefault()
                                  - this.AmountApplied.GetValueOrDefault() - this.WriteOffAmount.GetValueOrDefault();
            this.UnsavedAppliedAmount = null;
            this.UnsavedWriteOff = null;
        }
    }
}
