/*
 * Exercises two security flows against the portal database. Activating a disabled user goes
 * through GaltezaSecurityViewModel with the list loaded as the window would; joining a group goes
 * through EditUserViewModel, whose private users table and chosen-groups list are reached by
 * reflection and whose menu tree is built by hand. Permission arrays hold 256 bytes, one per menu
 * at index menu id minus one, each byte AccessPermission flags. The tables are only created if
 * missing, so each test adds its own rows and finds them by the generated UserId.
 */
using System.Linq;
using System.Threading.Tasks;
using Galteza.Data.Tables;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Common;
using WelraBex.Modules.Security;
using Xunit;

namespace Program.Tests.Security;

/// <summary>
/// Security administration against the portal stand-in: the security window's Activate saves the
/// user enabled and reloads the list; the edit-user window's group checkbox (AddUserToGroup) gives the
/// user the group's menu rights with the user's own bytes winning, and Save writes only the
/// overridden menus (allow/deny pairs, parent byte 0x01) and the new membership.
/// </summary>
public class UserSecurityTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public UserSecurityTests(CogPortalFixture portal) => _portal = portal;

    private async Task<PortalSqlCalls> ConnectAsync()
    {
        var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS Users (UserId INTEGER PRIMARY KEY AUTOINCREMENT, UserName NVARCHAR(50), " +
            "PasswordHash NVARCHAR(200), PasswordHash1 NVARCHAR(200), PasswordHash2 NVARCHAR(200), MappedUser NVARCHAR(100), " +
            "Firstname NVARCHAR(50), Lastname NVARCHAR(50), Enabled BIT, Permissions VARBINARY(256), LastPWChange DATETIME, " +
            "LastLogon DATETIME, ImageId INT, EnforcePwdPolicy BIT, IsAdmin BIT, ConfirmationPreferences VARBINARY(256))");
        await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS UserGroups (UserGroupId INTEGER PRIMARY KEY AUTOINCREMENT, " +
            "Name NVARCHAR(50), Mask VARBINARY(256), ReportMask VARBINARY(75))");
        await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS UserAndGroups (UserAndGroupsId INTEGER PRIMARY KEY AUTOINCREMENT, " +
            "FKUserId INT, FKUserGroupId INT)");
        return conn;
    }

    /// <summary>
    /// The returned row's UserId, filled when UpdateAsync writes it, is how the tests find this
    /// user again.
    /// </summary>
    private static async Task<Users> AddUserAsync(PortalSqlCalls conn, string name, bool enabled, byte[] permissions)
    {
        using var users = new WahooTable<Users>(conn);
        var user = users.NewRow();
        user.UserName = name;
        user.Enabled = enabled;
        user.Permissions = permissions;
        await users.UpdateAsync();
        return user;
    }

    [Fact]
    public async Task Activate_saves_an_inactive_user_enabled_and_reloads_the_list()
    {
        using var conn = await ConnectAsync();
        // 256 zero bytes: no own rights of any kind, and the user starts disabled.
        var user = await AddUserAsync(conn, "jdoe", false, new byte[256]);

        // What OnLoadedAsync (which needs the window's connection) loads.
        var vm = new GaltezaSecurityViewModel { WahooConnection = conn };
        vm.UsersList = (await SecurityRepository.GetAllUsersAsync(conn))!;

        // The command gets the row from the loaded list, as a click in the window would pass it.
        await vm.ActivateUsersCommand.ExecuteAsync(vm.UsersList.Rows.Single(u => u.UserId == user.UserId));

        Assert.True((await SecurityRepository.FindUserAsync(conn, user.UserId))!.Enabled);
        // Checked both in the database and in the list the command left behind.
        Assert.True(vm.UsersList.Rows.Single(u => u.UserId == user.UserId).Enabled);
    }

    [Fact]
    public async Task Checking_a_group_gives_its_rights_the_users_deny_wins_and_save_writes_only_the_override()
    {
        using var conn = await ConnectAsync();
        var mask = new byte[256];
        // Index is menu id minus one; the group may view and update Security.
        mask[(int)MenuId.Security - 1] = (byte)(AccessPermission.View | AccessPermission.Update);
        mask[14] = (byte)AccessPermission.View;                       // menu 15 (vendors)
        using (var groups = new WahooTable<UserGroups>(conn))
        {
            var clerks = groups.NewRow();
            clerks.Name = "Clerks";
            clerks.Mask = mask;
            // 75 bytes, the size of the ReportMask column, with no report rights.
            clerks.ReportMask = new byte[75];
            await groups.UpdateAsync();
        }

        var own = new byte[256];
        own[14] = (byte)AccessPermission.NotView;                     // the user may not see vendors
        var user = await AddUserAsync(conn, "clerk", true, own);

        // What OnLoadedAsync (whose picture step needs WPF) loads into the window's tables.
        var vm = new EditUserViewModel { WahooConnection = conn };
        // SelectedUser must be a row of the view model's own users table, so the table is taken
        // from its private field and configured before it is queried.
        var usersTable = (WahooTable<Users>)typeof(EditUserViewModel).GetField("_wahooUsersTable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(vm)!;
        vm.WahooTableConfiguration(usersTable);
        await usersTable.PrepareWahooQueryAndReadResults("select * from users where userid=" + user.UserId);
        vm.SelectedUser = usersTable.Rows.Single();
        vm.GroupsList = await SecurityRepository.GetGroupsAsync(conn);
        // The user's current memberships, none yet, go into the private list the window fills on
        // load.
        typeof(EditUserViewModel).GetField("_chosenGroupsList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .SetValue(vm, await SecurityRepository.GetGroupsForUserAsync(conn, user.UserId));
        var security = new MenuItem { MenuIdentifier = (int)MenuId.Security, ParentMenuItem = 73 };
        var vendors = new MenuItem { MenuIdentifier = 15, ParentMenuItem = 13 };
        // Two top-level menus, 73 and 13, each holding one of the items the assertions read.
        vm.GlobalMenuList = [new MenuItem { MenuIdentifier = 73, MenuItems = [security] }, new MenuItem { MenuIdentifier = 13, MenuItems = [vendors] }];

        var group = vm.GroupsList.Rows.Single(g => g.Name == "Clerks");
        // Marked selected first, as the checked box would leave it when the command runs.
        group.IsSelected = true;
        await vm.AddUserToGroupCommand.ExecuteAsync(group);

        Assert.Equal(1, vm.SelectedGroupCount);
        // Security takes the group's View and Update, shown as U and marked inherited.
        Assert.True(security is { CanView: true, CanChange: true, CanDelete: false, GroupPermissionValue: "U", InheritedFromGroup: true });
        // Vendors keeps the user's own deny; the group's View shows only as V and is not
        // inherited.
        Assert.True(vendors is { CanView: false, GroupPermissionValue: "V", InheritedFromGroup: false });

        // DoneCommand writes the user's permissions and the new membership.
        await vm.DoneCommand.ExecuteAsync(null);

        var saved = (await SecurityRepository.FindUserAsync(conn, user.UserId))!.Permissions;
        // The overridden menu is saved as the full deny triple, not just NotView.
        Assert.Equal((byte)(AccessPermission.NotView | AccessPermission.NotUpdate | AccessPermission.NotDelete), saved[14]);
        Assert.Equal(0x01, saved[12]);                                 // the vendors' parent (13)
        Assert.Equal(0, saved[(int)MenuId.Security - 1]);              // still follows the group
        // Security's parent, 73, gets no byte since nothing under it is overridden.
        Assert.Equal(0, saved[72]);
        var membership = await SecurityRepository.GetGroupsForUserAsync(conn, user.UserId);
        // Exactly one membership row, pointing at Clerks.
        Assert.Equal(group.UserGroupId, membership!.Rows.Single().FKUserGroupId);
    }
}
