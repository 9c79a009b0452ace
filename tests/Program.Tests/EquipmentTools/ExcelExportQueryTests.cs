using System.Reflection;
using WelraBex.Modules.Tools;
using Xunit;

namespace Program.Tests.EquipmentTools;

/// <summary>
/// The Excel export runs saved queries only when they read: a query that would change the
/// database is refused before it reaches the server.
/// </summary>
public class ExcelExportQueryTests
{
    private static bool Refused(string sql) => (bool)typeof(ExportToExcelViewModel)
        .GetMethod("DetectModifyCommands", BindingFlags.NonPublic | BindingFlags.Static)!
        .Invoke(null, [sql])!;

    [Theory]
    [InlineData("SELECT Code, Name FROM Equipmen WHERE DisposalDate IS NULL", false)]
    [InlineData("select * from prfile; DELETE FROM PrFile", true)]
    [InlineData("UPDATE GLAccts SET Act51LineId = NULL", true)]
    [InlineData("SELECT name FROM sysobjects", true)]
    [InlineData("SELECT 1;\tDELETE\tFROM PrFile", true)]
    [InlineData("SELECT 1;\r\nUPDATE\r\nGLAccts SET Act51LineId = NULL", true)]
    [InlineData("SELECT * INTO PrFileCopy FROM PrFile", true)]
    [InlineData("MERGE PrFile AS t USING PrFile AS s ON 1 = 0 WHEN NOT MATCHED THEN DELETE;", true)]
    [InlineData("xp_cmdshell 'dir'", true)]
    public void ModifyingQueriesAreRefused(string sql, bool refused)
    {
        Assert.Equal(refused, Refused(sql));
    }
}
