/*
 * Runs the fixed asset maintenance window. It loads every FixedAss row, adds each asset's posted
 * depreciation totals summed from GL transactions, and lets the user browse, filter to undisposed
 * assets, add, edit, delete and save. Saving passes a chain of field, account, fund and code
 * checks before writing, then reloads the row so its totals and summary text are rebuilt.
 * Selecting an asset rebuilds the summary, checks entered starting depreciation against a
 * recalculated figure, and clears the activity list, which is only filled on demand. Final
 * depreciation passes the asset to FixedAssetsCalculationViewModel to post a journal, then reads
 * the asset's totals again from GL transactions.
 */
using System;
using System.Linq;
using System.Windows;
using WelraBex.Common;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using SharedCode;
using System.Threading.Tasks;
using System.Globalization;
using Microsoft.Data.SqlClient;
using WahooORM;

namespace WelraBex.Modules.FixedAssets;

public partial class FixedAssetsViewModel : CogMaintBaseViewModel<FixedAss>
{
    #region FixedAssets Tables
    /// <summary>
    /// Holds the GL transactions shown in the activity grid for the selected asset. It is cleared
    /// on every selection change and filled only by ShowFAActivityListAsync.
    /// </summary>
    public WahooTable<GLTrans> FixedAssetsActivityList { get; } = new();
    /// <summary>
    /// Receives aggregate rows from GL transactions: summed Amount, latest EffDate and, in the full
    /// refresh, FACode. These overwrite DepAmount, LastDepDate and TotalMonthsDep on the matching
    /// assets.
    /// </summary>
    private readonly WahooTable<Depreciation> _depreciationTable = new();
    /// <summary>
    /// Holds every FixedAss row loaded by OnRefreshAsync. The grid shows either this collection
    /// itself or a filtered copy of it.
    /// </summary>
    private readonly WahooTable<FixedAss> _fixedAssetsTable = new();
    /// <summary>
    /// Funds whose FundNumber is filled in from their linked GL account's Acct1 during refresh.
    /// Save looks up both account funds in this list.
    /// </summary>
    private readonly WahooTable<Funds> _fundsTable = new(); 
    #endregion
    #region Observable Fields

    [ObservableProperty] private AccountControlSettings _accountControlSet;
    [ObservableProperty] private FilterSettings _creditFilteredSettings;
    [ObservableProperty] private FilterSettings _debitFilteredSettings;
    [ObservableProperty] private string _valueDisplayString = string.Empty;
    [ObservableProperty] private string _errorDisplayString = string.Empty;
    /// <summary>
    /// Collects the names of failed fields, comma-separated, as ValidateRecord appends them.
    /// OnSaveChangesAsync shows it and resets it to empty after a failed validation.
    /// </summary>
    private string _invalidFields = string.Empty;
    [ObservableProperty] private DateTime? _activityBeginDate;
    [ObservableProperty] private DateTime? _activityEndDate;
    [ObservableProperty] private bool _hasDepreciation;
    [ObservableProperty] private bool _depError;
    [ObservableProperty] private decimal _minDecimalValue;
    [ObservableProperty] private decimal _minIntValue;

    /// <summary>
    /// A single payload object reused on every document management call. Each call overwrites all
    /// of its fields before sending.
    /// </summary>
    private readonly DocumentDataForIpc _documentDataForIpc = new();

    partial void OnHasDepreciationChanged(bool value)
    {
        // When the asset has posted depreciation, the minimums drop to the type extremes so bound
        // values may go negative. Otherwise zero is the floor.
        MinDecimalValue = value ? decimal.MinValue : 0.00m;
        MinIntValue = value ? int.MinValue : 0.0m;
    }

    #endregion

    #region Constructor

    public FixedAssetsViewModel()
    {
        // The inactive filter starts on unless the user setting asks to show inactive items.
        // OnRefreshAsync applies the same rule again.
        AllowFiltering = true;
        IsFiltered = !AppSettings.UsrShowInactiveItems;
        // Both properties point to one FilterSettings instance, so a change made through either
        // one is seen by both account controls.
        CreditFilteredSettings = DebitFilteredSettings = new FilterSettings
        {
            ExcludeRetired = true
        };
        ShowDocManagementButton = StaticData.SysGaltezaDocumentsEnabled;
        AllowPrinting = true;
    }
    
    #endregion

    #region Command Properties

    [RelayCommand]
    private void KeyboardShortcut(string command)
    {
        // Both account controls are told to update their records before the command runs, so a
        // save or navigation acts on the account values just entered.
        if (WpfWindow is FixedAssetsWindow wtnWindow)
        {
            wtnWindow.CreditAcctControl.ForceRecordUpdate();
            wtnWindow.DebitAcctControl.ForceRecordUpdate();
        }

        // Matching is case-insensitive through ToUpper. An unmatched shortcut does nothing, and a
        // null command string throws.
        switch (command.ToUpper())
        {
            case "ALT+E":
                FindCommand.Execute(null);
                break;
            case "ALT+S":
                SaveChangesCommand.Execute(null);
                break;
            case "ALT+N":
                AddCommand.Execute(null);
                break;
            case "ALT+C":
                CancelAddCommand.Execute(null);
                break;
            case "ALT+D":
                DeleteCommand.Execute(null);
                break;
            case "ALT+R":
                RefreshCommand.Execute(null);
                break;
            case "ALT+L":
                // Passes the current filter state to the hotkey command, which receives it as its
                // parameter.
                FilterHotKeyCommand.Execute(IsFiltered);
                break;
            case "ALT+P":
                RunFAActivityReportCommand.Execute(null);
                break;
            case "ALT+O":
                DocManagementCommand.Execute(null);
                break;
            case "ALT+HOME":
                FirstCommand.Execute(null);
                break;
            case "ALT+LEFT":
                PreviousCommand.Execute(null);
                break;
            case "ALT+RIGHT":
                NextCommand.Execute(null);
                break;
            case "ALT+END":
                LastCommand.Execute(null);
                break;
        }
    }

    [RelayCommand]
    private void RunFAActivityReport()
    {
        if (CurrentItem == null) return;

        // Builds a pipe-separated list of name=value report parameters. A null activity date gives
        // an empty value after the equals sign.
        var aCommand =
            $"p_FACode={CurrentItem.Code}|p_LowTransDate={ActivityBeginDate?.ToShortDateString()}|p_HighTransDate={ActivityEndDate?.ToShortDateString()}";

        ReportLoader.LoadReportAutomatically(118, null, aCommand);
    }

