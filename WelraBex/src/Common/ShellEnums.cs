using Galteza.Data.Enums;

namespace WelraBex.Common;

/// <summary>
/// The document reference types the native module's document requests name (its module codes
/// AP, EMP, EQM, WOM, ...), each the DocumentRefTypes value it means: the journal-based codes
/// (AP, INV, PR, CRJ, ARP) file their documents by transaction and SOE.
/// </summary>
public enum RefType1 : byte
{
    AccountsPayable = DocumentRefTypes.Transaction,
    Payroll = DocumentRefTypes.Payroll,
    EquipmentMaintenance = DocumentRefTypes.Equipment,
    WorkOrderMaintenance = DocumentRefTypes.WorkOrder
}

/// <summary>
/// The menu entries the built-in administrator gets: the Tools heading (73) with security (76)
/// under it.
/// </summary>
public enum MenuItems
{
    SecurityManager = 73,
    MonitorUserMenus = 76
}

/// <summary>
/// CheckVersionResults.UpdateMode values under the names the main menu uses: 0 downloads
/// quietly, 1 also runs the installer, 3 runs only the database scripts.
/// </summary>
public static class UpdateCheckMode
{
    public const int Auto = 0;
    public const int Single = 1;
    public const int DBUpdate = 3;
}

public partial class CheckVersionResults
{
    /// <summary>
    /// UpdateMode values under the names App uses.
    /// </summary>
    public static class PossibleUpdateMode
    {
        public const int Auto = UpdateCheckMode.Auto;
        public const int Single = UpdateCheckMode.Single;
        public const int DBUpdate = UpdateCheckMode.DBUpdate;
    }
}

public static partial class UpdateManager
{
    /// <summary>
    /// UpdateMode values under the names the login uses.
    /// </summary>
    public static class UpdateMode
    {
        public const int Silent = UpdateCheckMode.Auto;
        public const int Full = UpdateCheckMode.Single;
        public const int DBUpdate = UpdateCheckMode.DBUpdate;
    }
}
