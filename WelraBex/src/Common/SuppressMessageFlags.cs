using CommunityToolkit.Mvvm.ComponentModel;

namespace WelraBex.Common;

/// <summary>
/// One byte per menu entry in the user's ConfirmationPreferences: a set flag hides that kind of
/// prompt for the entry's window.
/// </summary>
[Flags]
public enum SuppressMessageFlags : byte
{
    None = 0,
    Cancel = 1,
    Delete = 2,
    Save = 4
}

/// <summary>
/// A menu entry's prompt choices as the settings window shows them (Show = flag not set).
/// </summary>
public partial class SuppressMessageSettings : ObservableObject
{
    [ObservableProperty] private int? _menuId;
    [ObservableProperty] private string? _displayName;
    [ObservableProperty] private bool _showCancel = true;
    [ObservableProperty] private bool _showDelete = true;
    [ObservableProperty] private bool _showSave = true;
}
