/*
 * Computes the employer FUTA amount for a year and offers date-based lookups over a shared list of
 * federal tax tables. FUTACalculator picks the single table whose Year equals the requested year,
 * caps income at that table's FUTA wage base and applies the employer percentage. The TaxTables
 * getters instead take a date, sort every table by effective date, newest first, and return one
 * field from the first table already in effect. They return null when the date precedes every
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galteza.Data.Extensions;

namespace Galteza.Data.Calculators.Tax.Federal
{
    public class FUTACalculator : IFUTACalculator
    {
        /// <summary>
        /// Caps income at the wage base, then turns the stored whole-number percentage into a
        /// fraction. For example, a wage base of 7000, income of 10000 and a percentage of 0.6 give
        /// 7000 × 0.006 = 42.00. Income below the base is used as is, and negative income is not
        /// clamped, so it yields a negative amount.
        /// </summary>
        public decimal Calculate(int year, decimal adjustedGrossIncome)
        {
            // Single throws InvalidOperationException unless exactly one table in Values has this
            // Year, so a missing or duplicated year fails here instead of returning zero;
            // GetWageBase matches the same way.
            var table = TaxTables.Values.Single(t => t.Year == year);

            var wageBase = Math.Min(table.FutaWageBase, adjustedGrossIncome);

            var futa = wageBase * (table.FutaEmployerPercentage / 100);

            // Rounding to two places happens once, after the multiplication, so no intermediate
            // rounding enters the product.
            return futa.Round(2);
        }

        public decimal GetWageBase(int year)
        {
            var table = TaxTables.Values.Single(t => t.Year == year);

            return table.FutaWageBase;
        }
    }

    public static partial class TaxTables
    {
        public const int MinimumYear = 2013;

        /// <summary>
        /// Being expression-bodied, each read allocates a new array of new table objects; array
        /// order matters only for ties, since the date-based getters sort by effective date.
        /// </summary>
        public static IEnumerable<ITaxTable> Values => new ITaxTable[]
                                                           {
                                                               new TaxTable2011(),
                                                               new TaxTable2012(),
                                                               new TaxTableOct2012(),
                                                               new TaxTable2013(),
                                                               new TaxTable2014(),
                                                               new TaxTable2015(),
                                                               new TaxTable2016(),
                                                               new TaxTable2017(),
                                                               new TaxTable2018(),
                                                               new TaxTable2019(),
                                                               new TaxTable2020(),
                                                               new TaxTable2021(),
                                                               new TaxTable2022(),
                                                               new TaxTable2023(),
                                                               new TaxTable2024(),
                                                               new TaxTable2025(),
                                                               new TaxTable2026()
                                                           };

        /// <summary>
        /// Picks the latest table whose effective date is on or before taxYear. Tables with equal
        /// effective dates keep their array order because OrderByDescending is stable, so the
        /// earlier entry wins.
        /// </summary>
        public static ITaxTable GetTaxTable(DateTime taxYear) => Values
            .OrderByDescending(x => x.EffectiveDate.Date)
            .FirstOrDefault(x => taxYear >= x.EffectiveDate.Date);

        /// <summary>
        /// Repeats the GetTaxTable selection, and the null-conditional turns "no table in effect"
        /// into null rather than an exception; each getter below follows this pattern for one
        /// field.
        /// </summary>
        public static decimal? GetAdditionalMedicareRate(DateTime taxYear) => Values
            .OrderByDescending(x => x.EffectiveDate.Date)
            .FirstOrDefault(x => taxYear >= x.EffectiveDate.Date)?.AdditionalMedicarePercentage;

        public static decimal? GetAdditionalMedicareWageBase(DateTime taxYear) => Values
            .OrderByDescending(x => x.EffectiveDate.Date)
            .FirstOrDefault(x => taxYear >= x.EffectiveDate.Date)?.AdditionalMedicareWageBase;

        public static decimal? GetMedicareRate(DateTime taxYear) => Values
            .OrderByDescending(x => x.EffectiveDate.Date)
            .FirstOrDefault(x => taxYear >= x.EffectiveDate.Date)?.MedicarePercentage;

        public static decimal? GetFicaEmployerRate(DateTime taxYear) => Values
            .OrderByDescending(x => x.EffectiveDate.Date)
            .FirstOrDefault(x => taxYear >= x.EffectiveDate.Date)?.FicaEmployerPercentage;

        public static decimal? GetFicaEmployeeRate(DateTime taxYear) => Values
            .OrderByDescending(x => x.EffectiveDate.Date)
            .FirstOrDefault(x => taxYear >= x.EffectiveDate.Date)?.FicaEmployeePercentage;

        public static decimal? GetFicaMax(DateTime taxYear) => Values
            .OrderByDescending(x => x.EffectiveDate.Date)
            .FirstOrDefault(x => taxYear >= x.EffectiveDate.Date)?.SocialSecurityWageBase;

        /// <summary>
        /// Returns the percentage as stored, not divided by 100 the way Calculate uses it.
        /// </summary>
        public static decimal? GetFutaEmployerRate(DateTime taxYear) => Values
            .OrderByDescending(x => x.EffectiveDate.Date)
            .FirstOrDefault(x => taxYear >= x.EffectiveDate.Date)?.FutaEmployerPercentage;

        public static decimal? GetFutaEmployerWageBase(DateTime taxYear) => Values
            .OrderByDescending(x => x.EffectiveDate.Date)
            .FirstOrDefault(x => taxYear >= x.EffectiveDate.Date)?.FutaWageBase;

        public static decimal? GetElectionWorkerFedMinWageBase(DateTime taxYear) => Values
            .OrderByDescending(x => x.EffectiveDate.Date)
            .FirstOrDefault(x => taxYear >= x.EffectiveDate.Date)?.ElectionWorkerFederalMinWages;

        public static decimal? GetElectionWorkerFicaMinWageBase(DateTime taxYear) => Values
            .OrderByDescending(x => x.EffectiveDate.Date)
            .FirstOrDefault(x => taxYear >= x.EffectiveDate.Date)?.ElectionWorkerFicaMinWages;
    }
}
