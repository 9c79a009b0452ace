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
        GaltezaInstall = 32000,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        Assets = Equipment,
        Employees = Employee,
        PayrollCheckLogo = PayrollCheckSignature,
        AccountsPayableCheckLogo = AccountsPayableCheckSignature,
        SaleCompanyLogo = CustomerReceiptLogo,
        TimeClockExportLogo = PayStubLogo,
        Company = PayStubLogo,
    }
}
