/*
 * Backs a window for editing payroll year start date rows held in a WahooTable. On load it shows a
 * busy indicator, refreshes security rights, configures the table and reads every row from
 * PRYearStartDates; if loading fails it logs the error, reports it and closes the window. A new
 * row gets the year after the highest existing year and a start date one year after the latest,
 * and is then scrolled into view in the window's grid. Delete asks for confirmation and writes at
 * once, while Done writes pending edits only when no duplicates are found and then closes.
 */
using System.Runtime.Intrinsics.Arm;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using Galteza.Data.Tables;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Microsoft.VisualBasic.FileIO;
using Galteza.Data;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using Syncfusion.UI.Xaml.Grid.Helpers;
using WahooORM;
using static System.Collections.Specialized.BitVector32;
using System.Windows;
using RuntimeHelpers = System.Runtime.CompilerServices.RuntimeHelpers;
using Galteza.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.ScrollAxis;
using WahooORM;
using static System.Collections.Specialized.BitVector32;

namespace WelraBex.Modules.Payroll;

public partial class PayrollYearStartDatesViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Changing the selection also raises a change notification for CanDeleteYearStartDate, because
    /// that property reads this field.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanDeleteYearStartDate))]
    private PRYearStartDates selectedPrYearStartDate;

    public WahooTable<PRYearStartDates> PrYearStartDatesTable { get; } = new WahooTable<PRYearStartDates>();

    public PayrollYearStartDatesViewModel()
    {
    }

    /// <summary>
    /// Both conditions must hold, so a user with delete rights but no selected row gets false.
    /// </summary>
    public bool CanDeleteYearStartDate => UserCanDelete && SelectedPrYearStartDate != null;

    private readonly ILogger<PayrollYearStartDatesViewModel>? _logger;
    /// <summary>
    /// Chains to the parameterless constructor; when that one is used alone, _logger stays null,
    /// which is why every logging call uses ?.
    /// </summary>
    public PayrollYearStartDatesViewModel(ILogger<PayrollYearStartDatesViewModel> logger) : this()
    {
        _logger = logger;
    }

    [RelayCommand]
    private void NewPayrollYearStartDate()
    {
        SelectedPrYearStartDate = PrYearStartDatesTable.NewRow(true);
        // Example: rows for years 2023 and 2024 give the new row 2025.
        SelectedPrYearStartDate.PRYear = PrYearStartDatesTable.Rows.Max(x => x.PRYear) + 1;
        // The null-conditional keeps the start date null when the latest existing start date is
        // null.
        SelectedPrYearStartDate.PRStartDate = PrYearStartDatesTable.Rows.Max(x => x.PRStartDate)?.AddYears(1);
        ScrollToItem(SelectedPrYearStartDate);
    }

    [RelayCommand]
    private async Task DeletePayrollYearStartDateAsync(object param, CancellationToken token)
    {
        // Does nothing when the parameter is not a PRYearStartDates row or the user declines the
        // confirmation.
        if (param is PRYearStartDates item && await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex"))
        {
            PrYearStartDatesTable.DeleteRow(item);
            // The delete is written to the database at once, unlike other edits, which wait for
            // Done.
            await PrYearStartDatesTable.UpdateAsync();
            SelectedPrYearStartDate = null;
        }
    }

    [RelayCommand]
    private async Task DoneAsync()
    {
        try
        {
            // While duplicates are reported nothing is saved and the window stays open so the user
            // can correct them.
            if (!PrYearStartDatesTable.Rows.HasDuplicates())
            {
                // When nothing is new or changed, the write and the success message are skipped,
                // but the window still closes.
                if (PrYearStartDatesTable.Rows.Any(item => item.HasPendingChanges() || item.IsNewRecord()))
                {
                    await PrYearStartDatesTable.UpdateAsync();

                    WpfMessageBox.Show(
                        WpfWindow,
                        "The changes to the payroll year start dates were successfully saved.",
                        "Payroll Year Start Dates",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }

                WpfWindow.Close();
            }
            else
            {
                WpfMessageBox.Show(
                    WpfWindow,
                    "There are duplicate payroll years, please make sure that each payroll year is unique.",
                    "Cannot save",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }
        catch (Exception ex)
        {
            // A failed write leaves the window open with the edits in place and shows the
            // exception in the message box.
            _logger?.LogError(ex, "An error occurred while saving the payroll year start dates.");

            WpfMessageBox.Show(
                WpfWindow,
                "An error occurred while saving the payroll year start dates.",
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.OK,
                MessageBoxOptions.None,
                0,
                ex);
        }
    }

    private void ScrollToItem(PRYearStartDates item)
    {
        // The cast requires this view model to be hosted by a PayrollYearStartDatesWindow.
        var dataGrid = ((PayrollYearStartDatesWindow)WpfWindow).DataGrid;
        var index = dataGrid.ResolveToRowIndex(item);

        // If the item cannot be resolved to a row, the grid's first row index is used instead; if
        // that is also negative, nothing is scrolled.
        if (index < 0)
        {
            index = dataGrid.GetFirstRowIndex();
        }

        if (index >= 0)
        {
            dataGrid.ScrollInView(new RowColumnIndex(index, 0));
            dataGrid.SelectedIndex = index - 1;
        }
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            ShowBusy("Loading Payroll Year Start Dates");
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.Security);
            WahooTableConfiguration(PrYearStartDatesTable);
            await PrYearStartDatesTable.PrepareWahooQueryAndReadResults("select * from PRYearStartDates");
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Payroll Year Dates.");

            WpfMessageBox.Show(
                WpfWindow,
                "Unable to load Payroll Year Dates.",
                "Load Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.OK,
                MessageBoxOptions.None,
                0,
                ex);

            // Set before the window closes after a load failure.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
        finally
        {
            // Runs after both a successful and a failed load, so the busy indicator never stays
            // shown.
            HideBusy();
        }
    }
}
