/*
 * Loads equipment and work orders for the current user into WahooTables, with change notifications
 * off while rows are filled. Work orders get their lines through one merge pass over both result
 * sets, each sorted by work order number.
 */
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Common;

public static class TCEquipmentRepository
{
    public static async Task<WahooTable<Equipmen>> GetAllEquipment(ISqlInterfaceCalls wahooConnection)
    {
        var equipmentTable = new WahooTable<Equipmen>(wahooConnection)
            { UserId = StaticData.GaltezaUserId };
        // Notifications stay off during the bulk read so none fire per row, then they are turned
        // back on.
        equipmentTable.Rows.SuppressChangeNotifications = true;
        await equipmentTable.PrepareWahooQueryAndReadResults("select * from Equipmen Order by Code");
        equipmentTable.Rows.SuppressChangeNotifications = false;
        return equipmentTable;
    }

    public static async Task<WahooTable<WorkOrde>> GetAllWorkOrders(ISqlInterfaceCalls wahooConnection)
    {
        var workOrderTable = new WahooTable<WorkOrde>(wahooConnection)
            { UserId = StaticData.GaltezaUserId };
        workOrderTable.Rows.SuppressChangeNotifications = true;
        await workOrderTable.PrepareWahooQueryAndReadResults("select [WONbr],[WODate],[EquNbr],[DescriptionOfWork] from WorkOrde");

        var wolinestable = new WahooTable<WOLines>(wahooConnection)
            { UserId = StaticData.GaltezaUserId };
        wolinestable.Rows.SuppressChangeNotifications = true;
        // The right join keeps lines whose work order number matches no order; the merge below
        // skips them when their number is lower than the current order's.
        await wolinestable.PrepareWahooQueryAndReadResults("select wol.wonbr as WONbr, wol.WOLineNbr as WOLineNbr, wol.Notes,wol.WOLinesId from WorkOrde as wo right join WOLines as wol on wo.WONbr=wol.WONbr");

        int j = 0;
        WorkOrde[] sortedWorkorderTable = workOrderTable.Rows.OrderBy(t0 => t0.WONbr).ToArray();
        WOLines[] sortedWolinesTable = wolinestable.Rows.OrderBy(t0 => t0.WONbr).ToArray();

        for (int i = 0; i < workOrderTable.Rows.Count; i++)
        {
            var wo = sortedWorkorderTable[i];
            wo.LinesList = new SynchronizedObservableCollection<WOLines>
            {
                SuppressChangeNotifications = true
            };

            for (; j < wolinestable.Rows.Count; j++)
            {
                var wol = sortedWolinesTable[j];
                if (wol.WONbr < wo.WONbr)
                    continue;
                if (wol.WONbr != wo.WONbr)
                    break;
                wo.LinesList.Add(wol);
            }
            wo.LinesList.SuppressChangeNotifications = false;
        }
        workOrderTable.Rows.SuppressChangeNotifications = false;
        return workOrderTable;
    }
}
