using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State
{
    /// <summary>
    /// What every state table carries: the year and state it belongs to, the state unemployment
    /// (SUI) wage base, the FUTA credit reduction and the states whose residents are exempt by
    /// reciprocity. The yearly SUI lists (TaxTable2014, TaxTable2015) fill plain headers; each
    /// state's withholding tables derive from it and override what they know.
    /// </summary>
    public class TaxTableHeader
    {
        public virtual int Year { get; internal set; }

        public virtual StateOrProvince State { get; internal set; }

        /// <summary>
        /// Yearly wages subject to state unemployment tax.
        /// </summary>
        public virtual decimal SuiWageBase { get; internal set; }

        /// <summary>
        /// FUTA credit reduction for the state, as a fraction of FUTA wages; 0 when none applies.
        /// </summary>
        public decimal FutaReductionRate { get; internal set; }

        /// <summary>
        /// No reciprocal states unless a state's table lists them.
        /// </summary>
        public virtual IEnumerable<StateOrProvince> ReciprocalStates => new List<StateOrProvince>();
    }
}
