using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.NorthDakota;

/// <summary>
/// Base of the yearly NorthDakota tables: fixes the state and declares the figures each year supplies.
/// </summary>
public abstract class TaxTable : TaxTableHeader
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.ND;

    protected abstract decimal PersonalAllowances { get; }
    protected abstract IEnumerable<TaxableWithholding> TaxableWithholdings { get; }
}
