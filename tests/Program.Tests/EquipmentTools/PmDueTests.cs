using System.Reflection;
using WelraBex.Modules.Equipment;
using Xunit;

namespace Program.Tests.EquipmentTools;

/// <summary>
/// The PM scheduler's due rules: a task is due (4) once the meter passes the last service reading
/// plus the interval, warned (1) once it passes the warning share of the interval, and its reason
/// tells how far past or short of due it is.
/// </summary>
public class PmDueTests
{
    private static readonly DateTime Today = new(2026, 6, 1);

    private static (int Status, string Reason) Schedule(EquTask task)
    {
        var vm = new PmSchedulerViewModel { PmLoadDate = Today, PmWarningThreshold = 90m };
        var flags = BindingFlags.NonPublic | BindingFlags.Instance;
        var status = (int)typeof(PmSchedulerViewModel).GetMethod("SetTaskStatus", flags)!.Invoke(vm, [task])!;
        var reason = (string)typeof(PmSchedulerViewModel).GetMethod("SetPmReason", flags)!.Invoke(vm, [task])!;
        return (status, reason);
    }

    private static EquTask MilesTask(decimal odometer) => new()
    {
        EquCode = "T12", EquId = 12, HasMilesMeter = true, MilesInterval = 5000m,
        DoneAtMileage = 10000m, DoneAtDate = Today.AddDays(-60), MilesValue = odometer,
    };

    [Theory]
    [InlineData(15200, 4, "M: +200")]
    [InlineData(14600, 1, "M: 400")]
    [InlineData(12000, 0, "M: 3000")]
    public void MilesReadingAgainstTheLastServiceGivesStatusAndReason(int odometer, int status, string reason)
    {
        Assert.Equal((status, reason), Schedule(MilesTask(odometer)));
    }

    [Fact]
    public void DayIntervalIsDueOnItsDayAndATaskNeverDoneIsDue()
    {
        var byDays = new EquTask { EquCode = "T12", EquId = 12, DaysInterval = 30, DoneAtDate = Today.AddDays(-30) };
        Assert.Equal((4, "D: +0"), Schedule(byDays));

        var neverDone = new EquTask { EquCode = "T12", EquId = 12, HasHoursMeter = true, HoursInterval = 250m };
        Assert.Equal((4, "Never done before"), Schedule(neverDone));
    }
}
