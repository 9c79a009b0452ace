/*
 * Provides North Dakota's 2018 withholding data to the TaxTable base: a 35,500 SUI wage base, a
 * 4,150 personal allowance amount, two reciprocal states and a bracket table. The table yields six
 * Married rows and then six Single rows. Each row's TaxBase is the accumulated tax of every lower
 * band, so the thresholds and bases must be changed together.
 */
namespace Galteza.Data.Calculators.Tax.State.NorthDakota; 

public class TaxTable2018 : TaxTable {
    public override int Year {
        get { return 2018; }
    }

    /// <summary>
    /// Builds a new two-element list of MN and MT on each read, so changes a caller makes to one
    /// result do not carry over to later reads.
    /// </summary>
    public override IEnumerable<StateOrProvince> ReciprocalStates {
        get {
            return new List<StateOrProvince> {
                StateOrProvince.MN,
                StateOrProvince.MT
            };
        }
    }

    public override decimal SuiWageBase {
        get { return 35_500; }
    }

    protected override decimal PersonalAllowances {
        get { return 4150; }
    }

    /// <summary>
    /// Each read re-runs this iterator and yields fresh rows. Within a status the bands are
    /// contiguous, with each StartingAmount equal to the previous MaximumWage.
    /// </summary>
    protected override IEnumerable<TaxableWithholding> TaxableWithholdings {
        get {
            // The zero-rate first Married band ends at 10,200.
            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Married,
                TaxBase = 0.00m,
                StartingAmount = 0.00m,
                MaximumWage = 10200.00m,
                TaxRate = 0.00000m
            };

            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Married,
                TaxBase = 0.00m,
                StartingAmount = 10200.00m,
                MaximumWage = 73500.00m,
                TaxRate = 0.01100m
            };

            // 696.30 = 0.011 × (73,500 − 10,200); the next base is 696.30 + 0.0204 × 65,500 =
            // 2,032.50.
            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Married,
                TaxBase = 696.30m,
                StartingAmount = 73500.00m,
                MaximumWage = 139000.00m,
                TaxRate = 0.02040m
            };

            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Married,
                TaxBase = 2032.50m,
                StartingAmount = 139000.00m,
                MaximumWage = 247000.00m,
                TaxRate = 0.02270m
            };

            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Married,
                TaxBase = 4484.10m,
                StartingAmount = 247000.00m,
                MaximumWage = 431000.00m,
                TaxRate = 0.02640m
            };

            // decimal.MaxValue makes the top Married band open-ended; 9,341.70 = 4,484.10 + 0.0264
            // × 184,000.
            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Married,
                TaxBase = 9341.70m,
                StartingAmount = 431000.00m,
                MaximumWage = decimal.MaxValue,
                TaxRate = 0.02900m
            };

            // The zero-rate first Single band ends at 4,400.
            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Single,
                TaxBase = 0.00m,
                StartingAmount = 0.00m,
                MaximumWage = 4400.00m,
                TaxRate = 0.00000m
            };

            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Single,
                TaxBase = 0.00m,
                StartingAmount = 4400.00m,
                MaximumWage = 42000.00m,
                TaxRate = 0.01100m
            };

            // 413.60 = 0.011 × (42,000 − 4,400), the full tax of the band below.
            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Single,
                TaxBase = 413.60m,
                StartingAmount = 42000.00m,
                MaximumWage = 86000.00m,
                TaxRate = 0.02040m
            };

            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Single,
                TaxBase = 1311.20m,
                StartingAmount = 86000.00m,
                MaximumWage = 198000.00m,
                TaxRate = 0.02270m
            };

            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Single,
                TaxBase = 3853.60m,
                StartingAmount = 198000.00m,
                MaximumWage = 424000.00m,
                TaxRate = 0.02640m
            };

            // The open-ended top Single band; 9,820.00 = 3,853.60 + 0.0264 × 226,000.
            yield return new TaxableWithholding {
                FilingStatus = FilingStatus.Single,
                TaxBase = 9820.00m,
                StartingAmount = 424000.00m,
                MaximumWage = decimal.MaxValue,
                TaxRate = 0.02900m
            };
        }
    }
}
