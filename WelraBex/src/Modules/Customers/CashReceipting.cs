/*
 * Models a cash-receipt journal: a header record whose observable properties feed the UI, plus
 * line records based on GLTrans that are held in ReceiptTransTable. Changing the header's customer
 * code or sales tax code triggers lookups in CustomersList and SalesTaxCodesList, so those lists
 * must be assigned first. A line's Amount is recalculated from Qty and Rate, but only in response
 * to those changes once the record is flagged Modified. Picking a bill code fills a whole line,
 * and CreateRevLine produces an offsetting copy of a line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CogUiFramework.CogUiBase.CogWindow;
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using Syncfusion.UI.Xaml.Grid;
using WahooORM;

namespace WelraBex.Modules.Customers;

public partial class JournalForCashReceipt : WahooRecord
{
    public JournalForCashReceipt() { }

    public WahooTable<CashReceiptLine> ReceiptTransTable { get; } = new ();

    [ObservableProperty]
    [NotifyPropertyChangedFor("JrnlNbrDisplay")]
    private int _jrnlNbr;
    /// <summary>
    /// A negative journal number displays as empty; for example, -1 shows as null and 5 shows as 5.
    /// </summary>
    public int? JrnlNbrDisplay => JrnlNbr < 0 ? null : JrnlNbr;
    
    [ObservableProperty]
    private DateTime _effDate;
    [ObservableProperty]
    private decimal? _amount;
    [ObservableProperty]
    private string? _customerCode;
    [ObservableProperty]
    private string? _description;
    [ObservableProperty]
    private string? _ticketNbr;
    [ObservableProperty]
    private string? _checkNbr;
    [ObservableProperty]
    private string? _memo;
    [ObservableProperty]
    private string? _postBy;
    [ObservableProperty]
    private bool? _taxable;
    [ObservableProperty][property: WahooIgnore]
    private string? _salesTaxCode;
    
    [WahooIgnore]
    public IEnumerable<Galteza.Data.Tables.Customers>? CustomersList { get; set; }
    
    partial void OnCustomerCodeChanged(string? value)
    {
        // Without the list, Description is left unchanged and is not filled in later.
        if (CustomersList == null)
        {
            return;
        }

        // A code with no matching customer sets Description to null.
        Description = CustomersList.FirstOrDefault(c => c.CustomerCode == value)?.CustomerName;
    }

    [WahooIgnore]
    public IEnumerable<BillingCodes>? SalesTaxCodesList { get; set; }

    [WahooIgnore]
    public BillingCodes? SalesTaxBillCode { get; private set; }
    
    partial void OnSalesTaxCodeChanged(string? value)
    {
        // This runs before the list check, so a null code clears Taxable even when no list is set.
        Taxable = value is not null;
        if (SalesTaxCodesList == null)
        {
            return;
        }

        SalesTaxBillCode = SalesTaxCodesList.FirstOrDefault(bc => bc.BillCode.Equals(value));
    }
}

public partial class CashReceiptLine : GLTrans
{
    public CashReceiptLine()
    { }

    new public string LineDescription
    {
        get
        {
            // The setter stores 20-character slices taken from positions 0, 20 and 40, so text
            // beyond 60 characters is not kept.
            return ExtraString1 + InvCode2 + FACode;
        }
        set
        {
            ExtraString1 = value.SafeSubstring(0, 20);
            InvCode2 = value.SafeSubstring(20, 20);
            FACode = value.SafeSubstring(40, 20);
            OnPropertyChanged();
        }
    }
    
    public CashReceiptLine CreateRevLine()
    {
        short reversalFactor = -1;
        // The shallow copy keeps every field, including the accounts; only the sign of Amount and
        // SOEType differ, so 12.50 becomes -12.50.
        var revJe = (CashReceiptLine)MemberwiseClone();
        revJe.Amount = Amount * reversalFactor;
        revJe.SOEType = @"REV";
        return revJe;
    }

    /// <summary>
    /// Starting at Acct1 from GLAccts, copy the account levels into
    /// the CurrentWindow level codes.  Set all remaining levels to null.
    /// This way, if the user is changing between two accounts with 
    /// different numbers of levels, account codes aren't left dangling. 
    /// </summary>
    public void SetAccountNumber(GLAccts? account)
    {
        // Acct1 falls back to an empty string, while the deeper levels become null.
        Acct1 = account?.Acct1 ?? @"";
        Acct2 = account?.Acct2;
        Acct3 = account?.Acct3;
        Acct4 = account?.Acct4;
        Acct5 = account?.Acct5;
        Acct6 = account?.Acct6;
        Acct7 = account?.Acct7;
        Acct8 = account?.Acct8;
    }
    
    /// <summary>
    /// Updates the Amount based on Qty and Rate.
    /// </summary>
    public void UpdateTotal()
    {
        // Qty 3 and Rate 2.345 give 7.035, which rounds to 7.04. A rate without a quantity gives
        // 0, and with no rate the Amount is left as entered.
        if (Qty.HasValue && Rate.HasValue)
        {
            Amount = Math.Round(Qty.Value * Rate.Value, 2, MidpointRounding.AwayFromZero);
        }
        else if (Rate.HasValue)
        {
            Amount = 0m;
        }
    }

    [ObservableProperty]
    private int? _creditAcctId;
    
    [ObservableProperty]
    private int? _debitAcctId;

    [ObservableProperty]
    private decimal? _qty;
    
    [ObservableProperty]
    private decimal? _rate;

    [ObservableProperty][property: WahooIgnore]
    private bool _canChangeTotal;

    partial void OnQtyChanged(decimal? oldValue, decimal? newValue)
    {
        // The total can be edited by hand only when a quantity has no rate on a modified record.
        // The Modified check keeps records that are being loaded from overwriting their stored
        // Amount.
        CanChangeTotal = Qty is not null && Rate is null && WahooModified.HasFlag(WahooRecordStatus.Modified);
        if (WahooModified.HasFlag(WahooRecordStatus.Modified))
        {
            UpdateTotal();
        }
    }

    partial void OnRateChanged(decimal? oldValue, decimal? newValue)
    {
        CanChangeTotal = Qty is not null && Rate is null && WahooModified.HasFlag(WahooRecordStatus.Modified);
        if (WahooModified.HasFlag(WahooRecordStatus.Modified))
        {
            UpdateTotal();
        }
    }
    
    /// <summary>
    /// When a valid BillCode is selected for this item, update the
    /// qty, rate and total cost.
    /// </summary>
    public void UpdateFromBillCode(BillingCodes billCode)
    {
        LineDescription = billCode.Description ?? string.Empty;
        Qty = billCode.Qty ?? 1.0m;
        Rate = billCode.PriceEach;
        // This Amount survives the next call only when PriceEach is null; otherwise it is replaced
        // by Qty times Rate.
        Amount = billCode.Amount;
        UpdateTotal();
        DebitAcctId = billCode.DebitAccountId;
        CreditAcctId = billCode.CreditAccountId;
        Taxable = billCode.Taxable;
    }
}
