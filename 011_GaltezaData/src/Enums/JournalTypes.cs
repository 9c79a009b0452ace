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
    }
}
