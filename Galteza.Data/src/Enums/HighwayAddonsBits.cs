using System;

namespace Galteza.Data.Enums
{
    /// <summary>
    /// Bit flags, so a value can hold several add-ons combined with bitwise OR.
    /// </summary>
    [Flags]
    public enum HighwayAddonsBits
    {
        /// <summary>
        /// NotUsed members still occupy their bits, so later add-ons keep their positions.
        /// </summary>
        NotUsed0 = 1 << 0,
        Works = 1 << 1,
        NotUsed1 = 1 << 2,
        Inventory = 1 << 3,
        Barcode = 1 << 4,
        DocumentManagement = 1 << 5,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        Document = DocumentManagement,
        ModulePpAddon = Barcode,
    }
}
