/*
 * Resets overtime tracking for every employee. After a yes/no confirmation, the initialize command
 * runs one UPDATE on the PrFile table. The UPDATE zeroes the accumulated and declined overtime
 * fields and stores the chosen date, then the command reports success and shuts the program down.
 * Loading calls SingleUserWarning, runs the base load and then refreshes security rights for the
 * Initializeovertime menu entry. A failure in either path hides the busy indicator, is logged when
 * a logger was injected, and is shown to the user; a load failure also marks loading complete and
 * closes the window.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using WelraBex.Common;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Payroll;

public partial class InitializeOvertimeViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Null when the parameterless constructor is used, which is why every logging call uses the
    /// null-conditional operator.
    /// </summary>
    private readonly ILogger<InitializeOvertimeViewModel> _logger;

    [ObservableProperty]
    private DateTime _newOvertimeDate = DateTime.Now;

    public InitializeOvertimeViewModel() : base()
    {
    }

    public InitializeOvertimeViewModel(ILogger<InitializeOvertimeViewModel> logger) : this()
    {
        _logger = logger;
    }

    #region Commands
    [RelayCommand]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    private async Task InitializeOvertimeAsync()
    {
        try
        {
            // Confirm with user
            var result = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(
                WpfWindow,
                $"Overtime Equalization fields will be zeroed for all employees and set to start past {NewOvertimeDate.ToShortDateString()}.{Environment.NewLine}Are you sure?",
                "Initialize Overtime",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            // Any answer other than Yes returns before the busy indicator or the update, so the
            // data is left untouched.
            if (result != MessageBoxResult.Yes)
                return;

            ShowBusy("Initializing Overtime");

            // No WHERE clause: every row of the table is reset, zeroing both overtime fields and
            // setting the through-date to the chosen date as yyyyMMdd text.
            await WahooConnection.ExecuteNonQueryAsync($"UPDATE {nameof(PrFile)} SET OTAccum = 0, OTHrsDeclined = 0, OTAccumThruDate='{NewOvertimeDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'");

            HideBusy(true);
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(
                WpfWindow,
                "Overtime was initialized successfully.",
                "Initialize overtime successful",
                MessageBoxButton.OK,
                MessageBoxImage.Information);

            // After a successful reset the whole program is shut down, not just this window.
            ShutdownProgram(WpfWindow);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue with initializing overtime.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with initializing overtime. Please try again.", "Initialize Overtime Failed", exception: ex);
        }
    }

    [RelayCommand]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    private void Cancel()
    {
        WpfWindow.Close();
    }
    #endregion Command

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            SingleUserWarning(WpfWindow);

            await base.OnLoadedAsync(passed);

            RefreshUserSecurityRights(MenuId.Initializeovertime);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Initialize Overtime.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Initialize Overtime.", "Load Error", exception: ex);

            // Loading is marked complete before the window closes, so the failed load ends the
            // same way a finished one would.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }
}
