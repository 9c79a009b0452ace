/*
 * Holds one part line for the record keyed by EquPmId, with quantity and notes. Assigning Inv
 * copies its InventorId into InvId and keeps the previous Inv in OldInv.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class EquPmParts : WahooRecord
{
  [PrimaryKey, AutoGen]
  public int EquPmPartsId { get; set; }

  [ObservableProperty]
  public partial int EquPmId { get; set; }

  [ObservableProperty]
  public partial int InvId { get; set; }

  [WahooIgnore]
  public EquPm? EquPm { get; set; }

  [ObservableProperty, WahooIgnore]
  public partial Inventor? Inv { get; set; }
  partial void OnInvChanged(Inventor? oldValue, Inventor? newValue)
  {
    // Setting Inv to null leaves InvId unchanged.
    if (newValue is not null)
      InvId = newValue.InventorId;

    OldInv = oldValue;
  }

  public Inventor? OldInv;

  [ObservableProperty]
  public partial decimal? Qty { get; set; }

  [ObservableProperty]
  public partial string? Notes { get; set; }
}
