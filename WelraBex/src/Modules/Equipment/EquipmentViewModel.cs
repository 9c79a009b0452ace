/*
 * Backs the equipment maintenance window. It loads every equipment row with its latest hours and
 * miles readings, reloads the selected record's tires, specs, notes and fixed-asset lines, and
 * saves or deletes a record together with its child rows inside one database transaction. The
 * work-order and history tabs are filled on demand by commands that build SQL from the current
 * item's id or code and from date ranges held in observable properties. OnLoadedAsync configures
 * the tables and then calls OnRefreshAsync, which loads the pick lists, fixed assets and GL
 * account data before the equipment rows. Selection changes go through OnCurrentItemChangedAsync,
 * which clears the per-record history tables and reloads the record unless it has unsaved edits.
 * _holdPreviousRecord links OnAddAsync to OnCancelAddAsync.
 */
#pragma warning disable IDE1006 // Naming Styles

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
using WelraBex.Modules.SharedView;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WahooORM;

namespace WelraBex.Modules.Equipment;

public partial class EquipmentViewModel : CogMaintBaseViewModel<EquipmentWMeters>
{
    #region Properties - (Tables & Columns)

    /// <summary>
    /// Every equipment row read by OnRefreshAsync, with the hours and miles columns joined in.
    /// GridItemsSource is either these Rows or a filtered copy of them.
    /// </summary>
    public WahooORM.WahooTable<EquipmentWMeters> EquipmentTable { get; }

    /// <summary>
    /// Active entries of the 'EquSpecs' pick list plus a blank item. Spec lines of the current
    /// record find their PickItem here by PickListID, so this table must be loaded before a record
    /// is reloaded.
    /// </summary>
    public WahooORM.WahooTable<PickLists> EquSpecsTable { get; }

    /// <summary>
    /// Active entries of the 'Garage Locations' pick list plus a blank item. It is reloaded after
    /// the garages pull-down window closes.
    /// </summary>
    public WahooORM.WahooTable<PickLists> GaragesTable { get; }

    /// <summary>
    /// Work-order lines for the current equipment. They are filled only by LoadWorkOrdersAsync and
    /// emptied on every selection change.
    /// </summary>
    public WahooORM.WahooTable<WoLinesExt> WorkOrdersTable { get; }

    /// <summary>
    /// Labor GL transactions for the current equipment's code, filled by LoadHistoryAsync. Like the
    /// other history tables, it is emptied whenever the current item changes.
    /// </summary>
    public WahooORM.WahooTable<TransData> LaborHistoryTable { get; }

    /// <summary>
    /// GL transactions tied to the current equipment's labor rows through SOEControlNbr, filled by
    /// LoadHistoryAsync.
    /// </summary>
    public WahooORM.WahooTable<TransData> AdditionalEquHistoryTable { get; }

    /// <summary>
    /// Inventory charge transactions for the current equipment, with a fallback description taken
    /// from the inventory table.
    /// </summary>
    public WahooORM.WahooTable<TransData> InvHistoryTable { get; }

    /// <summary>
    /// Meter readings for the current equipment with the name of the user who entered each one.
    /// </summary>
    public WahooORM.WahooTable<EquMeterHistory> EquMeterHistoryTable { get; }

    /// <summary>
    /// GL transactions found by matching account segments that contain the equipment code. It stays
    /// empty when no matching account exists.
    /// </summary>
    public WahooORM.WahooTable<TransData> OtherHistoryTable { get; }

    /// <summary>
    /// A few columns of every fixed asset, read on each refresh and not limited to the current
    /// equipment.
    /// </summary>
    public WahooORM.WahooTable<FixedAss> FixedAssetsTable { get; }

    #endregion

    /// <summary>
    /// Set to a new line by AddSpecLine, to the last remaining row after a delete, and to the first
    /// row after a record reload.
    /// </summary>
    [ObservableProperty]
    private EquSpecs? _selectedSpecsLine;
    /// <summary>
    /// Set to a new note by AddEquNote and cleared when the selected note is deleted.
    /// </summary>
    [ObservableProperty]
    private EquNotes? _selectedEquNote;


    /// <summary>
    /// Set once in OnLoadedAsync from the pick-list menu rights. Both pick-list commands check it
    /// before opening the pull-down items window.
    /// </summary>
    [ObservableProperty]
    private bool _canOpenPullDownItems;
    /// <summary>
    /// Set from the work-order menu rights. OpenWorkOrder shows a message when it is false, while
    /// ShowWorkOrderMaint just returns.
    /// </summary>
    [ObservableProperty]
    private bool _canOpenWorkOrders;
    /// <summary>
    /// OnAddAsync resets this to 0 so a new record opens on the first tab.
    /// </summary>
    [ObservableProperty]
    private int _selectedTabIndex;
    /// <summary>
    /// Starts five years before today. LoadWorkOrdersAsync replaces the whole range when the end is
    /// earlier than the start.
    /// </summary>
    [ObservableProperty]
    private DateTime _woLoadStartDate;
    /// <summary>
    /// Ends today by default. It is compared with the start before each work-order load.
    /// </summary>
    [ObservableProperty]
    private DateTime _woLoadEndDate;
    /// <summary>
    /// Starts five years before today. LoadHistoryAsync pulls it forward to the end date when it is
    /// later than the end.
    /// </summary>
    [ObservableProperty]
    private DateTime _historyLoadStartDate;
    /// <summary>
    /// Inclusive end of the range used by every history query. Its date part is formatted as
    /// yyyyMMdd.
    /// </summary>
    [ObservableProperty]
    private DateTime _historyLoadEndDate;

    /// <summary>
    /// Null when the parameterless constructor is used, so every log call goes through the
    /// null-conditional operator.
    /// </summary>
    private readonly ILogger<EquipmentViewModel>? _logger;

    /// <summary>
    /// The record that was current when OnAddAsync started. OnCancelAddAsync restores it and clears
    /// it, and a successful save also clears it.
    /// </summary>
    private EquipmentWMeters? _holdPreviousRecord;

    /// <summary>
    /// Loaded in OnRefreshAsync and used by LoadHistoryAsync to find the accounts whose segments
    /// hold the equipment code. When it is null, the other-history tab stays empty.
    /// </summary>
    private readonly GlAcctData? _glAcctData;

    /// <summary>
    /// A single instance reused by OnDocManagementAsync. Each call overwrites all the fields it
    /// sets before sending.
    /// </summary>
    private readonly DocumentDataForIpc _documentDataForIpc;

    /// <summary>
    /// The value passed to OnLoadedAsync. The next OnRefreshAsync uses it once to select the
    /// equipment with that code and then clears it, so later refreshes keep the user's own
    /// selection.
    /// </summary>
    private string? _codeParam;

    #region Constructor

    /// <summary>
    /// Chains to the parameterless constructor first, so the tables and date ranges exist before
    /// the logger and GL data are stored.
    /// </summary>
    public EquipmentViewModel(
        ILogger<EquipmentViewModel> logger,
        GlAcctData glAcctData
    ) : this()
    {
        // Kept for error logging in every catch block.
        _logger = logger;
        // Kept for the account lookups in LoadHistoryAsync.
        _glAcctData = glAcctData;
    }

    /// <summary>
    /// Creates empty tables and sets default date ranges. The tables get their configuration later,
    /// in OnLoadedAsync, through WahooTableConfiguration.
    /// </summary>
    public EquipmentViewModel() : base()
    {
        // The IPC data object is created once here and filled on each document-management call.
        _documentDataForIpc = new();

        // The table objects are created once here and reused by every load, so their Rows can stay
        // bound.
        EquipmentTable = new();
        EquSpecsTable = new();
        GaragesTable = new();
        WorkOrdersTable = new();
        LaborHistoryTable = new();
        AdditionalEquHistoryTable = new();
        InvHistoryTable = new();
        EquMeterHistoryTable = new();
        OtherHistoryTable = new();
        FixedAssetsTable = new();

        // Both start dates are midnight five years before now, and both end dates are today.
        WoLoadStartDate = DateTime.Now.AddYears(-5).Date;
        WoLoadEndDate = DateTime.Today;
        HistoryLoadStartDate = DateTime.Now.AddYears(-5).Date;
        HistoryLoadEndDate = DateTime.Today;

        // The document button is shown only when the system setting enables documents.
        ShowDocManagementButton = StaticData.SysGaltezaDocumentsEnabled;
        // AllowFiltering lets OnFilterAsync act on the disposal-date filter.
        AllowFiltering = true;
    }
    #endregion

