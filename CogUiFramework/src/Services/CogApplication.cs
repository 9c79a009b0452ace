using System;
using Syncfusion.Licensing;

namespace CogUiFramework.Services
{
    /// <summary>
    /// Class that holds global services that are need for the framework
    /// See <see href="CogApplication"/>
    /// </summary>
    public static class CogApplication
    {
        /// <summary>
        /// Object being used to control all IOC events
        /// See <see href="IServiceProvider"/>
        /// </summary>
        public static IServiceProvider GetIoC
        {
            // Holds null until the host assigns a provider, so anything reading it before startup
            // configuration gets null back.
            get;
            set;
        } = null;
        /// <summary>
        /// Gets or sets whether or not to show help from blob storage online of local cache
        /// Use false for development and debugging sessions
        /// Use false to force use of help in local cache
        /// Use true for automatic fallback to local cache on failed blob storage connection
        /// </summary>
        public static bool UseOnlineHelp { get; set; } = false; 

        /// <summary>
        /// Stores last Window State (location,size) as a serialized string
        /// This allows faster state restore and it is not as stable as the ecosystem window state
        /// </summary>
        public static string WindowStateLocation { get; set; } = null;

        /// <summary>
        /// Registers the Syncfusion license for the controls used by the framework
        /// </summary>
        public static void ApplySyncfusionLicense()
        {
            // Registration runs on every call with the same fixed key, so it belongs early in
            // startup, before any Syncfusion control is created.
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
        }
    }
}
