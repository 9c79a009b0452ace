/*
 * Builds the Post, GLTrans and JrnlDscr tables on the fixture's connection, writes two-line GJ
 * journals through PostJournal, and checks both outcomes of posting. Balanced journal 7 is saved
 * with UpdateAsync, scores 0 on VerifyPostJournalBalance and is committed, and its GLTrans rows
 * and JrnlDscr description are then read back. Journal 8 is left 50 out of balance and must fail
 * both the balance check and SaveGlTransJournal.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Galteza.Data.Tables;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Common;
using Xunit;

namespace Program.Tests.GeneralLedger;

/// <summary>
/// GL posting (GeneralLedgerPost → CogPostBaseViewModel.CommitJournal → PostJournal): a balanced journal's
/// Post rows become GLTrans rows with the journal's description; an out-of-balance journal is refused.
/// </summary>
public class GeneralLedgerPostTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public GeneralLedgerPostTests(CogPortalFixture portal) => _portal = portal;

    /// <summary>
    /// Post and GLTrans share these columns. ConnectAsync turns TransactionId into GLTrans's
    /// autoincrement key, while Post keys on its own PostTransactionId.
    /// </summary>
    private const string TransColumns = "TransactionId INT, SOE NVARCHAR(5), JrnlNbr INT, JrnlLine INT, Acct1 NVARCHAR(10), " +
                                        "Acct2 NVARCHAR(10), Amount DECIMAL(18,2), EffDate DATETIME, Description NVARCHAR(50)";

    private async Task<PortalSqlCalls> ConnectAsync()
    {
        var conn = _portal.Connect();
        // IF NOT EXISTS lets ConnectAsync run against a database that already holds these tables
        // without failing.
        await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS Post (PostTransactionId INTEGER PRIMARY KEY AUTOINCREMENT, " + TransColumns + ")");
        await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS GLTrans (" + TransColumns.Replace("TransactionId INT", "TransactionId INTEGER PRIMARY KEY AUTOINCREMENT") + ")");
        await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS JrnlDscr (JrnlDscrId INTEGER PRIMARY KEY AUTOINCREMENT, JrnlNbr INT, SOE NVARCHAR(5), JrnlDescription NVARCHAR(50), PayrollID INT)");
        return conn;
    }

    // PostJournal's constructor takes an optional message-owner Window; called by reflection with none so
    // this WPF-free test project needs no PresentationFramework reference.
    private static PostJournal NewJournal(ISqlInterfaceCalls conn) =>
        (PostJournal)Activator.CreateInstance(typeof(PostJournal), 1, conn, null, MenuId.None)!;

    /// <summary>
    /// Fills one row from NewRow with source GJ and an effective date of 31 March 2026; the caller
    /// picks the journal, fund, account and signed amount.
    /// </summary>
    private static void Line(PostJournal journal, int jrnlNbr, string fund, string acct, decimal amount)
    {
        var row = journal.PostJournalTable.NewRow();
        row.SOE = "GJ";
        row.JrnlNbr = jrnlNbr;
        row.Acct1 = fund;
        row.Acct2 = acct;
        row.Amount = amount;
        row.EffDate = new DateTime(2026, 3, 31);
    }

    [Fact]
    public async Task Balanced_journal_moves_post_rows_to_gltrans_and_unbalanced_one_is_refused()
    {
        using var conn = await ConnectAsync();
        using var journal = NewJournal(conn);
        Line(journal, 7, "101", "100", 250m);
        Line(journal, 7, "101", "400", -250m);
        await journal.PostJournalTable.UpdateAsync();

        Assert.Equal(0, journal.VerifyPostJournalBalance());
        // The description given here is the text the JrnlDscr query below expects to find for
        // journal 7.
        await journal.CommitJournalAsync(0, 7, "GJ 3/31/2026", "GJ", null);

        using var gl = new WahooTable<GLTrans>(conn);
        // Ordering by Amount fixes the order as -250 then 250, so the array comparison is stable.
        await gl.PrepareWahooQueryAndReadResults("SELECT * FROM GLTrans WHERE SOE = 'GJ' AND JrnlNbr = 7 ORDER BY Amount");
        Assert.Equal(new decimal?[] { -250m, 250m }, gl.Rows.Select(r => r.Amount));
        Assert.Equal("GJ 3/31/2026", Convert.ToString(await conn.ExecuteScalerAsync("SELECT JrnlDescription FROM JrnlDscr WHERE JrnlNbr = 7")));

        // Out of balance in total: refused by the commit check (1) and by the GLTrans save.
        using var unbalanced = NewJournal(conn);
        // 250 against -200 leaves the journal 50 out of balance, which VerifyPostJournalBalance
        // reports as 1.
        Line(unbalanced, 8, "101", "100", 250m);
        Line(unbalanced, 8, "101", "400", -200m);
        Assert.Equal(1, unbalanced.VerifyPostJournalBalance());
        // ThrowsAsync<Exception> passes only when the thrown type is exactly Exception, not a
        // derived type.
        var refusal = await Assert.ThrowsAsync<Exception>(() => unbalanced.SaveGlTransJournal("GJ", 0, "GJ"));
        Assert.Equal("Out of balance", refusal.Message);
    }
}
