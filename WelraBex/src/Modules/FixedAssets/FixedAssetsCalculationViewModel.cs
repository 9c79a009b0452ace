/*
 * Calculates monthly fixed-asset depreciation and posts it to the general ledger as a journal of
 * paired debit and credit lines. OnLoadedAsync configures the tables and OnRefreshAsync loads
 * active funds. LoadDataAsync reads the assets, derives each one's accumulated depreciation and
 * months done from earlier FA ledger rows, and shows those in the selected funds.
 * CalculateFixedAssAsync validates the selection and sends each asset, by DeprType, to one of
 * three calculators that append dated amounts to its Transactions. SaveFaJournal writes those
 * Transactions as GLTrans rows in one database transaction. CalculateFixedAsset and
 * CalculateStartingDepreciation work on one asset by id.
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
using SharedCode;
using Syncfusion.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;
using static WelraBex.Common.CogMsdbHelpers;
using static WelraBex.Common.StaticCode;
using static System.Environment;
using static System.Math;
using static System.MidpointRounding;
using static System.Windows.MessageBoxButton;
using static System.Windows.MessageBoxImage;
using static SharedCode.TransactionActionEnum;

namespace WelraBex.Modules.FixedAssets;

public partial class FixedAssetsCalculationViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Chart-of-accounts lookup that turns account ids into Acct1–Acct8 segments. Every use is
    /// null-conditional, so a view model built without it leaves every asset without a fund and
    /// posts lines with an empty Acct1.
    /// </summary>
    private readonly GlAcctData _glAcctsData;

    /// <summary>
    ///     Default Constructor
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="glacct"></param>
    public FixedAssetsCalculationViewModel(ILogger<FixedAssetsCalculationViewModel> logger, GlAcctData glacct) :
        this(glacct) =>
        _logger = logger;

    /// <summary>
    /// Set only by the constructor that takes a logger; all logging calls use ?. so it may stay
    /// null.
    /// </summary>
    private readonly ILogger<FixedAssetsCalculationViewModel> _logger;

    #region Collections

    /// <summary>
    /// Holds the single journal header row that SaveFaJournal adds for each saved calculation.
    /// </summary>
    public WahooTable<JrnlDscr> JrnlDscrTable { get; } = new WahooTable<JrnlDscr>();
    /// <summary>
    /// New GLTrans rows built by SaveFaJournal, two per depreciation transaction: a debit and its
    /// matching credit.
    /// </summary>
    public WahooTable<GLTrans> GlTransTable { get; } = new WahooTable<GLTrans>();
    /// <summary>
    /// History of earlier fixed-asset ledger rows (FA debits and FA1 rows), summed per FACode to
    /// find how much each asset has already been depreciated.
    /// </summary>
    public WahooTable<GLTrans> GlTransLoadTable { get; } = new WahooTable<GLTrans>();
    /// <summary>
    /// Active funds. OnRefreshAsync fills each FundNumber from the Acct1 of the fund's linked
    /// account, and LoadDataAsync matches it against the Acct1 of each asset's debit account.
    /// </summary>
    public WahooTable<Galteza.Data.Tables.Funds> FundsTable { get; } = new WahooTable<Galteza.Data.Tables.Funds>();
    /// <summary>
    /// Asset rows that carry both the calculation inputs and the computed state
    /// (CumulativeDepreciation, MonthsAlreadyDepr, Transactions); SaveFaJournal posts the
    /// Transactions it finds on these rows.
    /// </summary>
    public WahooTable<FixedAssWDeprSum> FixedAssTable { get; } = new WahooTable<FixedAssWDeprSum>();

    /// <summary>
    /// Items are cast to FixedAssWDeprSum in CalculateFixedAssAsync, so an item of any other type
    /// raises an InvalidCastException there, which its catch block reports.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<object>? selectedFixedAssets;

    /// <summary>
    /// Items that are not Funds rows are ignored when LoadDataAsync looks for an asset's fund.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<object>? selectedFunds;

    /// <summary>
    /// Filtered set of FixedAssTable rows offered for selection; OnRefreshAsync(false) clears it,
    /// so after a refresh the assets must be loaded again.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<FixedAssWDeprSum> displayFixedAssets = new SynchronizedObservableCollection<FixedAssWDeprSum>();

    /// <summary>
    /// End of the calculation period and the date shown in the journal description;
    /// CalculateFixedAssAsync refuses it when it falls before the fiscal year or the last
    /// reconciliation.
    /// </summary>
    [ObservableProperty]
    private DateTime effectiveDate = DateTime.Today.LastDay();

    /// <summary>
    /// When true, an asset with no ServiceDate is skipped even if it has a PurchaseDate; when
    /// false, PurchaseDate is used in its place.
    /// </summary>
    [ObservableProperty]
    private bool skipNoServiceDate;

    /// <summary>
    /// Passed to SaveFaJournal; when true, each asset's monthly amounts are merged into one
    /// debit/credit pair dated at the latest of their dates.
    /// </summary>
    [ObservableProperty]
    private bool postSingleEntry = true;

    /// <summary>
    /// When true, SaveFaJournal copies PurchaseDate into an empty ServiceDate for assets that
    /// received transactions.
    /// </summary>
    [ObservableProperty]
    private bool updateInServiceDate = true;

    #endregion

    #region Constructors

    /// <summary>
    ///     Constructor with GLAcctData parameter
    /// </summary>
    /// <param name="glacct"></param>
    public FixedAssetsCalculationViewModel(GlAcctData glacct) => this._glAcctsData = glacct;

    /// <summary>
    ///     Parameterless constructor
    /// </summary>
    public FixedAssetsCalculationViewModel()
    {
    }

    #endregion

    /// <summary>
    /// Interactive calculation: validates the selection, effective date and accounts, asks for
    /// confirmation, calculates each eligible asset, then saves one journal and closes the window.
    /// Assets that fail an eligibility test are skipped silently rather than stopping the run.
    /// </summary>
    [RelayCommand]
    private async Task CalculateFixedAssAsync()
    {
        // With nothing selected the fund list is reloaded, which also clears the displayed assets.
        if (SelectedFixedAssets == null || SelectedFixedAssets.Count == 0)
        {
            WpfMessageBox.Show(WpfWindow, "There are no selected Fixed Assets to calculate.",
                "No Fixed Assets Selected", OK, Information);
            await OnRefreshAsync(false);
            return;
        }

        try
        {
            // Running totals that decide whether a journal is saved and what the summary reports.
            var totalAssetsCalced = 0;
            decimal totalDepreciation = 0;
            ShowBusy("Calculating Depreciation for selected Fixed Assets");
            // The three past-date results stop the run; any other ValidateEffDate result lets it
            // continue.
            var effDateResult = EffectiveDate.ValidateEffDate();
            if (effDateResult is DateCheckResult.BeforeFiscalYear or DateCheckResult.BeforeLastReconciliation
                or DateCheckResult.Error)
            {
                WpfMessageBox.Show(WpfWindow, "The Effective Date must be within the current fiscal year.",
                    "Effective Date In Past Year", OK, Information);
                HideBusy();
                await OnRefreshAsync(false);
                return;
            }

            // Every selected asset is checked for both accounts before anything is calculated, so
            // a single asset whose debit or credit account id is null or 0 stops the whole run.
            foreach (FixedAssWDeprSum selectedFixedAsset in SelectedFixedAssets.Cast<FixedAssWDeprSum>())
            {
                if (selectedFixedAsset.CreditAccountId == null || selectedFixedAsset.CreditAccountId == 0)
                {
                    HideBusy(true);
                    WpfMessageBox.Show(WpfWindow, "Cannot calculate the selected fixed asset items. "
                        + NewLine + "One or more of the selected fixed asset items do not have credit accounts assigned." +
                        NewLine +
                        "Please make sure all selected fixed asset items have a credit account assigned to them.",
                        "Fixed Assets Calculation", OK, Warning);
                    return;
                }

                if (selectedFixedAsset.DebitAccountId == null || selectedFixedAsset.DebitAccountId == 0)
                {
                    HideBusy(true);
                    WpfMessageBox.Show(WpfWindow,
                        "Cannot calculate the selected fixed asset items. " + NewLine
                                                                            +
                                                                            "One or more of the selected fixed asset items do not have debit accounts assigned." +
                                                                            NewLine +
                                                                            "Please make sure all selected fixed asset items have a debit account assigned to them.",
                        "Fixed Assets Calculation", OK, Warning);
                    return;
                }
            }

            // Declining closes the busy indicator without refreshing, so the current selection is
            // kept.
            if (WpfMessageBox.Show(WpfWindow,
                    "Are you sure you want to calculate the selected fixed asset items?",
                    "Fixed Assets Calculation", YesNo, Information) != MessageBoxResult.Yes)
            {
                HideBusy(true);
                return;
            }

            // The past-year warning is shown at most once per run, for the first asset whose
            // period starts too early.
            var showPastYearWarning = true;
            foreach (var fixedAss in SelectedFixedAssets)
            {
                var fixedAssRow = (FixedAssWDeprSum)fixedAss;
                // Eligibility tests follow; an asset that fails one is skipped without a message.
                if (SkipNoServiceDate)
                    if (fixedAssRow.ServiceDate == null)
                        continue;
                // Without ServiceDate or PurchaseDate there is no date to start from.
                if (fixedAssRow.ServiceDate == null)
                    if (fixedAssRow.PurchaseDate == null)
                        continue;
                // A zero or missing LifeYears would also make the calculators divide by zero.
                if (fixedAssRow.LifeYears == null || fixedAssRow.LifeYears == 0)
                    continue;
                // An asset whose disposal date fails the same check as EffectiveDate is skipped; a
                // disposal date that passes is handled inside the calculators.
                if (fixedAssRow.DispDate != null)
                {
                    var effDateDispResult = fixedAssRow.DispDate.Value.ValidateEffDate();
                    if (effDateDispResult is DateCheckResult.BeforeFiscalYear
                        or DateCheckResult.BeforeLastReconciliation or DateCheckResult.Error)
                        continue;
                }

                // The DateTime.Now fallback is not reached here, because the checks above require
                // one of the two dates.
                var startDate = fixedAssRow.ServiceDate ?? fixedAssRow.PurchaseDate ?? DateTime.Now;
                var endDate = startDate.AddMonths(fixedAssRow.MonthsAlreadyDepr.GetValueOrDefault());
                // The next period starts MonthsAlreadyDepr months after the start date, moved to a
                // month end. Example: ServiceDate March 20 with 0 months gives endDate March 20;
                // 20 is past the middle (15) of March, so the period starts at the LastDay() of
                // April 20.
                var adjustedStartDate = GetStartOfDepreciationPeriod(endDate);

                // Cancel aborts the run before anything is saved; OK continues, and the earlier
                // periods are calculated as well.
                if (showPastYearWarning)
                {
                    var adjustedDateCheckResult = adjustedStartDate.ValidateEffDate();
                    if (adjustedDateCheckResult is DateCheckResult.BeforeFiscalYear
                        or DateCheckResult.BeforeLastReconciliation
                        or DateCheckResult.Error)
                    {
                        var response = WpfMessageBox.Show(WpfWindow,
                            "Fixed Asset code " + fixedAssRow.Code +
                            " will calculate depreciation from before the start of the current fiscal year.",
                            "Past Year Depreciation", OKCancel, Warning, MessageBoxResult.OK);
                        showPastYearWarning = false;
                        if (response == MessageBoxResult.Cancel)
                        {
                            HideBusy();
                            await OnRefreshAsync(false);
                            return;
                        }
                    }
                }

                // The run goes to the end of EffectiveDate's month, but never past endDate plus
                // LifeYears years. Example: endDate March 20 and LifeYears 1 cap it at March 20 of
                // the next year when EffectiveDate is later.
                var maxEndDate = EffectiveDate.LastDay();
                // A negative LifeYears becomes 0, and the months test below then skips the asset
                // whenever MonthsAlreadyDepr (0 when null) is zero or more.
                if (fixedAssRow.LifeYears < 0)
                    fixedAssRow.LifeYears = 0;
                if (EffectiveDate.LastDay() > endDate.AddYears((int)fixedAssRow.LifeYears!))
                    maxEndDate = endDate.AddYears((int)fixedAssRow.LifeYears);
                // Nothing is due when the next period starts after the cap.
                if (adjustedStartDate > maxEndDate)
                    continue;
                var cumulativeDepreciation = fixedAssRow.CumulativeDepreciation;
                // Skips the asset once its remaining value (CapitalAmount minus accumulated
                // depreciation) has reached DownTo or SalvValue. A null on either side makes that
                // comparison false, so a null limit does not cause a skip.
                if (fixedAssRow.CapitalAmount - cumulativeDepreciation <= fixedAssRow.DownTo ||
                    fixedAssRow.CapitalAmount - cumulativeDepreciation <= fixedAssRow.SalvValue) continue;
                // Assets with all LifeYears * 12 months already depreciated are skipped.
                if (fixedAssRow.MonthsAlreadyDepr.GetValueOrDefault() >= (int)fixedAssRow.LifeYears! * 12) continue;
                // Types 1 and 5 use straight line, 2 uses sum of the years' digits, and 3, 4, 6
                // and 7 use declining balance with a rate set by the type; any other type is
                // skipped. The false argument makes each calculator append Transactions to the
                // row.
                switch (fixedAssRow.DeprType)
                {
                    case 1: //StraightLine
                    {
                        var calcTotal =
                            StraightLineCalc(fixedAssRow, cumulativeDepreciation, adjustedStartDate, maxEndDate, false);
                        // A zero total does not count the asset as calculated; the same holds in
                        // each case below.
                        if (calcTotal == 0) continue;
                        totalDepreciation += calcTotal;
                        totalAssetsCalced++;
                        break;
                    }
                    case 2: //SumOfTheYearsDigits
                    {
                        var calcTotal = SumOfTheYearsDigitsCalc(fixedAssRow, cumulativeDepreciation,
                            adjustedStartDate, maxEndDate, false);
                        if (calcTotal == 0) continue;
                        totalDepreciation += calcTotal;
                        totalAssetsCalced++;
                        break;
                    }
                    case 3: //NINETYTPERCENTDECLINING
                    {
                        var calcTotal = DecliningBalanceCalc(fixedAssRow, cumulativeDepreciation,
                            adjustedStartDate, maxEndDate, false);
                        if (calcTotal == 0) continue;
                        totalDepreciation += calcTotal;
                        totalAssetsCalced++;
                        break;
                    }
                    case 4: //200TPERCENTDECLINING
                    {
                        var calcTotal = DecliningBalanceCalc(fixedAssRow, cumulativeDepreciation,
                            adjustedStartDate, maxEndDate, false);
                        if (calcTotal == 0) continue;
                        totalDepreciation += calcTotal;
                        totalAssetsCalced++;
                        break;
                    }
                    case 5: //MODSTRAIGHTLINE
                    {
                        var calcTotal =
                            StraightLineCalc(fixedAssRow, cumulativeDepreciation, adjustedStartDate, maxEndDate, false);
                        if (calcTotal == 0) continue;
                        totalDepreciation += calcTotal;
                        totalAssetsCalced++;
                        break;
                    }
                    case 6: //MODDECLINING
                    {
                        var calcTotal = DecliningBalanceCalc(fixedAssRow, cumulativeDepreciation,
                            adjustedStartDate, maxEndDate, false);
                        if (calcTotal == 0) continue;
                        totalDepreciation += calcTotal;
                        totalAssetsCalced++;
                        break;
                    }
                    case 7: //PERT
                    {
                        var calcTotal = DecliningBalanceCalc(fixedAssRow, cumulativeDepreciation,
                            adjustedStartDate, maxEndDate, false);
                        if (calcTotal == 0) continue;
                        totalDepreciation += calcTotal;
                        totalAssetsCalced++;
                        break;
                    }
                    default:
                        continue;
                }
            }

            var returnJrnlNbr = 0;
            // A journal is written only when some depreciation was worked out. Either way the
            // window closes, unless the save fails.
            if (totalAssetsCalced > 0 && totalDepreciation > 0)
            {
                // SaveFaJournal returns 0 when it saved nothing or failed, showing its own message
                // for a locked journal or a failed save; the window then stays open and the fund
                // list is reloaded.
                returnJrnlNbr = await SaveFaJournal(PostSingleEntry);
                if (returnJrnlNbr == 0)
                {
                    await OnRefreshAsync(false);
                    return;
                }
                WpfMessageBox.Show($"Calculate Fixed Assets Successful " + NewLine +
                                   "------------------------------- " + NewLine +
                                   "Journal Nbr:      " + returnJrnlNbr + " " + NewLine +
                                   "FAs Calculated:   " + totalAssetsCalced + " " + NewLine +
                                   "Total Depr:       " + totalDepreciation +
                                   " " + NewLine +
                                   "Entered Date:        " + DateTime.Today.Date.ToShortDateString() + " " +
                                   NewLine +
                                   "Posted By:        " + StaticData.GaltezaUserName + " " + NewLine, " Successful Calculation", OK,
                    Information);
                WpfWindow!.Close();
            }
            else
            {
                WpfMessageBox.Show("No Depreciation Calculated " + NewLine +
                                   "------------------------------- " + NewLine +
                                   "FAs Calculated:   0" + " " + NewLine +
                                   "Total Depr:       0" + " " + NewLine,
                    " No Depreciation Calculated ", OK, Information);
                WpfWindow!.Close();
            }
        }
        catch (Exception ex)
        {
            // Exceptions raised while validating or calculating arrive here; SaveFaJournal catches
            // and reports its own.
            _logger?.LogError(ex, "There was an issue with calculating depreciation for the selected Fixed Assets.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue with calculating the selected the depreciation for the selected Fixed Assets. Please try again.",
                "Calculation Error", OK, Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            HideBusy(true);
        }
    }

    /// <summary>
    ///     Load the selected Fixed Assets.
    /// </summary>
    /// <returns></returns>
    [RelayCommand]
    private async Task LoadDataAsync()
    {
        try
        {
            ShowBusy("Loading Fixed Assets");

            // Assets are filtered by fund, so at least one fund must be selected.
            if (SelectedFunds == null || SelectedFunds.Count == 0)
            {
                WpfMessageBox.Show(WpfWindow,
                    "No Funds were selected.",
                    "No Fund Selected", OK, Warning);
                HideBusy();
                return;
            }

            // Only FA debit rows and FA1 rows are read. SaveFaJournal writes its debit lines with
            // SOE FA and SOEType DB, so amounts posted by earlier runs are counted here as
            // accumulated depreciation.
            await GlTransLoadTable.PrepareWahooQueryAndReadResults(
                "select FACode, Amount, EffDate, SOE from GLTrans where ((SOE = 'FA' AND SOEType='DB') OR SOE='FA1')");
            // Change notifications are suppressed while the rows are read and turned back on
            // afterwards.
            FixedAssTable.Rows.SuppressChangeNotifications = true;
            await FixedAssTable.PrepareWahooQueryAndReadResults("select * from FixedAss", "FixedAss");
            FixedAssTable.Rows.SuppressChangeNotifications = false;

            foreach (var fixedAssRow in FixedAssTable.Rows)
            {
                // FundId 0 marks the asset as outside the selected funds, and the display filter
                // below drops such rows.
                fixedAssRow.FundId = 0;
                // An asset's fund is found by matching the Acct1 segment of its debit account
                // against the FundNumber set in OnRefreshAsync.
                if (_glAcctsData?.GetGlAcctsFromId(fixedAssRow.DebitAccountId) is { } gla)
                {
                    var fund = FundsTable.Rows.FirstOrDefault(fd =>
                        string.Equals(fd.FundNumber, gla.Acct1, StringComparison.OrdinalIgnoreCase));
                    if (fund != null)
                    {
                        var containsSelection = false;
                        foreach (var sfund in SelectedFunds)
                            if (sfund is Galteza.Data.Tables.Funds sFunds && sFunds.FundId == fund.FundId)
                            {
                                containsSelection = true;
                                break;
                            }

                        // An asset in an unselected fund skips the depreciation steps below as
                        // well. When no fund matches at all, FundId stays 0 but the steps still
                        // run.
                        if (!containsSelection)
                            continue;
                        fixedAssRow.FundId = fund.FundId;
                    }
                }

                // Without any ledger rows for the asset, the starting figures come from the asset
                // row itself: StartDepr, rounded to cents, as accumulated depreciation and
                // DeprCounter as months done.
                if (GlTransLoadTable.Rows.FirstOrDefault(ds =>
                        string.Equals(ds.FACode, fixedAssRow.Code, StringComparison.OrdinalIgnoreCase)) == null)
                {
                    fixedAssRow.CumulativeDepreciation = Round(fixedAssRow.StartDepr.GetValueOrDefault(), 2, AwayFromZero);
                    fixedAssRow.MonthsAlreadyDepr = fixedAssRow.DeprCounter ?? 0;
                }
                else
                {
                    //Get cumulative depreciation
                    var glTrans = GlTransLoadTable.Rows.Where(ds => string.Equals(ds.FACode, fixedAssRow.Code, StringComparison.OrdinalIgnoreCase));
                    var calcAmount = glTrans.Sum(fd => fd.Amount);
                    // FA1 rows add to the amount but not to the month count, which runs to the
                    // latest FA debit date.
                    var lastTransDate = GlTransLoadTable.Rows.Where(ds =>
                        string.Equals(ds.FACode, fixedAssRow.Code, StringComparison.OrdinalIgnoreCase)
                        && ds.SOE != "FA1").Select(fd => fd.EffDate);
                    DateTime? lastDate = null;
                    if (lastTransDate.Any())
                        lastDate = lastTransDate.Max(fd => fd);

                    // StartDepr is added to the ledger sum. Example: ledger rows of 200 and 200
                    // plus an FA1 row of 50, with StartDepr 1000, give 1450.00, and Adjustments
                    // becomes 50.
                    fixedAssRow.CumulativeDepreciation =
                        Round((calcAmount ?? 0) + fixedAssRow.StartDepr.GetValueOrDefault(), 2, AwayFromZero);
                    fixedAssRow.Adjustments = glTrans.Where(wh => wh.SOE.Equals("FA1"))
                        .Sum(fd => fd.Amount);
                    var startDate = fixedAssRow.ServiceDate ?? fixedAssRow.PurchaseDate;
                    if (startDate != null && lastDate != null)
                    {
                        var adjustedStartDate = GetStartOfDepreciationPeriod(startDate.Value);
                        // Months done count from the asset's first period to the last posted debit
                        // with both ends included, so a debit two monthly steps after the start
                        // gives 3.
                        fixedAssRow.MonthsAlreadyDepr = GetMonths(adjustedStartDate, lastDate.Value);
                    }
                    else
                    {
                        fixedAssRow.MonthsAlreadyDepr = fixedAssRow.DeprCounter ?? 0;
                    }
                }
            }

            // Shows only assets in a selected fund, with remaining value above the larger of
            // SalvValue and DownTo (nulls as 0), and with DeprType 1 to 7. Example: capital 10000,
            // accumulated 9000, SalvValue 500 and DownTo 1200 leave 1000, which is not above 1200,
            // so the asset is hidden.
            DisplayFixedAssets = FixedAssTable.Rows.Where(ds => ds.FundId != 0
                                                                && (ds.CapitalAmount ?? 0) - ds.CumulativeDepreciation >
                                                                Max(ds.SalvValue ?? 0,
                                                                    ds.DownTo ?? 0)
                                                                && ds.DeprType is >= 1 and <= 7).ToWahooObservableCollection();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue loading the Fixed Assets.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue loading the Fixed Assets.", "Load Error",
                OK, Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// Works out the depreciation an asset would accumulate over its first DeprCounter months,
    /// starting from zero, without adding Transactions or saving anything. A missing asset, an
    /// unhandled DeprType or any exception gives 0.
    /// </summary>
    public async Task<decimal> CalculateStartingDepreciation(int fixedAssId)
    {
        decimal calculatedDepreciation = 0;
        try
        {
            // Opens a new connection and configures the tables itself, so it does not depend on
            // OnLoadedAsync having run.
            WahooConnection = await StaticData.CreateWahooConnection();
            this.WahooTableConfiguration(JrnlDscrTable);
            this.WahooTableConfiguration(GlTransTable);
            this.WahooTableConfiguration(GlTransLoadTable);
            this.WahooTableConfiguration(FundsTable);
            this.WahooTableConfiguration(FixedAssTable);

            FixedAssTable.Rows.SuppressChangeNotifications = true;
            await FixedAssTable.PrepareWahooQueryAndReadResults($"select * from {nameof(FixedAss)} WHERE FixedAssId={fixedAssId}");
            FixedAssTable.Rows.SuppressChangeNotifications = false;

            var selectedAsset = FixedAssTable.Rows.FirstOrDefault(rw => rw.FixedAssId == fixedAssId);
            if (selectedAsset == null)
                return calculatedDepreciation;

            // Starts from the asset's own first period; unlike the main run, MonthsAlreadyDepr
            // does not move the start.
            var startDate = selectedAsset.ServiceDate ?? selectedAsset.PurchaseDate ?? DateTime.Now;
            var adjustedStartDate = GetStartOfDepreciationPeriod(startDate);
            // DeprCounter − 1 is used because GetMonths counts inclusively. A null counter leaves
            // the end at the start period, so one month is returned.
            var endDate = adjustedStartDate.AddMonths((selectedAsset.DeprCounter - 1) ?? 0);
            // isStartCalc true makes the calculators only total the amounts. A null or zero
            // LifeYears makes their decimal division throw, which the catch turns into 0.
            switch (selectedAsset.DeprType)
            {
                case 1: //StraightLine
                    calculatedDepreciation =
                        StraightLineCalc(selectedAsset, 0, adjustedStartDate, endDate, true);
                    break;
                case 2: //SumOfTheYearsDigits
                    calculatedDepreciation = SumOfTheYearsDigitsCalc(selectedAsset, 0, adjustedStartDate,
                        endDate, true);
                    break;
                case 3: //NINETYTPERCENTDECLINING
                    calculatedDepreciation = DecliningBalanceCalc(selectedAsset, 0, adjustedStartDate,
                        endDate, true);
                    break;
                case 4: //200TPERCENTDECLINING
                    calculatedDepreciation = DecliningBalanceCalc(selectedAsset, 0, adjustedStartDate,
                        endDate, true);
                    break;
                case 5: //MODSTRAIGHTLINE
                    calculatedDepreciation =
                        StraightLineCalc(selectedAsset, 0, adjustedStartDate, endDate, true);
                    break;
                case 6: //MODDECLINING
                    calculatedDepreciation = DecliningBalanceCalc(selectedAsset, 0, adjustedStartDate,
                        endDate, true);
                    break;
                case 7: //PERT
                    calculatedDepreciation = DecliningBalanceCalc(selectedAsset, 0, adjustedStartDate,
                        endDate, true);
                    break;
            }
        }
        catch
        {
            // Any failure is reported only as 0, with nothing logged or shown.
            return 0;
        }

        return calculatedDepreciation;
    }

    /// <summary>
    /// Calculates one asset by id outside the interactive screen, loading the account data and the
    /// asset's ledger history on its own connection. It only appends Transactions to the asset row;
    /// nothing is posted until SaveFaJournal runs. Returns false when the asset is missing, fails
    /// an eligibility test, has an unhandled DeprType or throws, and true otherwise, even when the
    /// amount calculated is zero.
    /// </summary>
    public async Task<bool> CalculateFixedAsset(int fixedAssId, bool skipNoServiceDate)
    {
        try
        {
            WahooConnection = await StaticData.CreateWahooConnection();
            this.WahooTableConfiguration(JrnlDscrTable);
            this.WahooTableConfiguration(GlTransTable);
            this.WahooTableConfiguration(GlTransLoadTable);
            this.WahooTableConfiguration(FundsTable);
            this.WahooTableConfiguration(FixedAssTable);
            //load for single row entry
            if (_glAcctsData != null)
                await _glAcctsData.LoadDataAsync(WahooConnection);

            //pre load Journal Description to get rid of error
            await JrnlDscrTable.PrepareWahooQueryOnly("select * from JrnlDscr where JrnlDscrId=-1");
            //pre load GLTrans to get rid of error
            await GlTransTable.PrepareWahooQueryOnly("select * from GLTrans where TransactionId=-1");

            FundsTable.Rows.SuppressChangeNotifications = true;
            FixedAssTable.Rows.SuppressChangeNotifications = true;
            await FixedAssTable.PrepareWahooQueryAndReadResults($"select * from {nameof(FixedAss)} WHERE FixedAssId={fixedAssId}");
            FixedAssTable.Rows.SuppressChangeNotifications = false;

            var selectedAsset = FixedAssTable.Rows.FirstOrDefault(rw => rw.FixedAssId == fixedAssId);
            if (selectedAsset == null)
                return false;

            // Same ledger history query as LoadDataAsync.
            await GlTransLoadTable.PrepareWahooQueryAndReadResults(
                "select FACode, Amount, EffDate, SOE from GLTrans where ((SOE = 'FA' AND SOEType='DB') OR SOE='FA1')");

            //Get cumulative depreciation from gltrans
            if (GlTransLoadTable.Rows.FirstOrDefault(ds =>
                    string.Equals(ds.FACode, selectedAsset.Code, StringComparison.OrdinalIgnoreCase)) == null)
            {
                // Here accumulated depreciation starts at 0 rather than StartDepr, and the ledger
                // sum below leaves StartDepr out; StartDepr is added once further down.
                selectedAsset.CumulativeDepreciation = 0;
                selectedAsset.MonthsAlreadyDepr = selectedAsset.DeprCounter ?? 0;
            }
            else
            {
                var calcAmount = GlTransLoadTable.Rows
                    .Where(ds => string.Equals(ds.FACode, selectedAsset.Code, StringComparison.OrdinalIgnoreCase))
                    .Sum(fd => fd.Amount);
                var lastTransDate = GlTransLoadTable.Rows.Where(ds =>
                    string.Equals(ds.FACode, selectedAsset.Code, StringComparison.OrdinalIgnoreCase)
                    && ds.SOE != "FA1").Select(fd => fd.EffDate);
                DateTime? lastDate = null;
                if (lastTransDate.Any())
                    lastDate = lastTransDate.Max(fd => fd);

                selectedAsset.CumulativeDepreciation = Round(calcAmount ?? 0, 2, AwayFromZero);
                var startDate = selectedAsset.ServiceDate ?? selectedAsset.PurchaseDate;
                if (startDate != null && lastDate != null)
                {
                    var adjustedStartDate = GetStartOfDepreciationPeriod(startDate.Value);
                    selectedAsset.MonthsAlreadyDepr = GetMonths(adjustedStartDate, lastDate.Value);
                }
                else
                {
                    selectedAsset.MonthsAlreadyDepr = selectedAsset.DeprCounter ?? 0;
                }
            }

            // The same eligibility tests as CalculateFixedAssAsync, except that the disposal date
            // is not checked against the fiscal year.
            if (skipNoServiceDate)
                if (selectedAsset.ServiceDate == null)
                    return false;
            if (selectedAsset.ServiceDate == null)
                if (selectedAsset.PurchaseDate == null)
                    return false;
            if (selectedAsset.LifeYears == null || selectedAsset.LifeYears == 0)
                return false;
            var startingDate = selectedAsset.ServiceDate ?? selectedAsset.PurchaseDate ?? DateTime.Now;
            var endDate = startingDate.AddMonths(selectedAsset.MonthsAlreadyDepr.GetValueOrDefault());
            var adjStartDate = GetStartOfDepreciationPeriod(endDate);
            // Without a disposal date the run goes to the current moment; with one it ends at the
            // disposal date's LastDay(), capped at LifeYears years after the period start.
            // EffectiveDate plays no part on this path.
            var maxEndingDate = selectedAsset.DispDate == null ? DateTime.Now : selectedAsset.DispDate.Value.LastDay();
            if (selectedAsset.DispDate != null &&
                selectedAsset.DispDate.Value.LastDay() > adjStartDate.AddYears((int)selectedAsset.LifeYears!))
            {
                maxEndingDate = adjStartDate.AddYears((int)selectedAsset.LifeYears);
            }

            // Compares the unadjusted endDate with the limit, where CalculateFixedAssAsync
            // compares the adjusted period start.
            if (endDate > maxEndingDate)
                return false;
            // Accumulated depreciation is StartDepr plus the ledger sum loaded above.
            var cumulativeDepreciation = selectedAsset.StartDepr.GetValueOrDefault() + selectedAsset.CumulativeDepreciation;
            if (selectedAsset.CapitalAmount - cumulativeDepreciation <= selectedAsset.DownTo ||
                selectedAsset.CapitalAmount - cumulativeDepreciation <= selectedAsset.SalvValue)
                return false;
            if (selectedAsset.MonthsAlreadyDepr >=
                (int)selectedAsset.LifeYears! * 12) return false;
            // The returned totals are discarded; the outcome is the Transactions left on the row.
            switch (selectedAsset.DeprType)
            {
                case 1: //StraightLine
                    StraightLineCalc(selectedAsset, cumulativeDepreciation, adjStartDate, maxEndingDate, false);
                    break;
                case 2: //SumOfTheYearsDigits
                    SumOfTheYearsDigitsCalc(selectedAsset, cumulativeDepreciation, adjStartDate, maxEndingDate,
                        false);
                    break;
                case 3: //NINETYTPERCENTDECLINING
                    DecliningBalanceCalc(selectedAsset, cumulativeDepreciation, adjStartDate, maxEndingDate,
                        false);
                    break;
                case 4: //200TPERCENTDECLINING
                    DecliningBalanceCalc(selectedAsset, cumulativeDepreciation, adjStartDate, maxEndingDate,
                        false);
                    break;
                case 5: //MODSTRAIGHTLINE
                    StraightLineCalc(selectedAsset, cumulativeDepreciation, adjStartDate, maxEndingDate, false);
                    break;
                case 6: //MODDECLINING
                    DecliningBalanceCalc(selectedAsset, cumulativeDepreciation, adjStartDate, maxEndingDate,
                        false);
                    break;
                case 7: //PERT
                    DecliningBalanceCalc(selectedAsset, cumulativeDepreciation, adjStartDate, maxEndingDate,
                        false);
                    break;
                default:
                    return false;
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue calculating Depreciation for the selected Fixed Asset.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue calculating Depreciation for the selected Fixed Asset.", "Calculation Error",
                OK, Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Posts the Transactions of every FixedAssTable row as one journal under a locked FA journal
    /// number, inside one database transaction that commits only after all GLTrans rows, the
    /// journal header and any service-date updates are written. Returns the journal number, or 0
    /// when there was nothing to post, the lock failed or the save failed.
    /// </summary>
    public async Task<int> SaveFaJournal(bool pIsSingleEntry = false)
    {
        var transId = 0;
        // Created before the try so that the catch block can release the lock.
        var journalStatus = new JournalLock(WahooConnection, WpfWindow, MenuId.FixedAssets);
        var returnJournalNumber = 0;
        try
        {
            if (FixedAssTable.Rows.Count <= 0)
                return returnJournalNumber;
            var hasData = false;
            foreach (var faRow in FixedAssTable.Rows)
            {
                if (faRow.Transactions.Count <= 0) continue;
                hasData = true;
                break;
            }

            if (!hasData)
                return returnJournalNumber;

            ShowBusy("Saving FA Journal");
            var postdate = DateTime.Today;

            var jrnlLine = 1;
            // The next FA journal number is taken before it is locked; if the lock fails, the
            // method returns 0 without opening a database transaction.
            var faJournalNumber =
                await GetNextJrnlNbrUpdateLocked(WahooConnection, "FA");

            var journalResult = await journalStatus.LockAsync("FA", faJournalNumber);
            if (!journalResult.success)
            {
                WpfMessageBox.Show(WpfWindow,
                    $"Journal {faJournalNumber} is currently in use" + NewLine +
                    "Unable to create journal. Canceling calculation.", "Journal in Use",
                    OK, Error);
                HideBusy();
                return returnJournalNumber;
            }

            // Example: monthly amounts of 200 dated January, February and March become one amount
            // of 600 dated at the March date.
            if (pIsSingleEntry)
                foreach (var faRow in FixedAssTable.Rows)
                {
                    if (faRow.Transactions.Count <= 0) continue;
                    var calcTotal = faRow.Transactions.Sum(x => x.Amount);
                    var lastDate = faRow.Transactions.Max(x => x.Effdate);
                    faRow.Transactions.Clear();
                    faRow.Transactions.Add(new FixedAssetTrans
                    {
                        Effdate = lastDate,
                        Amount = calcTotal
                    });
                }

            // Everything written from here on uses transId, so a failure rolls all of it back in
            // the catch.
            transId = await WahooConnection.TransactionMaintAsync(0);

            // Each transaction produces a debit line and a credit line with consecutive JrnlLine
            // numbers: 1 and 2, then 3 and 4, and so on.
            foreach (var faRow in FixedAssTable.Rows)
                if (faRow.Transactions.Count > 0)
                    foreach (var transRow in faRow.Transactions)
                    {
                        // The debit goes to the asset's DebitAccountId; an account not found
                        // leaves Acct1 empty and the other segments null.
                        var newDebitTranRow = GlTransTable.NewRow();
                        var glAccountsBalance = _glAcctsData?.GetGlAcctsFromId(faRow.DebitAccountId);
                        newDebitTranRow.Acct1 = glAccountsBalance?.Acct1 ?? string.Empty;
                        newDebitTranRow.Acct2 = glAccountsBalance?.Acct2;
                        newDebitTranRow.Acct3 = glAccountsBalance?.Acct3;
                        newDebitTranRow.Acct4 = glAccountsBalance?.Acct4;
                        newDebitTranRow.Acct5 = glAccountsBalance?.Acct5;
                        newDebitTranRow.Acct6 = glAccountsBalance?.Acct6;
                        newDebitTranRow.Acct7 = glAccountsBalance?.Acct7;
                        newDebitTranRow.Acct8 = glAccountsBalance?.Acct8;
                        newDebitTranRow.SOE = "FA";
                        newDebitTranRow.SOEType = "DB";
                        // These positive FA/DB amounts are what LoadDataAsync and
                        // CalculateFixedAsset sum back as accumulated depreciation.
                        newDebitTranRow.Amount = transRow.Amount;
                        newDebitTranRow.Flag5 = faRow.DeprType;
                        newDebitTranRow.FACode = faRow.Code;
                        newDebitTranRow.JrnlNbr = faJournalNumber;
                        newDebitTranRow.JrnlLine = jrnlLine++;
                        newDebitTranRow.PostDate = postdate;
                        newDebitTranRow.PostBy = StaticData.GaltezaUserName;

                        // The credit goes to CreditAccountId with the amount negated, so each pair
                        // nets to zero.
                        var newCreditTranRow = GlTransTable.NewRow();
                        var glAccountsCap = _glAcctsData?.GetGlAcctsFromId(faRow.CreditAccountId);
                        newCreditTranRow.Acct1 = glAccountsCap?.Acct1 ?? string.Empty;
                        newCreditTranRow.Acct2 = glAccountsCap?.Acct2;
                        newCreditTranRow.Acct3 = glAccountsCap?.Acct3;
                        newCreditTranRow.Acct4 = glAccountsCap?.Acct4;
                        newCreditTranRow.Acct5 = glAccountsCap?.Acct5;
                        newCreditTranRow.Acct6 = glAccountsCap?.Acct6;
                        newCreditTranRow.Acct7 = glAccountsCap?.Acct7;
                        newCreditTranRow.Acct8 = glAccountsCap?.Acct8;
                        newCreditTranRow.SOE = "FA";
                        newCreditTranRow.SOEType = "CR";
                        newCreditTranRow.FACode = faRow.Code;
                        newCreditTranRow.Amount = 0 - transRow.Amount;
                        newCreditTranRow.JrnlNbr = faJournalNumber;
                        // Holds the paired debit's JrnlLine until the loop after the first update
                        // replaces it with that debit's TransactionId.
                        newCreditTranRow.SOEControlNbr = jrnlLine - 1;
                        newCreditTranRow.JrnlLine = jrnlLine++;
                        newCreditTranRow.PostDate = postdate;
                        newCreditTranRow.PostBy = StaticData.GaltezaUserName;
                        // InRange and AfterFiscalYear dates are kept; any other result moves both
                        // lines to the fiscal year start, and the description keeps the real date.
                        var effDateResult = transRow.Effdate.ValidateEffDate();
                        if (effDateResult == DateCheckResult.InRange || effDateResult == DateCheckResult.AfterFiscalYear)
                        {
                            newDebitTranRow.EffDate = transRow.Effdate;
                            newCreditTranRow.EffDate = transRow.Effdate;
                        }
                        else
                        {
                            newDebitTranRow.EffDate = StaticData.SysFiscalYearStartDate.GetValueOrDefault();
                            newDebitTranRow.Description =
                                $"Depreciation for {DateOnly.FromDateTime(transRow.Effdate)}";
                            newCreditTranRow.EffDate = StaticData.SysFiscalYearStartDate.GetValueOrDefault();
                            newCreditTranRow.Description =
                                $"Depreciation for {DateOnly.FromDateTime(transRow.Effdate.Date)}";
                        }
                    }

            // The rows are written once, the credits are linked to their debits, and the second
            // update writes the links.
            await GlTransTable.UpdateAsync(transId);
            //update the SOEControlNbr for the credit side with the transactionId from the debit side
            foreach (GLTrans trans in GlTransTable.Rows)
            {
                if (trans.SOEType != "DB")
                {
                    // Matching is by JrnlLine across all rows in GlTransTable.
                    var fstDebit = GlTransTable.Rows.FirstOrDefault(fd => fd.JrnlLine == trans.SOEControlNbr);
                    if (fstDebit != null)
                        trans.SOEControlNbr = fstDebit.TransactionId;
                }
            }

            await GlTransTable.UpdateAsync(transId);


            // One header row per journal, its description built from EffectiveDate.
            var newJrnlRow = JrnlDscrTable.NewRow();
            newJrnlRow.JrnlDescription = $"F/A Calculation thru {EffectiveDate:MM/dd/yyyy}";
            newJrnlRow.JrnlNbr = faJournalNumber;
            newJrnlRow.SOE = "FA";
            await JrnlDscrTable.UpdateAsync(transId);

            //update in service dates
            if (UpdateInServiceDate)
            {
                // Only assets with transactions, no ServiceDate and CumulativeDepreciation
                // different from StartDepr get PurchaseDate as their ServiceDate.
                foreach (var faRow in FixedAssTable.Rows)
                    if (faRow.ServiceDate == null && faRow.Transactions.Count > 0)
                        if (faRow.CumulativeDepreciation != faRow.StartDepr)
                            faRow.ServiceDate = faRow.PurchaseDate;
                await FixedAssTable.UpdateAsync(transId);
            }

            // Commit comes before unlocking, so the journal number stays locked until its rows are
            // in.
            await WahooConnection.TransactionMaintAsync(transId, Commit);
            await journalStatus.UnlockAsync();
            returnJournalNumber = faJournalNumber;
        }
        catch (Exception ex)
        {
            // Rolls back and releases the lock; the method then returns 0 after the finally block.
            await WahooConnection.TransactionMaintAsync(transId, Rollback);
            await journalStatus.UnlockAsync();
            _logger?.LogError(ex, "There was an issue saving the Depreciation for the selected Fixed Assets.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue saving the Depreciation for the selected Fixed Assets.", "Save Error",
                OK, Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            HideBusy();
        }

        return returnJournalNumber;
    }

    /// <summary>
    /// Reloads the account data and active funds and readies the journal tables; with isInitialLoad
    /// false it also clears the displayed assets. CalculateFixedAssAsync calls it after a cancel or
    /// a failed save.
    /// </summary>
    public async Task OnRefreshAsync(bool isInitialLoad)
    {
        try
        {
            ShowBusy(" Loading Funds ");
            //load data for single row entry
            if (_glAcctsData != null)
                await _glAcctsData.LoadDataAsync(WahooConnection);

            //pre load Journal Description to get rid of error
            await JrnlDscrTable.PrepareWahooQueryOnly("select * from JrnlDscr where JrnlDscrId=-1");
            //pre load GLTrans to get rid of error
            await GlTransTable.PrepareWahooQueryOnly("select * from GLTrans where TransactionId=-1");
            FundsTable.Rows.SuppressChangeNotifications = true;
            // Only active funds are loaded, so an asset whose debit account matches an inactive
            // fund finds no fund in LoadDataAsync.
            await FundsTable.PrepareWahooQueryAndReadResults("select * from Funds where IsActive=1");

            foreach (var fund in FundsTable.Rows)
            {
                // Funds whose linked account is not found keep the FundNumber they were loaded
                // with.
                if (_glAcctsData?.GetGlAcctsFromId(fund.AccountLink) is { } gla)
                    fund.FundNumber = gla.Acct1; // Get the acct1 code using the account id
            }

            if (!isInitialLoad)
                DisplayFixedAssets.Clear();

            FundsTable.Rows.SuppressChangeNotifications = false;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with loading Funds.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue with loading Funds. Please try again.",
                " Load Error ", OK, Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// Spreads CapitalAmount minus SalvValue evenly over LifeYears * 12 months, one amount per
    /// month end from the period start up to maxEndDate. Returns the total and, unless isStartCalc
    /// is true, appends one Transaction per month to the record. Example: capital 12000, SalvValue
    /// 0 and LifeYears 5 give 200.00 a month.
    /// </summary>
    private decimal StraightLineCalc(FixedAssWDeprSum record, decimal cumulativeDepreciation,
        DateTime adjustedStartDate, DateTime maxEndDate, bool isStartCalc)
    {
        var remainingMonths = GetMonths(adjustedStartDate, maxEndDate);
        /* Straight calculation once per month */

        var monthlyDeprAmount = Round(((record.CapitalAmount ?? 0) - (record.SalvValue ?? 0)) /
                                      ((record.LifeYears ?? 0) * 12), 2, AwayFromZero);
        // Remaining book value, reduced by each month's amount.
        decimal thisCumulativeDepreciation = record.CapitalAmount ?? 0;
        thisCumulativeDepreciation = thisCumulativeDepreciation - cumulativeDepreciation;
        decimal totalCalcAmount = 0;

        decimal nextDownTo;
        // The floor the value may not go below: DownTo when it is set and non-zero, otherwise
        // SalvValue (0 when null).
        if (record.DownTo != null && record.DownTo != 0)
            nextDownTo = record.DownTo.Value;
        else
            nextDownTo = record.SalvValue ?? 0;


        // The first amount is dated at the end of the start month, each later one a month further
        // on.
        var calcEffDate = adjustedStartDate.LastDayOfMonth();
        // Months of life used so far, so that the last month of life can be detected.
        var monthsAlreadyCalced = record.MonthsAlreadyDepr.GetValueOrDefault();

        // Example: book value 450, floor 0 and monthly 200 post 200, then 200, then 50, because a
        // third 200 would go below the floor, and return 450.
        while (remainingMonths > 0)
        {
            // A disposal on or before this month's date ends the run with one amount that takes
            // the value down to the floor, dated at the disposal date.
            if (record.DispDate != null && record.DispDate <= calcEffDate)
            {
                calcEffDate = record.DispDate ?? calcEffDate;
                monthlyDeprAmount = Round(thisCumulativeDepreciation - nextDownTo, 2, AwayFromZero);
                remainingMonths = 0;
            }
            else
            {
                // In the last month of life whatever remains above the floor is taken, clearing
                // any residue left by the rounded monthly amount; otherwise an amount that would
                // reach or pass the floor is cut to what remains.
                if (record.LifeYears * 12 == monthsAlreadyCalced + 1 &&
                    thisCumulativeDepreciation - monthlyDeprAmount > nextDownTo)
                {
                    monthlyDeprAmount = Round(thisCumulativeDepreciation - nextDownTo, 2, AwayFromZero);
                    remainingMonths = 0;
                }
                else if (thisCumulativeDepreciation - monthlyDeprAmount <= nextDownTo)
                {
                    monthlyDeprAmount = Round(thisCumulativeDepreciation - nextDownTo, 2, AwayFromZero);
                    remainingMonths = 0;
                }
            }

            if (!isStartCalc)
            {
                var newTransaction = new FixedAssetTrans
                {
                    Amount = monthlyDeprAmount,
                    Effdate = calcEffDate
                };

                record.Transactions.Add(newTransaction);
            }

            // Setting remainingMonths to 0 above still lets this month's amount be booked; the
            // decrement then ends the loop.
            thisCumulativeDepreciation -= monthlyDeprAmount;
            totalCalcAmount += monthlyDeprAmount;
            remainingMonths--;
            monthsAlreadyCalced++;
            calcEffDate = calcEffDate.AddMonths(1).LastDayOfMonth();
        }

        return totalCalcAmount;
    }

    /// <summary>
    /// Sum of the years' digits: each year of life gets a share of CapitalAmount minus SalvValue in
    /// proportion to the years still remaining, split into 12 equal monthly amounts. Like
    /// StraightLineCalc, it returns the total and appends Transactions unless isStartCalc is true.
    /// </summary>
    private decimal SumOfTheYearsDigitsCalc(FixedAssWDeprSum record, decimal cumulativeDepreciation,
        DateTime adjustedStartDate, DateTime maxEndDate, bool isStartCalc)
    {
        var fixedAssLifeYears = record.LifeYears ?? 0;
        var remainingMonths = GetMonths(adjustedStartDate, maxEndDate);

        var numberOfYears = 0;
        // Sum of 1 to LifeYears; 5 years give 15.
        for (var i = 1; i <= fixedAssLifeYears; i++) numberOfYears += i;
        // Years still to run, the current one included: 5 years with 14 months done leave 4.
        var numberOfRemainingYears = fixedAssLifeYears;
        numberOfRemainingYears -= record.MonthsAlreadyDepr.GetValueOrDefault() / 12;
        var monthsAlreadyCalced = 0;
        // Position within the current year of life: 14 months done make this 2, so the amount
        // changes after 10 more months.
        if (record.MonthsAlreadyDepr != null)
            monthsAlreadyCalced = record.MonthsAlreadyDepr.Value % 12;
        // Months of life used, checked to detect the last month.
        var totalMonthsCalced = record.MonthsAlreadyDepr.GetValueOrDefault();

        decimal totalCalcAmount = 0;
        decimal thisCumulativeDepreciation = record.CapitalAmount ?? 0;
        thisCumulativeDepreciation = thisCumulativeDepreciation - cumulativeDepreciation;

        decimal nextDownTo;
        if (record.DownTo != null && record.DownTo != 0)
            nextDownTo = record.DownTo.Value;
        else
            nextDownTo = record.SalvValue ?? 0;


        var calcEffDate = adjustedStartDate.LastDayOfMonth();

        //monthly depreciation is first year sum of years
        /*([capitalized amount] - [salvage value]) THEN 12 periods * 10 remaining years 
        / sum of the years * 12 periods = 1st period depreciation*/
        var monthlyDeprAmount = Round(
            numberOfRemainingYears * ((record.CapitalAmount ?? 0) - (record.SalvValue ?? 0)) /
            (numberOfYears * 12), 2,
            AwayFromZero);

        // Example: capital 15000, SalvValue 0, LifeYears 5 and no months done give 5 * 15000 / 180
        // = 416.67 a month in the first year, then 4 * 15000 / 180 = 333.33 in the second.
        while (remainingMonths > 0)
        {
            if (record.DispDate != null && record.DispDate <= calcEffDate)
            {
                calcEffDate = record.DispDate ?? calcEffDate;
                monthlyDeprAmount = Round(thisCumulativeDepreciation - nextDownTo, 2, AwayFromZero);
                remainingMonths = 0;
            }
            else
            {
                // Here the floor test comes before the last-month test; both set the amount to
                // what remains above the floor.
                if (thisCumulativeDepreciation - monthlyDeprAmount <= nextDownTo)
                {
                    monthlyDeprAmount = Round(thisCumulativeDepreciation - nextDownTo, 2, AwayFromZero);
                    remainingMonths = 0;
                }
                else if (fixedAssLifeYears * 12 == totalMonthsCalced + 1 &&
                         thisCumulativeDepreciation - monthlyDeprAmount > nextDownTo)
                {
                    monthlyDeprAmount = Round(thisCumulativeDepreciation - nextDownTo, 2, AwayFromZero);
                    remainingMonths = 0;
                }
            }

            if (!isStartCalc)
            {
                var newTransaction = new FixedAssetTrans
                {
                    Amount = monthlyDeprAmount, Effdate = calcEffDate
                };

                record.Transactions.Add(newTransaction);
            }

            thisCumulativeDepreciation -= monthlyDeprAmount;
            totalCalcAmount += monthlyDeprAmount;

            calcEffDate = calcEffDate.AddMonths(1).LastDayOfMonth();

            remainingMonths--;
            monthsAlreadyCalced++;
            totalMonthsCalced++;
            //advance to the next year to get the new monthly depreciation amount
            if (monthsAlreadyCalced != 12) continue;
            // Every 12 months the remaining years drop by one and the monthly amount is recomputed
            // from the original depreciable amount.
            monthsAlreadyCalced = 0;
            numberOfRemainingYears--;
            monthlyDeprAmount = Round(numberOfRemainingYears * ((record.CapitalAmount ?? 0) - (record.SalvValue ?? 0)) /
                (numberOfYears * 12), 2, AwayFromZero);
        }

        return totalCalcAmount;
    }

    /// <summary>
    ///     Pert and double declining balance.
    /// </summary>
    /// <param name="record">an instance of the fixas row</param>
    /// <param name="cumulativeDepreciation"></param>
    /// <param name="adjustedStartDate"></param>
    /// <param name="maxEndDate"></param>
    /// <param name="isStartCalc"></param>
    /// <returns></returns>
    private static decimal DecliningBalanceCalc(FixedAssWDeprSum record, decimal cumulativeDepreciation,
           DateTime adjustedStartDate, DateTime maxEndDate, bool isStartCalc)
    {
        //how many months remaining to the maxEndDate

        var remainingMonths = GetMonths(adjustedStartDate, maxEndDate);

        // Declining balance: each year's monthly amount is a rate times the book value left at the
        // start of that year, so amounts shrink year by year until the floor or the end of life is
        // reached.
        decimal monthlyRate;
        decimal totalCalcAmount = 0;

        // The base rate is 1 / (LifeYears * 12) per month; types 4 and 6 double it and type 7
        // multiplies it by 1.5. Example: LifeYears 5 gives 1/60, or 2/60 for type 4.
        var numberOfPeriods = (record.LifeYears ?? 0) * 12;
        var performPeriodRule = 0;
        if (record.DeprType is 4 or 6)
            performPeriodRule = 1;

        monthlyRate = performPeriodRule == 0
            ? decimal.One / numberOfPeriods
            : decimal.One / numberOfPeriods * 2; // 2 is 200 percent declining rate

        //now for taking it to 150 percent
        //multiply the monthlyRate by 1.5 
        if (record.DeprType == 7)
            monthlyRate *= 1.5m;


        decimal thisCumulativeDepreciation = record.CapitalAmount ?? 0;
        thisCumulativeDepreciation = thisCumulativeDepreciation - cumulativeDepreciation;

        var calcEffDate = adjustedStartDate.LastDayOfMonth();
        // Month within the current year of life, taken from MonthsAlreadyDepr, so the yearly
        // recalculation follows the asset's own years rather than the calendar.
        var thisMonth = 0;
        if (record.MonthsAlreadyDepr != null)
            thisMonth = record.MonthsAlreadyDepr.Value % 12;

        decimal nextDownTo;
        if (record.DownTo != null && record.DownTo != 0)
            nextDownTo = record.DownTo.Value;
        else
            nextDownTo = record.SalvValue ?? 0;

        // Example with type 4: capital 12000 and nothing depreciated give 12000 * 2/60 = 400.00 a
        // month; after 12 months the value is 7200 and the amount becomes 240.00.
        var monthlyDeprAmount = Round(thisCumulativeDepreciation * monthlyRate, 2, AwayFromZero);
        var monthsAlreadyCalced = record.MonthsAlreadyDepr.GetValueOrDefault();
        while (remainingMonths > 0)
        {
            if (record.DispDate != null && record.DispDate <= calcEffDate)
            {
                calcEffDate = record.DispDate ?? calcEffDate;
                monthlyDeprAmount = Round(thisCumulativeDepreciation - nextDownTo, 2, AwayFromZero);
                remainingMonths = 0;
            }
            else
            {
                // The floor test below is strict, so an amount that lands exactly on the floor is
                // posted in full, which gives the same figure.
                if (record.LifeYears * 12 == monthsAlreadyCalced + 1 &&
                    thisCumulativeDepreciation - monthlyDeprAmount > nextDownTo)
                {
                    monthlyDeprAmount = Round(thisCumulativeDepreciation - nextDownTo, 2, AwayFromZero);
                    remainingMonths = 0;
                }
                else if (thisCumulativeDepreciation - monthlyDeprAmount < nextDownTo)
                {
                    monthlyDeprAmount = Round(thisCumulativeDepreciation - nextDownTo, 2, AwayFromZero);
                    remainingMonths = 0;
                }
            }

            if (!isStartCalc)
            {
                var newTransaction = new FixedAssetTrans
                {
                    Amount = monthlyDeprAmount, Effdate = calcEffDate
                };

                record.Transactions.Add(newTransaction);
            }

            thisCumulativeDepreciation -= monthlyDeprAmount;
            totalCalcAmount += monthlyDeprAmount;

            remainingMonths--;
            calcEffDate = calcEffDate.AddMonths(1).LastDayOfMonth();
            thisMonth++;
            monthsAlreadyCalced++;

            //recalculate monthly depreciation at the start of each year
            if (thisMonth != 12) continue;
            // Recomputed from the reduced book value, not from the original capital.
            monthlyDeprAmount = Round(thisCumulativeDepreciation * monthlyRate, 2, AwayFromZero);
            thisMonth = 0;
        }

        return totalCalcAmount;
    }

    /// <summary>
    /// Days past the integer half of the month count as its second half: in a 31-day month the half
    /// is 15, so day 16 is in the second half; in a 28-day month day 15 already is.
    /// </summary>
    private static bool InSecondHalfOfMonth(DateTime selectedDate)
    {
        var eomDay = DateTime.DaysInMonth(selectedDate.Year, selectedDate.Month) / 2;
        return selectedDate.Day > eomDay;
    }

    /// <summary>
    /// A start in the second half of a month moves to the following month: the 20th of a 31-day
    /// month gives the LastDay() of the next month, while the 10th stays in its own month.
    /// </summary>
    private static DateTime GetStartOfDepreciationPeriod(DateTime originalDate)
    {
        return (InSecondHalfOfMonth(originalDate) ? originalDate.AddMonths(1) : originalDate).LastDay();
    }

    /// <summary>
    /// Counts months from startDate to endDate with both ends included, stepping a month at a time
    /// through LastDay(). The result is never below 1: an end before the start, or equal dates,
    /// give 1, so every calculator call covers at least one month.
    /// </summary>
    private static int GetMonths(DateTime startDate, DateTime endDate)
    {
        var months = 1;
        if (endDate < startDate)
            return months;
        var runningDate = startDate;
        // Example: an endDate reached after two monthly steps returns 3.
        while (runningDate < endDate)
        {
            runningDate = runningDate.AddMonths(1).LastDay();
            months++;
        }

        return months;
    }

    /// <summary>
    /// Runs when the screen loads: after the base load and the security rights, the five tables are
    /// configured before OnRefreshAsync runs its first queries.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.FixedAssets);
            this.WahooTableConfiguration(JrnlDscrTable);
            this.WahooTableConfiguration(GlTransTable);
            this.WahooTableConfiguration(GlTransLoadTable);
            this.WahooTableConfiguration(FundsTable);
            this.WahooTableConfiguration(FixedAssTable);
            await OnRefreshAsync(true);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Fixed Asset Calculation.");
            WpfMessageBox.Show(WpfWindow,
                "Unable to load Fixed Asset Calculation.", "Load Error",
                OK, Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
    }
}
