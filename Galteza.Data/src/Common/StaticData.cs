using System.Threading.Tasks;
using WahooORM;

namespace Galteza.Data.Common;

public static class StaticData
{
    public static string GaltezaUserName { get; set; } = string.Empty;

    public static string GaltezaUserFirstName { get; set; } = string.Empty;
    public static string GaltezaUserLastName { get; set; } = string.Empty;
    public static string GaltezaUserFullName { get; set; } = string.Empty;

    public static byte[] GaltezaUserPermissions { get; set; } = [];

    public static string? ActivationCode { get; set; }

    public static string? AdminConnectionString { get; set; }

    public static string? UserConnectionString { get; set; }

    public static string? ReportDatabaseName { get; set; }      // the storage database name for the reports being run

    /// <summary>
    /// Recomputed on every read, so it follows the current ReportDatabaseName and user connection
    /// string.
    /// </summary>
    public static string? SqlConnectionString => GetConnectionString();  // read only

    public static int GaltezaUserId { get; set; }

    public static bool GaltezaUserIsAdmin { get; set; } = false;

    /// <summary>
    /// The signed-in user's level, from GaltezaUserIsAdmin.
    /// </summary>
    public static GaltezaUserAccessLevel AccessLevel =>
        GaltezaUserIsAdmin ? GaltezaUserAccessLevel.Administrator : GaltezaUserAccessLevel.User;

    /// <summary>
    /// The names the programs show for the product.
    /// </summary>
    public static ProductBranding Branding { get; } = new();

    public static int SysProductId { get; set; }

    public static bool SysGaltezaWorksEnabled { get; set; } = false;
    public static bool SysBarcodePrinterEnabled { get; set; } = false;

    public static int SysFiscalYearStartMonthNumber { get; set; } = 1;   // default to January
    public static DateTime? SysFiscalYearStartDate { get; set; } = null;

    public static bool SysGaltezaDocumentsEnabled { get; set; } = false; // default to not known, not on

    /// <summary>
    /// Source of entry of the year-end closing entries journal.
    /// </summary>
    public const string SoeClosingEntries = "CE";

    /// <summary>
    /// Source of entry of the opening balances (balances forward) journal of the new year.
    /// </summary>
    public const string SoeOpeningBalances = "BF";

    public static string? GetDatabaseName()
    {
        // Null or empty report database falls back to the default catalog name.
        if (string.IsNullOrEmpty(ReportDatabaseName))
            return "CogMSDB";
        else
            return ReportDatabaseName;
    }

    public static string GetConnectionString(bool admin = false)
    {
        var dbName = GetDatabaseName();

        if (string.IsNullOrEmpty(dbName))
            dbName = "COGMSDB";

        // The catalog is prefixed to the stored string, e.g. "Initial Catalog = CogMSDB;" followed
        // by the user string. A null stored string leaves only the catalog part.
        return $"Initial Catalog = {dbName};" + (admin ? AdminConnectionString : UserConnectionString);
    }

    public static Task<ISqlInterfaceCalls> CreateWahooConnection()
    {
        // Always uses the non-admin string. The task is already complete when returned.
        return Task.FromResult<ISqlInterfaceCalls>(new DirectSqlCalls(SqlConnectionString));
    }
}
