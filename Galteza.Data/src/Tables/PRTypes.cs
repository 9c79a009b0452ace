using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

/// <summary>
/// Pay types: the code on a time card line, its ledger account and how it is paid and taxed.
/// </summary>
public partial class PRTypes : WahooRecord
{
    [PrimaryKey, AutoGen]
    public int? PRTypesId { get; set; }

    [ObservableProperty] private string _pRCode = string.Empty;
    [ObservableProperty] private string _description;

    [ObservableProperty] private string _acct1;
    [ObservableProperty] private string _acct2;
    [ObservableProperty] private string _acct3;
    [ObservableProperty] private string _acct4;
    [ObservableProperty] private string _acct5;
    [ObservableProperty] private string _acct6;
    [ObservableProperty] private string _acct7;
    [ObservableProperty] private string _acct8;
    [ObservableProperty] private int? _acctId;

    /// <summary>
    /// The ledger account of AcctId, filled by the screen; not stored.
    /// </summary>
    [ObservableProperty] [property: WahooIgnore] private GLAccts _payTypeAccount;

    [ObservableProperty] private string _bankType;
    [ObservableProperty] private bool? _taxable;

    /// <summary>
    /// Multiplier applied to the hours (1 for straight time).
    /// </summary>
    [ObservableProperty] private decimal? _pRFactor;

    [ObservableProperty] private bool? _isAmount;
    [ObservableProperty] private decimal? _fixedRate;
    [ObservableProperty] private bool? _fixedRateFlag;
    [ObservableProperty] private bool? _mersExempt;
    [ObservableProperty] private bool? _compTimeFlag;
    [ObservableProperty] private bool _allowComptime;
    [ObservableProperty] private bool _allowExtraFlag;
    [ObservableProperty] private bool _isDefault;
    [ObservableProperty] private decimal? _pRRateAddAmount;

    /// <summary>
    /// W-2 category of the pay type; a change runs W2LineIdChanges so a screen can apply its rules.
    /// </summary>
    [ObservableProperty] private int? _w2LineId;

    partial void OnW2LineIdChanged(int? value) => W2LineIdChanges(value);

    /// <summary>
    /// Nothing to do for the stored record; a screen's subclass applies its field rules here.
    /// </summary>
    public virtual void W2LineIdChanges(int? value)
    {
    }
}
