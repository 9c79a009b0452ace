using System.Linq;
using Galteza.Data.Extensions;

namespace Galteza.Data.Calculators.Tax.Federal;

/// <summary>
/// Yearly federal income tax withholding from the year's bracket table: Base plus Percentage of
/// the income over the row's Minimum, rounded to cents.
/// </summary>
public class FederalWithholdingCalculator : IFederalWithholdingCalculator
{
    public decimal Calculate(int year, decimal annualIncome, FilingStatus filingStatus = FilingStatus.Single)
    {
        // Same lookup as FUTACalculator: throws when no table, or more than one, has this Year.
        var table = TaxTables.Values.Single(t => t.Year == year);

        // Rows abut (each Maximum is the next Minimum), so a boundary income takes the upper row,
        // whose Base already holds the tax up to it. No row (a negative income, or a status the
        // table has no rows for) withholds nothing.
        var bracket = table.Brackets
            .Where(b => b.TaxFilingStatus == filingStatus)
            .FirstOrDefault(b => annualIncome >= b.Minimum && annualIncome < b.Maximum);

        if (bracket == null)
        {
            return 0m;
        }

        var tax = bracket.Base + ((annualIncome - bracket.Minimum) * (bracket.Percentage / 100));

        return tax.Round(2);
    }
}
