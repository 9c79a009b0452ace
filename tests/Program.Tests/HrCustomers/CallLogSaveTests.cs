using System.Reflection;
using Galteza.Data.Tables;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.Customers;
using Xunit;

namespace Program.Tests.HrCustomers;

/// <summary>
/// Call log (CallLogViewModel) against the portal stand-in: saving a call checks it has a title and a problem description
/// before writing, and a call that fails the check stays on screen as edited for the user to finish.
/// </summary>
// Joins the static settings' collection: the refresh reads the user's call log e-mail profile from AppSettings.
[Collection("AppSettings")]
public class CallLogSaveTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public CallLogSaveTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task Saving_a_stored_call_without_a_description_asks_for_one_and_keeps_the_edits()
    {
        using var conn = _portal.Connect();
        foreach (var sql in new[]
        {
            "CREATE TABLE RoadNames (CogRoadID INTEGER PRIMARY KEY AUTOINCREMENT, Name NVARCHAR(50), UserDefined BIT)",
            "CREATE TABLE RoadSegments (CogSegmentID INTEGER PRIMARY KEY AUTOINCREMENT, SegCogRoadID INT, FromDesc NVARCHAR(50), ToDesc NVARCHAR(50))",
            "CREATE TABLE PrFile (PrFileId INTEGER PRIMARY KEY AUTOINCREMENT, EmpNbr NVARCHAR(10), FirstName NVARCHAR(30), LastName NVARCHAR(30), MI NVARCHAR(1), " +
            "Email NVARCHAR(60), PlainTextOnlyEmails BIT, CallLogResolver BIT, ActiveStatus NVARCHAR(1))",
            "CREATE TABLE PickLists (PickListID INTEGER PRIMARY KEY AUTOINCREMENT, PickListSet NVARCHAR(30), PickListEntry NVARCHAR(50), IsActive BIT)",
            "CREATE TABLE CallLogCorrespondence (CorID INTEGER PRIMARY KEY AUTOINCREMENT, CorCallID INT, CorSource NVARCHAR(20), CorDescription NVARCHAR(500), " +
            "CorEnteredBy NVARCHAR(30), CorDateTime DATETIME)",
            "CREATE TABLE CallLogContacts (ContactID INTEGER PRIMARY KEY AUTOINCREMENT, ContactLastName NVARCHAR(30), ContactFirstName NVARCHAR(30))",
            "CREATE TABLE EmailProfiles (EmailProfileId INTEGER PRIMARY KEY AUTOINCREMENT, UserId INT, Shared BIT)",
            "CREATE TABLE CallLog (CallID INTEGER PRIMARY KEY AUTOINCREMENT, CallDateTime DATETIME, CallLoggedBy NVARCHAR(30), CallPriorityID INT, CallCategoryID INT, " +
            "ProblemTitle NVARCHAR(100), ProblemDescription NVARCHAR(500), ReplyRequestedFlag BIT, ProblemResolvedFlag BIT, ProblemResolvedDateTime DATETIME, " +
            "ProblemResolutionDescription NVARCHAR(500), CallContactID INT, AssignedToEmpNbr NVARCHAR(10), CallRoadNameID INT, CallOrdinanceID INT, CallTownshipID INT, " +
            "CallSource NVARCHAR(20), CallCrossRoad NVARCHAR(50), CallRoadSegmentID INT, CallCategoryID2 INT, CallCategoryID3 INT)",
            // A stored call whose problem description was never filled in.
            "INSERT INTO CallLog (CallDateTime, CallLoggedBy, CallPriorityID, CallCategoryID, ProblemTitle, ProblemDescription, ReplyRequestedFlag, ProblemResolvedFlag, " +
            "CallContactID, CallRoadNameID, CallOrdinanceID, CallTownshipID, CallSource, CallRoadSegmentID, CallCategoryID2, CallCategoryID3) " +
            "VALUES ('2026-03-02 09:15:00', 'clerk', 30, 0, 'Pothole', NULL, 0, 0, 0, 0, 0, 0, 'Phone', 0, 0, 0)",
        })
        {
            await conn.ExecuteNonQueryAsync(sql);
        }

        // What the window's OnLoadedAsync (whose connection comes from the SQL Server settings) does: its tables on this
        // connection, then the refresh, with every call listed; the window's grid then selects the call.
        var vm = new CallLogViewModel { WahooConnection = conn, IsFiltered = false };
        vm.WahooTableConfiguration(vm.CallLogContactsTable);
        vm.WahooTableConfiguration(vm.CallLogResolversTable);
        vm.WahooTableConfiguration(vm.RoadNamesTable);
        vm.WahooTableConfiguration(Field<CallLogCorrespondence>(vm, "_callLogCorrespondenceTable"));
        vm.WahooTableConfiguration(Field<PickLists>(vm, "_pickListsTable"));
        vm.WahooTableConfiguration(Field<CallLog>(vm, "_serviceCallTable"));
        vm.WahooTableConfiguration(Field<RoadSegments>(vm, "_roadSegmentsTable"));
        ShownMessages.Capture = [];
        await vm.OnRefreshAsync(false);
        var call = Field<CallLog>(vm, "_serviceCallTable").Rows.Single();
        vm.CurrentItem = call;
        await DispatcherWork.Idle();

        call.ProblemTitle = "Pothole on Main St";
        Assert.False(await vm.OnSaveChangesAsync(call, true, true));

        Assert.Equal("Pothole on Main St", call.ProblemTitle);
        Assert.Equal(["There is no problem description entered. Please enter a problem description for this call log"], ShownMessages.Capture);
        Assert.Equal("Pothole", await conn.ExecuteScalerAsync<string>("SELECT ProblemTitle FROM CallLog"));
    }

    private static WahooTable<T> Field<T>(CallLogViewModel vm, string name) where T : new() =>
        (WahooTable<T>)typeof(CallLogViewModel).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(vm)!;
}
