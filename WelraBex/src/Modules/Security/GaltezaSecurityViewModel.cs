/*
 * Backs the security screen: it holds the user and group tables that SecurityRepository loads over
 * the base view model's WahooConnection, and exposes commands to enable or disable users and to
 * open the add and edit dialogs. OnLoadedAsync runs first. It loads groups, then users, and turns
 * on AutoRefresh for both. The enable and disable commands call UsersList.UpdateAsync. After that,
 * and after the edit-user and add-user dialog calls, users are reloaded through RefreshUserList.
 * ShowBusy and HideBusy bracket each load.
 */
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using WelraBex.Common;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.Security;

public partial class GaltezaSecurityViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Nullable because the parameterless constructor leaves it unset, and then load errors are not
    /// logged.
    /// </summary>
    private readonly ILogger<GaltezaSecurityViewModel>? _logger;

    [ObservableProperty]
    private bool _isAdminLoggedIn;

    /// <summary>
    /// The parameterless constructor runs first, then the logger is stored.
    /// </summary>
    public GaltezaSecurityViewModel(ILogger<GaltezaSecurityViewModel> logger) : this()
    {
        _logger = logger;
    }

    [ObservableProperty]
    private WahooTable<Users> _usersList = new();

    [ObservableProperty]
    private WahooTable<UserGroups> _groupsList = new();

    public GaltezaSecurityViewModel()
    {
    }

    [RelayCommand]
    private async Task ActivateUsersAsync(object param, CancellationToken token)
    {
        // The view passes the row as an object; anything that is not a Users record is ignored.
        if (param is not Users record)
        {
            return;
        }

        record.Enabled = true;
        await UsersList.UpdateAsync();

        await RefreshUserList();
    }

    [RelayCommand]
    private async Task DeleteUserAsync(object param, CancellationToken token)
    {
        if (param is not Users user)
        {
            return;
        }

        // Despite the name, a confirmed delete only sets Enabled to false and writes the table;
        // nothing is removed from UsersList here.
        var result = await GaltezaBaseViewModel.ShowDeleteConfirmationAsync(WpfWindow, $"Are you sure you want to make the user {user.UserName} inactive?", "WelraBex", Galteza.Data.Tables.MenuId.Security);

        if (result)
        {
            user.Enabled = false;
            await UsersList.UpdateAsync();

            await RefreshUserList();
        }

    }

    [RelayCommand]
    private async Task EditUserAsync(object param, CancellationToken token)
    {
        if (param is not Users user)
        {
            return;
        }
       
        // Only the user id goes to the dialog; the list is reloaded after the call returns.
        GaltezaWindowService
            .CogShowDialog<EditUserGroupWindow>(WpfWindow, user.UserId);

        await RefreshUserList();
    }

    [RelayCommand]
    private async Task EditGroupAsync(object param, CancellationToken token)
    {

        if (param is not UserGroups userGroup)
        {
            return;
        }
       
        GaltezaWindowService
            .CogShowDialog<EditGroupWindow>(WpfWindow, userGroup.UserGroupId);


        // Refresh the groups
        ShowBusy("Getting Groups");
        // The reloaded table replaces GroupsList without going through WahooTableConfiguration.
        GroupsList = await SecurityRepository.GetGroupsAsync(WahooConnection);
        HideBusy();
    }

    [RelayCommand]
    private Task AddNewGroupAsync()
    {
        // The current GroupsList instance itself is handed to the dialog, and no reload follows.
        GaltezaWindowService
            .CogShowDialog<AddGroupWindow>(WpfWindow, GroupsList);

        return Task.CompletedTask;
    }

    [RelayCommand]
    private async Task AddNewUserAsync()
    {
        GaltezaWindowService
            .CogShowDialog<AddUserWindow>(WpfWindow, UsersList);


        // Refresh the users
        await RefreshUserList();

    }

    private async Task RefreshUserList()
    {
        ShowBusy("Refreshing Data");
        // Each call swaps in a new table, so the configuration must be applied to that new
        // instance every time.
        UsersList = await SecurityRepository.GetAllUsersAsync(WahooConnection);
        WahooTableConfiguration(UsersList);
        HideBusy();
    }

    public override async Task OnLoadedAsync(object? passed)
    {

        try
        {
            await base.OnLoadedAsync(null);

            RefreshUserSecurityRights(Galteza.Data.Tables.MenuId.Security);

            ShowBusy("Loading Data");

            // Need to get groups first, so they can be on the form, and then users.
            GroupsList = await SecurityRepository.GetGroupsAsync(WahooConnection);
            GroupsList.AutoRefresh = true;

            await RefreshUserList();
            // Set after RefreshUserList because that call replaces UsersList with a new table.
            UsersList.AutoRefresh = true;

            // This matches only a boxed int 0; null or any other value skips the add-user dialog.
            if (passed is 0)
            {
                await AddNewUserAsync();
            }

            HideBusy();

        }
        catch (Exception e)
        {
            // Any failure while loading clears the busy state, is logged, and is shown to the
            // user.
            HideBusy(true);

            _logger?.LogError(e, "Unable to load Security.");
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow,$"Unable to load Security.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: e);
        }
    }
}
