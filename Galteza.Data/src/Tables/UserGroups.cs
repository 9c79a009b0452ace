using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class UserGroups : WahooRecord
{
    [ObservableProperty]
    [property: PrimaryKey, AutoGen]
    private int _userGroupId;

    /// <summary>
    /// Starts as an empty string so Name is never null before a row loads.
    /// </summary>
    [ObservableProperty]
    private string _name = string.Empty;

    /// <summary>
    /// The masks start as empty arrays, never null, so callers can read their length without a null
    /// check.
    /// </summary>
    [ObservableProperty]
    private byte[] _mask = [];

    /// <summary>
    /// Originally from permissions.Rp
    /// </summary>
    [ObservableProperty]
    private byte[] _reportMask = [];

    /// <summary>
    /// Flag to denote if this item is actively selected in the UI
    /// </summary>
    [ObservableProperty]
    private bool _isSelected;
}
