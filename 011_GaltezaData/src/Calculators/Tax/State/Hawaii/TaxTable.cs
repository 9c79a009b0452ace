using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Hawaii;

/// <summary>
/// Base of the yearly Hawaii tables: fixes the state and declares the figures each year supplies.
/// </summary>
public abstract class TaxTable : TaxTableHeader
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.HI;

    /// <summary>
    /// Yearly amount taken off annualized wages for each allowance.
    /// </summary>
    protected abstract decimal Allowance { get; }
    protected abstract IEnumerable<TaxableWithholding> TaxRates { get; }
}
