using System.Linq;
using System.Threading.Tasks;
using Program.Tests.SharedCode;
using WelraBex.Modules.GeneralLedger;
using Xunit;

namespace Program.Tests.GeneralLedger;

/// <summary>
/// What a financial statement is laid out from (FinancialData.LoadFinancialData, for a small chart
/// of seven-level accounts): a balance sheet line keeps only the accounts whose bottom-level
/// accounts match its category (an E or F line takes E and F accounts alike), and budget lines on
/// revenue or expense accounts get their account, the nearest name and their revenue/expense type.
/// The totals themselves are written by CreateFinancialResults, which can't run here: it shows its
/// busy overlay through WPF's Application, and its SQL is SQL Server's (a view, Month(), dates as text).
/// </summary>
[Collection("AppSettings")]
public class FinancialStatementDataTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public FinancialStatementDataTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task Balance_sheet_lines_keep_matching_accounts_and_budget_lines_take_the_nearest_name()
    {
        using var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync("CREATE TABLE GLAccts (AutoIncrementID INTEGER PRIMARY KEY AUTOINCREMENT, Acct1 NVARCHAR(10), Acct2 NVARCHAR(10), " +
            "Acct3 NVARCHAR(10), Acct4 NVARCHAR(10), Acct5 NVARCHAR(10), Acct6 NVARCHAR(10), Acct7 NVARCHAR(10), Acct8 NVARCHAR(10), AcctName NVARCHAR(40), AcctType NVARCHAR(1))");
        await conn.ExecuteNonQueryAsync("CREATE TABLE BalanceSheetLines (BalanceSheetLinesId INTEGER PRIMARY KEY AUTOINCREMENT, FinancialId INT, LineName NVARCHAR(40), LineCategory NVARCHAR(1), GlAcctsXml NVARCHAR(400))");
        await conn.ExecuteNonQueryAsync("CREATE TABLE Budget (BudgetId INTEGER PRIMARY KEY AUTOINCREMENT, GlAcctId INT, BudgetAmt DECIMAL(18,2), IsOriginal BIT, IsExpense BIT, FinancialId INT, LineNum INT)");
        // Ids 1-8 in insert order.
        await conn.ExecuteNonQueryAsync("INSERT INTO GLAccts (Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, AcctName, AcctType) VALUES " +
            "('101', '100', NULL, NULL, NULL, NULL, NULL, 'Cash', NULL), ('101', '100', '1', '1', '1', '1', '1', 'Cash in bank', 'A'), " +
            "('101', '200', '1', '1', '1', '1', '1', 'Payables', 'L'), ('101', '400', '1', '1', '1', '1', '1', 'Taxes', 'R'), " +
            "('101', '700', '1', '1', '1', NULL, NULL, 'Road work', NULL), ('101', '700', '1', '1', '1', '1', NULL, NULL, NULL), " +
            "('101', '700', '1', '1', '1', '1', '1', NULL, 'X'), ('101', '300', '1', '1', '1', '1', '1', 'Equity', 'E')");
        await conn.ExecuteNonQueryAsync("INSERT INTO BalanceSheetLines (FinancialId, LineName, LineCategory, GlAcctsXml) VALUES " +
            "(1, 'Current assets', 'A', '<ArrayOfInt><int>1</int><int>3</int><int>4</int></ArrayOfInt>'), " +
            "(1, 'Fixed assets', 'F', '<ArrayOfInt><int>7</int><int>8</int></ArrayOfInt>')");
        await conn.ExecuteNonQueryAsync("INSERT INTO Budget (GlAcctId, BudgetAmt, IsOriginal, IsExpense, FinancialId, LineNum) VALUES " +
            "(4, 900, 1, 0, 1, 1), (7, 500, 1, 1, 1, 2), (2, 100, 1, 0, 1, 3), (4, 50, 1, 0, 2, 1)");

        var chart = await AccountChangeTests.LoadChartAsync(conn);
        var data = new FinancialData(conn, 1);
        await data.LoadFinancialData(chart);

        Assert.Equal(["Cash"], data.BalanceSheetTable.Rows[0].LineItems.Select(i => i.LineItemName));
        Assert.Equal([8], data.BalanceSheetTable.Rows[1].LineItems.Select(i => i.GlAcctId ?? 0));
        Assert.Equal([("Taxes", "R"), ("Road work", "X"), (null, null)],
            data.BudgetTable.Rows.Select(b => (b.Name, b.DisplayType)));
        Assert.Null(data.BudgetTable.Rows[2].Account);
    }
}
