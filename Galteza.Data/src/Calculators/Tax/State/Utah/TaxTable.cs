using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Utah;

/// <summary>
/// Base of the yearly Utah tables: fixes the state and declares the figures each year supplies.
/// </summary>
public abstract class TaxTable : TaxTableHeader
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.UT;

    public abstract decimal TaxRateA { get; set; }
    public abstract decimal TaxRateB { get; set; }
    protected abstract IEnumerable<TaxableWithholding> BaseAllowances { get; }
    protected abstract IEnumerable<TaxableWithholding> StandardDeductions { get; }
}
