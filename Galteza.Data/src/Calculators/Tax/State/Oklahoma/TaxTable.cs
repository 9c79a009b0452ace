/*
 * Base class for the state withholding tables of StateOrProvince.OK: it fixes the state, deducts
 * 1000.00 per allowance and leaves the yearly calculation to subclasses.
 */
namespace Galteza.Data.Calculators.Tax.State.Oklahoma;
public abstract class TaxTable : TaxTableHeader
{
    public override StateOrProvince State { get; internal set; } = StateOrProvince.OK;

    public decimal AllowanceValue { get; } = 1000.00M;

    public abstract decimal Calculate(decimal grossWages, PayrollFrequency frequency, bool isMarried = false, int allowances = 0);
}
