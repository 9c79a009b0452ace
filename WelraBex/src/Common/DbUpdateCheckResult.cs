namespace WelraBex.Common;

/// <summary>
/// What UpdateManager.CheckForDatabaseUpdates found.
/// </summary>
[Flags]
public enum DbUpdateCheckResult
{
    None = 0,
    UpdateAvailable = 1,
    ManualUpdateAvailable = 2,
    InstallingUpdate = 4,

    /// <summary>
    /// The name MainViewModel reads for InstallingUpdate.
    /// </summary>
    Installing = InstallingUpdate
}
