/*
 * Builds a yearly equipment questionnaire from general ledger postings, fixed asset depreciation
 * and the equipment master, can write it as a fixed-width text file, and replaces that reporting
 * year's stored questionnaire rows. OnLoadedAsync reloads the account data and restores the last
 * used parameters from a named-pair section into the bound properties. The calculation command
 * reads those same properties. It validates them, runs one SQL query and maps each equipment row
 * to a new questionnaire row. It then writes the file, swaps the year's rows inside a transaction
 * and saves the parameters back. ViewReport opens a report for the year of EndDate.
 */
using System.IO;
using Galteza.Data.Common;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WahooORM;
using WelraBex.Common;

namespace WelraBex.Modules.Equipment;

/// <summary>
/// View model for the Equipment Questionnaire Calculation screen (menu 60).
/// </summary>
public partial class EquipmentQuestionnaireCalcViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Fallback month and year stored for equipment that has no purchase date.
    /// </summary>
    private static readonly DateTime DefaultPurchaseDate = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime();

    /// <summary>
    /// Named-pair section and keys that hold the last used parameters. The calculation writes them
    /// only after a successful save, and OnLoadedAsync reads them back.
    /// </summary>
    private const string NpSection = "EquQuestionnaire";
    private const string NpCountyKey = "CountyCity";
    private const string NpCouncilKey = "CouncilNbr";
    private const string NpIndirectPctKey = "IndirectPct";
    private const string NpFlagsKey = "Flags";

    /// <summary>
    /// Bits packed into one byte that is stored as a decimal string. With both options on, the
    /// stored value is "3".
    /// </summary>
    private const byte CreateFileFlag = 0x01;
    private const byte AddValueAddedFlag = 0x02;

    [ObservableProperty]
    private string _countyCity = string.Empty;

    [ObservableProperty]
    private string _councilNbr = string.Empty;

    [ObservableProperty]
    private DateTime? _endDate;

    [ObservableProperty]
    private decimal _indirectPct;

    [ObservableProperty]
    private bool _createFile = true;

    [ObservableProperty]
    private bool _addValueAdded;

    [ObservableProperty]
    private bool _didCalc;

    private readonly GlAcctData? _glAcctData;
    private readonly ILogger<EquipmentQuestionnaireCalcViewModel>? _logger;

    /// <summary>
    /// Chains to the parameterless constructor, so the observable fields keep their initial values,
    /// such as CreateFile being true.
    /// </summary>
    public EquipmentQuestionnaireCalcViewModel(
        GlAcctData glAcctData,
        ILogger<EquipmentQuestionnaireCalcViewModel> logger)
        : this()
    {
        _glAcctData = glAcctData;
        _logger = logger;
    }

    /// <summary>
    /// Leaves _glAcctData null, so the calculation command returns at once without any message.
    /// </summary>
    public EquipmentQuestionnaireCalcViewModel() { }

    #region Commands

    /// <summary>
    /// The toolkit generates a command named CalcEquQuestionnaireCommand from this method, dropping
    /// the Async suffix. Order matters here. The file is written before the database save, so
    /// cancelling the save dialog leaves stored data untouched. Any exception is logged and shown
    /// in one message. DidCalc is set only when every step finishes.
    /// </summary>
    [RelayCommand]
    private async Task CalcEquQuestionnaireAsync()
    {
        if (_glAcctData is null)
        {
            return;
        }

        try
        {
            if (EndDate is null)
            {
                WpfMessageBox.Show(WpfWindow, "Period end date cannot be blank.",
                    "Empty End Date", icon: MessageBoxImage.Exclamation);
                return;
            }

            if (string.IsNullOrEmpty(CountyCity))
            {
                WpfMessageBox.Show(WpfWindow, "County/City code cannot be blank.",
                    "Empty County/City Code", icon: MessageBoxImage.Exclamation);
                return;
            }

            // The county/city code goes into the default file name and into every record, so a
            // fixed length keeps the record layout aligned. Only the length is tested here.
            if (CountyCity.Length != 4)
            {
                WpfMessageBox.Show(WpfWindow, "County/City must be 4 digits long.",
                    "Invalid County/City Code", icon: MessageBoxImage.Exclamation);
                return;
            }

            // Validate the Equipment Account Level parameter. The questionnaire groups equipment
            // transactions by this level, so it must sit between level 5 and the maximum level used.
            var equAcctLevel = Galteza.Data.AppSettings.SysEquipmentLevel;
            // The equipment segment must be at least level 5 because the parent accounts are found
            // at level 4. For example, level 5 with 7 levels used passes, and level 7 with 7
            // levels used fails at the next check.
            if (equAcctLevel < 5)
            {
                WpfMessageBox.Show(WpfWindow, "The equipment account level must be at least 5.",
                    "Equipment Account Level Too Low", icon: MessageBoxImage.Exclamation);
                return;
            }

            var maxAcctLevel = Galteza.Data.AppSettings.SysNumberOfAccountLevelsUsed;
            if (equAcctLevel >= maxAcctLevel)
            {
                WpfMessageBox.Show(WpfWindow, "The equipment account level must be less than the number of account levels used.",
                    "Equipment Account Level Too High", icon: MessageBoxImage.Exclamation);
                return;
            }

            // Resolve the parent Direct Equipment Expense (DEE) account. All subordinate accounts are
            // found from this base account, which is easier than creating subordinate accounts in config.
            var defaultDeeAcct = _glAcctData.AccountTable.Rows
                .FirstOrDefault(fd => fd is not null && fd.Acct4 is not null && fd.Acct5 is null
                    && string.Equals(fd.AcctContent, "DEE", StringComparison.OrdinalIgnoreCase));
            // A level-4 account is one whose Acct4 is set and whose Acct5 is null. The first such
            // row with content code DEE is taken.
            if (defaultDeeAcct is null)
            {
                WpfMessageBox.Show(WpfWindow,
                    "No parent Direct Equipment Expense (DEE) account was found." + Environment.NewLine +
                    "The parent DEE account must be a level 4 account with a content code of \"DEE\".",
                    "No Direct Equipment Expense Account", icon: MessageBoxImage.Exclamation);
                return;
            }

            // Copies the parent with its empty lower segments set to "0". Acct7 and Acct8 get "0"
            // only when the number of levels used reaches them. These values drive the
            // depreciation filter built below, so unused segments must match "0" rather than IS
            // NULL.
            defaultDeeAcct = new Galteza.Data.Tables.GLAccts()
            {
                Acct1 = defaultDeeAcct.Acct1,
                Acct2 = defaultDeeAcct.Acct2,
                Acct3 = defaultDeeAcct.Acct3,
                Acct4 = defaultDeeAcct.Acct4,
                Acct5 = defaultDeeAcct.Acct5 ?? "0",
                Acct6 = defaultDeeAcct.Acct6 ?? "0",
                Acct7 = defaultDeeAcct.Acct7 ?? (maxAcctLevel >= 7 ? "0" : null),
                Acct8 = defaultDeeAcct.Acct8 ?? (maxAcctLevel >= 8 ? "0" : null)
            };

            // Only Acct3 of the DFE parent is used later, to select fuel postings.
            var defaultDfeAcct = _glAcctData.AccountTable.Rows
                .FirstOrDefault(fd => fd is not null && fd.Acct4 is not null && fd.Acct5 is null
                    && string.Equals(fd.AcctContent, "DFE", StringComparison.OrdinalIgnoreCase));
            if (defaultDfeAcct is null)
            {
                WpfMessageBox.Show(WpfWindow,
                    "No parent Direct Fuel Expense (DFE) account was found." + Environment.NewLine +
                    "The parent DFE account must be a level 4 account with a content code of \"DFE\".",
                    "No Direct Fuel Expense Account", icon: MessageBoxImage.Exclamation);
                return;
            }

            ShowBusy("Calculating Equipment Questionnaire Data");

            // Check for existing data in the case where this report has already been generated.
            var exists = await WahooConnection.ExecuteScalerAsync<int?>(
                $"SELECT 1 WHERE EXISTS (SELECT TOP(1) EquQuestionID FROM {nameof(Galteza.Data.Tables.EquQuestionaire)}" +
                $" WHERE ReportingYear = {((DateTime)EndDate).Year})", 0);
            // The prompt's default is Yes. Any answer other than Yes stops without changes.
            if (exists == 1 &&
                WpfMessageBox.Show(WpfWindow,
                    $"There is existing Equipment Questionnaire Data for {((DateTime)EndDate).Year}. Do you want to overwrite that year's data?",
                    "Found Existing Data", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes) != MessageBoxResult.Yes)
            {
                return;
            }

            // New Fiscal Year
            var endDate = (DateTime)EndDate!;
            // The period is the twelve months ending on EndDate. For example, an end of June 30
            // starts on July 1 of the year before.
            DateTime startDate = endDate.AddYears(-1).AddDays(1);

            if (WpfMessageBox.Show(WpfWindow,
                    $"The Equipment Questionnaire will be processed from data dated {startDate.ToString("MM/dd/yyyy")} to {endDate.ToString("MM/dd/yyyy")}.{Environment.NewLine}" +
                    $"Indirect percentage is {IndirectPct}%.{Environment.NewLine}" +
                    (AddValueAdded ? "Value Added will be added to the purchase price." + Environment.NewLine : null) +
                    $"Depreciation will be accumulated from Fixed Asset Calculation postings.",
                    "Equipment Questionnaire Calculation",
                MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
            {
                return;
            }

            // Starts empty to collect the new rows. UpdateAsync later saves them inside the
            // transaction.
            using var equQuestTable = new WahooTable<Galteza.Data.Tables.EquQuestionaire>();
            WahooTableConfiguration(equQuestTable);
            await equQuestTable.PrepareWahooQueryOnly($"SELECT * FROM {nameof(Galteza.Data.Tables.EquQuestionaire)}");

            // Column names come from settings. For example, with 6 levels used and equipment level
            // 5, these become Acct6, Acct5, DebitAcct5 and "GROUP BY Acct5".
            var acctLevelColumn = $"Acct{maxAcctLevel}";
            var equLevelColumn = $"Acct{Galteza.Data.AppSettings.SysEquipmentLevel}";
            var eqCodeColumn = "Debit" + equLevelColumn;
            var groupByEqCode = "GROUP BY " + equLevelColumn;
            // Both limits are inclusive. Dates are put into the SQL text as yyyyMMdd literals.
            var dateLimitFilter = $"EffDate >= '{startDate:yyyyMMdd}' AND EffDate <= '{EndDate:yyyyMMdd}'";
            // Doubling single quotes lets the segment value sit inside a SQL string literal.
            var deeAcct3 = defaultDeeAcct.Acct3?.Replace("'", "''");
            var dfeAcct3 = defaultDfeAcct.Acct3?.Replace("'", "''");
            var equWhereClause = new List<string>();

            // Every segment except the equipment level must match the DEE parent, so depreciation
            // is grouped per equipment code under that parent. With 6 levels and equipment level
            // 5, this yields DebitAcct1–4 equal to the parent's values and DebitAcct6 = '0'.
            for (int i = 1; i <= maxAcctLevel; i++)
            {
                if (i == equAcctLevel) continue;
                var acctValue = i switch
                {
                    1 => defaultDeeAcct.Acct1,
                    2 => defaultDeeAcct.Acct2,
                    3 => defaultDeeAcct.Acct3,
                    4 => defaultDeeAcct.Acct4,
                    5 => defaultDeeAcct.Acct5,
                    6 => defaultDeeAcct.Acct6,
                    7 => defaultDeeAcct.Acct7,
                    8 => defaultDeeAcct.Acct8,
                    _ => throw new IndexOutOfRangeException($"Attempted to get an account segment outside of the range 1-8 (requested Acct{i})"),
                };
                equWhereClause.Add($"DebitAcct{i} {(acctValue is null ? "IS NULL" : $"= '{acctValue.Replace("'", "''")}'")}");
            }

            // Direct costs are DEE postings in the period, excluding FA and FA1 sources. Lease
            // costs are the part of those whose last segment is '950'. Operating costs are DFE
            // postings, and labor is PR or LBR postings to the DEE Acct3. Rental and hours come
            // from EQU postings keyed by EquNbr. Reserve for depreciation is StartDepr plus every
            // FA posting regardless of date. Yearly depreciation counts only postings in the
            // period, and assets disposed before the start are skipped. Left joins keep equipment
            // with no activity, and the resulting nulls become zero below.
            using var equTable = new WahooTable<EquipmentTotals>();
            WahooTableConfiguration(equTable);
            await equTable.PrepareWahooQueryAndReadResults(
                // Set up data filters
                "WITH " +
                    $"DateLimitedTrans AS (SELECT Acct3, {equLevelColumn}, {acctLevelColumn}, Amount, Qty, SOE, SOEType, EquNbr FROM {nameof(Galteza.Data.Tables.GLTrans)} WHERE {dateLimitFilter}), " + // Date filtered transactions
                    $"DEETrans AS (SELECT {equLevelColumn}, {acctLevelColumn}, Amount FROM DateLimitedTrans WHERE SOE NOT IN ('FA', 'FA1') AND Acct3 = '{deeAcct3}'), " + // DEE to equipment filtered transactions
                    $"DFETrans AS (SELECT {equLevelColumn}, Amount, SOE FROM DateLimitedTrans WHERE Acct3 = '{dfeAcct3}'), " + // DFE to equipment filtered transaction
                    $"FADeprTrans AS (SELECT FACode, Amount, EffDate FROM {nameof(Galteza.Data.Tables.GLTrans)} WHERE ((SOE = 'FA' AND SOEType = 'DB') OR SOE = 'FA1')), " + // Fixed Asset Depreciation Total filtered transactions
                    // Get total depreciation value from FA Calc data (both yearly and total)
                    "FADeprTotals AS " +
                        "(SELECT " +
                            $"DebitAcct1, DebitAcct2, DebitAcct3, DebitAcct4, DebitAcct5, DebitAcct6, DebitAcct7, DebitAcct8, " +
                            $"(COALESCE(StartDepr, 0) + COALESCE(tdt.Amount, 0)) AS TDDepr, COALESCE(ydt.Amount, 0) AS YTDDepr " +
                        $"FROM {nameof(Galteza.Data.Tables.FixedAss)} " +
                        "LEFT JOIN (SELECT FACode, SUM(COALESCE(Amount, 0)) AS Amount FROM FADeprTrans GROUP BY FACode) AS tdt ON Code = tdt.FACode " +
                        $"LEFT JOIN (SELECT FACode, SUM(COALESCE(Amount, 0)) AS Amount FROM FADeprTrans WHERE {dateLimitFilter} GROUP BY FACode) AS ydt ON Code = ydt.FACode " +
                        $"WHERE DispDate IS NULL OR DispDate >= '{startDate:yyyyMMdd}'), " +
                    // Use FA depreciation totals to gather the equipment depreciation
                    "EquDeprTotals AS " +
                        $"(SELECT {eqCodeColumn} AS EquCode, SUM(COALESCE(TDDepr, 0)) AS ReserveForDepr, SUM(COALESCE(YTDDepr, 0)) AS Depreciation " +
                        $"FROM FADeprTotals WHERE {string.Join(" AND ", equWhereClause)} GROUP BY {eqCodeColumn}) " +
                // Finally get all appropriate Equipment master
                    "SELECT Code, StateCode, Name, PurchaseDate, PurchasePrice, ModelYear, ValueAdded, DisposalDate, GainOrLoss, FuelType, DirectCosts, LeaseCosts, OperatingCosts, DirectLabor, RentalEarned, TotalHours, ReserveForDepr, Depreciation " +
                    "FROM Equipmen AS equ " +
                    $"LEFT JOIN (SELECT {equLevelColumn}, SUM(COALESCE(Amount, 0)) AS DirectCosts FROM DEETrans {groupByEqCode}) AS glt1 ON equ.Code = glt1.{equLevelColumn} " +
                    $"LEFT JOIN (SELECT {equLevelColumn}, SUM(COALESCE(Amount, 0)) AS LeaseCosts FROM DEETrans WHERE {acctLevelColumn} = '950' {groupByEqCode}) AS glt2 ON equ.Code = glt2.{equLevelColumn} " +
                    $"LEFT JOIN (SELECT {equLevelColumn}, SUM(COALESCE(Amount, 0)) AS OperatingCosts FROM DFETrans {groupByEqCode}) AS glt3 ON equ.Code = glt3.{equLevelColumn} " +
                    $"LEFT JOIN (SELECT {equLevelColumn}, SUM(COALESCE(Amount, 0)) AS DirectLabor FROM DateLimitedTrans WHERE SOE IN ('PR', 'LBR') AND Acct3 = '{deeAcct3}' {groupByEqCode}) AS glt4 ON equ.Code = glt4.{equLevelColumn} " +
                    "LEFT JOIN (SELECT EquNbr, SUM(COALESCE(Amount, 0)) AS RentalEarned, SUM(COALESCE(Qty, 0)) AS TotalHours FROM DateLimitedTrans WHERE SOE = 'EQU' AND SOEType = 'EQU' GROUP BY EquNbr) AS glt5 ON equ.Code = glt5.EquNbr " +
                    "LEFT JOIN EquDeprTotals AS edt ON equ.Code = edt.EquCode " +
                    // Limit the equipment master result to equipment that was purchased on or before the estimated
                    // date and has not been disposed of before the start of the fiscal year
                    $"WHERE (PurchaseDate <= '{EndDate:yyyyMMdd}' OR PurchaseDate IS NULL) AND (DisposalDate IS NULL OR DisposalDate >= '{startDate:yyyyMMdd}') " +
                    "ORDER BY Code");

            // Each equipment row becomes one questionnaire row for the reporting year. The
            // database is not touched until the transaction below.
            foreach (var row in equTable.Rows)
            {
                // Check and fix the purchase date (default to 01/01/1900)
                var newRow = equQuestTable.NewRow(true);
                newRow.ReportingYear = ((DateTime)EndDate).Year;
                newRow.EquCode = row.Code;
                newRow.EquName = row.Name ?? string.Empty;
                // A blank state code gets the fixed default. Otherwise FixStateCode removes dots
                // and left-pads to six digits.
                newRow.StateCode = string.IsNullOrEmpty(row.StateCode) ? "098000" : FixStateCode(row.StateCode);
                newRow.PurchaseMonth = row.PurchaseDate?.Month ?? 0;
                newRow.PurchaseYear = row.PurchaseDate?.Year ?? 0;
                // Two-digit years are treated as 1900s, so 85 becomes 1985.
                if (newRow.PurchaseYear < 100)
                {
                    newRow.PurchaseYear += 1900;
                }
                // The warning does not stop processing. The row is still written with the year as
                // it stands.
                if (newRow.PurchaseYear < 1930)
                {
                    WpfMessageBox.Show(WpfWindow, $"Purchase Year on equipment {row.Code} is incorrect. Please fix. Will continue.",
                        "Equipment Questionnaire Calculation", icon: MessageBoxImage.Exclamation);
                }
                if (row.PurchaseDate is null)
                {
                    newRow.PurchaseMonth = DefaultPurchaseDate.Month;
                    newRow.PurchaseYear = DefaultPurchaseDate.Year;
                }

                newRow.ModelYear = row.ModelYear ?? 0;
                newRow.PurchasePrice = row.PurchasePrice ?? 0;
                // With AddValueAdded on, value added is folded into the price and stored as zero.
                // This keeps it from being counted twice.
                if (AddValueAdded)
                {
                    newRow.PurchasePrice += row.ValueAdded ?? 0;
                }
                newRow.ValueAdded = AddValueAdded ? 0 : row.ValueAdded ?? 0;
                newRow.DisposalDate = row.DisposalDate;
                // Gain or loss is zeroed when disposal falls after EndDate, because the disposal
                // lies outside the reported period.
                newRow.GainLossOnDisposal = (row.DisposalDate is not null && row.DisposalDate > EndDate) ? 0 : row.GainOrLoss ?? 0;
                newRow.ReserveForDepr = row.ReserveForDepr ?? 0;
                newRow.Depreciation = row.Depreciation ?? 0;
                // Equity uses the final price, so it includes value added when that option is on.
                newRow.Equity = newRow.PurchasePrice - newRow.ReserveForDepr;
                newRow.DirectCost = row.DirectCosts ?? 0;
                // Lease costs are excluded before the percentage is applied, and the result is
                // rounded to cents. For example, direct 1000, lease 200 and 12.5% give 100.00.
                newRow.IndirectCost = decimal.Round(((row.DirectCosts ?? 0) - (row.LeaseCosts ?? 0)) * IndirectPct / 100, 2, MidpointRounding.AwayFromZero);
                newRow.OperatingCost = row.OperatingCosts ?? 0;
                newRow.Hours = row.TotalHours ?? 0;
                // Rounded to a whole amount, with halves moving away from zero, so 10.5 becomes
                // 11.
                newRow.RentalEarned = decimal.Round(row.RentalEarned ?? 0, MidpointRounding.AwayFromZero);
                newRow.FuelType = row.FuelType ?? string.Empty;
                newRow.DirectLabor = row.DirectLabor ?? 0;
            }

            // Returning on cancel skips the database update and the parameter save as well. The
            // busy indicator is still hidden by the outer finally.
            if (CreateFile)
            {
                // Final save location check
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Title = "Save Equipment Questionnaire file as",
                    Filter = "Text Document (*.txt)|*.TXT",
                    DefaultExt = ".txt",
                    ClientGuid = FileDialogGuids.EquQuestionnaire,
                    OverwritePrompt = true,
                    FileName = $"Q{CountyCity}{((DateTime)EndDate).Year}.txt"
                };
                if (saveFileDialog.ShowDialog(WpfWindow) != true)
                {
                    return;
                }

                // Calc final totals
                decimal totalHours = equQuestTable.Rows.Sum(s => s.Hours ?? 0);
                decimal totalRentEarned = equQuestTable.Rows.Sum(s => s.RentalEarned ?? 0);

                // Write selected file
                var sw = new StreamWriter(saveFileDialog.FileName, false);
                try
                {
                    // Header
                    await sw.WriteLineAsync(string.Concat("1", CountyCity, string.IsNullOrEmpty(CouncilNbr) ? ' ' : CouncilNbr[0], DateTime.Now.ToString("yyyyMMdd"), EndDate?.ToString("yyyyMMdd"), equQuestTable.Rows.Count.ToString("D5"), FormatDecimal(totalHours, 10), FormatDecimal(totalRentEarned, 10)));
                    foreach (var row in equQuestTable.Rows)
                    {
                        // The code is cut or right-padded to exactly six characters so every field
                        // after it stays at a fixed offset.
                        var equCode = row.EquCode.Length > 6 ? row.EquCode[..6] : row.EquCode.PadRight(6);
                        // A type "2" detail record. Money and hour fields are seven-place whole
                        // numbers from FormatDecimal, so cents are dropped rather than rounded.
                        await sw.WriteLineAsync(string.Concat(
                            "2", CountyCity, equCode, row.StateCode,
                            row.PurchaseMonth?.ToString("D2"), row.PurchaseYear?.ToString("D4"), row.ModelYear?.ToString("D4"),
                            FormatDecimal(row.PurchasePrice, 7), FormatDecimal(row.ReserveForDepr, 7),
                            FormatDecimal(row.Equity, 7), FormatDecimal(row.GainLossOnDisposal, 7),
                            FormatDecimal(row.DirectCost, 7), FormatDecimal(row.IndirectCost, 7),
                            FormatDecimal(row.OperatingCost, 7), FormatDecimal(row.Depreciation, 7),
                            FormatDecimal(row.Hours, 7), FormatDecimal(row.RentalEarned, 7)
                        ));
                    }
                }
                finally
                {
                    // Disposal runs even when a write fails, so the file handle is released before
                    // the error reaches the outer catch.
                    await sw.DisposeAsync();
                }
            }

            // The delete and insert share one transaction, so a failure leaves the year's previous
            // rows in place.
            var transId = await WahooConnection.TransactionMaintAsync(0, SharedCode.TransactionActionEnum.Start);
            try
            {
                // The year's existing rows are removed first, so a rerun replaces them instead of
                // adding duplicates.
                await WahooConnection.ExecuteNonQueryAsync($"DELETE FROM {nameof(Galteza.Data.Tables.EquQuestionaire)} WHERE ReportingYear = {((DateTime)EndDate).Year}", transId);
                await equQuestTable.UpdateAsync(transId);
                await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Commit);
            }
            catch
            {
                await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Rollback);
                // Rethrowing sends the error to the outer handler, which logs it and shows the
                // message. Parameters are then not saved.
                throw;
            }

            // Save parameters in case there is a failure next time.
            await Galteza.Data.Controllers.NamedPairController.SetValue(NpSection, NpCountyKey, CountyCity.Trim(), WahooConnection);
            await Galteza.Data.Controllers.NamedPairController.SetValue(NpSection, NpCouncilKey, CouncilNbr.Trim(), WahooConnection);
            // The value is written with the current culture, which matches the decimal.TryParse
            // that reads it back on load.
            await Galteza.Data.Controllers.NamedPairController.SetValue(NpSection, NpIndirectPctKey, IndirectPct.ToString(), WahooConnection);

            // Save boolean values in case there is a failure next time.
            byte flags = 0;
            if (CreateFile) flags |= CreateFileFlag;
            if (AddValueAdded) flags |= AddValueAddedFlag;
            await Galteza.Data.Controllers.NamedPairController.SetValue(NpSection, NpFlagsKey, flags.ToString(), WahooConnection);

            var resultMsg = (CreateFile ? "The Equipment Questionnaire file has been created." + Environment.NewLine : string.Empty) +
                $"{equQuestTable.Rows.Count} entries were created.";
            WpfMessageBox.Show(WpfWindow, resultMsg, "Equipment Questionnaire Calculation",
                icon: MessageBoxImage.Information);
            // DidCalc changes only on full success; early returns and failures leave it as it was.
            DidCalc = true;
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "There was a problem calculating the Equipment Questionnaire data.");
            WpfMessageBox.Show(WpfWindow, "There was a problem calculating the Equipment Questionnaire data. Please try again.",
                "Equipment Questionnaire Calculation Error", icon: MessageBoxImage.Error, ex: e);
            return;
        }
        finally
        {
            HideBusy(false);
        }
    }

    /// <summary>
    /// Opens the fixed report with a range that both starts and ends at the EndDate year.
    /// </summary>
    [RelayCommand]
    private void ViewReport()
    {
        // A null EndDate gives DateTime's default value, so the year passed is 1. The invariant
        // format keeps digit grouping out of the parameter.
        string equQuestYear = EndDate.GetValueOrDefault().Year.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        ReportLoader.LoadReportAutomatically(104, WpfWindow, "p_LoadRange=" + equQuestYear + "," + equQuestYear);
    }

    #endregion
    #region Processing

    /// <summary>
    /// Formats a decimal for the fixed width questionnaire file, truncating (not rounding) to a whole number;
    /// a negative amount keeps its minus sign in the first of its zero-filled places (-123 in 7 is "-000123").
    /// </summary>
    private static string FormatDecimal(decimal? dec, int length)
        => Math.Round(dec ?? 0, MidpointRounding.ToZero).ToString(new string('0', length) + ";-" + new string('0', length - 1), System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Removes dots and left-pads with zeros, so "12.5" becomes "000125". A value already six or
    /// more characters long is left at its length.
    /// </summary>
    private static string FixStateCode(string? stateCode)
        => (stateCode?.Replace(".", "") ?? string.Empty).PadLeft(6, '0');

    #endregion

    /// <summary>
    /// Runs when the screen loads. It sets security rights for this menu, reloads account data for
    /// the DEE and DFE lookups, and then restores saved parameters.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            ShowBusy("Loading Equipment Questionnaire Calculation");
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(Galteza.Data.Tables.MenuId.EquQuestCalculation);

            // GL data should already be loaded but if we're here, just load it at all times
            if (_glAcctData is not null)
            {
                // The calculation looks up its parent accounts in this data's AccountTable, so it
                // must be loaded first.
                await _glAcctData.LoadDataAsync(WahooConnection, true);
            }

            // Missing keys leave the field initializers in effect, such as CreateFile being true.
            using var nameTable = await Galteza.Data.Controllers.NamedPairController.GetSection(NpSection, WahooConnection);

            // Pre-fill the last used county/city code if it has been saved before.
            var savedCountyCity = nameTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals(NpCountyKey))?.NPValue;
            if (!string.IsNullOrEmpty(savedCountyCity))
            {
                CountyCity = savedCountyCity;
            }
            var savedCouncilNbr = nameTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals(NpCouncilKey))?.NPValue;
            if (!string.IsNullOrEmpty(savedCouncilNbr))
            {
                CouncilNbr = savedCouncilNbr;
            }
            var savedIndirectPct = nameTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals(NpIndirectPctKey))?.NPValue;
            // An unparsable value is ignored, leaving IndirectPct at its current value.
            if (!string.IsNullOrEmpty(savedIndirectPct) && decimal.TryParse(savedIndirectPct, out decimal indirectPct))
            {
                IndirectPct = indirectPct;
            }
            var savedFlags = nameTable.Rows.FirstOrDefault(fd => fd.KeyName.Equals(NpFlagsKey))?.NPValue;
            // Both options come from one stored byte. For example, "1" turns CreateFile on and
            // AddValueAdded off, and "3" turns both on.
            if (!string.IsNullOrEmpty(savedFlags) && byte.TryParse(savedFlags, out byte flags))
            {
                CreateFile = (flags & CreateFileFlag) == CreateFileFlag;
                AddValueAdded = (flags & AddValueAddedFlag) == AddValueAddedFlag;
            }
        }
        catch (Exception e)
        {
            // Load failures are logged and shown, but the screen stays open with whatever values
            // were set before the error.
            HideBusy(true);
            _logger?.LogError(e, "Unable to load Equipment Questionnaire Calc.");
            WpfMessageBox.Show(WpfWindow,
                "Unable to load Equipment Questionnaire Calc.",
                "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: e);
        }
        finally
        {
            HideBusy(false);
        }
    }
}
