using System.Reflection;
using System.Runtime.CompilerServices;
using Galteza.Data;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.PayrollW2Forms;

/// <summary>
/// Deduction types (menu 35, DeductionsWindow over DeductionsViewModel) and the W-2 (W2FormsViewModel): the W-2
/// places a deduction in box 12 (under its W2TaxID), box 14 (under its ShortName2) or box 10 by its type's W2BoxLocation.
/// The window binds CurrentItem.W2TaxID, CurrentItem.W2BoxLocation (its picker stores the W2BoxLocation value) and
/// CurrentItem.ShortName2; the test sets those, saves through
/// the view model's save (as the window's unsaved-changes prompt runs it, staying off the window's grid, which isn't
/// here) and builds the employee's W-2 from the deduction types the W-2 window loads, as W2PerEmployeeTests does.
/// </summary>
// Joins the static settings' collection: the deduction types view model reads the user's show-inactive setting.
[Collection("AppSettings")]
public class W2DeductionTypeFieldsTests : IClassFixture<CogPortalFixture>
{
	private readonly CogPortalFixture _portal;

	public W2DeductionTypeFieldsTests(CogPortalFixture portal) => _portal = portal;

	[Fact]
	public async Task Deduction_types_given_a_W2_box_in_their_window_reach_boxes_12_14_and_10_of_the_W2()
	{
		using var conn = _portal.Connect();
		foreach (var sql in new[]
		{
			"CREATE TABLE DedTypes (DedTypesId INTEGER PRIMARY KEY AUTOINCREMENT, DedCode NVARCHAR(10), Description NVARCHAR(40), ShortName1 NVARCHAR(10), ShortName2 NVARCHAR(10), " +
			"CalcType INT, W2TaxID NVARCHAR(10), W2BoxLocation INT, ActiveStatus NVARCHAR(1), ExemptFlag BIT, DeferredCompFlag BIT, PRSParam1Title NVARCHAR(30))",
			// A 457 plan, union dues and a dependent care plan as the window saved them before it had the W-2 fields.
			"INSERT INTO DedTypes (DedCode, ShortName2, CalcType, ActiveStatus, ExemptFlag, DeferredCompFlag) VALUES ('Def', '457', 5, 'A', 0, 1)",
			"INSERT INTO DedTypes (DedCode, CalcType, ActiveStatus, ExemptFlag, DeferredCompFlag) VALUES ('Dues', 6, 'A', 0, 0)",
			"INSERT INTO DedTypes (DedCode, CalcType, ActiveStatus, ExemptFlag, DeferredCompFlag) VALUES ('Dcap', 6, 'A', 0, 0)",
		})
			await conn.ExecuteNonQueryAsync(sql);

		var showInactive = AppSettings.UsrShowInactiveItems;
		try
		{
			AppSettings.UsrShowInactiveItems = true;
			var deductions = new DeductionsViewModel(NullLogger<DeductionsViewModel>.Instance) { WahooConnection = conn };
			var dedTypesTable = (WahooTable<DedTypes>)typeof(DeductionsViewModel).GetField("_dedTypesTable", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(deductions)!;
			deductions.WahooTableConfiguration(dedTypesTable);
			await dedTypesTable.PrepareWahooQueryAndReadResults("select * from DedTypes ORDER BY DedCode");
			ShownMessages.Capture = [];
			foreach (var (code, box, taxId, shortName) in new[] { ("Def", W2BoxLocation.Box12, "G", "457"), ("Dues", W2BoxLocation.Box14, null, "UNION"), ("Dcap", W2BoxLocation.DependentCare, null, null) })
			{
				deductions.CurrentItem = dedTypesTable.Rows.Single(r => r.DedCode == code);
				deductions.CurrentItem.W2BoxLocation = (int)box;
				(deductions.CurrentItem.W2TaxID, deductions.CurrentItem.ShortName2) = (taxId!, shortName!);
				Assert.True(await deductions.OnSaveChangesAsync(deductions.CurrentItem, true, false));
			}
		}
		finally
		{
			AppSettings.UsrShowInactiveItems = showInactive;
		}

		// The W-2 window's deduction types, and one employee's year: 50 withheld for each type, 100 dependent care in the earnings.
		var vm = (W2FormsViewModel)RuntimeHelpers.GetUninitializedObject(typeof(W2FormsViewModel));
		(vm.W2Records, vm.DeductionTypes, vm.EmployeeDeds) = (new(), new(conn), new());
		await vm.DeductionTypes.PrepareWahooQueryAndReadResults("SELECT * FROM DEDTYPES");
		var taxData = new PrTaxData();
		foreach (var (code, calcType) in new[] { ("Def", 5), ("Dues", 6), ("Dcap", 6) })
			taxData.DeductionsTable.Rows.Add(new DedHist { EmpNbr = "1", DedCode = code, CalcType = calcType, Amount = 50m });
		taxData.EmployeeTaxableEarnings.Add(new TaxEmployee { EmpNbr = "1", TotEarnings = 10000m, EarningsByPayroll = [new TaxEmpPayrollEarnings { DepCare = 100m }] });
		typeof(W2FormsViewModel).GetField("_taxData", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(vm, taxData);
		var wageCalc = typeof(W2FormsViewModel).GetMethod("EmployeeWageCalc", BindingFlags.Instance | BindingFlags.NonPublic)!;
		await (Task)wageCalc.Invoke(vm, [taxData.EmployeeTaxableEarnings[0], taxData.GetCleanDeductionTotals(vm.DeductionTypes), new PrFile { EmpNbr = "1" }, new DateTime(2025, 12, 31)])!;

		var w2 = Assert.Single(vm.W2Records.Rows);
		var (box12, box14) = (Assert.Single(w2.Box12), Assert.Single(w2.Box14));
		Assert.Equal(("G", 50m), (box12.Code, box12.Amount1));
		Assert.Equal(("UNION", 50m), (box14.Code, box14.Amount1));
		// Box 10: the earnings' 100 and the dependent care plan's 50, not the union dues.
		Assert.Equal(150m, w2.DependentCareBene);
	}
}
