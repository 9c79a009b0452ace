/*
 * Builds a per-year list for the financials grid with one Financials row per active fund. Each row
 * is either the stored record for that fund and year or an unsaved placeholder. OnLoadedAsync
 * reads financials, active funds and ledger years into three WahooTables, then fills the grid
 * through LoadGridDataAsync, which runs again whenever SelectedYear is assigned. LoadFundAsync
 * opens the single edit window for the selected row, creating the record first through a dialog if
 * needed, and records its id in financialIdInUse. ClearFinancialsAsync refuses to delete that
 * record while its edit window is open.
 */
using System.Windows;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.UI.Xaml.Grid;
using WahooORM;
using CogUiFramework.CogUiBase.WpfMessageBox;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class FinancialLoadMunicipalViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Holds only active funds, as read in OnLoadedAsync. LoadGridDataAsync builds one grid row
        /// for each of them.
        /// </summary>
        private readonly WahooTable<Funds> _fundsTable;
        public SfDataGrid? FinancialGrid { get; set; }
        public WahooTable<Financials> FinancialTable { get; }
        public WahooTable<ValidYears> YearTable { get; }

        [ObservableProperty]
        private SynchronizedObservableCollection<Financials> _financialList;
        [ObservableProperty]
        private Financials _selectedFund;

        private readonly ILogger<FinancialLoadMunicipalViewModel>? _logger;
        /// <summary>
        /// Id of the financial last opened by LoadFundAsync. ClearFinancialsAsync resets it to zero
        /// when no edit window is open, so it only blocks a clear while that editor exists.
        /// </summary>
        int financialIdInUse;

        /// <summary>
        /// Starts as the year of the system fiscal start date and can be null. LoadGridDataAsync
        /// then falls back to the current calendar year.
        /// </summary>
        int? _selectedYear;

        public int? SelectedYear
        {
            get => _selectedYear;
            // Setting the year starts a reload of the grid on the calling thread; the list
            // matches the new year once that load finishes.
            set
            {
                // The bool result of SetProperty is ignored, so assigning the same year still
                // triggers a full reload.
                SetProperty(ref _selectedYear, value, nameof(SelectedYear));
                ResetGrid();
            }
        }

        /// <summary>
        /// Zero means the year list has not been extended yet. OnLoadedAsync fills it once with the
        /// highest listed year.
        /// </summary>
        public int MaxYear
        {
            get;
            set;
        } = 0;

        public FinancialLoadMunicipalViewModel(ILogger<FinancialLoadMunicipalViewModel> logger) : this()
        {
            _logger = logger;
        }

        public FinancialLoadMunicipalViewModel()
        {
            _fundsTable = new WahooTable<Funds>();
            FinancialTable = new WahooTable<Financials>();
            YearTable = new WahooTable<ValidYears>();
            // Sets the backing field rather than the property so that no grid load starts before
            // the tables have been configured and read.
            _selectedYear = StaticData.SysFiscalYearStartDate?.Year;
            _financialList = new SynchronizedObservableCollection<Financials>();
        }

        /// <summary>
        /// Guards run in this order: a selection must exist, the user must have delete rights, the
        /// row must have a stored financial, and that financial must not be open for editing. Only
        /// created rows reach the confirmations. For example, a fund showing the placeholder for
        /// its year has FinancialId 0 and stops at the third guard.
        /// </summary>
        [RelayCommand]
        private async Task ClearFinancialsAsync()
        {
            if (SelectedFund == null)
            {
                WpfMessageBox.Show(WpfWindow, " No fund selected. Please select a fund.", "No Fund Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (!UserCanDelete)
            {
                WpfMessageBox.Show(WpfWindow, " You do not have permission to delete this financial. " + Environment.NewLine + " Please contact your administrator.", " Cannot Clear Financial", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // If the edit window was closed, the remembered id is stale. Clearing it lets the
            // financial that was edited earlier be deleted now.
            if (!Application.Current.Windows.OfType<FinancialEditMunicipalWindow>().Any())
            {
                financialIdInUse = 0;
            }

            if (SelectedFund.FinancialId == 0)
            {
                WpfMessageBox.Show(WpfWindow, " There is no financials created for this fund. " + Environment.NewLine + "Unable to clear selected financial.", " Cannot Clear Financial", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (SelectedFund.FinancialId == financialIdInUse)
            {
                WpfMessageBox.Show(WpfWindow, " This financial is currently being edited. " + Environment.NewLine + "Unable to clear selected financial.", " Cannot Clear Financial", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (SelectedFund.IsCreated)
            {
                // A result of BeforeFiscalYear, BeforeLastReconciliation or Error adds an extra
                // Yes/No warning. Any answer other than Yes stops the clear before the main
                // confirmation appears.
                var msg = StaticCode.ValidateEffDate(SelectedFund.FiscalYear);

                if (msg == StaticCode.DateCheckResult.BeforeFiscalYear || msg == StaticCode.DateCheckResult.BeforeLastReconciliation || msg == StaticCode.DateCheckResult.Error)
                {
                    if (WpfMessageBox.Show(WpfWindow, $" The selected fund's fiscal year {SelectedFund.FiscalYear:MM/dd/yyyy} is less than the current fiscal year of {StaticData.SysFiscalYearStartDate:MM/dd/yyyy}." + $"You can still clear the years financial settings, but it is very unusual. {Environment.NewLine} Are you sure you want to clear the settings?", "Previous Fiscal Year Warning", MessageBoxButton.YesNo, MessageBoxImage.Error) != MessageBoxResult.Yes)
                        return;
                }

                if (WpfMessageBox.Show(WpfWindow, $" It is a lot of work to setup a years financials.{Environment.NewLine} Are you determined to clear all the settings for fund {SelectedFund.Fund?.FundNumber} for year {SelectedFund.FiscalYear.ToShortDateString()}", "Confirm Fiscal Year Selected", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    try
                    {
                        ShowBusy("Removing Budget");

                        // The Financials row is marked on the table, and its budget and
                        // BalanceSheetLines rows are deleted by FinancialId with direct SQL. The
                        // table changes are then sent by UpdateAsync with a timeout argument of
                        // zero.
                        FinancialTable.DeleteRow(SelectedFund);

                        var sql = $"delete from budget where FinancialId={SelectedFund.FinancialId}";
                        await FinancialTable.PortalInterfaceCalls.ExecuteNonQueryAsync(sql);

                        sql = $"delete from BalanceSheetLines where FinancialId={SelectedFund.FinancialId}";
                        await FinancialTable.PortalInterfaceCalls.ExecuteNonQueryAsync(sql);

                        await FinancialTable.UpdateAsync(timeout:0);

                        // Reloading turns the cleared fund back into a placeholder row for the
                        // selected year.
                        await LoadGridDataAsync();

                        HideBusy();

                        WpfMessageBox.Show(WpfWindow, " Financials cleared successfully.", "Financial cleared", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    catch (Exception ex)
                    {
                        HideBusy(true);
                        _logger?.LogError(ex, " There was an issue clearing the financials.");
                        WpfMessageBox.Show(WpfWindow, " There was an issue clearing the financials. " + Environment.NewLine + " Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                        // Any failure during the delete sequence closes the whole selection window
                        // after the error is logged and shown.
                        WpfWindow.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Only one FinancialEditMunicipalWindow may exist in the application. A row that is not
        /// created goes through the creation dialog first. A false result clears the selection and
        /// stops, while any other result continues to the editor.
        /// </summary>
        [RelayCommand]
        private async Task LoadFundAsync()
        {
            if (SelectedFund == null)
            {
                WpfMessageBox.Show(WpfWindow, " No fund selected. Please select a fund.", "No Fund Selected", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (Application.Current.Windows.OfType<FinancialEditMunicipalWindow>().Any())
            {
                WpfMessageBox.Show(WpfWindow, " You already have a budget loaded. " + Environment.NewLine + " Please close the existing budget before loading a different one.", "Budget Already Loaded", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (!SelectedFund.IsCreated)
            {
                var rslt = GaltezaWindowService.CogShowDialog<FinancialCreationMunicipalWindow>(WpfWindow, this);

                if (rslt == false)
                {
                    SelectedFund = null;
                    return;
                }
            }

            // The editor is owned by this window's owner rather than by this window, and it
            // receives the FinancialId of the selected row.
            GaltezaWindowService.CogShowWindow<FinancialEditMunicipalWindow>(WpfWindow.Owner, SelectedFund.FinancialId, null, false);

            // Remembered so that ClearFinancialsAsync can refuse to delete this financial while
            // the editor stays open.
            financialIdInUse = SelectedFund.FinancialId;

            //Refresh the grid so the status is updated
            await LoadGridDataAsync();
        }

        void ResetGrid()
        {
            // Starts the load on the UI context without blocking; LoadGridDataAsync handles its
            // own errors.
            _ = LoadGridDataAsync();
        }

        /// <summary>
        /// For each active fund, sets FundNumber from the resolved account link when one is found
        /// and computes the fiscal start date of the chosen year. For example, year 2024 with start
        /// month 7 gives 2024-07-01. It then reuses the stored financial for that fund whose
        /// FiscalYear falls in the same calendar year, or adds a placeholder dated on that start
        /// date.
        /// </summary>
        async Task LoadGridDataAsync()
        {
            try
            {
                //Show the busy indicator
                ShowBusy("Loading Financial Budgets");

                // Empties the list before refilling it, so repeated year changes do not pile up
                // rows.
                FinancialList?.Clear();
                foreach (var fund in _fundsTable.Rows)
                {
                    var fundAccount = await CogMsdbHelpers.ResolveAccountLink(fund.AccountLink, WahooConnection);

                    if (fundAccount is not null)
                    {
                        fund.FundNumber = fundAccount.Acct1;
                    }
                    var year = SelectedYear ?? DateTime.Now.Year;

                    DateTime yeardate = new(year, StaticData.SysFiscalYearStartMonthNumber, 1);

                    // Only the year part of the stored FiscalYear is compared, so a record dated
                    // in another month of that calendar year still matches.
                    var existingFinancial = FinancialTable.Rows.FirstOrDefault(fd => fd.FundId == fund.FundId && fd.FiscalYear.Year == yeardate.Year);

                    if (existingFinancial is not null)
                    {
                        existingFinancial.Fund = fund;
                        existingFinancial.IsCreated = true;
                        FinancialList?.Add(existingFinancial);
                    }
                    else
                    {
                        var placeholder = new Financials()
                        {
                            Fund = fund,
                            FundId = fund.FundId,
                            IsCreated = false,
                            FiscalYear = yeardate
                        };
                        FinancialList?.Add(placeholder);
                    }
                }

                // The sorted result replaces the collection instance instead of reordering it in
                // place, so bindings receive a new list.
                FinancialList = FinancialList?.OrderBy(tb => tb.Fund?.FundNumber).ToWahooObservableCollection();

                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, " There was an issue loading the budget list.");
                WpfMessageBox.Show(WpfWindow, " There was an issue loading the budget list. " + Environment.NewLine + " Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                // On a load error the window is marked as loaded and then closed, the same way
                // OnLoadedAsync handles its own failures.
                IsLoadedCompleted = true;
                WpfWindow.Close();
                return;
            }
        }

        /// <summary>
        /// Order matters here: security rights and table configuration come first, then the three
        /// reads, then the year list is completed. The grid is filled only after at least one
        /// active fund is confirmed. Any exception in this sequence, including from Max on an empty
        /// year table, closes the window.
        /// </summary>
        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);

                ShowBusy("Loading Financials");

                RefreshUserSecurityRights(MenuId.Financials);

                //Wahoo setup
                SelectedFund = new Financials();

                WahooTableConfiguration(_fundsTable);
                WahooTableConfiguration(FinancialTable);
                WahooTableConfiguration(YearTable);

                // Change notifications are turned off during each bulk read and turned back on
                // straight after it.
                FinancialTable.Rows.SuppressChangeNotifications = true;
                await FinancialTable.PrepareWahooQueryAndReadResults("select * from Financials");
                FinancialTable.Rows.SuppressChangeNotifications = false;

                _fundsTable.Rows.SuppressChangeNotifications = true;
                await _fundsTable.PrepareWahooQueryAndReadResults("select * from Funds where isactive=1");
                _fundsTable.Rows.SuppressChangeNotifications = false;

                YearTable.Rows.SuppressChangeNotifications = true;
                // Years come from distinct ledger transaction dates, and a null effective date is
                // counted as the fixed year written in the query.
                await YearTable.PrepareWahooQueryAndReadResults("select distinct(ISNULL(Year(effdate),2003)) as Year from GLTrans order by Year desc");
                YearTable.Rows.SuppressChangeNotifications = false;

                foreach (var year in FinancialTable.Rows)
                {
                    var listedYear = YearTable.Rows.FirstOrDefault(fd => fd.Year == year.FiscalYear.Year);
                    // When a fiscal year ends in the next calendar year, the label is the ending
                    // year. For example, a start of 2024-07-01 ends 2025-06-30 and gets
                    // FiscalYearInt 2025, while a start of 2024-01-01 ends 2024-12-31 and stays
                    // 2024.
                    if(year.FiscalYear.AddYears(1).AddDays(-1).Year>year.FiscalYear.Year)
                    {
                        year.FiscalYearInt = year.FiscalYear.Year+1;
                    }
                    else
                    {
                        year.FiscalYearInt = year.FiscalYear.Year;
                    }
                    
                    // Adds the start year of any financial that has no ledger transactions yet, so
                    // every stored record can be picked.
                    if (listedYear is null)
                    {
                        var vy = new ValidYears() { Year = year.FiscalYear.Year };
                        YearTable.Rows.Add(vy);
                    }
                }

                // Runs once per view model. For example, a highest year of 2024 adds 2025 and 2026
                // and re-sorts the list newest first. These years cannot already be present
                // because they exceed the maximum.
                if (MaxYear == 0)
                {
                    MaxYear = YearTable.Rows.Max(x => x.Year);
                    var vy = new ValidYears() { Year = MaxYear + 1 };
                    YearTable.Rows.Add(vy);
                    vy = new ValidYears() { Year = MaxYear + 2 };
                    YearTable.Rows.Add(vy);
                    YearTable.Rows.SortDescending(st => st.Year);
                }

                // Checked after the year list is built, so a database with no active funds shows a
                // message and closes without loading the grid.
                if (_fundsTable.Rows.Count == 0)
                {
                    //We need to exit the proc if no funds were found
                    HideBusy(true);
                    WpfMessageBox.Show(WpfWindow, "No active funds where found, you need at least one active fund to continue", "No Funds", MessageBoxButton.OK, MessageBoxImage.Error);

                    IsLoadedCompleted = true;
                    WpfWindow.Close();
                    return;
                }

                //Load grid data
                await LoadGridDataAsync();

                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Financials Selection.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Financials Selection.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                IsLoadedCompleted = true;
                WpfWindow.Close();
                return;
            }
        }
    }
}
