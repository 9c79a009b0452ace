using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Minnesota;

/// <summary>
/// Base of the yearly Minnesota tables: fixes the state and declares the figures each year supplies.
/// </summary>
public abstract class TaxTable : TaxTableHeader
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.MN;

    public abstract decimal Allowance { get; }
    public abstract IEnumerable<TaxableWithholding> TaxableWithholdings { get; }
}
