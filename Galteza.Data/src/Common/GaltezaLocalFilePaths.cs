using System.IO;

namespace Galteza.Data.Common;

/// <summary>
/// Folders and files the programs keep on the workstation. Shared data (the GALTEZA.ini settings,
/// report definitions, PDF forms, tax tables, rental rates) lives under the common application
/// data folder in the product family's folder; scratch files go under the user's local
/// application data Temp folder.
/// </summary>
public static class GaltezaLocalFilePaths
{
    /// <summary>
    /// The folder the running program was started from; the other executables sit beside it.
    /// </summary>
    public static string? BaseAppDirectoryPath => AppContext.BaseDirectory;

    public static string CommonAppDataPath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), GaltezaConstants.GaltezaProductFamily);

    public static string LocalAppDataTempPath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp", GaltezaConstants.GaltezaProductFamily);

    public static string GlobalSettingsIniFilePath => Path.Combine(CommonAppDataPath, "GALTEZA.ini");

    public static string GlobalSettingsEmailLogFilePath => Path.Combine(CommonAppDataPath, "EmailLog.txt");

    public static string FormsPath => Path.Combine(CommonAppDataPath, "Forms");

    public static string TaxTablePath => Path.Combine(CommonAppDataPath, "TaxTables");

    public static string ReportDataPath => Path.Combine(CommonAppDataPath, "ReportData");

    public static string CustomReportDataPath => Path.Combine(CommonAppDataPath, "CustomReportData");

    /// <summary>
    /// The report list (a DataSet written as XML) the report center and loader read.
    /// </summary>
    public static string GlobalSettingsReportDataFilePath => Path.Combine(ReportDataPath, "ReportData.xml");

    public static string GlobalSettingsReportDataCustomFilePath => Path.Combine(CustomReportDataPath, "ReportDataCustom.xml");
}
