using System;
using System.Collections.Generic;
using System.Linq;
using Galteza.Data.Calculators.Tax.State;

namespace Galteza.Data.Calculators.Tax.Federal
{
    public static partial class TaxTables
    {
        /// <summary>
        /// The state table for a state and year. A state's yearly table (for example
        /// Michigan.TaxTable2018) wins; a state table that carries no year of its own (Arizona,
        /// Delaware) is given the year asked for; otherwise the state's row of that year's SUI
        /// list (TaxTable2014, TaxTable2015). Null when nothing covers the state and year.
        /// Callers test the result for IStateTaxCalculator before calculating with it.
        /// </summary>
        public static TaxTableHeader GetForState(StateOrProvince state, int year)
        {
            var headers = StateTableTypes
                .Select(t => (TaxTableHeader)Activator.CreateInstance(t))
                .Where(h => h.State == state)
                .ToList();

            var yearly = headers.FirstOrDefault(h => h.Year == year);
            if (yearly != null)
            {
                return yearly;
            }

            var yearless = headers.FirstOrDefault(h => h.Year == 0);
            if (yearless != null)
            {
                yearless.Year = year;
                return yearless;
            }

            return SuiTableTypes
                .Select(t => (State.ITaxTable)Activator.CreateInstance(t))
                .Where(t => t.Year == year)
                .SelectMany(t => t.Entries)
                .FirstOrDefault(h => h.State == state);
        }

        private static IEnumerable<Type> StateTableTypes => typeof(TaxTableHeader).Assembly.GetTypes()
            .Where(t => typeof(TaxTableHeader).IsAssignableFrom(t) && t != typeof(TaxTableHeader) &&
                        !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);

        private static IEnumerable<Type> SuiTableTypes => typeof(State.ITaxTable).Assembly.GetTypes()
            .Where(t => typeof(State.ITaxTable).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface &&
                        t.GetConstructor(Type.EmptyTypes) != null);
    }
}
