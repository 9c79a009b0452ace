/*
 * Builds a ledger with two funds, three vendors and three posted invoices, stages one payment per
 * vendor, pays them and reads back the new journal. The test then checks its amounts, check
 * numbers, discounts and per-fund balance. ConnectAsync runs first to create and seed the tables
 * the payment reads. The view model's tables are configured before staging, and staging is done
 * before paying.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.GeneralLedger;
using Program.Tests.HrCustomers;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.Payables;
using Xunit;

namespace Program.Tests.PayablesInventory;

/// <summary>
/// Paying staged AP invoices (PayInvoicesViewModel.Pay): one AP journal numbered from GLSOE, a PAY row (and a DSC row
/// when the discount is still open) per invoice fund line, CA/DSE rows per fund on its links, one check per vendor
/// numbered from the starting check (ACH vendors take "ACH"), and the staged APPay rows removed.
/// </summary>
public class PayInvoicesTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public PayInvoicesTests(CogPortalFixture portal) => _portal = portal;

    /// <summary>
    /// The vendor columns are shared by VendFile and VendFileHistory, so both tables get the same
    /// vendor fields.
    /// </summary>
    private const string Vendor = "VndCode NVARCHAR(10), VndName NVARCHAR(40), VndAddr1 NVARCHAR(40), VndAddr2 NVARCHAR(40), VndCity NVARCHAR(20), " +
        "VndState NVARCHAR(2), VndZip NVARCHAR(10), VndPhone NVARCHAR(20), VndFax NVARCHAR(20), VndEmail NVARCHAR(40), VndRoutingNbr NVARCHAR(9), VndAccountNbr NVARCHAR(20)";

    private static async Task<PortalSqlCalls> ConnectAsync(CogPortalFixture portal)
    {
        var conn = portal.Connect();
        // The statements run in order, so every table is created before any insert refers to it.
        foreach (var sql in new[]
        {
            $"CREATE TABLE GLAccts (AutoIncrementID INTEGER PRIMARY KEY AUTOINCREMENT, {InvoicePostTests.Segments()}, AcctName NVARCHAR(40), AcctType NVARCHAR(1), AcctContent NVARCHAR(3))",
            $"CREATE TABLE GLTrans (TransactionId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), SOEType NVARCHAR(5), SOEControlNbr INT, JrnlNbr INT, JrnlLine INT, {InvoicePostTests.Segments()}, " +
            "AcctId INT, Amount DECIMAL(18,2), DiscAmount DECIMAL(18,2), EffDate DATETIME, InvoiceNbr NVARCHAR(20), InvoiceDate DATETIME, DiscountDate DATETIME, VendorCode NVARCHAR(10), " +
            "VendorId INT, CheckNbr NVARCHAR(20), VoucherNbr NVARCHAR(20), Flag4 INT, TicketNbr NVARCHAR(20), Description NVARCHAR(50), PostDate DATETIME, PostBy NVARCHAR(20))",
            "CREATE TABLE JrnlDscr (JrnlDscrId INTEGER PRIMARY KEY AUTOINCREMENT, JrnlNbr INT, SOE NVARCHAR(5), JrnlDescription NVARCHAR(50), PayrollID INT)",
            "CREATE TABLE GLSOE (GLSOEId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), LastJrnlNbrUsed INT, SOEControlNbr INT)",
            "CREATE TABLE APPay (APPayId INTEGER PRIMARY KEY AUTOINCREMENT, SOEControlNbr INT, VendorCode NVARCHAR(10), InvoiceNbr NVARCHAR(20), Amount DECIMAL(18,2))",
            "CREATE TABLE Funds (FundsId INTEGER PRIMARY KEY AUTOINCREMENT, AccountLink INT, AccountsPayableCashLink INT, DiscountEarnedLink INT)",
            $"CREATE TABLE VendFile (VendFileId INTEGER PRIMARY KEY AUTOINCREMENT, {Vendor}, PaymentSource INT, VndEFTPFlag BIT)",
            $"CREATE TABLE VendFileHistory (VendFileHistoryId INTEGER PRIMARY KEY AUTOINCREMENT, VendFileId INT, {Vendor})",
            // Two funds (101, 202), each with its fund account, cash and discount earned accounts (ids 1-6).
            "INSERT INTO GLAccts (Acct1, Acct2) VALUES ('101', NULL), ('101', '001'), ('101', '450'), ('202', NULL), ('202', '001'), ('202', '450')",
            "INSERT INTO Funds (AccountLink, AccountsPayableCashLink, DiscountEarnedLink) VALUES (1, 2, 3), (4, 5, 6)",
            "INSERT INTO VendFile (VndCode, VndName, PaymentSource, VndEFTPFlag) VALUES ('ACME', 'Acme Supply', 1, 0), ('BOLT', 'Bolt Hardware', 1, 0), ('WIRE', 'Wire Co', 2, 0)",
            "INSERT INTO GLSOE (SOE, LastJrnlNbrUsed, SOEControlNbr) VALUES ('AP', 40, 13)",
            // Posted invoices (journal 39): ACME A-1 over both funds with its discount open until 3/20; BOLT B-7 whose
            // discount date has passed; WIRE W-3 paid by ACH.
            "INSERT INTO GLTrans (SOE, SOEType, SOEControlNbr, JrnlNbr, Acct1, Acct2, Amount, DiscAmount, DiscountDate, InvoiceNbr, VendorCode, EffDate) VALUES " +
            "('AP', 'INV', 1101, 39, '101', '202', -300, 6, '2026-03-20', 'A-1', 'ACME', '2026-03-01'), " +
            "('AP', 'INV', 1102, 39, '202', '202', -100, 2, '2026-03-20', 'A-1', 'ACME', '2026-03-01'), " +
            "('AP', 'INV', 1201, 39, '101', '202', -50, 1, '2026-03-05', 'B-7', 'BOLT', '2026-03-01'), " +
            "('AP', 'INV', 1301, 39, '202', '202', -75, 0, NULL, 'W-3', 'WIRE', '2026-03-01')",
        })
        {
            await conn.ExecuteNonQueryAsync(sql);
        }

        // The caller owns the connection and disposes it.
        return conn;
    }

    [Fact]
    public async Task Paying_staged_invoices_writes_a_balanced_payment_journal_with_one_check_per_vendor()
    {
        using var conn = await ConnectAsync(_portal);
        // PaymentDate 3/10 falls after BOLT's discount date of 3/5 and before ACME's 3/20, so only
        // ACME's discounts are taken. Checks count up from 5001.
        var vm = new PayInvoicesViewModel(NullLogger<PayInvoicesViewModel>.Instance, await AccountChangeTests.LoadChartAsync(conn))
        {
            WahooConnection = conn, SelectedBankId = 3, PaymentDate = new DateTime(2026, 3, 10), StartingCheckNbr = 5001,
        };
        // Both tables are configured on the connection before AddToPayment and Pay use them.
        vm.WahooTableConfiguration(vm.OpenInvoices);
        vm.WahooTableConfiguration(vm.ApPrepayTable);
        // ACME is staged once, under control 1101, for 400, which is the total of A-1's two fund
        // lines (300 and 100). The journal below holds lines for both 1101 and 1102, so the
        // payment covers every fund line of the invoice.
        foreach (var (ctl, vendor, nbr, amount) in new[] { (1101, "ACME", "A-1", 400m), (1201, "BOLT", "B-7", 50m), (1301, "WIRE", "W-3", 75m) })
        {
            vm.SelectedOpenInvoice = new PayInvoicesViewModel.OpenInvoice { SOEControlNbr = ctl, VendorCode = vendor, InvoiceNbr = nbr, Amount = amount };
            await vm.AddToPaymentCommand.ExecuteAsync(null);
        }

        await vm.PayCommand.ExecuteAsync(null);

        using var gl = new WahooTable<GLTrans>(conn);
        // Journal 41 is GLSOE's LastJrnlNbrUsed of 40 plus one.
        await gl.PrepareWahooQueryAndReadResults("SELECT * FROM GLTrans WHERE JrnlNbr = 41 ORDER BY JrnlLine");
        Assert.Equal(41, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT LastJrnlNbrUsed FROM GLSOE WHERE SOE = 'AP'")));
        // The rows of each fund must net to zero.
        Assert.All(gl.Rows.GroupBy(r => r.Acct1), fund => Assert.Equal(0m, fund.Sum(r => r.Amount ?? 0)));
        // 1101 owes 300 with a 6 discount and is paid as PAY 294 and DSC 6. 1102 owes 100 with a 2
        // discount and is paid as 98 and 2. BOLT's 1201 is paid its full 50 with no DSC row. ACME
        // takes check 5001 and BOLT takes 5002. WIRE, the only vendor with payment source 2, gets
        // ACH and uses no check number.
        Assert.Equal(
            [("PAY", 1101, 294m, "5001"), ("DSC", 1101, 6m, "5001"), ("PAY", 1102, 98m, "5001"), ("DSC", 1102, 2m, "5001"),
             ("PAY", 1201, 50m, "5002"), ("PAY", 1301, 75m, "ACH")],
            gl.Rows.Where(r => r.SOEControlNbr is not null).Select(r => (r.SOEType!, r.SOEControlNbr!.Value, r.Amount!.Value, r.CheckNbr!)));
        // For each fund, CA credits the cash paid and DSE credits the discounts. Fund 101 pays 294
        // and 50, so CA is -344 and DSE is -6. Fund 202 pays 98 and 75, so CA is -173 and DSE is
        // -2.
        Assert.Equal([("101", "CA", -344m), ("101", "DSE", -6m), ("202", "CA", -173m), ("202", "DSE", -2m)],
            gl.Rows.Where(r => r.SOEControlNbr is null).OrderBy(r => r.Acct1).ThenBy(r => r.SOEType)
                .Select(r => (r.Acct1!, r.SOEType!, r.Amount!.Value)));
        Assert.Null(gl.Rows.Single(r => r.CheckNbr == "ACH").VoucherNbr);
        // The staging table ends up empty, and the view model's open invoice list is cleared along
        // with it.
        Assert.Equal(0, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT COUNT(*) FROM APPay")));
        Assert.Empty(vm.OpenInvoices.Rows);
    }
}
