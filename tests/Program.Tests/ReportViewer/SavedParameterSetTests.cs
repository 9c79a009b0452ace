using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DravelorReportViewer.Helpers;
using DravelorReportViewer.Interfaces;
using DravelorReportViewer.Model;
using DravelorReportViewer.ViewModel;
using Program.Tests.SharedCode;
using WahooORM;
using Xunit;

namespace Program.Tests.ReportViewer;

/// <summary>
/// Saved parameter sets through SavedParameterHeader/Detail against the CogPortal stand-in. The
/// viewer's own reload methods run on a view model made without its constructor, whose window
/// parts need WPF.
/// </summary>
internal sealed class AnswerYes : IMessageBoxService
{
    public MsgBoxResult ShowWithResult(object ownerWindow, string message, string title, MsgBoxButton button, MsgBoxImage image) => MsgBoxResult.Yes;
}

public class SavedParameterSetTests : IClassFixture<CogPortalFixture>
{
    private const int ReportId = 42;
    private const int Me = 7;
    private readonly CogPortalFixture _portal;

    public SavedParameterSetTests(CogPortalFixture portal) => _portal = portal;

    private static async Task Run(ReportViewerViewModel vm, string method, params object[] args) =>
        await (Task)typeof(ReportViewerViewModel).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(vm, args)!;

    private static async Task<List<CrystalRangeParameterItem>> LoadValues(ReportViewerViewModel vm, string name, int headerId) =>
        await (Task<List<CrystalRangeParameterItem>>)typeof(ReportViewerViewModel)
            .GetMethod("LoadParameterValues", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(vm, [name, headerId])!;

    private ReportViewerViewModel NewViewModel(ISqlInterfaceCalls conn)
    {
        var vm = (ReportViewerViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ReportViewerViewModel));
        vm.WahooConnection = conn;
        vm.CurrentReportDetail = new ReportDetail { ReportId = ReportId };
        GlobalStorage.Instance.GlobalUser = new Users { UserId = Me };
        return vm;
    }

    private static async Task<SavedParameterHeader> SaveSet(ReportViewerViewModel vm, int userId, string name, bool shared, params SavedParameterDetail[] details)
    {
        // As SaveParameterSetAsync: the header first, so its key exists for the detail rows.
        var header = vm.SavedParameterList.NewRow();
        header.Name = name;
        header.ReportId = ReportId;
        header.UserId = userId;
        header.IsShared = shared;
        await vm.SavedParameterList.UpdateAsync();
        header.ParameterDetails = new WahooTable<SavedParameterDetail> { PortalInterfaceCalls = vm.WahooConnection };
        await header.ParameterDetails.PrepareReadAsync("select * from SavedParameterDetail where ParamDetailId = -1", "SavedParameterDetail");
        foreach (var d in details)
        {
            var row = header.ParameterDetails.NewRow(true);
            (row.ParameterName, row.StartText, row.EndText, row.NoStartCheck, row.NoEndCheck, row.Count, row.SavedParamHeaderId) =
                (d.ParameterName, d.StartText, d.EndText, d.NoStartCheck, d.NoEndCheck, d.Count, header.SavedParamHeaderId);
        }
        await header.ParameterDetails.UpdateAsync();
        return header;
    }

    private async Task<PortalSqlCalls> CreateTables()
    {
        var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS SavedParameterHeader (SavedParamHeaderId INTEGER PRIMARY KEY AUTOINCREMENT, " +
            "UserId INT, ReportId INT, Name NVARCHAR(50), IsShared BIT)");
        await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS SavedParameterDetail (ParamDetailId INTEGER PRIMARY KEY AUTOINCREMENT, " +
            "SavedParamHeaderId INT, ParameterName NVARCHAR(50), StartText NVARCHAR(255), EndText NVARCHAR(255), " +
            "NoStartCheck BIT, NoEndCheck BIT, Count INT)");
        await conn.ExecuteNonQueryAsync("DELETE FROM SavedParameterDetail");
        await conn.ExecuteNonQueryAsync("DELETE FROM SavedParameterHeader");
        return conn;
    }

