using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Ohio;

/// <summary>
/// Base of the yearly Ohio tables: fixes the state and declares the figures each year supplies.
/// </summary>
public abstract class TaxTable : TaxTableHeader
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.OH;

    protected abstract decimal Exemption { get; }
    protected abstract decimal TaxRate { get; }
    protected abstract IEnumerable<TaxableWithholding> TaxableWithholdings { get; }
}
