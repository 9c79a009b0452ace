using System;
using System.Reflection;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.GeneralLedger;
using Xunit;

namespace Program.Tests.GeneralLedger;

/// <summary>
/// Year-end closing: the closing entries zero the revenue and expense accounts into each fund's
/// balance account, and the journal is only posted when it balances overall and within every fund.
/// </summary>
public class BalancesForwardTests
{
    private static readonly MethodInfo MakeClosingEntry =
        typeof(PostBalancesForwardViewModel).GetMethod("MakeClosingEntry", BindingFlags.NonPublic | BindingFlags.Static)!;

    private static GLAccts Account(int id, string fund, string acct2, string type) =>
        new() { AutoIncrementID = id, Acct1 = fund, Acct2 = acct2, AcctType = type };

    private static void Close(GlTransJournal journal, GLAccts account, decimal amount) =>
        MakeClosingEntry.Invoke(null, [journal, account, amount, new DateTime(2024, 12, 31)]);

    [Fact]
    public void Closing_entries_balance_only_when_each_fund_closes_into_its_own_balance_account()
    {
        using var journal = new GlTransJournal("CE", null!, 1);
        Close(journal, Account(1, "101", "400", "r"), 500m);    // revenue of fund 101 zeroed
        Close(journal, Account(2, "101", "700", "E"), -200m);   // expense of fund 101 zeroed
        Close(journal, Account(3, "101", "390", "F"), -300m);   // net into fund 101's balance

        Assert.Equal(0, journal.VerifyJournalBalance());
        Assert.Equal("R", journal._journalTable.Rows[0].AcctType);

        // The same net closed into another fund's balance account balances in total but not by fund.
        using var crossFund = new GlTransJournal("CE", null!, 1);
        Close(crossFund, Account(1, "101", "400", "R"), 500m);
        Close(crossFund, Account(4, "202", "390", "F"), -500m);

        Assert.Equal(2, crossFund.VerifyJournalBalance());
    }
}
