/*
 * Drives an employee maintenance screen over PrFile rows, with dependents, history, deduction
 * history and a photo for the selected employee. OnLoadedAsync configures the tables and calls
 * OnRefreshAsync, which loads the lookups and the sorted employee list, then filters the grid.
 * Selecting an employee runs OnCurrentItemChangedAsync, which calls OnReloadRecordAsync to rebuild
 * that employee's related tables and refill the shared _dedHistTable. Saving validates the
 * employee number, then writes the employee, dependents and history in one transaction and
 * reloads. Adding keeps the prior selection in _holdPreviousRecord, so that cancelling can return
 * to it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.Payroll;
using Syncfusion.Data.Extensions;
using WahooORM;
using static SharedCode.TransactionActionEnum;

namespace WelraBex.Modules.HumanResources
{
    public partial class EmployeeInfoViewModel : CogMaintBaseViewModel<PrFile>
    {
        #region Private Members

        // ReSharper disable once NotAccessedField.Local - Reserved for logging purposes
        private readonly ILogger<EmployeeInfoViewModel> _logger;
        /// <summary>
        /// Holds the deduction history rows of the selected employee. OnReloadRecordAsync refills
        /// it and clears it for a null or new record. Its row count decides
        /// CanChangeElectionWorkerFlag: any row at all locks the flag. OnLoadedAsync configures it
        /// before any query reads into it.
        /// </summary>
        private readonly WahooTable<DedHist> _dedHistTable = new();

        /// <summary>
        /// The Employee that was selected before a new Employee was added.
        /// </summary>
        private PrFile? _holdPreviousRecord;

        /// <summary>
        /// The data being managed by the Document Management window.
        /// </summary>
        private readonly DocumentDataForIpc _documentDataForIpc = new();

        /// <summary>
        /// The Employee Comp button definition.
        /// </summary>
        private readonly MaintToolbarButton _empCompButton;

        #endregion Private Members
        #region Constructor

        /// <summary>
        /// Chains to the parameterless constructor first, so the filter defaults and toolbar button
        /// exist before the logger is stored. When the parameterless constructor is used alone,
        /// _logger stays null, which is why every log call uses ?. here.
        /// </summary>
        public EmployeeInfoViewModel(ILogger<EmployeeInfoViewModel> logger) : this()
        {
            _logger = logger;
        }

        /// <summary>
        /// Property initializers such as TtocList have already run when this body starts, so
        /// TtocList2 can be built from TtocList below. The Comp button begins disabled until
        /// UpdateToolbarButtonStates sees rights and an employee number.
        /// </summary>
        public EmployeeInfoViewModel()
        {
            AllowFiltering = true;
            // The filter is the inverse of the user's show-inactive setting. For example, with
            // UsrShowInactiveItems false, IsFiltered becomes true and the grid lists only rows
            // whose ActiveStatus is "A".
            IsFiltered = !AppSettings.UsrShowInactiveItems;
            ShowDocManagementButton = StaticData.SysGaltezaDocumentsEnabled;

            // Default button states for Employee
            _empCompButton = new MaintToolbarButton
            {
                Icon = Application.Current.Resources["EmployeeCompIcon"] as ImageSource, 
                Command = EmpCompCommand, 
                LabelText = "Comp", 
                Enabled = false
            };
            // The button is held in _empCompButton as well as in this list, so
            // UpdateToolbarButtonStates can toggle its Enabled flag later without searching the
            // toolbar collection.
            CustomMaintToolbarButtons = [_empCompButton];

            // ToList builds a separate List over the same TtocOccupation items, so reordering or
            // filtering one list does not change the other. When TtocList is null, TtocList2 is
            // null as well.
            TtocList2 = TtocList?.ToList();
        }

        #endregion Constructor
        #region Property Setters
        [ObservableProperty]
        public partial bool IsSecondStateW4 { get; set; }

        /// <summary>
        /// The selected Dependent of the selected Employee.
        /// </summary>
        [ObservableProperty]
        public partial Depend? SelectedDependent { get; set; }

        /// <summary>
        /// Property that displays (indicates) if a picture is available for the Employee or not.
        /// </summary>
        [ObservableProperty]
        public partial bool HasImage { get; set; }

        /// <summary>
        /// True only when _dedHistTable has no rows and ElectionWorkerFlag is not already true. A
        /// null flag counts as false through GetValueOrDefault. It is recalculated in
        /// OnCurrentItemChangedAsync and again after each save.
        /// </summary>
        [ObservableProperty]
        public partial bool CanChangeElectionWorkerFlag { get; set; }

        /// <summary>
        /// The TTOC codes list.
        /// </summary>
        public List<TtocOccupation>? TtocList { get; } = LookupListRepository.LoadTtocCodes();

        /// <summary>
        /// The TTOC codes list copy.
        /// </summary>
        public List<TtocOccupation>? TtocList2 { get; }

        /// <summary>
        /// The Historical Effective Date property.
        /// </summary>
        [ObservableProperty]
        public partial DateTime? HistEffDate { get; set; } = null;

        /// <summary>
        /// The Historical Notes property.
        /// </summary>
        [ObservableProperty]
        public partial string? HistNotes { get; set; }

        /// <summary>
        /// The Departments list.
        /// </summary>
        public WahooTable<Departments> DepartmentsTable { get; } = new();

        /// <summary>
        /// The PRIncomeType list.
        /// </summary>
        public WahooTable<PRTypes> PrTypesTable { get; } = new();

        /// <summary>
        /// The PrFiles list.
        /// </summary>
        public WahooTable<PrFile> PrFileTable { get; } = new();
        
        /// <summary>
        /// Property that indicates if the user can access the Employee Compensation Package
        /// </summary>
        [ObservableProperty]
        public partial bool CanOpenCompPackage { get; set; }

        #endregion Property Setters
        #region Commands

        /// <summary>
        /// The new dependent exists only in memory until OnSaveChangesAsync validates it with
        /// ValidateDepend and writes DependentsList inside the save transaction.
        /// </summary>
        [RelayCommand]
        private void AddDependent()
        {
            if (!UserCanEdit)
            {
                return;
            }

            try
            {
                // DependentsList is built only by OnReloadRecordAsync or
                // OnCurrentItemChangedAsync. A blank EmpNbr is refused because each new dependent
                // is stamped with the employee number.
                if (CurrentItem?.DependentsList == null || string.IsNullOrEmpty(CurrentItem?.EmpNbr))
                {
                    WpfMessageBox.Show(WpfWindow!, "No Employee was selected to add a dependent to." + Environment.NewLine + 
                                                   "Please make sure that the employee number is entered.", 
                        "Cannot Add Dependent");
                    return;
                }

                // Only one unsaved dependent may exist at a time. If a new dependent row is still
                // pending and Add is pressed again, the user gets this message and no second row
                // is made.
                if (CurrentItem.DependentsList.Rows.Any(an => an.IsNewRecord()))
                {
                    WpfMessageBox.Show(WpfWindow!,
                        "Cannot add another dependent until the current dependent has been saved.", "Already Adding");
                    return;
                }

                SelectedDependent = CurrentItem.DependentsList.NewRow();
                SelectedDependent.EmpNbr = CurrentItem.EmpNbr;
                // Marking the row Added lets the pending-change check in
                // CheckIfWahooRecordHasPendingChanges see it through DependentsList.HasChanges,
                // and lets UpdateAsync insert it on save.
                SelectedDependent.WahooModified = WahooRecordStatus.Added;
                ((EmployeeInfoWindow)WpfWindow!).DependentsGrid.ExpandAndScrollToRecord(SelectedDependent);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue adding the new Dependent.");
                WpfMessageBox.Show(WpfWindow!, "There was an issue adding the new Dependent. Please try again.", 
                    "New Dependent Error", ex: ex);
            }
        }

        /// <summary>
        /// Asynchronous Command to clear the MyWork password of the selected Employee.
        /// </summary>
        [RelayCommand]
        private async Task ClearMyWorkPasswordAsync()
        {
            // With no selected employee the command does nothing and shows no message.
            if (CurrentItem == null)
            {
                return;
            }
            try
            {
                string holdGridItemCode = CurrentItem.EmpNbr;
                string confirmationMessage = $"Are you sure you want to clear the MyWork password for Employee Number {holdGridItemCode}?";
                // Reuses the delete confirmation dialog. Declining leaves the password untouched.
                if (!await ShowDeleteConfirmationAsync(WpfWindow!, confirmationMessage))
                {
                    return;
                }
                // Only the in-memory employee changes here. The cleared value reaches the database
                // when OnSaveChangesAsync writes the employee row.
                CurrentItem.Password = string.Empty;
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue clearing the user's password.");
                WpfMessageBox.Show(WpfWindow!, "There was an issue clearing the user's password.", 
                    "Can't Clear Password", ex: ex);
            }
        }

        /// <summary>
        /// Command to delete the selected dependent from the collection.
        /// </summary>
        [RelayCommand]
        private async Task DeleteDependentAsync(object param)
        {
            // Gated on delete rights rather than edit rights, and returns silently when they are
            // missing.
            if (!UserCanDelete)
            {
                return;
            }

            try
            {
                if (SelectedDependent == null || CurrentItem?.DependentsList == null)
                {
                    WpfMessageBox.Show(WpfWindow!, "No Dependent was selected to remove.", 
                        "Cannot Remove Dependent");
                    return;
                }

                if (!await ShowDeleteConfirmationAsync(WpfWindow!, "Are you sure you want to delete the selected dependent?"))
                {
                    return;
                }

                // The database delete happens later. OnSaveChangesAsync runs
                // DependentsList.UpdateAsync, just as OnDeleteAsync pairs DeleteRow with
                // UpdateAsync to persist an employee delete.
                CurrentItem.DependentsList.DeleteRow(SelectedDependent);
                // Selection moves to the last remaining dependent, or to null when the list is now
                // empty.
                SelectedDependent = CurrentItem.DependentsList.Rows.LastOrDefault();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue removing the Dependent.");
                WpfMessageBox.Show(WpfWindow!, "There was an issue removing the Dependent. Please try again.", 
                    "Remove Dependent Error", ex: ex);
            }
        }

        /// <summary>
        /// Asynchronous Command to delete an Employee History line.
        /// </summary>
        [RelayCommand]
        private async Task DeleteHistoryLineAsync(EmployeeHistory? selectedLine)
        {
            try
            {
                // The admin test comes from StaticData, not from the screen's UserCanDelete, so
                // history removal follows a separate rule from dependent removal.
                if (!StaticData.GaltezaUserIsAdmin)
                {
                    WpfMessageBox.Show(WpfWindow!, "User must be an admin to remove Employee History entries.",
                        "Unable to Remove History Entry");
                    return;
                }

                if (CurrentItem == null || selectedLine == null || CurrentItem.EmpHist == null)
                {
                    WpfMessageBox.Show(WpfWindow!, "No history entry selected to remove.",
                        "Unable to Remove History Entry");
                    return;
                }

                // Confirmation is skipped only for a new entry with no pending changes. An entry
                // just made by MakeHistEntry and left untouched is removed at once; a saved or
                // edited entry asks first.
                if ((selectedLine.HasPendingChanges() ||
                     !selectedLine.IsNewRecord()) &&
                    !await ShowDeleteConfirmationAsync(WpfWindow!, "Are you sure you want to delete the selected history entry?"))
                {
                    return;
                }

                // As with dependents, the removal is written to the database only by
                // EmpHist.UpdateAsync during the next save.
                CurrentItem.EmpHist.DeleteRow(selectedLine);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue removing the Employee History entry.");
                WpfMessageBox.Show(WpfWindow!, "There was an issue removing the Employee History entry.",
                    "Remove History Error");
            }
        }

        /// <summary>
        /// Copies the employee's current pay and job fields into a new history row, with the chosen
        /// effective date and notes. Nothing is written to the database until the next save.
        /// </summary>
        [RelayCommand]
        private void MakeHistEntry()
        {
            if (HistEffDate == null)
            {
                WpfMessageBox.Show(WpfWindow!, "Please select an Effective Date for the new History Entry.", 
                    "Missing Effective Date");
                return;
            }

            if (CurrentItem != null)
            {
                // A new employee already has an empty EmpHist from OnCurrentItemChangedAsync. This
                // branch covers any employee whose history table was never built.
                if (CurrentItem.EmpHist == null)
                {
                    CurrentItem.EmpHist = new WahooTable<EmployeeHistory>();
                    WahooTableConfiguration(CurrentItem.EmpHist);
                }

                var entryRow = CurrentItem.EmpHist.NewRow();
                // For an unsaved employee this PrFileId may not be final. OnSaveChangesAsync
                // copies param.PrFileId onto every new history row after the employee row is
                // written.
                entryRow.PrFileId = CurrentItem.PrFileId;
                // HistEffDate was checked for null above, so the entry takes the date the user
                // picked.
                entryRow.EffDate = HistEffDate ?? DateTime.Now;
                entryRow.Rate = CurrentItem.Rate;
                entryRow.JobDesc = CurrentItem.JobDesc;
                entryRow.DateOfHire = CurrentItem.DateOfHire;
                entryRow.TerminationDate = CurrentItem.TerminationDate;
                entryRow.DateOfLastRaise = CurrentItem.DateOfLastRaise;
                entryRow.DeptNbr = CurrentItem.DeptNbr;
                entryRow.LaborGrade = CurrentItem.LaborGrade;
                entryRow.JobClass = CurrentItem.JobClass;
                entryRow.BargUnit = CurrentItem.BargUnit;
                entryRow.Notes = HistNotes;
                entryRow.BillRate = CurrentItem.BillRate;
            }

            // The inputs are cleared even when no employee is selected, so the next entry starts
            // blank.
            HistEffDate = null;
            HistNotes = null;
        }

        [RelayCommand]
        private void EmpComp()
        {
            try
            {
                // CanOpenCompPackage is set once in OnLoadedAsync from the EmpPackage menu rights.
                // It is checked again here even though the toolbar button is disabled without it.
                if (!CanOpenCompPackage)
                {
                    WpfMessageBox.Show(WpfWindow!,
                        "You do not have permission to open Employee Compensation Package." + Environment.NewLine +
                        "Please contact your administrator.",
                        "Permission Denied", MessageBoxImage.Error);
                    return;
                }

                if (CurrentItem == null)
                {
                    WpfMessageBox.Show(WpfWindow!, "No Employee selected to setup.",
                        "Unable To Setup Employee");
                    return;
                }
                
                // Opens the compensation package window and passes the employee number as its
                // parameter.
                GaltezaWindowService.CogShowWindow<EmpCompPackageWindow>(null, CurrentItem?.EmpNbr);
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue loading Employee Compensation Package.");
                WpfMessageBox.Show(WpfWindow!, "There was an issue loading Employee Compensation Package.",
                    "Unable To Load Employee Compensation Package", ex: ex);
            }
        }

        #endregion Commands
        #region Public Methods

        /// <summary>
        /// Method to check if any changes have occurred to the WahooRecord passed.
        /// </summary>
        /// <param name="record">The WahooRecord being checked.</param>
        /// <returns> True if there are changes otherwise false.</returns>
        public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
        {
            // Extends the base check so that edits to dependents or history count as unsaved
            // changes on the employee. A single added dependent is enough to make this return
            // true, which OnDeleteAsync relies on to refuse a delete.
            if (base.CheckIfWahooRecordHasPendingChanges(record))
            {
                return true;
            }

            if (record is PrFile employee)
            {
                // Check if Dependents were changed.
                if (employee.DependentsList != null)
                {
                    if (employee.DependentsList.HasChanges())
                    {
                        return true;
                    }
                }

                // Check if Employee History were changed.
                if (employee.EmpHist != null)
                {
                    if (employee.EmpHist.HasChanges())
                    {
                        return true;
                    }
                }
            }
            // Also reached for records that are not PrFile, once the base check has found nothing.
            return false;
        }

        /// <summary>
        /// Asynchronous method to capture changes recorded by the user.
        /// </summary>
        /// <param name="param">The object to set pending changes for.</param>
        /// <param name="showSuccessMessage">Indicates if the success message is to be shown on screen or not.</param>
        /// <param name="stayOnRecord">Indicates that the current record is to remain on the screen after the save.</param>
        /// <returns> Returns true if the save is successful otherwise false.</returns>
        public override async Task<bool> OnSaveChangesAsync(PrFile param, bool showSuccessMessage = true, bool stayOnRecord = false)
        {
            try
            {
                // The finally block at the end calls HideBusy(true) on every path, including each
                // early return below.
                ShowBusy("Saving changes to Employee.");
                // Check for blank keys.
                if (string.IsNullOrEmpty(param?.EmpNbr))
                {
                    WpfMessageBox.Show(WpfWindow!, "The Employee number was not entered." + Environment.NewLine +
                                                   "Please make sure that the Employee number is entered.",
                        "Cannot save");
                    HideBusy();
                    return false;
                }
                // Per the message, an apostrophe or a double quote in the number makes it invalid,
                // so a number such as O'Neil is stopped here.
                if (!Validators.IsValidCode(param.EmpNbr))
                {
                    WpfMessageBox.Show(WpfWindow!, "The Employee number contains an invalid character." + Environment.NewLine +
                                                   "Please make sure that the Employee number does not contain either an apostrophe (') or a double quote (\").",
                        "Cannot save");
                    HideBusy();
                    return false;
                }

                // A null passcode is allowed; otherwise it must be exactly 4 characters. For
                // example, "123" and "12345" are both rejected.
                if (param.PassCode != null && param.PassCode.Length != 4)
                {
                    WpfMessageBox.Show(WpfWindow!, "The MyWork Passcode must be 4 characters.", "Cannot save");
                    HideBusy();
                    return false;
                }

                // Reads the EmpNbr value the table holds as original for this row. The duplicate
                // check and the code change below run only when the number differs from it.
                object? origCode = PrFileTable.GetColumnOriginalValue(param, "EmpNbr");

                if (!param.EmpNbr.Equals(origCode))
                {
                    // Check for duplicate key.
                    bool dupKey = true;
                    // Checks the loaded rows first, skipping this employee by PrFileId, then
                    // checks the database. dupKey stays true if either one finds a match. For
                    // example, renaming to E200 while an unloaded row E200 exists is caught by the
                    // query.
                    if (PrFileTable.Rows.FirstOrDefault(fd => fd.EmpNbr.Equals(param.EmpNbr) && fd.PrFileId != param.PrFileId) == null)
                    {
                        // Doubling each apostrophe keeps the number inside one SQL string literal.
                        // For example, O'Neil becomes 'O''Neil'.
                        if (await PrFileTable.PortalInterfaceCalls!.ExecuteScalerAsync(
                                "SELECT EmpNbr from PRFile WHERE EmpNbr='" + param.EmpNbr.Replace("'", "''") + "'") == null)
                        {
                            dupKey = false;
                        }
                    }

                    if (dupKey)
                    {
                        WpfMessageBox.Show(WpfWindow!, "There is already an Employee with the number " + param.EmpNbr  + "." +
                                                       Environment.NewLine +
                                                       "Please make sure that the Employee number is unique.",
                            "Cannot save");
                        HideBusy();
                        return false;
                    }

                    // Receives the new and original numbers and whether the row is new. A false
                    // result stops the save before any transaction is opened.
                    if (!await ChangeItemCodeAsync(param.EmpNbr, origCode, param.IsNewRecord(),
                            "employee number", "ChangeEmployeeNumber"))
                    {
                        HideBusy();
                        return false;
                    }
                }

                // Every exit from here on calls DataGridEndUpdate, to match this call.
                DataGridBeginUpdate();
                // Called with no action, TransactionMaintAsync yields a transaction id. Passing
                // transId to each update makes the employee, dependents and history commit or roll
                // back together.
                int transId = await WahooConnection!.TransactionMaintAsync();
                Debug.Assert(WahooConnection != null, nameof(WahooConnection) + " != null");
                try
                {
                    await PrFileTable.UpdateAsync(param, transId);

                    // Insert and/or update dependents
                    if (param.DependentsList?.Rows != null)
                    {
                        foreach (var dependent in param.DependentsList.Rows)
                        {
                            // Only new or changed dependents are validated. ValidateDepend shows
                            // its own message, and the rollback also undoes the employee row
                            // already written above.
                            if ((dependent.IsNewRecord() || dependent.HasPendingChanges()) 
                                && ValidateDepend(dependent) == false)
                            {
                                await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.TransactionRollback);
                                DataGridEndUpdate();
                                return false;
                            }
                        }
                        await param.DependentsList.UpdateAsync(transId);
                    }

                    //Insert
                    if (param.EmpHist?.Rows != null)
                    {
                        // New history rows, including those made by MakeHistEntry, take PrFileId
                        // after the employee row is written. A brand-new employee's rows therefore
                        // carry whatever id the employee holds at that point.
                        var blankRows = param.EmpHist.Rows
                            .Where(rw => rw.IsNewRecord())
                            .ToList();

                        if (blankRows is { Count: > 0 })
                        {
                            foreach (var blankRow in blankRows)
                            {
                                blankRow.PrFileId = param.PrFileId;
                            }
                        }
                        await param.EmpHist.UpdateAsync(transId);
                    }

                    await WahooConnection!.TransactionMaintAsync(transId, TransactionCommit);
                }
                catch (Exception err)
                {
                    // Undoes every write made under transId, so no partial employee save stays in
                    // the database.
                    await WahooConnection!.TransactionMaintAsync(transId, TransactionRollback);
                    DataGridEndUpdate();
                    HideBusy(true);
                    _logger?.LogError(err, "There was an issue with saving the changes made to the Employee.");
                    WpfMessageBox.Show(WpfWindow!,
                        "There was an issue with saving the changes made to the Employee. Please try again.",
                        "Save Error", ex: err);
                    return false;
                }

                if (showSuccessMessage)
                {
                    await ShowSaveConfirmationAsync(WpfWindow!,
                        "The changes made to this Employee have been saved successfully.");
                }

                // Clearing _holdPreviousRecord means a later cancel can no longer return to the
                // employee that was selected before the add.
                IsAdding = false;
                _holdPreviousRecord = null;
                // Re-reads the saved employee and rebuilds its dependents, history and deduction
                // history from the database, so the tables edited in memory are replaced.
                await OnReloadRecordAsync(param);
                DataGridEndUpdate();
                DataGridEndUpdate();
                // While filtering, the state is set to Modify so OnFilterAsync re-selects this
                // employee by PrFileId. If the save made the employee inactive, that lookup finds
                // nothing and the selection becomes null.
                if (IsFiltered)
                {
                    State = "Modify";
                    await OnFilterAsync(true);
                }

                if (stayOnRecord)
                {
                    await SetCurrentItem(param);
                }
                UpdateToolbarButtonStates();
                // Recomputed after the reload because OnReloadRecordAsync refilled _dedHistTable.
                CanChangeElectionWorkerFlag = _dedHistTable.Rows.Count <= 0 && param.ElectionWorkerFlag.GetValueOrDefault() != true;
                await base.OnSaveChangesAsync(param, showSuccessMessage, stayOnRecord);
                return true;
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue with saving the changes made to the Employee.");
                WpfMessageBox.Show(WpfWindow!,
                    "There was an issue with saving the changes made to the Employee. Please try again.",
                    "Save Error", ex: ex);
                return false;
            }
            finally { HideBusy(true); }
        }

        /// <summary>
        /// When the check on the previous record returns true, the add stops with State already set
        /// to "New".
        /// </summary>
        public override async Task OnAddAsync()
        {
            try
            {
                State = "New";
                _holdPreviousRecord = CurrentItem;
                if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
                {
                    return;
                }

                {
                    // This is matched by DataGridEndUpdate in OnCancelAddAsync or
                    // OnSaveChangesAsync, not within this method.
                    DataGridBeginUpdate();

                    // New employees start part-time and active, so they show up in the filtered
                    // grid, which keeps only ActiveStatus "A".
                    var newEmployee = PrFileTable.NewRow();
                    newEmployee.IsFullTime = false;
                    newEmployee.ActiveStatus = "A";
                    CurrentItem = newEmployee;
                    
                    // This returns only when CurrentItem is set and is not a new record. A null
                    // CurrentItem makes the comparison false, so the add continues.
                    if (CurrentItem?.IsNewRecord() == false)
                    {
                        return;
                    }

                    IsAdding = true;
                    if ((WpfWindow as EmployeeInfoWindow)! is { } employeeInfoWindow)
                    {
                        employeeInfoWindow.TabMenu.SelectedIndex = 0;
                    }
                    // Raised by hand so bindings on CanChangeCode re-read it now that IsAdding is
                    // true.
                    OnPropertyChanged(nameof(CanChangeCode));
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "An error occurred while trying to create a new Employee.");
                WpfMessageBox.Show(WpfWindow!,
                    "An error occurred while trying to create a new Employee. Please try again.",
                    "Unable To Create New Employee", ex: ex);
            }
        }

        public override async Task OnCancelAddAsync(PrFile param)
        {
            try
            {
                // A null param returns before the dialog is shown.
                if (param == null ||
                    !await ShowCancelConfirmationAsync(WpfWindow!, "Are you sure you want to cancel?"))
                {
                    return;
                }
                // Reverts the new employee row in PrFileTable.
                UndoTableChanges(PrFileTable, param);
                if (param.DependentsList != null)
                {
                    foreach (var dependent in param.DependentsList.Rows)
                    {
                        // Every dependent is set to Updated, the status the load paths give to
                        // unchanged rows, so a dependent left Added no longer shows as a pending
                        // insert.
                        dependent.WahooModified = WahooRecordStatus.Updated;
                    }
                }
                // Closes the grid update opened by OnAddAsync.
                DataGridEndUpdate();
                // Returns to the employee that was selected before the add; this may be null if
                // none was.
                await SetCurrentItem(_holdPreviousRecord);
                _holdPreviousRecord = null;
                State = "Search";
                if ((WpfWindow as EmployeeInfoWindow)! is { } employeeInfoWindow)
                {
                    employeeInfoWindow.TabMenu.SelectedIndex = 0;
                }
                await base.OnCancelAddAsync(param);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with canceling the new Employee.");
                WpfMessageBox.Show(WpfWindow!,
                    "There was an issue with canceling the new Employee.",
                    "Cancel Error", ex: ex);
            }
        }
        /// <summary>
        /// Asynchronous method to handle the changing of the CurrentItem property.
        /// NOTE:  It is the responsibility of the client to generate the CurrentItemChanged event.
        /// </summary>
        public override async Task OnCurrentItemChangedAsync(PrFile? oldValue, PrFile? newValue)
        {
            try
            {
                ShowBusy("Loading Employee.");
                // The history entry inputs belong to the previous employee, so they are cleared
                // before the new one loads.
                HistEffDate = null;
                HistNotes = null;
                // Drops the previous employee's picture. OnReloadRecordAsync reads it again from
                // Graphics the next time that employee is selected.
                if(oldValue != null) oldValue.Image = null;
                
                if (newValue != null)
                {
                    // Set up relations
                    await OnReloadRecordAsync(newValue);

                    // Reset SelectedDependent
                    if (newValue.IsNewRecord())
                    {
                        // Set default values
                        newValue.DependentsList = new WahooTable<Depend>();
                        WahooTableConfiguration(newValue.DependentsList);
                        // A SequenceNbr of -1 is used so that no stored dependent is pulled into
                        // the new employee's list, leaving SelectedDependent null below.
                        await newValue.DependentsList.PrepareWahooQueryOnly("SELECT * FROM Depend WHERE SequenceNbr = -1");
                        SelectedDependent = newValue.DependentsList.Rows.LastOrDefault();

                        newValue.EmpHist = new WahooTable<EmployeeHistory>();
                        WahooTableConfiguration(newValue.EmpHist);
                        // PrFileId -1 likewise keeps any stored history out of the new employee's
                        // history table.
                        await newValue.EmpHist.PrepareWahooQueryOnly("SELECT * FROM EmployeeHistory WHERE PrFileId = -1");
                    }

                    // Image
                    HasImage = newValue.Image != null;

                    // Election Worker Flag
                    CanChangeElectionWorkerFlag = _dedHistTable.Rows.Count <= 0 && newValue.ElectionWorkerFlag.GetValueOrDefault() != true;
                    
                    IsDocAvailable = await CheckIfDocumentExists("PR", DocumentRefTypes.PrFile, newValue.PrFileId);
                }
                UpdateToolbarButtonStates();

                await base.OnCurrentItemChangedAsync(oldValue, newValue);
                HideBusy();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with loading the Employee.");
                WpfMessageBox.Show(WpfWindow!,
                    "There was an issue with loading the Employee.",
                    "Load Error", ex: ex);
                HideBusy(true);
            }
        }
        
        /// <summary>
        /// Command to call and display the document management window.
        /// </summary>
        public override async Task OnDocManagementAsync()
        {
            // Document rights come from the PayrollDocuments menu, separate from this screen's
            // rights. The edit and delete flags are passed on to the document window.
            if (CurrentItem != null)
            {
                try
                {
                    bool userCanEdit;
                    bool userCanDelete;
                    var canOpenDocuments = SecurityRepository.GetUserSecurityRightsForMenuItem(out userCanEdit, out userCanDelete, MenuId.PayrollDocuments);

                    if (!canOpenDocuments)
                    {
                        WpfMessageBox.Show(WpfWindow!,
                            "You do not have permission to open Document Management for Payroll." + Environment.NewLine +
                            "Please contact your administrator.", "Permission Denied",
                            MessageBoxImage.Error);
                        return;
                    }

                    ShowBusy("Loading Document Management");
                    // Set before the call, so the screen marks documents available once the window
                    // has been asked to open.
                    IsDocAvailable = true;

                    // Setup and transfer data
                    _documentDataForIpc.RefType1 = (byte)DocumentRefTypes.PrFile;
                    // CurrentItem was checked above, so the 0 fallback is not expected here.
                    _documentDataForIpc.RefInt1 = CurrentItem?.PrFileId ?? 0;
                    _documentDataForIpc.Soe = "PR";
                    _documentDataForIpc.UserCanEdit = userCanEdit;
                    _documentDataForIpc.UserCanDelete = userCanDelete;
                    _documentDataForIpc.Command = DocumentCommands.LoadFiles;
                    await SendCallIpcToDocumentWindow(_documentDataForIpc);
                    await base.OnDocManagementAsync();
                    HideBusy();
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "There was an issue with loading Document Management.");
                    WpfMessageBox.Show(WpfWindow!,
                        "There was an issue with loading Document Management.",
                        "Load Error", ex: ex);
                    HideBusy(true);
                }
            }
            else
            {
                WpfMessageBox.Show(WpfWindow!, "No Employee was selected.", 
                    "No Employee Selected");
            }
        }

    
        /// <summary>
        /// Asynchronous OnDelete method for the Command OnDeleteCommand.  Deletes the Employee record.
        /// This method overrides the base CogMaintBaseViewModel.OnDelete
        /// </summary>
        public override async Task OnDeleteAsync(PrFile param)
        {
            // A null param returns before ShowBusy, so no busy indicator is left showing.
            if (param == null)
                return;
            try
            {
                ShowBusy("Deleting Employee.");
                // A new, unsaved employee never reached the database, so it is only removed from
                // the table and the first row is selected. IsAdding then follows whatever row is
                // now current.
                if (param.IsNewRecord())
                {
                    PrFileTable.DeleteRow(param);
                    await OnFirstAsync();
                    IsAdding = CurrentItem?.IsNewRecord() ?? false;
                    HideBusy();
                    return;
                }

                // The base check plus any change to dependents or history blocks the delete, so
                // unsaved work is never thrown away by a delete.
                if (CheckIfWahooRecordHasPendingChanges(param))
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow!, "Unable to delete, the Employee you are deleting has been modified.",
                        "Issue Deleting Employee");
                    return;
                }

                ShowBusy("Verifying the Employee is not being used");
                // Any reference in one of the seven checked tables blocks the delete, including
                // the employee's own dependents or history.
                if (await LocalCheckIfItemExistsAsync(param))
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow!,
                        "The Employee cannot be deleted because it is currently being referenced in other records.",
                        "Employee in use");
                    return;
                }

                // Confirm the delete in the MessageBox.
                if (await ShowDeleteConfirmationAsync(WpfWindow!, "Are you sure you want to delete the selected item?"))
                {
                    // The grid index is saved so that, after the refilter, the selection returns
                    // to the same position, where the following row now sits.
                    var holdIndex = GetDataGridIndex;
                    int transId = await WahooConnection!.TransactionMaintAsync();
                    try
                    {
                        PrFileTable.DeleteRow(param);
                        var oldConn = PrFileTable.PortalInterfaceCalls;
                        // The table's connection is swapped to WahooConnection, which owns
                        // transId, for this update, and the previous one is put back afterwards.
                        PrFileTable.PortalInterfaceCalls = WahooConnection;
                        await PrFileTable.UpdateAsync(transId);
                        PrFileTable.PortalInterfaceCalls = oldConn;
                        await WahooConnection!.TransactionMaintAsync(transId, TransactionCommit);
                        // Rebuilds the grid source so the deleted row no longer appears, keeping
                        // the current filter setting.
                        await OnFilterAsync(IsFiltered);
                        SetDataGridIndex(holdIndex);
                        State = "Search";
                        IsAdding = false;
                    }
                    catch (Exception err)
                    {
                        await WahooConnection!.TransactionMaintAsync(transId, TransactionRollback);
                        // Reloads all employees so that the row removed by DeleteRow comes back
                        // into the grid.
                        await OnRefreshAsync(false);
                        SetDataGridIndex(holdIndex);
                        HideBusy();
                        _logger?.LogError(err, "There was an issue deleting the selected Employee.");
                        WpfMessageBox.Show(WpfWindow!, 
                            "There was an issue deleting the selected Employee. Please try again.",
                            "Issue Deleting Employee", ex: err);
                    }
                }

                // Runs whether the user confirmed the delete or declined it.
                await base.OnDeleteAsync(param);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with deleting this Employee.");
                WpfMessageBox.Show(WpfWindow!,
                    "There was an issue with deleting this Employee. Please try again.",
                    "Deletion Error", ex: ex);
            }
            finally { HideBusy(true); }
        }

        /// <summary>
        /// Checks DedHist, GLTrans (payroll entries only), BankHist, Depend, EmployeeHistory,
        /// PrBanks and PrDeds, in that order, and returns true at the first table with a row. TOP 1
        /// limits each read to a single row. For example, an employee with only one dependent
        /// passes the first three tables and returns true at Depend.
        /// </summary>
        private async Task<bool> LocalCheckIfItemExistsAsync(PrFile param)
        {
            string checkifused_query;
            // A null EmpNbr interpolates as nothing, so each query compares against ''.
            var empNbr = param.EmpNbr?.Replace("'", "''");

            // DedHist
            using (var dedHistTable = new WahooTable<DedHist>())
            {
                WahooTableConfiguration(dedHistTable);
                checkifused_query = $"SELECT TOP 1 DedCode FROM {nameof(DedHist)} WHERE EmpNbr = '{empNbr}'";
                await dedHistTable.PrepareWahooQueryAndReadResults(checkifused_query);
                if (dedHistTable.Rows.Count > 0)
                {
                    return true;
                }

                // GLTrans
                using (var glTransTable = new WahooTable<GLTrans>())
                {
                    WahooTableConfiguration(glTransTable);
                    checkifused_query =
                        $"SELECT TOP 1 TransactionId FROM {nameof(GLTrans)} WHERE SOE = 'PR' AND EmpNbr = '{empNbr}'";
                    await glTransTable.PrepareWahooQueryAndReadResults(checkifused_query);
                    if (glTransTable.Rows.Count > 0)
                    {
                        return true;
                    }

                    // BankHist
                    using (var bankHistTable = new WahooTable<BankHist>())
                    {
                        WahooTableConfiguration(bankHistTable);
                        checkifused_query = $"SELECT TOP 1 BankCode FROM {nameof(BankHist)} WHERE EmpNbr = '{empNbr}'";
                        await bankHistTable.PrepareWahooQueryAndReadResults(checkifused_query);
                        if (bankHistTable.Rows.Count > 0)
                        {
                            return true;
                        }

                        // Depend
                        using (var depTable = new WahooTable<Depend>())
                        {
                            WahooTableConfiguration(depTable);
                            checkifused_query = $"SELECT TOP 1 SequenceNbr FROM {nameof(Depend)} WHERE EmpNbr = '{empNbr}'";
                            await depTable.PrepareWahooQueryAndReadResults(checkifused_query);
                            if (depTable.Rows.Count > 0)
                            {
                                return true;
                            }

                            // EmployeeHistory
                            using (var empHistTable = new WahooTable<EmployeeHistory>())
                            {
                                WahooTableConfiguration(empHistTable);
                                // History is linked by PrFileId rather than by employee number, so
                                // the id goes into the query unquoted.
                                checkifused_query = $"SELECT TOP 1 EmpHistId FROM {nameof(EmployeeHistory)} WHERE PrFileId = {param.PrFileId}";
                                await empHistTable.PrepareWahooQueryAndReadResults(checkifused_query);
                                if (empHistTable.Rows.Count > 0)
                                {
                                    return true;
                                }

                                // PrBanks
                                using (var prBanksTable = new WahooTable<PrBanks>())
                                {
                                    WahooTableConfiguration(prBanksTable);
                                    checkifused_query = $"SELECT TOP 1 BankCode FROM {nameof(PrBanks)} WHERE EmpNbr = '{empNbr}'";
                                    await prBanksTable.PrepareWahooQueryAndReadResults(checkifused_query);
                                    if (prBanksTable.Rows.Count > 0)
                                    {
                                        return true;
                                    }

                                    // PrDeds
                                    using (var prDedsTable = new WahooTable<PrDeds>())
                                    {
                                        WahooTableConfiguration(prDedsTable);
                                        checkifused_query = $"SELECT TOP 1 DedCode FROM {nameof(PrDeds)} WHERE EmpNbr = '{empNbr}'";
                                        await prDedsTable.PrepareWahooQueryAndReadResults(checkifused_query);
                                        // PrDeds is the last table checked, so its result is the
                                        // answer when every earlier table was empty.
                                        return prDedsTable.Rows.Count > 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Custom method to refresh the row in the search window so that the search description is set again 
        /// to make sure that its displaying the most up to date information.
        /// </summary>
        /// <param name="param">The PrFile Employee to be refreshed.</param>
        public override async Task OnReloadRecordAsync(PrFile? param)
        {
            try
            { 
                // For a null or new record there is nothing stored to read, so only the shared
                // deduction history is emptied. The related tables for a new employee are built in
                // OnCurrentItemChangedAsync.
                if (param == null || param.IsNewRecord())
                {
                    _dedHistTable.Rows.Clear();
                    return;
                }

                // Re-reads this employee's stored values into param through the same query
                // PrFileTable was loaded with.
                await PrFileTable.RefreshRow(param, "select * from PrFile");
                param.IsFullTime ??= false; // So Search grid will not appear to be modified.
                param.WahooModified = WahooRecordStatus.Updated;

                // Query to find the dependents.
                var dependentSqlStatement = $"SELECT * FROM {nameof(Depend)}" +
                                            $" WHERE EmpNbr='{param.EmpNbr?.Replace("'", "''")}'";
                // Set up relations
                param.DependentsList = new WahooTable<Depend>();
                WahooTableConfiguration(param.DependentsList);
                // A new table is built on each reload, so unsaved dependent edits in the old table
                // are discarded.
                await param.DependentsList.PrepareWahooQueryAndReadResults(dependentSqlStatement);

                SelectedDependent = param.DependentsList.Rows.LastOrDefault();

                // Query to set up the employee history related table
                var empHistStatement =
                    $"SELECT * FROM {nameof(EmployeeHistory)} WHERE PrFileId = {param.PrFileId} ORDER BY EntryDate DESC";
                param.EmpHist = new WahooTable<EmployeeHistory>();
                WahooTableConfiguration(param.EmpHist);
                await param.EmpHist.PrepareWahooQueryAndReadResults(empHistStatement);

                // Retrieve stored Deductions History information for the selected employee
                var dedHistStatement = $"SELECT * FROM {nameof(DedHist)} WHERE EmpNbr ='{param.EmpNbr?.Replace("'", "''")}'";
                // Refills the shared table with this employee's deductions. Its row count then
                // controls CanChangeElectionWorkerFlag.
                await _dedHistTable.PrepareWahooQueryAndReadResults(dedHistStatement);

                var imageId = param.ImageID;
                // Retrieve information for the employee photo from the Graphics Table
                if (imageId > 0)
                {
                    using var graphicsTable = new WahooTable<Graphics>();
                    WahooTableConfiguration(graphicsTable);
                    await graphicsTable.PrepareWahooQueryAndReadResults(
                        $"SELECT * FROM {nameof(Graphics)} WHERE GraphicId = {param.ImageID}");
                    if (graphicsTable.Rows.Count != 0)
                    {                    
                        param.Image = graphicsTable.Rows.FirstOrDefault()?.Graphic;
                        // Raised on CurrentItem because the photo is set on the employee object,
                        // so bindings re-read it.
                        OnPropertyChanged(nameof(CurrentItem));
                    }
                }
                await base.OnReloadRecordAsync(param);
            }
            catch (WahooReadIndexNotFoundException)
            {
                // When the row can no longer be read, it is dropped from PrFileTable and no
                // message is shown.
                PrFileTable.Rows.Remove(param);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue reloading the Employee record.");
                WpfMessageBox.Show(WpfWindow!,
                    "There was an issue reloading the Employee record.",
                    "Reload Error", ex: ex);
            }
        }

        /// <summary>
        /// Asynchronous Filter method for the Command OnFilterCommand.
        /// This method overrides the base CogMaintBaseViewModel.OnFilter
        /// </summary>
        /// <param name="param">Indicates if the user is filtering the grid or not.</param>
        public override async Task OnFilterAsync(object param)
        {
            // Only a bool parameter changes the grid. Any other value goes straight to the base
            // method.
            if (param is bool filter)
            {
                ShowBusy("Filtering Items");
                IsFiltered = filter;
                var keepItem = CurrentItem;
                // Filtering builds a new collection of active rows; unfiltered uses
                // PrFileTable.Rows itself.
                GridItemsSource = filter ? PrFileTable.Rows.Where(wh => wh.ActiveStatus == "A").ToWahooObservableCollection() : PrFileTable.Rows;

                // The selection is restored only in the Search or Modify state, so a new record
                // being added is not replaced. If the kept employee is not in the filtered rows,
                // the lookup gives null and the selection is cleared.
                if (State is "Search" or "Modify" && GridItemsSource is SynchronizedObservableCollection<PrFile> gridItems && keepItem is not null)
                {
                    await SetCurrentItem(gridItems.FirstOrDefault(fd => fd.PrFileId == keepItem.PrFileId));
                }

                HideBusy();
            }
            await base.OnFilterAsync(param);
        }
        /// <summary>
        /// Method to refresh the people grid and, if reload is set, the selected person.
        /// </summary>
        /// <param name="reload">Boolean indicating whether to reload the selected person.</param>
        public override async Task OnRefreshAsync(bool reload)
        {
            try
            {
                ShowBusy("Loading Employees.");
                // Holds the PrFileId, not a grid position. When nothing is selected it is null, no
                // row matches, and nothing is re-selected.
                var currentItemIndex = CurrentItem?.PrFileId;
                // When this check returns true the refresh stops, and the finally block hides the
                // busy indicator.
                if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                {
                    return;
                }

                await base.OnRefreshAsync(reload);

                // Since code below generates current item changed event
                CurrentItem = null;
                // Change notifications stay off while each table loads and gets its blank item,
                // then are turned back on.
                DepartmentsTable.Rows.SuppressChangeNotifications = true;
                await DepartmentsTable.PrepareWahooQueryAndReadResults("SELECT * FROM Departments");
                AddBlankItemToCollection(DepartmentsTable.Rows);
                DepartmentsTable.Rows.SuppressChangeNotifications = false;

                PrTypesTable.Rows.SuppressChangeNotifications = true;
                await PrTypesTable.PrepareWahooQueryAndReadResults("SELECT * FROM PRTypes");
                AddBlankItemToCollection(PrTypesTable.Rows);
                PrTypesTable.Rows.SuppressChangeNotifications = false;

                PrFileTable.Rows.SuppressChangeNotifications = true;
                await PrFileTable.PrepareWahooQueryAndReadResults("select * from PrFile");
                // Sorts with EmployeeNumberCompare before the grid source is built, so both the
                // filtered and the unfiltered views keep that order.
                PrFileTable.Rows.Sort(st => st, new EmployeeNumberCompare());

                // Resets the filter from the user setting on every refresh, discarding any filter
                // toggled since.
                IsFiltered= !AppSettings.UsrShowInactiveItems;
                GridItemsSource = IsFiltered  ? PrFileTable.Rows.Where(wh => wh.ActiveStatus == "A").ToWahooObservableCollection() : PrFileTable.Rows;

                // Set WahooModified to not modified
                foreach (var row in PrFileTable.Rows)
                {
                    row.IsFullTime ??= false; // So Search grid will not appear to be modified.
                    // Marks every loaded row as unchanged, so the grid shows no rows as modified
                    // right after loading.
                    row.WahooModified = WahooRecordStatus.Updated;
                }
                PrFileTable.Rows.SuppressChangeNotifications = false;

                // Selects the same employee again by PrFileId, or null if that employee is gone.
                await SetCurrentItem(PrFileTable.Rows.FirstOrDefault(fd => fd.PrFileId == currentItemIndex));
                OnPropertyChanged(nameof(CanDeleteItem));
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue with loading Employees.");
                WpfMessageBox.Show(WpfWindow!, "There was an issue with loading Employees. Please try again.",
                    "Load Error", ex: ex);
                // Loading is marked complete before the window closes after a failed load.
                IsLoadedCompleted = true;
                WpfWindow!.Close();
            }
            finally
            {
                HideBusy(true);
            }
        }

    /// <summary>
    /// Method to call the routines that initialize the maint screen on a OnLoaded event.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.HR_EmployeeInformation);

            bool userCanEdit;
            bool userCanDelete;

            // Only the open right is used; the edit and delete outputs for the package menu are
            // not read.
            var canOpenCompPackage = SecurityRepository.GetUserSecurityRightsForMenuItem(out userCanEdit, out userCanDelete, MenuId.EmpPackage);
            CanOpenCompPackage = canOpenCompPackage;

            // All four tables are configured before OnRefreshAsync and OnReloadRecordAsync query
            // through them.
            WahooTableConfiguration(DepartmentsTable);
            WahooTableConfiguration(PrTypesTable);
            WahooTableConfiguration(PrFileTable);
            WahooTableConfiguration(_dedHistTable);

            // Set before the refresh so that OnFilterAsync can restore the selection in the Search
            // state.
            State = "Search";
            await OnRefreshAsync(false);
            // Selects the employee whose EmpNbr matches the passed value, when one is given.
            SetCurrentItemFromDelphiStringParameter(PrFileTable, passed?.ToString(), nameof(PrFile.EmpNbr));
            SearchWindowOnTop();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Employees.");
            WpfMessageBox.Show(WpfWindow!, "Unable to load Employees.",
                "Load Error", ex: ex);
        }
    }
    #endregion Public Methods
    #region Private Methods
    private void UpdateToolbarButtonStates()
    {
        // Needs both the package right and a non-empty number. A new employee with no number yet
        // keeps the button disabled. Called after each selection change and save.
        _empCompButton.Enabled = CanOpenCompPackage && !string.IsNullOrEmpty(CurrentItem?.EmpNbr);
    }

    /// <summary>
    /// Returns false at the first rule that fails, after showing its message. A null field passes
    /// every length check, because ?.Length on null compared with &gt; gives false.
    /// </summary>
    private bool ValidateDepend(Depend param)
    {
        // At least one name is needed: a dependent with only a last name passes, but both names
        // empty fails.
        if (string.IsNullOrEmpty(param.FirstName) && string.IsNullOrEmpty(param.LastName))
        {
            WpfMessageBox.Show(WpfWindow!, "Dependent must have a first or a last name entered.", "Dependent Validation");
            return false;
        }
        if (param.FirstName?.Length > 25)
        {
            WpfMessageBox.Show(WpfWindow!, "Dependent's first names may not exceed 25 characters.", "Dependent Validation");
            return false;
        }
        if (param.LastName?.Length > 30)
        {
            WpfMessageBox.Show(WpfWindow!, "Dependent's last names may not exceed 30 characters.", "Dependent Validation");
            return false;
        }
        if (param.MI?.Length > 1)
        {
            WpfMessageBox.Show(WpfWindow!, "Dependent's Middle Initial may not exceed 1 character.", "Dependent Validation");
            return false;
        }
        if (param.Sex?.Length > 1)
        {
            WpfMessageBox.Show(WpfWindow!, "Dependent's Sex may not exceed 1 character.", "Dependent Validation");
            return false;
        }
        if (param.Relationship?.Length > 25)
        {
            WpfMessageBox.Show(WpfWindow!, "Dependent's Relationship may not exceed 25 characters.", "Dependent Validation");
            return false;
        }
        // The limit is 11 characters, so an 11-character value passes and a 12-character value
        // fails.
        if (param.SSN?.Length > 11)
        {
            WpfMessageBox.Show(WpfWindow!, "Dependent's SSN may not exceed 11 characters.", "Dependent Validation");
            return false;
        }
        return true;
    }
    #endregion Private Methods
}
}
