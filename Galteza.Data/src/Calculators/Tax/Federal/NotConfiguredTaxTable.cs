/*
 * Gives each year in the list a table whose Year matches, so lookups by year succeed. Any figure
 * read throws. For 2011, FederalWithholdingCalculator fails on reading Brackets.
 * AnnualizedIncomeCalculator with no allowances and no alien amount never reads a figure, so it
 * returns a result.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.Federal;

/// <summary>
/// A year listed in TaxTables.Values whose figures are not configured (2011, 2012): every figure
/// throws, as the state tables do for a year they do not carry.
/// </summary>
public abstract class NotConfiguredTaxTable(int year) : ITaxTable
{
    public DateTime EffectiveDate => new(year, 1, 1);
    /// <summary>
    /// Year comes back from EffectiveDate, which is January 1 of the year passed in, so
    /// TaxTable2012 reports 2012.
    /// </summary>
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

    /// <summary>
    /// Builds a new exception on each read, for example "Brackets is not configured in the federal
    /// tax table for 2011".
    /// </summary>
    private NotImplementedException NotConfigured(string figure) =>
        new($"{figure} is not configured in the federal tax table for {Year}");
}

public sealed class TaxTable2011() : NotConfiguredTaxTable(2011);

public sealed class TaxTable2012() : NotConfiguredTaxTable(2012);
