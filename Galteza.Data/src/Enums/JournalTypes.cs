namespace Galteza.Data.Enums
{
    /// <summary>
    /// Numbering starts at 1, so a zero value matches no journal type.
    /// </summary>
    public enum JournalTypes
    {
        Payroll = 1,
        Equipment = 2,
        Inventory = 3,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        PR = Payroll,
        INV = Inventory,
        Invoice = Inventory,
    }
}
