/*
 * Row model for an open invoice: eight account segments, ids, amount due, invoice and customer
 * details. The toolkit source generator turns each field into a property that raises change
 * notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace WelraBex.Modules.Customers;

public partial class OpenInvoices : WahooORM.WahooRecord
{
    /// <summary>
    /// Only acct1 starts as an empty string; the other account fields start as null.
    /// </summary>
    [ObservableProperty]
    private string acct1 = string.Empty;

    [ObservableProperty]
    private string acct2;
    
    [ObservableProperty]
    private string acct3;
    
    [ObservableProperty]
    private string acct4;

    [ObservableProperty]
    private string acct5;

    [ObservableProperty]
    private string acct6;

    [ObservableProperty]
    private string acct7;
    
    [ObservableProperty]
    private string acct8;

    [ObservableProperty]
    private int? acctId;

    [ObservableProperty]
    private int? sOEControlNbr;

    [ObservableProperty]
    private decimal? dueAmt;

    [ObservableProperty]
    private string invoiceNbr;

    [ObservableProperty]
    private DateTime? invoiceDate;

    [ObservableProperty]
    private string customerCode;

    [ObservableProperty]
    private int? jobId;

    [ObservableProperty]
    private string jobTypeCode;

    /// <summary>
    /// Unlike the other ids, transactionId is not nullable and defaults to zero.
    /// </summary>
    [ObservableProperty]
    private int transactionId;
}
