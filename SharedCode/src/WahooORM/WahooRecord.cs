using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace WahooORM;

/// <summary>
/// Base of the row classes read and written by WahooTable. It keeps the row's change state
/// (WahooModified) and the values as last read from or written to the database (WahooOrigdata,
/// by column ordinal of the table's result schema). Changing a column property of a loaded row
/// marks it Modified and Updated.
/// </summary>
public class WahooRecord : ObservableObject
{
    private WahooRecordStatus _wahooModified = WahooRecordStatus.New;
    private int _trackingSuspended;

    /// <summary>Change state of the row.</summary>
    [WahooIgnore]
    public WahooRecordStatus WahooModified
    {
        get => _wahooModified;
        set => SetProperty(ref _wahooModified, value);
    }

    /// <summary>Values as loaded from the database, by column ordinal; null for a row never read or saved.</summary>
    [WahooIgnore]
    public object[] WahooOrigdata { get; set; }

    /// <summary>When the row was last read or written by its table.</summary>
    [WahooIgnore]
    public DateTime Wahoo_LastModified { get; set; }

    /// <summary>True while the row has not been saved to the database.</summary>
    public bool IsNewRecord() => WahooModified.HasFlag(WahooRecordStatus.New) || (WahooOrigdata is null && !WahooModified.HasFlag(WahooRecordStatus.KeepForUpdate));

    /// <summary>True when the row is new, modified, deleted or has changed children not yet saved, or was never read and is marked Updated.</summary>
    public bool HasPendingChanges() =>
        (WahooModified & (WahooRecordStatus.New | WahooRecordStatus.Modified | WahooRecordStatus.Deleted | WahooRecordStatus.Child)) != 0
        || (WahooModified.HasFlag(WahooRecordStatus.Updated) && IsNewRecord());

    /// <summary>Stops change tracking while the table fills the row.</summary>
    internal void SuspendTracking() => _trackingSuspended++;

    internal void ResumeTracking() => _trackingSuspended--;

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (_trackingSuspended > 0 || e.PropertyName is null || e.PropertyName == nameof(WahooModified))
        {
            return;
        }

        if ((_wahooModified & (WahooRecordStatus.New | WahooRecordStatus.UnassignedJump)) != 0)
        {
            return;
        }

        if (WahooMapper.IsColumn(GetType(), e.PropertyName))
        {
            WahooModified = _wahooModified | WahooRecordStatus.Modified | WahooRecordStatus.Updated;
        }
    }
}

/// <summary>
/// A WahooRecord whose properties are written by hand with SetProperty (Dravelor report models).
/// </summary>
public class ObservableWahooRecord : WahooRecord
{
}
