/*
 * Four reference kinds numbered 0 to 3; Equipment, at 0, is the default.
 */
namespace Galteza.Data.Tables
{
    public enum BarCodeReferenceType
    {
        Equipment = 0,
        Account = 1,
        WorkOrder = 2,
        PurchaseOrder = 3
    }
}
