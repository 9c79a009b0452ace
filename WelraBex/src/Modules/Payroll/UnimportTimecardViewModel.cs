/*
 * Lets the user reverse the import of payroll timecards for one effective date and then rebuild
 * the general ledger journals those cards were posted to. When the view loads, OnLoadedAsync
 * configures the tables, works out the MinDate/MaxDate window from uncalculated payroll info, and
 * loads accounts, payroll types, bank types, funds and the list of imported dates. Choosing a date
 * runs LoadDate, which fills the per-employee card list and hides cards whose PR posting is tied
 * to a payroll ID found in DedHist. The unimport buttons call UnimportRecords. It deletes the
 * cards' GL postings and saves, then reloads each affected PR and EQU journal to recreate fund
 * clearing credits and bank history. ResetTimecardInfo then clears the view.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using System.Collections.ObjectModel;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class UnimportTimecardViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Bank codes with their associated bank, read in OnLoadedAsync; bank history rebuilding looks
    /// up a payroll type's bank and its optional second bank here.
    /// </summary>
    private readonly WahooTable<BnkTypes> _bankTypesTable = new WahooTable<BnkTypes>();
    private readonly ILogger<UnimportTimecardViewModel>? _logger;
    /// <summary>
    /// Payroll types fetched once at load; each rebuilt PR journal line's HrsType is matched
    /// against PRCode here to find a bank type.
    /// </summary>
    private SynchronizedObservableCollection<PRTypes> _allPrTypes = new SynchronizedObservableCollection<PRTypes>();
    [ObservableProperty] private ObservableCollection<MergeJournal> _prMergeJournals = [];
    private readonly WahooTable<Funds> _fundTable = new WahooTable<Funds>();
    /// <summary>
    /// Shared repository state filled by InitializeState at load and passed to GetImportTimecards;
    /// it is disposed in WindowClosing.
    /// </summary>
    private readonly TcRepositoryData _tcRepoData = new();
    [ObservableProperty] private ObservableCollection<MergeJournal> _invMergeJournals = [];
    /// <summary>
    /// Distinct imported effective dates inside MinDate..MaxDate, refilled by ResetTimecardInfo
    /// after every load or unimport.
    /// </summary>
    public WahooTable<OpenTimeCardDates> ImportDates { get; } = new WahooTable<OpenTimeCardDates>();
    /// <summary>
    /// Cards for the current ProcessDate; LoadDate replaces this table, removes already-paid cards
    /// from it, and UnimportRecords writes it back with UpdateAsync.
    /// </summary>
    private WahooTable<TimeCardItem> _empTimeCards = new WahooTable<TimeCardItem>();
    /// <summary>
    /// Attachments loaded together with the cards; UnimportRecords saves their Imported flags
    /// through this table.
    /// </summary>
    private WahooTable<Tci_Attachment> _timeCardAttachments = new WahooTable<Tci_Attachment>();
    private readonly WahooTable<PRTypes> _prTypesTable = new();
    private readonly WahooTable<JobTypes> _jobTypeTable = new WahooTable<JobTypes>();
    private readonly WahooTable<GLAccts> _glAccounts = new WahooTable<GLAccts>();
    private readonly WahooTable<GLAccts> _allGlAccounts = new WahooTable<GLAccts>();
    /// <summary>
    /// Cards grouped one entry per employee for display; null until a date with cards is loaded,
    /// and reset to null after each unimport.
    /// </summary>
    [ObservableProperty] private SynchronizedObservableCollection<EmployeeTimeCardList>? _empTimeCardList;
    [ObservableProperty] private SynchronizedObservableCollection<OpenTimeCardDates> _datesList = [];
    /// <summary>
    /// Effective date whose cards are shown and unimported; it is also interpolated into the GL
    /// queries.
    /// </summary>
    [ObservableProperty] private DateTime? _processDate;
    [ObservableProperty] private MergeJournal? _selectedPrJournal;
    [ObservableProperty] private MergeJournal? _selectedInvJournal;
    [ObservableProperty] private EmployeeTimeCardList? _selectedEmpTimeCard;
    [ObservableProperty] private PayrollInfo? _selectedPri;
    [ObservableProperty] private OpenTimeCardDates? _selectedDate;
    /// <summary>
    /// Holds the user's selected items as plain objects; UnimportRecords casts each one to
    /// TimeCardItem, so anything else in it throws InvalidCastException.
    /// </summary>
    [ObservableProperty] private ObservableCollection<object> _selectedTimeCardItems = [];
    /// <summary>
    /// Journals whose locks the ButtonPress error handlers release; UnimportRecords replaces the
    /// list with an empty one at the start of each run.
    /// </summary>
    private List<JournalLock> _lockedJournalList = [];
    public UnimportTimecardViewModel() { }

    /// <summary>
    /// Only declared and settable here; the code below neither reads nor writes it.
    /// </summary>
    public int TimecardIndex { get; set; }
    /// <summary>
    /// Lower bound of the imported-date query, from the earliest uncalculated LowEarningsEffDate,
    /// clamped to the fiscal year start when validation rejects it.
    /// </summary>
    public DateTime MinDate { get; set; }
    public DateTime MaxDate { get; set; }

    /// <summary>
    /// Chains to the parameterless constructor so field setup stays the same; without a logger,
    /// every _logger call is skipped through the null-conditional.
    /// </summary>
    public UnimportTimecardViewModel(ILogger<UnimportTimecardViewModel> logger) : this() { _logger = logger; }

    [RelayCommand]
    private async Task ButtonPress(object? oBtn, CancellationToken token)
    {
        // The command parameter is a button tag string; values other than the two cases fall
        // through and do nothing.
        switch (oBtn as string)
        {
            case "unimport":
                try
                {
                    // Single unimport needs a selection, whereas unimportAll builds its own
                    // selection from the whole loaded list.
                    if (SelectedTimeCardItems.Count == 0)
                    {
                        WpfMessageBox.Show(WpfWindow, $"No imported timecard selected.{Environment.NewLine}Please select imported timecards to unimport.", "No Timecard Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (WpfMessageBox.Show(WpfWindow, $"This action will unimport the selected timecards.{Environment.NewLine}Please note the inventory attachments will not be unimported.{Environment.NewLine}Do you wish to continue?", "Unimport Warning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                    {
                        await UnimportRecords(false);
                    }
                }
                catch (Exception err)
                {
                    // Releases any journal locks recorded for this run before reporting, then
                    // clears the busy indicator that UnimportRecords showed.
                    foreach (var journal in _lockedJournalList)
                    {
                        await journal.UnlockAsync();
                    }

                    HideBusy();

                    _logger?.LogError(err, "An error occurred during unimport.");
                    WpfMessageBox.Show(WpfWindow, "An error occurred during unimport.", "Unimport Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: err);
                }
                break;
            case "unimportAll":
                try
                {
                    // No selection check here, because UnimportRecords replaces the selection with
                    // every loaded card when isAll is true.
                    if (WpfMessageBox.Show(WpfWindow, $"This action will unimport all timecards for the day.{Environment.NewLine}Please note the inventory attachments will not be unimported.{Environment.NewLine}Do you wish to continue?", "Unimport Warning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                    {
                        await UnimportRecords(true);
                    }
                }
                catch (Exception err)
                {
                    foreach (var journal in _lockedJournalList)
                    {
                        await journal.UnlockAsync();
                    }

                    HideBusy();

                    _logger?.LogError(err, "An error occurred during unimport.");
                    WpfMessageBox.Show(WpfWindow, "An error occurred during unimport.", "Unimport Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: err);
                }

                break;
        }
    }

    [RelayCommand]
    private async Task LoadImportDateAsync()
    {
        // Without a date there is nothing to query, so only the busy indicator is cleared.
        if (!ProcessDate.HasValue)
        {
            HideBusy(false);
            return;
        }

        await LoadDate();
    }

    /// <summary>
    /// Releases the shared repository data once the window closes.
    /// </summary>
    public void WindowClosing() { _tcRepoData.Dispose(); }

    /// <summary>
    /// Empties the card rows only; the grouped EmpTimeCardList and the selection are left as they
    /// are.
    /// </summary>
    public void ClearTimecards() { _empTimeCards.Rows.Clear(); }

    private async Task LoadDate()
    {
        // Also guards direct callers; the date is formatted into SQL with the sortable "s" pattern
        // (yyyy-MM-ddTHH:mm:ss).
        if (ProcessDate != null)
        {
            ShowBusy("Loading Timecard Information");

            try
            {
                (_empTimeCards, _timeCardAttachments) = await TimecardRepository.GetImportTimecards(ProcessDate ?? DateTime.MinValue, WahooConnection, _tcRepoData);

                // If there are no time cards for this day, we are done
                if (_empTimeCards.Rows.Count == 0)
                {
                    // With no cards, the method returns before any grouping, so EmpTimeCardList is
                    // not rebuilt for this date.
                    HideBusy(false);
                    return;
                }

                using WahooTable<GLTrans> removeGlTransTable = new WahooTable<GLTrans>();
                // The temporary table needs the shared connection configuration before it can run
                // its query.
                WahooTableConfiguration(removeGlTransTable);
                removeGlTransTable.Rows.SuppressChangeNotifications = true;
                // Reads only the TimecardTransId of PR postings for this date whose Flag4 matches
                // a PayrollID present in DedHist; a card matched here is dropped from the list
                // below.
                await removeGlTransTable.PrepareWahooQueryAndReadResults($"select TimecardTransId from gltrans where TimecardTransId in (select TimeCardItemId from TimeCardItem where EffDate = '{ProcessDate:s}') and Flag4 in (select distinct(PayrollID) from DedHist) and SOE='PR'", 0);
                foreach (var card in _empTimeCards.Rows)
                {
                    // ShowHours is reused as a removal marker: it starts false for every card and
                    // becomes true only for cards matched by the DedHist query.
                    card.ShowHours = false;

                    switch (card.EntryType)
                    {
                        case TimecardEntryType.TimeClock:
                            card.IsRegularPayrollType = true;
                            // For time clock cards the display account comes from the card's
                            // template (RefData1 matched to template Id) and then to a GL account
                            // by AccountID; if there is no template, DisplayAccount is left
                            // unchanged.
                            TCTemplates? currentTemplate = _tcRepoData.ViewTemplateTable?.Rows.FirstOrDefault(fd => fd.Id == card.RefData1);
                            if (currentTemplate != null)
                            {
                                card.DisplayAccount = _glAccounts.Rows.FirstOrDefault(fd => fd.AutoIncrementID == currentTemplate.AccountID);
                            }

                            break;

                        case TimecardEntryType.Job:
                        case TimecardEntryType.RegChange:
                            card.IsRegularPayrollType = true;
                            break;

                        case TimecardEntryType.JobChange:
                            card.IsRegularPayrollType = true;
                            break;
                    }

                    // A card that has a PR posting tied to a DedHist payroll gets marked, so the
                    // next loop removes it.
                    if (removeGlTransTable.Rows.FirstOrDefault(fd => fd.TimecardTransId == card.TimeCardItemId) != null)
                    {
                        card.ShowHours = true;
                    }
                }

                EmpTimeCardList = [];
                EmpTimeCardList.SuppressChangeNotifications = true;
                
                // Iterates by index because rows are removed in place.
                for (int i = 0; i < _empTimeCards.Rows.Count; i++)
                {
                    if (_empTimeCards.Rows[i].ShowHours)
                    {
                        _empTimeCards.Rows.RemoveAt(i);
                        // Steps back so the row that moved into slot i is tested; for rows [A
                        // marked, B marked, C], A goes at i=0, i returns to 0 and B is removed as
                        // well.
                        i--;
                    }
                }

                // Each group holds at least one card, so TimeCardItems[0] below always exists; its
                // employee gives the number and a label like "1042 - Name".
                foreach (var grouping in _empTimeCards.Rows.GroupBy(gb => gb.EmpId))
                {
                    var emp = new EmployeeTimeCardList()
                    {
                        TimeCardItems = grouping.ToWahooObservableCollection()
                    };
                    emp.EmpNbr = emp.TimeCardItems[0].Employee?.EmpNbr ?? string.Empty;
                    emp.Name = $"{emp.TimeCardItems[0].Employee?.EmpNbr ?? string.Empty} - {emp.TimeCardItems[0].Employee?.FullName ?? string.Empty}";
                    EmpTimeCardList.Add(emp);
                }
                // Orders employees with EmployeeNumberCompare while notifications are still
                // suppressed, so the sorted list is announced once.
                EmpTimeCardList.Sort(tc => tc, new EmployeeNumberCompare());
                EmpTimeCardList.SuppressChangeNotifications = false;
            }
            catch (Exception err)
            {
                HideBusy();
                // On a load failure the error is logged and shown; HideBusy below runs again after
                // this handler.
                _logger?.LogError(err, $"There was an issue with loading the timecards on the date: {ProcessDate}.");
                WpfMessageBox.Show(WpfWindow, $"There was an issue with loading the timecards on the date: {ProcessDate}.", "Loading Issue", MessageBoxButton.OK, MessageBoxImage.Error, exception: err);
            }

            HideBusy();
        }
    }

    private async Task UnimportRecords(bool isAll)
    {
        // Called directly by ButtonPress, which only wraps it in an error handler.
        ShowBusy("Unimporting Timecards");
        List<int> jrNbrs = new List<int>();
        if (isAll)
        {
            // Unimport-all discards the user's selection and adds every card from every loaded
            // employee group.
            SelectedTimeCardItems.Clear();
            // EmpTimeCardList is null before a date is loaded and after each reset, so
            // unimport-all has nothing to work on.
            if (EmpTimeCardList == null)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, $"No imported timecards found. {Environment.NewLine}Please select a date with timecards that have been imported", "No Timecards found", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            foreach (var card in EmpTimeCardList)
            {
                if (card.TimeCardItems != null)
                {
                    foreach (var tci in card.TimeCardItems)
                    {
                        SelectedTimeCardItems.Add(tci);
                    }
                }
            }
        }

        // Starts each run with a fresh lock list, so earlier runs leave nothing for the error
        // handlers to unlock.
        _lockedJournalList = [];
        WahooTable<GLTrans> removeGlTransTable = new WahooTable<GLTrans>();
        WahooTableConfiguration(removeGlTransTable);

        try
        {
            // Loads every PR and EQU posting for the date in one query; the loops below look up
            // and delete rows in memory, and nothing reaches the database until UpdateAsync.
            await removeGlTransTable.PrepareWahooQueryAndReadResults($"select * from gltrans where soe in ('PR','EQU') and effdate ='{ProcessDate:s}'", 0);

            foreach (TimeCardItem tci in SelectedTimeCardItems)
            {
                // A card's own posting is the PR row whose TimecardTransId equals the card's id.
                GLTrans? glt = removeGlTransTable.Rows.FirstOrDefault(fd => fd.TimecardTransId == tci.TimeCardItemId && String.Equals(fd.SOE, "PR", StringComparison.OrdinalIgnoreCase));
                // The import stamp is cleared even when no posting is found, so such cards still
                // become unimported when the cards are saved.
                tci.ImportedDate = null;
                tci.ImportedBy = null;

                if (glt != null)
                {
                    // Collects each affected journal number once, so each journal is rebuilt only
                    // once later.
                    if (!jrNbrs.Contains(glt.JrnlNbr))
                    {
                        jrNbrs.Add(glt.JrnlNbr);
                    }

                    //Comp Time
                    if (tci.CompTime)
                    {
                        // The comp time offset is the row that negates the card's posting on the
                        // same control number: a posting of Amount 120, Qty 8 looks for Amount
                        // -120, Qty -8. This search covers the EQU rows too.
                        GLTrans? compGltRecord = removeGlTransTable.Rows.FirstOrDefault(fd => fd.Amount == 0 - glt.Amount && fd.Qty == 0 - glt.Qty && fd.SOEControlNbr == glt.SOEControlNbr);
                        if (compGltRecord != null)
                        {
                            removeGlTransTable.DeleteRow(compGltRecord);
                        }
                    }

                    removeGlTransTable.DeleteRow(glt);

                    // Attachment postings are keyed by the attachment id, not the card id;
                    // inventory attachments are skipped and keep their postings.
                    if (tci.Attachments is { Count: > 0 })
                    {
                        foreach (var att in tci.Attachments)
                        {
                            if (att.RefType != (int)TciAttachRef.Inventory)
                            {
                                GLTrans? attGlt = removeGlTransTable.Rows.FirstOrDefault(fd => fd.TimecardTransId == att.Tci_AttachmentId);
                                if (attGlt != null)
                                {
                                    // This adds the journal of the attachment's own posting, which
                                    // can differ from the journal of the card's PR posting.
                                    if (!jrNbrs.Contains(attGlt.JrnlNbr))
                                    {
                                        jrNbrs.Add(attGlt.JrnlNbr);
                                    }

                                    removeGlTransTable.DeleteRow(attGlt);
                                    att.Imported = false;
                                }
                            }
                        }
                    }
                }
            }

            //Mark the att as unimported
            foreach (TimeCardItem card in SelectedTimeCardItems)
            {
                // Clears Imported on every non-inventory attachment of every selected card,
                // including cards with no PR posting above.
                if (card.Attachments != null)
                {
                    foreach (var att in card.Attachments)
                    {
                        //Don't want to unimport costings
                        if (att.RefType != (int)TciAttachRef.Inventory)
                        {
                            att.Imported = false;
                        }    
                    }
                }
            }

            // Saves attachments, then cards, then GL deletions; if a later step throws, these
            // writes are not undone by the handler below.
            await _timeCardAttachments.UpdateAsync();
            await _empTimeCards.UpdateAsync();
            await removeGlTransTable.UpdateAsync();

            //Recreate the journals that still have transactions in them
            foreach (int jrnl in jrNbrs)
            {
                // Each collected journal number is loaded as both a PR and an EQU journal; the
                // using blocks dispose both before the next number.
                using (GlTransJournal prJournal = new GlTransJournal("PR", WahooConnection, StaticData.GaltezaUserId))
                using (GlTransJournal equJournal = new GlTransJournal("EQU", WahooConnection, StaticData.GaltezaUserId))
                {
                    await prJournal.LoadAsync(jrnl, "PR");
                    await equJournal.LoadAsync(jrnl, "EQU");

                    //Funds are always in the GL Trans files. Its needed so each fund can have its own
                    //Clearing account.
                    foreach (Funds glFund in _fundTable.Rows)
                    {
                        // For each fund, old clearing credits are removed and one credit per
                        // effective date is rebuilt from what remains in the journal.
                        GLTrans fundTrans;
                        //PR journal
                        //Find any funds that need clearing, delete existing ones (to be recreated later)
                        foreach (var removeRecord in prJournal._journalTable.Rows.Where(tt=>tt.SOEType == "PCR" && tt.Acct1.Equals(glFund.FundNumber)).ToList())
                        {
                            // The matches are copied with ToList first, so DeleteTransaction can
                            // change the journal rows without disturbing the enumeration.
                            prJournal.DeleteTransaction(removeRecord);
                        }
                        //Find all of the transactions with the same effdate and fund, sum the total, create new fund clearing
                        ObservableCollection<IGrouping<DateTime, GLTrans>> prFcGrouping = prJournal._journalTable.Rows.Where(tra => tra.Acct1.Equals(glFund.FundNumber)).GroupBy(gb => gb.EffDate).ToObservableCollection();
                       
                        if (prFcGrouping.Any())
                        {

                            foreach (var date in prFcGrouping)
                            {
                                // Sum skips null Amounts; fund rows of 500 and 250 on one date
                                // give 750, which becomes a credit of -750 to the account resolved
                                // from AccruedPayrollLink (0 when unset).
                                decimal? prTotal = date.Sum(sm => sm.Amount);
                                GLAccts? fundDest = await CogMsdbHelpers.ResolveAccountLink(glFund.AccruedPayrollLink ?? 0, WahooConnection);
                                fundTrans = prJournal.NewTransaction();
                                CogMsdbHelpers.SetAccount(fundTrans, fundDest);
                                fundTrans.EffDate = date.Key;
                                fundTrans.SOEType = "PCR";
                                fundTrans.Description = "Credit";
                                fundTrans.Amount = 0 - prTotal;
                                fundTrans.PostDate = DateTime.Today;
                                fundTrans.PostBy = $"Import {StaticData.GaltezaUserName}".SafeSubstring(0, 24);
                                fundTrans.MiscQty = 0;
                            }
                        }

                        //Equipment Rental Journal
                        //Find any funds that need clearing, delete existing ones (to be recreated later)
                        foreach (var removeRecord in equJournal._journalTable.Rows.Where(tt=>tt.SOEType == "ECR" && tt.Acct1.Equals(glFund.FundNumber)).ToList())
                        {
                            // Same rebuild for the equipment journal, using ECR credits and the
                            // fund's EquipmentRentalLink account.
                            equJournal.DeleteTransaction(removeRecord);
                        }

                        //Find all of the transactions with the same effdate and fund, sum the total, create new fund clearing
                        ObservableCollection<IGrouping<DateTime, GLTrans>> erFcGrouping = equJournal._journalTable.Rows.Where(tra => tra.Acct1.Equals(glFund.FundNumber)).GroupBy(gb => gb.EffDate).ToObservableCollection();
                        foreach (var date in erFcGrouping)
                        {
                            // Rows of 300 and 200 on one date total 500 and produce an ECR credit
                            // of -500.
                            decimal? prTotal = date.Sum(sm => sm.Amount);
                            GLAccts? fundDest = await CogMsdbHelpers.ResolveAccountLink(glFund.EquipmentRentalLink ?? 0, WahooConnection);
                            var equTrans = equJournal.NewTransaction();
                            CogMsdbHelpers.SetAccount(equTrans, fundDest);
                            equTrans.EffDate = date.Key;
                            equTrans.SOEType = "ECR";
                            equTrans.Description = "Credit";
                            equTrans.Amount = 0 - prTotal;
                            equTrans.PostDate = DateTime.Today;
                            equTrans.PostBy = $"Import {StaticData.GaltezaUserName}".SafeSubstring(0, 24);
                            equTrans.MiscQty = 0;
                        }
                    }

                    //Remove bankhist
                    await WahooConnection.ExecuteNonQueryAsync("delete from bankhist where jrnlnbr=" + prJournal._jrnlnbr, 0, false);
                    //Create Bankhist entries
                    if (prJournal._journalTable.Rows.Count != 0)
                    {
                        int prLineNbr = 0;
                        foreach (var prj in prJournal._journalTable.Rows)
                        {
                            // Lines are renumbered from 1 in the current row order, before the
                            // sort below, and each bank entry carries this JrnlLine.
                            prj.JrnlLine = ++prLineNbr;
                            //See if this payroll code uses time in a bank
                            PRTypes? postPayrollType = _allPrTypes.FirstOrDefault(prType => prType.PRCode == prj.HrsType);

                            //Regular Time or Comp Time for a regular employee
                            if (!string.IsNullOrEmpty(postPayrollType?.BankType))
                            {
                                BnkTypes? bankToPost = _bankTypesTable.Rows.FirstOrDefault(bkType => bkType.BankCode.Equals(postPayrollType.BankType));
                                if (bankToPost != null)
                                {
                                    decimal hoursForBank = prj.Qty ?? 0;
                                    //if this is a CompTime Reversal, we need to calculate the hours.
                                    if (string.Equals(prj.Description, "CompTime Reversal"))
                                    {
                                        //Desc reflects the employees multiplier * -qty (should be neg)
                                        hoursForBank = decimal.Round(((prj.Qty ?? 0) * (prj.Qty2 ?? 0)), 2, MidpointRounding.AwayFromZero);
                                    }

                                    await CogMsdbHelpers.CreateBankEntry(WahooConnection, prj.EmpNbr ?? string.Empty, prj.EffDate, hoursForBank, prj.PostBy ?? string.Empty, bankToPost, prJournal._jrnlnbr, prj.JrnlLine);
                                    //Create a second bank entry if needed for double time
                                    if (!string.IsNullOrEmpty(bankToPost.AssociatedBank))
                                    {
                                        BnkTypes? secondBank = _bankTypesTable.Rows.FirstOrDefault(bkType => bkType.BankCode.Equals(bankToPost.AssociatedBank));
                                        if (secondBank != null)
                                        {
                                            await CogMsdbHelpers.CreateBankEntry(WahooConnection, prj.EmpNbr ?? string.Empty, prj.EffDate, hoursForBank, prj.PostBy ?? string.Empty, secondBank, prJournal._jrnlnbr, prj.JrnlLine);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                    //Sort the gltrans record back to sort order
                    prJournal._journalTable.Rows.Sort(GetSortString, StringComparer.OrdinalIgnoreCase);

                    // PR is saved before EQU; both journals carry the recreated clearing credits.
                    await prJournal.Save();
                    await equJournal.Save();
                }
            }
        }
        catch (Exception err)
        {
            // Logs and reports, then still resets the view, so the user must choose the date
            // again.
            HideBusy();
            _logger?.LogError(err, "An error occurred during unimport.");
            WpfMessageBox.Show(WpfWindow, "An error occurred during unimport. Please try again.", "Unimport Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: err);
            await ResetTimecardInfo();
            return;
        }

        // After a successful run, the screen and the date list are cleared and reloaded before the
        // success message appears.
        await ResetTimecardInfo();
        HideBusy(false);
        WpfMessageBox.Show(WpfWindow, "Timecards successfully unimported", "Unimported Successfully", MessageBoxButton.OK, MessageBoxImage.Information);
    }

    private async Task ResetTimecardInfo()
    {
        //Reset Structures
        ProcessDate = null;
        // Every selection and list is emptied so nothing from the unimported date stays on screen.
        _empTimeCards.Rows.Clear();
        EmpTimeCardList = null;
        SelectedTimeCardItems.Clear();
        PrMergeJournals.Clear();
        InvMergeJournals.Clear();
        ImportDates.Rows.Clear();
        ImportDates.Rows.SuppressChangeNotifications = true;
        // Reloads only dates that still have imported, unconverted cards inside MinDate..MaxDate,
        // newest first; OnLoadedAsync must have set both bounds first.
        await ImportDates
            .PrepareWahooQueryAndReadResults($"SELECT distinct(EffDate) FROM dbo.TimeCardItem where EffDate>='{MinDate:s}' and EffDate<='{MaxDate:s}' and ConvertedId is null and ImportedDate is not null order by effdate desc");
        ImportDates.Rows.SuppressChangeNotifications = false;
    }

    private static string GetSortString(GLTrans glt)
    {
        // Builds an 18-character key: EmpNbr "42" with SOEControlNbr 7 gives "00000042" +
        // "0000000007"; an EmpNbr longer than 8 keeps only its last 8 characters.
        string worker = "00000000000" + glt.EmpNbr;
        if (string.IsNullOrEmpty(glt.EmpNbr))
        {
            // A blank employee number gets the key "ZZZZZZZZ", which sorts after digit keys under
            // ordinal comparison, so rows without an employee go last.
            worker = "ZZZZZZZZZ";
        }

        string line = "00000000000" + Convert.ToInt32(glt.SOEControlNbr).ToString("D10");

        return $"{worker.Substring(worker.Length - 8)}{line.Substring(line.Length - 10)}";
    }

    public override async Task<bool> OnClosingAsync()
    {
        // Only a close the base class allows goes on to dispose the accordion; the cast requires
        // the window to be UnimportTimecardWindow.
        var closable = await base.OnClosingAsync();
        if (closable)
        {
            // if we have animation on during the close we need to dispose the navigator before the window is closed otherwise the animation gets confused.
            ((UnimportTimecardWindow)WpfWindow).timecardaccordion.Dispose();
        }

        return closable;
    }
    
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);

            // Every table is configured before it is queried, and InitializeState fills the
            // repository data that LoadDate later needs.
            ShowBusy("Loading Accounts and Dates");

            //Get Users security rights
            RefreshUserSecurityRights(MenuId.UnimportTimecards);
            
            WahooTableConfiguration(_glAccounts);
            WahooTableConfiguration(_fundTable);
            WahooTableConfiguration(_bankTypesTable);
            WahooTableConfiguration(_prTypesTable);
            WahooTableConfiguration(_jobTypeTable);
            WahooTableConfiguration(ImportDates);
            WahooTableConfiguration(_empTimeCards);
            WahooTableConfiguration(_allGlAccounts);
            await TimecardRepository.InitializeState(WahooConnection, _tcRepoData);

            WahooTable<PayrollInfo> payrollInfoTable = new WahooTable<PayrollInfo>();
            WahooTableConfiguration(payrollInfoTable);
            payrollInfoTable.Rows.SuppressChangeNotifications = true;
            await payrollInfoTable.PrepareWahooQueryAndReadResults("select * from PayrollInfoCalculation");
            // The date window comes only from payroll info rows not yet calculated.
            List<PayrollInfo> uncalculatedPayrollInfos = payrollInfoTable.Rows.Where(prInfo => !prInfo.CalculatedFlag).ToList();
            // Min over nullable dates returns null for an empty list, so MinDate then becomes
            // DateTime.MinValue before validation.
            MinDate = uncalculatedPayrollInfos.Min(mn => mn.LowEarningsEffDate) ?? DateTime.MinValue;
            StaticCode.DateCheckResult effDateCheck = StaticCode.ValidateEffDate(MinDate);

            if (effDateCheck == StaticCode.DateCheckResult.BeforeFiscalYear || effDateCheck == StaticCode.DateCheckResult.BeforeLastReconciliation || effDateCheck == StaticCode.DateCheckResult.Error)
            {
                // A date before the fiscal year, before the last reconciliation, or that fails
                // validation is replaced by the fiscal year start when one is set; otherwise the
                // value is kept.
                if (StaticData.SysFiscalYearStartDate.HasValue)
                {
                    MinDate = StaticData.SysFiscalYearStartDate.Value;
                }
            }

            // MaxDate follows the same rule, so it can also be set to the fiscal year start.
            MaxDate = uncalculatedPayrollInfos.Max(mx => mx.HighEarningsEffDate) ?? DateTime.MinValue;
            effDateCheck = StaticCode.ValidateEffDate(MaxDate);

            if (effDateCheck == StaticCode.DateCheckResult.BeforeFiscalYear || effDateCheck == StaticCode.DateCheckResult.BeforeLastReconciliation || effDateCheck == StaticCode.DateCheckResult.Error)
            {
                if (StaticData.SysFiscalYearStartDate.HasValue)
                {
                    MaxDate = StaticData.SysFiscalYearStartDate.Value;
                }
            }

            int accountLevelsUsed = AppSettings.SysNumberOfAccountLevelsUsed;
            _glAccounts.Rows.SuppressChangeNotifications = true;
            // With a level count of 0 no accounts are read; for 3 the query keeps non-retired
            // accounts whose Acct3 is not null.
            if (accountLevelsUsed != 0)
            {
                await _glAccounts.PrepareWahooQueryAndReadResults("select AutoIncrementID, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8, AcctName, AcctContent, RetiredAccount from glaccts where isnull(RetiredAccount, 0) <> 1 and Acct" + accountLevelsUsed + " is not null order by Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7");
            }

            _glAccounts.Rows.SuppressChangeNotifications = false;
            
            _allPrTypes = await CogMsdbHelpers.GetPrTypeList(WahooConnection, true);

            //Bank Codes to get the Associated bank, used for creating additional bank records
            await _bankTypesTable.PrepareWahooQueryAndReadResults($"select BankCode, AssociatedBank from BnkTypes");
            // Runs after MinDate and MaxDate are set, because the imported-date query uses both.
            await ResetTimecardInfo();

            _fundTable.Rows.SuppressChangeNotifications = true;
            // FundNumber is the Acct1 of the fund's linked account; the journal rebuild compares
            // it with each transaction's Acct1.
            await _fundTable.PrepareWahooQueryAndReadResults("select Funds.*, GLAccts.Acct1 as FundNumber from Funds join GLAccts on funds.AccountLink=GLAccts.AutoIncrementID");
        }
        catch (Exception err)
        {
            // A load failure is logged and shown, the load is marked complete, and the window
            // closes; the finally block still clears the busy indicator.
            _logger?.LogError(err, "Unable to load Unimport Timecards.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Unimport Timecards.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: err);
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
        finally
        {
            HideBusy();
        }
    }
}
