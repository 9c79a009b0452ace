/*
 * Supplies the federal payroll figures for 2016 through ITaxTable, in the same layout as the 2015
 * table: constant rate and wage-base getters, seven per-frequency allowance amounts, and forty
 * brackets, eight per filing status. Each bracket's Base is the tax accrued from the 0 percent
 * entry up to its Minimum, and a bracket is read as Base plus Percentage of the excess over
 * Minimum. Against 2015, the scalar getters differ only in ElectionWorkerFicaMinWages, while the
 * thresholds, Bases and allowance amounts are all recomputed. Every getter returns constants or
 * builds its result anew, so no call order is needed.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.Federal
{
    /// <summary>
    /// Has no constructor; every instance holds identical figures from its field initializers.
    /// </summary>
    public sealed class TaxTable2016 : ITaxTable
    {
        /// <summary>
        /// Read by Year on each call, so the two stay consistent; a new DateTime is returned each
        /// time.
        /// </summary>
        public DateTime EffectiveDate { get { return new DateTime(2016, 01, 01); } }

        /// <summary>
        /// Yields 2016, derived from EffectiveDate.
        /// </summary>
        public int Year { get { return EffectiveDate.Year; } }

        /// <summary>
        /// Same wage base as the 2015 table; rates on the following lines are percent figures, so
        /// 6.2 means 6.2 percent.
        /// </summary>
        public decimal SocialSecurityWageBase { get { return 118500m; } }
        public decimal  FicaEmployeePercentage { get { return 6.2m; } }
        /// <summary>
        /// Mirrors the employee rate, so changing FicaEmployeePercentage changes both shares.
        /// </summary>
        public decimal  FicaEmployerPercentage { get { return FicaEmployeePercentage; } }
        public decimal  MedicarePercentage { get { return 1.450m; } }
        public decimal  AdditionalMedicarePercentage { get { return 0.900m; } }
        public decimal  AdditionalMedicareWageBase { get { return 200000m; } }
        public decimal  FutaEmployerPercentage { get { return 0.6m; } }
        /// <summary>
        /// Combined with the 0.6 percent FUTA rate, the most this rate yields per employee is 7000
        /// × 0.6 / 100 = 42.
        /// </summary>
        public decimal  FutaWageBase { get { return 7000m; } }
        /// <summary>
        /// Raised from 1700 in the 2015 table; the federal threshold on the next line is unchanged
        /// at 600.
        /// </summary>
        public decimal ElectionWorkerFicaMinWages { get { return 1750m; } }
        public decimal ElectionWorkerFederalMinWages { get { return 600m; } }

        /// <summary>
        /// A fresh array on each read, ordered Single, MarriedFilingJoint,
        /// WidowerWithDependentChild, MarriedFilingSeperate, HeadOfHousehold, each from 0 percent
        /// up to its open-ended top. A bracket field that is not listed here is never returned.
        /// </summary>
        public IEnumerable<TaxTableEntry> Brackets { get{
                return new[]
				{
				_2016Bracket1,
                _2016Bracket2,
                _2016Bracket3,
                _2016Bracket4,
                _2016Bracket5,
                _2016Bracket6,
                _2016Bracket7,
                _2016Bracket8,
                _2016Bracket9,
                _2016Bracket10,
                _2016Bracket11,
                _2016Bracket12,
                _2016Bracket13,
                _2016Bracket14,
                _2016Bracket15,
                _2016Bracket16,
                _2016Bracket17,
                _2016Bracket18,
                _2016Bracket19,
                _2016Bracket20,
                _2016Bracket21,
                _2016Bracket22,
                _2016Bracket23,
                _2016Bracket24,
                _2016Bracket25,
                _2016Bracket26,
                _2016Bracket27,
                _2016Bracket28,
                _2016Bracket29,
                _2016Bracket30,
                _2016Bracket31,
                _2016Bracket32,
                _2016Bracket33,
                _2016Bracket34,
                _2016Bracket35,
                _2016Bracket36,
                _2016Bracket37,
                _2016Bracket38,
                _2016Bracket39,
                _2016Bracket40
                };
        }}

        /// <summary>
        /// An iterator that yields new values lazily on each enumeration. The amounts spread the
        /// annual 4050 by frequency, rounded to one decimal: 4050 / 52 = 77.88 gives 77.9, BiWeekly
        /// is 2 × 77.9 = 155.8, 4050 / 24 = 168.75 gives 168.8, 4050 / 12 = 337.5, 4050 / 4 =
        /// 1012.5, and 4050 / 260 = 15.58 gives 15.6.
        /// </summary>
        public IEnumerable<AllowanceValue> Allowances { get{
            yield return new AllowanceValue {PayrollFrequency = PayrollFrequency.Weekly, Value =77.9m};
            yield return new AllowanceValue {PayrollFrequency = PayrollFrequency.BiWeekly, Value =155.8m};
            yield return new AllowanceValue {PayrollFrequency = PayrollFrequency.SemiMonthly, Value =168.8m};
            yield return new AllowanceValue {PayrollFrequency = PayrollFrequency.Monthly, Value =337.5m};
            yield return new AllowanceValue {PayrollFrequency = PayrollFrequency.Quarterly, Value =1012.5m};
            yield return new AllowanceValue {PayrollFrequency = PayrollFrequency.Annually, Value =4050m};
            yield return new AllowanceValue {PayrollFrequency = PayrollFrequency.Daily, Value =15.6m};
            
        }}

        /// <summary>
        /// Null, not an empty sequence; enumerating it without a null check throws.
        /// </summary>
        public IEnumerable<AllowanceValue> AlienAllowances { get{return null;}}
        // 2016 brackets for Single
        TaxTableEntry _2016Bracket1 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 0m,
            Maximum = 2250m,
            Base = 0m,
            Percentage = 0
        };

        /// <summary>
        /// Minimum repeats the previous Maximum, so 2250 sits on the edge of two ranges, and the
        /// table alone doesn't pick one. Base is 0 because the band below is taxed at 0 percent.
        /// </summary>
        TaxTableEntry _2016Bracket2 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 2250m,
            Maximum = 11525m,
            Base = 0m,
            Percentage = 10

        };

        /// <summary>
        /// Base 927.50 = (11525 - 2250) × 10%.
        /// </summary>
        TaxTableEntry _2016Bracket3 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 11525m,
            Maximum = 39900m,
            Base = 927.50m,
            Percentage = 15

        };

        /// <summary>
        /// Base 5183.75 = 927.50 + (39900 - 11525) × 15%. Example: a Single amount of 50000 gives
        /// 5183.75 + (50000 - 39900) × 25% = 7708.75.
        /// </summary>
        TaxTableEntry _2016Bracket4 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 39900m,
            Maximum = 93400m,
            Base = 5183.75m,
            Percentage = 25

        };

        /// <summary>
        /// Base 18558.75 = 5183.75 + (93400 - 39900) × 25%.
        /// </summary>
        TaxTableEntry _2016Bracket5 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 93400m,
            Maximum = 192400m,
            Base = 18558.75m,
            Percentage = 28

        };

        /// <summary>
        /// Base 46278.75 = 18558.75 + (192400 - 93400) × 28%.
        /// </summary>
        TaxTableEntry _2016Bracket6 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 192400m,
            Maximum = 415600m,
            Base = 46278.75m,
            Percentage = 33
        };

        /// <summary>
        /// A 1700-wide band; Base 119934.75 = 46278.75 + (415600 - 192400) × 33%.
        /// </summary>
        TaxTableEntry _2016Bracket7 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 415600m,
            Maximum = 417300m,
            Base = 119934.75m,
            Percentage = 35
        };

        /// <summary>
        /// Open-ended top Single entry; Base 120529.75 = 119934.75 + (417300 - 415600) × 35%.
        /// </summary>
        TaxTableEntry _2016Bracket8 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.Single,
            Minimum = 417300m,
            Maximum = decimal.MaxValue,
            Base = 120529.75m,
            Percentage = 39.6m
        };


        // 2016 brackets for MFJ
        TaxTableEntry _2016Bracket9 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 0m,
            Maximum = 8550m,
            Base = 0m,
            Percentage = 0
        };

        /// <summary>
        /// MarriedFilingJoint taxation starts above the 8550 zero-rate band, hence Base 0.
        /// </summary>
        TaxTableEntry _2016Bracket10 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 8550m,
            Maximum = 27100m,
            Base = 0,
            Percentage = 10
        };

        /// <summary>
        /// Base 1855.00 = (27100 - 8550) × 10%.
        /// </summary>
        TaxTableEntry _2016Bracket11 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 27100m,
            Maximum = 83850m,
            Base = 1855.00m,
            Percentage = 15
        };

        /// <summary>
        /// Base 10367.50 = 1855 + (83850 - 27100) × 15%. Example: a joint amount of 100000 gives
        /// 10367.50 + (100000 - 83850) × 25% = 14405.
        /// </summary>
        TaxTableEntry _2016Bracket12 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 83850m,
            Maximum = 160450m,
            Base = 10367.50m,
            Percentage = 25
        };

        /// <summary>
        /// Base 29517.50 = 10367.50 + (160450 - 83850) × 25%.
        /// </summary>
        TaxTableEntry _2016Bracket13 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 160450m,
            Maximum = 240000m,
            Base = 29517.50m,
            Percentage = 28
        };
        /// <summary>
        /// Base 51791.50 = 29517.50 + (240000 - 160450) × 28%.
        /// </summary>
        TaxTableEntry _2016Bracket14 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 240000m,
            Maximum = 421900m,
            Base = 51791.50m,
            Percentage = 33
        };

        /// <summary>
        /// 51791.50 + (421900 - 240000) * 33% = 111818.50.
        /// </summary>
        TaxTableEntry _2016Bracket15 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 421900m,
            Maximum = 475500m,
            Base = 111818.50m,
            Percentage = 35
        };

        /// <summary>
        /// 111818.50 + (475500 - 421900) * 35% = 130578.50.
        /// </summary>
        TaxTableEntry _2016Bracket16 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingJoint,
            Minimum = 475500m,
            Maximum = decimal.MaxValue,
            Base = 130578.50m,
            Percentage = 39.6m
        };


        // 2016 brackets for WDC
        TaxTableEntry _2016Bracket17 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 0m,
            Maximum = 8550m,
            Base = 0m,
            Percentage = 0
        };

        /// <summary>
        /// The WidowerWithDependentChild entries duplicate the MarriedFilingJoint ones field for
        /// field. Edits must go to both groups to keep them equal.
        /// </summary>
        TaxTableEntry _2016Bracket18 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 8550m,
            Maximum = 27100m,
            Base = 0,
            Percentage = 10
        };

        TaxTableEntry _2016Bracket19 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 27100m,
            Maximum = 83850m,
            Base = 1855.00m,
            Percentage = 15
        };

        /// <summary>
        /// Base 10367.50 = 1855 + (83850 - 27100) × 15%, as in bracket 12.
        /// </summary>
        TaxTableEntry _2016Bracket20 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 83850m,
            Maximum = 160450m,
            Base = 10367.50m,
            Percentage = 25
        };

        TaxTableEntry _2016Bracket21 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 160450m,
            Maximum = 240000m,
            Base = 29517.50m,
            Percentage = 28
        };
        /// <summary>
        /// Base 51791.50 = 29517.50 + (240000 - 160450) × 28%.
        /// </summary>
        TaxTableEntry _2016Bracket22 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 240000m,
            Maximum = 421900m,
            Base = 51791.50m,
            Percentage = 33
        };

        /// <summary>
        /// Same figures as bracket 15, whose Base 111818.50 = 51791.50 + (421900 - 240000) × 33%.
        /// </summary>
        TaxTableEntry _2016Bracket23 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 421900m,
            Maximum = 475500m,
            Base = 111818.50m,
            Percentage = 35
        };

        /// <summary>
        /// Open-ended top widower entry; Base 130578.50 = 111818.50 + (475500 - 421900) × 35%.
        /// </summary>
        TaxTableEntry _2016Bracket24 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
            Minimum = 475500m,
            Maximum = decimal.MaxValue,
            Base = 130578.50m,
            Percentage = 39.6m
        };


        // 2016 brackets for MFS
        TaxTableEntry _2016Bracket25 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 0m,
            Maximum = 2250m,
            Base = 0m,
            Percentage = 0
        };

        /// <summary>
        /// The MarriedFilingSeperate entries carry the Single thresholds, Bases and rates
        /// unchanged.
        /// </summary>
        TaxTableEntry _2016Bracket26 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 2250m,
            Maximum = 11525m,
            Base = 0m,
            Percentage = 10

        };

        TaxTableEntry _2016Bracket27 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 11525m,
            Maximum = 39900m,
            Base = 927.50m,
            Percentage = 15

        };

        /// <summary>
        /// Base 5183.75 = 927.50 + (39900 - 11525) × 15%.
        /// </summary>
        TaxTableEntry _2016Bracket28 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 39900m,
            Maximum = 93400m,
            Base = 5183.75m,
            Percentage = 25

        };

        TaxTableEntry _2016Bracket29 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 93400m,
            Maximum = 192400m,
            Base = 18558.75m,
            Percentage = 28

        };

        TaxTableEntry _2016Bracket30 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 192400m,
            Maximum = 415600m,
            Base = 46278.75m,
            Percentage = 33
        };

        /// <summary>
        /// The same 1700-wide 35 percent band as bracket 7.
        /// </summary>
        TaxTableEntry _2016Bracket31 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 415600m,
            Maximum = 417300m,
            Base = 119934.75m,
            Percentage = 35
        };

        /// <summary>
        /// Top MarriedFilingSeperate entry, bounded by decimal.MaxValue; Base 120529.75 = 119934.75
        /// + 1700 × 35%.
        /// </summary>
        TaxTableEntry _2016Bracket32 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
            Minimum = 417300m,
            Maximum = decimal.MaxValue,
            Base = 120529.75m,
            Percentage = 39.6m
        };


        // 2016 brackets for HOH
        TaxTableEntry _2016Bracket33 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 0m,
            Maximum = 2250m,
            Base = 0m,
            Percentage = 0
        };

        /// <summary>
        /// The HeadOfHousehold entries also repeat the Single values, so their Bases follow the
        /// same running sums.
        /// </summary>
        TaxTableEntry _2016Bracket34 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 2250m,
            Maximum = 11525m,
            Base = 0m,
            Percentage = 10

        };

        TaxTableEntry _2016Bracket35 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 11525m,
            Maximum = 39900m,
            Base = 927.50m,
            Percentage = 15

        };

        TaxTableEntry _2016Bracket36 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 39900m,
            Maximum = 93400m,
            Base = 5183.75m,
            Percentage = 25

        };

        /// <summary>
        /// Base 18558.75 = 5183.75 + (93400 - 39900) × 25%.
        /// </summary>
        TaxTableEntry _2016Bracket37 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 93400m,
            Maximum = 192400m,
            Base = 18558.75m,
            Percentage = 28

        };

        TaxTableEntry _2016Bracket38 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 192400m,
            Maximum = 415600m,
            Base = 46278.75m,
            Percentage = 33
        };

        /// <summary>
        /// Base 119934.75 = 46278.75 + (415600 - 192400) × 33%.
        /// </summary>
        TaxTableEntry _2016Bracket39 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 415600m,
            Maximum = 417300m,
            Base = 119934.75m,
            Percentage = 35
        };

        /// <summary>
        /// Last entry in Brackets; its decimal.MaxValue Maximum leaves the HeadOfHousehold group
        /// with no upper limit.
        /// </summary>
        TaxTableEntry _2016Bracket40 = new TaxTableEntry
        {
            TaxFilingStatus = FilingStatus.HeadOfHousehold,
            Minimum = 417300m,
            Maximum = decimal.MaxValue,
            Base = 120529.75m,
            Percentage = 39.6m
        };

    }
}
