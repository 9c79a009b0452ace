/*
 * Backs a window that collects the settings for a state trunkline year-end adjustment: fiscal
 * year, two account numbers, a report date and the fiscal year range. The constructors fill in
 * defaults. OnLoadedAsync then replaces any of these defaults that have a matching row in a
 * named-pair section read from the database. Two commands let the user finish from the window or
 * open the report center at the general ledger reports menu.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Controllers;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.SharedView;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class StateTrunklineAdjustmentViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Section name passed to NamedPairController.GetSection; each row's KeyName decides which
        /// property the row sets.
        /// </summary>
        private const string NpSection = "StateTunkline";
        private readonly ILogger<StateTrunklineAdjustmentViewModel>? _logger;

        /// <summary>
        /// Chains to the parameterless constructor so the defaults are set before the logger is
        /// stored; with no logger, the null-conditional logging calls do nothing.
        /// </summary>
        public StateTrunklineAdjustmentViewModel(ILogger<StateTrunklineAdjustmentViewModel> logger)
            : this()
        {
            _logger = logger;
        }

        public StateTrunklineAdjustmentViewModel()
        {
            // Falls back to the current calendar year when no fiscal year start date is
            // configured.
            FiscalYear = AppSettings.SysFiscalYearStartDate?.Year ?? DateTime.Now.Year;
            MaintAcctNumber = "A517";
            NonMaintAcctNumber = "A518";
            ReportDate = DateTime.Today;

            var oct1 = new DateTime(DateTime.Now.Year, 10, 1);
            // The year runs from October 1 to the next October 1. In March the start is October 1
            // of the previous year; in November it is October 1 of this year.
            YearStartDate = DateTime.Today < oct1 ? oct1.AddYears(-1) : oct1;
            YearEndDate = YearStartDate.AddYears(1);
        }

        [ObservableProperty]
        private int _fiscalYear;

        [ObservableProperty]
        private bool _calcEquAdjustmentByStateCode;

        [ObservableProperty]
        private string _maintAcctNumber;

        [ObservableProperty]
        private string _nonMaintAcctNumber;

        [ObservableProperty]
        private DateTime _reportDate;

        [ObservableProperty]
        private DateTime _yearStartDate;

        [ObservableProperty]
        private DateTime _yearEndDate;

        [RelayCommand]
        private async Task ProduceYearEndAdjustmentAsync()
        {
            try
            {
                await Task.CompletedTask;

                // The null-forgiving operator relies on WpfWindow being set before the command can
                // run.
                WpfMessageBox.Show(WpfWindow!, "State Trunkline Year End Adjustment Complete.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                WpfWindow!.Close();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Year end adjustment error");
                // Passes the exception to the message box so its details can be shown with the
                // error.
                WpfMessageBox.Show(WpfWindow!, "There was an error producing the year-end adjustment.", "Error", 
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            }
        }


        [RelayCommand]
        private static void OpenStateTrunklineReports()
        {
            // Stays null if no module holds the general ledger reports entry, and the report
            // center is then opened with a null menu.
            MenuItem? reportMenu = null;
            foreach (var modRpt in StaticCode.UserMenuList)
            {
                // Takes the first matching entry from the first module that has one; later modules
                // are not searched.
                var moduleReportMenu = modRpt.MenuItems.FirstOrDefault(men => men.MenuIdentifier == (int)MenuId.GeneralLedgerReports);
                if (moduleReportMenu is not null)
                {
                    reportMenu = moduleReportMenu;
                    break;
                }
            }

            // The returned task is discarded, so the command returns without waiting for the
            // window.
            _ = GaltezaWindowService.CogShowWindow<ReportCenterWindow>(null, reportMenu);
        }

        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);

                base.RefreshUserSecurityRights(MenuId.GeneralLedger);
                ShowBusy("Loading State Trunkline Year End Adjustment");

                // Disposed when the try block exits, including when it exits by an exception.
                using var namedPairs = await NamedPairController.GetSection(NpSection, WahooConnection);

                foreach (var np in namedPairs.Rows)
                {
                    // Keys are compared case-sensitively and unmatched keys are ignored; for a
                    // repeated key, the last row wins.
                    if (np.KeyName == "FiscalYear")
                    {
                        // A value that cannot be parsed skips the row and leaves the constructor's
                        // default in place.
                        if (!int.TryParse(np.NPValue, out var fY)) continue;
                        FiscalYear = fY;
                    }
                    else if (np.KeyName == "STAcct3")
                    {
                        // A null value clears the account number instead of keeping the default.
                        MaintAcctNumber = np.NPValue ?? string.Empty;
                    }
                    else if (np.KeyName == "NonMaintAcct3")
                    {
                        NonMaintAcctNumber = np.NPValue ?? string.Empty;
                    }
                    else if (np.KeyName == "ReportDate")
                    {
                        if (!DateTime.TryParse(np.NPValue, out var rptDt)) continue;
                        ReportDate = rptDt;
                    }
                    else if (np.KeyName == "YearStartDate")
                    {
                        if (!DateTime.TryParse(np.NPValue, out var ystDt)) continue;
                        YearStartDate = ystDt;
                    }
                    else if (np.KeyName == "EndDate")
                    {
                        if (!DateTime.TryParse(np.NPValue, out var yedDt)) continue;
                        YearEndDate = yedDt;
                    }
                }
                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load State Trunkline Year End Adjustment.");
                WpfMessageBox.Show(WpfWindow!, "Unable to load State Trunkline Year End Adjustment.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                // Marks loading as completed even on failure, before the window is closed.
                IsLoadedCompleted = true;
                WpfWindow!.Close();
            }
        }
    }
}
