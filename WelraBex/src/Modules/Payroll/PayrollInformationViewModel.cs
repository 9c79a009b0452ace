/*
 * Maintains payroll information records in a grid-and-detail window, reading payroll rows, bank
 * accounts and departments through WahooTable queries and writing adds, edits and deletes back
 * through the payroll table. OnLoadedAsync configures the tables and then calls OnRefreshAsync,
 * which fills the lookups, loads the grid and works out which rows are editable. OnAddAsync keeps
 * the record that was selected in _holdPreviousRecord, so that OnCancelAddAsync can return to it.
 * OnSaveChangesAsync fills _invalidFields through ValidateRecord, and OnDeleteAsync removes
 * existing records inside a server transaction. The Verify toolbar button opens the deduction
 * check only for calculated payrolls.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;
using CogUiFramework.Services;
using System.Windows.Media;
using CogUiFramework.CogUiBase.CogWindow;
using Microsoft.Extensions.Logging;

namespace WelraBex.Modules.Payroll
{
    public partial class PayrollInformationViewModel : CogMaintBaseViewModel<PayrollInfo>
    {
        /// <summary>
        /// Holds the record that was selected when an add began. OnCancelAddAsync selects it again
        /// and then clears it, and a successful save also clears it.
        /// </summary>
        private PayrollInfo _holdPreviousRecord;
        /// <summary>
        /// Stays null when the parameterless constructor is used on its own, which is why every
        /// logging call uses the null-conditional operator.
        /// </summary>
        private readonly ILogger<PayrollInformationViewModel> _logger;

        /// <summary>
        /// Creates new instance of the PayrollInformationViewModel class
        /// </summary>
        /// <param name="logger">Reference to the logger service</param>
        public PayrollInformationViewModel (ILogger<PayrollInformationViewModel> logger) : this()
        {
            // The this() chain runs the parameterless constructor first, so both construction
            // paths get the Verify toolbar button, and only this path supplies a logger.
            _logger = logger;
        }

        /// <summary>
        /// Rows from this table become GridItemsSource during refresh, and both save and delete
        /// write through it.
        /// </summary>
        readonly WahooTable<PayrollInfo> _payrollInfoTable = new WahooTable<PayrollInfo>();
        /// <summary>
        /// Exposed for combo bindings. Refresh puts a placeholder row with DeptNbr -1 at index 0
        /// whenever any departments were read.
        /// </summary>
        public WahooTable<Departments> DepartmentsTable { get; } = new WahooTable<Departments>();
        /// <summary>
        /// Read in full on every refresh with no filter, so closed accounts are listed too. Save
        /// rejects a closed account with its own server query.
        /// </summary>
        public WahooTable<BankAccountInfo> PayrollInfoPosPayBankAccountTable { get; } = new WahooTable<BankAccountInfo>();

        private string _invalidFields = string.Empty;
        

        /// <summary>
        /// Creates a new instance of the PayrollInformationViewModel
        /// </summary>
        public PayrollInformationViewModel()
        {
            // The icon comes from application resources, and the cast gives null if that resource
            // is not an ImageSource. Enabled starts as true, but OnCurrentItemChangedAsync
            // recomputes it whenever the selection changes.
            CustomMaintToolbarButtons = 
            [
                new()
                {
                    Icon = System.Windows.Application.Current.Resources["FilterIcon"] as System.Windows.Media.ImageSource,
                    Command = DoVerifyPrCalcDeductionsCommand,
                    LabelText = "Verify",
                    Enabled = true
                }
            ];
        }

        /// <summary>
        /// The toolkit's source generator creates DoVerifyPrCalcDeductionsCommand from this method,
        /// and the constructor binds the toolbar button to that command.
        /// </summary>
        [RelayCommand]
        private void DoVerifyPrCalcDeductions()
        {
            // Comparing with true means a null CurrentItem falls through to the warning, just as
            // an uncalculated payroll does.
            if(CurrentItem?.CalculatedFlag == true)
            {
                // Opens the dialog owned by this window and passes it the selected payroll's
                // PayrollID.
                GaltezaWindowService.CogShowDialog<VerifyPrCalcDeductionsWindow>(WpfWindow, CurrentItem.PayrollID);
            }
            else
            {
                WpfMessageBox.Show("Unable To Verify Payroll Calculation Deductions:" + Environment.NewLine + "The Current Payroll Is Not Calculated." + Environment.NewLine + "(Only Calculated Payrolls Can Be Verified).", "Verify Payroll Calculation Deductions", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Runs every check instead of stopping at the first failure, and joins each problem into
        /// _invalidFields. For a null param the result is "Payroll check date is missing,
        /// Description is missing, Bank account is missing": the date comparisons are skipped
        /// because the values are null, while the description and bank checks also treat null as
        /// missing.
        /// </summary>
        private bool ValidateRecord(PayrollInfo? param)
        {
            var isValid = true;
            // Cleared on every call so messages from an earlier save attempt do not pile up.
            _invalidFields = string.Empty;
            if (param is null)
            {
                _invalidFields += "Payroll check date is missing";
                isValid = false;
            }

            // This is a lifted comparison, so a null param gives false here. Only real dates on or
            // before the first day of 1900 fail.
            if (param?.PayDate <= new DateTime(1900, 1, 1))
            {
                // Each message gets a ", " prefix only when earlier messages exist. The save
                // dialog appends the final period after the joined list.
                if (_invalidFields != "")
                {
                    _invalidFields += ", Payroll check date must be greater than the min date";
                }
                else
                {
                    _invalidFields += "Payroll check date must be greater than the min date";
                }
                isValid = false;
            }

            if (param is not null)
            {
                // BeforeFiscalYear, BeforeLastReconciliation and Error all lead to the same
                // fiscal-year message, and any other result passes.
                var valid = StaticCode.ValidateEffDate(param.PayDate);
                if (valid is StaticCode.DateCheckResult.BeforeFiscalYear or
                    StaticCode.DateCheckResult.BeforeLastReconciliation or
                    StaticCode.DateCheckResult.Error)
                {
                    if (_invalidFields != "")
                    {
                        _invalidFields += ", Payroll check date must be in or after the current fiscal year";
                    }
                    else
                    {
                        _invalidFields += "Payroll check date must be in or after the current fiscal year";
                    }
                    isValid = false;
                }
            }
            var lowEarningsEffDate = param?.LowEarningsEffDate;
            var highEarningsEffDate = param?.HighEarningsEffDate;
            // The range is checked only when both dates are set, so a missing start or end date
            // passes. A start date later than the end date fails.
            if (lowEarningsEffDate.HasValue && highEarningsEffDate.HasValue && lowEarningsEffDate.Value > highEarningsEffDate.Value)
            {
                if (_invalidFields != "")
                {
                    _invalidFields += ", Pay period start date must not be after end date";
                }
                else
                {
                    _invalidFields += "Pay period start date must not be after end date";
                }
                isValid = false;
            }
            // IsNullOrEmpty rejects null and "", but a description made only of spaces passes.
            if (String.IsNullOrEmpty(param?.Description))
            {
                if (_invalidFields != "")
                {
                    _invalidFields += ", Description is missing";
                }
                else
                {
                    _invalidFields += "Description is missing";
                }
                isValid = false;
            }
            int? bankAccountId = param?.BankAccountId;
            // A null ID and any value below 1 count as missing. For example, 0 fails and 1 passes,
            // which also keeps the closed-account query in save from running with a null ID.
            if (!bankAccountId.HasValue || bankAccountId.Value < 1)
            {
                if (_invalidFields != "")
                {
                    _invalidFields += ", Bank account is missing";
                }
                else
                {
                    _invalidFields += "Bank account is missing";
                }
                isValid = false;
            }
            return isValid;
        }

        public override async Task OnAddAsync()
        {
            try
            {
                State = "New";
                // The previous record is stored before the pending-changes check. If that check
                // returns true, the add stops before any new row is created.
                _holdPreviousRecord = CurrentItem;
                if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
                {
                    return;
                }
                
                // This method has no matching DataGridEndUpdate. OnCancelAddAsync and
                // OnSaveChangesAsync make that call later.
                DataGridBeginUpdate();
                CurrentItem = _payrollInfoTable.NewRow(true);
                
                // Uses the same editability rule as refresh and reload: a row is editable only if
                // it is not calculated and the user has edit rights.
                CurrentItem.CanEdit = !CurrentItem.CalculatedFlag && UserCanEdit;
                // If the new row does not carry the Added flag, the method returns before IsAdding
                // is set, so the window never enters adding mode.
                if (CurrentItem?.WahooModified.HasFlag(WahooRecordStatus.Added) == false)
                {
                    return;
                }
                IsAdding = true;
                // Raised by hand so bindings re-read CanChangeCode after IsAdding changes.
                OnPropertyChanged("CanChangeCode");
                if (CurrentItem != null)
                {
                    // This assignment replaces any other status flags on the new row with Added
                    // alone.
                    CurrentItem.WahooModified = WahooRecordStatus.Added;
                }
            }
            catch (Exception err)
            {
                _logger?.LogError(err, "An error occurred while trying to create a new Payroll Information Item.");

                WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new Payroll Information Item. Please try again.",
                     "Unable To Create New Payroll Information Item", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None,
                     0, err);
            }
        }
        public override async Task OnCancelAddAsync(PayrollInfo? param)
        {
            // A null record, or a user who declines the confirmation, leaves both the row and the
            // selection untouched.
            if (param is null || !await ShowCancelConfirmationAsync(WpfWindow))
            {
                return;
            }

            try
            {
                // The row's table changes are undone before the grid update is closed and the held
                // record is selected again.
                UndoTableChanges(_payrollInfoTable, param);

                DataGridEndUpdate();
                await SetCurrentItem(_holdPreviousRecord);
                // Cleared so a later cancel cannot jump back to a stale record.
                _holdPreviousRecord = null;
                await base.OnCancelAddAsync(param);
            }
            catch (Exception err)
            {
                _logger?.LogError(err, "There was an issue with canceling the new Payroll Information Item.");

                WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new Payroll Information Item.",
                        "Cancel Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
            }
        }
        /// <summary>
        /// There are three paths. An unsaved new row is removed only locally, an existing row with
        /// pending edits is refused, and any other row is checked for usage and then deleted on the
        /// server in a transaction.
        /// </summary>
        public override async Task OnDeleteAsync(PayrollInfo? item)
        {
            if (item is null)
            {
                return;
            }

            try
            {
                // The busy indicator appears before the confirmation prompt, so every early return
                // below hides it first.
                ShowBusy("Deleting Payroll Information Item");
                if (!await ShowDeleteConfirmationAsync(WpfWindow))
                {
                    HideBusy();
                    return;
                }
                // A row that was only added locally has nothing on the server, so it is dropped
                // without a transaction. The first record is then selected, and IsAdding is
                // recomputed from that record.
                if (item.WahooModified.HasFlag(WahooRecordStatus.Added))
                {
                    _payrollInfoTable.DeleteRow(item);
                    await OnFirstAsync();
                    IsAdding = CurrentItem?.WahooModified.HasFlag(WahooRecordStatus.Added) == true;
                    HideBusy();
                    return;
                }
                // A modified existing record is not deleted, so unsaved edits are never thrown
                // away silently.
                if (CheckIfWahooRecordHasPendingChanges(item))
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow, "Unable to delete, the Payroll Information Item you are deleting has been modified.", "Issue Deleting Record", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                //'1. Data used will conflict with data integrity
                ShowBusy("Verifying the Payroll Information Item is not being used");
                int id = item.PayrollID;
                // The PayrollID is passed as a string together with DataTypesToVerify.PayrollInfo.
                // A true result ends the delete here without changing anything.
                bool itemIsInUse = await CheckIfItemExistsAsync(id.ToString(), DataTypesToVerify.PayrollInfo, WahooConnection, WpfWindow);
                if (itemIsInUse)
                {
                    HideBusy();
                    return;
                }

                //'Performing delete record on server
                var holdIndex = GetDataGridIndex;
                // Beginning with ID 0 returns the transaction ID that the update, the commit and
                // the rollback all use.
                var transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
                try
                {
                    _payrollInfoTable.DeleteRow(item);

                    // The table's connection is swapped to WahooConnection for the update so the
                    // delete runs on the connection that owns the transaction. The old connection
                    // is put back afterward.
                    var oldConn = _payrollInfoTable.PortalInterfaceCalls;
                    _payrollInfoTable.PortalInterfaceCalls = WahooConnection;
                    await _payrollInfoTable.UpdateAsync(transId);
                    _payrollInfoTable.PortalInterfaceCalls = oldConn;

                    await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.CommitTransaction);
                    //set back to the original index selection
                    SetDataGridIndex(holdIndex);
                    State = "Search";
                    IsAdding = false;
                }
                catch (Exception err)
                {
                    // After a rollback, the grid is reloaded from the server to bring back the row
                    // that DeleteRow removed locally.
                    await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.RollbackTransaction);
                    await OnRefreshAsync(false);
                    SetDataGridIndex(holdIndex);
                    HideBusy();
                    _logger?.LogError(err, "There was an issue deleting the selected Payroll Information Item.");

                    WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected Payroll Information Item. Please try again.",
                        "Issue Deleting Payroll Information Item", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
                }
            }
            catch (Exception err)
            {
                HideBusy(true);

                State = "Search";
                _logger?.LogError(err, "There was an issue deleting the selected Payroll Information Item.");

                WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected Payroll Information Item. Please try again.",
                        "Issue Deleting Payroll Information Item", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
            }
            finally
            {
                // The finally block runs on every path, including the early returns, so
                // HideBusy(true) always runs last, even after an earlier HideBusy call.
                HideBusy(true);
            }
        }

        public override async Task OnReloadRecordAsync(PayrollInfo? payrollinformation)
        {
            // Null records and records not yet saved have nothing to read back from the server, so
            // reload skips them.
            if (payrollinformation is null)
            {
                return;
            }

            if (payrollinformation.IsNewRecord())
            {
                return;
            }

            try
            {
                // The table name in the SQL comes from nameof(PayrollInfoCalculation), so renaming
                // that type changes the query. It is the same source that the grid refresh reads.
                await _payrollInfoTable.RefreshRow(payrollinformation, $"select * from [{nameof(PayrollInfoCalculation)}]");
                payrollinformation.CanEdit = !payrollinformation.CalculatedFlag && UserCanEdit;
                await base.OnReloadRecordAsync(payrollinformation);
            }
            catch (WahooReadIndexNotFoundException)
            {
                // If the row no longer exists on the server, it is dropped from the local rows
                // without showing a message.
                _payrollInfoTable.Rows.Remove(payrollinformation);
            }
            catch (Exception err)
            {
                State = "Search";
                _logger?.LogError(err, "There was an issue reloading the Payroll Information record.");

                WpfMessageBox.Show(WpfWindow, "There was an issue reloading the Payroll Information record.",
                        "Reload Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
            }
        }

        public override async Task OnRefreshAsync(bool reload)
        {
            try
            {
                ShowBusy("Loading Payroll Information");
                // Returning here still runs the finally block, so the busy indicator is hidden
                // even when the refresh is abandoned.
                if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                {
                    return;
                }

                // Only the ID survives the reload, because every row object is replaced. The
                // matching row is found again at the end.
                var currentItemId = CurrentItem?.PayrollID;
                CurrentItem = null;
                await base.OnRefreshAsync(reload);
                
                // Change notifications are suppressed during the bulk read and switched back on
                // afterward, as for each of the three tables.
                PayrollInfoPosPayBankAccountTable.Rows.SuppressChangeNotifications = true; // needed for syncfusion combo bindings
                await PayrollInfoPosPayBankAccountTable.PrepareWahooQueryAndReadResults("select * from BankAccountInfo");
                PayrollInfoPosPayBankAccountTable.Rows.SuppressChangeNotifications = false;

                DepartmentsTable.Rows.SuppressChangeNotifications = true; // needed for syncfusion combo bindings
                await DepartmentsTable.PrepareWahooQueryAndReadResults("select * from Departments");
                // The placeholder is marked NoChange and uses DeptNbr -1. It is inserted only when
                // departments exist, so an empty table gets no placeholder.
                var newrecord = new Departments { WahooModified = WahooRecordStatus.NoChange, DeptNbr = -1 };
                if (DepartmentsTable.Rows.Count > 0)
                {
                    DepartmentsTable.Rows.Insert(0, newrecord);
                }
                DepartmentsTable.Rows.SuppressChangeNotifications = false;

                GridItemsSource = _payrollInfoTable.Rows;
                DataGridBeginUpdate();
                _payrollInfoTable.Rows.SuppressChangeNotifications = true;
                // Rows come back with the highest PayrollID first.
                await _payrollInfoTable.PrepareWahooQueryAndReadResults($"select * from [{nameof(PayrollInfoCalculation)}] order by payrollId desc");
                _payrollInfoTable.Rows.SuppressChangeNotifications = false;
                foreach (var payrollinfo in _payrollInfoTable.Rows)
                {
                    // Calculated payrolls are read-only, and so is every row when the user lacks
                    // edit rights.
                    payrollinfo.CanEdit = !payrollinfo.CalculatedFlag && UserCanEdit;
                }
                
                DataGridEndUpdate();

                // PayrollID is compared with a nullable ID. When nothing was selected before, or
                // the row has vanished, FirstOrDefault gives null and no row is selected.
                await SetCurrentItem(_payrollInfoTable.Rows.FirstOrDefault(r => r.PayrollID == currentItemId));
            }
            catch (Exception err)
            {
                _logger?.LogError(err, "There was an issue with loading the Payroll Information table.");

                WpfMessageBox.Show(WpfWindow, "There was an issue with loading the Payroll Information table. Please try again.",
                    "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
                // A failed load is fatal to the window. The loaded state is marked complete before
                // the window closes.
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
            finally
            {
                HideBusy();
            }
        }

        /// <summary>
        /// Returns true only after UpdateAsync succeeds. The steps run in order: null and CanEdit
        /// checks, field validation, the closed-account check, the concurrent-calculation check,
        /// the write, a reload and an optional reselect.
        /// </summary>
        public override async Task<bool> OnSaveChangesAsync(PayrollInfo? saveRecord, bool showSuccessMessage, bool stayOnRecord)
        {
            try
            {
                if (saveRecord is null)
                {
                    return false;
                }

                // Non-editable records are refused silently, before the busy indicator is shown.
                if (!saveRecord.CanEdit)
                {
                    return false;
                }

                ShowBusy("Saving changes to Payroll Information Item");

                if (!ValidateRecord(saveRecord))
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow,
                        "There is incorrect data in the current payroll information entry. Please resolve the following problems: " + _invalidFields + ".",
                        "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                // The scalar query returns a value only when the chosen account exists and
                // IsClosed is 1. A null result means the account is open or was not found.
                if (await _payrollInfoTable.PortalInterfaceCalls.ExecuteScalerAsync($"select BankAccountInfoId from BankAccountInfo where BankAccountInfoId={saveRecord.BankAccountId} and IsClosed=1") is not null)
                {
                    HideBusy();
                    WpfMessageBox.Show(WpfWindow, "The Bank Account associated with the current Payroll Information Entry is closed. Please select a Bank Account that is not closed.",
                        "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                // Only saved records that are not yet calculated are checked. Any DedHist row for
                // this PayrollID means a calculation finished after the record was loaded, so the
                // save would overwrite calculated data.
                if (!saveRecord.WahooModified.HasFlag(WahooRecordStatus.Added) && saveRecord.CalculatedFlag == false)
                {
                    var dedHistTable = new WahooTable<DedHist>(await StaticData.CreateWahooConnection()) { UserId = StaticData.GaltezaUserId };
                    await dedHistTable.PrepareWahooQueryAndReadResults($"select top(1) PayrollID from {nameof(DedHist)} where PayrollId={saveRecord.PayrollID}");
                    if (dedHistTable.Rows.Count != 0)
                    {
                        WpfMessageBox.Show(WpfWindow, $"The payroll was calculated while you were working, we cannot save this record.", "Save Canceled", MessageBoxButton.OK, MessageBoxImage.Information);
                        // Reloading picks up the new CalculatedFlag and CanEdit before the first
                        // record is selected.
                        await OnReloadRecordAsync(saveRecord);
                        await OnFirstAsync();
                        HideBusy();
                        return false;
                    }
                }
                //save the changed data
                DataGridBeginUpdate();
                // This write goes through the table's own connection, without the explicit
                // transaction that delete uses.
                await _payrollInfoTable.UpdateAsync(saveRecord);
                if (showSuccessMessage)
                {
                    await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this Payroll have been saved successfully.", "Changes saved successfully");
                }
                // Adding mode and the held record are both cleared once the write succeeds, so a
                // later cancel has nothing to restore.
                IsAdding = false;
                _holdPreviousRecord = null;
                // Reloading brings back server-side values for the saved row.
                await OnReloadRecordAsync(saveRecord);
                DataGridEndUpdate();

                DataGridEndUpdate();

                if (stayOnRecord)
                {
                    await SetCurrentItem(saveRecord);
                }
                HideBusy();
                return true;
            }
            catch (Exception err)
            {
                // After any failure the state resets to Search and the method returns false.
                State = "Search";
                _logger?.LogError(err, "There was an issue with saving the changes made to the Payroll.");

                WpfMessageBox.Show(WpfWindow, "There was an issue with saving the changes made to the Payroll.",
                    "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
                HideBusy(true);
                return false;
            }
        }

        public override Task OnCurrentItemChangedAsync(PayrollInfo? oldValue, PayrollInfo? newValue)
        {
            if(CustomMaintToolbarButtons != null)
            {
                foreach (var button in CustomMaintToolbarButtons)
                {
                    // Every custom toolbar button is enabled only when the selected payroll is
                    // calculated. This mirrors the check in DoVerifyPrCalcDeductions.
                    button.Enabled = CurrentItem?.CalculatedFlag == true;
                }
            }
            

            return base.OnCurrentItemChangedAsync(oldValue, newValue);
        }

        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);

                // Security rights are refreshed before OnRefreshAsync computes each row's CanEdit
                // from UserCanEdit.
                RefreshUserSecurityRights(MenuId.Payroll);
                // All three tables are configured before any query runs against them.
                WahooTableConfiguration(_payrollInfoTable);
                WahooTableConfiguration(PayrollInfoPosPayBankAccountTable);
                WahooTableConfiguration(DepartmentsTable);
                State = "Search";
                await OnRefreshAsync(false);
                // The search window is brought to the front only after the grid has loaded.
                SearchWindowOnTop();                
            }
            catch (Exception err)
            {
                _logger?.LogError(err, "Unable to load Payroll Information.");

                WpfMessageBox.Show(WpfWindow, "Unable to load Payroll Information.",
                    "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
            }
        }
    }
}