    #region Commands

    #region Specs & Tires

    /// <summary>
    /// Adds a tire row linked to the current equipment. It does nothing when there is no current
    /// item or its tires table has not been created yet.
    /// </summary>
    [RelayCommand]
    private void AddTireLine()
    {
        // The tires table is created by OnAddAsync or OnReloadRecordAsync, so it can be null
        // before either has run.
        if (CurrentItem?.EquTiresTable is null)
            return;

        // EquId is set at once for display. OnSaveChangesAsync assigns it again from the saved
        // record before writing the tires.
        CurrentItem.EquTiresTable.NewRow(true).EquId = CurrentItem.EquipmenId;
    }

    /// <summary>
    /// Adds a spec line, selects it, and scrolls the specs grid to it. The cast requires the view
    /// model to be hosted in an EquipmentWindow.
    /// </summary>
    [RelayCommand]
    private void AddSpecLine()
    {
        if (CurrentItem?.EquSpecsTable is null)
            return;

        // The new line has no PickItem until the user picks a spec type. Until then, validation
        // rejects the save.
        SelectedSpecsLine = CurrentItem.EquSpecsTable.NewRow(true);
        SelectedSpecsLine.EquId = CurrentItem.EquipmenId;
        ((EquipmentWindow)WpfWindow).SpecsDataGrid
            .ExpandAndScrollToRecord(SelectedSpecsLine);
    }

