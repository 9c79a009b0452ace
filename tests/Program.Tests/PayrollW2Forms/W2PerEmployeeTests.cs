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

	[Fact]
	public async Task WageBoxesKeepTheWagesWhenTheWithholdingTypesHaveNoW2TaxId()
	{
		var (vm, taxData) = EmployerWithFederalFicaAndMedicareTypes();
		taxData.EmployeeTaxableEarnings.Add(new TaxEmployee { EmpNbr = "1", TotEarnings = 10000m, EarningsByPayroll = [] });

		var wageCalc = typeof(W2FormsViewModel).GetMethod("EmployeeWageCalc", BindingFlags.Instance | BindingFlags.NonPublic)!;
		await (Task)wageCalc.Invoke(vm, [taxData.EmployeeTaxableEarnings[0], taxData.GetCleanDeductionTotals(vm.DeductionTypes), new PrFile { EmpNbr = "1" }, new DateTime(2025, 12, 31)])!;

		var w2 = Assert.Single(vm.W2Records.Rows);
		Assert.Equal((10000m, 10000m, 10000m), (w2.WagesTipsOther, w2.SocSecWages, w2.MedicareWages));
	}

	[Fact]
	public void ElectionWorkerWageBoxesKeepTheWagesWhenTheWithholdingTypesHaveNoW2TaxId()
	{
		var (vm, taxData) = EmployerWithFederalFicaAndMedicareTypes();
		taxData.EmployeeTaxableEarnings.Add(new TaxEmployee { EmpNbr = "1", TotEarnings = 10000m, EarningsByPayroll = [] });
		foreach (var code in new[] { "FIT", "FICA", "MED" })
			vm.EmployeeDeds.Rows.Add(new PrDeds { EmpNbr = "1", DedCode = code });

		var electionWorkerW2 = typeof(W2FormsViewModel).GetMethod("CreateElectionWorkerW2", BindingFlags.Instance | BindingFlags.NonPublic)!;
		electionWorkerW2.Invoke(vm, [taxData.EmployeeTaxableEarnings[0], new PrFile { EmpNbr = "1", ElectionWorkerFlag = true }, taxData.GetCleanDeductionTotals(vm.DeductionTypes), 2000m]);

		var w2 = Assert.Single(vm.W2Records.Rows);
		Assert.Equal((10000m, 10000m, 10000m), (w2.WagesTipsOther, w2.SocSecWages, w2.MedicareWages));
	}

	// An employer whose federal, FICA and Medicare withholding types were saved without a W-2 tax ID (the field the
	// deductions window asks of state, local and box 12/14 types), and one employee's withholding deductions.
	private static (W2FormsViewModel, PrTaxData) EmployerWithFederalFicaAndMedicareTypes()
	{
		var vm = (W2FormsViewModel)RuntimeHelpers.GetUninitializedObject(typeof(W2FormsViewModel));
		(vm.W2Records, vm.DeductionTypes, vm.EmployeeDeds) = (new(), new(), new());
		var taxData = new PrTaxData();
		foreach (var (code, calcType, amount) in new[] { ("FIT", 1, 1200m), ("FICA", 2, 620m), ("MED", 18, 145m) })
		{
			vm.DeductionTypes.Rows.Add(new DedTypes { DedCode = code, CalcType = calcType });
			taxData.DeductionsTable.Rows.Add(new DedHist { EmpNbr = "1", DedCode = code, CalcType = calcType, Amount = amount });
		}
		typeof(W2FormsViewModel).GetField("_taxData", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(vm, taxData);
		return (vm, taxData);
	}
}
