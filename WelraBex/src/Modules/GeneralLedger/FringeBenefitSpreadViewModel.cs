/*
 * Computes a fringe benefit spread. It takes labor earnings posted within a date range under the
 * chosen credit account's Acct1, filters them by account-segment ranges and Acct3 exclusions, and
 * posts a percentage of each as an FB journal. That journal has one debit line per earning row and
 * a single balancing credit line. On load, the view model loads GL account data, restores the
 * last-used parameters from the "FringeSpread" named-pair section, defaults the dates and prepares
 * empty tables for writing. The calculate command validates input, offers to overwrite an FB
 * journal with the same end date, loads and filters earnings, then locks the journal number and
 * writes rows and description inside one database transaction. After commit it saves the
 * parameters back to the named pairs and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger;

public partial class FringeBenefitSpreadViewModel : GaltezaBaseViewModel
{
    #region Constructor Actions (Logging)
    private readonly ILogger<FringeBenefitSpreadViewModel> _logger;
    /// <summary>
    /// Chains to the parameterless constructor first, so the credit-account filter settings are set
    /// before the logger and account data are stored.
    /// </summary>
    public FringeBenefitSpreadViewModel(ILogger<FringeBenefitSpreadViewModel> logger, GlAcctData? pglAcctData) : this()
    {
        _logger = logger;
        _glAcctData = pglAcctData;
    }
    #endregion

    /// <summary>
    /// Receives the raw, grouped earnings rows read by LoadGlTrans; its rows are only read, never
    /// written back.
    /// </summary>
    private readonly WahooTable<GLTrans> _glTransTable = new();
    /// <summary>
    /// The earnings rows that passed the range and exclusion filters; the calculation builds one
    /// debit line per row in this collection.
    /// </summary>
    private SynchronizedObservableCollection<GLTrans> _filteredTrans = new();
    /// <summary>
    /// Write-side table: it is primed empty on load, filled with rows to delete and insert for the
    /// journal, and updated inside the posting transaction.
    /// </summary>
    private readonly WahooTable<GLTrans> _updateTransTable = new();
    /// <summary>
    /// Primed on load with a query that matches no rows, so a new description row can be created
    /// and saved for a new FB journal.
    /// </summary>
    private readonly WahooTable<JrnlDscr> _journalDescriptionTable = new();
    [ObservableProperty]
    private string _journalDescriptionString = string.Empty;

    /// <summary>
    /// Entered as a whole percent (25 means 25%); the calculation divides it by 100.
    /// </summary>
    [ObservableProperty]
    private decimal? _fringePercent;

    /// <summary>
    /// Acct3 bounds are required by validation; the Acct4 to Acct6 bounds are optional but must be
    /// entered in low/high pairs.
    /// </summary>
    [ObservableProperty]
    private string _lowAcct3;

    [ObservableProperty]
    private string _lowAcct4;

    [ObservableProperty]
    private string _lowAcct5;

    [ObservableProperty]
    private string _lowAcct6;

    [ObservableProperty]
    private string _highAcct3;

    [ObservableProperty]
    private string _highAcct4;

    [ObservableProperty]
    private string _highAcct5;

    [ObservableProperty]
    private string _highAcct6;

    [ObservableProperty]
    private DateTime? _endDate;

    [ObservableProperty]
    private DateTime? _startDate;

    /// <summary>
    /// Holds the selected credit account; only its AutoIncrementID is relied on, and it is resolved
    /// to full segments through _glAcctData when needed.
    /// </summary>
    [ObservableProperty]
    private GLAccts _creditAcct = new();
    [ObservableProperty]
    private AccountControlSettings _accountControlSet;
    [ObservableProperty]
    private FilterSettings _creditFilteredSettings;
    /// <summary>
    /// Comma-separated Acct3 values to leave out of the spread; whitespace is stripped, and at most
    /// 21 entries (Exclude0 to Exclude20) are persisted.
    /// </summary>
    [ObservableProperty]
    private string _acct3ExclusionString;

    /// <summary>
    /// Set whenever the journal description changes, so an end-date change no longer overwrites
    /// text the user typed.
    /// </summary>
    private bool _userModifiedDescription;

    /// <summary>
    /// May be null; OnLoadedAsync closes the window in that case, so later methods can rely on it
    /// being present.
    /// </summary>
    private readonly GlAcctData? _glAcctData;


    /// <summary>
    /// Used by the logging constructor through this(); sets the filter the credit account picker
    /// uses.
    /// </summary>
    public FringeBenefitSpreadViewModel()
    {
        CreditFilteredSettings = new FilterSettings
        {
            ValidAccountTypes = "X",
            ExcludeRetired = true
        };
    }

    /// <summary>
    /// Range filter applied to each loaded earnings row. Comparisons are ordinal and
    /// case-insensitive, so they are lexical rather than numeric: with bounds "100" to "199", Acct3
    /// "150" passes but "2" fails because "2" sorts after "199". Acct3 is always checked, while
    /// Acct4 to Acct6 are checked only when their bound is non-empty.
    /// </summary>
    private bool CheckAcctRanges(GLTrans trans)
    {
        // A low bound greater than the row's segment rejects the row; a high bound less than it
        // rejects the row. Equal values pass on both sides.
        if (String.Compare(LowAcct3, trans.Acct3, StringComparison.OrdinalIgnoreCase) > 0)
            return false;
        if (String.Compare(HighAcct3, trans.Acct3, StringComparison.OrdinalIgnoreCase) < 0)
            return false;
        // An empty bound means no limit on that side for this segment.
        if (!String.IsNullOrEmpty(LowAcct4) && String.Compare(LowAcct4, trans.Acct4, StringComparison.OrdinalIgnoreCase) > 0)
            return false;
        if (!String.IsNullOrEmpty(HighAcct4) && String.Compare(HighAcct4, trans.Acct4, StringComparison.OrdinalIgnoreCase) < 0)
            return false;
        if (!String.IsNullOrEmpty(LowAcct5) && String.Compare(LowAcct5, trans.Acct5, StringComparison.OrdinalIgnoreCase) > 0)
            return false;
        if (!String.IsNullOrEmpty(HighAcct5) && String.Compare(HighAcct5, trans.Acct5, StringComparison.OrdinalIgnoreCase) < 0)
            return false;
        if (!String.IsNullOrEmpty(LowAcct6) && String.Compare(LowAcct6, trans.Acct6, StringComparison.OrdinalIgnoreCase) > 0)
            return false;
        if (!String.IsNullOrEmpty(HighAcct6) && String.Compare(HighAcct6, trans.Acct6, StringComparison.OrdinalIgnoreCase) < 0)
            return false;

        return true;
    }

    /// <summary>
    /// Looks up the journal number of an FB entry with the given effective date whose Acct1 matches
    /// the credit account. A null result is treated by the caller as "no existing journal".
    /// </summary>
    private async Task<int?> FindExistingFb(DateTime effDate)
    {
        // Falls back to "201" when the credit account cannot be resolved.
        string creditAcct1 = _glAcctData?.GetGlAcctsFromId(CreditAcct.AutoIncrementID)?.Acct1 ?? "201";

        // The account value has single quotes doubled before being embedded in the SQL, and the
        // date is formatted with the sortable "s" pattern.
        string sqlStmt = $"SELECT TOP 1 JrnlNbr " +
                         $"FROM {nameof(GLTrans)} " +
                         $"WHERE SOE IN ('FB')" +
                         $" AND Acct1 = '{creditAcct1.Replace("'", "''")}'" +
                         $" AND EffDate = '{effDate:s}'";

        return await WahooConnection.ExecuteScalerAsync<int?>(sqlStmt);
    }

    /// <summary>
    /// Turns the exclusion text into entries. All whitespace is removed, including whitespace
    /// inside an entry, and then the text is split on commas. For example, "A1, b2 ,C 3" becomes
    /// "A1,b2,C3" and then ["A1","b2","C3"].
    /// </summary>
    private static string[] GetExclusionArray(string exclusionString)
    {
        //remove whitespace if any
        string preppedString = string.Empty;
        foreach (var c in exclusionString)
        {
            if (Char.IsWhiteSpace(c))
            {
                continue;
            }
            // Only non-whitespace characters are appended.
            preppedString += c;
        }
        
        // Split comma separated list  
        return preppedString.Split(',');
    }

    /// <summary>
    /// Fills _filteredTrans for the calculation. It resolves the credit account, reads grouped
    /// earnings for the date range, then applies the segment ranges and the Acct3 exclusions. If
    /// the account is missing or the query fails, it shows a message and leaves _filteredTrans as
    /// it was.
    /// </summary>
    private async Task LoadGlTrans()
    {
        ShowBusy("Loading Fringe Benefit Spread earnings.");
        try
        {
            // Both halves of the query filter on the credit account's Acct1, and the second half
            // also uses its Acct2, so the account must resolve first.
            GLAccts? glAccount = _glAcctData?.GetGlAcctsFromId(CreditAcct.AutoIncrementID);
            if (glAccount == null)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Could not find entered credit account.", "Credit Account Not Found");
                return; 
            }
            // Null segments become empty text and single quotes are doubled before the values go
            // into the SQL.
            string safeAcct1 = (glAccount.Acct1 ?? string.Empty).Replace("'", "''");
            string safeAcct2 = (glAccount.Acct2 ?? string.Empty).Replace("'", "''");
            // Two grouped selects are joined with UNION ALL. The first takes taxable PR/PR rows
            // with Acct2 '0'; the second takes LBR rows under the credit account's Acct2. Segments
            // 3 to 8 are trimmed and upper-cased so the range and exclusion checks compare
            // normalized text. Amounts are summed per account combination.
            string sqlGlTransStmt = $"SELECT Acct1, Acct2," +
                                    $"LTRIM(RTRIM(UPPER(Acct3))) AS Acct3, " +
                                    $"LTRIM(RTRIM(UPPER(Acct4))) AS Acct4, " +
                                    $"LTRIM(RTRIM(UPPER(Acct5))) AS Acct5, " +
                                    $"LTRIM(RTRIM(UPPER(Acct6))) AS Acct6, " +
                                    $"LTRIM(RTRIM(UPPER(Acct7))) AS Acct7, " +
                                    $"LTRIM(RTRIM(UPPER(Acct8))) AS Acct8, SOE, SOEType, SUM(Amount) AS Amount " +
                                    $"FROM {nameof(GLTrans)} " +
                                    // grab first the employee totals from HR
                                    $"WHERE Acct1 = '{safeAcct1}' AND Acct2 = '0' " +
                                    $"AND EffDate BETWEEN '{StartDate:s}' AND '{EndDate:s}' " + 
                                    $"AND SOE = 'PR' AND SOEType = 'PR' And Taxable = 1 " +
                                    $"GROUP BY Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8, SOE, SOEType " +
                                    // then employee accounts from Payroll
                                    $"UNION ALL " +
                                    $"SELECT Acct1, Acct2, LTRIM(RTRIM(UPPER(Acct3))) AS Acct3, " +
                                    $"LTRIM(RTRIM(UPPER(Acct4))) AS Acct4, " +
                                    $"LTRIM(RTRIM(UPPER(Acct5))) AS Acct5, " +
                                    $"LTRIM(RTRIM(UPPER(Acct6))) AS Acct6, " +
                                    $"LTRIM(RTRIM(UPPER(Acct7))) AS Acct7, " +
                                    $"LTRIM(RTRIM(UPPER(Acct8))) AS Acct8, SOE, SOEType, SUM(Amount) AS Amount " +
                                    $"FROM {nameof(GLTrans)} " +
                                    $"WHERE Acct1 = '{safeAcct1}' AND Acct2 = '{safeAcct2}' " +
                                    $"AND EffDate BETWEEN '{StartDate:s}' AND '{EndDate:s}' " +
                                    $"AND SOE IN ('LBR') " +
                                    $"GROUP BY Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8, SOE, SOEType " +
                                    $"ORDER BY Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8";
            // Replaces the table's rows with the query results.
            await _glTransTable.PrepareWahooQueryAndReadResults(sqlGlTransStmt);
            // CheckAcctRanges keeps only rows within every entered segment range.
            _filteredTrans = _glTransTable.Rows
                .Where(CheckAcctRanges)
                .ToWahooObservableCollection();

            // Exclusions are applied only when text is present, because GetExclusionArray on empty
            // text yields a single empty entry.
            if (!String.IsNullOrEmpty(Acct3ExclusionString))
            {
                string[] excludeArray = GetExclusionArray(Acct3ExclusionString);
                // The match ignores case, so an exclusion entry matches the upper-cased Acct3
                // whenever it is typed in full.
                _filteredTrans = _filteredTrans
                    .Where(rw => !excludeArray.Contains(rw.Acct3, StringComparer.OrdinalIgnoreCase))
                    .ToWahooObservableCollection();
            }

            HideBusy(false);
        }
        catch (Exception exception)
        {
            HideBusy();
            _logger?.LogError(exception,"There was an issue loading the Fringe Benefit Spread earnings.");
            WpfMessageBox.Show(WpfWindow, "There was an issue loading the Fringe Benefit Spread earnings.", "Fringe Benefit Spread Earnings Load Error", exception:exception);
        }
    }

    /// <summary>
    /// Restores the previous run's parameters from the "FringeSpread" named-pair section. Key
    /// lookups are exact and case-sensitive. Values that fail to parse leave the current percent
    /// and dates unchanged, while missing account bounds become null.
    /// </summary>
    private async Task LoadPreviousFringeValues()
    {
        try
        {
            ShowBusy("Loading previous Fringe Benefit Spread parameters");

            // load most recent fringe percent and dates and set to the values to fill on the screen by default
            using var fringePairTable = await NamedPairController.GetSection("FringeSpread", WahooConnection);
            // Reads the value SetFringeValues stored as text; TryParse guards against missing or
            // malformed entries.
            if (decimal.TryParse(fringePairTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals("FringePct"))?.NPValue, out var fringePercent))
            {
                FringePercent = fringePercent;
            }
            if (DateTime.TryParse(fringePairTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals("YearStartDate"))?.NPValue, out var yearStartDate))
            {
                StartDate = yearStartDate;
            }
            if (DateTime.TryParse(fringePairTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals("EffDate"))?.NPValue, out var effDate))
            {
                EndDate = effDate;
            }
            // The bounds are assigned directly, so a missing key clears that bound.
            LowAcct3 = fringePairTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals("LowAcct3"))?.NPValue;
            LowAcct4 = fringePairTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals("LowAcct4"))?.NPValue;
            LowAcct5 = fringePairTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals("LowAcct5"))?.NPValue;
            LowAcct6 = fringePairTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals("LowAcct6"))?.NPValue;
            HighAcct3 = fringePairTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals("HighAcct3"))?.NPValue;
            HighAcct4 = fringePairTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals("HighAcct4"))?.NPValue;
            HighAcct5 = fringePairTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals("HighAcct5"))?.NPValue;
            HighAcct6 = fringePairTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals("HighAcct6"))?.NPValue;
            Acct3ExclusionString = string.Empty;
            // Rebuilds the comma-separated exclusion text from up to 21 numbered keys, skipping
            // empty ones. For example, Exclude0="A", Exclude1="", Exclude2="C" gives "A, C".
            for (int index = 0; index <= 20; index++)
            {
                string? exclusionValue = fringePairTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals($"Exclude{index}"))?.NPValue;
                if (!String.IsNullOrEmpty(exclusionValue))
                {
                    if (string.IsNullOrEmpty(Acct3ExclusionString))
                    {
                        Acct3ExclusionString = exclusionValue;
                    }
                    else
                    {
                        Acct3ExclusionString = Acct3ExclusionString + ", " + exclusionValue;
                    }
                }
            }

            // The stored value is the seven credit account segments joined with '+', as written by
            // SetFringeValues.
            string? creditAccount = fringePairTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals("CreditAcct"))?.NPValue;
            if (creditAccount is not null)
            {
                // Indexes 0 to 6 are read below, so seven segments are expected.
                string[] acctSegments = creditAccount.Split('+');
                GLAccts loadAcct = new GLAccts();

                // look for the account Id
                int? acctId = _glAcctData?.GetAccountId(acctSegments[0],
                    acctSegments[1], acctSegments[2], acctSegments[3],
                    acctSegments[4], acctSegments[5], acctSegments[6], string.Empty);
                // The segments are copied only when the account id is found; otherwise the
                // selection is replaced by a blank account.
                if (acctId.HasValue)
                {
                    loadAcct.AutoIncrementID = acctId.Value;
                    loadAcct.Acct1 = acctSegments[0];
                    loadAcct.Acct2 = acctSegments[1];
                    loadAcct.Acct3 = acctSegments[2];
                    loadAcct.Acct4 = acctSegments[3];
                    loadAcct.Acct5 = acctSegments[4];
                    loadAcct.Acct6 = acctSegments[5];
                    loadAcct.Acct7 = acctSegments[6];
                }

                CreditAcct = loadAcct;
            }
            HideBusy(false);
        }
        catch (Exception exception)
        {
            HideBusy();
            _logger?.LogError(exception,"There was an issue loading previous Fringe Benefit Spread parameters.");
            WpfMessageBox.Show(WpfWindow, "There was an issue loading previous Fringe Benefit Spread parameters.", "Fringe Benefit Spread Parameters Load Error", exception:exception);
        }
    }
    /// <summary>
    /// Saves the entered parameters to the "FringeSpread" named pairs so LoadPreviousFringeValues
    /// can restore them next time. It is called only after a successful post.
    /// </summary>
    private async Task SetFringeValues()
    {
        try
        {
            ShowBusy("Saving entered Fringe Benefit Spread parameters.");

            // save fringe percent and dates to the values to fill on the screen by default
            string fringePercent = FringePercent.ToString();
            if (!String.IsNullOrEmpty(fringePercent))
            {
                await NamedPairController.SetValue("FringeSpread", "FringePct", fringePercent, WahooConnection);
            }

            // Dates are stored with the default ToString format and read back with
            // DateTime.TryParse.
            string? rowValue = StartDate.ToString();
            if (!String.IsNullOrEmpty(rowValue))
            {
                await NamedPairController.SetValue("FringeSpread", "YearStartDate", rowValue, WahooConnection);
            }

            rowValue = EndDate.ToString();
            if (!String.IsNullOrEmpty(rowValue))
            {
                await NamedPairController.SetValue("FringeSpread", "EffDate", rowValue, WahooConnection);
            }

            // Account bounds are always written, with empty text for null, so clearing a bound
            // clears it in storage too.
            await NamedPairController.SetValue("FringeSpread", "LowAcct3", LowAcct3??string.Empty, WahooConnection);
            await NamedPairController.SetValue("FringeSpread", "LowAcct4", LowAcct4??string.Empty, WahooConnection);
            await NamedPairController.SetValue("FringeSpread", "LowAcct5", LowAcct5??string.Empty, WahooConnection);
            await NamedPairController.SetValue("FringeSpread", "LowAcct6", LowAcct6??string.Empty, WahooConnection);
            await NamedPairController.SetValue("FringeSpread", "HighAcct3", HighAcct3??string.Empty, WahooConnection);
            await NamedPairController.SetValue("FringeSpread", "HighAcct4", HighAcct4??string.Empty, WahooConnection);
            await NamedPairController.SetValue("FringeSpread", "HighAcct5", HighAcct5??string.Empty, WahooConnection);
            await NamedPairController.SetValue("FringeSpread", "HighAcct6", HighAcct6??string.Empty, WahooConnection);

            // break the exclusion array down into separate exclude values
            int index;
            // Writes one key per exclusion entry, then blanks the remaining keys up to Exclude20
            // so entries from an earlier, longer list cannot reappear on reload.
            if (!String.IsNullOrEmpty(Acct3ExclusionString))
            {
                string[] excludeArray = GetExclusionArray(Acct3ExclusionString);
                index = 0;
                foreach (string value in excludeArray)
                {
                    // index is advanced after each write, so the break after the Exclude20 write
                    // caps storage at 21 entries; extra entries are dropped.
                    await NamedPairController.SetValue("FringeSpread", $"Exclude{index++}", value,WahooConnection);
                    if (index > 20)
                        break;
                }
                // clear exclusions left over from a longer earlier list
                for (; index <= 20; index++)
                {
                    await NamedPairController.SetValue("FringeSpread", $"Exclude{index}", string.Empty, WahooConnection);
                }
            }
            else
            {
                // With no exclusion text, all 21 keys are blanked.
                for (index=0; index <= 20; index++)
                {
                    await NamedPairController.SetValue("FringeSpread", $"Exclude{index}", string.Empty, WahooConnection);
                }
            }

            // The credit account is stored as its seven segments rather than its id; an unresolved
            // account stores empty text.
            GLAccts? glAccount = _glAcctData?.GetGlAcctsFromId(CreditAcct.AutoIncrementID);
            if (glAccount != null)
            {
                string acctValue = $"{glAccount.Acct1}+{glAccount.Acct2}+{glAccount.Acct3}+{glAccount.Acct4}+{glAccount.Acct5}+{glAccount.Acct6}+{glAccount.Acct7}";
                await NamedPairController.SetValue("FringeSpread", $"CreditAcct", acctValue, WahooConnection);
            }
            else
            {
                await NamedPairController.SetValue("FringeSpread", $"CreditAcct", string.Empty, WahooConnection);
            }

            HideBusy(false);
        }
        catch (Exception exception)
        {
            HideBusy();
            _logger?.LogError(exception,"There was an issue saving the entered Fringe Benefit Spread parameters for future calculations.");
            WpfMessageBox.Show(WpfWindow, "There was an issue saving the entered Fringe Benefit Spread parameters for future calculations.", "Fringe Benefit Spread Parameters Save Error", exception:exception);
        }
    }

    /// <summary>
    /// Checks every input the calculation needs, in order, and stops at the first failure with a
    /// warning. Each failure path hides the busy indicator itself. It returns true only when every
    /// check passes, and false on any failure or exception.
    /// </summary>
    private bool ValidateInputs()
    {
        bool retVal;
        try
        {
            ShowBusy("Validating entered values.");
            if (String.IsNullOrEmpty(JournalDescriptionString))
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Enter a Journal Description.", "Fringe Benefit Spread Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (!FringePercent.HasValue)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Enter a Fringe Percentage.", "Fringe Benefit Spread Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;

            }
            // Both dates must lie in the range that StaticCode.ValidateEffDate reports as InRange.
            if (!StartDate.HasValue || StaticCode.ValidateEffDate(StartDate.Value) != StaticCode.DateCheckResult.InRange)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Enter a Start Date within the current fiscal year.", "Fringe Benefit Spread Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (!EndDate.HasValue || StaticCode.ValidateEffDate(EndDate.Value) != StaticCode.DateCheckResult.InRange)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Enter an End Date within the current fiscal year.", "Fringe Benefit Spread Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // The order check runs only after both dates have passed the checks above.
            if (StartDate.HasValue && EndDate.HasValue
                                   && StartDate.Value > EndDate.Value)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Enter a Start Date earlier than the end date.", "Fringe Benefit Spread Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // The Acct3 range is mandatory and must not be inverted; ordinal, case-insensitive
            // comparison matches CheckAcctRanges.
            if (String.IsNullOrEmpty(LowAcct3) || String.IsNullOrEmpty(HighAcct3))
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "High and Low Acct3 must be filled in and the High Account 3 must be greater than or equal the Low Account 3.", "Fringe Benefit Spread Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (string.Compare(LowAcct3, HighAcct3, StringComparison.OrdinalIgnoreCase) > 0)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "The High Account 3 must be greater than or equal to the Low Account 3.", "Fringe Benefit Spread Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // For Acct4 to Acct6, entering either bound requires the other, and the pair must not
            // be inverted.
            if (!String.IsNullOrEmpty(LowAcct4) || !String.IsNullOrEmpty(HighAcct4))
            {
                if (String.IsNullOrEmpty(LowAcct4) || String.IsNullOrEmpty(HighAcct4))
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow, "When one of the Low Account 4 or High Account 4 is entered, the other must be as well.", "Fringe Benefit Spread Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                if (string.Compare(LowAcct4, HighAcct4, StringComparison.OrdinalIgnoreCase) > 0)
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow, "The High Account 4 must be greater than or equal to the low Account 4.", "Fringe Benefit Spread Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            if (!String.IsNullOrEmpty(LowAcct5) || !String.IsNullOrEmpty(HighAcct5))
            {
                if (String.IsNullOrEmpty(LowAcct5) || String.IsNullOrEmpty(HighAcct5))
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow, "When one of the Low Account 5 or High Account 5 is entered, the other must be as well.", "Fringe Benefit Spread Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                if (string.Compare(LowAcct5, HighAcct5, StringComparison.OrdinalIgnoreCase) > 0)
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow, "The High Account 5 must be greater than or equal to the low Account 5.", "Fringe Benefit Spread Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            if (!String.IsNullOrEmpty(LowAcct6) || !String.IsNullOrEmpty(HighAcct6))
            {
                if (String.IsNullOrEmpty(LowAcct6) || String.IsNullOrEmpty(HighAcct6))
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow, "When one of the Low Account 6 or High Account 6 is entered, the other must be as well.", "Fringe Benefit Spread Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                if (string.Compare(LowAcct6, HighAcct6, StringComparison.OrdinalIgnoreCase) > 0)
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow, "The High Account 6 must be greater than or equal to the low Account 6.", "Fringe Benefit Spread Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            // An id of 0 means no credit account has been chosen.
            if (CreditAcct.AutoIncrementID == 0)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Select a valid Credit Account.", "Fringe Benefit Spread Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            HideBusy(false);
            retVal = true;
        }
        catch (Exception exception)
        {
            HideBusy();
            _logger?.LogError(exception, "There was an issue validating the entered Fringe Benefit Spread parameters.");
            WpfMessageBox.Show(WpfWindow, "There was an issue validating the entered Fringe Benefit Spread parameters.",
                "Fringe Benefit Spread Validation Error", exception: exception);
            retVal = false;
        }

        return retVal;
    }
    /// <summary>
    /// Generates a command for the view. The flow is: validate, detect an existing FB journal for
    /// the end date, confirm with the user, load earnings, build the debit lines and one credit
    /// line, lock the journal, then delete and insert rows in one transaction. After commit it
    /// unlocks, saves parameters and closes the window.
    /// </summary>
    [RelayCommand]
    private async Task CalculateFringeSpreadAsync()
    {
        // Stays 0 until a transaction is started; the catch block aborts only when a transaction
        // was actually opened.
        int transId = 0;
        // The running total of rounded debit amounts, negated for the credit line so the journal
        // nets to zero.
        decimal tranSum = 0;
        ShowBusy("Calculating Fringe Benefit Spread");
        bool inputsValid = ValidateInputs();
        if (!inputsValid)
            return;

        // EndDate has been validated, so this is the end date; the same date becomes EffDate of
        // every new line.
        int? existingJournal = await FindExistingFb(EndDate ?? DateTime.Now);
        if (existingJournal.HasValue)
        {
            // Yes keeps existingJournal, so that journal's FB rows are replaced under the same
            // number. No clears it, so a new number is taken and the old journal stays. Cancel
            // stops the run, and Cancel is also the default result.
            switch (WpfMessageBox.Show(WpfWindow,
                        $"The Fringe Percentage will be spread on Labor (SOE PR and LBR) expense " +
                        $"between the accounts specified using the percent: {FringePercent}%." +
                        $"{Environment.NewLine}There is an FB journal {existingJournal} with the same End Date." +
                        $"{Environment.NewLine}{Environment.NewLine}\tYes\t- Will overwrite journal {existingJournal}." +
                        $"{Environment.NewLine}{Environment.NewLine}\tNo\t- Will create a new journal and not remove journal {existingJournal}." +
                        $"{Environment.NewLine}{Environment.NewLine}\tCancel\t- Will not do any calculation.",
                        "Confirm Fringe Benefit Overwrite", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel))
            {
                case MessageBoxResult.Cancel:
                    HideBusy();
                    return;
                case MessageBoxResult.Yes:
                    break;
                case MessageBoxResult.No:
                    existingJournal = null;
                    break;
            }
        }
        else
        {
            // With no existing journal, the user still confirms before any data is loaded or
            // written.
            if (WpfMessageBox.Show(WpfWindow, $"The Fringe Percentage will be spread on Labor (SOE PR and LBR) expense " +
                                              $"between the accounts specified using the percent: {FringePercent}%.",
                    "Confirm Fringe Benefit Spread Calculation", MessageBoxButton.OKCancel
                    , MessageBoxImage.Information, MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
            {
                HideBusy();
                return;
            }
        }
        // start this off to load and create the trans
        await LoadGlTrans();
        // make sure we have a list
        if (_filteredTrans.Count == 0)
        {
            //turn off busy indicator
            HideBusy();
            WpfMessageBox.Show(WpfWindow, "No earnings were found with the selected Account ranges and exclusions.", "No Earnings Found", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
            return;
        }

        List<GLTrans> newEntries = new List<GLTrans>();
        // Debit lines are numbered from 1, and the credit line takes the next number after the
        // last debit.
        int fbTransLine = 1;
        JournalLock? journalStatus = null;

        try
        {
            // go through and start creating the new trans
            foreach (GLTrans trans in _filteredTrans)
            {
                // fringe percentage in the control is displayed as 25         (if filling in in document, not decimal)
                // adjust that to be .25 to correctly divide by 100 by user
                const int defaultMaxPercent = 100;
                // Example: Amount 1234.56 with percent 25 gives 1234.56 * 0.25 = 308.64.
                // FringePercent is validated non-null, so the ?? 0 fallback is not reached here.
                decimal tranAmount = (trans.Amount * (FringePercent / defaultMaxPercent)) ?? 0;
                // Rounded to cents with halves away from zero: Amount 2.50 at 5% gives 0.125,
                // which rounds to 0.13.
                decimal roundedAmount = Math.Round(tranAmount, 2, MidpointRounding.AwayFromZero);
                // Rounded amounts are summed before the zero check; zeros add nothing, so the
                // credit equals the negated sum of the debit lines that are written.
                tranSum += roundedAmount;
            
                // ignore if we're going to create a 0 amount
                if (roundedAmount == 0)
                    continue;
            
                // Each debit line copies the earning row's segments; EffDate is the end date and
                // ExtraDate1 is the start date.
                GLTrans newTrans = new()
                {
                    Acct1 = trans.Acct1,
                    Acct2 = trans.Acct2,
                    Acct3 = trans.Acct3,
                    Acct4 = trans.Acct4,
                    Acct5 = trans.Acct5,
                    Acct6 = trans.Acct6,
                    Acct7 = trans.Acct7,
                    Acct8 = trans.Acct8,
                    Description = "FringeSpread",
                    SOE = "FB",
                    SOEType = "DB",
                    Amount = roundedAmount,
                    EffDate = EndDate ?? DateTime.Now,
                    PostDate = DateTime.Now,
                    ExtraDate1 = StartDate ?? DateTime.Now,
                    PostBy = StaticData.GaltezaUserName,
                    JrnlLine = fbTransLine++
                };
                newEntries.Add(newTrans);
            }

            // get the credit segments
            GLAccts? creditAcctSegments = _glAcctData?.GetGlAcctsFromId(CreditAcct.AutoIncrementID);
            // The credit account is resolved again here; if it is missing, no journal number is
            // taken and nothing is written.
            if (creditAcctSegments == null)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Could not find entered Credit Account.", "Credit Account Not Found");
                return;
            }
            // finish by adding credit trans to the credits
            GLTrans creditTran = new()
            {
                Acct1 = creditAcctSegments.Acct1,
                Acct2 = creditAcctSegments.Acct2,
                Acct3 = creditAcctSegments.Acct3,
                Acct4 = creditAcctSegments.Acct4,
                Acct5 = creditAcctSegments.Acct5,
                Acct6 = creditAcctSegments.Acct6,
                Acct7 = creditAcctSegments.Acct7,
                Acct8 = creditAcctSegments.Acct8,
                Description = "FringeSpread",
                SOE = "FB",
                SOEType = "CR",
                Amount = tranSum*-1,
                EffDate = EndDate ?? DateTime.Now,
                PostDate = DateTime.Now,
                ExtraDate1 = StartDate ?? DateTime.Now,
                PostBy = StaticData.GaltezaUserName,
                JrnlLine = fbTransLine
            };
            // The credit line has SOEType "CR" and Amount equal to -tranSum, so the debits and the
            // credit net to zero.
            newEntries.Add(creditTran);


            // Reuses the existing journal number on overwrite; otherwise takes the next FB number
            // from CogMsdbHelpers.
            int fbJournalNbr = existingJournal ??
                               await CogMsdbHelpers.GetNextJrnlNbrUpdateLocked(WahooConnection, "FB");

            // The lock is taken before the transaction starts, so a journal in use stops the run
            // before any rows change.
            journalStatus = new JournalLock(WahooConnection, WpfWindow, Galteza.Data.Tables.MenuId.ManualJournal);
            var (lockStatus, _) = await journalStatus.LockAsync("FB", fbJournalNbr);
            if (!lockStatus)
            {
                WpfMessageBox.Show(WpfWindow, $"Journal {fbJournalNbr} is currently in use" +
                                              $"{Environment.NewLine}" +
                                              $"Unable to create journal. Canceling calculation.",
                    "Journal in Use", MessageBoxButton.OK, MessageBoxImage.Error);
                // This return is inside the try, so the finally block still hides the busy
                // indicator.
                HideBusy(false);
                return;
            }

            // create the journal here
            transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Start);

            // if re-writing the journal then delete all the entries
            if (existingJournal.HasValue)
            {
                // Selects all FB rows of the journal being overwritten, read within the same
                // transaction, so they can be marked for deletion.
                string glAcctTransSql = $"SELECT * FROM {nameof(GLTrans)} " +
                                        $"WHERE SOE IN ('FB')" +
                                        $" AND JrnlNbr = {existingJournal}";
                // Reading replaces the rows left in the table from its empty priming query.
                await _updateTransTable.PrepareWahooQueryAndReadResults(glAcctTransSql, transId);
                // Marks the old rows deleted; they are removed in the same UpdateAsync call that
                // inserts the new ones.
                _updateTransTable.DeleteRows(_updateTransTable.Rows);
            }
            
            foreach (GLTrans record in newEntries)
            {
                // usually the jrnl number doesn't get set until the update phase when using a journal transaction
                // but for this journal we don't have a readily available EffDate + JrnlLine combo anymore that get's reset 
                record.WahooModified = WahooRecordStatus.Inserted;
                record.JrnlNbr = fbJournalNbr;
                _updateTransTable.Rows.Add(record);
            }

            // save the entries to be included in the transaction
            await _updateTransTable.UpdateAsync(transId);

            // set the required descriptions table entry if new
            if (!existingJournal.HasValue)
            {
                // A description row is added only for a new journal; an overwritten journal keeps
                // its existing description.
                JrnlDscr newDescription = _journalDescriptionTable.NewRow(true);
                newDescription.JrnlDescription = JournalDescriptionString;
                // modify this per the database journal number update time
                newDescription.JrnlNbr = fbJournalNbr;
                newDescription.SOE = "FB";
                await _journalDescriptionTable.UpdateAsync(transId);
            }
            
            // close the transaction and release resources
            await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
            // Unlocked only after commit, so no one else can take the journal while its rows are
            // being replaced.
            await journalStatus.UnlockAsync();

            // Parameters are saved only after a successful post; a failure while saving shows its
            // own message.
            await SetFringeValues(); 
            
            // let the user know it's successful
            WpfMessageBox.Show(WpfWindow,
                $"Created {newEntries.Count} entries on Journal FB: {fbJournalNbr}.{Environment.NewLine}" +
                $"Fringe Benefits Spread will close now.",
                "Fringe Benefit Spread Calculated", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None);
            // return to the calling window
            WpfWindow.Close();
        }
        catch (Exception exception)
        {
            // Rolls back any open transaction before releasing the lock.
            if (transId != 0)
            {
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Abort);
            }

            if (journalStatus != null)
            {
                await journalStatus.UnlockAsync();
            }
            
            _logger?.LogError(exception, "There was an issue calculating the Fringe Benefit Spread.");
            WpfMessageBox.Show(WpfWindow, "There was an issue calculating the Fringe Benefit Spread.",
                "Fringe Benefit Spread Calculation Error", exception: exception);
        }
        finally
        {
            // Runs on every path inside the try, including the early returns.
            HideBusy();
        }
    }

    /// <summary>
    /// Window load sequence. It requires GL account data and closes the window if there is none. It
    /// loads that data, restores the previous parameters, defaults the dates from the fiscal year
    /// and primes the tables used for posting. Any failure closes the window after showing the
    /// error.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        ShowBusy("Loading Fringe Benefit Spread");

        try
        {
            await base.OnLoadedAsync(passed);

            // Every later step, including restoring the credit account, depends on this data, so
            // the window closes immediately without it.
            if (_glAcctData == null)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "No GL Accounts data found. Window unable to open.", "GL Accounts Not Found", MessageBoxButton.OK, MessageBoxImage.Warning);
                IsLoadedCompleted = true;
                WpfWindow.Close();
                return;
            }
            // preformed because when opening for the first time the launcher closes the init window
            // which stops the async loading of initial data, which then stops the form from ever loading
            await _glAcctData.LoadDataAsync(WahooConnection);

            // set default drop downs
            AccountControlSet = _glAcctData?.AccountCtrlSettings;
            
            // Must run after the account data has loaded, because restoring the credit account
            // looks up its id in _glAcctData.
            await LoadPreviousFringeValues();

            // see if the start and end date need to be defaulted.
            if (StaticData.SysFiscalYearStartDate.HasValue)
            {
                // Dates that are missing or outside the valid range are replaced: the start date
                // by the fiscal year start, and the end date by the day before the next fiscal
                // year start.
                DateTime fyStartDate = StaticData.SysFiscalYearStartDate.Value;

                if (!StartDate.HasValue || StaticCode.ValidateEffDate(StartDate.Value) != StaticCode.DateCheckResult.InRange)
                {
                    StartDate = StaticData.SysFiscalYearStartDate;
                }
                if (!EndDate.HasValue || StaticCode.ValidateEffDate(EndDate.Value) != StaticCode.DateCheckResult.InRange)
                {
                    // Example: a fiscal year starting on July 1 gives an end date of June 30 the
                    // following year.
                    DateTime dtEffDate = fyStartDate.AddYears(1).AddDays(-1);
                    EndDate = dtEffDate;
                }
                StartDate = StaticData.SysFiscalYearStartDate;
            }

            WahooTableConfiguration(_glTransTable);

            WahooTableConfiguration(_journalDescriptionTable);

            // The query matches no rows, giving a table with the right shape for NewRow when a new
            // journal is posted.
            await _journalDescriptionTable.PrepareWahooQueryOnly($"SELECT * FROM {nameof(JrnlDscr)} WHERE JrnlDscrId=-1");
            
            WahooTableConfiguration(_updateTransTable);
            // set up the table as valid, but with no results
            await _updateTransTable.PrepareWahooQueryAndReadResults($"select * from {nameof(GLTrans)} where TransactionId=-1");

            // The default description uses the end date as MM/dd/yyyy.
            JournalDescriptionString = $"Fringe Spread {EndDate:MM/dd/yyyy}";

            HideBusy();
        }
        catch (Exception exception)
        {
            HideBusy();
            _logger?.LogError(exception, "Unable to load Fringe Benefits Spread.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Fringe Benefits Spread.", "Load Error", exception: exception);
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }

    /// <summary>
    /// Generated change hook: any change to the description, whether by the user or by code, sets
    /// the flag.
    /// </summary>
    partial void OnJournalDescriptionStringChanged(string value)
    {
        _userModifiedDescription = true;
    }

    /// <summary>
    /// Keeps the default description in step with the end date until the description has been
    /// changed by other means.
    /// </summary>
    partial void OnEndDateChanged(DateTime? value)
    {
        if (_userModifiedDescription) return;

        JournalDescriptionString = $"Fringe Spread {value:MM/dd/yyyy}";
        // Setting JournalDescriptionString above fires OnJournalDescriptionStringChanged, which
        // sets the flag; this resets it, so later end-date changes keep updating the default text.
        _userModifiedDescription = false;
    }
}
