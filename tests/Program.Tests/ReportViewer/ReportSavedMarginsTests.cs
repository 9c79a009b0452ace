/*
 * Saves margins and print flags for one report to a file, then reads the file into a second
 * instance seeded with other values; every field must come back as saved.
 */
using System.IO;
using DravelorReportViewer.ViewModel;
using Xunit;

namespace Program.Tests.ReportViewer;

public class ReportSavedMarginsTests
{
    [Fact]
    public void Margins_saved_for_a_report_are_read_back_on_the_next_load()
    {
        // The random folder doesn't exist yet; the Directory.Delete at the end succeeds only
        // because saving created it.
        var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Payroll.margin");
        var saved = new ReportSavedMargins("0.5", "0.25", "1", "0.75") { IsLandscape = true, UseSpecialPrint = true };
        saved.SaveMargins(file);

        // The viewer starts from the report's own margins, then reads the saved file over them.
        var loaded = new ReportSavedMargins("0.1", "0.1", "0.1", "0.1");
        loaded.ReadSavedMargins(file);

        Assert.Equal(("0.5", "0.25", "1", "0.75"), (loaded.LeftMargin, loaded.RightMargin, loaded.BottomMargin, loaded.TopMargin));
        Assert.True(loaded.IsLandscape);
        Assert.True(loaded.UseSpecialPrint);
        Directory.Delete(Path.GetDirectoryName(file)!, true);
    }
}
