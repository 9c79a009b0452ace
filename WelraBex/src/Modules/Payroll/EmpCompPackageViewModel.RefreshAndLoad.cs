/*
 * Loads the employee compensation screen. On first load every table is configured, an empty
 * bank-history query is prepared and a refresh runs. Each refresh rereads the bank, benefit and
 * deduction type lookups, the employees and their bank, benefit and deduction rows. It then runs
 * three totals queries, copies the matching totals onto each row, links each row to its type, and
 * gives every PrFile employee its own grouped lists before the grid is sorted and filtered. Two
 * selection handlers reset the adjustment fields, history rows and visible panels when the
 * selected bank or deduction changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.Data;
using Syncfusion.Windows.Shared;
using WahooORM;
using System.Runtime.InteropServices;
using System.Globalization;

namespace WelraBex.Modules.Payroll
{
    public partial class EmpCompPackageViewModel : CogMaintBaseViewModel<PrFile>
    {
        #region Properties

        /// <summary>
        /// When the pending-changes check returns true, the refresh stops before the base refresh
        /// runs, so the current rows and selection are left as they were. Otherwise every table is
        /// reloaded from scratch and the previous selection is restored by id.
        /// </summary>
        public override async Task OnRefreshAsync(bool reload = false)
        {
            try
            {
                ShowBusy("Loading Employees.");

                // Only the id is kept, because CurrentItem is cleared and the rows are replaced.
                // The id is used at the end to find the same employee among the new rows.
                var currentItemIndex = CurrentItem?.PrFileId;

                if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                {
                    return;
                }

                await base.OnRefreshAsync(reload);

                CurrentItem = null;

                DataGridBeginUpdate();

                // These three tables only hold totals for this refresh, so they are created and
                // configured here rather than in OnLoadedAsync.
                WahooTable<EmpItemTotals> bankBalanceTable = new WahooTable<EmpItemTotals>();
                WahooTable<EmpItemTotals> benefitTotalsTable = new WahooTable<EmpItemTotals>();
                WahooTable<EmpItemTotals> deductionTotalsTable = new WahooTable<EmpItemTotals>();

                WahooTableConfiguration(bankBalanceTable);
                WahooTableConfiguration(benefitTotalsTable);
                WahooTableConfiguration(deductionTotalsTable);

                // Notifications stay off while thousands of rows and properties are rewritten.
                // They are switched back on only after the grid has been rebuilt and the selection
                // restored.
                BankTypesTable.Rows.SuppressChangeNotifications = true;
                BenefitTypesTable.Rows.SuppressChangeNotifications = true;
                DedTypesTable.Rows.SuppressChangeNotifications = true;

                PrFileTable.Rows.SuppressChangeNotifications = true;
                _prBanksTable.Rows.SuppressChangeNotifications = true;
                _prBenefitsTable.Rows.SuppressChangeNotifications = true;
                _prDedsTable.Rows.SuppressChangeNotifications = true;

                await BankTypesTable.PrepareWahooQueryAndReadResults("SELECT * FROM BnkTypes");

                // Each blank item is added right after its type lookup is read, so it is added to
                // the freshly loaded rows.
                AddBlankItemToCollection<BnkTypes>(BankTypesTable.Rows);

                await BenefitTypesTable.PrepareWahooQueryAndReadResults("SELECT * FROM BenefitTypes");

                AddBlankItemToCollection<BenefitTypes>(BenefitTypesTable.Rows);

                await DedTypesTable.PrepareWahooQueryAndReadResults("SELECT * FROM DedTypes");

                AddBlankItemToCollection<DedTypes>(DedTypesTable.Rows);

                await PrFileTable.PrepareWahooQueryAndReadResults("SELECT * FROM PrFile");
                await _prBanksTable.PrepareWahooQueryAndReadResults("SELECT * FROM PrBanks");
                await _prBenefitsTable.PrepareWahooQueryAndReadResults("SELECT * FROM PrBenefits");
                await _prDedsTable.PrepareWahooQueryAndReadResults("SELECT * FROM PrDeds");

                DateTime todayDate = DateTime.Today;

                // t1 sums every BankHist amount per employee and bank code as TotalBalance. t2
                // sums only rows dated up to today as YtdTotal. The left join keeps codes whose
                // history is all future-dated, and those get YtdTotal 0. For example, 100 dated
                // yesterday plus 50 dated next month gives TotalBalance 150 and YtdTotal 100. The
                // yyyyMMdd invariant format keeps the date string the same under any culture.
                await bankBalanceTable.PrepareWahooQueryAndReadResults($"SELECT t1.*, ISNULL(t2.YtdTotal, 0) AS YtdTotal FROM (SELECT EmpNbr, BankCode AS Code, ISNULL(SUM(Amount), 0) AS TotalBalance FROM BankHist GROUP BY BankCode, EmpNbr) t1 LEFT JOIN (SELECT EmpNbr, BankCode, ISNULL(SUM(Amount), 0) AS YtdTotal FROM BankHist WHERE EffDate <= '{todayDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' GROUP BY BankCode, EmpNbr) t2 ON t1.EmpNbr = t2.EmpNbr AND t1.Code = t2.BankCode");
                // Benefit totals come from GLTrans payroll postings keyed by ReferenceId, which is
                // matched against BenefitTypesId, and cover January 1 of the current year through
                // today. For example, on a day in 2025 the range starts at '20250101'.
                await benefitTotalsTable.PrepareWahooQueryAndReadResults($"SELECT ISNULL(EmpNbr, '') AS EmpNbr, ReferenceId, ISNULL(SUM(Amount), 0) AS YtdTotal FROM GLTrans WHERE SOE = 'PR' AND SOEType = 'PR' " +
                                                                         $"AND ReferenceId IN (SELECT DISTINCT(BenefitTypesId) FROM PrBenefits) AND EffDate >= '{todayDate.Year:D4}0101' AND EffDate <= '{todayDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' GROUP BY ReferenceId, EmpNbr");
                // Deduction totals sum DedHist from January 1 through today per DedCode and
                // employee. A missing EmpNbr becomes '' so the EmpNbr.Equals call in the matching
                // loop below has a non-null value to call on.
                await deductionTotalsTable.PrepareWahooQueryAndReadResults($"SELECT ISNULL(EmpNbr, '') AS EmpNbr, DedCode AS Code, ISNULL(SUM(Amount), 0) AS YtdTotal FROM DedHist " +
                                                                           $"WHERE EffDate >= '{todayDate.Year:D4}0101' AND EffDate <= '{todayDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' GROUP BY DedCode, EmpNbr");

                // Set all of the YtdTotal amounts for each employees balance, benefit and deduction record.
                foreach (var prBank in _prBanksTable.Rows)
                {
                    // Matching ignores case on both employee number and bank code.
                    // CurrentBankBalance takes the amount up to today and TotalBankBalance
                    // includes future-dated entries. A bank row with no history gets 0 for both.
                    var itemTotals = bankBalanceTable.Rows.FirstOrDefault(fd => fd.EmpNbr.Equals(prBank.EmpNbr, StringComparison.OrdinalIgnoreCase) && fd.Code.Equals(prBank.BankCode, StringComparison.OrdinalIgnoreCase));

                    prBank.CurrentBankBalance = itemTotals?.YtdTotal ?? 0;
                    prBank.TotalBankBalance = itemTotals?.TotalBalance ?? 0;
                }

                foreach (var prBenefit in _prBenefitsTable.Rows)
                {
                    // Unlike banks and deductions, benefits match on ReferenceId equal to
                    // BenefitTypesId with ==, so only the employee number comparison ignores case.
                    var itemTotals = benefitTotalsTable.Rows.FirstOrDefault(fd => fd.EmpNbr.Equals(prBenefit.EmpNbr, StringComparison.OrdinalIgnoreCase) && fd.ReferenceId == prBenefit.BenefitTypesId);

                    prBenefit.YtdBenefitReceived = itemTotals?.YtdTotal ?? 0;
                }

                foreach (var prDed in _prDedsTable.Rows)
                {
                    var itemTotals = deductionTotalsTable.Rows.FirstOrDefault(fd => fd.EmpNbr.Equals(prDed.EmpNbr, StringComparison.OrdinalIgnoreCase) && fd.Code.Equals(prDed.DedCode, StringComparison.OrdinalIgnoreCase));

                    prDed.YtdDeduction = itemTotals?.YtdTotal ?? 0;
                }

                // Grouping by BankCode means each type is looked up once per code rather than once
                // per row. Rows whose code has no BnkTypes entry keep whatever BankInfo they
                // already had.
                var prBanksArray = _prBanksTable.Rows.GroupBy(gb => gb.BankCode);

                foreach (var group in prBanksArray)
                {
                    var bnkType = BankTypesTable.Rows.FirstOrDefault(fd => fd.BankCode == group.Key);

                    if (bnkType != null)
                    {
                        foreach (var bankItem in group)
                        {
                            bankItem.BankInfo = bnkType;
                        }
                    }
                }

                // put employee value in a local array so we don't have to call .toarray() on each filter below (to increase speed)
                var prBanksGrouped = _prBanksTable.Rows.GroupBy(gb => gb.EmpNbr).ToArray();

                // Every employee is visited, including inactive ones, so all PrFile rows get their
                // lists even when the grid later shows only active employees.
                foreach (var emp in PrFileTable.Rows)
                {
                    // Set if Full Time default to False
                    if (emp.IsFullTime == null)
                    {
                        // A null IsFullTime becomes false, so the field is never left null after a
                        // load.
                        emp.IsFullTime = false;
                    }

                    // This is set after the IsFullTime default, so the record starts as
                    // NotModified whatever that assignment does.
                    emp.WahooModified = WahooRecordStatus.NotModified;

                    // An employee with no bank rows gets a new empty collection instead of null,
                    // so BanksList is always set after a refresh.
                    var banksList = prBanksGrouped.FirstOrDefault(fd => fd.Key.Equals(emp.EmpNbr, StringComparison.OrdinalIgnoreCase))?.ToObservableCollection();

                    banksList ??= new ObservableCollection<PrBanks>();

                    emp.BanksList = banksList;
                }

                // Add BenefitsList to each employee
                foreach (var group in _prBenefitsTable.Rows.GroupBy(gb => gb.BenefitTypesId))
                {
                    // As with banks, a BenefitTypesId with no matching BenefitTypes row leaves
                    // BenefitInfo unassigned for that group.
                    var benType = BenefitTypesTable.Rows.FirstOrDefault(fd => fd.BenefitTypesId == group.Key);

                    if (benType != null)
                    {
                        foreach (var benItem in group)
                        {
                            benItem.BenefitInfo = benType;
                        }
                    }
                }

                // put employee value in a local array so we don't have to call .toarray() on each filter below (to increase speed)
                var prBenefitGrouped = _prBenefitsTable.Rows.GroupBy(gb => gb.EmpNbr).ToArray();

                foreach (var emp in PrFileTable.Rows)
                {
                    // The lookup is the same as for banks, but here the employee's EmpNbr is the
                    // value Equals is called on, so that number must not be null.
                    var BenefitItem = prBenefitGrouped.FirstOrDefault(fd => emp.EmpNbr.Equals(fd.Key, StringComparison.OrdinalIgnoreCase));
                    var BenefitList = BenefitItem?.ToObservableCollection();

                    BenefitList ??= new ObservableCollection<PrBenefits>();

                    emp.BenefitsList = BenefitList;
                }

                // Add DeductionsList to each employee
                foreach (var group in _prDedsTable.Rows.GroupBy(gb => gb.DedCode))
                {
                    // DedCode is compared with ==, so linking a deduction to its type is
                    // case-sensitive, even though matching deduction totals ignores case.
                    var dedType = DedTypesTable.Rows.FirstOrDefault(fd => fd.DedCode == group.Key);

                    if (dedType != null)
                    {
                        foreach (var dedItem in group)
                        {
                            dedItem.DeductionInfo = dedType;
                        }
                    }
                }

                // put employee value in a local array so we don't have to call .toarray() on each filter below (to increase speed)
                var prDedGrouped = _prDedsTable.Rows.GroupBy(gb => gb.EmpNbr).ToArray();

                foreach (var emp in PrFileTable.Rows)
                {
                    var ded = prDedGrouped.FirstOrDefault(fd => fd.Key.Equals(emp.EmpNbr, StringComparison.OrdinalIgnoreCase))?.ToObservableCollection();

                    ded ??= new ObservableCollection<PrDeds>();

                    emp.DedsList = ded;
                }

                // Sorting happens before the grid source is built, so the filtered active-only
                // copy keeps the same employee-number order.
                PrFileTable.Rows.Sort(st => st, new EmployeeNumberCompare());

                // When the user setting hides inactive items, the grid gets a separate collection
                // of employees whose ActiveStatus is "A". Otherwise it binds straight to
                // PrFileTable.Rows.
                IsFiltered = !AppSettings.UsrShowInactiveItems;
                GridItemsSource = IsFiltered ? PrFileTable.Rows.Where(wh => wh.ActiveStatus == "A").ToWahooObservableCollection() : PrFileTable.Rows;

                DataGridEndUpdate();

                // The search runs over all of PrFileTable.Rows, not GridItemsSource, so a
                // previously selected inactive employee is still found. When there is no match,
                // null is passed.
                await SetCurrentItem(PrFileTable.Rows.FirstOrDefault(fd => fd.PrFileId == currentItemIndex));

                DedTypesTable.Rows.SuppressChangeNotifications = false;
                _prBanksTable.Rows.SuppressChangeNotifications = false;
                _prBenefitsTable.Rows.SuppressChangeNotifications = false;
                _prDedsTable.Rows.SuppressChangeNotifications = false;
                BenefitTypesTable.Rows.SuppressChangeNotifications = false;
                BankTypesTable.Rows.SuppressChangeNotifications = false;
                PrFileTable.Rows.SuppressChangeNotifications = false;

                // Add Filters
                if (WpfWindow is EmpCompPackageWindow win)
                {
                    // A single predicate is shared by the three child grids, so each grid starts
                    // out showing only rows whose Status column equals "A".
                    var activeFilter = new FilterPredicate {FilterType = FilterType.Equals, FilterValue = "A"};

                    win.BanksGrid.Columns["Status"].FilterPredicates.Add(activeFilter);
                    win.BenefitsGrid.Columns["Status"].FilterPredicates.Add(activeFilter);
                    win.DeductionsGrid.Columns["Status"].FilterPredicates.Add(activeFilter);
                }

                // CanDeleteItem is raised again so bindings re-read it after the rows and current
                // item have changed.
                OnPropertyChanged(nameof(CanDeleteItem));
            }
            catch (Exception ex)
            {
                // On failure the error is logged, shown to the user, and the window is closed. The
                // finally block hides the busy indicator again either way.
                HideBusy(true);

                _logger?.LogError(ex, "There was an issue with loading Employees.");

                WpfMessageBox.Show(WpfWindow, "There was an issue with loading Employees. Please try again.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);

                WpfWindow.Close();
            }
            finally
            {
                HideBusy(true);
            }
        }

        #endregion Properties

        #region Overrides

        /// <summary>
        /// The order matters here. All tables are configured before OnRefreshAsync reads into them,
        /// and the passed employee number is applied only after the refresh, when the rows it
        /// searches exist.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);

                ShowBusy("Loading Employees");

                // Refresh Rights
                RefreshUserSecurityRights(MenuId.EmployeeComp);

                // Only the boolean result is used. Both out values are discarded.
                CanOpenEmpMaint = SecurityRepository.GetUserSecurityRightsForMenuItem(out _, out _, MenuId.EmployeeMaint);

                WahooTableConfiguration(BankTypesTable);
                WahooTableConfiguration(BenefitTypesTable);
                WahooTableConfiguration(DedTypesTable);

                WahooTableConfiguration(_prBanksTable);
                WahooTableConfiguration(_prBenefitsTable);
                WahooTableConfiguration(_prDedsTable);

                WahooTableConfiguration(PrFileTable);

                WahooTableConfiguration(BankHistTable);
                // Only the query is prepared here. Unlike the reads in the refresh, no results are
                // read at this point.
                await BankHistTable.PrepareWahooQueryOnly("SELECT * FROM BankHist WHERE BankHistId = -1");

                WahooTableConfiguration(DedHistTable);

                State = "Search";

                await OnRefreshAsync();

                // A null parameter is passed on as a null string.
                SetCurrentItemFromDelphiStringParameter(PrFileTable, passed?.ToString(), "EmpNbr");

                SearchWindowOnTop();

                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);

                _logger?.LogError(ex, "Unable to load Employees.");

                WpfMessageBox.Show(WpfWindow, "Unable to load Employees.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error,
                    MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);

                // This is set only on the error path, just before the window closes.
                IsLoadedCompleted = true;

                WpfWindow.Close();
            }
        }

        #endregion Overrides

        #region Events

        /// <summary>
        /// Changing the selected bank, including to null, discards any half-entered adjustment and
        /// clears the history rows, so nothing from the previous bank carries over.
        /// </summary>
        partial void OnSelectedPrBankChanged(PrBanks? value)
        {
            IsAddingBankAdjustment = false;

            BankHistTable.Rows.Clear();

            AdjAmount = 0;
            AdjNotes = string.Empty;
            AdjEffDate = null;
        }

        partial void OnSelectedPrDedChanged(PrDeds? value)
        {
            // CalcType 2 or 18 hides both panels, and 1, 3 or 4 shows only the W4 buttons. Any
            // other value, a null selection or a missing DeductionInfo shows the parameters. For
            // example, CalcType 3 gives ShowW4Buttons true and ShowSParams false.
            if (value?.DeductionInfo?.CalcType is 2 or 18)
            {
                ShowSParams = false;
                ShowW4Buttons = false;
            }
            else if (value?.DeductionInfo?.CalcType is 1 or 3 or 4)
            {
                ShowSParams = false;
                ShowW4Buttons = true;
            }
            else
            {
                ShowSParams = true;
                ShowW4Buttons = false;
            }

            // History rows are always cleared, but titles are updated only when a deduction is
            // actually selected.
            DedHistTable.Rows.Clear();

            if (value != null)
            {
                UpdateDedTitles(value);
            }
        }

        #endregion Events
    }
}
