/*
 * Maintains deduction type records in a maintenance grid. It loads every DedTypes row, every
 * MissionSquarePlan row and the address list, can narrow the grid to active rows, and handles
 * adding, cancelling, deleting, reloading and saving a record. The add flow keeps the previously
 * selected record so that a cancel can return to it. Saving runs a chain of checks and stops at
 * the first failure with a warning, returning false. OnLoadedAsync configures both tables before
 * the first refresh, and the refresh and filter steps depend on that order.
 */
using System.Windows;
using CogUiFramework.CogUiBase;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using Syncfusion.SfSkinManager;
using WahooORM;
using WpfMessageBox = CogUiFramework.CogUiBase.WpfMessageBox;

namespace WelraBex.Modules.Payroll;

public partial class DeductionsViewModel : CogMaintBaseViewModel<DedTypes> {
    /// <summary>
    /// Record that was current before OnAddAsync began. OnCancelAddAsync selects it again and
    /// clears it, and a successful save also clears it.
    /// </summary>
    private DedTypes _holdPreviousRecord;
    private readonly ILogger<DeductionsViewModel> _logger;
    /// <summary>
    /// Backing table for the grid. GridItemsSource is either its Rows collection itself or an
    /// active-only collection built from those rows.
    /// </summary>
    private readonly WahooTable<DedTypes> _dedTypesTable = new();
    /// <summary>
    /// Refilled with every MissionSquarePlan row on each refresh and exposed for binding.
    /// </summary>
    public WahooTable<MissionSquarePlan> MissionPlansTable { get; } = new();
    /// <summary>
    /// Five titles for the default parameters of the current record's calc type, filled by
    /// GetDefaultParamTitles. A save that changes the calc type copies them into PRParam1Title
    /// through PRParam5Title.
    /// </summary>
    [ObservableProperty] private string[] _defaultParamTitles = new string[5];
    
    public AddressViewModel AddressVm { get; } = new();

    /// <summary>
    /// With this constructor _logger stays null, and every logging call uses ?. so logging is
    /// skipped.
    /// </summary>
    public DeductionsViewModel() { }
    
    public DeductionsViewModel(ILogger<DeductionsViewModel> logger) : this() { 
        _logger = logger;
        AllowFiltering = true;
        // The grid shows only active records unless the user setting asks to show inactive items.
        IsFiltered = !AppSettings.UsrShowInactiveItems;
    }

    /// <summary>
    /// Only checks that a code is present, and a null record also fails. Character and uniqueness
    /// checks come later in OnSaveChangesAsync.
    /// </summary>
    private static bool ValidateRecord(DedTypes param) {
        return !string.IsNullOrEmpty(param?.DedCode);
    }