    [Fact]
    public async Task Deleting_an_own_set_removes_its_header_and_detail_rows()
    {
        using var conn = await CreateTables();
        var saving = NewViewModel(conn);
        await Run(saving, "LoadSavedParametersFromDb");
        await SaveSet(saving, Me, "Month end", false,
            new SavedParameterDetail { ParameterName = "Vendor", StartText = "A", EndText = "B" },
            new SavedParameterDetail { ParameterName = "Year", StartText = "2024", EndText = "2024" });
        var vm = NewViewModel(conn);
        vm.MessageBoxService = new AnswerYes();
        await Run(vm, "LoadSavedParametersFromDb");

        await Run(vm, "DeleteSavedParameterSetAsync", vm.SavedParameterList.Rows.Single());

        Assert.Equal(0, await conn.ExecuteScalerAsync<int>("SELECT COUNT(*) FROM SavedParameterHeader"));
        Assert.Equal(0, await conn.ExecuteScalerAsync<int>("SELECT COUNT(*) FROM SavedParameterDetail"));
        Assert.False(vm.CurrentReportDetail.HasParameters);
    }

    [Fact]
    public async Task Any_user_may_share_a_set_but_only_its_owner_can_unshare_it()
    {
        using var conn = await CreateTables();
        var vm = NewViewModel(conn);
        await Run(vm, "LoadSavedParametersFromDb");
        await SaveSet(vm, 8, "Theirs", true);
        await SaveSet(vm, Me, "Mine", false);
        // The list re-reads itself after each write (AutoRefresh), so sets are taken from it as the window does.
        SavedParameterHeader Row(string name) => vm.SavedParameterList.Rows.Single(r => r.Name == name);
        Task<bool> Shared(string name) => conn.ExecuteScalerAsync<bool>($"SELECT IsShared FROM SavedParameterHeader WHERE Name = '{name}'");

        await Run(vm, "ShareSavedParameterSetAsync", Row("Theirs"));
        await Run(vm, "ShareSavedParameterSetAsync", Row("Mine"));
        Assert.True(await Shared("Theirs"));
        Assert.True(await Shared("Mine"));

        await Run(vm, "ShareSavedParameterSetAsync", Row("Mine"));
        Assert.False(await Shared("Mine"));
    }

    [Fact]
    public async Task Saved_set_is_reloaded_with_its_values_and_other_users_private_sets_stay_hidden()
    {
        using var conn = await CreateTables();

        var saving = NewViewModel(conn);
        await Run(saving, "LoadSavedParametersFromDb");
        var mine = await SaveSet(saving, Me, "Year end", false,
            new SavedParameterDetail { ParameterName = "Vendor", StartText = "A100", EndText = "M999", NoEndCheck = true, Count = 0 });
        await SaveSet(saving, 8, "Theirs shared", true);
        await SaveSet(saving, 8, "Theirs private", false);

        var loading = NewViewModel(conn);
        await Run(loading, "LoadSavedParametersFromDb");

        Assert.Equal(new[] { "Theirs shared", "Year end" }, loading.SavedParameterList.Rows.Select(r => r.Name).OrderBy(n => n));
        var reloaded = loading.SavedParameterList.Rows.Single(r => r.Name == "Year end");
        Assert.True(reloaded.CanDelete && reloaded.CanShare);
        Assert.False(loading.SavedParameterList.Rows.Single(r => r.Name == "Theirs shared").CanDelete);
        Assert.Single(reloaded.ParameterDetails.Rows);

        var values = await LoadValues(loading, "Vendor", mine.SavedParamHeaderId);
        var item = Assert.Single(values);
        Assert.Equal(("A100", "M999", false, true), (item.StartText, item.EndText, item.NoStartCheck, item.NoEndCheck));
    }
}
