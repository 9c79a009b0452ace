/*
 * Builds the application's navigation menu from a fixed in-code table of entries and manages a
 * user's favourites, which are stored in the UsersFavoriteMenu table. GetList turns the table into
 * a two-level tree of modules and children, after dropping debug entries and applying licenses.
 * GetUserMenuListAsync then trims that tree with the identifiers BuildMenuIdentifierStringList
 * takes from the user's permission bytes, and sets each child's change and delete rights from the
 * same bytes. It also puts copies of the saved favourites and a Custom Reports item under the
 * Favourites module. AddFavoritesAsync and RemoveFavoritesAsync change both the shared
 * StaticCode.UserMenuList and the database, and do nothing when that list has no Favourites
 * module. GetMenuListForSecurity and ChangeMenuItemFullControl serve permission editing, and
 * GetMenuItemDisplayName looks names up in the current user's menu.
 */
using CogUiFramework.Services;
using Galteza.Data.Tables;
using WahooORM;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.Extensions;

// ReSharper disable StringLiteralTypo

namespace WelraBex.Common;

/// <summary>
/// The class holds no per-user state of its own. Its only field is the shared AvailableSecurityBase
/// array. The favourite and lookup methods read and change StaticCode.UserMenuList, so they see
/// whatever menu was last stored there, and their results depend on it.
/// </summary>
public static class GaltezaMenuController
{
    /// <summary>
    /// A single shared array is used by every entry, so writing into one entry's AvailableSecurity
    /// changes it for all entries.
    /// </summary>
    private static readonly byte[] AvailableSecurityBase = [0xFF];
    /// <summary>
    /// Returns the granting identifiers as strings, in ascending order. The caller converts each
    /// one back with Convert.ToInt32. Every identifier returned is at most permissions.Length, and
    /// the indexing in GetUserMenuListAsync relies on that.
    /// </summary>
    private static List<string> BuildMenuIdentifierStringList(byte[] permissions)
    {
        // count runs from 1 so that it equals the menu identifier being tested, while count - 1 is
        // the zero-based byte index. For example, count 3 reads permissions[2] and can add
        // identifier 3.
        var count = 1;
        // The granted identifiers are collected as comma-joined text, one interpolation per hit.
        // Because count only rises, the pieces come out in ascending order without any sort.
        var inString = "";
        // The bound is <= Length together with the count - 1 index, so each byte is read exactly
        // once and no identifier above permissions.Length can be produced. An array of 10 bytes
        // can grant identifiers 1 to 10 at most, so entries such as 89 or 203 are never granted to
        // it.
        while (count  <= permissions.Length)
        {
            // Byte n (counting from 1) grants menu identifier n when its low four bits are
            // non-zero; the high four bits play no part here. For example, bytes [0x01, 0x00,
            // 0x10, 0x03] give "1" and "4".
            if ((permissions[count - 1] & 0x0F) > 0)
                inString = $"{inString},{count}";
            count++;
        }

        // The text always starts with a comma, so the first piece after Split is always empty and
        // is dropped below. An empty permissions array gives [""], which becomes an empty list, so
        // the user gets no menu entries.
        var inStringList = inString.Split(',').ToList();
        // RemoveAt(0) is always in range, because Split returns at least one element even for an
        // empty string. For the text ",1,4" Split gives "", "1" and "4", and removing the first
        // leaves "1" and "4".
        inStringList.RemoveAt(0);
        // The identifiers stay as strings. GetUserMenuListAsync parses them back with
        // Convert.ToInt32 inside its filter, once for every entry it compares against them.
        return inStringList;
    }

    // create list of all menu items for all users
    private static SynchronizedObservableCollection<MenuItem> GetList()
    {
        // A fresh collection is built on every call, so changing MenuItems or the rights on these
        // entries never affects another caller's copy.
        var mn = GetMenuItemCollection();
        // The global settings file is opened and read on every call, so a change to BetaAccess
        // takes effect the next time a menu is built, without a restart.
        var iniFile = new IniFile(GaltezaLocalFilePaths.GlobalSettingsIniFilePath);
        // Only the exact text "Beta" turns beta access on. Any other value read from the key
        // leaves betaAccess false, and then every entry with Debug 2 is removed below.
        var betaAccess = iniFile.IniReadValue("USERSETTINGS", "BetaAccess") == "Beta";
        // The condition reads mn.Count on every pass because RemoveAt shrinks the collection while
        // the loop runs.
        for (var i = 0; i < mn.Count; i++)
        {
            var item = mn[i];
            // Entries with Debug 0 always stay. Debug 1 entries are always removed. Debug 2
            // entries stay only when the global settings file has BetaAccess set to "Beta".
            if (item.Debug <= 0) continue;
            // With beta access, a Debug 2 entry skips the removal and stays. A Debug 1 entry
            // always falls through to RemoveAt, whatever the setting.
            if (betaAccess && item.Debug == 2) continue;
            // For example, if slots 3 and 4 both hold Debug 1 entries, slot 3 is removed and i
            // goes back to 2. The loop then raises it to 3, which now holds the former slot 4
            // entry, so that entry is removed too.
            mn.RemoveAt(i);
            // Step back after RemoveAt so that the entry which shifted into slot i is not skipped.
            i--;
        }

        // Licensing runs on the flat collection after debug filtering and before any parent and
        // child links are made. The linking and root selection below use the collection as it
        // stands after this call.
        LicenseController.ApplyLicenses(mn);
        foreach (var menuitem in mn)
        {
            // For each entry the whole collection is scanned, comparing ParentMenuItem with
            // MenuIdentifier; MenuItemId plays no part in linking. Because of this, table order
            // does not matter. For example, Permit Post (parent 73) is listed before Tools (73)
            // and still ends up as a child of Tools.
            var childItems = mn.Where(e => e.ParentMenuItem == menuitem.MenuIdentifier)
                .OrderBy(ee => ee.DisplayName);
            // Children are attached to every entry, not only to top-level ones, and are sorted by
            // display name. An entry whose ParentMenuItem is not the identifier of any remaining
            // entry does not appear anywhere in the tree built here.
            menuitem.MenuItems = new SynchronizedObservableCollection<MenuItem>(childItems);
        }

        // Top-level modules are the entries with ParentMenuItem 0, sorted by name.
        var list = new SynchronizedObservableCollection<MenuItem>(mn.Where(e => e.ParentMenuItem == 0)
            .OrderBy(ee => ee.DisplayName));

        // Favourites (identifier 89) is moved to the front whatever its name sorts to.
        var favoritesMenu = list.FirstOrDefault(mn => mn.MenuIdentifier.Equals((int)MenuId.Favorites));
        // When no Favourites entry survived the filtering above, the list is returned in plain
        // name order.
        if (favoritesMenu == null) return list;
        // IndexOf finds the same instance that FirstOrDefault returned, so the index is always
        // valid for the RemoveAt below.
        var index = list.IndexOf(favoritesMenu);
        list.RemoveAt(index);
        // For example, if names sort to Customers, Equipment, Favorites, Fixed Assets, Favorites
        // moves from index 2 to index 0, and the others keep their name order behind it.
        list.Insert(0, favoritesMenu);
        return list;
    }

