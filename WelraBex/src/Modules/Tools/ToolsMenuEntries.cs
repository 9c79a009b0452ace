/*
 * Fills the dispatch map with the Tools module's main-menu entries, pairing each menu id with a
 * target that Window builds from the name of the window class it opens; nameof ties each name to
 * an existing class, so removing a window class breaks the build instead of leaving a stale name.
 */
using Galteza.Data.Tables;
using WelraBex.Modules.Tools;

namespace WelraBex.Common;

/// <summary>
/// The Tools module's main-menu entries (MENU MAP, Tools 73).
/// </summary>
public static partial class MenuDispatchMap
{
    /// <summary>
    /// Each entry is set through the dictionary indexer, so an id already in the map is replaced
    /// rather than raising, and the last assignment for an id wins.
    /// </summary>
    static partial void AddTools(Dictionary<MenuId, MenuTarget> map)
    {
        map[MenuId.ClearControlLocks] = Window(nameof(ClearControlLocksWindow));
        map[MenuId.DeviceManager] = Window(nameof(DevicesWindow));
        map[MenuId.ImageManager] = Window(nameof(ImagesWindow));
        map[MenuId.ManageDrains] = Window(nameof(ManageDrainsWindow));
        map[MenuId.SpreadDrainInterest] = Window(nameof(SpreadDrainInterestWindow));
        map[MenuId.SetupBarcodePrinters] = Window(nameof(BarcodePrinterWindow));
        map[MenuId.ExportToExcel] = Window(nameof(ExportToExcelWindow));
        map[MenuId.ConvertTimecard] = Window(nameof(ConvertTimecardWindow));
        map[MenuId.LockJourna] = Window(nameof(LockJournalWindow));
        map[MenuId.Act51Reset] = Window(nameof(Act51ResetWindow));
    }
}
