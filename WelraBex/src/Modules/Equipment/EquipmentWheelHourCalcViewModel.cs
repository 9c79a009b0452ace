/*
 * Spreads tire expense across the equipment that uses each tire, in proportion to wheel hours, and
 * posts the result as an EWH general ledger journal. OnLoadedAsync loads the GL account data, and
 * the calculate command reads that data later to find the parent Direct Equipment Expense account.
 * The command checks its inputs and reads prior EWH journals, tire assignments, equipment hours
 * and tire expense. It then deletes EWH rows in the fiscal year up to the effective date and
 * writes equipment debits plus one offsetting credit per tire. EffDate and JournalDescription are
 * linked, so picking a date refreshes the description until it is edited some other way.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;

namespace WelraBex.Modules.Equipment;

public partial class EquipmentWheelHourCalcViewModel : GaltezaBaseViewModel
{
    
    /// <summary>
    /// Effective date for the calculation. Both the hours and expense queries run from the fiscal
    /// year start up to this date, and it is stamped on every generated transaction.
    /// </summary>
    [ObservableProperty]
    public partial DateTime EffDate { get; set; }

    /// <summary>
    /// Journal text written to the EWH journal. The command refuses to run while it is empty.
    /// </summary>
    [ObservableProperty]
    public partial string JournalDescription { get; set; } = string.Empty;
    
    /// <summary>
    /// PostBy value stamped on every transaction this view model generates.
    /// </summary>
    private const string EwhPostBy = "EquWheelHour";
    
    /// <summary>
    /// True once JournalDescription has changed in any way other than OnEffDateChanged's own
    /// update. While true, date changes no longer overwrite the description.
    /// </summary>
    private bool _didChangeJournalDescription;
    private readonly GlAcctData _glAcctData;
    private readonly ILogger<EquipmentWheelHourCalcViewModel> _logger;
    
    /// <summary>
    /// Chains to the parameterless constructor first, so the default EffDate and description are
    /// set before the dependencies are stored.
    /// </summary>
    public EquipmentWheelHourCalcViewModel(GlAcctData glAcctData, ILogger<EquipmentWheelHourCalcViewModel> logger) : this()
    {
        _glAcctData = glAcctData;
        _logger = logger;
    }
    
    /// <summary>
    /// Without dependencies _glAcctData stays null and CalculateEquWheelHoursAsync returns at once.
    /// </summary>
    public EquipmentWheelHourCalcViewModel()
    {
        // Default to last possible day of fiscal year
        var fyEndDate = StaticData.SysFiscalYearStartDate.GetValueOrDefault().AddYears(1).AddDays(-1);
        // For example, a start date on the first of a month gives the day before that day one year
        // later. With no fiscal year start, GetValueOrDefault uses DateTime.MinValue. Setting
        // EffDate here fires OnEffDateChanged, which fills in the default description.
        EffDate = fyEndDate.Date;
    }
    
    [RelayCommand]
    private async Task CalculateEquWheelHoursAsync()
    {
        // A missing GL account source would make the DEE lookup below impossible, so the command
        // quietly does nothing.
        if (_glAcctData == null) return;
        
        var dateCheck = StaticCode.ValidateEffDate(EffDate);
        // Three different ValidateEffDate results are rejected, and all of them show the same
        // message.
        if (dateCheck is StaticCode.DateCheckResult.BeforeFiscalYear
            or StaticCode.DateCheckResult.BeforeLastReconciliation
            or StaticCode.DateCheckResult.Error)
        {
            WpfMessageBox.Show(
                WpfWindow,
                "The effective date must be on or after the current fiscal year start date.",
                "Effective Date Too Low",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
            return;
        }
        
        if (string.IsNullOrEmpty(JournalDescription))
        {
            WpfMessageBox.Show(
                WpfWindow,
                "The description for the Equipment Wheel Hour journal cannot be empty.",
                "Empty Journal Description",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
            return;
        }

        var equAcctLevel = AppSettings.SysEquipmentLevel;
        // Levels 1 to 4 of every generated account are copied from the level 4 DEE parent, so the
        // equipment/tire segment must be level 5 or deeper.
        if (equAcctLevel < 5)
        {
            WpfMessageBox.Show(
                WpfWindow,
                "The equipment account level must be at least 5.",
                "Equipment Account Level Too Low",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
            return;
        }

        // Number of segments in use. It limits both the WHERE clause built below and the
        // zero-filling of the DEE account.
        var maxAcctLevel = AppSettings.SysNumberOfAccountLevelsUsed;
        
        try
        {
            // The finally block hides the busy indicator on every exit path, including the early
            // returns inside the try.
            ShowBusy("Calculating cost distribution");

            // Stays -1 when no EWH journal exists yet in the fiscal year. Otherwise it becomes the
            // highest journal number found, which is reloaded and reused below.
            var journalNbr = -1;
            using (var ewhJournalsTable = new WahooTable<GLTrans>())
            {
                WahooTableConfiguration(ewhJournalsTable);
                await ewhJournalsTable.PrepareWahooQueryAndReadResults(
                    $"SELECT DISTINCT JrnlNbr, EffDate FROM GLTrans " +
                    $"WHERE SOE = 'EWH' AND EffDate >= '{StaticData.SysFiscalYearStartDate:yyyyMMdd}'");

                // Once the later-journal check below passes, every EWH journal found is dated
                // within the DELETE range further down, so rerunning replaces them all.
                if (ewhJournalsTable.Rows.Count > 0)
                {
                    // Check for EWH journals after the effective date
                    if (ewhJournalsTable.Rows.Any(j => j.EffDate > EffDate.Date))
                    {
                        WpfMessageBox.Show(
                            WpfWindow,
                            "Equipment Wheel Hour Calculation has already been run after the effective date. Cannot continue.",
                            "Found Later Wheel Hour Journal",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        return;
                    }
                    
                    // The highest existing EWH journal number is reused, so a rerun rewrites that
                    // journal instead of adding another.
                    journalNbr = ewhJournalsTable.Rows.MaxBy(m => m.JrnlNbr)!.JrnlNbr;
                    var result = WpfMessageBox.Show(
                        WpfWindow,
                        "Equipment Wheel Hour Calculation has already been run for the current fiscal year." + Environment.NewLine +
                        "Running this calculation again will overwrite all previous EWH journals in the current fiscal year." + Environment.NewLine +
                        "Do you want to continue?",
                        WpfWindow.Title,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Information,
                        MessageBoxResult.No);
                    if (result != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                else
                {
                    var result = WpfMessageBox.Show(
                        WpfWindow,
                        "The Wheel Hour Calculation will be spread to a new Equipment Wheel Hour (EWH) journal.",
                        WpfWindow.Title,
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Information,
                        MessageBoxResult.Cancel);
                    if (result != MessageBoxResult.OK)
                    {
                        return;
                    }
                }
                
                // Get all equipment tires used
                using var equTiresTable = new WahooTable<EqwEquTires>();
                WahooTableConfiguration(equTiresTable);
                // Each row pairs a tire number with an equipment code and the quantity of that
                // tire on it. Rows with a null or zero quantity are excluded.
                await equTiresTable.PrepareWahooQueryAndReadResults(
                    "SELECT TireNbr, TireQty, equ.Code as EquNbr FROM EquTires as eqt " +
                    "inner join Equipmen as equ on eqt.Equid=equ.EquipmenId " +
                    "WHERE TireQty IS NOT NULL AND TireQty <> 0");

                if (equTiresTable.Rows.Count == 0)
                {
                    WpfMessageBox.Show(
                        WpfWindow,
                        "No tires were found for any equipment.",
                        "No Tires to Calculate",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                // Get all equipment hours from the effective date to the beginning of the fiscal year
                using var equHoursTable = new WahooTable<GLTrans>();
                WahooTableConfiguration(equHoursTable);
                // Sums the EQU-sourced Qty per equipment code over the fiscal year to date. Only
                // equipment that has at least one tire row is included.
                await equHoursTable.PrepareWahooQueryAndReadResults(
                    $"SELECT glt.EquNbr, SUM(COALESCE(glt.Qty, 0)) AS Qty FROM GLTrans AS glt " +
                    $"INNER JOIN (SELECT DISTINCT equ.Code AS EquNbr FROM EquTires AS eqt2 INNER JOIN Equipmen AS equ ON eqt2.EquId = equ.EquipmenId) AS eqt " +
                    $"ON glt.EquNbr = eqt.EquNbr " +
                    $"WHERE EffDate >= '{StaticData.SysFiscalYearStartDate:yyyyMMdd}' AND EffDate <= '{EffDate:yyyyMMdd}' " +
                    $"AND SOE = 'EQU' AND SOEType = 'EQU' " +
                    $"GROUP BY glt.EquNbr");

                if (equHoursTable.Rows.Count == 0)
                {
                    WpfMessageBox.Show(
                        WpfWindow,
                        "No hours were found for any equipment in the fiscal year.",
                        "No Equipment Hours",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }
                
                // Sum the equipment hours per equipment
                var totalEquHours = new Dictionary<string, decimal>(equHoursTable.Rows
                    .Where(equHours => !string.IsNullOrEmpty(equHours.EquNbr) && equHours.Qty.GetValueOrDefault() != 0)
                    .Select(equHours => KeyValuePair.Create(equHours.EquNbr!, equHours.Qty.GetValueOrDefault())), 
                    StringComparer.OrdinalIgnoreCase);

                // Get the default DEE account
                var defaultDeeAcct = _glAcctData.AccountTable.Rows.FirstOrDefault(fd =>
                    fd is not null && fd.Acct4 is not null && fd.Acct5 is null &&
                    string.Equals(fd.AcctContent, "DEE", StringComparison.OrdinalIgnoreCase)
                    );
                if (defaultDeeAcct is null)
                {
                    WpfMessageBox.Show(
                        WpfWindow,
                        "No parent Direct Equipment Expense (DEE) account was found." + Environment.NewLine + 
                                       "The parent DEE account must be a level 4 account with a content code of \"DEE\".",
                        "No Direct Equipment Expense Account",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }
                // Builds a copy that fills empty segments 5 to 8 with "0" wherever that level is
                // in use. For example, with six levels in use a parent of A.B.C.D becomes
                // A.B.C.D.0.0. Both the expense filter and the generated accounts use this copy.
                defaultDeeAcct = new GLAccts
                {
                    Acct1 = defaultDeeAcct.Acct1,
                    Acct2 = defaultDeeAcct.Acct2,
                    Acct3 = defaultDeeAcct.Acct3,
                    Acct4 = defaultDeeAcct.Acct4,
                    Acct5 = defaultDeeAcct.Acct5 ?? (maxAcctLevel >= 5 ? "0" : null),
                    Acct6 = defaultDeeAcct.Acct6 ?? (maxAcctLevel >= 6 ? "0" : null),
                    Acct7 = defaultDeeAcct.Acct7 ?? (maxAcctLevel >= 7 ? "0" : null),
                    Acct8 = defaultDeeAcct.Acct8 ?? (maxAcctLevel >= 8 ? "0" : null)
                };

                // Build a list of WHERE conditions for account segments
                var whereConditionParameters = new List<string>();
                // Each used level except the equipment level must match the DEE copy. The
                // equipment level is instead joined to tire numbers in the expense query. With six
                // levels and equipment at 5, the clause checks Acct1 to Acct4 and Acct6. A ninth
                // level would reach the throwing arm of the switch.
                for (var level = 1; level <= maxAcctLevel; level++)
                {
                    if (level == equAcctLevel) continue;
                    var acctSegmentValue = level switch
                    {
                        1 => defaultDeeAcct.Acct1,
                        2 => defaultDeeAcct.Acct2,
                        3 => defaultDeeAcct.Acct3,
                        4 => defaultDeeAcct.Acct4,
                        5 => defaultDeeAcct.Acct5,
                        6 => defaultDeeAcct.Acct6,
                        7 => defaultDeeAcct.Acct7,
                        8 => defaultDeeAcct.Acct8,
                        _ => throw new IndexOutOfRangeException($"Attempted to get an account segment outside of the range 1-8 (requested Acct{level})")
                    };
                    // Single quotes are doubled so a segment value cannot end the SQL string
                    // literal early.
                    whereConditionParameters.Add($"Acct{level} {(acctSegmentValue == null ? "IS NULL" : $"= '{acctSegmentValue.Replace("'", "''")}'")}");
                }

                // Get all tire expense from the effective date to the beginning of the fiscal year
                using var tireExpenseTable = new WahooTable<TireExpense>();
                WahooTableConfiguration(tireExpenseTable);
                // Totals Amount per tire, where the tire number is the equipment-level segment of
                // DEE accounts. EWH rows are excluded, so earlier runs of this calculation are
                // never counted as tire expense.
                var sql = $"SELECT ISNULL(Acct{equAcctLevel}, '') AS TireNbr, SUM(COALESCE(Amount, 0)) AS TotalExpense FROM GLTrans " +
                                    $"INNER JOIN (SELECT DISTINCT TireNbr FROM EquTires) AS eqt ON Acct{equAcctLevel} = eqt.TireNbr " +
                                    $"WHERE SOE <> 'EWH' " +
                                    $"AND EffDate >= '{StaticData.SysFiscalYearStartDate:yyyyMMdd}' AND EffDate <= '{EffDate:yyyyMMdd}' " +
                                    $"AND {string.Join(" AND ", whereConditionParameters)} " +
                                    $"GROUP BY Acct{equAcctLevel}";
                await tireExpenseTable.PrepareWahooQueryAndReadResults(sql);
                
                if (tireExpenseTable.Rows.Count == 0)
                {
                    WpfMessageBox.Show(
                        WpfWindow,
                        "No expenses were found for any tires in the fiscal year.",
                        "No Tire Expenses",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }
                
                // Sum the DEE for each tire
                var totalTireExpenses = new Dictionary<string, decimal>(tireExpenseTable.Rows
                    .GroupBy(t => t.TireNbr, tg => tg.TotalExpense.GetValueOrDefault(), (tireNbr, tg) => KeyValuePair.Create(tireNbr, tg.Sum()), StringComparer.OrdinalIgnoreCase),
                    StringComparer.OrdinalIgnoreCase);
                // Running total of what has been spread per tire. It drives the remainder fix in
                // the loop and is the source of the credit lines.
                var tireExpensesSpread = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);

                // Compute the sum of the equipment hours for each tire assuming each equipment is only used once for the tire
                var totalTireHours = new Dictionary<string, decimal>(equTiresTable.Rows
                    .GroupBy(eqt => eqt.TireNbr, eqt => totalEquHours.GetValueOrDefault(eqt.EquNbr) * eqt.TireQty.GetValueOrDefault(), (tireNbr, thg) => KeyValuePair.Create(tireNbr, thg.Sum()), StringComparer.OrdinalIgnoreCase),
                    StringComparer.OrdinalIgnoreCase);

                // Compute the sum of the equipment hours where the equipment has a count > 0, the number of times equipment are used for the tire sorted by equipment then tire
                var nonZeroEquTires = equTiresTable.Rows
                    .Where(wh => totalEquHours.GetValueOrDefault(wh.EquNbr!) != 0 && totalTireExpenses.GetValueOrDefault(wh.TireNbr) != 0 && totalTireHours.GetValueOrDefault(wh.TireNbr) != 0)
                    .OrderBy(eqt => eqt.EquNbr, StringComparer.OrdinalIgnoreCase)
                    .ThenBy(eqt => eqt.TireNbr, StringComparer.OrdinalIgnoreCase).ToList();
                
                // Number of remaining rows per tire. The loop counts it down to find each tire's
                // last row.
                var tireEquipmentCounts = new Dictionary<string, int>(nonZeroEquTires
                    .GroupBy(e => e.TireNbr, (tireNbr, g) => KeyValuePair.Create(tireNbr, g.Count()), StringComparer.OrdinalIgnoreCase),
                    StringComparer.OrdinalIgnoreCase);

                // Delete all EWH journals from the effective date to the beginning of the fiscal year
                await WahooConnection!.ExecuteNonQueryAsync($"DELETE FROM GLTrans " +
                                                      $"WHERE SOE = 'EWH' " +
                                                      $"AND EffDate >= '{StaticData.SysFiscalYearStartDate:yyyyMMdd}' AND EffDate <= '{EffDate:yyyyMMdd}'");

                // Create a new journal (or edit the latest one found)
                using var ewhJournal = new GlTransJournal("EWH", WahooConnection!, StaticData.GaltezaUserId);
                // Receives -1 when no earlier EWH journal was found above.
                await ewhJournal.LoadAsync(journalNbr, "EWH");
                ewhJournal.Description = JournalDescription;
                // Clears any transactions the loaded journal still holds, so the journal ends up
                // with only the lines added below.
                foreach (var row in ewhJournal._journalTable.Rows)
                {
                    ewhJournal.DeleteTransaction(row);
                }

                foreach (var rowTire in nonZeroEquTires)
                {
                    var tireDeeSum = totalTireExpenses[rowTire.TireNbr];
                    // Share equals hours times quantity times the tire's expense, divided by the
                    // tire's weight, rounded to cents. For example, with expense 100 and three
                    // equal users, each share is 33.33.
                    var tireExpense = decimal.Round(totalEquHours[rowTire.EquNbr] * rowTire.TireQty.GetValueOrDefault() * tireDeeSum / totalTireHours[rowTire.TireNbr], 2); 

                    if (!tireExpensesSpread.TryAdd(rowTire.TireNbr, tireExpense))
                    {
                        tireExpensesSpread[rowTire.TireNbr] += tireExpense;
                    }

                    // Update the amount to be the rest of the available tire expense when the last equipment is calculated for a tire
                    if (--tireEquipmentCounts[rowTire.TireNbr] == 0 && tireExpensesSpread[rowTire.TireNbr] != tireDeeSum)
                    {
                        tireExpense += tireDeeSum - tireExpensesSpread[rowTire.TireNbr];
                        tireExpensesSpread[rowTire.TireNbr] = tireDeeSum;
                    }

                    // A zero share adds no line. Its amount is still part of the running total,
                    // and that total is already correct.
                    if (tireExpense == 0) continue;
                    var transaction = ewhJournal.NewTransaction();
                    transaction.PostBy = EwhPostBy;
                    transaction.PostDate = DateTime.Now;
                    transaction.EffDate = EffDate.Date;
                    transaction.Description = $"Tire:{rowTire.TireNbr}";
                    // The debit goes to the DEE account with the equipment code in the
                    // equipment-level segment.
                    SetEquipmentExpenseAcctNbr(transaction, defaultDeeAcct, rowTire.EquNbr!, equAcctLevel);
                    transaction.Amount = tireExpense;
                }

                // Summed before the credits are added, so this is the total of the equipment
                // debits only.
                var totalSpread = ewhJournal._journalTable.Rows.Sum(t => t.Amount.GetValueOrDefault());
                // One credit per tire, for its full spread total, posted to the DEE account with
                // the tire number upper-cased in the equipment segment. The journal therefore nets
                // to zero.
                foreach (var tEntry in tireExpensesSpread.OrderBy(k => k.Key, StringComparer.OrdinalIgnoreCase))
                {
                    var transaction = ewhJournal.NewTransaction();
                    transaction.PostBy = EwhPostBy;
                    transaction.PostDate = DateTime.Now;
                    transaction.EffDate = EffDate.Date;
                    transaction.Description = $"EquWheel Credit";
                    SetEquipmentExpenseAcctNbr(transaction, defaultDeeAcct, tEntry.Key.ToUpper()!, equAcctLevel);
                    transaction.Amount = -tEntry.Value;
                }

                // The journal is saved only when it has lines, but the DELETE above has already
                // run either way.
                if (ewhJournal._journalTable.Rows.Count > 0)
                {
                    await ewhJournal.Save();
                }

                // The count reported includes both the debit and the credit lines.
                WpfMessageBox.Show(
                    WpfWindow,
                    ewhJournal._journalTable.Rows.Count == 0
                        ? "No expenses are available to spread for the current fiscal year."
                        : $"Created {ewhJournal._journalTable.Rows.Count} entries and spread ${totalSpread:F2} to journal EWH:{ewhJournal._jrnlnbr}.",
                    WpfWindow.Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                // The window closes after both the success message and the nothing-to-spread
                // message, but stays open on any early return or error.
                WpfWindow.Close();
            }
        }
        catch (Exception exception)
        {
            // Runs before the finally block's own HideBusy call.
            HideBusy(true);
            _logger?.LogError(exception, $"There was a problem calculating the Equipment Wheel Hour spread.");
            WpfMessageBox.Show(
                WpfWindow,
                $"There was a problem calculating the Equipment Wheel Hour spread.",
                $"{WpfWindow.Title} Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                exception: exception);
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// Copies segments 1 to 8 from the DEE copy and replaces only the segment at equLevel with
    /// equNbr. Levels outside 5 to 8 replace nothing.
    /// </summary>
    private static void SetEquipmentExpenseAcctNbr(GLTrans transaction, GLAccts defaultAcct, string equNbr, int equLevel)
    {
        transaction.Acct1 = defaultAcct.Acct1;
        transaction.Acct2 = defaultAcct.Acct2;
        transaction.Acct3 = defaultAcct.Acct3;
        transaction.Acct4 = defaultAcct.Acct4;
        transaction.Acct5 = equLevel == 5 ? equNbr : defaultAcct.Acct5;
        transaction.Acct6 = equLevel == 6 ? equNbr : defaultAcct.Acct6;
        transaction.Acct7 = equLevel == 7 ? equNbr : defaultAcct.Acct7;
        transaction.Acct8 = equLevel == 8 ? equNbr : defaultAcct.Acct8;
    }

    /// <summary>
    /// Loads the GL accounts that the calculate command searches for the DEE parent. A failure is
    /// logged and shown, not rethrown.
    /// </summary>
    public override async Task OnLoadedAsync(object? param)
    {
        try
        {
            await base.OnLoadedAsync(param);
            // Security rights are refreshed before the account data is loaded.
            RefreshUserSecurityRights(MenuId.EquipWheelHourCalc);

            if (_glAcctData == null)
            {
                throw new Exception("GL Accounts data is null.");
            }
            await _glAcctData.LoadDataAsync(WahooConnection!, true);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, $"Unable to load Equipment Wheel Hour Calculation.");
            WpfMessageBox.Show(
                WpfWindow,
                $"Unable to load Equipment Wheel Hour Calculation.",
                "Load Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                exception: ex);
        }
    }

    /// <summary>
    /// Skipped once the user has edited the description. Assigning JournalDescription fires
    /// OnJournalDescriptionChanged, which sets the flag to true.
    /// </summary>
    partial void OnEffDateChanged(DateTime value)
    {
        if (_didChangeJournalDescription) return;
        JournalDescription = "Equ Wheel Hour Calc for " + value.Date.ToString("MM/dd/yyyy");
        // Resets the flag that the assignment above just set, so only edits made outside this
        // method keep the description from being regenerated.
        _didChangeJournalDescription = false;
    }

    /// <summary>
    /// Fires for every change to the description, including the one made in OnEffDateChanged, which
    /// resets the flag afterward.
    /// </summary>
    partial void OnJournalDescriptionChanged(string value)
    {
        _didChangeJournalDescription = true;
    }
}
