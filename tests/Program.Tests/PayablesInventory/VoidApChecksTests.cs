/*
 * Tests voiding an AP check against a portal database. The first test creates the GLTrans and
 * JrnlDscr tables and seeds journal 40 with a balanced PAY and CA pair through a WahooTable. It
 * then runs the void command on a view model built by VoidingCheck1001 and reads journal 40 back.
 * The second test points the same view model at a port with no listener and checks only the
 * captured message. ShownMessages.Capture is reset before each command, so each assertion sees
 * only that command's messages.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.Payables;
using Xunit;

namespace Program.Tests.PayablesInventory;

/// <summary>
/// Voiding AP checks (VoidApChecksViewModel.VoidChecks): each selected check's PAY row gets a negated
/// copy and its fund's cash (CA) row a matching offset, dated the void date, and the journal saves
/// balanced. The command ends with a success message box, which can't be shown here, so the test
/// reads the saved journal after that last step has failed.
/// </summary>
public class VoidApChecksTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public VoidApChecksTests(CogPortalFixture portal) => _portal = portal;

    // The window with check 1001 of journal 40 selected, to be voided on March 5.
    private static VoidApChecksViewModel VoidingCheck1001(PortalSqlCalls conn)
    {
        // This is shared static state, set before the view model is built. Both the check's
        // February 10 date and the March 5 void date fall after January 1, 2026.
        StaticData.SysFiscalYearStartDate = new DateTime(2026, 1, 1);
        return new VoidApChecksViewModel
        {
            WahooConnection = conn,
            SelectedPayments = new ObservableCollection<object>
            {
                new VoidApChecksViewModel.VapcGlTrans { JrnlNbr = 40, CheckNbr = "1001", VendorCode = "ACME", Amount = 100m,
                    EffDate = new DateTime(2026, 2, 10), VoidDate = new DateTime(2026, 3, 5) },
            },
        };
    }

    /// <summary>
    /// Builds a journal 40 row on fund 101 dated February 10. A null check leaves VendorCode null
    /// too, so Row("CA", "001", -100m, null) carries neither a check nor a vendor, while Row("PAY",
    /// "202", 100m, "1001") gets vendor ACME.
    /// </summary>
    private static GLTrans Row(string type, string acct, decimal amount, string? check) => new()
    {
        SOE = "AP", SOEType = type, JrnlNbr = 40, Acct1 = "101", Acct2 = acct, Amount = amount,
        EffDate = new DateTime(2026, 2, 10), CheckNbr = check, VendorCode = check is null ? null : "ACME",
        Description = "Payment",
    };

    [Fact]
    public async Task Voiding_a_check_adds_the_reversing_pay_and_cash_rows_and_keeps_the_journal_balanced()
    {
        using var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync("CREATE TABLE GLTrans (TransactionId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), " +
            "SOEType NVARCHAR(5), JrnlNbr INT, JrnlLine INT, Acct1 NVARCHAR(10), Acct2 NVARCHAR(10), Amount DECIMAL(18,2), " +
            "EffDate DATETIME, CheckNbr NVARCHAR(20), VendorCode NVARCHAR(10), Description NVARCHAR(50), PostBy NVARCHAR(20))");
        await conn.ExecuteNonQueryAsync("CREATE TABLE JrnlDscr (JrnlDscrId INTEGER PRIMARY KEY AUTOINCREMENT, JrnlNbr INT, SOE NVARCHAR(5), " +
            "JrnlDescription NVARCHAR(50), PayrollID INT)");
        using (var journal = new WahooTable<GLTrans>(conn))
        {
            // The condition matches no row, so the table loads empty in the GLTrans shape, ready
            // for NewRow.
            await journal.PrepareWahooQueryAndReadResults("SELECT * FROM GLTrans WHERE TransactionId = -1");
            foreach (var row in new[] { Row("PAY", "202", 100m, "1001"), Row("CA", "001", -100m, null) })
            {
                var added = journal.NewRow();
                // Copies the built values into the row the table tracks, so UpdateAsync inserts
                // it.
                ObjectCopier.CopyObject(row, added);
            }

            // Writes the two seeded rows. Their amounts, 100 and -100, leave journal 40 at zero
            // before the void.
            await journal.UpdateAsync();
        }

        var vm = VoidingCheck1001(conn);

        // A fresh list, so index 0 below is the first message of this command.
        ShownMessages.Capture = [];
        await vm.VoidChecksCommand.ExecuteAsync(null);
        Assert.Equal("The selected payments were successfully voided.", ShownMessages.Capture[0]);

        using var gl = new WahooTable<GLTrans>(conn);
        await gl.PrepareWahooQueryAndReadResults("SELECT * FROM GLTrans WHERE JrnlNbr = 40 ORDER BY JrnlLine");
        // Four rows: the two seeded ones plus the PAY and CA reversals.
        Assert.Equal(4, gl.Rows.Count);
        // Traced: 100 - 100 from the seed, then -100 + 100 from the reversals, which gives 0.
        Assert.Equal(0m, gl.Rows.Sum(r => r.Amount ?? 0));
        // The reversals are found by a description holding the void date as MM/dd/yyyy.
        var voids = gl.Rows.Where(r => r.Description == "#VOID-03/05/2026").ToList();
        // The order follows JrnlLine. Each reversal negates its original: PAY 100 becomes -100 and
        // CA -100 becomes 100.
        Assert.Equal([("PAY", "202", -100m), ("CA", "001", 100m)], voids.Select(r => (r.SOEType!, r.Acct2!, r.Amount!.Value)));
        Assert.All(voids, r => Assert.Equal(new DateTime(2026, 3, 5), r.EffDate));
        Assert.Null(voids.Single(r => r.SOEType == "CA").CheckNbr);
        // The original PAY row is the one still at +100, and its description is rewritten to start
        // with the void marker.
        Assert.StartsWith("#VOID- Original", gl.Rows.Single(r => r.SOEType == "PAY" && r.Amount == 100m).Description);
    }

    [Fact]
    public async Task A_journal_that_cannot_be_loaded_shows_the_void_failed_message()
    {
        // A connection to a port nothing listens on: reading the check's journal fails.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 lets the OS pick a free port, and stopping the listener right away leaves nothing
        // listening on it.
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var conn = new PortalSqlCalls("127.0.0.1", port) { AccessToken = PortalSqlCalls.MakeTokenCode(DateTime.Now, 1, 1) };
        var vm = VoidingCheck1001(conn);

        ShownMessages.Capture = [];
        await vm.VoidChecksCommand.ExecuteAsync(null);
        // The whole list is compared, so the error must be the only message and no success message
        // may appear.
        Assert.Equal(["An error occurred while attempting to void the selected payments."], ShownMessages.Capture);
    }
}
