using Galteza.Data.Enums;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// One W-4 screen layout: Create adds its fields to the view model's dynamic items, Verify checks
/// the entries before the W-4 is saved.
/// </summary>
public interface IW4Layout
{
    void Create();
    bool Verify();
}

/// <summary>
/// The window that shows the dynamic W-4 fields; AddControl builds a control for each dynamic item.
/// </summary>
public interface IDynamicView
{
    Task<bool> Verify();
    Task AddControl(object dataContext, string dynamicContainerControlName = "");
}

/// <summary>
/// The kind of control built for a dynamic W-4 field.
/// </summary>
public enum DynamicWpfTypes
{
    Text,
    Integer,
    Currency,
    Percent,
    ComboBox,
    CheckBox
}

/// <summary>
/// What the time card permissions window is opened for.
/// </summary>
public enum SelectionModes
{
    Employee
}

/// <summary>
/// Time card item entry types (TimeCardItem.EntryType), named as the unimport window reads them;
/// the values are the template types the entries are made from.
/// </summary>
public static class TimecardEntryType
{
    public const int TimeClock = (int)TemplateTypes.Account;
    public const int Job = (int)TemplateTypes.WorkOrder;
    public const int JobChange = (int)TemplateTypes.DirectEquipment;
    public const int RegChange = (int)TemplateTypes.Personal;
}

/// <summary>
/// Time card item entry types (TimeCardItem.EntryType) as the MyWork import reads them.
/// </summary>
public static class EntryOptions
{
    public const int WorkOrderLine = (int)TemplateTypes.WorkOrder;
    public const int DirectEquipment = (int)TemplateTypes.DirectEquipment;
    public const int PersonalType = (int)TemplateTypes.Personal;
    public const int DirectInventory = (int)TemplateTypes.DirectInventory;
    public const int DirectVehicle = (int)TemplateTypes.EquipmentCapitalOutlay;
    public const int ProjectPhase = (int)TemplateTypes.Account;
}

/// <summary>
/// Time card item entry types (TimeCardItem.EntryType) as the import's inventory and equipment
/// postings read them.
/// </summary>
public enum TciEntryType
{
    PublicWorks = TemplateTypes.Account,
    WorkOrder = TemplateTypes.WorkOrder,
    DirectEquipment = TemplateTypes.DirectEquipment
}

/// <summary>
/// What a time card item attachment (Tci_Attachment.RefType) refers to.
/// </summary>
public enum TciAttachRef
{
    Equipment = 1,
    Inventory = 2
}

/// <summary>
/// Benefit calculation types (BenefitTypes.CalcType).
/// </summary>
public enum PrCalcType
{
    PctOfGross = 1,
    ParamsValue = 2
}

/// <summary>
/// Document categories payroll stores documents under.
/// </summary>
public enum DocumentCategories
{
    PayrollPayStub = DocumentCategoryTypes.Paystub
}

/// <summary>
/// Systems of accounting (the SOE codes written on documents and transactions).
/// </summary>
public static class SystemsOfAccounting
{
    public const string PR = "PR";
}

/// <summary>
/// Checks a value that is to be put inside a quoted SQL literal.
/// </summary>
public static class AntiSqlInjection
{
    private static readonly string[] StatementMarkers = [";", "--", "/*", "*/"];

    /// <summary>
    /// Returns the value unchanged; a value holding a statement separator or a comment marker is
    /// refused with an ArgumentException.
    /// </summary>
    public static string ValidateSqlValue(string value)
    {
        if (value != null && StatementMarkers.Any(value.Contains))
        {
            throw new ArgumentException("The value contains characters that are not allowed.", nameof(value));
        }

        return value!;
    }
}

/// <summary>
/// Deduction calculation types (DedTypes.CalcType) of the federal 941 taxes: federal income tax,
/// social security and Medicare withholding.
/// </summary>
public static class DeductionTypes
{
    public const int Fit = 1;
    public const int Ss = 2;
    public const int Med = 18;
}
