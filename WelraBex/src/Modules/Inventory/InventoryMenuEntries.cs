/*
 * Adds the Inventory module's entries to MenuDispatchMap through the partial AddInventory. Each
 * entry maps a MenuId to a window target named with nameof, so renaming a window class also
 * renames the name in its entry while the menu id stays as it is.
 */
using Galteza.Data.Tables;
using WelraBex.Modules.Inventory;

namespace WelraBex.Common;

/// <summary>
/// The Inventory module's main-menu entries (MENU MAP, Inventory 49).
/// </summary>
public static partial class MenuDispatchMap
{
    static partial void AddInventory(Dictionary<MenuId, MenuTarget> map)
    {
        map[MenuId.InventoryMaintenance] = Window(nameof(InventoryWindow));
        map[MenuId.PurchaseOrderPost] = Window(nameof(PurchaseOrdersWindow));
        // The menu id and the window have different names here; only the nameof string links them.
        map[MenuId.PurchaseOrderCalc] = Window(nameof(RestockInventoryCalcWindow));
        map[MenuId.ChangeInventoryCode] = Window(nameof(ChangeInventoryCodeWindow));
        map[MenuId.SetInventoryStartInformation] = Window(nameof(SetInventoryStartInformationWindow));
        map[MenuId.PrintBarcodesForJournal] = Window(nameof(PrintBarcodesForJournalWindow));
        map[MenuId.PrintBarcodeLabels] = Window(nameof(PrintBarcodeLabelsWindow));
        map[MenuId.PrintPurchaseOrder] = Window(nameof(PrintPurchaseOrdersWindow));
        map[MenuId.ImportBarCode] = Window(nameof(ImportBarcodeWindow));
    }
}
