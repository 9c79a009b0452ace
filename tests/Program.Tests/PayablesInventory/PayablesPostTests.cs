using System;
using System.Linq;
using System.Threading.Tasks;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.DocumentManager;
using Program.Tests.GeneralLedger;
using Program.Tests.HrCustomers;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Common;
using WelraBex.Modules.Payables;
using Xunit;

namespace Program.Tests.PayablesInventory;

/// <summary>
/// Payables posting (PayablesPostViewModel over CogPostBaseViewModel): loading "Next Journal" takes the AP journal
/// number and starts a new invoice; saving the invoice writes a DST row per distribution and an INV payable row per
/// fund (control number base*100+fund extension, the discount split by fund); committing moves the balanced journal
/// to GLTrans and records the last journal number used.
/// </summary>
public class PayablesPostTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public PayablesPostTests(CogPortalFixture portal) => _portal = portal;

    private static readonly string Trans = $"SOE NVARCHAR(5), SOEType NVARCHAR(5), SOEControlNbr INT, JrnlNbr INT, JrnlLine INT, {InvoicePostTests.Segments()}, AcctId INT, " +
        "Amount DECIMAL(18,2), DiscAmount DECIMAL(18,2), Qty DECIMAL(18,2), EffDate DATETIME, PostDate DATETIME, PostBy NVARCHAR(20), " +
        "Description NVARCHAR(50), VendorCode NVARCHAR(10), VendorId INT, InvoiceNbr NVARCHAR(20), InvoiceDate DATETIME, DiscountDate DATETIME, NetDate DATETIME";

    internal async Task<PortalSqlCalls> ConnectAsync()
    {
        var conn = _portal.Connect();
        foreach (var sql in new[]
        {
            $"CREATE TABLE GLAccts (AutoIncrementID INTEGER PRIMARY KEY AUTOINCREMENT, {InvoicePostTests.Segments()}, AcctName NVARCHAR(40), AcctType NVARCHAR(1), AcctContent NVARCHAR(3))",
            $"CREATE TABLE Post (PostTransactionId INTEGER PRIMARY KEY AUTOINCREMENT, TransactionId INT, {Trans})",
            $"CREATE TABLE GLTrans (TransactionId INTEGER PRIMARY KEY AUTOINCREMENT, {Trans})",
            "CREATE TABLE JrnlDscr (JrnlDscrId INTEGER PRIMARY KEY AUTOINCREMENT, JrnlNbr INT, SOE NVARCHAR(5), JrnlDescription NVARCHAR(50), PayrollID INT)",
            "CREATE TABLE GLSOE (GLSOEId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), LastJrnlNbrUsed INT, SOEControlNbr INT)",
            "CREATE TABLE SysSecurity (KeyNbr INT, Amount DECIMAL(18,2))",
            "CREATE TABLE APPrepay (APPrepayId INTEGER PRIMARY KEY AUTOINCREMENT, SOEControlNbr INT, VendorCode NVARCHAR(10), InvoiceNbr NVARCHAR(20), Amount DECIMAL(18,2))",
            "CREATE TABLE Funds (FundsId INTEGER PRIMARY KEY AUTOINCREMENT, AccountLink INT, AccountsPayableLink INT)",
            $"CREATE TABLE VendFile (VendFileId INTEGER PRIMARY KEY AUTOINCREMENT, VndCode NVARCHAR(10), VndName NVARCHAR(40), VndNetDays INT, VndDiscDays INT, " +
            $"VndDiscPct DECIMAL(9,4), VndStatus NVARCHAR(1), AccountId INT, {InvoicePostTests.Segments()})",
            // Funds 101 and 202: fund account, accounts payable and an expense account each (ids 1-6).
            "INSERT INTO GLAccts (Acct1, Acct2, AcctType) VALUES ('101', NULL, NULL), ('101', '202', 'L'), ('101', '750', 'E'), ('202', NULL, NULL), ('202', '202', 'L'), ('202', '750', 'E')",
            "INSERT INTO Funds (AccountLink, AccountsPayableLink) VALUES (1, 2), (4, 5)",
            "INSERT INTO VendFile (VndCode, VndName, VndNetDays, VndDiscDays, VndDiscPct) VALUES ('ACME', 'Acme Supply', 30, 10, 2)",
            "INSERT INTO GLSOE (SOE, LastJrnlNbrUsed, SOEControlNbr) VALUES ('AP', 40, 11)",
        })
        {
            await conn.ExecuteNonQueryAsync(sql);
        }

        return conn;
    }

    internal static async Task<(PayablesPostViewModel Vm, GlAcctData Chart, FirstErrorLogger<PayablesPostViewModel> Logger)> OpenWindowAsync(PortalSqlCalls conn)
    {
        StaticData.SysFiscalYearStartDate = new DateTime(2026, 1, 1);
        var chart = await AccountChangeTests.LoadChartAsync(conn);
        var logger = new FirstErrorLogger<PayablesPostViewModel>();
        var vm = new PayablesPostViewModel(logger, chart) { WahooConnection = conn };
        // What the window's OnLoadedAsync (which needs the window) sets up: the journal, vendors and funds with their numbers.
        vm.PostingJournal = (PostJournal)Activator.CreateInstance(typeof(PostJournal), 1, conn, null, MenuId.Payables)!;
        vm.WahooTableConfiguration(vm.VendorsTable);
        vm.WahooTableConfiguration(vm.FundsTable);
        vm.WahooTableConfiguration(vm.PaymentTransactions);
        vm.WahooTableConfiguration(vm.ApPrepayTable);
        await vm.VendorsTable.PrepareWahooQueryAndReadResults("SELECT * FROM VendFile");
        await vm.FundsTable.PrepareWahooQueryAndReadResults("SELECT AccountLink, AccountsPayableLink FROM Funds");
        foreach (var fund in vm.FundsTable.Rows)
            fund.FundNumber = chart.GetGlAcctsFromId(fund.AccountLink)?.Acct1;

        // The user holds the payables post entry's rights (14, under the payables heading 13) as the login's menu list
        // holds them; the window's OnLoadedAsync reads the rights for that entry.
        var menus = StaticCode.UserMenuList;
        StaticCode.UserMenuList = [new MenuItem { MenuIdentifier = (int)MenuId.AccountsPayable, MenuItems = [new MenuItem { MenuIdentifier = (int)MenuId.AccountsPayablePost, CanChange = true }] }];
        try
        {
            vm.RefreshUserSecurityRights(MenuId.AccountsPayablePost);
        }
        finally
        {
            StaticCode.UserMenuList = menus;
        }

        return (vm, chart, logger);
    }

    [Fact]
    public async Task Posting_an_invoice_writes_balanced_distribution_and_payable_rows_and_commits_them()
    {
        using var conn = await ConnectAsync();
        var (vm, chart, logger) = await OpenWindowAsync(conn);
        Assert.True(vm.CanAddItem);
        vm.SelectedJournalNumber = "Next Journal";
        vm.EffDate = new DateTime(2026, 3, 2);
        Assert.True(await vm.OnLoadJournalAsync(false, false, "AP"));
        Assert.Equal(41, vm.LoadedJournalNumber);
        var invoice = Assert.IsType<PayablesPostInvoice>(vm.CurrentItem);

        invoice.SelectedVendor = vm.VendorsTable.Rows.Single();
        invoice.SelectedInvoiceDate = new DateTime(2026, 3, 1);
        invoice.InvoiceNbr = "A-1";
        invoice.Description = "Gravel";
        invoice.Amount = 500m;
        invoice.UpdateDiscountAmount();
        foreach (var (id, amount) in new[] { (3, 300m), (6, 150m), (3, 50m) })
        {
            var acct = chart.GetGlAcctsFromId(id)!;
            invoice.Distributions.Add(new PayablesPostDistribution(chart, false, vm.WorkOrderLinesTable, vm.InventoryTable)
                { AcctId = id, Acct1 = acct.Acct1, Acct2 = acct.Acct2, Amount = amount, Description = "Gravel" });
        }

        Assert.True(vm.CanChangeItem);
        ShownMessages.Capture = [];
        await vm.OnSaveChangesAsync(invoice, true, true);
        Assert.Null(logger.Error);
        Assert.Equal(["The transaction has saved successfully."], ShownMessages.Capture);
        Assert.Equal(0m, vm.JournalBalance);
        Assert.True(await vm.OnCommitAsync(false, false));

        using var gl = new WahooTable<GLTrans>(conn);
        await gl.PrepareWahooQueryAndReadResults("SELECT * FROM GLTrans WHERE SOE = 'AP' AND JrnlNbr = 41 ORDER BY JrnlLine");
        Assert.Equal(
            [("DST", 1201, "101", "750", 300m), ("DST", 1202, "202", "750", 150m), ("DST", 1201, "101", "750", 50m),
             ("INV", 1201, "101", "202", -350m), ("INV", 1202, "202", "202", -150m)],
            gl.Rows.Select(r => (r.SOEType!, r.SOEControlNbr!.Value, r.Acct1!, r.Acct2!, r.Amount!.Value)));
        var payables = gl.Rows.Where(r => r.SOEType == "INV").ToList();
        Assert.Equal([7m, 3m], payables.Select(r => r.DiscAmount!.Value));
        Assert.All(payables, r => Assert.Equal(("ACME", "A-1", new DateTime(2026, 3, 11), new DateTime(2026, 3, 31)),
            (r.VendorCode, r.InvoiceNbr, r.DiscountDate, r.NetDate)));
        Assert.Equal(0, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT COUNT(*) FROM Post")));
        Assert.Equal($"AP {new DateTime(2026, 3, 2):d}", Convert.ToString(await conn.ExecuteScalerAsync("SELECT JrnlDescription FROM JrnlDscr WHERE SOE = 'AP' AND JrnlNbr = 41")));
        Assert.Equal(41, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT LastJrnlNbrUsed FROM GLSOE WHERE SOE = 'AP'")));
    }
}

/// <summary>
/// Reopening a committed AP journal in payables posting: a row without a control number loads with the rest, and an
/// invoice spread over two funds that has been paid saves again unchanged, keeping the per-fund discounts it was
/// stored with.
/// </summary>
public class PayablesPostReopenTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public PayablesPostReopenTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task A_paid_invoice_over_two_funds_saves_again_unchanged_and_keeps_its_stored_discounts()
    {
        using var conn = await new PayablesPostTests(_portal).ConnectAsync();
        var (vm, chart, logger) = await PayablesPostTests.OpenWindowAsync(conn);

        // Journal 41: invoice A-1 of 500 with a 10 discount, 350 on fund 101 and 150 on fund 202, committed.
        await SaveInvoiceOverTwoFundsAsync(vm, chart);
        Assert.True(await vm.OnCommitAsync(false, false));
        // Fund 101's share was paid in journal 42, and journal 41 holds a zero row that carries no control number.
        await conn.ExecuteNonQueryAsync("INSERT INTO GLTrans (SOE, SOEType, SOEControlNbr, JrnlNbr, JrnlLine, Acct1, Acct2, Amount, EffDate, VendorCode, InvoiceNbr) " +
            "VALUES ('AP', 'PAY', 1201, 42, 1, '101', '202', 343, '2026-03-10', 'ACME', 'A-1'), ('AP', 'DST', NULL, 41, 6, '101', '750', 0, '2026-03-02', NULL, NULL)");

        vm.SelectedJournalNumber = "41";
        Assert.True(await vm.OnLoadJournalAsync(false, false, "AP"));
        Assert.Null(logger.Error);
        var paid = vm.Invoices.OfType<PayablesPostInvoice>().Single(i => i.BaseSoeControlNbr == 12);
        Assert.Equal((500m, 10m), (paid.Amount, paid.DiscAmount));
        vm.CurrentItem = paid;

        ShownMessages.Capture = [];
        await vm.OnSaveChangesAsync(paid, true, true);
        Assert.Null(logger.Error);
        Assert.Equal(["The transaction has saved successfully."], ShownMessages.Capture);
        using var post = new WahooTable<GLTrans>(conn);
        await post.PrepareWahooQueryAndReadResults("SELECT * FROM Post WHERE SOE = 'AP' AND JrnlNbr = 41 AND SOEType = 'INV' ORDER BY SOEControlNbr");
        Assert.Equal([(1201, -350m, 7m), (1202, -150m, 3m)], post.Rows.Select(r => (r.SOEControlNbr!.Value, r.Amount!.Value, r.DiscAmount!.Value)));
    }

    /// <summary>A new journal 41 holding invoice A-1 of 500 with a 10 discount, 350 on fund 101 and 150 on fund 202, saved.</summary>
    internal static async Task<PayablesPostInvoice> SaveInvoiceOverTwoFundsAsync(PayablesPostViewModel vm, GlAcctData chart)
    {
        vm.SelectedJournalNumber = "Next Journal";
        vm.EffDate = new DateTime(2026, 3, 2);
        Assert.True(await vm.OnLoadJournalAsync(false, false, "AP"));
        var invoice = Assert.IsType<PayablesPostInvoice>(vm.CurrentItem);
        invoice.SelectedVendor = vm.VendorsTable.Rows.Single();
        invoice.SelectedInvoiceDate = new DateTime(2026, 3, 1);
        invoice.InvoiceNbr = "A-1";
        invoice.Description = "Gravel";
        invoice.Amount = 500m;
        invoice.UpdateDiscountAmount();
        foreach (var (id, amount) in new[] { (3, 350m), (6, 150m) })
        {
            var acct = chart.GetGlAcctsFromId(id)!;
            invoice.Distributions.Add(new PayablesPostDistribution(chart, false, vm.WorkOrderLinesTable, vm.InventoryTable)
                { AcctId = id, Acct1 = acct.Acct1, Acct2 = acct.Acct2, Amount = amount, Description = "Gravel" });
        }

        ShownMessages.Capture = [];
        await vm.OnSaveChangesAsync(invoice, true, true);
        return invoice;
    }
}

