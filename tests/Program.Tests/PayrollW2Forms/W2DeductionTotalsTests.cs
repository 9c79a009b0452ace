/*
 * Checks that PrTaxData.GetCleanDeductionTotals turns the DedHist rows into one total per employee
 * and deduction code, taking a row's post-calculation adjustment in place of its amount and the
 * tax label and W-2 box from the matching deduction type.
 */
using Galteza.Data.Tables;
using WahooORM;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.PayrollW2Forms;

public class W2DeductionTotalsTests
{
    [Fact]
    public void TotalsPerEmployeeAndCodeTakeAdjustmentsAndDeductionTypeCodes()
    {
        var taxData = new PrTaxData();
        taxData.DeductionsTable.Rows.Add(new DedHist { EmpNbr = "1", DedCode = "SIT", CalcType = 3, Amount = 100m });
        // The adjustment replaces this row's 80, so employee 1's SIT total is expected as 100 + 50
        // = 150, not 180 or 230.
        taxData.DeductionsTable.Rows.Add(new DedHist { EmpNbr = "1", DedCode = "SIT", CalcType = 3, Amount = 80m, PostCalcAdjustment = 50m });
        // This history row sets the deferred-compensation flag, yet the total's flag is expected
        // false, so the total does not take it from this row.
        taxData.DeductionsTable.Rows.Add(new DedHist { EmpNbr = "2", DedCode = "CITY", CalcType = 4, Amount = 20m, DeferredCompFlag = true, ExemptFlag = true });
        var types = new WahooTable<DedTypes>();
        types.Rows.Add(new DedTypes { DedCode = "SIT", CalcType = 3, W2TaxID = "MI", ShortName2 = "MI SIT", W2BoxLocation = 1 });
        // The city total's tax ID is expected from PRSParam1Title, while the state total's comes
        // from ShortName2 rather than W2TaxID.
        types.Rows.Add(new DedTypes { DedCode = "CITY", CalcType = 4, W2TaxID = "GR", ShortName2 = "City", PRSParam1Title = "GRAND RAPIDS" });

        var totals = taxData.GetCleanDeductionTotals(types);

        var sit = Assert.Single(totals, t => t.EmpNbr == "1");
        Assert.Equal(150m, sit.TotAmount);
        Assert.True(sit.StateTaxFlag);
        Assert.Equal("MI SIT", sit.TaxId);
        Assert.Equal(1, sit.W2Box);
        var city = Assert.Single(totals, t => t.EmpNbr == "2");
        Assert.Equal("GRAND RAPIDS", city.TaxId);
        Assert.False(city.DeferredCompFlag);
    }
}
