using System;
using System.Linq;
using Galteza.Data.Extensions;

namespace Galteza.Data.Calculators.Tax.Federal;

/// <summary>
/// Social Security and Medicare on the given wages for the year's table. Social Security is
/// charged only up to the wage base; the additional Medicare rate applies to the employee share
/// of wages above its own base. Amounts are rounded to cents.
/// </summary>
public class FicaCalculator : IFicaCalculator
{
    public FicaResult Calculate(int year, decimal adjustedGrossIncome)
    {
        // Same lookup as FUTACalculator: throws when no table, or more than one, has this Year.
        var table = TaxTables.Values.Single(t => t.Year == year);

        var socialSecurityWages = Math.Min(table.SocialSecurityWageBase, adjustedGrossIncome);

        var additionalMedicareWages = Math.Max(0m, adjustedGrossIncome - table.AdditionalMedicareWageBase);

        // Table percentages are whole percents, so 6.2 becomes a factor of 0.062.
        return new FicaResult
        {
            SocialSecurity = (socialSecurityWages * (table.FicaEmployeePercentage / 100)).Round(2),
            SocialSecurityEmployer = (socialSecurityWages * (table.FicaEmployerPercentage / 100)).Round(2),
            Medicare = ((adjustedGrossIncome * (table.MedicarePercentage / 100)) +
                        (additionalMedicareWages * (table.AdditionalMedicarePercentage / 100))).Round(2),
            MedicareEmployer = (adjustedGrossIncome * (table.MedicarePercentage / 100)).Round(2)
        };
    }
}