/// <summary>
/// Deleting an invoice from payables posting when the database refuses the delete: the invoice stays listed with its
/// distribution and payable rows in the journal, none of them left marked for deletion.
/// </summary>
public class PayablesPostDeleteTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public PayablesPostDeleteTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task An_invoice_whose_delete_fails_keeps_its_rows_in_the_journal()
    {
        using var conn = await new PayablesPostTests(_portal).ConnectAsync();
        var (vm, chart, _) = await PayablesPostTests.OpenWindowAsync(conn);
        var invoice = await PayablesPostReopenTests.SaveInvoiceOverTwoFundsAsync(vm, chart);
        // The database refuses deletes from Post; the delete is confirmed.
        await conn.ExecuteNonQueryAsync("CREATE TRIGGER RefusePostDeletes BEFORE DELETE ON Post BEGIN SELECT RAISE(ABORT, 'refused'); END");
        ShownMessages.Capture = [];
        ShownMessages.Answer = 6;
        Assert.False(await vm.OnDeleteAsync(invoice));

        Assert.Equal(["Are you sure you want to delete the selected item?", "An error occurred while trying to delete the invoice. Please try again."], ShownMessages.Capture);
        Assert.Contains(invoice, vm.Invoices);
        var table = vm.PostingJournal!.PostJournalTable;
        Assert.Empty(table.DelRows);
        Assert.Equal(4, table.Rows.Count(r => !r.WahooModified.HasFlag(WahooRecordStatus.Deleted)));
    }
}