    [RelayCommand]
    private async Task ShowFAActivityListAsync()
    {
        if (CurrentItem == null) return;

        ShowBusy("Loading Activity");
        try
        {
            // Uses the code as it was last loaded, not any unsaved edit, so the query matches the
            // FACode actually stored on the transactions.
            var queryAccount = _fixedAssetsTable.GetColumnOriginalValue(CurrentItem, "Code");

            // Notifications are off while rows are read and switched back on afterwards, so the
            // grid is not updated row by row.
            FixedAssetsActivityList.Rows.SuppressChangeNotifications = true;
            // Selects FA and FA1 transactions that have no SOEControlNbr, newest first. Single
            // quotes in the code are doubled. A missing begin date falls back to 1900-01-01 and a
            // missing end date to today. Dates are written as invariant yyyyMMdd, so the server's
            // language settings do not change how they are read.
            await FixedAssetsActivityList.PrepareWahooQueryAndReadResults($"SELECT * FROM {Tables.GLTrans} " +
                                                                                     $"WHERE " +
                                                                                     $"SOE in ('FA','FA1') " +
                                                                                     $"AND FACode='{queryAccount?.ToString()?.Replace("'", "''")}' " +
                                                                                     $"AND SOEControlNbr is null AND " +
                                                                                     $"EffDate >= '{(ActivityBeginDate?.Date ?? new DateTime(1900, 1, 1)).ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' " +
                                                                                     $"AND EffDate <= '{(ActivityEndDate?.Date ?? DateTime.Today).ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' " +
                                                                                     $"ORDER BY EffDate DESC");

            FixedAssetsActivityList.Rows.SuppressChangeNotifications = false;

            HideBusy(false);
        }
        catch (Exception e)
        {
            HideBusy(true);
            _logger?.LogError(e, "Error loading activity.");
            WpfMessageBox.Show(WpfWindow, "Error loading activity.", "Error", MessageBoxButton.OK,
                MessageBoxImage.Error, exception: e);
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns false on the first null argument without touching _invalidFields. Otherwise it
    /// checks every rule and appends each failing field's name, so for an empty code and a missing
    /// debit account the text becomes "Code, Debit account number". It returns true only when
    /// nothing was appended.
    /// </summary>
    private bool ValidateRecord(FixedAss param)
    {
        if (param == null) return false;
        var isValid = true;
        if (string.IsNullOrEmpty(param.Code))
        {
            _invalidFields += "Code";
            isValid = false;
        }

        // A zero account id counts as missing, the same as null.
        if (param.CreditAccountId is null or 0)
        {
            if (_invalidFields?.Length > 0) _invalidFields += ", ";
            _invalidFields += "Credit account number";
            isValid = false;
        }

        if (param.DebitAccountId is null or 0)
        {
            if (_invalidFields?.Length > 0) _invalidFields += ", ";
            _invalidFields += "Debit account number";
            isValid = false;
        }

        if (param.DeprType == null)
        {
            if (_invalidFields?.Length > 0) _invalidFields += ", ";
            _invalidFields += "Depreciation type";
            isValid = false;
        }

        // Life years are required only when a depreciation type other than zero is chosen. New
        // assets start with type 0, so they can be saved without life years.
        if ((param.LifeYears == null || param.LifeYears == 0) && param.DeprType is not null and not 0)
        {
            if (_invalidFields?.Length > 0) _invalidFields += ", ";
            _invalidFields += "Life years";
            isValid = false;
        }

        return isValid;
    }

    /// <summary>
    /// Counts calendar months from a begin date through the end date's month. Returns 0 when either
    /// date is null. The begin date moves forward one month when its day is past half of the Day
    /// that LastDayOfMonth returns for its month, using integer division. With a Day of 31 the
    /// threshold is 15, so a start on day 16 or later is not counted.
    /// </summary>
    private static int GetMonths(DateTime? begindate, DateTime? enddate)
    {
        if (!begindate.HasValue || !enddate.HasValue) return 0;
        var months = 0;
        var firstDayOfMonth = begindate.Value.LastDayOfMonth();
        if (begindate.Value.Day > (firstDayOfMonth.Day / 2)) begindate = begindate.Value.AddMonths(1);

        var lastDayOfMonth = enddate.Value.LastDayOfMonth();

        // Each pass counts one month, then steps to the month after LastDayOfMonth of the current
        // date. The loop stops once that date passes LastDayOfMonth of the end date. An end date
        // before the adjusted begin date gives 0.
        while (begindate <= lastDayOfMonth)
        {
            months++;
            firstDayOfMonth = begindate.Value.LastDayOfMonth();
            begindate = firstDayOfMonth.AddMonths(1);
        }

        return months;
    }

    [RelayCommand]
    private async Task CalculateFinalDepreciationAsync()
    {
        if (CurrentItem == null) return;

        // The calculation works from the stored record by id, so unsaved edits would not be part
        // of it.
        if (CheckIfWahooRecordHasPendingChanges(CurrentItem))
        {
            WpfMessageBox.Show(WpfWindow,
                "Unable to calculate final depreciation. There are pending changes to this fixed asset." +
                Environment.NewLine + "Please save the record then try again.",
                "Issue Calculating Final Depreciation",
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        if (CurrentItem?.DispDate == null)
        {
            WpfMessageBox.Show(WpfWindow,
                "Unable to calculate final depreciation. No disposal date found." + Environment.NewLine +
                "Please enter a disposal date.",
                "Issue Calculating Final Depreciation",
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        if (CurrentItem?.ServiceDate == null)
        {
            WpfMessageBox.Show(WpfWindow,
                "Unable to calculate final depreciation. No in service date found." + Environment.NewLine +
                "There must be a in service to calculate final depreciation.",
                "Issue Calculating Final Depreciation",
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        if (CurrentItem?.LifeYears is null or 0)
        {
            WpfMessageBox.Show(WpfWindow,
                "Unable to calculate final depreciation. No life years entered.",
                "Issue Calculating Final Depreciation",
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        // If LastDepDate is null, this lifted comparison is false and the check passes.
        if (CurrentItem.DispDate < CurrentItem.LastDepDate)
        {
            WpfMessageBox.Show(WpfWindow,
                "Unable to calculate final depreciation." + Environment.NewLine +
                "There is activity posted after the disposal date.",
                "Issue Calculating Final Depreciation",
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }


        // Only depreciation types 1 through 7 pass.
        if (CurrentItem?.DeprType is null or <= 0 or >= 8)
        {
            WpfMessageBox.Show(WpfWindow,
                "Unable to calculate final depreciation." + Environment.NewLine +
                "Depreciation calculation type is not valid.",
                "Issue Calculating Final Depreciation",
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        // Remaining book value is capital minus posted depreciation minus starting depreciation.
        // Example: 10,000 capital, 6,000 posted and 2,000 starting leaves 2,000. With a salvage
        // value or DownTo of 2,000 or more, the command stops. It also stops when the months
        // already depreciated reach LifeYears times 12.
        if ((((CurrentItem.CapitalAmount ?? 0) - (CurrentItem.DepAmount ?? 0) - (CurrentItem.StartDepr ?? 0)) <= (CurrentItem.DownTo ?? 0) ||
             ((CurrentItem.CapitalAmount ?? 0) - (CurrentItem.DepAmount ?? 0) - (CurrentItem.StartDepr ?? 0)) <= (CurrentItem.SalvValue ?? 0))
            || (CurrentItem.TotalMonthsDep >= (CurrentItem.LifeYears ?? 0) * 12))
        {
            WpfMessageBox.Show(WpfWindow,
                "Unable to calculate final depreciation. " + Environment.NewLine +
                "Maximum depreciation has already been calculated.",
                "Issue Calculating Final Depreciation",
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        try
        {
            ShowBusy("Calculating Final Depreciation");
            if (_glAcctData == null) return;
            // The calculator is built with the shared GL account data. CalculateFixedAsset gets
            // the asset id and false as its second argument.
            var facVm = new FixedAssetsCalculationViewModel(_glAcctData);
            if (!await facVm.CalculateFixedAsset(CurrentItem.FixedAssId, false))
            {
                HideBusy(false);
                WpfMessageBox.Show(WpfWindow, "Failure creating FA journal.",
                    "Issue Creating Journal",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var jrnlNbr = await facVm.SaveFaJournal();
            // SaveFaJournal reports a failed save as 0.
            if (jrnlNbr == 0)
            {
                HideBusy(false);
                WpfMessageBox.Show(WpfWindow, "Error saving journal. " + Environment.NewLine + "Please try again.",
                    "Error Saving Journal",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Sums all FA and FA1 amounts for this asset, leaving out SOEType 'cr' rows, to get
            // the new posted total and the latest effective date after the journal.
            _depreciationTable.Rows.Clear();
            _depreciationTable.Rows.SuppressChangeNotifications = true;
            await _depreciationTable.PrepareWahooQueryAndReadResults(
                @$"select SUM(Amount) as Amount, MAX(Effdate) as EffDate from {Tables.GLTrans} where soe in ('FA','FA1') and coalesce(soetype,'') <> 'cr' and FACode='{CurrentItem.Code?.Replace("'", "''")}'");
            _depreciationTable.Rows.SuppressChangeNotifications = false;
            if (_depreciationTable.Rows.Count != 0)
            {
                var fadep = _depreciationTable.Rows[0];
                // DepAmount holds what was posted. The displayed total includes the depreciation
                // carried in as StartDepr on top of it.
                CurrentItem.DepAmount = fadep.Amount;
                CurrentItem.LastDepDate = fadep.EffDate;
                CurrentItem.TotalMonthsDep = GetMonths(CurrentItem.ServiceDate ?? CurrentItem.PurchaseDate,
                    CurrentItem.LastDepDate);
                // Marks the record unchanged so the refreshed totals are not treated as pending
                // edits on the next navigation or save.
                CurrentItem.WahooModified = WahooRecordStatus.NoChanges;
                ValueDisplayString =
                    $"Depreciated Through: {CurrentItem.LastDepDate.GetValueOrDefault().ToShortDateString()}  Total Depreciation: {(CurrentItem.DepAmount ?? 0) + (CurrentItem.StartDepr ?? 0):C2}  " +
                    $"Months Depreciated: {CurrentItem.TotalMonthsDep.ToString()}";
            }

            HideBusy(false);

            WpfMessageBox.Show("Final Depreciation Calculated Successfully " +
                               Environment.NewLine +
                               "------------------------------- " +
                               Environment.NewLine +
                               $"Journal Nbr:      {jrnlNbr} " + Environment.NewLine +
                               "FA Calculated:   1  " + Environment.NewLine +
                               $"Entered Date:        {DateTime.Today.Date.ToShortDateString()} " +
                               Environment.NewLine +
                               $"Posted By:        {StaticData.GaltezaUserName} " + Environment.NewLine,
                " Successful Calculation"
                , icon: MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Error calculating final depreciation.");
            WpfMessageBox.Show(WpfWindow, "Error final depreciation.",
                "Error", MessageBoxButton.OK,
                MessageBoxImage.Error, exception: ex);
            return;
        }
    }

    #endregion
    #region Events
    /// <summary>
    /// Resets the activity list and its grid filters, then rebuilds the depreciation summary for
    /// the new selection. When the asset has starting depreciation and no posted amount, it checks
    /// that figure against a recalculation. Toolbar buttons and document availability follow the
    /// new selection, and the base handler runs last.
    /// </summary>
    public override async Task OnCurrentItemChangedAsync(FixedAss oldValue, FixedAss newValue)
    {
        FixedAssetsActivityList.Rows.Clear();
        (WpfWindow as FixedAssetsWindow)?.ActivityListDataGrid.ClearFilters();

        if (newValue != null)
        {
            DepError = false;
            ErrorDisplayString = string.Empty;
            // Assets loaded without a service date get the service date check at save time.
            if (newValue.ServiceDate == null)
                newValue.CheckServiceDateOnSave = true;
            // Null if either part is null. The currency format then prints an empty total.
            var calc = newValue.DepAmount + newValue.StartDepr;

            newValue.TotalMonthsDep = GetMonths(newValue.ServiceDate ?? newValue.PurchaseDate, newValue.LastDepDate);

            // Caps the months at the asset's life. Life 5 years means 60, so a computed 64 becomes
            // 60. With null LifeYears the ?? keeps the current value, so no cap applies.
            if (newValue.TotalMonthsDep > (newValue.LifeYears * 12 ?? newValue.TotalMonthsDep))
                newValue.TotalMonthsDep = (newValue.LifeYears * 12) ?? newValue.TotalMonthsDep;

            // With no posted depreciation, months already counted before the asset entered the
            // system (DeprCounter) are added to the computed months.
            if (newValue.DepAmount == null || newValue.DepAmount == 0.0m)
            {
                newValue.TotalMonthsDep += newValue.DeprCounter ?? 0;
                if (newValue.StartDepr != null && newValue.StartDepr != 0.00m)
                {
                    ValueDisplayString = $"Starting Depreciation: {newValue.StartDepr:C2}";

                    if (newValue.DeprCounter != null && newValue.DeprCounter != 0)
                        ValueDisplayString += "  Months Depreciated: " + newValue.DeprCounter.ToString();
                }
                else
                    ValueDisplayString = "Depreciation amount is zero";
            }
            else
            {
                ValueDisplayString =
                    $"Depreciated Through: {newValue.LastDepDate?.ToShortDateString() ?? DateTime.Today.ToShortDateString()}  Total Depreciation: {calc:C2}  " +
                    $"Months Depreciated: {newValue.TotalMonthsDep.ToString()}";
            }


            // Runs only when there is no posted depreciation, StartDepr is non-zero and the type
            // is 1 through 7. Only then is the entered starting depreciation checked against a
            // fresh calculation.
            if (newValue != null && newValue.DeprType != null && (newValue.DepAmount == null || newValue.DepAmount == 0.0m) &&
                newValue is {StartDepr: not null, StartDepr: not 0.00m, DeprType: > 0 and < 8})
            {

                var depreciationCalc = new FixedAssetsCalculationViewModel();
                var starting = await depreciationCalc.CalculateStartingDepreciation(newValue.FixedAssId);
                // The tolerance is 0.3% of the recalculated value. Example: a recalculated
                // 1,000.00 allows 3.00, so an entered 1,004.00 raises the error and 1,002.50 does
                // not.
                var errorTolerance = Math.Abs(starting) * 0.003m;
                // The ?? applies to the whole difference, so when CurrentItem is null the
                // difference counts as 0.
                if (Math.Abs(starting - CurrentItem?.StartDepr ?? 0) > errorTolerance )
                {
                    if (CurrentItem?.StartDepr != 0.00m)
                    {
                        ErrorDisplayString += $" Start is {newValue.StartDepr:C2}, should be {starting:C2}";
                        DepError = true;
                    }
                }

            }
        }

        HasDepreciation = false;

        // A null selection leaves this false, because the null DepAmount matches the excluded
        // pattern.
        if (newValue?.DepAmount is not (null or 0.00m))
            HasDepreciation = true;

        if (CustomMaintToolbarButtons != null)
        {
            if (CurrentItem == null)
                foreach (var itm in CustomMaintToolbarButtons)
                    itm.Enabled = false;
            else
                foreach (var itm in CustomMaintToolbarButtons)
                    itm.Enabled = true;
        }

        // Looks up whether any document is attached to this asset under the FA reference. A null
        // selection passes a null id.
        IsDocAvailable = await CheckIfDocumentExists("FA",DocumentRefTypes.FixedAssets, CurrentItem?.FixedAssId);

        await base.OnCurrentItemChangedAsync(oldValue, newValue);
    }

    /// <summary>
    /// Starts a new asset. It remembers the current record so cancel can return to it, creates a
    /// row, and gives it a unique FA code drawn from the server-side control counter. When the
    /// pending-changes check returns true, the add stops before a row is created.
    /// </summary>
    public override async Task OnAddAsync()
    {
        try
        {
            await base.OnAddAsync();

            State = "New";

            _holdPreviousRecord = CurrentItem;

            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem)) return;

            // Opens a grid update that stays open until cancel or save closes it. Save calls
            // DataGridEndUpdate an extra time when it was adding.
            DataGridBeginUpdate();
            IsAdding = true;
            CurrentItem = _fixedAssetsTable.NewRow(true);

            // Continues only when the new row is marked AddOrUpdate.
            if (CurrentItem is not WahooRecord item || !item.WahooModified.HasFlag(WahooRecordStatus.AddOrUpdate)) return;

            HasDepreciation = false;

            OnPropertyChanged(nameof(CanChangeCode));

            // Draws the next FA control number from the server. Each call gives a new number.
            var nextControlAcct = await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, "FA", 0);
            CurrentItem.Code = "FA" + nextControlAcct;

            var exists = true;

            // Checks only rows already loaded in the table. Save checks the database again before
            // writing.
            while (exists)
            {
                var found = _fixedAssetsTable.Rows.FirstOrDefault(fd =>
                    fd.Code.Equals(CurrentItem.Code) && fd.FixedAssId != CurrentItem.FixedAssId);

                if (found is null)
                {
                    exists = false;
                }
                else
                {
                    nextControlAcct = await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, "FA", 0);
                    CurrentItem.Code = "FA" + nextControlAcct;
                }
            }

            // DeprType 0 passes the type check in ValidateRecord and switches off the life years
            // requirement.
            CurrentItem.NewUsed = false;
            CurrentItem.DeprType = 0;
            FixedAssetsActivityList.Rows.Clear();
            // Set again after the field assignments, so the row is still flagged as a new record
            // for save, cancel and delete.
            item.WahooModified = WahooRecordStatus.AddOrUpdate;
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "An error occurred while trying to create a new fixed asset item.");

            WpfMessageBox.Show(WpfWindow,
                "An error occurred while trying to create a new fixed asset item. Please try again.",
                "Unable To Create New Fixed Asset", MessageBoxButton.OK, MessageBoxImage.Error, exception: e);
        }
    }

    /// <summary>
    /// The record selected before an add began. Cancel returns to it, and a successful save clears
    /// it.
    /// </summary>
    private FixedAss _holdPreviousRecord;

    public override async Task OnCancelAddAsync(FixedAss item)
    {
        if (item == null || !await ShowCancelConfirmationAsync(WpfWindow,
                "Are you sure you want to cancel?",
                "WelraBex", MenuId.FixedAssets)) return;
        try
        {
            // Discards the new row from the table. DataGridEndUpdate then closes the update that
            // OnAddAsync opened.
            UndoTableChanges(_fixedAssetsTable, item, true);
            DataGridEndUpdate();
            await SetCurrentItem(_holdPreviousRecord);
            _holdPreviousRecord = null;
            State = "Modify";
            await base.OnCancelAddAsync(item);
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue with canceling the new fixed asset item.");

            WpfMessageBox.Show(WpfWindow,
                "There was an issue with canceling the new fixed asset item.", "Cancel Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: e);
        }
    }

    /// <summary>
    /// A new, unsaved row is only removed from memory. A stored row is refused if it has unsaved
    /// edits or is still in use elsewhere. Otherwise it is deleted inside a database transaction
    /// and the grid returns to its previous position.
    /// </summary>
    public override async Task OnDeleteAsync(FixedAss item)
    {
        if (item == null) return;

        ShowBusy("Deleting Fixed Asset.");

        try
        {
            if (!await ShowDeleteConfirmationAsync(WpfWindow,
                    "Are you sure you want to delete the selected item?",
                    "WelraBex", MenuId.FixedAssets))
            {
                HideBusy(false);
                return;
            }

            if (item.WahooModified.HasFlag(WahooRecordStatus.AddOrUpdate))
            {
                _fixedAssetsTable.DeleteRow(item);

                // After dropping the unsaved row, the first record is selected. Adding mode stays
                // on only if that record is itself an unsaved new row.
                await OnFirstAsync();
                IsAdding = CurrentItem is WahooRecord currentRecord && currentRecord.WahooModified.HasFlag(WahooRecordStatus.AddOrUpdate);
                HideBusy(false);
                return;
            }

            if (CheckIfWahooRecordHasPendingChanges(item))
            {
                HideBusy(false);
                WpfMessageBox.Show(WpfWindow,
                    "Unable to delete, the record you are deleting has been modified.",
                    "Issue Deleting Fixed Asset Item",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            ShowBusy("Verifying the fixed asset item is not being used");
            // With showMessage set, the check shows its own message when the code is in use, so
            // this method only stops.
            var doesExist = await CheckIfItemExistsAsync(item.Code,
                DataTypesToVerify.FixedAssets, WahooConnection, WpfWindow, showMessage: true);
            if (doesExist)
            {
                HideBusy(false);
                return;
            }

            HideBusy(false);
            var holdIndex = GetDataGridIndex;

            // Begins a transaction on the window's connection and keeps its id. The update, commit
            // and rollback all refer to that id.
            var transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
            try
            {
                _fixedAssetsTable.DeleteRow(item);

                // The table's connection is swapped for the window's connection so the delete runs
                // on the connection that owns the transaction. The previous connection is restored
                // afterwards.
                var oldConn = _fixedAssetsTable.PortalInterfaceCalls;
                _fixedAssetsTable.PortalInterfaceCalls = WahooConnection;
                await _fixedAssetsTable.UpdateAsync(transId);
                _fixedAssetsTable.PortalInterfaceCalls = oldConn;

                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);

                // Filtering again rebuilds the grid source without the deleted row. The saved
                // index is then applied to the new list.
                await OnFilterAsync(IsFiltered);
                SetDataGridIndex(holdIndex);
                State = "Search";
                IsAdding = false;
                HideBusy(false);
            }
            catch
            {
                // On failure the transaction is rolled back and the table is reloaded from the
                // database, so the row removed in memory comes back. The rethrow lets the outer
                // handler report the error.
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                await OnRefreshAsync();
                SetDataGridIndex(holdIndex);

                throw;
            }
        }
        catch (Exception e)
        {   
            HideBusy(true);
            _logger?.LogError(e, "There was an issue deleting the selected fixed asset item.");

            WpfMessageBox.Show(WpfWindow,
                "There was an issue deleting the selected fixed asset item. Please try again.",
                "Issue Deleting Fixed Asset Item", MessageBoxButton.OK, MessageBoxImage.Error, exception: e);
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// Needs a selected asset and document management rights. It fills the shared IPC payload with
    /// the asset id, the FA reference and the user's edit and delete rights, then sends it to the
    /// document window.
    /// </summary>
    public override async Task OnDocManagementAsync()
    {
        if (CurrentItem != null)
        {
            try
            {

                if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out var canEdit, out var canDelete, MenuId.DocManagement))
                {
                    WpfMessageBox.Show(WpfWindow,
                        "You do not have permission to open Document Management for Fixed Assets." +
                        Environment.NewLine + "Please contact your administrator.", "Permission Denied",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                ShowBusy("Loading Document Management");

                // Set before the window opens, so the document indicator shows as available once
                // management has been opened.
                IsDocAvailable = true;

                _documentDataForIpc.RefType1 = (byte?)DocumentRefTypes.FixedAssets;
                _documentDataForIpc.RefInt1 = CurrentItem?.FixedAssId ?? 0;
                _documentDataForIpc.Soe = "FA";
                _documentDataForIpc.UserCanEdit = canEdit;
                _documentDataForIpc.UserCanDelete = canDelete;
                _documentDataForIpc.Command = DocumentCommands.Documentmaintprop;

                await SendCallIpcToDocumentWindow(_documentDataForIpc);

                await base.OnDocManagementAsync();

                HideBusy(false);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with loading document management.");

                WpfMessageBox.Show(WpfWindow,
                    "There was an issue with loading document management.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);

                HideBusy(true);
            }
        }
        else
            WpfMessageBox.Show(WpfWindow, "No Fixed Asset was selected.",
                "No Fixed Asset Selected",
                MessageBoxButton.OK, MessageBoxImage.Error);
    }

    /// <summary>
    /// Reloads every asset, the funds and the GL account data, then adds posted depreciation totals
    /// to each asset and reselects the previous record by code. It stops when the pending-changes
    /// check returns true. A load failure closes the window.
    /// </summary>
    public override async Task OnRefreshAsync(bool reload = false)
    {
        try
        {
            ShowBusy("Loading fixed assets items.");

            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
            {
                HideBusy(false);
                return;
            }

            // Remembers the code, not the object, because the rows are read again. If that code is
            // gone, nothing is selected.
            var currentItemIndex = CurrentItem?.Code;
            await base.OnRefreshAsync(reload);

            if (reload)
            {
                _fixedAssetsTable.Rows.Clear();
                _depreciationTable.Rows.Clear();
            }

            DataGridBeginUpdate();
            _fixedAssetsTable.Rows.SuppressChangeNotifications = true;
            await _fixedAssetsTable.PrepareWahooQueryAndReadResults("select * from FixedAss " +
                                                                    " order by Code");

            _fundsTable.Rows.SuppressChangeNotifications = true;
            await _fundsTable.PrepareWahooQueryAndReadResults("Select * from Funds");

            if (_glAcctData != null)
            {
                await _glAcctData.LoadDataAsync(WahooConnection);
                AccountControlSet = _glAcctData.AccountCtrlSettings;
            }

            // Gives each fund the Acct1 of its linked GL account. The fund checks in save compare
            // the credit and debit accounts' Acct1 against this value.
            foreach (var fund in _fundsTable.Rows)
            {
                var acctRec = _glAcctData?.GetGlAcctsFromId(fund.AccountLink);
                if (acctRec != null)
                    fund.FundNumber = acctRec.Acct1;
            }

            IsFiltered = !AppSettings.UsrShowInactiveItems;

            // The filtered view keeps only assets with no disposal date. The unfiltered view is
            // the table's own row collection.
            GridItemsSource = IsFiltered
                ? _fixedAssetsTable.Rows.Where(wh => wh.DispDate == null).ToWahooObservableCollection()
                : _fixedAssetsTable.Rows;

            _fixedAssetsTable.Rows.SuppressChangeNotifications = false;

            _depreciationTable.Rows.SuppressChangeNotifications = true;
            // One aggregate row per FACode: the sum of FA and FA1 amounts leaving out SOEType
            // 'cr', and the latest effective date.
            await _depreciationTable.PrepareWahooQueryAndReadResults(
                @$"select SUM(Amount) as Amount, MAX(Effdate) as EffDate,FACode from {Tables.GLTrans} where soe in ('FA','FA1') and coalesce(soetype,'') <> 'cr' and FACode is not null group by FACode order by FACode");
            _depreciationTable.Rows.SuppressChangeNotifications = false;
            _fundsTable.Rows.SuppressChangeNotifications = false;
            foreach (var fadep in _depreciationTable.Rows)
            {
                // Codes are matched case-insensitively. Totals for codes with no loaded asset are
                // skipped.
                var fa = _fixedAssetsTable.Rows.FirstOrDefault(fd =>
                    string.Equals(fd.Code, fadep.FACode, StringComparison.OrdinalIgnoreCase));
                if (fa == null) continue;
                fa.DepAmount = fadep.Amount;
                fa.LastDepDate = fadep.EffDate;
                fa.TotalMonthsDep = GetMonths(fa.ServiceDate ?? fa.PurchaseDate, fadep.EffDate);
            }

            DataGridEndUpdate();
            await SetCurrentItem(_fixedAssetsTable.Rows.FirstOrDefault(fd => fd.Code == currentItemIndex));

            // Repeats the service date flag from the selection handler, because SetCurrentItem may
            // not pass through it for the same object.
            if (CurrentItem is {ServiceDate: null}) CurrentItem.CheckServiceDateOnSave = true;

            HideBusy(false);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with loading the Fixed Asset table.");

            WpfMessageBox.Show(WpfWindow, "There was an issue with loading the Fixed Asset table. Please try again.",
                "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// Reads one stored asset again from the database. It rebuilds the credit and debit account ids
    /// from their eight segments and recomputes posted totals and the summary text. Unsaved new
    /// rows are skipped. A row no longer in the database is removed from the table.
    /// </summary>
    public override async Task OnReloadRecordAsync(FixedAss fixedAssetRecord)
    {
        try
        {
            if (fixedAssetRecord == null ||
                fixedAssetRecord.WahooModified.HasFlag(WahooRecordStatus.AddOrUpdate)) return;
            try
            {
                await _fixedAssetsTable.RefreshRow(fixedAssetRecord, "select * from FixedAss");
                fixedAssetRecord.CreditAccountId = _glAcctData?.GetAccountId(fixedAssetRecord.CreditAcct1,
                    fixedAssetRecord.CreditAcct2, fixedAssetRecord.CreditAcct3, fixedAssetRecord.CreditAcct4,
                    fixedAssetRecord.CreditAcct5, fixedAssetRecord.CreditAcct6, fixedAssetRecord.CreditAcct7,
                    fixedAssetRecord.CreditAcct8);
                fixedAssetRecord.DebitAccountId = _glAcctData?.GetAccountId(fixedAssetRecord.DebitAcct1,
                    fixedAssetRecord.DebitAcct2, fixedAssetRecord.DebitAcct3, fixedAssetRecord.DebitAcct4,
                    fixedAssetRecord.DebitAcct5, fixedAssetRecord.DebitAcct6, fixedAssetRecord.DebitAcct7,
                    fixedAssetRecord.DebitAcct8);

                _depreciationTable.Rows.Clear();
                _depreciationTable.Rows.SuppressChangeNotifications = true;
                // An aggregate query without GROUP BY returns one row even when nothing matches,
                // with a null Amount. That leads to the no-posted-depreciation branch below.
                await _depreciationTable.PrepareWahooQueryAndReadResults(
                    @$"select SUM(Amount) as Amount, MAX(Effdate) as EffDate from {Tables.GLTrans} where soe in ('FA','FA1') and coalesce(soetype,'') <> 'cr' and FACode='{fixedAssetRecord.Code?.Replace("'", "''")}'");
                _depreciationTable.Rows.SuppressChangeNotifications = false;
                if (_depreciationTable.Rows.Count != 0)
                {
                    var fadep = _depreciationTable.Rows[0];
                    fixedAssetRecord.LastDepDate = fadep.EffDate;
                    fixedAssetRecord.DepAmount = fadep.Amount;
                    fixedAssetRecord.TotalMonthsDep = GetMonths(
                        fixedAssetRecord.ServiceDate ?? fixedAssetRecord.PurchaseDate,
                        fadep.EffDate);
                    var calc = fixedAssetRecord.DepAmount + fixedAssetRecord.StartDepr;
                    fixedAssetRecord.TotalMonthsDep = GetMonths(fixedAssetRecord.ServiceDate ?? fixedAssetRecord.PurchaseDate,
                        fixedAssetRecord.LastDepDate);
                    if (fixedAssetRecord.DepAmount is null or 0.0m)
                    {
                        // Unlike the selection handler, this replaces the computed months with
                        // DeprCounter instead of adding to it.
                        fixedAssetRecord.TotalMonthsDep = fixedAssetRecord.DeprCounter ?? 0;
                        if (fixedAssetRecord.StartDepr is not null and not 0.0m)
                        {
                            ValueDisplayString = $"Starting Depreciation: {fixedAssetRecord.StartDepr:C2}";
                            if (fixedAssetRecord.DeprCounter != null && fixedAssetRecord.DeprCounter != 0)
                                ValueDisplayString += "  Months Depreciated: " + fixedAssetRecord.DeprCounter.ToString();
                        }
                        else
                            ValueDisplayString = "Depreciation amount is zero";
                    }
                    else
                    {
                        ValueDisplayString =
                            $"Depreciated Through: {fixedAssetRecord.LastDepDate?.ToShortDateString() ?? DateTime.Today.ToShortDateString()}  Total Depreciation: {calc:C2}  " +
                            $"Months Depreciated: {fixedAssetRecord.TotalMonthsDep.ToString()}";
                    }

                    if (fixedAssetRecord != null && fixedAssetRecord.DeprType != null &&
                        (fixedAssetRecord.DepAmount == null || fixedAssetRecord.DepAmount == 0.0m) &&
                        fixedAssetRecord is {StartDepr: not null, StartDepr: not 0.00m, DeprType: > 0 and < 8})
                    {
                        DepError = false;
                        ErrorDisplayString = string.Empty;
                        var calcVm = new FixedAssetsCalculationViewModel();
                        var starting = await calcVm.CalculateStartingDepreciation(fixedAssetRecord.FixedAssId);
                        // Same 0.3% tolerance as in OnCurrentItemChangedAsync, but here the
                        // difference is taken against the reloaded record.
                        var errorTolerance = Math.Abs(starting) * 0.003m;
                        if (Math.Abs(starting - (fixedAssetRecord.StartDepr ?? 0)) > errorTolerance)
                        {
                            if (fixedAssetRecord.StartDepr != 0.00m)
                            {
                                ErrorDisplayString += $" Start is {CurrentItem?.StartDepr:C2}, should be {starting:C2}";
                                DepError = true;
                            }
                        }
                    }
                }

                // The reloaded and recomputed values are treated as the stored state, not as
                // edits.
                fixedAssetRecord.WahooModified = WahooRecordStatus.NoChanges;

                await base.OnReloadRecordAsync(fixedAssetRecord);
            }
            catch (WahooReadIndexNotFoundException)
            {
                _fixedAssetsTable.Rows.Remove(fixedAssetRecord);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue reloading the Fixed Asset record.");

                WpfMessageBox.Show(WpfWindow,
                    "There was an issue reloading the Fixed Asset record.", "Reload Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
            finally
            {
                HideBusy();
            }
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "Unable to reload Fixed Asset record.");

            WpfMessageBox.Show(WpfWindow,
                "Unable to reload Fixed Asset record.", "Reload Error", MessageBoxButton.OK,
                MessageBoxImage.Error, exception: e);
            HideBusy();
        }
    }

    /// <summary>
    /// Returns false after showing the first failed check. The checks run in this order: account
    /// ids, required fields, code characters, service date, matching funds, fund existence, code
    /// uniqueness. A changed code is renamed and the control counter is updated before the row is
    /// written. The record is then reloaded, the filter applied again and, by default, the record
    /// reselected.
    /// </summary>
    public override async Task<bool> OnSaveChangesAsync(FixedAss param, bool showSuccessMessage = true,
        bool stayOnRecord = true)
    {
        try
        {
            if (param == null) return false;

            ShowBusy("Saving changes to Fixed Asset.");

            // A zero id is caught here with its own message. A null id falls through to
            // ValidateRecord.
            if (param.CreditAccountId == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Invalid Credit Account number.", "Cannot save", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            if (param.DebitAccountId == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Invalid Debit Account number.", "Cannot save", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            if (!ValidateRecord(param))
            {
                WpfMessageBox.Show(WpfWindow,
                    "There is incorrect data in the current fixed asset. Please check the following fields: " +
                    _invalidFields + ".", "WelraBex",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                _invalidFields = "";
                HideBusy(false);
                return false;
            }

            if (!Validators.IsValidCode(param.Code))
            {
                WpfMessageBox.Show(WpfWindow,
                    "The Fixed Asset code contains an invalid character." + Environment.NewLine +
                    "Please make sure that the Fixed Asset code does not contain either an apostrophe (') or a double quote (\").",
                    "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            // Applies only to assets with posted depreciation whose service date was empty when
            // loaded. If either date is null, the lifted comparison is false and the check passes.
            if (param.DepAmount != 0 && param.DepAmount != null && param.ServiceDate < param.PurchaseDate &&
                param.CheckServiceDateOnSave)
            {
                WpfMessageBox.Show(WpfWindow,
                    "The Fixed Asset's in service date is before the purchase date." + Environment.NewLine +
                    "Please make sure the service date is on or after the purchase date.",
                    "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            var crAcct = _glAcctData?.GetGlAcctsFromId(param.CreditAccountId);
            var dbAcct = _glAcctData?.GetGlAcctsFromId(param.DebitAccountId);

            // Acct1 is the segment the funds table stores as FundNumber, so both accounts must
            // share that segment. Two null lookups compare equal and pass here, then fail the fund
            // existence checks.
            if (!string.Equals(crAcct?.Acct1, dbAcct?.Acct1, StringComparison.CurrentCulture))
            {
                WpfMessageBox.Show(WpfWindow,
                    "The Fixed Asset's credit and debit account are in different funds." + Environment.NewLine +
                    "Please make sure the accounts are in the same fund.",
                    "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            if (_fundsTable.Rows.FirstOrDefault(fd => string.Equals(fd.FundNumber, crAcct?.Acct1, StringComparison.CurrentCulture)) == null)
            {
                WpfMessageBox.Show(WpfWindow,
                    "The Fixed Asset's credit account fund does not exist." + Environment.NewLine +
                    "Please make sure the fund exists.",
                    "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            if (_fundsTable.Rows.FirstOrDefault(fd => string.Equals(fd.FundNumber, dbAcct?.Acct1, StringComparison.CurrentCulture)) == null)
            {
                WpfMessageBox.Show(WpfWindow,
                    "The Fixed Asset's debit account fund does not exist." + Environment.NewLine +
                    "Please make sure the fund exists.",
                    "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            var origCode = _fixedAssetsTable.GetColumnOriginalValue(param, "Code");
            // Runs only when the code differs from its loaded value. This includes new rows, whose
            // code was set after creation.
            if (!param.Code.Equals(origCode))
            {
                var dupKey = true;

                // Checks loaded rows first. Only when none clash is the database asked, so rows
                // not loaded are caught too.
                if (_fixedAssetsTable.Rows.FirstOrDefault(fd =>
                        fd.Code.Equals(param.Code) && fd.FixedAssId != param.FixedAssId) == null)
                {
                    var existingCode = await _fixedAssetsTable.PortalInterfaceCalls.ExecuteScalerAsync(
                        $"SELECT Code From FixedAss WHERE Code='{param.Code.Replace("'", "''")}'");
                    if (existingCode == null) dupKey = false;
                }

                if (dupKey)
                {
                    WpfMessageBox.Show(WpfWindow,
                        "There is already a Fixed Asset with the code " + param.Code + "." +
                        Environment.NewLine +
                        "Please make sure that the Fixed Asset code is unique.",
                        "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }

                if (!await ChangeItemCodeAsync(param.Code, origCode, param.IsNewRecord(),
                        "code", "ChangeFixedAssetCode", false))
                {
                    HideBusy(false);
                    return false;
                }

                // Finds the largest run of digits in the new code. Non-digits become spaces and
                // the pieces are parsed. "FA12B7" gives "12 7", so 12 is the largest. A run too
                // long for int fails TryParse, leaves 0 and is ignored.
                var highestVal = 0;
                var newNum = string.Empty;
                for (var i = 0; i < param.Code.Length; i++)
                    newNum += char.IsDigit(param.Code[i]) ? param.Code[i] : ' ';

                newNum = newNum.Trim();

                foreach (var n in newNum.Split(' '))
                {
                    if (string.IsNullOrEmpty(n)) continue;
                    int.TryParse(n, out var parsed);

                    if (parsed > highestVal) highestVal = parsed;
                }

                // Passes that number to the stored procedure that sets the FA control counter, so
                // later generated codes can take account of a code typed by hand.
                var sqlControlSetQuery =
                    $"DECLARE @return_value int EXEC @return_value = [SetNextSOEControlUpdateLocked] 'FA', {highestVal} SELECT 'Return Value'=@return_value";
                await WahooConnection.ExecuteScalerAsync<int?>(sqlControlSetQuery);
            }

            DataGridBeginUpdate();

            await _fixedAssetsTable.UpdateAsync(param);

            if (showSuccessMessage)
                await ShowSaveConfirmationAsync(WpfWindow,
                    "The changes made to this Fixed Asset have been saved successfully.",
                    "Changes saved successfully", MenuId.FixedAssets);
            var wasAdding = IsAdding;
            IsAdding = false;
            _holdPreviousRecord = null;

            // Reloading recomputes totals, account ids and the summary text, and marks the row
            // unchanged.
            await OnReloadRecordAsync(param);

            DataGridEndUpdate();
            // Closes the extra grid update that OnAddAsync opened for a new row.
            if (wasAdding) DataGridEndUpdate();

            // Applies the filter again so an asset that was just given a disposal date leaves the
            // filtered list.
            if (IsFiltered)
            {
                State = "Modify";
                await OnFilterAsync(true);
            }

            if (stayOnRecord) await SetCurrentItem(param);

            return true;
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue deleting the selected Fixed Asset.");

            WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected Fixed Asset. Please try again.",
                "Issue Deleting Fixed Asset",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            return false;
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// Acts only on a bool parameter. It rebuilds the grid source from that flag and, in Search or
    /// Modify state, reselects the same asset by id, falling back to the first record when the
    /// filter hides it. The base handler runs for every parameter type.
    /// </summary>
    public override async Task OnFilterAsync(object param)
    {
        if (param is bool value)
        {
            ShowBusy("Filtering Items");
            IsFiltered = value;

            var keepItem = CurrentItem;

            GridItemsSource = value
                ? _fixedAssetsTable.Rows.Where(wh => wh.DispDate == null).ToWahooObservableCollection()
                : _fixedAssetsTable.Rows;

            if (State is "Search" or "Modify")
            {
                if (GridItemsSource is SynchronizedObservableCollection<FixedAss> syncSource && keepItem != null)
                {
                    await SetCurrentItem(syncSource.FirstOrDefault(fd => fd.FixedAssId == keepItem.FixedAssId));
                    if (CurrentItem == null) await OnFirstAsync();
                    OnPropertyChanged(nameof(CurrentItem));
                }
            }

            HideBusy(false);
        }

        await base.OnFilterAsync(param);
    }

    /// <summary>
    /// Needs GL account data; without it the window closes at once. It configures all four tables,
    /// defaults the activity range to the fiscal year, loads everything, then selects the asset
    /// whose Code matches the passed string.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            if (_glAcctData == null)
            {
                WpfMessageBox.Show(WpfWindow,
                    " No GL Accts data found. Window unable to open.", "GL Accts Not Found", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                IsLoadedCompleted = true;
                WpfWindow.Close();
                return;
            }

            ShowBusy("Loading Window");

            RefreshUserSecurityRights(MenuId.FixedAssets);
            WahooTableConfiguration(_fixedAssetsTable);
            WahooTableConfiguration(FixedAssetsActivityList);
            WahooTableConfiguration(_depreciationTable);
            WahooTableConfiguration(_fundsTable);
            ActivityBeginDate = StaticData.SysFiscalYearStartDate;
            // The end date is one millisecond before the same day a year after the fiscal year
            // start, so the range covers exactly one year. With no start date, both ends are null.
            ActivityEndDate = StaticData.SysFiscalYearStartDate?.AddYears(1).AddMilliseconds(-1);
            State = "Search";
            await OnRefreshAsync();
            SetCurrentItemFromDelphiStringParameter(_fixedAssetsTable, passed?.ToString(), nameof(FixedAss.Code));
            SearchWindowOnTop();
            HideBusy(false);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Fixed Assets.");

            WpfMessageBox.Show(WpfWindow,
                "Unable to load Fixed Assets.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }
    #region Fields

    /// <summary>
    /// Optional. Every call uses ?., so a null logger skips logging.
    /// </summary>
    private readonly ILogger<FixedAssetsViewModel> _logger;
    private readonly GlAcctData _glAcctData;

    #endregion
    /// <summary>
    /// Chains to the parameterless constructor so the filter and button defaults apply, then stores
    /// the logger and GL data. Without this constructor _glAcctData stays null and OnLoadedAsync
    /// closes the window.
    /// </summary>
    public FixedAssetsViewModel(ILogger<FixedAssetsViewModel> logger, GlAcctData pglAcctData) : this()
    {
        _logger = logger;
        _glAcctData = pglAcctData;
    }

    #endregion
}
