/*
 * Creates a new financials record for the fund selected in a FinancialLoadMunicipalViewModel and
 * fills its budget and balance sheet lines, as a WPF dialog view model. OnLoadedAsync must run
 * first. It takes the load view model as its passed argument, loads the GL accounts and builds
 * fdbs for the fund's financial id. It also looks up last year's financials row into fdbslastyear
 * and sorts the fund's child accounts by type into the revenue, expense, asset, liability and
 * equity collections. CreateBudgetAsync then inserts a Financials row, writes its id onto the
 * selected fund, and fills fdbs with budget rows according to the chosen option. It adds balance
 * sheet lines and saves fdbs. On success it closes the dialog with a true result, and on failure
 * with a false one.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.SqlViews;
using Galteza.Data.Tables;
using WelraBex.Common;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Globalization;
using System.Xml.Serialization;
using WahooORM;
using static Galteza.Data.Tables.Financials;
using Syncfusion.Windows.Shared;

namespace WelraBex.Modules.GeneralLedger
{
  public partial class FinancialCreationMunicipalViewModel : GaltezaBaseViewModel
  {
    #region Properties
    /// <summary>
    /// Gets or Sets CreateEmpty.
    /// </summary>
    private bool? _createEmpty = false;
    /// <summary>
    /// One of three budget options. Setting it to true clears UsePreviousYear and UseLastActual.
    /// Those clears pass false, which does not cascade back, so the three setters never recurse.
    /// Setting false or null leaves the other two unchanged, so all three can be unset at once;
    /// CreateBudgetAsync then asks whether to continue with a blank budget.
    /// </summary>
    public bool? CreateEmpty
    {
      get { return _createEmpty; }
      set
      {
        SetProperty(ref _createEmpty, value);
        if (value.GetValueOrDefault())
        {
          UsePreviousYear = false;
          UseLastActual = false;
        }
      }
    }

    /// <summary>
    /// Gets or Sets UseLastActual.
    /// </summary>
    private bool? _useLastActual = true;
    /// <summary>
    /// Starts as true, but OnLoadedAsync sets CreateEmpty to true, and that clears this option
    /// before the user sees the dialog. When chosen, CreateBudgetAsync builds the empty budget rows
    /// and then overwrites their amounts with last year's actual distribution totals.
    /// </summary>
    public bool? UseLastActual
    {
      get { return _useLastActual; }
      set
      {
        SetProperty(ref _useLastActual, value);
        if (value.GetValueOrDefault())
        {
          UsePreviousYear = false;
          CreateEmpty = false;
        }
      }
    }

    /// <summary>
    /// Gets or Sets UsePreviousYear.
    /// </summary>
    private bool? _usePreviousYear = false;
    /// <summary>
    /// When chosen, CreateBudgetAsync reaches its last-year branch. That branch is the only one
    /// that checks that the detail mode matches last year's record. It copies last year's original
    /// budget rows and balance sheet lines.
    /// </summary>
    public bool? UsePreviousYear
    {
      get { return _usePreviousYear; }
      set
      {
        SetProperty(ref _usePreviousYear, value);
        if (value.GetValueOrDefault())
        {
          CreateEmpty = false; 
          UseLastActual = false;
        }
      }
    }


    /// <summary>
    /// Gets or Sets UseDetailMode.
    /// </summary>
    [ObservableProperty]
    bool? useDetailMode = false;

    /// <summary>
    /// Gets or Sets ShowLastYear.
    /// </summary>
    [ObservableProperty]
    private bool showLastYear;

    /// <summary>
    /// Gets or Sets TextHeader.
    /// </summary>
    [ObservableProperty]
    string textHeader =string.Empty;


   /// <summary>
   /// Gets or sets the Fsvm.
   /// </summary>
   public FinancialLoadMunicipalViewModel? Fsvm { get; set; }

    /// <summary>
    /// Gets or Sets UseDefaultBalanceSheet.
    /// </summary>
    private bool? _useDefaultBalanceSheet = null;
    /// <summary>
    /// One of three balance sheet options, all starting as null. When none is true, the balance
    /// sheet region at the end of CreateBudgetAsync adds nothing. Any lines a budget path created
    /// are still saved.
    /// </summary>
    public bool? UseDefaultBalanceSheet
    {
      get { return _useDefaultBalanceSheet; }
      set
      {
        SetProperty(ref _useDefaultBalanceSheet, value);
        if (value.GetValueOrDefault())
        {
          UsePreviousBalanceSheet = false;
          UseEmptyBalanceSheet = false;
        }
      }
    }

    /// <summary>
    /// Gets or Sets UsePreviousBalanceSheet.
    /// </summary>
    private bool? _usePreviousBalanceSheet = null;
    /// <summary>
    /// Setting this to true clears the default and empty options. It only has an effect in
    /// CreateBudgetAsync when last year's data has at least one balance sheet line.
    /// </summary>
    public bool? UsePreviousBalanceSheet
    {
      get { return _usePreviousBalanceSheet; }
      set
      {
        SetProperty(ref _usePreviousBalanceSheet, value);
        if (value.GetValueOrDefault())
        {
          UseDefaultBalanceSheet = false;
          UseEmptyBalanceSheet = false;
        }
      }
    }

    /// <summary>
    /// Gets or Sets UseEmptyBalanceSheet.
    /// </summary>
    private bool? _useEmptyBalanceSheet = null;
    /// <summary>
    /// This option is handled only by its own setter: CreateBudgetAsync adds no lines for it, so it
    /// behaves like choosing no balance sheet option.
    /// </summary>
    public bool? UseEmptyBalanceSheet
    {
      get { return _useEmptyBalanceSheet; }
      set
      {
        SetProperty(ref _useEmptyBalanceSheet, value);
        if (value.GetValueOrDefault()) 
        {
         UseDefaultBalanceSheet= false;
         UsePreviousBalanceSheet= false;
        }
      }
    }



    /// <summary>
    /// Gets or Sets RevenueAccts.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<GLAccts> revenueAccts = [];

    /// <summary>
    /// Gets or Sets ExpenseAccts.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<GLAccts> expenseAccts = [];

    /// <summary>
    /// Gets or Sets AssetAccts.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<GLAccts> assetAccts = [];

    /// <summary>
    /// Gets or Sets LiabilitiesAccts.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<GLAccts> liabilitiesAccts = [];

    /// <summary>
    /// Gets or Sets FundEquityAccts.
    /// </summary>
    [ObservableProperty]
    private SynchronizedObservableCollection<GLAccts> fundEquityAccts = [];



    /// <summary>
    /// Gets or Sets LastYearFinancials.
    /// </summary>
    public WahooTable<Financials> LastYearFinancials { get;  } = new();

    #endregion

    #region Fields
    /// <summary>
    /// Null when the parameterless constructor is used; each log call goes through a
    /// null-conditional.
    /// </summary>
    readonly ILogger<FinancialCreationMunicipalViewModel>? _logger;
    /// <summary>
    /// Financial data for the fund's financial id as it stood in OnLoadedAsync. Every budget and
    /// balance sheet row that CreateBudgetAsync or its helpers create is added to its tables, and
    /// SaveFinancialData writes them at the end.
    /// </summary>
    FinancialData? fdbs=null;
    /// <summary>
    /// Set only when OnLoadedAsync finds a financials row for the same fund one fiscal year
    /// earlier; otherwise it stays null and every last-year copy is skipped.
    /// </summary>
    FinancialData? fdbslastyear = null;
    SynchronizedObservableCollection<FdBudget> _lastYearBudget = [];
    #endregion

    #region Constructors
    /// <summary>
    /// Leaves the logger and GL account data null; the methods below reach both through null
    /// checks.
    /// </summary>
    public FinancialCreationMunicipalViewModel() : base()
    {

    }

    /// <summary>
    /// Chains to the parameterless constructor first, then stores the injected logger and GL
    /// account data that OnLoadedAsync loads and the account lookups use.
    /// </summary>
    public FinancialCreationMunicipalViewModel(ILogger<FinancialCreationMunicipalViewModel> logger, GlAcctData glAcct) : this()
    {
      this._logger = logger;
      this.glAcctData = glAcct;
    }
    #endregion

    #region Commands

    /// <summary>
    /// Gets or sets GlAcctData
    /// </summary>
    private GlAcctData? glAcctData { get; }

    /// <summary>
    /// Gets or Sets the CreateBudget.
    /// </summary>
    [RelayCommand]
    public async Task CreateBudgetAsync()
    {
        try
        {
            // The busy indicator is hidden on the success path and in the catch, and also before
            // each early return below.
            ShowBusy("Loading Financial Setup");
            // first check to see if an option has been selected.
            if (UseLastActual != true && CreateEmpty != true && UsePreviousYear != true)
            {
                // Reached only when none of the three budget options is true. Any answer but Yes
                // hides the busy indicator and returns with the dialog still open. A Yes inserts
                // the financials record only, with no budget rows, and control then continues to
                // the balance sheet region.
                if (WpfMessageBox.Show(WpfWindow,
                    $" You have not made a selection for creating the budget. Do you want a blank budget? {Environment.NewLine}" +
                    $" Click yes to continue", "No Creation Selected",
                    MessageBoxButton.YesNo, MessageBoxImage.Error) != MessageBoxResult.Yes)
                {
                    HideBusy(true);
                    return;
                }
                // and make any updates to the financial record

                Financials newFinancials = Fsvm?.FinancialTable.NewRow(true)!;
                // NewRow yields null when Fsvm is null, and then no record is created on this
                // path.
                if (newFinancials is not null)
                {
                    if (Fsvm?.SelectedFund is not null)
                    {
                        newFinancials.FiscalYear = Fsvm.SelectedFund.FiscalYear;
                        newFinancials.FundId = Fsvm.SelectedFund.FundId;
                    }
                    newFinancials.DetailMode = UseDetailMode.GetValueOrDefault();
                    if (Fsvm is not null)
                    {
                        // The new id is read back only after UpdateAsync. This puts the value
                        // present after saving on SelectedFund, where every row created later
                        // takes its FinancialId.
                        await Fsvm.FinancialTable.UpdateAsync();
                        if (Fsvm.SelectedFund is not null)
                            Fsvm.SelectedFund.FinancialId = newFinancials.FinancialId;
                    }

                }
                newFinancials = null;
            }
            else
            {
                //update the financial record so that it properly reflects what we want for the financial record.
                Financials newFinancials = Fsvm?.FinancialTable.NewRow(true)!;
                if (newFinancials is not null)
                {
                    if (Fsvm?.SelectedFund is not null)
                    {
                        newFinancials.FiscalYear = Fsvm.SelectedFund.FiscalYear;
                        newFinancials.FundId = Fsvm.SelectedFund.FundId;
                    }
                    newFinancials.DetailMode = UseDetailMode.GetValueOrDefault();
                    if (Fsvm is not null)
                    {
                        // As in the blank path, the record is saved and its id copied to
                        // SelectedFund before any budget row is made. CreateEmptyBudget and the
                        // copy loops read FinancialId from SelectedFund, so this order ties those
                        // rows to the new record.
                        await Fsvm.FinancialTable.UpdateAsync();
                        if (Fsvm.SelectedFund is not null)
                            Fsvm.SelectedFund.FinancialId = newFinancials.FinancialId;
                    }

                    //check for empty budget
                    if (CreateEmpty.GetValueOrDefault())
                    {
                        // Adds one row per expense account and one per revenue account, with no
                        // amount and an even trend spread.
                        CreateEmptyBudget();
                    }
                    //check for create from last year
                    else if (UseLastActual.GetValueOrDefault())
                    {
                        // Starts from the same empty rows so that every account has a budget row.
                        // The loop below then fills in amounts where last year had activity.
                        CreateEmptyBudget();

                        // Both dates keep the Unix epoch when no fund is selected, so the query
                        // covers that single day.
                        DateTime EffBegDate = DateTime.UnixEpoch;
                        DateTime EffEndDate = DateTime.UnixEpoch;

                        if (Fsvm is not null && Fsvm.SelectedFund is not null)
                        {
                            // The range starts one year before the new fiscal year start. The end
                            // is that start minus one second, and its .Date is the day before the
                            // start. The query therefore spans the twelve months just before the
                            // new fiscal year.
                            EffBegDate = newFinancials.FiscalYear.AddYears(-1);
                            EffEndDate = this.Fsvm.SelectedFund.FiscalYear.AddSeconds(-1); 
                        }

                        WahooTable<GltDistributionsListView> oBudgetData = new(WahooConnection)
                        {
                            UserId=Galteza.Data.Common.StaticData.GaltezaUserId
                        };
                        oBudgetData.Rows.SuppressChangeNotifications = true;
                        // Each single quote in the fund number is doubled so that the value stays
                        // inside the quoted ACCT1 literal of the query text.
                        string? fundNumber = Fsvm?.SelectedFund?.Fund?.FundNumber?.Replace("'", "''");
                        // Sums each amount column for every distinct combination of the eight
                        // account segments. It keeps only distributions in the date range with the
                        // fund number as ACCT1, and leaves out the SOE values COR and FB.
                        string query = "SELECT SUM([LaborAmount]) as LaborAmount,SUM([EquipmentAmount]) as EquipmentAmount,SUM([MaterialAmount]) as MaterialAmount" +
                            ",SUM([VoucherAmount]) as VoucherAmount,SUM([MiscAmount]) as MiscAmount,SUM([ReceiptAmount]) as ReceiptAmount,SUM([FringeAmount]) as FringeAmount" +
                            ",[Acct1],[Acct2],[Acct3],[Acct4],[Acct5],[Acct6],[Acct7],[ACCT8],SUM([Qty]) as Qty,SUM([Amount]) as Amount " +
                            $"FROM [GLTDISTRIBUTIONSLISTVIEW] WHERE EFFDATE BETWEEN '{EffBegDate.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND '{EffEndDate.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and ACCT1='{fundNumber}' " +
                            "AND SOE NOT IN ('COR','FB') GROUP BY ACCT1, ACCT2, ACCT3, ACCT4,ACCT5,ACCT6,ACCT7,ACCT8";

                        await oBudgetData.PrepareWahooQueryAndReadResults(query);

                        // Maps each grouped row back to its GL account through all eight segments.
                        // Rows whose segments match no account keep AcctType unset, so they never
                        // equal X or R in the match below and contribute nothing.
                        foreach (GltDistributionsListView gd in oBudgetData.Rows)
                        {
                            int? id = glAcctData?.GetAccountId(gd.Acct1, gd.Acct2, gd.Acct3, gd.Acct4, gd.Acct5, gd.Acct6, gd.Acct7, gd.Acct8);
                            // get the description of the account
                            GLAccts? account = glAcctData?.GetGlAcctsFromId(id);

                            if (account is not null)
                            {
                                gd.GlAcctId = account.AutoIncrementID;
                                gd.Description = account.AcctName;
                                gd.AcctType = account.AcctType;
                                // When the account has no name, the description comes from the
                                // first account with the same Acct3 and an empty Acct4. It is null
                                // if no such account exists.
                                if (string.IsNullOrEmpty(account.AcctName))
                                {
                                    gd.Description = glAcctData?.AccountTable.Rows
                                     .FirstOrDefault(fd => string.Equals(fd.Acct3, account.Acct3, StringComparison.CurrentCulture) && string.IsNullOrEmpty(fd.Acct4))?.AcctName;
                                }
                            }
                        }

                        if (fdbs is not null)
                        {
                           
                            // For each budget row, the matching distribution rows share the first
                            // four segments, compared case-insensitively, and have type X for an
                            // expense row or R for a revenue row. Their Amount values are added.
                            // For example, two grouped rows that differ only in Acct5 with 100 and
                            // 250 give a budget amount of 350.
                            foreach (FdBudget row in fdbs.BudgetTable.Rows)
                            {
                                string fdAcctType = row.IsExpense ? "X" : "R";
                                decimal result = oBudgetData.Rows
                                    .Where(fd => string.Equals(fd.Acct1, row.Account?.Acct1, StringComparison.OrdinalIgnoreCase) &&
                                     string.Equals(fd.Acct2, row.Account?.Acct2, StringComparison.OrdinalIgnoreCase) &&
                                     string.Equals(fd.Acct3, row.Account?.Acct3, StringComparison.OrdinalIgnoreCase) &&
                                     string.Equals(fd.Acct4, row.Account?.Acct4, StringComparison.OrdinalIgnoreCase) &&
                                     fd.AcctType?.ToUpper() == fdAcctType).Sum(sm => sm.Amount).GetValueOrDefault();
                                // A total of zero leaves the row's BudgetAmt as it was, which for
                                // the freshly created rows is its default.
                                if (result != 0)
                                {
                                    row.BudgetAmt = result;
                                }
                            }
                        }
                        oBudgetData = null!;
                    }
                    else
                    {
                        // check to ensure when use last year budget that we actually have a last year budget
                        if(UseDetailMode.GetValueOrDefault())
                        {
                            // When no last-year financials row exists, FirstOrDefault gives null,
                            // which equals neither false nor true. Both mode checks then pass, and
                            // the copy below finds no last-year data.
                            if (LastYearFinancials.Rows?.FirstOrDefault()?.DetailMode == false)
                            {
                                //Cannot create
                                WpfMessageBox.Show(WpfWindow,
                                        $" Last years budget is not in detail mode. Unable to create a new budget from last year. {Environment.NewLine}" +
                                        $" Please make sure the new budget is in the same mode as last year.", "Cannot Create",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                // The new financials record saved above is removed again before
                                // the dialog closes with a false result.
                                Fsvm?.FinancialTable.DeleteRow(newFinancials);
                                if (Fsvm is not null) await Fsvm.FinancialTable.UpdateAsync();
                                HideBusy(true);
                                // Setting DialogResult closes the dialog and reports that nothing
                                // was created.
                                this.WpfWindow.DialogResult = false;
                                return;
                            }
                        }
                        // Only an explicit false takes this check. A null detail mode passes both
                        // checks, because the first one also treats null as false.
                        if(UseDetailMode==false)
                        {
                            if (LastYearFinancials.Rows?.FirstOrDefault()?.DetailMode == true)
                            {
                                //Cannot create
                                WpfMessageBox.Show(WpfWindow,
                                      $" Last years budget is in detail mode. Unable to create a new budget from last year{Environment.NewLine}" +
                                     $" Please make sure the new budget is in the same mode as last year.", "Cannot Create",
                                      MessageBoxButton.OK, MessageBoxImage.Error);
                                Fsvm?.FinancialTable.DeleteRow(newFinancials);
                                if (Fsvm is not null) await Fsvm.FinancialTable.UpdateAsync();
                                HideBusy(true);
                                this.WpfWindow.DialogResult = false;
                                return;
                            }
                        }
                        // otherwise
                        if (fdbslastyear is not null && fdbslastyear.BalanceSheetTable is not null && fdbslastyear.BalanceSheetTable.Rows.Count > 0)
                        {
                            foreach (FdBalanceSheetLine fd in fdbslastyear.BalanceSheetTable.Rows)
                            {
                                if (!string.IsNullOrEmpty(fd.LineName))
                                {
                                    FdBalanceSheetLine? newline = fdbs?.BalanceSheetTable.NewRow(true);
                                    if (newline is not null)
                                    {
                                        newline.LineCategory = fd.LineCategory;
                                        newline.LineName = fd.LineName;
                                        newline.LineItems = fd.LineItems;
                                        newline.GlAcctsXml = fd.GlAcctsXml;
                                        if (Fsvm is not null && Fsvm.SelectedFund is not null)
                                        {
                                            newline.FinancialId = Fsvm.SelectedFund.FinancialId;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.CreateBalanceSheetLines();
                        }
                        if (fdbslastyear is not null && fdbslastyear.BudgetTable.Rows.Count > 0)
                        {

                            foreach (FdBudget fd in fdbslastyear.BudgetTable.Rows)
                            {
                                // Only rows flagged IsOriginal are carried over.
                                if (fd.IsOriginal)
                                {
                                    FdBudget? newline = fdbs?.BudgetTable.NewRow(true);
                                    if (newline is not null)
                                    {
                                        newline.Account = fd.Account;
                                        if (Fsvm is not null && Fsvm.SelectedFund is not null)
                                        {
                                            newline.FinancialId = Fsvm.SelectedFund.FinancialId;
                                            newline.EffDate = Fsvm.SelectedFund.FiscalYear;
                                        }
                                        newline.GlAcctId = fd.GlAcctId;
                                        newline.IsOriginal = true;
                                        newline.IsExpense = fd.IsExpense;
                                        // BudgetAmt is first taken from last year as is.
                                        newline.BudgetAmt = fd.BudgetAmt;
                                        if (fd.IsExpense)
                                        {
                                            // Expense rows in detail mode take the five component
                                            // amounts and recompute BudgetAmt as their sum. For
                                            // example, 100 + 200 + 0 + 50 + 25 gives 375, whatever
                                            // last year's BudgetAmt was. Revenue rows and rows
                                            // outside detail mode keep last year's BudgetAmt.
                                            if (UseDetailMode.GetValueOrDefault())
                                            {
                                                newline.EquipAmt = fd.EquipAmt;
                                                newline.MatAmt = fd.MatAmt;
                                                newline.MiscAmt = fd.MiscAmt;
                                                newline.LaborAmt = fd.LaborAmt;
                                                newline.VchAmt = fd.VchAmt;
                                                newline.BudgetAmt = newline.EquipAmt + newline.MatAmt + newline.MiscAmt + newline.LaborAmt + newline.VchAmt;
                                            }
                                        }
                                        // All 72 trend values are taken from last year's row
                                        // unchanged.
                                        newline.T1 = fd.T1;
                                        newline.T2 = fd.T2;
                                        newline.T3 = fd.T3;
                                        newline.T4 = fd.T4;
                                        newline.T5 = fd.T5;
                                        newline.T6 = fd.T6;
                                        newline.T7 = fd.T7;
                                        newline.T8 = fd.T8;
                                        newline.T9 = fd.T9;
                                        newline.T10 = fd.T10;
                                        newline.T11 = fd.T11;
                                        newline.T12 = fd.T12;
                                        newline.T13 = fd.T13;
                                        newline.T14 = fd.T14;
                                        newline.T15 = fd.T15;
                                        newline.T16 = fd.T16;
                                        newline.T17 = fd.T17;
                                        newline.T18 = fd.T18;
                                        newline.T19 = fd.T19;
                                        newline.T20 = fd.T20;
                                        newline.T21 = fd.T21;
                                        newline.T22 = fd.T22;
                                        newline.T23 = fd.T23;
                                        newline.T24 = fd.T24;
                                        newline.T25 = fd.T25;
                                        newline.T26 = fd.T26;
                                        newline.T27 = fd.T27;
                                        newline.T28 = fd.T28;
                                        newline.T29 = fd.T29;
                                        newline.T30 = fd.T30;
                                        newline.T31 = fd.T31;
                                        newline.T32 = fd.T32;
                                        newline.T33 = fd.T33;
                                        newline.T34 = fd.T34;
                                        newline.T35 = fd.T35;
                                        newline.T36 = fd.T36;
                                        newline.T37 = fd.T37;
                                        newline.T38 = fd.T38;
                                        newline.T39 = fd.T39;
                                        newline.T40 = fd.T40;
                                        newline.T41 = fd.T41;
                                        newline.T42 = fd.T42;
                                        newline.T43 = fd.T43;
                                        newline.T44 = fd.T44;
                                        newline.T45 = fd.T45;
                                        newline.T46 = fd.T46;
                                        newline.T47 = fd.T47;
                                        newline.T48 = fd.T48;
                                        newline.T49 = fd.T49;
                                        newline.T50 = fd.T50;
                                        newline.T51 = fd.T51;
                                        newline.T52 = fd.T52;
                                        newline.T53 = fd.T53;
                                        newline.T54 = fd.T54;
                                        newline.T55 = fd.T55;
                                        newline.T56 = fd.T56;
                                        newline.T57 = fd.T57;
                                        newline.T58 = fd.T58;
                                        newline.T59 = fd.T59;
                                        newline.T60 = fd.T60;
                                        newline.T61 = fd.T61;
                                        newline.T62 = fd.T62;
                                        newline.T63 = fd.T63;
                                        newline.T64 = fd.T64;
                                        newline.T65 = fd.T65;
                                        newline.T66 = fd.T66;
                                        newline.T67 = fd.T67;
                                        newline.T68 = fd.T68;
                                        newline.T69 = fd.T69;
                                        newline.T70 = fd.T70;
                                        newline.T71 = fd.T71;
                                        newline.T72 = fd.T72;
                                    }

                                }
                            }
                        }
                    }
                }
                newFinancials = null;
            }

            #region BalanceSheet
            // Runs after whichever budget path ran, including the blank path. The previous-year
            // choice adds lines only when last year's data has at least one balance sheet line;
            // otherwise nothing is added.
            if (UseDefaultBalanceSheet==true)
            {
                CreateBalanceSheetLines();
            }
            else if (UsePreviousBalanceSheet==true && fdbslastyear is not null && fdbslastyear.BalanceSheetTable is not null && fdbslastyear.BalanceSheetTable.Rows.Count > 0)
            {
                foreach (FdBalanceSheetLine fd in fdbslastyear.BalanceSheetTable.Rows)
                {
                    if (!string.IsNullOrEmpty(fd.LineName))
                    {
                        FdBalanceSheetLine? newline = fdbs?.BalanceSheetTable.NewRow(true);
                        if (newline is not null)
                        {
                            newline.LineCategory = fd.LineCategory;
                            newline.LineName = fd.LineName;
                            newline.LineItems = fd.LineItems;
                            newline.GlAcctsXml = fd.GlAcctsXml;
                            if (Fsvm is not null && Fsvm.SelectedFund is not null)
                            {
                                newline.FinancialId = Fsvm.SelectedFund.FinancialId;
                            }
                        }
                    }
                }
            }
            // All budget and balance sheet rows created above are written here in one call; until
            // then they exist only in fdbs's tables.
            if (fdbs is not null)
                await fdbs.SaveFinancialData();
            #endregion

            HideBusy();
            // A true result closes the dialog.
            this.WpfWindow.DialogResult = true;
        }
        catch (Exception ex)
        {
            //clean up the record if we added it
            if(Fsvm is not null && Fsvm.SelectedFund is not null)
            {
                // The financials row with the selected fund's id is removed and saved. This undoes
                // the record added above, because SelectedFund holds the new id by then; the
                // selected fund itself is only a placeholder outside the table.
                Fsvm.FinancialTable.DeleteRow(Fsvm.FinancialTable.Rows.FirstOrDefault(f => f.FinancialId == Fsvm.SelectedFund.FinancialId)!);
                // The deletion is saved at once, so the database no longer holds the record after
                // the error.
                await Fsvm.FinancialTable.UpdateAsync();
            }
            HideBusy(true);
            // The exception is logged and then passed to the message box, which shows the error to
            // the user.
            _logger?.LogError(ex, " There was an issue with creating the new financials.");
            WpfMessageBox.Show(this.WpfWindow, " Problem creating the new financials.", "Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error,
                                       MessageBoxResult.None, MessageBoxOptions.None, exception: ex);
            // Closes the dialog with a false result, as on the other failure paths.
            this.WpfWindow.DialogResult = false;
        }
    }

    /// <summary>
    /// Builds one balance sheet line per account: category A for assets, L for liabilities and E
    /// for equity. Each line holds a single line item pointing at the account's id. An empty
    /// AcctName is replaced with DisplayAccount on the shared GLAccts object itself. In the asset
    /// loop this happens only when a row was created; in the other two loops it happens first.
    /// </summary>
    private void CreateBalanceSheetLines()
    {
        foreach (GLAccts account in this.AssetAccts)
        {

            FdBalanceSheetLine? newrow = fdbs?.BalanceSheetTable.NewRow(true);
            if (newrow is not null)
            {
                if (string.IsNullOrEmpty(account.AcctName))
                {
                    account.AcctName = account.DisplayAccount;
                }
                newrow.LineName = account.AcctName;
                newrow.LineCategory = "A";
                if (Fsvm is not null && Fsvm.SelectedFund is not null)
                {
                    newrow.FinancialId = Fsvm.SelectedFund.FinancialId;
                }
                newrow.LineItems?.Add(new FdBalanceSheetLineItem() { GlAcctId = account.AutoIncrementID });
            }
        }

        foreach (GLAccts account in this.LiabilitiesAccts)
        {
            if (string.IsNullOrEmpty(account.AcctName))
            {
                account.AcctName = account.DisplayAccount;
            }
            FdBalanceSheetLine? newrow = fdbs?.BalanceSheetTable.NewRow(true);
            if (newrow is not null)
            {
                newrow.LineName = account.AcctName;
                newrow.LineCategory = "L";
                if (Fsvm is not null && Fsvm.SelectedFund is not null)
                {
                    newrow.FinancialId = Fsvm.SelectedFund.FinancialId;
                }
                newrow.LineItems?.Add(new FdBalanceSheetLineItem() { GlAcctId = account.AutoIncrementID });
            }
        }
        foreach (GLAccts account in this.FundEquityAccts)
        {
            if (string.IsNullOrEmpty(account.AcctName))
            {
                account.AcctName = account.DisplayAccount;
            }
            FdBalanceSheetLine? newrow = fdbs?.BalanceSheetTable.NewRow(true);
            if (newrow is not null)
            {
                newrow.LineName = account.AcctName;
                newrow.LineCategory = "E";
                if (Fsvm is not null && Fsvm.SelectedFund is not null)
                {
                    newrow.FinancialId = Fsvm.SelectedFund.FinancialId;
                }
                newrow.LineItems?.Add(new FdBalanceSheetLineItem() { GlAcctId = account.AutoIncrementID });
            }
        }
    }

    /// <summary>
    /// Fills the 72 trend slots in six groups of twelve. Each group has eight values of 8.3333 and
    /// four of 8.3334. A group sums to 8 × 8.3333 + 4 × 8.3334 = 66.6664 + 33.3336 = 100.0000, so
    /// each run of twelve adds up to exactly 100.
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
    /// Creates the expense rows first and then the revenue rows. Each row is flagged original,
    /// linked to its account and to SelectedFund's current financial id and fiscal year, and given
    /// the even trend spread. BudgetAmt is left at its default.
    /// </summary>
    private void CreateEmptyBudget()
    {
        foreach (GLAccts account in this.ExpenseAccts)
        {
            FdBudget? newrow = fdbs?.BudgetTable.NewRow(true);
            if (newrow is not null)
            {
                newrow.Account = account;
                if (Fsvm?.SelectedFund is not null)
                {
                    newrow.FinancialId = Fsvm.SelectedFund.FinancialId;
                    newrow.EffDate = Fsvm.SelectedFund.FiscalYear;
                }
                newrow.Name = account.AcctName;
                newrow.GlAcctId = account.AutoIncrementID;
                newrow.IsOriginal = true;
                newrow.IsExpense = true;
                newrow.DisplayAccount = account.DisplayAccount;
                SetTrendValues(newrow);
            }
        }

        foreach (GLAccts account in this.RevenueAccts)
        {
            FdBudget? newrow = fdbs?.BudgetTable.NewRow(true);
            if (newrow is not null)
            {
                newrow.Account = account;
                newrow.Name = account.AcctName;
                newrow.GlAcctId = account.AutoIncrementID;
                newrow.IsOriginal = true;
                if (Fsvm?.SelectedFund is not null)
                {
                    newrow.EffDate = Fsvm.SelectedFund.FiscalYear;
                    newrow.FinancialId = Fsvm.SelectedFund.FinancialId;
                }
                newrow.IsExpense = false;
                newrow.DisplayAccount = account.DisplayAccount;
                SetTrendValues(newrow);
            }
        }
    }
    #endregion

    #region Methods
    public override async Task OnLoadedAsync(object? passed)
    {
            try
            {
                // The base load runs before the busy indicator is shown and before any data is
                // read.
                await base.OnLoadedAsync(passed);
                this.ShowBusy("Loading Window");
                // passed is always the Financial Load view
                if (passed is FinancialLoadMunicipalViewModel fsvm)
                {
                  this.Fsvm= fsvm;
                }
                // A missing fund, fund detail or financial list throws here. The catch below then
                // shows the load error and closes the window.
                if (this.Fsvm is null || Fsvm.SelectedFund is null || Fsvm.SelectedFund.Fund is null || this.Fsvm.FinancialList is null)
                    throw new NullReferenceException();
                // When the fiscal year starts in month 1, the header shows the selected fund's
                // FiscalYear as is. For any other start month, it shows the date one year earlier.
                this.TextHeader = Galteza.Data.Common.StaticData.SysFiscalYearStartMonthNumber == 1 ?
                    $"Please select the options to create the financials for fund {this.Fsvm.SelectedFund.Fund.FundNumber} " +
                    $"for the fiscal year starting {this.Fsvm.SelectedFund.FiscalYear:MM/dd/yyyy}."
                    :
                    $"Please select the options to create the financials for fund {this.Fsvm.SelectedFund.Fund.FundNumber} " +
                    $"for the fiscal year starting {Fsvm.SelectedFund.FiscalYear.AddYears(-1):MM/dd/yyyy}.";
                if (glAcctData is not null)
                {
                    // GL accounts must be loaded before the account lookups and the financial data
                    // loads below use them.
                    await glAcctData.LoadDataAsync(WahooConnection);
                }
                if (Fsvm?.SelectedFund is not null)
                    fdbs = new(WahooConnection, Fsvm.SelectedFund.FinancialId);
                WahooTableConfiguration(LastYearFinancials);
                LastYearFinancials.Rows.SuppressChangeNotifications = true;
                // Finds the financials row for the same fund whose fiscal year is exactly one year
                // before the selected one. The date uses the sortable "s" format.
                await LastYearFinancials.PrepareWahooQueryAndReadResults($"select * from {Financials.CTableName} where fiscalyear='{this.Fsvm?.SelectedFund.FiscalYear.AddYears(-1):s}' and fundid={this.Fsvm?.SelectedFund.Fund.FundId}");
                if (fdbs is not null)
                    await fdbs.LoadFinancialData(this.glAcctData);
                ShowLastYear = true;
                // This makes the empty budget the starting choice and clears the UseLastActual
                // default.
                CreateEmpty = true;
                // When several rows match, only the first is loaded into fdbslastyear.
                if (LastYearFinancials.Rows.Count > 0)
                {
                    //load the financial data for last year
                    Financials lastyearfinancials = LastYearFinancials.Rows[0];
                    fdbslastyear = new(WahooConnection, lastyearfinancials.FinancialId);
                    // only load and show the values for the first financial in the list
                    await this.fdbslastyear.LoadFinancialData(this.glAcctData);
                }
                else
                {
                    ShowLastYear = false;
                }

                // we want to load the revenue and expense accounts that are children of the selected fund id
                GLAccts? account = glAcctData?.GetGlAcctsFromId(this.Fsvm?.SelectedFund.Fund.AccountLink);
                // The fund's linked account is the root whose children fill the account
                // collections. Without it, the window closes after a message. IsLoadedCompleted is
                // set first, as in the catch.
                if (account is null)
                {
                    WpfMessageBox.Show(this.WpfWindow, "Problem Loading requested fund information", "Loading Problem",
                                                MessageBoxButton.OK, MessageBoxImage.Error);
                    this.HideBusy(true);
                    this.IsLoadedCompleted = true;
                    this.WpfWindow.Close();
                    return;
                }

                if (account.ChildAccountList is null)
                {
                    throw new NullReferenceException();
                }
                List<GLAccts> accounts = [];
                // Collects the root's descendants into the list passed by ref, down to the number
                // of account levels in use.
                glAcctData?.GetLevelChildren(account, Galteza.Data.AppSettings.SysNumberOfAccountLevelsUsed, ref accounts, false);


                foreach (GLAccts acct in accounts)
                {
                    // Accounts without a type are skipped, as are the fund's expense credit and
                    // revenue credit accounts.
                    if (string.IsNullOrEmpty(acct?.AcctType))
                        continue;
                    if (acct.AutoIncrementID == Fsvm?.SelectedFund.Fund.ExpenseCreditLink || acct.AutoIncrementID == Fsvm?.SelectedFund.Fund.RevenueCreditLink)
                        continue;
                    // The type is compared in upper case, so lower-case codes still match. Both E
                    // and F go to the equity collection, and any other type is ignored.
                    switch (acct.AcctType.ToUpper())
                    {
                        case "L":
                            this.LiabilitiesAccts.Add(acct);
                            break;
                        case "E":
                            this.FundEquityAccts.Add(acct);
                            break;
                        case "A":
                            this.AssetAccts.Add(acct);
                            break;
                        case "F":
                            this.FundEquityAccts.Add(acct);
                            break;
                        case "R":
                            this.RevenueAccts.Add(acct);
                            break;
                        case "X":
                            this.ExpenseAccts.Add(acct);
                            break;
                        default:
                            break;
                    }
                }
                HideBusy();
            }
            catch (Exception ex)
            {
                // Any failure while loading hides the busy indicator, logs and shows the error,
                // and closes the window. IsLoadedCompleted is set before the window closes.
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load New Financial Creation.");
                WpfMessageBox.Show(this.WpfWindow, "Unable to load New Financial Creation", "Load Error",
                                        MessageBoxButton.OK, MessageBoxImage.Error,
                                           MessageBoxResult.None, MessageBoxOptions.None, exception: ex);

                this.IsLoadedCompleted = true;
                this.WpfWindow.Close();
            }
       
    }
    #endregion
  }
}
