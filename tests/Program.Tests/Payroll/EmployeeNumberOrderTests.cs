/*
 * Checks that EmployeeNumberCompare sorts a mixed list of employee records, strings and null by
 * employee number.
 */
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.Payroll;

public class EmployeeNumberOrderTests
{
    [Fact]
    public void NumbersOrderByValueAcrossRecordTypes()
    {
        var list = new List<object>
        {
            new PrFile { EmpNbr = "10" },
            new EmployeeTimeCardList { EmpNbr = "9" },
            "A2",
            null!,
        };

        // Expected order: null first, then numbers by value so 9 comes before 10, then the
        // non-numeric A2.
        list.Sort(new EmployeeNumberCompare());

        Assert.Null(list[0]);
        Assert.Equal("9", ((EmployeeTimeCardList)list[1]).EmpNbr);
        Assert.Equal("10", ((PrFile)list[2]).EmpNbr);
        Assert.Equal("A2", list[3]);
    }
}
