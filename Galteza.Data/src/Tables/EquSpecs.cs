/*
 * Links an equipment id to a pick-list entry with a description. Setting PickItem copies its
 * PickListID.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables
{
  public  partial class EquSpecs : WahooRecord
  {
    [PrimaryKey, AutoGen]
    public int EquSpecsID { get; set; }

    [ObservableProperty]
    public partial int EquId { get; set; }

    [ObservableProperty]
    public partial int PickListID { get; set; }

    [ObservableProperty]
    public partial string? Description { get; set; }

    [ObservableProperty, WahooIgnore]
    public partial PickLists? PickItem { get; set; }
    /// <summary>
    /// A null PickItem resets PickListID to 0.
    /// </summary>
    partial void OnPickItemChanged(PickLists? value) => PickListID = value?.PickListID ?? 0;
  }
}
