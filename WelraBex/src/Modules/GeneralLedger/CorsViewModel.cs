/*
 * Builds a Cost of Roads spread journal. It totals the GLTrans amounts that match the credit
 * account's first two segments, the entered segment ranges and the date span, leaving out rows
 * whose SOE is already COR. It takes a percentage of each total as a debit line and posts one
 * offsetting credit line to the chosen credit account under a COR journal number. OnLoadedAsync
 * has to run first: it loads the GL account data, restores the parameters last saved in the
 * CostOfRoadsSpread named-pair section, fills in default dates and prepares the tables that
 * CreateCorsAsync writes to. CreateCorsAsync, the bound command, then validates, confirms, loads
 * the totals through LoadGlTrans and WhereClause, and writes everything in one database
 * transaction under a journal lock. After that it saves the parameters for the next run.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Galteza.Data.Tables;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WelraBex.Common;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using System.Threading.Tasks;
using WahooORM;
using SharedCode;

namespace WelraBex.Modules.GeneralLedger;

public partial class CorsViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Chains to the parameterless constructor so FilteredSettings is set on both paths, then
    /// stores the injected logger and account data.
    /// </summary>
    public CorsViewModel(ILogger<CorsViewModel> logger, GlAcctData glAcct) : this()
    {
        _logger = logger;
        _glAcctData = glAcct;
    }
    /// <summary>
    /// Receives the summed rows that LoadGlTrans reads. CreateCorsAsync clears it before each load
    /// and builds one debit line per row.
    /// </summary>
    readonly WahooTable<GLTrans> _glTransTable = new();
    /// <summary>
    /// Receives the journal description row written with the new journal. OnLoadedAsync prepares it
    /// before any row is added.
    /// </summary>
    readonly WahooTable<JrnlDscr> _journalDescriptionTable = new();

    [ObservableProperty]
    private string _journalDescriptionString = string.Empty;

    /// <summary>
    /// Holds the new GLTrans rows that CreateCorsAsync flags as added and writes inside the
    /// transaction. The catch removes them again if the write fails.
    /// </summary>
    readonly WahooTable<GLTrans> _updateTransTable = new();
    
    
    /// <summary>
    /// Sets the account filter used by this view. Because the injected constructor chains here, the
    /// filter exists before any injected field is stored.
    /// </summary>
    public CorsViewModel()
    {
        FilteredSettings = new FilterSettings
        {
            ExcludeRetired = true,
            ValidAccountTypes = "X"
        };
    }
    
    [ObservableProperty] 
    private FilterSettings? _filteredSettings;
    
    [ObservableProperty] 
    private AccountControlSettings? _accountControlSet;
    
    [ObservableProperty]
    private GLAccts _creditAcct = new();
    
    [ObservableProperty]
    private int? _acctLevelToSpread;
    
    [ObservableProperty]
    private decimal? _percentSpread;
    
    [ObservableProperty]
    private DateTime? _startDate;
    
    [ObservableProperty]
    private DateTime? _endDate;
    
    [ObservableProperty]
    private string? _lowAcct3;
    
    [ObservableProperty]
    private string? _highAcct3;
    
    [ObservableProperty]
    private string? _lowAcct4;
    
    [ObservableProperty]
    private string? _highAcct4;
    
    [ObservableProperty]
    private string? _lowAcct5;
    
    [ObservableProperty]
    private string? _highAcct5;
    
    [ObservableProperty]
    private string? _lowAcct6;
    
    [ObservableProperty]
    private string? _highAcct6;
    
    [ObservableProperty]
    private string? _lowAcct7;
    
    [ObservableProperty]
    private string? _highAcct7;

    /// <summary>
    /// Set each time JournalDescriptionString changes. OnEndDateChanged checks it before replacing
    /// the description.
    /// </summary>
    private bool _userModifiedDescription;

    /// <summary>
    /// Null only when the parameterless constructor was used. OnLoadedAsync shows a warning and
    /// closes the window in that case, and the other methods use ?. so a null value yields a null
    /// lookup instead of a throw.
    /// </summary>
    private readonly GlAcctData? _glAcctData;

    /// <summary>
    /// May be null, so each log call uses ?. and is skipped without a logger.
    /// </summary>
    private readonly ILogger<CorsViewModel>? _logger;

    /// <summary>
    /// Doubles every single quote so the value can sit inside a '...' SQL literal. For example,
    /// O'Neil becomes O''Neil. A null value stays null and interpolates as nothing, which gives ''.
    /// </summary>
    private static string? Quote(string? value) => value?.Replace("'", "''");

    /// <summary>
    /// Every fragment starts with AND, so the result has to be appended after an existing WHERE
    /// condition. The Acct3 range is always included. The Acct4 to Acct7 ranges are added only when
    /// their low value is set. The dates are written in the sortable ISO form, whatever the culture.
    /// </summary>
    private string WhereClause()
    {
        // Null or missing dates format as empty text inside the quotes. ValidateInputs rejects
        // null dates before this runs from CreateCorsAsync.
        var whereClause = $"AND Acct3 BETWEEN '{Quote(LowAcct3)}' AND '{Quote(HighAcct3)}' ";
        if (!string.IsNullOrEmpty(LowAcct4))
            whereClause += $"AND Acct4 BETWEEN '{Quote(LowAcct4)}' AND '{Quote(HighAcct4)}' ";
        if (!string.IsNullOrEmpty(LowAcct5))
            whereClause += $"AND Acct5 BETWEEN '{Quote(LowAcct5)}' AND '{Quote(HighAcct5)}' ";
        if (!string.IsNullOrEmpty(LowAcct6))
            whereClause += $"AND Acct6 BETWEEN '{Quote(LowAcct6)}' AND '{Quote(HighAcct6)}' ";
        if (!string.IsNullOrEmpty(LowAcct7))
            whereClause += $"AND Acct7 BETWEEN '{Quote(LowAcct7)}' AND '{Quote(HighAcct7)}' ";
        whereClause += $"AND EffDate BETWEEN '{StartDate:s}' AND '{EndDate:s}' ";

        return whereClause;
    }

    /// <summary>
    /// Reads the amounts to spread into _glTransTable, grouped at the level in AcctLevelToSpread.
    /// Errors are logged and shown here rather than thrown, so the caller has to judge success from
    /// the row count.
    /// </summary>
    private async Task LoadGlTrans()
    {
        ShowBusy("Loading Cost of Roads Spread earnings.");
        try
        {
            // The credit account's Acct1 and Acct2 limit every query below. The account is looked
            // up again by its id, so the segments come from the account data rather than from
            // CreditAcct itself.
            var cogDefault = _glAcctData?.GetGlAcctsFromId(CreditAcct.AutoIncrementID);
            if (cogDefault is null)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, "Could not find entered credit account.",
                    "Credit Account Not Found",
                    MessageBoxButton.OK);
                return;
            }

            string sql;
            // A level that matches none of the three cases runs no query, and the table keeps
            // whatever rows it already had.
            switch (AcctLevelToSpread)
            {
                // Partitions on Acct1 to Acct5. The window SUM orders by exactly the partition
                // columns, so every row in a partition is a peer and the default RANGE frame
                // covers the whole partition. Each row therefore carries the full group total.
                // rowNum = 1 keeps one row per group, and its Acct6 and Acct7 come from whichever
                // tied row ROW_NUMBER numbers first. Groups that total zero are dropped.
                case (int) Fms.AcctLevelEnum.region:

                    sql =
                        $"SELECT Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Amount " +
                        $"FROM " +
                        $"(SELECT SOE, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, SUM(Amount) OVER (PARTITION BY Acct1, Acct2, Acct3, Acct4, Acct5 " +
                        $"ORDER BY Acct1, Acct2, Acct3, Acct4, Acct5) as Amount, EffDate, " +
                        $"ROW_NUMBER() OVER " +
                        $"(PARTITION BY Acct1, Acct2, Acct3, Acct4, Acct5 ORDER BY Acct1, Acct2, Acct3, Acct4, Acct5) as rowNum FROM GLTrans " +
                        $"WHERE SOE != 'COR' AND Acct1 = '{Quote(cogDefault.Acct1)}' AND Acct2 = '{Quote(cogDefault.Acct2)}' {WhereClause()} ) AS IQ WHERE rowNum = 1 AND Amount != 0 " +
                        $"ORDER BY Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, EffDate";
                    await _glTransTable.PrepareWahooQueryAndReadResults(sql);
                    break;

                // Works the same way as the region case, but partitions on Acct1 to Acct6. Each
                // total therefore covers one more segment, and only Acct7 is taken from the row
                // kept.
                case (int) Fms.AcctLevelEnum.district:

                    sql =
                        $"SELECT Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Amount " +
                        $"FROM " +
                        $"(SELECT SOE, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, SUM(Amount) OVER (PARTITION BY Acct1, Acct2, Acct3, Acct4, Acct5, Acct6 " +
                        $"ORDER BY Acct1, Acct2, Acct3, Acct4, Acct5, Acct6) as Amount, EffDate, " +
                        $"ROW_NUMBER() OVER " +
                        $"(PARTITION BY Acct1, Acct2, Acct3, Acct4, Acct5, Acct6 ORDER BY Acct1, Acct2, Acct3, Acct4, Acct5, Acct6) as rowNum FROM GLTrans " +
                        $"WHERE SOE != 'COR' AND Acct1 = '{Quote(cogDefault.Acct1)}' AND Acct2 = '{Quote(cogDefault.Acct2)}' {WhereClause()} ) AS IQ WHERE rowNum = 1 AND SOE != 'COR' AND Amount != 0 " +
                        $"ORDER BY Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, EffDate";
                    await _glTransTable.PrepareWahooQueryAndReadResults(sql);
                    break;

                // Groups by all seven segments with a plain GROUP BY. The Amount != 0 test here
                // runs on single rows before grouping, not on the sums. EffDate is the earliest
                // date in each group, or the server's current date when the group has none.
                case (int) Fms.AcctLevelEnum.project:

                    sql =
                        "SELECT Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, SUM(Amount) AS Amount, ISNULL(MIN(EffDate), GETDATE()) AS EffDate FROM GLTrans " +
                        $"WHERE SOE != 'COR' AND Acct1 = '{Quote(cogDefault.Acct1)}' AND Acct2 = '{Quote(cogDefault.Acct2)}' " +
                        $"AND EffDate BETWEEN '{StartDate:s}' AND '{EndDate:s}' " +
                        "AND Amount != 0 " +
                        WhereClause() +
                        "GROUP BY Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7 ORDER BY Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, EffDate ";

                    await _glTransTable.PrepareWahooQueryAndReadResults(sql);
                    break;
            }

            HideBusy(false);
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "There was an issue loading the Cost of Roads Spread earnings.");
            WpfMessageBox.Show(WpfWindow, "There was an issue loading the Cost of Roads Spread earnings.",
                "Cost of Roads Spread Earnings Load Error", MessageBoxButton.OK, MessageBoxImage.Error,
                showInTaskbar: false, exception: e);
        }
    }

    /// <summary>
    /// Restores the last saved inputs from the CostOfRoadsSpread named-pair section. Each key is
    /// found by an exact, case-sensitive name match. Percent, dates and level change only when the
    /// stored text parses, so missing or bad values keep the current ones. The ten account-range
    /// properties are assigned directly, so a missing key sets them to null.
    /// </summary>
    private async Task LoadPreviousSpreadParameters()
    {
        try
        {
            ShowBusy("Loading previous Cost of Roads Spread parameters");

            using var npTable = await NamedPairController.GetSection("CostOfRoadsSpread", WahooConnection);

            var fringePct = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "FringePct"))?.NPValue;
            // decimal.TryParse and DateTime.TryParse use the current culture, which matches the
            // culture in which SaveSpreadParameters turned these values into text with ToString.
            if (decimal.TryParse(fringePct, out var fringe))
                PercentSpread = fringe;

            var start = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "YearStartDate"))?.NPValue;
            if (DateTime.TryParse(start, out var dtStart))
                StartDate = dtStart;

            var end = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "EffDate"))?.NPValue;
            if (DateTime.TryParse(end, out var dtEnd))
                EndDate = dtEnd;

            LowAcct3 = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "LowAcct3"))?.NPValue;
            LowAcct4 = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "LowAcct4"))?.NPValue;
            LowAcct5 = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "LowAcct5"))?.NPValue;
            LowAcct6 = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "LowAcct6"))?.NPValue;
            LowAcct7 = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "LowAcct7"))?.NPValue;
            HighAcct3 = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "HighAcct3"))?.NPValue;
            HighAcct4 = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "HighAcct4"))?.NPValue;
            HighAcct5 = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "HighAcct5"))?.NPValue;
            HighAcct6 = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "HighAcct6"))?.NPValue;
            HighAcct7 = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "HighAcct7"))?.NPValue;

            var level = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "AcctLevel"))?.NPValue;
            if (int.TryParse(level, out var intLevel))
                AcctLevelToSpread = intLevel;

            // Only a stored, non-null CreditAcct value replaces the current credit account.
            var credit = npTable.Rows.FirstOrDefault(fd => string.Equals(fd.KeyName, "CreditAcct"))?.NPValue;
            if (credit is not null)
            {
                // The stored value holds seven segments joined by '+', as written by
                // SaveSpreadParameters. If a stored value has fewer parts, the indexing throws and is
                // reported by the catch below.
                var idEntries = credit.Split('+');
                GLAccts acctCredit = new();
                // Finds the account by its seven segments, with an empty eighth. When nothing is
                // found, CreditAcct is still replaced, but with a new GLAccts that has no id or
                // segments set. ValidateInputs then rejects it if its id is 0.
                var autoId = _glAcctData?.GetAccountId(idEntries[0], idEntries[1], idEntries[2], idEntries[3], idEntries[4],
                    idEntries[5], idEntries[6], string.Empty);
                if (autoId is not null)
                {
                    acctCredit.AutoIncrementID = (int) autoId;
                    acctCredit.Acct1 = idEntries[0];
                    acctCredit.Acct2 = idEntries[1];
                    acctCredit.Acct3 = idEntries[2];
                    acctCredit.Acct4 = idEntries[3];
                    acctCredit.Acct5 = idEntries[4];
                    acctCredit.Acct6 = idEntries[5];
                    acctCredit.Acct7 = idEntries[6];
                }

                CreditAcct = acctCredit;

            }

            HideBusy(false);
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "There was an issue loading previous Cost of Roads Spread parameters.");
            WpfMessageBox.Show(WpfWindow, "There was an issue loading previous Cost of Roads Spread parameters.",
                "Cost of Roads Spread Parameters Load Error", MessageBoxButton.OK, MessageBoxImage.Error,
                showInTaskbar: false, exception: e);
        }
    }

    /// <summary>
    /// Writes the current inputs back to the CostOfRoadsSpread section so
    /// LoadPreviousSpreadParameters can restore them next time. A failure is logged and shown but
    /// does not undo the journal, which has already been committed by then.
    /// </summary>
    private async Task SaveSpreadParameters()
    {
        try
        {
            ShowBusy("Saving entered Cost of Roads Spread parameters.");
            // A nullable value's ToString gives an empty string when unset, so an unset percent,
            // start date or end date keeps its previously stored value.
            var fringeValue = PercentSpread.ToString();
            if (!string.IsNullOrEmpty(fringeValue))
                await NamedPairController.SetValue("CostOfRoadsSpread", "FringePct", fringeValue,
                    WahooConnection);

            var startValue = StartDate.ToString();
            if (!string.IsNullOrEmpty(startValue))
                await NamedPairController.SetValue("CostOfRoadsSpread", "YearStartDate", startValue,
                    WahooConnection);

            var endValue = EndDate.ToString();
            if (!string.IsNullOrEmpty(endValue))
                await NamedPairController.SetValue("CostOfRoadsSpread", "EffDate", endValue,
                    WahooConnection);

            // The ten account bounds are always written. An unset bound is stored as an empty
            // string, which clears the previous value.
            await NamedPairController.SetValue("CostOfRoadsSpread", "LowAcct3", LowAcct3 ?? string.Empty,
                WahooConnection);
            await NamedPairController.SetValue("CostOfRoadsSpread", "LowAcct4", LowAcct4 ?? string.Empty,
                WahooConnection);
            await NamedPairController.SetValue("CostOfRoadsSpread", "LowAcct5", LowAcct5 ?? string.Empty,
                WahooConnection);
            await NamedPairController.SetValue("CostOfRoadsSpread", "LowAcct6", LowAcct6 ?? string.Empty,
                WahooConnection);
            await NamedPairController.SetValue("CostOfRoadsSpread", "LowAcct7", LowAcct7 ?? string.Empty,
                WahooConnection);

            await NamedPairController.SetValue("CostOfRoadsSpread", "HighAcct3", HighAcct3 ?? string.Empty,
                WahooConnection);
            await NamedPairController.SetValue("CostOfRoadsSpread", "HighAcct4", HighAcct4 ?? string.Empty,
                WahooConnection);
            await NamedPairController.SetValue("CostOfRoadsSpread", "HighAcct5", HighAcct5 ?? string.Empty,
                WahooConnection);
            await NamedPairController.SetValue("CostOfRoadsSpread", "HighAcct6", HighAcct6 ?? string.Empty,
                WahooConnection);
            await NamedPairController.SetValue("CostOfRoadsSpread", "HighAcct7", HighAcct7 ?? string.Empty,
                WahooConnection);

            // An unset level also becomes an empty string here, and that is stored. On the next
            // load int.TryParse fails on it and the level stays unset.
            var acctLevel = AcctLevelToSpread.ToString();
            if (acctLevel is not null)
                await NamedPairController.SetValue("CostOfRoadsSpread", "AcctLevel", acctLevel,
                    WahooConnection);

            // Stores the credit account as its seven segments joined by '+'. For example, segments
            // A, B, C, D, E, F and G are stored as A+B+C+D+E+F+G, which
            // LoadPreviousSpreadParameters splits back apart. Nothing is written when the id
            // lookup returns null.
            var cogDefault = _glAcctData?.GetGlAcctsFromId(CreditAcct.AutoIncrementID);
            if (cogDefault is not null)
            {
                var newCredit =
                    $"{cogDefault.Acct1}+{cogDefault.Acct2}+{cogDefault.Acct3}+{cogDefault.Acct4}+{cogDefault.Acct5}+{cogDefault.Acct6}+{cogDefault.Acct7}";
                await NamedPairController.SetValue("CostOfRoadsSpread", "CreditAcct", newCredit,
                    WahooConnection);
            }

            HideBusy(false);
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "There was an issue saving the entered Cost of Roads Spread parameters for future calculations.");
            WpfMessageBox.Show(WpfWindow, "There was an issue saving the entered Cost of Roads Spread parameters for future calculations.",
                "Cost of Roads Spread Save Error", MessageBoxButton.OK, MessageBoxImage.Error,
                showInTaskbar: false, exception: e);
        }
    }

    /// <summary>
    /// Checks the inputs in a fixed order and stops at the first failure. It hides the busy state,
    /// shows a warning naming the field, and returns false. It returns true only when every check
    /// passes. An exception during the checks is logged, shown, and also returns false.
    /// </summary>
    private bool ValidateInputs()
    {
        try
        {
            ShowBusy("Validating selected values.");
            if (string.IsNullOrEmpty(JournalDescriptionString))
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, "Enter a Journal Description.", "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (PercentSpread is null)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, "Enter a Percent to Spread.", "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Both dates must be set, and StaticCode.ValidateEffDate has to report each one as
            // InRange.
            if (StartDate is null || StaticCode.ValidateEffDate((DateTime) StartDate!) != StaticCode.DateCheckResult.InRange)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, "Enter a Start date within the current fiscal year.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (EndDate is null || StaticCode.ValidateEffDate((DateTime) EndDate!) != StaticCode.DateCheckResult.InRange)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, "Enter an End date within the current fiscal year.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (StartDate > EndDate)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, "Enter a Start date earlier than or equal to the End date.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Acct3 is the only range that must always be given, because WhereClause always
            // filters on it.
            if (string.IsNullOrEmpty(LowAcct3) ||
                string.IsNullOrEmpty(HighAcct3))
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow,
                    "High and Low Acct3 must be filled in and the high must be greater than or equal the low.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Bounds are compared as text, ignoring case, not as numbers. A low of 9 and a high of
            // 10 is rejected, because the character 9 sorts after 1.
            if (string.Compare(LowAcct3, HighAcct3, StringComparison.OrdinalIgnoreCase) > 0)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow,
                    "The High Account 3 must be greater than or equal to the low Account 3.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // For Acct4 to Acct7, the range may be left fully empty, which drops that segment from
            // WhereClause. If either bound is given, both must be given and the low must not sort
            // after the high.
            if ((!string.IsNullOrEmpty(LowAcct4) || !string.IsNullOrEmpty(HighAcct4)) &&
                (string.IsNullOrEmpty(LowAcct4) ||
                 string.IsNullOrEmpty(HighAcct4)))
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow,
                    "When one of the Low Account 4 or High Account 4 is entered, the other must be as well.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if ((!string.IsNullOrEmpty(LowAcct4) || !string.IsNullOrEmpty(HighAcct4)) &&
                string.Compare(LowAcct4, HighAcct4, StringComparison.OrdinalIgnoreCase) > 0)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow,
                    "The High Account 4 must be greater than or equal to the low Account 4.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if ((!string.IsNullOrEmpty(LowAcct5) || !string.IsNullOrEmpty(HighAcct5)) &&
                (string.IsNullOrEmpty(LowAcct5) ||
                 string.IsNullOrEmpty(HighAcct5)))
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow,
                    "When one of the Low Account 5 or High Account 5 is entered, the other must be as well.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if ((!string.IsNullOrEmpty(LowAcct5) || !string.IsNullOrEmpty(HighAcct5)) &&
                string.Compare(LowAcct5, HighAcct5, StringComparison.OrdinalIgnoreCase) > 0)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow,
                    "The High Account 5 must be greater than or equal to the low Account 5.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if ((!string.IsNullOrEmpty(LowAcct6) || !string.IsNullOrEmpty(HighAcct6)) &&
                (string.IsNullOrEmpty(LowAcct6) ||
                 string.IsNullOrEmpty(HighAcct6)))
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow,
                    "When one of the Low Account 6 or High Account 6 is entered, the other must be as well.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if ((!string.IsNullOrEmpty(LowAcct6) || !string.IsNullOrEmpty(HighAcct6)) &&
                string.Compare(LowAcct6, HighAcct6, StringComparison.OrdinalIgnoreCase) > 0)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow,
                    "The High Account 6 must be greater than or equal to the low Account 6.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if ((!string.IsNullOrEmpty(LowAcct7) || !string.IsNullOrEmpty(HighAcct7)) &&
                (string.IsNullOrEmpty(LowAcct7) ||
                 string.IsNullOrEmpty(HighAcct7)))
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow,
                    "When one of the Low Account 7 or High Account 7 is entered, the other must be as well.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if ((!string.IsNullOrEmpty(LowAcct7) || !string.IsNullOrEmpty(HighAcct7)) &&
                string.Compare(LowAcct7, HighAcct7, StringComparison.OrdinalIgnoreCase) > 0)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow,
                    "The High Account 7 must be greater than or equal to the low Account 7.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // An id of 0 means no credit account has been selected or restored. LoadGlTrans and
            // CreateCorsAsync look up the account by this id.
            if (CreditAcct.AutoIncrementID == 0)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, "Select a valid Credit Account.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // The level must be set and fall between the region and project values of
            // Fms.AcctLevelEnum, inclusive.
            if (AcctLevelToSpread is null or < (int)Fms.AcctLevelEnum.region or > (int)Fms.AcctLevelEnum.project)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, "Enter an Account Level to spread between 5 and 7.",
                    "Cost of Roads Spread Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            HideBusy(false);
            return true;
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e,
                "There was an issue validating the entered Cost of Roads Spread parameters.");
            WpfMessageBox.Show(WpfWindow, "There was an issue validating the entered Cost of Roads Spread parameters.",
                "Cost of Roads Validation Error", MessageBoxButton.OK, MessageBoxImage.Error,
                showInTaskbar: false, exception: e);
            return false;
        }
    }

    [RelayCommand]
    private async Task CreateCorsAsync()
    {
        // ValidateInputs shows its own busy message and hides it on failure, so returning here
        // leaves nothing busy.
        ShowBusy("Calculating Cost of Roads Spread");
        if (!ValidateInputs()) return;

        int? existingJournal = null;

        if (existingJournal is not null)
        {
            var overwrite = WpfMessageBox.Show(WpfWindow,
                $"The Cost of Roads Percentage will be spread on expense between the accounts specified using the percent: {PercentSpread}%." +
                $"{Environment.NewLine}There is a COR journal {existingJournal} with the selected End Date. Would you like to overwrite journal {existingJournal}?",
                "Confirm Cost of Roads Spread Overwrite",
                MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.No);

            if (overwrite is MessageBoxResult.None or MessageBoxResult.No)
            {
                HideBusy(true);
                return;
            }
        }
        else if  (WpfMessageBox.Show(WpfWindow,
                      $"The Cost of Roads Percentage will be spread on expense between the accounts specified using the percent: {PercentSpread}%.",
                      "Confirm Cost of Roads Spread Calculation", MessageBoxButton.OKCancel,
                      MessageBoxImage.Information, MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
        {
            HideBusy(true);
            return;
        }

        // LoadGlTrans shows its own message on failure. The table is emptied first, so after a
        // failed load the row check below finds no rows.
        _glTransTable.Rows.Clear();
        await LoadGlTrans();

        // An empty result covers three cases: no matching earnings, a failed load, or an unknown
        // credit account in LoadGlTrans.
        if (_glTransTable.Rows.Count <= 0)
        {
            HideBusy(true);
            WpfMessageBox.Show(WpfWindow, "No earnings were found with the selected low and high accounts.",
                "No Earnings Found", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
            return;
        }

        // transId stays 0 until the transaction starts, and journalStatus stays null until the
        // lock is created. The catch uses both values to decide whether to roll back and unlock.
        var transId = 0;
        var totalCredit = 0m;
        List<GLTrans> newEntries = [];

        var journalLine = 1;
        // The divisor that turns PercentSpread from a whole percentage into a fraction.
        var percentSpread = 100;
        JournalLock? journalStatus = null;

        try
        {
            foreach (var glTrans in _glTransTable.Rows)
            {
                // PercentSpread is a whole percentage, so it is divided by 100 before it is
                // applied. For example, an amount of 2,500.00 at 12.5 gives 2,500.00 × 0.125 =
                // 312.50. A null Amount or PercentSpread makes spreadAmount null, which GetValueOrDefault
                // turns into 0.
                var spreadAmount = glTrans.Amount * (PercentSpread / percentSpread);
                // Rounds to cents with midpoint values moving away from zero. For example, an
                // amount of 1.00 at 12.5 gives 0.125, which becomes 0.13. An amount of 0.03 at 10
                // gives 0.003, which becomes 0.00 and is skipped below.
                var yearSpread = Math.Round(spreadAmount.GetValueOrDefault(), 2, MidpointRounding.AwayFromZero);

                //don't want zero entries
                if (yearSpread == 0) continue;
                // The running total of every debit kept. For example, debits of 312.50 and 125.00
                // give a credit line of -437.50, so the journal nets to zero.
                totalCredit += yearSpread;

                GLTrans yearSpread1 = new()
                {
                    Acct1 = glTrans.Acct1,
                    Acct2 = glTrans.Acct2,
                    Acct3 = glTrans.Acct3,
                    Acct4 = glTrans.Acct4,
                    Acct5 = glTrans.Acct5,
                    Acct6 = glTrans.Acct6,
                    Acct7 = glTrans.Acct7,
                    Acct8 = glTrans.Acct8,
                    Description = "CORSpread",
                    SOE = "COR",
                    SOEType = "DB",
                    Amount = yearSpread,
                    EffDate = EndDate ?? DateTime.Now,
                    PostDate = DateTime.Now,
                    ExtraDate1 = StartDate ?? DateTime.Now,
                    PostBy = StaticData.GaltezaUserName,
                    JrnlLine = journalLine++
                };
                newEntries.Add(yearSpread1);
            }

            //create credit entry also
            var cogExpDefault = _glAcctData?.GetGlAcctsFromId(CreditAcct.AutoIncrementID);
            if (cogExpDefault is null)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, "Could not find entered credit account.", "Credit Account Not Found",
                    MessageBoxButton.OK);
                return;
            }

            GLTrans yearSpreadCredit = new()
            {
                Acct1 = cogExpDefault.Acct1,
                Acct2 = cogExpDefault.Acct2,
                Acct3 = cogExpDefault.Acct3,
                Acct4 = cogExpDefault.Acct4,
                Acct5 = cogExpDefault.Acct5,
                Acct6 = cogExpDefault.Acct6,
                Acct7 = cogExpDefault.Acct7,
                Acct8 = cogExpDefault.Acct8,
                Description = "CORSpread",
                SOE = "COR",
                SOEType = "CR",
                Amount = totalCredit * -1,
                EffDate = EndDate ?? DateTime.Now,
                PostDate = DateTime.Now,
                ExtraDate1 = StartDate ?? DateTime.Now,
                PostBy = StaticData.GaltezaUserName,
                JrnlLine = journalLine
            };
            
            newEntries.Add(yearSpreadCredit);
            
            // Without an existing journal, a new COR journal number is taken from CogMsdbHelpers
            // before anything is locked or written.
            var corJournalNbr = existingJournal ?? await CogMsdbHelpers.GetNextJrnlNbrUpdateLocked(WahooConnection, "COR", 0);
            
            journalStatus = new JournalLock(WahooConnection, WpfWindow, MenuId.CorsRoadSpread);
            // If the lock is not granted, nothing has been written yet, so the method only reports
            // the problem and returns.
            var (resultBool, result) = await journalStatus.LockAsync("COR", corJournalNbr, false);

            if (!resultBool)
            {
                WpfMessageBox.Show(WpfWindow,
                    $"Journal {corJournalNbr} is currently in use" + Environment.NewLine +
                    "Unable to create journal. Canceling calculation.",
                    "Journal in Use", MessageBoxButton.OK, MessageBoxImage.Error, showInTaskbar: false);
                HideBusy(false);
                return;
            }

            if (existingJournal is not null)
            {
                var sql =
                    $"SELECT * FROM {nameof(GLTrans)} WHERE SOE IN ('COR') AND JrnlNbr = {existingJournal}";
                await _updateTransTable.PrepareWahooQueryAndReadResults(sql);
                _updateTransTable.DeleteRows(_updateTransTable.Rows);
            }

            // Copy new entries to _updateTransTable
            foreach (var rec in newEntries)
            {
                rec.WahooModified = WahooRecordStatus.ADDED;
                rec.JrnlNbr = corJournalNbr;
                _updateTransTable.Rows.Add(rec);
            }

            // The same transaction id is passed to both table updates and then completed after
            // them, so the lines and the description are committed together. The catch rolls back
            // by this id if any step fails after it is set.
            transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.START);

            await _updateTransTable.UpdateAsync(transId);

            if (existingJournal is null)
            {
                // A description row is created only for a new journal, with the entered text, the
                // journal number and SOE COR.
                var newJrnlDscrRec = _journalDescriptionTable.NewRow();
                newJrnlDscrRec.JrnlDescription = JournalDescriptionString;
                newJrnlDscrRec.JrnlNbr = corJournalNbr;
                newJrnlDscrRec.SOE = "COR";
                await _journalDescriptionTable.UpdateAsync(transId);
            }
            
            await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.COMPLETE);

            // The lock is released only after the commit. SaveSpreadParameters then runs outside
            // the transaction, and its own catch reports any failure.
            await journalStatus.UnlockAsync();
            await SaveSpreadParameters();

            WpfMessageBox.Show(WpfWindow,
                $"Created {newEntries.Count} entries on Journal COR: {corJournalNbr}." +
                $"{Environment.NewLine}Cost of Roads Spread will close now.",
                "Cost of Roads Spread Calculated", MessageBoxButton.OK, MessageBoxImage.Information);
            
            // The reported count includes the credit line, so two debits report three entries.
            WpfWindow.Close();

        }
        catch (Exception ex)
        {
            // Rolls back only if the transaction started and unlocks only if a lock object was
            // created. It then removes the new rows from _updateTransTable so a later attempt does
            // not write them a second time.
            if (transId != 0) await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.ROLLBACK);
            if (journalStatus is not null) await journalStatus.UnlockAsync();
            foreach (var rec in newEntries) _updateTransTable.Rows.Remove(rec);
            _logger?.LogError(ex, "There was an issue calculating the Cost of Roads Spread.");
            WpfMessageBox.Show(WpfWindow, "There was an issue calculating the Cost of Roads Spread.",
                "Cost of Roads Spread Calculation Error", MessageBoxButton.OK, MessageBoxImage.Error,
                showInTaskbar: false, exception: ex);

        }
        finally
        {
            HideBusy(true);
        }
    }

    /// <summary>
    /// Keeps the default description in step with the end date unless the description flag is set.
    /// </summary>
    partial void OnEndDateChanged(DateTime? value)
    {
        // Ignore end date updates if the user modified the description 
        if (_userModifiedDescription) 
            return;

        // Uses the month/day/year pattern, so an end date of 30 June appears as 06/30 followed by
        // the year.
        JournalDescriptionString = $"Cost of Roads Spread {value:MM/dd/yyyy}";
        _userModifiedDescription = false;
    }

    partial void OnJournalDescriptionStringChanged(string value)
    {
        _userModifiedDescription = true;
    }

    /// <summary>
    /// Runs once when the window loads, and any failure closes the window. The steps run in order:
    /// base load and security rights, GL account data, the saved parameters, default dates, and
    /// finally table preparation. IsLoadedCompleted is set before each Close call.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        ShowBusy("Loading Cost of Roads Spread");
        try
        {
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.CorsRoadSpread);

            if (_glAcctData is null)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, "No GL Accounts data found. Window unable to open.",
                    "GL Accounts Not Found",
                    MessageBoxButton.OK, MessageBoxImage.Warning);

                IsLoadedCompleted = true;
                WpfWindow.Close();
                return;
            }

            // AccountControlSet can only be read after LoadDataAsync, and
            // LoadPreviousSpreadParameters needs the loaded data to resolve the stored credit
            // account.
            await _glAcctData.LoadDataAsync(WahooConnection, false);
            AccountControlSet = _glAcctData.AccountCtrlSettings;

            await LoadPreviousSpreadParameters();

            // Saved dates that are missing, or that ValidateEffDate no longer reports as InRange,
            // fall back to the fiscal year. Without a fiscal start date they are left as they are.
            if (StaticData.SysFiscalYearStartDate is not null)
            {
                var yearStart = (DateTime) StaticData.SysFiscalYearStartDate;
                if (StartDate is null || StaticCode.ValidateEffDate((DateTime) StartDate) != StaticCode.DateCheckResult.InRange)
                    StartDate = StaticData.SysFiscalYearStartDate;
                
                // The end is one day before the same date a year later. A start of 1 July gives an
                // end of 30 June the following year.
                var yearEnd = yearStart.AddYears(1).AddDays(-1);
                if (EndDate is null || StaticCode.ValidateEffDate((DateTime) EndDate) != StaticCode.DateCheckResult.InRange)
                    EndDate = yearEnd;
            }

            // Each table is configured before it is queried. The id -1 filters prepare
            // _journalDescriptionTable and _updateTransTable for rows that CreateCorsAsync adds
            // later. _glTransTable is only configured here and is filled by LoadGlTrans.
            WahooTableConfiguration(_glTransTable);
            WahooTableConfiguration(_journalDescriptionTable);
            await _journalDescriptionTable.PrepareWahooQueryOnly("SELECT * FROM JrnlDscr WHERE JrnlDscrId=-1");
            WahooTableConfiguration(_updateTransTable);
            await _updateTransTable.PrepareWahooQueryAndReadResults("select * from GLTrans where TransactionId=-1");
            // Sets the default description from the end date chosen above, so the text matches the
            // date shown on the form.
            JournalDescriptionString = $"Cost of Roads Spread {EndDate:MM/dd/yyyy}";

            HideBusy(false);
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "Unable to load Cost of Roads Spread.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Cost of Roads Spread.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, showInTaskbar: false, exception: e);
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }
}
