/*
 * Supplies North Carolina's 2016 constants to the TaxTable base: a flat 0.0585 rate, 2,500 per
 * allowance, a 22,300 SUI wage base and a standard deduction chosen by filing status.
 */
namespace Galteza.Data.Calculators.Tax.State.NorthCarolina; 

public class TaxTable2016 : TaxTable {
    public override int Year {
        get { return 2016; }
    }

    public override decimal SuiWageBase {
        get { return 22_300; }
    }

    public override decimal AllowanceValue {
        get { return 2_500m; }
    }
    
    public override decimal TaxRate {
        get { return 0.0585m; }
    }

    /// <summary>
    /// Only head of household gets 12,400; every other status falls through to 7,750.
    /// </summary>
    public override decimal StandardDeduction(FilingStatus taxStatus) {
        if (taxStatus == FilingStatus.HeadOfHousehold) {
            return 12_400;
        }

        return 7_750;
    }
}
