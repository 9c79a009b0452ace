using System;
using System.Linq;
using System.Threading.Tasks;
using Galteza.Data.Tables;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.Customers;
using Xunit;

namespace Program.Tests.HrCustomers;

/// <summary>
/// Cash receipting: a saved receipt is marked saved (KeepForUpdate), so it is reloaded from its BNK rows and a second
/// save only rewrites the memo instead of posting the receipt again under the next journal number.
/// </summary>
[Collection("AppSettings")]
public class CashReceiptResaveTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public CashReceiptResaveTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task A_receipt_saved_and_saved_again_keeps_its_journal_number_and_BNK_rows()
    {
        var (conn, vm) = await CashReceiptingTests.NewReceiptAsync(_portal);
        using var _ = conn;
        var receipt = Assert.IsType<JournalForCashReceipt>(vm.CurrentItem);
        receipt.EffDate = new DateTime(2026, 3, 2);
        receipt.CustomerCode = "ACME";
        vm.SelectedLine = receipt.ReceiptTransTable.NewRow(true);
        vm.SelectedLine.SOE = "CRJ";
        vm.SelectedLine.SOEType = "BNK";
        vm.SelectedLine.UpdateFromBillCode(vm.BillCodesTable.Rows.Single(b => b.BillCode == "PERMIT"));
        vm.SelectedLine.Qty = 2m;
        vm.SelectedLine.UpdateTotal();

        ShownMessages.Capture = [];
        await vm.OnSaveChangesAsync(receipt, true, true);
        Assert.Equal(901, receipt.JrnlNbr);
        // Saved: no longer new, nothing pending, its lines reloaded from the BNK rows.
        Assert.False(receipt.IsNewRecord());
        Assert.False(vm.CheckIfWahooRecordHasPendingChanges(receipt));
        Assert.All(receipt.ReceiptTransTable.Rows, line => Assert.Equal(-999, line.DebitAcctId));

        // A memo typed on the saved receipt and saved.
        receipt.Memo = "Paid at the counter";
        await vm.OnSaveChangesAsync(receipt, true, true);

        Assert.Equal(901, receipt.JrnlNbr);
        using var gl = new WahooTable<GLTrans>(conn);
        await gl.PrepareWahooQueryAndReadResults("SELECT * FROM GLTrans WHERE SOE = 'CRJ' ORDER BY JrnlLine");
        Assert.Equal(
            [(901, "REV", 1, "626", -70m, (string)null), (901, "BNK", 2, "001", 70m, "Paid at the counter")],
            gl.Rows.Select(r => (r.JrnlNbr, r.SOEType!, r.JrnlLine, r.Acct2!, r.Amount ?? 0m, r.Memo)));
    }
}
