/*
 * Resolves a report the current user may open, builds its file path and a command line, and starts
 * an external viewer process for it. The public overloads take an ID, a name or a ReportDetail and
 * pass into one of two private loaders. The private loaders check the report against
 * StaticCode.UserReportList and pick the file extension, folder and executable from the report's
 * EngineType. They then hand the flags to CreateReportCommandLine. A missing permission or a
 * missing report file shows a message box instead of starting a process, and a started process is
 * not awaited.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using WahooORM;

namespace WelraBex.Common;

internal static class ReportLoader
{
    /// <summary>
    /// Searches every section's reports in list order and returns the first ID whose name matches
    /// exactly; -1 means no match, and the name-based loader then stops without showing anything.
    /// </summary>
    public static int GetReportIdFromName(string reportName)
    {
        var report = StaticCode.UserReportList.SelectMany(x => x.ReportDetails)
            .FirstOrDefault(ll => ll.ReportName == reportName);
        return report?.ReportId ?? -1;
    }

    /// <summary>
    /// Engine 1 gets readable tokens, each followed by one space, so the result ends with a
    /// trailing space; for example reportId 5 with printOnly true adds "RPTID=5 PRN ". Any other
    /// engine gets the database token in plain text plus one encoded DATA block, and userId,
    /// password, serverName and testMode are not used there.
    /// </summary>
    private static string CreateReportCommandLine(string databaseName, int reportId, string userId, string password,
        string serverName, bool printOnly, string parameters,
        bool runReportNow, bool testMode, bool forceSpecialPrint, int galtezaUserId, bool showGroupTree, int reportEngine)
    {
        var sb = new StringBuilder();
        const string sep = " ";
        sb.Append("RUN ");
        if (reportEngine == 1)
        {
            if (!string.IsNullOrEmpty(databaseName))
                sb.Append($"DB={databaseName}{sep}");
            if (reportId != 0)
                sb.Append($"RPTID={reportId}{sep}");
            if (!string.IsNullOrEmpty(userId))
                sb.Append($"UI={userId}{sep}");
            if (!string.IsNullOrEmpty(password))
                sb.Append($"PW={password}{sep}");
            if (!string.IsNullOrEmpty(serverName))
                sb.Append($"SN={serverName}{sep}");
            if (printOnly)
                sb.Append($"PRN{sep}");
            // Quotes wrap the whole Param token, so a parameter string containing spaces stays one
            // command-line argument.
            if (!string.IsNullOrEmpty(parameters))
                sb.Append($"\"Param={parameters}\"{sep}");
            if (galtezaUserId != 0)
                sb.Append($"PFAUID={galtezaUserId}{sep}");
            if (runReportNow)
                sb.Append($"ExecNow{sep}");
            if (testMode)
                sb.Append($"TST{sep}");
            if (forceSpecialPrint)
                sb.Append($"SPRN{sep}");
            if (showGroupTree)
                sb.Append($"SGT{sep}");
            // NOP is added when the user setting to show the report parameter list is off.
            if (!AppSettings.UsrShowReportParamList)
                sb.Append($"NOP{sep}");
        }
        else
        {
            // Starts from the globally loaded parameter set, so zero or empty arguments below
            // leave the loaded values in place rather than clearing them.
            var decoder = new Galteza.Data.CustomData.CommandLineParameters();
            decoder.LoadFromGlobal();
            if (!string.IsNullOrEmpty(databaseName))
            {
                sb.Append($"DB={databaseName}{sep}");
                decoder.DatabaseName = databaseName;
            }

            if (reportId != 0)
                decoder.ReportId = reportId;
            if (printOnly)
                decoder.PrintOnly = printOnly;
            if (!string.IsNullOrEmpty(parameters))
                decoder.PassedParameters = parameters;
            if (galtezaUserId != 0)
                decoder.UserId = galtezaUserId.ToString();
            // These three flags are assigned every time, so false values overwrite whatever
            // LoadFromGlobal loaded.
            decoder.ImmediatelyRunReport = runReportNow;
            decoder.UseSpecialPrint = forceSpecialPrint;
            decoder.ShowGroupTree = showGroupTree;
            sb.Append($"DATA={decoder.ToByteString()}");
        }

        return sb.ToString();
    }

    public static void LoadReportAutomatically(int reportId, Window windowOwner,
        string reportParameters)
    {
        LoadReportAutomatically(windowOwner, reportId, reportParameters, 0, StaticData.GetDatabaseName());
    }

    public static void LoadReportAutomatically(int reportId, Window windowOwner,
        string reportParameters, bool showImmediately)
    {
        // Action 3 is the only value the loaders turn into runReportNow being true; every other
        // overload passes 0.
        var action = showImmediately ? 3 : 0;
        LoadReportAutomatically(windowOwner, reportId, reportParameters, action, StaticData.GetDatabaseName());
    }

    public static void LoadReportAutomatically(string reportName, Window windowOwner,
        string reportParameters)
    {
        var reportId = GetReportIdFromName(reportName);
        // An unknown name returns without a message, while an unknown ID shows the permission
        // dialog.
        if (reportId == -1)
        {
            return;
        }
        LoadReportAutomatically(windowOwner, reportId, reportParameters, 0, StaticData.GetDatabaseName());
    }

    public static void LoadReportAutomatically(ReportDetail report, Window windowOwner, string reportParameters,
        string databaseName)
    {
        LoadReportAutomatically(report, windowOwner, reportParameters, 0, databaseName);
    }

    private static void LoadReportAutomatically(Window windowOwner, int reportId,
        string reportParameters, int action, string databaseName)
    {
        // Sections whose ReportDetails is null count as empty, so only reports in the user's list
        // can be found; a miss is reported as missing permission.
        var reports = StaticCode.UserReportList.SelectMany(x => x.ReportDetails ?? Enumerable.Empty<ReportDetail>());
        var report = reports.FirstOrDefault(ll => ll.ReportId == reportId);
        if (report == null)
        {
            WpfMessageBox.Show(windowOwner,
                $"You requested a report that you do not have permission to use.{Environment.NewLine}Please contact your administrator. ",
                "Permission Denied", MessageBoxButton.OK,
                MessageBoxImage.Information);
            return;
        }

        // Engine 1 uses the .rpt extension and every other engine uses .mrt; only engine 2 puts
        // the ID and an underscore in front of the file name.
        var fileExtension = report.EngineType.Equals(1) ? ".rpt" : ".mrt";
        var prefix = report.EngineType.Equals(2) ? $"{report.ReportId}_" : string.Empty;
        // IDs below 10000 resolve under ReportDataPath and the rest under CustomReportDataPath;
        // for example, engine 2, ID 12345 and file name Sales give
        // CustomReportDataPath\12345_Sales.mrt. The path is stored on the shared ReportDetail, so
        // later readers of UserReportList see it.
        report.ReportFilePath = Path.Combine(
            report.ReportId < 10000
                ? GaltezaLocalFilePaths.ReportDataPath
                : GaltezaLocalFilePaths.CustomReportDataPath,
            $"{prefix}{report.ReportFileName}{fileExtension}");
        if (System.IO.File.Exists(report.ReportFilePath))
        {
            var showGroupTree = AppSettings.UsrShowGroupTreeOnRpts;
            var reportCmnd = CreateReportCommandLine(databaseName, report.ReportId, "GALTEZAUser", "<report-db-password>", "pfasql",
                report.PrintOnly, reportParameters, action == 3, false, report.UseSpecialPrint, StaticData.GaltezaUserId, showGroupTree, report.EngineType);
            // For engine 1 the executable sits in a runner subfolder; for other engines
            // Path.Combine ignores the empty middle segment, and the executable sits directly in
            // the base directory.
            var procInfo = new ProcessStartInfo(
                Path.Combine(GaltezaLocalFilePaths.BaseAppDirectoryPath ?? string.Empty,
                    report.EngineType == 1 ? "DravelorReportRunner" : string.Empty,
                    report.EngineType.Equals(1) ? "DravelorReportViewer.exe" : "IntelliReports.exe"), reportCmnd);
            procInfo.UseShellExecute = false;
            Process.Start(procInfo);
            return;
        }

        // Reached only when the computed file is absent; the message shows the path where the file
        // was expected.
        WpfMessageBox.Show(windowOwner,
            $"The selected report cannot be found, please contact Dravelor Inc support for help.{Environment.NewLine}The report file path is {report.ReportFilePath}",
            "Report cannot be loaded", MessageBoxButton.OK, MessageBoxImage.Error);
    }

    private static void LoadReportAutomatically(ReportDetail report, Window windowOwner,
        string reportParameters, int action, string databaseName)
    {
        // A null report gets the same dialog as a report the user has no permission for.
        if (report == null)
        {
            WpfMessageBox.Show(windowOwner,
                $"You requested a report that you do not have permission to use.{Environment.NewLine}Please contact your administrator.",
                "Permission Denied", MessageBoxButton.OK,
                MessageBoxImage.Information);
            return;
        }

        var fileExtension = report.EngineType == 1 ? ".rpt" : ".mrt";
        var prefix = report.EngineType == 2 ? $"{report.ReportId}_" : string.Empty;
        // Uses the same path rules as the ID-based loader, applied to the caller's ReportDetail
        // without checking it against UserReportList.
        report.ReportFilePath = Path.Combine(
            report.ReportId < 10000
                ? GaltezaLocalFilePaths.ReportDataPath
                : GaltezaLocalFilePaths.CustomReportDataPath,
            $"{prefix}{report.ReportFileName}{fileExtension}");
        if (System.IO.File.Exists(report.ReportFilePath))
        {
            var showGroupTree = AppSettings.UsrShowGroupTreeOnRpts;
            var reportCmnd = CreateReportCommandLine(databaseName, report.ReportId, "GALTEZAUser", "<report-db-password>", "pfasql",
                report.PrintOnly, reportParameters, action == 3, false, report.UseSpecialPrint, StaticData.GaltezaUserId, showGroupTree, report.EngineType);
            var procInfo = new ProcessStartInfo(
                Path.Combine(GaltezaLocalFilePaths.BaseAppDirectoryPath ?? string.Empty,
                    report.EngineType == 1 ? "DravelorReportRunner" : string.Empty,
                    report.EngineType.Equals(1) ? "DravelorReportViewer.exe" : "IntelliReports.exe"), reportCmnd);
            procInfo.UseShellExecute = false;
            Process.Start(procInfo);
            return;
        }

        WpfMessageBox.Show(windowOwner,
            $"The selected report cannot be found, please contact Dravelor Inc support for help.{Environment.NewLine}The report file path is {report.ReportFilePath}",
            "Report cannot be loaded", MessageBoxButton.OK, MessageBoxImage.Error);
    }
}
