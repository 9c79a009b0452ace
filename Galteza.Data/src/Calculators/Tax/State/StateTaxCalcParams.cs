/*
 * Carries the inputs a state tax calculation reads: gross wages, personal and dependent allowance
 * counts, pay frequency and filing status.
 */
namespace Galteza.Data.Calculators.Tax.State
{
    public class StateTaxCalcParams
    {
        public decimal GrossWages { get; set; }
        public int PersonalAllowances { get; set; }
        public int DependentAllowances { get; set; }
        public PayrollFrequency PayPeriodFrequency { get; set; }
        public FilingStatus FilingStatus { get; set; }
    }
}
