using System.Reflection;
using Galteza.Data.Tables;
using WahooORM;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.PayrollQuarterlyTaxForms;

public class LiabilityByDayTests
{
    [Fact]
    public async Task PaycheckLiabilityIsFederalTaxPlusBothSharesOfFicaAndMedicare()
    {
        var vm = new QuarterlyTaxFormsViewModel();
        var taxData = new PrTaxData();
        taxData.EmployeeTaxableEarnings.Add(new TaxEmployee
        {
            EmpNbr = "100",
            EarningsByPayroll = [Check(7, new DateTime(2025, 1, 15)), Check(8, new DateTime(2025, 1, 29))],
        });
        // The quarter to date holds both checks' FICA and Medicare; each day takes only its own check's.
        var calc = new PRTAX { EmpNbr = "100", QTDFicaTax = 124m, QTDMedTax = 29m, QTDFicaWages = 2000m };

        var method = typeof(QuarterlyTaxFormsViewModel).GetMethod("CreateLiabilityByDay", BindingFlags.Instance | BindingFlags.NonPublic)!;
        var list = await (Task<SynchronizedObservableCollection<DatedAmount>>)method.Invoke(vm,
            [taxData, new List<string> { "100" }, new List<PRTAX> { calc }, new DateTime(2025, 1, 1), new DateTime(2025, 1, 1)])!;

        Assert.Equal([new DateTime(2025, 1, 15), new DateTime(2025, 1, 29)], list.Select(d => d.DaDate));
        Assert.All(list, day => Assert.Equal(120m + (62m + 14.5m) * 2, day.DaAmount));
        Assert.Equal(546m, list.Sum(d => d.DaAmount));
        Assert.All(list, day => Assert.Equal(1000m, day.Amount));
    }

    // One check of 1000 wages: federal 120 (calc type 1), FICA 62 (2) and Medicare 14.50 (18), the FICA first so a
    // deduction of another code comes before the federal one.
    private static TaxEmpPayrollEarnings Check(int payrollId, DateTime payDate) => new()
    {
        EmpNbr = "100", PayrollId = payrollId, PayDate = payDate, Wages = 1000m,
        PrTaxData = new PayrollCheckTaxData
        {
            Deductions =
            [
                new PayrollCheckDeduction { EmpNbr = "100", DedCode = "FICA", CalcType = 2, DedAmt = 62m },
                new PayrollCheckDeduction { EmpNbr = "100", DedCode = "FIT", CalcType = 1, DedAmt = 120m },
                new PayrollCheckDeduction { EmpNbr = "100", DedCode = "MED", CalcType = 18, DedAmt = 14.5m },
            ],
        },
    };
}
