/*
 * Observable report section that holds its reports and a command that applies the section's
 * HasAllowAll flag to every report in it at once.
 */
using System.Threading;
using System.Threading.Tasks;
using DravelorReportViewer.Helpers;
using WahooORM;

namespace DravelorReportViewer.Model
{
    public class ReportSections : ObservableWahooRecord
    {
        bool _hasAllowAll;

        [PrimaryKey]
        public int ReportSectionId { get; set; }
        
        public string ReportSectionName { get; set; }
        
        public int ParentSectionId { get; set; }
        
        public bool HasAllowAll
        {
            get => _hasAllowAll;
            set => SetProperty(ref _hasAllowAll, value);
        }

        public ReportSections()
        {
            // Binds to the (parameter, token) Create overload; the handler never reads the token.
            ChangeAllowAllOnReportDetailsCmd = AsyncCommand.Create(ChangeAllowAllOnReportDetailsAsync);
        }

        public SynchronizedObservableCollection<ReportDetail> ReportDetails { get; set; }

        public IAsyncCommand ChangeAllowAllOnReportDetailsCmd { get; protected set; }

        Task ChangeAllowAllOnReportDetailsAsync(object param, CancellationToken token)
        {
            // Works on the section passed as the command parameter, not on this instance; any
            // other parameter is ignored and a completed task is returned.
            if (param is not ReportSections ds) return Task.FromResult(true);

            if (ds.HasAllowAll)
            {
                foreach (var r in ds.ReportDetails)
                {
                    // The setter that can move EffectivePermissionValue is set true first in each
                    // branch, so each report ends with it true here and false below.
                    r.Show      = true;
                    r.Hide      = false;
                }
            }
            else
            {
                foreach (var r in ds.ReportDetails)
                {
                    r.Hide      = true;
                    r.Show      = false;
                }
            }

            return Task.FromResult(true);
        }
    }
}
