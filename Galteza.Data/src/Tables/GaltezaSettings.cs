/*
 * Settings row keyed by an AutoGen primary key, holding per-user name/value pairs with an enum ID.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class GaltezaSettings : WahooORM.WahooRecord
{
    [ObservableProperty]
    [property: PrimaryKey, AutoGen]
    private int _galtezaSettingsPk;

    [ObservableProperty]
    private int _userId;

    [ObservableProperty]
    private int _enumId;

    [ObservableProperty]
    private string _settingsName = string.Empty;

    /// <summary>
    /// Has no initializer, so it is null until a value is set.
    /// </summary>
    [ObservableProperty]
    private string _settingsValue;
}
