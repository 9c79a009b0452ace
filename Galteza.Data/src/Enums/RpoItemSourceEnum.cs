/*
 * Three item sources numbered 0 to 2, each with Description text; NonInv, at 0, is the default
 * value.
 */
using Galteza.Data.Converters;
using System.ComponentModel;

namespace Galteza.Data.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum RpoItemSourceEnum
    {
        [Description("Non Inventory")]
        NonInv = 0,
        [Description("Inventory")]
        Inv = 1,
        [Description("Not Managed")]
        Neither = 2
    }
}
