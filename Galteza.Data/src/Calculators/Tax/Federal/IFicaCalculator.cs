namespace Galteza.Data.Calculators.Tax.Federal
{
    /// <summary>
    /// Returns a FicaResult rather than one decimal, because FICA is made up of several parts:
    /// Social Security, Medicare and the employee and employer shares.
    /// </summary>
    public interface IFicaCalculator
    {
        /// <summary>
        /// Calculates the Fica.
        /// </summary>
        /// <param name="year">The year.</param>
        /// <param name="adjustedGrossIncome">The adjusted gross income.</param>
        /// <returns></returns>
        FicaResult Calculate(int year, decimal adjustedGrossIncome);
    }
}
