/*
 * Lists calculated bank journals and lets the user reverse one. On load it refreshes security
 * rights for the journal reset menu and configures SourceTable. OnRefreshAsync then fills the
 * table with JrnlDscr rows of source PRB or PRZ that have BankHist entries dated on or after the
 * fiscal-year start, newest journal first. The uncalculate command deletes the selected journal's
 * PRB and PRZ rows from bankhist and JrnlDscr in one transaction. It then checks that none remain
 * and reloads the list. CurrentItem links the grid selection to the command.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using WelraBex.Common;
using WahooORM;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Converter;

using System.Globalization;
using Microsoft.Extensions.Logging;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using SharedCode;

namespace WelraBex.Modules.Payroll;

public partial class UncalculateBanksViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Stores the table of bank journals.
    /// </summary>
    public WahooTable<JrnlDscr> SourceTable { get; } = new();

    /// <summary>
    /// The journal the uncalculate command acts on; OnRefreshAsync resets it to the first loaded
    /// row, or null when nothing loads.
    /// </summary>
    [ObservableProperty]
    private JrnlDscr? _currentItem;

    #region Constructors and Destructor

    private readonly ILogger<UncalculateBanksViewModel>? _logger;
    /// <summary>
    /// The logger may be null, so every log call in this class uses the null-conditional operator.
    /// </summary>
    public UncalculateBanksViewModel(ILogger<UncalculateBanksViewModel>? logger) : this()
    {
        _logger = logger;
    }

    public UncalculateBanksViewModel()
    {
    }

    #endregion

    #region Commands

    [RelayCommand]
    private async Task UncalculatePayrollAsync()
    {
        if (CurrentItem == null)
        {
            WpfMessageBox.Show
            (
                WpfWindow, 
                "No bank journal selected. Please select a calculated bank journal.",
                "No Bank Journal Selected", 
                MessageBoxButton.OK, 
                MessageBoxImage.Warning
            );
            return;
        }

        var msgBoxResult = WpfMessageBox.Show
        (
            WpfWindow, 
            "Are you sure you want to uncalculate the selected bank journal?",
            "Uncalculate the selected bank journal", 
            MessageBoxButton.YesNo, 
            MessageBoxImage.Question
        );
        // Only Yes goes on; No and None both return before the busy indicator is shown.
        if (msgBoxResult.Equals(MessageBoxResult.No) || msgBoxResult.Equals(MessageBoxResult.None))
        {
            return;
        } 

        ShowBusy("Uncalculating the selected bank journal");

        // Starts at 0 so the catch block has a value to pass even when Begin itself throws.
        int transId = 0;

        try
        {
            // Both deletes run under the same transaction id, so they commit together or not at
            // all.
            transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
            await WahooConnection.ExecuteNonQueryAsync($"Delete from bankhist where jrnlnbr = {CurrentItem.JrnlNbr} and Source in ('PRB', 'PRZ')", transId);
            await WahooConnection.ExecuteNonQueryAsync($"Delete from JrnlDscr where SOE in ('PRB', 'PRZ') and JrnlNbr = {CurrentItem.JrnlNbr}", transId);
            await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);

            // After the commit both tables are queried again; a non-null journal number means rows
            // survived, and the exception sends control to the catch block.
            var bankUncalculation = await WahooConnection.ExecuteScalerAsync<int?>($"SELECT Distinct(JrnlNbr) FROM bankhist WHERE Source in ('PRB', 'PRZ') and JrnlNbr = {CurrentItem.JrnlNbr}");
            if (bankUncalculation.HasValue) throw new PrUncalculationException(bankUncalculation);

            var prcUncalculation = await WahooConnection.ExecuteScalerAsync<int?>($"SELECT Distinct(JrnlNbr) FROM JrnlDscr WHERE SOE in ('PRB', 'PRZ') and JrnlNbr = {CurrentItem.JrnlNbr}");
            if (prcUncalculation.HasValue) throw new PrcUncalculationException(prcUncalculation);

            // The row is dropped locally first, though the refresh below reloads the whole table
            // anyway.
            SourceTable.Rows.Remove(CurrentItem);

            WpfMessageBox.Show
            (
                WpfWindow, 
                "The selected bank journal was successfully uncalculated.", 
                "Uncalculated bank journal", 
                MessageBoxButton.OK, 
                MessageBoxImage.Information
            );

            // The busy indicator is hidden before the refresh because OnRefreshAsync shows and
            // hides its own.
            HideBusy(false);
            await OnRefreshAsync();
        }
        catch (Exception err)
        {
            // Any failure, including the post-commit checks, ends the transaction by its id before
            // the error is logged and shown.
            await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.KillTransaction);
                
            HideBusy(false);
            _logger?.LogError(err, "There was an issue with uncalculating the selected bank journal.");
            WpfMessageBox.Show
            (
                WpfWindow, 
                "There was an issue with uncalculating the selected bank journal. Please try again.", 
                "Issue Uncalculating Bank Journal",
                MessageBoxButton.OK, 
                MessageBoxImage.Error,
                MessageBoxResult.None, 
                MessageBoxOptions.None, 
                0, 
                err
            );
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        WpfWindow.Close();
    }
    #endregion

    #region General Methods
        
    /// <summary>
    /// Load the bank journals.
    /// </summary>
    public async Task OnRefreshAsync()
    {
        try
        {
            ShowBusy(" Loading Bank Journals");

            // Change notifications are paused while the rows are read in bulk and turned back on
            // after the read.
            SourceTable.Rows.SuppressChangeNotifications = true;
            // The fiscal-year start is written in the sortable "s" format (yyyy-MM-ddTHH:mm:ss); a
            // null start becomes DateTime.MinValue, so every journal with any BankHist row passes
            // the date filter.
            await SourceTable.PrepareWahooQueryAndReadResults
            (
                "SELECT * FROM JrnlDscr " +
                "WHERE SOE IN ('PRB', 'PRZ') AND JrnlNbr IN " +
                $"(SELECT DISTINCT JrnlNbr FROM BankHist WHERE effDate >= '{StaticData.SysFiscalYearStartDate.GetValueOrDefault().ToString("s", CultureInfo.InvariantCulture)}') " +
                "ORDER BY JrnlNbr DESC"
            );
            SourceTable.Rows.SuppressChangeNotifications = false;

            // Selects the newest journal by default, or null when the list is empty.
            CurrentItem = SourceTable.Rows.FirstOrDefault();
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue with loading the bank journals.");
            WpfMessageBox.Show
            (
                WpfWindow, 
                "There was an issue with loading the bank journals. Please try again.", 
                "Load Error",
                MessageBoxButton.OK, 
                MessageBoxImage.Error,
                MessageBoxResult.None, 
                MessageBoxOptions.None, 
                0, 
                e
            );
        }
        finally
        {
            // Runs on both success and failure, so the busy indicator never stays up after a load.
            HideBusy(false);
        }
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.Jrnl_Reset);

            // The table is configured before the first read fills it.
            this.WahooTableConfiguration(SourceTable);

            await OnRefreshAsync();
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "Unable to load Uncalculate Banks.");
            WpfMessageBox.Show
            (
                WpfWindow, 
                "Unable to load Uncalculate Banks.", 
                "Load Error",
                MessageBoxButton.OK, 
                MessageBoxImage.Error,
                MessageBoxResult.None, 
                MessageBoxOptions.None, 
                0, 
                e
            );
            // The loaded flag is set before the window is closed after a failed load.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }
    #endregion
}
