using System;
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
/// Apply credit balances (ApplyCreditBalancesViewModel) against the portal stand-in: each selected credit carries the
/// customer's open invoices, and Apply posts one ARP journal moving each credit onto the invoices through the fund's
/// undeposited funds account.
/// </summary>
[Collection("AppSettings")]
public class ApplyCreditBalancesTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public ApplyCreditBalancesTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task Two_credits_of_a_customer_pay_a_shared_invoice_only_up_to_its_balance()
    {
        using var conn = _portal.Connect();
        foreach (var sql in new[]
        {
            $"CREATE TABLE GLAccts (AutoIncrementID INTEGER PRIMARY KEY AUTOINCREMENT, {InvoicePostTests.Segments()}, AcctName NVARCHAR(40), AcctType NVARCHAR(1), AcctContent NVARCHAR(3))",
            $"CREATE TABLE GLTrans (TransactionId INTEGER PRIMARY KEY AUTOINCREMENT, {InvoicePostTests.Trans()})",
            "CREATE TABLE JrnlDscr (JrnlDscrId INTEGER PRIMARY KEY AUTOINCREMENT, JrnlNbr INT, SOE NVARCHAR(5), JrnlDescription NVARCHAR(50), PayrollID INT)",
            "CREATE TABLE GLSOE (GLSOEId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), LastJrnlNbrUsed INT, SOEControlNbr INT)",
            "CREATE TABLE Funds (FundId INTEGER PRIMARY KEY AUTOINCREMENT, AccountLink INT, UndepositedFundsLink INT)",
            // Fund 101 (1), its undeposited funds (2) and receivables (3).
            "INSERT INTO GLAccts (Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, AcctType) VALUES " +
            "('101', NULL, NULL, NULL, NULL, NULL, NULL, NULL), ('101', '105', '00', '0', '0', '0', '0', 'A'), ('101', '115', '00', '0', '0', '0', '0', 'A')",
            "INSERT INTO Funds (AccountLink, UndepositedFundsLink) VALUES (1, 2)",
            "INSERT INTO GLSOE (SOE, LastJrnlNbrUsed, SOEControlNbr) VALUES ('ARP', 40, 700)",
            // Invoice 500 owes 100; two earlier overpayments (600, 601) left the customer two credits of 80.
            "INSERT INTO GLTrans (SOE, SOEType, SOEControlNbr, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Amount, EffDate, CustomerCode, InvoiceNbr, JobTypeCode) VALUES " +
            "('ARI', 'AR', 500, '101', '115', '00', '0', '0', '0', '0', 100, '2026-02-02 00:00:00', 'ACME', '500', 'MOW'), " +
            "('ARP', 'AR', 600, '101', '115', '00', '0', '0', '0', '0', -80, '2026-02-09 00:00:00', 'ACME', '600', 'MOW'), " +
            "('ARP', 'AR', 601, '101', '115', '00', '0', '0', '0', '0', -80, '2026-02-16 00:00:00', 'ACME', '601', 'MOW')",
        })
        {
            await conn.ExecuteNonQueryAsync(sql);
        }

        StaticData.SysFiscalYearStartDate = new DateTime(2026, 1, 1);
        var vm = new ApplyCreditBalancesViewModel(NullLogger<ApplyCreditBalancesViewModel>.Instance, new GlAcctData(NullLogger<GlAcctData>.Instance)) { WahooConnection = conn };
        // What the window's OnLoadedAsync (whose connection comes from the SQL Server settings) sets up: the chart, the funds
        // with their fund numbers, the tables written to, and the credits, each with the customer's open invoices, all selected.
        var chart = (GlAcctData)typeof(ApplyCreditBalancesViewModel).GetField("_glAcctData", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(vm)!;
        await chart.LoadDataAsync(conn);
        vm.WahooTableConfiguration(vm.FundTable);
        await vm.FundTable.PrepareWahooQueryAndReadResults("select * from Funds");
        vm.FundTable.Rows[0].FundNumber = "101";
        var trans = (WahooTable<GLTrans>)typeof(ApplyCreditBalancesViewModel).GetField("_updateTransTable", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(vm)!;
        vm.WahooTableConfiguration(trans);
        vm.WahooTableConfiguration(vm.JournalDescriptionTable);
        await vm.JournalDescriptionTable.PrepareWahooQueryOnly("SELECT * FROM JrnlDscr WHERE JrnlDscrId=-1");
        await trans.PrepareWahooQueryOnly("select * from GLTrans where TransactionId=-1");
        const string lines = "SOEControlNbr, TransactionId, JobTypeCode, CustomerCode, InvoiceNbr, InvoiceDate, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8";
        vm.WahooTableConfiguration(vm.CreditBalancesTable);
        await vm.CreditBalancesTable.PrepareWahooQueryAndReadResults($"SELECT Amount AS DueAmount, {lines} FROM GLTrans WHERE SOE = 'ARP' ORDER BY SOEControlNbr");
        foreach (var credit in vm.CreditBalancesTable.Rows)
        {
            vm.WahooTableConfiguration(credit.OpenInvoicesTable);
            await credit.OpenInvoicesTable.PrepareWahooQueryAndReadResults($"SELECT Amount AS DueAmt, EffDate, {lines} FROM GLTrans WHERE SOE = 'ARI'");
            vm.SelectedRecords.Add(credit);
        }

        // The window the command closes when it is done.
        typeof(ApplyCreditBalancesViewModel).GetProperty("WpfWindow")!.SetValue(vm, Activator.CreateInstance(Type.GetType("System.Windows.Window, PresentationFramework", true)!));
        ShownMessages.Capture = [];
        vm.SelectedDate = new DateTime(2026, 3, 2);
        ShownMessages.Answer = 6; // Yes
        await vm.ApplyCreditBalancesCommand.ExecuteAsync(null);

        Assert.StartsWith("Created 8 entries on Journal ARP:41.", ShownMessages.Capture[^1]);
        // The first credit pays 80 and the second the 20 left: the invoice is paid, not overpaid, and 60 stays on credit.
        Assert.Equal(0m, await conn.ExecuteScalerAsync<decimal>("SELECT SUM(Amount) FROM GLTrans WHERE SOEType = 'AR' AND SOEControlNbr = 500"));
        Assert.Equal(-60m, await conn.ExecuteScalerAsync<decimal>("SELECT SUM(Amount) FROM GLTrans WHERE SOEType = 'AR' AND SOEControlNbr = 601"));
    }
}
