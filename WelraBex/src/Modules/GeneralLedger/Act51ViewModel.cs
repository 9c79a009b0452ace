/*
 * Builds the Act 51 report for a chosen year as an Excel workbook and shows it in the window's
 * spreadsheet control. OnLoadedAsync must run first: it loads the GL account tree, configures the
 * tables and fills the year list from transaction dates. Each Act 51 line maps to GL accounts by
 * Act51LineId, and GetAllAccts and CreateAct51Lines expand those accounts down to level-7 accounts
 * through GetLevelChildren. They then total the Act 51 data rows that match on the seven account
 * segments. The Create methods write those totals into worksheet rows, put SUM formulas on a
 * header row and collapse the detail rows beneath it.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.XlsIO;
using System.IO;
using System.Windows;
using WahooORM;


namespace WelraBex.Modules.GeneralLedger
{
    public partial class Act51ViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Public so the year picker can bind to it; filled in OnLoadedAsync with the distinct
        /// transaction years, newest first.
        /// </summary>
        public WahooTable<ValidYears> YearTable { get; } = new ();
        /// <summary>
        /// Source rows for every amount lookup; each lookup matches on Acct1 to Acct7 and, where
        /// asked, on SOE.
        /// </summary>
        readonly WahooTable<Act51Data> _act51Table = new();
        readonly ILogger<Act51ViewModel> _logger;
        readonly GlAcctData glAcctsData;
        /// <summary>
        /// One engine serves every generation, so each GenerateAct51Data call creates its workbook
        /// from it.
        /// </summary>
        readonly ExcelEngine excelEngine = new();

        /// <summary>
        /// The toolkit generates a public SelectedYear property from this field; GenerateAct51Data
        /// refuses to run while it is null.
        /// </summary>
        [ObservableProperty]
        public int? _selectedYear;
        public int testid { get; set; }
        public int IndirectExpenseIndex { get; set; }

        /// <summary>
        /// With this constructor the logger and GL data stay null, so the account lookups return
        /// empty results or the unchanged row index, and loading skips the GL account load.
        /// </summary>
        public Act51ViewModel()
        {
        }

        public Act51ViewModel(ILogger<Act51ViewModel> logger, GlAcctData glacct) : this()
        {
            _logger = logger;
            glAcctsData = glacct;
        }

        /// <summary>
        /// The toolkit exposes this as GenerateAct51DataCommand for the view to bind.
        /// </summary>
        [RelayCommand]
        private async Task GenerateAct51Data()
        {
            if (SelectedYear is null)
            {
                WpfMessageBox.Show(WpfWindow, " No year selected. " +
                    Environment.NewLine + " Please select a year to generate Act 51 data.",
                    "No Year Selected", MessageBoxButton.OK, MessageBoxImage.Information, 0);
                return;
            }
            // Each name becomes one worksheet, created in this order.
            var pages = new[] {"Pages 1-2", "Page 3", "Page 4", "Page 5", "Page 6", "Page 7", "Page 8", "Page 9",
                                    "Page 10", "Page 11", "Page 12", "Page 13", "Page 14", "Page 16", "Page 17","Distribution Amounts" };

            IWorkbook myWorkbook = excelEngine.Excel.Workbooks.Create(pages);
            // Runs the sheet generation on a worker thread so the window stays responsive while it
            // works.
            await Task.Run(async () => { await GenerateAct51DataAsync(myWorkbook); });

            // Make BusyControl disappear.
            HideBusy(true);
            using var ms = new MemoryStream();
            //Writing the workbook stream to memory stream.
            myWorkbook?.SaveAs(ms);
            // Rewinds the stream so the spreadsheet control reads the saved workbook from its
            // first byte.
            ms.Position = 0;
            // Only an Act51Window has a spreadsheet control; any other window gets no display, and
            // the stream is disposed when the method ends.
            if (WpfWindow is not Act51Window act51Window)
            {
                return;
            }
            act51Window.spreadsheet.Open(ms);
        }

        #region Basic Methods
        /// <summary>
        /// Returns the chosen path, or an empty string when the user cancels the dialog.
        /// </summary>
        public string GetSaveFileName()
        {
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Please choose the folder and filename to save the worksheet to.",
                Filter = "Excel|*.xlsx|All Files|*.*",
                FileName = "Act51.xlsx",
                ClientGuid = FileDialogGuids.Act51
            };

            return saveFileDialog.ShowDialog() != true ? string.Empty : saveFileDialog.FileName;
        }



        /// <summary>
        /// Walks the tree below glAcct depth first and adds every descendant at the given level to
        /// level7s. A child at the target level is added and not searched further, while any other
        /// child is searched in turn. A branch stops when its account has no child list or has an
        /// Act51LineId of 0, so unmapped subtrees add nothing.
        /// </summary>
        public void GetLevelChildren(GLAccts glAcct, int level, ref List<GLAccts> level7s)
        {
            if(glAcct?.ChildAccountList is null)
            { 
                return; 
            }
            if (glAcct.Act51LineId == 0)
            {
                return;
            }
            foreach (var item in glAcct.ChildAccountList)
            {

                if (item.AcctLevel == level)
                {
                    level7s.Add(item);
                }
                else
                {
                    GetLevelChildren(item, level, ref level7s);
                }
            }
        }

        /// <summary>
        /// Sums the Amount of every entry GetAllAccts returns, counting a null amount as 0; for
        /// example, 10, null and 5 give 15. It returns 0, never null, when no GL data or no entries
        /// exist.
        /// </summary>
        public decimal? GetCellTotal(int lineid, string? soe = null)
        {
            decimal cellTotal = 0;

            if(glAcctsData is null)
            { return cellTotal; }

            var allChildren = GetAllAccts(lineid, soe);
            if (allChildren.Count == 0)
            {
                return cellTotal;
            }

            foreach (var item in allChildren)
            {
                cellTotal += item.Amount ?? 0;
            }
            return cellTotal;
        }

        /// <summary>
        /// Fills one report line in three column pairs: primary accounts in B and C, local in D and
        /// E, county in F and G. Each pair starts on the row below the header, and each amount is
        /// scaled by its percent. Returns the last row used, or headerindex when nothing was
        /// written, or 0 without a sheet.
        /// </summary>
        public int CreateAct51WithThreeColumns(IWorksheet currsheet, int currindex, int primary = 0, int local = 0, int county = 0, string? linename = null, string? soe = null,
            decimal ppercent = 1, decimal lpercent = 1, decimal cpercent = 1)
        {
            if (currsheet is null)
            {
                return 0;
            }
            int headerindex = currindex;
            if (!string.IsNullOrEmpty(linename))
            {
                currsheet[$"B{currindex}"].Text = linename;
                currsheet[$"B{currindex}:H{currindex}"].CellStyle.Font.Size = 12;
            }
            List<Act51Data> allChildren = [];
            allChildren.Clear();
            //CreateIf Primary 
            allChildren = GetAllAccts(primary, soe);
            foreach (var item in allChildren)
            {
                currindex++;
                currsheet[$"B{currindex}"].Text = item.DisplayAccount;
                currsheet[$"C{currindex}"].Value2 = item.Amount * ppercent;
            }
            // Tracks the deepest row of the three lists. For example, with the header on row 10,
            // three primary rows and five local rows, maxindex ends at 15.
            int maxindex = currindex;
            if (local > 0)
            {
                //Create if Local
                allChildren.Clear();
                allChildren = GetAllAccts(local, soe);
                currindex = headerindex;
                foreach (var item in allChildren)
                {
                    currindex++;
                    currsheet[$"D{currindex}"].Text = item.DisplayAccount;
                    currsheet[$"E{currindex}"].Value2 = item.Amount * lpercent;
                }
                if (maxindex < currindex)
                {
                    maxindex = currindex;
                }
            }
            if (county > 0)
            {
                //create if County
                allChildren.Clear();
                allChildren = GetAllAccts(county, soe);
                currindex = headerindex;
                foreach (var item in allChildren)
                {
                    currindex++;
                    currsheet[$"F{currindex}"].Text = item.DisplayAccount;
                    currsheet[$"G{currindex}"].Value2 = item.Amount * cpercent;
                }
                if (maxindex < currindex)
                {
                    maxindex = currindex;
                }
            }
            // Each detail row gets a cross total in H, including rows that only the longer lists
            // reach.
            for (int i = headerindex + 1; i <= maxindex; i++)
            {
                currsheet[$"H{i}"].Formula = $"C{i}+E{i}+G{i}";
                currsheet[$"B{i}:H{i}"].CellStyle.Font.Size = 9;
            }
            //headers
            if (maxindex > headerindex)
            {
                // Only the detail rows are grouped and collapsed, so the header row with its SUM
                // totals stays visible.
                currsheet[$"B{headerindex + 1}:F{maxindex}"].Group(ExcelGroupBy.ByRows);
                currsheet[$"B{headerindex + 1}:F{maxindex}"].CollapseGroup(ExcelGroupBy.ByRows);
                currsheet[$"C{headerindex}"].Formula = $"=SUM(C{headerindex + 1}:C{maxindex})";
                currsheet[$"E{headerindex}"].Formula = $"=SUM(E{headerindex + 1}:E{maxindex})";
                currsheet[$"G{headerindex}"].Formula = $"=SUM(G{headerindex + 1}:G{maxindex})";
                currsheet[$"H{headerindex}"].Formula = $"=SUM(H{headerindex + 1}:H{maxindex})";

            }

            return maxindex;
        }


        /// <summary>
        /// Returns one entry per level-7 account reached from the accounts mapped to lineid,
        /// carrying Acct1 to Acct8 and the summed amount. An account reached through two mapped
        /// accounts appears once for each.
        /// </summary>
        public List<Act51Data> GetAllAccts(int lineid, string? soe = null)
        {
            List<Act51Data> results = [];
            if (glAcctsData is null)
            {
                return results;
            }
            // Finds the accounts mapped to lineid, at any level.
            var mappedAccounts = glAcctsData.AccountTable.Rows.Where(wh => wh.Act51LineId == lineid).ToList();

            List<GLAccts> level7s = [];
            foreach (var glAcct in mappedAccounts)
            {
                // The list is reused, so it is cleared before each mapped account is expanded.
                level7s.Clear();
                if (glAcct.AcctLevel == 7)
                {
                    level7s.Add(glAcct);
                }
                else
                {
                    GetLevelChildren(glAcct, 7, ref level7s);
                }

                foreach (var level7 in level7s)
                {
                    if (level7 is not null)
                    {
                        List<Act51Data> existingEntrys = [];
                        // A null or empty soe means no SOE filter; otherwise rows must also match
                        // it exactly.
                        if ((soe ?? "") == "")
                        {
                            existingEntrys = _act51Table.Rows.Where(wh => string.Equals(wh.Acct1, level7.Acct1, StringComparison.CurrentCulture) &&
                                                                          string.Equals(wh.Acct2, level7.Acct2, StringComparison.CurrentCulture) &&
                                                                          string.Equals(wh.Acct3, level7.Acct3, StringComparison.CurrentCulture) &&
                                                                          string.Equals(wh.Acct4, level7.Acct4, StringComparison.CurrentCulture) &&
                                                                          string.Equals(wh.Acct5, level7.Acct5, StringComparison.CurrentCulture) &&
                                                                          string.Equals(wh.Acct6, level7.Acct6, StringComparison.CurrentCulture) &&
                                                                          string.Equals(wh.Acct7, level7.Acct7, StringComparison.CurrentCulture)).ToList();
                        }
                        else
                        {
                            existingEntrys = _act51Table.Rows.Where(wh => string.Equals(wh.Acct1, level7.Acct1, StringComparison.CurrentCulture) &&
                                                                          string.Equals(wh.Acct2, level7.Acct2, StringComparison.CurrentCulture) &&
                                                                          string.Equals(wh.Acct3, level7.Acct3, StringComparison.CurrentCulture) &&
                                                                          string.Equals(wh.Acct4, level7.Acct4, StringComparison.CurrentCulture) &&
                                                                          string.Equals(wh.Acct5, level7.Acct5, StringComparison.CurrentCulture) &&
                                                                          string.Equals(wh.Acct6, level7.Acct6, StringComparison.CurrentCulture) &&
                                                                          string.Equals(wh.Acct7, level7.Acct7, StringComparison.CurrentCulture) &&
                                                                          string.Equals(wh.SOE, soe, StringComparison.CurrentCulture)).ToList();
                        }
                        // Sum over nullable amounts skips nulls and yields 0 when nothing matches,
                        // so an entry is added even for an account without transactions.
                        var glTransactionsAmount = existingEntrys.Sum(sm => sm.Amount);
                        if (glTransactionsAmount is not null)
                        {
                            var glAct51data = new Act51Data();
                            glAct51data.Acct1 = level7.Acct1;
                            glAct51data.Acct2 = level7.Acct2;
                            glAct51data.Acct3 = level7.Acct3;
                            glAct51data.Acct4 = level7.Acct4;
                            glAct51data.Acct5 = level7.Acct5;
                            glAct51data.Acct6 = level7.Acct6;
                            glAct51data.Acct7 = level7.Acct7;
                            glAct51data.Acct8 = level7.Acct8;
                            glAct51data.Amount = glTransactionsAmount;
                            results.Add(glAct51data);
                        }
                    }
                }
            }
            return results;
        }


        /// <summary>
        /// Writes each line item as a header row in C to E with its level-7 detail rows beneath,
        /// and returns the next free row. The passed headerindex is replaced by currindex for each
        /// line, so every header lands on the next free row. Unlike GetAllAccts, it applies no SOE
        /// filter.
        /// </summary>
        public int CreateAct51Lines(IWorksheet currsheet, int headerindex, int currindex, IEnumerable<Act51LineItem> act51lines)
        {
            if (currsheet is null)
            {
                return currindex;
            }
            if (glAcctsData is null)
            {
                return currindex;
            }
            List<GLAccts> level7s = [];
            foreach (var act51line in act51lines)
            {
                headerindex = currindex;
                var mappedAccounts = glAcctsData.AccountTable.Rows.Where(wh => wh.Act51LineId == act51line.Act51LineItemId).ToList();

                // A line with no mapped accounts takes a single row that shows a literal 0 in
                // place of a formula.
                if (mappedAccounts.Count == 0)
                {
                    currsheet[$"C{headerindex}"].Text = act51line.Act51LineDisplay;
                    currsheet[$"E{headerindex}"].Value2 = 0;
                    currsheet[$"C{headerindex}:E{headerindex}"].CellStyle.Font.Size = 12;
                    currindex++;
                }
                else
                {
                    // Detail rows start one below the header.
                    currindex++;
                    foreach (var glAcct in mappedAccounts)
                    {
                        level7s.Clear();
                        if (glAcct.AcctLevel == 7)
                        {
                            level7s.Add(glAcct);
                        }
                        else
                        {
                            GetLevelChildren(glAcct, 7, ref level7s);
                        }
                        // A mapped account with no level-7 accounts leaves a blank row.
                        if (level7s is null || level7s.Count == 0)
                        {
                            currindex++;
                        }
                        foreach (var level7 in level7s)
                        {
                            if (level7 is not null)
                            {
                                var glTransactionsAmount = _act51Table.Rows.Where(wh => string.Equals(wh.Acct1, level7.Acct1, StringComparison.CurrentCulture) &&
                                                                                      string.Equals(wh.Acct2, level7.Acct2, StringComparison.CurrentCulture) &&
                                                                                      string.Equals(wh.Acct3, level7.Acct3, StringComparison.CurrentCulture) &&
                                                                                      string.Equals(wh.Acct4, level7.Acct4, StringComparison.CurrentCulture) &&
                                                                                      string.Equals(wh.Acct5, level7.Acct5, StringComparison.CurrentCulture) &&
                                                                                      string.Equals(wh.Acct6, level7.Acct6, StringComparison.CurrentCulture) &&
                                                                                      string.Equals(wh.Acct7, level7.Acct7, StringComparison.CurrentCulture)).ToList().Sum(sm => sm.Amount);
                                currsheet[$"E{currindex}"].Value2 = glTransactionsAmount;
                                currsheet[$"C{currindex}"].Text = level7.DisplayAccount;
                                currsheet[$"D{currindex}"].Text = level7.AcctName;
                                currsheet[$"C{currindex}:E{currindex}"].CellStyle.Font.Size = 9;
                                currindex++;
                            }
                        }
                    }

                    //TOTALS to HEADER
                    currsheet[$"C{headerindex}"].Text = act51line.Act51LineDisplay;
                    // For example, a header on row 5 with two detail rows gives SUM(E6:E7), and
                    // the next line starts on row 8.
                    currsheet[$"E{headerindex}"].Formula = $"=SUM(E{headerindex + 1}:E{currindex - 1})";
                    currsheet[$"C{headerindex}:E{headerindex}"].CellStyle.Font.Size = 12;
                    // This branch has advanced currindex at least once, so the detail range under
                    // the header is never empty.
                    if (headerindex < currindex)
                    {
                        currsheet[$"C{headerindex + 1}:C{currindex - 1}"].Group(ExcelGroupBy.ByRows);
                        currsheet[$"C{headerindex + 1}:C{currindex - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
                    }
                }
            }
            return currindex;
        }
        #endregion

        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                // The busy overlay is hidden again at the end of the method, or in the catch block
                // if any step fails.
                ShowBusy("Loading Window");
                await base.OnLoadedAsync(passed);
                if (passed is WahooTable<Users> uTable)
                {
                    WahooTableConfiguration<Users>(uTable);
                }
                if (glAcctsData is not null)
                {
                     // Loads the account tree that every Act 51 lookup walks.
                     await glAcctsData.LoadDataAsync(WahooConnection, true);
                }
                RefreshUserSecurityRights(MenuId.Act51);
                var fundsTable = new WahooTable<Funds>();
                WahooTableConfiguration<Funds>(fundsTable);
                WahooTableConfiguration<ValidYears>(YearTable);
                WahooTableConfiguration<Act51Data>(_act51Table);
                // Change notifications stay suppressed while rows load in bulk; only the year
                // table turns them back on, after its query, so the year picker can update.
                _act51Table.Rows.SuppressChangeNotifications = true;
                fundsTable.Rows.SuppressChangeNotifications = true;
                YearTable.Rows.SuppressChangeNotifications = true;
                // Transactions without an effective date count under the fixed year given in the
                // query.
                await YearTable.PrepareWahooQueryAndReadResults($"select distinct(ISNULL(Year(effdate),2003)) as Year from GLTrans order by Year desc");
                YearTable.Rows.SuppressChangeNotifications = false;
                await fundsTable.PrepareWahooQueryAndReadResults("select * from Funds");
                // Each fund's FundNumber is set to the first segment of its linked account when
                // that link resolves.
                foreach (var fund in fundsTable.Rows)
                {
                    var acct = await CogMsdbHelpers.ResolveAccountLink(fund.AccountLink, WahooConnection);
                    if (acct is not null)
                    {
                        fund.FundNumber = acct.Acct1;
                    }
                }
                HideBusy(false);
            }
            catch (Exception e)
            {
                // On any load failure the error is logged and shown, loading is marked complete
                // and the window closes.
                HideBusy(true);
                _logger?.LogError(e, "Unable to load Act 51.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Act 51.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, e);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
    }
}
