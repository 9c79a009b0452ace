/*
 * Loads clock punches and employees when the view opens, converts punch times from UTC to local
 * time, and exposes a filtered list for display. Changing the employee, start date or end date
 * re-runs ApplyFilters, which rebuilds TimeClockItems from ClockDetailTable's rows. A load failure
 * hides the busy indicator, logs the exception and shows an error box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.Windows.Tools;
using WahooORM;
namespace WelraBex.Modules.Payroll
{
    public partial class TimeClockInfoViewModel : GaltezaBaseViewModel
    {
        public WahooTable<ClockDetail> ClockDetailTable { get; } = new();
        public WahooTable<PrFile> EmployeeTable { get; } = new();
        private readonly ILogger<TimeClockInfoViewModel>? _logger;

        /// <summary>
        /// Chains to the parameterless constructor; when that one is used directly the logger stays
        /// null, hence the null-conditional logging.
        /// </summary>
        public TimeClockInfoViewModel(ILogger<TimeClockInfoViewModel> logger) : this()
        {
            _logger = logger;
        }
        public TimeClockInfoViewModel()
        {
        }

        [ObservableProperty]
        private PrFile? _selectedEmployee;

        [ObservableProperty]
        private DateTime? _startDate;

        [ObservableProperty]
        private DateTime? _endDate;

        /// <summary>
        /// The punches the grid shows: ClockDetailTable's rows of the picked employee (all when none is
        /// picked) from the start date through the end date.
        /// </summary>
        [ObservableProperty]
        private List<ClockDetail> _timeClockItems = [];

        partial void OnSelectedEmployeeChanged(PrFile? value) => ApplyFilters();

        partial void OnStartDateChanged(DateTime? value) => ApplyFilters();

        partial void OnEndDateChanged(DateTime? value) => ApplyFilters();

        /// <summary>
        /// Employee numbers match after trimming and ignoring case, so " 12 " matches "12". Start
        /// uses midnight of its day; the end bound is midnight after EndDate, so an end value at
        /// 15:30 still includes punches later that day. Where keeps the query's order.
        /// </summary>
        private void ApplyFilters() =>
            TimeClockItems = ClockDetailTable.Rows.Where(cd =>
                    (SelectedEmployee is null || string.Equals(cd.EmployeeNbr?.Trim(), SelectedEmployee.EmpNbr?.Trim(), StringComparison.OrdinalIgnoreCase)) &&
                    (StartDate is null || cd.ClockTime >= StartDate.Value.Date) &&
                    (EndDate is null || cd.ClockTime < EndDate.Value.Date.AddDays(1)))
                .ToList();

        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);
                WahooTableConfiguration(ClockDetailTable);
                WahooTableConfiguration(EmployeeTable);
                ShowBusy("Loading Time Activity");
                RefreshUserSecurityRights(MenuId.TimeClockDevices);
                // Notifications stay off while rows are read and times converted, so bound views
                // do not refresh once per row; they are switched back on after the loop.
                ClockDetailTable.Rows.SuppressChangeNotifications = true; 
                // Left joins keep punches with no matching device or employee; OutFlag 1 reads
                // Out, 0 reads In, any other value gives null. Rows come grouped by employee,
                // newest first.
                await ClockDetailTable.PrepareWahooQueryAndReadResults("select cd.ClockDetailId,cd.ClockTime,cd.EmployeeNbr," +
                                                                       " cd.PostedTime, pfad.DeviceName, " +
                                                                       "CASE cd.OutFlag WHEN 1 THEN 'Out' WHEN 0 THEN 'In' END As OutDescription,"+
                                                                       "CAST(CONCAT(RTRIM(prf.FirstName), ' ', RTRIM(prf.LastName)) AS VARCHAR(56)) as EmployeeName " +
                                                                       "from ClockDetail as cd left outer join GALTEZADeviceProduct as pfd " +
                                                                       "on cd.DeviceId = pfd.ID left outer join GALTEZADevices as pfad " +
                                                                       "on pfad.DeviceID = pfd.DeviceID left outer join prfile as prf " +
                                                                       "on cd.EmployeeNbr = prf.EmpNbr " +
                                                                       "order by cd.EmployeeNbr, cd.ClockTime desc");
                
                foreach (var item in ClockDetailTable.Rows)
                {
                    // Stored times are UTC. Both are converted to local time for display, e.g.
                    // 14:00 UTC shows as 09:00 at UTC−5.
                    item.ClockTime = DateTime.SpecifyKind(item.ClockTime, DateTimeKind.Utc).ToLocalTime();
                    item.PostedTime = DateTime.SpecifyKind(item.PostedTime, DateTimeKind.Utc).ToLocalTime();
                    // Sets the status back to Undefined after the two time assignments above.
                    item.WahooModified = WahooRecordStatus.Undefined;
                }
                ClockDetailTable.Rows.SuppressChangeNotifications = false; 
                await EmployeeTable.PrepareWahooQueryAndReadResults("select * from prfile order by LastName, FirstName", "PRFILE");
                // The change hooks fire only when a filter value changes, so the list is filled
                // explicitly once rows are loaded.
                ApplyFilters();
                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load View Time Clock Activity.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Time Clock Activity.", "Load Error", MessageBoxButton.OK,
                    MessageBoxImage.Error, ex: ex);
            }
        }
    }
}
