/*
 * Computes a state tax amount from one bundled parameter object.
 */
namespace Galteza.Data.Calculators.Tax.State
{
    public interface IStateTaxCalculator
    {
        decimal Calculate(StateTaxCalcParams taxCalcParams);
    }
}
