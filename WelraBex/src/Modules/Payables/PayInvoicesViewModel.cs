// Pay Invoices (menu 16). ClearControlLocks names APPay as Pay Invoices' table ("Delete From APPay" unlocks Pay
// Invoices) and checks the window is open; payables post reads APPrepay as prepayments. Here the
// user stages posted AP invoices that have no payment yet into APPay, or takes them out again,
// and pays the staged ones: the AP payment journal that UnpayInvoices deletes, VoidApChecks
// reverses, RenumberChecks renumbers and the ACH file and payment export read (PAY/DSC rows per
// invoice fund line with check, stub, bank and vendor history; CA/DSE rows per fund). No check
// printing: nothing in this tree prints AP checks.
using System.Windows;

using CogUiFramework.CogUiBase.WpfMessageBox;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Galteza.Data.Common;
using Galteza.Data.Tables;

using Microsoft.Extensions.Logging;

using SharedCode;

using WahooORM;

using WelraBex.Common;

namespace WelraBex.Modules.Payables;

public partial class PayInvoicesViewModel : GaltezaBaseViewModel
{
    /// <summary>An AP invoice staged for payment (one APPay row).</summary>
    public class ApPrepay : WahooRecord
    {
        public int? SOEControlNbr { get; set; }
        public string? VendorCode { get; set; }
        public string? InvoiceNbr { get; set; }
        public decimal? Amount { get; set; }
    }

    /// <summary>A posted AP invoice with no payment and not yet staged.</summary>
    public class OpenInvoice : WahooRecord
    {
        public int? SOEControlNbr { get; set; }
        public string? VendorCode { get; set; }
        public string? InvoiceNbr { get; set; }
        public DateTime? EffDate { get; set; }
        public decimal? Amount { get; set; }
    }

    private readonly ILogger<PayInvoicesViewModel>? _logger;
    private readonly GlAcctData? _glAcctData;

    public WahooTable<OpenInvoice> OpenInvoices { get; } = new();

    public WahooTable<ApPrepay> ApPrepayTable { get; } = new();

    public WahooTable<BankAccountInfo> BankAccountInfoTable { get; } = new();

    /// <summary>The bank the checks are drawn on (GLTrans.Flag4 of the payment rows).</summary>
    [ObservableProperty]
    public partial int? SelectedBankId { get; set; }

    [ObservableProperty]
    public partial DateTime PaymentDate { get; set; } = DateTime.Today;

    [ObservableProperty]
    public partial int? StartingCheckNbr { get; set; }

    [ObservableProperty]
    public partial OpenInvoice? SelectedOpenInvoice { get; set; }

    [ObservableProperty]
    public partial ApPrepay? SelectedPrepay { get; set; }

    public PayInvoicesViewModel(ILogger<PayInvoicesViewModel> logger, GlAcctData glAcctData) : this()
    {
        _logger = logger;
        _glAcctData = glAcctData;
    }

    public PayInvoicesViewModel()
    {
    }

    public override async Task OnLoadedAsync(object? passed)
    {
        await base.OnLoadedAsync(passed);
        RefreshUserSecurityRights(MenuId.PayInvoices);
        WahooTableConfiguration(OpenInvoices);
        WahooTableConfiguration(ApPrepayTable);
        WahooTableConfiguration(BankAccountInfoTable);
        if (_glAcctData is not null)
            await _glAcctData.LoadDataAsync(WahooConnection!, false);
        await BankAccountInfoTable.PrepareWahooQueryAndReadResults("SELECT * FROM BankAccountInfo");
        await LoadAsync();
    }

    /// <summary>
    /// Reads the staged invoices and the posted AP invoices (SOEType INV) whose base control number
    /// has neither a payment (SOEType PAY) nor an APPay row.
    /// </summary>
    private async Task LoadAsync()
    {
        await ApPrepayTable.PrepareWahooQueryAndReadResults("SELECT SOEControlNbr, VendorCode, InvoiceNbr, Amount FROM APPay ORDER BY VendorCode, InvoiceNbr");
        // One row per invoice: its fund lines (control numbers base*100+n) summed, the payable
        // lines' credit turned positive.
        await OpenInvoices.PrepareWahooQueryAndReadResults(
            "SELECT MIN(inv.SOEControlNbr) AS SOEControlNbr, inv.VendorCode, inv.InvoiceNbr, MAX(inv.EffDate) AS EffDate, 0 - SUM(inv.Amount) AS Amount FROM GLTrans inv " +
            "WHERE inv.SOE = 'AP' AND inv.SOEType = 'INV' " +
            "AND NOT EXISTS (SELECT 1 FROM GLTrans pay WHERE pay.SOE = 'AP' AND pay.SOEType = 'PAY' AND pay.SOEControlNbr/100 = inv.SOEControlNbr/100) " +
            "AND NOT EXISTS (SELECT 1 FROM APPay pre WHERE pre.SOEControlNbr/100 = inv.SOEControlNbr/100) " +
            "GROUP BY inv.SOEControlNbr/100, inv.VendorCode, inv.InvoiceNbr ORDER BY inv.VendorCode, inv.InvoiceNbr");
    }

