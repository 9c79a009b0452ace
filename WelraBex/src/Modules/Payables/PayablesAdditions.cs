// Names the payables screens use.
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

/// <summary>
/// VendFile.Vnd1099PrintEmailFlag: 0 the vendor's 1099 is printed, 1 it is e-mailed.
/// </summary>
public enum EmailType
{
    Print = 0,
    Email = 1,
}

/// <summary>
/// The document category the 1099 screen files vendors' 1099 copies under.
/// </summary>
public enum DocumentCategoryIds
{
    Payables = DocumentCategoryTypes.Irs1099,
}

/// <summary>
/// Table names the 1099 vendor load writes into its SQL through nameof.
/// </summary>
public static class VendFileRepository
{
    public const string VendFile = nameof(VendFile);
}

/// <summary>
/// VendFile column names the 1099 vendor load writes into its SQL through nameof.
/// </summary>
public static class VendFileCols
{
    public const string Vnd1099Flag = nameof(Vnd1099Flag);
    public const string Use1099Nec = nameof(Use1099Nec);
    public const string VndCode = nameof(VndCode);
}

/// <summary>
/// Table names the 1099 vendor load writes into its SQL through nameof.
/// </summary>
public static class GLTransRepository
{
    public const string GLTrans = nameof(GLTrans);
}

/// <summary>
/// GLTrans column names the 1099 vendor load writes into its SQL through nameof.
/// </summary>
public static class GLTransCols
{
    public const string VendorCode = nameof(VendorCode);
    public const string Amount = nameof(Amount);
    public const string SOE = nameof(SOE);
    public const string SOEType = nameof(SOEType);
    public const string EffDate = nameof(EffDate);
}

/// <summary>
/// Table names the 1099 entries load writes into its SQL through nameof.
/// </summary>
public static class Irs1099Repository
{
    public const string Irs1099 = nameof(Irs1099);
}

/// <summary>
/// Irs1099 column names the 1099 entries load writes into its SQL through nameof.
/// </summary>
public static class Irs1099Cols
{
    public const string Year = nameof(Year);
}
