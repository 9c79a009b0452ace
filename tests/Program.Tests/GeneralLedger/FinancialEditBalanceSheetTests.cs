using System.Reflection;
using System.Threading.Tasks;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.DocumentManager;
using Program.Tests.HrCustomers;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Common;
using WelraBex.Modules.GeneralLedger;
using Xunit;

namespace Program.Tests.GeneralLedger;

/// <summary>
/// Financials edit budget (menu 162), balance-sheet tab: the account control under each tab's line
/// grid writes the picked account's id into the view model's SelectedAcctId (DataRecord is the view
/// model, AccountIdPath="SelectedAcctId"), and "Add account" puts that account on the selected line.
/// </summary>
// The chart's load copies the account levels in use from AppSettings, which the settings tests change.
[Collection("AppSettings")]
public class FinancialEditBalanceSheetTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public FinancialEditBalanceSheetTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task The_account_picked_in_the_assets_control_is_added_to_the_selected_line()
    {
        using var conn = _portal.Connect();
        await CreateGlAcctsAsync(conn);
        await conn.ExecuteNonQueryAsync("INSERT INTO GLAccts (Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, AcctName, AcctType) VALUES " +
            "('101', '001', '00', '0', '0', '0', '0', 'Cash', 'A')");
        var chart = new GlAcctData(NullLogger<GlAcctData>.Instance);
        await chart.LoadDataAsync(conn);
        var cashId = chart.GetAccountId("101", "001", "00", "0", "0", "0", "0", null)!.Value;

        // What the window's OnLoadedAsync sets up: the financial of fund 101, the control settings and the
        // picker record, then an assets line as the balance sheet load gives it.
        var vm = new FinancialEditViewModel(NullLogger<FinancialEditViewModel>.Instance, chart)
        {
            SelectedFinancial = new Financials { Fund = new Funds { FundNumber = "101" } },
            AccountControlSet = chart.AccountCtrlSettings.Copy(),
            GlAcctsRecord = new FdBalanceSheetLineItem(),
            BalanceSheetTabIndex = 0,
        };
        var line = new FdBalanceSheetLine { LineCategory = "A", LineName = "Current assets" };
        vm.AssetLinesTab.Add(line);
        vm.SelectedLine = line;

        // The control writes the picked id through reflection on its AccountIdPath.
        typeof(FinancialEditViewModel).GetProperty("SelectedAcctId")!.SetValue(vm, cashId);
        vm.AddAccountCommand.Execute(null);

        var item = Assert.Single(line.LineItems!);
        Assert.Equal(cashId, item.GlAcctId);
        Assert.Equal("Cash", item.LineItemName);
        Assert.Same(item, vm.SelectedLineItem);
        Assert.Equal(0, vm.SelectedAcctId);
    }

    [Fact]
    public async Task Removing_an_account_from_a_saved_line_counts_as_unsaved_work_on_close()
    {
        var vm = new FinancialEditViewModel(NullLogger<FinancialEditViewModel>.Instance, new GlAcctData(NullLogger<GlAcctData>.Instance))
        {
            UserCanDelete = true,
        };
        // An assets line as the balance sheet load leaves it: its own item list, and saved (unchanged).
        var cash = new FdBalanceSheetLineItem { GlAcctId = 1, LineItemName = "Cash" };
        var line = new FdBalanceSheetLine { LineCategory = "A", LineName = "Current assets" };
        line.LineItems = [cash];
        line.WahooModified = WahooRecordStatus.Loaded;
        vm.AssetLinesTab.Add(line);
        vm.SelectedLine = line;
        vm.SelectedLineItem = cash;

        ShownMessages.Capture = [];
        ShownMessages.Answer = 6; // Yes, delete the selected item.
        await vm.DeleteBalanceSheetLineSubvalueCommand.ExecuteAsync(null);
        ShownMessages.Answer = 7; // No, keep the window open.
        Assert.False(await vm.OnClosingAsync());

        Assert.Empty(line.LineItems);
        Assert.Equal(2, ShownMessages.Capture.Count);
        Assert.StartsWith("There are unsaved changes.", ShownMessages.Capture[1]);
    }

    [Fact]
    public async Task Closing_the_financials_list_right_after_loading_saved_financials_asks_nothing()
    {
        using var conn = _portal.Connect();
        await CreateGlAcctsAsync(conn);
        await conn.ExecuteNonQueryAsync("CREATE TABLE Funds (FundId INTEGER PRIMARY KEY AUTOINCREMENT, AccountLink INT)");
        await conn.ExecuteNonQueryAsync("CREATE TABLE Financials (FinancialId INTEGER PRIMARY KEY AUTOINCREMENT, FundId INT, FiscalYear DATETIME, " +
            "Description NVARCHAR(40), DetailMode BIT, Retired BIT, FringeRate DECIMAL(18,4))");
        await conn.ExecuteNonQueryAsync("INSERT INTO Funds (AccountLink) VALUES (0)");
        await conn.ExecuteNonQueryAsync("INSERT INTO Financials (FundId, FiscalYear, Description, DetailMode, Retired) VALUES (1, '2025-01-01', '2025 budget', 0, 0)");

        // What the window's OnLoadedAsync does before its grid load: both tables on the connection.
        var vm = new FinancialLoadNewViewModel(NullLogger<FinancialLoadNewViewModel>.Instance, new GlAcctData(NullLogger<GlAcctData>.Instance))
        {
            WahooConnection = conn,
            IsLoadedCompleted = true,
        };
        vm.WahooTableConfiguration(vm.FundsTable);
        vm.WahooTableConfiguration(vm.FinancialTable);
        await (Task)typeof(FinancialLoadNewViewModel).GetMethod("LoadGridDataAsync", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(vm, null)!;

        ShownMessages.Capture = [];
        Assert.True(await vm.OnClosingAsync());
        Assert.Empty(ShownMessages.Capture);
        Assert.False(Assert.Single(vm.FinancialTable.Rows).IsNewRecord());
    }

    private static Task CreateGlAcctsAsync(PortalSqlCalls conn) =>
        conn.ExecuteNonQueryAsync($"CREATE TABLE IF NOT EXISTS GLAccts (AutoIncrementID INTEGER PRIMARY KEY AUTOINCREMENT, {InvoicePostTests.Segments()}, " +
            "AcctName NVARCHAR(40), AcctType NVARCHAR(1), AcctContent NVARCHAR(3))");
}

