using Galteza.Data.Enums;

namespace CogDocumentManager.Enums;

/// <summary>
/// The reference types RelatedDocumentRepository's queries compare DocumentLinks.RefType1/RefType2
/// with: the same stored values as DocumentRefTypes under the names those queries use.
/// </summary>
public enum ReferenceType : byte
{
    Invoice = DocumentRefTypes.Transaction,
    Vendor = DocumentRefTypes.Vendor,
    Payroll = DocumentRefTypes.Payroll,
    Equipment = DocumentRefTypes.Equipment,
    Inventory = DocumentRefTypes.Inventory,
    PurchaseOrder = DocumentRefTypes.PoHeader,
    WorkOrder = DocumentRefTypes.WorkOrder,
    Customer = DocumentRefTypes.Customer,
    CashRegisterJournal = DocumentRefTypes.Journal
}
