using System.Globalization;
using System.Reflection;
using Galteza.Data.Tables;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.PayrollQuarterlyTaxForms;

/// <summary>
/// The 941's calculation loads the quarter with PrTaxData.LoadTaxData: its deduction totals give the quarter's taxes
/// (lines 3 and 5, through the employee's PRTAX row) and its per-check deductions the liability by day (Schedule B,
/// line 16). A check whose federal withholding was adjusted after the calculation must count the adjusted figure
/// in both, or the gap lands in the fraction of cents. The loader writes its dates in the current culture's default
/// form, which SQL Server reads; the test gives it a culture writing them as the SQLite stand-in compares them.
/// </summary>
public class PostCalcAdjustmentLiabilityTests : IClassFixture<CogPortalFixture>
{
	private readonly CogPortalFixture _portal;

	public PostCalcAdjustmentLiabilityTests(CogPortalFixture portal) => _portal = portal;

	// GLTrans, DedHist, PayrollInfo and PRTypes as PrTaxData.LoadTaxData reads them; each test adds its own PRThirdPartyPay.
	internal static readonly string[] TaxDataTables =
	[
		"CREATE TABLE GLTrans (TransactionId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), SOEType NVARCHAR(5), Taxable BIT, Amount DECIMAL(18,2), EmpNbr NVARCHAR(10), " +
		"Flag4 INT, HrsType NVARCHAR(10), ReferenceId INT)",
		"CREATE TABLE DedHist (DedHistID INTEGER PRIMARY KEY AUTOINCREMENT, EmpNbr NVARCHAR(10), DedCode NVARCHAR(10), CalcType INT, Amount DECIMAL(18,2), " +
		"PostCalcAdjustment DECIMAL(18,2), PayrollID INT, EffDate DATETIME, ExemptFlag BIT, DeferredCompFlag BIT)",
		"CREATE TABLE PayrollInfo (PayrollInfoId INTEGER PRIMARY KEY AUTOINCREMENT, PayrollID INT, PayDate DATETIME, LowEarningsEffDate DATETIME, HighEarningsEffDate DATETIME)",
		"CREATE TABLE PRTypes (PRTypesId INTEGER PRIMARY KEY AUTOINCREMENT, PRCode NVARCHAR(10), W2LineId INT)",
	];

	[Fact]
	public async Task A_check_with_a_post_calculation_adjustment_has_its_liability_equal_its_total_tax()
	{
		using var conn = _portal.Connect();
		foreach (var sql in TaxDataTables.Concat(new[]
		{
			"CREATE TABLE PRThirdPartyPay (PRThirdPartyPayId INTEGER PRIMARY KEY AUTOINCREMENT, EmpNbr NVARCHAR(10), EffDate DATETIME)",
			"INSERT INTO PRTypes (PRCode, W2LineId) VALUES ('REG', 1)",
			// Payroll 7 paid on 15 January: 1,000 wages; federal 120 adjusted to 100 after the calculation, FICA 62, Medicare 14.50.
			"INSERT INTO PayrollInfo (PayrollID, PayDate) VALUES (7, '2025-01-15 00:00:00')",
			"INSERT INTO GLTrans (SOE, SOEType, Taxable, Amount, EmpNbr, Flag4, HrsType) VALUES ('pr', 'pr', 1, 1000, '100', 7, 'REG')",
			"INSERT INTO DedHist (EmpNbr, DedCode, CalcType, Amount, PostCalcAdjustment, PayrollID, EffDate) VALUES " +
			"('100', 'FIT', 1, 120, 100, 7, '2025-01-15 00:00:00'), ('100', 'FICA', 2, 62, NULL, 7, '2025-01-15 00:00:00'), ('100', 'MED', 18, 14.5, NULL, 7, '2025-01-15 00:00:00')",
		}))
			await conn.ExecuteNonQueryAsync(sql);

		var culture = CultureInfo.CurrentCulture;
		var sortable = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		(sortable.DateTimeFormat.ShortDatePattern, sortable.DateTimeFormat.LongTimePattern) = ("yyyy-MM-dd", "HH:mm:ss");
		try
		{
			CultureInfo.CurrentCulture = sortable;
			var qtrTaxData = new PrTaxData();
			await qtrTaxData.LoadTaxData(conn, new DateTime(2025, 1, 1), new DateTime(2025, 3, 31));

			// The employee's PRTAX row takes the quarter's totals (CreateEmployeeWageRecord).
			var totals = Assert.Single(qtrTaxData.DeductionTotals);
			var calc = new PRTAX { EmpNbr = "100", QTDFedTax = totals.FedWithhold, QTDFicaTax = totals.Fica, QTDMedTax = totals.Medicare };
			var method = typeof(QuarterlyTaxFormsViewModel).GetMethod("CreateLiabilityByDay", BindingFlags.Instance | BindingFlags.NonPublic)!;
			var days = await (Task<SynchronizedObservableCollection<DatedAmount>>)method.Invoke(new QuarterlyTaxFormsViewModel(),
				[qtrTaxData, new List<string> { "100" }, new List<PRTAX> { calc }, new DateTime(2025, 1, 1), new DateTime(2025, 1, 1)])!;

			var day = Assert.Single(days);
			Assert.Equal(new DateTime(2025, 1, 15), day.DaDate);
			Assert.Equal(100m, totals.FedWithhold);
			Assert.Equal(totals.FedWithhold + (totals.Fica + totals.Medicare) * 2, day.DaAmount);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}
}
