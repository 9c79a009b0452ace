/*
 * Four W-2 box locations numbered 0 to 3, each with Description text; None, at 0, is the default.
 */
using System.ComponentModel;

using Galteza.Data.Converters;

namespace Galteza.Data.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum W2BoxLocation
    {
        [Description("None")]
        None = 0,
        [Description("Box 12")]
        Box12 = 1,
        [Description("Box 14")]
        Box14 = 2,
        [Description("Dependent Care")]
        DependentCare = 3,
    }
}
