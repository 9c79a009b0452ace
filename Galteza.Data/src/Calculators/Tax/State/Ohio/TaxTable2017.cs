/*
 * Provides Ohio's 2017 withholding data to the TaxTable base: a 9,000 SUI wage base, a 650
 * exemption, a separate 1.112 rate value and one bracket schedule. The schedule has eight
 * contiguous bands, and each band's TaxBase carries the full tax of the bands below it.
 */
namespace Galteza.Data.Calculators.Tax.State.Ohio; 

public class TaxTable2017 : TaxTable {
    public override int Year {
        get { return 2017; }
    }

    public override decimal SuiWageBase {
        get { return 9000; }
    }

    protected override decimal Exemption {
        get { return 650; }
    }

    /// <summary>
    /// This value is kept apart from the per-row rates in the table below, and unlike them it is
    /// greater than 1.
    /// </summary>
    protected override decimal TaxRate {
        get { return 1.112m; }
    }

    /// <summary>
    /// The rows set no FilingStatus, so one schedule serves every filer. Each read re-runs the
    /// iterator and yields new rows.
    /// </summary>
    protected override IEnumerable<TaxableWithholding> TaxableWithholdings {
        get {
            yield return new TaxableWithholding {
                TaxBase = 0.00m,
                StartingAmount = 0.00m,
                MaximumWage = 5000.00m,
                TaxRate = 0.005m
            };

            // 25.00 = 0.005 × 5,000. Each later base adds the previous band's full tax, for
            // example 900.00 = 300.00 + 0.030 × 20,000.
            yield return new TaxableWithholding {
                TaxBase = 25.00m,
                StartingAmount = 5000.00m,
                MaximumWage = 10000.00m,
                TaxRate = 0.010m
            };

            yield return new TaxableWithholding {
                TaxBase = 75.00m,
                StartingAmount = 10000.00m,
                MaximumWage = 15000.00m,
                TaxRate = 0.020m
            };

            yield return new TaxableWithholding {
                TaxBase = 175.00m,
                StartingAmount = 15000.00m,
                MaximumWage = 20000.00m,
                TaxRate = 0.025m
            };

            yield return new TaxableWithholding {
                TaxBase = 300.00m,
                StartingAmount = 20000.00m,
                MaximumWage = 40000.00m,
                TaxRate = 0.030m
            };

            yield return new TaxableWithholding {
                TaxBase = 900.00m,
                StartingAmount = 40000.00m,
                MaximumWage = 80000.00m,
                TaxRate = 0.035m
            };

            yield return new TaxableWithholding {
                TaxBase = 2300.00m,
                StartingAmount = 80000.00m,
                MaximumWage = 100000.00m,
                TaxRate = 0.040m
            };

            // 3,100.00 = 2,300.00 + 0.040 × 20,000; decimal.MaxValue leaves this top band
            // open-ended.
            yield return new TaxableWithholding {
                TaxBase = 3100.00m,
                StartingAmount = 100000.00m,
                MaximumWage = decimal.MaxValue,
                TaxRate = 0.050m
            };
        }
    }
}
