/*
 * Holds one record of account, invoice, job and amount values as observable fields. The toolkit's
 * source generator turns each marked field into a public property that raises change
 * notifications. Each instance also carries its own table of open invoices.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

using WahooORM;
namespace WelraBex.Modules.Customers
{
    public partial class CreditBalances : WahooRecord
    {
        /// <summary>
        /// The class must stay partial because the generator adds the public Acct1 property in
        /// another part. Acct1 starts as an empty string, not null.
        /// </summary>
        [ObservableProperty]
        private string acct1 = string.Empty;
        [ObservableProperty]
        private string? acct2;
        [ObservableProperty]
        private string? acct3;
        [ObservableProperty]
        private string? acct4;
        [ObservableProperty]
        private string? acct5;
        [ObservableProperty]
        private string? acct6;
        [ObservableProperty]
        private string? acct7;
        [ObservableProperty]
        private string? acct8;
        [ObservableProperty]
        private int? acctId;
        /// <summary>
        /// The generator only uppercases the first letter, so this property is exposed as
        /// SOEControlNbr.
        /// </summary>
        [ObservableProperty]
        private int? sOEControlNbr;
        [ObservableProperty]
        private decimal? dueAmount;
        [ObservableProperty]
        private string? invoiceNbr;
        [ObservableProperty]
        private DateTime? invoiceDate;
        [ObservableProperty]
        private string? customerCode;
        [ObservableProperty]
        private string? customerName;
        [ObservableProperty]
        private int? jobId;
        [ObservableProperty]
        private string? jobTypeCode;
        [ObservableProperty]
        private decimal? applyingAmount;
        /// <summary>
        /// Unlike the other value fields this one is non-nullable, so it reads 0 until it is set.
        /// </summary>
        [ObservableProperty]
        int transactionId;
        /// <summary>
        /// Created once per instance and exposed get-only, so callers can change its contents but
        /// cannot replace it.
        /// </summary>
        public WahooTable<OpenInvoices> OpenInvoicesTable { get; } = new WahooTable<OpenInvoices>();
    }
}
