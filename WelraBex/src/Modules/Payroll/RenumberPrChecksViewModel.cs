/*
 * Lets a user pick a payroll whose pay date falls in a date range and shift a contiguous block of
 * its check numbers to a new starting number. Opening the window configures PrInfoTable and loads
 * payrolls with their lowest and highest numeric check numbers, and the load command repeats that
 * query with the current dates. The renumber command checks the selected payroll and the three
 * numbers against those bounds. RenumberChecks then asks the database whether the destination
 * numbers are free, rewrites matching CheckNbr or DedCheckNbr values on the payroll's DedHist
 * rows, saves them and reloads the list.
 */
using CogUiFramework;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class RenumberPrChecksViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Chains to the parameterless constructor so the default load start date is set before the
    /// logger is stored.
    /// </summary>
    public RenumberPrChecksViewModel(ILogger<RenumberPrChecksViewModel> logger) : this()
    {
        _logger = logger;
    }
    /// <summary>
    /// Bound list of payrolls, filled by LoadPayrolls after OnLoadedAsync has run
    /// WahooTableConfiguration on it.
    /// </summary>
    public WahooTable<PrInfoLookup> PrInfoTable { get; } = new();

    [ObservableProperty]
    private DateTime _loadStartDate;
    [ObservableProperty]
    private DateTime _loadEndDate = DateTime.Today;
    [ObservableProperty]
    private PrInfoLookup _selectedPayroll;
    [ObservableProperty]
    private int? _startingCheckNbr;
    [ObservableProperty]
    private int? _endingCheckNbr;
    [ObservableProperty]
    private int? _newStartingCheckNbr;

    private readonly ILogger<RenumberPrChecksViewModel> _logger;

    public RenumberPrChecksViewModel()
    {
        // Falls back to the current moment when no fiscal year start date is available.
        LoadStartDate = StaticData.SysFiscalYearStartDate ?? DateTime.Now;
    }

    [RelayCommand]
    private Task LoadPrsAsync()
    {
        return LoadPayrolls();
    }

    [RelayCommand]
    private async Task RenumberChecksAsync()
    {
        // Each check hides the busy indicator, shows a warning and stops, so the checks run in
        // this order and only the first failure is reported.
        if (SelectedPayroll is null)
        {
            HideBusy();
            WpfMessageBox.Show(WpfWindow, $"Please select a payroll containing the checks you wish to renumber.", "Renumber PR Checks Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (StartingCheckNbr is null)
        {
            HideBusy();
            WpfMessageBox.Show(WpfWindow, $"Please enter a valid starting check number.", "Renumber PR Checks Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // MinChkNbr arrives as text from the load query; a value that does not parse, including
        // null, blocks renumbering rather than skipping the bound check.
        if (int.TryParse(SelectedPayroll.MinChkNbr, out int numMin))
        {
            if (StartingCheckNbr < numMin)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, $"Please enter a valid starting check number greater than or equal to the minimum check number of the selected payroll.", "Renumber PR Checks Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
        }
        else
        {
            HideBusy();
            WpfMessageBox.Show(WpfWindow, $"The minimum check number of the selected payroll is not an integer. Cannot renumber.", "Renumber PR Checks Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (EndingCheckNbr is null)
        {
            HideBusy();
            WpfMessageBox.Show(WpfWindow, $"Please enter a valid ending check number.", "Renumber PR Checks Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (int.TryParse(SelectedPayroll.MaxChkNbr, out int numMax))
        {
            if (EndingCheckNbr > numMax)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, $"Please enter a valid starting check number less than or equal to the maximum check number of the selected payroll.", "Renumber PR Checks Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
        }
        else
        {
            HideBusy();
            WpfMessageBox.Show(WpfWindow, $"The maximum check number of the selected payroll is not an integer. Cannot renumber.", "Renumber PR Checks Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Example: start 120 with end 110 is rejected here, while start equal to end is allowed
        // and renumbers a single check.
        if (StartingCheckNbr > EndingCheckNbr && StartingCheckNbr != null && EndingCheckNbr != null)
        {
            HideBusy();
            WpfMessageBox.Show(WpfWindow, $"The ending check number cannot be less than the starting check number.", "Renumber PR Checks Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (NewStartingCheckNbr is null)
        {
            HideBusy();
            WpfMessageBox.Show(WpfWindow, $"Please enter a valid new starting check number.", "Renumber PR Checks Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        else if (StartingCheckNbr == NewStartingCheckNbr)
        {
            HideBusy();
            WpfMessageBox.Show(WpfWindow, $"The new starting check number can not be equivalent to the old starting check number.", "Renumber PR Checks Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        await RenumberChecks();
    }

    private async Task LoadPayrolls()
    {
        try
        {
            ShowBusy($"Loading payrolls");

            // The innermost queries take each payroll's minimum and maximum of CheckNbr and of
            // DedCheckNbr from DedHist, and TRY_CAST turns non-numeric values into NULL, which MIN
            // and MAX ignore. The middle grouping merges the two sets, the results are cast back
            // to text for PrInfoLookup, and the IS NOT NULL filter drops payrolls with no numeric
            // check number. Dates use the sortable format and BETWEEN includes both ends.
            string cmdStr = $"SELECT PRI.*, CAST(IQ.MinCheckNbr AS VARCHAR(16)) AS MinChkNbr, CAST(IQ.MaxCheckNbr AS VARCHAR(16)) AS MaxChkNbr " +
                $"FROM PayrollInfo AS PRI " +
                $"LEFT JOIN " +
                $"(SELECT IQI.PayrollID, MIN(IQI.MinCheckNbr) AS MinCheckNbr, MAX(IQI.MaxCheckNbr) AS MaxCheckNbr " +
                $"FROM (SELECT PayrollID, MIN(TRY_CAST(CheckNbr AS INT)) AS MinCheckNbr, MAX(TRY_CAST(CheckNbr AS INT)) AS MaxCheckNbr " +
                $"FROM DedHist " +
                $"WHERE CheckNbr IS NOT NULL AND CheckNbr != '' " +
                $"GROUP BY PayrollID " +
                $"UNION ALL SELECT PayrollID, MIN(TRY_CAST(DedCheckNbr AS INT)) AS MinCheckNbr, MAX(TRY_CAST(DedCheckNbr AS INT)) AS MaxCheckNbr FROM DedHist " +
                $"WHERE DedCheckNbr IS NOT NULL AND DedCheckNbr != '' " +
                $"GROUP BY PayrollID) AS IQI " +
                $"GROUP BY IQI.PayrollID) AS IQ " +
                $"ON IQ.PayrollID = PRI.PayrollID " +
                $"WHERE PRI.PayDate BETWEEN '{LoadStartDate:s}' AND '{LoadEndDate:s}' " +
                $"AND IQ.MinCheckNbr IS NOT NULL " + 
                $"ORDER BY PRI.PayrollID DESC ";
            // Change notifications are turned off while rows are read so bound views are not
            // updated row by row.
            PrInfoTable.Rows.SuppressChangeNotifications = true;
            await PrInfoTable.PrepareWahooQueryAndReadResults(cmdStr);
            PrInfoTable.Rows.SuppressChangeNotifications = false;
            HideBusy(false);
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "There was an error loading the payrolls.");
            WpfMessageBox.Show(WpfWindow, "There was an error loading the payrolls. Please try again.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            // Marks loading as finished, then closes the window, because a failed load leaves
            // nothing to work with.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }

    private async Task RenumberChecks()
    {
        // Guards direct calls, since RenumberChecksAsync has already rejected a null selection.
        if (SelectedPayroll is null) return;

        ShowBusy("Renumbering payroll checks");
        try
        {
            // Example: start 100, end 110 and new start 200 give shift 100 and shiftAll 210, so
            // the destination range checked is 200 to 210.
            int? shift = NewStartingCheckNbr - StartingCheckNbr;
            int? shiftAll = EndingCheckNbr + shift;

            ShowBusy("Verifying destination checks are not currently in use");
            // The stored procedure is asked about the destination range for the payroll's bank
            // account, and its return value is selected so ExecuteScalerAsync can read it as a
            // single value.
            string cmdStr = $"DECLARE @return_value int " +
                $"EXEC @return_value = [ExistingCheckNbrs] " +
                $"@startCheckNbr = '{NewStartingCheckNbr}', " +
                $"@endCheckNbr = '{shiftAll}', " +
                $"@pBankAccountId = {SelectedPayroll.BankAccountId} " +
                $"SELECT @return_value";

            int result = await WahooConnection.ExecuteScalerAsync<int>(cmdStr);
            // As the messages shown state, 1 means some destination number is already used and 2
            // means the range or the bank setup is not valid; any other value lets renumbering
            // continue.
            if (result == 1)
            {
                //any check exists already
                HideBusy();
                WpfMessageBox.Show(WpfWindow, $"Some of the new check numbers already exist.{Environment.NewLine}Please select a new starting check number that is not in use.", "Renumber Checks Validation", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            else if (result == 2)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, $"Unable to Renumber PR Checks." + Environment.NewLine + $"Please verify that the starting destination check number is valid and a valid Financial Institution is assigned to the payroll.", "Renumber Checks Validation", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            HideBusy(false);

            using WahooTable<PrRenumberCheck> existingChecksTable = new();
            WahooTableConfiguration(existingChecksTable);
            // Every DedHist row of the payroll is loaded, not only those in the range, and rows
            // outside it keep their values.
            await existingChecksTable.PrepareWahooQueryAndReadResults($"SELECT DedHistID, CheckNbr, DedCheckNbr FROM DedHist WHERE PayrollID = {SelectedPayroll.PayrollID}", "DedHist");
            // Snapshots the numbers before any change, so the matching below compares against
            // pre-shift values.
            foreach (PrRenumberCheck row in existingChecksTable.Rows)
            {
                row.OrigCheckNbr = row.CheckNbr;
                row.OrigDedCheckNbr = row.DedCheckNbr;
            }
            // Matching on the snapshot moves each row only once: with start 100, end 110 and shift
            // 5, check 100 becomes 105, and when x reaches 105 that row's original 100 no longer
            // matches. A row whose CheckNbr matches skips the DedCheckNbr test for that x.
            for (int x = (int)StartingCheckNbr; x <= EndingCheckNbr; x++)
            {
                string currentCheckNbr = x.ToString();
                string newCheckNbr = (x + shift).ToString();
                foreach (PrRenumberCheck row in existingChecksTable.Rows)
                {
                    if (row.OrigCheckNbr == currentCheckNbr)
                    {
                        row.CheckNbr = newCheckNbr;
                    }
                    else if (row.OrigDedCheckNbr == currentCheckNbr)
                    {
                        row.DedCheckNbr = newCheckNbr;
                    }
                }
            }
            // Saves the edited rows through the table before the success message is shown.
            await existingChecksTable.UpdateAsync();
            WpfMessageBox.Show(WpfWindow, $"Payroll checks renumbered successfully.", "Renumber Payroll Checks", MessageBoxButton.OK, MessageBoxImage.Information);
            HideBusy(false);
            // Reloading refreshes the minimum and maximum check numbers shown for the payroll.
            await LoadPayrolls();
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "There was an error renumbering the payroll checks.");
            WpfMessageBox.Show(WpfWindow, "There was an error renumbering the payroll checks. Please try again.", "Renumber Payroll Checks Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    /// <summary>
    /// Runs the base load, refreshes rights for this menu entry and configures PrInfoTable before
    /// the first payroll load; any failure here closes the window.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.RenumberPrChecks);
            WahooTableConfiguration(PrInfoTable);
            await LoadPayrolls();
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "Unable to load Renumber Payroll Checks");
            WpfMessageBox.Show(this.WpfWindow, "Unable to load Renumber Payroll Checks.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }
}

public partial class PrInfoLookup : PayrollInfo
{
    /// <summary>
    /// Filled from the MinChkNbr and MaxChkNbr aliases of the load query, kept as text and parsed
    /// during validation.
    /// </summary>
    [ObservableProperty]
    private string _minChkNbr;
    [ObservableProperty]
    private string _maxChkNbr;
}

public partial class PrRenumberCheck : WahooRecord
{
    /// <summary>
    /// One DedHist row keyed by DedHistID, of which only the two check-number columns are selected
    /// and edited.
    /// </summary>
    [PrimaryKey, AutoGen]
    public int DedHistID { get; set; }
    [ObservableProperty]
    private string _checkNbr;
    [ObservableProperty]
    private string _dedCheckNbr;
    /// <summary>
    /// Plain fields holding the values read from the database, set right after the load in
    /// RenumberChecks.
    /// </summary>
    public string OrigCheckNbr;
    public string OrigDedCheckNbr;
}