/// <summary>
/// Financials edit budget (menu 162), "Add line" dialog on the expense tab of a financial in detail mode: the new
/// expense line takes the labor, equipment, material, voucher and misc amounts typed in the dialog.
/// </summary>
[Collection("AppSettings")]
public class FinancialAddLineTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public FinancialAddLineTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task A_new_expense_line_in_detail_mode_is_saved_with_its_detail_amounts()
    {
        using var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync($"CREATE TABLE GLAccts (AutoIncrementID INTEGER PRIMARY KEY AUTOINCREMENT, {InvoicePostTests.Segments()}, " +
            "AcctName NVARCHAR(40), AcctType NVARCHAR(1), AcctContent NVARCHAR(3))");
        await conn.ExecuteNonQueryAsync("INSERT INTO GLAccts (Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, AcctName, AcctType) VALUES " +
            "('101', '700', '1', '1', '1', '1', '1', 'Road work', 'X')");
        await conn.ExecuteNonQueryAsync("CREATE TABLE BalanceSheetLines (BalanceSheetLinesId INTEGER PRIMARY KEY AUTOINCREMENT, FinancialId INT, LineName NVARCHAR(40), LineCategory NVARCHAR(1), GlAcctsXml NVARCHAR(400))");
        await conn.ExecuteNonQueryAsync("CREATE TABLE Budget (BudgetId INTEGER PRIMARY KEY AUTOINCREMENT, GlAcctId INT, EffDate DATETIME, LaborAmt DECIMAL(18,2), " +
            "EquipAmt DECIMAL(18,2), MatAmt DECIMAL(18,2), VchAmt DECIMAL(18,2), MiscAmt DECIMAL(18,2), BudgetAmt DECIMAL(18,2), IsOriginal BIT, IsExpense BIT, FinancialId INT, LineNum INT)");
        var chart = await AccountChangeTests.LoadChartAsync(conn);
        var roadWork = chart.GetAccountId("101", "700", "1", "1", "1", "1", "1", null)!.Value;

        // The editor as its load leaves it on the expense tab, and the dialog as its load and the account picker leave it.
        var editor = new FinancialEditViewModel(NullLogger<FinancialEditViewModel>.Instance, chart)
        {
            SelectedFinancial = new Financials { FinancialId = 1, DetailMode = true, Fund = new Funds { FundNumber = "101" } },
            SelectedMainTab = 1,
            fdbs = new FinancialData(conn, 1),
        };
        await editor.fdbs.LoadFinancialData(chart);
        editor.InitializeBudget();
        var dialog = new FinancialAddLineViewModel(NullLogger<FinancialAddLineViewModel>.Instance, chart)
        {
            Cbvm = editor,
            SelectedBudgetLine = new FdBudget(),
            SelectAcctId = roadWork,
            ExpenseAmount = 250m,
        };
        dialog.SelectedBudgetLine.Account = chart.GetGlAcctsFromId(roadWork);
        dialog.NewAdjustment.LaborAmt = 100m;
        dialog.NewAdjustment.EquipAmt = 150m;

        // What the add command runs for an expense account on the expense tab.
        await dialog.CreateBudgetLine(true);

        using var saved = new WahooTable<Budget>(conn);
        await saved.PrepareWahooQueryAndReadResults("SELECT * FROM Budget");
        var row = Assert.Single(saved.Rows);
        Assert.Equal((roadWork, true, 250m, 100m, 150m), (row.GlAcctId, row.IsExpense, row.BudgetAmt, row.LaborAmt, row.EquipAmt));
    }
}
