using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.SouthCarolina;

/// <summary>
/// Base of the yearly SouthCarolina tables: fixes the state and declares the figures each year supplies.
/// </summary>
public abstract class TaxTable : TaxTableHeader
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.SC;

    public abstract IEnumerable<TaxableWithholding> Table { get; }
    public abstract decimal ExemptionValue { get; }
    public abstract decimal StandardDeduction(decimal annualizedWages);
}
