/*
 * Holds the state and commands for applying a receipt's cash to a customer's open invoice lines.
 * Pay and write-off commands first adjust the invoice line's balance, then PostToReceiptLine and
 * FillInReceiptLine write a BNK cash row (positive) and an AR row (negative) into the posting
 * journal. Both rows share one Flag5 value taken from _lineItemControl, which is how a later load
 * pairs them again. Prepayments post against a made-up invoice with control number -1.
 * OnCustomerChanged rebuilds OpenInvoicesForCustomer from OpenInvoices, and the receipt and
 * journal totals are computed properties refreshed by explicit property-change calls.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;

namespace WelraBex.Modules.Customers;

public partial class PaymentPostViewModel : CogPostBaseViewModel
{
    #region Properties

    /// <summary>
    /// One receipt per voucher number. Each receipt's lines wrap its BNK and AR journal rows.
    /// </summary>
    [ObservableProperty] private WahooORM.SynchronizedObservableCollection<PaymentPostReceipt> _receipts = [];

    /// <summary>
    /// Invoices for all customers; OpenInvoicesForCustomer is the subset shown for the current
    /// receipt's customer.
    /// </summary>
    public ObservableCollection<PaymentPostInvoice> OpenInvoices { get; set; } = [];
    public ObservableCollection<GLAccts> OverrideCashAccounts { get; set; } = [];
    public WahooTable<PaymentPostInvoiceLine> InvoiceLineAmountsTable { get; set; } = [];
    public WahooTable<GLTrans> InvoiceLineTransTable { get; set; } = [];
    public WahooTable<Galteza.Data.Tables.Customers> CustomersTable { get; set; } = [];
    public WahooTable<BillingCodes> BillCodesTable { get; set; } = [];
    public WahooTable<CreditBalances> CreditBalancesTable { get; } = [];
    /// <summary>
    /// Maps the first account segment of each fund's undeposited funds account to that account.
    /// FillInReceiptLine looks up the cash account here by an invoice line's first segment.
    /// </summary>
    private Dictionary<string, GLAccts?> _bankAccountForFund = [];

    [ObservableProperty] private AccountControlSettings? _accountControlSet;
    [ObservableProperty] private FilterSettings _filteredSettings;
    /// <summary>
    /// Set once a new receipt has taken an ARP number at save. While it is set, the journal cannot
    /// be unloaded until it is committed.
    /// </summary>
    public bool MustCommitJournal { get; set; }
    [ObservableProperty] private ObservableCollection<PaymentPostInvoice> _openInvoicesForCustomer = [];
    [ObservableProperty] private bool _canOpenBillCodes;
    [ObservableProperty] private decimal? _creditBalanceForCustomer;
    /// <summary>The account the window's Prepay Remaining button posts the unapplied cash to.</summary>
    [ObservableProperty] private GLAccts? _prepaymentAccount;
    public bool HasCreditBalance => CreditBalanceForCustomer is not null;
    /// <summary>
    /// The customer can change only while adding a receipt that has no lines yet.
    /// </summary>
    public bool CanChangeCustomer => IsAdding && CurrentItem is PaymentPostReceipt { ReceiptLines.Count: 0 };

    /// <summary>
    /// Voiding needs delete rights, an effective date in range or after the fiscal year, and at
    /// least one line whose BNK amount is not 0. A line with no BNK row also passes that last test,
    /// because null is not 0.
    /// </summary>
    public bool CanVoidItem =>
        CanDeleteItem && StaticCode.ValidateEffDate(CurrentItem.EffDate) is StaticCode.DateCheckResult.InRange
            or StaticCode.DateCheckResult.AfterFiscalYear && CurrentItem is PaymentPostReceipt receipt &&
                 receipt.ReceiptLines.Any(line => line.BnkTransaction?.Amount != 0);

    /// <summary>
    /// ReceiptTotal counts payments and write-offs, while ReceiptRemaining subtracts only payments
    /// from the cash. For example, Amount 1000 with 600 applied and 50 written off gives a total of
    /// 650 and a remaining of 400.
    /// </summary>
    public decimal ReceiptTotal =>
        OpenInvoicesForCustomer.Sum(s => s.AppliedAmount.GetValueOrDefault() + s.WrittenOffAmount.GetValueOrDefault());

    public decimal ReceiptRemaining =>
        (CurrentItem?.Amount).GetValueOrDefault() -
        OpenInvoicesForCustomer.Sum(s => s.AppliedAmount.GetValueOrDefault());

    /// <summary>
    /// Sum of all BNK (cash) rows in the journal, across every receipt.
    /// </summary>
    public decimal JournalTotal
    {
        get
        {
            var journal  = PostingJournal;
            return journal is not null ? journal.PostJournalTable.Rows.Where(wh =>
                    string.Equals(wh.SOEType, "BNK", StringComparison.OrdinalIgnoreCase))
                .Sum(s => s.Amount.GetValueOrDefault()) : decimal.Zero;
        }
    }

    /// <summary>
    /// The next Flag5 value used to pair a new BNK row with its AR row. Load seeds it and unload
    /// resets it to 1.
    /// </summary>
    private int _lineItemControl;
    /// <summary>
    /// Set by invoice edits and voids. Pending-change checks report it, and cancel, reload and
    /// unload clear it.
    /// </summary>
    private bool _hasChanges;
    private readonly ILogger<PaymentPostViewModel>? _logger;
    private bool _showPrintDialog = true;
    private readonly DocumentDataForIpc _documentDataForIpc = new();
    private readonly MaintToolbarButton _voidButton;

    #endregion

    /// <summary>
    /// Sets the logger and GL account data after the parameterless constructor has built the
    /// settings and the Void button.
    /// </summary>
    public PaymentPostViewModel(ILogger<PaymentPostViewModel> logger, GlAcctData pglAcctData) : this()
    {
        _logger = logger;
        _glAcctData = pglAcctData;
    }

    #region CogUiBase Overrides

    public PaymentPostViewModel()
    {
        // Account pickers exclude retired accounts and are limited by the given ValidAccountTypes
        // value.
        var settings = new FilterSettings
        {
            ExcludeRetired = true, ValidAccountTypes = "RELAXF"
        };
        FilteredSettings = settings;
        ShowDocManagementButton = StaticData.SysGaltezaDocumentsEnabled;
        // The Void button runs VoidPaymentCommand, and UpdateToolbarButtonStates enables it from
        // CanVoidItem.
        _voidButton = new MaintToolbarButton
        {
            Icon = Application.Current.Resources["VoidIcon"] as ImageSource,
            Command = VoidPaymentCommand,
            LabelText = "Void"
        };
        CustomPostToolbarButtons = [_voidButton];
    }

    #region Relay Commands

    /// <summary>
    /// Pays the selected invoice's lines in order until the receipt's unapplied cash is used up.
    /// Each line's earlier payment is added back before the line is paid again. For example, with
    /// Amount 1000 and 700 applied elsewhere, 300 remains: a line due 200 gets 200, and the next
    /// line due 250 gets the last 100.
    /// </summary>
    [RelayCommand]
    public void PayAllInvoiceLinesForSelectedInvoice(PaymentPostInvoice? selectedInvoice)
    {
        if (selectedInvoice is null)
            return;

        if (selectedInvoice.InvoiceLines is null)
            return;

        // The cash already applied is summed across all of the customer's invoice lines.
        var totalApplied = OpenInvoicesForCustomer.SelectMany(sm => (sm.InvoiceLines ?? [])).Sum(s => s.AmountApplied);
        decimal? remaining = CurrentItem?.Amount.GetValueOrDefault(decimal.Zero) - totalApplied;
        if (remaining <= decimal.Zero)
            return;

        foreach (var invoiceLine in selectedInvoice.InvoiceLines)
        {
            if (remaining is decimal.Zero)
                return;

            remaining += invoiceLine.AmountApplied;
            invoiceLine.EnteredAmount = invoiceLine.BalanceDue + invoiceLine.AmountApplied;
            if (invoiceLine.EnteredAmount > remaining)
                invoiceLine.EnteredAmount = remaining;

            PayInvoiceLine(invoiceLine);
            remaining -= invoiceLine.AmountApplied;
        }
    }

    [RelayCommand]
    public void PayAllInvoicesForCustomer()
    {
        // Needs a receipt with a customer.
        if (CurrentItem is not PaymentPostReceipt { Customer: not null } receipt)
        {
            WpfMessageBox.Show(WpfWindow, "No customer selected. Select a customer and try again.",
                "No Customer Selected",
                MessageBoxButton.OK, MessageBoxImage.Error);
            HideBusy();
            return;
        }

        var totalApplied = OpenInvoicesForCustomer.SelectMany(sm => (sm.InvoiceLines ?? [])).Sum(s => s.AmountApplied);
        decimal? remaining = CurrentItem?.Amount.GetValueOrDefault(decimal.Zero) - totalApplied;
        if (remaining <= decimal.Zero)
            return;

        // The oldest InvoiceDate is paid first, with the same cap on remaining cash as for a
        // single invoice.
        foreach (var invoice in OpenInvoicesForCustomer.OrderBy(ob => ob.InvoiceDate))
        {
            if (invoice.InvoiceLines is not null)
            {
                if (remaining is decimal.Zero)
                    return;

                foreach (var invoiceLine in invoice.InvoiceLines)
                {
                    if (remaining is decimal.Zero)
                        break;

                    remaining += invoiceLine.AmountApplied;
                    invoiceLine.EnteredAmount = invoiceLine.BalanceDue + invoiceLine.AmountApplied;
                    if (invoiceLine.EnteredAmount > remaining)
                        invoiceLine.EnteredAmount = remaining;

                    PayInvoiceLine(invoiceLine);
                    remaining -= invoiceLine.AmountApplied;
                }
            }
        }
    }

    /// <summary>
    /// Puts back the line's previous payment, caps the entered amount at what is then due, and
    /// takes it off again; prepayment lines leave BalanceDue unchanged. For example, BalanceDue 150
    /// with 50 applied and 300 entered becomes 200 due, the entry is capped at 200, and 0 remains
    /// due.
    /// </summary>
    [RelayCommand]
    public void PayInvoiceLine(PaymentPostInvoiceLine invoiceLine)
    {
        if (invoiceLine?.EnteredAmount is null)
            return;
        if (!invoiceLine.IsPrepayment)
            invoiceLine.BalanceDue += invoiceLine.AmountApplied;
        if (invoiceLine.EnteredAmount > invoiceLine.BalanceDue)
            invoiceLine.EnteredAmount = invoiceLine.BalanceDue;
        if (!invoiceLine.IsPrepayment)
            invoiceLine.BalanceDue -= invoiceLine.EnteredAmount.Value;
        invoiceLine.ApplyPaymentToLine();
        // Writes or updates this receipt's BNK and AR rows using the amount ApplyPaymentToLine
        // left in AmountApplied.
        PostToReceiptLine(invoiceLine, invoiceLine.AmountApplied, false);

        foreach (var invoice in OpenInvoicesForCustomer)
        {
            invoice.CalculateTotals();
        }

        if (CurrentItem is PaymentPostReceipt cur)
        {
            foreach (var line in cur.ReceiptLines)
            {
                // Every line of the current receipt, not just the paid one, is marked unsaved.
                line.SelectedInvoiceLine?.SetInvoiceLineAsUnsaved();
            }
        }

        _hasChanges = true;
        OnPropertyChanged(nameof(ReceiptTotal));
        OnPropertyChanged(nameof(ReceiptRemaining));
        OnPropertyChanged(nameof(JournalTotal));
    }

    /// <summary>
    /// Works like PayInvoiceLine but uses WriteOffAmount, and always adjusts BalanceDue, even for a
    /// prepayment line.
    /// </summary>
    [RelayCommand]
    public void WriteOffRemainingBalance(PaymentPostInvoiceLine invoiceLine)
    {
        if (invoiceLine?.EnteredAmount is null)
            return;

        invoiceLine.BalanceDue += invoiceLine.WriteOffAmount;
        if (invoiceLine.EnteredAmount > invoiceLine.BalanceDue)
            invoiceLine.EnteredAmount = invoiceLine.BalanceDue;
        invoiceLine.BalanceDue -= invoiceLine.EnteredAmount.Value;
        invoiceLine.ApplyWriteOffToLine();
        PostToReceiptLine(invoiceLine, invoiceLine.WriteOffAmount, true);

        foreach (var invoice in OpenInvoicesForCustomer)
        {
            invoice.CalculateTotals();
        }

        if (CurrentItem is PaymentPostReceipt cur)
        {
            foreach (var line in cur.ReceiptLines)
            {
                line.SelectedInvoiceLine?.SetInvoiceLineAsUnsaved();
            }
        }

        _hasChanges = true;
        OnPropertyChanged(nameof(ReceiptTotal));
        OnPropertyChanged(nameof(ReceiptRemaining));
        OnPropertyChanged(nameof(JournalTotal));
    }

    /// <summary>
    /// Voiding keeps the rows but zeroes their amounts and stamps who changed them. Each paid
    /// invoice line returns to OrigInvoiced minus PrevPaid and its applied and written-off amounts
    /// are cleared.
    /// </summary>
    [RelayCommand]
    public async Task VoidPaymentAsync()
    {
        try
        {
            if (CanVoidItem &&
                await ShowDeleteConfirmationAsync(WpfWindow,
                    "Are you sure you want to void this receipt and all of its line items?",
                    menuId: MenuId.Receipts))
            {
                if (CurrentItem is PaymentPostReceipt receipt)
                {
                    foreach (var line in receipt.ReceiptLines)
                    {
                        if (line.SelectedInvoiceLine is not null && line.SelectedInvoiceLine.IsPrepayment is false)
                            line.SelectedInvoiceLine.BalanceDue =
                                line.SelectedInvoiceLine.OrigInvoiced - line.SelectedInvoiceLine.PrevPaid;

                        if (line.SelectedInvoiceLine is not null)
                            line.SelectedInvoiceLine.WriteOffAmount = decimal.Zero;
                        if (line.SelectedInvoiceLine is not null)
                            line.SelectedInvoiceLine.AmountApplied = decimal.Zero;
                        if (line.SelectedInvoice is not null)
                            line.SelectedInvoice.CalculateTotals();

                        line.ArTransaction?.Amount = decimal.Zero;
                        line.BnkTransaction?.Amount = decimal.Zero;
                        line.ArTransaction?.ChangedBy = StaticData.GaltezaUserName;
                        line.ArTransaction?.ChangedDate = DateTime.Today.Date;
                        line.BnkTransaction?.ChangedBy = StaticData.GaltezaUserName;
                        line.BnkTransaction?.ChangedDate = DateTime.Today.Date;
                    }

                    receipt.Amount = decimal.Zero;
                    receipt.IsVoided = true;
                    _hasChanges = true;
                }

                OnPropertyChanged(nameof(ReceiptTotal));
                OnPropertyChanged(nameof(ReceiptRemaining));
                OnPropertyChanged(nameof(JournalTotal));

                WpfMessageBox.Show(WpfWindow, "The payment has been voided successfully.",
                    "Payment Voided",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "There was an issue when attempting to void the payment.",
                "Void Payment Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
        }
    }

    /// <summary>
    /// Opens bill code maintenance as a modal dialog, then reloads the bill codes and resolves
    /// their debit and credit accounts.
    /// </summary>
    [RelayCommand]
    private async Task OpenBillCodeMaint()
    {
        if (!CanOpenBillCodes)
        {
            WpfMessageBox.Show(WpfWindow,
                $"You do not have permission to open Bill Codes.{Environment.NewLine}Please contact your administrator.",
                "Permission Denied",
                MessageBoxButton.OK, MessageBoxImage.Error);

            return;
        }

        ShowBusy("Viewing Bill Codes");
        GaltezaWindowService.CogShowDialog<BillCodesWindow>(WpfWindow, null, null);

        await BillCodesTable.RefreshTable();
        foreach (var code in BillCodesTable.Rows)
        {
            code.DebitAccount = _glAcctData?.GetGlAcctsFromId(code.DebitAccountId);
            code.CreditAccount = _glAcctData?.GetGlAcctsFromId(code.CreditAccountId);
        }

        HideBusy(false);
    }

    [RelayCommand]
    public void KeyboardShortcut(string command)
    {
        // Matching ignores case, so "alt+s" also saves. Unknown shortcuts do nothing.
        switch (command.ToUpper())
        {
            case "ALT+I":
                CommitCommand.Execute(null);
                break;
            case "ALT+S":
                SaveChangesCommand.Execute(null);
                break;
            case "ALT+N":
                AddCommand.Execute(null);
                break;
            case "ALT+C":
                CancelAddCommand.Execute(null);
                break;
            case "ALT+D":
                DeleteCommand.Execute(null);
                break;
            case "ALT+U":
                UnloadJournalCommand.Execute(null);
                break;
            case "ALT+P":
                PrintReportCommand.Execute(null);
                break;
            case "ALT+T":
                DeleteAllCommand.Execute(null);
                break;
            case "ALT+O":
                DocManagementCommand.Execute(null);
                break;
            case "ALT+HOME":
                FirstCommand.Execute(null);
                break;
            case "ALT+LEFT":
                PreviousCommand.Execute(null);
                break;
            case "ALT+RIGHT":
                NextCommand.Execute(null);
                break;
            case "ALT+END":
                LastCommand.Execute(null);
                break;
        }
    }

    #endregion

    /// <summary>
    /// Fill the transactions table as a pseudo-table would.
    /// </summary>
    /// <param name="receiptLine">PaymentPostReceiptLine item</param>
    /// <param name="overrideCashAcct">Column-specific override cash account</param>
    /// <param name="isWriteOff">Whether to fill the table as a write-off or payment</param>
    public void FillInReceiptLine(PaymentPostReceiptLine receiptLine, decimal payAmount,
        PaymentPostInvoice invoiceToPay, PaymentPostInvoiceLine invoiceLineToPay,
        GLAccts? overrideCashAcct = null, bool isWriteOff = false)
    {
        // Without a journal or a current receipt, nothing is written and the line is left
        // unchanged.
        if (PostingJournal is null)
            return;

        if (CurrentItem is null)
            return;

        // The cash account comes from the override if one is given, then from the fund map by the
        // AR row's first segment, then by the invoice line's own first segment. If none is found,
        // a message is shown and no rows are written.
        var cashAcct = overrideCashAcct;
        if (cashAcct is null)
        {
            if (invoiceLineToPay.ArTransaction is not null)
                _bankAccountForFund.TryGetValue(invoiceLineToPay.ArTransaction.Acct1, out cashAcct);

            if (cashAcct is null)
                //fallback option if the AR transaction is not found
                _bankAccountForFund.TryGetValue(invoiceLineToPay.Acct1, out cashAcct);
        }

        if (cashAcct is null)
        {
            WpfMessageBox.Show(WpfWindow,
                $"No bank account found for the invoice line you are attempting to pay.{Environment.NewLine}Ensure you have an undeposited funds account set in the Funds menu item or selected an override cash account.",
                "No Bank Account Found", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        //BnkTransaction
        var bnkTrans = receiptLine.BnkTransaction ?? PostingJournal.PostJournalTable.NewRow();
        // The line's existing BNK row is reused when it has one, so paying the same line again
        // updates it rather than adding a row.
        bnkTrans.Acct1 = cashAcct.Acct1;
        bnkTrans.Acct2 = cashAcct.Acct2;
        bnkTrans.Acct3 = cashAcct.Acct3;
        bnkTrans.Acct4 = cashAcct.Acct4;
        bnkTrans.Acct5 = cashAcct.Acct5;
        bnkTrans.Acct6 = cashAcct.Acct6;
        bnkTrans.Acct7 = cashAcct.Acct7;
        bnkTrans.Acct8 = cashAcct.Acct8;
        bnkTrans.AcctId = cashAcct.AutoIncrementID;
        bnkTrans.SOE = "ARP";
        bnkTrans.SOEType = "BNK";
        bnkTrans.JrnlNbr = PostingJournal.JournalNbr;
        // JrnlLine follows the table's highest JrnlLine and is recomputed on every fill, even for
        // existing rows.
        bnkTrans.JrnlLine = PostingJournal.PostJournalTable.Rows.Max(m => m.JrnlLine) + 1;
        bnkTrans.SOEControlNbr = invoiceLineToPay.SOEControlNbr;
        bnkTrans.Amount = payAmount;
        bnkTrans.InvoiceNbr = invoiceLineToPay.InvoiceNbr;
        bnkTrans.InvoiceDate = invoiceToPay.InvoiceDate;
        bnkTrans.EffDate = CurrentItem.EffDate;
        bnkTrans.InvCode2 = invoiceToPay.RequisitionNbr;
        bnkTrans.CustomerCode = CurrentItem.CustomerCode;
        bnkTrans.TicketNbr = CurrentItem.TicketNbr;
        bnkTrans.CheckNbr = CurrentItem.CheckNbr;
        bnkTrans.VoucherNbr = CurrentItem.VoucherNbr;
        bnkTrans.JobTypeCode = invoiceLineToPay.BillCode;
        bnkTrans.ReferenceId = invoiceLineToPay.ArTransaction?.TransactionId;
        bnkTrans.Flag5 = bnkTrans.Flag5 ?? _lineItemControl;

        if (bnkTrans.IsNewRecord())
        {
            bnkTrans.PostDate = DateTime.Today.Date;
            bnkTrans.PostBy = StaticData.GaltezaUserName;
        }
        else
        {
            bnkTrans.ChangedDate = DateTime.Today.Date;
            bnkTrans.ChangedBy = StaticData.GaltezaUserName;
        }

        if (isWriteOff)
            bnkTrans.Description = "WriteOff";

        //ARTransaction
        var arTrans = receiptLine.ArTransaction ?? PostingJournal.PostJournalTable.NewRow();
        arTrans.Acct1 = invoiceLineToPay.Acct1;
        arTrans.Acct2 = invoiceLineToPay.Acct2;
        arTrans.Acct3 = invoiceLineToPay.Acct3;
        arTrans.Acct4 = invoiceLineToPay.Acct4;
        arTrans.Acct5 = invoiceLineToPay.Acct5;
        arTrans.Acct6 = invoiceLineToPay.Acct6;
        arTrans.Acct7 = invoiceLineToPay.Acct7;
        arTrans.Acct8 = invoiceLineToPay.Acct8;
        arTrans.AcctId = invoiceLineToPay.AcctId;
        arTrans.SOE = "ARP";
        arTrans.SOEType = "AR";
        arTrans.JrnlNbr = PostingJournal.JournalNbr;
        arTrans.JrnlLine = PostingJournal.PostJournalTable.Rows.Max(m => m.JrnlLine) + 1;
        arTrans.SOEControlNbr = invoiceLineToPay.SOEControlNbr;
        // The AR row carries the negated amount, so a 100 payment posts BNK +100 and AR -100 and
        // the pair balances.
        arTrans.Amount = payAmount * -1;
        arTrans.InvoiceNbr = invoiceLineToPay.InvoiceNbr;
        arTrans.InvoiceDate = invoiceToPay.InvoiceDate;
        arTrans.EffDate = CurrentItem.EffDate;
        arTrans.InvCode2 = invoiceToPay.RequisitionNbr;
        arTrans.CustomerCode = CurrentItem.CustomerCode;
        arTrans.TicketNbr = CurrentItem.TicketNbr;
        arTrans.CheckNbr = CurrentItem.CheckNbr;
        arTrans.VoucherNbr = CurrentItem.VoucherNbr;
        arTrans.JobTypeCode = invoiceLineToPay.BillCode;
        arTrans.ReferenceId = invoiceLineToPay.ArTransaction?.TransactionId;
        arTrans.Flag5 = arTrans.Flag5 ?? _lineItemControl;
        // Only a row that took the current counter value advances it, so the BNK and AR rows share
        // it. For example, with the counter at 8 a new line gets Flag5 8 on both rows and the
        // counter moves to 9; refilling a line whose rows already carry Flag5 3 leaves the counter
        // at 9.
        if (arTrans.Flag5 == _lineItemControl)
            _lineItemControl++;

        if (arTrans.IsNewRecord())
        {
            arTrans.PostDate = DateTime.Today.Date;
            arTrans.PostBy = StaticData.GaltezaUserName;
        }
        else
        {
            arTrans.ChangedDate = DateTime.Today.Date;
            arTrans.ChangedBy = StaticData.GaltezaUserName;
        }

        if (isWriteOff)
            bnkTrans.Description = "WriteOff";

        //assign to line after assigning to tables
        receiptLine.InvoiceNbr = bnkTrans.SOEControlNbr;
        // The line's invoice number is the paid invoice's control number, which the load later
        // uses to detect prepayments (-1).
        receiptLine.BillCode = bnkTrans.JobTypeCode;
        receiptLine.Description = invoiceLineToPay.Description;
        receiptLine.Amount = bnkTrans.Amount;
        receiptLine.SelectedInvoice = invoiceToPay;
        receiptLine.SelectedInvoiceLine = invoiceLineToPay;
        receiptLine.BnkTransaction = bnkTrans;
        receiptLine.ArTransaction = arTrans;
        receiptLine.IsWriteOff = isWriteOff;
    }

    /// <summary>
    /// Posts a payment or write-off applied to an invoice line through the current receipt's line for it (made the
    /// first time), so its BNK and AR rows are in the journal.
    /// </summary>
    private void PostToReceiptLine(PaymentPostInvoiceLine invoiceLine, decimal? amount, bool isWriteOff)
    {
        // Only invoice lines that belong to one of the customer's shown invoices can be posted.
        if (CurrentItem is not PaymentPostReceipt receipt ||
            OpenInvoicesForCustomer.FirstOrDefault(fd => fd.InvoiceLines?.Contains(invoiceLine) == true) is not { } invoice)
            return;

        // Each invoice line has at most one payment line and one write-off line per receipt.
        // Paying again refills the same line.
        var receiptLine = receipt.ReceiptLines.FirstOrDefault(fd => fd.IsWriteOff == isWriteOff && fd.SelectedInvoiceLine == invoiceLine);
        // A Pay or Write off of nothing on a line this receipt has not posted to makes no rows.
        if (receiptLine is null && amount.GetValueOrDefault() == decimal.Zero)
            return;
        receiptLine ??= new PaymentPostReceiptLine { IsNew = true };
        FillInReceiptLine(receiptLine, amount.GetValueOrDefault(), invoice, invoiceLine, receipt.SelectedCashOverrideAcct, isWriteOff);
        // A line without a BNK row could not be filled (no cash account). A line already in the
        // receipt has just been updated in place.
        if (receiptLine.BnkTransaction is null || receipt.ReceiptLines.Contains(receiptLine))
            return;

        // As a loaded receipt does, a new one takes its cash account from its first line's BNK row.
        receipt.AcctId ??= receiptLine.BnkTransaction.AcctId;
        receipt.ReceiptLines.Add(receiptLine);
        (isWriteOff ? invoiceLine.WriteOffReceiptLines ??= [] : invoiceLine.PaymentReceiptLines ??= []).Add(receiptLine);
    }

    /// <summary>
    /// Creates a one-line "Prepayment" invoice, control number -1, on the given prepayment account
    /// and posts the receipt line against it. The invoice line has no AR row, so the cash account
    /// comes from the receipt's override or from the fund map by the prepayment account's first
    /// segment.
    /// </summary>
    public void EnterPrepayment(PaymentPostReceiptLine? receiptLine, GLAccts? prepayAccount)
    {
        if (receiptLine is null || prepayAccount is null || receiptLine.Amount is null)
            return;

        var invoice = new PaymentPostInvoice
        {
            InvoiceDate = EffDate,
            RequisitionNbr = string.Empty,
            InvoiceNbr = "Prepayment",
            IsPrepayment = true,
            CustomerCode = CurrentItem?.CustomerCode,
            InvoiceLines = []
        };

        var invoiceLine = new PaymentPostInvoiceLine
        {
            SOEControlNbr = -1,
            InvoiceNbr = "N/A",
            BillCode = receiptLine.BillCode,
            Acct1 = prepayAccount.Acct1,
            Acct2 = prepayAccount.Acct2,
            Acct3 = prepayAccount.Acct3,
            Acct4 = prepayAccount.Acct4,
            Acct5 = prepayAccount.Acct5,
            Acct6 = prepayAccount.Acct6,
            Acct7 = prepayAccount.Acct7,
            Acct8 = prepayAccount.Acct8,
            AcctId = prepayAccount.AutoIncrementID,
            AmountApplied = receiptLine.Amount,
            IsPrepayment = true
        };

        FillInReceiptLine(receiptLine, receiptLine.Amount.Value, invoice, invoiceLine,
            (CurrentItem as PaymentPostReceipt)?.SelectedCashOverrideAcct);
        invoice.InvoiceLines.Add(invoiceLine);
        this.OpenInvoices.Add(invoice);
        OpenInvoicesForCustomer.Add(invoice);
        OnPropertyChanged(nameof(ReceiptTotal));
        OnPropertyChanged(nameof(ReceiptRemaining));
        OnPropertyChanged(nameof(JournalTotal));
    }

    /// <summary>
    /// The window's Prepay Remaining button: the receipt's cash not applied to invoices (Remaining) goes to the picked
    /// prepayment account through EnterPrepayment, as a line of the receipt. The line is not marked new, so picking
    /// its made-up invoice line keeps the amount.
    /// </summary>
    [RelayCommand]
    private void EnterPrepaymentForRemaining()
    {
        if (CurrentItem is not PaymentPostReceipt receipt || ReceiptRemaining <= decimal.Zero)
            return;

        // For example, 400 not applied to invoices becomes a 400 prepayment line.
        var line = new PaymentPostReceiptLine { Amount = ReceiptRemaining };
        EnterPrepayment(line, PrepaymentAccount);
        // No BNK row means EnterPrepayment or FillInReceiptLine returned before posting, so the
        // line is not added.
        if (line.BnkTransaction is null)
            return;

        receipt.AcctId ??= line.BnkTransaction.AcctId;
        receipt.ReceiptLines.Add(line);
        line.SelectedInvoice?.CalculateTotals();
        _hasChanges = true;
        OnPropertyChanged(nameof(ReceiptRemaining));
    }

    /// <summary>
    /// Sets the receipt's customer only when its id differs, then rebuilds OpenInvoicesForCustomer
    /// from OpenInvoices for that customer. A null customer leaves the list empty.
    /// </summary>
    public void OnCustomerChanged(Galteza.Data.Tables.Customers? customer)
    {
        if (CurrentItem is PaymentPostReceipt receipt &&
            receipt.Customer?.CustomerID != customer?.CustomerID)
        {
            receipt.Customer =
                customer; //only assign if changed or the customer must be assigned when adding a new receipt, otherwise it won't update on the screen
            // The receipt's rows carry the picked customer's code.
            receipt.CustomerCode = customer?.CustomerCode;
        }

        OpenInvoicesForCustomer.Clear();

        if (customer is null)
            return;

        foreach (var invoice in this.OpenInvoices.Where(wh =>
                     string.Equals(wh.CustomerCode, customer.CustomerCode, StringComparison.OrdinalIgnoreCase)))
        {
            if (invoice.InvoiceLines is not null)
            {
                foreach (var invoiceLine in invoice.InvoiceLines)
                {
                    // While adding, each line's entry defaults to its full balance; otherwise it
                    // defaults to zero.
                    if (IsAdding)
                        invoiceLine.EnteredAmount = invoiceLine.BalanceDue;
                    else
                    {
                        invoiceLine.EnteredAmount = decimal.Zero;
                    }
                }
            }

            //prevent self-add of prepayment invoice when adding a new Receipt
            if (invoice.IsPrepayment &&
                !string.Equals(invoice.PrepayReceiptNbr, CurrentItem?.VoucherNbr, StringComparison.OrdinalIgnoreCase))
                continue;

            var hasLine = CurrentItem is PaymentPostReceipt currentReceipt &&
                          currentReceipt.ReceiptLines.Any(an =>
                              an.InvoiceNbr == invoice.SOEControlNbr); //prevent adding duplicate lines when reloading

            // Invoices with nothing due still show when the receipt has a line on them.
            if (invoice.BalanceDue != decimal.Zero || hasLine)
                OpenInvoicesForCustomer.Add(invoice);
        }

        // A new receipt's amount starts as the sum of the shown invoices' balances.
        if (IsAdding && CurrentItem is not null)
            CurrentItem.Amount = OpenInvoicesForCustomer.Sum(s => s.BalanceDue);

        // The sorted list replaces the collection through its property, so views bound to the old
        // instance see the change.
        OpenInvoicesForCustomer = OpenInvoicesForCustomer.OrderBy(ob => ob.SOEControlNbr).ToObservableCollection();

        UpdateCreditBalance(customer);
    }

    public void OnAmountChanged()
    {
        OnPropertyChanged(nameof(ReceiptTotal));
        OnPropertyChanged(nameof(ReceiptRemaining));
        OnPropertyChanged(nameof(JournalTotal));
    }

    /// <summary>
    /// Negative dues are credits, so their sum is flipped to positive and the applied amounts of
    /// the customer's prepayment lines are added. For example, rows of -120 and -30 with a 40
    /// prepayment give 190.
    /// </summary>
    private void UpdateCreditBalance(Galteza.Data.Tables.Customers? customer)
    {
        const int creditSign = -1;
        CreditBalanceForCustomer = CreditBalancesTable.Rows
            .Where(wh => string.Equals(customer?.CustomerCode, wh.CustomerCode, StringComparison.OrdinalIgnoreCase))
            .Sum(s => s.DueAmount) * creditSign;
        CreditBalanceForCustomer += OpenInvoicesForCustomer.SelectMany(sm => (sm.InvoiceLines ?? []))
            .Where(wh => wh.IsPrepayment).Sum(s => s.AmountApplied);

        OnPropertyChanged(nameof(CreditBalanceForCustomer));
        OnPropertyChanged(nameof(HasCreditBalance));
    }

    private void UpdateToolbarButtonStates()
    {
        // Called after current-item changes and reloads, because CanVoidItem depends on the
        // current receipt.
        _voidButton.Enabled = CanVoidItem;
    }

    #endregion
}
