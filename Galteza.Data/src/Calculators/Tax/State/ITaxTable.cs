/*
 * One year's state tax table: its year and header entries.
 */
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State
{
    public interface ITaxTable
    {
        int Year { get; }

        IEnumerable<TaxTableHeader> Entries { get; }
    }
}
