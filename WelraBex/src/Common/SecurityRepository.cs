/*
 * Reads and writes user, group and login data through WahooTable queries and direct SQL. It also
 * turns menu and report selections into the byte and bit arrays stored as group permissions. Menu
 * arrays are indexed by identifier minus one and report bits by ReportId, and
 * CombinePermissionBytes ORs several group arrays into one effective set. Login support hashes
 * passwords, records the signed-in machine in LoginMonitor on login and clears it on logout; both
 * read StaticData.GaltezaUserId, so it must be set first.
 */
using Galteza.Data.Converters;
using Galteza.Data.Tables;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using WahooORM;
using Galteza.Data.Common;
using Galteza.Data;

namespace WelraBex.Common;

public static class SecurityRepository
{
    /// <summary>
    /// One byte per menu identifier from 1 to 256, stored at index identifier minus one.
    /// </summary>
    public const int MenuItemPermissionByteArraySize = 256;
    public const int ReportPermissionByteArraySize = 75;

    public static async Task<WahooTable<UserGroups>> GetGroupsAsync(ISqlInterfaceCalls connection)
    {
        var groupTable = new WahooTable<UserGroups>(connection);
        await groupTable.PrepareWahooQueryAndReadResults("select * from usergroups order by Name").ConfigureAwait(false);
        return groupTable;
    }

    public static async Task<WahooTable<UserAndGroups>?> GetGroupsForUserAsync(ISqlInterfaceCalls connection, int? userId)
    {
        // A missing user ID yields null instead of an empty table, so callers must handle both.
        if (!userId.HasValue) return null;
        var membershipTable = new WahooTable<UserAndGroups>(connection);
        await membershipTable.PrepareWahooQueryAndReadResults("SELECT UserAndGroupsId, FKUserId, FKUserGroupId FROM UserAndGroups where UserAndGroups.FKUserId=" + userId).ConfigureAwait(false);
        return membershipTable;
    }

    public static async Task<bool> CheckIfGroupIsUsedAsync(ISqlInterfaceCalls connection, int groupId)
    {
        var membershipCount = await connection.ExecuteScalerAsync<int>("select Count(FKUserGroupId) from UserAndGroups where FKUserGroupId = " + groupId);
        return membershipCount > 0;
    }

    public static byte[] CreateGroupPermissionByteArray(IEnumerable<MenuItem>? menuItemList)
    {
        var rights = new byte[MenuItemPermissionByteArraySize];
        if (menuItemList != null)
        {
            foreach (var mainMenu in menuItemList)
            {
                foreach (var mi in mainMenu.MenuItems)
                {
                    var selectedRights = AccessPermission.NONE;
                    if (mi.CanView) selectedRights |= AccessPermission.VIEW;
                    if (mi.CanChange) selectedRights |= AccessPermission.EDIT;
                    if (mi.CanDelete) selectedRights |= AccessPermission.DELETE;
                    // Each byte holds the OR of the VIEW, EDIT and DELETE flags for that item; an
                    // item with only CanView and CanDelete stores VIEW|DELETE, and one with none
                    // stores NONE.
                    rights[mi.MenuIdentifier - 1] = (byte)selectedRights; //arraysize 256, miid is 256 so minus 1
                }

                // The parent menu's own byte becomes 1 when any child is viewable, and index 0 is
                // set to 1 whenever at least one main menu is passed; a null or empty list leaves
                // every byte zero.
                if (mainMenu.MenuItems.Any(mc => mc.CanView)) rights[mainMenu.MenuIdentifier - 1] = 1;
                rights[0] = 1; //translates to having menu item on 'resources' is always true
            }
        }


        return rights;
    }

    public static BitArray CreateGroupReportPermissionBitArray(IEnumerable<ReportSections>? reportSectionList)
    {
        // Reports are stored one bit per ReportId, and IDs of 600 or more are skipped without
        // notice.
        var reportBits = new BitArray(600);
        if (reportSectionList != null)
        {
            foreach (var section in reportSectionList)
            {
                if (section.ReportDetails != null)
                {
                    foreach (var report in section.ReportDetails)
                    {
                        // Hide overrides Show, so a report marked both ends up with its bit
                        // cleared.
                        var selectedValue = report.Show;
                        if (report.Hide)
                        {
                            selectedValue = false;
                        }

                        if (report.ReportId < reportBits.Length)
                        {
                            reportBits[report.ReportId] = selectedValue;
                        }
                    }
                }
            }
        }

        return reportBits;
    }

    public static async Task<WahooTable<Users>?> GetAllUsersAsync(ISqlInterfaceCalls connection)
    {
        var userTable = new WahooTable<Users>(connection);
        await userTable.PrepareWahooQueryAndReadResults("select * from users order by Enabled desc, UserName").ConfigureAwait(false);
        return userTable;
    }


    public static async Task<Users?> FindUserAsync(ISqlInterfaceCalls connection, int userid)
    {
        using var userTable = new WahooTable<Users>(connection);
        await userTable.PrepareWahooQueryAndReadResults("select * from users where userid=" + userid + ";").ConfigureAwait(false);
        return userTable.Rows.FirstOrDefault();
    }

    public static string GetMachineName()
    {
        // Apostrophes are doubled so the name can sit inside a single-quoted SQL literal, as
        // LogoutUserAsync uses it.
        return AntiSqlInjection.ValidateSqlValue(Environment.MachineName.Replace("'", "''"));
    }

