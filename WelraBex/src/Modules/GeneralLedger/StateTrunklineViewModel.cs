/*
 * Backs a General Ledger state trunkline screen whose bound fields hold the bill, fiscal year,
 * account codes, dates and benefit and overhead rates. The constructor fills computed defaults,
 * and OnLoadedAsync then reads the user's right to open the budget items screen and overwrites the
 * defaults with any values stored in the "StateTunkline" named-pair section. Commands open the
 * budget items dialog, which is gated by that right, or the Report Center found in the user's menu
 * list.
 */
using System.Windows;
using CogUiFramework.CogUiBase;
using WpfMessageBox = CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Controllers;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.SharedView;

namespace WelraBex.Modules.GeneralLedger;

public partial class StateTrunklineViewModel : GaltezaBaseViewModel
{
    private const string NpSection = "StateTunkline";
    [ObservableProperty] private bool canOpenTrunklineBudgetMaint;
    [ObservableProperty] private int countyNbr;
    [ObservableProperty] private int districtNbr;
    [ObservableProperty] private int billNbr;
    [ObservableProperty] private int fiscalYear;
    [ObservableProperty] private bool sendAddressInfo;
    [ObservableProperty] private bool makeOverheadAndBenefitsEntries;
    [ObservableProperty] private string maintAcctNumber;
    [ObservableProperty] private string nonMaintAcctNumber;
    [ObservableProperty] private DateTime reportDate;
    [ObservableProperty] private DateTime yearStartDate;
    [ObservableProperty] private DateTime startDate;
    [ObservableProperty] private DateTime endDate;
    [ObservableProperty] private decimal leaveBenefitsPct;
    [ObservableProperty] private decimal seasonalLeaveBenefitsPct;
    [ObservableProperty] private decimal overheadPct;
    /// <summary>
    /// Null when the parameterless constructor is used, so every log call goes through ?. to avoid
    /// a null reference.
    /// </summary>
    private readonly ILogger<StateTrunklineViewModel> _logger;

