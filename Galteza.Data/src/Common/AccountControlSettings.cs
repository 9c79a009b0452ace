using System.Collections.ObjectModel;
using Galteza.Data.Tables;
using WahooORM;

namespace Galteza.Data.Common;

/// <summary>
/// What an account entry control needs: the segment lengths and titles, how segments are typed
/// (delimiter or boxes) and searched, and the loaded chart of accounts with its lookup indexes.
/// GlAcctData fills one shared instance; a screen that needs other search options works on a
/// Copy.
/// </summary>
public class AccountControlSettings
{
    public int Account1Length { get; set; }
    public int Account2Length { get; set; }
    public int Account3Length { get; set; }
    public int Account4Length { get; set; }
    public int Account5Length { get; set; }
    public int Account6Length { get; set; }
    public int Account7Length { get; set; }
    public int Account8Length { get; set; }

    public int AccountLevelsUsed { get; set; }

    public string Acct1Title { get; set; }
    public string Acct2Title { get; set; }
    public string Acct3Title { get; set; }
    public string Acct4Title { get; set; }
    public string Acct5Title { get; set; }
    public string Acct6Title { get; set; }
    public string Acct7Title { get; set; }
    public string Acct8Title { get; set; }

    public bool UseDelimiter { get; set; }
    public char DelimeterChar { get; set; }
    public bool UseBoxMode { get; set; }

    public AccountSearchMode SearchType { get; set; }

    /// <summary>
    /// 1-based level the typed segments may start at for the shifted search.
    /// </summary>
    public int StartSearchLevel { get; set; }

    /// <summary>
    /// Accounts by level, 1 to 8.
    /// </summary>
    public SortedList<int, List<GLAccts>> AccountLevelIndex { get; set; }

    /// <summary>
    /// Accounts by AutoIncrementID.
    /// </summary>
    public SortedList<int, GLAccts> AccountListIndex { get; set; }

    /// <summary>
    /// Accounts by scanner (barcode) code.
    /// </summary>
    public SortedList<string, GLAccts> ScanCodeIndex { get; set; }

    /// <summary>
    /// The level-1 accounts (funds) with their children.
    /// </summary>
    public ObservableCollection<GLAccts> AccountTreeRoots { get; set; }

    public SynchronizedObservableCollection<GLAccts> AccountList { get; set; }

    /// <summary>
    /// A copy whose own options can be changed; the account lists and indexes are shared, not
    /// copied.
    /// </summary>
    public AccountControlSettings Copy() => (AccountControlSettings)MemberwiseClone();
}
