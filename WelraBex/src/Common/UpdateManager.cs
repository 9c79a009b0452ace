/*
 * Checks a web update site for newer versions, works out which manifest files differ from the
 * local install, downloads single files through a temporary-and-backup swap, reads release notes
 * over SQL and offers database updates. CheckForUpdates fills a shared CheckVersionResults: it
 * downloads Version.xml into GaltezaVersions once, then loads the chosen version's manifest into
 * RemoteTable and strips entries that local files already match. CheckForDatabaseUpdates reads
 * GaltezaVersions from an earlier call, sets UpdateVersion, runs CheckForUpdates again and hands
 * the same results to UpdateWindow. TransferWebFile performs the manifest download.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using WelraBex.Modules;
using WahooORM;

namespace WelraBex.Common;

public static partial class UpdateManager
{
	/// <summary>
	/// The host of this address is resolved by DNS before any download, and Version.xml is read
	/// from directly below it.
	/// </summary>
	public const string CheckForUpdatesUrl = "https://updates.vendor.example/pfaupdates";
	/// <summary>
	/// Returns true only after the write test, host lookup, version list and manifest load all
	/// succeed; RemoteTable then keeps just the manifest rows with no local file of that name or a
	/// timestamp that differs beyond the tolerances below. Each failure returns false, mostly after
	/// a message box.
	/// </summary>
	public static async Task<bool> CheckForUpdates(Window wpfWindow, ILogger? logger, ISqlInterfaceCalls wahooConnection, CheckVersionResults results, int userId = 0)
	{
		try
		{
			string fileName;

			// Make sure we can write at this privilege level
			string anyUser = GaltezaLocalFilePaths.CommonAppDataPath;
			// An existing marker file is simply deleted; otherwise one byte is written to a new
			// one, which is removed again after 100 ms. Any exception from either branch is
			// reported as missing rights.
			try
			{
				if (File.Exists(anyUser + @"\UpdateProgram.txt")) File.Delete(anyUser + @"\UpdateProgram.txt");
				else
				{
					var fileStream = File.Create(anyUser + @"\UpdateProgram.txt");
					fileStream.WriteByte(0x33);
					fileStream.Close();
					Thread.Sleep(100);
					File.Delete(anyUser + @"\UpdateProgram.txt");
				}
			}
			catch (Exception err)
			{
				await Task.Delay(3);
				if (Debugger.IsAttached) Debugger.Break();
				// The marker name is appended only so that the message shows the full file path.
				anyUser += @"\UpdateProgram.txt";
				CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(wpfWindow,
														   "You do not have sufficient privileges to update this program." + Environment.NewLine +
														   "Contact your local administrator to modify your privileges." + Environment.NewLine +
														   " File: " + anyUser + Environment.NewLine +
														   "Click OK to exit.",
														   " Check for Updates ", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, err);
				return false;
			}

			// Check for a valid connection to the update site
			string host = new Uri(UpdateManager.CheckForUpdatesUrl).Host;
			// A host written as an IP literal goes to the else branch and fails; only a name that
			// resolves through DNS lets the check continue.
			if (!IPAddress.TryParse(host, out _))
			{
				try
				{
					await Dns.GetHostEntryAsync(host);
				}
				catch (Exception)
				{
					if (Debugger.IsAttached) Debugger.Break();
					CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(wpfWindow, "Unable to find the update site using your Internet connection." + Environment.NewLine + "Please check your Internet connection and try again.", " Check for Updates ", MessageBoxButton.OK, MessageBoxImage.Error);
					return false;
				}
			}
			else
			{
				CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(wpfWindow, "Unable to locate the update site." + Environment.NewLine + "Please contact your local administrator.", " Check for Updates ", MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}

			// 
			// Get update version numbers from the web
			// 
			try
			{
				// The list is filled only when it is empty, so a results object reused by
				// CheckForDatabaseUpdates keeps its earlier versions and skips this download.
				if (results.GaltezaVersions.Count == 0)
				{
					// Defining typed columns before ReadXml makes the Version elements' GaltezaDb,
					// UtilDb and Galteza values load as int and string, so the casts below hold; a
					// missing element leaves DBNull and the cast throws into the catch.
					using var dsGaltezaVersions = new DataSet("GaltezaVersions");
					using var dtVersion = dsGaltezaVersions.Tables.Add("Version");
					dtVersion.Columns.Add("GaltezaDb", typeof(int));
					dtVersion.Columns.Add("UtilDb", typeof(int));
					dtVersion.Columns.Add("Galteza", typeof(string));

					using HttpClient versionXmlClient = new();
					// A timeout, a non-success status from EnsureSuccessStatusCode or unreadable
					// XML all end in the catch below with a message.
					versionXmlClient.Timeout = TimeSpan.FromMinutes(1);
					using var response = await versionXmlClient.GetAsync(UpdateManager.CheckForUpdatesUrl + "/Version.xml");
					response.EnsureSuccessStatusCode();
					string transformedString = await response.Content.ReadAsStringAsync();

					using (var reader = new StringReader(transformedString))
					{
						dsGaltezaVersions.ReadXml(reader);
					}

					foreach (DataRow dr in dtVersion.Rows)
					{
						results.GaltezaVersions.Add(new ProgVersion
						{
							GaltezaDb = (int)dr["GaltezaDb"],
							UtilDb = (int)dr["UtilDb"],
							GaltezaVersion = (string)dr["Galteza"]
						});
					}

					// Sorted descending by GaltezaDb, so index 0 holds the highest database version.
					results.GaltezaVersions.Sort((galtezaDb1, galtezaDb2) => galtezaDb2.GaltezaDb.CompareTo(galtezaDb1.GaltezaDb));
				}
			}
			catch (Exception err)
			{
				logger?.LogError(err, "There was a problem checking version information for updates.");
				CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(wpfWindow, "There was a problem checking version information for updates.", "Error Checking For Updates", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, err);
				return false;
			}

			// Get the version needed to update to
			string versionNumToGetFileInfoFrom = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty;
			if (results.UpdateVersion != null) versionNumToGetFileInfoFrom = results.UpdateVersion.GaltezaVersion;

			// 
			// Get the manifest from the web
			// 
			try
			{
				// Get Manifest
				string remoteFile = "https://updates.vendor.example/pfaupdates/" + versionNumToGetFileInfoFrom + "/Manifest.xml";
				// The manifest is saved inside CommonAppDataPath, the same folder scanned below,
				// so Manifest.xml itself also becomes a local row.
				string destination = Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, "Manifest.xml");
				// The saved file is stamped with the download time, and the Progress has no
				// handler, so its reports are dropped.
				var transferOk = await TransferWebFile(remoteFile, destination, 
										DateTime.UtcNow, wpfWindow, "Updater", 
										new Progress<Tuple<string, int>>());

				// On a failed transfer the check stops; TransferWebFile has already shown its message.
				if (!transferOk) return false;
				if (transferOk)
				{
					// Clearing first keeps a repeated call from appending to the previous
					// manifest; ReadXml fills the FileName and ModDate columns set up in the
					// CheckVersionResults constructor.
					results.RemoteTable.Rows.Clear();
					results.RemoteTable.ReadXml(destination);
				}
			}
			catch (Exception)
			{
				// Errors here, such as manifest XML that cannot be read, return false without any
				// message.
				return false;
			}

			// Load local file info into a table
			using var dtFileInfo = new DataTable("table1");
			dtFileInfo.Columns.Add("FileName", typeof(string));
			dtFileInfo.Columns.Add("ModDate", typeof(DateTime));
			// FileName is the key, so that Rows.Find below can look up a manifest name directly.
			dtFileInfo.PrimaryKey = new DataColumn[] { dtFileInfo.Columns[0] };


			// 
			// Check for updates or new files
			// 
			// Validate report data path existence
			if (!Directory.Exists(GaltezaLocalFilePaths.ReportDataPath))
			{
				Directory.CreateDirectory(GaltezaLocalFilePaths.ReportDataPath);
			}

			var di = new DirectoryInfo(GaltezaLocalFilePaths.CommonAppDataPath);
			// Every file under CommonAppDataPath, subfolders included, becomes one row.
			FileInfo[] arr = di.GetFiles("*.*", SearchOption.AllDirectories);
			// Constraint checks are suspended during the load; if two files map to one name, the
			// key clash surfaces at EndLoadData and is reported by the outer catch.
			dtFileInfo.BeginLoadData();
			dtFileInfo.Clear();
			foreach (var item in arr)
			{
				var dr = dtFileInfo.NewRow();
				// Names are cut to the part after CommonAppDataPath, and binaries are renamed to
				// the manifest's extensions, e.g. a file Bin\App.exe under that folder becomes
				// ...Bin\App.coge and Lib.dll becomes Lib.cogd.
				fileName = item.FullName.Substring(GaltezaLocalFilePaths.CommonAppDataPath.Length);
				switch (Path.GetExtension(fileName).ToLower())
				{
					case ".exe":
						fileName = Path.ChangeExtension(fileName, ".coge");
						break;
					case ".dll":
						fileName = Path.ChangeExtension(fileName, ".cogd");
						break;
					case ".config":
						// For App.exe.config the inner name App.exe ends in .exe, giving
						// App.coge.cogc; Lib.dll.config gives Lib.cogc.
						var nameWithoutConfig = Path.ChangeExtension(fileName, null);
						fileName = Path.ChangeExtension(nameWithoutConfig,
											Path.GetExtension(nameWithoutConfig).Equals(".exe", StringComparison.CurrentCultureIgnoreCase)
												? ".coge.cogc"
												: ".cogc");
						break;
				}

				dr["FileName"] = fileName;
				// The UTC write time is used because it is compared with the manifest's ModDate.
				dr["ModDate"] = item.LastWriteTimeUtc;
				dtFileInfo.Rows.Add(dr);
			}

			dtFileInfo.EndLoadData();

			// Remove matching records
			for (int remoteIndex = 0; remoteIndex < results.RemoteTable.Rows.Count; remoteIndex++)
			{
				DataRow? matchRow = dtFileInfo.Rows.Find(results.RemoteTable.Rows[remoteIndex][0]);
				if (matchRow != null)
				{
					var localTime = (DateTime)matchRow[1];
					matchRow.Delete();
					var remoteTime = (DateTime)results.RemoteTable.Rows[remoteIndex][1];
					// The `is var` patterns always match; each time is rebuilt from date, hour,
					// minute and second only, so 10:00:00.700 and 10:00:00.200 compare equal.
					if (localTime.Date is var d) localTime = d.AddHours(localTime.Hour).AddMinutes(localTime.Minute).AddSeconds(localTime.Second);
					if (remoteTime.Date is var d2) remoteTime = d2.AddHours(remoteTime.Hour).AddMinutes(remoteTime.Minute).AddSeconds(remoteTime.Second);
					if (DateTime.Compare(localTime, remoteTime) == 0)
					{
						results.RemoteTable.Rows.RemoveAt(remoteIndex);
						remoteIndex--;
					}
					else
					{
						var ts = localTime.Subtract(remoteTime);
						var absoluteDifference = ts.Duration();
						// A gap of exactly one hour in either direction also counts as matching,
						// e.g. local 11:00:00 against manifest 10:00:00; a gap of 1 h 0 min 1 s
						// keeps the row.
						if (absoluteDifference.TotalHours.Equals(1))
						{
							results.RemoteTable.Rows.RemoveAt(remoteIndex);
							remoteIndex--;
						}
					}
				}
			}

			return true;
		}
		catch (Exception err)
		{
			// Errors that no inner step handles, such as a failing directory scan, end here with a
			// logged message and a false return.
			logger?.LogError(err, "There was a problem checking for updates.");
			CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(wpfWindow, "There was a problem checking for updates.", "Error Checking For Updates", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, err);
		}

		return false;
	}

	/// <summary>
	/// Read record count from server and see if there are any new entries.
	/// </summary>
	public static async Task CheckForNewReleaseNotes(ISqlInterfaceCalls wahooConnection)
	{
	    // The flag is true when any ProductId 1 note was released after the last viewed date.
	    // Without a stored date, DateTime.Now is used, so only future-dated notes count. The :s
	    // format writes yyyy-MM-ddTHH:mm:ss, and a null scalar counts as 0.
	    AppSettings.UsrHasNewReleaseNotes = (int)(await wahooConnection.ExecuteScalerAsync($"SELECT COUNT(*) FROM {nameof(ReleaseNotes)} WHERE ProductId=1 AND ReleaseDate > '{(AppSettings.UsrLastViewedReleaseNotesDate ?? DateTime.Now):s}'", 0, false) ?? 0) > 0;
	}

	/// <summary>
	/// Get all release notes starting from the specified date.
	/// </summary>
	public static async Task<List<Galteza.Data.Tables.ReleaseNotesHeader>> GetReleaseNotes(DateTime beginDate)
	{
		// The method opens its own portal connection; the connection and both tables are disposed
		// when it returns.
		using var conn = await LicenseController.GetPortalConnectionAsync("sql.vendor.example:48212");
		using var relNotesTable = new WahooTable<ReleaseNotes>(conn);
		// The query sorts newest first, and GroupBy keeps first-appearance order, so the returned
		// headers are newest first too.
		await relNotesTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(ReleaseNotes)} WHERE ReleaseDate IS NOT NULL AND ReleaseDate >= '{beginDate:s}' ORDER BY ReleaseDate DESC");

		using var categoriesTable = new WahooTable<ReleaseNotesCategories>(conn);
		// All categories are read once and looked up in memory for each group.
		await categoriesTable.PrepareWahooQueryAndReadResults("SELECT * FROM ReleaseNotesCategories");

		// Group release notes by date
		var ret = new List<Galteza.Data.Tables.ReleaseNotesHeader>();
	    // Grouping uses the full DateTime, so notes on one day with different times form separate
	    // headers. A CategoryId with no matching category gets a null name, which String.Compare
	    // sorts ahead of named ones.
	    foreach (var relNotesForDate in relNotesTable.Rows.GroupBy(rn => rn.ReleaseDate).Where(wh => wh.Key != null))
		{

			// Get all categories for the date
			var categoriesForDate = relNotesForDate.GroupBy(rn => rn.CategoryId).Select(relNotesForCategory => new Galteza.Data.Tables.ReleaseNotesDetail
			{
				// Retrieve the category name for this category id
				Category = categoriesTable.Rows.FirstOrDefault(cat => cat.CategoryId == relNotesForCategory.Key)?.Name,

				// Grab all release notes for this category
				ReleaseNotes = new(relNotesForCategory.Select(relNote => new Galteza.Data.Tables.ReleaseNotesText {Note = relNote.Note }))
			}).ToList();

			// Sort the categories
			categoriesForDate.Sort((a, b) => String.Compare(a.Category, b.Category, StringComparison.CurrentCulture));

			// This is the searchable part
			ret.Add(new Galteza.Data.Tables.ReleaseNotesHeader
			{
				ReleaseNoteDate = relNotesForDate.Key ?? DateTime.MinValue,
				ReleaseNotesDetail = new(categoriesForDate)
			});
		}

		// The list is empty when no note has a date on or after beginDate.
		return ret;
	}

	/// <summary>
	/// Downloads a file from the web while maintaining dates
	/// </summary>
	/// <param name="src">Full path of source file to download from</param>
	/// <param name="dst">Full path of file to save to</param>
	/// <param name="dtFile">DateTime of file</param>
	/// <param name="windowOwner">Window</param>
	/// <param name="programTitle">Title</param>
	public static async Task<bool> TransferWebFile
	(
		string src,
		string dst,
		DateTime dtFile,
		Window windowOwner,
		string programTitle,
		IProgress<Tuple<string, int>> progress)
	{
		// The whole source, path included, is lower-cased before the request, and this lowered
		// form appears in the error message.
		string srcFile = src.ToLower();
		// Downloading into dst plus .new leaves an existing dst untouched until the transfer
		// completes.
		string tmpDest = dst + ".new";

		// Remove any existing new file
		if (File.Exists(tmpDest))
		{
			try
			{
				File.Delete(tmpDest);
			}
			catch (Exception err)
			{
				CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(windowOwner, "Cannot access file: " + tmpDest, programTitle, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, err);
				if (Debugger.IsAttached) Debugger.Break();
				return false;
			}
		}

		// Validate path
		string? tmpPath = Path.GetDirectoryName(tmpDest);
		try
		{
			if (tmpPath != null && !Directory.Exists(tmpPath))
			{
				Directory.CreateDirectory(tmpPath);
			}
		}
		catch (Exception err)
		{
			CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(windowOwner, "Cannot create path: " + tmpPath, programTitle, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, err);
			if (Debugger.IsAttached) Debugger.Break();
			return false;
		}

		try
		{
			// Backslashes become slashes, so a path joined Windows-style still forms a URL; a
			// relative or malformed string makes new Uri throw into the catch.
			srcFile = srcFile.Replace(@"\", "/");
			string url = new System.Uri(srcFile).ToString();
			

			using (HttpClientDownloadWithProgress client = new HttpClientDownloadWithProgress(url, tmpDest))
			{
				// A report is sent only when the percentage is known, e.g. ("Manifest.xml", 99)
				// for Manifest.xml.new at 99.9 percent, since the int cast truncates.
				client.ProgressChanged += (totalFileSize, totalBytesDownloaded, progressPercentage) =>
				{
					// Don't use totalBytesDownloaded, only percent complete
					if (progressPercentage == null) return;

					int newVal = (int)progressPercentage;
					progress.Report(new Tuple<string, int>(Path.GetFileNameWithoutExtension(tmpDest), newVal));
				};

				await client.StartDownload();
			}

			// Preserve timestamp
			File.SetLastWriteTimeUtc(tmpDest, dtFile);

			// Success - create backup file
			string destSav = dst + ".sav";
			// The old file is moved to .sav, the new one moved into place and .sav deleted; if the
			// final move throws, .sav keeps the old content and the catch reports the error.
			if (File.Exists(dst))
			{
				try
				{
					if (File.Exists(destSav))
					{
						File.Delete(destSav);
					}

					File.Move(dst, destSav);
				}
				catch (Exception err)
				{
					CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(windowOwner, "Cannot access file: " + dst, programTitle, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, err);
					if (Debugger.IsAttached) Debugger.Break();
					return false;
				}
			}

			File.Move(tmpDest, dst);

			// Remove backup
			if (File.Exists(destSav))
			{
				File.Delete(destSav);
			}
		}
		catch (Exception err)
		{
			CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(windowOwner, "Cannot download file: " + srcFile + " : " + err.Message, programTitle, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None, MessageBoxOptions.None, 0, err);
			if (Debugger.IsAttached) Debugger.Break();
			return false;
		}

		// True is returned only once the downloaded file sits at dst.
		return true;
	}

    public static async Task<DbUpdateCheckResult> CheckForDatabaseUpdates(Window wpfWindow, ILogger? logger, ISqlInterfaceCalls wahooConnection, CheckVersionResults checkVersionResults)
    {
        // Null on an empty list; that and a GaltezaDb not above the current database version both give
        // None.
        var updateTo = checkVersionResults.GaltezaVersions.MaxBy(v => v.GaltezaDb);
        if (updateTo == null || updateTo.GaltezaDb <= StaticCode.CurrentDatabaseVersion) return DbUpdateCheckResult.None;
        
        // Declining returns UpdateAvailable and leaves any further handling to the caller.
        var anyResult = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(null, "An update for your WelraBex server is available." + Environment.NewLine + "Would you like to update now?", "WelraBex - " + StaticCode.CurrentDatabaseVersion, MessageBoxButton.YesNo, MessageBoxImage.Warning);
        if (anyResult != MessageBoxResult.Yes)
        {
            return DbUpdateCheckResult.UpdateAvailable;
        }

        // Setting UpdateVersion makes the following CheckForUpdates load that version's manifest
        // rather than the running assembly's.
        checkVersionResults.UpdateMode = 2;
        checkVersionResults.UpdateVersion = updateTo;

        // GaltezaVersions is already filled, so only the write test, host check and manifest steps run
        // again.
        if (!(await CheckForUpdates(wpfWindow, logger, wahooConnection, checkVersionResults, 0)))
        {
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(null, "There was a problem checking for updates.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
            // On failure the passed window is closed, and the result still reports an available
            // update.
            wpfWindow.Close();
            return DbUpdateCheckResult.UpdateAvailable;
        }
        // UpdateWindow receives the results with the filtered RemoteTable and the chosen version.
        GaltezaWindowService.CogShowDialog<UpdateWindow>(null, checkVersionResults);
        return DbUpdateCheckResult.InstallingUpdate;
    }
}