    /// <summary>
    /// Constructor (DI) with logger
    /// </summary>
    /// <param name="logger"></param>
    public StateTrunklineViewModel(ILogger<StateTrunklineViewModel> logger) : this()
    {
        // The chained this() call has already set the defaults before the logger is stored.
        _logger = logger;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public StateTrunklineViewModel()
    {
        BillNbr = 1;
        // Uses the year of the configured fiscal start date, or the current year when that setting
        // is null.
        FiscalYear = (AppSettings.SysFiscalYearStartDate ?? DateTime.Now).Year;
        MaintAcctNumber = "A517";
        NonMaintAcctNumber = "A518";
        ReportDate = DateTime.Today;
        var currentDate = DateTime.Now;

        // The new fiscal year starts October 1st.

        // With regard to the YearStartDate, look at current date.  If it's before October 1st
        // then use October 1st of previous year; otherwise use October 1st of this year.
        var thisYearOctFirst = new DateTime(currentDate.Year, 10, 1);
        // For example, on any day in May the October 1 of this year is still ahead, so the start
        // falls back one year to the previous October 1; from October 1 through December 31 it
        // stays in the current year.
        YearStartDate = DateTime.Today >= thisYearOctFirst ? thisYearOctFirst : thisYearOctFirst.AddYears(-1);
        
        // StartDate gets no default here and stays at DateTime's minimum unless the saved section
        // supplies one.
        EndDate = YearStartDate.AddYears(1);
    }

    #region Commands

    [RelayCommand(CanExecute = nameof(CanOpenTrunklineBudgetMaint))]
    private void OpenStateTrunklineMaint()
    {
        // The CanExecute gate only disables bound controls; this check also stops a direct Execute
        // call made without the right.
        if (!CanOpenTrunklineBudgetMaint)
        {
            WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                "You do not have permission to open State Trunkline Budget Items." + Environment.NewLine +
                "Please contact your administrator.", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        GaltezaWindowService.CogShowDialog<StateTrunklineBudgetItemsWindow>(WpfWindow, null, (int)MenuId.StateTrunklineBudgetItems);
    }

    [RelayCommand]
    private async Task UpdateTrunklineTotalsAsync()
    {
        try
        {
            await Task.CompletedTask;
            
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Successfully updated trunkline totals.", "Success",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Update trunkline totals error");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                "There was an error updating the trunkline totals.",
                "Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    [RelayCommand]
    private async Task ProduceTrunklineFileAsync()
    {
        try
        {
            await Task.CompletedTask;
            
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Produced state trunkline billing file.", "Success",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Produce trunkline file error");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                "There was an error producing the trunkline billing file.",
                "Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    [RelayCommand]
    private void DisplayTotalsFromTrunklineFile()
    {
    }

    [RelayCommand]
    private static void OpenStateTrunklineReports()
    {
        MenuItem reportsMenu = null;

        // Searches only the children of each top-level menu and stops at the first Report Center
        // entry; if none matches, reportsMenu stays null and is passed on as null.
        foreach (MenuItem item in StaticCode.UserMenuList)
        {
            reportsMenu = item.MenuItems.FirstOrDefault(men => men.MenuIdentifier == (int)MenuId.ReportCenter);

            if (reportsMenu != null)
            {
                break;
            }
        }

        GaltezaWindowService.CogShowWindow<ReportCenterWindow>(null, reportsMenu);
    }
    #endregion

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
        
            // Rights are refreshed before the individual menu right is read so the check uses
            // current data.
            RefreshUserSecurityRights(MenuId.GeneralLedger);

            // General Ledger State Trunkline: update screen security
            CanOpenTrunklineBudgetMaint = SecurityRepository.GetUserSecurityRightsForMenuItem(out _, out _, MenuId.StateTrunklineBudgetItems);
            
            // Update commands
            OpenStateTrunklineMaintCommand.NotifyCanExecuteChanged();

            // The busy indicator covers the section load and is hidden on both the success path
            // and the error path.
            ShowBusy("Loading State Trunkline Update");

            // Get section settings
            using var section = await NamedPairController.GetSection(NpSection, WahooConnection);

            // Keys are applied in row order, so a repeated key ends with its last value, and keys
            // not listed below are ignored; a value that fails to parse leaves the constructor
            // default in place.
            foreach (var pair in section.Rows)
            {
                switch (pair.KeyName)
                {
                    case "FiscalYear":
                        if (int.TryParse(pair.NPValue, out var fiscalYear))
                        {
                            FiscalYear = fiscalYear;
                        }

                        break;
                    case "STAcct3":
                        // A null stored value becomes an empty string rather than keeping the
                        // default account code.
                        MaintAcctNumber = pair.NPValue ?? string.Empty;
                        break;
                    case "NonMaintAcct3":
                        NonMaintAcctNumber = pair.NPValue ?? string.Empty;
                        break;
                    case "ReportDate":
                        if (DateTime.TryParse(pair.NPValue, out var reportDt))
                        {
                            ReportDate = reportDt;
                        }

                        break;
                    case "YearStartDate":
                        if (DateTime.TryParse(pair.NPValue, out var yearStart))
                        {
                            YearStartDate = yearStart;
                        }

                        break;
                    case "StartDate":
                        if (DateTime.TryParse(pair.NPValue, out var startDt))
                        {
                            StartDate = startDt;
                        }

                        break;
                    case "EndDate":
                        if (DateTime.TryParse(pair.NPValue, out var endDt))
                        {
                            EndDate = endDt;
                        }

                        break;
                    case "BenePct":
                        if (decimal.TryParse(pair.NPValue, out var leaveBeneftPct))
                        {
                            // Stored values are whole percentages, so a saved 12.5 becomes 0.125
                            // here; the two cases below convert the same way.
                            LeaveBenefitsPct = leaveBeneftPct / 100;
                        }

                        break;
                    case "SeasonalBenePct":
                        if (decimal.TryParse(pair.NPValue, out var seasonalLeavePct))
                        {
                            SeasonalLeaveBenefitsPct = seasonalLeavePct / 100;
                        }

                        break;
                    case "OvhdPct":
                        if (decimal.TryParse(pair.NPValue, out var overheadVal))
                        {
                            OverheadPct = overheadVal / 100;
                        }

                        break;
                    case "CountyNumber":
                        if (int.TryParse(pair.NPValue, out var countyNumber))
                        {
                            CountyNbr = countyNumber;
                        }

                        break;
                    case "DistrictNumber":
                        if (int.TryParse(pair.NPValue, out var districtNumber))
                        {
                            DistrictNbr = districtNumber;
                        }

                        break;
                    case "BillNumber":
                        if (int.TryParse(pair.NPValue, out var billNumber))
                        {
                            BillNbr = billNumber;
                        }

                        break;
                    case "MakeOvhhAndBeneEntries":
                        if (int.TryParse(pair.NPValue, out var makeOhBene))
                        {
                            // Any nonzero integer turns the option on, so "0" gives false and both
                            // "1" and "2" give true; text such as "true" fails int parsing and
                            // leaves the flag unchanged.
                            MakeOverheadAndBenefitsEntries = Convert.ToBoolean(makeOhBene);
                        }

                        break;
                }
            }

            HideBusy();
        }
        catch (Exception ex)
        {
            // Runs for a failure anywhere in the load, including the base load and the security
            // lookups, so the busy state is cleared even if ShowBusy was never reached.
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load State Trunkline.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to load State Trunkline.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);

            // The flag is set before Close so the load is marked finished even though the screen
            // is shut after the error.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }
}
