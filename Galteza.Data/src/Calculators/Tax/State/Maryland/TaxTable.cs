using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Maryland;

/// <summary>
/// Base of the yearly Maryland tables: fixes the state and declares the figures each year supplies.
/// </summary>
public abstract class TaxTable : TaxTableHeader
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.MD;

    public abstract IEnumerable<Maryland_TaxLocation> Maryland_TaxLocations { get; }
    public abstract IEnumerable<TaxableWithholding> TaxableWithholdings { get; }
    public abstract decimal DeductionRate { get; }
    public abstract decimal Deduction_Maximum { get; }
    public abstract decimal Deduction_Minimum { get; }
    public abstract decimal Exemption { get; }
}
