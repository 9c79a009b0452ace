/*
 * Maintains yearly 1094-C summary records. A refresh reads every record plus the employee rows
 * whose Type is not 'Z', and the default-values command turns those employees into monthly head
 * counts on the current record. Adding keeps the previously selected record so a cancel can
 * restore it. The IsAdding flag blocks a second add and turns on the duplicate-year check at save
 * time. Deleting a saved row runs inside a Wahoo transaction that is rolled back and followed by a
 * reload on failure, while a row created only in memory is simply dropped from the table.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using System.Windows;
using WahooORM;
using CommunityToolkit.Mvvm.Input;


namespace WelraBex.Modules.HumanResources;

/// <summary>
/// Provides view model logic for managing data.
/// </summary>
public partial class Healthcare1094CInfoViewModel : CogMaintBaseViewModel<Healthcare1094CData>
{
    #region Properties
    /// <summary>
    /// Logger for this ViewModel.
    /// </summary>
    private readonly ILogger<Healthcare1094CInfoViewModel> _logger;

    /// <summary>
    /// Hold the table row of 1094 C data.
    /// </summary>
    private readonly WahooTable<Healthcare1094CData> _aca1094CDataTable = new ();

    /// <summary>
    /// Hold the table rows of the employees.
    /// </summary>
    private readonly WahooTable<PrFile> _employeeTable = new();

    /// <summary>
    /// Hold the previous 1094 C info record if we are currently adding one.
    /// </summary>
    private Healthcare1094CData _holdPreviousRecord;
    #endregion Properties

    #region Constructor
    /// <summary>
    /// Constructor used by the window to inject the logger.
    /// </summary>
    /// <param name="logger">Logger instance.</param>
    public Healthcare1094CInfoViewModel(ILogger<Healthcare1094CInfoViewModel> logger) : this()
    {
        _logger = logger;
    }

    /// <summary>
    /// Default constructor.
    /// </summary>
    public Healthcare1094CInfoViewModel()
    {
    }
    #endregion Constructor

    #region Commands
    /// <summary>Load the default values for the 1094 form.</summary>
    [RelayCommand]
    private void LoadDefaultValues()
    {
        // Without a selected record there is nowhere to write the counts, so the command does
        // nothing.
        if (CurrentItem == null)
        {
            return;
        }

        // ...and load the default values for the 12 month and the 12 total fields
        int[] totEmpHired = new int[12];
        int[] fTimeEmp = new int[12];
        // Each month is judged by its first day: for Year 2024, month index 1 checks every
        // employee against 1 Feb 2024.
        for (int month = 0; month < 12; month++)
        {
            totEmpHired[month] = 0;
            fTimeEmp[month] = 0;

            // CurrentItem.Year must be a valid DateTime year (1 to 9999), or this constructor
            // throws.
            DateTime monthDate = new(CurrentItem.Year, month + 1, 1);

            // Uses the employee rows loaded by OnRefreshAsync; before any refresh the table is
            // empty and every count stays zero.
            foreach (PrFile emp in _employeeTable.Rows)
            {
                DateTime? empTerminationDate = DateTime.Now;
                // The leaving date is the later of the termination and retirement dates, or
                // whichever one is set; when both are null it stays null and the employee counts
                // as still employed.
                if (emp.TerminationDate == null)
                {
                    empTerminationDate = emp.RetiredDate;
                }
                else if (emp.RetiredDate == null)
                {
                    empTerminationDate = emp.TerminationDate;
                }
                else
                {
                    // With both dates set, for example terminated 15 Mar and retired 30 Jun, the
                    // retirement date wins, so the employee is counted through June but not from 1
                    // Jul on.
                    empTerminationDate = emp.RetiredDate > emp.TerminationDate ?
                        emp.RetiredDate : emp.TerminationDate;
                }

                // An employee counts for a month when hired on or before its first day and not
                // gone by then; someone whose leaving date is exactly the 1st is left out, because
                // the leaving date must be strictly later.
                if (emp.DateOfHire <= monthDate && (empTerminationDate == null || empTerminationDate > monthDate))
                {
                    totEmpHired[month]++;
                    // Full-time is a subset of the total: only employees already counted for the
                    // month whose IsFullTime is true are added.
                    if (emp.IsFullTime == true)
                    {
                        fTimeEmp[month]++;
                    }
                }
            }
        }

        // ...and set the final data...defaulting some to True
        CurrentItem.FulltimeEmpCountJan = fTimeEmp [0];
        CurrentItem.FulltimeEmpCountFeb = fTimeEmp [1];
        CurrentItem.FulltimeEmpCountMar = fTimeEmp [2];
        CurrentItem.FulltimeEmpCountApr = fTimeEmp [3];
        CurrentItem.FulltimeEmpCountMay = fTimeEmp [4];
        CurrentItem.FulltimeEmpCountJun = fTimeEmp [5];
        CurrentItem.FulltimeEmpCountJul = fTimeEmp [6];
        CurrentItem.FulltimeEmpCountAug = fTimeEmp [7];
        CurrentItem.FulltimeEmpCountSep = fTimeEmp [8];
        CurrentItem.FulltimeEmpCountOct = fTimeEmp [9];
        CurrentItem.FulltimeEmpCountNov = fTimeEmp [10];
        CurrentItem.FulltimeEmpCountDec = fTimeEmp [11];

        // Array index 0 maps to January and index 11 to December; these assignments overwrite
        // whatever was already in the monthly count fields.
        CurrentItem.EmpCountJan = totEmpHired [0];
        CurrentItem.EmpCountFeb = totEmpHired [1];
        CurrentItem.EmpCountMar = totEmpHired [2];
        CurrentItem.EmpCountApr = totEmpHired [3];
        CurrentItem.EmpCountMay = totEmpHired [4];
        CurrentItem.EmpCountJun = totEmpHired [5];
        CurrentItem.EmpCountJul = totEmpHired [6];
        CurrentItem.EmpCountAug = totEmpHired [7];
        CurrentItem.EmpCountSep = totEmpHired [8];
        CurrentItem.EmpCountOct = totEmpHired [9];
        CurrentItem.EmpCountNov = totEmpHired [10];
        CurrentItem.EmpCountDec = totEmpHired [11];

        // Minimum essential coverage is set for every month regardless of the employee data.
        CurrentItem.MinEssentialCoverageJan = true;
        CurrentItem.MinEssentialCoverageFeb = true;
        CurrentItem.MinEssentialCoverageMar = true;
        CurrentItem.MinEssentialCoverageApr = true;
        CurrentItem.MinEssentialCoverageMay = true;
        CurrentItem.MinEssentialCoverageJun = true;
        CurrentItem.MinEssentialCoverageJul = true;
        CurrentItem.MinEssentialCoverageAug = true;
        CurrentItem.MinEssentialCoverageSep = true;
        CurrentItem.MinEssentialCoverageOct = true;
        CurrentItem.MinEssentialCoverageNov = true;
        CurrentItem.MinEssentialCoverageDec = true;

        // NumFormsFiled is the count of all loaded employee rows, including those not employed in
        // any month of the year, since the refresh query excludes only Type 'Z' rows.
        CurrentItem.NumFormsFiled = _employeeTable.Rows.Count;
    }
    #endregion Commands

    #region Methods
    /// <summary>
    /// Create a new 1094 C data record.
    /// </summary>
    /// <returns></returns>
    public override async Task OnAddAsync()
    {
        // Only one unsaved new record may exist at a time; a second add is refused with a warning.
        if (IsAdding)
        {
            WpfMessageBox.Show(WpfWindow, $"There is currently 1094 C Data being created. Please save the current entry before adding another new one.",
                $"Already adding 1094 C Data", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // The current record is held first so that a cancel can restore it through SetCurrentItem.
        _holdPreviousRecord = CurrentItem;

        State = "New";

        // If the pending-changes check on the held record returns true, the add stops before any
        // new row is created.
        if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
        {
            return;
        }
        // NewRow(true) creates the row in the table; only a row flagged NewByProgram switches the
        // model into adding mode and gets the current year as its default.
        CurrentItem = _aca1094CDataTable.NewRow(true);
        if (CurrentItem != null && CurrentItem.WahooModified.HasFlag(WahooRecordStatus.NewByProgram))
        {
            IsAdding = true;
            CurrentItem.Year = DateTime.Now.Year;
            OnPropertyChanged(nameof(CanChangeCode));
            
            // The status is assigned outright, so the row carries only NewByProgram whatever other
            // flags NewRow set.
            CurrentItem.WahooModified = WahooRecordStatus.NewByProgram;
        }

        await base.OnAddAsync();
    }

    /// <summary>Cancel adding and delete it.</summary>
    public override async Task OnCancelAddAsync(Healthcare1094CData param)
    {
        // A null record or a declined confirmation leaves everything unchanged.
        if (param == null || !await ShowCancelConfirmationAsync(WpfWindow,
            "Are you sure you want to cancel?",
            "WelraBex", MenuId.HumanResources1095))
        {
            return;
        }

        // The unsaved row's changes are undone in the table, then the record selected before the
        // add is made current again.
        UndoTableChanges(_aca1094CDataTable, param, true);
        await SetCurrentItem(_holdPreviousRecord);
        await base.OnCancelAddAsync(param);
    }

    /// <summary>Delete a row.</summary>
    public override async Task OnDeleteAsync(Healthcare1094CData param)
    {
        if (param != null)
        {
            // Busy is shown before the confirmation, so every exit path below, including the
            // catch, has to hide it.
            ShowBusy("Deleting record.");

            if (await ShowDeleteConfirmationAsync(WpfWindow,
                "Are you sure you want to delete the selected item?",
                "WelraBex", MenuId.HumanResources1095) == false)
            {
                HideBusy();
                return;
            }

            // A row created in memory was never written, so it is removed from the table without a
            // database transaction and the view moves to the first record.
            if (param.WahooModified.HasFlag(WahooRecordStatus.NewByProgram))
            {
                _aca1094CDataTable.DeleteRow(param);

                await OnFirstAsync();

                IsAdding = param.WahooModified.HasFlag(WahooRecordStatus.NewByProgram);
                HideBusy();
                return;
            }

            // A saved row with pending edits is refused with an error instead of being deleted.
            if (CheckIfWahooRecordHasPendingChanges(param))
            {
                HideBusy();

                WpfMessageBox.Show(WpfWindow, $"Unable to delete, the record you are deleting has been modified.",
                    $"Issue Deleting Record", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The grid position is kept so the selection lands on the same index after the row
            // disappears, or after the reload that follows a rollback.
            var holdIndex = GetDataGridIndex;

            // BeginTrans with id 0 opens a transaction; the returned id is used for the update and
            // then for the commit or the rollback.
            int transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.BeginTrans);

            try
            {
                _aca1094CDataTable.DeleteRow(param);

                // The table's connection is swapped for WahooConnection only around UpdateAsync,
                // so the delete runs on the connection that began the transaction; the previous
                // connection is put back afterwards.
                var oldConn = _aca1094CDataTable.PortalInterfaceCalls;

                _aca1094CDataTable.PortalInterfaceCalls = WahooConnection;

                await _aca1094CDataTable.UpdateAsync(transId);

                _aca1094CDataTable.PortalInterfaceCalls = oldConn;

                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.CommitTrans);

                this.State = "Search";

                SetDataGridIndex(holdIndex);

                HideBusy();

                IsAdding = false;

                await base.OnDeleteAsync(param);
            }
            catch (Exception err)
            {
                // On failure the transaction is rolled back and the rows are reread from the
                // database, so the grid again reflects what is stored, including the row whose
                // delete failed.
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.RollbackTrans);

                await OnRefreshAsync(false);

                SetDataGridIndex(holdIndex);

                HideBusy(true);

                _logger?.LogError(err, "There was an issue deleting the selected 1094 C Data.");

                WpfMessageBox.Show(WpfWindow, $"There was an issue deleting the selected 1094 C Data.",
                    $"Issue Deleting Record", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, 0, err);
            }
        }
    }

    /// <summary>Load the rows.</summary>
    public override async Task OnRefreshAsync(bool reload)
    {
        try
        {
            ShowBusy("Loading 1094 C Data.");

            // The year is captured before reloading so the same year's record can be selected
            // again from the fresh rows; a null year selects nothing.
            int? currentItemYear = CurrentItem?.Year;

            // Pending edits on the current record can stop the refresh before any data is reread.
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
            {
                HideBusy();
                return;
            }

            State = "Search";

            WahooTableConfiguration(_aca1094CDataTable);

            // Change notifications are suppressed while each table is filled and turned back on
            // afterwards, so bound views are not updated row by row.
            _aca1094CDataTable.Rows.SuppressChangeNotifications = true;

            await _aca1094CDataTable.PrepareWahooQueryAndReadResults($"select * from {Healthcare1094CData.TableName}");

            GridItemsSource = _aca1094CDataTable.Rows;

            _aca1094CDataTable.Rows.SuppressChangeNotifications = false;

            WahooTableConfiguration(_employeeTable);

            _employeeTable.Rows.SuppressChangeNotifications = true;

            // Employees with Type 'Z' are left out; this table feeds the counts in
            // LoadDefaultValues.
            await _employeeTable.PrepareWahooQueryAndReadResults($"Select * from PrFile where Type <> 'Z'");

            _employeeTable.Rows.SuppressChangeNotifications = false;

            // If no record has the remembered year, FirstOrDefault yields null and the current
            // item is cleared.
            await SetCurrentItem(_aca1094CDataTable.Rows.FirstOrDefault(fd => fd.Year == currentItemYear));

            // CanDeleteItem is raised again because the rows and the selection have just changed.
            OnPropertyChanged(nameof(CanDeleteItem));

            await base.OnRefreshAsync(false);

            HideBusy();
        }
        catch (Exception err)
        {
            HideBusy();

            _logger?.LogError(err, "There was an issue loading 1094 C Data.");

            WpfMessageBox.Show(WpfWindow, "There was an issue loading 1094 C Data.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, 0, err);
        }
    }

    /// <summary>Reload this record.</summary>
    public override async Task OnReloadRecordAsync(Healthcare1094CData param)
    {
        // A new record has nothing in the database to reread, so only saved records are refreshed.
        if (param == null || param.IsNewRecord())
        {
            return;
        }

        try
        {
            await _aca1094CDataTable.RefreshRow(param, $"select * from {Healthcare1094CData.TableName}");

            await base.OnReloadRecordAsync(param);
        }
        catch (WahooReadIndexNotFoundException)
        {
            // An index-not-found error means the record is no longer in the database, so it is
            // dropped from the local rows instead of being reported.
            _aca1094CDataTable.Rows.Remove(param);
        }
        catch (Exception err)
        {
            _logger?.LogError(err, "There was an issue reloading the 1094C record.");

            WpfMessageBox.Show(WpfWindow, "There was an issue reloading the 1094C record.",
                "Reload Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, 0, err);
        }
    }

    /// <summary>Save changes to the database.</summary>
    public override async Task<bool> OnSaveChangesAsync(Healthcare1094CData param, bool showSuccessMessage, bool stayOnRecord)
    {
        try
        {
            ShowBusy("Saving record.");

            // A null record is reported and returns false; busy is hidden first because the catch
            // below is not reached.
            if (param == null)
            {
                WpfMessageBox.Show(WpfWindow, "No item selected.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                HideBusy();
                return false;
            }

            // ...check if the year we are adding already exists
            int existingYear = await WahooConnection.ExecuteScalerAsync<int>($"Select Year from {Healthcare1094CData.TableName} where Year={param.Year}");

            // The scalar read looks up param.Year in the table; the check applies only while
            // adding, so saving edits to an existing year proceeds normally.
            if (IsAdding && existingYear == param.Year)
            {
                WpfMessageBox.Show(WpfWindow, "A record with the selected year already exists. Please modify this record instead of creating a new one.",
                    "Year Already Exists", MessageBoxButton.OK, MessageBoxImage.Warning);

                HideBusy();
                return false;
            }

            // After writing, the record is reread to match the stored values, and then adding mode
            // ends and the held previous record is released.
            await _aca1094CDataTable.UpdateAsync(param);

            await OnReloadRecordAsync(param);

            IsAdding = false;

            _holdPreviousRecord = null;

            // The confirmation dialog appears only when the caller asks for it; the base save
            // still runs either way.
            if (showSuccessMessage)
            {
                await ShowSaveConfirmationAsync(WpfWindow, "The changes have been saved successfully.",
                    "Changes saved successfully", MenuId.HumanResources1095);
            }

            await base.OnSaveChangesAsync(param, showSuccessMessage, stayOnRecord);

            HideBusy();
            return true;
        }
        catch (Exception err)
        {
            // Any failure in the lookup, update or reload ends here with false, and IsAdding keeps
            // its previous value.
            HideBusy(true);

            _logger?.LogError(err, "There was an issue saving the selected 1094 C Data.");

            WpfMessageBox.Show(WpfWindow, "There was an issue Saving the selected 1094 C Data.",
                "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, 0, err);

            return false;
        }
    }

    /// <summary>Load the window.</summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            // Base loading runs before the rights lookup and the data read. Exceptions from the
            // base call or the rights lookup are logged and shown below, while refresh errors are
            // handled inside OnRefreshAsync.
            await base.OnLoadedAsync(passed);

            // Grab basic security rights for the window based on the CogMenuId.
            RefreshUserSecurityRights(MenuId.HumanResources1095);
            await OnRefreshAsync(false);

            SearchWindowOnTop();
        }
        catch (Exception err)
        {
            _logger?.LogError(err, "Unable to load 1094 C Info.");

            WpfMessageBox.Show(WpfWindow, $"Unable to load 1094 C Info.",
                "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, 0, err);
        }
    }
    #endregion Methods
}