    public static async Task<LoginUser?> LoginUserAsync(ISqlInterfaceCalls connection, string username,
        string password)
    {
        using var userTable = new WahooTable<LoginUser>(connection);
        // Doubling apostrophes keeps both values inside their N'...' literals, and a null username
        // or password becomes an empty string in the concatenation. The result is the procedure's
        // first row, or null.
        await userTable.PrepareWahooQueryAndReadResults("EXEC [dbo].[LoginUser] @passedname = N'" + username?.Replace("'", "''") +
                                                        "', @passWord = N'" + password?.Replace("'", "''") + "'").ConfigureAwait(false);
        return userTable.Rows.FirstOrDefault();
    }

    public static async Task SetUserLoggedInStatusAsync(ISqlInterfaceCalls connection)
    {

        // 1. Insert if not exists
        string insertCmd = $@"IF NOT EXISTS (SELECT UserId FROM LoginMonitor WITH (TABLOCKX) WHERE UserId = {StaticData.GaltezaUserId}) BEGIN " +
            $"INSERT INTO LoginMonitor (UserId, LoginDate) VALUES ({StaticData.GaltezaUserId}, GETDATE()) " +
            $"END";

        // Running the insert first makes sure a LoginMonitor row exists before the read below;
        // TABLOCKX takes an exclusive table lock while the existence check runs.
        await connection.ExecuteNonQueryAsync(insertCmd);

        // 2. Update via WahooTable
        using var loginTable = new WahooTable<LoginMonitor>(connection) { UserId = StaticData.GaltezaUserId };
        await loginTable.PrepareWahooQueryAndReadResults($@"SELECT * FROM {nameof(LoginMonitor)} WHERE UserId = {StaticData.GaltezaUserId}");

        var login = loginTable.Rows.FirstOrDefault();
        if (login == null)
        {
            login = loginTable.NewRow(true);
            login.UserId = StaticData.GaltezaUserId;
        }

        login.MachineName = Environment.MachineName;
        login.LoginDate = DateTime.Now;
        await loginTable.UpdateAsync();

    }

    public static async Task LogoutUserAsync(ISqlInterfaceCalls connection)
    {
        // Clears the machine name only when it still matches this machine, so a later login
        // recorded from another machine is left in place.
        await connection.ExecuteNonQueryAsync(
            $@"UPDATE LoginMonitor SET MachineName = NULL WHERE UserId = {StaticData.GaltezaUserId} AND MachineName ='{GetMachineName()}'");
    }

    public static bool GetUserSecurityRightsForMenuItem(out bool canUserEdit, out bool canUserDelete, MenuId menuItemId)
    {
        // The first main menu that contains the item decides and CanView is not consulted; when no
        // menu has the item, both out values are false and the method returns false.
        foreach (var menuItem in StaticCode.UserMenuList)
        {
            var rights = menuItem.MenuItems.FirstOrDefault(men => men.MenuIdentifier == (int)menuItemId);
            if (rights == null)
            {
                continue;
            }

            canUserDelete = rights.CanDelete;
            canUserEdit = rights.CanChange;
            return true;
        }

        canUserDelete = false;
        canUserEdit = false;
        return false;
    }

    public static string? EncodePassword(string? originalPassword)
    {
        if (originalPassword == null) return string.Empty;
        // Returns the MD5 digest as 32 lowercase hex characters without dashes; a null input gives
        // an empty string rather than null.
        var hashBytes = MD5.HashData(Encoding.Default.GetBytes(originalPassword));
        var hexHash = BitConverter.ToString(hashBytes);
        hexHash = hexHash.Replace("-", "");
        return hexHash.ToLower();
    }

    public static void ChangeUserPassword(ref Users user, string? newPassword)
    {
        // The order shifts the history one step: the oldest hash is dropped, the previous hash
        // moves back one place, the current hash becomes previous, and then the new hash is
        // stored; reversing these lines would lose a value.
        user.PasswordHash2 = user.PasswordHash1;
        user.PasswordHash1 = user.PasswordHash;
        user.PasswordHash = EncodePassword(newPassword);
        user.LastPWChange = DateTime.Now;
    }


    private static byte[] CombinePermissionBytes(byte[]? perm1, byte[]? perm2, int size)
    {
        // If either array is null, this returns null, and the public overload then keeps passing
        // that null on, so one null entry makes the whole combined result null.
        if (perm1 == null)
        {
            return null;
        }

        if (perm2 == null)
        {
            return null;
        }

        var newBytes = new byte[size];
        // Each input must have at least size bytes; each output byte is the bitwise OR of the two
        // inputs, so 0x01 and 0x04 give 0x05.
        for (var indx = 0; indx < size; indx++)
        {
            var permissionByte = perm1[indx];
            permissionByte |= perm2[indx];
            newBytes[indx] = permissionByte;
        }

        return newBytes;
    }

    public static byte[] CombinePermissionBytes(IEnumerable<byte[]> permissionsList, int size)
    {
        // Starts from zeroed bytes, so an empty list returns size zero bytes.
        var result = new byte[size];
        foreach (var byteArray in permissionsList)
        {
            result = CombinePermissionBytes(result, byteArray, size);
        }

        return result;
    }
}
