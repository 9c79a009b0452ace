/*
 * Checks that setting or clearing a section's allow-all flag and then running its command sets
 * every report in the section to shown and permitted, or to hidden and denied, whatever each
 * report held before.
 */
using Galteza.Data.Tables;
using WahooORM;
using Xunit;

namespace Program.Tests.Data;

/// <summary>A report section's "allow all" pushed down to its reports (the report-rights tree's section check box).</summary>
public class ReportSectionsAllowAllTests
{
    [Fact]
    public async Task AllowAllShowsEveryReportAndClearingItHidesThem()
    {
        var section = new ReportSections { ReportDetails = [new ReportDetail(), new ReportDetail { Show = true, Hide = false }] };

        section.HasAllowAll = true;
        // The command reads HasAllowAll, so the flag is set before it runs.
        await section.ChangeAllowAllOnReportDetailsCommand.ExecuteAsync(section);
        Assert.All(section.ReportDetails, r => Assert.True(r.Show && !r.Hide && r.EffectivePermissionValue));

        section.HasAllowAll = false;
        await section.ChangeAllowAllOnReportDetailsCommand.ExecuteAsync(section);
        Assert.All(section.ReportDetails, r => Assert.True(!r.Show && r.Hide && !r.EffectivePermissionValue));
    }
}
