using Galteza.Data.Tables;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.Tools;
using Xunit;

namespace Program.Tests.EquipmentTools;

/// <summary>
/// Spread interest to drains (Tools): the preview journal gives each drain with a positive bank
/// balance a bank line and a revenue line, sharing the amount evenly or by balance among those
/// drains only, so the lines add up to the amount without a remainder forced onto the last drain.
/// </summary>
public class SpreadDrainInterestTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public SpreadDrainInterestTests(CogPortalFixture portal) => _portal = portal;

    private static Drains Drain(int id, decimal balance) => new()
    {
        DrainId = id,
        Name = "Drain " + id,
        BankAccountBalance = balance,
        ResolvedBankAccount = new GLAccts { AutoIncrementID = 10 + id, Acct1 = "201", Acct2 = "100" },
        ResolvedInterestRevenueAccount = new GLAccts { AutoIncrementID = 20 + id, Acct1 = "201", Acct2 = "401" },
    };

    [Theory]
    [InlineData(true, 0, 5, 5)]      // even: a drain with no balance takes no share
    [InlineData(false, -200, 3, 7)]  // by balance: a drain overdrawn takes no part in the total
    public async Task Preview_shares_the_amount_among_the_drains_with_a_positive_balance(bool evenly, int otherBalance,
        int firstShare, int lastShare)
    {
        using var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS GLTrans (TransactionId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), " +
            "JrnlNbr INT, JrnlLine INT, Acct1 NVARCHAR(10), Acct2 NVARCHAR(10), Amount DECIMAL(18,2), EffDate DATETIME, " +
            "Description NVARCHAR(50), AcctType NVARCHAR(1), Flag3 INT)");
        await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS JrnlDscr (JrnlDscrId INTEGER PRIMARY KEY AUTOINCREMENT, JrnlNbr INT, " +
            "SOE NVARCHAR(5), JrnlDescription NVARCHAR(50), PayrollID INT)");

        // What OnLoadedAsync (whose connection comes from the SQL Server settings) loads: the drains
        // whose accounts resolve, with their bank balances.
        var vm = new SpreadDrainInterestViewModel { WahooConnection = conn, AmountToSpread = 10m, SpreadEvenly = evenly, SpreadProp = !evenly };
        vm.FilteredDrainList.Add(Drain(1, 300m));
        vm.FilteredDrainList.Add(Drain(2, otherBalance));
        vm.FilteredDrainList.Add(Drain(3, 700m));

        await vm.PreviewJournalEntryCommand.ExecuteAsync(null);

        Assert.Equal([(decimal)firstShare, lastShare], vm.Transactions.Where(t => t.AcctType == "A").Select(t => t.Amount!.Value));
        Assert.Equal([(decimal)-firstShare, -lastShare], vm.Transactions.Where(t => t.AcctType == "R").Select(t => t.Amount!.Value));
        Assert.Equal([1, 1, 3, 3], vm.Transactions.Select(t => t.Flag3!.Value));
    }
}
