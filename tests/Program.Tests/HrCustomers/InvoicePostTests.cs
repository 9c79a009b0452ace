using System;
using System.Linq;
using System.Threading.Tasks;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.GeneralLedger;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Common;
using WelraBex.Modules.Customers;
using Xunit;

namespace Program.Tests.HrCustomers;

/// <summary>
/// Invoice posting (menu 21, InvoicePostViewModel over CogPostBaseViewModel) against the portal stand-in: Add on a new
/// ARI journal makes one invoice header, typed INV as the loaders read it, even while another SOE holds a lock on the
/// same journal number; saving writes its AR/REV line pairs; after the commit the journal picker lists the journal and
/// loading it again shows the invoice with its lines.
/// </summary>
// Joins the static settings' collection: its journal load reads whether journals may skip numbers (AppSettings), which the settings tests change.
[Collection("AppSettings")]
public class InvoicePostTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public InvoicePostTests(CogPortalFixture portal) => _portal = portal;

    internal static string Segments() => string.Join(", ", Enumerable.Range(1, 8).Select(i => $"Acct{i} NVARCHAR(10)"));

    // SOE and SOE type compare without case, as on SQL Server (payment posting asks for 'ari' and 'arp').
    internal static string Trans() => $"SOE NVARCHAR(5) COLLATE NOCASE, SOEType NVARCHAR(5) COLLATE NOCASE, SOEControlNbr INT, JrnlNbr INT, JrnlLine INT, " +
        $"{Segments()}, AcctId INT, Amount DECIMAL(18,2), Qty DECIMAL(18,2), Rate DECIMAL(18,4), EffDate DATETIME, PostDate DATETIME, PostBy NVARCHAR(20), " +
        "ChangedBy NVARCHAR(20), ChangedDate DATETIME, Description NVARCHAR(50), CustomerCode NVARCHAR(10), InvoiceNbr NVARCHAR(20), InvoiceDate DATETIME, " +
        "NetDate DATETIME, PONbr NVARCHAR(20), JobTypeCode NVARCHAR(10), InvCode2 NVARCHAR(20), VoucherNbr NVARCHAR(20), CheckNbr NVARCHAR(20), " +
        "TicketNbr NVARCHAR(20), ReferenceId INT, Flag5 INT, Flag6 INT, DocumentLink INT";

    internal async Task<PortalSqlCalls> ConnectAsync()
    {
        var conn = _portal.Connect();
        foreach (var sql in new[]
        {
            $"CREATE TABLE GLAccts (AutoIncrementID INTEGER PRIMARY KEY AUTOINCREMENT, {Segments()}, AcctName NVARCHAR(40), AcctType NVARCHAR(1), AcctContent NVARCHAR(3))",
            $"CREATE TABLE Post (PostTransactionId INTEGER PRIMARY KEY AUTOINCREMENT, TransactionId INT, {Trans()})",
            $"CREATE TABLE GLTrans (TransactionId INTEGER PRIMARY KEY AUTOINCREMENT, {Trans()})",
            "CREATE TABLE JrnlDscr (JrnlDscrId INTEGER PRIMARY KEY AUTOINCREMENT, JrnlNbr INT, SOE NVARCHAR(5), JrnlDescription NVARCHAR(50), PayrollID INT)",
            "CREATE TABLE GLSOE (GLSOEId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), LastJrnlNbrUsed INT, SOEControlNbr INT)",
            "CREATE TABLE Customers (CustomerID INTEGER PRIMARY KEY AUTOINCREMENT, CustomerCode NVARCHAR(10), CustomerName NVARCHAR(40), CustomerStatus NVARCHAR(1), " +
            "CustomerType NVARCHAR(20), DaysBeforeDue INT)",
            "CREATE TABLE BillingCodes (BillingCodesId INTEGER PRIMARY KEY AUTOINCREMENT, BillCode NVARCHAR(10), Description NVARCHAR(40), BillCodeType NVARCHAR(20), " +
            "PriceEach DECIMAL(18,4), Qty DECIMAL(18,2), Amount DECIMAL(18,2), DebitAccountId INT, CreditAccountId INT, ActiveStatus NVARCHAR(1), Taxable BIT)",
            "CREATE TABLE JournalLocks (LockId INTEGER PRIMARY KEY AUTOINCREMENT, JrnlNbr INT, JrnlStatus INT, MenuId INT, UserId INT, LockDate DATETIME, Soe NVARCHAR(10), MachineName NVARCHAR(50))",
            // Fund 101: receivables (2) and revenue (3).
            "INSERT INTO GLAccts (Acct1, Acct2, AcctType) VALUES ('101', NULL, NULL), ('101', '115', 'A'), ('101', '626', 'R')",
            "INSERT INTO Customers (CustomerCode, CustomerName, CustomerStatus, CustomerType) VALUES ('ACME', 'Acme Supply', 'A', 'Accts Receivable')",
            "INSERT INTO BillingCodes (BillCode, Description, BillCodeType, PriceEach, DebitAccountId, CreditAccountId, ActiveStatus) " +
            "VALUES ('MOW', 'Mowing', 'Accts Receivable', 40, 2, 3, 'A'), ('TRASH', 'Trash pickup', 'Accts Receivable', 12.5, 2, 3, 'A')",
            "INSERT INTO GLSOE (SOE, LastJrnlNbrUsed, SOEControlNbr) VALUES ('ARI', 7, 500)",
            // Another user holds the general ledger's journal 8, the number this ARI journal will take.
            "INSERT INTO JournalLocks (JrnlNbr, JrnlStatus, MenuId, UserId, Soe, MachineName) VALUES (8, 0, 1, 99, 'GEN', 'OTHER-PC')",
        })
        {
            await conn.ExecuteNonQueryAsync(sql);
        }

        return conn;
    }

    internal static async Task<InvoicePostViewModel> OpenWindowAsync(PortalSqlCalls conn)
    {
        StaticData.SysFiscalYearStartDate = new DateTime(2026, 1, 1);
        var chart = await AccountChangeTests.LoadChartAsync(conn);
        var vm = new InvoicePostViewModel(NullLogger<InvoicePostViewModel>.Instance, chart) { WahooConnection = conn };
        // What the window's OnLoadedAsync (which needs the window) sets up: the journal, customers and bill codes with their
        // accounts, and the ARI SOE (its change hook would load the journal list on the window's dispatcher).
        vm.PostingJournal = (PostJournal)Activator.CreateInstance(typeof(PostJournal), StaticData.GaltezaUserId, conn, null, MenuId.InvoicePost)!;
        vm.WahooTableConfiguration(vm.CustomersTable);
        vm.WahooTableConfiguration(vm.BillCodesTable);
        vm.WahooTableConfiguration(vm.PaymentTransactions);
        vm.WahooTableConfiguration(vm.JournalNumberTable);
        await vm.CustomersTable.PrepareWahooQueryAndReadResults("SELECT CustomerCode, CustomerName, CustomerStatus, DaysBeforeDue FROM Customers WHERE CustomerType='Accts Receivable'");
        await vm.BillCodesTable.PrepareWahooQueryAndReadResults("SELECT * FROM BillingCodes WHERE BillCodeType IN ('Accts Receivable', 'Sales Tax')");
        foreach (var code in vm.BillCodesTable.Rows)
        {
            code.DebitAccount = chart.GetGlAcctsFromId(code.DebitAccountId);
            code.CreditAccount = chart.GetGlAcctsFromId(code.CreditAccountId);
        }

        typeof(CogPostBaseViewModel).GetField("_selectedSoe", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.SetValue(vm, "ARI");
        return vm;
    }

    [Fact]
    public async Task Adding_and_saving_an_invoice_writes_one_INV_header_with_its_lines_and_reloading_the_journal_shows_it()
    {
        using var conn = await ConnectAsync();
        var vm = await OpenWindowAsync(conn);
        vm.SelectedJournalNumber = "Next Journal";
        vm.EffDate = new DateTime(2026, 3, 2);
        Assert.True(await vm.OnLoadJournalAsync(false, false, "ARI"));
        Assert.Equal(8, vm.LoadedJournalNumber);

        await vm.OnAddAsync();
        Assert.True(vm.IsAdding);
        var invoice = Assert.Single(vm.PostingJournal.PostJournalTable.Rows);
        Assert.Same(invoice, vm.CurrentItem);
        Assert.Equal(("ARI", "INV", (int?)501, "501", "ACME", 1), (invoice.SOE, invoice.SOEType, invoice.SOEControlNbr, invoice.InvoiceNbr, invoice.CustomerCode, invoice.JrnlLine));

        // Two lines as Add Line starts them (the command scrolls the window's line grid to the new line), each given a bill code and a quantity.
        foreach (var (billCode, qty) in new[] { ("MOW", 3m), ("TRASH", 2m) })
        {
            var line = new InvoicePostLineItem { InvoiceNbr = invoice.InvoiceNbr, SoeControlNbr = invoice.SOEControlNbr, UserCanEdit = vm.UserCanEdit };
            vm.AllLineItems.Add(line);
            vm.LineItemsForInvoice?.Add(line);
            line.BillCode = vm.BillCodesTable.Rows.Single(b => b.BillCode == billCode);
            line.Quantity = qty;
        }

        // The save's last step selects the saved row in the window's grid (WPF's Selector), which can't run here and
        // ends in the save's error box; the rows checked below are what the save wrote before it.
        ShownMessages.Capture = [];
        await vm.OnSaveChangesAsync(invoice, true, true);
        Assert.False(vm.IsAdding);
        using (var post = new WahooTable<Post>(conn))
        {
            await post.PrepareWahooQueryAndReadResults("SELECT * FROM Post WHERE SOE = 'ARI' AND JrnlNbr = 8 ORDER BY JrnlLine");
            Assert.Equal(
                [("INV", 1, "101", "115", 0m), ("AR", 2, "101", "115", 120m), ("REV", 3, "101", "626", -120m), ("AR", 4, "101", "115", 25m), ("REV", 5, "101", "626", -25m)],
                post.Rows.Select(r => (r.SOEType!, r.JrnlLine, r.Acct1!, r.Acct2!, r.Amount ?? 0m)));
            Assert.All(post.Rows, r => Assert.Equal(((int?)501, "501", "ACME"), (r.SOEControlNbr, r.InvoiceNbr, r.CustomerCode)));
        }

        Assert.True(await vm.OnCommitAsync(false, false));
        Assert.Equal(0, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT COUNT(*) FROM Post")));

        // The journal picker lists the committed journal, and loading it again shows the invoice with its two lines.
        await vm.LoadJournalNumbersForSoe("ARI");
        Assert.Equal(["Next Journal", "8"], vm.JournalNumberList);
        vm.SelectedJournalNumber = "8";
        Assert.True(await vm.OnLoadJournalAsync(false, false, "ARI"));
        var reloaded = Assert.Single(vm.Invoices!);
        Assert.Equal(("INV", (int?)501), (reloaded.SOEType, reloaded.SOEControlNbr));
        Assert.Equal([("MOW", 120m), ("TRASH", 25m)], vm.AllLineItems.Select(l => (l.BillCode?.BillCode, l.Amount ?? 0m)));
    }
}

/// <summary>
/// Invoice posting: a pending journal whose AR and REV rows carry no pairing value (Flag5) is given one when loaded, and
/// saving an invoice then rewrites those rows instead of adding them to the journal again.
/// </summary>
[Collection("AppSettings")]
public class InvoicePostPendingJournalTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public InvoicePostPendingJournalTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task Saving_an_invoice_of_a_pending_journal_whose_lines_have_no_pairing_value_rewrites_its_rows_without_adding_any()
    {
        using var conn = await new InvoicePostTests(_portal).ConnectAsync();
        // Pending ARI journal 8: invoice 501 with one mowing line, its AR and REV rows saved before lines carried Flag5.
        await conn.ExecuteNonQueryAsync(
            "INSERT INTO Post (SOE, SOEType, SOEControlNbr, JrnlNbr, JrnlLine, Acct1, Acct2, AcctId, Amount, Qty, Rate, EffDate, InvoiceDate, NetDate, CustomerCode, InvoiceNbr, JobTypeCode, Description) VALUES " +
            "('ARI', 'INV', 501, 8, 1, '101', '115', 2, 0, NULL, NULL, '2026-03-02 00:00:00', '2026-03-02 00:00:00', '2026-04-01 00:00:00', 'ACME', '501', NULL, 'Acme Supply'), " +
            "('ARI', 'AR', 501, 8, 2, '101', '115', 2, 120, 3, 40, '2026-03-02 00:00:00', '2026-03-02 00:00:00', '2026-04-01 00:00:00', 'ACME', '501', 'MOW', 'Mowing'), " +
            "('ARI', 'REV', 501, 8, 3, '101', '626', 3, -120, 3, 40, '2026-03-02 00:00:00', '2026-03-02 00:00:00', '2026-04-01 00:00:00', 'ACME', '501', 'MOW', 'Mowing')");
        var vm = await InvoicePostTests.OpenWindowAsync(conn);
        vm.SelectedJournalNumber = "8";
        Assert.True(await vm.OnLoadJournalAsync(false, false, "ARI"));
        var invoice = Assert.Single(vm.Invoices!);
        Assert.Equal([("MOW", 120m)], vm.AllLineItems.Select(l => (l.BillCode?.BillCode, l.Amount ?? 0m)));

        // The line's quantity changed to 4 and the invoice saved.
        vm.AllLineItems[0].Quantity = 4m;
        ShownMessages.Capture = [];
        await vm.OnSaveChangesAsync(invoice, true, true);

        using var post = new WahooTable<Post>(conn);
        await post.PrepareWahooQueryAndReadResults("SELECT * FROM Post WHERE SOE = 'ARI' AND JrnlNbr = 8 ORDER BY JrnlLine");
        Assert.Equal([("INV", 0m), ("AR", 160m), ("REV", -160m)], post.Rows.Select(r => (r.SOEType!, r.Amount ?? 0m)));
        Assert.Equal(post.Rows[1].Flag5, post.Rows[2].Flag5);
    }
}
