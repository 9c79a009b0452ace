/*
 * Loads one user group by id, shows its menu and report permissions as editable lists, and saves
 * or deletes the group. OnLoadedAsync reads the group row into _wahooGroupsTable, fetches the
 * report and menu lists, and then SetupPermissions copies the group's Mask and ReportMask onto the
 * check flags of those lists. DoneAsync runs the reverse: it rebuilds both masks from the lists,
 * stores them on SelectedGroup and writes the table. DeleteAsync refuses the "All Access" group
 * and groups still in use. Done, Cancel and Delete close the window once their work succeeds or
 * the user confirms.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using WelraBex.Common;
using System.Windows;
using WahooORM;
using WpfMessageBox = CogUiFramework.CogUiBase.WpfMessageBox;

namespace WelraBex.Modules.Security;

public partial class EditGroupViewModel : GaltezaBaseViewModel
{
    [ObservableProperty]
    private SynchronizedObservableCollection<ReportSections> _reportSectionList;

    [ObservableProperty]
    private SynchronizedObservableCollection<MenuItem> _globalMenuList;

    [ObservableProperty]
    private UserGroups _selectedGroup;

    private readonly ILogger<EditGroupViewModel> _logger;

    /// <summary>
    /// Holds the group row read in OnLoadedAsync. SelectedGroup is taken from its rows, so the mask
    /// edits in DoneAsync and the removal in DeleteAsync are written through UpdateAsync on this
    /// table.
    /// </summary>
    private readonly WahooTable<UserGroups> _wahooGroupsTable = new();

    /// <summary>
    /// Chains to the parameterless constructor. That constructor leaves _logger null, which is why
    /// the error path logs through ?..
    /// </summary>
    public EditGroupViewModel(ILogger<EditGroupViewModel> logger) : this()
    {
        _logger = logger;
    }

    public EditGroupViewModel()
    {
    }

    [RelayCommand]
    private async Task DoneAsync()
    {
        ShowBusy("Saving");

        // write the global security bytes to the selected group
        var groupSecurity = SecurityRepository.CreateGroupPermissionByteArray(GlobalMenuList);
        // Both masks are built from the lists' current check states, so they include every edit
        // the user made after SetupPermissions filled them.
        var groupReportSecurity = SecurityRepository.CreateGroupReportPermissionBitArray(ReportSectionList);

        //write out the merged group permission
        if (SelectedGroup is not null)
        {
            SelectedGroup.Mask = groupSecurity;
            // The report permissions are built as a bit array but stored on the group as bytes,
            // hence the conversion.
            SelectedGroup.ReportMask = ArrayConverters.BitArrayToByteArray(groupReportSecurity);
        }
        await _wahooGroupsTable.UpdateAsync();
        HideBusy();
        WpfWindow.Close();
    }

    [RelayCommand]
    private async Task CancelAsync()
    {
        //ask user if they are sure they want to cancel
        if (await ShowCancelConfirmationAsync(WpfWindow, menuId: MenuId.EditSecurityGroup))
        {
            WpfWindow.Close();
        }
    }

    [RelayCommand]
    private async Task DeleteAsync(object param, CancellationToken token)
    {
        if (param is not UserGroups group)
            return;

        // The system group is matched by exact, case-sensitive name, and it is blocked before any
        // confirmation prompt is shown.
        if (group.Name is not null
            && group.Name.Equals("All Access"))
        {
            WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                                "Unable to delete group " + group.Name + " because it is a system level group." + Environment.NewLine + "System level groups are automatically maintained by WelraBex and cannot be deleted.",
                                "Cannot delete system level groups", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // The in-use check runs only after the user confirms, and a group that is still in use is
        // reported and left unchanged.
        if (await ShowDeleteConfirmationAsync(WpfWindow, menuId: MenuId.EditSecurityGroup))
        {
            // Delete the group is there not used.
            if (await SecurityRepository.CheckIfGroupIsUsedAsync(WahooConnection, group.UserGroupId))
            {
                WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to delete group " + group.Name + " because it is currently in use.", "Cannot delete groups in use", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // The row is removed through the same table that loaded it and persisted with
                // UpdateAsync before the window closes.
                _wahooGroupsTable.DeleteRow(group);
                await _wahooGroupsTable.UpdateAsync();
                WpfWindow.Close();
            }
        }
    }




    [RelayCommand]
    private Task ChangeFullControlOnMenuItemAsync(object param, CancellationToken token)
    {
        if (param is MenuItem item)
        {
            // Toggling is handed to the menu controller; nothing is awaited, so a completed task
            // is returned.
            GaltezaMenuController.ChangeMenuItemFullControl(item);
        }
        return Task.CompletedTask;
    }

    private void SetupPermissions()
    {
        // Both masks are null when no group row was loaded.
        var permissions = SelectedGroup?.Mask;  // Nullable
        var reportPermissions = SelectedGroup?.ReportMask;

        // Add permissions for each menu
        if (GlobalMenuList is not null)
        {
            foreach (var menu in GlobalMenuList)
            {
                // Null menus are skipped. After the sub items are set, HasFullControl is true only
                // when every sub item has view, change and delete; a menu with no sub items gets
                // true, because All returns true on an empty sequence.
                if (menu is null)
                    continue;

                // Give each menu sub item permissions
                foreach (var subMenus in menu.MenuItems)
                {
                    // Set for View, Change, Delete
                    var groupCanDo = (AccessPermission)(permissions?[subMenus.MenuIdentifier - 1] ?? 0);
                    // Each sub item reads one byte of Mask at MenuIdentifier minus one, so
                    // MenuIdentifier 3 reads Mask[2]. A null mask gives 0, so all three flags end
                    // false.
                    subMenus.CanView = groupCanDo.HasFlag(AccessPermission.View);
                    subMenus.CanChange = groupCanDo.HasFlag(AccessPermission.Change);
                    subMenus.CanDelete = groupCanDo.HasFlag(AccessPermission.Delete);
                }
                //set HasFullControl for the group menu item
                bool hasFullControl = menu.MenuItems.All(vw => vw.CanView && vw.CanChange && vw.CanDelete);
                // setting HasFullControl to true or false will update the snyfusion checkbox
                menu.HasFullControl = hasFullControl;
            }
        }

        // Set Report Setting (Mask)
        if (reportPermissions is not null)
        {
            // The bytes are expanded to bits before the report controller applies them to
            // ReportSectionList.
            GaltezaReportController.SetupReportPermissions(ReportSectionList, ArrayConverters.ByteArrayToBitArray(reportPermissions));
        }
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            ShowBusy("Loading Data");
            RefreshUserSecurityRights(MenuId.EditSecurityGroup);
            if (passed != null)
            {
                // passed carries the group id that filters the query. If it is not a boxed int,
                // the cast throws and the catch below reports it.
                var menuId = (int)passed;
                WahooTableConfiguration(_wahooGroupsTable);
                await _wahooGroupsTable.PrepareWahooQueryAndReadResults(
                    @"select * from UserGroups where UserGroupId = " + menuId);
                // SelectedGroup stays null when no row matches the id.
                SelectedGroup = _wahooGroupsTable.Rows.FirstOrDefault();

                // read the report list
                ReportSectionList = GaltezaReportController.GetReportList();
                GlobalMenuList = GaltezaMenuController.GetMenuListForSecurity();
                // Must run after SelectedGroup and both lists are assigned, since it writes the
                // group's masks onto those lists.
                SetupPermissions();
                HideBusy();
            }
        }
        catch (Exception ex)
        {
            // A failure at any load step clears the busy state, logs the error when a logger was
            // injected, and shows the exception to the user.
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Edit Group.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to load Edit Group.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
    }

    public override async Task<bool> OnClosingAsync()
    {
        var closing = await base.OnClosingAsync();
        if (closing)
        {
            _ = (EditGroupWindow)WpfWindow;
        }

        return closing;
    }
}