    /// <summary>Stages the selected open invoice for payment.</summary>
    [RelayCommand]
    private async Task AddToPaymentAsync()
    {
        if (SelectedOpenInvoice is not { } invoice)
        {
            WpfMessageBox.Show(WpfWindow, "Please select an invoice to pay.", "No invoice selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        await WahooConnection.ExecuteParameterizedNonQueryAsync(
            "INSERT INTO APPay (SOEControlNbr, VendorCode, InvoiceNbr, Amount) VALUES (@p0, @p1, @p2, @p3)",
            [invoice.SOEControlNbr, invoice.VendorCode, invoice.InvoiceNbr, invoice.Amount]);
        await LoadAsync();
    }

    /// <summary>Takes the selected invoice out of the payment run.</summary>
    [RelayCommand]
    private async Task RemoveFromPaymentAsync()
    {
        if (SelectedPrepay is not { } prepay)
        {
            WpfMessageBox.Show(WpfWindow, "Please select a staged invoice to remove.", "No invoice selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        await WahooConnection.ExecuteParameterizedNonQueryAsync("DELETE FROM APPay WHERE SOEControlNbr = @p0", [prepay.SOEControlNbr]);
        await LoadAsync();
    }

    /// <summary>
    /// Pays the staged invoices in one AP journal dated PaymentDate: one payment per vendor, numbered
    /// from StartingCheckNbr, or "ACH"/"EFTP" for vendors paid that way. Each invoice fund line (INV)
    /// gets a PAY row on its payable account for what is paid and, when the discount is taken (paid
    /// by the discount date), a DSC row for it; each fund gets a CA row on its AP cash link and a DSE
    /// row on its discount earned link that balance them. The staged rows are then removed.
    /// </summary>
    [RelayCommand]
    private async Task PayAsync()
    {
        if (SelectedBankId is not { } bankId)
        {
            WpfMessageBox.Show(WpfWindow, "Please select a Financial Institution.", "Pay Invoices", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        var invoiceLines = new WahooTable<GLTrans>();
        WahooTableConfiguration(invoiceLines);
        await invoiceLines.PrepareWahooQueryAndReadResults("SELECT * FROM GLTrans WHERE SOE = 'AP' AND SOEType = 'INV' " +
            "AND SOEControlNbr/100 IN (SELECT SOEControlNbr/100 FROM APPay) ORDER BY VendorCode, SOEControlNbr");
        if (invoiceLines.Rows.Count == 0)
        {
            WpfMessageBox.Show(WpfWindow, "There are no invoices to pay.", "Pay Invoices", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        var vendors = new WahooTable<VendFile>();
        WahooTableConfiguration(vendors);
        await vendors.PrepareWahooQueryAndReadResults("SELECT * FROM VendFile WHERE VndCode IN (SELECT VendorCode FROM APPay)");
        string? PaidBy(string? vendorCode) => vendors.Rows.FirstOrDefault(v => v.VndCode == vendorCode) switch
        {
            { PaymentSource: (int)PaymentSourceTypes.ACH } => "ACH",
            { VndEFTPFlag: true } => "EFTP",
            _ => null
        };
        if (StartingCheckNbr is null && invoiceLines.Rows.Any(r => PaidBy(r.VendorCode) is null))
        {
            WpfMessageBox.Show(WpfWindow, "Please enter a valid starting check number.", "Pay Invoices", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        var funds = new WahooTable<Funds>();
        WahooTableConfiguration(funds);
        await funds.PrepareWahooQueryAndReadResults("SELECT AccountLink, AccountsPayableCashLink, DiscountEarnedLink FROM Funds");
        var journal = new GlTransJournal("AP", WahooConnection!, StaticData.GaltezaUserId) { Description = "AP " + PaymentDate.ToShortDateString() };
        var transId = await WahooConnection!.TransactionMaintAsync(0, TransactionActionEnum.Begin);
        try
        {
            var checkNbr = StartingCheckNbr ?? 0;
            foreach (var vendorLines in invoiceLines.Rows.GroupBy(r => r.VendorCode))
            {
                var paidBy = PaidBy(vendorLines.Key);
                var check = paidBy ?? checkNbr++.ToString();
                // The vendor as paid (VendFileHistory), which the void, ACH and export windows join.
                var history = await WahooConnection.ExecuteParameterizedScalerAsync("INSERT INTO VendFileHistory (VendFileId, VndCode, VndName, VndAddr1, VndAddr2, " +
                    "VndCity, VndState, VndZip, VndPhone, VndFax, VndEmail, VndRoutingNbr, VndAccountNbr) SELECT VendFileId, VndCode, VndName, VndAddr1, VndAddr2, " +
                    "VndCity, VndState, VndZip, VndPhone, VndFax, VndEmail, VndRoutingNbr, VndAccountNbr FROM VendFile WHERE VndCode = @p0; SELECT SCOPE_IDENTITY();",
                    [vendorLines.Key], transId);
                foreach (var line in vendorLines)
                {
                    var discount = line.DiscountDate is null || PaymentDate.Date <= line.DiscountDate.Value.Date ? line.DiscAmount ?? 0 : 0;
                    AddPaymentRow(journal, line, "PAY", 0 - (line.Amount ?? 0) - discount, check, paidBy is null ? check : null, bankId, history);
                    if (discount != 0)
                        AddPaymentRow(journal, line, "DSC", discount, check, paidBy is null ? check : null, bankId, history);
                }
            }

            foreach (var fund in journal._journalTable.Rows.ToList().GroupBy(r => r.Acct1))
            {
                var links = funds.Rows.FirstOrDefault(f => _glAcctData?.GetGlAcctsFromId(f.AccountLink)?.Acct1 == fund.Key);
                if (!AddFundRow(journal, fund.Key, "CA", links?.AccountsPayableCashLink, fund.Where(r => r.SOEType == "PAY").Sum(r => r.Amount ?? 0)) ||
                    !AddFundRow(journal, fund.Key, "DSE", links?.DiscountEarnedLink, fund.Where(r => r.SOEType == "DSC").Sum(r => r.Amount ?? 0)))
                {
                    await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                    WpfMessageBox.Show(WpfWindow, $"No accounts payable cash or discount earned fund link was found for fund {fund.Key}. Cannot pay invoices.",
                        "Missing Fund Link", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            await journal.Save(transId);
            await WahooConnection.ExecuteParameterizedNonQueryAsync("DELETE FROM APPay WHERE SOEControlNbr/100 IN (SELECT SOEControlNbr/100 FROM GLTrans WHERE SOE = 'AP' AND SOEType = 'PAY' AND JrnlNbr = @p0)",
                [journal._jrnlnbr], transId);
            await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
        }
        catch (Exception err)
        {
            await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
            _logger?.LogError(err, "An error occurred while paying the staged invoices.");
            WpfMessageBox.Show(WpfWindow, "An error occurred while paying the staged invoices. Please try again.", "Pay Invoices Failed",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
            return;
        }
        finally
        {
            journal.Dispose();
        }

        await LoadAsync();
    }

    private void AddPaymentRow(GlTransJournal journal, GLTrans invoiceLine, string soeType, decimal amount, string check, string? voucher, int bankId, object? history)
    {
        var row = journal.NewTransaction();
        (row.Acct1, row.Acct2, row.Acct3, row.Acct4, row.Acct5, row.Acct6, row.Acct7, row.Acct8, row.AcctId) =
            (invoiceLine.Acct1, invoiceLine.Acct2, invoiceLine.Acct3, invoiceLine.Acct4, invoiceLine.Acct5, invoiceLine.Acct6, invoiceLine.Acct7, invoiceLine.Acct8, invoiceLine.AcctId);
        row.SOEType = soeType;
        row.SOEControlNbr = invoiceLine.SOEControlNbr;
        row.Amount = amount;
        row.EffDate = PaymentDate;
        row.Description = invoiceLine.Description;
        row.InvoiceNbr = invoiceLine.InvoiceNbr;
        row.InvoiceDate = invoiceLine.InvoiceDate;
        row.VendorCode = invoiceLine.VendorCode;
        row.VendorId = invoiceLine.VendorId;
        row.CheckNbr = check;
        row.VoucherNbr = voucher;
        row.Flag4 = bankId;
        row.TicketNbr = Convert.ToString(history);
        row.PostDate = DateTime.Today;
        row.PostBy = StaticData.GaltezaUserName;
    }

    /// <summary>Adds the fund's offset of the given total on its linked account; false when the link is missing.</summary>
    private bool AddFundRow(GlTransJournal journal, string? fund, string soeType, int? link, decimal total)
    {
        if (total == 0)
            return true;
        if (_glAcctData?.GetGlAcctsFromId(link) is not { } acct)
            return false;

        var row = journal.NewTransaction();
        (row.Acct1, row.Acct2, row.Acct3, row.Acct4, row.Acct5, row.Acct6, row.Acct7, row.Acct8, row.AcctId) =
            (acct.Acct1, acct.Acct2, acct.Acct3, acct.Acct4, acct.Acct5, acct.Acct6, acct.Acct7, acct.Acct8, acct.AutoIncrementID);
        row.SOEType = soeType;
        row.Amount = 0 - total;
        row.EffDate = PaymentDate;
        row.Description = journal.Description;
        row.PostDate = DateTime.Today;
        row.PostBy = StaticData.GaltezaUserName;
        return true;
    }

    [RelayCommand]
    private void Close()
    {
        WpfWindow.Close();
    }
}
