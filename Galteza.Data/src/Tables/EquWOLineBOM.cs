/*
 * Bill-of-materials line that ties a work-order line id to an inventory id, with a part quantity
 * and extra info. WoTask and Inv hold the related objects next to the ids.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

#nullable disable
namespace Galteza.Data.Tables;

public  partial class EquWOLineBOM : WahooRecord
{
  [PrimaryKey, AutoGen]
  public int WOLineBOMInx { get; set; } = -1;

  [ObservableProperty]
  public partial int WOLinesId { get; set; }

  [ObservableProperty]
  public partial int InventoryId { get; set; }

  [ObservableProperty]
  public partial decimal? PartQty { get; set; }

  [ObservableProperty]
  public partial string OtherInfo { get; set; }

  [ObservableProperty, WahooIgnore]
  public partial WOLines WoTask { get; set; }

  [ObservableProperty, WahooIgnore]
  public partial Inventor Inv { get; set; }
  /// <summary>
  /// Setting Inv to null resets InventoryId to 0. EquPmParts instead keeps its old id in that case.
  /// </summary>
  partial void OnInvChanged(Inventor value) => InventoryId = value?.InventorId ?? 0;
}
