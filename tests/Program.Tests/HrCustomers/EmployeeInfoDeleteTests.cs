using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.HumanResources;
using Xunit;

namespace Program.Tests.HrCustomers;

/// <summary>
/// Employee information (menu 31): an employee read as the window reads it (the refresh, then the reload on selection,
/// which mark the values read as the unchanged baseline with Updated) counts as unchanged: moving between employees asks
/// nothing, and Delete asks "Are you sure?" instead of refusing it as modified, then deletes it.
/// </summary>
// Joins the static settings' collection: the view model reads the user's inactive-items setting (AppSettings).
[Collection("AppSettings")]
public class EmployeeInfoDeleteTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public EmployeeInfoDeleteTests(CogPortalFixture portal) => _portal = portal;

    // The view model reads the TTOC codes from the tax-table folder the installer makes; an empty one stands in.
    internal static T WithTaxTableFolder<T>(Func<T> create)
    {
        var taxTablesExisted = Directory.Exists(GaltezaLocalFilePaths.TaxTablePath);
        var commonDataExisted = Directory.Exists(GaltezaLocalFilePaths.CommonAppDataPath);
        Directory.CreateDirectory(GaltezaLocalFilePaths.TaxTablePath);
        try
        {
            return create();
        }
        finally
        {
            if (!taxTablesExisted)
            {
                Directory.Delete(GaltezaLocalFilePaths.TaxTablePath);
            }

            if (!commonDataExisted)
            {
                Directory.Delete(GaltezaLocalFilePaths.CommonAppDataPath);
            }
        }
    }

    [Fact]
    public async Task An_employee_loaded_and_deleted_without_edits_is_deleted()
    {
        using var conn = _portal.Connect();
        foreach (var sql in new[]
        {
            "CREATE TABLE PrFile (PrFileId INTEGER PRIMARY KEY AUTOINCREMENT, EmpNbr NVARCHAR(10), FirstName NVARCHAR(20), LastName NVARCHAR(20), " +
            "ActiveStatus NVARCHAR(1), IsFullTime BIT, ImageID INT)",
            "CREATE TABLE Departments (DepartmentsId INTEGER PRIMARY KEY AUTOINCREMENT, DeptCode NVARCHAR(10))",
            "CREATE TABLE PRTypes (PRTypesId INTEGER PRIMARY KEY AUTOINCREMENT, PRCode NVARCHAR(10))",
            "CREATE TABLE Depend (SequenceNbr INTEGER PRIMARY KEY AUTOINCREMENT, EmpNbr NVARCHAR(10))",
            "CREATE TABLE EmployeeHistory (EmpHistId INTEGER PRIMARY KEY AUTOINCREMENT, PrFileId INT, EntryDate DATETIME)",
            "CREATE TABLE DedHist (DedHistID INTEGER PRIMARY KEY AUTOINCREMENT, DedCode NVARCHAR(10), EmpNbr NVARCHAR(10))",
            "CREATE TABLE GLTrans (TransactionId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), EmpNbr NVARCHAR(10))",
            "CREATE TABLE BankHist (BankHistId INTEGER PRIMARY KEY AUTOINCREMENT, BankCode NVARCHAR(10), EmpNbr NVARCHAR(10))",
            "CREATE TABLE PrBanks (PrBanksId INTEGER PRIMARY KEY AUTOINCREMENT, BankCode NVARCHAR(10), EmpNbr NVARCHAR(10))",
            "CREATE TABLE PrDeds (PrDedsId INTEGER PRIMARY KEY AUTOINCREMENT, DedCode NVARCHAR(10), EmpNbr NVARCHAR(10))",
            "CREATE TABLE DocumentLinks (DocumentLinksId INTEGER PRIMARY KEY AUTOINCREMENT, Soe NVARCHAR(5), RefType1 INT, RefInt1 INT, RefType2 INT, RefInt2 INT)",
            // IsFullTime left NULL, as the refresh's "so the search grid will not appear modified" default expects.
            "INSERT INTO PrFile (EmpNbr, FirstName, LastName, ActiveStatus) VALUES ('1001', 'Ann', 'Lee', 'A'), ('1002', 'Bob', 'Ray', 'A')",
        })
        {
            await conn.ExecuteNonQueryAsync(sql);
        }

        var vm = WithTaxTableFolder(() => new EmployeeInfoViewModel(NullLogger<EmployeeInfoViewModel>.Instance) { WahooConnection = conn });

        // What OnLoadedAsync does before its refresh (it opens its own connection and reads security rights).
        vm.WahooTableConfiguration(vm.DepartmentsTable);
        vm.WahooTableConfiguration(vm.PrTypesTable);
        vm.WahooTableConfiguration(vm.PrFileTable);
        vm.WahooTableConfiguration((WahooTable<DedHist>)typeof(EmployeeInfoViewModel).GetField("_dedHistTable", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(vm)!);
        ShownMessages.Capture = [];
        // Without a window the refresh selects in no grid.
        await vm.OnRefreshAsync(false);

        // The grid selects the employee, then the next one and back: each selection reloads it, and moving away asks
        // about nothing. (The selection's reload runs on without being waited for, as the window's does.)
        foreach (var empNbr in new[] { "1001", "1002", "1001" })
        {
            vm.CurrentItem = vm.PrFileTable.Rows.Single(r => r.EmpNbr == empNbr);
            await DispatcherWork.Idle();
        }

        Assert.Empty(ShownMessages.Capture);

        // Delete, answering Yes to "Are you sure?": the unedited employee passes the modified check and the reference check,
        // is asked about and deleted. (Without a window there is no grid position to keep or restore.)
        ShownMessages.Answer = 6;
        await vm.OnDeleteAsync(vm.CurrentItem);

        Assert.Equal(["Are you sure you want to delete the selected item?"], ShownMessages.Capture);
        Assert.Equal(0, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT COUNT(*) FROM PrFile WHERE EmpNbr = '1001'")));
    }
}
