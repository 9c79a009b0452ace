using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using WelraBex.Modules.FixedAssets;
using Xunit;

namespace Program.Tests.GeneralLedger;

/// <summary>
/// Straight-line depreciation as the fixed asset calculation writes it: one month-end entry per
/// month of (capital - salvage) / life, and on disposal the rest of the value down to the floor.
/// </summary>
public class FixedAssetDepreciationTests
{
    private static decimal StraightLine(FixedAssWDeprSum asset, decimal alreadyDepreciated, DateTime start, DateTime end)
    {
        var vm = (FixedAssetsCalculationViewModel)RuntimeHelpers.GetUninitializedObject(typeof(FixedAssetsCalculationViewModel));
        var calc = typeof(FixedAssetsCalculationViewModel).GetMethod("StraightLineCalc", BindingFlags.NonPublic | BindingFlags.Instance)!;
        return (decimal)calc.Invoke(vm, [asset, alreadyDepreciated, start, end, false])!;
    }

    [Fact]
    public void A_year_of_straight_line_depreciation_is_twelve_equal_month_end_entries()
    {
        var asset = new FixedAssWDeprSum { CapitalAmount = 12_000m, SalvValue = 0m, LifeYears = 5, MonthsAlreadyDepr = 0 };

        var total = StraightLine(asset, 0m, new DateTime(2024, 1, 31), new DateTime(2024, 12, 31));

        Assert.Equal(2_400m, total);
        Assert.Equal(12, asset.Transactions.Count);
        Assert.All(asset.Transactions, t => Assert.Equal(200m, t.Amount));
        Assert.Equal(new DateTime(2024, 2, 29), asset.Transactions[1].Effdate);
    }

    [Fact]
    public void Disposal_takes_the_remaining_value_down_to_salvage_on_the_disposal_date()
    {
        var asset = new FixedAssWDeprSum
        {
            CapitalAmount = 12_000m, SalvValue = 600m, LifeYears = 5, MonthsAlreadyDepr = 12,
            DispDate = new DateTime(2025, 3, 15)
        };

        var total = StraightLine(asset, 2_280m, new DateTime(2025, 1, 31), new DateTime(2025, 12, 31));

        // Jan and Feb at 190 each, then everything left above the 600 salvage on 15 March.
        Assert.Equal(new[] { 190m, 190m, 8_740m }, asset.Transactions.Select(t => t.Amount));
        Assert.Equal(new DateTime(2025, 3, 15), asset.Transactions.Last().Effdate);
        Assert.Equal(12_000m - 2_280m - 600m, total);
    }
}
