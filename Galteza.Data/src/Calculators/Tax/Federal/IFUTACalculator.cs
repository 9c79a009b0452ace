namespace Galteza.Data.Calculators.Tax.Federal
{
    /// <summary>
    /// FUTA is charged only up to a wage base that can change by year, so GetWageBase lets callers
    /// cap wages for the year they are paying.
    /// </summary>
    public interface IFUTACalculator
    {
        /// <summary>
        /// Calculates the FUTA tax.
        /// </summary>
        /// <param name="year">The year.</param>
        /// <param name="adjustedGrossIncome">The adjusted gross income.</param>
        /// <returns></returns>
        decimal Calculate(int year, decimal adjustedGrossIncome);

        /// <summary>
        /// Gets the wage base.
        /// </summary>
        /// <param name="year">The year.</param>
        /// <returns></returns>
        decimal GetWageBase(int year);
    }
}
