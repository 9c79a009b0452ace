using System.Globalization;
using System.Reflection;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.PayrollQuarterlyTaxForms;

/// <summary>
/// The 941's Calculate (QuarterlyTaxFormsWindow over QuarterlyTaxFormsViewModel) recalculates a quarter that was
/// calculated before: the quarter's saved PRTAX rows are replaced only when the new ones are saved. The quarter holds
/// one employee's third-party sick pay whose FICA-exempt flag was never set, which counts as not exempt. The loader
/// writes its dates in the current culture's default form, which SQL Server reads; the test gives it a culture
/// writing them as the SQLite stand-in compares them.
/// </summary>
public class QuarterlyCalculationTests : IClassFixture<CogPortalFixture>
{
	private readonly CogPortalFixture _portal;

	public QuarterlyCalculationTests(CogPortalFixture portal) => _portal = portal;

	[Fact]
	public async Task Recalculating_keeps_the_saved_rows_until_the_new_ones_are_saved_and_counts_unflagged_sick_pay_year_to_date()
	{
		using var conn = _portal.Connect();
		foreach (var sql in PostCalcAdjustmentLiabilityTests.TaxDataTables.Concat(new[]
		{
			"CREATE TABLE PRThirdPartyPay (PRThirdPartyPayId INTEGER PRIMARY KEY AUTOINCREMENT, EmpNbr NVARCHAR(10), EffDate DATETIME, PayAmount DECIMAL(18,2), " +
			"FedWH DECIMAL(18,2), FICAWH DECIMAL(18,2), MedWH DECIMAL(18,2), StateWH DECIMAL(18,2), CityWH DECIMAL(18,2), FicaExempt BIT)",
			"CREATE TABLE Departments (DepartmentsId INTEGER PRIMARY KEY AUTOINCREMENT, MDFICAEmpNbr NVARCHAR(10), MDMEDEmpNbr NVARCHAR(10))",
			"CREATE TABLE PrFile (PrFileId INTEGER PRIMARY KEY AUTOINCREMENT, EmpNbr NVARCHAR(10), SSN NVARCHAR(11), FirstName NVARCHAR(20), LastName NVARCHAR(20), " +
			"Type NVARCHAR(1), ElectionWorkerFlag BIT)",
			"CREATE TABLE PrDeds (PrDedsId INTEGER PRIMARY KEY AUTOINCREMENT, EmpNbr NVARCHAR(10), DedCode NVARCHAR(10))",
			"CREATE TABLE DedTypes (DedTypesId INTEGER PRIMARY KEY AUTOINCREMENT, DedCode NVARCHAR(10), CalcType INT)",
			"CREATE TABLE PRTAX (PrTaxId INTEGER PRIMARY KEY AUTOINCREMENT, PRYear INT, PRQtr INT, EmpNbr NVARCHAR(12), SSN NVARCHAR(11), SickPay BIT, " +
			"QTDFicaWages DECIMAL(18,2), YTDFicaWages DECIMAL(18,2), YTDMedWages DECIMAL(18,2))",
			"CREATE TABLE QuarterlyTax (QtId INTEGER PRIMARY KEY AUTOINCREMENT, PrYear INT, PrQtr INT, EmployerId NVARCHAR(10), ByDayLiabilities TEXT, IrsDeposits TEXT)",
			// Employee 100 with FICA and Medicare deductions; the third party paid 1,000 of sick pay on 14 February 2025 and
			// withheld the employee's 62.00 FICA and 14.50 Medicare. Its FICA-exempt flag was never set.
			"INSERT INTO PrFile (EmpNbr, SSN, FirstName, LastName, Type, ElectionWorkerFlag) VALUES ('100', '123-45-6789', 'Ann', 'Lee', 'R', 0)",
			"INSERT INTO DedTypes (DedCode, CalcType) VALUES ('FICA', 2), ('MED', 18)",
			"INSERT INTO PrDeds (EmpNbr, DedCode) VALUES ('100', 'FICA'), ('100', 'MED')",
			"INSERT INTO PRThirdPartyPay (EmpNbr, EffDate, PayAmount, FedWH, FICAWH, MedWH, StateWH, CityWH, FicaExempt) VALUES " +
			"('100', '2025-02-14 00:00:00', 1000, 0, 62, 14.5, 0, 0, NULL)",
			// The quarter's row from an earlier calculation.
			"INSERT INTO PRTAX (PRYear, PRQtr, EmpNbr, SickPay, QTDFicaWages, YTDFicaWages) VALUES (2025, 1, '100', 0, 500, 500)",
		}))
			await conn.ExecuteNonQueryAsync(sql);

		var culture = CultureInfo.CurrentCulture;
		var sortable = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		(sortable.DateTimeFormat.ShortDatePattern, sortable.DateTimeFormat.LongTimePattern) = ("yyyy-MM-dd", "HH:mm:ss");
		try
		{
			CultureInfo.CurrentCulture = sortable;
			var vm = new QuarterlyTaxFormsViewModel(NullLogger<QuarterlyTaxFormsViewModel>.Instance) { WahooConnection = conn };
			// What OnLoadedAsync (whose base opens the SQL Server connection, and whose quarter list uses T-SQL date
			// functions) loads: the employees, their deductions and the deduction types, each employee's deductions.
			WahooTable<T> Field<T>(string name) where T : new() =>
				(WahooTable<T>)typeof(QuarterlyTaxFormsViewModel).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(vm)!;
			var (employees, employeeDeds, deductionTypes) = (Field<PrFile>("_employees"), Field<PrDeds>("_employeeDeds"), Field<DedTypes>("_deductionTypes"));
			vm.WahooTableConfiguration(Field<PRTAX>("_calculatedQtrRecordsTable"));
			vm.WahooTableConfiguration(employees);
			vm.WahooTableConfiguration(employeeDeds);
			vm.WahooTableConfiguration(deductionTypes);
			vm.WahooTableConfiguration(vm.QuarterlyTaxTable);
			await employees.PrepareWahooQueryAndReadResults("SELECT * FROM PRFILE");
			await employeeDeds.PrepareWahooQueryAndReadResults("SELECT * FROM PRDEDS");
			await deductionTypes.PrepareWahooQueryAndReadResults("SELECT * FROM DEDTYPES");
			foreach (var emp in employees.Rows)
			{
				emp.PrDedsList = new WahooTable<PrDeds>();
				emp.PrDedsList.Rows.AddRange(employeeDeds.Rows.Where(d => d.EmpNbr == emp.EmpNbr).ToWahooObservableCollection());
			}

			// The user picks the first quarter of 2025 (the window's handler loads it) and enters the 76.50 deposited.
			vm.SelectedQtrYearToCalculate = new QuarterlyTaxYearAndQuarter { PrYear = 2025, PrQuarter = 1 };
			await vm.OnSelectedQtrYearToCalculateChangedAsync(vm.SelectedQtrYearToCalculate);
			vm.CurrentItem.IrsDepositsList.Add(new DatedAmount { DaDate = new DateTime(2025, 2, 20), DaAmount = 76.5m });

			// Calculate, answering No when asked about the fraction of cents: nothing is saved and the earlier rows stay.
			ShownMessages.Capture = [];
			ShownMessages.Answer = 7;
			await vm.CalculateQtrCommand.ExecuteAsync(null);
			Assert.StartsWith("Fraction of cents is", Assert.Single(ShownMessages.Capture));
			Assert.Equal(500m, Convert.ToDecimal(await conn.ExecuteScalerAsync("SELECT SUM(QTDFicaWages) FROM PRTAX WHERE PRYear = 2025 AND PRQtr = 1")));

			// Calculate again, answering Yes: the new rows replace the earlier one. The sick pay counts toward the year to
			// date Social Security and Medicare wages as it does toward the quarter's.
			ShownMessages.Capture = [];
			ShownMessages.Answer = 6;
			await vm.CalculateQtrCommand.ExecuteAsync(null);
			Assert.Contains(ShownMessages.Capture, m => m.StartsWith("The quarterly taxes were successfully calculated."));
			Assert.Equal(0, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT COUNT(*) FROM PRTAX WHERE QTDFicaWages = 500")));
			Assert.Equal(1000m, Convert.ToDecimal(await conn.ExecuteScalerAsync("SELECT QTDFicaWages FROM PRTAX WHERE SickPay = 1")));
			Assert.Equal(1000m, Convert.ToDecimal(await conn.ExecuteScalerAsync("SELECT YTDFicaWages FROM PRTAX WHERE SickPay = 1")));
			Assert.Equal(1000m, Convert.ToDecimal(await conn.ExecuteScalerAsync("SELECT YTDMedWages FROM PRTAX WHERE SickPay = 1")));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}
}
