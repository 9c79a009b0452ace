/*
 * Supplies Ohio's 2018 constants: the year, reciprocal states, a wage base, an exemption, a
 * separate rate value and one banded table. None of the table's rows sets a FilingStatus, so the
 * table is shared by every filer. Nothing here computes; every getter returns literals, building
 * new objects on each read.
 */
namespace Galteza.Data.Calculators.Tax.State.Ohio; 

public class TaxTable2018 : TaxTable {
    public override int Year {
        get { return 2018; }
    }

    public override IEnumerable<StateOrProvince> ReciprocalStates {
        get {
            // A new list is built on every read, so a caller that changes the returned list does
            // not affect later reads.
            return new List<StateOrProvince> {
                StateOrProvince.IN,
                StateOrProvince.KY,
                StateOrProvince.MI,
                StateOrProvince.PA,
                StateOrProvince.WV
            };
        }
    }

    public override decimal SuiWageBase {
        get { return 9500; }
    }

    /// <summary>
    /// Returns 650 on every read. No row in the table below refers to it.
    /// </summary>
    protected override decimal Exemption {
        get { return 650; }
    }

    /// <summary>
    /// A single value kept apart from the rows. The per-row TaxRate fields below do not use it.
    /// </summary>
    protected override decimal TaxRate {
        get { return 1.112m; }
    }

    /// <summary>
    /// Rows must stay in ascending order and abut. Each TaxBase is the running tax at its
    /// StartingAmount: 300 + 20000 × 0.030 = 900, and 900 + 40000 × 0.035 = 2300.
    /// </summary>
    protected override IEnumerable<TaxableWithholding> TaxableWithholdings {
        get {
            // Example: 45000 annual gives 900 + 0.035 × (45000 − 40000) = 1075.
            yield return new TaxableWithholding {
                TaxBase = 0.00m,
                StartingAmount = 0.00m,
                MaximumWage = 5000.00m,
                TaxRate = 0.005m
            };

            // 25 = 5000 × 0.005, the whole of the first band.
            yield return new TaxableWithholding {
                TaxBase = 25.00m,
                StartingAmount = 5000.00m,
                MaximumWage = 10000.00m,
                TaxRate = 0.010m
            };

            // 75 = 25 + 5000 × 0.010.
            yield return new TaxableWithholding {
                TaxBase = 75.00m,
                StartingAmount = 10000.00m,
                MaximumWage = 15000.00m,
                TaxRate = 0.020m
            };

            // 175 = 75 + 5000 × 0.020.
            yield return new TaxableWithholding {
                TaxBase = 175.00m,
                StartingAmount = 15000.00m,
                MaximumWage = 20000.00m,
                TaxRate = 0.025m
            };

            // 300 = 175 + 5000 × 0.025. From here the bands widen from 5000 to 20000, and then
            // 40000.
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

            // At 90000 the running tax is 2300 + 0.040 × 10000 = 2700.
            yield return new TaxableWithholding {
                TaxBase = 2300.00m,
                StartingAmount = 80000.00m,
                MaximumWage = 100000.00m,
                TaxRate = 0.040m
            };

            // decimal.MaxValue makes this last row open-ended. Its TaxBase is 2300 + 20000 × 0.040
            // = 3100.
            yield return new TaxableWithholding {
                TaxBase = 3100.00m,
                StartingAmount = 100000.00m,
                MaximumWage = decimal.MaxValue,
                TaxRate = 0.050m
            };
        }
    }
}
