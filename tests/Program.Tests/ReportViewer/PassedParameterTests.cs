using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using DravelorReportViewer.ViewModel;
using Xunit;

namespace Program.Tests.ReportViewer;

/// <summary>
/// The report centre passes "Param=Name=value|Name=value"; the viewer splits the part after
/// "Param=" into one "Name=value" entry per parameter, which each parameter control then matches
/// by name (the controls themselves are WPF and don't run here).
/// </summary>
public class PassedParameterTests
{
    [Fact]
    public void Param_string_is_split_into_one_entry_per_parameter_keeping_empty_ones()
    {
        var vm = (ReportViewerViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ReportViewerViewModel));
        var parse = typeof(ReportViewerViewModel).GetMethod("ParseReportParameterString", BindingFlags.NonPublic | BindingFlags.Instance)!;

        var entries = (List<string>)parse.Invoke(vm, ["Vendor=A100|PayDate=01/15/2024||Status=Open=1"])!;

        Assert.Equal(new[] { "Vendor=A100", "PayDate=01/15/2024", "", "Status=Open=1" }, entries);
        Assert.Empty((List<string>)parse.Invoke(vm, [null])!);
    }
}
