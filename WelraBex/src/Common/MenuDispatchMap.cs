using System.Reflection;
using Galteza.Data.Enums;
using Galteza.Data.Tables;

namespace WelraBex.Common;

/// <summary>
/// What a main-menu entry opens.
/// </summary>
public enum MenuTargetKind
{
    /// <summary>No target is known: the entry reports that the option is not available.</summary>
    None,

    /// <summary>A WPF window, opened through GaltezaWindowService with its Tag and the menu id.</summary>
    Window,

    /// <summary>A form of the native menu/forms module, shown through DelphiInterop.GALTEZAFormModal.</summary>
    Native,

    /// <summary>The report centre, opened with the menu entry as its Tag.</summary>
    Report,

    /// <summary>The document manager, started or signalled over IPC for the entry's module.</summary>
    DocumentManager
}

/// <summary>
/// The target of one menu entry. A window is named, not typed, so the map can be read without
/// loading any window class; the window type is found by that name when the entry is opened.
/// </summary>
public sealed class MenuTarget
{
    internal MenuTarget(MenuTargetKind kind, string? windowName = null, Func<MenuItem, object?>? tag = null,
        DocumentRefTypes? documentRefType = null, string? documentSoe = null, MenuId[]? restricted = null)
    {
        Kind = kind;
        WindowName = windowName;
        TagFor = tag;
        DocumentRefType = documentRefType;
        DocumentSoe = documentSoe;
        Restricted = restricted ?? [];
    }

    public MenuTargetKind Kind { get; }

    /// <summary>The window class's name (Window targets).</summary>
    public string? WindowName { get; }

    /// <summary>Builds the window's Tag from the menu entry; null gives no Tag.</summary>
    public Func<MenuItem, object?>? TagFor { get; }

    /// <summary>The module whose documents the document manager shows (DocumentManager targets).</summary>
    public DocumentRefTypes? DocumentRefType { get; }

    public string? DocumentSoe { get; }

    /// <summary>
    /// Menu entries that may not run at the same time as this one on any machine (this one
    /// included when it may run only once); empty when the entry has no such limit.
    /// </summary>
    public MenuId[] Restricted { get; }

    public static readonly MenuTarget NotAvailable = new(MenuTargetKind.None);
}

/// <summary>
/// The map from main-menu entry to its target (MENU MAP). The shell's own entries are listed in
/// Build; each module folder adds its window entries in its own part of this class, one line per
/// entry, by implementing its partial method, for example in Modules/Payroll:
/// <code>
/// namespace WelraBex.Common;
/// public static partial class MenuDispatchMap
/// {
///     static partial void AddPayroll(Dictionary&lt;MenuId, MenuTarget&gt; map)
///     {
///         map[MenuId.EmployeeMaintenance] = Window(nameof(EmployeeInfoWindow));
///         map[MenuId.AddressMaintenance] = Window(nameof(AddressWindow), item => Tuple.Create(0, 0));
///     }
/// }
/// </code>
/// Entries with no target open nothing and say so.
/// </summary>
public static partial class MenuDispatchMap
{
    private static readonly Lazy<Dictionary<MenuId, MenuTarget>> Targets = new(Build);

    /// <summary>
    /// The target of a menu entry, or <see cref="MenuTarget.NotAvailable"/>.
    /// </summary>
    public static MenuTarget Find(int menuIdentifier)
        => Targets.Value.TryGetValue((MenuId)menuIdentifier, out var target) ? target : MenuTarget.NotAvailable;

    public static MenuTarget Window(string windowName, Func<MenuItem, object?>? tag = null, params MenuId[] restricted)
        => new(MenuTargetKind.Window, windowName, tag, restricted: restricted);

    public static MenuTarget Native() => new(MenuTargetKind.Native);

    public static MenuTarget Report() => new(MenuTargetKind.Report, tag: item => item);

    public static MenuTarget Documents(DocumentRefTypes refType, string soe) => new(MenuTargetKind.DocumentManager,
        documentRefType: refType, documentSoe: soe);

