/*
 * Computes 2016 state income tax withholding for one pay period. Gross wages are annualized and
 * reduced by AllowanceValue per allowance. The result is matched to a married or single bracket
 * and taxed as a fixed base plus a marginal rate over the bracket floor. The annual tax is then
 * converted back to the pay frequency and rounded. Year and SuiWageBase override the header values
 * for this table.
 */
using Galteza.Data.Extensions;

namespace Galteza.Data.Calculators.Tax.State.Oklahoma;
public class TaxTable2016 : TaxTable
{
    public override int Year { get; internal set; } = 2016;
    public override decimal SuiWageBase { get; internal set; } = 17500.00M;

    public override decimal Calculate(decimal grossWages, PayrollFrequency frequency, bool isMarried = false, int allowances = 0)
    {
        // Negative gross wages or allowances are rejected before annualizing, while zero for
        // either is accepted.
        if (grossWages < 0) { throw new ArgumentOutOfRangeException(nameof(grossWages) + " cannot be a negative number"); }
        if (allowances < 0) { throw new ArgumentOutOfRangeException(nameof(allowances) + " cannot be a negative number"); }

        // Allowances are deducted from the annual figure, not per period, so 2 allowances remove
        // 2000.00 a year. The result goes negative when allowances exceed annualized wages.
        var wages = PayrollFrequencies.CalculateAnnualized(frequency, grossWages) - (AllowanceValue * allowances);
        var base1 = default(decimal);
        var limit = default(decimal);
        var rate = default(decimal);
        if (isMarried)
        {
            // Each threshold is an exclusive upper bound, so wages exactly at a threshold fall
            // into the next band, whose base equals the tax already accrued. Each base1 is the sum
            // of the lower bands: 10.00 = 0.005 × 2000 for 12600–14600, and 40.00 = 10 + 0.01 ×
            // 3000.
            if(wages < 12600.00M)
            {
                // Below the first threshold, including negative wages left after allowances, base
                // and rate are both zero, so the amount comes out 0.
                base1 = 0.00M;
                limit = 0.00M;
                rate = 0.00M;
            }
            else if(wages < 14600.00M)
            {
                base1 = 0.00M;
                limit = 12600.00M;
                rate = 0.005M;
            }
            else if(wages < 17600.00M)
            {
                base1 = 10.00M;
                limit = 14600.00M;
                rate = 0.01M;
            }
            else if(wages < 20100.00M)
            {
                base1 = 40.00M;
                limit = 17600.00M;
                rate = 0.02M;
            }
            else if(wages < 22400.00M)
            {
                base1 = 90.00M;
                limit = 20100.00M;
                rate = 0.03M;
            }
            else if(wages < 24800.00M)
            {
                base1 = 159.00M;
                limit = 22400.00M;
                rate = 0.04M;
            }
            else
            {
                base1 = 255.00M;
                limit = 24800.00M;
                rate = 0.05M;
            }            
        }
        else
        {
            if(wages < 6300.00M)
            {
                base1 = 0.00M;
                limit = 0.00M;
                rate = 0.00M;
            }
            else if(wages < 7300.00M)
            {
                base1 = 0.00M;
                limit = 6300.00M;
                rate = 0.005M;
            }
            else if(wages < 8800.00M)
            {
                base1 = 5.00M;
                limit = 7300.00M;
                rate = 0.01M;
            }
            else if(wages < 10050.00M)
            {
                base1 = 20.00M;
                limit = 8800.00M;
                rate = 0.02M;
            }
            else if(wages < 11200.00M)
            {
                base1 = 45.00M;
                limit = 10050.00M;
                rate = 0.03M;
            }
            else if(wages < 13500.00M)
            {
                base1 = 79.50M;
                limit = 11200.00M;
                rate = 0.04M;
            }
            else
            {
                base1 = 171.50M;
                limit = 13500.00M;
                rate = 0.05M;
            }
        }

        // Example: single with annualized wages of 9000.00 and no allowances lands in the
        // 8800–10050 band, giving 20.00 + 0.02 × 200 = 24.00 a year before deannualizing.
        var amount = base1 + (rate * (wages - limit));
        // The annual tax is spread back to the given frequency, then rounded to zero decimal
        // places, with midpoints going to the even number.
        return PayrollFrequencies
            .CalculateDeannualized(frequency, amount)
            .Round(0, MidpointRounding.ToEven);
    }
}
