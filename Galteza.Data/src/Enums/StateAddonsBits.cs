using System;

namespace Galteza.Data.Enums
{
    /// <summary>
    /// Bit flags laid out like HighwayAddonsBits, with the reserved bits 0 and 2 kept.
    /// </summary>
    [Flags]
    public enum StateAddonsBits
    {
        NotUsed0 = 1 << 0,
        Works = 1 << 1,
        NotUsed1 = 1 << 2,
        Inventory = 1 << 3,
        Barcode = 1 << 4,
        DocumentManagement = 1 << 5,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        BarCode = Barcode,
        Documents = DocumentManagement,
    }
}
