using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Alabama;

/// <summary>
/// Base of the yearly Alabama tables: fixes the state and declares the figures each year supplies.
/// </summary>
public abstract class TaxTable : TaxTableHeader
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.AL;

    public abstract IEnumerable<TaxableWithholding> DependentAllowances { get; }
    public abstract IEnumerable<TaxableWithholding> PersonalAllowances { get; }
    public abstract IEnumerable<TaxableWithholding> StandardDeductions { get; }
    public abstract IEnumerable<TaxableWithholding> TaxableWithholdings { get; }
}
