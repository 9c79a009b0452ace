/*
 * Computes Virginia withholding for one pay period from a yearly table of deductions, exemptions
 * and brackets. Calculate annualizes the gross wage for the pay frequency and subtracts the
 * deduction and exemptions. It then asks GetBracket for the bracket holding the rest, applies that
 * bracket's formula and converts the annual tax back to the pay period. The year classes only
 * supply numbers, identical across 2016 to 2018, with 2018 adding reciprocal states.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galteza.Data.Calculators.Tax.State.Virginia
{
    public abstract class TaxTable : TaxTableHeader
    {
        #region overrides

        public override StateOrProvince State { get { return StateOrProvince.VA; } }

        #endregion

        #region abstracts

        public abstract decimal PersonalExemption { get; }
        public abstract decimal BlindAndAgeExemption { get; }
        public abstract decimal StandardDeduction { get; }
        public abstract IEnumerable<TaxableWithholding> Brackets { get; }

        #endregion

        #region public methods

        /// <summary>
        /// Exemption arguments are counts, each multiplied by the matching per-exemption amount.
        /// Example: annualized 20000 with one personal exemption gives 20000 - 3000 - 930 = 16070.
        /// That falls in the 5000 to 17000 bracket, so annual tax is (16070 - 5000) * 0.05 + 120 =
        /// 673.5 before de-annualizing.
        /// </summary>
        public virtual decimal Calculate(decimal grossWages, PayrollFrequency frequency, int personalExemption = 0, int blindAndAgeExemption = 0)
        {
            if (grossWages < 0) { throw new System.ArgumentOutOfRangeException("grossWages cannot be a negative number"); }
            if (personalExemption < 0) { throw new System.ArgumentOutOfRangeException("personalExemption cannot be a negative number"); }

            // Deductions and brackets are annual amounts, so wages must be on an annual basis
            // before being compared with them.
            var annualized = PayrollFrequencies.CalculateAnnualized(frequency, grossWages);

            // standard deduction and exemptions
            {
                annualized -= StandardDeduction;
                annualized -= personalExemption * PersonalExemption;
                annualized -= blindAndAgeExemption * BlindAndAgeExemption;
                // A zero or negative taxable amount yields no tax. Returning early also keeps
                // negative values away from GetBracket, where no bracket would contain them.
                if (annualized <= 0) { return 0m; }
            }

            // apply tax rate
            {
                var bracket = GetBracket(annualized);
                // Reuses annualized to hold the annual tax. The amount over the bracket floor is
                // taxed at the bracket rate and added to the tax already owed below that floor.
                annualized = (annualized - bracket.MinWage) * bracket.TaxRate + bracket.TaxBase;
            }

            return PayrollFrequencies.CalculateDeannualized(frequency, annualized);
        }

        /// <summary>
        /// Brackets are half-open ranges, MinWage inclusive and MaxWage exclusive, so 3000 falls in
        /// the 3000 to 5000 bracket. Single throws if no bracket or more than one contains the
        /// amount, so ranges must neither overlap nor leave gaps.
        /// </summary>
        public TaxableWithholding GetBracket(decimal wages)
        {
            return Brackets.Where(x => x.MinWage <= wages).Where(x => x.MaxWage > wages).Single();
        }

        #endregion
    }

    public class TaxTable2016 : TaxTable
    {
        #region TaxTable

        public override int Year { get { return 2016; } }
        public override decimal SuiWageBase { get { return 8000m; } }
        public override decimal StandardDeduction { get { return 3000m; } }
        public override decimal PersonalExemption { get { return 930m; } }
        public override decimal BlindAndAgeExemption { get { return 800m; } }
        public override IEnumerable<TaxableWithholding> Brackets
        {
            get
            {
                // Each TaxBase is the cumulative tax at the bracket floor: 3000 * 0.02 = 60, then
                // 60 + 2000 * 0.03 = 120, then 120 + 12000 * 0.05 = 720. This keeps the formula
                // continuous at each boundary.
                yield return new TaxableWithholding() { MinWage = 0m, MaxWage = 3000m, TaxRate = 0.02m, TaxBase = 0m };
                yield return new TaxableWithholding() { MinWage = 3000m, MaxWage = 5000m, TaxRate = 0.03m, TaxBase = 60m };
                yield return new TaxableWithholding() { MinWage = 5000m, MaxWage = 17000m, TaxRate = 0.05m, TaxBase = 120m };
                yield return new TaxableWithholding() { MinWage = 17000m, MaxWage = decimal.MaxValue, TaxRate = 0.0575m, TaxBase = 720m };
            }
        }

        #endregion
    }

    public class TaxTable2017 : TaxTable
    {
        #region TaxTable

        public override int Year { get { return 2017; } }
        public override decimal SuiWageBase { get { return 8000m; } }
        public override decimal StandardDeduction { get { return 3000m; } }
        public override decimal PersonalExemption { get { return 930m; } }
        public override decimal BlindAndAgeExemption { get { return 800m; } }
        public override IEnumerable<TaxableWithholding> Brackets
        {
            get
            {
                yield return new TaxableWithholding() { MinWage = 0m, MaxWage = 3000m, TaxRate = 0.02m, TaxBase = 0m };
                yield return new TaxableWithholding() { MinWage = 3000m, MaxWage = 5000m, TaxRate = 0.03m, TaxBase = 60m };
                yield return new TaxableWithholding() { MinWage = 5000m, MaxWage = 17000m, TaxRate = 0.05m, TaxBase = 120m };
                yield return new TaxableWithholding() { MinWage = 17000m, MaxWage = decimal.MaxValue, TaxRate = 0.0575m, TaxBase = 720m };
            }
        }

        #endregion
    }

    public class TaxTable2018 : TaxTable
    {
        #region TaxTable

        public override int Year { get { return 2018; } }
        /// <summary>
        /// Of the three years, only 2018 overrides ReciprocalStates, and the list is built anew on
        /// each read.
        /// </summary>
        public override IEnumerable<StateOrProvince> ReciprocalStates
        {
            get { return new List<StateOrProvince>() { StateOrProvince.KY, StateOrProvince.MD, StateOrProvince.PA, StateOrProvince.WV, StateOrProvince.DC }; }
        }
        public override decimal SuiWageBase { get { return 8000m; } }
        public override decimal StandardDeduction { get { return 3000m; } }
        public override decimal PersonalExemption { get { return 930m; } }
        public override decimal BlindAndAgeExemption { get { return 800m; } }
        public override IEnumerable<TaxableWithholding> Brackets
        {
            get
            {
                yield return new TaxableWithholding() { MinWage = 0m, MaxWage = 3000m, TaxRate = 0.02m, TaxBase = 0m };
                yield return new TaxableWithholding() { MinWage = 3000m, MaxWage = 5000m, TaxRate = 0.03m, TaxBase = 60m };
                yield return new TaxableWithholding() { MinWage = 5000m, MaxWage = 17000m, TaxRate = 0.05m, TaxBase = 120m };
                yield return new TaxableWithholding() { MinWage = 17000m, MaxWage = decimal.MaxValue, TaxRate = 0.0575m, TaxBase = 720m };
            }
        }

        #endregion
    }
}
