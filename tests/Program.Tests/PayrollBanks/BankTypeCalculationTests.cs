using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.PayrollBanks;

/// <summary>
/// Bank types (menu 34, BankTypesWindow over BankTypesViewModel) and the bank calculation (BankCalculationViewModel):
/// a bank type saved with code and description only has no CalcType, so the calculation never loads it
/// ("CalcType IS NOT NULL"). The window's calc type picker and parameter boxes bind CurrentItem.CalcType and
/// CurrentItem.Param1..Param5; the test sets those, saves through the view model's save (as the window's
/// unsaved-changes prompt runs it, staying off the window's grid, which isn't here) and loads the calculation's
/// bank list. The window loads (OnLoadedAsync) read through SQL Server, so the test reads what they read. The
/// calculation itself asks for a journal description in a WPF dialog before its accrual rules, so it stops there.
/// </summary>
public class BankTypeCalculationTests : IClassFixture<CogPortalFixture>
{
	private readonly CogPortalFixture _portal;

	public BankTypeCalculationTests(CogPortalFixture portal) => _portal = portal;

	[Fact]
	public async Task A_bank_type_given_a_calc_type_and_parameters_in_its_window_is_loaded_by_the_bank_calculation()
	{
		using var conn = _portal.Connect();
		foreach (var sql in new[]
		{
			"CREATE TABLE BnkTypes (BnkTypesId INTEGER PRIMARY KEY AUTOINCREMENT, BankCode NVARCHAR(10), Description NVARCHAR(40), ShortName1 NVARCHAR(10), ShortName2 NVARCHAR(10), " +
			"CalcType INT, AssociatedBank NVARCHAR(10), Param1Title NVARCHAR(30), Param2Title NVARCHAR(30), Param3Title NVARCHAR(30), Param4Title NVARCHAR(30), Param5Title NVARCHAR(30), " +
			"Param1 DECIMAL(18,4), Param2 DECIMAL(18,4), Param3 DECIMAL(18,4), Param4 DECIMAL(18,4), Param5 DECIMAL(18,4), StartEarningsDate DATETIME, Notes NVARCHAR(200), " +
			"AllowNegativeBalance BIT, IncludedPaytypesIds NVARCHAR(2000))",
			"CREATE TABLE PRTypes (PRTypesId INTEGER PRIMARY KEY AUTOINCREMENT, PRCode NVARCHAR(10), Description NVARCHAR(40), Taxable BIT)",
			"CREATE TABLE JrnlDscr (JrnlDscrId INTEGER PRIMARY KEY AUTOINCREMENT, JrnlNbr INT, SOE NVARCHAR(5), JrnlDescription NVARCHAR(50), PayrollID INT)",
			"CREATE TABLE BankHist (BankHistId INTEGER PRIMARY KEY AUTOINCREMENT, EmpNbr NVARCHAR(10), BankCode NVARCHAR(10), Amount DECIMAL(18,4), Source NVARCHAR(5))",
			"CREATE TABLE Departments (DepartmentsId INTEGER PRIMARY KEY AUTOINCREMENT, DeptNbr INT, Name NVARCHAR(40))",
			// The vacation bank as the window saved it before it had the calculation fields.
			"INSERT INTO BnkTypes (BankCode, Description, AllowNegativeBalance) VALUES ('Vac', 'Vacation', 0)",
			"INSERT INTO PRTypes (PRCode, Description, Taxable) VALUES ('REG', 'Regular', 1)",
		})
			await conn.ExecuteNonQueryAsync(sql);

		var types = new BankTypesViewModel(NullLogger<BankTypesViewModel>.Instance) { WahooConnection = conn };
		types.WahooTableConfiguration(types.BnkTypesTable);
		types.WahooTableConfiguration(types.PrTypesTable);
		await types.PrTypesTable.PrepareWahooQueryAndReadResults("Select * from PRTypes", 0, false);
		await types.BnkTypesTable.PrepareWahooQueryAndReadResults("Select * from BnkTypes ORDER BY BankCode", 0, false);
		types.CurrentItem = types.BnkTypesTable.Rows.Single();

		// Calc type 1 ("always add parameter 1"), 8 hours a run up to 120.
		types.CurrentItem.CalcType = 1;
		types.CurrentItem.Param1 = 8m;
		types.CurrentItem.Param2 = 120m;
		// The save warns that a changed calculation type keeps the employees' parameters: answered OK.
		ShownMessages.Capture = [];
		ShownMessages.Answer = 1;
		Assert.True(await types.OnSaveChangesAsync(types.CurrentItem, true, false));
		Assert.StartsWith("Changing a bank calculation type", ShownMessages.Capture[0]);

		var calc = new BankCalculationViewModel(NullLogger<BankCalculationViewModel>.Instance) { WahooConnection = conn };
		calc.WahooTableConfiguration(calc.JrnlDscrTable);
		calc.WahooTableConfiguration(calc.BankHistTable);
		calc.WahooTableConfiguration(calc.BnkTypesTable);
		calc.WahooTableConfiguration(calc.DepartmentsTable);
		await calc.OnRefreshAsync();

		var bank = Assert.Single(calc.BnkTypesTable.Rows);
		Assert.Equal(("Vac", (int?)1, (decimal?)8m, (decimal?)120m), (bank.BankCode, bank.CalcType, bank.Param1, bank.Param2));
		Assert.Equal("1-Always add the value in parameter 1", bank.CalcTypeDescription);
	}
}
