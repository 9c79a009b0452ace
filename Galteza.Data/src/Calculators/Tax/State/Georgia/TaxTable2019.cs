/*
 * Supplies Georgia's 2019 payroll tax figures by overriding data members of the inherited Georgia
 * TaxTable. It defines the year, the SUI wage base, a standard deduction and a personal allowance
 * for each of five filing statuses, a flat dependent allowance, and a graduated bracket schedule
 * per filing status. All tables are iterators that yield new TaxableWithholding rows on each
 * enumeration, so nothing is cached or shared between reads. No calculation logic appears here.
 * The rows are shaped to be looked up by filing status first and then by wage range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galteza.Data.Calculators.Tax.State.Georgia
{
    /// <summary>
    /// Only data members are overridden, so a later year can follow the same pattern by deriving
    /// from the same base and replacing these figures.
    /// </summary>
    public class TaxTable2019 : TaxTable
    {

        /// <summary>
        /// A fixed year, so this table never switches figures by year the way the Delaware table's
        /// SuiWageBase does.
        /// </summary>
        public override int Year => 2019;

        public override decimal SuiWageBase
        {
            // A constant with no exception path, unlike a year switch.
            get { return 9500M; }
        }

        /// <summary>
        /// Each of the five filing statuses appears exactly once, so a single-match lookup by
        /// status finds one row. StartingAmount holds the deduction amount, and the bracket fields
        /// stay at their defaults. The two married-with-incomes statuses split the amount: one
        /// income gets 6000, and two incomes get 3000 each, matching separate filers.
        /// </summary>
        public override IEnumerable<TaxableWithholding> StandardDeductions
        {
            get
            {
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithOneIncome,
                    StartingAmount = 6000.00M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = 4600.00M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    StartingAmount = 4600.00M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithTwoIncomes,
                    StartingAmount = 3000.00M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedFilingSeperate,
                    StartingAmount = 3000.00M
                };
            }
        }

        /// <summary>
        /// These rows are keyed by the same five statuses as the standard deductions, with
        /// StartingAmount as the amount. MarriedWithTwoIncomes and MarriedFilingSeperate each get
        /// 3700, which is half of the 7400 for MarriedWithOneIncome. Single and HeadOfHousehold
        /// share 2700.
        /// </summary>
        public override IEnumerable<TaxableWithholding> PersonalAllowances
        {
            get
            {
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    StartingAmount = 2700.00M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    StartingAmount = 2700.00M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithOneIncome,
                    StartingAmount = 7400.00M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithTwoIncomes,
                    StartingAmount = 3700.00M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedFilingSeperate,
                    StartingAmount = 3700.00M
                };
            }
        }

        /// <summary>
        /// There are thirty rows: six brackets for each of the five statuses. FilingStatus is set
        /// on every row, so the same wage maps to a different row depending on status. Within each
        /// status, each StartingAmount equals the previous MaximumWage, and the last row is
        /// open-ended at decimal.MaxValue. Every status tops out at the same 5.75% rate, and only
        /// the bracket widths differ.
        /// </summary>
        public override IEnumerable<TaxableWithholding> TaxableWithholdings
        {
            get
            {
                //Single
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 0.00M,
                    StartingAmount = 0.00M,
                    MaximumWage = 750.00M,
                    TaxRate = .01M
                };
                // Each TaxBase is the running tax at the start of its bracket. Here 7.50 = 750 *
                // 0.01, and the next row's 37.50 = 7.50 + 1500 * 0.02.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 7.50M,
                    StartingAmount = 750.00M,
                    MaximumWage = 2250.00M,
                    TaxRate = .02M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 37.50M,
                    StartingAmount = 2250.00M,
                    MaximumWage = 3750.00M,
                    TaxRate = .03M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 82.50M,
                    StartingAmount = 3750.00M,
                    MaximumWage = 5250.00M,
                    TaxRate = .04M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 142.50M,
                    StartingAmount = 5250.00M,
                    MaximumWage = 7000.00M,
                    TaxRate = .05M
                };
                // Worked example: 10000 of Single taxable wages gives 230 + (10000 - 7000) *
                // 0.0575 = 402.50. The 230 comes from 142.50 + 1750 * 0.05.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.Single,
                    TaxBase = 230.00M,
                    StartingAmount = 7000.00M,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = .0575M
                };
                //Head Of Housholdb 
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    TaxBase = 0.00M,
                    StartingAmount = 0.00M,
                    MaximumWage = 1000.00M,
                    TaxRate = .01M
                };
                // 10.00 is the full first bracket, 1000 * 0.01. The next row's 50 adds 2000 *
                // 0.02.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    TaxBase = 10.00M,
                    StartingAmount = 1000.00M,
                    MaximumWage = 3000.00M,
                    TaxRate = .02M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    TaxBase = 50.00M,
                    StartingAmount = 3000.00M,
                    MaximumWage = 5000.00M,
                    TaxRate = .03M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    TaxBase = 110.00M,
                    StartingAmount = 5000.00M,
                    MaximumWage = 7000.00M,
                    TaxRate = .04M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    TaxBase = 190.00M,
                    StartingAmount = 7000.00M,
                    MaximumWage = 10000.00M,
                    TaxRate = .05M
                };
                // 340 = 190 + 3000 * 0.05, so the top bracket starts where the 5% bracket's tax
                // ends.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.HeadOfHousehold,
                    TaxBase = 340.00M,
                    StartingAmount = 10000.00M,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = .0575M
                };
                //Married With One Income
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithOneIncome,
                    TaxBase = 0.00M,
                    StartingAmount = 0.00M,
                    MaximumWage = 1000.00M,
                    TaxRate = .01M
                };
                // The married-with-one-income schedule repeats the head of household rows value
                // for value. A change to one should be checked against the other.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithOneIncome,
                    TaxBase = 10.00M,
                    StartingAmount = 1000.00M,
                    MaximumWage = 3000.00M,
                    TaxRate = .02M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithOneIncome,
                    TaxBase = 50.00M,
                    StartingAmount = 3000.00M,
                    MaximumWage = 5000.00M,
                    TaxRate = .03M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithOneIncome,
                    TaxBase = 110.00M,
                    StartingAmount = 5000.00M,
                    MaximumWage = 7000.00M,
                    TaxRate = .04M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithOneIncome,
                    TaxBase = 190.00M,
                    StartingAmount = 7000.00M,
                    MaximumWage = 10000.00M,
                    TaxRate = .05M
                };
                // Worked example: 12000 gives 340 + 2000 * 0.0575 = 455.00.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithOneIncome,
                    TaxBase = 340.00M,
                    StartingAmount = 10000.00M,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = .0575M
                };
                //Married Filing Seperate
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedFilingSeperate,
                    TaxBase = 0.00M,
                    StartingAmount = 0.00M,
                    MaximumWage = 500.00M,
                    TaxRate = .01M
                };
                // The separate schedule uses narrower brackets. 5.00 = 500 * 0.01, and the next
                // row's 25 = 5 + 1000 * 0.02.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedFilingSeperate,
                    TaxBase = 5.00M,
                    StartingAmount = 500.00M,
                    MaximumWage = 1500.00M,
                    TaxRate = .02M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedFilingSeperate,
                    TaxBase = 25.00M,
                    StartingAmount = 1500.00M,
                    MaximumWage = 2500.00M,
                    TaxRate = .03M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedFilingSeperate,
                    TaxBase = 55.00M,
                    StartingAmount = 2500.00M,
                    MaximumWage = 3500.00M,
                    TaxRate = .04M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedFilingSeperate,
                    TaxBase = 95.00M,
                    StartingAmount = 3500.00M,
                    MaximumWage = 5000.00M,
                    TaxRate = .05M
                };
                // Worked example: 6000 gives 170 + 1000 * 0.0575 = 227.50. The 170 comes from 95 +
                // 1500 * 0.05.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedFilingSeperate,
                    TaxBase = 170.00M,
                    StartingAmount = 5000.00M,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = .0575M
                };
                //Married with Two Incomes
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithTwoIncomes,
                    TaxBase = 0.00M,
                    StartingAmount = 0.00M,
                    MaximumWage = 500.00M,
                    TaxRate = .01M
                };
                // These rows are identical to the married filing separate schedule above. Both
                // statuses also share the same standard deduction and personal allowance.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithTwoIncomes,
                    TaxBase = 5.00M,
                    StartingAmount = 500.00M,
                    MaximumWage = 1500.00M,
                    TaxRate = .02M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithTwoIncomes,
                    TaxBase = 25.00M,
                    StartingAmount = 1500.00M,
                    MaximumWage = 2500.00M,
                    TaxRate = .03M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithTwoIncomes,
                    TaxBase = 55.00M,
                    StartingAmount = 2500.00M,
                    MaximumWage = 3500.00M,
                    TaxRate = .04M
                };
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithTwoIncomes,
                    TaxBase = 95.00M,
                    StartingAmount = 3500.00M,
                    MaximumWage = 5000.00M,
                    TaxRate = .05M
                };
                // The open-ended top row starts at 5000, lower than the 7000 for Single or the
                // 10000 for head of household.
                yield return new TaxableWithholding
                {
                    FilingStatus = FilingStatus.MarriedWithTwoIncomes,
                    TaxBase = 170.00M,
                    StartingAmount = 5000.00M,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = .0575M
                };
            }
        }
        /// <summary>
        /// A single flat figure that is not keyed by filing status, unlike the two allowance tables
        /// above.
        /// </summary>
        public override decimal DependentAllowances { get; } = 3000.00M;
    }
}
