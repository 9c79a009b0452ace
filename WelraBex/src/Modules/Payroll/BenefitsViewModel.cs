/*
 * Maintains payroll benefit types: it loads every BenefitTypes row into a grid, plus two lookup
 * lists (deduction types and PR types) whose codes are copied onto each benefit for display.
 * OnLoadedAsync configures the three tables before it calls OnRefreshAsync, which reads the
 * lookups first so SetDisplayCodes can resolve codes while the benefit rows load. Add, cancel,
 * delete, save and reload work on CurrentItem and share IsAdding and the record held in
 * _holdPreviousRecord. Save checks for a non-empty and unique name and handles calculation type
 * changes before it writes through the table, then reloads the row. BenefitTypesWCodes extends the
 * stored record with the two display-only codes.
 */
#region

using System.Windows;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using WahooORM;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using WelraBex.Common;
using SharedCode;
using System.Linq.Expressions;

#endregion



namespace WelraBex.Modules.Payroll;


/// <summary>
/// The BenefitsViewModel used for loading and maintaining Benefits.
/// </summary>
public class BenefitsViewModel : CogMaintBaseViewModel<BenefitTypesWCodes>
{
    #region Private variable section 

    /// <summary>
    /// Source of the grid rows; its Rows collection is bound as GridItemsSource in the
    /// parameterless constructor, so it is never replaced, only refilled.
    /// </summary>
    private readonly WahooTable<BenefitTypesWCodes> _benefitTypesTable = new();

    /// <summary>
    /// Holds the previous record.
    /// </summary>
    private BenefitTypesWCodes? _holdPreviousRecord;

    #endregion

    #region Constructor
    private readonly ILogger<BenefitsViewModel>? _logger;



    /// <summary>
    /// Initializes a new instance of the <see cref="BenefitsViewModel"/> class.
    /// </summary>
    public BenefitsViewModel(ILogger<BenefitsViewModel>? logger) : this()
    {
        // The logger is optional; every use goes through ?. so a null logger only skips logging.
        this._logger = logger;
    }

    #endregion

    #region Public properties required for binding UI elements

    /// <summary>
    /// Gets the Deductions Types Wahoo Table.
    /// </summary>
    public WahooTable<DedTypes> DeductionTypesTable { get; } = new();

    /// <summary>
    /// Gets the PR Types Wahoo Table.
    /// </summary>
    public WahooTable<PRTypes> PrTypesTable { get; } = new();

    #endregion

    #region Public constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="BenefitsViewModel"/> class.
    /// </summary>
    public BenefitsViewModel()
    {
        // Runs for both constructors, since the logging constructor chains to this one.
        GridItemsSource = _benefitTypesTable.Rows;
    }

    #endregion
    #region Private methods

    /// <summary>
    /// Only the PctOfGross and ParamsValue calculation types set titles; any other CalcType leaves
    /// titles 1 and 2 untouched, while titles 3 to 5 are cleared in every case. Example: PctOfGross
    /// gives "% of Taxable Gross Earnings", "Adder", then three nulls.
    /// </summary>
    private static void SetDefaultParamTitles(BenefitTypes param)
    {
        switch (param.CalcType)
        {
            case (int)PrCalcType.PctOfGross:
                param.PRParam1Title = "% of Taxable Gross Earnings";
                param.PRParam2Title = "Adder";
                break;

            case (int)PrCalcType.ParamsValue:
                param.PRParam1Title = "Amt Added to Employee Rate";
                param.PRParam2Title = null;
                break;
        }
        param.PRParam3Title = null;
        param.PRParam4Title = null;
        param.PRParam5Title = null;
    }

    /// <summary>
    /// The only rule checked is a non-null, non-empty BenefitTypesName; whitespace-only names pass.
    /// </summary>
    private static bool ValidateRecord(BenefitTypes param)
    {
        var validationStatus = false;

        if (!string.IsNullOrEmpty(param.BenefitTypesName))
        {
            validationStatus = true;
        }

        return validationStatus;
    }

    private void SetDisplayCodes(BenefitTypesWCodes benefit)
    {
        // Example: DedTypesId 7 copies the DedCode of the loaded DedTypes row with id 7; a null
        // id, or an id not found in the lookup rows, yields a null code. The lookup tables must
        // therefore be read before this runs.
        benefit.DedCode = benefit.DedTypesId.HasValue ? DeductionTypesTable.Rows.FirstOrDefault(fd => fd.DedTypesId == benefit.DedTypesId.Value)?.DedCode : null;
        benefit.PrCode = benefit.PRTypesId.HasValue ? PrTypesTable.Rows.FirstOrDefault(fd => fd.PRTypesId == benefit.PRTypesId.Value)?.PRCode : null;
    }
    #endregion

    #region Commands actions/methods

