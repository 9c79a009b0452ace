/*
 * Saves margins and print options to a file, reads that file into a report object that starts with
 * other defaults, and checks that the saved values replace the defaults.
 */
using IntelliReports.Model;
using Xunit;

namespace Program.Tests.IntelliReports;

public class ReportSavedMarginsTests
{
    [Fact]
    public void SavedMarginsFileOverridesTheReportDefaults()
    {
        // The folder is new, so the save has to create it; otherwise the delete below would throw
        // because the folder would not exist.
        var file = Path.Combine(Path.GetTempPath(), "rep009-" + Guid.NewGuid().ToString("N"), "42.margin");
        var custom = new ReportSavedMargins("0.5", "0.75", "1", "0.25") { IsLandscape = true, PrintInColor = true };
        custom.SaveMargins(file);

        var fromReport = new ReportSavedMargins("1", "1", "1", "1");
        fromReport.ReadSavedMargins(file);
        Directory.Delete(Path.GetDirectoryName(file)!, true);

        Assert.Equal(("0.25", "0.5", "0.75", "1"), (fromReport.TopMargin, fromReport.LeftMargin, fromReport.RightMargin, fromReport.BottomMargin));
        Assert.True(fromReport.IsLandscape);
        // UseSpecialPrint was never set on the saved object, so it reads back as false.
        Assert.False(fromReport.UseSpecialPrint);
        Assert.True(fromReport.PrintInColor);
    }
}
