// Members of the payables post screen that no first-commit file defines, written from their
// callers in PayablesPostViewModel.2.cs.
using Galteza.Data.Common;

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
}
