namespace Galteza.Data.Tables
{
    /// <summary>
    /// Numbering starts at 2; GaltezaInstall sits far outside the others at 32000.
    /// </summary>
    public enum ImageCategories
    {
        Equipment = 2,
        Inventory = 3,
        Employee = 4,
        Other = 5,
        PayrollCheckSignature = 6,
        AccountsPayableCheckSignature = 7,
        CustomerReceiptLogo = 8,
        PayStubLogo = 9,
        GaltezaInstall = 32000
    }
}
