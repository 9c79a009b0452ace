/*
 * Computes 2017 state withholding for one pay period in the same way as the 2016 table. Every
 * bracket threshold is raised by 50.00 for single filers or 100.00 for married filers, while bases
 * and rates are unchanged. SuiWageBase becomes 17700.00. Wages are annualized, reduced per
 * allowance, priced as a base plus a marginal rate above the band floor, then deannualized and
 * rounded.
 */
using Galteza.Data.Extensions;

namespace Galteza.Data.Calculators.Tax.State.Oklahoma;
public class TaxTable2017 : TaxTable
{
    public override int Year { get; internal set; } = 2017;
    public override decimal SuiWageBase { get; internal set; } = 17700.00M;

    public override decimal Calculate(decimal grossWages, PayrollFrequency frequency, bool isMarried = false, int allowances = 0)
    {
        // Negative inputs throw, while zero for either value is accepted.
        if (grossWages < 0) { throw new ArgumentOutOfRangeException(nameof(grossWages) + " cannot be a negative number"); }
        if (allowances < 0) { throw new ArgumentOutOfRangeException(nameof(allowances) + " cannot be a negative number"); }

        // Allowance deductions are annual, so 3 allowances subtract 3000.00 from the annualized
        // figure.
        var wages = PayrollFrequencies.CalculateAnnualized(frequency, grossWages) - (AllowanceValue * allowances);
        var base1 = default(decimal);
        var limit = default(decimal);
        var rate = default(decimal);
        // When wages are zero, or allowances wipe out all annualized wages, 0.00 is returned
        // directly without deannualizing or rounding.
        if(wages <= 0)
        {
            return 0.00M;
        }
        if (isMarried)
        {
            // Upper bounds are exclusive, and each base1 is the tax accrued through the lower
            // bands, so the amount is continuous at each threshold. For example, 159.00 = 90 +
            // 0.03 × 2300 for the 20200–22500 band.
            if(wages < 12700.00M)
            {
                base1 = 0.00M;
                limit = 0.00M;
                rate = 0.00M;
            }
            else if(wages < 14700.00M)
            {
                base1 = 0.00M;
                limit = 12700.00M;
                rate = 0.005M;
            }
            else if(wages < 17700.00M)
            {
                base1 = 10.00M;
                limit = 14700.00M;
                rate = 0.01M;
            }
            else if(wages < 20200.00M)
            {
                base1 = 40.00M;
                limit = 17700.00M;
                rate = 0.02M;
            }
            else if(wages < 22500.00M)
            {
                base1 = 90.00M;
                limit = 20200.00M;
                rate = 0.03M;
            }
            else if(wages < 24900.00M)
            {
                base1 = 159.00M;
                limit = 22500.00M;
                rate = 0.04M;
            }
            else
            {
                base1 = 255.00M;
                limit = 24900.00M;
                rate = 0.05M;
            }            
        }
        else
        {
            // Single example: annualized wages of 12000.00 fall in the 11250–13550 band, giving
            // 79.50 + 0.04 × 750 = 109.50 a year.
            if(wages < 6350.00M)
            {
                base1 = 0.00M;
                limit = 0.00M;
                rate = 0.00M;
            }
            else if(wages < 7350.00M)
            {
                base1 = 0.00M;
                limit = 6350.00M;
                rate = 0.005M;
            }
            else if(wages < 8850.00M)
            {
                base1 = 5.00M;
                limit = 7350.00M;
                rate = 0.01M;
            }
            else if(wages < 10100.00M)
            {
                base1 = 20.00M;
                limit = 8850.00M;
                rate = 0.02M;
            }
            else if(wages < 11250.00M)
            {
                base1 = 45.00M;
                limit = 10100.00M;
                rate = 0.03M;
            }
            else if(wages < 13550.00M)
            {
                base1 = 79.50M;
                limit = 11250.00M;
                rate = 0.04M;
            }
            else
            {
                base1 = 171.50M;
                limit = 13550.00M;
                rate = 0.05M;
            }
        }

        // The amount is an annual figure, and in the lowest band it stays 0 because base and rate
        // are both zero.
        var amount = base1 + (rate * (wages - limit));
        // The amount is converted back to the pay frequency, then rounded to whole units with
        // midpoints going to the even neighbour.
        return PayrollFrequencies
            .CalculateDeannualized(frequency, amount)
            .Round(0, MidpointRounding.ToEven);
    }
}
