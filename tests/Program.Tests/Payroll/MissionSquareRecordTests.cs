/*
 * Checks the MERS 457 export in two ways. Mers457RecordNew.ToString must give a 37-field
 * comma-separated line, with dates as MM/dd/yyyy and amounts to two decimals.
 * MersExportViewModel's calculate command must report an error when the plan number can't be
 * saved. Each test changes process-wide state (the current culture or
 * StaticData.UserConnectionString) and restores it in finally, so later tests see the earlier
 * values.
 */
using System.Globalization;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.DocumentManager;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.Payroll;

public class MissionSquareRecordTests
{
    [Fact]
    public void ExportLineKeepsEveryColumnAndFormatsDatesAndAmounts()
    {
        var previous = CultureInfo.CurrentCulture;
        // With the invariant culture the expected strings use "." for decimals and "/" in dates on
        // any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            var record = new Mers457RecordNew
            {
                PlanNumber = "300123",
                EmployeeSSN = "123456789",
                LastName = "SMITH",
                FirstName = "ANN",
                DateOfBirth = new DateTime(1980, 3, 5),
                CheckDate = new DateTime(2025, 1, 10),
                YTDPlanCompensation = 1500.5m,
            };

            var fields = record.ToString().Split(',');

            // All 37 columns are written even though most properties are left unset.
            Assert.Equal(37, fields.Length);
            Assert.Equal("300123", fields[0]);
            Assert.Equal("03/05/1980", fields[7]);
            Assert.Equal("01/10/2025", fields[21]);
            Assert.Equal("1500.50", fields[28]);
            // An amount column that was never set still comes out as 0.00.
            Assert.Equal("0.00", fields[29]);
        }
        finally
        {
            CultureInfo.CurrentCulture = previous;
        }
    }

    [Fact]
    public async Task CalculatingWhenTheSettingsCannotBeSavedShowsTheError()
    {
        // One calculated payroll; the plan number is saved through StaticData's SQL Server connection, which this
        // machine lacks, so the save fails at once.
        var vm = new MersExportViewModel(NullLogger<MersExportViewModel>.Instance);
        vm.PayrollListTable.Rows.Add(new PayrollInfo { PayrollID = 7, CalculatedFlag = true, PayDate = new DateTime(2025, 1, 15) });
        ShownMessages.Capture = [];
        var saved = StaticData.UserConnectionString;
        // Port 1 with a one-second timeout makes the connection fail quickly.
        StaticData.UserConnectionString = "Data Source=127.0.0.1,1;Connect Timeout=1";
        try
        {
            await vm.CalculateMersDataCommand.ExecuteAsync(null);
        }
        finally
        {
            StaticData.UserConnectionString = saved;
        }

        Assert.StartsWith("There was an issue with calculating the MERS data.", Assert.Single(ShownMessages.Capture));
    }
}
