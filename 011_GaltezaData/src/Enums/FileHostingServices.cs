using Galteza.Data.Converters;
using System.ComponentModel;

namespace Galteza.Data.Enums
{
    /// <summary>
    /// The type converter exposes each Description text as the display name.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum FileHostingServices
    {
        [Description("Local Folder")]
        LocalFolder = 0,
        [Description("Network Share")]
        NetworkShare = 1,
        [Description("OneDrive")]
        OneDrive = 2,
        [Description("Google Drive")]
        GoogleDrive = 3,
        [Description("Dropbox")]
        Dropbox = 4,
    }
}
