using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Kentucky;

/// <summary>
/// Base of the yearly Kentucky tables: fixes the state and declares the figures each year supplies.
/// </summary>
public abstract class TaxTable : TaxTableHeader
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.KY;

    protected abstract IEnumerable<TaxableWithholding> Brackets { get; }
    protected abstract decimal Exemption { get; }
    protected abstract decimal StandardDeduction { get; }
}
