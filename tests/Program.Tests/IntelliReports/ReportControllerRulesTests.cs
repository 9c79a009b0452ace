using IntelliReports.Helpers;
using IntelliReports.Model;
using Xunit;
using static IntelliReports.Model.ReportParameterDefinition;

namespace Program.Tests.IntelliReports;

/// <summary>The rules that turn an entered parameter value into the report's SQL.</summary>
public class ReportControllerRulesTests
{
    [Fact]
    public void ValuesBecomeSqlLiteralsByDataType()
    {
        Assert.Equal("'O''Brien'", ReportController.ResolveDataType(DataTypeKind.StringParameter, "O'Brien"));
        Assert.Equal("42", ReportController.ResolveDataType(DataTypeKind.IntegerParameter, "42"));
        // a non-number in a numeric parameter is quoted, never written into the SQL as is
        Assert.Equal("'1; drop table x'", ReportController.ResolveDataType(DataTypeKind.IntegerParameter, "1; drop table x"));
        Assert.Equal("1", ReportController.ResolveDataType(DataTypeKind.BooleanParameter, "True"));
        // a blank optional yes/no value (a stored procedure argument left empty) must not throw
        Assert.Equal("", ReportController.ResolveDataType(DataTypeKind.BooleanParameter, ""));
        Assert.Equal("'2024-01-31'", ReportController.ResolveDataType(DataTypeKind.DateParameter, "2024-01-31"));
    }

    [Fact]
    public void ExcludeTurnsEachCompareOperatorIntoItsOpposite()
    {
        Assert.Equal("<", ReportController.ResolveParamIncludeOrExcludeWithCompareOperators(IncludeOrExclude.Include, CompareOperator.LessThan));
        Assert.Equal(">=", ReportController.ResolveParamIncludeOrExcludeWithCompareOperators(IncludeOrExclude.Exclude, CompareOperator.LessThan));
        Assert.Equal("NOT BETWEEN", ReportController.ResolveParamIncludeOrExcludeForRange(IncludeOrExclude.Exclude));
        Assert.Equal("<", ReportController.ResolveParamIncludeOrExcludeForRangeOneSide(IncludeOrExclude.Exclude, "lower"));
    }

    [Fact]
    public void ParameterTargetsSplitIntoTableAndFieldOrProcedureAndPosition()
    {
        Assert.Equal(("SUMMARY", "BookingDate"), ReportController.GetTableAndFieldValues(" Summary _ BookingDate"));
        Assert.Equal((string.Empty, "OfficeName"), ReportController.GetTableAndFieldValues("OfficeName"));
        Assert.Equal(("SPVOUCHER", 2), ReportController.GetSpAndParamOrderValues("SpVoucher_02"));
    }
}
