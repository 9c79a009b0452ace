/*
 * Maintains bank type records in a WPF window. It loads the BnkTypes and PRTypes tables, tracks a
 * current item, and handles add, cancel, delete, reload and save. For records with calc type 5,
 * the chosen pay types are stored in IncludedPaytypesIds as an XML-serialized List<int> of
 * PRTypesId values. Reading a record deserializes that list into SelectedTrans and the Taxable
 * flags of PrTypesTable rows, while saving and the pending-change check serialize SelectedTrans
 * back. OnLoadedAsync configures both tables before OnRefreshAsync reads them, and saves end by
 * reloading the written record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class BankTypesViewModel(ILogger<BankTypesViewModel> logger) : CogMaintBaseViewModel<BnkTypes>
{
   /// <summary>
   /// Bank type rows. After a refresh its Rows become the grid source, and they are searched for
   /// duplicate codes and for rows associated with a changed code.
   /// </summary>
   [ObservableProperty] private WahooTable<BnkTypes> _bnkTypesTable = new();
   /// <summary>
   /// Rebuilt after every refresh, reload and delete from the rows flagged UnassignedJump, with a
   /// new record carrying only that flag inserted at index 0.
   /// </summary>
   [ObservableProperty] private ObservableCollection<BnkTypes> _assocBankTypesTable;
   /// <summary>
   /// Pay type rows whose Taxable flag is set for exactly the ids listed in the current calc type 5
   /// record, with those rows sorted first.
   /// </summary>
   [ObservableProperty] private WahooTable<PRTypes> _prTypesTable = new();

   /// <summary>
   /// Is null when the parameterless constructor is used, which is why every log call goes through
   /// `_logger?.`.
   /// </summary>
   private readonly ILogger<BankTypesViewModel> _logger = logger;

   /// <summary>
   /// Holds the item that was current when OnAddAsync started. OnCancelAddAsync restores it, and a
   /// cancel or a successful save clears it.
   /// </summary>
   BnkTypes _holdPreviousRecord;

    /// <summary>
    /// Chains to the primary constructor with a null logger, so logging is skipped for instances
    /// built this way.
    /// </summary>
    public BankTypesViewModel() : this(null!)
    {
    }

    /// <summary>
    /// Collects the missing field names from ValidateRecord. OnSaveChangesAsync shows the text and
    /// resets it to empty after a failed validation.
    /// </summary>
    private string _invalidFields = string.Empty; 
    /// <summary>
    /// Requires a non-empty BankCode and Description, and a null record fails both checks. The
    /// method appends to _invalidFields rather than replacing it, so with both fields empty the
    /// text becomes "Bank Code, Description".
    /// </summary>
    private bool ValidateRecord(BnkTypes param)
    {
        var isRecordValid = true;

        if (string.IsNullOrEmpty(param?.BankCode))
        {
            _invalidFields += "Bank Code";
            isRecordValid = false;
        }

        if (string.IsNullOrEmpty(param?.Description))
        {
            // A separator is added only when a name already precedes it, so a missing Description
            // alone yields just "Description".
            if (_invalidFields?.Length > 0)
            {
                _invalidFields += ", Description"; 
            }
            else
                _invalidFields += "Description";

            isRecordValid = false;
        }
        
        return isRecordValid;
    }

    /// <summary>
    /// Runs the base check first. For calc type 5 it also serializes the current SelectedTrans ids
    /// exactly as OnSaveChangesAsync does and compares them with the stored IncludedPaytypesIds,
    /// ignoring case. A changed pay type selection therefore counts as pending even when the base
    /// check finds nothing.
    /// </summary>
    public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
    {
        if (base.CheckIfWahooRecordHasPendingChanges(record))
            return true;
        if (record is BnkTypes bankType)
        {
            if (bankType.CalcType == 5)
            {
                // A null SelectedTrans becomes an empty list, which still serializes to an XML
                // document. A record with no selection is therefore compared against a serialized
                // empty list, not against null.
                var paytypesIds = bankType.SelectedTrans?.Cast<PRTypes>().Select(prt => prt.PRTypesId).ToList() ?? [];
                var serializer = new XmlSerializer(typeof(List<int>));
                var stringBuilder = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(stringBuilder))
                {
                    serializer.Serialize(writer, (paytypesIds));    
                }

                // The Trim matches the one applied on save. Order matters here: the same ids in a
                // different order serialize differently and count as a change.
                if (!string.Equals(bankType.IncludedPaytypesIds, stringBuilder.ToString().Trim(), StringComparison.OrdinalIgnoreCase))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Remembers the current item, then stops if DoCheckIfWahooRecordHasPendingChanges reports
    /// true. Otherwise it opens a grid update, creates a new row with default parameter titles, and
    /// enters the adding state.
    /// </summary>
    public override async Task OnAddAsync()
    {
        try
        {
            State = "New";

            // Held before the pending-change check, so that cancelling the add can return to this
            // record.
            _holdPreviousRecord = CurrentItem;
            if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
                return;

            // This begin is matched by DataGridEndUpdate in OnCancelAddAsync or
            // OnSaveChangesAsync.
            DataGridBeginUpdate();

            CurrentItem = BnkTypesTable.NewRow(true);

            // These are the same defaults restored on save when the calc type changes. For calc
            // type 5, save turns "Max hours" into "Hours Worked" and clears "Max carryover".
            CurrentItem.Param1Title ="Amount to add";
            CurrentItem.Param2Title = "Max hours";
            CurrentItem.Param3Title = "Max carryover";

            // The adding state is entered only when the new row carries the IsNew flag.
            if (!(CurrentItem?.WahooModified.HasFlag(WahooRecordStatus.IsNew) ?? false))
                return;

            OnPropertyChanged(nameof(CanChangeCode));
            IsAdding = true;

            // Plain assignment leaves IsNew as the only flag set on the row.
            CurrentItem.WahooModified = WahooRecordStatus.IsNew;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "An error occurred while trying to create a new Bank Type.");
            WpfMessageBox.Show(WpfWindow,
                "An error occurred while trying to create a new Bank Type. Please try again.",
                "Unable To Create A New Bank Type", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    /// <summary>
    /// Clears the pay type grid filters on each current-item change. For a calc type 5 record with
    /// a stored list, it also rebuilds the selection before deferring to the base handler.
    /// </summary>
    public override Task OnCurrentItemChangedAsync(BnkTypes oldValue, BnkTypes newValue)
    {
        (WpfWindow as BankTypesWindow)?.prtypesgrid.ClearFilters();

        if (newValue is not null && newValue.CalcType == 5 && newValue.IncludedPaytypesIds is not null)
        {
            // Every flag is cleared first, so marks from the previous record do not carry over to
            // this one.
            foreach (var prtype in PrTypesTable.Rows)
                prtype.Taxable = false;

            newValue.SelectedTrans?.Clear();

            var serializer = new XmlSerializer(typeof(List<int>));
            using var reader = new StringReader(newValue.IncludedPaytypesIds);
            using var xmlReader = XmlReader.Create(reader);
            // Ids with no matching pay type row are skipped. For example, if stored ids are 3 and
            // 7 but only row 3 exists, only row 3 is marked and added to SelectedTrans.
            if (serializer.Deserialize(xmlReader) is List<int> paytypesIds)
                foreach (var prtypeid in paytypesIds)
                {
                    var prtype = PrTypesTable.Rows.FirstOrDefault(fd => fd.PRTypesId == prtypeid);
                    if(prtype is not null)
                    {
                        prtype.Taxable = true;
                        newValue.SelectedTrans?.Add(prtype);
                    }
                }
            // Sorting descending on a bool places the true rows, the selected pay types, at the
            // top.
            PrTypesTable.Rows.SortDescending(ee => ee.Taxable);
        }

        return base.OnCurrentItemChangedAsync(oldValue, newValue);
    }

    /// <summary>
    /// Does nothing for a null record or when the user declines the confirmation. Otherwise it
    /// undoes the table changes, closes the grid update begun in OnAddAsync, and returns to the
    /// held record.
    /// </summary>
    public override async Task OnCancelAddAsync(BnkTypes param)
    {
        if (param is null || !await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?",
                "WelraBex", MenuId.PayrollMaintBankType))
        {
            return;
        }

        try
        {
            UndoTableChanges(BnkTypesTable, param, true);
            DataGridEndUpdate();

            // The held record is restored before the field is cleared, because the field is the
            // only reference to it.
            await SetCurrentItem(_holdPreviousRecord);

            _holdPreviousRecord = null;
            await base.OnCancelAddAsync(param);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with canceling the new Bank Types.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the Bank Types.", "Cancel Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    /// <summary>
    /// Takes one of two paths. An unsaved new row is only removed locally. A saved row is refused
    /// if it has pending changes or if CheckIfItemExistsAsync finds its code in use; otherwise it
    /// is deleted and committed inside a transaction.
    /// </summary>
    public override async Task OnDeleteAsync(BnkTypes item)
    {
        if (item is null)
            return;
        
        try
        {
            ShowBusy("Deleting Bank Type");
            
            if (await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?",
                    "WelraBex", MenuId.PayrollMaintBankType) is false)
            {
                HideBusy(false);
                return;
            }


            if (item.WahooModified.HasFlag(WahooRecordStatus.IsNew))
            {
                BnkTypesTable.DeleteRow(item);
                await OnFirstAsync();
                // IsAdding has to be recomputed after OnFirstAsync, because that call has moved to
                // a different current item.
                IsAdding = CurrentItem?.WahooModified.HasFlag(WahooRecordStatus.IsNew) ?? false; //This has to go after.
                HideBusy(false);
            }
            else
            {
                // This check includes the serialized pay type comparison, so an unsaved selection
                // change also blocks the delete.
                if (CheckIfWahooRecordHasPendingChanges(item))
                {
                    HideBusy(false);
                    var msg = "Unable to delete, the Bank Type you are deleting has been modified.";
                    WpfMessageBox.Show(WpfWindow, msg, "Issue Deleting Bank Type", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }

                ShowBusy("Verifying the Bank Type is not being used");
                // A true result means the bank code was found in use, so the delete stops here.
                if (await CheckIfItemExistsAsync(item.BankCode, DataTypesToVerify.BankType, WahooConnection, WpfWindow, false, true))
                {
                    HideBusy(true);
                    return;
                }

                // The grid position is kept so it can be restored after either a commit or a
                // rollback and refresh.
                var holdIndex = GetDataGridIndex;
                var transId = await WahooConnection.TransactionMaintAsync();
                try
                {
                    BnkTypesTable.DeleteRow(item);
                    // The table's connection is pointed at WahooConnection for the transactional
                    // update, then set back.
                    var oldConn = BnkTypesTable.PortalInterfaceCalls;
                    BnkTypesTable.PortalInterfaceCalls = WahooConnection;
                    await BnkTypesTable.UpdateAsync(transId);
                    BnkTypesTable.PortalInterfaceCalls = oldConn;
                    await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
                }
                catch
                {
                    // After a rollback, the refresh brings the rows back in line with the database
                    // and the grid returns to its old index. The rethrow reaches the outer catch,
                    // which shows a message and rethrows again.
                    await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                    await OnRefreshAsync(false);
                    SetDataGridIndex(holdIndex);
                    throw;
                }

                // Rebuilt because the deleted row may have been one of the flagged rows.
                AssocBankTypesTable =
                    BnkTypesTable.Rows
                        .Where(bnk => bnk.WahooModified.HasFlag(WahooRecordStatus.UnassignedJump)).ToObservableCollection();
                BnkTypes jumptorecord = new() { WahooModified = WahooRecordStatus.UnassignedJump };
                AssocBankTypesTable.Insert(0, jumptorecord);

                SetDataGridIndex(holdIndex);
                State = "Search";
                IsAdding = false;
            }
        }
        catch (Exception ex)
        {
            // The message is shown before the rethrow, so callers still see the exception. The
            // finally block calls HideBusy(true) on every path, including the early returns above.
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue deleting the selected Bank Type.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue deleting the selected Bank Type. Please try again.",
                "Issue Deleting Bank Type", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            throw;
        }
        finally
        {
            HideBusy(true);
        }
    }


    /// <summary>
    /// Skips null and new rows, which have nothing to re-read. It refreshes the row from the
    /// database, rebuilds the associated list, redoes the calc type 5 selection, and then calls the
    /// base handler. A row that no longer exists is removed from Rows.
    /// </summary>
    public override async Task OnReloadRecordAsync(BnkTypes param)
    {
        if (param == null || param.WahooModified.HasFlag(WahooRecordStatus.IsNew))
            return;
        try
        {
            await BnkTypesTable.RefreshRow(param, "select * from BnkTypes");

            AssocBankTypesTable =
                BnkTypesTable.Rows
                    .Where(bnk => bnk.WahooModified.HasFlag(WahooRecordStatus.UnassignedJump)).ToObservableCollection();
            BnkTypes jumptorecord = new() { WahooModified = WahooRecordStatus.UnassignedJump };
            AssocBankTypesTable.Insert(0, jumptorecord);

            // The selection is rebuilt here because RefreshRow may have replaced
            // IncludedPaytypesIds with the stored value.
            if (param is not null && param.CalcType == 5 && param.IncludedPaytypesIds is not null)
            {
                foreach (var prtype in PrTypesTable.Rows)
                    prtype.Taxable = false;

                param.SelectedTrans?.Clear();

                var serializer = new XmlSerializer(typeof(List<int>));
                using var reader = new StringReader(param.IncludedPaytypesIds);
                using var xmlReader = XmlReader.Create(reader);
                if (serializer.Deserialize(xmlReader) is List<int> paytypesIds)
                    foreach (var prtypeid in paytypesIds)
                    {
                        var prtype = PrTypesTable.Rows.FirstOrDefault(fd => fd.PRTypesId == prtypeid);
                        if(prtype is not null)
                        {
                            prtype.Taxable = true;
                            param.SelectedTrans?.Add(prtype);
                        }
                    }
                PrTypesTable.Rows.SortDescending(ee => ee.Taxable);
            }
            
            await base.OnReloadRecordAsync(param);
        }
        catch (WahooReadIndexNotFoundException)
        {
            // This happens because the record does not exist anymore.
            BnkTypesTable.Rows.Remove(param);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue reloading the Bank Types record.");
            WpfMessageBox.Show(WpfWindow, "There was an issue reloading the bank Types record.", "Reload Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    /// <summary>
    /// Remembers the current id and stops if pending changes are kept. It then re-reads both
    /// tables, rebinds the grid, rebuilds the associated list, and restores the current item by id.
    /// </summary>
    public override async Task OnRefreshAsync(bool reload)
    {
        try
        {
            ShowBusy("Loading Bank Types");
            var currentItemId = CurrentItem?.BnkTypesId;
            // Returning inside the try still runs the finally block, so the busy indicator is
            // hidden.
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                return;
            await base.OnRefreshAsync(reload);

            CurrentItem = null;

            // Change notifications stay off while PRTypes is read and are turned back on
            // afterwards.
            PrTypesTable.Rows.SuppressChangeNotifications = true;
            await PrTypesTable.PrepareWahooQueryAndReadResults("Select * from PRTypes", 0, false);
            PrTypesTable.Rows.SuppressChangeNotifications = false;

            // ORDER BY BankCode fixes the grid's initial order.
            await BnkTypesTable.PrepareWahooQueryAndReadResults("Select * from BnkTypes ORDER BY BankCode", 0, false);
            GridItemsSource = BnkTypesTable.Rows;

            AssocBankTypesTable = 
                BnkTypesTable.Rows
                .Where(bnk => bnk.WahooModified.HasFlag(WahooRecordStatus.UnassignedJump)).ToObservableCollection();
            BnkTypes jumptorecord = new() {WahooModified=WahooRecordStatus.UnassignedJump};
            AssocBankTypesTable.Insert(0, jumptorecord);


            // The result is null when there was no current item or when its row is gone after the
            // reload.
            await SetCurrentItem(BnkTypesTable.Rows.FirstOrDefault(r => r.BnkTypesId == currentItemId));
        }
        catch (Exception ex)
        {
            // Any load failure closes the window after setting IsLoadedCompleted.
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue with loading the Bank Types table.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with loading the Bank Types table. Please try again.",
                "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);

            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
        finally
        {
            HideBusy(true);
        }
    }

    /// <summary>
    /// Applies its checks in order: required fields, allowed characters, self-association, a
    /// new-record duplicate and a code-change duplicate. Any failure returns false with nothing
    /// written; only after all pass are titles, the pay type list and the code casing adjusted and
    /// the row updated.
    /// </summary>
    public override async Task<bool> OnSaveChangesAsync(BnkTypes param, bool showSuccessMessage, bool stayOnRecord)
    {
        if (param is null)
            return await Task.FromResult(false);

        try
        {
            ShowBusy("Saving changes to Bank Type");

            if (!ValidateRecord(param))
            {
                WpfMessageBox.Show(WpfWindow, "There is incorrect data in the current Bank Type. Please check the following fields: " + _invalidFields + ".", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Error);
                _invalidFields = string.Empty;
                HideBusy(false);
                return false;
            }

            // Per its message, this check rejects codes that contain an apostrophe or a double
            // quote.
            if (!Validators.IsValidCode(param.BankCode))
            {
                WpfMessageBox.Show(WpfWindow, "The Bank Code contains an invalid character." +
                                                        Environment.NewLine + "Please make sure that the Bank Code does not contain either an apostrophe (') or a double quote (\")."
                                           , "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            // The comparison ignores case, so "ABC" against an associated bank "abc" is rejected.
            // A null AssociatedBank compares as not equal.
            if (param.BankCode.Equals(param.AssociatedBank, StringComparison.OrdinalIgnoreCase))
            {
                var msg = "The Bank Code cannot be the same as the associated bank.";
                WpfMessageBox.Show(WpfWindow, msg, "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return false;
            }

            if (param.IsNewRecord())
            {
                // For new records, a true result means the code already exists and the save stops.
                var isValidCode = await CheckIfItemExistsAsync(param.BankCode, DataTypesToVerify.BankType, WahooConnection, WpfWindow, true, false);
                if (isValidCode)
                {
                    WpfMessageBox.Show(WpfWindow, "There is already a bank type using the same code." + Environment.NewLine +
                                                            "Please make sure that the bank type code is unique.",
                        "Duplicate Bank Type code", MessageBoxButton.OK, MessageBoxImage.Warning);

                    HideBusy(false);
                    return false;
                }
            }

            var origCode = BnkTypesTable.GetColumnOriginalValue(param, nameof(param.BankCode));
            bool isCodeChange = false;

            // This is a case-sensitive comparison, so changing "abc" to "ABC" counts as a code
            // change.
            if (!param.BankCode.Equals(origCode))
            {
                var dupKey = true;
                // The loaded rows are checked first, then the database. dupKey becomes false only
                // when neither finds the code, and single quotes are doubled for the SQL literal.
                if (!BnkTypesTable.Rows.Any(fd => fd.BankCode.Equals(param.BankCode) && fd.BnkTypesId != param.BnkTypesId))
                    if (await BnkTypesTable.PortalInterfaceCalls.ExecuteScalerAsync("select BankCode from BnkTypes where BankCode='" + param.BankCode.Replace("'", "''") + "'") ==
                        null)
                        dupKey = false;
                if (dupKey)
                {
                    WpfMessageBox.Show(WpfWindow, "There is already a bank type with the code " + param.BankCode + "." +
                                                            Environment.NewLine + "Please make sure that the bank code is unique.",
                        "Duplicate Bank Type Code", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }

                // A false result from ChangeItemCodeAsync for "ChangeBankTypeCode" aborts the
                // save.
                if (!await ChangeItemCodeAsync(param.BankCode, origCode, param.IsNewRecord(), "code",
                        "ChangeBankTypeCode", false, false))
                {
                    HideBusy(false);
                    return false;
                }

                isCodeChange = true;
            }

            DataGridBeginUpdate();

            if (IsAdding is false)
            {
                // This applies only to existing records, and an original value of null reads as
                // -1. The dialog defaults to Cancel, and anything except OK stops the save before
                // titles are reset.
                if ((int)(BnkTypesTable.GetColumnOriginalValue(param, nameof(param.CalcType)) ?? -1) != param.CalcType)
                {
                    if (WpfMessageBox.Show(WpfWindow,
                            "Changing a bank calculation type does not update the existing default parameters." +
                            Environment.NewLine +
                            "Also, any existing employee parameter values may be incorrect with the new calculation type." +
                            Environment.NewLine +
                            "Review all employee's parameters that are using this bank before your next payroll calculation.",
                            "Parameter Titles Change", MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                            MessageBoxResult.Cancel) !=
                        MessageBoxResult.OK)
                    {
                        HideBusy(false);
                        return false;
                    }

                    param.Param1Title = "Amount to add";
                    param.Param2Title = "Max hours";
                    param.Param3Title = "Max carryover";
                }
            }

            // Titles are changed only while they still hold the default text, ignoring case, so
            // custom titles survive.
            if (param.CalcType == 5)
            {
                var paytypesIds = param.SelectedTrans?.Cast<PRTypes>().Select(prt => prt.PRTypesId).ToList() ?? [];
                var serializer = new XmlSerializer(typeof(List<int>));
                var stringBuilder = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(stringBuilder))
                {
                    serializer.Serialize(writer, (paytypesIds));    
                }

                param.IncludedPaytypesIds = stringBuilder.ToString().Trim();

                if (string.Equals(param.Param2Title, "Max hours", StringComparison.OrdinalIgnoreCase))
                    param.Param2Title = "Hours Worked";
                if (string.Equals(param.Param3Title, "Max carryover", StringComparison.OrdinalIgnoreCase))
                    param.Param3Title = null;
            }

            // The first letter is upper-cased, so "abc" is saved as "Abc". This runs after the
            // duplicate checks, which therefore compare the code as typed. ValidateRecord has
            // already rejected an empty code.
            if (param.BankCode[0] != char.ToUpper(param.BankCode[0]))
            {
                var newName = char.ToUpper(param.BankCode[0]) + param.BankCode[1..];
                param.BankCode = newName;
            }

            await BnkTypesTable.UpdateAsync(param);

            if (showSuccessMessage)
            {
                await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this Bank Type have been saved successfully.",
                    "Changes saved successfully", MenuId.PayrollMaintBankType);
            }

            IsAdding = false;
            _holdPreviousRecord = null;
            // The reload re-reads the saved row, rebuilds the associated list, and redoes its pay
            // type selection.
            await OnReloadRecordAsync(param);

            // Rows whose AssociatedBank equals the old code, compared case-sensitively, are
            // reloaded from the database after the code change.
            if (isCodeChange)
                foreach (var bnk in BnkTypesTable.Rows.Where(wh =>
                             wh.AssociatedBank != null && wh.AssociatedBank.Equals(origCode)))
                    await OnReloadRecordAsync(bnk);

            DataGridEndUpdate();
            DataGridEndUpdate();

            if (stayOnRecord)
                 await SetCurrentItem(param);
            
            HideBusy(false);
            return true;
        }
        catch (Exception ex)
        {
            // Returns false after showing the error. The finally block hides the busy indicator on
            // every path.
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue saving the changes to this Bank Type.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue saving the changes to this Bank Type. Please try again.",
                "Issue Deleting Bank Type", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            return false;
        }
        finally
        {
            HideBusy(true);
        }
    }


    /// <summary>
    /// Runs the base load and security rights, then configures both tables before OnRefreshAsync
    /// reads through them. A failure is logged and shown without closing the window here.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);

            RefreshUserSecurityRights(MenuId.PayrollMaintBankType);
            WahooTableConfiguration(BnkTypesTable);
            WahooTableConfiguration(PrTypesTable);

            State = "Search";
            await OnRefreshAsync(false);

            SearchWindowOnTop();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Bank Types.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Bank Types.", "Load Error", MessageBoxButton.OK,
                MessageBoxImage.Error, ex: ex);
        }
    }
}
