using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Common;
using WelraBex.Modules.Customers;
using Xunit;

namespace Program.Tests.HrCustomers;

/// <summary>
/// Cash receipting (menu 23, CashReceiptingViewModel over CogMaintBaseViewModel) against the portal stand-in: New makes
/// a receipt with no number yet, lines are added to it and picked from bill codes, and saving writes each line as a
/// BNK row on its debit account and a REV row on its credit account under the next CRJ journal number.
/// </summary>
// Joins the static settings' collection: its account check reads the account levels in use (AppSettings), which the settings tests change.
[Collection("AppSettings")]
public class CashReceiptingTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public CashReceiptingTests(CogPortalFixture portal) => _portal = portal;

    /// <summary>The seeded tables, and the view model set up as the window's load leaves it, with New pressed.</summary>
    internal static async Task<(PortalSqlCalls conn, CashReceiptingViewModel vm)> NewReceiptAsync(CogPortalFixture portal)
    {
        var conn = portal.Connect();
        foreach (var sql in new[]
        {
            $"CREATE TABLE GLAccts (AutoIncrementID INTEGER PRIMARY KEY AUTOINCREMENT, {InvoicePostTests.Segments()}, AcctName NVARCHAR(40), AcctType NVARCHAR(1), AcctContent NVARCHAR(3))",
            $"CREATE TABLE GLTrans (TransactionId INTEGER PRIMARY KEY AUTOINCREMENT, {InvoicePostTests.Trans()}, Flag2 INT, Memo NVARCHAR(50), Taxable BIT, " +
            "ExtraString1 NVARCHAR(20), FACode NVARCHAR(20))",
            "CREATE TABLE GLSOE (GLSOEId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), LastJrnlNbrUsed INT, SOEControlNbr INT)",
            "CREATE TABLE Customers (CustomerID INTEGER PRIMARY KEY AUTOINCREMENT, CustomerCode NVARCHAR(10), CustomerName NVARCHAR(40), CustomerStatus NVARCHAR(1), " +
            "CustomerType NVARCHAR(20))",
            "CREATE TABLE BillingCodes (BillingCodesId INTEGER PRIMARY KEY AUTOINCREMENT, BillCode NVARCHAR(10), Description NVARCHAR(40), BillCodeType NVARCHAR(20), " +
            "PriceEach DECIMAL(18,4), Qty DECIMAL(18,2), Amount DECIMAL(18,2), DebitAccountId INT, CreditAccountId INT, ActiveStatus NVARCHAR(1), Taxable BIT)",
            "CREATE TABLE DocumentLinks (DocumentLinksId INTEGER PRIMARY KEY AUTOINCREMENT, Soe NVARCHAR(5), RefType1 INT, RefInt1 INT, RefType2 INT, RefInt2 INT)",
            // Fund 101 at the seven levels the program uses: cash (1) and two revenue accounts (2, 3).
            "INSERT INTO GLAccts (Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, AcctType) VALUES " +
            "('101', '001', '00', '0', '0', '0', '0', 'A'), ('101', '626', '00', '0', '0', '0', '0', 'R'), ('101', '642', '00', '0', '0', '0', '0', 'R')",
            "INSERT INTO Customers (CustomerCode, CustomerName, CustomerStatus, CustomerType) VALUES ('ACME', 'Acme Supply', 'A', 'Accts Receivable')",
            "INSERT INTO BillingCodes (BillCode, Description, BillCodeType, PriceEach, DebitAccountId, CreditAccountId, ActiveStatus, Taxable) " +
            "VALUES ('PERMIT', 'Building permit', 'Cash Receipting', 35, 1, 2, 'A', 0), ('COPY', 'Copies', 'Cash Receipting', 0.25, 1, 3, 'A', 0)",
            "INSERT INTO GLSOE (SOE, LastJrnlNbrUsed, SOEControlNbr) VALUES ('CRJ', 0, 900)",
        })
        {
            await conn.ExecuteNonQueryAsync(sql);
        }

        StaticData.SysFiscalYearStartDate = new DateTime(2026, 1, 1);
        var vm = new CashReceiptingViewModel(NullLogger<CashReceiptingViewModel>.Instance, new GlAcctData(NullLogger<GlAcctData>.Instance)) { WahooConnection = conn };
        // What the window's OnLoadedAsync (whose connection comes from the SQL Server settings) and its refresh (which ends by
        // selecting in the window's grid) set up: the chart of accounts, customers and bill codes.
        var chart = (GlAcctData)typeof(CashReceiptingViewModel).GetField("_glAcctData", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(vm)!;
        await chart.LoadDataAsync(conn);
        vm.WahooTableConfiguration(vm.CustomersTable);
        vm.WahooTableConfiguration(vm.BillCodesTable);
        await vm.CustomersTable.PrepareWahooQueryAndReadResults("SELECT * FROM Customers");
        await vm.BillCodesTable.PrepareWahooQueryAndReadResults("SELECT * FROM BillingCodes WHERE BillCodeType IN ('Cash Receipting', 'Sales Tax')");

        await vm.OnAddAsync();
        // Setting the new receipt current starts the window's document-link check on the same connection without waiting
        // for it; the portal connection can't carry two calls at once, so that check is let answer before the save.
        await DispatcherWork.Idle();
        return (conn, vm);
    }

    [Fact]
    public async Task A_new_receipt_with_two_lines_saves_a_BNK_and_REV_row_for_each_line()
    {
        var (conn, vm) = await NewReceiptAsync(_portal);
        using var _ = conn;
        Assert.True(vm.IsAdding);
        var receipt = Assert.IsType<JournalForCashReceipt>(vm.CurrentItem);
        Assert.Null(receipt.JrnlNbrDisplay);
        Assert.Equal(DateTime.Today, receipt.EffDate);
        receipt.EffDate = new DateTime(2026, 3, 2);
        receipt.CustomerCode = "ACME";
        Assert.Equal("Acme Supply", receipt.Description);

        // Two lines as Add Line makes them (the command then scrolls the window's line grid to the new line), each filled from
        // the bill code picked in its drop-down, as the window's selection handler does, and given a quantity.
        foreach (var (billCode, qty) in new[] { ("PERMIT", 2m), ("COPY", 10m) })
        {
            vm.SelectedLine = receipt.ReceiptTransTable.NewRow(true);
            vm.SelectedLine.SOE = "CRJ";
            vm.SelectedLine.SOEType = "BNK";
            vm.SelectedLine.UpdateFromBillCode(vm.BillCodesTable.Rows.Single(b => b.BillCode == billCode));
            vm.SelectedLine.Qty = qty;
            vm.SelectedLine.UpdateTotal();
        }

        // The save's last step selects the saved row in the window's grid (WPF's Selector), which can't run here and
        // ends in the save's error box; the rows checked below are what the save wrote before it.
        ShownMessages.Capture = [];
        await vm.OnSaveChangesAsync(receipt, true, true);
        Assert.False(vm.IsAdding);
        Assert.Equal(901, receipt.JrnlNbr);

        using var gl = new WahooTable<GLTrans>(conn);
        await gl.PrepareWahooQueryAndReadResults("SELECT * FROM GLTrans WHERE SOE = 'CRJ' AND JrnlNbr = 901 ORDER BY JrnlLine");
        Assert.Equal(
            [("REV", 1, "626", -70m), ("BNK", 2, "001", 70m), ("REV", 3, "642", -2.5m), ("BNK", 4, "001", 2.5m)],
            gl.Rows.Select(r => (r.SOEType!, r.JrnlLine, r.Acct2!, r.Amount ?? 0m)));
        Assert.All(gl.Rows, r => Assert.Equal(("ACME", "Acme Supply", StaticData.GaltezaUserName), (r.CustomerCode, r.Description, r.PostBy)));
        Assert.Equal(72.5m, receipt.Amount);
    }
}
