using System.Reflection;
using System.Runtime.CompilerServices;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WahooORM;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.PayrollW2Forms;

/// <summary>
/// CalculateW2 builds each employee's W-2 with EmployeeWageCalc from the year's deduction totals
/// (PrTaxData.GetCleanDeductionTotals). Its tax data and tables come from SQL Server, so the test hands them over as
/// loaded and calls the builder for each employee as the run does.
/// </summary>
public class W2PerEmployeeTests
{
	[Fact]
	public async Task EachW2TakesOnlyItsOwnEmployeesDeductions()
	{
		// The constructor reads the TTOC list from the machine's tax table folder, which the W-2 run does not use.
		var vm = (W2FormsViewModel)RuntimeHelpers.GetUninitializedObject(typeof(W2FormsViewModel));
		(vm.W2Records, vm.DeductionTypes, vm.EmployeeDeds) = (new(), new(), new());
		var taxData = new PrTaxData();
		taxData.DeductionsTable.Rows.Add(new DedHist { EmpNbr = "1", DedCode = "SIT", CalcType = 3, Amount = 100m });
		taxData.DeductionsTable.Rows.Add(new DedHist { EmpNbr = "2", DedCode = "SIT", CalcType = 3, Amount = 300m });
		taxData.DeductionsTable.Rows.Add(new DedHist { EmpNbr = "2", DedCode = "DEF", CalcType = 5, Amount = 50m });
		foreach (var empNbr in new[] { "1", "2" })
			taxData.EmployeeTaxableEarnings.Add(new TaxEmployee { EmpNbr = empNbr, TotEarnings = 10000m, EarningsByPayroll = [] });
		typeof(W2FormsViewModel).GetField("_taxData", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(vm, taxData);
		vm.DeductionTypes.Rows.Add(new DedTypes { DedCode = "SIT", CalcType = 3, W2TaxID = "MI", ShortName2 = "MI SIT" });
		vm.DeductionTypes.Rows.Add(new DedTypes { DedCode = "DEF", CalcType = 5, W2TaxID = "E", ShortName2 = "457", W2BoxLocation = (int)W2BoxLocation.Box12 });
		var listedDeductions = taxData.GetCleanDeductionTotals(vm.DeductionTypes);

		var wageCalc = typeof(W2FormsViewModel).GetMethod("EmployeeWageCalc", BindingFlags.Instance | BindingFlags.NonPublic)!;
		foreach (var wage in taxData.EmployeeTaxableEarnings)
			await (Task)wageCalc.Invoke(vm, [wage, listedDeductions, new PrFile { EmpNbr = wage.EmpNbr }, new DateTime(2025, 12, 31)])!;

		var first = vm.W2Records.Rows.Single(r => r.EmpNbr == "1");
		var second = vm.W2Records.Rows.Single(r => r.EmpNbr == "2");
		Assert.Equal(100m, Assert.Single(first.States).Amount1);
		Assert.Empty(first.Box12);
		Assert.Equal(300m, Assert.Single(second.States).Amount1);
		Assert.Equal(50m, Assert.Single(second.Box12).Amount1);
	}
}
