// Names the payables screens use that no first-commit file defines.
using Galteza.Data.Enums;

namespace WelraBex.Modules.Payables;

/// <summary>
/// The kind of ACH file CreateVendorAchFile writes: payments, or zero-dollar prenote entries that
/// check the vendors' bank details.
/// </summary>
public enum PrenoteModeEnum
{
    Normal = 0,
    Prenote = 1,
}

/// <summary>
/// What ExportVendorPayments does with the selected payments (the view passes one as the command
/// parameter): save PDFs to a folder, e-mail them, view them, or file them in document management.
/// </summary>
public enum ExportVendorPaymentsAction
{
    Save,
    Email,
    View,
    DocManagement,
}

/// <summary>
/// Journal (SOE) codes the document manager files payables documents under.
/// </summary>
public static class SoeType
{
    public const string Accounts_Payable = "AP";
}

/// <summary>
/// The SOE prefix of payables documents in document management.
/// </summary>
public static class DocumentSoePrefix
{
    public const string Payables = SoeType.Accounts_Payable;
}

/// <summary>
/// Contacts.Type of a vendor's contacts: the vendor screen stores its new contacts with Type 1 and
/// reads them back with this value.
/// </summary>
public enum ContactsType : byte
{
    Other = (byte)ContactTypes.Vendor,
}

/// <summary>
/// The document category vendor payment PDFs are filed under.
/// </summary>
public enum BuildInDocumentCategoryIds
{
    GlBatch = DocumentCategoryTypes.VendorPayment,
}
