/*
 * Checks that the viewer's private margin step turns inch margins held as text into twips on the
 * report's page margins, reaching its private field and method by reflection.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using CrystalDecisions.CrystalReports.Engine;
using DravelorReportViewer.ViewModel;
using Xunit;

namespace Program.Tests.ReportViewer;

public class ApplyMarginsTests
{
    [Fact]
    public void Custom_margins_in_inches_are_applied_to_the_report_in_twips()
    {
        // GetUninitializedObject skips the constructor, so only the field set below holds a value.
        var vm = (ReportViewerViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ReportViewerViewModel));
        var report = new ReportDocument();
        typeof(ReportViewerViewModel).GetField("_tmpCrystalReport", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(vm, report);
        vm.CustomMargins = new ReportSavedMargins("0.5", "0.25", "1", "0.75");

        typeof(ReportViewerViewModel).GetMethod("ApplyMargins", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(vm, null);

        var pg = report.PrintOptions.PageMargins;
        // At 1440 twips per inch: left 0.5 gives 720, right 0.25 gives 360, bottom 1 gives 1440,
        // top 0.75 gives 1080.
        Assert.Equal((720, 360, 1440, 1080), (pg.leftMargin, pg.rightMargin, pg.bottomMargin, pg.topMargin));
    }
}
