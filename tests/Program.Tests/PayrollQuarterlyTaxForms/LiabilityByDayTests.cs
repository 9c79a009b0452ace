/*
 * Tests QuarterlyTaxFormsViewModel's private CreateLiabilityByDay, called through reflection with
 * the quarter's PrTaxData, the employee numbers, their PRTAX rows and two dates, and awaited as a
 * Task of a DatedAmount collection. Check builds one 1000-wage paycheck with FICA, FIT and MED
 * deductions. TwoChecksOfAQuarter puts two such checks for employee 100 into one quarter, with
 * quarter-to-date totals equal to their sum. Because those totals are double one check, any day
 * that used a quarter figure instead of its own check would show a doubled value.
 */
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
        // Each day takes only its own check's FICA and Medicare.
        var list = await TwoChecksOfAQuarter();

        // One entry per pay date, in pay-date order.
        Assert.Equal([new DateTime(2025, 1, 15), new DateTime(2025, 1, 29)], list.Select(d => d.DaDate));
        // Per check: 120 federal + (62 FICA + 14.50 Medicare) × 2 shares = 120 + 153 = 273.
        Assert.All(list, day => Assert.Equal(120m + (62m + 14.5m) * 2, day.DaAmount));
        // Two checks at 273 each give 546.
        Assert.Equal(546m, list.Sum(d => d.DaAmount));
        // Amount carries the check's own 1000 wages.
        Assert.All(list, day => Assert.Equal(1000m, day.Amount));
    }

    [Fact]
    public async Task PaycheckStateAndLocalWithholdingAreTheirOwnDeductions()
    {
        var vm = new QuarterlyTaxFormsViewModel();
        var check = Check(7, new DateTime(2025, 1, 15));
        check.PrTaxData!.Deductions.Add(new PayrollCheckDeduction { EmpNbr = "100", DedCode = "SIT", CalcType = 3, DedAmt = 40m });
        check.PrTaxData.Deductions.Add(new PayrollCheckDeduction { EmpNbr = "100", DedCode = "CITY", CalcType = 4, DedAmt = 10m });
        var taxData = new PrTaxData();
        taxData.EmployeeTaxableEarnings.Add(new TaxEmployee { EmpNbr = "100", EarningsByPayroll = [check] });
        // The private _deductionTypes table maps each deduction code to its calc type. Here SIT
        // gets 3 and CITY gets 4, and the test reads state and local withholding from those two
        // deductions.
        var types = (WahooTable<DedTypes>)typeof(QuarterlyTaxFormsViewModel).GetField("_deductionTypes", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(vm)!;
        foreach (var (code, calcType) in new[] { ("FICA", 2), ("FIT", 1), ("MED", 18), ("SIT", 3), ("CITY", 4) })
            types.Rows.Add(new DedTypes { DedCode = code, CalcType = calcType });

        var method = typeof(QuarterlyTaxFormsViewModel).GetMethod("CreateLiabilityByDay", BindingFlags.Instance | BindingFlags.NonPublic)!;
        var list = await (Task<SynchronizedObservableCollection<DatedAmount>>)method.Invoke(vm,
            [taxData, new List<string> { "100" }, new List<PRTAX> { new() { EmpNbr = "100" } }, new DateTime(2025, 1, 1), new DateTime(2025, 1, 1)])!;

        // A single check gives a single day.
        var day = Assert.Single(list);
        Assert.Equal(40m, day.StateWithhold);
        Assert.Equal(10m, day.LocalWithhold);
    }

    [Fact]
    public async Task PaycheckFicaTaxIsThatChecksOwnNotTheQuarters()
    {
        var list = await TwoChecksOfAQuarter();

        Assert.Equal(2, list.Count);
        // Traced per check: 120 federal + 62 FICA = 182, not built from the quarter's 124.
        Assert.All(list, day => Assert.Equal(120m + 62m, day.Month1Amt));
        // 62 + 14.50 = 76.50 per check, against 124 + 29 = 153 for the quarter.
        Assert.All(list, day => Assert.Equal(62m + 14.5m, day.FicaTax));
    }

    [Fact]
    public async Task PaycheckSocialSecurityWagesAreThatChecksOwnNotTheQuarters()
    {
        var list = await TwoChecksOfAQuarter();

        Assert.Equal(2, list.Count);
        // Each day has its own 1000 wages, and the two days together match the quarter's 2000.
        Assert.All(list, day => Assert.Equal(1000m, day.SSandMed));
        Assert.Equal(2000m, list.Sum(d => d.SSandMed));
    }

    // Two checks of the same employee in the quarter, with the quarter to date holding both checks' FICA and
    // Medicare tax and social-security wages.
    private static async Task<SynchronizedObservableCollection<DatedAmount>> TwoChecksOfAQuarter()
    {
        var vm = new QuarterlyTaxFormsViewModel();
        var taxData = new PrTaxData();
        taxData.EmployeeTaxableEarnings.Add(new TaxEmployee
        {
            EmpNbr = "100",
            EarningsByPayroll = [Check(7, new DateTime(2025, 1, 15)), Check(8, new DateTime(2025, 1, 29))],
        });
        // Each figure is exactly two checks' worth: 124 = 2 × 62, 29 = 2 × 14.50 and 2000 = 2 ×
        // 1000.
        var calc = new PRTAX { EmpNbr = "100", QTDFicaTax = 124m, QTDMedTax = 29m, QTDFicaWages = 2000m };

        var method = typeof(QuarterlyTaxFormsViewModel).GetMethod("CreateLiabilityByDay", BindingFlags.Instance | BindingFlags.NonPublic)!;
        return await (Task<SynchronizedObservableCollection<DatedAmount>>)method.Invoke(vm,
            [taxData, new List<string> { "100" }, new List<PRTAX> { calc }, new DateTime(2025, 1, 1), new DateTime(2025, 1, 1)])!;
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
