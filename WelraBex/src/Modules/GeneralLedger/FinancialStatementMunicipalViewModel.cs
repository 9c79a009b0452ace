/*
 * Builds a municipal financial statement workbook for one fund and fiscal year, shows it in the
 * window's spreadsheet control, and can save it to an .xlsx file. The workbook has a Budget
 * Details sheet comparing budget, adjustments and actuals, twelve month sheets, a Balance Sheet
 * and a Profit-Loss sheet. OnLoadedAsync runs first: it loads the chart of accounts and the
 * Financials list, and links each financial to a fund whose FundNumber is replaced by the Acct1
 * segment of its linked account. The create command checks the selection and end date, queries
 * ledger distributions per account and calendar month, and tags each row with the one budget line
 * that claims it. It then writes values and formulas that refer to other cells by row number,
 * including across sheets. EndDate, fdbs and AccountLocations are shared state that each build
 * changes.
 */
using Microsoft.Extensions.Logging;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.SqlClient;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.SqlViews;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.Data.Extensions;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Graphics;
using Syncfusion.SfSpreadsheet;
using Syncfusion.Windows.Shared;
using Syncfusion.XlsIO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class FinancialStatementMunicipalViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// For each budget row written to Budget Details, records an account text and the sheet row
        /// it landed on. Revenue entries store DisplayAccount, while expense entries store Acct3
        /// followed by Acct4. Nothing in the build clears this list, so a second build appends
        /// after the entries of the first run.
        /// </summary>
        public List<AccountRows> AccountLocations { get; set; } = new List<AccountRows>();
        public DateTime PriorEndDate { get; set; }
        public DateTime PriorStartDate { get; set; }
        /// <summary>
        /// Chains to the parameterless constructor, then stores the logger and the
        /// chart-of-accounts data. glAcctsData is readonly, so this is the only place it gets a
        /// value. With the parameterless constructor alone it stays null, and every ?. lookup on it
        /// in the build yields null.
        /// </summary>
        public FinancialStatementMunicipalViewModel(ILogger<FinancialStatementMunicipalViewModel> logger, GlAcctData glacct) : this()
        {
            _logger = logger;
            glAcctsData = glacct;
        }

        /// <summary>
        /// Leaves _logger and glAcctsData null, so the _logger?. calls in the catch blocks log
        /// nothing in that case.
        /// </summary>
        public FinancialStatementMunicipalViewModel()
        {
        }

        /// <summary>
        /// The build reads Fund, FiscalYear, FinancialId and DetailMode from this selection. When
        /// nothing is selected, the build stops with a message before any query runs.
        /// </summary>
        [ObservableProperty]
        private Financials? _selectedFinancial;
        /// <summary>
        /// Filled by OnLoadedAsync, newest fiscal year first, with each row's Fund, FiscalYearInt
        /// and DisplayString set there.
        /// </summary>
        public WahooTable<Financials> FinancialsTable { get; } = new();
        /// <summary>
        /// Holds the funds only so that OnLoadedAsync can attach a fund to each financial by
        /// FundId.
        /// </summary>
        private readonly WahooTable<Funds> _fundsTable = new();

        /// <summary>
        /// Replaced by a new FinancialData on every build. Its BudgetTable drives Budget Details
        /// and the month sheets, and its BalanceSheetTable gives the Balance Sheet its line
        /// structure.
        /// </summary>
        public FinancialData fdbs;
        [ObservableProperty]
        private bool _useUnassignedAccounts = true;
        /// <summary>
        /// The view model keeps one engine. Each build creates a new workbook from it, so the
        /// sheets start empty on every run.
        /// </summary>
        private readonly ExcelEngine excelEngine = new ExcelEngine();
        [ObservableProperty]
        private DateTime? _endDate;
        private readonly ILogger<FinancialStatementMunicipalViewModel> _logger;
        private readonly GlAcctData glAcctsData;

        /// <summary>
        /// Doubles single quotes so that the value can sit inside a quoted SQL literal.
        /// </summary>
        private static string? SqlEscape(string? value)
        {
            // For example, the value 10'A becomes 10''A. A null value stays null and adds no text
            // where it is interpolated into a query.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// The generated command runs the whole build in the background, then hands the result to
        /// the window's spreadsheet control.
        /// </summary>
        [RelayCommand]
        private async Task CreateFinancialResultsAsync()
        {
            // The array order sets the tab order: the three summary sheets first, then the twelve
            // month sheets.
            string[] sheetNames = new string[] { "Balance Sheet", "Budget Details", "Profit-Loss","M1", "M2", "M3", "M4", "M5", "M6", "M7", "M8",
                "M9","M10","M11","M12"};
            // The sheet names here are looked up by name later, including "M1" to "M12" in the
            // monthly sheets, so renaming one breaks those lookups.
            IWorkbook workbook = excelEngine.Excel.Workbooks.Create(sheetNames);

            // The workbook is built off the UI thread. The control opens it only after the build
            // returns.
            await Task.Run(async () => await CreateFinancialResults(workbook));
            // This also runs when the build returned early after a validation message, so an empty
            // new workbook is still saved and opened in the control.
            HideBusy(true);
            // The workbook is saved to memory and then loaded into the spreadsheet control, which
            // displays a copy of the built workbook.
            using var ms = new System.IO.MemoryStream();
            workbook?.SaveAs(ms);
            // The stream is rewound after saving. Otherwise Open would start reading at the end of
            // the stream and find no content.
            ms.Position = 0;
            var window = WpfWindow as FinancialStatementMunicipalWindow;
            // When the window is not a FinancialStatementMunicipalWindow, the built workbook is
            // never shown.
            if (window == null) return;
            // Open replaces whatever the control showed before. SaveExcel later saves from this
            // control, not from the workbook object.
            window.spreadsheet.Open(ms);

        }

        /// <summary>
        /// Runs on a thread-pool thread through Task.Run and fills every sheet of the workbook it
        /// is given. It fills the three summary sheets directly and the twelve month sheets through
        /// CreateMonthSpreadsheet. The three validation checks return before the try block, so
        /// their failures only show a message. Any exception after that point is logged and
        /// reported by the catch at the end, and a workbook that is partly written is still opened
        /// by the caller.
        /// </summary>
        private async Task CreateFinancialResults(IWorkbook pWorkBook)
        {
            // Each early return here leaves every sheet of the new workbook empty.
            if (SelectedFinancial == null)
            {
                HideBusy(false);
                WpfMessageBox.Show(WpfWindow, $" No financial selected.{System.Environment.NewLine}Please select a financial."
                      , "No Financial Selected", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (SelectedFinancial.Fund == null)
            {
                HideBusy(false);
                WpfMessageBox.Show(WpfWindow, $" No fund found for the selected financial.{System.Environment.NewLine} Please select a different financial."
                       , "Unable to Load financial", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // The fiscal year start date is the lower bound of every ledger query below and the
            // date the end date is checked against.
            var fundstartmonth = SelectedFinancial.FiscalYear;
            // A null EndDate skips this check and is later set to the last second of the fiscal
            // year.
            if (EndDate != null && EndDate < fundstartmonth)
            {
                HideBusy(false);
                WpfMessageBox.Show(WpfWindow, $" Selected end date is before selected financial's year start. {System.Environment.NewLine} Please select a date that is on or after {SelectedFinancial.FiscalYear.ToShortDateString()}."
                       , "Invalid End Date", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Only exceptions raised from here on are caught. The validation messages above come
            // from plain returns.
            try
            {
                ShowBusy("Checking End Date");
                if (EndDate != null)
                {
                    // Finds the earliest balance-forward posting after the fiscal year start.
                    // Results after that date would mix in the next year's opening balances.
                    var lastpostbf = await WahooConnection.ExecuteScalerAsync($"select min(distinct(EffDate)) from GLTrans where soe='BF' and effdate>'{fundstartmonth.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'");
                    // When no balance-forward posting exists after the start, the scalar result is
                    // not a DateTime, and the end date is kept as chosen.
                    if (lastpostbf is DateTime dt)
                    {
                        // Only an end date strictly later than the posting is clipped. For
                        // example, a posting on 1 Jul 2024 with an end date of 15 Jul 2024 moves
                        // the end date to 30 Jun 2024 23:59:59. An end date of exactly 1 Jul 2024
                        // 00:00 is kept here and later widened to 1 Jul 23:59:59.
                        if (EndDate > dt)
                        {
                            // The end date becomes one second before the balance-forward date. The
                            // time is then reset to 23:59:59 of that earlier day further down.
                            EndDate = dt.AddSeconds(-1);
                            WpfMessageBox.Show(WpfWindow, $" Selected end date is after a post balances forward. {System.Environment.NewLine}" +
                               $" "
                               + $"Setting the end date to {EndDate?.ToShortDateString()} ", "Invalid End Date", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }

                }

                // The sheets are looked up by the names given when the workbook was created.
                var budgetSheet = pWorkBook.Worksheets["Budget Details"];
                var balanceSheet = pWorkBook.Worksheets["Balance Sheet"];
                var profitlossSheet = pWorkBook.Worksheets["Profit-Loss"];
                // These are the sheets created by name in CreateFinancialResultsAsync. If any is
                // missing, nothing is written.
                if (budgetSheet == null || balanceSheet == null || profitlossSheet == null) return;
                ShowBusy("Preparing Financial Statements");

                //prepare values
                fdbs = new FinancialData(WahooConnection, SelectedFinancial.FinancialId);
                // The chart of accounts is passed in, and this load must finish before BudgetTable
                // or BalanceSheetTable is read below.
                await fdbs.LoadFinancialData(glAcctsData);
                // An empty budget stops the build before any sheet is cleared.
                if (fdbs.BudgetTable.Rows.Count == 0)
                {
                    HideBusy(true);
                    WpfMessageBox.Show(WpfWindow, $" No budget found in the given date. {System.Environment.NewLine} Please select a new date."
                         , "No Budget Found", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                if (EndDate == null)
                {
                    // For example, a year starting 1 Jul 2023 ends at 30 Jun 2024 23:59:59.
                    EndDate = fundstartmonth.AddYears(1).AddSeconds(-1);
                }
                // The end date is forced to 23:59:59 so that the BETWEEN filters include every
                // entry on the last day. A clipped end date from the balance-forward check lands
                // on the day before that posting.
                EndDate = new DateTime((EndDate ?? DateTime.MinValue).Year, (EndDate ?? DateTime.MinValue).Month, (EndDate ?? DateTime.MinValue).Day, 23, 59, 59);

                // Each result row is the sum of one account combination for one calendar month of
                // the fund. These rows are the source of every actual on Budget Details and on the
                // month sheets.
                var eltDistYtd = new WahooTable<GltDistributionsListView>(WahooConnection);
                eltDistYtd.UserId = StaticData.GaltezaUserId;
                // Change notifications stay suppressed for the whole build. This table is only
                // read and edited by the code below, not displayed.
                eltDistYtd.Rows.SuppressChangeNotifications = true;
                // LevelKey is selected as NULL so that every row starts unclaimed for the level
                // passes. Month(Effdate) is the calendar month that CreateMonthSpreadsheet filters
                // on. BETWEEN includes both ends. With the "s" format, a July year gives
                // '2023-07-01T00:00:00' AND '2024-06-30T23:59:59'.
                var selstr = $"SELECT SUM([LaborAmount]) as LaborAmount,SUM([EquipmentAmount]) as EquipmentAmount,SUM([MaterialAmount]) as MaterialAmount" +
               $",SUM([VoucherAmount]) as VoucherAmount,SUM([MiscAmount]) as MiscAmount,SUM([ReceiptAmount]) as ReceiptAmount,SUM([FringeAmount]) as FringeAmount" +
               $",[Acct1],[Acct2],[Acct3],[Acct4],[Acct5],[Acct6],[Acct7],[ACCT8],SUM([Qty]) as Qty,SUM([Amount]) as Amount, Month(Effdate) as Month, NULL as LevelKey " +
               $"FROM GLTDISTRIBUTIONSLISTVIEW WHERE EFFDATE BETWEEN '{fundstartmonth:s}' AND '{EndDate:s}' and ACCT1='{SqlEscape(SelectedFinancial.Fund?.FundNumber)}' " +
               $"GROUP BY ACCT1, ACCT2, ACCT3, ACCT4,ACCT5,ACCT6,ACCT7,ACCT8, Month(EffDate)";
                await eltDistYtd.PrepareWahooQueryAndReadResults(selstr);

                // Each grouped row is resolved against the chart of accounts by its eight
                // segments. Rows that do not resolve get no GlAcctId, Description or AcctType from
                // this loop.
                foreach (var row in eltDistYtd.Rows)
                {
                    var accountid = glAcctsData?.GetAccountId(row.Acct1, row.Acct2, row.Acct3, row.Acct4, row.Acct5, row.Acct6, row.Acct7, row.Acct8);
                    var account = glAcctsData?.GetGlAcctsFromId(accountid);
                    if (account != null)
                    {
                        // The level-7 pass matches on this id. The lower passes compare the
                        // AcctType copied here with each budget line's DisplayType.
                        row.GlAcctId = account.AutoIncrementID;
                        row.Description = account.AcctName;
                        row.AcctType = account.AcctType;
                        if (string.IsNullOrEmpty(account.AcctName))
                        {
                            // When the account has no name, the name comes from the account with
                            // the same Acct3 and an empty Acct4.
                            row.Description = glAcctsData?.AccountTable.Rows.FirstOrDefault(fd => string.Equals(fd.Acct3, account.Acct3, StringComparison.CurrentCulture)
                            && string.IsNullOrEmpty(fd.Acct4))?.AcctName;
                        }
                    }
                }
                // Clear the worksheet
                budgetSheet.Clear();
                // Clearing happens only after the validation, the budget check and the
                // distribution query have succeeded.
                balanceSheet.Clear();
                profitlossSheet.Clear();
                // Turns on each sheet's calculation engine so that the SUM and IF formulas written
                // below can be evaluated inside the workbook.
                budgetSheet.EnableSheetCalculations();
                balanceSheet.EnableSheetCalculations();
                profitlossSheet.EnableSheetCalculations();
                // Budget Details layout: row 1 holds the organisation name, row 2 the title, row 3
                // the group headings, row 4 the column headings, and data starts at row 5.
                budgetSheet["A4"].Text = "Revenue";
                budgetSheet["A4"].CellStyle.Font.Bold = true;
                budgetSheet["C3"].Text = "Budget";
                budgetSheet["C3:E3"].Merge();
                budgetSheet["C4"].Text = "Budget";
                budgetSheet["D4"].Text = "Adjustments";
                budgetSheet["E4"].Text = "Actual";
                budgetSheet["F3"].Text = "Variance";
                budgetSheet["F3:G3"].Merge();
                budgetSheet["F4"].Text = "Dollar";
                budgetSheet["G4"].Text = "Percent";
                // Center-across-selection centres the headings over their columns without
                // depending on the merges above.
                budgetSheet["C3:G4"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
                budgetSheet["C3:G4"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
                budgetSheet["C3:G4"].CellStyle.Font.Bold = true;
                budgetSheet["C4:G4"].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Medium;
                // Row 1 spans A to G for the organisation name, matching the seven columns of the
                // summary layout.
                budgetSheet["A1"].Text = AppSettings.OrgName;
                budgetSheet["A1"].CellStyle.Font.Bold = true;
                budgetSheet["A1:G1"].Merge();

                budgetSheet["A2"].Text = $"Budget Detail for Fund {SelectedFinancial.Fund?.FundNumber} for Fiscal Year " +
                $"{SelectedFinancial?.FiscalYear.Year}";
                budgetSheet["A2"].CellStyle.Font.Bold = true;
                budgetSheet["A2:G2"].Merge();
                budgetSheet["A1:G2"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
                budgetSheet["A1:G2"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
                // Data starts at row 5. The month sheets also start at row 5, and their column C
                // formulas read this sheet by the same row numbers.
                int rownum = 5;
                // Lines flagged IsOriginal form the budget rows. All other lines are treated as
                // adjustments and only summed.
                var orginalbudgetlines = fdbs.BudgetTable.Rows.Where(wh => wh.IsOriginal).ToWahooObservableCollection();
                // Sorting on the text "False…"/"True…" puts revenue lines ahead of expense lines,
                // then orders each group by Acct4.
                orginalbudgetlines= orginalbudgetlines.OrderBy(wh => $"{wh.IsExpense}{wh.Account?.Acct4}").ToWahooObservableCollection();
                // Adjustments are later matched to original lines by GlAcctId, IsExpense and date,
                // and summed into column D. An adjustment whose account has no original line
                // appears nowhere on the sheets.
                var adjustmentlines = fdbs.BudgetTable.Rows.Where(wh => !wh.IsOriginal).ToWahooObservableCollection();



                // Actuals are matched to budget lines from the most specific level (7) down to
                // level 1. Each lower pass only claims rows whose LevelKey is still empty, so a
                // transaction is counted under the deepest budgeted account that covers it and
                // never under two lines. Reordering these passes changes which line receives the
                // amount.
                foreach (var lvl7 in orginalbudgetlines)
                {
                    // Level 7 matches on the exact GlAcctId and does not check AcctType or
                    // LevelKey. If two level-7 lines share a GlAcctId, the one later in sort order
                    // overwrites the key.
                    if (lvl7.Account != null && lvl7.Account.AcctLevel == 7)
                    {
                        // The matching rows are taken into a list before their keys are set, and
                        // each pass below does the same.
                        foreach (var distribution in eltDistYtd.Rows.Where(wh => wh.GlAcctId == lvl7.GlAcctId).ToList())
                        {
                            // The key is the budget line's GlAcctId, its level and its DisplayType
                            // run together. For example, id 42 at level 4 with type "X" gives
                            // "424X". The revenue and expense loops rebuild the same string to
                            // pick up the amounts.
                            distribution.LevelKey = $"{lvl7.GlAcctId}7{lvl7.DisplayType}";
                        }
                    }
                }
                // At levels 6 and below, a row matches on its account segments up to this level
                // and on AcctType equal to the line's DisplayType. Only rows not already claimed
                // by a deeper level are taken.
                foreach (var lvl6 in orginalbudgetlines)
                {
                    // Level 6 compares segments Acct1 to Acct6. When two lines at the same level
                    // cover the same rows, the first in sort order claims them, and the later one
                    // finds LevelKey already set.
                    if (lvl6.Account != null && lvl6.Account.AcctLevel == 6)
                    {
                        foreach (var distribution in eltDistYtd.Rows.Where(wh => string.Equals(wh.Acct1, lvl6.Account.Acct1, StringComparison.CurrentCulture)
                         && string.Equals(wh.Acct2, lvl6.Account.Acct2, StringComparison.CurrentCulture)
                         && string.Equals(wh.Acct3, lvl6.Account.Acct3, StringComparison.CurrentCulture)
                         && string.Equals(wh.Acct4, lvl6.Account.Acct4, StringComparison.CurrentCulture)
                          && string.Equals(wh.Acct5, lvl6.Account.Acct5, StringComparison.CurrentCulture)
                        && string.Equals(wh.Acct6, lvl6.Account.Acct6, StringComparison.CurrentCulture) && string.IsNullOrEmpty(wh.LevelKey)
                        && string.Equals(wh.AcctType, lvl6.DisplayType, StringComparison.CurrentCulture)).ToList())
                        {
                            distribution.LevelKey = $"{lvl6.GlAcctId}6{lvl6.DisplayType}";
                        }
                    }
                }
                // Level 5 compares segments Acct1 to Acct5 under the same rules: the row must be
                // unclaimed and its AcctType must equal the line's DisplayType.
                foreach (var lvl5 in orginalbudgetlines)
                {
                    if (lvl5.Account != null && lvl5.Account.AcctLevel == 5)
                    {
                        foreach (var distribution in eltDistYtd.Rows.Where(wh => string.Equals(wh.Acct1, lvl5.Account.Acct1, StringComparison.CurrentCulture)
                       && string.Equals(wh.Acct2, lvl5.Account.Acct2, StringComparison.CurrentCulture)
                       && string.Equals(wh.Acct3, lvl5.Account.Acct3, StringComparison.CurrentCulture)
                       && string.Equals(wh.Acct4, lvl5.Account.Acct4, StringComparison.CurrentCulture)
                       && string.Equals(wh.Acct5, lvl5.Account.Acct5, StringComparison.CurrentCulture) && string.IsNullOrEmpty(wh.LevelKey)
                       && string.Equals(wh.AcctType, lvl5.DisplayType, StringComparison.CurrentCulture)).ToList())
                        {
                            distribution.LevelKey = $"{lvl5.GlAcctId}5{lvl5.DisplayType}";
                        }
                    }
                }
                // Level 4 compares segments Acct1 to Acct4. Rows already tagged by a level 5, 6 or
                // 7 line under the same account are passed over.
                foreach (var lvl4 in orginalbudgetlines)
                {
                    if (lvl4.Account != null && lvl4.Account.AcctLevel == 4)
                    {
                        foreach (var distribution in eltDistYtd.Rows.Where(wh => string.Equals(wh.Acct1, lvl4.Account.Acct1, StringComparison.CurrentCulture)
                        && string.Equals(wh.Acct2, lvl4.Account.Acct2, StringComparison.CurrentCulture)
                        && string.Equals(wh.Acct3, lvl4.Account.Acct3, StringComparison.CurrentCulture)
                        && string.Equals(wh.Acct4, lvl4.Account.Acct4, StringComparison.CurrentCulture) && string.IsNullOrEmpty(wh.LevelKey)
                        && string.Equals(wh.AcctType, lvl4.DisplayType, StringComparison.CurrentCulture)).ToList())
                        {
                            distribution.LevelKey = $"{lvl4.GlAcctId}4{lvl4.DisplayType}";
                        }
                    }
                }
                // For example, a level-3 line for 10/5/400 with DisplayType R claims an unclaimed
                // R-type row 10/5/400/12. It does not claim one already tagged by a level-4 line
                // for 10/5/400/12.
                foreach (var lvl3 in orginalbudgetlines)
                {
                    if (lvl3.Account != null && lvl3.Account.AcctLevel == 3)
                    {
                        foreach (var distribution in eltDistYtd.Rows.Where(wh => string.Equals(wh.Acct1, lvl3.Account.Acct1, StringComparison.CurrentCulture)
                        && string.Equals(wh.Acct2, lvl3.Account.Acct2, StringComparison.CurrentCulture)
                        && string.Equals(wh.Acct3, lvl3.Account.Acct3, StringComparison.CurrentCulture) && string.IsNullOrEmpty(wh.LevelKey)
                        && string.Equals(wh.AcctType, lvl3.DisplayType, StringComparison.CurrentCulture)).ToList())
                        {
                            distribution.LevelKey = $"{lvl3.GlAcctId}3{lvl3.DisplayType}";
                        }
                    }
                }
                // Level 2 compares only Acct1 and Acct2, so it takes whatever the deeper lines
                // under that pair left unclaimed.
                foreach (var lvl2 in orginalbudgetlines)
                {
                    if (lvl2.Account != null && lvl2.Account.AcctLevel == 2)
                    {
                        foreach (var distribution in eltDistYtd.Rows.Where(wh => string.Equals(wh.Acct1, lvl2.Account.Acct1, StringComparison.CurrentCulture)
                        && string.Equals(wh.Acct2, lvl2.Account.Acct2, StringComparison.CurrentCulture) &&
                           string.IsNullOrEmpty(wh.LevelKey)
                        && string.Equals(wh.AcctType, lvl2.DisplayType, StringComparison.CurrentCulture)).ToList())
                        {
                            distribution.LevelKey = $"{lvl2.GlAcctId}2{lvl2.DisplayType}";
                        }
                    }
                }
                // Level 1 compares only Acct1. Rows still untagged after this pass match no budget
                // line and are left out of every actual on Budget Details and the month sheets.
                foreach (var lvl1 in orginalbudgetlines)
                {
                    if (lvl1.Account != null && lvl1.Account.AcctLevel == 1)
                    {
                        foreach (var distribution in eltDistYtd.Rows.Where(wh => string.Equals(wh.Acct1, lvl1.Account.Acct1, StringComparison.CurrentCulture) &&
                           string.IsNullOrEmpty(wh.LevelKey)
                        && string.Equals(wh.AcctType, lvl1.DisplayType, StringComparison.CurrentCulture)).ToList())
                        {
                            distribution.LevelKey = $"{lvl1.GlAcctId}1{lvl1.DisplayType}";
                        }
                    }
                }
                // This is the first revenue row. The Revenue Total formula sums from here.
                int beginrow = rownum;
                // Lines without an Account are skipped in both loops and in the month sheets
                // alike, which keeps the row numbers of all thirteen budget sheets identical.
                foreach (var row in orginalbudgetlines)
                {
                    if (!row.IsExpense && row.Account != null)
                    {
                        // The key is rebuilt from the account's own AcctLevel, so it matches the
                        // string a pass wrote only when that level equals the pass number. For
                        // example, id 42 at level 4 with DisplayType R gives "424R".
                        var compstring = row.GlAcctId.ToString() + row.Account?.AcctLevel + row.DisplayType;
                        // Sums the transaction rows that the level passes tagged with this line's
                        // key. Sum over no rows gives 0, not null, so the "amt != null" check
                        // below always passes here.
                        decimal? amt = eltDistYtd.Rows.Where(wh => string.Equals(wh.LevelKey, compstring, StringComparison.CurrentCulture)).Sum(sm => sm.Amount);
                        // Only adjustments dated on or before the end date count. A zero sum
                        // leaves the cell blank, so the SUM-based variance treats it as 0.
                        var adjsum = adjustmentlines.Where(wh => !wh.IsExpense && wh.GlAcctId == row.GlAcctId && wh.EffDate <= EndDate).Sum(am => am.BudgetAmt);
                        // Substring(4) drops the first four characters. A DisplayAccount shorter
                        // than four characters throws, and the catch block reports it as a failed
                        // build.
                        budgetSheet[$"A{rownum}"].Text = row.DisplayAccount?.Substring(4);
                        budgetSheet[$"B{rownum}"].Text = row.Name;
                        // The revenue entry stores the full DisplayAccount. The expense entries
                        // below store Acct3 followed by Acct4 instead.
                        AccountRows dataentered = new AccountRows() { AccountNumber = row.DisplayAccount, RowNumber = rownum, IsExpense = false };
                        AccountLocations.Add(dataentered);
                        // Value2 writes the amount as a number, so the SUM and variance formulas
                        // can use it.
                        budgetSheet[$"C{rownum}"].Value2 = row.BudgetAmt;
                        if (adjsum != 0)
                            budgetSheet[$"D{rownum}"].Value2 = adjsum;
                        if (amt != null)
                            budgetSheet[$"E{rownum}"].Value2 = amt;
                        // In detail mode, revenue rows get the O to R totals and no F or G
                        // variance. This method writes nothing to F, H, J, L or N for revenue
                        // rows, so P equals the actual in E.
                        if (SelectedFinancial.DetailMode)
                        {
                            // O repeats the budget so that the detail totals sit beside one
                            // another.
                            budgetSheet[$"O{rownum}"].Formula = $"=C{rownum}";
                            // Detail-mode totals live in columns O to R: O is the budget, P sums
                            // the actual in E and the odd columns F to N, Q is the difference, and R is the ratio,
                            // which falls back to 0 when the budget is 0.
                            budgetSheet[$"P{rownum}"].Formula = $"=SUM(E{rownum},F{rownum},H{rownum},J{rownum},L{rownum},N{rownum})";
                            budgetSheet[$"Q{rownum}"].Formula = $"=P{rownum}-O{rownum}";
                            budgetSheet[$"R{rownum}"].Formula = $"=IF(O{rownum}=0,0,Q{rownum}/O{rownum})";
                        }
                        else
                        {
                            // A blank D cell counts as 0 in C+D, so a line with no adjustments
                            // compares the actual with the plain budget.
                            budgetSheet[$"F{rownum}"].Formula = $"=E{rownum}-(C{rownum}+D{rownum})";
                            // An empty second argument makes the cell 0 when there is no budget.
                            // Otherwise it is the actual over the adjusted budget, minus one. For
                            // example, a budget of 1000 with an adjustment of 200 and an actual of
                            // 900 gives a dollar variance of -300 and a percent of -25%.
                            budgetSheet[$"G{rownum}"].Formula = $"=IF(C{rownum}=0,,(E{rownum}/(C{rownum}+D{rownum}))-1)";
                            budgetSheet[$"G{rownum}"].NumberFormat = "0.00%";
                        }

                        // The row advances only for lines that were written, so the revenue rows
                        // stay contiguous.
                        rownum++;
                    }
                }
                // Leaves one blank row before the total. For example, with revenue in rows 5 to 9,
                // the loop ends at 10, the total goes to row 11, and it sums C5:C10, which
                // includes the blank row.
                rownum++;

                budgetSheet[$"B{rownum}"].Text = "Revenue Total: ";
                // With no revenue lines, the range is C5:C5, which is empty and sums to 0.
                budgetSheet[$"C{rownum}"].Formula = $"=SUM(C{beginrow}:C{rownum - 1})";
                budgetSheet[$"D{rownum}"].Formula = $"=SUM(D{beginrow}:D{rownum - 1})";
                budgetSheet[$"E{rownum}"].Formula = $"=SUM(E{beginrow}:E{rownum - 1})";
                budgetSheet[$"F{rownum}"].Formula = $"=E{rownum}-(C{rownum}+D{rownum})";
                // The total row uses the same percent formula, so a revenue budget total of 0
                // shows 0.
                budgetSheet[$"G{rownum}"].Formula = $"=IF(C{rownum}=0,,(E{rownum}/(C{rownum}+D{rownum}))-1)";
                budgetSheet[$"G{rownum}"].NumberFormat = "0.00%";
                budgetSheet[$"B{rownum}:G{rownum}"].CellStyle.Font.Bold = true;
                // After the total, the Expense heading takes the next row. In the example above,
                // the heading is on row 12 and expenses start at row 13, the same rows the month
                // sheets use.
                rownum++;

                budgetSheet[$"A{rownum}"].Text = "Expense";
                budgetSheet[$"A{rownum}"].CellStyle.Font.Bold = true;
                rownum++;
                int expenseStartRow = rownum;
                foreach (var row in orginalbudgetlines)
                {
                    // The expense loop walks the same sorted list. Because the revenue lines sort
                    // first, the two loops together keep the list's order.
                    if (row.IsExpense && row.Account != null)
                    {
                        var compstring = row.GlAcctId.ToString() + row.Account?.AcctLevel + row.DisplayType;
                        decimal? amt = eltDistYtd.Rows.Where(wh => string.Equals(wh.LevelKey, compstring, StringComparison.CurrentCulture)).Sum(sm => sm.Amount);
                        // Only expense adjustments for this account dated on or before the end
                        // date are summed.
                        var adjsum = adjustmentlines.Where(wh => wh.IsExpense && wh.GlAcctId == row.GlAcctId && wh.EffDate <= EndDate).Sum(am => am.BudgetAmt);
                        budgetSheet[$"A{rownum}"].Text = row.DisplayAccount?.Substring(4);
                        budgetSheet[$"B{rownum}"].Text = row.Name;
                        // For example, Acct3 "400" with Acct4 "12" gives "40012". A null segment
                        // adds nothing to the text.
                        AccountRows dataentered = new AccountRows() { AccountNumber = row.Account?.Acct3 + row.Account?.Acct4, RowNumber = rownum, IsExpense = true };
                        AccountLocations.Add(dataentered);
                        // In detail mode this value is replaced a few lines down, when C becomes a
                        // formula.
                        budgetSheet[$"C{rownum}"].Value2 = row.BudgetAmt;
                        if (adjsum != 0)
                            budgetSheet[$"D{rownum}"].Value2 = adjsum;
                        // In detail mode, the component amounts go in E, G, I, K and M, so E holds
                        // the labour amount rather than the tagged actual. This method writes
                        // nothing to F, H, J, L or N for expense rows, so the D formula below
                        // evaluates to 0.
                        if (SelectedFinancial.DetailMode)
                        {
                            budgetSheet[$"E{rownum}"].Value2 = row.LaborAmt;
                            budgetSheet[$"G{rownum}"].Value2 = row.EquipAmt;
                            budgetSheet[$"I{rownum}"].Value2 = row.MatAmt;
                            budgetSheet[$"K{rownum}"].Value2 = row.VchAmt;
                            budgetSheet[$"M{rownum}"].Value2 = row.MiscAmt;
                            // In detail mode, column C is replaced by the sum of the component
                            // amounts in E, G, I, K and M, so the budget figure written just above
                            // does not show.
                            budgetSheet[$"C{rownum}"].Formula = $"=SUM(E{rownum},G{rownum},I{rownum},K{rownum},M{rownum})";
                            // amt is a Sum over rows and is never null, so the D formula is
                            // written on every detail-mode expense row.
                            if (amt != null)
                                budgetSheet[$"D{rownum}"].Formula = $"=SUM(F{rownum},H{rownum},J{rownum},L{rownum},N{rownum})";
                        }
                        else
                        {
                            // In summary mode, E holds the actual claimed through the level keys,
                            // as it does for revenue rows.
                            if (amt != null)
                                budgetSheet[$"E{rownum}"].Value2 = amt;
                        }
                        // Variance formulas are written only in summary mode. Detail-mode expense
                        // rows get none.
                        if (!SelectedFinancial.DetailMode)
                        {
                            budgetSheet[$"F{rownum}"].Formula = $"=E{rownum}-(C{rownum}+D{rownum})";
                            budgetSheet[$"G{rownum}"].Formula = $"=IF(C{rownum}=0,,(E{rownum}/(C{rownum}+D{rownum}))-1)";
                            budgetSheet[$"G{rownum}"].NumberFormat = "0.00%";
                        }
                        // The row advances only for lines that were written, so the expense rows
                        // stay contiguous.
                        rownum++;
                    }

                }
                // Leaves one blank row before the expense total, which falls inside the SUM range
                // and adds 0.
                rownum++;
                budgetSheet[$"B{rownum}"].Text = "Expense Total: ";
                // With no expense lines, the range covers only the blank row and sums to 0.
                budgetSheet[$"C{rownum}"].Formula = $"=SUM(C{expenseStartRow}:C{rownum - 1})";
                budgetSheet[$"D{rownum}"].Formula = $"=SUM(D{expenseStartRow}:D{rownum - 1})";
                budgetSheet[$"E{rownum}"].Formula = $"=SUM(E{expenseStartRow}:E{rownum - 1})";
                budgetSheet[$"F{rownum}"].Formula = $"=E{rownum}-(C{rownum}+D{rownum})";
                budgetSheet[$"G{rownum}"].Formula = $"=IF(C{rownum}=0,,(E{rownum}/(C{rownum}+D{rownum}))-1)";
                budgetSheet[$"G{rownum}"].NumberFormat = "0.00%";
                budgetSheet[$"B{rownum}:G{rownum}"].CellStyle.Font.Bold = true;
                // Rows.Length is the used row count, so the format covers everything written
                // above.
                budgetSheet[$"C4:F{budgetSheet.Rows.Length}"].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)"; // Analytical Accounting Format
                budgetSheet[$"I{expenseStartRow}:I{budgetSheet.Rows.Length}"].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)"; // Analytical Accounting Format
                // Draws a medium line to the right of the Actual column, from the title rows down
                // to the last used row.
                budgetSheet["E2:E" + budgetSheet.Rows.Length.ToString()].Borders[ExcelBordersIndex.EdgeRight].LineStyle = ExcelLineStyle.Medium;
                budgetSheet.UsedRange.AutofitColumns();
                // The month sheets read the LevelKey tags set by the level passes and the same
                // sorted lines. So this call must come after those passes, and the row layout it
                // writes must match this sheet.
                CreateMonthSpreadsheet(eltDistYtd, orginalbudgetlines, adjustmentlines, pWorkBook);

                // Balance Sheet
                balanceSheet["A1"].Text = AppSettings.OrgName;
                // The Balance Sheet spans columns A to E in its title rows. Its amounts are all in
                // column D.
                balanceSheet["A1:E1"].Merge();
                balanceSheet["A2"].Text = $"Balance Sheet for Fund {SelectedFinancial.Fund?.FundNumber} for Fiscal Year " +
                $"{SelectedFinancial?.FiscalYear.Year}";
                balanceSheet["A2:E2"].Merge();
                balanceSheet["A3"].Text = "Assets";
                balanceSheet["A1:E3"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
                balanceSheet["A1:E3"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
                balanceSheet["A1:E3"].CellStyle.Font.Bold = true;
                // The query depends on the number of account levels in use. Level counts outside 1
                // to 7 yield an empty query string.
                string querystr = GetQueryStringForBalanceSheet(AppSettings.SysNumberOfAccountLevelsUsed, fundstartmonth, (EndDate ?? DateTime.MinValue));
                // One row per account at the depth the query joins on, with the amount summed over
                // the period and its account type.
                var balanceSheetView = new WahooTable<BalanceSheetLineItem>(WahooConnection);
                balanceSheetView.UserId = StaticData.GaltezaUserId;
                await balanceSheetView.PrepareWahooQueryAndReadResults(querystr);
                // Types are compared in upper case. A row with a null Type matches none of the
                // three lists.
                var assetItems = balanceSheetView.Rows.Where(wh => wh?.Type?.ToUpper() == "A")?.ToList();
                var liabilityItems = balanceSheetView.Rows.Where(wh => wh?.Type?.ToUpper() == "L")?.ToList();
                // "F" and "E" types are both reported as equity/fund balance.
                var equityItems = balanceSheetView.Rows.Where(wh => wh?.Type?.ToUpper() == "F" || wh?.Type?.ToUpper() == "E")?.ToList();

                // Write Assets
                rownum = 4;
                // The asset total's SUM range starts at row 4, the first structure header.
                int beginassetrange = rownum;
                // This is reused as the row of each "Unassigned" header, first for assets, then
                // for liabilities, then for equity.
                int beginassetsrow = 0;
                // The structure lines from fdbs give each section its headers and list the
                // accounts to place under each header, in the order they were loaded.
                var assetStructure = fdbs.BalanceSheetTable.Rows.Where(wh => wh.LineCategory.ToUpper() == "A")?.ToList();
                var liabilityStructure = fdbs.BalanceSheetTable.Rows.Where(wh => wh.LineCategory.ToUpper() == "L")?.ToList();
                var equityStructure = fdbs.BalanceSheetTable.Rows.Where(wh => wh.LineCategory.ToUpper() == "F" || wh.LineCategory.ToUpper() == "E")?.ToList();
                // Each structure line with LineItems gets a header row, even when none of its
                // accounts has an amount.
                foreach (var item in assetStructure)
                {
                    // A structure line whose LineItems is null writes no row at all, not even a
                    // header.
                    if (item.LineItems != null)
                    {
                        int structrownum = rownum;
                        // The row where the line name goes is reserved first. Its total is filled
                        // in after the detail rows are known.
                        rownum++;
                        int beginrange = rownum;
                        // An account listed under two structure lines is written under both.
                        // IsUsed only keeps it out of the Unassigned section.
                        foreach (var accountid in item.LineItems)
                        {
                            // Accounts unknown to the chart of accounts are skipped even if they
                            // are listed in the structure.
                            if (glAcctsData?.GetGlAcctsFromId(accountid.GlAcctId) != null)
                            {
                                // The first asset row with this account id is used. Accounts
                                // without activity in the period have no row and are skipped.
                                var assetsitem = assetItems?.FirstOrDefault(fd => fd.GlAcctId == accountid.GlAcctId);
                                if (assetsitem != null)
                                {
                                    balanceSheet[$"B{rownum}"].Text = assetsitem.DisplayAccount;
                                    balanceSheet[$"C{rownum}"].Text = assetsitem.Name;
                                    balanceSheet[$"D{rownum}"].Value2 = assetsitem.Amount;
                                    // Detail rows are written in a smaller font than the bold
                                    // header rows.
                                    balanceSheet[$"B{rownum}:F{rownum}"].CellStyle.Font.Size = 10;
                                    // Marked accounts are left out of the "Unassigned" section
                                    // written below.
                                    assetsitem.IsUsed = true;
                                    rownum++;
                                }
                            }
                        }
                        // The header text and the bold style are applied only after the detail
                        // rows are written, in the row reserved earlier.
                        balanceSheet[$"B{structrownum}"].Text = item.LineName;
                        balanceSheet[$"B{structrownum}"].CellStyle.Font.Bold = true;
                        balanceSheet[$"D{structrownum}"].CellStyle.Font.Bold = true;
                        // With no matching detail rows, the header shows 0 and no group is
                        // created.
                        if (rownum > beginrange)
                        {
                            // The detail rows are grouped and collapsed, so only the header and
                            // its total show until the reader expands the group.
                            balanceSheet[$"B{beginrange}:F{rownum - 1}"].Group(ExcelGroupBy.ByRows);
                            balanceSheet[$"B{beginrange}:F{rownum - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
                            balanceSheet[$"D{structrownum}"].Formula = $"=SUM(D{beginrange}:D{rownum - 1})";
                        }
                        else
                        {
                            // An explicit 0 makes the header read 0 rather than blank. It also
                            // adds 0 to the halved section total.
                            balanceSheet[$"D{structrownum}"].Value2 = 0;
                        }

                    }
                }

                // The Unassigned header, when written, takes the row right after the last
                // structure group.
                beginassetsrow = rownum;
                // This is the first detail row of the Unassigned group, and it is reused by the
                // liability and equity sections.
                int unnamedassetrow = 0;
                // When unassigned accounts are turned off, ledger amounts not listed in the
                // structure are left off this sheet and its totals.
                if (UseUnassignedAccounts)
                {
                    balanceSheet[$"B{rownum}"].Text = "Unassigned Assets";
                    balanceSheet[$"B{rownum}:D{rownum}"].CellStyle.Font.Bold = true;
                    rownum++;
                    unnamedassetrow = rownum;
                    // This covers asset rows not placed under any structure line. That includes
                    // accounts whose id is not found in the chart of accounts, because the check
                    // above never marks them.
                    foreach (var item in assetItems)
                    {
                        if (!item.IsUsed)
                        {
                            balanceSheet[$"B{rownum}"].Text = item.DisplayAccount;
                            balanceSheet[$"C{rownum}"].Text = item.Name;
                            balanceSheet[$"D{rownum}"].Value2 = item.Amount;

                            rownum++;
                        }
                    }
                    // With no unassigned rows, the header's D cell stays empty and adds nothing to
                    // the total.
                    if (rownum > unnamedassetrow)
                    {
                        balanceSheet[$"B{unnamedassetrow}:F{rownum - 1}"].Group(ExcelGroupBy.ByRows);
                        balanceSheet[$"B{unnamedassetrow}:F{rownum - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
                        // The "Unassigned" header gets the sum of its rows so that it takes part
                        // in the halved total the same way as the structure headers.
                        balanceSheet[$"D{beginassetsrow}"].Formula = $"=SUM(D{unnamedassetrow}:D{rownum - 1})";
                    }
                }
                // A dotted line above the total separates it from the last group.
                balanceSheet[$"D{rownum}"].Borders[ExcelBordersIndex.EdgeTop].LineStyle = ExcelLineStyle.Dotted;

                balanceSheet[$"C{rownum}"].Text = "Asset Total: ";
                balanceSheet[$"C{rownum}"].CellStyle.Font.Bold = true;
                // Both the group header rows and their detail rows fall inside this range, and
                // each header holds a SUM of its own details, so every amount is counted twice and
                // the result is halved. For example, a header showing 500 over detail rows of 300
                // and 200 gives SUM = 1000, and 1000 / 2 = 500. This holds only while every detail
                // row sits under a header that sums it. A header left at 0 adds nothing.
                balanceSheet[$"D{rownum}"].Formula = $"=SUM(D{beginassetrange}:D{rownum - 1})/2";
                balanceSheet[$"D{rownum}"].CellStyle.Font.Bold = true;
                // The Balance Sheet Difference formula refers to this row.
                int assetTotalRow = rownum;

                // The Liabilities heading takes the row after the asset total.
                rownum++;

                balanceSheet[$"A{rownum}"].Text = "Liabilities";
                balanceSheet[$"A{rownum}"].CellStyle.Font.Bold = true;
                rownum++;
                // The liability total's halved SUM starts at the first liability header, below the
                // heading.
                beginassetrange = rownum;

                // Write Liabilities
                foreach (var item in liabilityStructure)
                {
                    // Liabilities follow the same layout as assets: a reserved header row, grouped
                    // and collapsed detail rows, and a header that sums its details.
                    if (item.LineItems != null)
                    {
                        int structrownum = rownum;
                        rownum++;
                        int beginrange = rownum;
                        foreach (var accountid in item.LineItems)
                        {
                            if (glAcctsData?.GetGlAcctsFromId(accountid.GlAcctId) != null)
                            {
                                // The first liability row with this account id is used. An account
                                // with no activity is skipped.
                                var liabilityItem = liabilityItems?.FirstOrDefault(fd => fd.GlAcctId == accountid.GlAcctId);
                                if (liabilityItem != null)
                                {
                                    balanceSheet[$"B{rownum}"].Text = liabilityItem.DisplayAccount;
                                    balanceSheet[$"C{rownum}"].Text = liabilityItem.Name;
                                    balanceSheet[$"D{rownum}"].Value2 = liabilityItem.Amount;
                                    balanceSheet[$"B{rownum}:F{rownum}"].CellStyle.Font.Size = 10;
                                    // Marked accounts are left out of the Unassigned Liabilities
                                    // section.
                                    liabilityItem.IsUsed = true;
                                    rownum++;
                                }
                            }
                        }
                        balanceSheet[$"B{structrownum}"].Text = item.LineName;
                        balanceSheet[$"B{structrownum}"].CellStyle.Font.Bold = true;
                        balanceSheet[$"D{structrownum}"].CellStyle.Font.Bold = true;
                        if (rownum > beginrange)
                        {
                            balanceSheet[$"B{beginrange}:F{rownum - 1}"].Group(ExcelGroupBy.ByRows);
                            balanceSheet[$"B{beginrange}:F{rownum - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
                            balanceSheet[$"D{structrownum}"].Formula = $"=SUM(D{beginrange}:D{rownum - 1})";
                        }
                        else
                        {
                            balanceSheet[$"D{structrownum}"].Value2 = 0;
                        }
                    }
                }

                // The Unassigned Liabilities header, when written, takes the row right after the
                // last liability group.
                beginassetsrow = rownum;
                if (UseUnassignedAccounts)
                {
                    balanceSheet[$"B{rownum}"].Text = "Unassigned Liabilities";
                    balanceSheet[$"B{rownum}:D{rownum}"].CellStyle.Font.Bold = true;
                    rownum++;
                    unnamedassetrow = rownum;
                    // This covers liability rows not placed under any structure line, including
                    // ids unknown to the chart of accounts.
                    foreach (var item in liabilityItems)
                    {
                        if (!item.IsUsed)
                        {
                            balanceSheet[$"B{rownum}"].Text = item.DisplayAccount;
                            balanceSheet[$"C{rownum}"].Text = item.Name;
                            balanceSheet[$"D{rownum}"].Value2 = item.Amount;

                            rownum++;
                        }
                    }
                    if (rownum > unnamedassetrow)
                    {
                        balanceSheet[$"B{unnamedassetrow}:F{rownum - 1}"].Group(ExcelGroupBy.ByRows);
                        balanceSheet[$"B{unnamedassetrow}:F{rownum - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
                        // The header sums its unassigned rows, so that the halved liability total
                        // counts them once.
                        balanceSheet[$"D{beginassetsrow}"].Formula = $"=SUM(D{unnamedassetrow}:D{rownum - 1})";
                    }
                }
                balanceSheet[$"D{rownum}"].Borders[ExcelBordersIndex.EdgeTop].LineStyle = ExcelLineStyle.Dotted;

                balanceSheet[$"C{rownum}"].Text = "Liabilities Total: ";
                balanceSheet[$"C{rownum}"].CellStyle.Font.Bold = true;
                // The range is halved for the same reason as the asset total. Header rows repeat
                // the sums of their detail rows, so the raw SUM counts each liability twice.
                balanceSheet[$"D{rownum}"].Formula = $"=SUM(D{beginassetrange}:D{rownum - 1})/2";
                balanceSheet[$"D{rownum}"].CellStyle.Font.Bold = true;

                // The Balance Sheet Difference formula refers to this row.
                int liabilityTotalRow = rownum;

                rownum++;

                balanceSheet[$"A{rownum}"].Text = "Equity/Fund Balance";
                balanceSheet[$"A{rownum}"].CellStyle.Font.Bold = true;
                rownum++;
                // The equity total's halved SUM starts at the first equity header, below its
                // heading.
                beginassetrange = rownum;
                foreach (var item in equityStructure)
                {
                    if (item.LineItems != null)
                    {
                        // Equity lines of both category F and category E share one section and
                        // follow the asset layout.
                        int structrownum = rownum;
                        rownum++;
                        int beginrange = rownum;
                        foreach (var accountid in item.LineItems)
                        {
                            if (glAcctsData?.GetGlAcctsFromId(accountid.GlAcctId) != null)
                            {
                                // The first equity row with this account id is used. An account
                                // with no activity is skipped.
                                var equityitem = equityItems?.FirstOrDefault(fd => fd.GlAcctId == accountid.GlAcctId);
                                if (equityitem != null)
                                {
                                    balanceSheet[$"B{rownum}"].Text = equityitem.DisplayAccount;
                                    balanceSheet[$"C{rownum}"].Text = equityitem.Name;
                                    balanceSheet[$"D{rownum}"].Value2 = equityitem.Amount;
                                    balanceSheet[$"B{rownum}:F{rownum}"].CellStyle.Font.Size = 10;
                                    // Marked accounts are left out of the Unassigned Equity/Funds
                                    // section.
                                    equityitem.IsUsed = true;
                                    rownum++;
                                }
                            }
                        }
                        balanceSheet[$"B{structrownum}"].Text = item.LineName;
                        balanceSheet[$"B{structrownum}"].CellStyle.Font.Bold = true;
                        balanceSheet[$"D{structrownum}"].CellStyle.Font.Bold = true;
                        if (rownum > beginrange)
                        {
                            balanceSheet[$"B{beginrange}:F{rownum - 1}"].Group(ExcelGroupBy.ByRows);
                            balanceSheet[$"B{beginrange}:F{rownum - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
                            balanceSheet[$"D{structrownum}"].Formula = $"=SUM(D{beginrange}:D{rownum - 1})";
                        }
                        else
                        {
                            balanceSheet[$"D{structrownum}"].Value2 = 0;
                        }

                    }
                }

                // The Unassigned Equity/Funds header, when written, takes the row right after the
                // last equity group.
                beginassetsrow = rownum;
                if (UseUnassignedAccounts)
                {
                    balanceSheet[$"B{rownum}"].Text = "Unassigned Equity/Funds";
                    balanceSheet[$"B{rownum}:D{rownum}"].CellStyle.Font.Bold = true;
                    rownum++;
                    unnamedassetrow = rownum;
                    // This covers equity rows not placed under any structure line, including ids
                    // unknown to the chart of accounts.
                    foreach (var item in equityItems)
                    {
                        if (!item.IsUsed)
                        {
                            balanceSheet[$"B{rownum}"].Text = item.DisplayAccount;
                            balanceSheet[$"C{rownum}"].Text = item.Name;
                            balanceSheet[$"D{rownum}"].Value2 = item.Amount;

                            rownum++;
                        }
                    }
                    if (rownum > unnamedassetrow)
                    {
                        balanceSheet[$"B{unnamedassetrow}:F{rownum - 1}"].Group(ExcelGroupBy.ByRows);
                        balanceSheet[$"B{unnamedassetrow}:F{rownum - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
                        // The header sums its unassigned rows, so that the halved equity total
                        // counts them once.
                        balanceSheet[$"D{beginassetsrow}"].Formula = $"=SUM(D{unnamedassetrow}:D{rownum - 1})";
                    }
                }
                balanceSheet[$"D{rownum}"].Borders[ExcelBordersIndex.EdgeTop].LineStyle = ExcelLineStyle.Dotted;

                balanceSheet[$"C{rownum}"].Text = "Equity/Fund Balance Total: ";
                balanceSheet[$"C{rownum}"].CellStyle.Font.Bold = true;
                // The range is halved for the same reason as the asset total. Header rows repeat
                // the sums of their detail rows, so the raw SUM counts each equity amount twice.
                balanceSheet[$"D{rownum}"].Formula = $"=SUM(D{beginassetrange}:D{rownum - 1})/2";
                balanceSheet[$"D{rownum}"].CellStyle.Font.Bold = true;

                // The Balance Sheet Difference formula refers to this row.
                int equityTotalRow = rownum;
                // Leaves one blank row between the equity total and the difference line.
                rownum += 2;
                // For example, assets totalling 1000 with liabilities of -400 and equity of -600
                // give a difference of 0.
                balanceSheet[$"C{rownum}"].Text = "Balance Sheet Difference";
                // The three totals are added, not subtracted. The cell reads zero only when
                // liabilities and equity carry the opposite sign to assets in the ledger amounts.
                balanceSheet[$"D{rownum}"].Formula = $"=D{assetTotalRow}+D{liabilityTotalRow}+D{equityTotalRow}";
                balanceSheet[$"C{rownum}:D{rownum}"].CellStyle.Font.Bold = true;
                // The format starts at row 5, so the first asset header in row 4 keeps the general
                // number format.
                balanceSheet[$"D5:D{balanceSheet.Rows.Length}"].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)"; // Analytical Accounting Format
                balanceSheet.UsedRange.AutofitColumns();
                // The row counter restarts for the Profit-Loss sheet, whose details start just
                // below its three title rows.
                rownum = 4;
                var plview = new WahooTable<PandLView>(WahooConnection);
                plview.UserId = StaticData.GaltezaUserId;
                plview.Rows.SuppressChangeNotifications = true;
                // The left join and the GROUP BY give one row per full eight-segment account with
                // activity in the fund. Its name, type and id come from the chart row that matches
                // on the compared segments, and ISNULL turns a missing id into 0.
                selstr = $"select glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5,glt.Acct6,glt.Acct7,glt.acct8,max(gla.AcctName)as Name,Max(gla.AcctType)as Type,ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId,SUM([Qty]) as Qty, SUM(glt.Amount) as Amount from GLTrans as glt left join(select acct1,acct2,acct3,acct4,acct5,acct6,acct7,acct8, AcctName,Accttype,AutoIncrementID from GLaccts) as gla on";

                // The join compares as many segments as there are levels in use. A level count
                // outside 1 to 8 leaves the ON clause empty.
                switch (AppSettings.SysNumberOfAccountLevelsUsed)
                {
                    // With one level, the join compares only Acct1, so every transaction in the
                    // fund joins to each account sharing that segment.
                    case 1:
                        selstr = $"{selstr} glt.acct1=gla.acct1";
                        break;
                    case 2:
                        selstr = $"{selstr} glt.acct1=gla.acct1 and glt.acct2=gla.acct2";
                        break;
                    case 3:
                        selstr = $"{selstr} glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3";
                        break;
                    case 4:
                        selstr = $"{selstr} glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 and glt.acct4=gla.acct4";
                        break;
                    case 5:
                        selstr = $"{selstr} glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 and glt.acct4=gla.acct4 and glt.acct5=gla.acct5";
                        break;
                    case 6:
                        selstr = $"{selstr} glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 and glt.acct4=gla.acct4 and glt.acct5=gla.acct5 and glt.acct6=gla.acct6";
                        break;
                    case 7:
                        selstr = $"{selstr} glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 and glt.acct4=gla.acct4 and glt.acct5=gla.acct5 and glt.acct6=gla.acct6 and glt.acct7=gla.acct7";
                        break;
                    // Case 8 is the only case that compares Acct8. GetQueryStringForBalanceSheet
                    // has no case 8.
                    case 8:
                        selstr = $"{selstr} glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 and glt.acct4=gla.acct4 and glt.acct5=gla.acct5 and glt.acct6=gla.acct6 and glt.acct7=gla.acct7 and glt.acct8=gla.acct8";
                        break;
                }


                // Only revenue ("R") and expense ("X") accounts are included, and entries with soe
                // "CE" are excluded from the profit and loss totals.
                selstr = $"{selstr} where glt.EffDate Between'{fundstartmonth:s}' and '{EndDate:s}' and glt.ACCT1='{SqlEscape(SelectedFinancial.Fund?.FundNumber)}' " +
                         $"and gla.AcctType in ('X','R') and soe not in ('CE') group by glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5,glt.Acct6,glt.Acct7,glt.Acct8";
                // Because the WHERE clause tests gla.AcctType, transactions without a matching
                // account are dropped even though the join is a left join.
                await plview.PrepareWahooQueryAndReadResults(selstr);
                // This marks the first row of each detail group on this sheet, first for revenue,
                // then for expenses.
                int begindetrows = 0;
                profitlossSheet[$"A1"].Text = AppSettings.OrgName;
                profitlossSheet[$"A1:D1"].Merge();
                // The title uses the calendar year of the fiscal year start date.
                profitlossSheet["A2"].Text = $"Profit/Loss Report for Fund {SelectedFinancial.Fund?.FundNumber} for Fiscal Year " +
                $"{SelectedFinancial?.FiscalYear.Year}";
                profitlossSheet[$"A2:D2"].Merge();
                profitlossSheet["A3"].Text = "Revenue";
                profitlossSheet[$"A3:D3"].Merge();
                profitlossSheet[$"A1:D3"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
                profitlossSheet[$"A1:D3"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
                profitlossSheet[$"A1:D3"].CellStyle.Font.Bold = true;
                profitlossSheet[$"A1:D3"].CellStyle.Font.Size = 12;
                // The fund's top account is the one whose AutoIncrementID equals the fund's
                // AccountLink.
                var top = glAcctsData?.AccountTable.Rows
                    .FirstOrDefault(fd => fd.AutoIncrementID == SelectedFinancial.Fund?.AccountLink);
                var fundAccounts = new List<GLAccts>();
                // Fills fundAccounts with the accounts under the fund's top account, in the order that
                // sets the report's row order.
                glAcctsData?.GetLevelChildren(top, AppSettings.SysNumberOfAccountLevelsUsed, ref fundAccounts, false);
                // The revenue group starts at row 4. Because rows advance before writing, row 4
                // stays blank.
                begindetrows = rownum;
                // The loop walks the whole account list twice, first keeping accounts of type R,
                // then those of type X.
                foreach (var curracct in fundAccounts)
                {
                    if (curracct != null)
                    {

                        if (curracct.AcctType?.ToUpper() != "R")
                        {
                            continue;
                        }
                        // Totals are matched by GlAcctId, so query rows whose id came back as 0
                        // are never shown. Only accounts under the fund's top account appear.
                        decimal? accountTotal = plview.Rows.Where(wh => wh.GlAcctId == curracct.AutoIncrementID).Sum(sm => sm.Amount);
                        // Accounts with no transactions also sum to 0 and are skipped.
                        if (accountTotal == 0)
                        {
                            continue;
                        }
                        // The row is advanced before writing, so the first row of the group range
                        // is left blank.
                        rownum++;
                        profitlossSheet[$"B{rownum}"].Text = curracct.DisplayAccount.Substring(4);
                        profitlossSheet[$"C{rownum}"].Text = curracct.AcctName;
                        // The account total is written as a number under the bold account row.
                        profitlossSheet[$"D{rownum}"].Value2 = accountTotal;
                        profitlossSheet[$"B{rownum}:D{rownum}"].CellStyle.Font.Bold = true;
                    }
                }
                // Leaves one blank row after the last revenue detail, inside the grouped range.
                rownum++;
                // Groups and collapses the detail rows so that only the totals show until the
                // reader expands them.
                profitlossSheet[$"B{begindetrows}:B{rownum - 1}"].Group(ExcelGroupBy.ByRows);
                profitlossSheet[$"B{begindetrows}:B{rownum - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
                // Two rows separate the last detail from the total. For example, with details in
                // rows 5 to 7, the total lands on row 9 and sums D4:D8.
                rownum++;
                // The Loss (Profit) formula refers to this row.
                int endrevrown = rownum;
                profitlossSheet[$"B{rownum}"].Text = "Total Revenue";
                profitlossSheet[$"D{rownum}"].Formula = $"=SUM(D{begindetrows}:D{rownum - 1})";
                profitlossSheet[$"B{rownum}:D{rownum}"].CellStyle.Font.Bold = true;
                profitlossSheet[$"B{rownum}:D{rownum}"].CellStyle.Font.Size = 12;
                rownum++;
                // The second step leaves one blank row before the Expenses heading.
                rownum++;

                profitlossSheet[$"A{rownum}"].Text = "Expenses";
                profitlossSheet[$"A{rownum}:D{rownum}"].Merge();
                profitlossSheet[$"A{rownum}:D{rownum}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
                profitlossSheet[$"A{rownum}:D{rownum}"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
                profitlossSheet[$"A{rownum}:D{rownum}"].CellStyle.Font.Bold = true;
                profitlossSheet[$"A{rownum}:D{rownum}"].CellStyle.Font.Size = 12;
                rownum++;
                // The expense group starts on the row after the heading, which stays blank because
                // rows advance before writing.
                begindetrows = rownum;
                foreach (var curracct in fundAccounts)
                {
                    if (curracct != null)
                    {
                        if (curracct.AcctType?.ToUpper() != "X")
                        {
                            continue;
                        }
                        // An expense account with no matching query rows sums to 0 and is skipped
                        // below.
                        decimal? accountTotal = plview.Rows.Where(wh => wh.GlAcctId == curracct.AutoIncrementID).Sum(sm => sm.Amount);
                        if (accountTotal == 0)
                        {
                            continue;
                        }
                        rownum++;
                        // As in the revenue loop, the first four characters of DisplayAccount are
                        // dropped.
                        profitlossSheet[$"B{rownum}"].Text = curracct.DisplayAccount.Substring(4);
                        profitlossSheet[$"C{rownum}"].Text = curracct.AcctName;
                        profitlossSheet[$"D{rownum}"].Value2 = accountTotal;
                        profitlossSheet[$"B{rownum}:D{rownum}"].CellStyle.Font.Bold = true;
                    }
                }
                // Leaves one blank row after the last expense detail, inside the grouped range.
                rownum++;
                profitlossSheet[$"B{begindetrows}:B{rownum - 1}"].Group(ExcelGroupBy.ByRows);
                profitlossSheet[$"B{begindetrows}:B{rownum - 1}"].CollapseGroup(ExcelGroupBy.ByRows);

                rownum++;
                // The Loss (Profit) formula refers to this row.
                int endexrow = rownum;
                profitlossSheet[$"B{rownum}"].Text = "Total Expenses";
                profitlossSheet[$"D{rownum}"].Formula = $"=SUM(D{begindetrows}:D{rownum - 1})";
                profitlossSheet[$"B{rownum}:D{rownum}"].CellStyle.Font.Bold = true;
                profitlossSheet[$"B{rownum}:D{rownum}"].CellStyle.Font.Size = 12;
                rownum++;
                // For example, revenue of -5000 and expenses of 4200 give -800, a profit.
                profitlossSheet[$"B{rownum}"].Text = "Loss (Profit)";
                // Revenue and expense totals are added. Their signs come from the ledger amounts,
                // so a positive result is a loss and a negative result is a profit, matching the
                // label.
                profitlossSheet[$"D{rownum}"].Formula = $"=D{endrevrown}+D{endexrow}";
                profitlossSheet[$"B{rownum}:D{rownum}"].CellStyle.Font.Bold = true;
                profitlossSheet[$"B{rownum}:D{rownum}"].CellStyle.Font.Size = 12;
                // The accounting format covers column D from row 5 to the last used row.
                profitlossSheet[$"D5:D{profitlossSheet.Rows.Length}"].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)"; // Analytical Accounting Format

                // Auto-fit column widths
                profitlossSheet.UsedRange.AutofitColumns();
                // Protects the workbook structure (sheets cannot be added, removed or renamed) but
                // not its windows.
                pWorkBook.Protect(true, false);
                // Reached only when every sheet was written.
                HideBusy(true);
            }
            catch (Exception ex)
            {
                // Any failure after validation ends here, whether from a query, a Substring call
                // or a missing month sheet. The sheets may be partly written, and the caller still
                // opens them.
                HideBusy(true);
                _logger?.LogError(ex, " There was an issue with creating the financial statements.");
                WpfMessageBox.Show(WpfWindow, $" Problem with creating the financial statements. {System.Environment.NewLine} Please try again."
                    , "Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
                return;
            }
        }

        /// <summary>
        /// Returns six values for the given month (1 to 12), taking T fields twelve apart: month,
        /// month+12, and so on up to month+60. For example, month 3 gives T3, T15, T27, T39, T51
        /// and T63. Null fields become 0. Any other month value returns an empty list, and indexing
        /// [5] on it throws.
        /// </summary>
        public static List<decimal> MonthlyTrends(FdBudget row, int month)
        {
            // CreateMonthSpreadsheet uses only index 5, so for calendar months 1 to 12 the value
            // used is T61 to T72.
            var trends = new List<decimal>();
            // CreateMonthSpreadsheet passes the calendar month, not the M-sheet number. With a
            // July start, sheet M1 reads T7, T19 and so on, and uses T67.
            switch (month)
            {
                case 1:
                    trends.Add(row.T1.GetValueOrDefault());
                    trends.Add(row.T13.GetValueOrDefault());
                    trends.Add(row.T25.GetValueOrDefault());
                    trends.Add(row.T37.GetValueOrDefault());
                    trends.Add(row.T49.GetValueOrDefault());
                    trends.Add(row.T61.GetValueOrDefault());
                    break;
                case 2:
                    trends.Add(row.T2.GetValueOrDefault());
                    trends.Add(row.T14.GetValueOrDefault());
                    trends.Add(row.T26.GetValueOrDefault());
                    trends.Add(row.T38.GetValueOrDefault());
                    trends.Add(row.T50.GetValueOrDefault());
                    trends.Add(row.T62.GetValueOrDefault());
                    break;
                case 3:
                    trends.Add(row.T3.GetValueOrDefault());
                    trends.Add(row.T15.GetValueOrDefault());
                    trends.Add(row.T27.GetValueOrDefault());
                    trends.Add(row.T39.GetValueOrDefault());
                    trends.Add(row.T51.GetValueOrDefault());
                    trends.Add(row.T63.GetValueOrDefault());
                    break;
                case 4:
                    trends.Add(row.T4.GetValueOrDefault());
                    trends.Add(row.T16.GetValueOrDefault());
                    trends.Add(row.T28.GetValueOrDefault());
                    trends.Add(row.T40.GetValueOrDefault());
                    trends.Add(row.T52.GetValueOrDefault());
                    trends.Add(row.T64.GetValueOrDefault());
                    break;
                case 5:
                    trends.Add(row.T5.GetValueOrDefault());
                    trends.Add(row.T17.GetValueOrDefault());
                    trends.Add(row.T29.GetValueOrDefault());
                    trends.Add(row.T41.GetValueOrDefault());
                    trends.Add(row.T53.GetValueOrDefault());
                    trends.Add(row.T65.GetValueOrDefault());
                    break;
                case 6:
                    trends.Add(row.T6.GetValueOrDefault());
                    trends.Add(row.T18.GetValueOrDefault());
                    trends.Add(row.T30.GetValueOrDefault());
                    trends.Add(row.T42.GetValueOrDefault());
                    trends.Add(row.T54.GetValueOrDefault());
                    trends.Add(row.T66.GetValueOrDefault());
                    break;
                case 7:
                    trends.Add(row.T7.GetValueOrDefault());
                    trends.Add(row.T19.GetValueOrDefault());
                    trends.Add(row.T31.GetValueOrDefault());
                    trends.Add(row.T43.GetValueOrDefault());
                    trends.Add(row.T55.GetValueOrDefault());
                    trends.Add(row.T67.GetValueOrDefault());
                    break;
                case 8:
                    trends.Add(row.T8.GetValueOrDefault());
                    trends.Add(row.T20.GetValueOrDefault());
                    trends.Add(row.T32.GetValueOrDefault());
                    trends.Add(row.T44.GetValueOrDefault());
                    trends.Add(row.T56.GetValueOrDefault());
                    trends.Add(row.T68.GetValueOrDefault());
                    break;
                case 9:
                    trends.Add(row.T9.GetValueOrDefault());
                    trends.Add(row.T21.GetValueOrDefault());
                    trends.Add(row.T33.GetValueOrDefault());
                    trends.Add(row.T45.GetValueOrDefault());
                    trends.Add(row.T57.GetValueOrDefault());
                    trends.Add(row.T69.GetValueOrDefault());
                    break;
                case 10:
                    trends.Add(row.T10.GetValueOrDefault());
                    trends.Add(row.T22.GetValueOrDefault());
                    trends.Add(row.T34.GetValueOrDefault());
                    trends.Add(row.T46.GetValueOrDefault());
                    trends.Add(row.T58.GetValueOrDefault());
                    trends.Add(row.T70.GetValueOrDefault());
                    break;
                case 11:
                    trends.Add(row.T11.GetValueOrDefault());
                    trends.Add(row.T23.GetValueOrDefault());
                    trends.Add(row.T35.GetValueOrDefault());
                    trends.Add(row.T47.GetValueOrDefault());
                    trends.Add(row.T59.GetValueOrDefault());
                    trends.Add(row.T71.GetValueOrDefault());
                    break;
                case 12:
                    trends.Add(row.T12.GetValueOrDefault());
                    trends.Add(row.T24.GetValueOrDefault());
                    trends.Add(row.T36.GetValueOrDefault());
                    trends.Add(row.T48.GetValueOrDefault());
                    trends.Add(row.T60.GetValueOrDefault());
                    trends.Add(row.T72.GetValueOrDefault());
                    break;

            }
            return trends;
        }

        /// <summary>
        /// Rebuilds sheets M1 to M12. Each sheet lists the same revenue and expense lines, in the
        /// same rows, as Budget Details. The actual is the sum of the tagged distribution rows for
        /// one calendar month. The budget is a percent of the yearly budget on Budget Details, and
        /// the adjustment a percent of the adjustments dated up to EndDate.
        /// </summary>
        private void CreateMonthSpreadsheet(WahooTable<GltDistributionsListView> gltview,
             SynchronizedObservableCollection<FdBudget> budgetrows, SynchronizedObservableCollection<FdBudget> adjrows, IWorkbook pWorkBook)
        {
            // With no workbook, no month sheet is written.
            if (pWorkBook == null)
            {
                return;
            }
            // M1 is the first month of the fiscal year, not January. With a start month of 7, M1
            // shows calendar month 7 and M12 shows month 6. The zero-based index wraps from 11
            // back to 0.
            var currentstartmonth = StaticData.SysFiscalYearStartMonthNumber;
            // Converts the start month (1 to 12) to a zero-based index into the months list. A
            // start month outside 1 to 12 makes the list indexer throw.
            currentstartmonth = currentstartmonth - 1;
            // Index i holds month i+1, so the index alone picks the calendar month.
            var months = new List<int>() { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };

            // Each pass clears and rebuilds one "M" sheet, so running the build again replaces the
            // earlier months.
            for (int month = 1; month < 13; month++)
            {
                // For example, a start month of 7 gives index 6. M1 takes month 7 and M6 takes
                // month 12, then the index wraps to 0, so M7 takes month 1 and M12 takes month 6.
                int currentmonth = months[currentstartmonth];
                currentstartmonth++;
                if (currentstartmonth > 11)
                {
                    currentstartmonth = 0;
                }

                // Month is the calendar month from the grouped query. The query covers only one
                // fiscal year, so each calendar month appears at most once per account.
                var monthRows = gltview?.Rows?.Where(wh => wh.Month == currentmonth);

                var monthsheet = pWorkBook.Worksheets[$"M{month}"];
                // Clears whatever the sheet held before it is rebuilt.
                monthsheet.Clear();
                // Turns on formula evaluation for this sheet, including the formulas that refer to
                // Budget Details.
                monthsheet.EnableSheetCalculations();
                // The heading rows repeat the Budget Details layout, so data also starts at row 5.
                monthsheet["C3"].Text = "Budget";
                monthsheet["C3:E3"].Merge();
                monthsheet["C4"].Text = "Budget";
                monthsheet["D4"].Text = "Adjustments";
                monthsheet["E4"].Text = "Actual";
                monthsheet["F3"].Text = "Variance";
                monthsheet["F3:G3"].Merge();
                monthsheet["F4"].Text = "Dollar";
                monthsheet["G4"].Text = "Percent";
                monthsheet["A4"].Text = "Revenue";
                monthsheet["A4"].CellStyle.Font.Bold = true;
                monthsheet["C3:G4"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
                monthsheet["C3:G4"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
                // Unlike Budget Details, the bold style here also covers column B of the heading
                // rows.
                monthsheet["B3:G4"].CellStyle.Font.Bold = true;
                monthsheet["C4:G4"].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Medium;

                monthsheet["A1"].Text = AppSettings.OrgName;
                monthsheet["A1"].CellStyle.Font.Bold = true;
                monthsheet["A1:G1"].Merge();

                // "Month" here is the fiscal position from 1 to 12, matching the sheet name, not
                // the calendar month.
                monthsheet["A2"].Text = $"Budget Detail for {SelectedFinancial?.Fund?.FundNumber} for Month {month} for Fiscal Year " + $"{SelectedFinancial?.FiscalYear.Year}";
                monthsheet["A2"].CellStyle.Font.Bold = true;
                monthsheet["A2:G2"].Merge();
                monthsheet["A1:G3"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
                monthsheet["A1:G3"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
                // Row 5 must match the first data row of Budget Details, because column C refers
                // to that sheet by row number.
                int rownum = 5;
                int beginrow = rownum;
                // A null list gives no rows, and the totals then sum an empty range.
                foreach (var row in budgetrows ?? Enumerable.Empty<FdBudget>())
                {
                    if (!row.IsExpense && row.Account != null)
                    {
                        string compstring;
                        // The same key format as the level passes, so only rows tagged for this
                        // exact line and level are summed.
                        compstring = row.GlAcctId.ToString() + row.Account?.AcctLevel + row.DisplayType;
                        // Only distribution rows for this sheet's calendar month are summed. A
                        // month with no tagged rows gives 0.
                        decimal? amt = monthRows?.Where(wh => string.Equals(wh.LevelKey, compstring, StringComparison.CurrentCulture)).Sum(sm => sm.Amount);
                        var adjsum = adjrows?.Where(wh => !wh.IsExpense && wh.GlAcctId == row.GlAcctId && wh.EffDate <= EndDate).Sum(am => am.BudgetAmt);
                        // As on Budget Details, the first four characters of DisplayAccount are
                        // dropped.
                        monthsheet[$"A{rownum}"].Text = row.DisplayAccount?.Substring(4);
                        monthsheet[$"B{rownum}"].Text = row.Name;
                        // The trend values are looked up by calendar month, so each sheet uses the
                        // percent for the month it shows.
                        var trends = MonthlyTrends(row, currentmonth);
                        // The monthly budget is the sixth trend value, taken as a percent of the
                        // yearly budget in column C on the same row of 'Budget Details'. For
                        // example, a trend of 8.5 and a yearly budget of 12000 give 1020. The
                        // reference is by row number, so this sheet's row layout (start at row 5,
                        // one blank row, the total, then the "Expense" heading) must stay
                        // identical to the Budget Details sheet.
                        monthsheet[$"C{rownum}"].Formula = $"=({trends[5]} *'Budget Details'!C{rownum})/100";
                        if (adjsum != 0)
                        {
                            // The adjustment is scaled by the same monthly percent as the budget.
                            // The adjustment sum includes every adjustment up to EndDate, not only
                            // those in this month.
                            monthsheet[$"D{rownum}"].Formula = $"=({trends[5]}*{adjsum})/100";
                        }
                        // amt is null only when gltview or its Rows is null. Otherwise a month
                        // with no activity writes 0.
                        if (amt != null)
                            monthsheet[$"E{rownum}"].Value2 = amt;
                        // The monthly variance uses the same formulas as Budget Details, applied
                        // to the monthly budget and adjustment.
                        monthsheet[$"F{rownum}"].Formula = $"=E{rownum}-(C{rownum}+D{rownum})";
                        monthsheet[$"G{rownum}"].Formula = $"=IF(C{rownum}=0,,(E{rownum}/(C{rownum}+D{rownum}))-1)";
                        monthsheet[$"G{rownum}"].NumberFormat = "0.00%";
                        rownum++;
                    }
                }
                // Leaves one blank row before the revenue total, as on Budget Details, so the
                // Expense heading lands on the same row on both sheets.
                rownum++;
                monthsheet[$"B{rownum}"].Text = "Revenue Total: ";
                // For example, revenue in rows 5 to 9 gives a total on row 11 that sums C5:C10.
                monthsheet[$"C{rownum}"].Formula = $"=SUM(C{beginrow}:C{rownum - 1})";
                monthsheet[$"D{rownum}"].Formula = $"=SUM(D{beginrow}:D{rownum - 1})";
                monthsheet[$"E{rownum}"].Formula = $"=SUM(E{beginrow}:E{rownum - 1})";
                monthsheet[$"F{rownum}"].Formula = $"=E{rownum}-(C{rownum}+D{rownum})";
                monthsheet[$"G{rownum}"].Formula = $"=IF(C{rownum}=0,,(E{rownum}/(C{rownum}+D{rownum}))-1)";
                monthsheet[$"G{rownum}"].NumberFormat = "0.00%";
                monthsheet[$"B{rownum}:G{rownum}"].CellStyle.Font.Bold = true;
                // The accounting format covers the revenue section and its total. The expense
                // section is formatted again further down.
                monthsheet[$"C5:F{monthsheet.Rows.Length}"].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)"; // Analytical Accounting Format

                // The Expense heading follows the total directly, matching Budget Details.
                rownum++;

                monthsheet[$"A{rownum}"].Text = "Expense";
                monthsheet[$"A{rownum}"].CellStyle.Font.Bold = true;
                rownum++;
                // Expense rows start here, on the same row number as on Budget Details.
                int expenseStartRow = rownum;
                foreach (var row in budgetrows ?? Enumerable.Empty<FdBudget>())
                {
                    if (row.IsExpense && row.Account != null)
                    {
                        string compstring;
                        compstring = row.GlAcctId.ToString() + row.Account?.AcctLevel + row.DisplayType;
                        decimal? amt = monthRows?.Where(wh => string.Equals(wh.LevelKey, compstring, StringComparison.CurrentCulture)).Sum(sm => sm.Amount);
                        var adjsum = adjrows?.Where(wh => wh.IsExpense && wh.GlAcctId == row.GlAcctId && wh.EffDate <= EndDate).Sum(am => am.BudgetAmt);
                        monthsheet[$"A{rownum}"].Text = row.DisplayAccount?.Substring(4);
                        monthsheet[$"B{rownum}"].Text = row.Name;
                        var trends = MonthlyTrends(row, currentmonth);
                        // The row reference into 'Budget Details' depends on the expense section
                        // starting at the same row on both sheets. This holds because both sheets
                        // write the same revenue rows, blank row, total and heading before it.
                        monthsheet[$"C{rownum}"].Formula = $"=({trends[5]} *'Budget Details'!C{rownum})/100";
                        if (adjsum != 0)
                        {
                            // The summed adjustment is written into the formula as a number,
                            // scaled by the same trend percent as the budget.
                            monthsheet[$"D{rownum}"].Formula = $"=({trends[5]}*{adjsum})/100";
                        }
                        if (amt != null)
                            monthsheet[$"E{rownum}"].Value2 = amt;
                        monthsheet[$"F{rownum}"].Formula = $"=E{rownum}-(C{rownum}+D{rownum})";
                        monthsheet[$"G{rownum}"].Formula = $"=IF(C{rownum}=0,,(E{rownum}/(C{rownum}+D{rownum}))-1)";
                        monthsheet[$"G{rownum}"].NumberFormat = "0.00%";
                        rownum++;
                    }
                }
                // Unlike Budget Details, no blank row comes before the expense total, so the two
                // sheets place this total on different rows. No cross-sheet formula refers to it.
                monthsheet[$"B{rownum}"].Text = "Expense Total: ";
                monthsheet[$"C{rownum}"].Formula = $"=SUM(C{expenseStartRow}:C{rownum - 1})";
                monthsheet[$"D{rownum}"].Formula = $"=SUM(D{expenseStartRow}:D{rownum - 1})";
                monthsheet[$"E{rownum}"].Formula = $"=SUM(E{expenseStartRow}:E{rownum - 1})";
                monthsheet[$"F{rownum}"].Formula = $"=E{rownum}-(C{rownum}+D{rownum})";
                monthsheet[$"G{rownum}"].Formula = $"=IF(C{rownum}=0,,(E{rownum}/(C{rownum}+D{rownum}))-1)";
                monthsheet[$"G{rownum}"].NumberFormat = "0.00%";
                monthsheet[$"B{rownum}:G{rownum}"].CellStyle.Font.Bold = true;
                // Number formats start at the expense section and run to the last used row.
                monthsheet[$"C{expenseStartRow}:F{monthsheet.Rows.Length}"].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)"; // Analytical Accounting Format
                monthsheet[$"I{expenseStartRow}:I{monthsheet.Rows.Length}"].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)"; // Analytical Accounting Format
                // The border starts at row 4 here, while on Budget Details it starts at row 2.
                monthsheet["E4:E" + monthsheet.Rows.Length.ToString()].Borders[ExcelBordersIndex.EdgeRight].LineStyle = ExcelLineStyle.Medium;
                monthsheet.UsedRange.AutofitColumns();
            }
        }
        /// <summary>
        /// Returns an empty string when there is no selection or the dialog is cancelled, and
        /// SaveExcel treats that as nothing to save. The suggested name uses the calendar year of
        /// the fiscal year start. For example, a year starting in July 2023 for fund 10 suggests
        /// "2023 10 Financials.xlsx", while the list shows the label 10-2024.
        /// </summary>
        public static string GetSaveFileName(Financials selectedFinancial)
        {
            if (selectedFinancial == null)
            {
                return string.Empty;
            }
            // The ClientGuid gives this dialog its own remembered folder, separate from other file
            // dialogs in the application.
            Microsoft.Win32.SaveFileDialog saveDialog = new()
            {
                Title = "Please choose the folder and filename to save the worksheet to.",
                Filter = "Excel|*.xlsx|All Files|*.*",
                FileName = $"{selectedFinancial.FiscalYear.Year} {selectedFinancial.Fund?.FundNumber} Financials.xlsx",
                ClientGuid = Galteza.Data.Common.FileDialogGuids.FinancialStatements
            };

            // A null result (no answer) is treated as a cancel, the same as false.
            if (!saveDialog.ShowDialog() ?? true)
            {
                return string.Empty;
            }
            // The full path chosen in the dialog is returned.
            return saveDialog.FileName;
        }

        /// <summary>
        /// Saves what the spreadsheet control currently holds, so the file reflects the last build
        /// opened in the window. Nothing is rebuilt here.
        /// </summary>
        [RelayCommand]
        private async Task SaveExcel()
        {
            try
            {
                var fileName = GetSaveFileName(SelectedFinancial);
                // An empty name means no selection or a cancelled dialog, and the method stops
                // without a message.
                if (string.IsNullOrEmpty(fileName)) return;
                (WpfWindow as FinancialStatementMunicipalWindow)?.spreadsheet.SaveAs(fileName);
                // The confirmation is shown only after SaveAs returns without throwing.
                await GaltezaBaseViewModel.ShowSaveConfirmationAsync(WpfWindow, "Saved Successfully.", "Saved Successfully", MenuId.FinancialStatementMunicipal);
            }
            catch (System.IO.IOException)
            {
                // Every IOException leads to the message about a workbook in use, whatever its
                // cause.
                WpfMessageBox.Show(WpfWindow, "A workbook with the same name is currently being used. " +
                       System.Environment.NewLine + "Close the workbook before saving or use a different name.", "Unable to Save",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                // Any other failure is reported with the exception attached to the message box.
                WpfMessageBox.Show(WpfWindow, "There was an error with saving the workbook.", "Unable to Save",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: ex) ;
            }
        }

        /// <summary>
        /// Builds the balance sheet query for the number of account levels in use. Each case sums
        /// GLTrans amounts for the selected fund per account at that depth, joined to the chart
        /// accounts of exactly that depth. Both dates are formatted as yyyyMMdd, so only the date
        /// part of the end date takes part in the comparison. Rows whose account type is not L, E,
        /// A or F are dropped by the WHERE clause.
        /// </summary>
        private string GetQueryStringForBalanceSheet(int acctlvlsused, DateTime begingdate, DateTime enddate)
        {
            string sql = string.Empty;
            // Zero levels returns an empty string, and so does any value without a case below.
            if (acctlvlsused == 0)
            {
                return sql;
            }
            // Only level counts 1 to 7 have a case. Any other value leaves the string empty.
            switch (acctlvlsused)
            {
                // With one level, the join uses only the chart accounts whose Acct2 is null, so
                // each fund's transactions sum into its single top-level account.
                case 1:
                    sql = $"select glt.Acct1,max(gla.AcctName)as Name,Max(gla.AcctType)as Type,ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId, " +
                   $"SUM(glt.Amount) as Amount from GLTrans as glt " +
                   $"left join(select acct1,AcctName,Accttype,AutoIncrementID from GLaccts where acct2 is null) as gla " +
                   $"on glt.acct1=gla.acct1 " +
                   $"where glt.EffDate>='{begingdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and " +
                   $"glt.EffDate<='{enddate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and gla.AcctType in ('L','E','A','F') and glt.ACCT1='{SqlEscape(SelectedFinancial?.Fund?.FundNumber)}'" +
                   $"group by glt.Acct1";
                    break;
                // With two levels, the join uses accounts that have Acct2 but no Acct3, and the
                // sums are grouped per Acct1 and Acct2 pair.
                case 2:
                    sql = $"select glt.Acct1,glt.Acct2,max(gla.AcctName)as Name,Max(gla.AcctType)as Type, ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId, "
                        + $"SUM(glt.Amount) as Amount from GLTrans as glt " +
                        $"left join(select acct1,acct2,AcctName,Accttype,AutoIncrementID from GLaccts where acct3 is null) as gla on glt.acct1=gla.acct1 and glt.acct2=gla.acct2 " +
                        $"where glt.EffDate>='{begingdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and glt.EffDate<='{enddate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and gla.AcctType in ('L','E','A','F') and glt.ACCT1='{SqlEscape(SelectedFinancial?.Fund?.FundNumber)}'" +
                        $"group by glt.Acct1,glt.Acct2";
                    break;
                // The pattern continues: the join uses the accounts whose segment after the last
                // one in use is null.
                case 3:
                    sql = $"select glt.Acct1,glt.Acct2,glt.Acct3,max(gla.AcctName)as Name,Max(gla.AcctType)as Type,ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId, " +
                          $"SUM(glt.Amount) as Amount from GLTrans as glt " +
                          $"left join(select acct1,acct2,acct3,AcctName,Accttype,AutoIncrementID from GLaccts where acct4 is null) as gla on " +
                          $"glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 " +
                          $"where glt.EffDate>='{begingdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and glt.EffDate<='{enddate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and gla.AcctType in ('L','E','A','F') and glt.ACCT1='{SqlEscape(SelectedFinancial?.Fund?.FundNumber)}'" +
                          $"group by glt.Acct1,glt.Acct2,glt.Acct3";
                    break;
                case 4:
                    sql = $"select glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,max(gla.AcctName)as Name,Max(gla.AcctType)as Type,ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId, " +
                          $"SUM(glt.Amount) as Amount from GLTrans as glt " +
                          $"left join(select acct1,acct2,acct3,acct4,AcctName,Accttype,AutoIncrementID from GLaccts where acct5 is null) as gla on " +
                          $"glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 and glt.acct4=gla.acct4 " +
                          $"where glt.EffDate>='{begingdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and glt.EffDate<='{enddate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and gla.AcctType in ('L','E','A','F') and glt.ACCT1='{SqlEscape(SelectedFinancial?.Fund?.FundNumber)}'" +
                          $"group by glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4";
                    break;
                case 5:
                    sql = $"select glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5,max(gla.AcctName)as Name,Max(gla.AcctType)as Type,ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId, " +
                          $"SUM(glt.Amount) as Amount from GLTrans as glt " +
                          $"left join(select acct1,acct2,acct3,acct4,acct5, AcctName,Accttype,AutoIncrementID from GLaccts where acct6 is null) as gla on " +
                          $"glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 and glt.acct4=gla.acct4 " +
                          $"and glt.acct5=gla.acct5 where glt.EffDate>='{begingdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and glt.EffDate<='{enddate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and gla.AcctType in ('L','E','A','F') and glt.ACCT1='{SqlEscape(SelectedFinancial?.Fund?.FundNumber)}'" +
                          $"group by glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5";
                    break;
                case 6:
                    sql = $"select glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5,glt.Acct6,max(gla.AcctName)as Name,Max(gla.AcctType)as Type,ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId, " +
                          $"SUM(glt.Amount) as Amount from GLTrans as glt " +
                          $"left join(select acct1,acct2,acct3,acct4,acct5,acct6, AcctName,Accttype,AutoIncrementID from GLaccts where acct7 is null) as gla on " +
                          $"glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 and glt.acct4=gla.acct4 " +
                          $"and glt.acct5=gla.acct5 and glt.acct6=gla.acct6 where glt.EffDate>='{begingdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and glt.EffDate<='{enddate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and gla.AcctType in ('L','E','A','F') and glt.ACCT1='{SqlEscape(SelectedFinancial?.Fund?.FundNumber)}'" +
                          $"group by glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5,glt.Acct6";
                    break;
                case 7:
                    // The seven-level case has no null filter on the chart accounts, so every
                    // account row that matches on Acct1 to Acct7 takes part in the join.
                    sql = $"select glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5,glt.Acct6,glt.Acct7,max(gla.AcctName)as Name,Max(gla.AcctType)as Type,ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId, " +
                          $"SUM(glt.Amount) as Amount from GLTrans as glt " +
                          $"left join(select acct1,acct2,acct3,acct4,acct5,acct6,acct7, AcctName,Accttype,AutoIncrementID from GLaccts) as gla on " +
                          $"glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 and glt.acct4=gla.acct4 " +
                          $"and glt.acct5=gla.acct5 and glt.acct6=gla.acct6 and glt.acct7=gla.acct7 where glt.EffDate>='{begingdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and glt.EffDate<='{enddate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and gla.AcctType in ('L','E','A','F') and glt.ACCT1='{SqlEscape(SelectedFinancial?.Fund?.FundNumber)}'" +
                          $"group by glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5,glt.Acct6,glt.Acct7";
                    break;

            }
            return sql;
        }

        /// <summary>
        /// Must finish before a build. The build resolves accounts through glAcctsData and needs
        /// FinancialsTable rows that carry their Fund. On failure, the window is closed.
        /// </summary>
        public async override Task OnLoadedAsync(object passed)
        {
            try
            {
                ShowBusy("Loading Accounts");
                // The base load runs first, since the table set-up and the queries below use its
                // connection.
                await base.OnLoadedAsync(passed);
                // Loads the chart of accounts that the build uses to resolve accounts, fill in
                // names and walk the fund's account tree.
                if (glAcctsData != null) await glAcctsData.LoadDataAsync(WahooConnection, true);
                // Applies the user's rights for this menu before the data is shown.
                RefreshUserSecurityRights(MenuId.FinancialStatementMunicipal);

                this.WahooTableConfiguration(FinancialsTable);
                // Change notifications are suppressed during the bulk load and turned back on
                // afterwards so that the list refreshes once.
                FinancialsTable.Rows.SuppressChangeNotifications = true;
                // Newest fiscal year first. Notifications are turned back on straight after the
                // load.
                await FinancialsTable.PrepareWahooQueryAndReadResults("select * from Financials order by FiscalYear desc");
                FinancialsTable.Rows.SuppressChangeNotifications = false;
                this.WahooTableConfiguration(_fundsTable);
                _fundsTable.Rows.SuppressChangeNotifications = true;
                // All funds are loaded, because any financial may point to any of them.
                await _fundsTable.PrepareWahooQueryAndReadResults("select * from Funds");
                foreach (var fund in _fundsTable.Rows)
                {
                    // Resolves each fund's linked account with one awaited call per fund.
                    var actLink = await CogMsdbHelpers.ResolveAccountLink(fund.AccountLink, WahooConnection);
                    // FundNumber is replaced by the Acct1 segment of the fund's linked account.
                    // Financials and the queries filter on ACCT1 using this value.
                    if (actLink != null) fund.FundNumber = actLink.Acct1;

                }

                foreach (var financial in FinancialsTable.Rows)
                {
                    // A financial whose FundId matches no fund keeps a null Fund, and the build
                    // refuses it with a message.
                    var fundfrmtbl = _fundsTable.Rows.FirstOrDefault(fd => fd.FundId == financial.FundId);
                    if (fundfrmtbl != null)
                    {
                        financial.Fund = fundfrmtbl;
                        // The fiscal year is labelled by the calendar year in which it ends. A
                        // year starting in January ends the same year, while one starting 1 Jul
                        // 2023 ends on 30 Jun 2024 and is labelled 2024.
                        if (financial.FiscalYear.AddYears(1).AddDays(-1).Year > financial.FiscalYear.Year)
                        {
                            // For example, a year starting 1 Jul 2023 ends on 30 Jun 2024, so
                            // FiscalYearInt is 2024.
                            financial.FiscalYearInt = financial.FiscalYear.Year + 1;
                        }
                        else
                        {
                            financial.FiscalYearInt = financial.FiscalYear.Year;
                        }
                        // For example, fund 10 with a fiscal year ending in 2024 gives "10-2024".
                        financial.DisplayString = financial.Fund.FundNumber + "-" + financial.FiscalYearInt.ToString();
                    }
                }


                // Clears the busy indicator once the financials and funds are loaded and linked.
                HideBusy(false);
            }
            catch (Exception ex)
            {
                // Any failure while loading accounts, financials or funds ends up here.
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Financial Statements.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Financial Statements."
                    , "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
                // Load is marked complete before closing so that the window can close after the
                // error.
                IsLoadedCompleted = true;
                // The window is closed after the error message, so it never shows a partly loaded
                // list.
                WpfWindow?.Close();
                return;
            }
        }

    }
}
