using Galteza.Data.Tables;
using WahooORM;
using WelraBex.Modules.Equipment;
using Xunit;

namespace Program.Tests.EquipmentTools;

/// <summary>
/// The meter reading rule every meter source goes through (manual entry, meter and fuel imports,
/// work orders, the fleet service): one latest reading per equipment and meter type.
/// </summary>
public class MeterReadingTests
{
    private static readonly DateTime Day = new(2026, 3, 10);

    [Fact]
    public void NewerReadingOverwritesTheStoredOneAndOtherMetersGetTheirOwnRow()
    {
        using var table = new WahooTable<EquMeter>();
        MetersViewModel.CreateOrUpdateMeter(table, 7, MeterTypes.Miles, Day, 1000m, MeterSources.Manual);
        MetersViewModel.CreateOrUpdateMeter(table, 7, MeterTypes.Hours, Day, 50m, MeterSources.Manual);

        var updated = MetersViewModel.CreateOrUpdateMeter(table, 7, MeterTypes.Miles, Day.AddDays(5), 1250m,
            MeterSources.FuelImport, allowOldReads: false);

        Assert.Equal(2, table.Rows.Count);
        Assert.Same(updated, table.Rows.Single(r => r.MeterType == (byte)MeterTypes.Miles));
        Assert.Equal(1250m, updated!.Value);
        Assert.Equal((byte)MeterSources.FuelImport, updated.SourceType);
    }

    [Fact]
    public void OlderOrLowerSameDayReadingIsRejectedUnlessTheMeterWasChanged()
    {
        using var table = new WahooTable<EquMeter>();
        MetersViewModel.CreateOrUpdateMeter(table, 7, MeterTypes.Miles, Day, 1000m, MeterSources.Manual);

        Assert.Null(MetersViewModel.CreateOrUpdateMeter(table, 7, MeterTypes.Miles, Day.AddDays(-1), 1200m,
            MeterSources.MeterImport, allowOldReads: false));
        Assert.Null(MetersViewModel.CreateOrUpdateMeter(table, 7, MeterTypes.Miles, Day, 900m,
            MeterSources.MeterImport, allowOldReads: false));
        Assert.Equal(1000m, table.Rows.Single().Value);

        // A new meter reads lower on the day it is put in.
        var changed = MetersViewModel.CreateOrUpdateMeter(table, 7, MeterTypes.Miles, Day, 3m,
            MeterSources.Manual, allowOldReads: false, meterChange: true);
        Assert.Equal(3m, changed!.Value);
    }
}
