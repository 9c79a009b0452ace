/*
 * Drives the updater window, which downloads program files and database update scripts and applies
 * the scripts to SQL Server. OnLoadedAsync takes the passed CheckVersionResults, builds the
 * connection and the base download URL, then runs StartUpdateProcess on a thread-pool task.
 * StartUpdateProcess checks the license unless in DBUpdate mode, then calls DoUpdates, which
 * branches on the update mode. Files are downloaded through DownloadFiles, and scripts run in
 * transactions against the main and archive databases. While scripts run, markers in a named-pair
 * section tell other clients an update is in progress, and every exit path removes them.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Microsoft.SqlServer.Management.Common;
using WelraBex.Common;
using WelraBex.Modules.Tools;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using Microsoft.Data.SqlClient;
using WahooORM;
using Timer = System.Timers.Timer;

namespace WelraBex.Modules;

public partial class UpdaterViewModel : GaltezaBaseViewModel
{
    private const string ProgramTitle = "WelraBex Updater";
    /// <summary>
    /// Section holding the ComputerName, UserId and StartDate markers. Outside DBUpdate mode, a
    /// StartDate already present here makes the updater refuse to continue.
    /// </summary>
    internal const string UpdateNamedPairSectionName = "GaltezaUpdate";

    /// <summary>
    /// Replaced in OnLoadedAsync. In RemoteTable, column 0 holds a relative file path and column 1
    /// the DateTime passed to TransferWebFile.
    /// </summary>
    public CheckVersionResults VersionResults { get; set; } = new();
    private string _connectionString;
    /// <summary>
    /// Base for download URLs. OnLoadedAsync sets it to a version folder; the database path
    /// switches it to the update root so that rows prefixed with DBUpdates resolve.
    /// </summary>
    private string _urlPath = string.Empty;
    /// <summary>
    /// The CommunityToolkit generator turns each of these fields into a public property that raises
    /// change notification for the bound progress bars and messages.
    /// </summary>
    [ObservableProperty]
    private int _downloadProgressMax = 100;

    [ObservableProperty]
    private int _applySqlProgressMax = 100;

    [ObservableProperty]
    private int _sourceProgressMax = 100;

    [ObservableProperty]
    private int _sourceProgress;

    [ObservableProperty]
    private int _filesProgress;

    [ObservableProperty]
    private int _downloadProgress;

    [ObservableProperty]
    private int _applySqlProgress;

    [ObservableProperty]
    private int _mainProgress;

    [ObservableProperty]
    private string _mainProgressDescription;

    [ObservableProperty]
    private string _applySqlMessage;

    [ObservableProperty]
    private string _downloadMessage;

    [ObservableProperty]
    private string _sourceMessage;

    private readonly ILogger<UpdaterViewModel> _logger;
    /// <summary>
    /// Null until the first script is being applied, so LogMessage silently drops anything logged
    /// before then.
    /// </summary>
    private string _logPath;
    /// <summary>
    /// A 5000 ms timer, made single-shot in the constructor. It is started when scripts begin and
    /// fires DbuTimerEvent once if they are still running.
    /// </summary>
    private readonly Timer _dbuTimer = new(5000);
    /// <summary>
    /// Incremented in OnInfoMessage for each SQL message whose Class is above zero.
    /// </summary>
    private int _sqlErrorCount = 0;

    public UpdaterViewModel(ILogger<UpdaterViewModel> logger)
    {
        _logger = logger;
        _dbuTimer.Elapsed += DbuTimerEvent;
        _dbuTimer.AutoReset = false;
    }

    /// <summary>
    /// Receives progress reports from TransferWebFile and mirrors the description and value onto
    /// the main progress bar.
    /// </summary>
    private void ReportProgress(Tuple<string, int> progValue)
    {
        MainProgressDescription = progValue.Item1;
        MainProgress = progValue.Item2;
    }

    /// <summary>
    /// Starts the installer through the shell, then runs ExitCommand if it can execute, so the
    /// updater closes once the installer is launched.
    /// </summary>
    private void LaunchInstaller()
    {
        Process.Start(new ProcessStartInfo
        {
            FileName = Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, "GALTEZAInstall.exe"),
            UseShellExecute = true
        });
        if (ExitCommand.CanExecute(null))
            ExitCommand.Execute(null);
    }

    /// <summary>
    /// Opens, appends and closes the file on every call, so each line reaches the current script's
    /// log immediately and no handle stays open between scripts.
    /// </summary>
    private void LogMessage(string txtMessage)
    {
        if (_logPath == null)
            return;

        var sw = File.AppendText(_logPath);
        sw.WriteLine($"{DateTime.Now.ToString(CultureInfo.CurrentCulture)}: {txtMessage}");
        sw.Close();
    }

    /// <summary>
    /// Handles SMO InfoMessage events. Every SqlError, including Class 0 messages, is written to
    /// the current script's log, but only those with Class above zero are counted.
    /// </summary>
    private void OnInfoMessage(object sender, SqlInfoMessageEventArgs args)
    {
        foreach (SqlError err in args.Errors)
        {
            var message = $"The {err.Source} has received a severity {err.Class}, state {err.State} error number {err.Number} " +
                          $"on line {err.LineNumber} of procedure {err.Procedure} on server {err.Server}:{err.Message}";
            if (err.Class > 0)
                _sqlErrorCount++;
            LogMessage(message);
        }
    }

    /// <summary>
    /// Returns false after any failure, usually after showing a message, and true otherwise. Auto
    /// and unmatched modes only download or do nothing before reaching the final timer cleanup.
    /// </summary>
    private async Task<bool> DoUpdates(ISqlInterfaceCalls wahooConnection)
    {
        switch (VersionResults.UpdateMode)
        {
            case UpdateCheckMode.Auto:
                if (await DownloadFiles() == false)
                    return false;
                break;

            // LaunchInstaller exits the updater, so the cleanup after the switch may run while the
            // window is closing.
            case UpdateCheckMode.Single:
                if (await DownloadFiles() == false)
                    return false;
                LaunchInstaller();
                break;

            // Mode value 2 shares the database path but first downloads the program files using
            // the version-folder URL; DBUpdate mode skips that download.
            case 2:
            case UpdateCheckMode.DBUpdate:
                if (VersionResults.UpdateMode == 2 && await DownloadFiles() == false)
                    return false;

                try
                {
                    // The program-file rows are cleared so ReadXml fills the same table with the
                    // manifest of database scripts.
                    VersionResults.RemoteTable.Rows.Clear();
                    string manifestXml;
                    using (var manifestXmlClient = new HttpClient())
                    {
                        // One-minute timeout. EnsureSuccessStatusCode throws on a non-success
                        // status, which the outer catch handles.
                        manifestXmlClient.Timeout = TimeSpan.FromMinutes(1);
                        using var response = await manifestXmlClient.GetAsync("https://license.vendor.example/pfaupdates/DBUpdates/Manifest.xml");
                        response.EnsureSuccessStatusCode();
                        manifestXml = await response.Content.ReadAsStringAsync();
                    }

                    using (var sr = new StringReader(manifestXml))
                    {
                        VersionResults.RemoteTable.ReadXml(sr);
                    }
                    _urlPath = "https://license.vendor.example/pfaupdates";

                    var dbuVersionList = new List<int>();
                    // Drops rows whose file name is not an integer or is not newer than the
                    // current database version. The row-- after RemoveAt keeps the row shifted
                    // into this index from being skipped. With current version 8100, "8099.dbu" is
                    // removed and "8101.dbu" becomes "DBUpdates\8101.dbu", adding 8101 to the
                    // list.
                    for (var row = 0; row < VersionResults.RemoteTable.Rows.Count; row++)
                    {
                        var updateFileName = VersionResults.RemoteTable.Rows[row][0];

                        if (!int.TryParse(Path.GetFileNameWithoutExtension(updateFileName as string), out var dbVersionInt) || dbVersionInt <= StaticCode.CurrentDatabaseVersion)
                        {
                            VersionResults.RemoteTable.Rows.RemoveAt(row);
                            row--;
                        }
                        else
                        {
                            VersionResults.RemoteTable.Rows[row][0] = Path.Combine("DBUpdates", updateFileName as string ?? string.Empty);
                            dbuVersionList.Add(dbVersionInt);
                        }
                    }

                    // Downloads the remaining scripts under CommonAppDataPath\DBUpdates. If no
                    // rows are left, DownloadFiles only resets progress and returns true.
                    if (await DownloadFiles() == false)
                        return false;

                    if (dbuVersionList.Count > 0)
                    {
                        // The main database is removed from the archive list because the
                        // unmodified script targets it. Each remaining database gets its own copy
                        // of the script with the name replaced.
                        var dbNames = await GaltezaReportController.GetListOfArchiveDatabaseNames(wahooConnection);
                        var galtezaDbName = dbNames.FirstOrDefault(fd => string.Equals(fd.DatabaseName, "COGMSDB", StringComparison.OrdinalIgnoreCase));
                        if (galtezaDbName != null)
                            dbNames.Remove(galtezaDbName);

                        // Subscribing before any script runs ensures that server messages from
                        // every script are logged.
                        var smoConnection = new ServerConnection(new SqlConnection(_connectionString));
                        smoConnection.InfoMessage += OnInfoMessage;
                        // In DBUpdate mode this check is skipped and any existing markers are
                        // simply overwritten.
                        if (VersionResults.UpdateMode != UpdateCheckMode.DBUpdate)
                        {
                            if (await NamedPairController.GetValue(UpdateNamedPairSectionName, "StartDate", WahooConnection) != null)
                            {
                                WpfMessageBox.Show(null,
                                    "The database is currently being updated by your administrator. Please try loading WelraBex again after the administrator has finished applying the database updates.",
                                    "WelraBex", MessageBoxButton.OK, MessageBoxImage.Warning);
                                WpfWindow.Close();
                                return false;
                            }
                        }
                        // Writes the in-progress markers. ComputerName is stored as an empty
                        // string and StartDate uses invariant culture.
                        await NamedPairController.SetValue(UpdateNamedPairSectionName, "ComputerName", "", wahooConnection);
                        await NamedPairController.SetValue(UpdateNamedPairSectionName, "UserId", StaticData.GaltezaUserId.ToString(), wahooConnection);
                        await NamedPairController.SetValue(UpdateNamedPairSectionName, "StartDate", DateTime.Now.ToString(CultureInfo.InvariantCulture), wahooConnection);

                        // Sorting ascending applies scripts in version order; a list of 8103, 8101
                        // runs 8101 first.
                        dbuVersionList.Sort();
                        _dbuTimer.Start();
                        foreach (var dbVersionInt in dbuVersionList)
                        {
                            // Because the list is sorted, the first version above 8121 in DBUpdate
                            // mode ends the loop, and the markers are still cleared afterwards.
                            if (VersionResults.UpdateMode == UpdateCheckMode.DBUpdate && dbVersionInt > 8121)
                                break;
                            var dbuPath = Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, "DBUpdates",
                                $"{dbVersionInt}.dbu");
                            // A missing script aborts the whole update. Scripts for earlier
                            // versions were already committed and stay applied.
                            if (File.Exists(dbuPath) == false)
                            {
                                _dbuTimer.Stop();
                                _dbuTimer.Elapsed -= DbuTimerEvent;
                                _dbuTimer.Dispose();
                                await NamedPairController.RemoveValue(UpdateNamedPairSectionName, "ComputerName", wahooConnection);
                                await NamedPairController.RemoveValue(UpdateNamedPairSectionName, "UserId", wahooConnection);
                                await NamedPairController.RemoveValue(UpdateNamedPairSectionName, "StartDate", wahooConnection);
                                WpfMessageBox.Show(null, "Unable to update your server, file error: " + dbuPath,
                                    "WelraBex",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                            }

                            // Each script gets its own log beside it, such as 8101.dbu.log. The
                            // path is set before execution so OnInfoMessage writes into it.
                            _logPath = dbuPath + ".log";
                            LogMessage("------  Starting  Execution  ------");
                            MainProgressDescription = $"Applying SQL Update File: {Path.GetFileNameWithoutExtension(dbuPath)}";

                            var scriptReader = new StreamReader(dbuPath);
                            var cmdString = scriptReader.ReadToEnd();
                            scriptReader.Close();

                            try
                            {
                                // The whole script runs in one transaction. Commits repeat until
                                // TransactionDepth reaches zero.
                                smoConnection.BeginTransaction();
                                smoConnection.ExecuteNonQuery(cmdString);
                                while (smoConnection.TransactionDepth > 0)
                                    smoConnection.CommitTransaction();
                            }
                            catch (Exception e)
                            {
                                // A failure on the main database rolls back, clears the markers,
                                // logs, shows the error and stops. Archive databases are not
                                // touched for that version.
                                _dbuTimer.Stop();
                                _dbuTimer.Elapsed -= DbuTimerEvent;
                                _dbuTimer.Dispose();
                                while (smoConnection.TransactionDepth > 0)
                                    smoConnection.RollBackTransaction();
                                await NamedPairController.RemoveValue(UpdateNamedPairSectionName, "ComputerName", wahooConnection);
                                await NamedPairController.RemoveValue(UpdateNamedPairSectionName, "UserId", wahooConnection);
                                await NamedPairController.RemoveValue(UpdateNamedPairSectionName, "StartDate", wahooConnection);
                                LogMessage("Error processing file: " + dbuPath + Environment.NewLine + e.Message);
                                if (e.InnerException != null)
                                    LogMessage(e.InnerException.Message);
                                WpfMessageBox.Show(null, "An error occured while updating your server", $"SQL Script {dbVersionInt}",
                                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
                                return false; 
                            }

                            // Loops over a copy because failing databases are removed from dbNames
                            // inside the loop. A database that fails one script is skipped for all
                            // later scripts. Every case-insensitive occurrence of COGMSDB in the
                            // text is replaced.
                            foreach (var dbName in dbNames.ToList())
                            {
                                var newcmdString = cmdString.Replace("COGMSDB", dbName.DatabaseName, StringComparison.OrdinalIgnoreCase);
                                try
                                {
                                    smoConnection.BeginTransaction();
                                    smoConnection.ExecuteNonQuery(newcmdString);
                                    while (smoConnection.TransactionDepth > 0)
                                        smoConnection.CommitTransaction();
                                }
                                catch (Exception e)
                                {
                                    // Archive failures are rolled back and logged but not shown to
                                    // the user, and the update continues.
                                    while (smoConnection.TransactionDepth > 0)
                                        smoConnection.RollBackTransaction();
                                    LogMessage(e.ToString());
                                    if (e.InnerException != null)
                                        LogMessage(e.InnerException.Message);
                                    dbNames.Remove(dbName);
                                }
                            }
                            // Written even when some archive databases failed for this script.
                            LogMessage($"Script {dbuPath} completed successfully");
                        }
                        await NamedPairController.RemoveValue(UpdateNamedPairSectionName, "ComputerName", wahooConnection);
                        await NamedPairController.RemoveValue(UpdateNamedPairSectionName, "UserId", wahooConnection);
                        await NamedPairController.RemoveValue(UpdateNamedPairSectionName, "StartDate", wahooConnection);
                        smoConnection.InfoMessage -= OnInfoMessage;
                        smoConnection.Disconnect();
                    }
                }
                catch (Exception e)
                {
                    _dbuTimer.Stop();
                    _dbuTimer.Elapsed -= DbuTimerEvent;
                    _dbuTimer.Dispose();
                    await NamedPairController.RemoveValue(UpdateNamedPairSectionName, "ComputerName", wahooConnection);
                    await NamedPairController.RemoveValue(UpdateNamedPairSectionName, "UserId", wahooConnection);
                    await NamedPairController.RemoveValue(UpdateNamedPairSectionName, "StartDate", wahooConnection);
                    LogMessage("Error updating: " + e.Message);
                    if (e.InnerException != null)
                        LogMessage(e.InnerException.Message);
                    WpfMessageBox.Show(WpfWindow, "There was a problem updating your server", "Error Updating",
                        MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
                    return false;
                }

               // DBUpdate mode ends in the updater; the other database modes hand over to the
               // installer.
               if(VersionResults.UpdateMode != UpdateCheckMode.DBUpdate)
                    LaunchInstaller();
                break;

            default:
                break;
        }

        _dbuTimer.Stop();
        _dbuTimer.Elapsed -= DbuTimerEvent;
        _dbuTimer.Dispose();
        return true;
    }

    /// <summary>
    /// Stops the timer again, then shows a notice whose final argument is 30 * 60 * 1000 =
    /// 1,800,000 ms. This handler runs on the timer's thread, not the UI thread.
    /// </summary>
    private void DbuTimerEvent(object source, ElapsedEventArgs e)
    {
        _dbuTimer.Stop();
        WpfMessageBox.Show("Database updates can take 30 minutes or more to complete, do not close the updater window.","Database Update Time Message", (MessageBoxButton)(-1), MessageBoxImage.Information, MessageBoxResult.Yes, MessageBoxOptions.None, 30 * 60 * 1000);
    }

    /// <summary>
    /// Maps each RemoteTable row to a local path and a URL and transfers it. A row of
    /// "DBUpdates\8101.dbu" goes to CommonAppDataPath\DBUpdates\8101.dbu from
    /// _urlPath/DBUpdates/8101.dbu, with backslashes turned into slashes.
    /// </summary>
    private async Task<bool> DownloadFiles()
    {
        DownloadProgress = 0;
        MainProgress = 0;
        DownloadProgressMax = 0;

        if (VersionResults.RemoteTable.Rows.Count > 0)
        {
            DownloadProgressMax = VersionResults.RemoteTable.Rows.Count;

            for (var n = 0; n < VersionResults.RemoteTable.Rows.Count; n++)
            {
                DownloadProgress += 1;
                string localPath = Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, VersionResults.RemoteTable.Rows[n][0].ToString() ?? string.Empty);
                string downloadPath = Path.Combine(_urlPath, VersionResults.RemoteTable.Rows[n][0].ToString() ?? string.Empty);
                downloadPath = downloadPath.Replace("\\", "/");
                // n is zero-based, so the first of three files reports "0 of 3".
                DownloadMessage = $"{n} of {VersionResults.RemoteTable.Rows.Count}";

                // Only the local name changes; the URL keeps the served extension. "App.coge.cogc"
                // strips to "App.coge" and becomes "App.exe.config", while "Lib.cogc" strips to
                // "Lib" and becomes "Lib.config".
                switch (Path.GetExtension(localPath).ToLower())
                {
                    case ".coge":
                        localPath = Path.ChangeExtension(localPath, ".exe");
                        break;
                    case ".cogd":
                        localPath = Path.ChangeExtension(localPath, ".dll");
                        break;
                    case ".cogc":
                        {
                            var nameWithoutConfig = Path.ChangeExtension(localPath, null);
                            localPath = Path.ChangeExtension(nameWithoutConfig, Path.GetExtension(nameWithoutConfig).Equals(".coge", StringComparison.CurrentCultureIgnoreCase) ? ".exe.config" : ".config");
                        }
                        break;
                }

                // Column 1 must hold a DateTime, otherwise this cast throws.
                var updatedDate = (DateTime)VersionResults.RemoteTable.Rows[n][1];

                // Each file gets one retry. A second failure marks the download "Failed" and
                // stops, leaving earlier files in place.
                if (await UpdateManager.TransferWebFile(downloadPath, localPath, updatedDate, WpfWindow, ProgramTitle, new Progress<Tuple<string, int>>(ReportProgress)) == false)
                {
                    if (await UpdateManager.TransferWebFile(downloadPath, localPath, updatedDate, WpfWindow, ProgramTitle, new Progress<Tuple<string, int>>(ReportProgress)) == false)
                    {
                        DownloadMessage = "Failed";
                        return false;
                    }
                }
            }
        }

        // Resets the main bar and shows the download bar as full.
        MainProgress = 0;
        DownloadProgress = 0;
        DownloadProgressMax = 100;
        DownloadProgress = 100;
        MainProgressDescription = string.Empty;
        DownloadMessage = "Finished";
        return true;
    }

    /// <summary>
    /// Without a CheckVersionResults argument, default results are used. The URL folder falls back
    /// to the executing assembly's version. In DBUpdate mode the license key and current database
    /// version are loaded first, because the script filter compares against that version. StartNew
    /// plus Unwrap makes the await cover the whole update, so its exceptions reach the catch below.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        try
        { 
            await base.OnLoadedAsync(passed);
            VersionResults = passed as CheckVersionResults ?? new CheckVersionResults();
            _connectionString = StaticData.GetConnectionString(true);
            WahooConnection = new DirectSqlCalls(_connectionString);
            _urlPath = @"https://license.vendor.example/pfaupdates/" + (VersionResults.UpdateVersion?.GaltezaVersion ?? Assembly.GetExecutingAssembly().GetName().Version?.ToString());
            if (VersionResults.UpdateMode == UpdateCheckMode.DBUpdate)
            {
                StaticData.ActivationCode = await LicenseController.GetLicenseKey();
                await StaticCode.GetCurrentDatabaseVersion(WahooConnection);
            }
            IsLoadedCompleted = true;
            await Task.Factory.StartNew(async () => await StartUpdateProcess(WahooConnection)).Unwrap();
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "Unable to load the updater.");
            WpfMessageBox.Show(WpfWindow, "Unable to load the updater.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
        }
    }

    /// <summary>
    /// DBUpdate mode skips the license check. A failed check opens ApplyLicenseWindow instead of
    /// updating. The updater exits afterwards in every case, including when DoUpdates returned
    /// false.
    /// </summary>
    private async Task StartUpdateProcess(ISqlInterfaceCalls wahooConnection)
    {
        var allowed = VersionResults.UpdateMode == UpdateCheckMode.DBUpdate;
        
        if(!allowed)
            allowed = await LicenseHelpers.VerifyLicense(WpfWindow, wahooConnection, StaticData.ActivationCode);

        if (allowed)
        {
            var updatesApplied = await DoUpdates(wahooConnection);
            if(updatesApplied)
                WpfMessageBox.Show(WpfWindow, "All updates were applied successfully.", ProgramTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        else
            GaltezaWindowService.CogShowDialog<ApplyLicenseWindow>(WpfWindow, null);

        if (ExitCommand.CanExecute(null))
            ExitCommand.Execute(null);
    }
}
