using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.Federal;

/// <summary>
/// Listed in TaxTables.Values for 2011, but the year's figures are not configured: every figure
/// throws, as the state tables do for a year they do not carry.
/// </summary>
public sealed class TaxTable2011 : ITaxTable
{
    public DateTime EffectiveDate => new(2011, 1, 1);
    public int Year => EffectiveDate.Year;

    public IEnumerable<TaxTableEntry> Brackets => throw NotConfigured(nameof(Brackets));
    public IEnumerable<AllowanceValue> Allowances => throw NotConfigured(nameof(Allowances));
    public IEnumerable<AllowanceValue> AlienAllowances => throw NotConfigured(nameof(AlienAllowances));
    public decimal SocialSecurityWageBase => throw NotConfigured(nameof(SocialSecurityWageBase));
    public decimal FicaEmployeePercentage => throw NotConfigured(nameof(FicaEmployeePercentage));
    public decimal FicaEmployerPercentage => throw NotConfigured(nameof(FicaEmployerPercentage));
    public decimal MedicarePercentage => throw NotConfigured(nameof(MedicarePercentage));
    public decimal AdditionalMedicarePercentage => throw NotConfigured(nameof(AdditionalMedicarePercentage));
    public decimal AdditionalMedicareWageBase => throw NotConfigured(nameof(AdditionalMedicareWageBase));
    public decimal FutaEmployerPercentage => throw NotConfigured(nameof(FutaEmployerPercentage));
    public decimal FutaWageBase => throw NotConfigured(nameof(FutaWageBase));
    public decimal ElectionWorkerFicaMinWages => throw NotConfigured(nameof(ElectionWorkerFicaMinWages));
    public decimal ElectionWorkerFederalMinWages => throw NotConfigured(nameof(ElectionWorkerFederalMinWages));

    private NotImplementedException NotConfigured(string figure) =>
        new($"{figure} is not configured in the federal tax table for {Year}");
}
