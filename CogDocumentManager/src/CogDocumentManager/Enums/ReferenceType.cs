using Galteza.Data.Enums;

namespace CogDocumentManager.Enums;

/// <summary>
/// The reference types RelatedDocumentRepository's queries compare DocumentLinks.RefType1/RefType2
/// with: the same stored values as DocumentRefTypes under the names those queries use.
/// </summary>
public enum ReferenceType : byte
{
    Invoice = (byte)DocumentRefTypes.Transaction,
    Vendor = (byte)DocumentRefTypes.Vendor,
    Payroll = (byte)DocumentRefTypes.Payroll,
    Equipment = (byte)DocumentRefTypes.Equipment,
    Inventory = (byte)DocumentRefTypes.Inventory,
    PurchaseOrder = (byte)DocumentRefTypes.PoHeader,
    WorkOrder = (byte)DocumentRefTypes.WorkOrder,
    Customer = (byte)DocumentRefTypes.Customer,
    CashRegisterJournal = (byte)DocumentRefTypes.Journal
}
