/*
 * Lists the selectable tables; None has value zero, so it is the enum's default.
 */
namespace CogDocumentManager.Modules;

public enum TabletoUse
{
    None,
    VendFile,
    GlPost,
    GlTrans,
    PrFile,
    Inventor,
    Equipmen,
    Customer

}
