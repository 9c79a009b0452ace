/*
 * Holds process-wide state for the signed-in user (permitted reports, menus and
 * message-suppression flags) and the database version. It also has helpers that query SQL Server,
 * pick a tax table file and check dates against the fiscal year. Other classes read UserReportList
 * and UserMenuList directly, so these must be filled before reports or permissions are looked up.
 */
using Galteza.Data.Common;
using Galteza.Data.Converters;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using SharedCode;
using System.Diagnostics;
using System.IO;
using System.Linq;
using WahooORM;

namespace WelraBex.Common;

public static class StaticCode
{
    public static int CurrentDatabaseVersion { get; private set; }

    public static DravelorProducts LicensedProduct { get; set; }


    #region Public Variables

    public static SynchronizedObservableCollection<ReportSections> UserReportList { get; set; } = [];
    public static SynchronizedObservableCollection<MenuItem> UserMenuList { get; set; } = [];
    public static byte[] UserSuppressMessages { get; set; } = [];


    #endregion

    /// <summary>
    /// Only files named for effDate's year are searched; expected names look like "TaxTable
    /// YYYY-MM-DD.ini".
    /// </summary>
    public static string? GetTaxTableFileName(DateTime effDate)
    {
        if (Directory.Exists(GaltezaLocalFilePaths.TaxTablePath))
        {
            var files = Directory.GetFiles(GaltezaLocalFilePaths.TaxTablePath, $"TaxTable {effDate.Year}*.ini", SearchOption.TopDirectoryOnly);

            if (files.Length == 0)
            {
                return null;
            }

            // Names are walked in descending string order, and the first whose date is on or
            // before effDate is returned; later-dated tables of the same year are skipped, and
            // null comes back if none qualify.
            foreach (var fn in files.ToList().OrderDescending())
            {

                // Substring(9) removes the nine characters "TaxTable ", so the rest splits on
                // dashes into year, month and day; names without exactly three parts are skipped.
                var split = Path.GetFileNameWithoutExtension(fn).Substring(9).Split('-');
                if (split.Length != 3)
                {
                    continue;
                }

                DateTime parsedEffDate = new DateTime(
                    Galteza.Data.Converters.SafeConverters.SafeConvertStringToInt(split[0]),
                    Galteza.Data.Converters.SafeConverters.SafeConvertStringToInt(split[1]),
                    Galteza.Data.Converters.SafeConverters.SafeConvertStringToInt(split[2])
                );

                if (parsedEffDate <= effDate.Date)
                {
                    return fn;
                }
            }
        }

        return null;
    }


    public static async Task<string> GetSqlServerName(ISqlInterfaceCalls wahooConnection)
    {
        try
        {
            var retVal = (await wahooConnection.ExecuteScalerAsync("Select @@SERVERNAME"))?.ToString();
            return retVal ?? string.Empty;
        }
        catch (Exception)
        {
            // Any error yields an empty string; the debugger breaks only when one is attached.
            if (Debugger.IsAttached) Debugger.Break();
        }

        return string.Empty;
    }


    public static async Task<bool?> IsSqlServerMinVersion(ISqlInterfaceCalls wahooConnection, int minSqlServerVersion)
    {
        try
        {
            // The first two characters of the product version string are read as the major
            // version, so a value shaped "NN.x.y" is compared as NN; any failure returns null.
            var majorVersion = Convert.ToInt32(
                ((await wahooConnection.ExecuteScalerAsync("SELECT SERVERPROPERTY('productversion') as 'Product Version'"))?.ToString() ?? string.Empty).Substring(0,
                    2));
            return majorVersion >= minSqlServerVersion;

        }

        catch (Exception)
        {
            if (Debugger.IsAttached) Debugger.Break();
        }

        return null;
    }

    public static async Task GetCurrentDatabaseVersion(ISqlInterfaceCalls wahooConnection)
    {
        var result =
            await wahooConnection.ExecuteScalerAsync("select Max(DBVersion) from DBVersion");
        // A null result leaves the version unchanged, and a non-null value that is not a boxed int
        // sets 0.
        if (result != null)
            CurrentDatabaseVersion = (result as int?).GetValueOrDefault();
    }

    public enum DateCheckResult
    {
        Error = -1,
        InRange = 0,
        BeforeFiscalYear = 1,
        BeforeLastReconciliation = 2,
        AfterFiscalYear = 3
    }

    public static DateCheckResult ValidateEffDate(DateTime dtEffDate)
    {
        // Without a fiscal year start date no range can be computed, so Error is returned.
        if (StaticData.SysFiscalYearStartDate == null)
        {
            return DateCheckResult.Error;
        }

        var effDate = DateOnly.FromDateTime(dtEffDate);
        var fiscalYearStart = DateOnly.FromDateTime(StaticData.SysFiscalYearStartDate.Value);

        // 1. Check if before the fiscal year started
        if (effDate < fiscalYearStart)
        {
            return DateCheckResult.BeforeFiscalYear;
        }

        // 2. Check if after the fiscal year ended (assuming a 1-year duration)
        var fiscalYearEnd = fiscalYearStart.AddYears(1).AddDays(-1);
        // The end is one year after the start, minus a day, so a start on the first of a month
        // ends on the last day of the previous month one year later.
        if (effDate > fiscalYearEnd)
        {
            return DateCheckResult.AfterFiscalYear;
        }

        // 3. Check if within the valid range
        if (effDate >= fiscalYearStart && effDate <= fiscalYearEnd)
        {
            return DateCheckResult.InRange;
        }

        return DateCheckResult.Error;
    }

    public static async Task SaveUserSuppressMessages()
    {
        var hexStr = Helpers.ByteArrayToHex(UserSuppressMessages);
        // An empty array would leave "0x" alone, so a single 0 keeps the binary literal valid.
        if (string.IsNullOrEmpty(hexStr))
            hexStr = "0";
        using var wahooConn = await StaticData.CreateWahooConnection();
        await wahooConn.ExecuteNonQueryAsync(
                $"UPDATE {nameof(Users)} SET ConfirmationPreferences = 0x{hexStr} WHERE UserId = {StaticData.GaltezaUserId}");
    }
}
