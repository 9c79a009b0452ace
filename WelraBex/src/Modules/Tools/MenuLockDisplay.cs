/*
 * Extends MenuLockMonitor with DisplayName and UserName, which the toolkit's source generator
 * makes observable; both default to empty strings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Tools;

public partial class MenuLockDisplay:MenuLockMonitor
{
    [ObservableProperty] private string _displayName = string.Empty;
    [ObservableProperty] private string _userName = string.Empty;
}
