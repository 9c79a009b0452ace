using Galteza.Data.Tables;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Common;
using WelraBex.Modules.Customers;
using Xunit;

namespace Program.Tests.HrCustomers;

/// <summary>
/// Payment posting (menu 22) over a journal's life on the portal stand-in: receipts saved, committed and loaded again,
/// and a prepayment of a receipt's unapplied cash. Each test has its own customer, so they share the seeded tables.
/// </summary>
[Collection("AppSettings")]
public class PaymentPostJournalTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public PaymentPostJournalTests(CogPortalFixture portal) => _portal = portal;

    private async Task<PortalSqlCalls> ConnectAsync()
    {
        var conn = _portal.Connect();
        if (Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT COUNT(*) FROM sqlite_master WHERE name = 'Post'")) == 0)
            await PaymentPostTests.SeedAsync(conn);
        return conn;
    }

    private static async Task<List<(string, string, decimal)>> PostedAsync(PortalSqlCalls conn, int? journal)
    {
        using var post = new WahooTable<Post>(conn);
        await post.PrepareWahooQueryAndReadResults($"SELECT * FROM Post WHERE SOE = 'ARP' AND JrnlNbr = {journal} ORDER BY JrnlLine");
        return post.Rows.Select(r => (r.SOEType!, r.VoucherNbr!, r.Amount ?? 0m)).ToList();
    }

    /// <summary>New receipt from ACME, as the window takes it: New, the customer box, the cash account, an amount on a line and Pay.</summary>
    private static async Task<PaymentPostReceipt> ReceiptPayingAsync(PaymentPostViewModel vm, GlAcctData chart, string billCode, decimal amount)
    {
        await vm.OnAddAsync();
        var receipt = Assert.IsType<PaymentPostReceipt>(vm.CurrentItem);
        vm.OnCustomerChanged(vm.CustomersTable.Rows.Single(c => c.CustomerCode == "ACME"));
        receipt.SelectedCashOverrideAcct = chart.GetGlAcctsFromId(4)!;
        var line = vm.OpenInvoicesForCustomer.SelectMany(i => i.InvoiceLines!).Single(l => l.BillCode == billCode);
        line.EnteredAmount = amount;
        vm.PayInvoiceLineCommand.Execute(line);
        return receipt;
    }

    [Fact]
    public async Task A_receipt_of_a_committed_journal_loaded_again_saves_as_itself_and_a_second_receipt_for_the_customer_leaves_it()
    {
        using var conn = await ConnectAsync();
        var (vm, chart) = await PaymentPostTests.ViewModelAsync(conn);
        // Should a receipt be asked about as unsaved, the question's box answers OK, which it takes as neither Yes nor No,
        // so the selection hooks (which the test doesn't await) neither save nor reload behind the test's steps.
        ShownMessages.Capture = [];
        ShownMessages.Answer = 1;
        vm.SelectedJournalNumber = "Next Journal";
        vm.EffDate = new DateTime(2026, 3, 2);
        Assert.True(await vm.OnLoadJournalAsync(false, false, "ARP"));
        var journal = vm.LoadedJournalNumber;
        var first = await ReceiptPayingAsync(vm, chart, "MOW", 100m);
        Assert.True(await vm.OnSaveChangesAsync(first, true, false));
        var firstNbr = first.VoucherNbr;
        Assert.NotEqual("0", firstNbr);
        Assert.True(await vm.OnCommitAsync(false, false));

        // Loaded again from the journal list, the receipt picked in the grid and saved.
        await vm.LoadJournalNumbersForSoe("ARP");
        vm.SelectedJournalNumber = journal.ToString();
        Assert.True(await vm.OnLoadJournalAsync(false, false, "ARP"));
        var reloaded = Assert.Single(vm.Receipts);
        vm.CurrentItem = reloaded;
        await DispatcherWork.Idle();
        // The load marks its receipts Modified, which is no user's edit: nothing is unsaved, nothing was asked.
        Assert.False(vm.CheckIfWahooRecordHasPendingChanges(reloaded));
        Assert.Empty(ShownMessages.Capture);
        // (Saved without re-selecting it after, which needs the window's grid.)
        Assert.True(await vm.OnSaveChangesAsync(reloaded, true, false));
        Assert.Same(reloaded, Assert.Single(vm.Receipts));
        Assert.Equal([("BNK", firstNbr, 100m), ("AR", firstNbr, -100m)], await PostedAsync(conn, journal));

        // A second receipt pays the trash line in full; a Write off of the nothing left makes no rows.
        var second = await ReceiptPayingAsync(vm, chart, "TRASH", 25m);
        var trash = second.ReceiptLines.Single().SelectedInvoiceLine;
        trash.EnteredAmount = trash.BalanceDue;
        vm.WriteOffRemainingBalanceCommand.Execute(trash);
        Assert.Equal(4, vm.PostingJournal!.PostJournalTable.Rows.Count);
        Assert.True(await vm.OnSaveChangesAsync(second, true, false));
        Assert.Equal([reloaded, second], vm.Receipts);
        Assert.NotEqual(firstNbr, second.VoucherNbr);
        Assert.Equal([("BNK", firstNbr, 100m), ("AR", firstNbr, -100m), ("BNK", second.VoucherNbr, 25m), ("AR", second.VoucherNbr, -25m)],
            await PostedAsync(conn, journal));

        // Committed and loaded again, the journal holds the two receipts apart.
        Assert.True(await vm.OnCommitAsync(false, false));
        await vm.LoadJournalNumbersForSoe("ARP");
        vm.SelectedJournalNumber = journal.ToString();
        Assert.True(await vm.OnLoadJournalAsync(false, false, "ARP"));
        Assert.Equal([(firstNbr, 100m), (second.VoucherNbr, 25m)], vm.Receipts.Select(r => (r.VoucherNbr, r.Amount ?? 0m)));
    }

    [Fact]
    public async Task A_prepayment_posts_the_receipts_unapplied_cash_to_the_bank_and_the_prepayment_account()
    {
        using var conn = await ConnectAsync();
        var (vm, chart) = await PaymentPostTests.ViewModelAsync(conn);
        ShownMessages.Capture = [];
        vm.SelectedJournalNumber = "Next Journal";
        vm.EffDate = new DateTime(2026, 3, 2);
        Assert.True(await vm.OnLoadJournalAsync(false, false, "ARP"));

        // BOLT has no open invoices: the receipt's 60 goes to the prepayment account picked in the window.
        await vm.OnAddAsync();
        var receipt = Assert.IsType<PaymentPostReceipt>(vm.CurrentItem);
        vm.OnCustomerChanged(vm.CustomersTable.Rows.Single(c => c.CustomerCode == "BOLT"));
        receipt.Amount = 60m;
        receipt.SelectedCashOverrideAcct = chart.GetGlAcctsFromId(4)!;
        vm.PrepaymentAccount = chart.GetGlAcctsFromId(5);
        vm.EnterPrepaymentForRemainingCommand.Execute(null);
        Assert.Equal(0m, vm.ReceiptRemaining);
        Assert.Equal(60m, Assert.Single(receipt.ReceiptLines).Amount);

        Assert.True(await vm.OnSaveChangesAsync(receipt, true, false));
        using var post = new WahooTable<Post>(conn);
        await post.PrepareWahooQueryAndReadResults($"SELECT * FROM Post WHERE SOE = 'ARP' AND JrnlNbr = {vm.LoadedJournalNumber} ORDER BY JrnlLine");
        Assert.Equal([("BNK", "001", 60m), ("AR", "220", -60m)], post.Rows.Select(r => (r.SOEType!, r.Acct2!, r.Amount ?? 0m)));
        Assert.All(post.Rows, r => Assert.Equal((-1, "BOLT", receipt.VoucherNbr), (r.SOEControlNbr ?? 0, r.CustomerCode, r.VoucherNbr)));
    }
}
