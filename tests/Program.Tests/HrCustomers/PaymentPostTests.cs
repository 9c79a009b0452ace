using Galteza.Data.Common;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.DocumentManager;
using Program.Tests.GeneralLedger;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Common;
using WelraBex.Modules.Customers;
using Xunit;

namespace Program.Tests.HrCustomers;

/// <summary>
/// Payment posting (menu 22, PaymentPostViewModel over CogPostBaseViewModel): how a receipt's cash is spread over the
/// customer's invoices, and a journal loaded against the portal stand-in, whose open invoices come from the committed
/// invoice journal and take a new receipt's payment.
/// </summary>
// Joins the static settings' collection: its journal load reads whether journals may skip numbers (AppSettings), which the settings tests change.
[Collection("AppSettings")]
public class PaymentPostTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public PaymentPostTests(CogPortalFixture portal) => _portal = portal;

    private static PaymentPostInvoice Invoice(int nbr, DateTime date, params decimal[] lineBalances)
    {
        var invoice = new PaymentPostInvoice { SOEControlNbr = nbr, InvoiceDate = date, InvoiceLines = [] };
        var id = nbr * 10;
        foreach (var balance in lineBalances)
            invoice.InvoiceLines.Add(new PaymentPostInvoiceLine
            {
                SOEControlNbr = nbr, TransactionId = id++, OrigInvoiced = balance, PrevPaid = 0m,
                BalanceDue = balance, AmountApplied = 0m, WriteOffAmount = 0m,
            });
        invoice.CalculateTotals();
        return invoice;
    }

    [Fact]
    public void PayAll_PaysOldestInvoiceFirst_ThenWriteOffClearsTheRest()
    {
        // The view model's constructor reaches the WPF application (not available here); the
        // rules under test use only the invoices and the current receipt.
        var vm = (PaymentPostViewModel)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(PaymentPostViewModel));
        vm.OpenInvoices = [];
        var older = Invoice(1, new DateTime(2025, 1, 5), 60m, 40m);
        var newer = Invoice(2, new DateTime(2025, 2, 5), 50m);
        vm.OpenInvoicesForCustomer = [newer, older];
        // Assigning CurrentItem runs the window's pending-changes hooks, so the receipt is placed
        // in its field directly.
        typeof(WelraBex.Common.CogPostBaseViewModel)
            .GetField("_currentItem", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
            .SetValue(vm, new PaymentPostReceipt { Customer = new Galteza.Data.Tables.Customers(), Amount = 130m });

        vm.PayAllInvoicesForCustomer();

        Assert.Equal(100m, older.AppliedAmount);
        Assert.Equal(0m, older.BalanceDue);
        Assert.Equal(30m, newer.AppliedAmount);
        Assert.Equal(20m, newer.BalanceDue);

        var rest = newer.InvoiceLines![0];
        rest.EnteredAmount = rest.BalanceDue;
        vm.WriteOffRemainingBalance(rest);

        Assert.Equal(20m, newer.WrittenOffAmount);
        Assert.Equal(0m, newer.BalanceDue);
    }

    /// <summary>
    /// The tables payment posting reads on the portal stand-in: the chart (fund 101: receivables 115, revenue 626,
    /// cash 001, prepayments 220), the receivable customers ACME and BOLT, and ACME's invoice 501 committed in ARI
    /// journal 8.
    /// </summary>
    internal static async Task SeedAsync(PortalSqlCalls conn)
    {
        foreach (var sql in new[]
        {
            $"CREATE TABLE GLAccts (AutoIncrementID INTEGER PRIMARY KEY AUTOINCREMENT, {InvoicePostTests.Segments()}, AcctName NVARCHAR(40), AcctType NVARCHAR(1), AcctContent NVARCHAR(3))",
            $"CREATE TABLE Post (PostTransactionId INTEGER PRIMARY KEY AUTOINCREMENT, TransactionId INT, {InvoicePostTests.Trans()})",
            $"CREATE TABLE GLTrans (TransactionId INTEGER PRIMARY KEY AUTOINCREMENT, {InvoicePostTests.Trans()})",
            "CREATE TABLE JrnlDscr (JrnlDscrId INTEGER PRIMARY KEY AUTOINCREMENT, JrnlNbr INT, SOE NVARCHAR(5), JrnlDescription NVARCHAR(50), PayrollID INT)",
            "CREATE TABLE GLSOE (GLSOEId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), LastJrnlNbrUsed INT, SOEControlNbr INT)",
            "CREATE TABLE Customers (CustomerID INTEGER PRIMARY KEY AUTOINCREMENT, CustomerCode NVARCHAR(10), CustomerName NVARCHAR(40), CustomerStatus NVARCHAR(1), CustomerType NVARCHAR(20))",
            "INSERT INTO GLAccts (Acct1, Acct2, AcctType) VALUES ('101', NULL, NULL), ('101', '115', 'A'), ('101', '626', 'R'), ('101', '001', 'A'), ('101', '220', 'L')",
            "INSERT INTO Customers (CustomerCode, CustomerName, CustomerStatus, CustomerType) VALUES ('ACME', 'Acme Supply', 'A', 'Accts Receivable'), ('BOLT', 'Bolt Hardware', 'A', 'Accts Receivable')",
            // Invoice 501 to ACME, committed in ARI journal 8: its header and two lines (AR with its REV pair).
            "INSERT INTO GLTrans (SOE, SOEType, SOEControlNbr, JrnlNbr, JrnlLine, Acct1, Acct2, AcctId, Amount, EffDate, InvoiceDate, CustomerCode, InvoiceNbr, JobTypeCode, Description, Flag5) VALUES " +
            "('ARI', 'INV', 501, 8, 1, '101', '115', 2, 0, '2026-02-10 00:00:00', '2026-02-10 00:00:00', 'ACME', '501', NULL, NULL, NULL), " +
            "('ARI', 'AR', 501, 8, 2, '101', '115', 2, 120, '2026-02-10 00:00:00', '2026-02-10 00:00:00', 'ACME', '501', 'MOW', 'Mowing', 1), " +
            "('ARI', 'REV', 501, 8, 3, '101', '626', 3, -120, '2026-02-10 00:00:00', '2026-02-10 00:00:00', 'ACME', '501', 'MOW', 'Mowing', 1), " +
            "('ARI', 'AR', 501, 8, 4, '101', '115', 2, 25, '2026-02-10 00:00:00', '2026-02-10 00:00:00', 'ACME', '501', 'TRASH', 'Trash pickup', 2), " +
            "('ARI', 'REV', 501, 8, 5, '101', '626', 3, -25, '2026-02-10 00:00:00', '2026-02-10 00:00:00', 'ACME', '501', 'TRASH', 'Trash pickup', 2)",
        })
        {
            await conn.ExecuteNonQueryAsync(sql);
        }
    }

    /// <summary>
    /// The view model as the window makes it, with what the window's OnLoadedAsync (which needs the window) sets up:
    /// the journal and its tables, the journal list's table and the receivable customers.
    /// </summary>
    internal static async Task<(PaymentPostViewModel Vm, GlAcctData Chart)> ViewModelAsync(PortalSqlCalls conn)
    {
        StaticData.SysFiscalYearStartDate = new DateTime(2026, 1, 1);
        var chart = await AccountChangeTests.LoadChartAsync(conn);
        var vm = new PaymentPostViewModel(NullLogger<PaymentPostViewModel>.Instance, chart) { WahooConnection = conn };
        vm.PostingJournal = (PostJournal)Activator.CreateInstance(typeof(PostJournal), StaticData.GaltezaUserId, conn, null, MenuId.Receipts)!;
        vm.WahooTableConfiguration(vm.CustomersTable);
        vm.WahooTableConfiguration(vm.InvoiceLineAmountsTable);
        vm.WahooTableConfiguration(vm.InvoiceLineTransTable);
        vm.WahooTableConfiguration(vm.JournalNumberTable);
        await vm.CustomersTable.PrepareWahooQueryAndReadResults("SELECT CustomerID, CustomerCode, CustomerName, CustomerStatus FROM Customers WHERE CustomerType='Accts Receivable'");
        return (vm, chart);
    }

    [Fact]
    public async Task Loading_a_payment_journal_lists_the_open_invoices_and_a_new_receipt_pays_one()
    {
        using var conn = _portal.Connect();
        await SeedAsync(conn);
        var (vm, chart) = await ViewModelAsync(conn);

        vm.SelectedJournalNumber = "Next Journal";
        vm.EffDate = new DateTime(2026, 3, 2);
        Assert.True(await vm.OnLoadJournalAsync(false, false, "ARP"));
        Assert.True(vm.IsJournalLoaded);
        var invoice = Assert.Single(vm.OpenInvoices);
        Assert.Equal(("ACME", (int?)501, 145m), (invoice.CustomerCode, invoice.SOEControlNbr, invoice.BalanceDue ?? 0m));

        // New receipt, then the customer picked in the window's customer box.
        await vm.OnAddAsync();
        Assert.True(vm.IsAdding);
        var receipt = Assert.IsType<PaymentPostReceipt>(vm.CurrentItem);
        vm.OnCustomerChanged(vm.CustomersTable.Rows.Single(c => c.CustomerCode == "ACME"));
        Assert.Same(invoice, Assert.Single(vm.OpenInvoicesForCustomer));
        Assert.Equal(145m, receipt.Amount);

        // The receipt pays 100 of the mowing line.
        receipt.Amount = 100m;
        receipt.SelectedCashOverrideAcct = chart.GetGlAcctsFromId(4)!;
        var mowing = invoice.InvoiceLines!.Single(l => l.BillCode == "MOW");
        mowing.EnteredAmount = 100m;
        vm.PayInvoiceLine(mowing);
        Assert.Equal((100m, 20m), (mowing.AmountApplied ?? 0m, mowing.BalanceDue ?? 0m));
        Assert.Equal((100m, 45m), (invoice.AppliedAmount ?? 0m, invoice.BalanceDue ?? 0m));
        Assert.Equal(0m, vm.ReceiptRemaining);

        // The payment goes into the journal as the receipt's BNK (cash) and AR rows, and saving writes them.
        Assert.Equal([("BNK", 100m), ("AR", -100m)], vm.PostingJournal.PostJournalTable.Rows.Select(r => (r.SOEType!, r.Amount ?? 0m)));
        // (Saved without re-selecting the receipt, which needs the window's grid.)
        ShownMessages.Capture = [];
        Assert.True(await vm.OnSaveChangesAsync(receipt, true, false));
        Assert.Empty(ShownMessages.Capture);
        using var post = new WahooTable<Post>(conn);
        await post.PrepareWahooQueryAndReadResults("SELECT * FROM Post WHERE SOE = 'ARP' ORDER BY JrnlLine");
        Assert.Equal([("BNK", "001", 100m), ("AR", "115", -100m)], post.Rows.Select(r => (r.SOEType!, r.Acct2!, r.Amount ?? 0m)));
        Assert.All(post.Rows, r => Assert.Equal((501, "ACME"), (r.SOEControlNbr ?? 0, r.CustomerCode)));
    }
}
