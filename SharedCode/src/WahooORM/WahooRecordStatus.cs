namespace WahooORM;

/// <summary>
/// Change state of a row held in a WahooTable. The first names are the flags WahooTable acts on;
/// the callers spell the same states many ways, so those spellings stand here as aliases.
/// </summary>
[Flags]
public enum WahooRecordStatus
{
    Unchanged = 0,
    New = 1,
    Modified = 2,
    Deleted = 4,
    /// <summary>A child row of this record was added or changed.</summary>
    Child = 8,
    /// <summary>A placeholder row for "jump to an unassigned record" (not a database row).</summary>
    UnassignedJump = 16,
    /// <summary>A new row created by the program rather than the user; it is still new.</summary>
    NewByProgram = 32 | New,
    /// <summary>A user's edit: a row's change tracking sets it with Modified; set alone it marks the values read as the unchanged baseline (a row never read stays pending).</summary>
    Updated = 64,
    /// <summary>A saved row: not new (IsNewRecord) though its table holds no values read for it.</summary>
    KeepForUpdate = 128,

    ModifiedNew = New | Modified,

    // unchanged
    Unmodified = Unchanged,
    UnModified = Unchanged,
    UnmodifiedRecord = Unchanged,
    NotModified = Unchanged,
    NotChangedFromDatabase = Unchanged,
    NoChange = Unchanged,
    NoChanges = Unchanged,
    Existing = Unchanged,
    exists = Unchanged,
    RowSaved = Unchanged,
    Loaded = Unchanged,
    IsLoaded = Unchanged,
    RecordWasRead = Unchanged,
    FilledOutRow = Unchanged,
    Owned = Unchanged,
    None = Unchanged,
    Ok = Unchanged,
    Current = Unchanged,
    Undefined = Unchanged,
    CurrentCheckConcurrency = Unchanged,

    // new
    Added = New,
    ADDED = New,
    added = New,
    Add = New,
    AddRow = New,
    Insert = New,
    INSERT = New,
    Inserted = New,
    IsNew = New,
    NewRecord = New,
    NewRow = New,
    IsNewRecord = New,
    RecordWasNew = New,
    Untracked = New,
    AddOrUpdate = New,

    // modified
    Update = Modified,
    RowModified = Modified,
    RecordChanged = Modified,
    Dirty = Modified,
    DirtyNotValidYet = Modified,
    ModifyRow = Modified,
    ModelModified = Modified,
    IsModified = Modified,
    RightModified = Modified,
    NameChanged = Modified,
    modified = Modified,
    Field = Modified,

    // deleted / children
    Remove = Deleted,
    WahooRecordChildAdded = Child
}

/// <summary>
/// The change flags under the names WahooTableExtensions uses: rows changed, new rows, and both.
/// </summary>
public static class ModifiedFlags
{
    public const WahooRecordStatus ddRowsChanged = WahooRecordStatus.Modified;
    public const WahooRecordStatus ddlChanged = WahooRecordStatus.New;
    public const WahooRecordStatus ddAndDdlChanged = WahooRecordStatus.ModifiedNew;
}
