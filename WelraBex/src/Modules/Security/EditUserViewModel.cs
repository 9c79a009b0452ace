/*
 * Edits one user's record, loaded by the id passed to OnLoadedAsync: the user row, its picture,
 * every group with the user's memberships, the report sections and the security menu list.
 * SetupPermissions works out each menu item's view, change and delete state from the user's group
 * masks and then applies the user's own per-menu permission byte on top. Toggling a group adds or
 * removes a membership row and runs SetupPermissions again. DoneAsync turns the menu checkboxes
 * back into per-menu override bytes and saves the user and membership tables. OnLoadedAsync fills
 * SelectedUser and the tables, so the commands act on its results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Common.Image;
using WelraBex.Controls.ActiveDirectoryPicker;
using WahooORM;
using MenuItem = System.Windows.Controls.MenuItem;
using MenuItemModel = Galteza.Data.Tables.MenuItem;

namespace WelraBex.Modules.Security;

public partial class EditUserViewModel : GaltezaValidationViewModelBase
{
    #region Fields

    /// <summary>
    /// The single row read into _wahooUsersTable by OnLoadedAsync; edits to it reach the database
    /// when DoneAsync or DeleteAsync updates that table.
    /// </summary>
    [ObservableProperty] private Users? _selectedUser;

    [ObservableProperty]
    private SynchronizedObservableCollection<ReportSections> _reportSectionList = [];

    [ObservableProperty]
    private SynchronizedObservableCollection<MenuItemModel> _globalMenuList = [];

    [ObservableProperty] private BitmapSource? _userImage;

    /// <summary>
    /// Raw bytes that AddUserImageAsync stores as a new Graphics row, whereas UserImage is the
    /// decoded picture for the ImageId loaded in OnLoadedAsync.
    /// </summary>
    [ObservableProperty] private byte[]? _userImageBytes = null;

    readonly WahooTable<Users> _wahooUsersTable = new();

    /// <summary>
    /// Queried for the user's current picture on load; AddUserImageAsync appends new rows to it and
    /// saves them at once.
    /// </summary>
    readonly WahooTable<Graphics> _wahooGraphicsTable = new();

    /// <summary>
    /// Every group from GetGroupsAsync; IsSelected marks the user's memberships, and each group's
    /// Mask and ReportMask feed SetupPermissions.
    /// </summary>
    [ObservableProperty]
    private WahooTable<UserGroups> _groupsList = new();

    /// <summary>
    /// Membership rows for the user, replaced on load when GetGroupsForUserAsync returns a table,
    /// changed by AddUserToGroupAsync and saved in DoneAsync.
    /// </summary>
    WahooTable<UserAndGroups> _chosenGroupsList = new();

    private readonly ILogger<EditUserViewModel>? _logger;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Both counts are computed from GroupsList without change notification, so the code raises
    /// OnPropertyChanged for them by name after groups change.
    /// </summary>
    public int TotalGroupCount => GroupsList.Rows.Count;

    public int SelectedGroupCount => GroupsList.Rows.Count(cou => cou.IsSelected);

    #endregion Properties

    #region Constructors

    public EditUserViewModel()
    {
    }

    public EditUserViewModel(ILogger<EditUserViewModel>? logger) : this()
    {
        _logger = logger;
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Reads a fresh copy of the user's row into a separate table and saves only that table, so
    /// pending edits held in _wahooUsersTable stay unsaved until Done.
    /// </summary>
    [RelayCommand]
    private async Task ClearPasswordAsync(object? param, CancellationToken token)
    {
        if (param is not Users user) return;
        if (WpfMessageBox
                .Show(WpfWindow, $"Are you sure you want to clear the password for {user.UserName}?", "WelraBex",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning).Equals(MessageBoxResult.Yes))
        {
            var usertable = new WahooTable<Users>();
            // The table is configured before its query runs, the same order OnLoadedAsync uses for
            // its own tables.
            WahooTableConfiguration(usertable);
            await usertable.PrepareWahooQueryAndReadResults($"select * from users where userid={user.UserId}");

            var userRow = usertable.Rows.FirstOrDefault();
            if (userRow is not null)
                SecurityRepository.ChangeUserPassword(ref userRow, null);

            _ = await usertable.UpdateAsync();
            _ = WpfMessageBox.Show(WpfWindow, $"The password for {user.UserName} was successfully cleared.", "WelraBex",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    [RelayCommand]
    private async Task CancelAsync()
    {
        if (await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", "WelraBex", MenuId.Security))
            WpfWindow?.Close();
    }

    [RelayCommand]
    private async Task DoneAsync()
    {
        ShowBusy("Please wait while your changes are being saved.");

        // Counts other users (userid <> this one) with the same MappedUser; single quotes are
        // doubled so a name such as O'Neil stays inside the SQL literal. A match shows an error,
        // hides the busy state and returns without saving anything.
        if (!string.IsNullOrEmpty(SelectedUser?.MappedUser))
        {
            var sameLoginCount = await WahooConnection.ExecuteScalerAsync<int?>(
                "select count(userid) from users where mappeduser ='" + SelectedUser.MappedUser.Replace("'", "''") + "' and userid <> " +
                                                        SelectedUser.UserId);
             if (sameLoginCount > 0)
             {
                 WpfMessageBox.Show(WpfWindow,
                     "There is already another user that has the same Windows user id. Please change the Windows user id for this user before saving.", "Cannot save Windows user id",
                     MessageBoxButton.OK, MessageBoxImage.Error);
                 HideBusy();
                 return;
             }
        }
        // The user's stored bytes are copied into a new array of the fixed size, so menus the loop
        // below does not touch keep their existing override.
        var permissions = new byte[SecurityRepository.MenuItemPermissionByteArraySize];
        SelectedUser?.Permissions.CopyTo(permissions, 0);

        if (GlobalMenuList is not null)
        {
            foreach (var start in GlobalMenuList)
            {
                foreach (var menu in start.MenuItems)
                {
                    // Only items the user overrides, or whose effective value differs from the
                    // group value, are written; items inherited with equal values keep the copied
                    // byte.
                    if (!menu.InheritedFromGroup || menu.GroupPermissionValue != menu.EffectivePermissionValue)
                    {
                        // Each right sets either its grant flag or its deny flag, so the byte
                        // states all three rights. For example, view only gives Read | Deny_Modify
                        // | Deny_Delete.
                        byte machinePermission = 0x00;
                        if (menu.CanView) machinePermission |= (byte)AccessPermission.Read;
                        else machinePermission |= (byte)AccessPermission.Deny_Read;

                        if (menu.CanChange) machinePermission |= (byte)AccessPermission.Modify;
                        else machinePermission |= (byte)AccessPermission.Deny_Modify;

                        if (menu.CanDelete) machinePermission |= (byte)AccessPermission.Delete;
                        else machinePermission |= (byte)AccessPermission.Deny_Delete;

                        // When the effective value equals the group value the byte goes back to
                        // zero; SetupPermissions then finds no flags and leaves the group result
                        // in place.
                        if (menu.GroupPermissionValue == menu.EffectivePermissionValue)
                            machinePermission = 0x00;
                        // MenuIdentifier is 1-based and the array is 0-based, so menu 1 lives in
                        // permissions[0]. An identifier above 256 would fall outside the array.
                        permissions[menu.MenuIdentifier - 1] = machinePermission;
                        // The module's own entry, found through start.MenuIdentifier, is set to
                        // 0x01 whenever any of its items is written.
                        byte reset = 0x00;
                        reset |= 0x01;
                        permissions[start.MenuIdentifier - 1] = reset;
                    }
                }
            }
        }

        // The array is assigned back to Permissions, so the row takes the rebuilt bytes when
        // _wahooUsersTable is saved below.
        if (SelectedUser != null)
            SelectedUser.Permissions = permissions;

        // The user row is saved before the memberships, and the window closes only after both
        // updates have finished.
        _ = await _wahooUsersTable.UpdateAsync();
        _ = await _chosenGroupsList.UpdateAsync();
        WpfWindow?.Close();
        HideBusy();
    }

    /// <summary>
    /// A soft delete: the user is disabled rather than removed, then the users table is saved and
    /// the window closed.
    /// </summary>
    [RelayCommand]
    private async Task DeleteAsync(object? param, CancellationToken token)
    {
        if (param is not Users user) return;
        if (await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.Security))
        {
            user.Enabled = false;
            _ = await _wahooUsersTable.UpdateAsync();
            WpfWindow?.Close();
        }
    }

    #region Image Handling

    [RelayCommand]
    private async Task AddUserImageAsync()
    {
        // The picture is stored uncompressed, with a thumbnail built on a white background and the
        // Exchange category. Its new GraphicID goes into SelectedUser.ImageId, which is saved only
        // when Done updates the users table.
        var graphic = _wahooGraphicsTable.NewRow(true);
        graphic.Graphic = UserImageBytes;
        graphic.IsCompressed = false;
        graphic.IsHidden = false;
        graphic.Thumbnail = ImageManagement.GetImageThumbnailBytes(graphic.Graphic, new SolidColorBrush(Colors.White));
        graphic.ImageCategory = (short)ImageCategory.Exchange;
        _ = await _wahooGraphicsTable.UpdateAsync();

        if (SelectedUser is not null) SelectedUser.ImageId = graphic.GraphicID;
    }

    [RelayCommand]
    private Task RemoveUserImageAsync()
    {
        // Clears only the shown picture and the user's link to it; the Graphics row itself is left
        // in place.
        UserImage = null;
        if (SelectedUser is not null) SelectedUser.ImageId = null;
        return Task.CompletedTask;
    }

    #endregion Image Handling

    #region Directory Picker

    [RelayCommand]
    private Task ShowActiveDirectoryDialog()
    {
        try
        {
            // The picker is limited to user objects, and userPrincipalName is the only extra
            // attribute requested, so FetchedAttributes[0] below holds it.
            var dialog = new DirectoryObjectPickerDialog
            {
                DefaultLocations = Locations.All,
                DefaultObjectTypes = ObjectTypes.Users,
                AllowedObjectTypes = ObjectTypes.Users
            };

            // Only the first selected object is read. The "is var" pattern always matches, so a
            // missing UPN arrives as null and is handled inside.
            dialog?.AttributesToFetch?.Add("userPrincipalName");

            // result should not be null since it was a dialog, but still leaving the check just in case
            if (dialog?.ShowDialog() == true
                && dialog.SelectedObjects is {} objectList
                && objectList[0].FetchedAttributes[0] is var userPrincipalName)
            {
                if (userPrincipalName is null)
                {
                    _ = WpfMessageBox.Show(WpfWindow, "The selected user is missing a User Principal Name. Please check the Active Directory properties for the selected user and try again.", "Missing UPN",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return Task.CompletedTask;
                }

                if (SelectedUser is not null)
                    SelectedUser.MappedUser = userPrincipalName.ToString();
            }
        }
        catch (Exception ex)
        {
            // Any exception from building or showing the picker is shown in full in a plain
            // message box and is not logged.
            _ = MessageBox.Show(ex.ToString());
        }

        return Task.CompletedTask;
    }

    #endregion Directory Picker

    /// <summary>
    /// Treats group.IsSelected as the new state. Selected adds a membership row unless the group
    /// already has one; cleared deletes the row matching both this user and the group.
    /// SelectedUser's id goes on a new row only when a user is loaded.
    /// </summary>
    [RelayCommand]
    private Task AddUserToGroupAsync(object? param, CancellationToken token)
    {
        if (param is not UserGroups group) return Task.CompletedTask;
        if (group.IsSelected)
        {
            var exists = _chosenGroupsList.Rows.FirstOrDefault(ee => ee.FKUserGroupId == group.UserGroupId);
            if (exists is null)
            {
                var newGroup = _chosenGroupsList.NewRow(true);
                newGroup.FKUserGroupId = group.UserGroupId;
                if (SelectedUser != null) newGroup.FKUserId = SelectedUser.UserId;
            }
        }
        else
        {
            var existing = _chosenGroupsList.Rows.FirstOrDefault(ee =>
                ee.FKUserId == SelectedUser?.UserId && ee.FKUserGroupId == group.UserGroupId);
            if (existing is not null)
                _chosenGroupsList.DeleteRow(existing);
        }

        OnPropertyChanged("SelectedGroupCount");

        // recalculate the permissions 
        SetupPermissions();
        return Task.CompletedTask;
    }

    [RelayCommand]
    private Task ChangeFullControlOnMenuItemAsync(object? param, CancellationToken token)
    {
        // Parameters that are not menu items are ignored.
        if (param is MenuItemModel item)
            GaltezaMenuController.ChangeMenuItemFullControl(item);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds permissions in two layers: group masks merged by CombinePermissionBytes, then the
    /// user's own byte for each menu. Deny flags are checked after grant flags, so a byte holding
    /// both Read and Deny_Read ends with CanView false.
    /// </summary>
    private void SetupPermissions()
    {
        // setup report and menu permissions
        //
        // get the permissions for the current user
        //
        if (SelectedUser is null) return;

        //
        //  When the user is newly added the userid is 1. That id is used for the dba user and used as a criteria below.
        //
        var permissionValue = SelectedUser?.Permissions;

        //
        //  Get the permissions for each group. IsSlected is flagged on the groups that this user belongs to.
        //
        var userPermissions = new List<byte[]>();
        var reportPermissions = new List<byte[]>();
        // Memberships whose group is missing from GroupsList, or whose mask is null, add nothing.
        // A null combined result makes every menu start from 0x00, meaning no rights.
        foreach (var membership in _chosenGroupsList.Rows)
        {
            var group = GroupsList.Rows.FirstOrDefault(gp => gp.UserGroupId == membership.FKUserGroupId);
            if (group != null)
            {
                if (group.Mask != null) userPermissions.Add(group.Mask);
                if (group.ReportMask != null) reportPermissions.Add(group.ReportMask);
            }
        }

        var combined = SecurityRepository.CombinePermissionBytes(userPermissions, SecurityRepository.MenuItemPermissionByteArraySize);
        var combinedReportPermissions = SecurityRepository.CombinePermissionBytes(reportPermissions, SecurityRepository.ReportPermissionByteArraySize);
        if (GlobalMenuList is not null)
        {
            foreach (var module in GlobalMenuList)
            {
                foreach (var menu in module.MenuItems)
                {
                    byte menuvalue = combined?[menu.MenuIdentifier - 1] ?? 0x00;

                    menu.CanView = ((AccessPermission)menuvalue).HasFlag(AccessPermission.Read);
                    menu.CanChange = ((AccessPermission)menuvalue).HasFlag(AccessPermission.Modify);
                    menu.CanDelete = ((AccessPermission)menuvalue).HasFlag(AccessPermission.Delete);
                    // The letter records the group's highest right: N none, V view, U change, D
                    // delete. The later checks win, so view plus delete without change gives "D".
                    // DoneAsync compares this letter with EffectivePermissionValue.
                    menu.GroupPermissionValue = menu.CanView ? "V" : "N";
                    if (menu.CanChange ) menu.GroupPermissionValue = "U";

                    if (menu.CanDelete ) menu.GroupPermissionValue = "D";
                    // The user's own byte for this menu; any flag set in it marks the item as not
                    // inherited and overrides the group result for that right.
                    var machinePermission = (AccessPermission)permissionValue[menu.MenuIdentifier - 1];

                    if (machinePermission.HasFlag(AccessPermission.Read))
                    {
                        menu.InheritedFromGroup = false;
                        menu.CanView = true;
                    }

                    if (machinePermission.HasFlag(AccessPermission.Modify))
                    {
                        menu.InheritedFromGroup = false;
                        menu.CanChange = true;
                    }

                    if (machinePermission.HasFlag(AccessPermission.Delete))
                    {
                        menu.InheritedFromGroup = false;
                        menu.CanDelete = true;
                    }

                    if (machinePermission.HasFlag(AccessPermission.Deny_Read))
                    {
                        menu.InheritedFromGroup = false;
                        menu.CanView = false;
                    }

                    if (machinePermission.HasFlag(AccessPermission.Deny_Modify))
                    {
                        menu.InheritedFromGroup = false;
                        menu.CanChange = false;
                    }

                    if (machinePermission.HasFlag(AccessPermission.Deny_Delete))
                    {
                        menu.InheritedFromGroup = false;
                        menu.CanDelete = false;
                    }
                }

                // Full control needs all three rights on every item after the user's overrides; a
                // module with no items counts as full control because All is true on an empty
                // list.
                module.HasFullControl = module.MenuItems.All(vw => vw.CanView && vw.CanChange && vw.CanDelete);
            }
        }

        // Report rights come only from the group report masks, turned into a bit array; the user's
        // own bytes are not applied to reports here.
        if (combinedReportPermissions is not null)
            GaltezaReportController.SetupReportPermissions(ReportSectionList, ArrayConverters.ByteArrayToBitArray(combinedReportPermissions));
    }

    /// <summary>
    /// passed is the user id as a boxed int; null gives id 0, and any other type throws on the
    /// cast, which the catch below reports.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            ShowBusy("Loading Data");
            RefreshUserSecurityRights(MenuId.Security);

            WahooTableConfiguration(_wahooUsersTable);
            await _wahooUsersTable.PrepareWahooQueryAndReadResults(
                "select * from users where userid=" + ((int?)passed).GetValueOrDefault());

            SelectedUser = _wahooUsersTable.Rows.FirstOrDefault();

            WahooTableConfiguration(_wahooGraphicsTable);
            _wahooGraphicsTable.AutoRefresh = true;
            // A user with no ImageId queries GraphicID 0.
            await _wahooGraphicsTable.PrepareWahooQueryAndReadResults(
                "select * from Graphics where GraphicID=" + (SelectedUser?.ImageId).GetValueOrDefault());

            UserImage = ImageManagement.ConvertFromByteArray(_wahooGraphicsTable.Rows.FirstOrDefault()?.Graphic);

            GroupsList = await SecurityRepository.GetGroupsAsync(WahooConnection);

            //
            //  Get Report List
            //
            ReportSectionList = GaltezaReportController.GetReportList();

            //
            //  It is important that these steps happen in this order or the permissions
            //  may not be set correctly.
            GlobalMenuList = GaltezaMenuController.GetMenuListForSecurity();

            // Memberships, GroupsList and GlobalMenuList must all be loaded before
            // SetupPermissions, because it reads all three.
            var userGroups = await SecurityRepository
                .GetGroupsForUserAsync(WahooConnection, SelectedUser?.UserId);

            if (userGroups is not null)
            {
                _chosenGroupsList = userGroups;
            }

            SetupPermissions();

            // set the groups the user belongs to
            if (_chosenGroupsList != null)
            {
                // Groups are flagged after SetupPermissions, which reads the membership rows
                // rather than IsSelected, so this step does not change the computed rights.
                foreach (var membership in _chosenGroupsList.Rows)
                {
                    var group = GroupsList.Rows.FirstOrDefault(lgrp => lgrp.UserGroupId == membership.FKUserGroupId);
                    if (group != null) group.IsSelected = true;
                }

                OnPropertyChanged("TotalGroupCount");
                OnPropertyChanged("SelectedGroupCount");
            }

            HideBusy();
        }
        catch (Exception ex)
        {
            // On any failure the busy state is cleared through HideBusy(true), the error is
            // logged, and the user is shown the exception.
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Edit User.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Edit User.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    #endregion Methods
}
