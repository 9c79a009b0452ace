/*
 * Withholding from annual income for a year; filing status defaults to Single.
 */
namespace Galteza.Data.Calculators.Tax.Federal
{
    public interface IFederalWithholdingCalculator
    {
        decimal Calculate(int year, decimal annualIncome, FilingStatus filingStatus = FilingStatus.Single);
    }
}