    public override async Task OnAddAsync() {
        try {
            State = "New";
            _holdPreviousRecord = CurrentItem;
            // If the current record still has pending changes, the add stops here before a new row
            // is created.
            if(await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord)) return;
            DataGridBeginUpdate();
            CurrentItem = _dedTypesTable.NewRow(true);
            // The defaults below are applied only when NewRow returned a record flagged as new.
            if (!(((WahooRecord) CurrentItem)?.WahooModified.HasFlag(WahooRecordStatus.IsNewRecord) ?? false)) return;
            OnPropertyChanged(nameof(CanChangeCode));
            // A new deduction starts with calc type 6, every flag off and ActiveStatus A.
            CurrentItem.CalcType = 6;
            CurrentItem.DeferredCompFlag = false;
            CurrentItem.ExemptFlag = false;
            CurrentItem.IncludeBenefitEarnings = false;
            CurrentItem.MersLoanPaymentFlag = false;
            CurrentItem.MissionSquareLoanFlag = false;
            CurrentItem.ActiveStatus = "A";
            IsAdding = true;
            // Replaces the whole flag value with IsNewRecord alone after the default assignments
            // above.
            CurrentItem.WahooModified = WahooRecordStatus.IsNewRecord;
        } catch (Exception ex) {
            _logger?.LogError(ex, "An error occurred while trying to create a new Deduction.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new Deduction. Please try again.", "Unable To Create New Deduction", MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
    }
    public override async Task OnCancelAddAsync(DedTypes param) {
        // Nothing happens for a null record or when the user declines the confirmation.
        if (param == null || (!await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", "WelraBex", MenuId.Deductions))) return;

        try {
            // Undoes the new row in the table and ends the grid update begun in OnAddAsync, then
            // selects the held record again.
            UndoTableChanges(_dedTypesTable, param, true);
            DataGridEndUpdate();
            await SetCurrentItem(_holdPreviousRecord);
            _holdPreviousRecord = null;
            await base.OnCancelAddAsync(param);
        } catch (Exception ex) {
            _logger?.LogError(ex, "There was an issue with canceling the new Deduction.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new Deduction.", "Cancel Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
    }
    
    public override async Task OnCurrentItemChangedAsync(DedTypes oldValue, DedTypes newValue) {
        // The base handler runs first. The titles are then rebuilt for the newly selected record.
        await base.OnCurrentItemChangedAsync(oldValue, newValue);
        if (newValue != null) {
            GetDefaultParamTitles(newValue);
        }
    }
    
    /// <summary>
    /// A null CalcType counts as 0. Calc type 1 looks up titles under the fixed name Post2020, calc
    /// type 3 uses the record's W2TaxID, and any other type passes null. For example, CalcType 3
    /// with W2TaxID X looks up (3, X). If the lookup returns null, all five titles become null.
    /// </summary>
    public void GetDefaultParamTitles(DedTypes ded) {
        var calcType = ded.CalcType ?? 0;
        var paramName = calcType switch {
            1 => "Post2020",
            3 => ded.W2TaxID,
            _ => null
        };
        var defaultParameters = DefaultParameterTitles.GetDefaultDeductionTitles(calcType, paramName);
        // A new five-entry array is assigned, so the generated property raises a change
        // notification.
        DefaultParamTitles = [
            defaultParameters?.Param1Title, defaultParameters?.Param2Title, defaultParameters?.Param3Title,
            defaultParameters?.Param4Title, defaultParameters?.Param5Title
        ];
    }
    
    public override async Task OnDeleteAsync(DedTypes item) {
        if (item == null) return;
        
        try {
            ShowBusy("Deleting Deduction.");
            if (!await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", 
                    "WelraBex",  MenuId.Deductions)) {
                HideBusy(false);
                return;
            } 
            // A record that was never saved is only removed from the table in memory, with no
            // transaction. The first record then becomes current.
            if (item.IsNewRecord()) {
                _dedTypesTable.DeleteRow(item);
                await OnFirstAsync();
                // IsAdding stays on only if the record now current is itself new.
                IsAdding = ((WahooRecord)CurrentItem)?.IsNewRecord() ?? false;
                HideBusy(false);
                return;
            }

            // A saved record with unsaved edits is not deleted.
            if (CheckIfWahooRecordHasPendingChanges(item)) {
                HideBusy(false);
                WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to delete, the Deduction you are deleting has been modified.", "Issue Deleting Deduction", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            
            ShowBusy("Verifying the Deduction is not being used");
            // Blocks the delete while the code is still in use. The check shows its own message.
            if (await CheckIfItemExistsAsync(item.DedCode, DataTypesToVerify.DedTypes, WahooConnection, WpfWindow, showMessage: true)) {
                HideBusy(false);
                return;
            }             
            // The grid position is kept so the selection can return to the same index after the
            // list is rebuilt or reloaded.
            var holdIndex = GetDataGridIndex;            
            var transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
            try {
                _dedTypesTable.DeleteRow(item);
                // The table's connection is switched to WahooConnection only for UpdateAsync. This
                // way the delete is written through the connection that began the transaction, and
                // the old connection is then put back.
                var oldConn = _dedTypesTable.PortalInterfaceCalls;
                _dedTypesTable.PortalInterfaceCalls = WahooConnection;
                await _dedTypesTable.UpdateAsync(transId);
                _dedTypesTable.PortalInterfaceCalls = oldConn;
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
                // Rebuilds the grid source with the current filter so the deleted row no longer
                // appears.
                await OnFilterAsync(IsFiltered);
                SetDataGridIndex(holdIndex);            
                State = "Search";
                IsAdding = false;
            } catch (Exception err) {
                // On failure the transaction is rolled back and the table is reloaded from the
                // database before the position is restored.
                await WahooConnection.TransactionMaintAsync(transId, 
                    TransactionActionEnum.Rollback);
                await OnRefreshAsync(false);
                SetDataGridIndex(holdIndex);
                HideBusy(false);
                _logger?.LogError(err, "There was an issue deleting the selected Deduction.");
                WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected Deduction. Please try again.", "Issue Deleting Deduction", MessageBoxButton.OK, MessageBoxImage.Error, err);
            }           
        } catch (Exception ex) {
            _logger?.LogError(ex, "Could not delete the selected Deduction.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Could not delete the selected Deduction.", "Deletion Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
        } finally { HideBusy(); }
    }
    
    public override async Task OnFilterAsync(object param) {
        // Only a bool argument changes the filter. Any other value goes straight to the base
        // method.
        if (param is bool isFiltered) {
            ShowBusy("Filtering Items");
            IsFiltered = isFiltered;            
            var keepItem = CurrentItem;
            // When filtered, the source is a new collection of rows whose ActiveStatus is A. When
            // unfiltered, it is the table's own Rows.
            GridItemsSource = isFiltered
                ? _dedTypesTable.Rows.Where(wh => wh.ActiveStatus == "A").ToWahooObservableCollection()
                : _dedTypesTable.Rows;
            
            // Reselects the same record by DedTypesId in the new source. If that record was
            // filtered out, the first record is selected instead.
            if (GridItemsSource is SynchronizedObservableCollection<DedTypes> synCollection && keepItem != null) {
                await SetCurrentItem(synCollection.FirstOrDefault(fd => fd.DedTypesId == keepItem.DedTypesId));
                if (CurrentItem == null) await OnFirstAsync();
            }                  
            HideBusy(false);
        }
        await base.OnFilterAsync(param);
    }

    public override async Task OnRefreshAsync(bool reload) {        
        try {
            ShowBusy("Loading Deductions");
            // A record with pending changes cancels the refresh, and the finally block still hides
            // the busy indicator.
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem)) return;
            await base.OnRefreshAsync(reload);
            // The id is captured before CurrentItem is cleared so the same record can be selected
            // after the reload. If that record no longer exists, FirstOrDefault yields null.
            var currentItemId = CurrentItem?.DedTypesId;
            CurrentItem = null;
            IsFiltered = !AppSettings.UsrShowInactiveItems;            
            DataGridBeginUpdate();           
            // Change notifications are suppressed while the query fills Rows and are turned back
            // on afterwards.
            _dedTypesTable.Rows.SuppressChangeNotifications = true;
            await _dedTypesTable.PrepareWahooQueryAndReadResults("select * from DedTypes ORDER BY DedCode");
            _dedTypesTable.Rows.SuppressChangeNotifications = false;
            GridItemsSource = IsFiltered ? _dedTypesTable.Rows.Where(wh => wh.ActiveStatus == "A").ToWahooObservableCollection() : _dedTypesTable.Rows;
            await AddressVm.OnLoadedAsync(Tuple.Create(0, -1));            
            MissionPlansTable.Rows.SuppressChangeNotifications = true;
            await MissionPlansTable.PrepareWahooQueryAndReadResults("select * from MissionSquarePlan");
            MissionPlansTable.Rows.SuppressChangeNotifications = false;
            
            // Adds a blank entry to the address rows. When any rows exist, the row at index 0 then
            // gets an empty AddressCode.
            AddBlankItemToCollection<Address>(AddressVm.AddressTable.Rows);            
            if (AddressVm.AddressTable.Rows.Count != 0) AddressVm.AddressTable.Rows[0].AddressCode = string.Empty;
            DataGridEndUpdate();            
            await SetCurrentItem(_dedTypesTable.Rows.FirstOrDefault(r => r.DedTypesId == currentItemId));            
        } catch (Exception ex) {
            HideBusy();
            _logger?.LogError(ex, "There was an issue with loading the Deduction Types table.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue with loading the Deduction Types table. Please try again.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
        } finally {
            HideBusy();
        }
    }
    
    public override async Task OnReloadRecordAsync(DedTypes param) {
        // Null or unsaved records have nothing in the database to reload.
        if (param == null || param.IsNewRecord()) return;
        try {
            await _dedTypesTable.RefreshRow(param, "select * from DedTypes");
            await base.OnReloadRecordAsync(param);
        } catch (WahooReadIndexNotFoundException) {
            _dedTypesTable.Rows.Remove(param);            
        } catch (Exception ex) {
            _logger?.LogError(ex, "There was an issue reloading the Deduction record.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue reloading the Deduction record.", "Reload Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
    }

    /// <summary>
    /// Returns true only when every check passes and the update completes. Each failed check shows
    /// a warning, hides the busy indicator and returns false without writing.
    /// </summary>
    public override async Task<bool> OnSaveChangesAsync(DedTypes param, bool showSuccessMessage, bool stayOnRecord) {        
        try {
            ShowBusy("Saving Deduction Type.");
            if (param == null) {
                WpfMessageBox.WpfMessageBox.Show(WpfWindow, "The Deduction record is null. Please make sure the Deduction record is selected.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            if (!ValidateRecord(param)) {
                WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"The Deduction code was not entered.{Environment.NewLine}" +
                                                            $"Please make sure that the Deduction code is entered.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            if (!Validators.IsValidCode(param.DedCode)) {
                WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"The Deduction code contains an invalid character.{Environment.NewLine}" +
                                                            $"Please make sure that the Deduction code does not contain either an apostrophe (') or a double quote (\").", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            // The uniqueness and rename steps run only when DedCode differs from its original
            // column value.
            var origCode = _dedTypesTable.GetColumnOriginalValue(param, nameof(param.DedCode));
            if (!param.DedCode.Equals(origCode)) {
                var dupKey = true;                
                // The code counts as a duplicate if another row in memory has it, or failing that,
                // if the database query returns a value. Apostrophes are doubled so the code stays
                // inside the SQL string literal.
                if (_dedTypesTable.Rows.FirstOrDefault(fd => fd.DedCode.Equals(param.DedCode) && fd.DedTypesId != param.DedTypesId) == null) {                    
                    if (await _dedTypesTable.PortalInterfaceCalls.ExecuteScalerAsync($"select DedCode from DedTypes where DedCode='{param.DedCode.Replace("'", "''")}'") == null) {
                        dupKey = false;
                    }                    
                }
                if (dupKey) {
                    WpfMessageBox.WpfMessageBox.Show(WpfWindow, $"There is already a Deduction with the code {param.DedCode}.{Environment.NewLine}" +
                                                                $"Please make sure that the Deduction code is unique.", "Duplicate deduction code", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }
                // The rename is applied with the original code, and a false result stops the save.
                if (!await ChangeItemCodeAsync(param.DedCode, origCode, param.IsNewRecord(), "code", "ChangeDeductionCode")) {
                    HideBusy(false);
                    return false;
                }
            }

            // Calc type 39 requires ExemptFlag, and a null flag counts as false.
            if (param.CalcType == 39 && !param.ExemptFlag.GetValueOrDefault()) {
                WpfMessageBox.WpfMessageBox.Show(WpfWindow, "A deduction with calc type Dependent Care Non-Taxable Reduction (39) must be set to Exempt.", 
                    "Dependent Care Non-Taxable Reduction must be exempt", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }
            
            // Applies only to records being edited. A changed calc type needs OK from the user,
            // and then the five current default titles replace the record's parameter titles.
            // Those titles already match the new calc type, because the window's combo box handler
            // rebuilds them when the selection changes.
            if (!IsAdding) {
                var origCalcType = _dedTypesTable.GetColumnOriginalValue(param, nameof(param.CalcType)) as int?;
                if (origCalcType != param.CalcType) {
                    if (WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Changing a deduction calculation type does not update the existing default parameters." + Environment.NewLine +
                            "Also, any existing employee parameter values may be incorrect with the new calculation type." + Environment.NewLine + 
                            "Review all employee's parameters that are using this deduction before your next payroll calculation.", 
                            "Parameter Titles Change", MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK) {
                        HideBusy(false);
                        return false;
                    }
                    param.PRParam1Title = DefaultParamTitles[0];
                    param.PRParam2Title = DefaultParamTitles[1];
                    param.PRParam3Title = DefaultParamTitles[2];
                    param.PRParam4Title = DefaultParamTitles[3];
                    param.PRParam5Title = DefaultParamTitles[4];
                }
            }                        
            
            DataGridBeginUpdate();
            // Upper-cases only the first character, so abc is saved as Abc. DedCode is non-empty
            // here because ValidateRecord passed.
            param.DedCode = char.ToUpper(param.DedCode[0]) + param.DedCode[1..];                      
            await _dedTypesTable.UpdateAsync(param);            
            if (showSuccessMessage) await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this Deduction have been saved successfully.", 
                "Changes saved successfully", MenuId.Deductions);
            IsAdding = false;
            _holdPreviousRecord = null;
            // Reloads the saved row so the table holds the values now stored in the database.
            await OnReloadRecordAsync(param);
            DataGridEndUpdate();
            DataGridEndUpdate();
            // The filter is rebuilt so that a record saved as inactive leaves the active-only
            // list.
            if (IsFiltered) await OnFilterAsync(true);
            if (stayOnRecord) await SetCurrentItem(param);
            HideBusy();
            return true;
        } catch (Exception ex) {
            HideBusy();
            _logger?.LogError(ex, "Could not save the selected Deduction.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Could not save the selected Deduction.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            // After a failed save the record is reloaded from the database. New records are
            // skipped by OnReloadRecordAsync.
            await OnReloadRecordAsync(param);
            return false;
        }
    }
    
    /// <summary>
    /// Security rights and table configuration are set before the refresh. After the refresh, the
    /// record whose DedCode matches the passed value is selected.
    /// </summary>
    public override async Task OnLoadedAsync(object passed) {
        try {
            await base.OnLoadedAsync(passed);            
            RefreshUserSecurityRights(MenuId.Deductions);
            WahooTableConfiguration(_dedTypesTable);
            WahooTableConfiguration(MissionPlansTable);
            State = "Search";
            await OnRefreshAsync(false);
            SetCurrentItemFromDelphiStringParameter(_dedTypesTable, passed?.ToString(), nameof(DedTypes.DedCode));
            SearchWindowOnTop();
        } catch (Exception ex) {
            HideBusy();
            _logger?.LogError(ex, "Unable to load Deductions.");
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to load Deductions.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
    }
}
