using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Missouri;

/// <summary>
/// Base of the yearly Missouri tables: fixes the state and declares the figures each year supplies.
/// </summary>
public abstract class TaxTable : TaxTableHeader
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.MO;

    protected abstract decimal TaxAmount { get; }
    protected abstract decimal TaxCap { get; }
    protected abstract decimal TaxIncrement { get; }
    protected abstract decimal TaxRate { get; }
    protected abstract IEnumerable<TaxableWithholding> FederalWithholdings { get; }
    protected abstract IEnumerable<TaxableWithholding> PersonalAllowances { get; }
    protected abstract IEnumerable<TaxableWithholding> StandardDeductions { get; }
}
