// Members of the payables post screen that its other files use, written from their
// callers in PayablesPostViewModel.CommandsAndJournal.cs and .CreateNewJournal.cs.
using Galteza.Data.Common;
using WahooORM;

namespace WelraBex.Modules.Payables;

/// <summary>The results of PostJournal.VerifyPostJournalBalance (0 balanced, 1 journal, 2 a fund).</summary>
public enum ApostJournalBalanceStatus
{
    InBalance = 0,
    JournalOutOfBalance = 1,
    FundOutOfBalance = 2
}

public partial class PayablesPostViewModel
{
    /// <summary>The signed-in user's key in SysSecurity.</summary>
    private static int GlobalUserKeyNbr => StaticData.GaltezaUserId;

    /// <summary>
    /// Add on this screen starts a new invoice (CreateNewJournal starts an empty journal with one). An invoice is no
    /// row of the post table: CustomSave writes its distribution (DST) and per-fund payable (INV) rows and treats it
    /// as new while it is Untracked. The checks before it are the base add's.
    /// </summary>
    private async Task AddInvoiceAsync()
    {
        if (LoadedJournalNumber is not { } jrnlNbr || PostingJournal is null || LoadedJournalSoe is null) return;
        if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem)) return;

        _holdPreviousTransaction = CurrentItem;
        var invoice = new PayablesPostInvoice(PurchaseOrderTable)
        {
            SOE = LoadedJournalSoe, JrnlNbr = jrnlNbr, EffDate = EffDate ?? DateTime.Today, PostBy = StaticData.GaltezaUserName,
            PostDate = DateTime.Today, WahooModified = WahooRecordStatus.Untracked
        };
        Invoices.Add(invoice);
        CurrentItem = invoice;
        IsAdding = true;
    }
}
