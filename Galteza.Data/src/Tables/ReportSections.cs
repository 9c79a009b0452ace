using System.Threading.Tasks;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WahooORM;

namespace Galteza.Data.Tables;
/// <summary>
/// Allows the ability to categorize sections of reports for viewing. Used on the Report List page for clustering reports.
/// </summary>
public partial class ReportSections : WahooRecord
{
    [PrimaryKey]
    public int ReportSectionId { get; set; }
    public string ReportSectionName { get; set; } = string.Empty;
    public int ParentSectionId { get; set; }
    [ObservableProperty]
    private bool _hasAllowAll = false;
    /// <summary>
    /// This is populated from the cloud reports table.
    /// </summary>
    public SynchronizedObservableCollection<ReportDetail> ReportDetails { get; set; }
    public ReportSections() : base()
    {

    }
    /// <summary>
    /// Applies the passed section's HasAllowAll to every report in it, whichever section instance
    /// owns the command; anything other than a ReportSections argument does nothing.
    /// </summary>
    [RelayCommand]
    private Task ChangeAllowAllOnReportDetailsAsync(object param, CancellationToken token)
    {
        if (param is not ReportSections paramSection)
        {
            return Task.FromResult(true);
        }
        // A section with no loaded report details is skipped without error.
        if (paramSection.ReportDetails != null)
        {
            if (paramSection.HasAllowAll)
            {
                // Show is set before Hide so Hide's setter, which only acts on true, leaves
                // EffectivePermissionValue true.
                foreach (var report in paramSection.ReportDetails)
                {
                    report.Show = true;
                    report.Hide = false;
                }
            }
            else
            {
                // Hide is set before Show; with Show then false, EffectivePermissionValue stays
                // false.
                foreach (var report in paramSection.ReportDetails)
                {
                    report.Hide = true;
                    report.Show = false;
                }
            }
        }
        return Task.FromResult(true);
    }
}
