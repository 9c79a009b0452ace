/*
 * Seeds the portal connection with two payrolls, three employees and five timecards, fills the
 * repository lookups and runs LoadTimecards. It then checks which payroll is selected and which
 * cards come back. The seed separates four cases: an employee with an approved, unimported card on
 * the day, one whose card is already imported, one with nothing approved, and a card on another
 * day.
 */
using System.Reflection;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using Program.Tests.SharedCode;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.PayrollImportMyWork;

/// <summary>
/// The MyWork import's load of a day's timecards (ImportMyWorkViewModel.LoadTimecards, after the lookups that
/// OnLoadedAsync reads through TimecardRepository.InitializeState) against the portal stand-in: the open payroll for
/// the day is chosen and the cards become one import row per employee. The import itself (ProcessTransactions)
/// stops to show the journal-merge window and draws journal numbers from SQL Server procedures, so it is not run.
/// </summary>
public class ImportMyWorkLoadTimecardsTests : IClassFixture<CogPortalFixture>
{
	private readonly CogPortalFixture _portal;

	public ImportMyWorkLoadTimecardsTests(CogPortalFixture portal) => _portal = portal;

	/// <summary>
	/// Each entry is a table name with its column list, and the test adds the CREATE TABLE prefix.
	/// </summary>
	private static readonly string[] Tables =
	[
		"PayrollInfo (PayrollID INTEGER PRIMARY KEY, PayDate DATETIME, Description NVARCHAR(50), LowEarningsEffDate DATETIME, HighEarningsEffDate DATETIME)",
		"DedHist (DedHistId INTEGER PRIMARY KEY, PayrollID INT, EmpNbr NVARCHAR(10))",
		"WorkOrde (WONbr INT, WODate DATETIME, EquNbr NVARCHAR(10), DescriptionOfWork NVARCHAR(50))",
		"WOLines (WOLinesId INTEGER PRIMARY KEY, WONbr INT, WOLineNbr INT, Notes NVARCHAR(50))",
		"Funds (FundsId INTEGER PRIMARY KEY, AccruedPayrollLink INT, AccountLink INT)",
		"GLAccts (AutoIncrementID INTEGER PRIMARY KEY, Acct1 NVARCHAR(10), Acct2 NVARCHAR(10))",
		"TCTemplates (TcTemplatesId INTEGER PRIMARY KEY, DisplayName NVARCHAR(50))",
		"PRTypes (PRTypesId INTEGER PRIMARY KEY, Description NVARCHAR(50))",
		"JobTypes (JobTypesId INTEGER PRIMARY KEY, JobTypeCode NVARCHAR(10))",
		"Inventor (InventorId INTEGER PRIMARY KEY, Code NVARCHAR(10))",
		"Equipmen (EquipmenId INTEGER PRIMARY KEY, Code NVARCHAR(10))",
		"PrFile (PrFileId INTEGER PRIMARY KEY, EmpNbr NVARCHAR(10), FirstName NVARCHAR(20), LastName NVARCHAR(20), Rate DECIMAL(18,4), SeasonalFlag BIT, OvertimePRCode NVARCHAR(5), HoursPerDay DECIMAL(18,2), ActiveStatus NVARCHAR(1), PayCode NVARCHAR(1))",
		"TimeCardItem (TimeCardItemId INTEGER PRIMARY KEY, EntryType INT, EmpId INT, PayTypeId INT, EffDate DATETIME, ImportedDate DATETIME, ApprovedDate DATETIME, Hours DECIMAL(18,2), Rejected BIT, CompTime BIT, ExtraRate BIT)",
		"Tci_Attachment (Tci_AttachmentId INTEGER PRIMARY KEY, TimeCardItemId INT, RefType INT, RefDataId INT)",
	];

	[Fact]
	public async Task DaysCardsBecomeOneRowPerEmployeeWithAnUnimportedApprovedCard()
	{
		using var conn = _portal.Connect();
		foreach (var table in Tables)
		{
			await conn.ExecuteNonQueryAsync("CREATE TABLE " + table);
		}
		// Payroll 5's earnings range covers the process day and payroll 4's does not, so the load
		// is expected to select 5.
		await conn.ExecuteNonQueryAsync("INSERT INTO PayrollInfo VALUES (4, '2026-02-20', 'Feb 2', '2026-02-01', '2026-02-15'), (5, '2026-03-20', 'Mar 1', '2026-03-01', '2026-03-15')");
		await conn.ExecuteNonQueryAsync("INSERT INTO PrFile VALUES (1, '100', 'Ann', 'Lee', 20, 0, '', 8, 'A', 'H'), (2, '200', 'Bob', 'Ray', 20, 0, '', 8, 'A', 'H'), (3, '300', 'Cy', 'Dow', 20, 0, '', 8, 'A', 'H')");
		// All cards share one day literal, so every card except the fifth falls on ProcessDate.
		const string day = "'2026-03-10T00:00:00'";
		// Columns in order: id, entry type 4, employee id, pay type, effective date, imported
		// date, approved date, hours, rejected, comp time and extra rate.
		await conn.ExecuteNonQueryAsync("INSERT INTO TimeCardItem VALUES " +
			$"(1, 4, 1, 0, {day}, NULL, {day}, 5, 0, 0, 0), (2, 4, 1, 0, {day}, NULL, NULL, 2, 0, 0, 0), " + // Ann: approved and unapproved, 7 of 8 hours
			$"(3, 4, 2, 0, {day}, {day}, {day}, 8, 0, 0, 0), " + // Bob: imported already
			$"(4, 4, 3, 0, {day}, NULL, NULL, 8, 0, 0, 0), " + // Cy: nothing approved
			"(5, 4, 1, 0, '2026-03-11T00:00:00', NULL, '2026-03-11T00:00:00', 3, 0, 0, 0)"); // another day

		var vm = new ImportMyWorkViewModel { WahooConnection = conn, ProcessDate = new DateTime(2026, 3, 10) };
		// The view model's private repository is taken by reflection so that InitializeState can
		// fill its lookups from this connection.
		var repository = (TcRepositoryData)typeof(ImportMyWorkViewModel).GetField("_tcRepoData", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(vm)!;
		await TimecardRepository.InitializeState(conn, repository);

		await vm.LoadTimecards();

		// Payroll 5 is chosen and only Ann remains, because Bob's card is imported and Cy has no
		// approved card.
		Assert.Equal(5, vm.SelectedPri!.PayrollID);
		var row = Assert.Single(vm.EmpTimeCardList);
		Assert.Equal(("100", "Ann Lee", 1, 8m), (row.EmpNbr, row.Name, row.EmpId, row.HoursperDay));
		// Both of Ann's cards for the day are kept and card 5 is not. The unapproved card stays in
		// the row with an error rather than being dropped.
		Assert.Equal([1, 2], row.TimeCardItems.Select(t => t.TimeCardItemId));
		// The first card carries warning MessageCode102.
		Assert.Contains(row.TimeCardItems[0].WarningList, w => w.MessageNumber == MessageInfo.MessageCode.MessageCode102);
		Assert.Contains(row.TimeCardItems[1].ErrorList, e => e.MessageNumber == MessageInfo.MessageCode.TimecardNotApproved);
	}
}
