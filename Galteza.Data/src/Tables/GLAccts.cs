using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

/// <summary>
/// The chart of accounts: one row per account at any level, Acct1 (the fund) down to Acct8. The
/// tree links (level, parent, children) are not stored; GlAcctData fills them after loading.
/// </summary>
public partial class GLAccts : WahooRecord
{
    /// <summary>
    /// -1 until the database assigns the key on insert.
    /// </summary>
    [PrimaryKey, AutoGen]
    public int AutoIncrementID { get; set; } = -1;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayAccount), nameof(AccountLevelValue))]
    private string _acct1 = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayAccount), nameof(AccountLevelValue))]
    private string _acct2;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayAccount), nameof(AccountLevelValue))]
    private string _acct3;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayAccount), nameof(AccountLevelValue))]
    private string _acct4;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayAccount), nameof(AccountLevelValue))]
    private string _acct5;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayAccount), nameof(AccountLevelValue))]
    private string _acct6;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayAccount), nameof(AccountLevelValue))]
    private string _acct7;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayAccount), nameof(AccountLevelValue))]
    private string _acct8;

    [ObservableProperty] private string _acctName;

    /// <summary>
    /// A asset, L liability, E expense, F fund balance, R revenue, X expenditure.
    /// </summary>
    [ObservableProperty] private string _acctType;

    /// <summary>
    /// What the account holds for other modules, e.g. DEE, DFE, ECO or INV.
    /// </summary>
    [ObservableProperty] private string _acctContent;

    [ObservableProperty] private string _miscCode;
    [ObservableProperty] private string _miscDescription;
    [ObservableProperty] private decimal? _miscNumber;
    [ObservableProperty] private bool? _retiredAccount;
    [ObservableProperty] private DateTime? _retiredDate;
    [ObservableProperty] private int? _accountLevel;
    [ObservableProperty] private int? _act51LineId;
    [ObservableProperty] private int? _act51Category;
    [ObservableProperty] private string _scannerCode;

    /// <summary>
    /// Level of the account in the tree, 1 (fund) to 8, set by GlAcctData from the last filled
    /// segment.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(AccountLevelValue))]
    [property: WahooIgnore]
    private int _acctLevel;

    [ObservableProperty] [property: WahooIgnore] private int? _parentId;
    [ObservableProperty] [property: WahooIgnore] private GLAccts _parent;
    [ObservableProperty] [property: WahooIgnore] private ObservableCollection<GLAccts> _childAccountList;
    [ObservableProperty] [property: WahooIgnore] private string _act51Description;

    /// <summary>
    /// The segments joined with the user's delimiter (when the delimiter is on); empty segments are
    /// left out. Read from AppSettings on every call, as TransData does.
    /// </summary>
    [WahooIgnore]
    public string DisplayAccount
    {
        get
        {
            var displayAccount = string.IsNullOrEmpty(Acct1) ? string.Empty : Acct1;
            foreach (var segment in new[] { Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8 })
            {
                if (string.IsNullOrEmpty(segment))
                {
                    continue;
                }

                displayAccount += AppSettings.UsrUseAccountDelimiter
                    ? AppSettings.UsrAccountDelimiterChar + segment
                    : segment;
            }

            return displayAccount;
        }
    }

    /// <summary>
    /// The segment at this account's own level (Acct1 for a fund, Acct3 for a level-3 account);
    /// null when the level is not set.
    /// </summary>
    [WahooIgnore]
    public string AccountLevelValue => AcctLevel switch
    {
        1 => Acct1,
        2 => Acct2,
        3 => Acct3,
        4 => Acct4,
        5 => Acct5,
        6 => Acct6,
        7 => Acct7,
        8 => Acct8,
        _ => null
    };

    public override string ToString() => DisplayAccount;
}
