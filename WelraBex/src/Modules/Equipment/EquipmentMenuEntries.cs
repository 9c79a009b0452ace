using Galteza.Data.Tables;
using WelraBex.Modules.Equipment;
using WelraBex.Modules.SharedView;

namespace WelraBex.Common;

/// <summary>
/// The Equipment module's main-menu entries (MENU MAP, Equipment 56).
/// </summary>
public static partial class MenuDispatchMap
{
    static partial void AddEquipment(Dictionary<MenuId, MenuTarget> map)
    {
        map[MenuId.EquipmentMaintenance] = Window(nameof(EquipmentWindow));
        map[MenuId.PickListConstants] = Window(nameof(PullDownItemsWindow));
        map[MenuId.EquipmentRentalUpdate] = Window(nameof(UpdateStateRentalRateWindow));
        map[MenuId.EquipmentQuestionnaireCalc] = Window(nameof(EquipmentQuestionnaireCalcWindow));
        map[MenuId.ImportFuelReadings] = Window(nameof(ImportFuelReadingsWindow));
        map[MenuId.EquipmentWheelHourCalc] = Window(nameof(EquipmentWheelHourCalcWindow));
        map[MenuId.ChangeEquipmentCode] = Window(nameof(ChangeEquipmentCodeWindow));
        map[MenuId.MeterReadings] = Window(nameof(MetersWindow));
        map[MenuId.PreventativeMaintenance] = Window(nameof(PreventiveMaintenanceWindow));
        map[MenuId.WorkOrders] = Window(nameof(WorkOrderWindow));
        map[MenuId.PMScheduler] = Window(nameof(PmSchedulerWindow));
        map[MenuId.AssignVehicles] = Window(nameof(AssignVehiclesWindow));
    }
}
