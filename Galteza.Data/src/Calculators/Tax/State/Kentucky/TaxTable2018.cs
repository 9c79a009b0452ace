/*
 * Supplies the shared Kentucky tax table with its 2018 figures, shaped like the 2017 table but
 * adding a fixed list of reciprocal states.
 */
namespace Galteza.Data.Calculators.Tax.State.Kentucky;

public class TaxTable2018 : TaxTable
{
    /// <summary>
    /// Each read builds a new five-state list, so a caller that changes the returned list does not
    /// affect later reads.
    /// </summary>
    public override IEnumerable<StateOrProvince> ReciprocalStates
    {
        get
        {
            return new List<StateOrProvince>
            {
                StateOrProvince.IL,
                StateOrProvince.IN,
                StateOrProvince.MI,
                StateOrProvince.OH,
                StateOrProvince.WV,
            };
        }
    }

    public override int Year => 2018;

    /// <summary>
    /// This is lower than the 14,000 used for 2017.
    /// </summary>
    public override decimal SuiWageBase => 10200M;

    /// <summary>
    /// This is 50 more than the 2,480 used for 2017.
    /// </summary>
    protected override decimal StandardDeduction => 2530M;

    protected override decimal Exemption => 10M;

    /// <summary>
    /// Same tranche amounts as the 2017 brackets, but every tranche uses the flat 5% rate for 2018,
    /// so edit both files if tranche amounts change for both years.
    /// </summary>
    protected override IEnumerable<TaxableWithholding> Brackets
    {
        // The iterator restarts on every enumeration and creates new bracket objects each time.
        get
        {
            yield return new()
            {
                Amount = 3000.00M,
                Percentage = 0.05M,
            };

            yield return new()
            {
                Amount = 1000.00M,
                Percentage = 0.05M,
            };

            yield return new()
            {
                Amount = 1000.00M,
                Percentage = 0.05M,
            };

            yield return new()
            {
                Amount = 3000.00M,
                Percentage = 0.05M,
            };

            yield return new()
            {
                Amount = 67000.00M,
                Percentage = 0.05M,
            };

            yield return new()
            {
                Amount = 75000.00M,
                Percentage = 0.05M,
            };
        }
    }
}
