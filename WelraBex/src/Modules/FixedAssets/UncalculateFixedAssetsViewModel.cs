/*
 * Lets the user reverse fixed asset calculation entries posted in the current fiscal year.
 * OnLoadedAsync configures the one WahooTable, applies security rights, then calls OnRefreshAsync,
 * which loads the fixed asset DB and CR ledger rows into that table but displays only the DB rows,
 * annotating the disposed and carried-forward ones. The uncalculate command checks the whole
 * selection against the table first. It then deletes each chosen DB row and either deletes its
 * matching CR row or adds the DB amount into a shared CR row. All changes are saved with a single
 * UpdateAsync call, followed by a reload. The table is the shared state: DisplayTrans and
 * SelectedTrans hold rows taken from it, and TransactionId links a selection back to its table
 * row.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.Linq;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using WahooORM;


namespace WelraBex.Modules.FixedAssets;

public partial class UncalculateFixedAssetsViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Null when the parameterless constructor is used alone, so every log call goes through ?. .
    /// </summary>
    private readonly ILogger<UncalculateFixedAssetsViewModel>? _logger;

    /// <summary>Holds the list of Fixed Asset Calculations</summary>
    private readonly WahooTable<FATrans> _fixedAssetsActivityList = new();

    public UncalculateFixedAssetsViewModel()
    {
    }

    /// <summary>
    /// Filled by OnRefreshAsync with the DB rows of the table only; the CR rows stay hidden in the
    /// table for use during uncalculation.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<FATrans> _displayTrans = [];

    /// <summary>
    /// Typed as object because it receives the grid's selection; the command casts each item to
    /// FATrans.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<object>? _selectedTrans;

    /// <summary>
    /// Chains to the parameterless constructor, then stores the logger.
    /// </summary>
    public UncalculateFixedAssetsViewModel(ILogger<UncalculateFixedAssetsViewModel> logger)
        : this()
    {
        _logger = logger;
    }

    /// <summary>
    /// Command to uncalculate a Fixed Asset
    /// </summary>
    [RelayCommand]
    private async Task UncalculateFixedAssetsAsync()
    {
        // An empty or null selection stops here, before the confirmation prompt appears.
        if (SelectedTrans == null || SelectedTrans.Count == 0)
        {
            WpfMessageBox.Show(
                this.WpfWindow!,
                "No Fixed Asset calculations were selected to uncalculate.",
                "No calculations selected");
            return;
        }

        MessageBoxResult result = WpfMessageBox.Show(
            this.WpfWindow!,
            "Are you sure you want to uncalculate the selected fixed asset items?",
            "Uncalculate Fixed Assets",
            MessageBoxButton.YesNo,
            MessageBoxImage.Information);

        // Any answer other than Yes, including closing the dialog, leaves the data unchanged.
        if (result != MessageBoxResult.Yes)
            return;

        ShowBusy("Uncalculating the selected Fixed Assets calculations");

        try
        {
            // Rows are collected first and deleted only after every selected row passes
            // validation, so a rejected selection deletes nothing.
            List<FATrans> transToRemove = [];
            foreach (FATrans dbTrans in SelectedTrans.Cast<FATrans>())
            {

                // Each DB row of the same asset (code compared case-insensitively) dated on or
                // after the selected row must also be selected. For example, with DB rows for one
                // asset in March, June and September, selecting June alone is refused because
                // September is not selected, while June plus September passes. A row with a null
                // EffDate never satisfies the >= test, so it never blocks a selection.
                if (_fixedAssetsActivityList.Rows.Where(tr =>
                                          string.Equals(tr.FACode, dbTrans.FACode, StringComparison.OrdinalIgnoreCase)
                                          && tr.EffDate >= dbTrans.EffDate
                                          && string.Equals(tr.SOEType, "DB", StringComparison.OrdinalIgnoreCase))
                                      .Any(tr => !SelectedTrans.Contains(tr)))
                {
                    HideBusy();
                    WpfMessageBox.Show(
                        this.WpfWindow!,
                        $"Cannot uncalculate unless all calculations for Fixed Asset {dbTrans.FACode} with a greater or equal effective date are also selected.",
                        "Cannot uncalculate Fixed Assets with future calculations",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );
                    return;
                }

                // Finds the selected row's table row by TransactionId; a selected row with no
                // table match is skipped without any message.
                FATrans? assetTrans = _fixedAssetsActivityList.Rows.FirstOrDefault(fa => fa.TransactionId == dbTrans.TransactionId);
                if (assetTrans is not null)
                {
                    // Any disposed asset in the selection aborts the whole command before anything
                    // is deleted.
                    if (assetTrans.DispDate is not null)
                    {
                        WpfMessageBox.Show(
                            this.WpfWindow!,
                            $"Fixed Asset {assetTrans.FACode} has been disposed of. Cannot Uncalculate Fixed Assets that have been disposed of.",
                            "Cannot Uncalculate Disposed of Fixed Assets",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        HideBusy();
                        return;
                    }
                    transToRemove.Add(assetTrans);
                }
            }

            foreach (FATrans dbTrans in transToRemove)
            {
                // The first pass looks for a CR row that matches on account, journal number, asset
                // code and effective date, and therefore belongs to this asset alone.
                FATrans? costTrans = _fixedAssetsActivityList.Rows.FirstOrDefault(cr =>
                                                    string.Equals(cr.Acct1, dbTrans.Acct1, StringComparison.OrdinalIgnoreCase)
                                                    && cr.JrnlNbr == dbTrans.JrnlNbr
                                                    && string.Equals(cr.FACode, dbTrans.FACode, StringComparison.OrdinalIgnoreCase)
                                                    && cr.EffDate == dbTrans.EffDate
                                                    && string.Equals(cr.SOEType, "CR", StringComparison.OrdinalIgnoreCase));

                if (costTrans is not null)
                {
                    // A CR row tied to this asset is removed together with its DB row.
                    _fixedAssetsActivityList.DeleteRow(costTrans);
                }
                else
                {

                    // The fallback pass drops the asset-code condition and picks the first CR row
                    // sharing the same account, journal and date.
                    costTrans = _fixedAssetsActivityList.Rows.FirstOrDefault(cr =>
                                                     string.Equals(cr.Acct1, dbTrans.Acct1, StringComparison.OrdinalIgnoreCase)
                                                     && cr.JrnlNbr == dbTrans.JrnlNbr
                                                     && cr.EffDate == dbTrans.EffDate
                                                     && string.Equals(cr.SOEType, "CR", StringComparison.OrdinalIgnoreCase));

                    if (costTrans is not null)
                    {
                        // This shared CR row is kept and receives the DB amount instead of being
                        // deleted: a CR amount of 900 with a DB amount of 300 becomes 1200. If
                        // either amount is null, the result is null.
                        costTrans.Amount += dbTrans.Amount;
                    }
                }
                // The DB row is deleted whichever way its CR row was handled.
                _fixedAssetsActivityList.DeleteRow(dbTrans);
            }

            //Updates Fixed Asset Costs and Calculation Data
            //all Add/Update/Deletes
            await _fixedAssetsActivityList.UpdateAsync();

            // The success message appears only after UpdateAsync has completed without throwing.
            WpfMessageBox.Show(
                this.WpfWindow!,
                "The selected calculations were successfully uncalculated.",
                "Successfully uncalculated selected calculations");
        }
        catch (Exception ex)
        {
            // On failure the method returns without refreshing.
            HideBusy(false);
            _logger?.LogError(ex, "There was an issue with uncalculating the selected Fixed Asset calculations.");

            WpfMessageBox.Show(
                this.WpfWindow!,
                "There was an issue with uncalculating the selected Fixed Asset calculations. Please try again.",
                "Issue uncalculating selected Fixed Asset calculations",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.None,
                MessageBoxOptions.None,
                0,
                ex);
            return;
        }

        HideBusy(false);
        // Reloads from the database so the grid no longer shows the deleted rows.
        await OnRefreshAsync();
    }

    /// <summary>
    /// Command to close the window
    /// </summary>
    [RelayCommand]
    private void Cancel()
    {
        // The window is closed directly, and the pending table changes are not saved.
        this.WpfWindow.Close();
    }

    /// <summary>
    /// Method called when Refresh is needed
    /// </summary>
    public async Task OnRefreshAsync()
    {
        // On failure the window is closed, because the command relies on the table being loaded.
        try
        {
            //Loads the Fixed Asset calculations of the current fiscal year
            ShowBusy($" Loading Fixed Asset calculations from the current fiscal year ");

            // Loads both DB and CR rows because uncalculation must find the CR rows, joins each
            // row to its asset on FACode, and keeps only rows dated from the fiscal year start.
            // The date is placed in the SQL as yyyyMMdd. Rows are sorted by asset code, newest
            // first.
            await _fixedAssetsActivityList.PrepareWahooQueryAndReadResults($"SELECT * " +
                                                                          $"FROM {nameof(GLTrans)} GLT " +
                                                                          $"LEFT JOIN {nameof(FixedAss)} FA ON GLT.FACode=FA.Code " +
                                                                          $"WHERE GLT.SOE='FA' AND GLT.SOEType IN ('DB', 'CR') " +
                                                                          $"AND GLT.EffDate >= '{StaticData.SysFiscalYearStartDate:yyyyMMdd}' Order BY GLT.FACode, GLT.EffDate DESC",
                                                                          nameof(GLTrans));

            // Builds a new collection from the current table rows, so each refresh replaces the
            // previous display list.
            DisplayTrans = _fixedAssetsActivityList.Rows
                                                   .Where(tr => string.Equals(tr.SOEType, "DB", StringComparison.OrdinalIgnoreCase))
                                                   .ToObservableCollection();

            // Disposed rows get both an error flag and a message, then skip the next check. Rows
            // dated exactly on the fiscal year start get a message only, with HasErrors left
            // unchanged.
            foreach (FATrans row in DisplayTrans!)
            {
                if (row.DispDate is not null)
                {
                    row.HasErrors = true;
                    row.ErrorMessage = "Disposed assets can not be uncalculated.";
                    continue;
                }

                if (row.EffDate == StaticData.SysFiscalYearStartDate)
                {
                    row.ErrorMessage = "Posted forward from a previous fiscal year.";
                }
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with loading calculations from the current fiscal year.");

            WpfMessageBox.Show(
                this.WpfWindow!,
                "There was an issue with loading calculations from the current fiscal year. Please try again.",
                "Load Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.None,
                MessageBoxOptions.None,
                0,
                ex);

            // Marks loading as complete before closing the window after a load failure.
            this.IsLoadedCompleted = true;
            this.WpfWindow!.Close();
            return;
        }
        finally
        {
            // Runs on success and on the error return alike, so the busy indicator is always
            // cleared.
            HideBusy(false);
        }
    }

    /// <summary>
    /// Method called once the window has been loaded.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            // The base load runs first. The table is then configured before OnRefreshAsync issues
            // the first query against it.
            await base.OnLoadedAsync(passed);
            WahooTableConfiguration(_fixedAssetsActivityList);

            //Implements Security Rights
            RefreshUserSecurityRights(MenuId.UncalculateFixedAssetsMenuItem);

            await OnRefreshAsync();
        }
        catch (Exception ex)
        {
            // Any failure during base loading, configuration, rights setup or refresh ends here
            // and closes the window.
            HideBusy();

            _logger?.LogError(ex, "Unable to load Uncalculate Fixed Assets.");

            WpfMessageBox.Show(
                this.WpfWindow!,
                "Unable to load Uncalculate Fixed Assets.",
                "Load Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.None,
                MessageBoxOptions.None,
                0,
                ex);

            this.IsLoadedCompleted = true;
            this.WpfWindow!.Close();
        }
    }
}
