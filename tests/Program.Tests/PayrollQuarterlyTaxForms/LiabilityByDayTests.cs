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
            EarningsByPayroll =
            [
                new TaxEmpPayrollEarnings
                {
                    EmpNbr = "100", PayrollId = 7, PayDate = new DateTime(2025, 1, 15), Wages = 1000m,
                    PrTaxData = new PayrollCheckTaxData
                    {
                        Deductions = [new PayrollCheckDeduction { EmpNbr = "100", DedCode = "FIT", DedAmt = 120m }],
                    },
                },
            ],
        });
        var calc = new PRTAX { EmpNbr = "100", QTDFicaTax = 62m, QTDMedTax = 14.5m, QTDFicaWages = 1000m };

        var method = typeof(QuarterlyTaxFormsViewModel).GetMethod("CreateLiabilityByDay", BindingFlags.Instance | BindingFlags.NonPublic)!;
        var list = await (Task<SynchronizedObservableCollection<DatedAmount>>)method.Invoke(vm,
            [taxData, new List<string> { "100" }, new List<PRTAX> { calc }, new DateTime(2025, 1, 1), new DateTime(2025, 1, 1)])!;

        var day = Assert.Single(list);
        Assert.Equal(new DateTime(2025, 1, 15), day.DaDate);
        Assert.Equal(120m + (62m + 14.5m) * 2, day.DaAmount);
        Assert.Equal(1000m, day.Amount);
    }
}
