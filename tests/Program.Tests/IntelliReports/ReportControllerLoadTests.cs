using Galteza.Data.Common;
using IntelliReports.Helpers;
using Stimulsoft.Report;
using Xunit;
using static IntelliReports.Model.ReportParameterDefinition;

namespace Program.Tests.IntelliReports;

/// <summary>
/// The viewer's load path: ParseReportTablesAndParameters reads the report's t_ and p_ variables into table and
/// parameter definitions, and LoadTablesData turns them, with the values the parameter controls wrote, into each
/// table's query (logged in the report's SQLScripts variable before it runs). The rows themselves come from SQL
/// Server (StaticData.CreateWahooConnection), which isn't here.
/// </summary>
[Collection("AppSettings")]
public class ReportControllerLoadTests
{
    [Fact]
    public async Task TableAndParameterVariablesBecomeTheReportQueries()
    {
        // Parse reads the report list file; a fresh machine has none. Folders and a file the test makes are removed afterwards.
        var madeFolders = new[] { GaltezaLocalFilePaths.ReportDataPath, GaltezaLocalFilePaths.CommonAppDataPath }.Where(folder => !Directory.Exists(folder)).ToList();
        var madeReportList = !File.Exists(GaltezaLocalFilePaths.GlobalSettingsReportDataFilePath);
        Directory.CreateDirectory(GaltezaLocalFilePaths.ReportDataPath);
        if (madeReportList)
            File.WriteAllText(GaltezaLocalFilePaths.GlobalSettingsReportDataFilePath, "<ReportData />");
        try
        {
            await ParseAndLoad();
        }
        finally
        {
            if (madeReportList)
                File.Delete(GaltezaLocalFilePaths.GlobalSettingsReportDataFilePath);
            foreach (var folder in madeFolders.Where(folder => !Directory.EnumerateFileSystemEntries(folder).Any()))
                Directory.Delete(folder);
        }
    }

    private static async Task ParseAndLoad()
    {
        var report = new StiReport();
        report.Dictionary.Variables.Add("t_ap", "sqltable=ApInvoice\nselect=VendorId,Amount\nwhere=Posted=1\norderby=VendorId");
        report.Dictionary.Variables.Add("t_Totals", "sqlstoredprocedure=spTotals\nspparameters=@Fund_02");
        report.Dictionary.Variables.Add("t_NoSource", "select=*");
        report.Dictionary.Variables.Add("p_Vendor", "table=AP\nfield=VendorId\nprompt=Vendor\nentrytype=ms\ndatatype=integer\ntaborder=2");
        report.Dictionary.Variables.Add("p_Name", "table=AP\nfield=Name\nprompt=Name\nentrytype=r\ndatatype=string\nexclude=e\naddtooperator=or");
        report.Dictionary.Variables.Add("p_From", "table=Totals\nspparameter=Totals_01\nprompt=From\nentrytype=s\ndatatype=date\nreq=y");
        report.Dictionary.Variables.Add("p_NoTable", "field=X\nprompt=X\nentrytype=s\ndatatype=string");

        var (tables, parameters) = await ReportController.ParseReportTablesAndParameters(report);

        Assert.Equal(["AP", "TOTALS"], tables.Select(t => t.TableName));
        Assert.Equal([("p_Vendor", EntryType.MultiSingle, DataTypeKind.IntegerParameter, 2, false),
                ("p_Name", EntryType.Range, DataTypeKind.StringParameter, 99, false),
                ("p_From", EntryType.Single, DataTypeKind.DateParameter, 99, true)],
            parameters.Select(p => (p.ParamName, p.ParamEntryType, p.DataType, p.DisplayOrder, p.Required)));
        Assert.Equal((IncludeOrExclude.Exclude, AddToOperator.OR), (parameters[1].ParamIncludeOrExclude, parameters[1].ParamAddToOperator));

        // What the integer multi, string range and date single controls write when the report runs.
        parameters[0].ParamWhereList["AP"] = "VendorId IN (1,2)";
        parameters[1].ParamWhereList["AP"] = "Name NOT BETWEEN 'A' AND 'M'";
        parameters[2].SpParamList["TOTALS"] = new() { [1] = "'2024-01-31'" };

        // The queries run through StaticData's SQL Server connection (DirectSqlCalls, not the portal), which this
        // machine lacks: each comes back as an error at once and its table is left out.
        var saved = StaticData.UserConnectionString;
        StaticData.UserConnectionString = "Data Source=127.0.0.1,1;Connect Timeout=1";
        try
        {
            await ReportController.LoadTablesData(tables, parameters, report);
        }
        finally
        {
            StaticData.UserConnectionString = saved;
        }

        // The logged copy has its quotes blanked.
        var sql = report.Dictionary.Variables["SQLScripts"]!.Value;
        Assert.Contains("select VendorId,Amount from ApInvoice where Posted=1 AND VendorId IN (1,2) OR Name NOT BETWEEN  A  AND  M  order by VendorId;", sql);
        Assert.Contains("EXEC spTotals  2024-01-31 , @FUND;", sql);
    }
}
