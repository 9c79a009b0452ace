/*
 * Tests that the tables-and-parameters editor's view model writes edited definitions back into a
 * saved report, builds a table's select list from checked columns and shows a message when columns
 * can't load. Each test opens a report that holds one old t_ variable, one old p_ variable and one
 * unprefixed variable, saved to its own temp .mrt file. It then runs a view model command and, for
 * the apply commands, reloads the file to check what was written. The file is deleted on dispose.
 */
using Galteza.Data.Common;
using IntelliReports.Model;
using IntelliReports.Modules;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.DocumentManager;
using Stimulsoft.Report;
using Xunit;
using static IntelliReports.Model.ReportParameterDefinition;

namespace Program.Tests.IntelliReports;

/// <summary>The designer's table and parameter editor writes its definitions back into the report's t_/p_ variables.</summary>
public class ModifyReportVariablesTests : IDisposable
{
    /// <summary>
    /// The GUID keeps test instances apart, since xUnit makes one class instance per test.
    /// </summary>
    private readonly string _file = Path.Combine(Path.GetTempPath(), $"rep009-{Guid.NewGuid():N}.mrt");

    public void Dispose() => File.Delete(_file);

    private (ModifyReportTablesAndParametersViewModel vm, StiReport report, string file) Open()
    {
        var file = _file;
        var report = new StiReport();
        report.Dictionary.Variables.Add("t_Old", "sqltable=Old\nselect=*");
        report.Dictionary.Variables.Add("p_Old", "table=OLD\nfield=Id\nprompt=Old\nentrytype=s\ndatatype=integer");
        // Having neither prefix, ReportTitle shows that applying one kind keeps unrelated
        // variables.
        report.Dictionary.Variables.Add("ReportTitle", "kept");
        // Saved first so the file exists; the apply tests reload this path to see what the
        // commands wrote.
        report.Save(file);
        var vm = new ModifyReportTablesAndParametersViewModel(NullLogger<ModifyReportTablesAndParametersViewModel>.Instance) { ReportObject = report };
        return (vm, report, file);
    }

    [Fact]
    public void ApplyingParametersReplacesThePVariablesWithKeysTheParserReads()
    {
        var (vm, _, file) = Open();
        vm.ParameterVariableList =
        [
            new ReportParameterDefinition
            {
                ParamName = "p_Vendor", TableName = "AP", FieldName = "AP_VendorId", PromptText = "Vendor", Required = true, DisplayOrder = 2,
                ParamEntryType = EntryType.MultiRange, DataType = DataTypeKind.IntegerParameter,
                ParamIncludeOrExclude = IncludeOrExclude.Exclude, ParamAddToOperator = AddToOperator.OR, ParamCompareOperator = CompareOperator.GreaterThan
            }
        ];

        vm.ApplyChangesToParamVariablesCommand.Execute(null);

        var saved = new StiReport();
        saved.Load(file);
        // p_Old is removed, the survivors keep their order and the new p_Vendor is appended last.
        Assert.Equal(["t_Old", "ReportTitle", "p_Vendor"], saved.Dictionary.Variables.Select(v => v.Name));
        // RemoveEmptyEntries drops the empty piece after a trailing newline.
        var lines = saved.Dictionary.Variables["p_Vendor"]!.Value.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        // Each setting becomes a short key: Required true gives req=y, DisplayOrder 2 gives
        // taborder=2, MultiRange gives mr, Exclude gives e and GreaterThan gives >.
        Assert.Equal(["table=AP", "field=AP_VendorId", "prompt=Vendor", "req=y", "taborder=2", "entrytype=mr", "datatype=integer", "exclude=e",
            "addtooperator=or", "compareoperator=>"], lines);
    }

    [Fact]
    public void ApplyingTablesReplacesTheTVariables()
    {
        var (vm, _, file) = Open();
        vm.TableVariableList = [new ReportTableDefinition { TableName = "AP", SqlTableName = "ApInvoice", SqlSelectStatement = "VendorId,Amount", SqlWhereStatement = "Posted=1" }];

        vm.ApplyChangesToTableVariablesCommand.Execute(null);

        var saved = new StiReport();
        saved.Load(file);
        Assert.Equal(["p_Old", "ReportTitle", "t_AP"], saved.Dictionary.Variables.Select(v => v.Name));
        // The saved value uses Environment.NewLine and ends with one after the where line.
        Assert.Equal("table=AP\nsqltable=ApInvoice\nselect=VendorId,Amount\nwhere=Posted=1\n".Replace("\n", Environment.NewLine), saved.Dictionary.Variables["t_AP"]!.Value);
    }

    [Fact]
    public void CheckedColumnsBecomeTheTableSelect()
    {
        var (vm, _, _) = Open();
        vm.SelectedReportTableVar = new ReportTableDefinition { TableName = "AP", SqlSelectStatement = "*" };
        // Memo is unchecked, so only VendorId and Amount are kept, in list order and joined by
        // commas, replacing the "*".
        vm.SqlColumnNameList = [new SqlTableInfo { name = "VendorId", IsChecked = true }, new SqlTableInfo { name = "Memo" }, new SqlTableInfo { name = "Amount", IsChecked = true }];

        vm.AddColumnsToTableCommand.Execute(null);

        Assert.Equal("VendorId,Amount", vm.SelectedReportTableVar.SqlSelectStatement);
    }

    [Fact]
    public async Task PickingATableWhoseColumnsCannotBeReadShowsTheLoadError()
    {
        var (vm, _, _) = Open();
        vm.SelectedReportTableVar = new ReportTableDefinition { TableName = "AP", SqlSelectStatement = "*" };
        ShownMessages.Capture = [];
        // There is no SQL Server here, so each of the two column loads fails at once.
        var savedConnection = StaticData.UserConnectionString;
        // Port 1 on loopback with a one-second timeout makes each connection fail quickly.
        StaticData.UserConnectionString = "Data Source=127.0.0.1,1;Connect Timeout=1";
        // Setting SelectedSqlTable starts the column load; Run returns the exceptions that escaped
        // its async void handlers, so an empty result means the failure was handled.
        var escaped = await AsyncVoidHandlers.Run(() => vm.SelectedSqlTable = new SqlTableInfo { TableName = "ApInvoice" });
        StaticData.UserConnectionString = savedConnection;

        Assert.Empty(escaped);
        Assert.Contains("Unable to load the columns of the selected table.", ShownMessages.Capture);
    }
}
