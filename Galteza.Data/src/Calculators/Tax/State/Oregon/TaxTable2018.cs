/*
 * Four Oregon 2018 tables, all read-only row sequences. FederalLimits steps an amount down by
 * wage. StandardDeductions picks an amount by allowance count. PersonalAllowances gives 201 or 0
 * by wage. TaxableWithholdings holds banded tax rows keyed by filing status, allowance range and
 * an UpperBracket flag. Every getter builds fresh rows lazily on each enumeration, so nothing read
 * from one pass carries into the next.
 */
namespace Galteza.Data.Calculators.Tax.State.Oregon;
/// <summary>
/// Only data rows for Oregon 2018; nothing here computes. Rows are matched by FilingStatus plus
/// wage and/or allowance ranges, and neighbouring rows share their boundary value.
/// </summary>
public class TaxTable2018 : TaxTable
{
    /// <summary>
    /// Year and SuiWageBase have internal setters, unlike the getter-only UpperBracket, so code in
    /// the same assembly can change them after construction. The initializers only supply the
    /// starting values.
    /// </summary>
    public override int Year { get; internal set; } = 2018;
    public override decimal SuiWageBase { get; internal set; } = 39300.00M;
    /// <summary>
    /// Ordinary TaxableWithholdings rows end at this same 50000. The UpperBracket rows start below
    /// it, at 41135 and 38915, so wage alone does not pick a single row.
    /// </summary>
    protected override decimal UpperBracket { get; } = 50000.00M;
    /// <summary>
    /// Single StartingAmount steps down to 0 across 125000–145000 in 5000 bands. Married uses the
    /// same amounts over bands twice as wide, 250000–290000. Each MaxWage equals the next MinWage,
    /// so the bands leave no gap.
    /// </summary>
    protected override IEnumerable<TaxableWithholding> FederalLimits
    {
        // Twelve rows: six single, then six married. Each run ascends by MinWage and ends in an
        // open band.
        get
        {
            // The full 6650 applies to any single wage below the first cutoff of 125000.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinWage = 0.00M,
                MaxWage = 125000.00M,
                StartingAmount = 6650.00M
            };
            // Each 5000 step lowers the amount by 1350 or 1300: 6650, 5300, 4000, 2650, 1300, 0.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinWage = 125000.00M,
                MaxWage = 130000.00M,
                StartingAmount = 5300.00M
            };
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinWage = 130000.00M,
                MaxWage = 135000.00M,
                StartingAmount = 4000.00M
            };
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinWage = 135000.00M,
                MaxWage = 140000.00M,
                StartingAmount = 2650.00M
            };
            // The last step before the amount reaches zero.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinWage = 140000.00M,
                MaxWage = 145000.00M,
                StartingAmount = 1300.00M
            };
            // decimal.MaxValue keeps the top band open-ended, so no wage lies above the last row.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinWage = 145000.00M,
                MaxWage = decimal.MaxValue,
                StartingAmount = 0.00M
            };

            // Married keeps the full 6650 up to 250000, double the single threshold. Every later
            // cutoff is doubled the same way.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Married,
                MinWage = 0.00M,
                MaxWage = 250000.00M,
                StartingAmount = 6650.00M
            };
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Married,
                MinWage = 250000.00M,
                MaxWage = 260000.00M,
                StartingAmount = 5300.00M
            };
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Married,
                MinWage = 260000.00M,
                MaxWage = 270000.00M,
                StartingAmount = 4000.00M
            };
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Married,
                MinWage = 270000.00M,
                MaxWage = 280000.00M,
                StartingAmount = 2650.00M
            };
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Married,
                MinWage = 280000.00M,
                MaxWage = 290000.00M,
                StartingAmount = 1300.00M
            };
            // The married amount reaches 0 here, open-ended like the single top row.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Married,
                MinWage = 290000.00M,
                MaxWage = decimal.MaxValue,
                StartingAmount = 0.00M
            };
        }
    }
    /// <summary>
    /// Single splits at 3 allowances: 2215 below and 4435 from there on, with 3 appearing as a
    /// bound in both rows. Married sets no allowance bounds, so those fields keep
    /// TaxableWithholding's defaults.
    /// </summary>
    protected override IEnumerable<TaxableWithholding> StandardDeductions
    {
        // Three rows. The two single rows split on allowance count; the married row carries no
        // count at all.
        get
        {
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                StartingAmount = 2215.00M,
                MinAllowance = 0,
                MaxAllowance = 3
            };
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                StartingAmount = 4435.00M,
                MinAllowance = 3,
                MaxAllowance = int.MaxValue
            };
            // The married amount, 4435, equals the single figure for 3 or more allowances.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Married,
                StartingAmount = 4435.00M
            };
        }
    }
    /// <summary>
    /// The 201 here is the same figure that opens the lowest TaxBase rows. It drops to 0 above
    /// 100000 single and 200000 married.
    /// </summary>
    protected override IEnumerable<TaxableWithholding> PersonalAllowances
    {
        // Four rows, two per filing status, each pair meeting at its wage cutoff.
        get
        {
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinWage = 0.00M,
                MaxWage = 100000.00M,
                StartingAmount = 201.00M
            };
            // Above 100000 the single amount drops to 0. This row and the one above both name
            // 100000 as a bound.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinWage = 100000.00M,
                MaxWage = decimal.MaxValue,
                StartingAmount = 0.00M
            };
            // The married cutoff is 200000, double the single 100000.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Married,
                MinWage = 0.00M,
                MaxWage = 200000.00M,
                StartingAmount = 201.00M
            };
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Married,
                MinWage = 200000.00M,
                MaxWage = decimal.MaxValue,
                StartingAmount = 0.00M
            };
        }
    }
    /// <summary>
    /// Each ordinary TaxBase is the previous TaxBase plus the previous rate times the previous band
    /// width: 201 + 0.05 × 3450 = 373.50, then 373.50 + 0.07 × 5250 = 741. In these rows
    /// ExcessLimit equals the row's MinWage.
    /// </summary>
    protected override IEnumerable<TaxableWithholding> TaxableWithholdings
    {
        // Fifteen rows. Single has six ordinary and four UpperBracket rows; married has three
        // ordinary and two UpperBracket rows.
        get
        {
            // Single with the lower allowance range. The first band's TaxBase starts at 201 rather
            // than 0.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinAllowance = 0,
                MaxAllowance = 3,
                MinWage = 0.00M,
                MaxWage = 3450.00M,
                TaxBase = 201.00M,
                TaxRate = 0.05M,
                ExcessLimit = 0.00M
            };
            // The running tax at 5000 is 373.50 + 0.07 × 1550 = 482.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinAllowance = 0,
                MaxAllowance = 3,
                MinWage = 3450.00M,
                MaxWage = 8700.00M,
                TaxBase = 373.50M,
                TaxRate = 0.07M,
                ExcessLimit = 3450.00M
            };
            // This row ends at UpperBracket's 50000. At 20000 the running tax is 741 + 0.09 ×
            // 11300 = 1758.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinAllowance = 0,
                MaxAllowance = 3,
                MinWage = 8700.00M,
                MaxWage = 50000.00M,
                TaxBase = 741.00M,
                TaxRate = 0.09M,
                ExcessLimit = 8700.00M
            };
            // Single with 3 or more allowances uses bands twice as wide: 201 + 0.05 × 6900 = 546,
            // then 546 + 0.07 × 10500 = 1281.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinAllowance = 3,
                MaxAllowance = int.MaxValue,
                MinWage = 0.00M,
                MaxWage = 6900.00M,
                TaxBase = 201.00M,
                TaxRate = 0.05M,
                ExcessLimit = 0.00M
            };
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinAllowance = 3,
                MaxAllowance = int.MaxValue,
                MinWage = 6900.00M,
                MaxWage = 17400.00M,
                TaxBase = 546.00M,
                TaxRate = 0.07M,
                ExcessLimit = 6900.00M
            };
            // At 30000 the running tax is 1281 + 0.09 × 12600 = 2415.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinAllowance = 3,
                MaxAllowance = int.MaxValue,
                MinWage = 17400.00M,
                MaxWage = 50000.00M,
                TaxBase = 1281.00M,
                TaxRate = 0.09M,
                ExcessLimit = 17400.00M
            };
            // UpperBracket rows hold TaxBase with 201 removed: 540 is 741 − 201, and 1080 further
            // down is 1281 − 201. ExcessLimit stays at the ordinary band start 8700 rather than
            // this row's MinWage 41135.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinAllowance = 0,
                MaxAllowance = 3,
                MinWage = 41135.00M,
                MaxWage = 125000.00M,
                TaxBase = 540.00M,
                TaxRate = 0.09M,
                UpperBracket = true,
                ExcessLimit = 8700.00M
            };
            // Here ExcessLimit moves up to 125000, the row's own MinWage, and the rate rises to
            // 0.099. The band is open-ended.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinAllowance = 0,
                MaxAllowance = 3,
                MinWage = 125000.00M,
                MaxWage = decimal.MaxValue,
                TaxBase = 11012.00M,
                TaxRate = 0.099M,
                UpperBracket = true,
                ExcessLimit = 125000.00M
            };
            // Starts at 38915, below the 50000 where the matching ordinary row ends. It keeps that
            // ordinary row's ExcessLimit of 17400.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinAllowance = 3,
                MaxAllowance = int.MaxValue,
                MinWage = 38915.00M,
                MaxWage = 250000.00M,
                TaxBase = 1080.00M,
                TaxRate = 0.09M,
                UpperBracket = true,
                ExcessLimit = 17400.00M
            };
            // Same shape as the open-ended single top row for the lower allowance range, but
            // starting at 250000 instead of 125000. ExcessLimit again equals MinWage.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Single,
                MinAllowance = 3,
                MaxAllowance = int.MaxValue,
                MinWage = 250000.00M,
                MaxWage = decimal.MaxValue,
                TaxBase = 22024.00M,
                TaxRate = 0.099M,
                UpperBracket = true,
                ExcessLimit = 250000.00M
            };

            // Married rows set no allowance bounds and repeat the single 3-or-more-allowance
            // figures exactly.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Married,
                MinWage = 0.00M,
                MaxWage = 6900.00M,
                TaxBase = 201.00M,
                TaxRate = 0.05M,
                ExcessLimit = 0.00M
            };
            // At 10000 the running tax is 546 + 0.07 × 3100 = 763.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Married,
                MinWage = 6900.00M,
                MaxWage = 17400.00M,
                TaxBase = 546.00M,
                TaxRate = 0.07M,
                ExcessLimit = 6900.00M
            };
            // A wage of 40000 falls inside both this row and the next. Only the UpperBracket flag
            // tells them apart.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Married,
                MinWage = 17400.00M,
                MaxWage = 50000.00M,
                TaxBase = 1281.00M,
                TaxRate = 0.09M,
                ExcessLimit = 17400.00M
            };
            // 1080 = 1281 − 201. This is the married copy of the single UpperBracket row that
            // starts at 38915.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Married,
                MinWage = 38915.00M,
                MaxWage = 250000.00M,
                TaxBase = 1080.00M,
                TaxRate = 0.09M,
                UpperBracket = true,
                ExcessLimit = 17400.00M
            };
            // The open-ended married top row, with ExcessLimit at its own MinWage of 250000.
            yield return new TaxableWithholding()
            {
                FilingStatus = FilingStatus.Married,
                MinWage = 250000.00M,
                MaxWage = decimal.MaxValue,
                TaxBase = 22024.00M,
                TaxRate = 0.099M,
                UpperBracket = true,
                ExcessLimit = 250000.00M
            };
        }
    }
}
