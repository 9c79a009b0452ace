/*
 * A receipt record that keeps its receipt lines and associated invoices, and rebuilds its header
 * from those lines. RefreshRecord takes voucher, check, ticket, customer and account from the
 * first line's bank transaction. It looks the customer up in the given table, sums the
 * non-write-off amounts and flags the record as modified. ReceiptLines must already be filled, or
 * those header fields are cleared to null.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Galteza.Data.Tables;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace WelraBex.Modules.Customers
{
    public partial class PaymentPostReceipt : Post
    {
        [ObservableProperty]
        private Galteza.Data.Tables.Customers customer = null;

        [ObservableProperty]
        private GLAccts selectedCashOverrideAcct;

        public bool IsVoided { get; set; }

        public void RefreshRecord(WahooTable<Galteza.Data.Tables.Customers> customersTable)
        {
            var bnkRec = ReceiptLines.FirstOrDefault()?.BnkTransaction;
            var customer = customersTable.Rows.FirstOrDefault(fd => string.Equals(fd.CustomerCode, bnkRec?.CustomerCode, StringComparison.OrdinalIgnoreCase));
            VoucherNbr = bnkRec?.VoucherNbr;
            // EffDate keeps its current value when there is no bank transaction, unlike the other
            // copied fields.
            EffDate = bnkRec?.EffDate ?? EffDate;
            CheckNbr = bnkRec?.CheckNbr;
            TicketNbr = bnkRec?.TicketNbr;
            CustomerCode = bnkRec?.CustomerCode;
            // Write-off lines are excluded and a line with no bank transaction adds 0; lines of
            // 100, 25 (write-off) and 50 give 150.
            Amount = ReceiptLines.Where(wh => wh.IsWriteOff == false).Sum(s => s.BnkTransaction?.Amount ?? 0);
            Customer = customer;
            AcctId = bnkRec?.AcctId;
            WahooModified = WahooRecordStatus.Modified;
        }

        public ObservableCollection<PaymentPostReceiptLine> ReceiptLines { get; set; } = new ObservableCollection<PaymentPostReceiptLine>();
        public ObservableCollection<PaymentPostInvoice> AssociatedInvoices { get; set; } = new ObservableCollection<PaymentPostInvoice>();
    }
}
