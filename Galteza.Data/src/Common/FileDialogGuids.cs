/*
 * Declares 28 static readonly Guid fields, each built from a fixed string literal, that callers
 * hand to a file dialog as its identity. Guid is not a type C# allows as a const, so each value is
 * parsed by the Guid(string) constructor when the class is first used; a malformed literal would
 * throw a TypeInitializationException on that first use. All 28 values are distinct, and a new
 * dialog needs a new value of its own, since two dialogs given the same Guid would share one
 * remembered folder and size.
 */
namespace Galteza.Data.Common;

/// <summary>
/// One fixed ClientGuid per file dialog, so Windows remembers each dialog's last folder and size
/// apart from the others. The values must never change, or the remembered folders are lost.
/// </summary>
public static class FileDialogGuids
{
    /// <summary>
    /// Callers read the fields by name, so a field can be renamed without effect as long as its
    /// value stays as it is.
    /// </summary>
    public static readonly Guid Act51 = new("e3ce33ca-2e39-4349-ad67-b2a50c615bb3");
    public static readonly Guid FinancialStatements = new("b52f2039-4dec-4876-a59c-5e5f9be218dc");
    public static readonly Guid PositivePay = new("0f4b8957-f8db-4a60-8437-3a286d00c0a8");
    public static readonly Guid ApAch = new("fc814e8b-4a88-457c-ba00-4b75aa2c0545");
    public static readonly Guid Form1099 = new("4a92dcce-cfb2-4f6d-8970-0426d63dde7a");
    public static readonly Guid ItinMatching = new("f8736f47-aa36-4a86-8218-dc0599cfa257");
    public static readonly Guid ExportVendorPayments = new("3504baf9-29c9-4d5f-8c1c-def6959c18e9");
    public static readonly Guid EquQuestionnaire = new("f9f08eb1-fb51-4888-ae41-ee067f8cd13a");
    public static readonly Guid ImportFuelReadings = new("abcbaded-ccbe-4273-9e51-aa396eaa0300");
    public static readonly Guid ImportMeterReadings = new("0c43de3c-d06f-45c5-bb8d-05dc39b14f7c");
    public static readonly Guid DirectDeposit = new("a93e974b-66d0-4c96-b213-175196adf3de");
    public static readonly Guid PayStubExport = new("b3111730-bc5d-4f7d-8e38-ce76b1397787");
    public static readonly Guid MersExport = new("a05ec6cf-27fb-4b01-b014-d38aa6158c96");
    public static readonly Guid QuarterlyTax = new("a97498da-1d09-4142-894a-f8f2b64396fb");
    /// <summary>
    /// A value must not be moved to another field either: the remembered folder belongs to the
    /// value, not to the field name.
    /// </summary>
    public static readonly Guid MissionSquare = new("556d9692-67c8-4988-8d8e-691a2bbf565c");
    public static readonly Guid W2Forms = new("286e473c-7913-4ab4-a09e-dfb1eb2674f5");
    public static readonly Guid SSNVS = new("bef82e34-19b5-4652-a5c9-242b8e035b5b");
    public static readonly Guid ImageManager = new("23b06fa9-f037-4531-b29c-c5f93895f2ff");
    public static readonly Guid ExcelExport = new("b39692ba-c94f-4be6-9a33-a0889381292d");
    public static readonly Guid HealthcareCorrections = new("b02c9e5e-d2c4-4c7f-9252-c1bc94bb97db");
    public static readonly Guid HealthcareReport = new("baf6627f-c6ae-499d-bf6f-f0ab4658aa17");
    public static readonly Guid TheStandard = new("aff66c79-4acc-4b1b-825a-93fb89210743");
    public static readonly Guid AbsencePro = new("bd0da997-f7e7-4faa-9a60-5e46d6007960");
    public static readonly Guid Eeo4File = new("cbe194eb-2023-4264-a98b-3d95510800ba");
    public static readonly Guid ClearinghouseFile = new("0eceef00-f402-4986-b376-191e8cee3f69");
    public static readonly Guid MetLife = new("6f447792-df19-41cf-91d5-702016d385ff");
    public static readonly Guid ChangeImageControl = new("da4517e9-89de-40c3-839b-07029cc6febd");
    /// <summary>
    /// New entries can go at the end; the order of the fields has no effect.
    /// </summary>
    public static readonly Guid IntelliReports = new("bb085fe3-d820-4909-a704-8b8cab01ba22");
}
