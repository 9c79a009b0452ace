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
    }
}
