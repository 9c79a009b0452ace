/*
 * Supplies the shared Kentucky tax table with its 2017 figures: wage base, standard deduction,
 * exemption and six bracket entries with percentages rising from 2% to 6%.
 */
namespace Galteza.Data.Calculators.Tax.State.Kentucky;

public class TaxTable2017 : TaxTable
{
    public override int Year => 2017;

    public override decimal SuiWageBase => ( 14000M );

    protected override decimal StandardDeduction => 2480M;

    protected override decimal Exemption => 10M;

    /// <summary>
    /// The amounts sum in order to 150,000, with running totals of 3,000, 4,000, 5,000, 8,000,
    /// 75,000 and 150,000.
    /// </summary>
    protected override IEnumerable<TaxableWithholding> Brackets
    {
        get
        {
            yield return new()
            {
                Amount = 3000.00M,
                Percentage = 0.02M,
            };

            yield return new()
            {
                Amount = 1000.00M,
                Percentage = 0.03M,
            };

            yield return new()
            {
                Amount = 1000.00M,
                Percentage = 0.04M,
            };

            yield return new()
            {
                Amount = 3000.00M,
                Percentage = 0.05M,
            };

            yield return new()
            {
                Amount = 67000.00M,
                Percentage = 0.058M,
            };

            yield return new()
            {
                Amount = 75000.00M,
                Percentage = 0.060M,
            };
        }
    }
}
