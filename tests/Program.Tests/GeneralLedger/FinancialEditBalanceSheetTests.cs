using System.Threading.Tasks;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.HrCustomers;
using Program.Tests.SharedCode;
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
        await conn.ExecuteNonQueryAsync($"CREATE TABLE GLAccts (AutoIncrementID INTEGER PRIMARY KEY AUTOINCREMENT, {InvoicePostTests.Segments()}, " +
            "AcctName NVARCHAR(40), AcctType NVARCHAR(1), AcctContent NVARCHAR(3))");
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
}
