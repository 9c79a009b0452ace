/*
 * Describes one export with its SQL and its permission flags. Hide and Show each raise their own
 * change notification. Setting Hide to true forces EffectivePermissionValue to false, and setting
 * Show to true forces it to true.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public  partial class ExportDetail : WahooRecord
{
  public ExportDetail()
  {
    PassedParams = [];
  }

  [PrimaryKey] public int ExportId { get; set; }
  public int ExportSectionId { get; set; }
  public string ExportDescription { get; set; }
  public string ExportName { get; set; }

  [ObservableProperty]
  private string _exportSQL;

  [ObservableProperty]
  private bool _inheritedFromGroup = true;

  private bool _hide = true;
  private bool _show;

  public bool Hide
  {
    get => _hide;
    set
    {
      SetProperty(ref _hide, value);
      // Setting either flag to false leaves EffectivePermissionValue alone. If both are set to
      // true, the later assignment decides its value.
      if (value)
        EffectivePermissionValue = false;
    }
  }
  public bool Show
  {
    get => _show;
    set
    {
      SetProperty(ref _show, value);
      if (value)
        EffectivePermissionValue = true;
    }
  }

  [ObservableProperty]
  private bool _groupPermissionValue;
  [ObservableProperty]
  private bool _effectivePermissionValue;

  [ObservableProperty]
  private bool _hasParameters;

  public List<string> PassedParams { get; set; }

  ~ExportDetail()
  {
    PassedParams.Clear();
  }
}
