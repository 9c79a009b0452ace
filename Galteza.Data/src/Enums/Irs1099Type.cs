namespace Galteza.Data.Enums
{
    using Galteza.Data.Converters;
    using System.ComponentModel;

    /// <summary>
    /// Values are stored by number, and each Description is the form name shown.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum Irs1099Type
    {
        [Description("MISC")]
        MISC = 0,
        [Description("NEC")]
        NEC = 1,
        [Description("OID")]
        OID = 2,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        [Description("MISC")]
        Misc = MISC,
        [Description("NEC")]
        Nec = NEC,
    }
}
