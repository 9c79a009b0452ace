using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Oregon;

/// <summary>
/// Base of the yearly Oregon tables: fixes the state and declares the figures each year supplies.
/// </summary>
public abstract class TaxTable : TaxTableHeader
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.OR;

    protected abstract IEnumerable<TaxableWithholding> FederalLimits { get; }
    protected abstract IEnumerable<TaxableWithholding> PersonalAllowances { get; }
    protected abstract IEnumerable<TaxableWithholding> StandardDeductions { get; }
    protected abstract IEnumerable<TaxableWithholding> TaxableWithholdings { get; }
    protected abstract decimal UpperBracket { get; }
}
