/*
 * Tests saving, listing, sharing, deleting and reloading saved parameter sets through view models
 * built by the viewer's real constructor over a portal connection. NewViewModel builds a view
 * model and loads the report's sets, SaveSet fills the parameter list and runs the Save command,
 * and Run and LoadValues reach private async steps by reflection.
 * GlobalStorage.Instance.GlobalUser is process-wide state: the helpers switch it to act as another
 * user and set it back to Me afterwards. CreateTables empties both tables at the start of each
 * test, because the fixture's database lives for the whole class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading.Tasks;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using DravelorReportViewer.Helpers;
using DravelorReportViewer.Interfaces;
using DravelorReportViewer.Model;
using DravelorReportViewer.ViewModel;
using Galteza.Data.Common;
using Program.Tests.SharedCode;
using WahooORM;
using Xunit;

namespace Program.Tests.ReportViewer;

/// <summary>
/// Saved parameter sets through SavedParameterHeader/Detail against the CogPortal stand-in, on view models made by
/// the viewer's constructor: a set is saved by the Save command (SaveParameterSetAsync) from the parameters marked
/// for saving, the save dialog answered Save. Loading the list, deleting, sharing and reloading values are the
/// viewer's private steps, which its window reaches through the loaded Crystal report.
/// </summary>
internal sealed class AnswerYes : IMessageBoxService
{
    /// <summary>
    /// Every message box is answered Yes, so confirmations such as the delete prompt go ahead.
    /// </summary>
    public MsgBoxResult ShowWithResult(object ownerWindow, string message, string title, MsgBoxButton button, MsgBoxImage image) => MsgBoxResult.Yes;
}

/// <summary>The save dialog: records the window asked for; the user names the set and presses Save (true).</summary>
public class SaveDialogAnswered : DispatchProxy
{
    /// <summary>
    /// One entry per window request: the name of the single generic type argument of the called
    /// method.
    /// </summary>
    public List<string> Shown { get; } = [];

    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
        // Single throws unless the called method has exactly one generic argument, so any other
        // call on the service fails the test.
        Shown.Add(targetMethod.GetGenericArguments().Single().Name);
        // The boxed true is what the caller receives, so the dialog reads as confirmed.
        return (bool?)true;
    }
}

/// <summary>
/// A string range parameter the user marked for saving, holding its range as its control would. Show names WPF's
/// UserControl, which this project can't compile against, so it is added at run time (<see cref="Create"/>).
/// </summary>
public abstract class MarkedRangeParameter : ReportViewerParameter
{
    /// <summary>
    /// Built once per process on first use: a public sealed subclass with a default constructor and
    /// a Show taking the collection by reference. Type.GetType is told to throw, so the test fails
    /// at once if PresentationFramework can't be loaded.
    /// </summary>
    private static readonly Lazy<Type> WithShow = new(() =>
    {
        var controls = typeof(ObservableCollection<>).MakeGenericType(Type.GetType("System.Windows.Controls.UserControl, PresentationFramework", true)!);
        var type = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("MarkedRangeParameter"), AssemblyBuilderAccess.Run)
            .DefineDynamicModule("MarkedRangeParameter").DefineType("MarkedRange", TypeAttributes.Public | TypeAttributes.Sealed, typeof(MarkedRangeParameter));
        type.DefineDefaultConstructor(MethodAttributes.Public);
        // Public and virtual, with the base's name and by-ref parameter, so it provides Show for
        // the emitted type; its body is only a return.
        type.DefineMethod(nameof(Show), MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(void), [controls.MakeByRefType()])
            .GetILGenerator().Emit(OpCodes.Ret);
        return type.CreateType();
    });

    /// <summary>
    /// Instances come only from the emitted type; the ParameterField carries just the name, which
    /// ParameterName and SaveParameter read.
    /// </summary>
    public static ReportViewerParameter Create(string name, CrystalRangeParameterItem range)
    {
        var parameter = (MarkedRangeParameter)Activator.CreateInstance(WithShow.Value)!;
        (parameter.CrystalParameter, parameter.Range) = (new ParameterField { Name = name }, range);
        return parameter;
    }

    public CrystalRangeParameterItem Range { get; set; }

    public override string ParameterName => CrystalParameter.Name;

    /// <summary>
    /// Starts true, which is what marks the parameter for saving.
    /// </summary>
    public override bool SaveCheck { get; set; } = true;

    public override CrystalRangeParameterItem GetParameterData() => Range;

    // As RvStringRangeParam.SaveParameter: one detail row holding the range.
    public override void SaveParameter(WahooTable<SavedParameterDetail> savedParamDetailTable, int parameterHeaderId)
    {
        // One row per range, linked to its header by parameterHeaderId; Count is 0 and the range's
        // flags and texts are copied as they stand.
        var row = savedParamDetailTable.NewRow(true);
        (row.Count, row.ParameterName, row.NoEndCheck, row.NoStartCheck, row.StartText, row.EndText, row.SavedParamHeaderId) =
            (0, CrystalParameter.Name, Range.NoEndCheck, Range.NoStartCheck, Range.StartText, Range.EndText, parameterHeaderId);
    }

    /// <summary>
    /// This and the members below throw, so a test fails at once if the save or load path reaches
    /// them.
    /// </summary>
    public override void ClearParameterData() => throw new NotSupportedException();

    public override void LoadParameter(List<CrystalRangeParameterItem> parameterValues) => throw new NotSupportedException();

    public override void LoadCrystalParameter() => throw new NotSupportedException();

    public override void SetFocus() => throw new NotSupportedException();

    public override bool UpdateCrystalParameter(ReportDocument theRptDocument, IMessageBoxService msgBoxService, object windowOwner, string connectionString) =>
        throw new NotSupportedException();

    public override void CheckForPassedInParameters(IEnumerable<string> passedParams) => throw new NotSupportedException();

    public override List<string> GetValueStrings() => throw new NotSupportedException();
}

// The viewer's constructor hands its database name on to StaticData (GlobalStorage.PassedDatabaseName).
[Collection("Application and connection statics")]
public class SavedParameterSetTests : IClassFixture<CogPortalFixture>
{
    /// <summary>
    /// Used both for the constructor and for CurrentReportDetail, so every saved set in these tests
    /// belongs to one report.
    /// </summary>
    private const int ReportId = 42;
    /// <summary>
    /// The default user; the tests use 8 as the other user.
    /// </summary>
    private const int Me = 7;
    private readonly CogPortalFixture _portal;

    public SavedParameterSetTests(CogPortalFixture portal) => _portal = portal;

    /// <summary>
    /// Looks up a private instance method by name and awaits the Task it returns; a misspelt name
    /// throws before anything is awaited.
    /// </summary>
    private static async Task Run(ReportViewerViewModel vm, string method, params object[] args) =>
        await (Task)typeof(ReportViewerViewModel).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(vm, args)!;

    /// <summary>
    /// LoadParameterValues, given a parameter name and a header key, yields that parameter's saved
    /// range items.
    /// </summary>
    private static async Task<List<CrystalRangeParameterItem>> LoadValues(ReportViewerViewModel vm, string name, int headerId) =>
        await (Task<List<CrystalRangeParameterItem>>)typeof(ReportViewerViewModel)
            .GetMethod("LoadParameterValues", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(vm, [name, headerId])!;

    // As the viewer's window makes it for a report and user, which then loads the report's saved sets (LoadData).
    private static async Task<ReportViewerViewModel> NewViewModel(ISqlInterfaceCalls conn, int userId = Me, IShowWindowService dialog = null)
    {
        // A fresh SaveDialogAnswered is used unless a test passes its own to inspect; the
        // connection and report detail are set before LoadSavedParametersFromDb runs.
        var vm = new ReportViewerViewModel(dialog ?? DispatchProxy.Create<IShowWindowService, SaveDialogAnswered>(), null, ReportId, string.Empty,
            false, false, false, false, null, StaticData.ReportDatabaseName, false)
        {
            WahooConnection = conn, CurrentReportDetail = new ReportDetail { ReportId = ReportId },
        };
        // The load runs as userId so it sees the sets as that user would; GlobalUser is then reset
        // to Me for later steps.
        GlobalStorage.Instance.GlobalUser = new Users { UserId = userId };
        await Run(vm, "LoadSavedParametersFromDb");
        GlobalStorage.Instance.GlobalUser = new Users { UserId = Me };
        return vm;
    }

    // The user (userId, whose viewer vm is) marks parameters for saving (a year range when none is given) and saves them under name,
    // then shares the set when asked to; answers the set's key.
    private static async Task<int> SaveSet(ReportViewerViewModel vm, ISqlInterfaceCalls conn, int userId, string name, bool shared, params ReportViewerParameter[] marked)
    {
        GlobalStorage.Instance.GlobalUser = new Users { UserId = userId };
        // The save reads its parameters from RvParameterList, so entries from an earlier save are
        // cleared first.
        vm.RvParameterList.Clear();
        vm.RvParameterList.AddRange(marked.Length > 0 ? marked : [MarkedRangeParameter.Create("Year", new CrystalRangeParameterItem { StartText = "2024", EndText = "2024" })]);
        vm.SavedParameterName = name;
        // Runs SaveParameterSetAsync, which asks the save dialog; SaveDialogAnswered answers Save.
        await vm.SaveParameterSet.ExecuteAsync(null);
        if (shared)
        {
            // The new set is looked up in SavedParameterList, which the save has already
            // refreshed.
            await vm.ShareSavedParameterSet.ExecuteAsync(vm.SavedParameterList.Rows.Single(r => r.Name == name));
        }

        GlobalStorage.Instance.GlobalUser = new Users { UserId = Me };
        // The key is read back by name, so set names must be unique within a test.
        return await conn.ExecuteScalerAsync<int>($"SELECT SavedParamHeaderId FROM SavedParameterHeader WHERE Name = '{name}'");
    }

    private async Task<PortalSqlCalls> CreateTables()
    {
        var conn = _portal.Connect();
        // AUTOINCREMENT gives each header its own SavedParamHeaderId, which detail rows carry to
        // link back to it.
        await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS SavedParameterHeader (SavedParamHeaderId INTEGER PRIMARY KEY AUTOINCREMENT, " +
            "UserId INT, ReportId INT, Name NVARCHAR(50), IsShared BIT)");
        await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS SavedParameterDetail (ParamDetailId INTEGER PRIMARY KEY AUTOINCREMENT, " +
            "SavedParamHeaderId INT, ParameterName NVARCHAR(50), StartText NVARCHAR(255), EndText NVARCHAR(255), " +
            "NoStartCheck BIT, NoEndCheck BIT, Count INT)");
        // Emptied at the start of every test so counts and single-row lookups see only that test's
        // rows.
        await conn.ExecuteNonQueryAsync("DELETE FROM SavedParameterDetail");
        await conn.ExecuteNonQueryAsync("DELETE FROM SavedParameterHeader");
        return conn;
    }


    [Fact]
    public async Task Deleting_an_own_set_removes_its_header_and_detail_rows()
    {
        using var conn = await CreateTables();
        // Saved as Me from one view model; a second one made after the save loads the set fresh,
        // as a new window would.
        await SaveSet(await NewViewModel(conn), conn, Me, "Month end", false,
            MarkedRangeParameter.Create("Vendor", new CrystalRangeParameterItem { StartText = "A", EndText = "B" }),
            MarkedRangeParameter.Create("Year", new CrystalRangeParameterItem { StartText = "2024", EndText = "2024" }));
        var vm = await NewViewModel(conn);
        vm.MessageBoxService = new AnswerYes();

        // Single works because only this set exists for the report.
        await Run(vm, "DeleteSavedParameterSetAsync", vm.SavedParameterList.Rows.Single());

        Assert.Equal(0, await conn.ExecuteScalerAsync<int>("SELECT COUNT(*) FROM SavedParameterHeader"));
        Assert.Equal(0, await conn.ExecuteScalerAsync<int>("SELECT COUNT(*) FROM SavedParameterDetail"));
        // With the report's last set gone, the view model reports no saved parameters.
        Assert.False(vm.CurrentReportDetail.HasParameters);
    }

    [Fact]
    public async Task Any_user_may_share_a_set_but_only_its_owner_can_unshare_it()
    {
        using var conn = await CreateTables();
        // User 8 saves and shares Theirs from their own view model; Me then saves Mine privately
        // on vm.
        await SaveSet(await NewViewModel(conn, 8), conn, 8, "Theirs", true);
        var vm = await NewViewModel(conn);
        await SaveSet(vm, conn, Me, "Mine", false);
        // The list re-reads itself after each write (AutoRefresh), so sets are taken from it as the window does.
        SavedParameterHeader Row(string name) => vm.SavedParameterList.Rows.Single(r => r.Name == name);
        Task<bool> Shared(string name) => conn.ExecuteScalerAsync<bool>($"SELECT IsShared FROM SavedParameterHeader WHERE Name = '{name}'");

        // Theirs is already shared, so Me's call leaves it shared; Mine goes from private to
        // shared.
        await Run(vm, "ShareSavedParameterSetAsync", Row("Theirs"));
        await Run(vm, "ShareSavedParameterSetAsync", Row("Mine"));
        Assert.True(await Shared("Theirs"));
        Assert.True(await Shared("Mine"));

        // A second call by its owner clears the flag again.
        await Run(vm, "ShareSavedParameterSetAsync", Row("Mine"));
        Assert.False(await Shared("Mine"));
    }

    [Fact]
    public async Task Saved_set_is_reloaded_with_its_values_and_other_users_private_sets_stay_hidden()
    {
        using var conn = await CreateTables();

        var dialog = DispatchProxy.Create<IShowWindowService, SaveDialogAnswered>();
        // The dialog proxy is kept so the windows it was asked for can be checked.
        var saving = await NewViewModel(conn, Me, dialog);
        var mine = await SaveSet(saving, conn, Me, "Year end", false,
            MarkedRangeParameter.Create("Vendor", new CrystalRangeParameterItem { StartText = "A100", EndText = "M999", NoEndCheck = true }));
        // Exactly one window request, for SaveReportParameters, during the save.
        Assert.Equal(["SaveReportParameters"], ((SaveDialogAnswered)dialog).Shown);
        // After saving, the name box is cleared and the report counts as having saved parameters.
        Assert.Equal(string.Empty, saving.SavedParameterName);
        Assert.True(saving.CurrentReportDetail.HasParameters);
        var theirs = await NewViewModel(conn, 8);
        // User 8 adds one shared and one private set; only the shared one may reach Me's list.
        await SaveSet(theirs, conn, 8, "Theirs shared", true);
        await SaveSet(theirs, conn, 8, "Theirs private", false);

        var loading = await NewViewModel(conn);

        // Sorted because the list's order isn't what is checked.
        Assert.Equal(new[] { "Theirs shared", "Year end" }, loading.SavedParameterList.Rows.Select(r => r.Name).OrderBy(n => n));
        var reloaded = loading.SavedParameterList.Rows.Single(r => r.Name == "Year end");
        // Me owns Year end, so it can be deleted and shared; user 8's shared set can't be deleted
        // by Me.
        Assert.True(reloaded.CanDelete && reloaded.CanShare);
        Assert.False(loading.SavedParameterList.Rows.Single(r => r.Name == "Theirs shared").CanDelete);
        // One detail row, for the single marked Vendor parameter.
        Assert.Single(reloaded.ParameterDetails.Rows);

        var values = await LoadValues(loading, "Vendor", mine);
        var item = Assert.Single(values);
        // NoEndCheck comes back true and the unset NoStartCheck false, so both flags survive the
        // round trip.
        Assert.Equal(("A100", "M999", false, true), (item.StartText, item.EndText, item.NoStartCheck, item.NoEndCheck));
    }
}
