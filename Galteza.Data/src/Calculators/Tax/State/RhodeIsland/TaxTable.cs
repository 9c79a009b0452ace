using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.RhodeIsland;

/// <summary>
/// Base of the yearly RhodeIsland tables: fixes the state and declares the figures each year supplies.
/// </summary>
public abstract class TaxTable : TaxTableHeader
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.RI;

    public abstract IEnumerable<TaxableWithholding> TaxableWithholdings { get; }
    public abstract decimal ExemptionAmount { get; }
    public abstract decimal ExemptionExclusionAmount { get; }
    public abstract decimal SUI_Wage_Base_Tier_2 { get; }
}
