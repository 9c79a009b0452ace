using System.Globalization;
using WelraBex.Modules.Equipment.Code;
using Xunit;

namespace Program.Tests.EquipmentTools;

/// <summary>
/// The time window the fleet loaders send: RFC 3339 text, a date of no stated kind read as UTC and
/// a local date sent with the machine's offset, both naming the same instant.
/// </summary>
public class FleetTimestampTests
{
    [Fact]
    public void UnspecifiedTimesAreSentAsUtcAndLocalTimesKeepTheirInstant()
    {
        var unspecified = new DateTime(2026, 3, 2, 14, 5, 9, 250, DateTimeKind.Unspecified);
        var sent = DateTimeOffset.Parse(SamsaraHelpers.ToRfc3339String(unspecified), CultureInfo.InvariantCulture);
        Assert.Equal(new DateTimeOffset(2026, 3, 2, 14, 5, 9, 250, TimeSpan.Zero), sent);

        var local = new DateTime(2026, 3, 2, 0, 0, 0, DateTimeKind.Local);
        var sentLocal = DateTimeOffset.Parse(SamsaraHelpers.ToRfc3339String(local, includeMilliseconds: false), CultureInfo.InvariantCulture);
        Assert.Equal(local.ToUniversalTime(), sentLocal.UtcDateTime);
    }
}
