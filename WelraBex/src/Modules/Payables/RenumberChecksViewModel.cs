/*
 * Lets a user load AP payment and discount check rows for one bank account and date range, then
 * move a contiguous block of check numbers by a fixed offset. OnLoadedAsync reads the bank account
 * list. LoadChecksAsync fills ChecksTable with grouped GLTrans rows. DoTheCheckRenumberAsync
 * filters those rows by the entered range and reads every AP line of the affected journals. It
 * rewrites their check and voucher numbers in memory, adds zero-amount audit lines, and saves all
 * journals in one database transaction. Changing the selected bank clears ChecksTable, so checks
 * must be reloaded before renumbering.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using WahooORM;
using ObjectCopier = Galteza.Data.Common.ObjectCopier;

namespace WelraBex.Modules.Payables;

public partial class RenumberChecksViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Holds both PAY and DSC grouped rows from the last load; the renumber range is selected from
    /// this table, not from DisplayChecks.
    /// </summary>
    [ObservableProperty]
    public partial WahooTable<CheckLookup> ChecksTable { get; set; } = [];
    
    /// <summary>
    /// Rebuilt on each load with only the PAY rows of ChecksTable.
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<CheckLookup> DisplayChecks { get; set; } = [];
    
    [ObservableProperty]
    public partial WahooTable<BankAccountInfo> BankAccountInfoTable { get; set; } = [];
    
    [ObservableProperty]
    public partial DateTime LoadStartDate { get; set; }
    
    [ObservableProperty]
    public partial DateTime LoadEndDate { get; set; } = DateTime.Today;

    /// <summary>
    /// Matched against Flag4 both in the load query and when choosing which journal lines to
    /// renumber.
    /// </summary>
    [ObservableProperty]
    public partial int? SelectedBankId { get; set; }
    
    [ObservableProperty]
    public partial ObservableCollection<object>? SelectedChecks { get; set; }
    
    /// <summary>
    /// StartingCheckNbr and EndingCheckNbr form an inclusive range compared against each loaded
    /// row's parsed CheckNbr.
    /// </summary>
    [ObservableProperty]
    public partial int? StartingCheckNbr { get; set; }
    
    [ObservableProperty]
    public partial int? EndingCheckNbr { get; set; }
    
    /// <summary>
    /// The offset applied to every check in the range is this value minus StartingCheckNbr.
    /// </summary>
    [ObservableProperty]
    public partial int? NewStartingCheckNbr { get; set; }
    
    /// <summary>
    /// Nullable because the parameterless constructor leaves it unset, so every use goes through ?.
    /// </summary>
    private readonly ILogger<RenumberChecksViewModel>? _logger;

    /// <summary>
    /// Chains to the parameterless constructor so the default load start date is set in both
    /// construction paths.
    /// </summary>
    public RenumberChecksViewModel(ILogger<RenumberChecksViewModel> logger) : this()
    {
        _logger = logger;
    }

    public RenumberChecksViewModel()
    {
        // Falls back to the current moment when no fiscal year start is known; the load query
        // formats dates as yyyyMMdd, so the time of day is dropped.
        LoadStartDate = StaticData.SysFiscalYearStartDate ?? DateTime.Now;
    }
    
    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);

            RefreshUserSecurityRights(MenuId.RenumberChecks);
            // Both tables are configured before their first query; renumbering configures each
            // journal table the same way before reading it.
            WahooTableConfiguration(ChecksTable);
            WahooTableConfiguration(BankAccountInfoTable);
            await BankAccountInfoTable.PrepareWahooQueryAndReadResults("SELECT * FROM BankAccountInfo");
        }
        catch (Exception exc)
        {
            HideBusy(true);
            _logger?.LogError(exc, "Unable to load Renumber Checks.");
            WpfMessageBox.Show(
                WpfWindow, 
                "Unable to load Renumber Checks.", 
                "Load Error", 
                MessageBoxButton.OK, 
                MessageBoxImage.Error,
                ex: exc);

            // On a load failure the window is marked loaded and then closed instead of staying
            // open with an empty bank list.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }
    
    [RelayCommand]
    private async Task DoTheCheckRenumberAsync()
    {
        try
        {
            // Each validation failure hides the busy indicator, shows a warning and returns before
            // anything is read or written.
            if (SelectedBankId is null)
            {
                HideBusy(true);
                WpfMessageBox.Show(
                    WpfWindow, 
                    "Please select a Financial Institution.", 
                    "Renumber Checks Validation", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Warning);
                return;
            }

            if (StartingCheckNbr is null)
            {
                HideBusy(true);
                WpfMessageBox.Show(
                    WpfWindow, 
                    "Please enter a valid starting check number.", 
                    "Renumber Checks Validation", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Warning);
                return;
            }
            
            if (EndingCheckNbr is null)
            {
                HideBusy(true);
                WpfMessageBox.Show(
                    WpfWindow, 
                    "Please enter a valid ending check number.", 
                    "Renumber Checks Validation", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Warning);
                return;
            }
            
            // Equal start and end numbers are allowed and select a single check; 1005 to 1001 is
            // rejected.
            if (StartingCheckNbr > EndingCheckNbr)
            {
                HideBusy(true);
                WpfMessageBox.Show(
                    WpfWindow, 
                    "The ending check number can not be less than the starting check number.", 
                    "Renumber Checks Validation", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Warning);
                return;
            }

            if (NewStartingCheckNbr is null)
            {
                HideBusy(true);
                WpfMessageBox.Show(
                    WpfWindow, 
                    "Please enter a valid new starting check number.", 
                    "Renumber Checks Validation", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Warning);
                return;
            }

            // An equal new start would give a shift of zero, leaving every number unchanged.
            if (StartingCheckNbr == NewStartingCheckNbr)
            {
                HideBusy(true);
                WpfMessageBox.Show(
                    WpfWindow, 
                    "The new starting check number can not be equivalent to the old starting check number.", 
                    "Renumber Checks Validation", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Warning);
                return;
            }
            
            ShowBusy("Renumbering Checks");

            // Compares parsed integers rather than strings, so with a range of 1001 to 1003 a row
            // numbered "999" is excluded even though it sorts after "1001" as text.
            var selectedChecks = ChecksTable.Rows
                .Where(rw => rw.CheckNbr is not null && 
                             int.Parse(rw.CheckNbr) >= StartingCheckNbr && 
                             int.Parse(rw.CheckNbr) <= EndingCheckNbr)
                .ToList();
            
            // Also reached when no checks were loaded, or when they were cleared by changing the
            // bank.
            if (selectedChecks.Count == 0)
            {
                HideBusy(true);
                WpfMessageBox.Show(
                    WpfWindow, 
                    "The starting and ending checks range did not return any existing checks with the selected Financial Institution and date range.", 
                    "Renumber Checks Validation", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Warning);
                return;
            }
            
            // check if any of the selected checks have been cleared.
            if (selectedChecks.Where(rw => rw.CheckCleared is not null).ToList().Count > 0)
            {
                HideBusy(true);
                WpfMessageBox.Show(
                    WpfWindow, 
                    "The range of checks to be renumbered contains a check that has been cleared.", 
                    "Renumber Checks Validation", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Warning);
                return;
            }

            // get the journals for the selected checks.
            var checkJournals = selectedChecks.DistinctBy(rw => rw.JrnlNbr).Select(rw => rw.JrnlNbr);
            // Loads each affected journal once; three checks in journal 50 and one in journal 51
            // give two queries.
            var journalList = new List<ApJournalForRenumber>();
            foreach (var jrnlNumber in checkJournals)
            {
                var journal = new ApJournalForRenumber();
                WahooTableConfiguration(journal.JournalTransactions);
                // Reads every AP line of the journal in line order, so the individual GL lines
                // behind the grouped rows can be renumbered and saved.
                var journalQuery = $"SELECT * FROM {nameof(GLTrans)} " +
                                   $"WHERE JrnlNbr = {jrnlNumber} AND SOE = 'AP' " +
                                   $"ORDER BY JrnlLine";
                await journal.JournalTransactions.PrepareWahooQueryAndReadResults(journalQuery);
                // New audit lines are numbered after the highest existing JrnlLine; an empty
                // journal starts the counter at 1.
                journal.MaxJrnlLine = journal.JournalTransactions.Rows.MaxBy(rw => rw.JrnlLine)?.JrnlLine ?? 1;
                journal.JrnlNbr = jrnlNumber;
                journalList.Add(journal);
            }

            // shift is the amount that we will shift the numbers, positive or negative.
            int? shift = NewStartingCheckNbr - StartingCheckNbr;
            
            // The destination range starts at the old starting check number plus the shift, which
            // is the new starting check number. For example, with a starting check of 1001 and a
            // shift of -100, the destination start is 901.
            int? newStartVoucherNbr = StartingCheckNbr + shift;

            // With an ending check of 1010 and a shift of -100, the destination end is 910.
            int? newEndVoucherNbr = EndingCheckNbr + shift;
            
            ShowBusy("Verifying destination checks are not currently in use");
            
            // Asks the ExistingCheckNbrs procedure about the destination range for the selected
            // bank and returns its status as a scalar.
            var query = $"DECLARE @return_value int " +
                        $"EXEC @return_value = [ExistingCheckNbrs] " +
                        $"@startCheckNbr = '{newStartVoucherNbr}', " +
                        $"@endCheckNbr = '{newEndVoucherNbr}', " +
                        $"@pBankAccountId = {SelectedBankId} " +
                        $"SELECT @return_value";
                        
            var dbResult = await WahooConnection.ExecuteScalerAsync<int>(query);

            // Per the messages, 2 means an invalid destination start or bank and 1 means
            // destination numbers already exist; any other value lets the renumber proceed.
            if (dbResult == 2)
            {
                HideBusy(true);
                WpfMessageBox.Show(
                    WpfWindow, 
                    "Unable to Renumber Checks." + Environment.NewLine 
                    + "Please verify that the starting destination check number is valid and a valid Financial Institution is selected.", 
                    "Renumber Checks Validation", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Error);
                return;
            }
            else if (dbResult == 1)
            {
                HideBusy(true);
                WpfMessageBox.Show(
                    WpfWindow, 
                    "The destination check numbers already exist. " + Environment.NewLine 
                    + "Please select a new destination check number.", 
                    "Renumber Checks Validation", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Error);
                return;
            }

            HideBusy(false);
            
            // gather the checks and all related stub transactions that need updating.
            // for the check transaction update check number if not void, include associated stub.
            foreach (var selectedCheck in selectedChecks)
            {
                // get the journal so we can add a new transaction to it.
                var checkJournal = journalList.FirstOrDefault(rw => rw.JrnlNbr == selectedCheck.JrnlNbr);
                // The journal list was built from the JrnlNbr values of these same checks, so this
                // lookup is expected to succeed.
                if (checkJournal is null)
                {
                    WpfMessageBox.Show(
                        WpfWindow, 
                        $"There was an error processing journal {selectedCheck.JrnlNbr}.", 
                        "Renumber Checks Error", 
                        MessageBoxButton.OK, 
                        MessageBoxImage.Error);
                    HideBusy(true);
                    return;
                }
                
                // Matches every line of the journal carrying this check number, including its stub
                // lines. The matches are collected into a list before the loop body creates new
                // rows in the same journal table.
                foreach (var trans in checkJournal.JournalTransactions.Rows.Where(rw => string.Equals(rw.CheckNbr, selectedCheck.CheckNbr, StringComparison.OrdinalIgnoreCase)).ToList())
                {
                    if (trans.CheckNbr is null)
                    {
                        continue;
                    }
                    // Voided lines keep their old number, as the load query also leaves them out.
                    if (trans.Description?.StartsWith("#VOID-") == true)
                    {
                        continue;
                    }
                    // Skips lines posted to another bank account, so only the selected account's
                    // numbers move.
                    if (trans.Flag4 != SelectedBankId)
                    {
                        continue;
                    }
                    var originalCheckNbr = trans.CheckNbr;
                    // For example "1001" with a shift of -100 becomes "901"; shift cannot be null
                    // here because every operand passed validation.
                    trans.CheckNbr = (int.Parse(trans.CheckNbr) + shift).ToString();
                    if (trans.VoucherNbr is not null)
                    {
                        var originalVoucherNbr = trans.VoucherNbr;
                        // The voucher number moves by the same offset, so stub "1001" also becomes
                        // "901".
                        trans.VoucherNbr = (int.Parse(trans.VoucherNbr) + shift).ToString();

                        var soeType = trans.SOEType?.ToUpper();
                        // Only payment and discount lines get an audit line; other matching lines
                        // are just renumbered.
                        if (soeType is "PAY" or "DSC")
                        {
                            // create a new gl transaction to record the previous gl entries were changed.
                            var newModTrans = checkJournal.JournalTransactions.NewRow(true);
                            // NewRow has already assigned this row's TransactionId, and copying
                            // from trans would overwrite it. It is saved here and restored after
                            // the copy.
                            var idHolder = newModTrans.TransactionId;
                            ObjectCopier.CopyObject(trans, newModTrans);
                            // Clears the original-data snapshot copied from the source line so the
                            // new row does not carry the source row's saved state.
                            newModTrans.WahooOrigdata = null;
                            // Payment lines are logged as REN, and discount lines stay DSC.
                            newModTrans.SOEType = string.Equals(trans.SOEType.ToUpper(), "PAY") ? "REN" : "DSC";
                            // The pre-increment bumps the counter past the current maximum line
                            // number and gives this row the new value.
                            newModTrans.JrnlLine = ++checkJournal.MaxJrnlLine;
                            newModTrans.Amount = 0;
                            newModTrans.ChangedDate = DateTime.Today;
                            newModTrans.ChangedBy = StaticData.GaltezaUserName;
                            // Records the numbers from before the shift, for example "Original
                            // check: 1001, Stub: 1001".
                            newModTrans.Description = "Original check: " + originalCheckNbr + ", Stub: " + originalVoucherNbr;
                            newModTrans.TransactionId = idHolder;
                            newModTrans.WahooModified = WahooRecordStatus.IsModified;
                        }
                    }
                }
            }
            
            // save the updates.
            var transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
            try
            {
                foreach (var trans in journalList)
                {
                    // Every journal table is saved under the same transaction id, so a failure in
                    // any journal rolls back all of them.
                    await trans.JournalTransactions.UpdateAsync(transId);
                }
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
            }
            catch (Exception exc)
            {
                HideBusy(true);
                // Rolls back before logging and reporting, so no journal stays partly renumbered
                // in the database.
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                _logger?.LogError(exc, "There was an issue renumbering the selected checks.");
                WpfMessageBox.Show(
                    WpfWindow, 
                    "There was an issue renumbering the selected checks. Please try again.", 
                    "Issue Renumbering Checks", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Error,
                    ex: exc);
                return;
            }
        }
        catch (Exception exc)
        {
            // Handles exceptions raised outside the save block, such as those from validation,
            // journal reads or the in-memory rewrite.
            HideBusy(true);
            WpfMessageBox.Show(
                WpfWindow, 
                "There was an error renumbering the checks. Please try again.", 
                "Renumber Checks Error", 
                MessageBoxButton.OK, 
                MessageBoxImage.Error,
                ex: exc);
            return;
        }

        HideBusy(true);
        WpfMessageBox.Show(
            WpfWindow, 
            "Checks Renumbered Successfully.", 
            "Renumber Checks", 
            MessageBoxButton.OK, 
            MessageBoxImage.Information);
        
        // The window closes only after a successful commit; every failure path above returns and
        // leaves it open.
        WpfWindow.Close();
    }

    [RelayCommand]
    private async Task LoadChecksAsync()
    {
        try
        {
            // Both checks return before the busy indicator is shown, so no busy state has to be
            // cleared.
            if (SelectedBankId is null)
            {
                WpfMessageBox.Show(WpfWindow, "Please select a Financial Institution to load checks for.", "No Financial Institution Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (LoadStartDate > LoadEndDate)
            {
                WpfMessageBox.Show(WpfWindow, "Please select an end date after the start date.", "No End Date Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ShowBusy("Loading Checks");
            
            // Notifications are paused while the query refills the rows and resumed once
            // DisplayChecks is rebuilt.
            ChecksTable.Rows.SuppressChangeNotifications = true;
            // Sums Amount per SOEType, journal, check, vendor, date and cleared status, so the
            // several GL lines of one check collapse into one row. Void and non-numeric check
            // numbers are left out, and dates use the invariant yyyyMMdd form.
            var query = $"SELECT SOEType, SUM(Amount) AS Amount, CheckNbr, DiscAmount, EffDate, JrnlNbr, VendorCode, CheckCleared FROM {nameof(GLTrans)} " +
                        $"WHERE SOE = 'AP' AND SOEType IN ('PAY', 'DSC') " +
                        $"AND ISNUMERIC(CheckNbr) = 1 " +
                        $"AND EffDate >= '{LoadStartDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND EffDate <= '{LoadEndDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' " +
                        $"AND Flag4 = {SelectedBankId} " +
                        $"AND COALESCE(Description, '') NOT LIKE '#VOID-%' " +
                        $"GROUP BY SOEType, JrnlNbr, DiscAmount, CheckNbr, VendorCode, EffDate, CheckCleared " +
                        $"ORDER BY CheckNbr DESC";
            await ChecksTable.PrepareWahooQueryAndReadResults(query);

            // DSC rows stay in ChecksTable, so a renumber range also covers discount rows that do
            // not appear in the display list.
            DisplayChecks = ChecksTable.Rows.Where(rw => 
                string.Equals(rw.SOEType, "PAY", StringComparison.OrdinalIgnoreCase)).ToObservableCollection();
            ChecksTable.Rows.SuppressChangeNotifications = false;
            HideBusy(false);
        }
        catch (Exception exc)
        {
            HideBusy(true);
            _logger?.LogError(exc, "An error occurred while attempting to load the checks.");
            WpfMessageBox.Show(
                WpfWindow, 
                "An error occurred while attempting to load the checks.", 
                "Load Checks failed", 
                MessageBoxButton.OK, 
                MessageBoxImage.Error,
                ex: exc);
        }
    }

    partial void OnSelectedBankIdChanged(int? value)
    {
        // Clears checks loaded for the previous bank, so a renumber before reloading finds no
        // checks in range instead of acting on another account's rows.
        ChecksTable.Rows.Clear();
    }
}
