/*
 * Checks prerequisites at startup. It turns on optional file logging from a command-line argument,
 * loads the XML settings file and quits if that file is missing, and removes a legacy registry
 * subtree below every VirtualStore key under the users hive. It then looks for one of two ODBC
 * driver versions and keeps running only if one is found. LogError and GetShortExceptionString are
 * public helpers for recording and displaying failures.
 */
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace WpfClientPrep;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    private const string AppConfigName = "Application.Config";
    private const string LogFileName = "ClientPrep.log";
    public static string OdbcDriverName { get; private set; } = string.Empty;
    public static XmlApplicationSettings? AppSettings { get; private set; }
    private static bool _logErrors;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // Any argument starting with "log", in any case, enables logging; the executable path is
        // the first element and gets checked too.
        foreach (string arg in Environment.GetCommandLineArgs())
            if (arg.StartsWith("log", StringComparison.OrdinalIgnoreCase))
                _logErrors = true;

        // initialize settings
        AppSettings = new(AppConfigName);
        // check for application settings, exit if none
        if (!AppSettings.LoadAppSettings())
        {
            _ = MessageBox.Show("Missing application settings file: " +
                AppConfigName +
                Environment.NewLine +
                "Program cannot continue.",
                "Cannot find config file",
                MessageBoxButton.OK, MessageBoxImage.Error);
            Current.Shutdown();
            return;
        }

        // remove old Borland registry settings
        ClearAllOldBorland(Registry.Users, "VirtualStore");

        try
        {
            // check for SQL Server native ODBC driver
            OdbcDriverName = "SQL Server Native Client 11.0";
            // Version 11.0 is tried before 10.0, and each successful return skips the shutdown at
            // the end of this method.
            if (OdbcManager.DriverExists(OdbcDriverName, Environment.Is64BitOperatingSystem))
                return;

            OdbcDriverName = "SQL Server Native Client 10.0";
            if (OdbcManager.DriverExists(OdbcDriverName, Environment.Is64BitOperatingSystem))
                return;

            _ = MessageBox.Show("Microsoft SQL Native Client 2012 or higher was not detected. " +
                "Please run the install program for the Microsoft SQL Native Client 2012 and try again.",
                "SQL Native Client not detected", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            LogError(ex);
            _ = MessageBox.Show("Cannot find ODBC driver '" + OdbcDriverName +
            "'. The current Windows user may not have sufficient privileges." +
                Environment.NewLine +
            "Please run this program as an administrator and try again." + 
                Environment.NewLine + GetShortExceptionString(ex),
            "Cannot find ODBC driver", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        // Reached when neither driver is found or the check threw.
        Current.Shutdown();
    }

    /// <summary>
    /// Walks the registry depth-first. At each level, every subkey whose name contains search has a
    /// fixed subtree below it deleted, and then each subkey is opened for writing and searched in
    /// turn.
    /// </summary>
    private static void ClearAllOldBorland(RegistryKey rk, string search)
    {
        if (rk.SubKeyCount <= 0)
            return;

        string[] subkeyNames = rk.GetSubKeyNames();
        foreach (string keyName in subkeyNames)
        {
            if (!keyName.Contains(search, StringComparison.OrdinalIgnoreCase))
                continue;

            string subKeyPath = keyName + @"\MACHINE\SOFTWARE\Wow6432Node\" + "BORLAND";
            try
            {
                // Passing false makes a missing path a no-op, so only real failures, such as
                // denied access, reach the catch.
                rk.DeleteSubKeyTree(subKeyPath, false);
            }
            catch (Exception ex)
            {
                LogError(ex);
                _ = MessageBox.Show($"Could not delete subkey {rk.Name}\\{subKeyPath}." +
                    Environment.NewLine + GetShortExceptionString(ex),
                    "Unable to delete key", MessageBoxButton.OK, MessageBoxImage.Stop);
                Current.Shutdown();
            }
        }

        // Recursion descends into every subkey, matching ones included; subkeys that cannot be
        // opened are skipped silently.
        foreach (string keyName in subkeyNames)
        {
            // call recursively on all subkeys
            try
            {
                using RegistryKey? subRk = rk.OpenSubKey(keyName, true);
                if (subRk is not null)
                    ClearAllOldBorland(subRk, search);
            }
            catch { }
        }

    }

    /// <summary>
    /// When logging is enabled, appends a timestamped line with the type and message, then the
    /// stack trace, under local application data. The folder is created first.
    /// </summary>
    public static void LogError(Exception ex)
    {
        if (!_logErrors)
            return;

        string filePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "GALTEZAClientPrep");
        _ = Directory.CreateDirectory(filePath);
        File.AppendAllLines(Path.Combine(filePath, LogFileName), [$"[{DateTime.Now}] {ex.GetType().Name}: {ex.Message}",
            ex.StackTrace ?? "No stack trace available"]);

    }

    /// <summary>
    /// Gives the type name and message without the stack trace, for use in message-box text.
    /// </summary>
    public static string GetShortExceptionString(Exception ex) => ex.GetType().Name + ": " + ex.Message;
}
