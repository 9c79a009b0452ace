/*
 * Supplies the federal payroll figures for 2015 through ITaxTable: flat rates and wage bases as
 * constant getters, one allowance amount per payroll frequency, and forty withholding brackets,
 * eight for each of five filing statuses. Each bracket carries Minimum, Maximum, Percentage and a
 * Base, and every Base equals the tax accrued from the 0 percent entry up to that Minimum. A
 * bracket is therefore read as Base plus Percentage of the amount over Minimum. Every getter
 * returns constants or builds its result anew, so members can be read in any order and any number
 * of times.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.Federal
{
    /// <summary>
    /// Has no constructor and no inputs; all data sits in field initializers, so every instance
    /// holds the same figures.
    /// </summary>
    public sealed class TaxTable2015 : ITaxTable
    {
        /// <summary>
        /// A new DateTime is built on each read, and Year reads from it, so editing this date also
        /// changes Year.
        /// </summary>
        public DateTime EffectiveDate { get { return new DateTime(2015, 01, 01); } }

        /// <summary>
        /// Derived from EffectiveDate rather than stored, so the two can't disagree; here it yields
        /// 2015.
        /// </summary>
        public int Year { get { return EffectiveDate.Year; } }

        public decimal SocialSecurityWageBase { get { return 118500m; } }
        /// <summary>
        /// Rates are stored as percent figures, so 6.2 stands for 6.2 percent, not 0.062; the
        /// bracket Bases below confirm that form, since each is computed with Percentage divided by
        /// 100.
        /// </summary>
        public decimal  FicaEmployeePercentage { get { return 6.2m; } }
        /// <summary>
        /// Returns the employee rate instead of a literal of its own, so the two shares stay equal;
        /// editing FicaEmployeePercentage moves both.
        /// </summary>
        public decimal  FicaEmployerPercentage { get { return FicaEmployeePercentage; } }
        public decimal  MedicarePercentage { get { return 1.450m; } }
        /// <summary>
        /// Same percent form as MedicarePercentage and kept as a separate figure, paired with
        /// AdditionalMedicareWageBase on the next line.
        /// </summary>
        public decimal  AdditionalMedicarePercentage { get { return 0.900m; } }
        public decimal  AdditionalMedicareWageBase { get { return 200000m; } }
        /// <summary>
        /// At 0.6 percent of the 7000 base on the next line, this rate comes to at most 7000 × 0.6
        /// / 100 = 42 per employee.
        /// </summary>
        public decimal  FutaEmployerPercentage { get { return 0.6m; } }
        public decimal  FutaWageBase { get { return 7000m; } }
        /// <summary>
        /// Plain constants; the 2016 table differs from this one among the scalar getters only
        /// here, with 1750.
        /// </summary>
        public decimal ElectionWorkerFicaMinWages { get { return 1700m; } }
        public decimal ElectionWorkerFederalMinWages { get { return 600m; } }

        /// <summary>
        /// Builds a new array on every read from the forty fields below, grouped as Single,
        /// MarriedFilingJoint, WidowerWithDependentChild, MarriedFilingSeperate and
        /// HeadOfHousehold. Each group runs from its 0 percent entry up to its open-ended top
        /// entry. A bracket field is returned only if it is also listed here.
        /// </summary>
        public IEnumerable<TaxTableEntry> Brackets { get{
                return new[]
				{
				_2015Bracket1,
                _2015Bracket2,
                _2015Bracket3,
                _2015Bracket4,
                _2015Bracket5,
                _2015Bracket6,
                _2015Bracket7,
                _2015Bracket8,
                _2015Bracket9,
                _2015Bracket10,
                _2015Bracket11,
                _2015Bracket12,
                _2015Bracket13,
                _2015Bracket14,
                _2015Bracket15,
                _2015Bracket16,
                _2015Bracket17,
                _2015Bracket18,
                _2015Bracket19,
                _2015Bracket20,
                _2015Bracket21,
                _2015Bracket22,
                _2015Bracket23,
                _2015Bracket24,
                _2015Bracket25,
                _2015Bracket26,
                _2015Bracket27,
                _2015Bracket28,
                _2015Bracket29,
                _2015Bracket30,
                _2015Bracket31,
                _2015Bracket32,
                _2015Bracket33,
                _2015Bracket34,
                _2015Bracket35,
                _2015Bracket36,
                _2015Bracket37,
                _2015Bracket38,
                _2015Bracket39,
                _2015Bracket40
                };
        }}

        /// <summary>
        /// An iterator, so the seven values are created lazily and anew on each enumeration. The
        /// amounts spread the annual 4000 over each frequency, rounded to one decimal: 4000 / 52 =
        /// 76.92 gives 76.9, BiWeekly is 2 × 76.9, 4000 / 24 = 166.67 gives 166.7, 4000 / 12 gives
        /// 333.3, 4000 / 4 = 1000, and 4000 / 260 = 15.38 gives 15.4 for Daily.
        /// </summary>
        public IEnumerable<AllowanceValue> Allowances { get{
            yield return new AllowanceValue {PayrollFrequency = PayrollFrequency.Weekly, Value =76.9m};
            yield return new AllowanceValue {PayrollFrequency = PayrollFrequency.BiWeekly, Value =153.8m};
            yield return new AllowanceValue {PayrollFrequency = PayrollFrequency.SemiMonthly, Value =166.7m};
            yield return new AllowanceValue {PayrollFrequency = PayrollFrequency.Monthly, Value =333.3m};
            yield return new AllowanceValue {PayrollFrequency = PayrollFrequency.Quarterly, Value =1000m};
            yield return new AllowanceValue {PayrollFrequency = PayrollFrequency.Annually, Value =4000m};
            yield return new AllowanceValue {PayrollFrequency = PayrollFrequency.Daily, Value =15.4m};
            
        }}

        /// <summary>
        /// Returns null rather than an empty sequence, so a caller must check for null before
        /// enumerating.
        /// </summary>
        public IEnumerable<AllowanceValue> AlienAllowances { get{return null;}}
        // 2015 brackets for Single
        TaxTableEntry _2015Bracket1 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 0m,
            Maximum = 2300m,
            Base = 0m,
            Percentage = 0
        };

        /// <summary>
        /// Each entry's Minimum equals the previous Maximum, so a boundary value such as 2300 lies
        /// in two ranges, and the table alone doesn't settle which one applies. Base is 0 here
        /// because the 0 percent entry below it accrues nothing.
        /// </summary>
        TaxTableEntry _2015Bracket2 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 2300m,
            Maximum = 11525m,
            Base = 0m,
            Percentage = 10

        };

        /// <summary>
        /// Base 922.50 = (11525 - 2300) × 10%. Example: a Single amount of 20000 falls here and
        /// gives 922.50 + (20000 - 11525) × 15% = 2193.75.
        /// </summary>
        TaxTableEntry _2015Bracket3 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 11525m,
            Maximum = 39750m,
            Base = 922.50m,
            Percentage = 15

        };

        /// <summary>
        /// Base 5156.25 = 922.50 + (39750 - 11525) × 15%.
        /// </summary>
        TaxTableEntry _2015Bracket4 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 39750m,
            Maximum = 93050m,
            Base = 5156.25m,
            Percentage = 25

        };

        /// <summary>
        /// Base 18481.25 = 5156.25 + (93050 - 39750) × 25%.
        /// </summary>
        TaxTableEntry _2015Bracket5 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 93050m,
            Maximum = 191600m,
            Base = 18481.25m,
            Percentage = 28

        };

        /// <summary>
        /// Base 46075.25 = 18481.25 + (191600 - 93050) × 28%.
        /// </summary>
        TaxTableEntry _2015Bracket6 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 191600m,
            Maximum = 413800m,
            Base = 46075.25m,
            Percentage = 33
        };

        /// <summary>
        /// Only 1700 wide; Base 119401.25 = 46075.25 + (413800 - 191600) × 33%.
        /// </summary>
        TaxTableEntry _2015Bracket7 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 413800m,
            Maximum = 415500m,
            Base = 119401.25m,
            Percentage = 35
        };

        /// <summary>
        /// Top Single entry: Maximum is decimal.MaxValue, so no amount falls above it. Base
        /// 119996.25 = 119401.25 + (415500 - 413800) × 35%, and 39.6 is the only non-whole rate in
        /// the table.
        /// </summary>
        TaxTableEntry _2015Bracket8 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 415500m,
            Maximum = decimal.MaxValue,
            Base = 119996.25m,
            Percentage = 39.6m
        };


        // 2015 brackets for MFJ
        TaxTableEntry _2015Bracket9 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 0m,
            Maximum = 8600m,
            Base = 0m,
            Percentage = 0
        };

        /// <summary>
        /// The MarriedFilingJoint group starts from a wider 0 percent entry ending at 8600, so its
        /// 10 percent band also begins there with Base 0.
        /// </summary>
        TaxTableEntry _2015Bracket10 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 8600m,
            Maximum = 27050m,
            Base = 0,
            Percentage = 10
        };

        /// <summary>
        /// Base 1845 = (27050 - 8600) × 10%.
        /// </summary>
        TaxTableEntry _2015Bracket11 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 27050m,
            Maximum = 83500m,
            Base = 1845m,
            Percentage = 15
        };

        /// <summary>
        /// Base 10312.50 = 1845 + (83500 - 27050) × 15%.
        /// </summary>
        TaxTableEntry _2015Bracket12 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 83500m,
            Maximum = 159800m,
            Base = 10312.50m,
            Percentage = 25
        };

        /// <summary>
        /// Base 29387.50 = 10312.50 + (159800 - 83500) × 25%.
        /// </summary>
        TaxTableEntry _2015Bracket13 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 159800m,
            Maximum = 239050m,
            Base = 29387.50m,
            Percentage = 28
        };
        /// <summary>
        /// Base 51577.50 = 29387.50 + (239050 - 159800) × 28%.
        /// </summary>
        TaxTableEntry _2015Bracket14 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 239050m,
            Maximum = 420100m,
            Base = 51577.50m,
            Percentage = 33
        };

        /// <summary>
        /// Base 111324.00 = 51577.50 + (420100 - 239050) × 33%.
        /// </summary>
        TaxTableEntry _2015Bracket15 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 420100m,
            Maximum = 473450m,
            Base = 111324.00m,
            Percentage = 35
        };

        /// <summary>
        /// Open-ended top entry; Base 129996.50 = 111324.00 + (473450 - 420100) × 35%.
        /// </summary>
        TaxTableEntry _2015Bracket16 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 473450m,
            Maximum = decimal.MaxValue,
            Base = 129996.50m,
            Percentage = 39.6m
        };


        // 2015 brackets for WDC
        TaxTableEntry _2015Bracket17 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 0m,
            Maximum = 8600m,
            Base = 0m,
            Percentage = 0
        };

        /// <summary>
        /// The WidowerWithDependentChild entries repeat the MarriedFilingJoint values field for
        /// field. A change to either group has to be copied to the other to keep them equal.
        /// </summary>
        TaxTableEntry _2015Bracket18 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 8600m,
            Maximum = 27050m,
            Base = 0,
            Percentage = 10
        };

        TaxTableEntry _2015Bracket19 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 27050m,
            Maximum = 83500m,
            Base = 1845m,
            Percentage = 15
        };

        /// <summary>
        /// Same as bracket 12: Base 10312.50 = 1845 + (83500 - 27050) × 15%.
        /// </summary>
        TaxTableEntry _2015Bracket20 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 83500m,
            Maximum = 159800m,
            Base = 10312.50m,
            Percentage = 25
        };

        TaxTableEntry _2015Bracket21 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 159800m,
            Maximum = 239050m,
            Base = 29387.50m,
            Percentage = 28
        };
        TaxTableEntry _2015Bracket22 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 239050m,
            Maximum = 420100m,
            Base = 51577.50m,
            Percentage = 33
        };

        /// <summary>
        /// Same as bracket 15: Base 111324.00 = 51577.50 + (420100 - 239050) × 33%.
        /// </summary>
        TaxTableEntry _2015Bracket23 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 420100m,
            Maximum = 473450m,
            Base = 111324.00m,
            Percentage = 35
        };

        /// <summary>
        /// Top widower entry, matching bracket 16, including the decimal.MaxValue upper bound.
        /// </summary>
        TaxTableEntry _2015Bracket24 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 473450m,
            Maximum = decimal.MaxValue,
            Base = 129996.50m,
            Percentage = 39.6m
        };


        // 2015 brackets for MFS
        TaxTableEntry _2015Bracket25 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 0m,
            Maximum = 2300m,
            Base = 0m,
            Percentage = 0
        };

        /// <summary>
        /// The MarriedFilingSeperate entries carry the same thresholds, Bases and rates as the
        /// Single group, so each Base follows the same running sum, starting from 0 here.
        /// </summary>
        TaxTableEntry _2015Bracket26 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 2300m,
            Maximum = 11525m,
            Base = 0m,
            Percentage = 10

        };

        TaxTableEntry _2015Bracket27 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 11525m,
            Maximum = 39750m,
            Base = 922.50m,
            Percentage = 15

        };

        /// <summary>
        /// Base 5156.25 = 922.50 + (39750 - 11525) × 15%, as in bracket 4.
        /// </summary>
        TaxTableEntry _2015Bracket28 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 39750m,
            Maximum = 93050m,
            Base = 5156.25m,
            Percentage = 25

        };

        TaxTableEntry _2015Bracket29 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 93050m,
            Maximum = 191600m,
            Base = 18481.25m,
            Percentage = 28

        };

        TaxTableEntry _2015Bracket30 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 191600m,
            Maximum = 413800m,
            Base = 46075.25m,
            Percentage = 33
        };

        /// <summary>
        /// The same 1700-wide 35 percent band as bracket 7.
        /// </summary>
        TaxTableEntry _2015Bracket31 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 413800m,
            Maximum = 415500m,
            Base = 119401.25m,
            Percentage = 35
        };

        /// <summary>
        /// Top MarriedFilingSeperate entry; Base 119996.25 = 119401.25 + 1700 × 35%.
        /// </summary>
        TaxTableEntry _2015Bracket32 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 415500m,
            Maximum = decimal.MaxValue,
            Base = 119996.25m,
            Percentage = 39.6m
        };


        // 2015 brackets for HOH
        TaxTableEntry _2015Bracket33 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 0m,
            Maximum = 2300m,
            Base = 0m,
            Percentage = 0
        };

        /// <summary>
        /// The HeadOfHousehold entries also repeat the Single values, so this group's Bases follow
        /// the same sums as brackets 2 to 8.
        /// </summary>
        TaxTableEntry _2015Bracket34 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 2300m,
            Maximum = 11525m,
            Base = 0m,
            Percentage = 10

        };

        TaxTableEntry _2015Bracket35 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 11525m,
            Maximum = 39750m,
            Base = 922.50m,
            Percentage = 15

        };

        /// <summary>
        /// Base 5156.25 = 922.50 + (39750 - 11525) × 15%.
        /// </summary>
        TaxTableEntry _2015Bracket36 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 39750m,
            Maximum = 93050m,
            Base = 5156.25m,
            Percentage = 25

        };

        TaxTableEntry _2015Bracket37 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 93050m,
            Maximum = 191600m,
            Base = 18481.25m,
            Percentage = 28

        };

        /// <summary>
        /// Base 46075.25 = 18481.25 + (191600 - 93050) × 28%.
        /// </summary>
        TaxTableEntry _2015Bracket38 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 191600m,
            Maximum = 413800m,
            Base = 46075.25m,
            Percentage = 33
        };

        TaxTableEntry _2015Bracket39 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 413800m,
            Maximum = 415500m,
            Base = 119401.25m,
            Percentage = 35
        };

        /// <summary>
        /// Last entry listed in Brackets; its decimal.MaxValue Maximum closes the HeadOfHousehold
        /// group with no upper limit.
        /// </summary>
        TaxTableEntry _2015Bracket40 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 415500m,
            Maximum = decimal.MaxValue,
            Base = 119996.25m,
            Percentage = 39.6m
        };
    }
}
