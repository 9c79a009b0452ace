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

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        [Description("Local Folder")]
        Local = LocalFolder,
        [Description("Local Folder")]
        LocalFileSystem = LocalFolder,
        [Description("Network Share")]
        Network = NetworkShare,
        [Description("Network Share")]
        NetworkFileSystem = NetworkShare,
    }
}