    /// <inheritdoc/>
    public override async Task OnAddAsync()
    {

        try
        {
            State = "New";
            // Saved so a cancelled add can return to the record that was selected before.
            this._holdPreviousRecord = this.CurrentItem;
            // Unsaved edits on the current record stop the add here, before any new row exists.
            if (await this.DoCheckIfWahooRecordHasPendingChanges(this._holdPreviousRecord)) { return; }
            this.DataGridBeginUpdate();
            await this.SetCurrentItem(this._benefitTypesTable.NewRow(true));
            // If the new row did not become the current item as a new record, setup stops and
            // IsAdding stays unchanged.
            if (this.CurrentItem?.IsNewRecord() != true) { return; }
            this.OnPropertyChanged("CanChangeCode");
            this.IsAdding = true;
            // New benefits default to PctOfGross, which also selects the default titles used on
            // first save.
            this.CurrentItem.CalcType = (int)PrCalcType.PctOfGross;
            this.CurrentItem.WahooModified = WahooRecordStatus.New;

        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "An error occurred while trying to create a new benefit.");
            WpfMessageBox.Show(this.WpfWindow, "An error occurred while trying to create a new benefit.", "Unable To Create New Benefit", exception: ex);
        }
    }

    /// <inheritdoc/>
    public override async Task OnCancelAddAsync(BenefitTypesWCodes? param)
    {
        // A null item or a declined confirmation leaves the pending new row in place.
        if (param is null || await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", menuId: MenuId.Payroll) == false)
        {
            return;
        }

        try
        {
            // Discards the new row from the table before the grid update opened in OnAddAsync is
            // ended.
            this.UndoTableChanges(this._benefitTypesTable, param, true);
            this.DataGridEndUpdate();
            this.OnPropertyChanged("CanDeleteItem");
            await this.SetCurrentItem(this._holdPreviousRecord);
            // Cleared so a later cancel cannot restore a stale selection.
            this._holdPreviousRecord = null;
            await base.OnCancelAddAsync(param);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with canceling the new benefit.");
            WpfMessageBox.Show(this.WpfWindow, "There was an issue with canceling the new benefit.", "Cancel Error", exception: ex);
        }
    }

    /// <inheritdoc/>
    public override async Task OnDeleteAsync(BenefitTypesWCodes? param)
    {
        // A null item does nothing, with no confirmation shown.
        if (param == null) { return; }

        try
        {
            this.ShowBusy("Deleting benefit");

            if (!await GaltezaBaseViewModel.ShowDeleteConfirmationAsync(this.WpfWindow, "Are you sure you want to delete the selected item?", menuId: MenuId.Payroll))
            {
                this.HideBusy(false);
                return;
            }

            // A row that was never saved is only removed locally, with no database check or
            // transaction, and the selection moves to the first record.
            if (param.IsNewRecord())
            {
                this._benefitTypesTable.DeleteRow(param);
                await this.OnFirstAsync();
                this.IsAdding = this.CurrentItem?.IsNewRecord() == true;
                this.HideBusy(false);

                return;
            }

            this.ShowBusy("Verifying that the benefit is not being used.");
            // The scalar is the first BenefitTypesID in PrBenefits that references this benefit,
            // so any positive result means the benefit is in use and the delete is refused.
            var rowCount = await this.WahooConnection.ExecuteScalerAsync<int>($"select top 1 BenefitTypesID from {nameof(PrBenefits)} where BenefitTypesId={param.BenefitTypesId} ");

            if (rowCount > 0)
            {
                WpfMessageBox.Show(this.WpfWindow, "The benefit cannot be deleted because it is currently being referenced in other records." , "Cannot delete", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                this.HideBusy(true);
                return;
            }

            this.HideBusy(false);
            // Grid position is kept so the selection can return to roughly the same place after
            // the row disappears, on success or rollback.
            var holdIndex = this.GetDataGridIndex;
            var transId = await this.WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Start);

            try
            {
                this._benefitTypesTable.DeleteRow(param);
                // The table's calls are routed through WahooConnection, which owns transId, for
                // the update, then the previous value is put back.
                var oldConn = this._benefitTypesTable.PortalInterfaceCalls;
                this._benefitTypesTable.PortalInterfaceCalls = this.WahooConnection;
                await this._benefitTypesTable.UpdateAsync(transId);
                this._benefitTypesTable.PortalInterfaceCalls = oldConn;
                await this.WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
                this.SetDataGridIndex(holdIndex);
                this.State = "Search";
                this.IsAdding = false;
            }
            catch
            {
                // On failure the transaction is rolled back and the grid is reloaded, since the
                // row was already removed locally, then the exception is rethrown to the outer
                // handler for logging and the message.
                await this.WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                await this.OnRefreshAsync(false);
                this.SetDataGridIndex(holdIndex);
                throw;
            }
        }
        catch (Exception ex)
        {
            this.HideBusy(true);
            _logger?.LogError(ex, "There was an issue deleting the selected benefit.");
            WpfMessageBox.Show(this.WpfWindow, "There was an issue deleting the selected benefit.", "Issue Deleting Benefit", exception: ex);
        }
        finally
        {
            // Runs on every exit, so the busy indicator is hidden even after the early returns
            // above.
            this.HideBusy(true);
        }
    }

    /// <inheritdoc/>
    public override async Task OnReloadRecordAsync(BenefitTypesWCodes? param)
    {
        // New rows have no database copy to reload from.
        if (param == null || param.IsNewRecord()) { return; }

        try
        {
            // Re-reads this row from BenefitTypes, and its codes are then recomputed because the
            // ids may have changed.
            await this._benefitTypesTable.RefreshRow(param, "SELECT * FROM BenefitTypes");
            this.SetDisplayCodes(param);
            await base.OnReloadRecordAsync(param);
        }
        catch (WahooReadIndexNotFoundException)
        {
            // The row no longer exists in the database, so it is dropped from the grid instead of
            // reporting an error.
            this._benefitTypesTable.Rows.Remove(param);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue reloading the benefit.");
            WpfMessageBox.Show(this.WpfWindow, "There was an issue reloading the benefit.", "Reload Error", exception: ex);
        }
    }

    /// <inheritdoc/>
    public override async Task OnRefreshAsync(bool reload)
    {
        try
        {
            ShowBusy("Loading benefits");
            // Holds the id, not a grid position, so the same benefit can be reselected after the
            // reload; a null id or a vanished row leaves no selection.
            var currentItemIndex = this.CurrentItem?.BenefitTypesId;
            // Pending edits abort the refresh; the finally block still hides the busy indicator.
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem)) { return; }

            await base.OnRefreshAsync(reload);
            this.CurrentItem = null;

            // Notifications are suppressed during each bulk read so bound controls are not updated
            // row by row.
            this.DeductionTypesTable.Rows.SuppressChangeNotifications = true;
            await this.DeductionTypesTable.PrepareWahooQueryAndReadResults("SELECT DedTypesId, DedCode, Description FROM DedTypes ORDER BY DedCode");
            this.DeductionTypesTable.Rows.SuppressChangeNotifications = false;

            this.PrTypesTable.Rows.SuppressChangeNotifications = true;
            await this.PrTypesTable.PrepareWahooQueryAndReadResults("SELECT PRTypesId, PRCode, Description FROM PRTypes ORDER BY PRCode");
            this.PrTypesTable.Rows.SuppressChangeNotifications = false;

            this.DataGridBeginUpdate();

            this._benefitTypesTable.Rows.SuppressChangeNotifications = true;
            // Lookup tables are already loaded at this point, which SetDisplayCodes in the loop
            // below depends on.
            await this._benefitTypesTable.PrepareWahooQueryAndReadResults("SELECT * FROM BenefitTypes ORDER BY BenefitTypesName", "BenefitTypes");

            foreach (var row in this._benefitTypesTable.Rows)
            {
                this.SetDisplayCodes(row);
            }

            this._benefitTypesTable.Rows.SuppressChangeNotifications = false;

            this.DataGridEndUpdate();

            await this.SetCurrentItem(this._benefitTypesTable.Rows.FirstOrDefault(fd => fd.BenefitTypesId == currentItemIndex));

        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with loading the benefits.");
            WpfMessageBox.Show(this.WpfWindow, "There was an issue with loading the benefits.", "Load Error", exception: ex);
            // A failed load closes the window instead of leaving it with partial data.
            this.IsLoadedCompleted = true;
            this.WpfWindow?.Close();
        }
        finally
        {
            this.HideBusy(true);
        }
    }

    /// <inheritdoc/>
    public override async Task<bool> OnSaveChangesAsync(BenefitTypesWCodes? param, bool showSuccessMessage, bool stayOnRecord)
    {
        if (param is null) { return false; }
        try
        {
            ShowBusy("Saving changes to benefit");

            // Runs first, so the name used in the duplicate check below is known to be non-empty
            // and cannot be null.
            if (!ValidateRecord(param))
            {
                WpfMessageBox.Show(this.WpfWindow, $"The benefit name was not entered." + Environment.NewLine + $"Please make sure that the benefit name is entered.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                this.HideBusy(false);
                return false;
            }

            // Applies only to saved records whose stored CalcType differs from the edited one; the
            // user must confirm, and then titles are reset to the new type's defaults.
            if (param.IsNewRecord() == false &&
                _benefitTypesTable.GetColumnOriginalValue(param, nameof(BenefitTypes.CalcType)) as int? != param.CalcType)
            {
                if (WpfMessageBox.Show(this.WpfWindow, "Changing a benefit calculation type does not update the existing default parameters." + Environment.NewLine + "Also, any existing employee parameter values may be incorrect with the new calculation type." +
                    Environment.NewLine + "Review all employee's parameters that are using this benefit before your next payroll calculation.", "Parameter Titles Change", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) != MessageBoxResult.OK)
                {
                    this.HideBusy(false);
                    return false;
                }

                SetDefaultParamTitles(param);
            }

            //new record and all of the param titles are blank, set the param titles to default values
            if (IsAdding
                && (string.IsNullOrEmpty(param.PRParam1Title) && string.IsNullOrEmpty(param.PRParam2Title) && string.IsNullOrEmpty(param.PRParam3Title) && string.IsNullOrEmpty(param.PRParam4Title) && string.IsNullOrEmpty(param.PRParam5Title)))
            {
                SetDefaultParamTitles(param);
            }

            //if new name entered. verify it has not been entered by another benefit type
            var oldnameVal = _benefitTypesTable.GetColumnOriginalValue(param, nameof(BenefitTypes.BenefitTypesName));
            // Comparison is ordinal and case-sensitive, so changing only letter case still
            // triggers the uniqueness check.
            if (!param.BenefitTypesName.Equals(oldnameVal))
            {

                // Starts as a duplicate and is cleared only when both the local rows and the
                // database show no other benefit with this name.
                bool nameHasDuplicate = true;

                //first check local Wahoo Table contents
                if (!_benefitTypesTable.Rows.Any(fd => fd.BenefitTypesId != param.BenefitTypesId && fd.BenefitTypesName.Equals(param.BenefitTypesName)))
                {
                    //then verify against database if not found locally.  There could be other benefits not loaded.
                    var validatedName = AntiSqlInjection.ValidateSqlValue(param.BenefitTypesName.Replace("'", "''"));
                    // Single quotes are doubled before the name is placed in the SQL literal, and
                    // the result is passed through ValidateSqlValue.
                    var benId = await this.WahooConnection.ExecuteScalerAsync($"SELECT BenefitTypesId FROM {nameof(BenefitTypes)} WHERE BenefitTypesName = '{validatedName}'");
                    // Any returned id, including this record's own, keeps the duplicate flag set.
                    if (benId == null) { nameHasDuplicate = false; }
                }

                if (nameHasDuplicate)
                {
                    WpfMessageBox.Show(this.WpfWindow, $"There is already a benefit using the same name." + Environment.NewLine + $"Please make sure that the benefit name is unique.", "Duplicate Benefit Name", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    this.HideBusy(false);
                    return false;
                }
            }

            this.DataGridBeginUpdate();
            // Writes only the given row through the table.
            await _benefitTypesTable.UpdateAsync(param);

            if (showSuccessMessage == true)
            {
                await GaltezaBaseViewModel.ShowSaveConfirmationAsync(WpfWindow, "The changes made to this Benefit have been saved successfully.", "Changes saved successfully", MenuId.Payroll);
            }

            IsAdding = false;
            this._holdPreviousRecord = null;
            // Reloading refreshes the row from the database and recomputes its display codes after
            // the write.
            await this.OnReloadRecordAsync(param);
            this.DataGridEndUpdate();
            this.DataGridEndUpdate();

            if (stayOnRecord)
            {
                // Without stayOnRecord the selection is left to whatever the reload produced.
                await SetCurrentItem(param);
            }

            return true;

        }
        catch (Exception ex)
        {
            this.State = "Search";
            this.HideBusy(true);
            _logger?.LogError(ex, "Error saving the benefit.");
            WpfMessageBox.Show(this.WpfWindow, "There was an issue saving the changes to the benefit.", "Save error", exception: ex);
        }
        finally
        {
            this.HideBusy(true);
        }

        // Reached only after an exception; every successful path returns true above.
        return false;
    }

    /// <inheritdoc/>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.Payroll);
            // All three tables are configured before the first refresh reads into them.
            this.WahooTableConfiguration(this._benefitTypesTable);
            this.WahooTableConfiguration(this.DeductionTypesTable);
            this.WahooTableConfiguration(this.PrTypesTable);
            State = "Search";
            // State is set to Search before the first load, and the search window is raised
            // afterwards.
            await OnRefreshAsync(false);
            SearchWindowOnTop();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Benefits.");
            WpfMessageBox.Show(this.WpfWindow, "Unable to load Benefits.", "Load Error", exception: ex);
            this.IsLoadedCompleted = true;
            this.WpfWindow?.Close();
        }
    }

    #endregion
}

public partial class BenefitTypesWCodes : BenefitTypes
{
    /// <summary>
    /// Display-only codes filled by SetDisplayCodes from the lookup tables, not from the benefit's
    /// own columns.
    /// </summary>
    [ObservableProperty, WahooIgnore] private string? _dedCode;

    [ObservableProperty, WahooIgnore] private string? _prCode;
}
