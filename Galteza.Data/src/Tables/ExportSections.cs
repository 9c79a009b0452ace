/*
 * Groups export details under a section. The generated ChangeAllowAllOnReportDetailsCommand sets
 * Show and Hide on each of a section's details to match its HasAllowAll.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Threading;
using System.Threading.Tasks;
using WahooORM;

namespace Galteza.Data.Tables;

public  partial class ExportSections : WahooRecord
{
  public ExportSections()
  {
  }

  [PrimaryKey] public int ExportSectionId { get; set; }
  public string ExportSectionName { get; set; }
  public int ParentSectionId { get; set; }
  public SynchronizedObservableCollection<ExportDetail> ExportDetails { get; set; }

  [ObservableProperty]
  private bool _hasAllowAll;

  [RelayCommand]
  private Task ChangeAllowAllOnReportDetailsAsync(object param, CancellationToken token)
  {
    // Arguments that are not sections, and sections whose ExportDetails is null, are left
    // untouched. The section passed in is changed, which need not be this one.
    if (param is not ExportSections item)
      return Task.FromResult(true);

    if (item.ExportDetails is not null)
      if (item.HasAllowAll)
        foreach (ExportDetail detail in item.ExportDetails)
        {
          // Only the setter given true updates EffectivePermissionValue, so the value ends true
          // here and false in the else branch.
          detail.Show = true;
          detail.Hide = false;
        }
      else
        foreach (var detail in item.ExportDetails)
        {
          detail.Hide = true;
          detail.Show = false;
        }
    return Task.FromResult(true);
  }
}
