/*
 * Tests account renumbering against the shared portal fixture database. ConnectAsync makes the
 * chart, ledger and every table holding account segments, and seeds a five-account chart, two
 * transactions and one Post row; LoadChartAsync and Dialog rebuild the chart and the renumber
 * dialog without their WPF paths. The first test runs the update and backfill SQL together, then
 * reloads the chart to check the new parent. The second recreates GLAccts on its own and drops it
 * afterwards, so ConnectAsync's plain CREATE TABLE can run again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Common;
using WelraBex.Modules.GeneralLedger;
using Xunit;

namespace Program.Tests.GeneralLedger;

/// <summary>
/// Renumbering an account (AccountDuplicate in mode 2): the statements GlAcctData builds move the
/// account and its branch in GLAccts and re-point the ledger and posting rows, and the view model's
/// backfill adds the new number's missing parent, copied from the old parent. The command itself
/// asks for a Yes/No confirmation first, so it is followed here from the statements it runs.
/// </summary>
public class AccountChangeTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public AccountChangeTests(CogPortalFixture portal) => _portal = portal;

    /// <summary>
    /// Builds eight segment columns from a prefix, for example "Acct" gives "Acct1 NVARCHAR(10),
    /// ..., Acct8 NVARCHAR(10)".
    /// </summary>
    private static string Segments(string prefix) => string.Join(", ", Enumerable.Range(1, 8).Select(i => $"{prefix}{i} NVARCHAR(10)"));

    private async Task<PortalSqlCalls> ConnectAsync()
    {
        var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync("CREATE TABLE GLAccts (AutoIncrementID INTEGER PRIMARY KEY AUTOINCREMENT, " + Segments("Acct") +
            ", AcctName NVARCHAR(40), AcctType NVARCHAR(1), AcctContent NVARCHAR(3), MiscCode NVARCHAR(10), MiscDescription NVARCHAR(40), " +
            "MiscNumber DECIMAL(18,2), RetiredAccount BIT, RetiredDate DATETIME, AccountLevel INT, Act51LineId INT, Act51Category INT, ScannerCode NVARCHAR(20))");
        await conn.ExecuteNonQueryAsync("CREATE TABLE GLTrans (TransactionId INTEGER PRIMARY KEY AUTOINCREMENT, " + Segments("Acct") +
            ", Amount DECIMAL(18,2), ChangedDate DATETIME, ChangedBy NVARCHAR(40))");
        // Each of these tables has only the eight Acct segments, so a renumber that re-points them
        // can be checked by reading those columns.
        foreach (var table in new[] { "Customers", "PRTypes", "VendFile", "APPay", "APPrepay", "BnkTypes", "Post" })
        {
            await conn.ExecuteNonQueryAsync($"CREATE TABLE {table} (Id INTEGER PRIMARY KEY AUTOINCREMENT, {Segments("Acct")})");
        }
        // Billing codes and fixed assets hold two account references each, so both segment sets
        // get columns.
        await conn.ExecuteNonQueryAsync($"CREATE TABLE BillingCodes (Id INTEGER PRIMARY KEY AUTOINCREMENT, {Segments("DRAcct")}, {Segments("CRAcct")})");
        await conn.ExecuteNonQueryAsync($"CREATE TABLE FixedAss (Id INTEGER PRIMARY KEY AUTOINCREMENT, {Segments("DebitAcct")}, {Segments("CreditAcct")})");
        await conn.ExecuteNonQueryAsync($"CREATE TABLE Inventor (Id INTEGER PRIMARY KEY AUTOINCREMENT, {Segments("CreditAcct")})");

        // The chart has fund 101, two level-2 accounts (200 Roads, 210 Bridges) and one level-3
        // child under each, both numbered 300.
        await conn.ExecuteNonQueryAsync("INSERT INTO GLAccts (Acct1, Acct2, Acct3, AcctName, AcctType) VALUES " +
            "('101', NULL, NULL, 'General', NULL), ('101', '200', NULL, 'Roads', 'E'), ('101', '200', '300', 'Gravel', 'E'), " +
            "('101', '210', NULL, 'Bridges', 'E'), ('101', '210', '300', 'Decks', 'E')");
        // Amount tells the two transactions apart: 40 is on 101-200-300, 60 on 101-210-300.
        await conn.ExecuteNonQueryAsync("INSERT INTO GLTrans (Acct1, Acct2, Acct3, Amount) VALUES " +
            "('101', '200', '300', 40), ('101', '210', '300', 60)");
        await conn.ExecuteNonQueryAsync("INSERT INTO Post (Acct1, Acct2, Acct3) VALUES ('101', '200', '300')");
        return conn;
    }

    // What GlAcctData.LoadDataAsync does (read, then build the tree); that method's error path names WPF's
    // Application, which this WPF-free project lacks, so the JIT can't compile it here.
    internal static async Task<GlAcctData> LoadChartAsync(PortalSqlCalls conn)
    {
        var chart = new GlAcctData(NullLogger<GlAcctData>.Instance);
        chart.AccountTable.PortalInterfaceCalls = conn;
        // Rows are read sorted by all eight segments, so each parent comes before its children
        // when the tree is built.
        await chart.AccountTable.PrepareWahooQueryAndReadResults("select * from GLAccts order by acct1,acct2,acct3,acct4,acct5,acct6,acct7,acct8");
        // The private tree builder is called directly with the rows just read.
        typeof(GlAcctData).GetMethod("InitializeGlAcctTree", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(chart, [chart.AccountTable.Rows]);
        return chart;
    }

    // The renumber dialog's view model, holding the loaded chart and the new number typed in its boxes.
    private static AccountDuplicateViewModel Dialog(GlAcctData chart, params string[] newNumber)
    {
        // The dialog is made without running its constructor, so only the chart field and the
        // typed numbers are set.
        var vm = (AccountDuplicateViewModel)RuntimeHelpers.GetUninitializedObject(typeof(AccountDuplicateViewModel));
        typeof(AccountDuplicateViewModel).GetField("_glAcctData", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(vm, chart);
        // The new number is padded with empty strings to eight boxes: "101", "250", "300" becomes
        // those three plus five empties.
        vm.NewAccountNumbers = new ObservableCollection<string>(newNumber.Concat(Enumerable.Repeat(string.Empty, 8 - newNumber.Length)));
        return vm;
    }

    /// <summary>
    /// Calls the private builder of the SQL that adds the new number's missing parents; the result
    /// is appended to the update SQL.
    /// </summary>
    private static string Backfill(AccountDuplicateViewModel vm, int levelIndex, GLAccts original) =>
        (string)typeof(AccountDuplicateViewModel).GetMethod("GetBackfillAccountsQuery", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(vm, [levelIndex, original])!;

    [Fact]
    public async Task Renumbering_re_points_the_branch_transactions_and_adds_the_missing_parent()
    {
        using var conn = await ConnectAsync();
        var chart = await LoadChartAsync(conn);
        var gravel = chart.GetGlAcctsFromId(chart.GetAccountId("101", "200", "300", null, null, null, null, null));

        // 101-200-300 becomes 101-250-300: 101-250 doesn't exist yet.
        var vm = Dialog(chart, "101", "250", "300");
        string[] original = [gravel.Acct1, gravel.Acct2, gravel.Acct3, gravel.Acct4, gravel.Acct5, gravel.Acct6, gravel.Acct7, gravel.Acct8];
        // Update and backfill run as one batch, with level index 2 for the three-segment Gravel
        // account.
        await conn.ExecuteNonQueryAsync(GlAcctData.GetAccountSqlUpdateString(original, vm.NewAccountNumbers.ToArray()) + Backfill(vm, 2, gravel));

        using var trans = new WahooTable<GLTrans>(conn);
        await trans.PrepareWahooQueryAndReadResults("SELECT * FROM GLTrans ORDER BY Amount");
        // Sorted by Amount, the 40 row is the renumbered one, while the 60 row under 210 keeps its
        // number.
        Assert.Equal(["101-250-300", "101-210-300"], trans.Rows.Select(r => $"{r.Acct1}-{r.Acct2}-{r.Acct3}"));
        // Only the rewritten transaction gets a ChangedBy stamp starting with "MT:"; the untouched
        // row stays null.
        Assert.StartsWith("MT:", trans.Rows[0].ChangedBy);
        Assert.Null(trans.Rows[1].ChangedBy);
        // The Post row that pointed at 101-200-300 now carries the new level-2 segment.
        Assert.Equal("250", Convert.ToString(await conn.ExecuteScalerAsync("SELECT Acct2 FROM Post")));

        // The chart is reloaded so the backfilled 101-250 row can be found by its number.
        chart = await LoadChartAsync(conn);
        var parent = chart.GetGlAcctsFromId(chart.GetAccountId("101", "250", null, null, null, null, null, null));
        // The new parent copies its name and type from the old parent 101-200.
        Assert.Equal(("Roads", "E"), (parent?.AcctName, parent?.AcctType));
        // The old parent 101-200 is left in place after its child moves.
        Assert.NotNull(chart.GetAccountId("101", "200", null, null, null, null, null, null));

        // A change at level 2 carries the whole branch, and the fund's own account already exists.
        var bridges = chart.GetGlAcctsFromId(chart.GetAccountId("101", "210", null, null, null, null, null, null));
        vm = Dialog(chart, "101", "220");
        // Moving Bridges to 101-220 needs no backfill, because its only parent, fund 101, already
        // exists, so the query is empty.
        Assert.Equal(string.Empty, Backfill(vm, 1, bridges));
        await conn.ExecuteNonQueryAsync(GlAcctData.GetAccountSqlUpdateString(["101", "210", null, null, null, null, null, null], vm.NewAccountNumbers.ToArray()));
        // Two rows now have Acct2 220: Bridges and its child Decks, showing the branch moved
        // together.
        Assert.Equal(2, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT COUNT(*) FROM GLAccts WHERE Acct2 = '220'")));
        Assert.Equal("220", Convert.ToString(await conn.ExecuteScalerAsync("SELECT Acct2 FROM GLTrans WHERE Amount = 60")));
    }

    [Fact]
    public async Task Updating_accounts_passes_over_an_empty_middle_segment_and_adds_the_missing_parent()
    {
        using var conn = _portal.Connect();
        // The class fixture is shared, so GLAccts from the other test may already exist and would
        // make the CREATE fail.
        await conn.ExecuteNonQueryAsync("DROP TABLE IF EXISTS GLAccts");
        await conn.ExecuteNonQueryAsync("CREATE TABLE GLAccts (AutoIncrementID INTEGER PRIMARY KEY AUTOINCREMENT, " + Segments("Acct") +
            ", AcctName NVARCHAR(40), AcctType NVARCHAR(1), AcctContent NVARCHAR(3), MiscCode NVARCHAR(10), MiscDescription NVARCHAR(40), " +
            "MiscNumber DECIMAL(18,2), RetiredAccount BIT, RetiredDate DATETIME, AccountLevel INT, Act51LineId INT, Act51Category INT, ScannerCode NVARCHAR(20))");
        // The finally block drops the table even when an assertion fails, so a later ConnectAsync
        // can create it again.
        try
        {
            // 101--300 has no level 2; 101-200-310 lacks its parent 101-200.
            await conn.ExecuteNonQueryAsync("INSERT INTO GLAccts (Acct1, Acct2, Acct3, AcctName) VALUES " +
                "('101', NULL, NULL, 'General'), ('101', NULL, '300', 'Gravel'), ('101', '200', '310', 'Salt')");

            // The Accounts screen's "update accounts and missing levels", once the user answers Yes.
            await GlAcctData.UpdateAccounts(conn).WaitAsync(TimeSpan.FromSeconds(30));

            using var accounts = new WahooTable<GLAccts>(conn);
            await accounts.PrepareWahooQueryAndReadResults("SELECT * FROM GLAccts ORDER BY AutoIncrementID");
            // Rows keep their insert order by id: 101--300 keeps its empty Acct2 and gets no added
            // parent, while 101-200-310's missing parent 101-200 is added last, named General like
            // the fund 101 account.
            Assert.Equal(["101--:General", "101--300:Gravel", "101-200-310:Salt", "101-200-:General"],
                accounts.Rows.Select(r => $"{r.Acct1}-{r.Acct2}-{r.Acct3}:{r.AcctName}"));
        }
        finally
        {
            await conn.ExecuteNonQueryAsync("DROP TABLE GLAccts");
        }
    }
}
