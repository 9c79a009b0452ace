/*
 * Holds New Jersey's 2018 withholding constants: the year, a wage base, an allowance amount, and a
 * banded rate table for classes A to E. Nothing here computes. Each row gives a band's start and
 * end, the tax already owed at its start and the rate above it. The tax for a wage inside a row is
 * therefore TaxBase plus TaxRate times the amount above StartingAmount. All five classes share the
 * bounds and rates of the first band and of the two top bands, and differ only in between.
 */
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.State.NewJersey
{
    /// <summary>
    /// Rows are grouped by rate class, each group running from zero up to decimal.MaxValue. Within
    /// a group each row starts where the row before ends. TaxBase is the tax already due at
    /// StartingAmount: the previous TaxBase plus the previous band's width times its TaxRate.
    /// Changing one rate means recomputing every TaxBase after it in the group.
    /// </summary>
    public class TaxTable2018 : TaxTable
    {
        /// <summary>
        /// Returns the same constant on every read. There is no setter, so the value changes only
        /// by editing or overriding this class.
        /// </summary>
        public override int Year => 2018;

        /// <summary>
        /// A fixed yearly amount of 33,700. Nothing in this class reads it, so it matters only to
        /// code that reads it through the base TaxTable.
        /// </summary>
        public override decimal SuiWageBase => 33_700m;

        /// <summary>
        /// Public here and 1,000 on every read. The rate rows below never refer to it, so any use
        /// of it happens outside this table.
        /// </summary>
        public override decimal PersonalAllowances => 1_000m;

        /// <summary>
        /// The iterator builds new rows on every enumeration, so a caller that changes a returned
        /// row does not change later reads.
        /// </summary>
        public override IEnumerable<TaxableWithholding> TaxableWithholdings
        {
            // Rows come out lazily in class order A, B, C, D, E, ascending by StartingAmount
            // within each class. The classes hold 7, 8, 8, 8 and 6 rows, so no fixed position
            // finds a given band; a row has to be matched by Rate and wage. A caller that stops
            // enumerating early, for example after a first match, never builds the remaining rows.
            get
            {
                // Rate A
                yield return new TaxableWithholding
                {
                    Rate = Rate.A,
                    TaxBase = 0.00m,
                    StartingAmount = 0.00m,
                    MaximumWage = 20_000.00m,
                    TaxRate = .015m
                };

                // 300 = 20,000 × 1.5%, the whole of the first band; every group shares this first
                // band and so starts its second row at 300.
                yield return new TaxableWithholding
                {
                    Rate = Rate.A,
                    TaxBase = 300.00m,
                    StartingAmount = 20_000.00m,
                    MaximumWage = 35_000.00m,
                    TaxRate = .0200m
                };

                // 600 = 300 + 15,000 × 2%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.A,
                    TaxBase = 600.00m,
                    StartingAmount = 35_000.00m,
                    MaximumWage = 40_000.00m,
                    TaxRate = .0390m
                };

                // 795 = 600 + 5,000 × 3.9%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.A,
                    TaxBase = 795.00m,
                    StartingAmount = 40_000.00m,
                    MaximumWage = 75_000.00m,
                    TaxRate = .0610m
                };

                // 2,930 = 795 + 35,000 × 6.1%. For example, 80,000 here gives 2,930 + 5,000 × 7% =
                // 3,280.
                yield return new TaxableWithholding
                {
                    Rate = Rate.A,
                    TaxBase = 2_930.00m,
                    StartingAmount = 75_000.00m,
                    MaximumWage = 500_000.00m,
                    TaxRate = .0700m
                };

                // 32,680 = 2,930 + 425,000 × 7%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.A,
                    TaxBase = 32_680.00m,
                    StartingAmount = 500_000.00m,
                    MaximumWage = 5_000_000m,
                    TaxRate = .0990m
                };

                // 478,180 = 32,680 + 4,500,000 × 9.9%. decimal.MaxValue leaves this band open
                // above 5,000,000.
                yield return new TaxableWithholding
                {
                    Rate = Rate.A,
                    TaxBase = 478_180.00m,
                    StartingAmount = 5_000_000.00m,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = .1560m
                };

                // Rate B
                yield return new TaxableWithholding
                {
                    Rate = Rate.B,
                    TaxBase = 0.00m,
                    StartingAmount = 0.00m,
                    MaximumWage = 20_000.00m,
                    TaxRate = .015m
                };

                // Class B keeps class A's 2% rate but stretches this band to 50,000 instead of
                // 35,000. For example, 45,000 here gives 300 + 25,000 × 2% = 800.
                yield return new TaxableWithholding
                {
                    Rate = Rate.B,
                    TaxBase = 300.00m,
                    StartingAmount = 20_000.00m,
                    MaximumWage = 50_000.00m,
                    TaxRate = .0200m
                };

                // 900 = 300 + 30,000 × 2%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.B,
                    TaxBase = 900.00m,
                    StartingAmount = 50_000.00m,
                    MaximumWage = 70_000.00m,
                    TaxRate = .0270m
                };

                // 1,440 = 900 + 20,000 × 2.7%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.B,
                    TaxBase = 1_440.00m,
                    StartingAmount = 70_000.00m,
                    MaximumWage = 80_000.00m,
                    TaxRate = .0390m
                };

                // 1,830 = 1,440 + 10,000 × 3.9%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.B,
                    TaxBase = 1_830.00m,
                    StartingAmount = 80_000.00m,
                    MaximumWage = 150_000.00m,
                    TaxRate = .0610m
                };

                // 6,100 = 1,830 + 70,000 × 6.1%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.B,
                    TaxBase = 6_100.00m,
                    StartingAmount = 150_000.00m,
                    MaximumWage = 500_000.00m,
                    TaxRate = .0700m
                };

                // 30,600 = 6,100 + 350,000 × 7%. From here up, the bounds and rates match class A
                // exactly. The TaxBase values stay lower than A's (30,600 against 32,680) because
                // the middle bands differ.
                yield return new TaxableWithholding
                {
                    Rate = Rate.B,
                    TaxBase = 30_600.00m,
                    StartingAmount = 500_000.00m,
                    MaximumWage = 5_000_000m,
                    TaxRate = .0990m
                };

                // 476,100 = 30,600 + 4,500,000 × 9.9%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.B,
                    TaxBase = 476_100.00m,
                    StartingAmount = 5_000_000.00m,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = .1560m
                };

                // Rate C
                yield return new TaxableWithholding
                {
                    Rate = Rate.C,
                    TaxBase = 0.00m,
                    StartingAmount = 0.00m,
                    MaximumWage = 20_000.00m,
                    TaxRate = .015m
                };

                // Class C leaves class A's path at the second band, charging 2.3% rather than 2%
                // up to 40,000. At 30,000 the running tax is 300 + 10,000 × 2.3% = 530.
                yield return new TaxableWithholding
                {
                    Rate = Rate.C,
                    TaxBase = 300.00m,
                    StartingAmount = 20_000.00m,
                    MaximumWage = 40_000.00m,
                    TaxRate = .0230m
                };

                // 760 = 300 + 20,000 × 2.3%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.C,
                    TaxBase = 760.00m,
                    StartingAmount = 40_000.00m,
                    MaximumWage = 50_000.00m,
                    TaxRate = .0280m
                };

                // 1,040 = 760 + 10,000 × 2.8%. Classes C and D both split 40,000 to 60,000 into
                // two 10,000 bands; C charges 2.8% then 3.5%, while D charges 3.4% then 4.3%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.C,
                    TaxBase = 1_040.00m,
                    StartingAmount = 50_000.00m,
                    MaximumWage = 60_000.00m,
                    TaxRate = .0350m
                };

                // 1,390 = 1,040 + 10,000 × 3.5%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.C,
                    TaxBase = 1_390.00m,
                    StartingAmount = 60_000.00m,
                    MaximumWage = 150_000.00m,
                    TaxRate = .0560m
                };

                // 6,430 = 1,390 + 90,000 × 5.6%. This band charges 6.6%, where class B charges 7%
                // over the same 150,000 to 500,000 range.
                yield return new TaxableWithholding
                {
                    Rate = Rate.C,
                    TaxBase = 6_430.00m,
                    StartingAmount = 150_000.00m,
                    MaximumWage = 500_000.00m,
                    TaxRate = .0660m
                };

                // 29,530 = 6,430 + 350,000 × 6.6%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.C,
                    TaxBase = 29_530.00m,
                    StartingAmount = 500_000.00m,
                    MaximumWage = 5_000_000m,
                    TaxRate = .0990m
                };

                // 475,030 = 29,530 + 4,500,000 × 9.9%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.C,
                    TaxBase = 475_030.00m,
                    StartingAmount = 5_000_000.00m,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = .1560m
                };

                // Rate D
                yield return new TaxableWithholding
                {
                    Rate = Rate.D,
                    TaxBase = 0.00m,
                    StartingAmount = 0.00m,
                    MaximumWage = 20_000.00m,
                    TaxRate = .0150m
                };

                // At 2.7%, this is the steepest second-band rate of the five classes (A 2%, B 2%,
                // C 2.3%, E 2%). A wage of 25,000 gives 300 + 5,000 × 2.7% = 435.
                yield return new TaxableWithholding
                {
                    Rate = Rate.D,
                    TaxBase = 300.00m,
                    StartingAmount = 20_000.00m,
                    MaximumWage = 40_000.00m,
                    TaxRate = .0270m
                };

                // 840 = 300 + 20,000 × 2.7%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.D,
                    TaxBase = 840.00m,
                    StartingAmount = 40_000.00m,
                    MaximumWage = 50_000.00m,
                    TaxRate = .0340m
                };

                // 1,180 = 840 + 10,000 × 3.4%, so the running tax at 55,000 is 840 + 5,000 × 3.4%
                // = 1,010.
                yield return new TaxableWithholding
                {
                    Rate = Rate.D,
                    TaxBase = 1_180.00m,
                    StartingAmount = 50_000.00m,
                    MaximumWage = 60_000.00m,
                    TaxRate = .0430m
                };

                // 1,610 = 1,180 + 10,000 × 4.3%. Class C charges the same 5.6% between the same
                // bounds, but from a lower TaxBase of 1,390.
                yield return new TaxableWithholding
                {
                    Rate = Rate.D,
                    TaxBase = 1_610.00m,
                    StartingAmount = 60_000.00m,
                    MaximumWage = 150_000.00m,
                    TaxRate = .0560m
                };

                // 6,650 = 1,610 + 90,000 × 5.6%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.D,
                    TaxBase = 6_650.00m,
                    StartingAmount = 150_000.00m,
                    MaximumWage = 500_000.00m,
                    TaxRate = .0650m
                };

                // 29,400 = 6,650 + 350,000 × 6.5%. A wage of 600,000 would run 29,400 + 100,000 ×
                // 9.9% = 39,300.
                yield return new TaxableWithholding
                {
                    Rate = Rate.D,
                    TaxBase = 29_400.00m,
                    StartingAmount = 500_000.00m,
                    MaximumWage = 5_000_000m,
                    TaxRate = .0990m
                };

                // 474,900 = 29,400 + 4,500,000 × 9.9%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.D,
                    TaxBase = 474_900.00m,
                    StartingAmount = 5_000_000.00m,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = .1560m
                };

                // Rate E
                yield return new TaxableWithholding
                {
                    Rate = Rate.E,
                    TaxBase = 0.00m,
                    StartingAmount = 0.00m,
                    MaximumWage = 20_000.00m,
                    TaxRate = .0150m
                };

                // Through this row class E is identical to class A: a TaxBase of 300 and 2% up to
                // 35,000. The two classes part only from 35,000, and E then needs just six rows in
                // all.
                yield return new TaxableWithholding
                {
                    Rate = Rate.E,
                    TaxBase = 300.00m,
                    StartingAmount = 20_000.00m,
                    MaximumWage = 35_000.00m,
                    TaxRate = .0200m
                };

                // 600 = 300 + 15,000 × 2%. In this group the third band runs all the way from
                // 35,000 to 100,000.
                yield return new TaxableWithholding
                {
                    Rate = Rate.E,
                    TaxBase = 600.00m,
                    StartingAmount = 35_000.00m,
                    MaximumWage = 100_000.00m,
                    TaxRate = .0580m
                };

                // 4,370 = 600 + 65,000 × 5.8%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.E,
                    TaxBase = 4_370.00m,
                    StartingAmount = 100_000.00m,
                    MaximumWage = 500_000.00m,
                    TaxRate = .0650m
                };

                // 30,370 = 4,370 + 400,000 × 6.5%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.E,
                    TaxBase = 30_370.00m,
                    StartingAmount = 500_000.00m,
                    MaximumWage = 5_000_000m,
                    TaxRate = .0990m
                };

                // 475,870 = 30,370 + 4,500,000 × 9.9%.
                yield return new TaxableWithholding
                {
                    Rate = Rate.E,
                    TaxBase = 475_870.00m,
                    StartingAmount = 5_000_000.00m,
                    MaximumWage = decimal.MaxValue,
                    TaxRate = .1560m
                };
            }
        }
    }
}
