using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Mississippi;

/// <summary>
/// Base of the yearly Mississippi tables: fixes the state and declares the figures each year supplies.
/// </summary>
public abstract class TaxTable : TaxTableHeader
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.MS;

    protected abstract IEnumerable<TaxableWithholding> Brackets { get; }
    protected abstract IEnumerable<TaxableWithholding> StandardDeductions { get; }
}
