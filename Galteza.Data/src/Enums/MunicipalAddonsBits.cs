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
        NotUsed1 = 1 << 11,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        Documents = DocumentManagement,

        /// <summary>
        /// Add-ons other code tests for that no Municipal license carries: their bits lie above the
        /// 16 add-on bits a license code holds, so they are never set.
        /// </summary>
        Checks = 1 << 16,
        CodeSetup = 1 << 17,
        Contact = 1 << 18,
        Core = 1 << 19,
        HR = 1 << 20,
        JobTypes = 1 << 21,
        PaySetup = 1 << 22,
        Position = 1 << 23,
        Fire = 1 << 24,
        LawEnforcement = 1 << 25,
    }
}
