using System;
using System.Reflection;
using System.Threading.Tasks;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.Payroll;

/// <summary>
/// Deduction addresses: a new address the user adds and leaves untouched counts as pending, so leaving it
/// (here the refresh) asks about unsaved changes.
/// </summary>
public class AddressPendingTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public AddressPendingTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task A_new_address_left_untouched_counts_as_pending()
    {
        using var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync(
            "CREATE TABLE Address (AddressId INTEGER PRIMARY KEY AUTOINCREMENT, AddressCode NVARCHAR(10), Name NVARCHAR(40), Category INT)");
        await conn.ExecuteNonQueryAsync("INSERT INTO Address (AddressCode, Name, Category) VALUES ('UNION', 'Local 12', 2)");

        // What OnLoadedAsync does for the deduction addresses (its base needs a window): category 2, then the refresh.
        var vm = new AddressViewModel { WahooConnection = conn, IsPayrollAddress = true, State = "Search" };
        typeof(AddressViewModel).GetProperty("Category", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(vm, 2);
        vm.WahooTableConfiguration(vm.AddressTable);
        ShownMessages.Capture = [];
        await vm.OnRefreshAsync(false);

        // Add, then Refresh without typing anything: the blank address is asked about.
        await vm.OnAddAsync();
        await DispatcherWork.Idle();
        await vm.OnRefreshAsync(false);

        Assert.Equal(["There are unsaved changes on this record. Would you like to save those changes now?"], ShownMessages.Capture);
    }
}
