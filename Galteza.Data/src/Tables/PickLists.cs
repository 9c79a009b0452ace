/*
 * Pick-list entry row where editing the entry text or the active flag raises IsEditing. IsEditing
 * carries WahooIgnore.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class PickLists : WahooORM.WahooRecord
{
    [PrimaryKey, AutoGen]
    public int PickListID { get; set; }

    public string PickListSet { get; set; } = string.Empty;

    [ObservableProperty]
    private string _pickListEntry = string.Empty;

    /// <summary>
    /// The generated setter runs this only when the value actually changes, so assigning the same
    /// text leaves IsEditing alone.
    /// </summary>
    partial void OnPickListEntryChanged(string value)
    {
        IsEditing = true;
    }

    [ObservableProperty]
    private bool? _isActive;

    partial void OnIsActiveChanged(bool? value)
    {
        IsEditing = true;
    }

    [ObservableProperty]
    [property: WahooIgnore]
    private bool _isEditing;
}
