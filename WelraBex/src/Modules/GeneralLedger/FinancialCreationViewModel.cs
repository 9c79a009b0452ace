/*
 * Drives a WPF dialog that creates a new year's financials, meaning a budget and a balance sheet,
 * for the fund selected in a FinancialLoadViewModel. OnLoadedAsync must run first. It takes that
 * view model, loads GL accounts and the selected fund's financial data, loads the prior year's
 * data if a created entry exists, and sorts the fund's account tree into revenue, expense, asset,
 * liability and fund-equity lists. CreateBudgetAsync then saves a new Financials header row and
 * fills budget lines from the source picked by four flags whose setters clear one another. It adds
 * balance-sheet lines from one of three choices and saves everything through fdbs. The dialog
 * result tells the opener whether creation went through; every failure path closes with false.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Linq;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Input;
using WelraBex.Common;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data.SqlViews;
using Galteza.Data.Tables;
using Galteza.Data.Common;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class FinancialCreationViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Filled by a query on last year's financial id in OnLoadedAsync. Only the first row's
        /// DetailMode is read, to check that a budget copied from last year uses the same mode.
        /// </summary>
        public WahooORM.WahooTable<Galteza.Data.Tables.Financials> LastYearFinancials { get; } = new();
        /// <summary>
        /// These fields back the budget-source and balance-sheet properties below. The defaults
        /// choose last year's actuals and the default balance sheet. The null starting values count
        /// as not chosen, because every check in this class compares with true.
        /// </summary>
        private bool? _useLastActualMinusFB;
        private bool? _usePreviousBalanceSheet;
        private bool? _useEmptyBalanceSheet;
        private bool? _createEmpty = false;
        private bool? _useLastActual = true;
        private bool? _usePreviousYear = false;
        private bool? _useDefaultBalanceSheet = true;


        /// <summary>
        /// Set in OnLoadedAsync: true only when a created prior-year financial for the same fund
        /// number is found.
        /// </summary>
        [ObservableProperty] private bool _showLastYear;
        /// <summary>
        /// Saved on the new Financials row as DetailMode, with null stored as false. Copying from
        /// last year requires it to match last year's mode. In detail mode, copied expense lines
        /// take their total from their component amounts.
        /// </summary>
        [ObservableProperty] private bool? _useDetailMode = false;

        [ObservableProperty] private string _textHeader = string.Empty;
        /// <summary>
        /// OnLoadedAsync fills these lists from the fund's account tree. Revenue and expense hold
        /// acct4-level ancestors; the three balance-sheet lists hold acct3-level ancestors. No list
        /// holds two accounts with the same AutoIncrementID. CreateEmptyBudget reads the first two
        /// lists and CreateBalanceSheetLines the other three.
        /// </summary>
        [ObservableProperty] private WahooORM.SynchronizedObservableCollection<Galteza.Data.Tables.GLAccts> revenueAccts = [];
        [ObservableProperty] private WahooORM.SynchronizedObservableCollection<Galteza.Data.Tables.GLAccts> expenseAccts = [];
        [ObservableProperty] private WahooORM.SynchronizedObservableCollection<Galteza.Data.Tables.GLAccts> assetAccts = [];
        [ObservableProperty] private WahooORM.SynchronizedObservableCollection<Galteza.Data.Tables.GLAccts> liabilitiesAccts = [];
        [ObservableProperty] private WahooORM.SynchronizedObservableCollection<Galteza.Data.Tables.GLAccts> fundEquityAccts = [];
        private readonly ILogger<FinancialCreationViewModel> _logger;
        /// <summary>
        /// Budget and balance-sheet tables for the FinancialId the selected fund held when the
        /// window loaded. New rows here come from its tables' NewRow and are written by the
        /// SaveFinancialData call near the end of CreateBudgetAsync.
        /// </summary>
        private FinancialData fdbs;
        /// <summary>
        /// Last year's data for the same fund. It stays null when no created prior-year financial
        /// exists, and that skips both the budget copy and the balance-sheet copy.
        /// </summary>
        private FinancialData fdbslastyear;
        private WahooORM.SynchronizedObservableCollection<FdBudget> _lastYearBudget = [];

        /// <summary>
        /// Leaves _logger and glAcctData unset; the uses of both in this class are null-conditional
        /// or null-checked.
        /// </summary>
        public FinancialCreationViewModel()
        {
        }

        /// <summary>
        /// Setting any of the four source flags to true sets the other three to false. Those nested
        /// sets pass false, so they end without clearing anything further. Setting a flag to false
        /// clears nothing, so all four can end up not true; CreateBudgetAsync then asks whether a
        /// blank budget is wanted.
        /// </summary>
        public bool? CreateEmpty
        {
            get => _createEmpty;
            set
            {
                SetProperty(ref _createEmpty, value);
                if (value == true)
                {
                    UsePreviousYear = false;
                    UseLastActual = false;
                    UseLastActualMinusFB = false;
                }
            }
        }

        public bool? UseLastActual
        {
            get => _useLastActual;
            set
            {
                SetProperty(ref _useLastActual, value);
                if (value == true)
                {
                    UsePreviousYear = false;
                    CreateEmpty = false;
                    UseLastActualMinusFB = false;
                }
            }
        }

        public bool? UseLastActualMinusFB
        {
            get => _useLastActualMinusFB;
            set
            {
                SetProperty(ref _useLastActualMinusFB, value);
                if (value == true)
                {
                    UsePreviousYear = false;
                    CreateEmpty = false;
                    UseLastActual = false;
                }
            }
        }
        public bool? UsePreviousYear
        {
            get => _usePreviousYear;
            set
            {
                SetProperty(ref _usePreviousYear, value);
                if (value == true)
                {
                    CreateEmpty = false;
                    UseLastActual = false;
                    UseLastActualMinusFB = false;
                }
            }
        }
        /// <summary>
        /// The three balance-sheet choices follow the same rule: choosing one clears the other two.
        /// When none is true, CreateBudgetAsync adds no balance-sheet lines at all.
        /// </summary>
        public bool? UseDefaultBalanceSheet
        {
            get => _useDefaultBalanceSheet;
            set
            {
                SetProperty(ref _useDefaultBalanceSheet, value);
                if (value == true)
                {
                    UsePreviousBalanceSheet = false;
                    UseEmptyBalanceSheet = false;
                }
            }
        }

        public bool? UsePreviousBalanceSheet
        {
            get => _usePreviousBalanceSheet;
            set
            {
                SetProperty(ref _usePreviousBalanceSheet, value);
                if (value == true)
                {
                    UseDefaultBalanceSheet = false;
                    UseEmptyBalanceSheet = false;
                }
            }
        }

        public bool? UseEmptyBalanceSheet
        {
            get => _useEmptyBalanceSheet;
            set
            {
                SetProperty(ref _useEmptyBalanceSheet, value);
                if (value == true)
                {
                    UseDefaultBalanceSheet = false;
                    UsePreviousBalanceSheet = false;
                }
            }
        }
        /// <summary>
        /// Set from the object passed to OnLoadedAsync. Its SelectedFund supplies the fund, fiscal
        /// year and FinancialId; its FinancialTable receives the new header row, and FinancialList
        /// is searched for last year.
        /// </summary>
        public FinancialLoadViewModel? Fsvm { get; set; }
        private GlAcctData? glAcctData { get; }

        /// <summary>
        /// Chains to the parameterless constructor, then keeps the injected logger and GL account
        /// data that OnLoadedAsync loads and CreateBudgetAsync uses for account lookups.
        /// </summary>
        public FinancialCreationViewModel(ILogger<FinancialCreationViewModel> logger, GlAcctData glAcct):this()
        {
            _logger = logger;
            glAcctData = glAcct;
        }

        /// <summary>
        /// Exposed as CreateBudgetCommand by the toolkit's source generator, which drops the Async
        /// suffix. It relies on OnLoadedAsync having set Fsvm, fdbs and fdbslastyear and filled the
        /// account lists. Every path that ends the dialog sets DialogResult.
        /// </summary>
        [RelayCommand]
        private async Task CreateBudgetAsync()
        {
            try
            {
                ShowBusy("Loading Financial Setup");

                // Only the four budget-source flags are checked here, not the balance-sheet ones.
                // Answering no hides the busy indicator and returns, so the dialog stays open for
                // another choice.
                if (UseLastActual != true && UseLastActualMinusFB != true && CreateEmpty != true && UsePreviousYear != true)
                {
                    if (WpfMessageBox.Show(WpfWindow,
                            $" You have not made a selection for creating the budget. Do you want a blank budget? {Environment.NewLine} Click yes to continue",
                            "No Creation Selected", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                    {
                        // For a blank budget, only the Financials header row is created and saved.
                        // No budget lines are added, but the balance-sheet step and the final save
                        // below still run.
                        var fn = Fsvm?.FinancialTable.NewRow();
                        if (fn != null)
                        {

                            if (Fsvm?.SelectedFund != null)
                            {
                                fn.FiscalYear = Fsvm.SelectedFund.FiscalYear;
                                fn.FundId = Fsvm.SelectedFund.FundId;
                                // FiscalYearInt is the calendar year in which the fiscal year
                                // ends. A fiscal year starting on 1 July of year N ends on 30 June
                                // of N+1 (one year on, less a day), so it becomes N+1. One
                                // starting on 1 January of N ends on 31 December of N and stays N.
                                if (fn.FiscalYear.AddYears(1).AddDays(-1).Year > fn.FiscalYear.Year)
                                    fn.FiscalYearInt = fn.FiscalYear.Year + 1;
                                else
                                    fn.FiscalYearInt = fn.FiscalYear.Year;
                            }

                            // A null UseDetailMode is stored as false.
                            fn.DetailMode = UseDetailMode ?? false;
                            if (Fsvm != null)
                            {
                                // The header is saved before any line exists, and only then is its
                                // FinancialId copied to SelectedFund. The budget and balance-sheet
                                // rows created later read their FinancialId from SelectedFund.
                                await Fsvm.FinancialTable.UpdateAsync(0);
                                if (Fsvm.SelectedFund != null)
                                    Fsvm.SelectedFund.FinancialId = fn.FinancialId;
                            }
                        }
                    }
                    else
                    {
                        HideBusy(true);
                        return;
                    }
                }
                else
                {
                    // Builds and saves the header row the same way as the blank path, then fills
                    // lines from the chosen source.
                    var fn = Fsvm?.FinancialTable.NewRow();
                    if (fn != null)
                    {

                        if (Fsvm?.SelectedFund != null)
                        {
                            fn.FiscalYear = Fsvm.SelectedFund.FiscalYear;
                            fn.FundId = Fsvm.SelectedFund.FundId;
                            if (fn.FiscalYear.AddYears(1).AddDays(-1).Year > fn.FiscalYear.Year)
                                fn.FiscalYearInt = fn.FiscalYear.Year + 1;
                            else
                                fn.FiscalYearInt = fn.FiscalYear.Year;
                        }

                        fn.DetailMode = UseDetailMode ?? false;
                        if (Fsvm != null)
                        {
                            await Fsvm.FinancialTable.UpdateAsync(0);
                            if (Fsvm.SelectedFund != null)
                                Fsvm.SelectedFund.FinancialId = fn.FinancialId;
                        }

                        // CreateEmpty true picks the first arm, and either last-actual flag picks
                        // the second. The default arm can only mean UsePreviousYear is true,
                        // because this branch is entered only when one of the four flags is true.
                        switch (CreateEmpty)
                        {
                            case true:
                                CreateEmptyBudget();
                                break;
                            // The discard pattern matches any CreateEmpty value, so this arm runs
                            // whenever CreateEmpty is not true and the guard holds. Lines are
                            // first created for every expense and revenue account, then their
                            // amounts are overwritten from last year's actuals.
                            case var _ when UseLastActual == true || UseLastActualMinusFB == true:
                                CreateEmptyBudget();
                                // The range is the year before the new fiscal year. For a start
                                // date at midnight, subtracting one second and taking .Date gives
                                // the day before it, and BETWEEN includes both ends. If Fsvm or
                                // SelectedFund is null, both dates stay at the Unix epoch.
                                var startDate = DateTime.UnixEpoch;
                                var endDate = DateTime.UnixEpoch;

                                if (Fsvm != null && Fsvm.SelectedFund != null)
                                {
                                    startDate = fn.FiscalYear.AddYears(-1);
                                    endDate = Fsvm.SelectedFund.FiscalYear.AddSeconds(-1);
                                }

                                var monthlyActuals = new WahooORM.WahooTable<GltDistributionsListView>(WahooConnection)
                                {
                                    UserId = StaticData.GaltezaUserId
                                };
                                monthlyActuals.Rows.SuppressChangeNotifications = true;
                                // Sums the amount columns per account segments Acct1 to Acct7 and
                                // calendar month within the range, with Acct1 fixed to the
                                // selected fund's number. Single quotes in the fund number are
                                // doubled to keep the SQL literal intact. Dates use the invariant
                                // yyyyMMdd form so culture settings cannot change them.
                                var sqlCommand = $"SELECT SUM([LaborAmount]) as LaborAmount,SUM([EquipmentAmount]) as EquipmentAmount,SUM([MaterialAmount]) as MaterialAmount" +
                                                 $",SUM([VoucherAmount]) as VoucherAmount,SUM([MiscAmount]) as MiscAmount,SUM([ReceiptAmount]) as ReceiptAmount,SUM([FringeAmount]) as FringeAmount" +
                                                 $",[Acct1],[Acct2],[Acct3],[Acct4],[Acct5],[Acct6],[Acct7],SUM([Qty]) as Qty,SUM([Amount]) as Amount, Month(Effdate) as Month, NULL as LevelKey " +
                                                 $"FROM [GLTDISTRIBUTIONSLISTVIEW] WHERE EFFDATE BETWEEN '{startDate.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND '{endDate.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and ACCT1='{Fsvm?.SelectedFund?.Fund?.FundNumber?.Replace("'", "''")}' ";
                                // Leaves out rows whose SOE is COR or FB. The clause ends with a
                                // space so the GROUP BY text can be appended directly.
                                if (UseLastActualMinusFB == true)
                                    sqlCommand += "AND SOE NOT IN ('COR','FB') ";

                                sqlCommand += "GROUP BY ACCT1, ACCT2, ACCT3, ACCT4,ACCT5,ACCT6,ACCT7, Month(EffDate)";


                                await monthlyActuals.PrepareWahooQueryAndReadResults(sqlCommand);
                                // Each summed row is resolved to a GL account through its
                                // segments, which fills GlAcctId, Description and AcctType. Rows
                                // whose account is not found are left as read.
                                foreach (var monthlyActual in monthlyActuals.Rows)
                                {
                                    var acctnum = glAcctData?.GetAccountId(monthlyActual.Acct1, monthlyActual.Acct2, monthlyActual.Acct3, monthlyActual.Acct4, monthlyActual.Acct5,
                                        monthlyActual.Acct6, monthlyActual.Acct7, monthlyActual.Acct8);
                                    var account = glAcctData?.GetGlAcctsFromId(acctnum);
                                    if (account != null)
                                    {
                                        monthlyActual.GlAcctId = account.AutoIncrementID;
                                        monthlyActual.Description = account.AcctName;
                                        monthlyActual.AcctType = account.AcctType;
                                        // Without an account name, the description falls back to
                                        // the first account with the same Acct3 and an empty
                                        // Acct4.
                                        if (string.IsNullOrEmpty(account.AcctName))
                                            monthlyActual.Description = glAcctData?.AccountTable.Rows.FirstOrDefault(fd =>
                                                    string.Equals(fd.Acct3, account.Acct3, StringComparison.CurrentCulture) &&
                                                    string.IsNullOrEmpty(fd.Acct4))
                                                ?.AcctName;
                                    }
                                }

                                // Each budget line takes the total of matching actuals across all
                                // months and across Acct5 to Acct7. Acct1 to Acct4 compare
                                // case-insensitively, and the actual's AcctType must be X for an
                                // expense line or R for any other line. Actuals of 100, 250 and
                                // -50 give a BudgetAmt of 300. A zero total leaves the amount
                                // unchanged.
                                if (fdbs != null)
                                {
                                    foreach (var row in fdbs.BudgetTable.Rows)
                                    {
                                        var fdAcctType = "X";
                                        if (!row.IsExpense)
                                            fdAcctType = "R";
                                        var sum = monthlyActuals.Rows.Where(fd => string.Equals(fd.Acct1, row.Account?.Acct1, StringComparison.OrdinalIgnoreCase) &&
                                                                        string.Equals(fd.Acct2, row.Account?.Acct2, StringComparison.OrdinalIgnoreCase) &&
                                                                        string.Equals(fd.Acct3, row.Account?.Acct3, StringComparison.OrdinalIgnoreCase) &&
                                                                        string.Equals(fd.Acct4, row.Account?.Acct4, StringComparison.OrdinalIgnoreCase) &&
                                                                        fd.AcctType?.ToUpper() == fdAcctType).Sum(sm => sm.Amount);

                                        if (sum != 0)
                                            row.BudgetAmt = sum;
                                    }
                                }
                                break;
                            default:
                                // Copying requires the new budget's mode to match last year's
                                // first Financials row. When LastYearFinancials is empty,
                                // DetailMode compares as null, neither check fires, and copying
                                // goes ahead.
                                if (UseDetailMode == true && LastYearFinancials.Rows?.FirstOrDefault()?.DetailMode == false)
                                {
                                    WpfMessageBox.Show(WpfWindow,
                                        $" Last years budget is not in detail mode. Unable to create a new budget from last year. {Environment.NewLine} Please make sure the new budget is in the same mode as last year.",
                                        "Cannot Create", MessageBoxButton.OK, MessageBoxImage.Error);
                                    // The Financials row already saved above is removed and that
                                    // removal is saved before closing with a false DialogResult.
                                    Fsvm?.FinancialTable.DeleteRow(fn);
                                    if (Fsvm != null) await Fsvm.FinancialTable.UpdateAsync(0);
                                    HideBusy(true);
                                    // A false DialogResult tells the opener nothing was created,
                                    // since the header row was deleted and that deletion saved
                                    // first.
                                    if (WpfWindow != null) WpfWindow.DialogResult = false;
                                    return;
                                }

                                if (UseDetailMode == false && LastYearFinancials.Rows?.FirstOrDefault()?.DetailMode == true)
                                {
                                    WpfMessageBox.Show(WpfWindow,
                                        $" Last years budget is in detail mode. Unable to create a new budget from last year{Environment.NewLine} Please make sure the new budget is in the same mode as last year.",
                                        "Cannot Create", MessageBoxButton.OK, MessageBoxImage.Error);
                                    // Same rollback as above, for the opposite mismatch.
                                    Fsvm?.FinancialTable.DeleteRow(fn);
                                    if (Fsvm != null) await Fsvm.FinancialTable.UpdateAsync(0);
                                    HideBusy(true);
                                    if (WpfWindow != null) WpfWindow.DialogResult = false;
                                    return;
                                }
                                // Only lines marked IsOriginal are copied. Each one absorbs last
                                // year's non-original lines for the same GlAcctId as adjustments,
                                // so an original 1000 with adjustments of 200 and -50 starts the
                                // new year at 1150.
                                if (fdbslastyear != null && fdbslastyear.BudgetTable.Rows.Count !=0)
                                {

                                    foreach (var budgetline in fdbslastyear.BudgetTable.Rows)
                                    {
                                        if (budgetline.IsOriginal)
                                        {
                                            // The new row comes from fdbs, this year's data,
                                            // although its values come from last year's line.
                                            var row = fdbs?.BudgetTable.NewRow();
                                            if (row != null)
                                            {
                                                row.Account = budgetline.Account;
                                                if (Fsvm?.SelectedFund != null)
                                                {
                                                    row.FinancialId = Fsvm.SelectedFund.FinancialId;
                                                    row.EffDate = fn.FiscalYear;
                                                    if (fn.FiscalYear.AddYears(1).AddDays(-1).Year > fn.FiscalYear.Year)
                                                        fn.FiscalYearInt = fn.FiscalYear.Year + 1;
                                                    else
                                                        fn.FiscalYearInt = fn.FiscalYear.Year;
                                                }
                                                row.GlAcctId = budgetline.GlAcctId;
                                                row.IsOriginal = true;
                                                row.IsExpense = budgetline.IsExpense;
                                                row.LineNum = budgetline.LineNum;
                                                var adjustmentsTotal = fdbslastyear.BudgetTable.Rows
                                                    .Where(wh => wh.GlAcctId == budgetline.GlAcctId && !wh.IsOriginal)
                                                    .Sum(sm => sm.BudgetAmt);
                                                row.BudgetAmt = budgetline.BudgetAmt + adjustmentsTotal;
                                                // In detail mode, an expense line's total is rebuilt
                                                // from its five component amounts, which replaces
                                                // the adjusted total. Components of 400, 300, 100,
                                                // 150 and 50 give 1000, whatever last year's
                                                // adjustments were.
                                                if (budgetline.IsExpense && UseDetailMode ==true)
                                                {
                                                    row.EquipAmt = budgetline.EquipAmt;
                                                    row.MatAmt = budgetline.MatAmt;
                                                    row.MiscAmt = budgetline.MiscAmt;
                                                    row.LaborAmt = budgetline.LaborAmt;
                                                    row.VchAmt = budgetline.VchAmt;
                                                    row.BudgetAmt = row.EquipAmt + row.MatAmt + row.MiscAmt + row.LaborAmt +
                                                                    row.VchAmt;
                                                }
                                                // All 72 trend values, T1 to T72, carry over
                                                // unchanged from last year's line.
                                                row.T1 = budgetline.T1;
                                                row.T2 = budgetline.T2;
                                                row.T3 = budgetline.T3;
                                                row.T4 = budgetline.T4;
                                                row.T5 = budgetline.T5;
                                                row.T6 = budgetline.T6;
                                                row.T7 = budgetline.T7;
                                                row.T8 = budgetline.T8;
                                                row.T9 = budgetline.T9;
                                                row.T10 = budgetline.T10;
                                                row.T11 = budgetline.T11;
                                                row.T12 = budgetline.T12;
                                                row.T13 = budgetline.T13;
                                                row.T14 = budgetline.T14;
                                                row.T15 = budgetline.T15;
                                                row.T16 = budgetline.T16;
                                                row.T17 = budgetline.T17;
                                                row.T18 = budgetline.T18;
                                                row.T19 = budgetline.T19;
                                                row.T20 = budgetline.T20;
                                                row.T21 = budgetline.T21;
                                                row.T22 = budgetline.T22;
                                                row.T23 = budgetline.T23;
                                                row.T24 = budgetline.T24;
                                                row.T25 = budgetline.T25;
                                                row.T26 = budgetline.T26;
                                                row.T27 = budgetline.T27;
                                                row.T28 = budgetline.T28;
                                                row.T29 = budgetline.T29;
                                                row.T30 = budgetline.T30;
                                                row.T31 = budgetline.T31;
                                                row.T32 = budgetline.T32;
                                                row.T33 = budgetline.T33;
                                                row.T34 = budgetline.T34;
                                                row.T35 = budgetline.T35;
                                                row.T36 = budgetline.T36;
                                                row.T37 = budgetline.T37;
                                                row.T38 = budgetline.T38;
                                                row.T39 = budgetline.T39;
                                                row.T40 = budgetline.T40;
                                                row.T41 = budgetline.T41;
                                                row.T42 = budgetline.T42;
                                                row.T43 = budgetline.T43;
                                                row.T44 = budgetline.T44;
                                                row.T45 = budgetline.T45;
                                                row.T46 = budgetline.T46;
                                                row.T47 = budgetline.T47;
                                                row.T48 = budgetline.T48;
                                                row.T49 = budgetline.T49;
                                                row.T50 = budgetline.T50;
                                                row.T51 = budgetline.T51;
                                                row.T52 = budgetline.T52;
                                                row.T53 = budgetline.T53;
                                                row.T54 = budgetline.T54;
                                                row.T55 = budgetline.T55;
                                                row.T56 = budgetline.T56;
                                                row.T57 = budgetline.T57;
                                                row.T58 = budgetline.T58;
                                                row.T59 = budgetline.T59;
                                                row.T60 = budgetline.T60;
                                                row.T61 = budgetline.T61;
                                                row.T62 = budgetline.T62;
                                                row.T63 = budgetline.T63;
                                                row.T64 = budgetline.T64;
                                                row.T65 = budgetline.T65;
                                                row.T66 = budgetline.T66;
                                                row.T67 = budgetline.T67;
                                                row.T68 = budgetline.T68;
                                                row.T69 = budgetline.T69;
                                                row.T70 = budgetline.T70;
                                                row.T71 = budgetline.T71;
                                                row.T72 = budgetline.T72;

                                            }
                                        }
                                    }
                                }

                                break;
                        }
                    }
                }

                // This step runs for every budget source, blank included. A previous balance sheet
                // copies each of last year's lines with a non-empty LineName, keeping its
                // category, items and account XML, under the new FinancialId. The empty choice, or
                // no choice, adds nothing.
                if (UsePreviousBalanceSheet ==true)
                {
                    if (fdbslastyear != null)
                        foreach (var line in fdbslastyear.BalanceSheetTable.Rows)
                        {
                            if (!string.IsNullOrEmpty(line.LineName))
                            {
                                var newline = fdbs?.BalanceSheetTable.NewRow();
                                if (newline != null)
                                {
                                    newline.LineCategory = line.LineCategory;
                                    newline.LineName = line.LineName;
                                    newline.LineItems = line.LineItems;
                                    newline.GlAcctsXml = line.GlAcctsXml;
                                    if (Fsvm != null && Fsvm.SelectedFund != null)
                                        newline.FinancialId = Fsvm.SelectedFund.FinancialId;
                                }
                            }
                        }
                }
                else if (UseDefaultBalanceSheet == true)
                    CreateBalanceSheetLines();

                // Writes the budget and balance-sheet rows built above. DialogResult becomes true
                // only after this save returns without an exception.
                if (fdbs != null) await fdbs.SaveFinancialData();

                HideBusy(false);
                if (WpfWindow != null) WpfWindow.DialogResult = true;
            }
            catch (Exception e)
            {
                if (Fsvm?.SelectedFund != null)
                {
                    Fsvm.FinancialTable.DeleteRow(Fsvm.SelectedFund);
                    await Fsvm.FinancialTable.UpdateAsync(0);
                }

                // Any exception from the steps above is logged with its details and shown to the
                // user, and the dialog then closes with a false DialogResult.
                HideBusy(true);
                _logger?.LogError(e," There was an issue with creating the new financials." );
                WpfMessageBox.Show(WpfWindow," Problem creating the new financials.","Error",
                    MessageBoxButton.OK,MessageBoxImage.Error,MessageBoxResult.None,MessageBoxOptions.None,0,e);
                if (WpfWindow != null) WpfWindow.DialogResult = false;
            }

        }

        /// <summary>
        /// Adds one balance-sheet line per collected account, each with a single line item pointing
        /// at that account's AutoIncrementID. Assets get category A, liabilities L, and fund-equity
        /// accounts F or E. An empty AcctName is replaced on the account object itself by its
        /// DisplayAccount, so any other holder of that object sees the new name.
        /// </summary>
        private void CreateBalanceSheetLines()
        {
            foreach (var account in AssetAccts)
            {
                var row = fdbs?.BalanceSheetTable.NewRow();
                if (row != null)
                {
                    if (string.IsNullOrEmpty(account.AcctName))
                    {
                        account.AcctName = account.DisplayAccount;
                    }

                    row.LineName = account.AcctName;
                    row.LineCategory = "A";
                    if (Fsvm?.SelectedFund != null)
                        row.FinancialId = Fsvm.SelectedFund.FinancialId;
                    row.LineItems?.Add(new FdBalanceSheetLineItem(){GlAcctId = account.AutoIncrementID});
                }
            }
            foreach (var account in LiabilitiesAccts)
            {
                if (string.IsNullOrEmpty(account.AcctName))
                {
                    account.AcctName = account.DisplayAccount;
                }
                var row = fdbs?.BalanceSheetTable.NewRow();
                if (row != null)
                {
                    row.LineName = account.AcctName;
                    row.LineCategory = "L";
                    if (Fsvm?.SelectedFund != null)
                        row.FinancialId = Fsvm.SelectedFund.FinancialId;
                    row.LineItems?.Add(new FdBalanceSheetLineItem(){GlAcctId = account.AutoIncrementID});
                }
            }

            foreach (var account in FundEquityAccts)
            {
                if (string.IsNullOrEmpty(account.AcctName))
                {
                    account.AcctName = account.DisplayAccount;
                }
                var row = fdbs?.BalanceSheetTable.NewRow();
                if (row != null)
                {
                    row.LineName = account.AcctName;
                    // OnLoadedAsync stamps AcctType as F or E before adding an account to
                    // FundEquityAccts; anything other than F becomes E.
                    row.LineCategory = account.AcctType?.ToUpper() == "F" ? "F" : "E";
                    if (Fsvm != null && Fsvm.SelectedFund != null)
                        row.FinancialId = Fsvm.SelectedFund.FinancialId;
                    row.LineItems?.Add(new FdBalanceSheetLineItem(){GlAcctId = account.AutoIncrementID});
                }
            }
        }

        /// <summary>
        /// Fills T1 to T72 as six groups of twelve. In each group eight values are 8.3333 and four
        /// are 8.3334, so each group sums to exactly 100: 8 × 8.3333 + 4 × 8.3334 = 66.6664 +
        /// 33.3336.
        /// </summary>
        private void SetTrendValues(Budget newrow)
        {
            newrow.T1 = newrow.T2 = newrow.T3 = newrow.T4 = newrow.T5 = newrow.T6 = newrow.T7 = newrow.T8 = 8.3333m;
            newrow.T9 = newrow.T10 = newrow.T11 = newrow.T12 = 8.3334m;
            newrow.T13 = newrow.T14 = newrow.T15 = newrow.T16 = newrow.T17 = newrow.T18 = newrow.T19 = newrow.T20 = 8.3333m;
            newrow.T21 = newrow.T22 = newrow.T23 = newrow.T24 = 8.3334m;
            newrow.T25 = newrow.T26 = newrow.T27 = newrow.T28 = newrow.T29 = newrow.T30 = newrow.T31 = newrow.T32 = 8.3333m;
            newrow.T33 = newrow.T34 = newrow.T35 = newrow.T36 = 8.3334m;
            newrow.T37 = newrow.T38 = newrow.T39 = newrow.T40 = newrow.T41 = newrow.T42 = newrow.T43 = newrow.T44 = 8.3333m;
            newrow.T45 = newrow.T46 = newrow.T47 = newrow.T48 = 8.3334m;
            newrow.T49 = newrow.T50 = newrow.T51 = newrow.T52 = newrow.T53 = newrow.T54 = newrow.T55 = newrow.T56 = 8.3333m;
            newrow.T57 = newrow.T58 = newrow.T59 = newrow.T60 = 8.3334m;
            newrow.T61 = newrow.T62 = newrow.T63 = newrow.T64 = newrow.T65 = newrow.T66 = newrow.T67 = newrow.T68 = 8.3333m;
            newrow.T69 = newrow.T70 = newrow.T71 = newrow.T72 = 8.3334m;
        }

        /// <summary>
        /// Creates one original budget line per expense account, then one per revenue account, each
        /// with the even trend split and no BudgetAmt set here. The last-actuals path relies on
        /// these lines to receive its totals.
        /// </summary>
        private void CreateEmptyBudget()
        {
                int linenum = 1;
                foreach (var account in ExpenseAccts)
                {
                    var newrow = fdbs?.BudgetTable.NewRow();
                    if (newrow != null)
                    {
                        newrow.Account = account;
                        if (Fsvm?.SelectedFund != null)
                        {
                            newrow.FinancialId = Fsvm.SelectedFund.FinancialId;
                            newrow.EffDate = Fsvm.SelectedFund.FiscalYear;
                        }

                        newrow.Name = account.AcctName;
                        newrow.GlAcctId = account.AutoIncrementID;
                        newrow.IsOriginal = true;
                        newrow.IsExpense = true;
                        newrow.LineNum = linenum;
                        linenum++;
                        newrow.DisplayAccount = account.DisplayAccount;
                        SetTrendValues(newrow);

                    }
                }


                linenum = 1;
                foreach (var account in RevenueAccts)
                {
                    var newrow = fdbs?.BudgetTable.NewRow();
                    if (newrow != null)
                    {
                        newrow.Account = account;
                        newrow.Name = account.AcctName;
                        newrow.GlAcctId = account.AutoIncrementID;
                        newrow.IsOriginal = true;
                        if (Fsvm?.SelectedFund != null)
                        {
                            newrow.EffDate = Fsvm.SelectedFund.FiscalYear;
                            newrow.FinancialId = Fsvm.SelectedFund.FinancialId;
                        }

                        newrow.IsExpense = false;
                        newrow.DisplayAccount = account.DisplayAccount;
                        newrow.LineNum = linenum;
                        linenum++;
                        SetTrendValues(newrow);
                    }
                }

        }

        /// <summary>
        /// Expects the FinancialLoadViewModel as its argument. A missing fund, fund record,
        /// financial list or root child list throws, and the catch turns that into an error message
        /// and a closed window. Every early close sets IsLoadedCompleted before closing.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);
                ShowBusy("Loading Window");
                if (passed is FinancialLoadViewModel tc)
                    Fsvm = tc;

                if (Fsvm == null || Fsvm.SelectedFund == null || Fsvm.SelectedFund.Fund == null ||
                    Fsvm.FinancialList == null)
                    throw new NullReferenceException();
                TextHeader = $"Please select the options to create the financials for fund {Fsvm.SelectedFund.Fund.FundNumber} " +
                    $"for the fiscal year starting {Fsvm.SelectedFund.FiscalYear:MM/dd/yyyy}.";
                // GL accounts are loaded first because LoadFinancialData receives glAcctData and
                // the account-tree walk below reads it.
                if (glAcctData is not null)
                    await glAcctData.LoadDataAsync(WahooConnection, false);

                // fdbs is tied to the FinancialId the selected fund holds at load time.
                if(Fsvm?.SelectedFund != null)
                    fdbs = new FinancialData(WahooConnection,Fsvm.SelectedFund.FinancialId);
                WahooTableConfiguration(LastYearFinancials);
                LastYearFinancials.Rows.SuppressChangeNotifications = true;
                if (fdbs != null)
                    await fdbs.LoadFinancialData(glAcctData);
                // Last year's entry is matched only among rows marked IsCreated, by fund number
                // (case-insensitive) and calendar year alone. A fiscal year starting in year N
                // matches the first created entry whose FiscalYear falls in N-1.
                var lookupfinancials = new Galteza.Data.Tables.Financials
                {
                    FiscalYear = Fsvm?.SelectedFund.FiscalYear.AddYears(-1) ?? DateTime.Now
                };
                lookupfinancials.Fund = Fsvm?.SelectedFund.Fund;
                var lastYearFinancial = Fsvm?.FinancialList.FirstOrDefault(fd => fd.IsCreated 
                                                                    && string.Equals(fd?.Fund?.FundNumber, lookupfinancials?.Fund?.FundNumber, StringComparison.InvariantCultureIgnoreCase) && fd?.FiscalYear.Year == lookupfinancials?.FiscalYear.Year);
                ShowLastYear = true;
                if (lastYearFinancial == null)
                    ShowLastYear = false;
                else
                {
                    fdbslastyear = new FinancialData(WahooConnection, lastYearFinancial.FinancialId);
                    await fdbslastyear.LoadFinancialData(glAcctData);
                }


                // LastYearFinancials is queried only when last year has budget lines, using the
                // FinancialId of the first line. Otherwise it stays empty, and the detail-mode
                // checks in CreateBudgetAsync do not block.
                if (fdbslastyear != null && fdbslastyear.BudgetTable.Rows.Count != 0)
                {
                    var lastyearid = fdbslastyear?.BudgetTable?.Rows?.FirstOrDefault()?.FinancialId;
                    if (lastyearid != null)
                    {
                        await LastYearFinancials.PrepareWahooQueryAndReadResults(
                            $"select * from Financials where financialid={lastyearid}");
                    }
                }
                // The fund's AccountLink is the root of the account tree that feeds the five
                // lists. If it cannot be found, the window closes after a message.
                var acct = glAcctData?.GetGlAcctsFromId(Fsvm?.SelectedFund.Fund.AccountLink);
                if (acct == null)
                {
                    WpfMessageBox.Show(WpfWindow, "Problem Loading requested fund information", "Loading Problem",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    HideBusy(true);
                    IsLoadedCompleted = true;
                    if (WpfWindow != null) WpfWindow.Close();
                    return;
                }

                // Walks six levels below the root, and each acct7 account's type decides where an
                // ancestor goes. R and X add the acct4 ancestor to revenue or expense; A and L add
                // the acct3 ancestor to assets or liabilities; F and E add acct3 to fund equity. A
                // null child list at any lower level skips only that branch.
                if (acct.ChildAccountList == null)
                    throw new NullReferenceException();
                foreach (var acct2 in acct.ChildAccountList)
                {
                    if (acct2.ChildAccountList == null)
                        continue;
                    foreach (var acct3 in acct2.ChildAccountList)
                    {
                        if (acct3.ChildAccountList == null)
                            continue;
                        foreach (var acct4 in acct3.ChildAccountList)
                        {
                            if (acct4.ChildAccountList == null)
                                continue;
                            foreach (var acct5 in acct4.ChildAccountList)
                            {
                                if (acct5.ChildAccountList == null)
                                    continue;
                                foreach (var acct6 in acct5.ChildAccountList)
                                {
                                    if (acct6.ChildAccountList == null)
                                        continue;
                                    foreach (var acct7 in acct6.ChildAccountList)
                                    {
                                        if (acct7.ChildAccountList == null)
                                            continue;
                                        // An acct7 equal to the fund's expense or revenue credit
                                        // link adds nothing to any list.
                                        if (acct7.AutoIncrementID == Fsvm?.SelectedFund.Fund.ExpenseCreditLink ||
                                            acct7.AutoIncrementID == Fsvm?.SelectedFund.Fund.RevenueCreditLink)
                                            continue;
                                        // Each duplicate check ends the work for this acct7. A
                                        // type matches only one letter, so none of the later
                                        // checks could apply anyway. Several acct7 accounts under
                                        // one ancestor therefore add it once.
                                        if (acct7?.AcctType?.ToUpper() == "R" && RevenueAccts.Any(an =>an.AutoIncrementID == acct4.AutoIncrementID))
                                            continue;
                                        if (acct7?.AcctType?.ToUpper() == "R")
                                            RevenueAccts.Add(acct4);
                                        if (acct7?.AcctType?.ToUpper() == "X" && ExpenseAccts.Any(an => an.AutoIncrementID == acct4.AutoIncrementID))
                                            continue;
                                        if (acct7?.AcctType?.ToUpper() == "X")
                                            ExpenseAccts.Add(acct4);
                                        if (acct7?.AcctType?.ToUpper() == "A" && AssetAccts.Any(an => an.AutoIncrementID == acct3.AutoIncrementID))
                                            continue;
                                        if (acct7?.AcctType?.ToUpper() == "A")
                                            AssetAccts.Add(acct3);
                                        if (acct7?.AcctType?.ToUpper() == "L"&& LiabilitiesAccts.Any(an => an.AutoIncrementID == acct3.AutoIncrementID))
                                            continue;
                                        if (acct7?.AcctType?.ToUpper() == "L")
                                            LiabilitiesAccts.Add(acct3);
                                        // Fund-equity ancestors get AcctType F or E written on the
                                        // shared account object, which CreateBalanceSheetLines
                                        // later reads to choose the line category.
                                        if ((acct7?.AcctType?.ToUpper() != "F" && acct7?.AcctType?.ToUpper() != "E") || FundEquityAccts.Any(an => an.AutoIncrementID == acct3.AutoIncrementID))
                                            continue;
                                        acct3.AcctType = acct7?.AcctType?.ToUpper() == "F" ? "F" : "E";
                                        FundEquityAccts.Add(acct3);
                                    }
                                }
                            }
                        }
                    }
                }
                HideBusy(false);
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load new Financial Creation.");
                WpfMessageBox.Show(WpfWindow, "Unable to load new Financial Creation.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                // Marks loading as finished even on failure, before the window is closed.
                IsLoadedCompleted = true;
                if (WpfWindow != null) WpfWindow.Close();
            }

        }

    }
}
