/*
 * Records one tire number and an optional quantity for an equipment id, with change notification
 * on each field except the key.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class EquTires : WahooRecord
{
  [PrimaryKey, AutoGen]
  public int EquTiresId { get; set; }

  [ObservableProperty]
  public partial int EquId { get; set; }

  [ObservableProperty]
  public partial string TireNbr { get; set; } = string.Empty;

  [ObservableProperty]
  public partial short? TireQty { get; set; }

}
