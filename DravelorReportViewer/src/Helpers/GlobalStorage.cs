using System.Threading.Tasks;
using CogUiFramework.Services;
using Microsoft.Data.SqlClient;
using DravelorReportViewer.Model;
using Galteza.Data;
using Galteza.Data.Common;
using WahooORM;

namespace DravelorReportViewer.Helpers
{
    /// <summary>
    /// The viewer's session values. The database, connection and report file locations are the
    /// shared ones of Galteza.Data (StaticData, GaltezaLocalFilePaths); the user and the resource
    /// prefix belong to this program's one instance.
    /// </summary>
    public class GlobalStorage
    {
        public static GlobalStorage Instance { get; } = new GlobalStorage();

        /// <summary>
        /// Pack URI prefix of this assembly's resources, set by App.
        /// </summary>
        public string PreUriString { get; set; } = string.Empty;

        /// <summary>
        /// The user the report runs for (PFAUID on the command line).
        /// </summary>
        public Users GlobalUser { get; set; }

        /// <summary>
        /// Database named on the command line (DB=); the connection string's catalog.
        /// </summary>
        public static string PassedDatabaseName
        {
            get => StaticData.ReportDatabaseName;
            set => StaticData.ReportDatabaseName = value;
        }

        public static string GetConnectionString() => StaticData.GetConnectionString();

        /// <summary>
        /// The user connection from the start arguments (UI=, PW=, SN=, as the report centre passes
        /// them), then GALTEZA.ini's server, base connection and optional parameters, read as
        /// IntelliReports' designer reads them; the catalog is DB= (PassedDatabaseName).
        /// </summary>
        public static void SetConnection(string userId, string password, string serverName, IniFile globalSettings)
        {
            var connection = new SqlConnectionStringBuilder { Encrypt = false, UserID = userId ?? string.Empty, Password = password ?? string.Empty };
            if (!string.IsNullOrWhiteSpace(serverName))
            {
                connection.DataSource = serverName;
            }

            foreach (var (key, prefix) in new[] { ("SQLServerName", "Data Source="), ("BaseConnectionString", ""), ("OptionalParameters", "") })
            {
                string value = globalSettings.IniReadValue("PROGRAMSETTINGS", key);
                if (string.IsNullOrWhiteSpace(value))
                {
                    continue;
                }

                var part = new SqlConnectionStringBuilder(prefix + value);
                foreach (string name in part.Keys)
                {
                    if (part.ShouldSerialize(name))
                    {
                        connection[name] = part[name];
                    }
                }
            }

            StaticData.UserConnectionString = connection.ConnectionString;
        }

        public static Task<ISqlInterfaceCalls> CreateWahooConnection() => StaticData.CreateWahooConnection();

        public static string ReportDataPath => GaltezaLocalFilePaths.ReportDataPath;

        public static string CustomReportDataPath => GaltezaLocalFilePaths.CustomReportDataPath;

        public static string GlobalSettingsReportDataFilePath => GaltezaLocalFilePaths.GlobalSettingsReportDataFilePath;

        public static string GlobalSettingsReportDataCustomFilePath => GaltezaLocalFilePaths.GlobalSettingsReportDataCustomFilePath;
    }
}
