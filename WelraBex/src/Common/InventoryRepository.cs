/*
 * Loads every Inventor row, ordered by Code, into a new table tied to the shared user id. Row
 * change notifications stay off during the read and are switched back on before the table is
 * returned.
 */
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Common;

public static class InventoryRepository
{
    public static async Task<WahooTable<Inventor>> GetAllInventory(ISqlInterfaceCalls wahooConnection)
    {
        WahooTable<Inventor> inventoryTable = new WahooTable<Inventor>(wahooConnection)
        {
            UserId = StaticData.GaltezaUserId
        };
        inventoryTable.Rows.SuppressChangeNotifications = true;
        await inventoryTable.PrepareWahooQueryAndReadResults("select * from Inventor Order by Code");
        inventoryTable.Rows.SuppressChangeNotifications = false;
        return inventoryTable;
    }
}
