using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WahooORM;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.PayrollImportMyWork;

/// <summary>The MyWork import checks each timecard of the selected employee before it can become payroll transactions.</summary>
public class ImportMyWorkValidationTests
{
    [Fact]
    public async Task RejectedTimecardIsFlaggedRejectedAndUnapprovedOneNotApproved()
    {
        var rejected = new TimeCardItem { TimeCardItemId = 1, Rejected = true, ApprovedDate = DateTime.Today, Hours = 8m };
        var unapproved = new TimeCardItem { TimeCardItemId = 2, Hours = 4m };
        var emp = new EmployeeTimeCardList { TimeCardItems = new SynchronizedObservableCollection<TimeCardItem>([rejected, unapproved]) };
        var vm = new ImportMyWorkViewModel { SelectedEmpTimeCard = emp };

        await vm.ValidateSelectedEmployee();

        Assert.Contains(rejected.ErrorList, m => m.MessageNumber == MessageInfo.MessageCode.TimecardRejected);
        Assert.DoesNotContain(rejected.ErrorList, m => m.MessageNumber == MessageInfo.MessageCode.TimecardNotApproved);
        Assert.Contains(unapproved.ErrorList, m => m.MessageNumber == MessageInfo.MessageCode.TimecardNotApproved);
        Assert.True(emp.HasErrorsEmp);
    }
}
