/*
 * Builds and manages the grid of fund-by-fiscal-year financial rows, and offers commands to open a
 * row for editing or to clear it. OnLoadedAsync must run first. It reads Financials, active Funds
 * and the GLTrans years into three tables, sets FiscalYearInt on each financial, adds any year
 * that is missing, and then calls LoadGridDataAsync. That method rebuilds FinancialList from those
 * in-memory tables by pairing each fund with each year and marking pairs that have a stored row as
 * created. Both commands act on SelectedFund and share financialIdInUse, which keeps a financial
 * open in the editor from being cleared.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.UI.Xaml.Grid;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class FinancialLoadViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Runs the parameterless constructor first and then keeps the logger; every log call uses
        /// ?., so a view model built without DI simply skips logging.
        /// </summary>
        public FinancialLoadViewModel(ILogger<FinancialLoadViewModel> logger) : this() // Allows both DI and parameterless constructors
        {
            _logger = logger;
        }

        #region fields and props

        /// <summary>
        /// Active funds read in OnLoadedAsync; LoadGridDataAsync overwrites each FundNumber with
        /// the resolved account's Acct1 when the link resolves.
        /// </summary>
        private readonly WahooTable<Funds> _fundsTable = new();
        /// <summary>
        /// FinancialId of the financial last opened in the edit window, where 0 means none.
        /// ClearFinancialsAsync resets it to 0 when no FinancialEditWindow is open, so it only
        /// blocks clearing while an editor is showing.
        /// </summary>
        private int financialIdInUse;
        /// <summary>
        /// Every Financials row, read once in OnLoadedAsync; clearing deletes through this table,
        /// and the grid is rebuilt from its in-memory rows.
        /// </summary>
        public WahooTable<Financials> FinancialTable { get; } = new();
        /// <summary>
        /// Years offered for every fund: the GLTrans transaction years, each stored financial's
        /// FiscalYearInt, and the two years after the highest of these.
        /// </summary>
        private readonly WahooTable<ValidYears> _yearTable = new();

        /// <summary>
        /// Rows bound to the grid: one per fund per year, plus extra rows for stored financials
        /// whose start month differs; each LoadGridDataAsync clears and refills it.
        /// </summary>
        [ObservableProperty]
        private SynchronizedObservableCollection<Financials> _financialList = new();

        /// <summary>
        /// Although named as a fund, this is a Financials row for one fund and fiscal year, and
        /// both commands act on it.
        /// </summary>
        [ObservableProperty]
        private Financials _selectedFund;
        private readonly ILogger<FinancialLoadViewModel>? _logger;

        public SfDataGrid FinancialGrid { get; set; }
        /// <summary>
        /// Stays 0 until the first grid load sets it to the highest year in _yearTable, which lets
        /// the two extra years be added only once.
        /// </summary>
        public int MaxYear { get; set; }

        #endregion

        /// <summary>
        /// The constructor
        /// </summary>
        public FinancialLoadViewModel()
        {
        }

        /// <summary>
        /// Clears the Financials.
        /// </summary>
        [RelayCommand]
        private async Task ClearFinancialsAsync()
        {
            if (SelectedFund == null)
            {
                WpfMessageBox.Show(WpfWindow, " No fund selected. Please select a fund.", "No Fund Selected");
                return;
            }

            if (!UserCanDelete)
            {
                WpfMessageBox.Show(WpfWindow,
                    " You do not have permission to delete this financial. " + Environment.NewLine +
                    " Please contact your administrator.", " Cannot Clear Financial");
                return;
            }

            //** Check to make sure still in use.
            if (!Application.Current.Windows.OfType<FinancialEditWindow>().ToList().Any())
                financialIdInUse = 0;

            // This check comes before the in-use check, because an uncreated row with FinancialId
            // 0 would otherwise match financialIdInUse after its reset to 0 and get the "being
            // edited" message.
            if (SelectedFund.FinancialId == 0)
            {
                WpfMessageBox.Show(WpfWindow, " There is no financials created for this fund. " + Environment.NewLine +
                                              "Unable to clear selected financial.", " Cannot Clear Financial");
                return;
            }

            // Refuses to clear the financial that LoadFundAsync last opened while its edit window
            // is still open.
            if (SelectedFund.FinancialId == financialIdInUse)
            {
                WpfMessageBox.Show(WpfWindow,
                    " This financial is currently being edited. " + Environment.NewLine +
                    "Unable to clear selected financial.", " Cannot Clear Financial");
                return;
            }

            // Rows built for years with no stored financial have IsCreated false, so for them the
            // command ends here without a message.
            if (SelectedFund.IsCreated)
            {
                // An earlier-year, before-reconciliation or error result adds a warning that must
                // be answered Yes before the normal confirmation appears.
                var result = StaticCode.ValidateEffDate(SelectedFund.FiscalYear);

                if (result == StaticCode.DateCheckResult.BeforeFiscalYear ||
                    result == StaticCode.DateCheckResult.BeforeLastReconciliation ||
                    result == StaticCode.DateCheckResult.Error)
                {
                    if (WpfMessageBox.Show(WpfWindow,
                            $" The selected fund's fiscal year start {SelectedFund.FiscalYear:MM/dd/yyyy} is less than the current fiscal year start of {StaticData.SysFiscalYearStartDate:MM/dd/yyyy}." +
                            $"You can still clear the years financial settings, but it is very unusual. {Environment.NewLine} Are you sure you want to clear the settings?",
                            "Previous Fiscal Year Warning", MessageBoxButton.YesNo, MessageBoxImage.Error) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                // Shown for every created financial; any answer but Yes leaves the data untouched.
                var response =
                    WpfMessageBox.Show(WpfWindow,
                        $" It is a lot of work to setup a years financials.{Environment.NewLine} Are you determined to clear all the settings for fund {SelectedFund.Fund?.FundNumber} for fiscal year starting {SelectedFund.FiscalYear:MM/dd/yyyy}",
                        "Confirm Fiscal Year Selected", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (response == MessageBoxResult.Yes)
                {
                    //** delete it, then reload the grid data
                    try
                    {
                        ShowBusy("Removing Budget");
                        // The financial is deleted through the table, and its budget and
                        // BalanceSheetLines rows are removed by the same FinancialId with direct
                        // statements; UpdateAsync then runs before the list is rebuilt.
                        FinancialTable.DeleteRow(SelectedFund);
                        string sql = $"delete from budget where FinancialId={SelectedFund.FinancialId}";
                        await this.FinancialTable.PortalInterfaceCalls.ExecuteNonQueryAsync(sql);

                        sql = $"delete from BalanceSheetLines where FinancialId={SelectedFund.FinancialId}";
                        await this.FinancialTable.PortalInterfaceCalls.ExecuteNonQueryAsync(sql);

                        await this.FinancialTable.UpdateAsync();
                        // LoadGridDataAsync queries no table, so the rebuilt list reflects the
                        // in-memory FinancialTable rows after the update.
                        await LoadGridDataAsync();
                        HideBusy();
                        WpfMessageBox.Show(WpfWindow, " Financials cleared successfully.", "Financial cleared",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the delete sequence is logged and shown together with the
                        // exception, and then this selection window closes.
                        HideBusy(true);
                        _logger?.LogError(ex, " There was an issue clearing the financials.");
                        WpfMessageBox.Show(WpfWindow,
                            " There was an issue clearing the financials. " + Environment.NewLine +
                            " Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                            MessageBoxOptions.None, 0, ex);
                        WpfWindow.Close();
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Loads the selected fund numbers financials(budget) for editing.
        /// </summary>
        [RelayCommand]
        private async Task LoadFundAsync()
        {
            if (SelectedFund == null)
            {
                WpfMessageBox.Show(WpfWindow, " No fund selected. Please select a fund.", "No Fund Selected");
                return;
            }

            //** Need to check for other instances if open.
            if (Application.Current.Windows.OfType<FinancialEditWindow>().ToList().Any())
            {
                // Only one FinancialEditWindow may be open at a time, which is why the single
                // financialIdInUse value is enough to track the one being edited.
                WpfMessageBox.Show(WpfWindow,
                    " You already have a budget loaded. " + Environment.NewLine +
                    " Please close the existing budget before loading a different one.", "Budget Already Loaded");
                return;
            }

            // A fund and year with no stored financial must first pass through
            // FinancialCreationWindow, which receives this view model; a false result clears the
            // selection and stops.
            if (!SelectedFund.IsCreated)
            {
                // The municipal creation dialog takes only the municipal load view, so this
                // (standard) load view opens the standard creation dialog for every product.
                if (StaticData.SysProductId == 1)
                {
                    if (GaltezaWindowService.CogShowDialog<FinancialCreationWindow>(WpfWindow, this) == false)
                    {
                        SelectedFund = null;
                        return;
                    }
                }
                else
                {
                    if (GaltezaWindowService.CogShowDialog<FinancialCreationWindow>(WpfWindow, this) == false)
                    {
                        SelectedFund = null;
                        return;
                    }
                }
            }

            // The edit window is owned by this window's owner and gets only the FinancialId, which
            // is then recorded so ClearFinancialsAsync can refuse to clear it.
            GaltezaWindowService.CogShowWindow<FinancialEditWindow>(WpfWindow.Owner, SelectedFund.FinancialId);
            financialIdInUse = SelectedFund.FinancialId;
            // Rebuilt from FinancialTable.Rows, so a row the creation dialog added there appears
            // with IsCreated true.
            await LoadGridDataAsync();
        }

        /// <summary>
        /// Loads the grid with data from the database.
        /// </summary>
        private async Task LoadGridDataAsync()
        {
            try
            {
                // Works only on rows already in memory; the only call made per fund is the one
                // that resolves its account link.
                ShowBusy("Loading Financial Budgets");
                // Cleared first so that each call rebuilds the list instead of appending to it.
                FinancialList?.Clear();

                foreach (var fund in _fundsTable.Rows)
                {
                    // When the link does not resolve, the fund keeps its current FundNumber.
                    var glAccount = await CogMsdbHelpers.ResolveAccountLink(fund.AccountLink, this.WahooConnection);

                    if (glAccount != null)
                    {
                        fund.FundNumber = glAccount.Acct1;
                    }

                    //** Set up the next 2 years here. If max year is already set then stop this from loading.
                    if (this.MaxYear == 0)
                    {
                        // Runs on the first fund of the first load only. For example, with years
                        // 2024 and 2023 in the table, MaxYear becomes 2024 and the years 2025 and
                        // 2026 are added; later loads see a non-zero MaxYear and add nothing.
                        MaxYear = this._yearTable.Rows.Max(x => x.Year);
                        ValidYears newYear = new()
                        {
                            Year = MaxYear + 1
                        };

                        this._yearTable.Rows.Add(newYear);

                        newYear = new ValidYears()
                        {
                            Year = MaxYear + 2
                        };

                        this._yearTable.Rows.Add(newYear);
                    }

                    foreach (var item in _yearTable.Rows)
                    {
                        DateTime fystart = new();

                        //** If the fiscal year spans two calendar years, it starts in the previous calendar year.
                        if (StaticData.SysFiscalYearStartDate.GetValueOrDefault(DateTime.Now).AddYears(1).AddDays(-1).Year > StaticData.SysFiscalYearStartDate.GetValueOrDefault(DateTime.Now).Year)
                        {
                            // Matches the FiscalYearInt rule in OnLoadedAsync. With a start of
                            // July 1, 2023, the year ends June 30, 2024, so year 2024 maps to July
                            // 1, 2023. If SysFiscalYearStartDate is null, the test uses
                            // DateTime.Now.
                            fystart = new DateTime(item.Year - 1, StaticData.SysFiscalYearStartMonthNumber, 1);
                        }
                        else
                        {
                            // Only a January 1 start ends in the same calendar year; then year
                            // 2024 maps to day 1 of the start month in 2024.
                            fystart = new DateTime(item.Year, StaticData.SysFiscalYearStartMonthNumber, 1);
                        }

                        // if row already exists for fund id then load in financial db row into finance collection else load in new financial.
                        var financeRow = FinancialTable.Rows.FirstOrDefault(fd => fd.FundId == fund.FundId && fd.FiscalYear == fystart);

                        // A match needs FiscalYear to equal fystart exactly, which is always day 1
                        // of the start month; a found row is marked created and linked to this
                        // fund object.
                        if (financeRow != null)
                        {
                            financeRow.Fund = fund;
                            financeRow.IsCreated = true;
                            FinancialList?.Add(financeRow);
                        }
                        else
                        {
                            // A row that is not added to FinancialTable; IsCreated false sends
                            // LoadFundAsync to the creation dialog and makes clearing do nothing.
                            var newRow = new Financials
                            {
                                Fund = fund,
                                FundId = fund.FundId,
                                IsCreated = false,
                                FiscalYear = fystart,
                                FiscalYearInt = item.Year
                            };

                            FinancialList?.Add(newRow);
                        }

                        //** This handles the situation where there were 2 financials, one for the fys and one for the last fiscal year start.
                        var finance = FinancialTable.Rows.FirstOrDefault(fd =>
                            (fd.FundId == fund.FundId && fd.FiscalYear.Year == fystart.Year) &&
                            (fd.FiscalYear.Month != fystart.Month));

                        // Catches a stored financial for this fund that starts in fystart's
                        // calendar year but in another month, such as January 1, 2023 beside the
                        // July 1, 2023 slot; only the first such row is taken.
                        if (finance != null)
                        {
                            finance.Fund = fund;
                            finance.IsCreated = true;
                            FinancialList?.Add(finance);
                        }
                    }
                }

                this.FinancialList?.SortDescending(f => f.Fund?.FundNumber);
                this.FinancialList?.SortDescending(f => f.FiscalYearInt);

                HideBusy();
            }
            catch (Exception ex)
            {
                // A failed rebuild closes the selection window, including when it was started by
                // one of the commands.
                HideBusy(true);
                _logger?.LogError(ex, " There was an issue loading the budget list.");
                WpfMessageBox.Show(WpfWindow,
                    " There was an issue loading the budget list. " + Environment.NewLine +
                    " Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                    MessageBoxOptions.None, 0, ex);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }

        /// <summary>
        /// When the on loaded async method is being called...
        /// </summary>
        /// <param name="passed">The parameter object that was passed in.</param>
        /// <returns></returns>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);
                ShowBusy("Loading Financials");
                RefreshUserSecurityRights(MenuId.Financials);
                // An empty row keeps the commands' null checks from firing before the user picks a
                // grid row.
                SelectedFund = new Financials();
                this.WahooTableConfiguration(this._fundsTable);
                this.WahooTableConfiguration(this.FinancialTable);
                this.WahooTableConfiguration(this._yearTable);
                // Change notifications on each table's rows are switched off only while that table
                // is being bulk-read.
                FinancialTable.Rows.SuppressChangeNotifications = true;
                await FinancialTable.PrepareWahooQueryAndReadResults("select * from Financials");
                FinancialTable.Rows.SuppressChangeNotifications = false;
                _fundsTable.Rows.SuppressChangeNotifications = true;
                await _fundsTable.PrepareWahooQueryAndReadResults("select * from Funds where isactive=1");
                _fundsTable.Rows.SuppressChangeNotifications = false;
                _yearTable.Rows.SuppressChangeNotifications = true;
                // One row per distinct transaction year, newest first; a transaction with no
                // effdate counts as 2003.
                await _yearTable.PrepareWahooQueryAndReadResults(
                    "select distinct(ISNULL(Year(effdate),2003)) as Year from GLTrans order by Year desc");
                _yearTable.Rows.SuppressChangeNotifications = false;

                foreach (var year in FinancialTable.Rows)
                {
                    // FiscalYearInt names a fiscal year by the calendar year it ends in: a July 1,
                    // 2023 start ends June 30, 2024 and gets 2024, while a January 1, 2024 start
                    // also gets 2024.
                    if ((year.FiscalYear.AddYears(1).AddDays(-1).Year) > (year.FiscalYear.Year))
                    {
                        year.FiscalYearInt = year.FiscalYear.Year + 1;
                    }
                    else
                    {
                        year.FiscalYearInt = year.FiscalYear.Year;
                    }

                    // The lookup and any year added below both use FiscalYearInt.
                    var item = _yearTable.Rows.FirstOrDefault(fd => fd.Year == year.FiscalYearInt);

                    // Adds the year when no GLTrans transaction fell in it, so every stored
                    // financial still gets a slot in the grid.
                    if (item is null)
                    {
                        var newYear = new ValidYears()
                        {
                            Year = year.FiscalYearInt ?? 0
                        };

                        _yearTable.Rows.Add(newYear);
                    }
                }

                // With no active fund, the fund loop in LoadGridDataAsync would produce an empty
                // grid, so the window closes instead.
                if (_fundsTable.Rows.Count == 0)
                {
                    HideBusy(true);

                    WpfMessageBox.Show(WpfWindow,
                        "No active funds where found, you need at least one active fund to continue", "No Funds",
                        MessageBoxButton.OK, MessageBoxImage.Error);

                    IsLoadedCompleted = true;
                    WpfWindow.Close();

                    return;
                }

                // Builds the grid from the tables read above; it hides the busy indicator itself
                // and handles its own errors.
                await LoadGridDataAsync();
                HideBusy();
            }
            catch (Exception ex)
            {
                // Any failure while reading or preparing the tables is logged, shown with the
                // exception, and then the window closes.
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Financials Selection.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Financials Selection.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
    }
}