    /// <summary>
    /// Needs delete rights, a tires table and a confirmed prompt. The row is removed from the
    /// in-memory table, and the save's UpdateAsync writes the removal.
    /// </summary>
    [RelayCommand]
    private async Task DeleteTireLineAsync(EquTires? param)
    {
        // The confirmation is awaited last, so the prompt only appears when the user may delete
        // and a table exists.
        if (!UserCanDelete || CurrentItem?.EquTiresTable is null || !await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected tire?"))
            return;

        CurrentItem.EquTiresTable.DeleteRow(param);
    }

    /// <summary>
    /// Needs the same rights and confirmation as a tire delete, then moves the selection to the
    /// remaining specs.
    /// </summary>
    [RelayCommand]
    private async Task DeleteSpecLineAsync(EquSpecs? param)
    {
        if (!UserCanDelete || CurrentItem?.EquSpecsTable is null || !await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected specification?"))
            return;

        CurrentItem.EquSpecsTable.DeleteRow(param);
        // The selection moves to the last remaining spec, or to null when none are left.
        SelectedSpecsLine = CurrentItem?.EquSpecsTable.Rows.LastOrDefault();
    }

    /// <summary>
    /// Routes a new-row request by the header text of the selected tab. Only the two listed headers
    /// respond. Any other tab, or a selected item that is not a TabItemExt, does nothing, and
    /// renaming either header breaks this mapping.
    /// </summary>
    [RelayCommand]
    public void InLineEditNewRow()
    {
        // The null-conditional makes a missing TabItemExt fall through the switch with a null
        // value.
        switch ((((EquipmentWindow)WpfWindow).EquTabControl.SelectedItem as TabItemExt)?.Header.ToString())
        {
            case "Tires & Specs":
                // Goes through the command, so the same checks as the button apply.
                AddSpecLineCommand.Execute(null);
                break;
            case "Notes":
                // Goes through the command, so AddEquNote's edit-rights check applies.
                AddEquNoteCommand.Execute(null);
                break;
        }
    }

    #endregion

    #region Specs & Garages

    /// <summary>
    /// Lets the user edit the EquSpecs pick list in a modal PullDownItemsWindow. It then reloads
    /// the pick list and points existing spec lines at the reloaded entries, keeping their modified
    /// state where their pick list id is unchanged.
    /// </summary>
    [RelayCommand]
    private async Task LoadSpecsPickListWindow(EquSpecs? param)
    {
        // Without pick-list rights, a message is shown and nothing opens.
        if (!CanOpenPullDownItems)
        {
            WpfMessageBox.Show(WpfWindow, "You do not have permission to open Pull Down Items." +
                    Environment.NewLine + "Please contact your administrator.", "Permission Denied");
            return;
        }

        try
        {
            // The busy indicator stays up while the modal window is open and is hidden in the
            // finally block.
            ShowBusy("Editing specifications");

            // Temporarily store the items that have changes so when the pulldown items window is closed, when back here we can restore the changes
            var existingSpecsWithChanges = CurrentItem?.EquSpecsTable?.Rows
                .Select(s => new { Spec = s, OriginalPickListId = s.PickListID, s.WahooModified })
                .ToList();

            // The rest runs only when the loaded window and its view model have the expected
            // types. Otherwise only the busy indicator is shown and hidden.
            if ((GaltezaWindowService.CogLoadWindow<PullDownItemsWindow>(WpfWindow, "EquSpecs")
                is PullDownItemsWindow window) && (window.BaseWindowViewModel as PullDownItemsViewModel
                is PullDownItemsViewModel viewModel))
            {
                // Disable some functionality
                viewModel.AllowPickListSetChanges = false;

                // Set the viewmodel current dropdown item
                viewModel.PassedDropDownId = param?.PickListID ?? 0;

                if (window is PullDownItemsWindow tyep)
                {
                    // The dialog opens centred on this window without the main-window button, the
                    // minimize button or a saved position.
                    tyep.ShowMainWindowButton = Visibility.Collapsed;
                    tyep.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    tyep.SaveWindowPosition = false;
                    tyep.ShowMinimizeButton = false;
                }

                // WPF's ShowDialog throws on a window that is already visible, so the window is
                // hidden first.
                window.Hide();
                // Blocks until the user closes the pull-down window. Only then is the pick list
                // reloaded.
                window.ShowDialog();

                // Replaces the pick-list rows, so spec lines still refer to the old entry objects
                // until they are relinked below.
                await LoadEquSpecs();

                // Restore the pick items and the modified state of the specs that were loaded before the pick list was edited
                if (existingSpecsWithChanges is not null)
                {
                    foreach (var existingSpec in existingSpecsWithChanges)
                    {
                        // Example: a spec captured with id 5 gets the reloaded entry with id 5. If
                        // that entry was deactivated, the search finds nothing (only IsActive = 1
                        // rows are loaded), and the null PickItem later fails validation as a
                        // missing spec type.
                        existingSpec.Spec.PickItem = EquSpecsTable.Rows.FirstOrDefault(fd => fd.PickListID == existingSpec.OriginalPickListId);
                        // The captured modified state is put back only when the current PickListID
                        // still equals the captured one. A line whose id changed keeps its new
                        // state.
                        if (existingSpec.Spec.PickListID == existingSpec.OriginalPickListId)
                        {
                            existingSpec.Spec.WahooModified = existingSpec.WahooModified;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure while opening the window or reloading is logged and shown. The finally
            // block hides the busy indicator in both cases.
            _logger?.LogError(ex, "There was an issue with updating the specifications list.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with updating the specifications list.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// Works like the specs pick-list command but for garage locations. It reapplies the current
    /// item's garage and modified state after the garages list is reloaded.
    /// </summary>
    [RelayCommand]
    private async Task LoadGaragesPickListWindow()
    {
        // Without pick-list rights, a message is shown and nothing opens.
        if (!CanOpenPullDownItems)
        {
            WpfMessageBox.Show(WpfWindow, "You do not have permission to open Pull Down Items." +
                    Environment.NewLine + "Please contact your administrator.", "Permission Denied");
            return;
        }

        try
        {
            ShowBusy("Editing garages");

            // "Garage Locations" matches the PickListSet value that LoadGarages reads.
            Window creatingWindow = GaltezaWindowService.CogLoadWindow<PullDownItemsWindow>(WpfWindow, "Garage Locations");
            if (creatingWindow is PullDownItemsWindow window && window.BaseWindowViewModel as PullDownItemsViewModel is PullDownItemsViewModel viewModel)
            {
                // Both values are captured before the dialog opens, so the restore below uses the
                // state from before the edit.
                var existingGarage = CurrentItem?.GarageId;
                var holdWahooModified = CurrentItem?.WahooModified;

                // Disable some functionality
                viewModel.AllowPickListSetChanges = false;

                // Set the viewmodel current dropdown item
                viewModel.PassedDropDownId = existingGarage ?? 0;

                if (creatingWindow is PullDownItemsWindow tyep)
                {
                    tyep.ShowMainWindowButton = Visibility.Collapsed;
                    tyep.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    tyep.SaveWindowPosition = false;
                    tyep.ShowMinimizeButton = false;
                }

                // Hidden first because ShowDialog throws on a window that is already visible.
                creatingWindow.Hide();
                creatingWindow.ShowDialog();

                // Rebuilds GaragesTable from the database, including the blank item.
                await LoadGarages();

                // restore the existing garage item
                if (existingGarage is not null && CurrentItem is not null)
                {
                    // Assigning null before the held id changes the property twice. Bindings then
                    // re-read the garage against the reloaded list instead of seeing an unchanged
                    // value.
                    CurrentItem.GarageId = null;
                    CurrentItem.GarageId = existingGarage;
                }
                if (holdWahooModified is not null)
                {
                    // Puts back the modified state held before the dialog, so the null-then-back
                    // assignment does not leave the record marked as edited.
                    CurrentItem?.WahooModified = holdWahooModified.Value;
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged and shown. The finally block hides the busy indicator.
            _logger?.LogError(ex, "There was an issue with updating the garages list.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with updating the garages list.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
        finally
        {
            HideBusy();
        }
    }

    #endregion

    #region Work Orders

    /// <summary>
    /// Loads the current equipment's work-order lines within the work-order date range. Nothing
    /// happens for no current item, a new record, or a record without a code.
    /// </summary>
    [RelayCommand]
    private async Task LoadWorkOrdersAsync()
    {
        if (CurrentItem is null || CurrentItem.IsNewRecord() || string.IsNullOrEmpty(CurrentItem.Code))
        {
            return;
        }

        // An inverted range is replaced rather than swapped.
        if (WoLoadEndDate < WoLoadStartDate)
        {
            DateTime today = DateTime.Today;
            // The start becomes two years before the fiscal-year start date, or two years before
            // today when that date is not set. The end becomes today.
            WoLoadStartDate = StaticData.SysFiscalYearStartDate.GetValueOrDefault(today).AddYears(-2);
            WoLoadEndDate = today;
        }

        try
        {
            ShowBusy("Loading work orders");

            // The subquery limits WorkOrde rows to this equipment and date range before the join
            // to WOLines. Dates go in as yyyyMMdd, and rows are ordered newest first, then by
            // work-order number descending.
            string query = "SELECT wol.WONbr, wol.WOLineNbr, wo.WODate, wol.CompletedDate, wol.TaskName, wol.Description, wol.Notes "
                           + $"FROM (SELECT * FROM {nameof(WorkOrde)} WHERE EquId = '{CurrentItem.EquipmenId}' " +
                            $"AND WODate BETWEEN '{WoLoadStartDate:yyyyMMdd}' AND '{WoLoadEndDate:yyyyMMdd}') AS wo "
                           + $"INNER JOIN {nameof(WOLines)} AS wol ON wo.WONbr = wol.WONbr "
                           + "ORDER BY WODate DESC, WONbr DESC";

            // The result replaces the rows of WorkOrdersTable.
            await WorkOrdersTable.PrepareWahooQueryAndReadResults(query);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with loading the work orders.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with loading the work orders.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
        finally
        {
            HideBusy();
        }
    }

    /// <summary>
    /// Opens the work order of the chosen line. When the user lacks the right, a message explains
    /// why nothing opens.
    /// </summary>
    [RelayCommand]
    private void OpenWorkOrder(WOLines? param)
    {
        if (!CanOpenWorkOrders)
        {
            WpfMessageBox.Show(WpfWindow, "You do not have permission to open Work Orders." +
                    Environment.NewLine + "Please contact your administrator.", "Permission Denied");
            return;
        }

        // Passes only the work-order number. The line number is not used.
        ShowWorkOrderMaint(param.WONbr);
    }

    #endregion

    #region History

    /// <summary>
    /// Fills the five history tables in turn for the current equipment and date range. A failure
    /// stops the sequence and shows one error, and tables loaded before it keep their rows.
    /// </summary>
    [RelayCommand]
    private async Task LoadHistoryAsync()
    {
        // New or code-less records have no history to load.
        if (CurrentItem is null || CurrentItem.IsNewRecord() || string.IsNullOrEmpty(CurrentItem.Code))
        {
            return;
        }

        // Example: a start after the end becomes equal to the end, which gives a one-day range.
        if (HistoryLoadStartDate > HistoryLoadEndDate)
        {
            // Only the start moves. The end date is kept.
            HistoryLoadStartDate = HistoryLoadEndDate;
        }

        try
        {
            ShowBusy("Loading history");

            // Load the labor history
            var laborHistoryDataQuery = $"SELECT EffDate, EmpNbr, Amount, Qty, HrsType, WONbr, WOLineNbr FROM {nameof(GLTrans)} "
                                        + $"WHERE SOE = 'PR' AND SOEType = 'PR' AND EquNbr = '{CurrentItem.Code.Replace("'", "''")}' "
                                        + $"AND EFFDATE BETWEEN '{HistoryLoadStartDate:yyyyMMdd}' AND '{HistoryLoadEndDate.Date:yyyyMMdd}' "
                                        + "ORDER BY EFFDATE DESC";

            // Notifications are suppressed while reading so the grid is not updated row by row.
            LaborHistoryTable.Rows.SuppressChangeNotifications = true;
            await LaborHistoryTable.PrepareWahooQueryAndReadResults(laborHistoryDataQuery);
            LaborHistoryTable.Rows.SuppressChangeNotifications = false;


            // Load the Additional Irems History
            var additionalItemHistoryDataQuery = $"SELECT EffDate, EmpNbr, EquNbr, Amount, Rate, Qty, JrnlNbr, HrsType "
                                                 + $"FROM (SELECT * FROM {nameof(GLTrans)} WHERE SOE = 'EQU' AND SOEType = 'EQU' AND EFFDATE BETWEEN '{HistoryLoadStartDate:yyyyMMdd}' AND '{HistoryLoadEndDate.Date:yyyyMMdd}') AS ge "
                                                 + $"INNER JOIN (SELECT SOEControlNbr FROM {nameof(GLTrans)} "
                                                     + $"WHERE SOE = 'PR' AND SOEType = 'PR' AND EquNbr = '{CurrentItem.Code.Replace("'", "''")}' "
                                                     + $"AND EFFDATE BETWEEN '{HistoryLoadStartDate:yyyyMMdd}' AND '{HistoryLoadEndDate.Date:yyyyMMdd}') AS gp ON gp.SOEControlNbr = ge.SOEControlNbr "
                                                 + "ORDER BY ge.EffDate DESC, ge.SOEControlNbr DESC, ge.EmpNbr";

            // Notifications are suppressed while the rows are read.
            AdditionalEquHistoryTable.Rows.SuppressChangeNotifications = true;
            await AdditionalEquHistoryTable.PrepareWahooQueryAndReadResults(additionalItemHistoryDataQuery);
            AdditionalEquHistoryTable.Rows.SuppressChangeNotifications = false;


            // Load the Inventory History
            var inventoryHistoryDataQuery = $"SELECT EffDate, UPPER(InvenType) AS InvenType, InvCode, COALESCE(NULLIF(GLT.Description, ''), inv.Description) AS Description, Qty, Rate, Amount, JrnlNbr "
                                            + $"FROM (SELECT * FROM {nameof(GLTrans)} WHERE SOE = 'INV' AND SOEType = 'CHG' AND EquNbr = '{CurrentItem.Code.Replace("'", "''")}' "
                                            + $"AND EFFDATE BETWEEN '{HistoryLoadStartDate:yyyyMMdd}' AND '{HistoryLoadEndDate.Date:yyyyMMdd}') AS glt "
                                            + $"LEFT JOIN {nameof(Inventor)} AS inv ON glt.InvCode = inv.Code "
                                            + "ORDER BY EffDate DESC, InvenType, InvCode";

            // Notifications are suppressed while the rows are read.
            InvHistoryTable.Rows.SuppressChangeNotifications = true;
            await InvHistoryTable.PrepareWahooQueryAndReadResults(inventoryHistoryDataQuery);
            InvHistoryTable.Rows.SuppressChangeNotifications = false;

            // Load Meter History
            var meterHistoryDataQuery = $"SELECT EM.*, U.UserName FROM {nameof(EquMeterHistory)} EM LEFT JOIN {nameof(Users)} U ON EM.UserId = U.UserId "
                                        + $"WHERE EM.EquId = {CurrentItem.EquipmenId} AND EM.[Date] BETWEEN '{HistoryLoadStartDate:yyyyMMdd}' AND '{HistoryLoadEndDate:yyyyMMdd}' "
                                        + "ORDER BY EM.Date DESC, EM.MeterType DESC";

            // Notifications are suppressed while the rows are read.
            EquMeterHistoryTable.Rows.SuppressChangeNotifications = true;
            await EquMeterHistoryTable.PrepareWahooQueryAndReadResults(meterHistoryDataQuery);
            EquMeterHistoryTable.Rows.SuppressChangeNotifications = false;

            // Load the other history data (purchases, transfers, other, and sold/disposal)
            // Because those transactions work by simply inserting the equipment item as an account segment (e.g 4-DEE-1 or similar) and because each account has
            // a different number of levels (and thus a different number of segments), we need to iterate through the accounts and create a query
            // that checks for the equipment item in each account segment.
            OtherHistoryTable.Rows.SuppressChangeNotifications = true;
            // Because the table is cleared here, a reload with a new range leaves it empty when no
            // account is found or _glAcctData is null.
            OtherHistoryTable.Rows.Clear(); // Clear the table first to initialize it
            if (_glAcctData is not null)
            {
                // Sized for the three account lookups below.
                var accounts = new List<GLAccts>(3);
                // Each lookup combines a content string with the equipment code at the configured
                // equipment level. A null result is skipped.
                GLAccts? disposalAccount = _glAcctData.GetAccountFromContent(
                    "DEE",
                    CurrentItem.Code,
                    AppSettings.SysEquipmentLevel);
                if (disposalAccount is not null)
                {
                    accounts.Add(disposalAccount);
                }

                GLAccts? purchaseAccount = _glAcctData.GetAccountFromContent(
                    "DFE",
                    CurrentItem.Code,
                    AppSettings.SysEquipmentLevel);
                if (purchaseAccount is not null)
                {
                    accounts.Add(purchaseAccount);
                }

                GLAccts? transferAccount = _glAcctData.GetAccountFromContent(
                    "ECO",
                    CurrentItem.Code,
                    AppSettings.SysEquipmentLevel);
                if (transferAccount is not null)
                {
                    accounts.Add(transferAccount);
                }

                // With no account found, no query runs and the table stays empty.
                if (accounts.Count > 0)
                {
                    // Create the logic to load data from GLTrans
                    // Register all segment conditions
                    List<string> accountSegmentConditions = new(accounts.Count);
                    foreach (var acct in accounts)
                    {
                        // Example: an account with Acct1 "4", Acct2 "A" and the other segments
                        // null gives "(Acct1 = '4' AND Acct2 = 'A' AND Acct3 IS NULL AND … AND
                        // Acct8 IS NULL)". The groups for each account are joined with OR.
                        accountSegmentConditions.Add("(" + string.Join(" AND ", AcctSegmentToSqlCondition(acct.Acct1, 1),
                            AcctSegmentToSqlCondition(acct.Acct2, 2),
                            AcctSegmentToSqlCondition(acct.Acct3, 3),
                            AcctSegmentToSqlCondition(acct.Acct4, 4),
                            AcctSegmentToSqlCondition(acct.Acct5, 5),
                            AcctSegmentToSqlCondition(acct.Acct6, 6),
                            AcctSegmentToSqlCondition(acct.Acct7, 7),
                            AcctSegmentToSqlCondition(acct.Acct8, 8)) + ")");
                    }
                    // Leaves out the SOE values covered by the other tabs and any row that carries
                    // an inventory code. Only the account match, within the date range, selects
                    // rows.
                    string otherEquHistoryQuery =
                        "SELECT EffDate, SOE, SOEType, VendorCode, InvoiceNbr, Description, Qty, Amount, WONbr, WOLineNbr, JrnlNbr, JrnlLine "
                        + $"FROM {nameof(GLTrans)} "
                        + "WHERE SOE NOT IN ('PR', 'EQU', 'INV') AND (InvCode IS NULL OR InvCode = '') AND (" +
                        $"{string.Join(" OR ", accountSegmentConditions)}) "
                        + $"AND EffDate BETWEEN '{HistoryLoadStartDate:yyyyMMdd}' AND '{HistoryLoadEndDate.Date:yyyyMMdd}' "
                        + "ORDER BY EffDate DESC, SOE, SOEType, JrnlNbr, JrnlLine";

                    // Runs only when at least one account condition exists.
                    await OtherHistoryTable.PrepareWahooQueryAndReadResults(otherEquHistoryQuery);
                }
            }
            // Turned back on whether or not the query ran.
            OtherHistoryTable.Rows.SuppressChangeNotifications = false;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with loading the history.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with loading the history.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
        finally
        {
            HideBusy();
        }
    }

    #endregion

    #region Notes
    /// <summary>
    /// Adds a note dated today for the current equipment, selects it, and scrolls it into view.
    /// </summary>
    [RelayCommand]
    private void AddEquNote()
    {
        // Needs edit rights, unlike the spec and tire add commands.
        if (!UserCanEdit || CurrentItem?.EquNotesTable is null)
            return;
        var newRecord = CurrentItem.EquNotesTable.NewRow(true);
        newRecord.EquId = CurrentItem.EquipmenId;
        // Validation rejects two notes with the same Date. A second note added today must have its
        // date changed before the record can be saved.
        newRecord.Date = DateTime.Today;

        SelectedEquNote = newRecord;
        ((EquipmentWindow)WpfWindow).EquNotesDataGrid
            .ExpandAndScrollToRecord(newRecord);
    }

    /// <summary>
    /// Removes a note after rights are checked and the user confirms. The database delete is
    /// written when the record is saved.
    /// </summary>
    [RelayCommand]
    private async Task DeleteEquNoteAsync(EquNotes? param)
    {
        if (!UserCanDelete || CurrentItem?.EquNotesTable is null)
            return;

        if (!await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected note?"))
            return;

        // The row is removed from the in-memory table only.
        CurrentItem.EquNotesTable.DeleteRow(param);

        //If the deleted equipment note is selected, clear the selected note to clear the selected rows on the splitter grid
        if (ReferenceEquals(SelectedEquNote, param))
            SelectedEquNote = null;
    }
    #endregion

    #endregion

    #region Public methods

    /// <summary>
    /// Opens the work order with the given number in a modal WorkOrderWindow owned by this window.
    /// Without the right, it returns without a message.
    /// </summary>
    public void ShowWorkOrderMaint(int woNbr)
    {
        if (!CanOpenWorkOrders)
            return;

        // CogShowDialog receives the owner window, the work-order number and a fixed extra
        // argument.
        GaltezaWindowService.CogShowDialog<WorkOrderWindow>(WpfWindow, woNbr, 177);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Reads the active EquSpecs pick-list entries ordered by PickListEntry and adds a blank item.
    /// Notifications stay suppressed until both steps are done.
    /// </summary>
    private async Task LoadEquSpecs()
    {
        EquSpecsTable.Rows.SuppressChangeNotifications = true;

        const string readQuery = $"SELECT * FROM {nameof(PickLists)} WHERE PickListSet = 'EquSpecs' AND IsActive = 1 ORDER BY PickListEntry";
        // The constant query has no parameters, so every call reads the same set.
        await EquSpecsTable.PrepareWahooQueryAndReadResults(readQuery);

        // The blank entry gives the combo boxes an empty choice.
        AddBlankItemToCollection(EquSpecsTable.Rows);

        EquSpecsTable.Rows.SuppressChangeNotifications = false;
    }

    /// <summary>
    /// Reads the active garage-location entries with a blank item, in the same way LoadEquSpecs
    /// reads the specs.
    /// </summary>
    private async Task LoadGarages()
    {
        GaragesTable.Rows.SuppressChangeNotifications = true;

        const string readQuery = $"SELECT * FROM {nameof(PickLists)} WHERE PickListSet = 'Garage Locations' AND IsActive = 1 ORDER BY PickListEntry";
        await GaragesTable.PrepareWahooQueryAndReadResults(readQuery);

        // The blank item lets the garage be left unset.
        AddBlankItemToCollection(GaragesTable.Rows);

        GaragesTable.Rows.SuppressChangeNotifications = false;
    }

    /// <summary>
    /// Checks the record before saving and stops at the first failure, showing its message and
    /// returning false. The checks run in order: the code is present and valid, every spec has a
    /// type, spec types are unique, every tire has a code and a positive quantity, tire codes are
    /// unique ignoring case, and note dates are unique.
    /// </summary>
    private bool ValidateEquipmentRecord(EquipmentWMeters equipmentRecord)
    {
        // Validate the code first
        if (string.IsNullOrEmpty(equipmentRecord.Code))
        {
            WpfMessageBox.Show(WpfWindow, "Enter a code for this equipment.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }
        else if (!Validators.IsValidCode(equipmentRecord.Code))
        {
            WpfMessageBox.Show(WpfWindow, $"{equipmentRecord.Code} is not a valid equipment code.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }

        if (equipmentRecord.EquSpecsTable is not null)
        {
            // Validate there are no specs that are missing a spec type (They have entered data in a row without selecting a Spec type)
            if (equipmentRecord.EquSpecsTable.Rows.Any(record => record.PickItem is null))
            {
                WpfMessageBox.Show(WpfWindow, $"One or more specs is missing a spec type.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // Check for duplications in spec types
            if (equipmentRecord.EquSpecsTable.Rows.Select(s => s.PickListID).HasDuplicates())
            {
                WpfMessageBox.Show(WpfWindow, $"Two or more specifications have the same type. Cannot save duplicate specs.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        if (equipmentRecord.EquTiresTable is not null)
        {
            // Check that all tires have a tire code
            if (equipmentRecord.EquTiresTable.Rows.Any(record => string.IsNullOrEmpty(record.TireNbr)))
            {
                WpfMessageBox.Show(WpfWindow, $"One or more tires is missing a tire code.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // Check that all tires have a quantity
            if (equipmentRecord.EquTiresTable.Rows.Any(record => (record.TireQty ?? 0) <= 0))
            {
                WpfMessageBox.Show(WpfWindow, $"One or more tires is missing a quantity.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // Check for duplications in tire codes (Cannot have two tires with the same tire code)
            if (equipmentRecord.EquTiresTable.Rows.Select(s => s.TireNbr).HasDuplicates(StringComparer.OrdinalIgnoreCase))
            {
                WpfMessageBox.Show(WpfWindow, $"Two or more tires have the same code. Cannot save duplicate tires.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        // Equipment notes validation
        if (equipmentRecord.EquNotesTable is not null)
        {
            //  One cannot have two notes on the same date
            if (equipmentRecord.EquNotesTable.Rows.Select(s => s.Date).HasDuplicates())
            {
                WpfMessageBox.Show(WpfWindow, $"Two or more notes have the same date. Cannot save notes with the same date.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Builds one segment clause for the other-history query. Example: level 3 with null gives
    /// "Acct3 IS NULL", and "A'B" gives "Acct3 = 'A''B'".
    /// </summary>
    private static string AcctSegmentToSqlCondition(string? acctSegment, int level)
    {
        return $"Acct{level} {(acctSegment is null ? "IS NULL" : $"= '{acctSegment.Replace("'", "''")}'")}";
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Reports pending changes for an equipment row when the base check finds any, or when its
    /// tires, specs or notes table has changes. A child table that is still null counts as
    /// unchanged, and any other record type relies on the base result only.
    /// </summary>
    public override bool CheckIfWahooRecordHasPendingChanges(WahooORM.WahooRecord record)
    {
        if (base.CheckIfWahooRecordHasPendingChanges(record))
        {
            return true;
        }

        if (record is EquipmentWMeters equWM)
        {
            // Check changes for child collections
            return ((equWM.EquTiresTable is not null && equWM.EquTiresTable.HasChanges())
                    || (equWM.EquSpecsTable is not null && equWM.EquSpecsTable.HasChanges())
                    || (equWM.EquNotesTable is not null && equWM.EquNotesTable.HasChanges()));
        }
        return false;
    }

    /// <summary>
    /// Starts a new equipment record with empty child tables and switches to the adding state. It
    /// stops if the current record has unsaved changes.
    /// </summary>
    public override async Task OnAddAsync()
    {
        try
        {
            // Stored before the pending-changes check, so the previous value is overwritten even
            // when the add stops.
            _holdPreviousRecord = CurrentItem;

            // Check if the current item has pending changes before attempting to add new item (null will also exit the method)
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                return;

            // Paired with the DataGridEndUpdate in OnCancelAddAsync, or with the second one
            // OnSaveChangesAsync calls while IsAdding is set.
            DataGridBeginUpdate();

            SelectedTabIndex = 0;
            // Create a new record in the table
            CurrentItem = EquipmentTable.NewRow(true);

            CurrentItem.EquSpecsTable = new();
            WahooTableConfiguration(CurrentItem.EquSpecsTable);
            // PrepareWahooQueryOnly receives a query filtered on id -1 and reads no rows, so the
            // new record starts with an empty specs table.
            await CurrentItem.EquSpecsTable.PrepareWahooQueryOnly($"SELECT * FROM {nameof(EquSpecs)} WHERE EquSpecsID = -1");

            CurrentItem.EquTiresTable = new();
            WahooTableConfiguration(CurrentItem.EquTiresTable);
            // The tires table is set up in the same way, empty.
            await CurrentItem.EquTiresTable.PrepareWahooQueryOnly($"SELECT * FROM {nameof(EquTires)} WHERE EquTiresId = -1");

            CurrentItem.EquNotesTable = new();
            WahooTableConfiguration(CurrentItem.EquNotesTable);
            // The notes table is set up in the same way, empty.
            await CurrentItem.EquNotesTable.PrepareWahooQueryOnly($"SELECT * FROM {nameof(EquNotes)} WHERE EquNotesId = -1");

            // The new state is entered only when the current item is really a new record.
            if (CurrentItem?.IsNewRecord() != true)
                return;

            // State and IsAdding together mark the window as adding.
            State = "New";
            IsAdding = true;
        }
        catch (Exception exp)
        {
            _logger?.LogError(exp, "An error occurred while trying to create a new Equipment item.");
            WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new Equipment item.",
                "Unable To Create New Equipment", MessageBoxButton.OK, MessageBoxImage.Error, ex: exp);
        }
    }

    /// <summary>
    /// Cancels an add after the user confirms. It undoes the new row, ends the grid update opened
    /// by OnAddAsync, and returns to the record that was current before.
    /// </summary>
    public override async Task OnCancelAddAsync(EquipmentWMeters? item)
    {
        // Nothing happens for a null item or a declined prompt.
        if (item is null || !await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?"))
            return;

        try
        {
            // Explicitly undo the bound changes made to the new row
            UndoTableChanges(EquipmentTable, item, true);

            // Closes the DataGridBeginUpdate call made in OnAddAsync.
            DataGridEndUpdate();
            // Restores the earlier record, which is null when there was none.
            await SetCurrentItem(_holdPreviousRecord);
            _holdPreviousRecord = null;

            // The state goes back to Modify.
            State = "Modify";

            await base.OnCancelAddAsync(item);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with canceling the new equipment.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new equipment.", "Cancel Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
    }

    /// <summary>
    /// Responds to a selection change. It clears grid filters and all per-record history tables,
    /// then reloads the new record from the database unless it has unsaved edits, and checks for
    /// documents and a thumbnail.
    /// </summary>
    public override async Task OnCurrentItemChangedAsync(EquipmentWMeters? oldValue, EquipmentWMeters? newValue)
    {
        try
        {
            ShowBusy("Loading equipment");
            if (WpfWindow is EquipmentWindow equWindow)
            {
                // Filters are cleared so the grids for the new record show all rows.
                equWindow.SpecsDataGrid.ClearFilters();
                equWindow.WoTasksDataGrid.ClearFilters();
            }
            // The history and work-order tabs must be loaded again by their commands for the new
            // record.
            WorkOrdersTable.Rows.Clear();
            LaborHistoryTable.Rows.Clear();
            AdditionalEquHistoryTable.Rows.Clear();
            InvHistoryTable.Rows.Clear();
            OtherHistoryTable.Rows.Clear();
            EquMeterHistoryTable.Rows.Clear();

            if (newValue is not null)
            {
                // Check for pending changes on the new record
                if (!CheckIfWahooRecordHasPendingChanges(newValue))
                {
                    await OnReloadRecordAsync(newValue);
                }

                // Documents are looked up by the EquipmenId primary key under the "EQU" source.
                IsDocAvailable = await CheckIfDocumentExists("EQU", DocumentRefTypes.PrimaryKey, newValue.EquipmenId);
                // The thumbnail is read only when the record has an ImageID.
                if (newValue.ImageID is not null)
                {
                    // Reads the Thumbnail column from Graphics for the record's ImageID into
                    // Image.
                    newValue.Image = await WahooConnection.ExecuteScalerAsync<byte[]>(
                        $"SELECT Thumbnail FROM {nameof(Graphics)} WHERE GraphicID = {newValue.ImageID}");
                }
            }
            else
            {
                // With no selection, no document can be available.
                IsDocAvailable = false;
            }
            await base.OnCurrentItemChangedAsync(oldValue, newValue);
            // Reached only on success. The catch block calls the other HideBusy form.
            HideBusy(false);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with loading the equipment.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with loading the equipment.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex);
            HideBusy();
        }
    }

    /// <summary>
    /// This one does delete if the item is selected in the gridmain
    /// </summary>
    public override async Task OnDeleteAsync(EquipmentWMeters? item)
    {
        if (item is null)
            return;

        ShowBusy("Deleting Equipment");
        try
        {
            // Declining the prompt hides the busy indicator and leaves the record as it was.
            if (!await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?"))
            {
                HideBusy(false);
                return;
            }

            if (item.IsNewRecord())
            {
                // Revert the row so it does not appear as pending changes
                EquipmentTable.UndoRow(item);
                // Moves the selection to the first record.
                await OnFirstAsync();

                // IsAdding stays true only if the record moved to is also new.
                IsAdding = CurrentItem?.IsNewRecord() ?? false;
                HideBusy(false);
                return;
            }

            ShowBusy("Verifying the equipment is not being used");
            // Stops the delete if other records still refer to this code.
            if (await CheckIfItemExistsAsync(item.Code, DataTypesToVerify.Equipment, WahooConnection, WpfWindow))
            {
                WpfMessageBox.Show(WpfWindow, "Cannot delete this equipment because it is currently being referenced in other " +
                                              "records.", "Equipment in Use", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy();
                return;
            }
            else
            {
                HideBusy(false);
            }

            // The grid index is kept so the grid returns to the same position after the row is
            // gone.
            int? holdIndex = GetDataGridIndex;
            // Passing 0 with Start opens a transaction and returns its id for the later calls.
            int transId = await WahooConnection.TransactionMaintAsync(0, SharedCode.TransactionActionEnum.Start);

            try
            {
                // Child rows are deleted by EquId, except EquGroup, which is keyed by the code.
                // EquPmParts are found through the EquPm ids, so they must go before EquPm, and
                // history goes before meters.
                var deleteQuery = $"DELETE FROM EquTires WHERE EquId = {item.EquipmenId}; " +
                                  $"DELETE FROM EquSpecs WHERE EquId = {item.EquipmenId}; " +
                                  $"DELETE FROM EquNotes WHERE EquId = {item.EquipmenId}; " +
                                  $"DELETE FROM EquGroup WHERE EquNbr = '{item.Code.Replace("'", "''")}'; " +
                                  $"DELETE EquPmParts FROM EquPmParts INNER JOIN (SELECT EquPmId FROM EquPm WHERE EquId = {item.EquipmenId}) AS ep on ep.EquPmId = EquPmParts.EquPmId; " +
                                  $"DELETE FROM EquPm WHERE EquId = {item.EquipmenId}; " +
                                  $"DELETE FROM EquMeterHistory WHERE EquId = {item.EquipmenId}; " +
                                  $"DELETE FROM EquMeter WHERE EquId = {item.EquipmenId}";

                // All the child deletes run as one batch inside the transaction.
                await WahooConnection.ExecuteNonQueryAsync(deleteQuery, transId);

                // The equipment row is removed in the table and written by UpdateAsync in the same
                // transaction, then committed.
                EquipmentTable.DeleteRow(item);
                await EquipmentTable.UpdateAsync(transId);
                await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Commit);

                // Re-applying the current filter rebuilds GridItemsSource without the deleted row.
                await OnFilterAsync(IsFiltered);

                SetDataGridIndex(holdIndex);

                // The state returns to Search.
                State = "Search";
                IsAdding = false;

                HideBusy(false);
            }
            catch
            {
                // If we encounter an error, perform a rollback
                await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Rollback);
                // Reloads everything from the database so the rolled-back row appears again.
                await OnRefreshAsync(false);

                SetDataGridIndex(holdIndex);
                // Rethrown so the outer catch logs it and shows the message.
                throw;
            }
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "There was an issue deleting the selected equipment.");
            WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected equipment.", "Issue Deleting Equipment",
                MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
        finally
        {
            HideBusy();
        }
    }

    /// <inheritdoc/>
    public override async Task OnDocManagementAsync()
    {
        if (CurrentItem is not null)
        {
            try
            {
                // The edit and delete rights returned here are passed on to the document window.
                if (!SecurityRepository.GetUserSecurityRightsForMenuItem(out var userCanEdit, out var userCanDelete,
                        MenuId.EquipmentDocuments))
                {
                    WpfMessageBox.Show(WpfWindow, "You do not have permission to open Document Management for Equipment." +
                        Environment.NewLine + "Please contact your administrator.", "Permission Denied");
                    return;
                }

                ShowBusy("Loading Document Management");

                IsDocAvailable = true;
                // Documents are referenced by the equipment's primary key under the "EQU" source,
                // the same key OnCurrentItemChangedAsync checks.
                _documentDataForIpc.RefType1 = (byte?)DocumentRefTypes.PrimaryKey;
                _documentDataForIpc.RefInt1 = CurrentItem?.EquipmenId ?? 0;
                _documentDataForIpc.Soe = "EQU";
                _documentDataForIpc.UserCanEdit = userCanEdit;
                _documentDataForIpc.UserCanDelete = userCanDelete;
                // AddEdit is the command sent on every call.
                _documentDataForIpc.Command = DocumentCommands.AddEdit;
                await SendCallIpcToDocumentWindow(_documentDataForIpc, true);
                await base.OnDocManagementAsync();
                HideBusy(false);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with loading Document Management.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with loading Document Management.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex);
                HideBusy();
            }
        }
        else
        {
            WpfMessageBox.Show(WpfWindow, "No equipment selected.", "No Equipment Selected");
        }
    }

    /// <summary>
    /// Acts only on a bool parameter. True shows only rows without a DisposalDate in a new
    /// collection, and false shows all table rows. In Search or Modify state, it reselects the same
    /// equipment by id, or goes to the first row when that equipment was filtered out. The base
    /// filter always runs.
    /// </summary>
    public override async Task OnFilterAsync(object? param)
    {
        if (param is bool value)
        {
            ShowBusy("Filtering Items");
            IsFiltered = value;
            // The current item is kept so it can be found again in the new source.
            var keepItem = CurrentItem;
            if (IsFiltered)
            {
                // A copy is made, so rows added to the table later do not appear in the filtered
                // view until the filter is re-applied.
                GridItemsSource = EquipmentTable.Rows.Where(wh => wh.DisposalDate is null).ToWahooObservableCollection();

            }
            else
            {
                GridItemsSource = EquipmentTable.Rows;
            }

            switch (State)
            {
                case "Search":
                case "Modify":
                    {
                        if (keepItem is not null && GridItemsSource is SynchronizedObservableCollection<EquipmentWMeters> sources)
                        {
                            // The equipment is found by id, not by reference, in the rebuilt
                            // source.
                            await SetCurrentItem(sources.FirstOrDefault(fd => fd.EquipmenId == keepItem.EquipmenId));
                            // Example: an equipment just given a DisposalDate is not in the
                            // filtered source, so the first row is selected.
                            if (CurrentItem is null)
                                await OnFirstAsync();
                        }
                        break;
                    }
            }

            HideBusy(false);
        }
        // Runs even when the parameter is not a bool.
        await base.OnFilterAsync(param);
    }

    /// <summary>
    /// Reloads the pick lists, fixed assets, GL accounts and all equipment rows, applies the
    /// inactive filter, and selects the passed code or the previously selected equipment. It stops
    /// without reloading when the current record has unsaved changes, and a load failure closes the
    /// window.
    /// </summary>
    public override async Task OnRefreshAsync(bool reload)
    {
        try
        {
            await base.OnRefreshAsync(reload);
            ShowBusy("Loading equipment");

            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
            {
                // Pending changes leave all data as it was.
                HideBusy(false); // Changes are pending, hide the busy indicator before exit the method
                return;
            }

            // The id is held so the same equipment can be selected among the newly read rows.
            int? currentItemId = CurrentItem?.EquipmenId;
            // CurrentItem is cleared before the rows are replaced, then set again below.
            CurrentItem = null;

            DataGridBeginUpdate();

            // The pick lists are loaded before the equipment rows, so reloading the selected
            // record can relink its spec PickItems and garage.
            await LoadEquSpecs();
            await LoadGarages();
            //  FixedAss table to load Equipment's fixed asset info
            await FixedAssetsTable.PrepareWahooQueryAndReadResults($"SELECT FixedAssId, Code, GroupName, Serial, Addition, Name1 FROM {nameof(FixedAss)}");
            if (_glAcctData is not null)
            {
                // GL account data is loaded here for the other-history lookups.
                await _glAcctData.LoadDataAsync(WahooConnection, reload);
            }

            #region Equipment Main data with history headers
            EquipmentTable.Rows.SuppressChangeNotifications = true;
            // The meter-type 0x2 row supplies HoursDate and Hours, and the 0x1 row supplies
            // MilesDate and Miles. Equipment without such meter rows gets nulls through the LEFT
            // JOINs.
            await EquipmentTable.PrepareWahooQueryAndReadResults($"SELECT EMH.Date AS HoursDate, EMH.Value AS Hours, EMM.Date AS MilesDate, EMM.Value AS Miles, EQ.* " +
                                                                 $"FROM {nameof(Equipmen)} EQ " +
                                                                 $"LEFT JOIN {nameof(EquMeter)} EMH ON EQ.EquipmenId = EMH.EquId AND EMH.MeterType = 0x2 " +
                                                                 $"LEFT JOIN {nameof(EquMeter)} EMM ON EQ.EquipmenId = EMM.EquId AND EMM.MeterType = 0x1 " +
                                                                 "ORDER BY Code", nameof(Equipmen));

            // When the user setting hides inactive items, only rows without a DisposalDate are
            // shown.
            IsFiltered = !AppSettings.UsrShowInactiveItems;
            GridItemsSource = IsFiltered ? EquipmentTable.Rows.Where(wh => wh.DisposalDate is null).ToWahooObservableCollection() //
                                         : EquipmentTable.Rows;

            EquipmentTable.Rows.SuppressChangeNotifications = false;
            DataGridEndUpdate(); // Must be called after the SuppressChangeNotifications call and before setting the CurrentItem
            #endregion

            if (!string.IsNullOrEmpty(_codeParam))
            {
                // The code passed to the window takes priority over the earlier selection and is
                // used once.
                SetCurrentItemFromDelphiStringParameter(EquipmentTable, _codeParam, nameof(Equipmen.Code));
                _codeParam = null;
            }
            else
            {
                // Finds nothing on first load or when the earlier equipment is gone, leaving no
                // selection.
                await SetCurrentItem(EquipmentTable.Rows.FirstOrDefault(vd => vd.EquipmenId == currentItemId));
            }
            HideBusy(false);
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "There was an issue loading the Equipment.");
            WpfMessageBox.Show(WpfWindow, "There was an issue loading the Equipment. Please try again.", "Load Error",
                            MessageBoxButton.OK, MessageBoxImage.Error, ex);
            // A failed load closes the window.
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }

    /// <summary>
    /// Re-reads one saved record from the database, including its meter columns, tires, specs,
    /// notes and fixed-asset group, and refreshes each child table in place. New or null records
    /// are skipped.
    /// </summary>
    public override async Task OnReloadRecordAsync(EquipmentWMeters? equipment)
    {
        if (equipment is null || equipment.IsNewRecord())
            return;

        try
        {
            #region Equipment Main data with history headers
            // Uses the same joined select as OnRefreshAsync, without the ORDER BY.
            await EquipmentTable.RefreshRow(equipment, $"SELECT EMH.Date AS HoursDate, EMH.Value AS Hours, EMM.Date AS MilesDate, EMM.Value AS Miles, EQ.* " +
                                                                 $"FROM {nameof(Equipmen)} EQ " +
                                                                 $"LEFT JOIN {nameof(EquMeter)} EMH ON EQ.EquipmenId = EMH.EquId AND EMH.MeterType = 0x2 " +
                                                                 $"LEFT JOIN {nameof(EquMeter)} EMM ON EQ.EquipmenId = EMM.EquId AND EMM.MeterType = 0x1");
            #endregion
            #region Equipment Tires section
            // ??= keeps an existing table object, so grids bound to it stay bound.
            equipment.EquTiresTable ??= new();
            WahooTableConfiguration(equipment.EquTiresTable);
            equipment.EquTiresTable.Rows.SuppressChangeNotifications = true;
            // Tires are ordered by TireNbr.
            await equipment.EquTiresTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(EquTires)} WHERE EquId = '{equipment.EquipmenId}' ORDER BY TireNbr");
            equipment.EquTiresTable.Rows.SuppressChangeNotifications = false;
            #endregion
            #region Equipment Specs section
            equipment.EquSpecsTable ??= new();
            WahooTableConfiguration(equipment.EquSpecsTable);
            equipment.EquSpecsTable.Rows.SuppressChangeNotifications = true;
            await equipment.EquSpecsTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(EquSpecs)} WHERE EquId = '{equipment.EquipmenId}'");

            foreach (var line in equipment.EquSpecsTable.Rows)
            {
                // EquSpecs tables has a FK to pickList which means we need to reload the pickList after reloading the pickListEntry
                //  because the `SelectedItem` of the Combobox property does not work, we need to set `PickItem` to fill out a spec with an
                //  existing data
                line.PickItem = EquSpecsTable.Rows.FirstOrDefault((rw) => rw.PickListID == line.PickListID);
                // Reset so that relinking alone is not reported by
                // CheckIfWahooRecordHasPendingChanges as an edit.
                line.WahooModified = WahooORM.WahooRecordStatus.Unmodified;
            }
            // Specs are sorted by their pick-list entry text, ignoring case.
            equipment.EquSpecsTable.Rows.Sort(s => s.PickItem?.PickListEntry, StringComparer.OrdinalIgnoreCase);
            equipment.EquSpecsTable.Rows.SuppressChangeNotifications = false;
            // The first spec is selected, or null when there are none.
            SelectedSpecsLine = equipment.EquSpecsTable.Rows.FirstOrDefault();
            #endregion

            #region Equipment Notes section
            equipment.EquNotesTable ??= new();
            WahooTableConfiguration(equipment.EquNotesTable);
            equipment.EquNotesTable.Rows.SuppressChangeNotifications = true;
            // Notes are ordered newest first.
            await equipment.EquNotesTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(EquNotes)} WHERE EquId = {equipment.EquipmenId} ORDER BY Date DESC");
            equipment.EquNotesTable.Rows.SuppressChangeNotifications = false;
            #endregion

            #region Equipment Fixed Asset section
            // Created even without a linked asset, so the table is never null after a reload.
            equipment.FaTable ??= new();
            if (equipment.FixedAssetId is not null)
            {
                WahooTableConfiguration(equipment.FaTable);
                equipment.FaTable.Rows.SuppressChangeNotifications = true;

                // Reads every fixed asset that shares GroupName and Serial with the linked asset,
                // including the asset itself, ordered by Addition.
                string query = $"SELECT FA.Code, FA.FixedAssId, FA.StartDepr, FA.GroupName, FA.Serial, FA.Addition, FA.Name1, FA.Name2  " +
                               $"FROM {nameof(FixedAss)} FA WHERE EXISTS (SELECT 1 FROM FixedAss b WHERE b.FixedAssId = {equipment.FixedAssetId} AND FA.GroupName = b.GroupName AND FA.Serial = b.Serial) " +
                               $"ORDER BY Addition";

                await equipment.FaTable.PrepareWahooQueryAndReadResults(query);

                foreach (var fa in equipment.FaTable.Rows)
                {
                    // bring in the depreciation amount
                    var runDep = await WahooConnection.ExecuteScalerAsync<decimal?>(
                        $"SELECT SUM(COALESCE(Amount,0)) from {nameof(GLTrans)} where SOE IN ('FA', 'FA1') AND SOEType = 'DB' AND FACode='{fa.Code?.Replace("'", "''")}' GROUP BY FaCode");

                    // Example: no depreciation rows and a StartDepr of 100 give a DepAmount of
                    // 100.
                    fa.DepAmount = runDep.GetValueOrDefault() + fa.StartDepr.GetValueOrDefault();
                }

                equipment.FaTable.Rows.SuppressChangeNotifications = false;
            }
            else if (equipment.FaTable?.Rows is not null && equipment.FaTable.Rows.Count > 0)
            {
                // A record that lost its fixed asset link drops the rows left over from an earlier
                // reload.
                equipment.FaTable.Rows.Clear();
            }
            #endregion

            // The base reload runs only when every section succeeded.
            await base.OnReloadRecordAsync(equipment);
        }
        catch (WahooORM.WahooReadIndexNotFoundException)
        {
            // Record likely not found since the primary key value has changed (since code is primary key)
            EquipmentTable.Rows.Remove(equipment);
        }
        catch (Exception ex)
        {
            // Other failures are logged and shown, and the record keeps whatever was loaded before
            // the error.
            _logger?.LogError(ex, "There was an issue reloading the Equipment record.");
            WpfMessageBox.Show(WpfWindow, "There was an issue reloading the Equipment record.", "Reload Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
        return;
    }

    /// <summary>
    /// Validates and saves one equipment record with its specs, tires and notes in one transaction,
    /// then reloads it and updates the filter and selection. It returns false on a validation,
    /// duplicate-code or code-change problem, or on an error. Errors reload the record from the
    /// database.
    /// </summary>
    public override async Task<bool> OnSaveChangesAsync(EquipmentWMeters? param, bool showSuccessMessage, bool stayOnRecord)
    {
        // The base save runs once before validation and again after success.
        await base.OnSaveChangesAsync(param, showSuccessMessage, stayOnRecord);
        try
        {
            ShowBusy("Saving changes to equipment");
            // A null parameter returns false after the busy indicator has been shown.
            if (param is null)
                return false;

            // Codes are upper-cased before validation and the duplicate check, so "ab1" is checked
            // and saved as "AB1".
            param.Code = param.Code.ToUpper();
            
            if (!ValidateEquipmentRecord(param))
            {
                HideBusy(false);
                return false;
            }

            // Check if the code has changed and see if that's a valid key
            object? originalVal = EquipmentTable.GetColumnOriginalValue(param, nameof(Equipmen.Code));
            // The key checks below run only when the code differs from its stored original value.
            if (!param.Code.Equals(originalVal))
            {
                bool dupKey = true;
                // First looks for another loaded row with the same code ignoring case, then asks
                // the database. Either match keeps dupKey true.
                if (EquipmentTable.Rows.FirstOrDefault(fd => fd.Code.Equals(param.Code, StringComparison.OrdinalIgnoreCase) && !ReferenceEquals(fd, param)) is null)
                {
                    // A null scalar means no equipment row in the database has this code.
                    if (await EquipmentTable.PortalInterfaceCalls.ExecuteScalerAsync($"select Code from {nameof(Equipmen)} where Code='{param.Code.Replace("'", "''")}'") is null)
                    {
                        dupKey = false;
                    }
                }
                if (dupKey)
                {
                    WpfMessageBox.Show(WpfWindow, "There is already equipment with the code " + param.Code + "." + Environment.NewLine +
                                       "Make sure that the equipment code is unique.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy(false);
                    return false;
                }

                // An existing record may not change its code here, even to an unused one. Example:
                // "AB1" edited to "AB2" is rejected.
                if (!param.IsNewRecord())
                {
                    WpfMessageBox.Show(WpfWindow, "Cannot change equipment codes from Equipment maintenance." + Environment.NewLine +
                                       "Please use the Change Equipment Code utility to change equipment codes.", "Cannot Change Code", MessageBoxButton.OK, MessageBoxImage.Error);
                    HideBusy(false);
                    return false;
                }
            }

            // Paired with the DataGridEndUpdate after the reload below.
            DataGridBeginUpdate();

            // Let's commit the changes to the database
            int transId = await WahooConnection.TransactionMaintAsync(0, SharedCode.TransactionActionEnum.Start);
            try
            {
                // The equipment row is written first, so its EquipmenId is final before the child
                // rows copy it.
                await EquipmentTable.UpdateAsync(param, transId);

                if (param.EquSpecsTable is not null)
                {
                    // Specs are linked to the equipment by its EquipmentID
                    foreach (var spec in param.EquSpecsTable.Rows)
                    {
                        // Every spec gets the saved record's id, which covers lines added before
                        // the record had one.
                        spec.EquId = param.EquipmenId;
                    }
                    await param.EquSpecsTable.UpdateAsync(transId);
                }
                if (param.EquTiresTable is not null)
                {
                    // Tires are linked to the equipment by its EquipmentID
                    foreach (var tire in param.EquTiresTable.Rows)
                    {
                        tire.EquId = param.EquipmenId;
                    }
                    // Tires are written in the same transaction.
                    await param.EquTiresTable.UpdateAsync(transId);
                }
                if (param.EquNotesTable is not null)
                {
                    // Notes are linked to the equipment by its EquipmentID
                    foreach (var note in param.EquNotesTable.Rows)
                    {
                        note.EquId = param.EquipmenId;
                    }
                    // Notes are written in the same transaction.
                    await param.EquNotesTable.UpdateAsync(transId);
                }

                // Commits only after the parent and all child tables have been written.
                await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Commit);
            }
            catch
            {
                // If we encounter an error, perform a rollback
                await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Rollback);
                // Rethrown so the outer catch shows the error and reloads the record.
                throw;
            }

            // Re-reads the saved record so relinked specs and meter columns match the database.
            await OnReloadRecordAsync(param);
            DataGridEndUpdate();
            // The second call closes the DataGridBeginUpdate made by OnAddAsync when this save
            // finishes an add.
            if (IsAdding) DataGridEndUpdate();

            IsAdding = false;

            // After an add is saved, there is no earlier record to return to.
            _holdPreviousRecord = null;

            if (IsFiltered)
            {
                //If we are filtering: close any editing rows and remove the row if the disposal date is now set
                State = "Modify";
                // Re-filtering drops a record that now has a DisposalDate from the filtered view.
                await OnFilterAsync(true);
            }

            if (showSuccessMessage)
            {
                await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this equipment have been saved successfully.", "Changes saved successfully");
            }

            if (stayOnRecord)
            {
                // Selects the saved record again when the caller asks to stay on it.
                await SetCurrentItem(param);
            }

            await base.OnSaveChangesAsync(param, showSuccessMessage, stayOnRecord);
            HideBusy(false);
            return true;
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "There was an issue saving the selected equipment.");
            WpfMessageBox.Show(WpfWindow, "There was an issue saving the selected equipment.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            // A new record is skipped by the reload, while an existing one is re-read from the
            // database.
            await OnReloadRecordAsync(param);
            return false;
        }
    }

    /// <summary>
    /// Runs once when the window loads. It reads rights, keeps any passed code for the first
    /// refresh, configures all the tables, sets the pull-down and work-order permissions, and does
    /// the first refresh. Any failure closes the window.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);

            RefreshUserSecurityRights(MenuId.EquipmentMaintenance);

            if (passed is not null)
            {
                // Whatever was passed is kept as text and used by OnRefreshAsync to select the
                // equipment with that code.
                _codeParam = passed.ToString();
            }

            //Refetch the SecurityRights for menu items
            RefreshUserSecurityRights(MenuId.EquipmentMaintenance);

            // These tables are configured once here. The child tables of each record are
            // configured when they are created during a reload or an add.
            WahooTableConfiguration(EquipmentTable);
            WahooTableConfiguration(EquSpecsTable);
            WahooTableConfiguration(GaragesTable);
            WahooTableConfiguration(WorkOrdersTable);
            WahooTableConfiguration(LaborHistoryTable);
            WahooTableConfiguration(AdditionalEquHistoryTable);
            WahooTableConfiguration(InvHistoryTable);
            WahooTableConfiguration(EquMeterHistoryTable);
            WahooTableConfiguration(OtherHistoryTable);
            WahooTableConfiguration(FixedAssetsTable);

            // The edit and delete rights are discarded, and only whether the menu item may be
            // opened is kept.
            CanOpenPullDownItems = SecurityRepository.GetUserSecurityRightsForMenuItem(out _, out _, MenuId.PickListConstants);
            CanOpenWorkOrders = SecurityRepository.GetUserSecurityRightsForMenuItem(out _, out _, MenuId.WorkOrders);

            // The window starts in Search state before the first refresh.
            State = "Search";
            // OnRefreshAsync consumes _codeParam and makes the first selection.
            await OnRefreshAsync(false);
            SearchWindowOnTop();
            return;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Equipment.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Equipment.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            IsLoadedCompleted = true;
            // A load failure closes the window after marking the load as completed.
            WpfWindow.Close();
        }
    }
    #endregion
}
