/*
 * Holds one allowance amount tied to a payroll frequency and filing status.
 */
namespace Galteza.Data.Calculators.Tax.Federal
{
    public class AllowanceValue
    {
        public PayrollFrequency PayrollFrequency { get; set; }
        public decimal Value { get; set; }
        public FilingStatus FilingStatus { get; set; }
    }
}
