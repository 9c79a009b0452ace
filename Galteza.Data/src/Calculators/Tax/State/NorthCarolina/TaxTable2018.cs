/*
 * Supplies North Carolina's 2018 constants to the TaxTable base; the rate, allowance value and
 * deductions match the 2017 table, and only the SUI wage base, 23,500, differs.
 */
namespace Galteza.Data.Calculators.Tax.State.NorthCarolina; 

public class TaxTable2018 : TaxTable {
    public override int Year {
        get { return 2018; }
    }

    public override decimal SuiWageBase {
        get { return 23_500; }
    }

    public override decimal AllowanceValue {
        get { return 2_500m; }
    }
    
    public override decimal TaxRate {
        get { return 0.05599m; }
    }

    /// <summary>
    /// Only head of household gets 14,000; every other status falls through to 8,750.
    /// </summary>
    public override decimal StandardDeduction(FilingStatus taxStatus) {
        if (taxStatus == FilingStatus.HeadOfHousehold) {
            return 14_000;
        }

        return 8_750;
    }
}
