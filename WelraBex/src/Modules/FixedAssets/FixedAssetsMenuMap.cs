/*
 * Adds the four fixed asset entries to the menu dispatch map, keying each menu id to a window
 * target named by its window class.
 */
using Galteza.Data.Tables;
using WelraBex.Modules.FixedAssets;

namespace WelraBex.Common;

public static partial class MenuDispatchMap
{
    /// <summary>The fixed asset windows of the main menu (MENU MAP, Fixed Assets).</summary>
    static partial void AddFixedAssets(Dictionary<MenuId, MenuTarget> map)
    {
        // The indexer replaces any entry already held for the same menu id, where Dictionary.Add
        // would throw.
        map[MenuId.FixedAssetMaintenance] = Window(nameof(FixedAssetsWindow));
        map[MenuId.FixedAssetCalculation] = Window(nameof(FixedAssetsCalculationWindow));
        map[MenuId.ChangeFixedAssetCode] = Window(nameof(ChangeFixedAssetCodeWindow));
        map[MenuId.UncalculateFixedAssets] = Window(nameof(UncalculateFixedAssetsWindow));
    }
}
