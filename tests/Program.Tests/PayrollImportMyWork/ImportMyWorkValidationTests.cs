/*
 * Runs ValidateSelectedEmployee on hand-built timecards to see which errors each card receives and
 * whether the employee is flagged. It also invokes the private ProcessInventory by reflection to
 * check the journal lines posted for a card's inventory attachments.
 */
using System.Reflection;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WahooORM;
using WelraBex.Common;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.PayrollImportMyWork;

/// <summary>The MyWork import checks each timecard of the selected employee before it can become payroll transactions, and posts the inventory charged to it.</summary>
public class ImportMyWorkValidationTests
{
    [Fact]
    public async Task RejectedTimecardIsFlaggedRejectedAndUnapprovedOneNotApproved()
    {
        // This card is rejected yet approved, so it is expected to get the rejected error only and
        // not the not-approved one.
        var rejected = new TimeCardItem { TimeCardItemId = 1, Rejected = true, ApprovedDate = DateTime.Today, Hours = 8m };
        var unapproved = new TimeCardItem { TimeCardItemId = 2, Hours = 4m };
        var emp = new EmployeeTimeCardList { TimeCardItems = new SynchronizedObservableCollection<TimeCardItem>([rejected, unapproved]) };
        var vm = new ImportMyWorkViewModel { SelectedEmpTimeCard = emp };

        await vm.ValidateSelectedEmployee();

        Assert.Contains(rejected.ErrorList, m => m.MessageNumber == MessageInfo.MessageCode.TimecardRejected);
        Assert.DoesNotContain(rejected.ErrorList, m => m.MessageNumber == MessageInfo.MessageCode.TimecardNotApproved);
        Assert.Contains(unapproved.ErrorList, m => m.MessageNumber == MessageInfo.MessageCode.TimecardNotApproved);
        // A card with an error sets the employee's HasErrorsEmp.
        Assert.True(emp.HasErrorsEmp);
    }

    [Fact]
    public async Task ApprovedDirectEquipmentCardWithUnknownEquipmentAndNoAccountIsRefusedOnItsFirstCheck()
    {
        var pay = new PRTypes { PRTypesId = 7 };
        var card = new TimeCardItem { TimeCardItemId = 1, EntryType = (int)TemplateTypes.DirectEquipment, RefData1 = 99, ApprovedDate = DateTime.Today, Hours = 8m, PayrollType = pay };
        var emp = new EmployeeTimeCardList { TimeCardItems = new SynchronizedObservableCollection<TimeCardItem>([card]) };
        var vm = new ImportMyWorkViewModel { SelectedEmpTimeCard = emp };
        var repository = (TcRepositoryData)typeof(ImportMyWorkViewModel).GetField("_tcRepoData", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(vm)!;
        // A fresh table replaces the repository's PRTypes lookup, so pay type 7 is found while
        // equipment 99 is in no lookup.
        repository.ViewPRTypesTable = new WahooTable<PRTypes>();
        repository.ViewPRTypesTable.Rows.Add(pay);

        await vm.ValidateSelectedEmployee();

        // Only the equipment error is recorded, so this card's validation stops at its first
        // failure and does not report the missing account.
        Assert.Equal([MessageInfo.MessageCode.EquipmentCodeNotFound], card.ErrorList.Select(m => m.MessageNumber));
        Assert.True(emp.HasErrorsEmp);
    }
    [Fact]
    public void InventoryWithoutACreditAccountIsLeftOutAndTheCardsNextInventoryStillPostsBalanced()
    {
        using var journal = new GlTransJournal("INV", null!, 0);
        // SALT has no CreditAcct1, while GRAVEL credits account 100 for 3 × 5 = 15.
        var card = new TimeCardItem
        {
            TimeCardItemId = 1, EntryType = (int)TemplateTypes.WorkOrder,
            Attachments =
            [
                new Tci_Attachment { Tci_AttachmentId = 1, RefType = (int)TciAttachRef.Inventory, Value = 2m, InventoryRecord = new Inventor { InventorId = 1, Code = "SALT", Price = 10m } },
                new Tci_Attachment { Tci_AttachmentId = 2, RefType = (int)TciAttachRef.Inventory, Value = 3m, InventoryRecord = new Inventor { InventorId = 2, Code = "GRAVEL", Price = 5m, CreditAcct1 = "100" } },
            ],
        };
        var payLine = new GLTrans { Acct1 = "100", JrnlNbr = 1, EmpNbr = "100" };

        typeof(ImportMyWorkViewModel).GetMethod("ProcessInventory", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(new ImportMyWorkViewModel(), [journal, card, payLine, new DateTime(2026, 3, 10)]);

        // Only GRAVEL posts, as a 15 and a -15 line. SALT's 2 × 10 is left out rather than posted
        // one-sided, so the journal balances to 0.
        Assert.Equal([15m, -15m], journal._journalTable.Rows.Select(t => t.Amount));
        Assert.Equal(0, journal.VerifyJournalBalance());
    }
}
