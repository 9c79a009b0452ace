using Galteza.Data.Tables;

namespace WelraBex.Modules.GeneralLedger;

/// <summary>
/// Orders ledger rows by account: segment 1 (the fund) first, then each following segment, a
/// missing segment counting as empty so a parent account sorts before its children.
/// </summary>
public sealed class TransactionAcctComparer : IComparer<GLTrans>
{
    public int Compare(GLTrans? x, GLTrans? y)
    {
        if (ReferenceEquals(x, y)) return 0;
        if (x is null) return -1;
        if (y is null) return 1;

        string?[] left = [x.Acct1, x.Acct2, x.Acct3, x.Acct4, x.Acct5, x.Acct6, x.Acct7, x.Acct8];
        string?[] right = [y.Acct1, y.Acct2, y.Acct3, y.Acct4, y.Acct5, y.Acct6, y.Acct7, y.Acct8];
        for (var i = 0; i < left.Length; i++)
        {
            var result = string.CompareOrdinal(left[i] ?? string.Empty, right[i] ?? string.Empty);
            if (result != 0) return result;
        }
        return 0;
    }
}
