using System.Globalization;
using System.IO;
using System.Reflection;
using CogUiFramework.Services;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.DocumentManager;
using Program.Tests.HrCustomers;
using Program.Tests.PayrollQuarterlyTaxForms;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.PayrollW2Forms;

/// <summary>
/// The W-2 window's Calculate W2s with "create third party sick pay W2s" checked: the employee's third-party sick pay
/// gets its own W-2, whose social security and Medicare wages (boxes 3 and 5) are the pay not marked FICA exempt. A
/// flag that was never set counts as not exempt, as the quarterly 941 calculation counts it. The loader writes its dates
/// in the current culture's default form, which SQL Server reads; the test gives it a culture writing them as the SQLite
/// stand-in compares them.
/// </summary>
// Joins the static settings' collection: the view model reads the TTOC codes from the tax-table folder, which the
// employee information test makes and removes as this one does.
[Collection("AppSettings")]
public class W2ThirdPartySickPayTests : IClassFixture<CogPortalFixture>
{
	private readonly CogPortalFixture _portal;

	public W2ThirdPartySickPayTests(CogPortalFixture portal) => _portal = portal;

	[Fact]
	public async Task Sick_pay_without_a_FICA_exempt_flag_is_social_security_and_Medicare_wages_on_its_W2()
	{
		using var conn = _portal.Connect();
		foreach (var sql in PostCalcAdjustmentLiabilityTests.TaxDataTables.Concat(new[]
		{
			"CREATE TABLE PRThirdPartyPay (PRThirdPartyPayId INTEGER PRIMARY KEY AUTOINCREMENT, EmpNbr NVARCHAR(10), EffDate DATETIME, PayAmount DECIMAL(18,2), " +
			"FedWH DECIMAL(18,2), FICAWH DECIMAL(18,2), MedWH DECIMAL(18,2), StateWH DECIMAL(18,2), CityWH DECIMAL(18,2), StateCode NVARCHAR(2), CityCode NVARCHAR(10), FicaExempt BIT)",
			"CREATE TABLE PrFile (PrFileId INTEGER PRIMARY KEY AUTOINCREMENT, EmpNbr NVARCHAR(10), SSN NVARCHAR(11), FirstName NVARCHAR(20), LastName NVARCHAR(20), " +
			"Type NVARCHAR(1), ElectionWorkerFlag BIT)",
			"CREATE TABLE PrDeds (PrDedsId INTEGER PRIMARY KEY AUTOINCREMENT, EmpNbr NVARCHAR(10), DedCode NVARCHAR(10))",
			"CREATE TABLE DedTypes (DedTypesId INTEGER PRIMARY KEY AUTOINCREMENT, DedCode NVARCHAR(10), CalcType INT)",
			"CREATE TABLE PRW2 (PRW2ID INTEGER PRIMARY KEY AUTOINCREMENT, PRYear INT, EmpNbr NVARCHAR(10), SSN NVARCHAR(11), ThirdParySickPay BIT, " +
			"WagesTipsOther DECIMAL(18,2), SocSecWages DECIMAL(18,2), SocSecWithheld DECIMAL(18,2), MedicareWages DECIMAL(18,2), MedicareWithheld DECIMAL(18,2))",
			// Employee 100; the third party paid 1,000 of sick pay on 14 February 2025 and withheld 62.00 FICA and 14.50
			// Medicare. Its FICA-exempt flag was never set.
			"INSERT INTO PrFile (EmpNbr, SSN, FirstName, LastName, Type, ElectionWorkerFlag) VALUES ('100', '123-45-6789', 'Ann', 'Lee', 'R', 0)",
			"INSERT INTO PRThirdPartyPay (EmpNbr, EffDate, PayAmount, FedWH, FICAWH, MedWH, StateWH, CityWH, FicaExempt) VALUES " +
			"('100', '2025-02-14 00:00:00', 1000, 0, 62, 14.5, 0, 0, NULL)",
		}))
			await conn.ExecuteNonQueryAsync(sql);

		var vm = EmployeeInfoDeleteTests.WithTaxTableFolder(() => new W2FormsViewModel(NullLogger<W2FormsViewModel>.Instance) { WahooConnection = conn });

		// The year's tax table, which the year change reads (its handler runs without being waited for, so the test
		// hands the table over and picks the year without it; the calculation loads the year's tax data itself).
		var taxTable = Path.Combine(Path.GetTempPath(), $"TaxTable 2025-01-01 {Guid.NewGuid():N}.ini");
		var culture = CultureInfo.CurrentCulture;
		var sortable = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		(sortable.DateTimeFormat.ShortDatePattern, sortable.DateTimeFormat.LongTimePattern) = ("yyyy-MM-dd", "HH:mm:ss");
		try
		{
			File.WriteAllLines(taxTable, ["[GLOBAL]", "OASDI FICA Max=176100"]);
			CultureInfo.CurrentCulture = sortable;
			// What OnLoadedAsync (whose base opens the SQL Server connection) loads.
			vm.WahooTableConfiguration(vm.Employees);
			vm.WahooTableConfiguration(vm.DeductionTypes);
			vm.WahooTableConfiguration(vm.W2Records);
			vm.WahooTableConfiguration(vm.EmployeeDeds);
			vm.WahooTableConfiguration(vm.CalculatedW2RecordsTable);
			await vm.Employees.PrepareWahooQueryAndReadResults("SELECT * FROM PRFILE");
			await vm.EmployeeDeds.PrepareWahooQueryAndReadResults("SELECT * FROM PRDEDS");
			await vm.DeductionTypes.PrepareWahooQueryAndReadResults("SELECT * FROM DEDTYPES");
			await vm.W2Records.PrepareReadAsync("SELECT * FROM PRW2 where PRYEAR=-1", "PRW2");
			typeof(W2FormsViewModel).GetField("_iniFile", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(vm, new IniFile(taxTable));
			typeof(W2FormsViewModel).GetField("_selectedW2YearToCalculate", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(vm, 2025);

			vm.CreateThirdPartyPayW2 = true;
			ShownMessages.Capture = [];
			await vm.CalculateW2Command.ExecuteAsync(null);

			Assert.Empty(ShownMessages.Capture);
			var w2 = Assert.Single(vm.CalculatedW2RecordsTable.Rows);
			Assert.True(w2.ThirdParySickPay);
			Assert.Equal((1000m, 1000m, 1000m), (w2.WagesTipsOther, w2.SocSecWages, w2.MedicareWages));
			Assert.Equal((62m, 14.5m), (w2.SocSecWithheld, w2.MedicareWithheld));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
			File.Delete(taxTable);
		}
	}
}
