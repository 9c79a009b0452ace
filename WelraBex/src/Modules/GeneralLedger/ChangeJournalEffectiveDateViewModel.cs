/*
 * Moves the general-ledger transactions of one journal from chosen effective dates to a new date.
 * Loading reads the SOE table and every SOE and journal pair found in GLTrans. Choosing an SOE
 * resets the journal and filters that pair list. Choosing a journal then loads that journal's
 * effective dates and preselects the first one. The count command previews row counts for each
 * selected date. The change command validates the input, locks the journal, and updates GLTrans
 * inside one database transaction, then unlocks and shuts down; the lists only hold data after
 * OnLoadedAsync has read both tables.
 */
using System.Globalization;
using System.Windows;

using CogUiFramework.CogUiBase.WpfMessageBox;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Microsoft.Extensions.Logging;

using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;

using WelraBex.Common;

using WahooORM;

namespace WelraBex.Modules.GeneralLedger;
// ReSharper disable once UnusedMember.Global
public partial class ChangeJournalEffectiveDateViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Filled on load with SOE and GLSOEId from GLSOE; it is public so it can serve as the SOE
    /// choices.
    /// </summary>
    public WahooTable<GLSOE> SoeTable { get; } = [];

    /// <summary>
    /// Setting Soe also raises change notification for JournalsInSoe, which OnSoeChanged rebuilds.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof( JournalsInSoe))]
    private string _soe = string.Empty;
    [ObservableProperty] private int _journalNumber;
    /// <summary>
    /// Resets the journal to 0, which clears the dates and skips the date query, and clears filters
    /// left in the journal drop-down grid. It then rebuilds JournalsInSoe from the loaded pairs,
    /// matching the SOE case-insensitively and listing the newest journal first. For example,
    /// journals 12, 40 and 7 appear as 40, 12, 7.
    /// </summary>
    partial void OnSoeChanged(string value)
    {
        JournalNumber = 0;
        FoundDateList.Clear();
        if (WpfWindow is ChangeJournalEffectiveDateWindow wind)
        {
            wind.MultiColumnJournal.GetDropDownGrid().ClearFilters();
        }

        JournalsInSoe = _jrnlDscrTable.Rows.
                        Where(wh => string.Equals(wh.SOE, value, StringComparison.OrdinalIgnoreCase)).
                        OrderByDescending(ob=>ob.JrnlNbr).ToObservableCollection();
    }

    /// <summary>
    /// Defaults to the current date and time; only its Date part is validated and written.
    /// </summary>
    [ObservableProperty] private DateTime _newdate = DateTime.Now;
    [ObservableProperty] private SynchronizedObservableCollection<JournalDates> _foundDateList = [];
    [ObservableProperty] private System.Collections.ObjectModel.ObservableCollection<JrnlDscr> _journalsInSoe = [];

    /// <summary>
    /// Holds each distinct SOE and journal pair from GLTrans together with its JrnlDscr
    /// description. It is read once on load and only filtered afterwards.
    /// </summary>
    readonly WahooTable<JrnlDscr> _jrnlDscrTable = [];
    /// <summary>
    /// A value of 0 means no journal is chosen, so the list stays empty and no query runs.
    /// Otherwise the lookup is queued on the application dispatcher with its own new connection.
    /// The found list is replaced and its first date is marked selected, so a journal with a single
    /// date is ready to change without further clicks.
    /// </summary>
    partial void OnJournalNumberChanged(int value)
    {
        FoundDateList.Clear();
        if (value ==0)
        {
            return;
        }
        Application.Current.Dispatcher.InvokeAsync(async () =>
                                                   {
                                                       var wahooConnection = await StaticData.CreateWahooConnection();
                                                       var datelist = await CogMsdbHelpers.GetDateListFromJournal(value,Soe, wahooConnection);
                                                       FoundDateList = datelist;
                                                       var selected = FoundDateList.FirstOrDefault();
                                                       if (selected == null)
                                                       {
                                                           return;
                                                       }
                                                       selected.IsSelected = true;
                                                   }).Wait();
    }

    /// <summary>
    /// Null when the parameterless constructor is used; every call uses ?. so logging is then
    /// skipped.
    /// </summary>
    private readonly ILogger<ChangeJournalEffectiveDateViewModel>? _logger;

    public ChangeJournalEffectiveDateViewModel()
    {

    }

    public ChangeJournalEffectiveDateViewModel(ILogger<ChangeJournalEffectiveDateViewModel> logger) : this()
    {
        _logger = logger;
    }

    [RelayCommand]
    private void Cancel()
    {
        WpfWindow.Close();
    }

    /// <summary>
    /// Runs one count query per selected date and shows one message box for each. For example,
    /// three selected dates give three dialogs in turn. Nothing is changed.
    /// </summary>
    [RelayCommand]
    private async Task CountChangeAsync()
    {
        //Count number of transactions per selected date
        foreach (var journal in FoundDateList)
        {
            if (journal.IsSelected)
            {
                // Single quotes in the SOE are doubled so the value stays inside its quoted
                // literal. Dates are formatted with the invariant culture, so the literal is
                // yyyyMMdd digits whatever the user's culture.
                var command = $"SELECT count(effdate) FROM GLTrans WHERE soe = '{Soe?.Replace("'", "''")}' and jrnlnbr ={JournalNumber}" +
                              $"and effdate = '{journal.JournalDate.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'";

                var countedtransactions = await WahooConnection.ExecuteScalerAsync<int>(command);
                WpfMessageBox.Show(WpfWindow, $"There are {countedtransactions} transactions with the effective date of " +
                                              $"{journal.JournalDate.Date} which will be changed.",
                    "Preview Change Transactions");
            }
        }
    }

    [RelayCommand]
    private async Task MakeChangeAsync()
    {
        // Created before the try so both the success path and the catch can call UnlockAsync on
        // it.
        var journalstatus = new JournalLock(WahooConnection, WpfWindow, MenuId.ChangeJournalEffectiveDate);
        try
        {
            ShowBusy("Changing Effective Date");
            // Checks run in order: SOE, journal, at least one date, the new date, the selected old
            // dates, journal existence, then the lock. Each failure hides the busy indicator and
            // returns before any update.
            if (string.IsNullOrEmpty(Soe))
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Please select the SOE of the journal you wish to update.",
                    "No SOE selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (JournalNumber == 0)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Please select the journal you wish to update.",
                    "No journal selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
        
            var selected= FoundDateList.Any(dt => dt.IsSelected);
            
            if (!selected)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Please select at least one date to be changed in this journal.",
                    "No date selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // BeforeFiscalYear, BeforeLastReconciliation and Error all reject the date; any other
            // result lets it through.
            var dateResult = StaticCode.ValidateEffDate(Newdate.Date);
            
            if(dateResult is 
                StaticCode.DateCheckResult.BeforeFiscalYear or
                StaticCode.DateCheckResult.BeforeLastReconciliation  or
                StaticCode.DateCheckResult.Error)
            {
                WpfMessageBox.Show(WpfWindow, "Your new date is before the fiscal year start.",
                    "Date out of Range", MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy();
                return;
            }
            
            // Each selected existing date is validated the same way, so rows cannot be moved off a
            // date that falls before the fiscal year or the last reconciliation; unselected dates
            // are skipped.
            if (FoundDateList.Any(dt =>
                {
                    if (!dt.IsSelected)
                    {
                        return false;
                    }
                    var dateResult = StaticCode.ValidateEffDate(dt.JournalDate);
            
                    return dateResult is StaticCode.DateCheckResult.BeforeFiscalYear or 
                        StaticCode.DateCheckResult.BeforeLastReconciliation or
                        StaticCode.DateCheckResult.Error;
                }))
            {
                WpfMessageBox.Show(WpfWindow, "Your selected date is before the fiscal year start.",
                    "Date out of Range", MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy();
                return;
            }
            
            // Check if journal exists before we proceed to update
            var checkResult = await CogMsdbHelpers.CheckIfJournalExists(JournalNumber, Soe, WahooConnection);
            if (!checkResult)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, $"{Soe} journal {JournalNumber} does not exist. Please make sure " +
                                              "the correct journal number was entered.",
                    "Journal does not exist", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // A false lock result means the journal is in use; the second element of the result is
            // discarded.
            var (locked, _ ) = await journalstatus.LockAsync(Soe, JournalNumber);
            if (!locked)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, $"{Soe} Journal {JournalNumber} is currently in use" 
                                              + Environment.NewLine + "Unable to load journal",
                    "Journal in Use", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The id returned from this call with 0 is passed to every update and then to the
            // commit or rollback.
            var transId = await WahooConnection.TransactionMaintAsync(0);

            try

            {
                // Each update moves all rows of this SOE and journal on one selected old date to
                // the new date. For example, two selected dates run two updates, which are
                // committed or rolled back together.
                foreach (var journal in FoundDateList.Where(wh=>wh.IsSelected))
                {

                    var command = $"Update GLTrans set effdate='{Newdate.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' WHERE soe = '{Soe.Replace("'", "''")}' and jrnlnbr ={JournalNumber}" +
                                  $" and effdate='{journal.JournalDate.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'";

                    await WahooConnection.ExecuteNonQueryAsync(command, transId);
                }

                await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Commit);
            }
            catch
            {
                // Rolls back and rethrows, so the outer catch still unlocks the journal, logs the
                // error and reports it.
                await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Rollback);
                throw;
            }

            // Unlocks only after the commit succeeds; the window is then passed to
            // ShutdownProgram.
            await journalstatus.UnlockAsync();
            HideBusy();

            WpfMessageBox.Show(WpfWindow, $"The effective dates in journal {JournalNumber} have been successfully changed.",
                "Journal Effective Dates Changed");
            ShutdownProgram(WpfWindow);
        }
        catch (Exception err)
        {
            // Any failure, including a rethrown update error, releases the journal lock and clears
            // every busy indicator with All: true before logging and reporting.
            await journalstatus.UnlockAsync();
            HideBusy(All: true);
            _logger?.LogError(err, $"There was an issue with changing the effective dates " +
                                    $"on journal {JournalNumber}.");
            WpfMessageBox.Show(WpfWindow, $"There was an issue with changing the effective dates " +
                                          $"on journal {JournalNumber}. Please try again.",
                "Error Changing Journal Effective Date",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, err);
        }
    }

    /// <inheritdoc />
    public override async Task OnLoadedAsync(object? passed)
    {
        // The single-user warning comes first, and the base load finishes before both tables are
        // configured and read.
        try
        {
            SingleUserWarning(WpfWindow);
            ShowBusy("Loading SOEs and journals");
            await base.OnLoadedAsync(passed);

            WahooTableConfiguration(SoeTable);
            WahooTableConfiguration(_jrnlDscrTable);
            
            RefreshUserSecurityRights(MenuId.ChangeJournalEffectiveDate);
            await SoeTable.PrepareWahooQueryAndReadResults("select SOE, GLSOEId from GLSOE");
            // DISTINCT lists each SOE and journal pair once. The LEFT JOIN keeps journals that
            // have no JrnlDscr row, giving them a null description.
            await _jrnlDscrTable.PrepareWahooQueryAndReadResults(
                 "SELECT DISTINCT GLT.SOE, GLT.JrnlNbr, JD.JrnlDescription FROM GLTrans AS GLT " +
                 "LEFT JOIN JrnlDscr AS JD ON GLT.SOE = JD.SOE AND GLT.JrnlNbr = JD.JrnlNbr");
            
            HideBusy();
        }
        catch (Exception err)
        {
            HideBusy(All: true);
            _logger?.LogError(err, "Unable to load Change Journal Effective Date.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Change Journal Effective Date.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                MessageBoxOptions.None, 0, err);
            // On a load failure, loading is marked complete and the window closes instead of
            // staying open with empty lists.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }
}
