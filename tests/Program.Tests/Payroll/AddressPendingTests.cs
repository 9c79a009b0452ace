using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Galteza.Data.Tables;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.Payroll;

/// <summary>
/// Deduction addresses: a new address the user adds and leaves untouched counts as pending, so leaving it
/// (here the refresh) asks about unsaved changes. Departments: a renumbering whose department update fails leaves
/// the employees and payrolls on the old number. Timecard templates: an item added and not saved is asked about on
/// close.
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

    [Fact]
    public async Task A_renumbered_department_whose_update_fails_leaves_its_references_alone()
    {
        using var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync(
            "CREATE TABLE Departments (DepartmentsId INTEGER PRIMARY KEY AUTOINCREMENT, DeptNbr SMALLINT, Name NVARCHAR(30), MDFICAEmpNbr NVARCHAR(10), MDMEDEmpNbr NVARCHAR(10))");
        await conn.ExecuteNonQueryAsync("CREATE TABLE PrFile (PrFileId INTEGER PRIMARY KEY AUTOINCREMENT, EmpNbr NVARCHAR(10), FirstName NVARCHAR(20), LastName NVARCHAR(20), Type NVARCHAR(1), DeptNbr SMALLINT)");
        await conn.ExecuteNonQueryAsync("CREATE TABLE PayrollInfo (PayrollID INTEGER PRIMARY KEY, DeptNbr NVARCHAR(5))");
        await conn.ExecuteNonQueryAsync("INSERT INTO Departments (DeptNbr, Name) VALUES (12, 'Streets')");
        await conn.ExecuteNonQueryAsync("INSERT INTO PrFile (EmpNbr, FirstName, LastName, Type, DeptNbr) VALUES ('100', 'Ann', 'Lee', 'H', 12)");
        await conn.ExecuteNonQueryAsync("INSERT INTO PayrollInfo VALUES (7, '12')");
        // The database refuses the department's own update.
        await conn.ExecuteNonQueryAsync("CREATE TRIGGER RefuseDepartments BEFORE UPDATE ON Departments BEGIN SELECT RAISE(ABORT, 'refused'); END");

        // What OnLoadedAsync does (its base needs a window): both tables on the connection, then the refresh.
        var vm = new DepartmentsViewModel { WahooConnection = conn, State = "Search" };
        vm.WahooTableConfiguration((WahooTable<Departments>)typeof(DepartmentsViewModel)
            .GetField("_departmentsTable", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(vm)!);
        vm.WahooTableConfiguration(vm.PrFileTable);
        ShownMessages.Capture = [];
        await vm.OnRefreshAsync(false);
        var streets = vm.GridItemsSource.Cast<Departments>().Single();

        // Renumbered 12 to 15, and the renumbering of the references confirmed.
        streets.DeptNbr = 15;
        ShownMessages.Answer = 6; // Yes
        Assert.False(await vm.OnSaveChangesAsync(streets, true, true));

        Assert.Equal("There was an issue saving the current Department. Please try again.", ShownMessages.Capture.Last());
        Assert.Equal(12, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT DeptNbr FROM PrFile WHERE EmpNbr = '100'")));
        Assert.Equal("12", Convert.ToString(await conn.ExecuteScalerAsync("SELECT DeptNbr FROM PayrollInfo WHERE PayrollID = 7")));
    }

    [Fact]
    public async Task An_unsaved_new_template_item_is_asked_about_on_close()
    {
        using var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync("CREATE TABLE TCTemplates (Id INTEGER PRIMARY KEY AUTOINCREMENT, parent INT, DisplayName NVARCHAR(50), " +
            "AccountID INT, Status INT, JobTypeId INT, TemplateType INT)");

        // What OnLoadedAsync does (its base opens the SQL Server connection): the templates, the two roots, the
        // active tree and the top templates an empty table lacks.
        var vm = new TemplatesViewModel { WahooConnection = conn, IsLoadedCompleted = true };
        T Call<T>(string name) => (T)typeof(TemplatesViewModel).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(vm, null)!;
        var templates = (WahooTable<TCTemplates>)typeof(TemplatesViewModel)
            .GetField("_templatesTable", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(vm)!;
        vm.WahooTableConfiguration(templates);
        await templates.PrepareWahooQueryAndReadResults("select * from TCTemplates order by DisplayName");
        Call<object>("AddRootNodes");
        vm.RebuildTemplateTree(1);
        Call<object>("CreateDefaultTemplates");
        ShownMessages.Capture = [];
        ShownMessages.Answer = 7; // No

        // The top templates the load made again close without a question.
        Assert.True(await vm.OnClosingAsync());
        Assert.Empty(ShownMessages.Capture);

        vm.AddTemplateItemCommand.Execute(vm.TemplateTree.Single());
        Assert.False(await vm.OnClosingAsync());
        Assert.Equal(["There are unsaved changes on this record. Are you sure you want to close the window?"], ShownMessages.Capture);
    }
}