    static partial void AddGeneralLedger(Dictionary<MenuId, MenuTarget> map);
    static partial void AddFixedAssets(Dictionary<MenuId, MenuTarget> map);
    static partial void AddPayables(Dictionary<MenuId, MenuTarget> map);
    static partial void AddCustomers(Dictionary<MenuId, MenuTarget> map);
    static partial void AddPayroll(Dictionary<MenuId, MenuTarget> map);
    static partial void AddHumanResources(Dictionary<MenuId, MenuTarget> map);
    static partial void AddInventory(Dictionary<MenuId, MenuTarget> map);
    static partial void AddEquipment(Dictionary<MenuId, MenuTarget> map);
    static partial void AddTools(Dictionary<MenuId, MenuTarget> map);

    private static Dictionary<MenuId, MenuTarget> Build()
    {
        var map = new Dictionary<MenuId, MenuTarget>
        {
            // [N] forms of the native module
            [MenuId.StateTrunklineUpdate] = Native(),
            [MenuId.StateTrunklineYearEndAdjustment] = Native(),
            [MenuId.BudgetCalc] = Native(),
            [MenuId.PayrollPost] = Native(),
            [MenuId.PayrollCalculation] = Native(),
            [MenuId.InventoryPost] = Native(),
            [MenuId.PermitPost] = Native(),
            [MenuId.RepairTables] = Native(),
            [MenuId.RepairGlPostControlTables] = Native(),
            [MenuId.LegacyAccountsPayablePost] = Native(),

            // [R] the report centre, one section per module
            [MenuId.GeneralLedgerReports] = Report(),
            [MenuId.AccountsPayableReports] = Report(),
            [MenuId.AccountsReceivableReports] = Report(),
            [MenuId.CallLogReports] = Report(),
            [MenuId.PayrollReports] = Report(),
            [MenuId.MyWorkReports] = Report(),
            [MenuId.InventoryReports] = Report(),
            [MenuId.EquipmentReports] = Report(),
            [MenuId.FixedAssetReports] = Report(),
            [MenuId.HumanResourcesReports] = Report(),
            [MenuId.CustomReports] = Report(),

            // [Doc] the document manager, for the module's documents
            [MenuId.GeneralLedgerDocuments] = Documents(DocumentRefTypes.GeneralLedger, "GL"),
            [MenuId.PayablesDocuments] = Documents(DocumentRefTypes.Vendor, "AP"),
            [MenuId.CustomersDocuments] = Documents(DocumentRefTypes.Customer, "ARP"),
            [MenuId.PayrollDocuments] = Documents(DocumentRefTypes.Payroll, "PR"),
            [MenuId.InventoryDocuments] = Documents(DocumentRefTypes.Inventory, "INV"),
            [MenuId.EquipmentDocuments] = Documents(DocumentRefTypes.Equipment, "EQU"),
            [MenuId.FixedAssetsDocuments] = Documents(DocumentRefTypes.FixedAssets, "FA"),
            [MenuId.HumanResourcesDocuments] = Documents(DocumentRefTypes.HumanResources, "HR"),

            // Windows of the shell itself
            [MenuId.Security] = Window("GaltezaSecurityWindow"),
        };

        AddGeneralLedger(map);
        AddFixedAssets(map);
        AddPayables(map);
        AddCustomers(map);
        AddPayroll(map);
        AddHumanResources(map);
        AddInventory(map);
        AddEquipment(map);
        AddTools(map);
        return map;
    }

    private static readonly Dictionary<string, Type?> WindowTypes = new();

    /// <summary>
    /// The window class of a Window target, found by its name among this program's classes.
    /// </summary>
    public static Type? FindWindowType(MenuTarget target)
    {
        if (target.WindowName is null)
            return null;

        lock (WindowTypes)
        {
            if (!WindowTypes.TryGetValue(target.WindowName, out var type))
            {
                type = typeof(MenuDispatchMap).Assembly.GetTypes()
                    .FirstOrDefault(t => t.Name == target.WindowName && t.IsClass && !t.IsAbstract);
                WindowTypes[target.WindowName] = type;
            }

            return type;
        }
    }
}
