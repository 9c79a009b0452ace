using Galteza.Data.Tables;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.Equipment;
using Xunit;

namespace Program.Tests.EquipmentTools;

/// <summary>
/// Preventive maintenance (PreventiveMaintenanceViewModel) against the portal stand-in: copying a truck on the Equipment
/// tab and pasting it onto another gives the other its maintenance tasks with all their parts, and saving stores them.
/// </summary>
public class PmPasteTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public PmPasteTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task Pasting_a_truck_onto_one_without_tasks_gives_it_the_task_with_every_part_and_saves_them()
    {
        using var conn = _portal.Connect();
        foreach (var sql in new[]
        {
            "CREATE TABLE PmTask (PmId INTEGER PRIMARY KEY AUTOINCREMENT, Name NVARCHAR(50), Description NVARCHAR(200), DaysInterval INT, " +
            "HoursInterval DECIMAL(18,2), MilesInterval DECIMAL(18,2), UsageInterval DECIMAL(18,4))",
            "CREATE TABLE Equipmen (EquipmenId INTEGER PRIMARY KEY AUTOINCREMENT, Code NVARCHAR(10), Name NVARCHAR(40), Category NVARCHAR(20), " +
            "Make NVARCHAR(20), Model NVARCHAR(20), ModelYear INT, VINNumber NVARCHAR(20), DisposalDate DATETIME)",
            "CREATE TABLE Inventor (InventorId INTEGER PRIMARY KEY AUTOINCREMENT, Code NVARCHAR(20), Name NVARCHAR(40), Description NVARCHAR(40), ActiveStatus NVARCHAR(1))",
            "CREATE TABLE EquPm (EquPmId INTEGER PRIMARY KEY AUTOINCREMENT, EquId INT, PmId INT, Description NVARCHAR(200), DoneAtDate DATETIME, " +
            "DoneAtHours DECIMAL(18,2), DoneAtMileage DECIMAL(18,2), DaysInterval INT, HoursInterval DECIMAL(18,2), MilesInterval DECIMAL(18,2), UsageInterval DECIMAL(18,4))",
            "CREATE TABLE PmTaskGroup (GroupId INTEGER PRIMARY KEY AUTOINCREMENT, Name NVARCHAR(50))",
            "CREATE TABLE PmTaskGroupLine (Id INTEGER PRIMARY KEY AUTOINCREMENT, GroupId INT, TaskId INT)",
            "CREATE TABLE PmParts (PmPartsId INTEGER PRIMARY KEY AUTOINCREMENT, PmId INT, InvId INT, Qty DECIMAL(18,2), Notes NVARCHAR(200))",
            "CREATE TABLE EquPmParts (EquPmPartsId INTEGER PRIMARY KEY AUTOINCREMENT, EquPmId INT, InvId INT, Qty DECIMAL(18,2), Notes NVARCHAR(200))",
            "INSERT INTO PmTask (Name, Description, MilesInterval) VALUES ('Oil change', 'Change oil and filter', 5000)",
            "INSERT INTO Equipmen (Code, Name) VALUES ('T1', 'Truck 1'), ('T2', 'Truck 2')",
            "INSERT INTO Inventor (Code, Name, ActiveStatus) VALUES ('FILTER', 'Oil filter', 'A'), ('OIL', 'Motor oil', 'A')",
            // Truck 1 has the oil change with two parts; truck 2 has no tasks yet.
            "INSERT INTO EquPm (EquId, PmId, Description) VALUES (1, 1, 'Change oil and filter')",
            "INSERT INTO EquPmParts (EquPmId, InvId, Qty, Notes) VALUES (1, 1, 1, NULL), (1, 2, 6, 'Quarts')",
        })
        {
            await conn.ExecuteNonQueryAsync(sql);
        }

        // What the window's OnLoadedAsync (whose connection comes from the SQL Server settings) does: the tables on this
        // connection, then the refresh; the window marks the load complete once it returns.
        var vm = new PreventiveMaintenanceViewModel { WahooConnection = conn };
        vm.WahooTableConfiguration(vm.EquTable);
        vm.WahooTableConfiguration(vm.InvTable);
        vm.WahooTableConfiguration(vm.PmTaskTable);
        vm.WahooTableConfiguration(vm.PmPartsTable);
        vm.WahooTableConfiguration(vm.PmGroupTable);
        vm.WahooTableConfiguration(vm.PmGroupLineTable);
        vm.WahooTableConfiguration(vm.EquPmTable);
        vm.WahooTableConfiguration(vm.EquPmPartsTable);
        ShownMessages.Capture = [];
        await vm.RefreshCommand.ExecuteAsync(null);
        vm.IsLoadedCompleted = true;

        // Copy truck 1 and paste onto truck 2 (the Equipment tab's context menu), then save.
        vm.CopyItemCommand.Execute(vm.EquTable.Rows.Single(e => e.Code == "T1"));
        vm.PasteItemCommand.Execute(vm.EquTable.Rows.Single(e => e.Code == "T2"));
        await vm.SaveCommand.ExecuteAsync(null);

        Assert.Equal(["The changes to the preventive maintenance configuration have been saved successfully."], ShownMessages.Capture);
        using var parts = new WahooTable<EquPmParts>(conn);
        await parts.PrepareWahooQueryAndReadResults("SELECT p.* FROM EquPmParts AS p JOIN EquPm AS e ON p.EquPmId = e.EquPmId WHERE e.EquId = 2 AND e.PmId = 1 ORDER BY p.InvId");
        Assert.Equal([(1, 1m, (string)null), (2, 6m, "Quarts")], parts.Rows.Select(p => (p.InvId, p.Qty ?? 0m, p.Notes)));
    }
}
