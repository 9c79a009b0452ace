using System.Reflection;
using CogUiFramework.CogUiBase.CogWindow;
using CommunityToolkit.Mvvm.Messaging;
using Galteza.Data.Tables;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Common;
using WelraBex.Modules.Tools;
using Xunit;

namespace Program.Tests.EquipmentTools;

/// <summary>
/// Device manager (Tools): deactivating a device's product saves the device, then stores the
/// product inactive with its device registration (guid and date) cleared. Image manager (Tools):
/// saving an existing image with only a new password keeps its stored full image; images picked for a
/// new image and then taken out, browsed over or cancelled are not saved; a category change hides its
/// busy indicator, also when it is set back to none or its list fails to load. Clear control
/// locks (Tools): unlocking Pay Invoices also clears the payments it had staged.
/// </summary>
public class DeviceProductTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public DeviceProductTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task Deactivating_a_product_stores_it_inactive_and_unregistered()
    {
        using var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync("CREATE TABLE GALTEZADevices (DeviceID INTEGER PRIMARY KEY AUTOINCREMENT, DeviceName NVARCHAR(50))");
        await conn.ExecuteNonQueryAsync("CREATE TABLE GALTEZADeviceProduct (ID INTEGER PRIMARY KEY AUTOINCREMENT, DeviceGuid UNIQUEIDENTIFIER, " +
            "ProductActive BIT, DeviceCode NVARCHAR(4), RegistrationDate DATETIME, ProductID SMALLINT, DeviceID INT)");
        // The name the reload reads the products by.
        await conn.ExecuteNonQueryAsync("CREATE VIEW pfadeviceproduct AS SELECT * FROM GALTEZADeviceProduct");
        await conn.ExecuteNonQueryAsync("INSERT INTO GALTEZADevices (DeviceName) VALUES ('Garage clock')");
        await conn.ExecuteNonQueryAsync("INSERT INTO GALTEZADeviceProduct (DeviceGuid, ProductActive, DeviceCode, RegistrationDate, ProductID, DeviceID) " +
            "VALUES ('6f9619ff-8b86-d011-b42d-00c04fc964ff', 1, '1234', '2026-03-02', 1, 1)");

        // What OnLoadedAsync does (its base needs a window): the device table, then the refresh; the
        // window's grid would then select the device.
        var vm = new DevicesViewModel { WahooConnection = conn, State = "Search" };
        vm.WahooTableConfiguration((WahooTable<GALTEZADevices>)typeof(DevicesViewModel)
            .GetField("_galtezaDeviceTable", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(vm)!);
        ShownMessages.Capture = [];
        await vm.OnRefreshAsync(false);
        vm.CurrentItem = vm.GridItemsSource.Cast<GALTEZADevices>().Single();
        await DispatcherWork.Idle();

        await vm.DeactivateDeviceProductCommand.ExecuteAsync(vm.CurrentItem.GaltezaDeviceProductTable!.Rows.Single());

        using var stored = new WahooTable<GALTEZADeviceProduct>(conn);
        await stored.PrepareWahooQueryAndReadResults("select * from GALTEZADeviceProduct");
        Assert.True(stored.Rows.Single() is { ProductActive: false, DeviceGuid: null, RegistrationDate: null });
        Assert.Equal(["The changes made to this Device have been saved successfully."], ShownMessages.Capture);
    }

    [Fact]
    public async Task Saving_an_existing_image_with_a_new_password_keeps_its_full_image()
    {
        using var conn = _portal.Connect();
        var vm = await ImageManagerOnOther(conn);
        // The image picked and the new image window opened on it, its password changed and saved.
        vm.SelectedImageCategory = vm.AvailableImageCategoryTable!.Rows.Single();
        vm.NewImageWindowLoaded();
        vm.ImagePassword = "new";
        ShownMessages.Capture = [];
        await vm.ButtonPressedCommand.ExecuteAsync("SaveImage");

        using var stored = new WahooTable<Graphics>(conn);
        await stored.PrepareWahooQueryAndReadResults("select * from Graphics");
        Assert.Equal("new", stored.Rows.Single().Password);
        Assert.Equal([1, 2, 3, 4, 5, 6, 7, 8], stored.Rows.Single().Graphic);
        Assert.Equal([9, 9], stored.Rows.Single().Thumbnail);
    }

    [Fact]
    public async Task An_image_taken_out_of_the_new_selection_is_not_saved()
    {
        using var conn = _portal.Connect();
        var vm = await ImageManagerOnOther(conn);
        vm.NewImageWindowLoaded();
        vm.BitImageSelected = PickImage(vm);
        ShownMessages.Capture = [];
        await vm.ButtonPressedCommand.ExecuteAsync("DeleteImageFromSelection");
        await vm.ButtonPressedCommand.ExecuteAsync("SaveImage");

        Assert.Equal(1, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT COUNT(*) FROM Graphics")));
    }

    [Fact]
    public async Task Images_picked_before_browsing_again_are_not_saved()
    {
        using var conn = _portal.Connect();
        var vm = await ImageManagerOnOther(conn);
        vm.NewImageWindowLoaded();
        PickImage(vm);
        // Browsing again, the file dialog here picks no file.
        await vm.ButtonPressedCommand.ExecuteAsync("FindImage");
        ShownMessages.Capture = [];
        await vm.ButtonPressedCommand.ExecuteAsync("SaveImage");

        Assert.Equal(1, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT COUNT(*) FROM Graphics")));
    }

    [Fact]
    public async Task Images_picked_in_a_cancelled_new_image_window_are_not_saved_by_a_later_delete()
    {
        using var conn = _portal.Connect();
        var vm = await ImageManagerOnOther(conn);
        var stored = vm.AvailableImageCategoryTable!.Rows.Single();
        vm.NewImageWindowLoaded();
        PickImage(vm);
        // What the window's Closing does when it is cancelled.
        vm.OnClosing();
        vm.SelectedImageCategory = stored;
        await vm.ButtonPressedCommand.ExecuteAsync("DeleteImage");

        Assert.Equal(0, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT COUNT(*) FROM Graphics")));
    }

    [Fact]
    public async Task Setting_the_category_back_to_none_leaves_no_busy_indicator()
    {
        using var conn = _portal.Connect();
        var vm = await ImageManagerOnOther(conn);
        var busy = WatchBusy(vm);
        Assert.Empty(await AsyncVoidHandlers.Run(() => vm.SelectedCategory = (int)ImageCategories.Other));

        vm.SelectedCategory = 0;

        Assert.Equal(0, busy());
    }

    [Fact]
    public async Task A_failed_item_load_on_a_category_change_is_shown_and_hides_the_busy_indicator()
    {
        using var conn = _portal.Connect();
        var vm = await ImageManagerOnOther(conn);
        var busy = WatchBusy(vm);
        ShownMessages.Capture = [];
        // There is no Equipmen table to read the equipment list from.
        Assert.Empty(await AsyncVoidHandlers.Run(() => vm.SelectedCategory = (int)ImageCategories.Assets));

        Assert.Equal(["There was a problem loading the items for the image category."], ShownMessages.Capture);
        Assert.Equal(0, busy());
    }

    /// <summary>
    /// A Graphics table holding one stored Other image, and the image manager with that category's
    /// images read: what OnLoadedAsync does (its base opens the SQL Server connection), the category
    /// table, then picking the Other category reads its thumbnails.
    /// </summary>
    private static async Task<GaltezaImagesViewModel> ImageManagerOnOther(PortalSqlCalls conn)
    {
        await conn.ExecuteNonQueryAsync("DROP TABLE IF EXISTS Graphics");
        await conn.ExecuteNonQueryAsync("CREATE TABLE Graphics (GraphicID INTEGER PRIMARY KEY AUTOINCREMENT, Graphic VARBINARY(8000), " +
            "Thumbnail VARBINARY(8000), IsHidden BIT, IsCompressed BIT, ImageCategory SMALLINT, Password NVARCHAR(20))");
        using (var graphics = new WahooTable<Graphics>(conn))
        {
            var image = graphics.NewRow();
            image.ImageCategory = (short)ImageCategories.Other;
            image.Password = "old";
            image.Graphic = [1, 2, 3, 4, 5, 6, 7, 8];
            image.Thumbnail = [9, 9];
            await graphics.UpdateAsync();
        }

        var vm = new GaltezaImagesViewModel { WahooConnection = conn, AvailableImageCategoryTable = [] };
        vm.WahooTableConfiguration(vm.AvailableImageCategoryTable);
        await (Task)typeof(GaltezaImagesViewModel).GetMethod("GetAvailableThumbnailImagesForCategory", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(vm, [(int)ImageCategories.Other])!;
        return vm;
    }

    /// <summary>What Find Image does with a picked file (the file dialog here picks none): a new row in the category table and the selection.</summary>
    private static Graphics PickImage(GaltezaImagesViewModel vm)
    {
        var picked = vm.AvailableImageCategoryTable!.NewRow(true);
        picked.ImageCategory = (short)ImageCategories.Other;
        picked.Graphic = [7, 7, 7];
        picked.Thumbnail = [7];
        vm.SelectedImageList.Add(picked);
        return picked;
    }

    /// <summary>The window's busy indicator: how many busy messages are up (ShowBusy adds one, HideBusy takes one, HideBusy(true) all).</summary>
    private Func<int> WatchBusy(GaltezaImagesViewModel vm)
    {
        var up = 0;
        vm.WaitToken = Guid.NewGuid().ToString();
        WeakReferenceMessenger.Default.Register<WaitMessage, string>(this, vm.WaitToken,
            (_, message) => up = message.AddWait ? up + 1 : message.Message == "1" ? 0 : up - 1);
        return () => up;
    }

    [Fact]
    public async Task Unlocking_pay_invoices_clears_its_staged_payments()
    {
        using var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync("CREATE TABLE MenuLockMonitor (MonitorId INTEGER PRIMARY KEY AUTOINCREMENT, MachineName NVARCHAR(50), " +
            "EntryDate DATETIME, MenuId INT, UserId INT)");
        await conn.ExecuteNonQueryAsync("CREATE TABLE Users (UserId INTEGER PRIMARY KEY AUTOINCREMENT, UserName NVARCHAR(50))");
        await conn.ExecuteNonQueryAsync("CREATE TABLE APPay (APPayId INTEGER PRIMARY KEY AUTOINCREMENT, SOEControlNbr INT, VendorCode NVARCHAR(10))");
        await conn.ExecuteNonQueryAsync("INSERT INTO APPay (SOEControlNbr, VendorCode) VALUES (1101, 'ACME'), (1201, 'BOLT')");
        // This user's own Pay Invoices lock on this machine, which a user who is not an administrator may clear.
        await conn.ExecuteNonQueryAsync("INSERT INTO MenuLockMonitor (MachineName, EntryDate, MenuId, UserId) VALUES " +
            $"('{SecurityRepository.GetMachineName()}', '2026-03-02', {(int)MenuId.PayInvoices}, {Galteza.Data.Common.StaticData.GaltezaUserId})");

        // What OnLoadedAsync does (its base opens the SQL Server connection): the lock table, then the menu locks.
        var vm = new ClearControlLocksViewModel { WahooConnection = conn };
        vm.WahooTableConfiguration(vm.MenuLockMonitorTable);
        await (Task)typeof(ClearControlLocksViewModel).GetMethod("LoadMenuLocks", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(vm, [])!;
        vm.SelectedMenuRecord = vm.MenuLockMonitorTable.Rows.Single();
        ShownMessages.Capture = [];

        await vm.UnlockMenuItemsCommand.ExecuteAsync(null);

        Assert.Equal(0, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT COUNT(*) FROM APPay")));
        Assert.Equal(0, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT COUNT(*) FROM MenuLockMonitor")));
    }
}