    /// <summary>
    /// This is the fixed menu definition. MenuIdentifier is the 1-based byte position in a user's
    /// permissions array, so it must stay stable for stored permissions and for stored favourites
    /// (FavMenuItemIdentifier). ParentMenuItem refers to another entry's MenuIdentifier, and 0
    /// marks a top-level module.
    /// </summary>
    private static SynchronizedObservableCollection<MenuItem> GetMenuItemCollection() => new()
    {
        new MenuItem
        {
            // Every entry in the table points AvailableSecurity at the one shared array.
            // MenuItemId is not read by any method in this class; linking, permission bytes and
            // favourites all use MenuIdentifier. Top-level modules use ParentMenuItem 0 and
            // MenuCategory 0. Entries that do not set Debug take MenuItem's default for it.
            MenuItemId = 100, DisplayName = "General Ledger", MenuIdentifier = 1, MenuCategory = 0, ParentMenuItem = 0,
            AvailableSecurity = AvailableSecurityBase, BitmapUri = "GeneralLedger/GLMenu.png"
        },
        new MenuItem
        {
            MenuItemId = 101, DisplayName = "General Ledger Post", MenuIdentifier = 2, MenuCategory = 1,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/M7LFUsRksyE", HelpIndex = 21,
        },
        new MenuItem {MenuItemId = 102, DisplayName = "Accounts", MenuIdentifier = 3, MenuCategory = 2, ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/1TZ2cGvVYuA", HelpIndex = 89, },
        new MenuItem
        {
            MenuItemId = 103, DisplayName = "Source Of Entry", MenuIdentifier = 4, MenuCategory = 2,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/VvHSabdMeXc", HelpIndex = 19,
        },
        new MenuItem
        {
            MenuItemId = 104, DisplayName = "State Trunkline Budget", MenuIdentifier = 5, MenuCategory = 2,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, HelpIndex = 1018, VideoUrl = "https://youtu.be/WDsAKruQBn0"
        },
        new MenuItem {MenuItemId = 105, DisplayName = "Job Types", MenuIdentifier = 6, MenuCategory = 2, ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, HelpIndex = 20, VideoUrl = "https://youtu.be/FlvxAtdunjo"},
        new MenuItem
        {
            MenuItemId = 106, DisplayName = "State Trunkline Update", MenuIdentifier = 7, MenuCategory = 1,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, HelpIndex = 1019, VideoUrl = "https://youtu.be/YbrS4N-MwC8"
        },
        new MenuItem
        {
            MenuItemId = 107, DisplayName = "State Trunkline Year End Adjustment", MenuIdentifier = 8,
            MenuCategory = 1, ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/CalBnkRI6GQ", HelpIndex = 1021
        },
        new MenuItem
        {
            MenuItemId = 108, DisplayName = "Post Balances Forward", MenuIdentifier = 9, MenuCategory = 1,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/gpW9Iv4qjCU", HelpIndex = 25
        },
        new MenuItem
        {
            MenuItemId = 109, DisplayName = "Budget Calc", MenuIdentifier = 10, MenuCategory = 1,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, HelpIndex = 72
        },
        new MenuItem
        {
            MenuItemId = 110, DisplayName = "Positive Pay", ExecuteCommandLine = "PositivePay", MenuIdentifier = 11,
            MenuCategory = 1, ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/HDoti9CSQBo", HelpIndex = 150
        },
        new MenuItem
        {
            MenuItemId = 111, DisplayName = "General Ledger Reports", ExecuteCommandLine = "Reports",
            MenuIdentifier = 12, MenuCategory = 1, ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Reports.png", VideoUrl = "https://youtu.be/Lg4xNw8xWbQ", HelpIndex = 1230
        },
        new MenuItem
        {
            MenuItemId = 112, DisplayName = "Payables", MenuIdentifier = 13, MenuCategory = 0, ParentMenuItem = 0,
            AvailableSecurity = AvailableSecurityBase, BitmapUri = "Payables/APMenu.png",
        },
        new MenuItem
        {
            MenuItemId = 113, DisplayName = "Payables Post", MenuIdentifier = 14, MenuCategory = 1,
            ParentMenuItem = 13, AvailableSecurity = AvailableSecurityBase, BitmapUri = "AccountsPayable/Bill.png", VideoUrl = "https://youtu.be/Bm1a9qCjY3g", HelpIndex = 31
        },
        new MenuItem
        {
            MenuItemId = 114, DisplayName = "Vendors", ExecuteCommandLine = "VendorMaint", MenuIdentifier = 15,
            MenuCategory = 2, ParentMenuItem = 13, AvailableSecurity = AvailableSecurityBase, BitmapUri = "AccountsPayable/Vendor.png", VideoUrl = "https://youtu.be/AgwY5ArF6FA", HelpIndex = 30
        },
        new MenuItem
        {
            MenuItemId = 115, DisplayName = "Pay Invoices", MenuIdentifier = 16, MenuCategory = 1,
            ParentMenuItem = 13, AvailableSecurity = AvailableSecurityBase, BitmapUri = "AccountsPayable/Check.png", VideoUrl = "https://youtu.be/GVbU06DqSng", HelpIndex = 32
        },
        new MenuItem
        {
            MenuItemId = 116, DisplayName = "Renumber Checks", MenuIdentifier = 17, MenuCategory = 3,
            ParentMenuItem = 13, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/ikDLbSnWLvU", HelpIndex = 33
        },
        new MenuItem
        {
            MenuItemId = 117, DisplayName = "Void Payments", MenuIdentifier = 18, MenuCategory = 3,
            ParentMenuItem = 13, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/-kKQIRS3fOQ", HelpIndex = 34
        },
        new MenuItem
        {
            MenuItemId = 118, DisplayName = "Payables Reports", MenuIdentifier = 19, MenuCategory = 1,
            ParentMenuItem = 13, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Reports.png", VideoUrl = "https://youtu.be/Lg4xNw8xWbQ", HelpIndex = 1280
        },
        new MenuItem
        {
            MenuItemId = 119, DisplayName = "Customers", MenuIdentifier = 20, MenuCategory = 0, ParentMenuItem = 0,
            AvailableSecurity = AvailableSecurityBase, BitmapUri = "AccountsReceivable/ARMenu.png"
        },
        new MenuItem
        {
            MenuItemId = 121, DisplayName = "Payment Post", MenuIdentifier = 22, MenuCategory = 1,
            ParentMenuItem = 20, AvailableSecurity = AvailableSecurityBase, BitmapUri = "AccountsReceivable/Payments.png", VideoUrl = "https://youtu.be/x6ljiW15oDE",
            HelpIndex = 1100
        },
        new MenuItem
        {
            MenuItemId = 122, DisplayName = "Cash Receipting", MenuIdentifier = 23, MenuCategory = 1,
            ParentMenuItem = 20, AvailableSecurity = AvailableSecurityBase, BitmapUri = "AccountsReceivable/CashReceipting.png", VideoUrl = "https://youtu.be/3FxsSQWQ4qg", HelpIndex = 70
        },
        new MenuItem
        {
            MenuItemId = 123, DisplayName = "Customers", MenuIdentifier = 24, MenuCategory = 2, ParentMenuItem = 20,
            AvailableSecurity = AvailableSecurityBase, BitmapUri = "AccountsReceivable/Customer.png", HelpIndex = 1104, VideoUrl = "https://youtu.be/UL93d6xiKTg"
        },
        new MenuItem
        {
            MenuItemId = 124, DisplayName = "Bill Codes", MenuIdentifier = 25, MenuCategory = 2, ParentMenuItem = 20,
            AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/0cqZ4rRLY4k", HelpIndex = 1103
        },
        new MenuItem
        {
            MenuItemId = 125, DisplayName = "Pull Down Items", MenuIdentifier = 26, MenuCategory = 2,
            ParentMenuItem = 20, AvailableSecurity = AvailableSecurityBase, BitmapUri = "PickList.png", VideoUrl = "https://youtu.be/-L3s3nD20Bo", HelpIndex = 1022
        },
        new MenuItem
        {
            MenuItemId = 126, DisplayName = "Apply Credit Balances", MenuIdentifier = 27, MenuCategory = 3,
            ParentMenuItem = 20, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/2Z0o0HsBOxc", HelpIndex = 69
        },
        new MenuItem
        {
            MenuItemId = 127, DisplayName = "Customers Reports", MenuIdentifier = 28, MenuCategory = 1,
            ParentMenuItem = 20, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Reports.png", VideoUrl = "https://youtu.be/Lg4xNw8xWbQ", HelpIndex = 540
        },
        new MenuItem {MenuItemId = 128, DisplayName = "Payroll", MenuIdentifier = 29, MenuCategory = 0, ParentMenuItem = 0, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Payroll/PRMenu.png"},
        new MenuItem
        {
            MenuItemId = 129, DisplayName = "Payroll Post", MenuIdentifier = 30, MenuCategory = 1,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Payroll/PayrollAdd.png", HelpIndex = 46, VideoUrl = "https://youtu.be/9y_53LuzVMI"
        },
        new MenuItem
        {
            MenuItemId = 130, DisplayName = "Employees", MenuIdentifier = 31, MenuCategory = 2, ParentMenuItem = 29,
            AvailableSecurity = AvailableSecurityBase, BitmapUri = "Payroll/Employee.png", HelpIndex = 43, VideoUrl = "https://youtu.be/W91uzU4vfTw",
        },
        new MenuItem
        {
            MenuItemId = 131, DisplayName = "Payroll Information", MenuIdentifier = 32, MenuCategory = 1,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/eICLY41v2lw", HelpIndex = 44
        },
        new MenuItem
        {
            MenuItemId = 132, DisplayName = "Deduction Address", MenuIdentifier = 33, MenuCategory = 2,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/vti65rfVZzE", HelpIndex = 42
        },
        new MenuItem
        {
            MenuItemId = 133, DisplayName = "Bank Types", MenuIdentifier = 34, MenuCategory = 2, ParentMenuItem = 29,
            AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/qgvALW_HTD0", HelpIndex = 38
        },
        new MenuItem
        {
            MenuItemId = 134, DisplayName = "Deduction Types", MenuIdentifier = 35, MenuCategory = 2,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 39, VideoUrl = "https://youtu.be/FMD0dru-AqI"
        },
        new MenuItem
        {
            MenuItemId = 135, DisplayName = "Payroll Types", MenuIdentifier = 36, MenuCategory = 2,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/-l06zyO2UgM", HelpIndex = 41
        },
        new MenuItem
        {
            MenuItemId = 136, DisplayName = "Payroll Year Dates", MenuIdentifier = 37, MenuCategory = 2,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 98, VideoUrl = "https://youtu.be/TqWGyb9xTw4"
        },
        new MenuItem
        {
            MenuItemId = 137, DisplayName = "Quarterly Tax Reports", MenuIdentifier = 38, MenuCategory = 1,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/QjaKFMps5fA", HelpIndex = 1060
        },
        new MenuItem
        {
            MenuItemId = 138, DisplayName = "Payroll Calculation", MenuIdentifier = 39, MenuCategory = 1,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/p9hXIlRei5U", HelpIndex = 48
        },
        new MenuItem
        {
            MenuItemId = 139, DisplayName = "Payroll Fund Breakdown", MenuIdentifier = 40, MenuCategory = 3,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/bS9beDBiXkU", HelpIndex = 99
        },
        new MenuItem
        {
            MenuItemId = 142, DisplayName = "W2 Forms", MenuIdentifier = 43, MenuCategory = 1, ParentMenuItem = 29,
            AvailableSecurity = AvailableSecurityBase, HelpIndex = 58, VideoUrl = "https://youtu.be/s-2BHe4uuQ4"
        },
        new MenuItem
        {
            MenuItemId = 143, DisplayName = "Renumber Payroll Checks", MenuIdentifier = 44, MenuCategory = 3,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 54, VideoUrl = "https://youtu.be/Zim1OGoKfjA"
        },
        new MenuItem
        {
            MenuItemId = 144, DisplayName = "Uncalculate Banks", MenuIdentifier = 45, MenuCategory = 3,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Payroll/PayrollUncalc.png", HelpIndex = 51, VideoUrl = "https://youtu.be/8hz8CZFsL_Y"
        },
        new MenuItem
        {
            MenuItemId = 145, DisplayName = "Uncalculate Payroll Deductions", MenuIdentifier = 46,
            MenuCategory = 3, ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Payroll/PayrollUncalc.png", HelpIndex = 50, VideoUrl = "https://youtu.be/y_tx78e_BUU"
        },
        new MenuItem
        {
            MenuItemId = 146, DisplayName = "Export Pay Stubs", ExecuteCommandLine = "ExportPaystubs",
            MenuIdentifier = 47, MenuCategory = 3, ParentMenuItem = 29, BitmapUri = "Payroll/ExportPaystubs.png", HelpIndex = 240, VideoUrl = "https://youtu.be/WyRl0zRbRRM",
            AvailableSecurity = AvailableSecurityBase
        },
        new MenuItem
        {
            MenuItemId = 147, DisplayName = "Payroll Reports", MenuIdentifier = 48, MenuCategory = 1,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Reports.png", VideoUrl = "https://youtu.be/Lg4xNw8xWbQ", HelpIndex = 1290
        },
        new MenuItem {MenuItemId = 148, DisplayName = "Inventory", MenuIdentifier = 49, MenuCategory = 0, ParentMenuItem = 0, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Inventory/InvMenu.png"},
        new MenuItem
        {
            MenuItemId = 149, DisplayName = "Inventory Post", MenuIdentifier = 50, MenuCategory = 1,
            ParentMenuItem = 49, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Inventory/InventoryPost.png", VideoUrl = "https://youtu.be/eKXV-cLKcCk", HelpIndex = 1012
        },
        new MenuItem
        {
            MenuItemId = 150, DisplayName = "Purchase Orders", MenuIdentifier = 51, MenuCategory = 1,
            ParentMenuItem = 49, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/GKqMuY3FuQE", HelpIndex = 1200
        },
        new MenuItem
        {
            MenuItemId = 151, DisplayName = "Inventory", MenuIdentifier = 52, MenuCategory = 2, ParentMenuItem = 49,
            AvailableSecurity = AvailableSecurityBase, BitmapUri = "Inventory/Inventory.png", HelpIndex = 1011, VideoUrl = "https://youtu.be/xTAjah1oFmg"
        },
        new MenuItem
        {
            MenuItemId = 152, DisplayName = "Restock Inventory Calc", MenuIdentifier = 53, MenuCategory = 1,
            ParentMenuItem = 49, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/uXLIuXIjY7I", HelpIndex = 1190
        },
        new MenuItem
        {
            MenuItemId = 154, DisplayName = "Inventory Reports", MenuIdentifier = 55, MenuCategory = 1,
            ParentMenuItem = 49, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Reports.png", VideoUrl = "https://youtu.be/Lg4xNw8xWbQ", HelpIndex = 1240
        },
        new MenuItem {MenuItemId = 155, DisplayName = "Equipment", MenuIdentifier = 56, MenuCategory = 0, ParentMenuItem = 0, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Equipment/EquMenu.png"},
        new MenuItem
        {
            MenuItemId = 156, DisplayName = "Equipment", MenuIdentifier = 57, MenuCategory = 2, ParentMenuItem = 56,
            AvailableSecurity = AvailableSecurityBase, BitmapUri = "Equipment/Equipment.png", HelpIndex = 1001, VideoUrl = "https://youtu.be/9_z2aq6t3Xg"
        },
        new MenuItem
        {
            MenuItemId = 157, DisplayName = "Pull Down Items", MenuIdentifier = 58, MenuCategory = 2,
            ParentMenuItem = 56, AvailableSecurity = AvailableSecurityBase, BitmapUri = "PickList.png", HelpIndex = 1022, VideoUrl = "https://youtu.be/-L3s3nD20Bo"
        },
        new MenuItem
        {
            MenuItemId = 158, DisplayName = "Update Schedule C Rates", MenuIdentifier = 59, MenuCategory = 2,
            ParentMenuItem = 56, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/vzfFS77_Zsc", HelpIndex = 1340
        },
        new MenuItem
        {
            MenuItemId = 159, DisplayName = "Questionnaire Calc", MenuIdentifier = 60, MenuCategory = 1,
            ParentMenuItem = 56, AvailableSecurity = AvailableSecurityBase, HelpIndex = 1002, VideoUrl = "https://youtu.be/v5USK-CBm_E"
        },
        new MenuItem
        {
            MenuItemId = 161, DisplayName = "Import Fuel Readings", MenuIdentifier = 62, MenuCategory = 3,
            ParentMenuItem = 56, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/u37s9WjdDKo", HelpIndex = 1010
        },
        new MenuItem
        {
            MenuItemId = 162, DisplayName = "Equipment Reports", MenuIdentifier = 63, MenuCategory = 1,
            ParentMenuItem = 56, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Reports.png", VideoUrl = "https://youtu.be/Lg4xNw8xWbQ", HelpIndex = 470
        },
        new MenuItem
        {
            MenuItemId = 163, DisplayName = "Permit Post", MenuIdentifier = 65, MenuCategory = 1,
            ParentMenuItem = 73, AvailableSecurity = AvailableSecurityBase, HelpIndex = 1014, VideoUrl = "https://youtu.be/XNWna4y7w9E"
        },
        new MenuItem {MenuItemId = 164, DisplayName = "Fixed Assets", MenuIdentifier = 67, MenuCategory = 0, ParentMenuItem = 0, AvailableSecurity = AvailableSecurityBase, BitmapUri = "FixedAssets/FAMenu.png"},
        new MenuItem
        {
            MenuItemId = 165, DisplayName = "Fixed Assets", MenuIdentifier = 68, MenuCategory = 2, ParentMenuItem = 67,
            AvailableSecurity = AvailableSecurityBase, HelpIndex = 1006, VideoUrl = "https://youtu.be/WeM5Tec3Jko",
        },
        new MenuItem
        {
            MenuItemId = 166, DisplayName = "Fixed Asset Calculation", MenuIdentifier = 69, MenuCategory = 1,
            ParentMenuItem = 67, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/f9UKNG6MUP0", HelpIndex = 1008
        },
        new MenuItem
        {
            MenuItemId = 168, DisplayName = "Fixed Assets Reports", MenuIdentifier = 71, MenuCategory = 1,
            ParentMenuItem = 67, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Reports.png", VideoUrl = "https://youtu.be/Lg4xNw8xWbQ", HelpIndex = 480
        },
        new MenuItem
        {
            MenuItemId = 169, DisplayName = "ACA Tax Reporting", ExecuteCommandLine = "AcaTaxReporting",
            MenuIdentifier = 72, MenuCategory = 2, ParentMenuItem = 137, HelpIndex = 1140, VideoUrl = "https://youtu.be/clqR9OcC-F4",
            AvailableSecurity = AvailableSecurityBase,
        },
        new MenuItem {MenuItemId = 170, DisplayName = "Tools", MenuIdentifier = 73, MenuCategory = 0, ParentMenuItem = 0, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Tools/ToolsMenu.png"},
        new MenuItem
        {
            MenuItemId = 171, DisplayName = "Repair Tables", MenuIdentifier = 74, MenuCategory = 3,
            ParentMenuItem = 73, AvailableSecurity = AvailableSecurityBase, HelpIndex = 550
        },
        new MenuItem
        {
            MenuItemId = 172, DisplayName = "Call Log", MenuIdentifier = 75, MenuCategory = 1, ParentMenuItem = 20,
            AvailableSecurity = AvailableSecurityBase, HelpIndex = 960, VideoUrl = "https://youtu.be/R5x2kK6R9pI"
        },
        new MenuItem
        {
            MenuItemId = 173, DisplayName = "Security", ExecuteCommandLine = "Security", MenuIdentifier = 76,
            MenuCategory = 2, ParentMenuItem = 73, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/4creEh_sW1A", HelpIndex = 1210
        },
        new MenuItem
        {
            MenuItemId = 174, DisplayName = "Bank Reconciliation", MenuIdentifier = 77, MenuCategory = 1,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/0FczTsLc9wo", HelpIndex = 270
        },
        new MenuItem
        {
            MenuItemId = 175, DisplayName = "Payroll Departments", MenuIdentifier = 78, MenuCategory = 2,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/bVgM_W8tTvU", HelpIndex = 40
        },
        new MenuItem
        {
            MenuItemId = 176, DisplayName = "Cost Of Roads Spread", MenuIdentifier = 79, MenuCategory = 3,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/N8pM121E0JM", HelpIndex = 1000
        },
        new MenuItem
        {
            MenuItemId = 177, DisplayName = "Fringe Benefits Spread", MenuIdentifier = 80, MenuCategory = 3,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, HelpIndex = 1009, VideoUrl = "https://youtu.be/OwM-TBVsHhs"
        },
        new MenuItem
        {
            MenuItemId = 178, DisplayName = "View Current Employee Events", MenuIdentifier = 81, MenuCategory = 3,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 190, VideoUrl = "https://youtu.be/rLJx36FIBsM"
        },
        new MenuItem
        {
            MenuItemId = 179, DisplayName = "Wheel Hour Calculation", MenuIdentifier = 82, MenuCategory = 1,
            ParentMenuItem = 56, AvailableSecurity = AvailableSecurityBase, HelpIndex = 1005, VideoUrl = "https://youtu.be/paPgYx46ujY"
        },
        new MenuItem
        {
            MenuItemId = 181, DisplayName = "Timecard Templates", MenuIdentifier = 84, MenuCategory = 2,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 210, VideoUrl = "https://youtu.be/QcyVRmPAb2Y"
        },

        new MenuItem
        {
            MenuItemId = 183, DisplayName = "Device Manager", MenuIdentifier = 86, MenuCategory = 2,
            ParentMenuItem = 73, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/FCCCwrtOfQQ", HelpIndex = 990
        },
        new MenuItem
        {
            MenuItemId = 184, DisplayName = "Image Manager", MenuIdentifier = 87, MenuCategory = 2,
            ParentMenuItem = 73, HelpIndex = 580, VideoUrl = "https://youtu.be/vfraHJlozBY", AvailableSecurity = AvailableSecurityBase
        },
        new MenuItem
        {
            MenuItemId = 185, DisplayName = "View Time Clock Activity", MenuIdentifier = 88, MenuCategory = 3,
            ParentMenuItem = 29, HelpIndex = 230, VideoUrl = "https://youtu.be/k_5ghXOi0Hs", AvailableSecurity = AvailableSecurityBase,
        },
        new MenuItem {MenuItemId = 186, DisplayName = "Favorites", MenuIdentifier = 89, MenuCategory = 0, ParentMenuItem = 0, AvailableSecurity = AvailableSecurityBase, BitmapUri = "FavMenu.png"},
        new MenuItem
        {
            MenuItemId = 187, DisplayName = "Bank Calculation", MenuIdentifier = 92, MenuCategory = 1,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 49, VideoUrl = "https://youtu.be/ODW6Gxc0twI"
        },
        new MenuItem
        {
            MenuItemId = 188, DisplayName = "Direct Deposit", MenuIdentifier = 93, MenuCategory = 1, ParentMenuItem = 29,
            AvailableSecurity = AvailableSecurityBase, HelpIndex = 52, VideoUrl = "https://youtu.be/AjlOFXd50gE"
        },
        new MenuItem
        {
            MenuItemId = 189, DisplayName = "Call Log Reports", MenuIdentifier = 95, MenuCategory = 1,
            ParentMenuItem = 20, AvailableSecurity = AvailableSecurityBase, HelpIndex = 590, VideoUrl = "https://youtu.be/Lg4xNw8xWbQ"
        },
        new MenuItem
        {
            MenuItemId = 191, DisplayName = "Change Journal Effective Date", MenuIdentifier = 103,
            MenuCategory = 3, ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, HelpIndex = 2015, VideoUrl = "https://youtu.be/-ZI4lVeQ37I"
        },
        new MenuItem
        {
            MenuItemId = 192, DisplayName = "Change Account Number", MenuIdentifier = 104, MenuCategory = 3,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, HelpIndex = 2019, VideoUrl = "https://youtu.be/TAT-YQS9UmU"
        },
        new MenuItem
        {
            MenuItemId = 193, DisplayName = "Change Employee Number", MenuIdentifier = 105, MenuCategory = 3,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 650, VideoUrl = "https://youtu.be/3OqVwJJEUMQ"
        },
        new MenuItem
        {
            MenuItemId = 194, DisplayName = "Zero Fill Employee Numbers", MenuIdentifier = 106, MenuCategory = 3,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 2017, VideoUrl = "https://youtu.be/u2W2WbtBrL8"
        },
        new MenuItem
        {
            MenuItemId = 195, DisplayName = "Change Equipment Code", MenuIdentifier = 107, MenuCategory = 3,
            ParentMenuItem = 56, HelpIndex = 670, VideoUrl = "https://youtu.be/khF2i16OKKc", AvailableSecurity = AvailableSecurityBase,
        },
        new MenuItem
        {
            MenuItemId = 196, DisplayName = "Change Inventory Code", MenuIdentifier = 108, MenuCategory = 3,
            ParentMenuItem = 49, HelpIndex = 680, VideoUrl = "https://youtu.be/pfOJmJT0nUY", AvailableSecurity = AvailableSecurityBase,
        },
        new MenuItem
        {
            MenuItemId = 197, DisplayName = "Change Fixed Asset Code", MenuIdentifier = 109, MenuCategory = 3,
            ParentMenuItem = 67, AvailableSecurity = AvailableSecurityBase, HelpIndex = 660, VideoUrl = "https://youtu.be/ivm47zHrA9U"
        },
        new MenuItem
        {
            MenuItemId = 198, DisplayName = "Empty Budget Journal", MenuIdentifier = 110, MenuCategory = 3,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/NxI6jIWRL-s", HelpIndex = 2016
        },
        new MenuItem
        {
            MenuItemId = 199, DisplayName = "Change Hours Per Day", MenuIdentifier = 111, MenuCategory = 3,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 2018, VideoUrl = "https://youtu.be/0190L-m91ss"
        },
        new MenuItem
        {
            MenuItemId = 200, DisplayName = "Set Inventory Start Information", MenuIdentifier = 112,
            MenuCategory = 3, ParentMenuItem = 49, HelpIndex = 570, VideoUrl = "https://youtu.be/q7I-K-Qu-BE", AvailableSecurity = AvailableSecurityBase,
        },
        new MenuItem
        {
            MenuItemId = 201, DisplayName = "Initialize Overtime", MenuIdentifier = 113, MenuCategory = 3,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 910, VideoUrl = "https://youtu.be/H6KiLB27VwA"
        },
        new MenuItem
        {
            MenuItemId = 202, DisplayName = "Squeeze Journal Numbers", MenuIdentifier = 114, MenuCategory = 3,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, HelpIndex = 730, VideoUrl = "https://youtu.be/YmLVmJ5Nat0"
        },
        new MenuItem
        {
            MenuItemId = 205, DisplayName = "Unpay Invoices", MenuIdentifier = 117, MenuCategory = 3,
            ParentMenuItem = 13, AvailableSecurity = AvailableSecurityBase, HelpIndex = 820, VideoUrl = "https://youtu.be/oo721DTOvZY"
        },
        new MenuItem
        {
            MenuItemId = 206, DisplayName = "FMLA Reporting", MenuIdentifier = 119, MenuCategory = 3, ParentMenuItem = 137,
            AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/0SIrZ3sDuVA", HelpIndex = 1120
        },
        new MenuItem
        {
            MenuItemId = 207, DisplayName = "Drains", MenuIdentifier = 120, MenuCategory = 1, ParentMenuItem = 73,
            AvailableSecurity = AvailableSecurityBase,
        },
        new MenuItem {MenuItemId = 208, DisplayName = "Spread Drain Interest", MenuIdentifier = 121, MenuCategory = 1, ParentMenuItem = 73, AvailableSecurity = AvailableSecurityBase},
        new MenuItem
        {
            MenuItemId = 211, DisplayName = "Funds", MenuIdentifier = 122, MenuCategory = 2, ParentMenuItem = 1,
            AvailableSecurity = AvailableSecurityBase, HelpIndex = 850, VideoUrl = "https://youtu.be/1ege4AAl4aI"
        },
        new MenuItem
        {
            MenuItemId = 214, DisplayName = "Make Deposits", MenuIdentifier = 125, MenuCategory = 1,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/16kJBxmhMTo", HelpIndex = 970
        },
        new MenuItem
        {
            MenuItemId = 215, DisplayName = "Financial Institutions", MenuIdentifier = 126, MenuCategory = 2,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, HelpIndex = 840, VideoUrl = "https://youtu.be/alFfS1RX7xE"
        },
        new MenuItem
        {
            MenuItemId = 216, DisplayName = "Undo Deposits", MenuIdentifier = 127, MenuCategory = 3,
            ParentMenuItem = 1, HelpIndex = 950, VideoUrl = "https://youtu.be/fgQGicw3NdQ", AvailableSecurity = AvailableSecurityBase,
        },
        new MenuItem
        {
            MenuItemId = 217, DisplayName = "Barcode Printers", MenuIdentifier = 128, MenuCategory = 2,
            ParentMenuItem = 73, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/6TBQrRAlo2U", HelpIndex = 980
        },
        new MenuItem
        {
            MenuItemId = 221, DisplayName = "Print Barcode Labels from Postings", MenuIdentifier = 133,
            MenuCategory = 3, ParentMenuItem = 49, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/PoEGLH2QeAQ", HelpIndex = 1040
        },
        new MenuItem {MenuItemId = 225, DisplayName = "Human Resources", MenuIdentifier = 137, MenuCategory = 0, ParentMenuItem = 0, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Payroll/PRMenu.png"},
        new MenuItem
        {
            MenuItemId = 226, DisplayName = "EEO-4 File", MenuIdentifier = 138, MenuCategory = 3, ParentMenuItem = 137,
            AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/xW-HiGg18ok", HelpIndex = 1110
        },
        new MenuItem
        {
            MenuItemId = 228, DisplayName = "Third Party Pay", MenuIdentifier = 140, MenuCategory = 1,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 330, VideoUrl = "https://youtu.be/ToaWdI67Bq8"
        },
        new MenuItem
        {
            MenuItemId = 229, DisplayName = "Road Names", MenuIdentifier = 142, MenuCategory = 2, ParentMenuItem = 20,
            AvailableSecurity = AvailableSecurityBase, HelpIndex = 1080, VideoUrl = "https://youtu.be/hcOrwPOA_rI"
        },
        new MenuItem
        {
            MenuItemId = 230, DisplayName = "Benefits", MenuIdentifier = 144, MenuCategory = 2, ParentMenuItem = 29,
            AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/Yk2KoosmPlg", HelpIndex = 1070
        },
        new MenuItem
        {
            MenuItemId = 231, DisplayName = "Call Log Contacts", MenuIdentifier = 145, MenuCategory = 2,
            ParentMenuItem = 20, AvailableSecurity = AvailableSecurityBase, HelpIndex = 900, VideoUrl = "https://youtu.be/VOxVuP5lR-o"
        },
        new MenuItem
        {
            MenuItemId = 232, DisplayName = "MERS Export File", MenuIdentifier = 147, MenuCategory = 3,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 920, VideoUrl = "https://youtu.be/pWNd4Ix7FKA"
        },
        new MenuItem
        {
            MenuItemId = 233, DisplayName = "Export To Excel", MenuIdentifier = 148, MenuCategory = 3,
            ParentMenuItem = 73, HelpIndex = 119, AvailableSecurity = AvailableSecurityBase,
        },
        new MenuItem
        {
            MenuItemId = 234, DisplayName = "Unimport Timecards", MenuIdentifier = 149, MenuCategory = 3,
            ParentMenuItem = 29, HelpIndex = 930, VideoUrl = "https://youtu.be/WpzcXZopyt4", AvailableSecurity = AvailableSecurityBase,
        },
        new MenuItem
        {
            MenuItemId = 235, DisplayName = "Timecard Permissions", MenuIdentifier = 150, MenuCategory = 2,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 220, VideoUrl = "https://youtu.be/SV4ZDs0Qjek"
        },
        new MenuItem
        {
            MenuItemId = 236, DisplayName = "Import Timecards", MenuIdentifier = 151, MenuCategory = 1,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 200, VideoUrl = "https://youtu.be/fuje1WPCsWg"
        },
        new MenuItem
        {
            MenuItemId = 237, DisplayName = "Mission Square Export File", MenuIdentifier = 152, MenuCategory = 3,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase
        },
        new MenuItem
        {
            MenuItemId = 238, DisplayName = "View Timecards", VideoUrl = "https://youtu.be/D3Oyw0D4STE", MenuIdentifier = 153,
            MenuCategory = 3, ParentMenuItem = 29, HelpIndex = 940, AvailableSecurity = AvailableSecurityBase,
        },
        new MenuItem
        {
            MenuItemId = 239, DisplayName = "Convert Timecards", MenuIdentifier = 154, MenuCategory = 3,
            ParentMenuItem = 73, HelpIndex = 119, AvailableSecurity = AvailableSecurityBase,
        },
        new MenuItem
        {
            MenuItemId = 241, DisplayName = "Clearinghouse File", MenuIdentifier = 156, MenuCategory = 3,
            ParentMenuItem = 137, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/zOJ29Zf85Fo", HelpIndex = 1090
        },
        new MenuItem
        {
            MenuItemId = 242, DisplayName = "Import Barcode Scanner", MenuIdentifier = 157, MenuCategory = 1,
            ParentMenuItem = 49, AvailableSecurity = AvailableSecurityBase, HelpIndex = 860, VideoUrl = "https://youtu.be/Pf-uvDhmHBw"
        },
        new MenuItem
        {
            MenuItemId = 243, DisplayName = "Test Journal Lock", MenuIdentifier = 158, MenuCategory = 1,
            ParentMenuItem = 73, AvailableSecurity = AvailableSecurityBase, Debug = 1
        },
        new MenuItem
        {
            MenuItemId = 244, DisplayName = "Authorization Zones", MenuIdentifier = 159, MenuCategory = 2,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 870, VideoUrl = "https://youtu.be/RaL40ARkCJM"
        },
        new MenuItem
        {
            MenuItemId = 245, DisplayName = "Equipment Groups", MenuIdentifier = 160, MenuCategory = 2,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 890, VideoUrl = "https://youtu.be/fGQGdjDDW0w"
        },
        new MenuItem
        {
            MenuItemId = 247, DisplayName = "Financials", MenuIdentifier = 162, MenuCategory = 2, ParentMenuItem = 1,
            AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/vbB9bTA5-kw", HelpIndex = 610
        },
        new MenuItem
        {
            MenuItemId = 248, DisplayName = "Financial Statements", MenuIdentifier = 96, MenuCategory = 3,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/XR89maMDCRI", HelpIndex = 560
        },
        new MenuItem
        {
            MenuItemId = 249, DisplayName = "1099 Forms", MenuIdentifier = 118, MenuCategory = 1,
            ParentMenuItem = 13, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/LQHE0VXyHVc", HelpIndex = 630
        },
        new MenuItem
        {
            MenuItemId = 250, DisplayName = "Act 51", MenuIdentifier = 163, MenuCategory = 3, ParentMenuItem = 1,
            AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/3nbgh1COM0E", HelpIndex = 1260
        },
        new MenuItem
        {
            MenuItemId = 251, DisplayName = "Account Utilities", MenuIdentifier = 164, MenuCategory = 3, ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, Debug = 1
        },
        new MenuItem
        {
            MenuItemId = 254, DisplayName = "SSN Verify", MenuIdentifier = 167, MenuCategory = 3, ParentMenuItem = 29,
            AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/eyF7jLITDbg", HelpIndex = 1050
        },
        new MenuItem
        {
            MenuItemId = 255, DisplayName = "TIN Verify", MenuIdentifier = 168, MenuCategory = 3, ParentMenuItem = 13,
            AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/J0AK41H4IHA", HelpIndex = 1160
        },
        new MenuItem
        {
            MenuItemId = 256, DisplayName = "ACA Corrections", MenuIdentifier = 169, MenuCategory = 3,
            ParentMenuItem = 137, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/Kr1AoWx4mBo", HelpIndex = 1130
        },
        new MenuItem
        {
            MenuItemId = 257, DisplayName = "Human Resources Reports", ExecuteCommandLine = "Reports",
            MenuIdentifier = 170, MenuCategory = 1, ParentMenuItem = 137, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Reports.png", VideoUrl = "https://youtu.be/Lg4xNw8xWbQ",
            HelpIndex = 1150
        },
        new MenuItem
        {
            MenuItemId = 258, DisplayName = "Employee Comp Package", MenuIdentifier = 171, MenuCategory = 2,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 1270, VideoUrl = "https://youtu.be/Xm_WyuuqUtk"
        },
        new MenuItem
        {
            MenuItemId = 259, DisplayName = "Clear Control Locks", MenuIdentifier = 155,
            MenuCategory = 3, ParentMenuItem = 73, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/CwrXniortyY", HelpIndex = 1220
        },
        new MenuItem
        {
            MenuItemId = 260, DisplayName = "Print Barcode Labels", MenuIdentifier = 172, MenuCategory = 3,
            ParentMenuItem = 49, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/5p3Gyo2mgHg", HelpIndex = 1030
        },
        new MenuItem
        {
            MenuItemId = 261, DisplayName = "Supervisors", MenuIdentifier = 173, MenuCategory = 2,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 880, VideoUrl = "https://youtu.be/SPoqV5_QBDc"
        },
        new MenuItem
        {
            MenuItemId = 262, DisplayName = "Financial Statements", MenuIdentifier = 175, MenuCategory = 3,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, Debug = 1
        },
        new MenuItem
        {
            MenuItemId = 263, DisplayName = "Uncalculate Fixed Assets", MenuIdentifier = 176, MenuCategory = 3,
            ParentMenuItem = 67, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/t2mtaUuZhqU", HelpIndex = 750
        },
        new MenuItem
        {
            MenuItemId = 264, DisplayName = "Work Orders", MenuIdentifier = 177, MenuCategory = 2,
            ParentMenuItem = 56, AvailableSecurity = AvailableSecurityBase, HelpIndex = 2010, VideoUrl = "https://youtu.be/1lPTqQTN3MM"
        },
        new MenuItem
        {
            MenuItemId = 265, DisplayName = "Financials", MenuIdentifier = 178, MenuCategory = 2, ParentMenuItem = 1,
            AvailableSecurity = AvailableSecurityBase, Debug = 1
        },
        new MenuItem
        {
            MenuItemId = 266, DisplayName = "Purchase Order Address", MenuIdentifier = 179, MenuCategory = 2,
            ParentMenuItem = 49, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/YQ8E8QoBJ2g", HelpIndex = 1180
        },
        new MenuItem
        {
            MenuItemId = 267, DisplayName = "Print Purchase Orders", MenuIdentifier = 180, MenuCategory = 3,
            ParentMenuItem = 49, VideoUrl = "https://youtu.be/v-LrSnIECyw", AvailableSecurity = AvailableSecurityBase, HelpIndex = 1170
        },
        new MenuItem
        {
            MenuItemId = 268, DisplayName = "Document Management", MenuIdentifier = 186, MenuCategory = 3,
            ParentMenuItem = 49, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/WzSfhGqAVBc", HelpIndex = 760
        },
        new MenuItem
        {
            MenuItemId = 269, DisplayName = "Document Management", MenuIdentifier = 184, MenuCategory = 3,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/WzSfhGqAVBc", HelpIndex = 760, Debug = 1
        },
        new MenuItem
        {
            MenuItemId = 270, DisplayName = "Document Management", MenuIdentifier = 182, MenuCategory = 3,
            ParentMenuItem = 56, VideoUrl = "https://youtu.be/WzSfhGqAVBc", AvailableSecurity = AvailableSecurityBase, HelpIndex = 760
        },
        new MenuItem
        {
            MenuItemId = 271, DisplayName = "Document Management", MenuIdentifier = 185, MenuCategory = 3,
            ParentMenuItem = 137, VideoUrl = "https://youtu.be/WzSfhGqAVBc", AvailableSecurity = AvailableSecurityBase, Debug = 1, HelpIndex = 760
        },
        new MenuItem
        {
            MenuItemId = 272, DisplayName = "Document Management", VideoUrl = "https://youtu.be/WzSfhGqAVBc", MenuIdentifier = 187,
            MenuCategory = 3, ParentMenuItem = 13, AvailableSecurity = AvailableSecurityBase, HelpIndex = 760
        },
        new MenuItem
        {
            MenuItemId = 273, DisplayName = "Document Management", VideoUrl = "https://youtu.be/WzSfhGqAVBc", MenuIdentifier = 188,
            MenuCategory = 3, ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, HelpIndex = 760
        },
        new MenuItem
        {
            MenuItemId = 274, DisplayName = "Document Management", MenuIdentifier = 183, MenuCategory = 3,
            ParentMenuItem = 67, VideoUrl = "https://youtu.be/WzSfhGqAVBc", AvailableSecurity = AvailableSecurityBase, HelpIndex = 760
        },
        new MenuItem
        {
            MenuItemId = 275, DisplayName = "Document Management", VideoUrl = "https://youtu.be/WzSfhGqAVBc",
            MenuIdentifier = 181, MenuCategory = 3, ParentMenuItem = 20, AvailableSecurity = AvailableSecurityBase, HelpIndex = 760
        },
        new MenuItem
        {
            MenuItemId = 276, DisplayName = "Employee W4", MenuIdentifier = 189, MenuCategory = 2,
            ParentMenuItem = 137, AvailableSecurity = AvailableSecurityBase, Debug = 1
        },
        new MenuItem
        {
            MenuItemId = 277, DisplayName = "Create ACH File", MenuIdentifier = 190, MenuCategory = 1,
            ParentMenuItem = 13, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/V4SLlxUIhKg", HelpIndex = 740
        },
        new MenuItem
        {
            MenuItemId = 278, DisplayName = "Export Vendor Payments", MenuIdentifier = 191, MenuCategory = 3,
            ParentMenuItem = 13, AvailableSecurity = AvailableSecurityBase, HelpIndex = 1300, VideoUrl = "https://youtu.be/-O7SRL3LKMk"
        },
        new MenuItem
        {
            MenuItemId = 279, DisplayName = "Change Act 51 Assignments", MenuIdentifier = 192, MenuCategory = 3,
            ParentMenuItem = 73, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/UDwZzRdEZr4", HelpIndex = 1250
        },
        new MenuItem
        {
            MenuItemId = 280, DisplayName = "Meter Readings", MenuIdentifier = 193, MenuCategory = 2,
            ParentMenuItem = 56, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/xypE9iMDg0I", HelpIndex = 1320
        },
        new MenuItem
        {
            MenuItemId = 281, DisplayName = "Preventive Maintenance", MenuIdentifier = 194, MenuCategory = 2,
            ParentMenuItem = 56, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/qblFFBvbiDY", HelpIndex = 1330
        },
        new MenuItem
        {
            MenuItemId = 281, DisplayName = "Schedule Maintenance", MenuIdentifier = 195, MenuCategory = 1,
            ParentMenuItem = 56, AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/rU2jRvMVK1c", HelpIndex = 1310
        },
        new MenuItem
        {
            MenuItemId = 282, DisplayName = "Payroll Adjustments", MenuIdentifier = 197, MenuCategory = 3,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, Debug = 1, HelpIndex = 2012
        },
        new MenuItem
        {
            MenuItemId = 283, DisplayName = "Invoice Post", MenuIdentifier = 21, MenuCategory = 1, ParentMenuItem = 20,
            AvailableSecurity = AvailableSecurityBase, VideoUrl = "https://youtu.be/Esf7dYYk67A", HelpIndex = 1101
        },
        new MenuItem
        {
            MenuItemId = 284, DisplayName = "Assign Vehicles to FMP", MenuIdentifier = 199, MenuCategory = 3,
            ParentMenuItem = 56, AvailableSecurity = AvailableSecurityBase, HelpIndex = 1350, VideoUrl = "https://youtu.be/EOb54PqP8k8"
        },
        new MenuItem
        {
            MenuItemId = 285, DisplayName = "Repair GL Post Control Tables", MenuIdentifier = 116,
            MenuCategory = 3, ParentMenuItem = 73, AvailableSecurity = AvailableSecurityBase, HelpIndex = 620
        },
        new MenuItem
        {
            MenuItemId = 286, DisplayName = "New State Trunkline Update", MenuIdentifier = 200, MenuCategory = 1,
            ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, HelpIndex = 1019, Debug = 1
        },
        new MenuItem
        {
            MenuItemId = 287, DisplayName = "New State Trunkline Year End Adjustment", MenuIdentifier = 201,
            MenuCategory = 1, ParentMenuItem = 1, AvailableSecurity = AvailableSecurityBase, Debug = 1, HelpIndex = 140,
        },
        new MenuItem
        {
            MenuItemId = 288, DisplayName = "Legacy Payables Post", MenuIdentifier = 202, MenuCategory = 1,
            ParentMenuItem = 13, AvailableSecurity = AvailableSecurityBase, HelpIndex = 31
        },
        new MenuItem
        {
            MenuItemId = 289, DisplayName = "MyWork Reports", MenuIdentifier = 203, MenuCategory = 1,
            ParentMenuItem = 29, AvailableSecurity = AvailableSecurityBase, BitmapUri = "Reports.png", VideoUrl = "https://youtu.be/Lg4xNw8xWbQ", HelpIndex = 1290
        },
    };

    /// <summary>
    /// Favourites are ordered by their source module's name first and then by their own name. A
    /// null menu leaves everything unchanged.
    /// </summary>
    public static void SortFavoriteMenuItems(ref MenuItem favMenu)
    {
        // The parameter is passed by ref, but only favMenu.MenuItems is reassigned. The caller's
        // variable keeps pointing at the same MenuItem afterwards.
        if (favMenu == null) return;
        // MenuItems is replaced with a new collection rather than sorted in place, so code still
        // holding the old collection does not see the new order. OrderBy is stable, so entries
        // with equal module and display names keep their earlier order. A null
        // MenuParentDescription sorts before any name. For example, favourites from Customers and
        // Payroll sort around Custom Reports, whose parent text is "Favorites": Customers, then
        // Favorites, then Payroll.
        favMenu.MenuItems = favMenu.MenuItems.OrderBy(mnItem => mnItem.MenuParentDescription)
            .ThenBy(mnItem => mnItem.DisplayName).ToWahooObservableCollection();
    }

    /// <summary>
    /// menuitem is expected to be an entry from the user's built menu; its ParentMenuItem and
    /// rights are copied into the favourite. Nothing checks whether the identifier is already a
    /// favourite, so calling this twice for one entry adds two copies and writes two rows.
    /// </summary>
    public static async Task AddFavoritesAsync(MenuItem menuitem, ISqlInterfaceCalls wahooConnection)
    {
        // Favourites can only be added when the user's current menu has the Favourites module.
        var favoritesMenu = StaticCode.UserMenuList.FirstOrDefault(me => me.MenuIdentifier == (int)MenuId.Favorites);
        // Without a Favourites module, the method returns before the entry, the menu or the
        // database is touched.
        if (favoritesMenu == null) return;
        // The copy points at Favourites as its parent. It keeps the original parent in
        // OriginalMenuItemParent and takes its rights from the entry as it is now.
        var favMenuItem = new MenuItem { DisplayName = menuitem.DisplayName, MenuCategory = menuitem.MenuCategory, MenuIdentifier = menuitem.MenuIdentifier, OriginalMenuItemParent = menuitem.ParentMenuItem, ShowAddFavorites = false, ShowRemoveFavorites = true, ExecuteCommandLine = string.Empty, CanChange = menuitem.CanChange, CanDelete = menuitem.CanDelete, VideoUrl = menuitem.VideoUrl, HelpIndex = menuitem.HelpIndex, ParentMenuItem = favoritesMenu.MenuIdentifier, MenuParentDescription = StaticCode.UserMenuList.FirstOrDefault(men => men.MenuIdentifier == menuitem.ParentMenuItem)?.DisplayName };
        // The copy appears in the menu before the database write. If the write throws, it stays
        // visible for this session but is not reloaded by the next GetUserMenuListAsync.
        favoritesMenu.MenuItems.Add(favMenuItem);
        // The flag is set on the instance passed in, which is the entry shown under its own
        // module.
        menuitem.IsFavorite = true;
        // The table uses the caller's connection. The finally block below disposes only the table
        // wrapper.
        var usersFavoriteMenuTable = new WahooTable<UsersFavoriteMenu>(wahooConnection);
        try
        {
            // The filter matches no stored user, so the table gets its columns without loading
            // existing rows. UpdateAsync then writes only the new row.
            await usersFavoriteMenuTable.PrepareWahooQueryOnly($"SELECT * FROM UsersFavoriteMenu WHERE UserIdentifier = -1");
            // Only the identifier and user are set on the new row, so UserSortOrder keeps the row
            // type's default.
            var row = usersFavoriteMenuTable.NewRow();
            // This is the value GetUserMenuListAsync later compares against the MenuIdentifier of
            // each permitted child.
            row.FavMenuItemIdentifier = menuitem.MenuIdentifier;
            // The row is stored under StaticData.GaltezaUserId, not under a parameter.
            // GetUserMenuListAsync loads favourites by its userId argument, so the favourite only
            // comes back when the two name the same user.
            row.UserIdentifier = StaticData.GaltezaUserId;
            // UpdateAsync writes the pending new row through the prepared table.
            await usersFavoriteMenuTable.UpdateAsync();
            // Sorting runs after the row is saved. If the save throws, the favourite stays in the
            // menu unsorted, and the table is still disposed in finally.
            SortFavoriteMenuItems(ref favoritesMenu);
        }
        finally
        {
            // The table is disposed whether the query, the insert or the sort throws.
            usersFavoriteMenuTable?.Dispose();
        }
    }

    /// <summary>
    /// menuitem should be the copy shown under Favourites, because its OriginalMenuItemParent is
    /// used to find the original entry. The in-memory removal is by reference, so a different
    /// instance with the same identifier is not removed from Favourites. The three lists are other
    /// views that may also show the favourite.
    /// </summary>
    public static async Task RemoveFavoritesAsync(MenuItem menuitem, SynchronizedObservableCollection<MenuItem> postingMenuList, SynchronizedObservableCollection<MenuItem> maintenanceMenuList, SynchronizedObservableCollection<MenuItem> utilitiesMenuList, ISqlInterfaceCalls wahooConnection)
    {
        var userMenuList = StaticCode.UserMenuList;
        var favoritesMenu = userMenuList.FirstOrDefault(me => me.MenuIdentifier == (int)MenuId.Favorites);
        // Without a Favourites module, nothing is changed in memory or in the database.
        if (favoritesMenu == null) return;
        // The in-memory entry is removed before the database delete. A failed delete still leaves
        // it out of the menu until the menu is rebuilt.
        favoritesMenu.MenuItems.Remove(menuitem);
        // Only top-level modules are searched for the original parent. For example, a favourite
        // copied from Payroll Post has OriginalMenuItemParent 29, so the Payroll module is found
        // and its children are searched for identifier 30.
        var originalParent = StaticCode.UserMenuList.FirstOrDefault(me => me.MenuIdentifier == menuitem.OriginalMenuItemParent);
        // When the parent or the child is no longer in the current menu, originalEntry is null,
        // and only the favourite and its stored row are removed.
        var originalEntry = originalParent?.MenuItems.FirstOrDefault(mee => mee.MenuIdentifier == menuitem.MenuIdentifier);
        // Clears the flag on the original entry, so the add-to-favourites option applies to it
        // again.
        if (originalEntry != null) originalEntry.IsFavorite = false;
        // The table is created on the caller's connection and disposed in the finally block below.
        var usersFavoriteMenuTable = new WahooTable<UsersFavoriteMenu>(wahooConnection);
        try
        {
            // The query is built by interpolating two integers, the global user id and the entry's
            // MenuIdentifier. The nested interpolation still produces one plain SQL string.
            await usersFavoriteMenuTable.PrepareWahooQueryAndReadResults($"{$"SELECT * FROM {UsersFavoriteMenu.TableName} WHERE UserIdentifier = {StaticData.GaltezaUserId}"} AND FavMenuItemIdentifier = {menuitem.MenuIdentifier}");
            // If duplicate rows exist for the same user and identifier, only the first one is
            // deleted. Any others keep the favourite coming back on the next menu build.
            var sqlFavItem = usersFavoriteMenuTable.Rows.FirstOrDefault();
            // When no stored row matches, nothing is deleted. sqlFavItem then stays null, and the
            // Equals checks below match nothing, so the three lists are left untouched.
            if (sqlFavItem != null) usersFavoriteMenuTable.DeleteRow(sqlFavItem);
            // UpdateAsync runs even when no row was deleted. In that case it has no pending change
            // to write.
            await usersFavoriteMenuTable.UpdateAsync();
            // Any copy of the favourite shown in the posting, maintenance or utilities lists is
            // removed as well.
            var sqlPostingFavItem = postingMenuList.FirstOrDefault(rt => rt.MenuIdentifier.Equals(sqlFavItem?.FavMenuItemIdentifier));
            // Matching uses the stored FavMenuItemIdentifier through int.Equals(object). Only the
            // first match in each list is removed.
            if (sqlPostingFavItem != null) postingMenuList.Remove(sqlPostingFavItem);
            var sqlMaintenanceFavItem = maintenanceMenuList.FirstOrDefault(rt => rt.MenuIdentifier.Equals(sqlFavItem?.FavMenuItemIdentifier));
            if (sqlMaintenanceFavItem != null) maintenanceMenuList.Remove(sqlMaintenanceFavItem);
            var sqlUtilitiesFavItem = utilitiesMenuList.FirstOrDefault(rt => rt.MenuIdentifier.Equals(sqlFavItem?.FavMenuItemIdentifier));
            if (sqlUtilitiesFavItem != null) utilitiesMenuList.Remove(sqlUtilitiesFavItem);
            // The Favourites children are re-sorted after the removal, which replaces the
            // MenuItems collection as described on SortFavoriteMenuItems.
            SortFavoriteMenuItems(ref favoritesMenu);
        }
        finally
        {
            // The table is disposed even when the query, the delete or the list updates throw.
            usersFavoriteMenuTable?.Dispose();
        }
    }

    /// <summary>
    /// This builds one user's menu. Permission bytes select the entries and set their change and
    /// delete rights, license filtering is applied, and the user's stored favourites are loaded.
    /// </summary>
    public static async Task<SynchronizedObservableCollection<MenuItem>> GetUserMenuListAsync(ISqlInterfaceCalls connection, byte[] permissions, int userId)
    {
        // The granted identifiers are worked out once here and then checked against every
        // flattened entry below.
        var inStringList = BuildMenuIdentifierStringList(permissions);
        // GetList has already removed debug entries and applied licenses, so the tree arriving
        // here can only shrink further.
        var menuList = GetList();
        // list holds only the top-level modules that GetList returned. Their MenuItems are rebuilt
        // below from the filtered flat list.
        var list = menuList.ToList();
        // filter each query to only those allowed to the user
        var menuAll = list.FlattenHierarchy(_ => true, n => n.MenuItems).ToList();
        // Drops every entry whose identifier is not granted. The top-level modules kept in list
        // are not checked here. They are removed further down only when none of their children
        // survive.
        menuAll.RemoveAll(a => !inStringList.Exists(b => a.MenuIdentifier == Convert.ToInt32(b)));
        // Licensing is applied again, now over only the permitted entries. The loop below reads
        // from menuAll itself.
        LicenseController.ApplyLicenses(menuAll.ToWahooObservableCollection());
        foreach (var item in list)
        {
            // The children linked by GetList are discarded. Only permitted entries whose
            // ParentMenuItem is this module are attached again, so deeper levels are not kept.
            item.MenuItems.Clear();
            // Where is lazy, and AddRange enumerates it once while menuAll is no longer changing.
            var itemsOnMenu = menuAll.Where(mm => mm.ParentMenuItem.Equals(item.MenuIdentifier));
            item.MenuItems.AddRange(itemsOnMenu);
            // A module with no permitted children skips the rights step. The RemoveAll below then
            // drops it, unless it is Favourites.
            if (item.MenuItems.Count == 0) continue;

            // Every surviving child is marked as one that can be added to favourites. Its rights
            // are reset from the permission byte each time the menu is built.
            foreach (var enitem in item.MenuItems)
            {
                // The byte index is MenuIdentifier - 1, the same position
                // BuildMenuIdentifierStringList tested. The item only got past the filter above if
                // its identifier is at most permissions.Length, so this index stays inside the
                // array.
                var accessPermission = (AccessPermission)permissions[enitem.MenuIdentifier - 1];
                // The whole byte is cast, so the bits that mean change or delete are fixed by
                // AccessPermission. The grant test in BuildMenuIdentifierStringList only looked at
                // the low four bits.
                enitem.CanChange = accessPermission.HasFlag(AccessPermission.Change);
                enitem.CanDelete = accessPermission.HasFlag(AccessPermission.Delete);
                // Every permitted child offers add-to-favourites, including ones already saved.
                // IsFavorite is set later only for those found among the stored rows.
                enitem.ShowAddFavorites = true;
                enitem.ShowRemoveFavorites = false;
            }
        }

        // A module left with no permitted children is dropped. Favourites (89) is kept even when
        // empty, because saved favourites and Custom Reports are added to it below.
        list.RemoveAll(mnu => mnu.MenuItems.Count == 0 && mnu.MenuIdentifier != (int)MenuId.Favorites);

        // The table uses the caller's connection and is disposed in the finally block whether the
        // load succeeds or not.
        var usersFavoriteMenuTable = new WahooTable<UsersFavoriteMenu>(connection);
        // ReSharper disable once UseAwaitUsing
        try
        {
            // Favourites are loaded for the userId argument. The rows come back in whatever order
            // the database returns them, and the sort below fixes the displayed order.
            await usersFavoriteMenuTable.PrepareWahooQueryAndReadResults($"{$"select * from {UsersFavoriteMenu.TableName} where UserIdentifier = {userId}"}");
            // favoritesMenu is null when Favourites did not survive GetList's filtering. Saved
            // favourites then still mark their originals IsFavorite, but no copies are shown.
            var favoritesMenu = list.FirstOrDefault(fd => fd.MenuIdentifier == (int)MenuId.Favorites);
            foreach (var item in usersFavoriteMenuTable.Rows)
            {
                // Only the direct children of the remaining modules are searched. A saved
                // favourite whose entry was filtered out, or is no longer in the fixed list, is
                // skipped silently.
                var allMenuItem = list.Select(it => it.MenuItems.FirstOrDefault(menuData => menuData.MenuIdentifier == item.FavMenuItemIdentifier)).FirstOrDefault(menItem => menItem != null);
                // For example, a stored identifier of 158 is skipped, because that entry has Debug
                // 1 and GetList always removes it.
                if (allMenuItem == null) continue;
                // Favourite copies take their change and delete rights from the permitted entry,
                // so a favourite never grants more than the original entry. OriginalMenuItemParent
                // lets RemoveFavoritesAsync find the original again and clear its IsFavorite flag.
                var favMenuItem = new MenuItem { DisplayName = allMenuItem.DisplayName, MenuCategory = allMenuItem.MenuCategory, MenuIdentifier = allMenuItem.MenuIdentifier, OriginalMenuItemParent = allMenuItem.ParentMenuItem, ShowAddFavorites = false, ShowRemoveFavorites = true, ExecuteCommandLine = string.Empty, CanChange = allMenuItem.CanChange, CanDelete = allMenuItem.CanDelete, UserSortOrder = item.UserSortOrder, MenuParentDescription = list.FirstOrDefault(men => men.MenuIdentifier == allMenuItem.ParentMenuItem)?.DisplayName, VideoUrl = allMenuItem.VideoUrl, HelpIndex = allMenuItem.HelpIndex };
                // The original entry is marked so the menu can treat it as already saved.
                allMenuItem.IsFavorite = true;
                // Duplicate stored rows for one identifier produce duplicate copies here, one per
                // row.
                favoritesMenu?.MenuItems.Add(favMenuItem);
            }

            // add custom reports
            var customReport = new MenuItem { DisplayName = "Custom Reports", MenuCategory = 1, MenuIdentifier = (int)MenuId.CustomReports, OriginalMenuItemParent = 0, ShowAddFavorites = false, ShowRemoveFavorites = false, ExecuteCommandLine = string.Empty, CanChange = true, CanDelete = true, MenuParentDescription = "Favorites", HelpIndex = 26 };
            // Custom Reports is added on every build, with change and delete always allowed
            // regardless of the permission bytes. It offers neither add nor remove, so the
            // favourite methods are never called for it from the menu.
            favoritesMenu?.MenuItems.Add(customReport);
            // UserSortOrder is copied onto each favourite, but this sort uses only the module and
            // display names, so stored order has no effect on what is shown.
            SortFavoriteMenuItems(ref favoritesMenu);

            // The returned collection contains the surviving modules in GetList's order, with
            // Favourites first when it is present.
            return list.ToWahooObservableCollection();
        }
        finally
        {
            // The table is disposed after the return value is built, and also when loading or
            // building throws.
            usersFavoriteMenuTable?.Dispose();
        }
    }

    /// <summary>
    /// This returns the full unfiltered menu without Favourites, for use in permission setup.
    /// </summary>
    public static SynchronizedObservableCollection<MenuItem> GetMenuListForSecurity()
    {
        // This is every entry regardless of the user's permission bytes, but debug, beta and
        // license filtering in GetList still apply.
        var menuList = GetList();
        var favoritesMenu = menuList.FirstOrDefault(fd => fd.MenuIdentifier == (int)MenuId.Favorites);
        // Only the Favourites module is removed, so every other module keeps its children as
        // GetList linked them.
        if (favoritesMenu != null) menuList.Remove(favoritesMenu);
        // A fresh tree is returned on every call, so changes made while editing permissions do not
        // reach any user's built menu.
        return menuList;
    }

    /// <summary>
    /// Full control on a module cascades to all of its direct children. Clearing it removes view,
    /// change and delete from every child.
    /// </summary>
    public static void ChangeMenuItemFullControl(MenuItem item)
    {
        // Only the module's direct children change; the module's own rights and any deeper levels
        // are left as they are. The branch simply follows the current HasFullControl value, so
        // this should be called after that value has been changed.
        if (item.HasFullControl)
        {
            // Each child gets view, change and delete together.
            foreach (var it in item.MenuItems)
            {
                it.CanChange = true;
                it.CanDelete = true;
                it.CanView = true;
            }
        }
        else
        {
            // Each child loses view, change and delete together, whatever each one had before.
            foreach (var it in item.MenuItems)
            {
                it.CanChange = false;
                it.CanDelete = false;
                it.CanView = false;
            }
        }
    }

    /// <summary>
    /// Only the first two levels of the current user's menu are searched. Returns null when the
    /// identifier is not shown to this user.
    /// </summary>
    public static string? GetMenuItemDisplayName(int menuId)
    {
        // The search walks the modules in the order of StaticCode.UserMenuList and returns the
        // first child that matches. Module identifiers themselves are never matched, so asking for
        // 29 returns null even when Payroll is shown.
        foreach (var mItem in StaticCode.UserMenuList)
        {
            foreach (var data in mItem.MenuItems)
            {
                // A favourite copy under Favourites has the same identifier and display name as
                // its original, so the result is the same whichever one is found first.
                if (data.MenuIdentifier == menuId)
                {
                    return data.DisplayName;
                }
            }
        }

        // This is also returned when StaticCode.UserMenuList is empty or has no children.
        return null;
    }
}
