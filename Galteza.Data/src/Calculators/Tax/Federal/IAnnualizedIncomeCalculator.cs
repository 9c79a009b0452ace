namespace Galteza.Data.Calculators.Tax.Federal
{
    /// <summary>
    /// Calculates Annualized Income and provieds tax status helpers
    /// </summary>
    public interface IAnnualizedIncomeCalculator
    {
        /// <summary>
        /// Calculates the taxable income.
        /// </summary>
        /// <param name="year">The year.</param>
        /// <param name="grossIncomeForPeriod">The gross income for period.</param>
        /// <param name="frequency">The frequency.</param>
        /// <param name="withholdingAllowances">The withholding allowances.</param>
        /// <param name="isAlienResident">if set to <c>true</c> [is alien resident].</param>
        /// <param name="filingStatus">The filing status.</param>
        /// <returns></returns>
        decimal Calculate(int year, decimal grossIncomeForPeriod, PayrollFrequency frequency, int withholdingAllowances = 0, bool isAlienResident = false, FilingStatus filingStatus = FilingStatus.Single);

        /// <summary>
        /// Gets the state of the employee tax.
        /// </summary>
        /// <param name="taxStatus">The tax status.</param>
        /// <returns></returns>
        FilingStatus GetEmployeeTaxStatus(string taxStatus);
    }
}
