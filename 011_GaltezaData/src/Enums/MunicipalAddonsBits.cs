using System;

namespace Galteza.Data.Enums
{
    /// <summary>
    /// Bit flags, and each add-on keeps a fixed bit in a stored value.
    /// </summary>
    [Flags]
    public enum MunicipalAddonsBits
    {
        /// <summary>
        /// Bit 0 is reserved, so Works stays at 2 and the others keep their bits.
        /// </summary>
        NotUsed0 = 1 << 0,
        Works = 1 << 1,
        Equipment = 1 << 2,
        Inventory = 1 << 3,
        Barcode = 1 << 4,
        DocumentManagement = 1 << 5,
        Taxes = 1 << 6,
        Trunkline = 1 << 7,
        Cemetery = 1 << 8,
        UtilityBilling = 1 << 9,
        Voters = 1 << 10,
        NotUsed1 = 1 << 11
    }
}
