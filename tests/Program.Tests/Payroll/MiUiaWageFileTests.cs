/*
 * Checks the comma-separated RW wage line that MIUIRwRecord.ToString writes for one employee.
 */
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.Payroll;

public class MiUiaWageFileTests
{
    [Fact]
    public void WageLineCleansNamesAndWritesWholeCents()
    {
        var record = new MIUIRwRecord
        {
            EmployerAccountNumber = "1234567",
            TaxYearQuarter = "20251",
            EmploymentMonth1 = 1,
            EmploymentMonth2 = 1,
            SocialSecurityNumber = "123-45-6789",
            EmployeeLastName = "  O'Neil--  Jr. ",
            EmployeeFirstName = "Ann",
            EmployeeMiddleNameOrInitial = "B",
            WagesTipsAndOtherCompensation = 1234.567m,
            ObligationGrossWages = 1000m,
        };

        // Name trimmed, spaces collapsed and the period dropped, while the apostrophe and hyphens
        // stay; the SSN loses its dashes; 1234.567 is cut to 123456 cents; the unset third month
        // is 0.
        Assert.Equal("RW,1234567,000,20251,1,1,0,123456789,O'Neil-- Jr,Ann,B,123456,N,N,0,100000,N", record.ToString());
    }
}
