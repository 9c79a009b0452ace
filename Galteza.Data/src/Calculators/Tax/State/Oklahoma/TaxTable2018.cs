/*
 * Computes Oklahoma 2018 withholding for one pay period. It annualizes the gross pay, subtracts
 * allowances, picks a married or single bracket written inline as switch cases, and converts the
 * annual tax back to the pay frequency. Year and SuiWageBase are auto-properties with initial
 * values rather than fixed getters.
 */
namespace Galteza.Data.Calculators.Tax.State.Oklahoma; 

using Galteza.Data.Extensions;

public class TaxTable2018 : TaxTable {

    /// <summary>
    /// Negative wages or allowances throw. A taxable annual amount at or below zero returns 0
    /// before any bracket is chosen.
    /// </summary>
    public override decimal Calculate(decimal grossWages, PayrollFrequency frequency, bool isMarried = false, int allowances = 0) {
        if (grossWages < 0) {
            throw new ArgumentOutOfRangeException(nameof(grossWages) + " cannot be a negative number");
        }

        if (allowances < 0) {
            throw new ArgumentOutOfRangeException(nameof(allowances) + " cannot be a negative number");
        }

        // Allowances are subtracted from the annualized figure, so AllowanceValue acts as an
        // annual amount per allowance.
        decimal annualTaxableWages = PayrollFrequencies.CalculateAnnualized(frequency, grossWages) - (this.AllowanceValue * allowances);
        decimal tentativeWithholding, floorBase, tax;
        // These are assigned here so all three are definitely assigned, since neither switch has a
        // default branch.
        tentativeWithholding = floorBase = tax = default;

        if (annualTaxableWages <= 0) {
            return 0;
        }

        if (isMarried) {
            switch (annualTaxableWages) {
                // Below 12,700 all three stay zero, so the annual tax is 0.
                case < 12700:
                    tentativeWithholding = default;
                    floorBase = default;
                    tax = default;
                    break;
                // Each tentativeWithholding is the full tax of the lower bands; for example 159 =
                // 90 + 0.03 × (22,500 − 20,200).
                case >= 12700 and < 14700:
                    tentativeWithholding = 0m;
                    floorBase = 12700;
                    tax = 0.005m;
                    break;
                case >= 14700 and < 17700:
                    tentativeWithholding = 10m;
                    floorBase = 14700;
                    tax = 0.01m;
                    break;
                case >= 17700 and < 20200:
                    tentativeWithholding = 40m;
                    floorBase = 17700;
                    tax = 0.02m;
                    break;
                case >= 20200 and < 22500:
                    tentativeWithholding = 90m;
                    floorBase = 20200;
                    tax = 0.03m;
                    break;
                case >= 22500 and < 24900:
                    tentativeWithholding = 159m;
                    floorBase = 22500;
                    tax = 0.04m;
                    break;
                // This case is open-ended; it taxes the excess over 24,900 at 0.05 on top of 255.
                case >= 24900:
                    tentativeWithholding = 255m;
                    floorBase = 24900;
                    tax = 0.05m;
                    break;
            }
        }
        else {
            switch (annualTaxableWages) {
                // Below 6,350 all three stay zero, so the annual tax is 0.
                case < 6350:
                    tentativeWithholding = default;
                    floorBase = default;
                    tax = default;
                    break;
                case >= 6350 and < 7350:
                    tentativeWithholding = 0m;
                    floorBase = 6350;
                    tax = 0.005m;
                    break;
                case >= 7350 and < 8850:
                    tentativeWithholding = 5m;
                    floorBase = 7350;
                    tax = 0.01m;
                    break;
                case >= 8850 and < 10100:
                    tentativeWithholding = 20m;
                    floorBase = 8850;
                    tax = 0.02m;
                    break;
                case >= 10100 and < 11250:
                    tentativeWithholding = 45m;
                    floorBase = 10100;
                    tax = 0.03m;
                    break;
                // An annual taxable amount of 12,000 lands here: 79.50 + 0.04 × (12,000 − 11,250)
                // = 109.50 a year.
                case >= 11250 and < 13550:
                    tentativeWithholding = 79.50m;
                    floorBase = 11250;
                    tax = 0.04m;
                    break;
                case >= 13550:
                    tentativeWithholding = 171.50m;
                    floorBase = 13550;
                    tax = 0.05m;
                    break;
            }
        }

        // This is the accumulated base plus the band rate times the excess over the band floor,
        // using whichever case matched.
        decimal annualizedTax = tentativeWithholding + (tax * (annualTaxableWages - floorBase));

        // The annual tax is converted back to the pay frequency and then rounded by the Round
        // extension.
        return PayrollFrequencies.CalculateDeannualized(frequency, annualizedTax).Round();
    }

    /// <summary>
    /// Unlike the getter-only overrides in the other tables, these have internal setters, so code
    /// in the same assembly can change the year or the 17,600 wage base after construction.
    /// </summary>
    public override int Year { get; internal set; } = 2018;

    public override decimal SuiWageBase { get; internal set; } = 17_600;
}
