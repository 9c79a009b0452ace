using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

/// <summary>
/// The year-end closing links of a fund, read from Funds joined to the fund's account: the
/// fund number and the fund balance, revenue and expense closing accounts.
/// </summary>
public partial class FundClosingLinks : WahooRecord
{
    [ObservableProperty] private string _fundNumber = string.Empty;
    [ObservableProperty] private int _accountLink;
    [ObservableProperty] private int? _fundBalanceLink;
    [ObservableProperty] private int? _expenseCreditLink;
    [ObservableProperty] private int? _revenueCreditLink;
    [ObservableProperty] private bool _isActive;

    [ObservableProperty] [property: WahooIgnore] private GLAccts _fundBalanceAcct;
    [ObservableProperty] [property: WahooIgnore] private GLAccts _revenueCreditAcct;
    [ObservableProperty] [property: WahooIgnore] private GLAccts _expenseCreditAcct;
}
