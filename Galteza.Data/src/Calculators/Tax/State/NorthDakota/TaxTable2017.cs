/*
 * Provides North Dakota's 2017 withholding data to the TaxTable base: a 35,100 SUI wage base, a
 * 4,050 personal allowance amount and a bracket table. The table yields six Married rows and then
 * six Single rows. Each row gives a band from StartingAmount to MaximumWage, a rate for that band,
 * and a TaxBase equal to the full tax of the lower bands.
 */
namespace Galteza.Data.Calculators.Tax.State.NorthDakota; 

public class TaxTable2017 : TaxTable {
    public override int Year {
        get { return 2017; }
    }

    public override decimal SuiWageBase {
        get { return 35100; }
    }

    protected override decimal PersonalAllowances {
        get { return 4050; }
    }

    /// <summary>
    /// Because this is an iterator, each read of the property re-runs the body and yields new row
    /// objects. Within a status the bands are contiguous, with each StartingAmount equal to the
    /// previous MaximumWage.
    /// </summary>
    protected override IEnumerable<TaxableWithholding> TaxableWithholdings {
        get {
            // The first Married band, up to 10,000, has a zero rate and a zero base.
            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Married,
                TaxBase = 0.00m,
                StartingAmount = 0.00m,
                MaximumWage = 10000.00m,
                TaxRate = 0.00000m
            };

            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Married,
                TaxBase = 0.00m,
                StartingAmount = 10000.00m,
                MaximumWage = 72000.00m,
                TaxRate = 0.01100m
            };

            // Each TaxBase is the prior base plus the prior band's width times its rate. Here
            // 682.00 = 0.011 × (72,000 − 10,000), and the next row has 682.00 + 0.0204 × 64,000 =
            // 1,987.60.
            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Married,
                TaxBase = 682.00m,
                StartingAmount = 72000.00m,
                MaximumWage = 136000.00m,
                TaxRate = 0.02040m
            };

            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Married,
                TaxBase = 1987.60m,
                StartingAmount = 136000.00m,
                MaximumWage = 242000.00m,
                TaxRate = 0.02270m
            };

            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Married,
                TaxBase = 4393.80m,
                StartingAmount = 242000.00m,
                MaximumWage = 423000.00m,
                TaxRate = 0.02640m
            };

            // A MaximumWage of decimal.MaxValue leaves the top band open-ended, so no amount lies
            // past the last Married row.
            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Married,
                TaxBase = 9172.20m,
                StartingAmount = 423000.00m,
                MaximumWage = decimal.MaxValue,
                TaxRate = 0.02900m
            };

            // Single rows follow the same pattern with lower thresholds, starting from a zero-rate
            // band up to 4,300.
            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Single,
                TaxBase = 0.00m,
                StartingAmount = 0.00m,
                MaximumWage = 4300.00m,
                TaxRate = 0.00000m
            };

            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Single,
                TaxBase = 0.00m,
                StartingAmount = 4300.00m,
                MaximumWage = 41000.00m,
                TaxRate = 0.011000m
            };

            // 403.70 = 0.011 × (41,000 − 4,300), the full tax of the band below.
            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Single,
                TaxBase = 403.70m,
                StartingAmount = 41000.00m,
                MaximumWage = 84000.00m,
                TaxRate = 0.020400m
            };

            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Single,
                TaxBase = 1280.90m,
                StartingAmount = 84000.00m,
                MaximumWage = 194000.00m,
                TaxRate = 0.022700m
            };

            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Single,
                TaxBase = 3777.90m,
                StartingAmount = 194000.00m,
                MaximumWage = 416000.00m,
                TaxRate = 0.026400m
            };

            // The open-ended top Single band; 9,638.70 = 3,777.90 + 0.0264 × 222,000.
            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Single,
                TaxBase = 9638.70m,
                StartingAmount = 416000.00m,
                MaximumWage = decimal.MaxValue,
                TaxRate = 0.029000m
            };
        }
    }
}
