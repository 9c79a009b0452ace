/*
 * Supplies the 2016 figures for the Georgia calculation as iterator properties, one row per filing
 * status for deductions and allowances and six bracket rows per status. Each property builds fresh
 * row objects on every enumeration, so every lookup in the base class re-reads the lists below.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.Georgia
{
    public class TaxTable2016 : TaxTable
    {
        /// <summary>
        /// Calculate reads neither Year nor SuiWageBase; they are fixed values for this table year.
        /// </summary>
        public override int Year => 2016;

        public override decimal SuiWageBase => 9500.0m;

        /// <summary>
        /// Only StartingAmount is set on these rows, because the base class reads the deduction
        /// from that field.
        /// </summary>
        public override IEnumerable<TaxableWithholding> StandardDeductions
        {
            get
            {
                // Married-one-income gets the largest deduction, 3000; single and head of
                // household share 2300.
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithOneIncome, StartingAmount = 3000.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, StartingAmount = 2300.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.HeadOfHousehold, StartingAmount = 2300.00m };
                // Both two-income and separate married statuses use 1500.
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithTwoIncomes, StartingAmount = 1500.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedFilingSeperate, StartingAmount = 1500.00m };
            }
        }

        /// <summary>
        /// The amount here is per allowance and is multiplied by the count in the base class; 2
        /// allowances as single gives 5400.
        /// </summary>
        public override IEnumerable<TaxableWithholding> PersonalAllowances
        {
            get 
            {
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, StartingAmount = 2700.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.HeadOfHousehold, StartingAmount = 2700.00m };
                // Married-one-income and married-filing-separate share 3700, so the swap the base
                // class makes for a married-one-income filer with one allowance leaves the amount
                // unchanged for 2016.
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithOneIncome, StartingAmount = 3700.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithTwoIncomes, StartingAmount = 3700.00m };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedFilingSeperate, StartingAmount = 3700.00m };
            }
        }

        /// <summary>
        /// One per-dependent figure for every filing status; 2 dependents subtract 6000.
        /// </summary>
        public override decimal DependentAllowances { get; } = 3000.00m;

        /// <summary>
        /// Each row's TaxBase equals the tax on all lower rows of the same status, so the base
        /// formula adds the marginal rate on the part above StartingAmount to it.
        /// </summary>
        public override IEnumerable<TaxableWithholding> TaxableWithholdings
        {
            get
            {
                // Single steps every 1500 up to 5250, then 1750 to 7000; for example 37.50 = 7.50
                // + 1500 × 0.02.
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, TaxBase = new decimal(0.00), StartingAmount = new decimal(0.00), MaximumWage = new decimal(750.00), TaxRate = new decimal(0.01) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, TaxBase = new decimal(7.50), StartingAmount = new decimal(750.00), MaximumWage = new decimal(2250.00), TaxRate = new decimal(0.02) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, TaxBase = new decimal(37.50), StartingAmount = new decimal(2250.00), MaximumWage = new decimal(3750.00), TaxRate = new decimal(0.03) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, TaxBase = new decimal(82.50), StartingAmount = new decimal(3750.00), MaximumWage = new decimal(5250.00), TaxRate = new decimal(0.04) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, TaxBase = new decimal(142.50), StartingAmount = new decimal(5250.00), MaximumWage = new decimal(7000.00), TaxRate = new decimal(0.05) };
                // Decimal.MaxValue makes the top row open-ended, so any taxable amount of 7000 or
                // more matches it.
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.Single, TaxBase = new decimal(230.00), StartingAmount = new decimal(7000.00), MaximumWage = Decimal.MaxValue, TaxRate = new decimal(0.06) };

                // Head of household steps every 2000 up to 7000, then 3000 to 10000; for example
                // 340 = 190 + 3000 × 0.05.
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = new decimal(0.00), StartingAmount = new decimal(0.00), MaximumWage = new decimal(1000.00), TaxRate = new decimal(0.01) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = new decimal(10.00), StartingAmount = new decimal(1000.00), MaximumWage = new decimal(3000.00), TaxRate = new decimal(0.02) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = new decimal(50.00), StartingAmount = new decimal(3000.00), MaximumWage = new decimal(5000.00), TaxRate = new decimal(0.03) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = new decimal(110.00), StartingAmount = new decimal(5000.00), MaximumWage = new decimal(7000.00), TaxRate = new decimal(0.04) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = new decimal(190.00), StartingAmount = new decimal(7000.00), MaximumWage = new decimal(10000.00), TaxRate = new decimal(0.05) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.HeadOfHousehold, TaxBase = new decimal(340.00), StartingAmount = new decimal(10000.00), MaximumWage = Decimal.MaxValue, TaxRate = new decimal(0.06) };

                // Married-one-income uses the same boundaries, bases and rates as head of
                // household.
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = new decimal(0.00), StartingAmount = new decimal(0.00), MaximumWage = new decimal(1000.00), TaxRate = new decimal(0.01) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = new decimal(10.00), StartingAmount = new decimal(1000.00), MaximumWage = new decimal(3000.00), TaxRate = new decimal(0.02) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = new decimal(50.00), StartingAmount = new decimal(3000.00), MaximumWage = new decimal(5000.00), TaxRate = new decimal(0.03) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = new decimal(110.00), StartingAmount = new decimal(5000.00), MaximumWage = new decimal(7000.00), TaxRate = new decimal(0.04) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = new decimal(190.00), StartingAmount = new decimal(7000.00), MaximumWage = new decimal(10000.00), TaxRate = new decimal(0.05) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithOneIncome, TaxBase = new decimal(340.00), StartingAmount = new decimal(10000.00), MaximumWage = Decimal.MaxValue, TaxRate = new decimal(0.06) };

                // Married-filing-separate steps every 1000 up to 3500, then 1500 to 5000; for
                // example 170 = 95 + 1500 × 0.05.
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = new decimal(0.00), StartingAmount = new decimal(0.00), MaximumWage = new decimal(500.00), TaxRate = new decimal(0.01) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = new decimal(5.00), StartingAmount = new decimal(500.00), MaximumWage = new decimal(1500.00), TaxRate = new decimal(0.02) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = new decimal(25.00), StartingAmount = new decimal(1500.00), MaximumWage = new decimal(2500.00), TaxRate = new decimal(0.03) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = new decimal(55.00), StartingAmount = new decimal(2500.00), MaximumWage = new decimal(3500.00), TaxRate = new decimal(0.04) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = new decimal(95.00), StartingAmount = new decimal(3500.00), MaximumWage = new decimal(5000.00), TaxRate = new decimal(0.05) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedFilingSeperate, TaxBase = new decimal(170.00), StartingAmount = new decimal(5000.00), MaximumWage = Decimal.MaxValue, TaxRate = new decimal(0.06) };

                // Married-two-incomes repeats the separate-filer rows exactly; worked case:
                // annualized 30000 with 2 allowances and 1 dependent gives 30000 − 1500 − 7400 −
                // 3000 = 18100, taxed 170 + 13100 × 0.06 = 956.
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = new decimal(0.00), StartingAmount = new decimal(0.00), MaximumWage = new decimal(500.00), TaxRate = new decimal(0.01) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = new decimal(5.00), StartingAmount = new decimal(500.00), MaximumWage = new decimal(1500.00), TaxRate = new decimal(0.02) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = new decimal(25.00), StartingAmount = new decimal(1500.00), MaximumWage = new decimal(2500.00), TaxRate = new decimal(0.03) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = new decimal(55.00), StartingAmount = new decimal(2500.00), MaximumWage = new decimal(3500.00), TaxRate = new decimal(0.04) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = new decimal(95.00), StartingAmount = new decimal(3500.00), MaximumWage = new decimal(5000.00), TaxRate = new decimal(0.05) };
                yield return new TaxableWithholding() { FilingStatus = FilingStatus.MarriedWithTwoIncomes, TaxBase = new decimal(170.00), StartingAmount = new decimal(5000.00), MaximumWage = Decimal.MaxValue, TaxRate = new decimal(0.06) };
            }
        }
    }
}
