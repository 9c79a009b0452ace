/*
 * Four tax ID kinds declared on one line, each with Description text; Blank, at 0, is the default.
 */
namespace Galteza.Data.Enums
{
    using Galteza.Data.Converters;
    using System.ComponentModel;

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum TaxIdTypes
    {
        [Description("Blank")] Blank = 0, [Description("EIN")] Ein = 1, [Description("SSN")] Ssn = 2, [Description("ITIN")] Itin = 3
    }
}
