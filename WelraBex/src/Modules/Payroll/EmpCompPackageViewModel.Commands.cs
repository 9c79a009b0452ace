/*
 * Commands and lifecycle overrides for an employee's payroll compensation package, built around
 * the current PrFile record and its three child lists: deductions, banks and benefits. The
 * selected child row in each list drives the W4, history, adjustment and delete commands, and each
 * command persists through its table's UpdateAsync. A manual bank adjustment takes two steps:
 * AddManualBankAdjustment opens entry and seeds the date, then SubmitManualBankAdjustment
 * validates the Adj fields, saves a BankHist row, updates the bank's balances in memory and clears
 * the fields. The add, cancel, record-change, filter and reload overrides share State, IsAdding,
 * the tab-enable flags and the held previous record and selection id.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.Payroll
{
    public partial class EmpCompPackageViewModel : CogMaintBaseViewModel<PrFile>
    {
        #region W4 Relay Commands

        /// <summary>
        /// CanExecute only controls whether the command is enabled, so the method checks
        /// UserCanEdit again. The calc type label is chosen by the switch below: Fed gives
        /// "Federal", State gives "State", and every other type gives "Local".
        /// </summary>
        [RelayCommand(CanExecute = nameof(UserCanEdit))]
        private void EnterNewW4()
        {
            // These guards run before ShowBusy, so returning here leaves no busy indicator to
            // clear.
            if (UserCanEdit == false || CurrentItem == null || SelectedPrDed?.DeductionInfo?.CalcType == null) return;

            // From here on, each exit path calls HideBusy: the Local rejection, the success path
            // and the catch.
            ShowBusy("Entering new W4");
            string calcType;
            switch (SelectedPrDed.DeductionInfo.CalcType)
            {
                case DedCalcTypes.dedCalcTypeFed:
                    calcType = "Federal";
                    break;
                case DedCalcTypes.dedCalcTypeState:
                    calcType = "State";
                    break;
                // A Local deduction needs a W2TaxID before the window can open. For example, a
                // non-Fed, non-State type whose W2TaxID is empty stops here with a warning and
                // opens nothing.
                default:
                    calcType = "Local";
                    if (string.IsNullOrEmpty(SelectedPrDed.DeductionInfo.W2TaxID))
                    {
                        HideBusy();
                        WpfMessageBox.Show(WpfWindow, $"The Local withholding calculation method must be selected for the deduction before you can enter a {calcType} W4.", "No Calculation Method", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    break;
            }

            try
            {
                // The window receives the selected deduction's PrDedsId. The busy indicator is
                // hidden only after this call returns.
                GaltezaWindowService.CogShowWindow<W4TemplateWindow>(WpfWindow, SelectedPrDed.PrDedsId);

                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy();
                _logger?.LogError(ex, "There was an issue entering the new {} W4.", calcType);
                WpfMessageBox.Show(WpfWindow, $"There was an issue entering the new {calcType} W4.", "W4 Entry Error.", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
        }
        /// <summary>
        /// Passes the command parameter unchanged to ViewW4Info.
        /// </summary>
        [RelayCommand]
        private async Task ViewW4Async(string newParameter)
        {
            await ViewW4Info(newParameter);
        }

        #endregion

        #region Bank History And Manual Bank Adjustment Commands

        [RelayCommand]
        private async Task LoadBankHistoryAsync(PrBanks param)
        {
            try
            {
                // An unset start falls back to 1900-01-01 and an unset end to DateTime.MaxValue,
                // so a missing bound does not narrow the range. Both dates are written as
                // invariant yyyyMMdd, so 5 March 2024 becomes '20240305'.
                DateTime fromDate = BankHistStartDate ?? new DateTime(1900, 1, 1);
                DateTime toDate = BankHistEndDate ?? DateTime.MaxValue;

                // Single quotes in EmpNbr and BankCode are doubled before they go into the string
                // literals, so O'Neil becomes O''Neil. Rows come back newest first.
                await BankHistTable.PrepareWahooQueryAndReadResults($"SELECT * FROM BankHist WHERE EmpNbr='{param.EmpNbr?.Replace("'", "''")}' AND BankCode='{param.BankCode?.Replace("'", "''")}' AND EffDate >= '{fromDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND EffDate <= '{toDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' ORDER BY EffDate Desc", "BankHist");
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue loading the selected bank history.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading the selected bank history. Please try again.", "Deletion Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
        }

        [RelayCommand]
        private async Task LoadDedHistoryAsync(PrDeds param)
        {
            try
            {
                // Builds the deduction history query the same way as bank history, keyed on EmpNbr
                // and DedCode.
                DateTime fromDate = DedHistStartDate ?? new DateTime(1900, 1, 1);
                DateTime toDate = DedHistEndDate ?? DateTime.MaxValue;

                await DedHistTable.PrepareWahooQueryAndReadResults($"SELECT * FROM DedHist WHERE EmpNbr='{param.EmpNbr?.Replace("'", "''")}' AND DedCode='{param.DedCode?.Replace("'", "''")}' AND EffDate >= '{fromDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND EffDate <= '{toDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' ORDER BY EffDate Desc");
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue loading the selected deduction history.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading the selected deduction history. Please try again.", "Deletion Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
        }

        /// <summary>
        /// Only turns on entry mode and defaults the date to today. SubmitManualBankAdjustment
        /// reads and later resets AdjEffDate, AdjAmount and AdjNotes.
        /// </summary>
        [RelayCommand]
        private void AddManualBankAdjustment()
        {
            IsAddingBankAdjustment = true;
            AdjEffDate = DateTime.Today;
        }

        [RelayCommand]
        private async Task DeleteManualBankAdjustment(object param)
        {
            // Any parameter that is not a BankHist row is ignored.
            if (UserCanEdit == false || param is not BankHist deletedItem) return;

            // Only rows whose Source is "MBA", compared case-insensitively, can be deleted. That
            // is the Source value SubmitManualBankAdjustment writes.
            if (deletedItem.Source.Equals("MBA", StringComparison.OrdinalIgnoreCase) == false)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, $"Cannot Delete This Bank History Entry. {Environment.NewLine}Only Bank History Entries With An MBA (Manual Bank Adjustments) Source Can Be Deleted.", "Employee Compensation Package Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.D500Payroll_EmployeeCompPackage) == false)
            {
                HideBusy();
                return;
            }

            // Marks the row deleted and then persists the deletion in one UpdateAsync call.
            BankHistTable.DeleteRow(deletedItem);
            await BankHistTable.UpdateAsync();
        }

        [RelayCommand]
        private async Task SubmitManualBankAdjustment(PrBanks param)
        {
            // Each of the three checks warns and returns without clearing anything, so the values
            // already entered stay for the user to correct.
            if (AdjEffDate is null)
            {
                WpfMessageBox.Show(WpfWindow, "Please enter an effective date for the adjustment.", "Missing Effective Date", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The pattern rejects both a missing amount and zero. Negative amounts pass.
            if (AdjAmount is null or 0)
            {
                WpfMessageBox.Show(WpfWindow, "Please enter a non-zero amount for the adjustment.", "Missing Amount", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (param.BankInfo == null)
            {
                WpfMessageBox.Show(WpfWindow, "The associated bank is missing. Please ensure a bank with the selected bank code exists and is active.", "Missing Bank", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                // Journal lines are numbered among BankHist rows with JrnlNbr 0. MAX returns null
                // when there are none, so the first line is 0 + 1 = 1; if the current max is 7,
                // the next is 8.
                int nextJrnlLine = (await WahooConnection.ExecuteScalerAsync<int?>("SELECT MAX(JrnlLine) FROM BankHist WHERE JrnlNbr=0") ?? 0) + 1;
                // Looks up the payroll year start by the calendar year of the effective date. The
                // result is null when no row exists for that year.
                DateTime? pRYearStartDate = await WahooConnection.ExecuteScalerAsync<DateTime?>($"SELECT PRStartDate FROM PRYearStartDates WHERE PRYear={AdjEffDate.Value.Year}");
                var bankHist = BankHistTable.NewRow(true);
                bankHist.EmpNbr = param.EmpNbr;
                bankHist.BankCode = param.BankCode;
                bankHist.EffDate = AdjEffDate.Value.Date;
                bankHist.Source = "MBA";
                bankHist.JrnlNbr = 0;
                bankHist.JrnlLine = nextJrnlLine;
                bankHist.PostDate = DateTime.Today.Date;
                bankHist.PostBy = StaticData.GaltezaUserName;
                bankHist.Amount = AdjAmount;
                bankHist.CalcType = param.BankInfo.CalcType;
                bankHist.PRYearStartDate = pRYearStartDate;
                // Each numeric parameter takes the employee's bank row value first, then the bank
                // type default, then 0. For example, Param1 null with BankInfo.Param1 2.5 gives
                // 2.5. The string parameters below fall back only to an empty string.
                bankHist.Param1 = param.Param1 ?? param.BankInfo.Param1 ?? 0;
                bankHist.Param2 = param.Param2 ?? param.BankInfo.Param2 ?? 0;
                bankHist.Param3 = param.Param3 ?? param.BankInfo.Param3 ?? 0;
                bankHist.Param4 = param.Param4 ?? param.BankInfo.Param4 ?? 0;
                bankHist.Param5 = param.Param5 ?? param.BankInfo.Param5 ?? 0;
                bankHist.SParam1 = param.SParam1 ?? string.Empty;
                bankHist.SParam2 = param.SParam2 ?? string.Empty;
                bankHist.SParam3 = param.SParam3 ?? string.Empty;
                bankHist.Notes = AdjNotes;

                await BankHistTable.UpdateAsync(bankHist);

                // Balances change in memory only after the save succeeds. The total always moves,
                // but the current balance moves only for an effective date of today or earlier; an
                // amount of 50 dated next month raises the total by 50 and leaves the current
                // balance unchanged.
                param.TotalBankBalance = param.TotalBankBalance + AdjAmount;
                if (AdjEffDate <= DateTime.Today)
                {
                    param.CurrentBankBalance = param.CurrentBankBalance + AdjAmount;
                }

                // Fields are cleared and entry mode ends only on success. After an exception the
                // entered values remain.
                AdjEffDate = null;
                AdjAmount = null;
                AdjNotes = null;
                IsAddingBankAdjustment = false;

                // Raises a change notification for SelectedPrBank so bindings that read its
                // balances refresh.
                OnPropertyChanged(nameof(SelectedPrBank));
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue saving the bank adjustment.");
                WpfMessageBox.Show(WpfWindow, "There was an issue saving the bank adjustment. Please try again.", "Adjustment Save Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
        }

        #endregion

        #region Delete Relay Commands

        /// <summary>
        /// Bank, benefit and deduction deletes share one pattern: guard on permission and null,
        /// confirm, and hide busy on decline. On confirm, the row is deleted from its own table and
        /// UpdateAsync(true) is called.
        /// </summary>
        [RelayCommand]
        private async Task DeleteBankAsync(PrBanks param)
        {
            if (UserCanEdit == false || param == null) return;

            bool delConfirmed = await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.D500Payroll_EmployeeCompPackage);
            if (delConfirmed == false)
            {
                HideBusy();
                return;
            }

            _prBanksTable.DeleteRow(param);
            await _prBanksTable.UpdateAsync(true);
        }

        [RelayCommand]
        private async Task DeleteBenefitAsync(PrBenefits param)
        {
            if (UserCanEdit == false || param == null) return;

            bool delConfirmed = await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.D500Payroll_EmployeeCompPackage);
            if (delConfirmed == false)
            {
                HideBusy();
                return;
            }

            _prBenefitsTable.DeleteRow(param);
            await _prBenefitsTable.UpdateAsync(true);
        }

        [RelayCommand]
        private async Task DeleteDeductionAsync(PrDeds param)
        {
            if (UserCanEdit == false || param == null) return;

            bool delConfirmed = await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.D500Payroll_EmployeeCompPackage);
            if (delConfirmed == false)
            {
                HideBusy();
                return;
            }

            _prDedsTable.DeleteRow(param);
            await _prDedsTable.UpdateAsync(true);
        }

        #endregion

        #region Drop Down Change Methods

        /// <summary>
        /// Swaps the deduction's type and sets which editors show. Fed, State and Mani show W4
        /// buttons and hide string params, Dirs and DirsP hide both, and all other types show
        /// string params. Parameter titles are then rebuilt. Values that are not DedTypes are
        /// ignored.
        /// </summary>
        public void NewDedCodeSelected(object? value)
        {
            if (SelectedPrDed == null) return;

            if (value is DedTypes newValue)
            {
                SelectedPrDed.DeductionInfo = newValue;

                switch (newValue.CalcType)
                {
                    case DedCalcTypes.dedCalcTypeFed:
                    case DedCalcTypes.dedCalcTypeState:
                    case DedCalcTypes.dedCalcTypeMani:
                        ShowSParams = false;
                        ShowW4Buttons = true;
                        break;
                    case DedCalcTypes.dedCalcTypeDirs:
                    case DedCalcTypes.dedCalcTypeDirsP:
                        ShowSParams = false;
                        ShowW4Buttons = false;
                        break;
                    default:
                        ShowSParams = true;
                        ShowW4Buttons = false;
                        break;
                }

                UpdateDedTitles(SelectedPrDed);
            }
        }

        /// <summary>
        /// Only a BnkTypes value replaces the bank info. Any other value leaves the selection
        /// unchanged.
        /// </summary>
        public void NewBankCodeSelected(object? value)
        {
            if (SelectedPrBank == null) return;

            if (value is BnkTypes newValue)
            {
                SelectedPrBank.BankInfo = newValue;
            }
        }

        /// <summary>
        /// Only a BenefitTypes value replaces the benefit info. Any other value leaves the
        /// selection unchanged.
        /// </summary>
        public void NewBenefitCodeSelected(object? value)
        {
            if (SelectedPrBenefit == null) return;

            if (value is BenefitTypes newValue)
            {
                SelectedPrBenefit.BenefitInfo = newValue;
            }
        }

        #endregion

        /// <summary>
        /// The employee maintenance button needs both the permission and a non-empty employee
        /// number on the current record.
        /// </summary>
        private void UpdateToolbarButtonStates()
        {
            _empMaintButton.Enabled = CanOpenEmpMaint && !string.IsNullOrEmpty(CurrentItem?.EmpNbr);
        }

        /// <summary>
        /// The W4 key depends on the calc type. Federal resolves to "Pre2020" only when the
        /// employee's FedW4Year is below 2020; a null year or no matching PrFile row fails the `is
        /// &lt; 2020` test and gives "Post2020". State uses W2TaxID, and other types pass null.
        /// </summary>
        private void UpdateDedTitles(PrDeds prDed)
        {
            if (prDed.DeductionInfo == null) return;

            string? w4Key = null;

            switch (prDed.DeductionInfo.CalcType)
            {
                case DedCalcTypes.dedCalcTypeFed:
                    // Federal W4 templates vary by TaxYear, not W2TaxID.
                    // Resolve the employee's tax year and let GetDefaultDeductionTitles() branch internally.
                    var fileData = PrFileTable.Rows.FirstOrDefault(fd => string.Equals(fd.EmpNbr, prDed.EmpNbr, StringComparison.OrdinalIgnoreCase));
                    w4Key = fileData?.FedW4Year is < 2020 ? "Pre2020" : "Post2020";
                    break;
                case DedCalcTypes.dedCalcTypeState:
                    w4Key = prDed.DeductionInfo.W2TaxID;
                    break;
            }

            var dedTitles = DefaultParameterTitles.GetDefaultDeductionTitles(prDed.DeductionInfo.CalcType.GetValueOrDefault(), w4Key);

            // For each of the five slots, the deduction type's own title wins, then the default
            // title, then null.
            ParamTitles =
            [
                prDed.DeductionInfo.PRParam1Title ?? dedTitles?.Param1Title,
                prDed.DeductionInfo.PRParam2Title ?? dedTitles?.Param2Title,
                prDed.DeductionInfo.PRParam3Title ?? dedTitles?.Param3Title,
                prDed.DeductionInfo.PRParam4Title ?? dedTitles?.Param4Title,
                prDed.DeductionInfo.PRParam5Title ?? dedTitles?.Param5Title
            ];

            // This writes to the DeductionInfo object itself, so the third string title is
            // replaced on that type wherever it is shown.
            if (prDed.DeductionInfo.MersLoanPaymentFlag == true)
            {
                prDed.DeductionInfo.PRSParam3Title = "MERS Loan Number";
            }
        }

        /// <summary>
        /// A record also counts as changed when any bank, benefit or deduction row in its lists is
        /// new or modified, even if the PrFile itself is unchanged.
        /// </summary>
        public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
        {
            if (base.CheckIfWahooRecordHasPendingChanges(record)) return true;

            if (record is PrFile prFile)
            {
                if (prFile.BanksList != null && prFile.BanksList.Any(WahooTableExtensions.IsNewOrModified)) return true;
                if (prFile.BenefitsList != null && prFile.BenefitsList.Any(WahooTableExtensions.IsNewOrModified)) return true;
                if (prFile.DedsList != null && prFile.DedsList.Any(WahooTableExtensions.IsNewOrModified)) return true;
            }

            return false;
        }

        /// <summary>
        /// State is set to "New" before the pending-changes check. The selected tab picks the list:
        /// 0 is deductions, 1 is banks and 2 is benefits. Each case creates an active row for the
        /// current employee, adds it to that list, selects it, remembers the previous selection id
        /// and disables the other tabs. Any other tab index adds no row but still sets IsAdding.
        /// </summary>
        public override async Task OnAddAsync()
        {
            try
            {
                State = "New";
                _holdPreviousRecord = CurrentItem;
                // When the pending-changes check reports true, the add stops here and State stays
                // "New".
                if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord)) return;

                switch (SelectedTab)
                {
                    case 0:
                        if (CurrentItem == null) return;
                        _holdPreviousSelectedId = SelectedPrDed?.PrDedsId;
                        var newRow = _prDedsTable.NewRow(true);
                        newRow.EmpNbr = CurrentItem.EmpNbr;
                        newRow.Status = "A";

                        CurrentItem.DedsList?.Add(newRow);
                        SelectedPrDed = newRow;

                        SelectedDedPage = 0;
                        IsBanksEnabled = false;
                        IsBenefitsEnabled = false;
                        break;
                    case 1:
                        if (CurrentItem == null) return;
                        _holdPreviousSelectedId = SelectedPrBank?.PrBanksId;
                        var newBankRow = _prBanksTable.NewRow(true);
                        newBankRow.EmpNbr = CurrentItem.EmpNbr;
                        newBankRow.Status = "A";

                        CurrentItem.BanksList?.Add(newBankRow);
                        SelectedPrBank = newBankRow;

                        SelectedBankPage = 0;
                        IsBenefitsEnabled = false;
                        IsDeductionsEnabled = false;
                        break;
                    case 2:
                        if (CurrentItem == null) return;
                        _holdPreviousSelectedId = SelectedPrBenefit?.PRBenefitsId;
                        var newBenefitRow = _prBenefitsTable.NewRow(true);
                        newBenefitRow.EmpNbr = CurrentItem.EmpNbr;
                        newBenefitRow.Status = "A";

                        CurrentItem.BenefitsList?.Add(newBenefitRow);
                        SelectedPrBenefit = newBenefitRow;

                        IsBanksEnabled = false;
                        IsDeductionsEnabled = false;
                        break;
                }

                IsAdding = true;
                if (WpfWindow is EmpCompPackageWindow empWindow)
                {
                    var dedDropGrid = empWindow.DedDropDown.GetDropDownGrid();
                    var filters = dedDropGrid?.Columns["ActiveStatus"].FilterPredicates;
                    // The predicate is added only when the grid exists and has no filters yet, so
                    // repeated adds do not stack duplicate "A" filters on the deduction dropdown.
                    if (filters is { Count: 0 })
                    {
                        filters.Add(new FilterPredicate() { FilterType = FilterType.Equals, FilterValue = "A" });
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "An error occurred while trying to add a item to the employee.");
                WpfMessageBox.Show(WpfWindow, "An error occurred while trying to add a item to the employee. Please try again.", "Unable To Add a New Item", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
        }

        /// <summary>
        /// Page selections reset first. The selected deduction is removed from the list only when
        /// _prDedsTable has no row with the same employee and DedCode, which is the case for the
        /// unsaved new row. Each list then falls back to its first row before the base cancel runs.
        /// </summary>
        public override async Task OnCancelAddAsync(PrFile param)
        {
            SelectedDedPage = 0;
            SelectedBankPage = 0;

            if (param != null)
            {
                if (!_prDedsTable.Any(row => (row.EmpNbr == param.EmpNbr && row.DedCode == SelectedPrDed?.DedCode)))
                {
                    param.DedsList?.Remove(SelectedPrDed);
                }
                SelectedPrBank = param.BanksList?.FirstOrDefault();
                SelectedPrBenefit = param.BenefitsList?.FirstOrDefault();
                SelectedPrDed = param.DedsList?.FirstOrDefault();
            }

            await base.OnCancelAddAsync(param);
        }

        /// <summary>
        /// Every record change selects the first row of each child list and resets both history
        /// ranges to 1 January of the current year through today.
        /// </summary>
        public override Task OnCurrentItemChangedAsync(PrFile oldValue, PrFile newValue)
        {
            if (newValue != null)
            {
                SelectedPrBank = newValue.BanksList?.FirstOrDefault();
                SelectedPrBenefit = newValue.BenefitsList?.FirstOrDefault();
                SelectedPrDed = newValue.DedsList?.FirstOrDefault();
            }

            // The history commands receive these dates directly, so the first history load after a
            // record change covers only the current year.
            BankHistStartDate = new DateTime(DateTime.Now.Year, 1, 1);
            BankHistEndDate = DateTime.Today;
            DedHistStartDate = new DateTime(DateTime.Now.Year, 1, 1);
            DedHistEndDate = DateTime.Today;

            UpdateToolbarButtonStates();
            return base.OnCurrentItemChangedAsync(oldValue, newValue);
        }

        /// <summary>
        /// `is` binds tighter than `==`, so this branch runs for any bool: true keeps only rows
        /// with ActiveStatus "A", and false restores all rows. A parameter that is not a bool goes
        /// straight to the base method.
        /// </summary>
        public override async Task OnFilterAsync(object? param)
        {
            if (param is bool filter == true)
            {
                ShowBusy("Filtering Items");

                IsFiltered = filter;
                PrFile? keepItem = CurrentItem;

                GridItemsSource = filter ? PrFileTable.Rows.Where(wh => wh.ActiveStatus == "A").ToWahooObservableCollection() : PrFileTable.Rows;

                switch (State)
                {
                    case "Search":
                    case "Modify":
                        // In Search or Modify, the kept record is found again by PrFileId in the
                        // new source, but only when that source is a
                        // SynchronizedObservableCollection. If the filter removed the record,
                        // FirstOrDefault passes null to SetCurrentItem.
                        if (GridItemsSource is SynchronizedObservableCollection<PrFile> collection && keepItem != null)
                        {
                            await SetCurrentItem(collection.FirstOrDefault(fd => fd.PrFileId == keepItem.PrFileId));
                        }
                        break;
                }

                HideBusy(false);
            }

            await base.OnFilterAsync(param);
        }

        /// <summary>
        /// Before the base reload, the table's UpdateAsync is called for each child list that
        /// exists but is empty. Null lists and non-empty lists are skipped.
        /// </summary>
        public override async Task OnReloadRecordAsync(PrFile param)
        {
            if (param.DedsList != null && param.DedsList.Count == 0)
            {
                await _prDedsTable.UpdateAsync();
            }
            if (param.BanksList != null && param.BanksList.Count == 0)
            {
                await _prBanksTable.UpdateAsync();
            }
            if (param.BenefitsList != null && param.BenefitsList.Count == 0)
            {
                await _prBenefitsTable.UpdateAsync();
            }
            await base.OnReloadRecordAsync(param);
        }
    }
}
