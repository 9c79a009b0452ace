/*
 * Backs a road-name maintenance window in which each road owns a nested table of road segments.
 * OnLoadedAsync configures both tables, then OnRefreshAsync loads all roads and all segments with
 * two queries and splits the segments into one table per road by road id. Adding, cancelling,
 * saving, deleting and reloading override the base maintenance view model, and each one keeps the
 * road's segment table in step with the road. The segment commands act on CurrentItem's segment
 * table. _holdPreviousRecord carries the record that was current before an add, so that a cancel
 * can return to it.
 */
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;
using Cog = CogUiFramework.CogUiBase.WpfMessageBox;

namespace WelraBex.Modules.Customers;

public partial class RoadNamesViewModel : CogMaintBaseViewModel<RoadNames>
{
    #region Variables

    /// <summary>
    /// Set by OnAddAsync, restored by OnCancelAddAsync, and cleared by OnSaveChangesAsync.
    /// </summary>
    private RoadNames? _holdPreviousRecord;
    /// <summary>
    /// Receives every segment from the refresh query. OnRefreshAsync copies its rows into a
    /// separate table for each road, and those per-road tables are what
    /// CurrentItem.RoadSegmentsTable refers to.
    /// </summary>
    public WahooTable<RoadSegments> RoadSegmentsTable { get; } = [];
    /// <summary>
    /// Holds every road. OnRefreshAsync makes its Rows the grid source.
    /// </summary>
    private readonly WahooTable<RoadNames> _roadNamesTable = [];

    #endregion

    /// <summary>
    /// Stays null when the parameterless constructor is used, which is why every log call uses ?.
    /// </summary>
    readonly ILogger<RoadNamesViewModel>? _logger;

    #region Properties

    [ObservableProperty]
    private RoadNames? selectedRoad;

    /// <summary>
    /// NewRoadSegment sets this to the new row, and SaveRoadSegmentAsync saves whatever row it
    /// holds.
    /// </summary>
    [ObservableProperty]
    private RoadSegments? selectedRoadSegment;

    #endregion

    #region View Models

    /// <summary>
    /// This constructor is so the xaml can initialize the page, and control the design view. 
    /// </summary>
    public RoadNamesViewModel() :
        base()
    {
    }

    public RoadNamesViewModel(ILogger<RoadNamesViewModel> logger) : this() => _logger = logger;

    #endregion

    #region Commands

    [RelayCommand]
    private async Task DeleteRoadSegmentAsync(RoadSegments? param)
    {
        #region Error Check

        // Returns without a message when the user lacks delete rights or when no current road has
        // a segment table.
        if (!UserCanDelete || CurrentItem?.RoadSegmentsTable is null)
        {
            return;
        }

        if (!await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected Road Segment?", "WelraBex", MenuId.RoadNames))
        {
            return;
        }

        ShowBusy("Verifying the road segment is not being used");
        // A new segment has never been stored, so nothing can reference it. Only stored segments
        // go through the usage check.
        if (!param!.IsNewRecord())
        {
            // A true result means the segment is in use, so the delete stops here and the busy
            // indicator is hidden before returning.
            if (await CheckIfItemExistsAsync(param!.CogSegmentID.ToString(),
                    DataTypesToVerify.RoadSegments,
                    WahooConnection, WpfWindow, false, true))
            {
                HideBusy();
                return;
            }
        }

        #endregion


        // UpdateAsync is not called here. The segment table reaches the database when the road is
        // saved through OnSaveChangesAsync or SaveRoadSegmentAsync.
        CurrentItem!.RoadSegmentsTable!.DeleteRow(param!);

        HideBusy();
    }

    [RelayCommand]
    private void NewRoadSegment()
    {
        if (CurrentItem?.RoadSegmentsTable == null) return;
        var callsTable = CurrentItem.RoadSegmentsTable;


        // Only one unsaved segment is allowed at a time. A second click while a new row exists
        // shows a warning instead of adding a row.
        if (callsTable.Rows.Any(ca => ca.IsNewRecord()))
        {
            Cog.WpfMessageBox.Show(WpfWindow,
                "Cannot create another road segment until the current road segment has been saved.",
                "Already adding", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // The new row takes the current road's id. For a road that is still being added,
        // OnSaveChangesAsync overwrites this id after the road is saved.
        var newCall = callsTable.NewRow(true);
        newCall.SegCogRoadID = CurrentItem.CogRoadID;
        SelectedRoadSegment = newCall;

        ((RoadNamesWindow)WpfWindow!).RdSegGrid.ExpandAndScrollToRecord(newCall);
    }

    [RelayCommand]
    private async Task SaveRoadSegmentAsync()
    {
        // Saves only the selected segment, and only when a current road with a segment table
        // exists. In every other case it does nothing.
        if (CurrentItem?.RoadSegmentsTable != null && SelectedRoadSegment != null)
            await CurrentItem.RoadSegmentsTable.UpdateAsync(SelectedRoadSegment);
    }

    #endregion
    
    
    //Override this... this is the function that checks if there are changes to the current record.
    //Need it here to make sure it checks the nested tables.
    public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
    {
        // The base check covers only the road's own fields. Segment edits live in a separate
        // table, so that table is checked as well.
        if (base.CheckIfWahooRecordHasPendingChanges(record)) return true;

        return record is RoadNames road && road.RoadSegmentsTable is not null && road.RoadSegmentsTable.HasChanges();
    }

    public override async Task OnAddAsync()
    {
        State = "New";
        // The previous record is stored before the pending-changes check, so that a later cancel
        // has something to return to.
        _holdPreviousRecord = CurrentItem;
        if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord)) return;

        // This grid update is closed by DataGridEndUpdate in OnCancelAddAsync, or by the extra
        // wasAdding call in OnSaveChangesAsync.
        DataGridBeginUpdate();
        
        CurrentItem = _roadNamesTable.NewRow(true);
        
        // If NewRow did not produce a new record, the add stops and IsAdding stays unchanged.
        if (CurrentItem?.IsNewRecord() != true) return;
        IsAdding = true;
        OnPropertyChanged(nameof(CanDeleteItem));
        OnPropertyChanged(nameof(CanChangeCode));

        //wahoo table, also required for things to work with the nested tables
        CurrentItem.RoadSegmentsTable = new WahooTable<RoadSegments>(WahooConnection);
        // The table needs the same configuration as the other tables before it can be queried or
        // saved.
        WahooTableConfiguration(CurrentItem.RoadSegmentsTable); 

        // The query is prepared without reading results, unlike PrepareWahooQueryAndReadResults
        // used elsewhere. The new road therefore starts with an empty segment table.
        await CurrentItem.RoadSegmentsTable.PrepareWahooQueryOnly("select * from RoadSegments where SegCogRoadID =-1", 0);
        

    }

    public override async Task OnCancelAddAsync(RoadNames roadname)
    {
        // A null road or a declined confirmation leaves everything unchanged.
        if (roadname == null || await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?", "WelraBex", MenuId.RoadNames) == false) return;


        // Each segment is undone before the road itself, so unsaved edits in the nested table are
        // discarded along with the road.
        if (null != roadname.RoadSegmentsTable?.Rows)
        {
            foreach (var segments in roadname.RoadSegmentsTable.Rows)
            {
                roadname.RoadSegmentsTable?.UndoRow(segments);
            }
        }

        //Undo the changes row.
        UndoTableChanges(_roadNamesTable, roadname, true);

        // Closes the grid update that OnAddAsync opened.
        DataGridEndUpdate();
        // Returns to the record that was current before the add. This record is null if none was
        // current.
        await SetCurrentItem(_holdPreviousRecord);
        _holdPreviousRecord = null;
        await base.OnCancelAddAsync(roadname);
    }

    public override async Task OnDeleteAsync(RoadNames? item)
    {
        if (item == null)
        {
            return;
        }

        try
        {
            #region Error Check

            if (!await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?", "WelraBex", MenuId.RoadNames))
            {
                HideBusy();
                return;
            }

            //If this is a new road, just delete it.
            if (item.IsNewRecord())
            {
                // A road that was never stored is only removed from the table. No usage check or
                // database update is needed.
                _roadNamesTable.DeleteRow(item);

                //Move to the first record.
                await OnFirstAsync();

                // IsAdding stays true only if the record that OnFirstAsync lands on is itself new.
                IsAdding = CurrentItem?.IsNewRecord() == true;
                return;
            }
            
            ShowBusy("Verifying the road name is not being used");
            // If the road itself is referenced elsewhere, the delete stops before any segment is
            // touched.
            if (await CheckIfItemExistsAsync(item.CogRoadID.ToString(),
                    DataTypesToVerify.RoadName,
                    WahooConnection, WpfWindow, false, true))
            {
                HideBusy(true);
                return;
            }

            HideBusy();


            //before we delete the current road record, we need to verify that there are no segments that are linked to any call logs.
            var holdIndex = GetDataGridIndex;
            // Each stored segment is checked in turn, and the first one in use stops the whole
            // delete with a warning. New segments are neither checked nor deleted.
            if (item.RoadSegmentsTable != null)
            {
                ShowBusy("Verifying the road segments are not being used");
                foreach (RoadSegments segments in item.RoadSegmentsTable.Rows)
                {
                    if (segments.IsNewRecord() == false)
                    {
                        if (await CheckIfItemExistsAsync(segments.CogSegmentID.ToString(), DataTypesToVerify.RoadSegments, WahooConnection, WpfWindow, false, false))
                        {
                            Cog.WpfMessageBox.Show(WpfWindow, 
                                "Cannot delete the current road because there are call log entries that are using a segment for this road.",
                                "Cannot delete current road",MessageBoxButton.OK, MessageBoxImage.Warning);

                            HideBusy(true);
                            return;
                        }

                        //If we are here, that means there are no call log entries that are using a segment for this road. We can delete the segment.
                        DeleteAsync(item.RoadSegmentsTable, segments, WpfWindow, true);
                    }
                }

                //After deleting we need to update the database for the road segments table.
                await item.RoadSegmentsTable.UpdateAsync();
            }

            //Proceed with deleting the current road record.
            ShowBusy("Deleting road name");
            // The road is deleted only after its segment table has been updated.
            DeleteAsync(_roadNamesTable, item, WpfWindow, true);

            // Writes the road deletion to the database. The grid index is set afterwards because
            // saving also moves the index.
            await _roadNamesTable.UpdateAsync();

            //Since this works also in the saving process, we need to set the index AFTER we save the changes. Which means this should be called first.
            SetDataGridIndex(holdIndex);

            HideBusy(true);
            State = "Search";
            IsAdding = false;

            #endregion
        }
        catch (Exception err)
        {
            // On any failure the state returns to Search and the data is reloaded, so that partly
            // applied deletions are not left on screen.
            State = "Search";
            await OnRefreshAsync();
            HideBusy(true);
            _logger?.LogError(err, "Error deleting record.", []);
            Cog.WpfMessageBox.Show(WpfWindow, "Error deleting record.", "Item Not Found", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0,  err);
        }
    }

    public override async Task OnReloadRecordAsync(RoadNames? roadnames)
    {
        // A new record has nothing stored to reload.
        if (roadnames == null || roadnames.IsNewRecord()) return;

        try
        {
            ShowBusy("Refreshing Record");
            await _roadNamesTable.RefreshRow(roadnames, "select * from RoadNames");

            //Load the segments table.
            roadnames.RoadSegmentsTable ??= new WahooTable<RoadSegments>(WahooConnection) { UserId = StaticData.GaltezaUserId };
            // Replaces this road's segments with those stored for its id. For example, CogRoadID
            // 12 gives "select * from RoadSegments where SegCogRoadId=12".
            await roadnames.RoadSegmentsTable.PrepareWahooQueryAndReadResults("select * from RoadSegments where SegCogRoadId=" + roadnames.CogRoadID);

            await base.OnReloadRecordAsync(roadnames);
        }
        //Not sure why we get a notfound error here, but just deal with it here.
        catch (WahooReadIndexNotFoundException)
        {
            // When the road is not found, DeleteRecords is called on its segment table and the
            // road is dropped from the loaded rows, with no message.
            if (roadnames.RoadSegmentsTable != null)
                await roadnames.RoadSegmentsTable.DeleteRecords();
            _roadNamesTable.Rows.Remove(roadnames);
        }
        catch (Exception err)
        {
            State = "Search";
            _logger?.LogError(err, "Cannot refresh the current record because it was not found.", []);
            Cog.WpfMessageBox.Show(WpfWindow, "Cannot refresh the current record because it was not found.", "Refresh Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
        }
        finally
        {
            // The busy indicator is hidden on every path, including both catch blocks.
            HideBusy();
        }
    }

    public override async Task OnRefreshAsync(bool reload = false)
    {
        try
        {
            // The grid source is assigned before the pending-changes check, so it is set even when
            // the refresh is abandoned.
            GridItemsSource = _roadNamesTable.Rows;
            // The road's id is kept so the same road can be selected again after the rows are
            // replaced.
            var currentItemIndex = CurrentItem?.CogRoadID;

            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem)) return;

            ShowBusy("Please wait while the Road names are being loaded");

            await base.OnRefreshAsync(reload);

            DataGridBeginUpdate();

            await _roadNamesTable.PrepareWahooQueryAndReadResults("select * from RoadNames");

            await RoadSegmentsTable.PrepareWahooQueryAndReadResults("select * from RoadSegments");

            // All per-road segment tables share this one new connection rather than
            // WahooConnection.
            var newConnection = await StaticData.CreateWahooConnection();
            // With roads 1 and 2 and segments whose SegCogRoadID values are 1, 1 and 2, road 1
            // gets two rows and road 2 gets one. A segment whose id matches no road is not placed
            // in any table.
            foreach (RoadNames roadName in _roadNamesTable.Rows)
            {
                var newTable = new WahooTable<RoadSegments>(newConnection) { UserId = StaticData.GaltezaUserId };
                newTable.Rows.SuppressChangeNotifications = true; // suppress notifications until we finish adding all rows.
                // BuildMapData gives each table the shared results together with its own per-road
                // query text, for example "where SegCogRoadID=5".
                if (RoadSegmentsTable.SqlResults != null)
                    newTable.BuildMapData(RoadSegmentsTable.SqlResults, 
                        $"select * from {nameof(RoadSegments)} where SegCogRoadID={roadName.CogRoadID}", 
                        nameof(RoadSegments));
                //Group all the segments that belong to the current road name and add them to the table.
                newTable.Rows.AddRange(RoadSegmentsTable.Rows.Where(wh => wh.SegCogRoadID == roadName.CogRoadID));
                newTable.Rows.SuppressChangeNotifications = false;
                roadName.RoadSegmentsTable = newTable;
            }

            DataGridEndUpdate();
            // The result is null if the previous road no longer exists or if no road was current.
            var row = _roadNamesTable.Rows.FirstOrDefault(fd => fd.CogRoadID == currentItemIndex);

            await SetCurrentItem(row);


            OnPropertyChanged(nameof(CanDeleteItem));

            HideBusy();


        }
        catch (Exception err)
        {
            State = "Search";
            HideBusy();
            _logger?.LogError(err, "Cannot refresh the current record because it was not found.", []);
            Cog.WpfMessageBox.Show(WpfWindow, "Cannot refresh the current record because it was not found.",
                "Item Not Found", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
        }
    }
    
    public override Task OnCurrentItemChangedAsync(RoadNames? oldValue, RoadNames? newValue)
    {
        // Filters on the segment grid are cleared whenever the current road changes, so a filter
        // set on one road cannot hide another road's segments.
        if(WpfWindow is RoadNamesWindow rdw) rdw.RdSegGrid.ClearFilters();
        return base.OnCurrentItemChangedAsync(oldValue, newValue);
    }

    public override async Task<bool> OnSaveChangesAsync(RoadNames? param, bool showSuccessMessage, bool stayOnRecord = false)
    {
        try
        {
            if (param != null)
            {

                ShowBusy("Saving Record");
                // When Name is empty and FullName is "Main Street", Name becomes "Main Street".
                // When Name is "Main" and FullName is empty, FullName becomes "Main". When both
                // are empty, the save fails and returns false.
                if (string.IsNullOrEmpty(param.Name))
                {
                    if (string.IsNullOrEmpty(param.FullName))
                    {
                        Cog.WpfMessageBox.Show(WpfWindow, " Unable to save the road. Name is blank. " +
                            Environment.NewLine + " Please enter a road name.", "Unable to Save", MessageBoxButton.OK, MessageBoxImage.Error);
                        HideBusy(true);
                        return false;
                    }
                    else
                    {
                        param.Name = param.FullName;
                    }
                }

                if (string.IsNullOrEmpty(param.FullName))
                    param.FullName = param.Name;


                DataGridBeginUpdate();

                // The road is saved first. Its segments then receive param.CogRoadID as it stands
                // after this update.
                await _roadNamesTable.UpdateAsync(param);

                if (param.RoadSegmentsTable != null)
                {
                    foreach (var callrows in param.RoadSegmentsTable.Rows)
                        callrows.SegCogRoadID = param.CogRoadID;
                    await param.RoadSegmentsTable.UpdateAsync();
                }

                if (showSuccessMessage) 
                    await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this road have been saved successfully.", "Changes saved successfully", MenuId.RoadNames);
            }

            _holdPreviousRecord = null; //reset value if add has been cancelled
            // IsAdding is read before it is cleared, so the extra DataGridEndUpdate can close the
            // update left open by OnAddAsync.
            var wasAdding = IsAdding;
            IsAdding = false;
            // Reloads the road and its segments from the database after saving.
            await OnReloadRecordAsync(param);

            DataGridEndUpdate();
            if (wasAdding) DataGridEndUpdate();

            // stayOnRecord makes the saved road current again after the reload.
            if (stayOnRecord == true) await SetCurrentItem(param);

            HideBusy(true);
            return true;
        }
        catch (Exception err)
        {
            State = "Search";
            HideBusy(true);
            _logger?.LogError(err, " Error saving the record.", []);
            Cog.WpfMessageBox.Show(WpfWindow, " There was an issue saving the record.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
            return false;
        }
    }

    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);

            // Both tables are configured before OnRefreshAsync first queries them.
            WahooTableConfiguration(RoadSegmentsTable);
            WahooTableConfiguration(_roadNamesTable);
            State = "Search";

            ShowBusy("Please wait while the Road Names are being loaded");

            RefreshUserSecurityRights(MenuId.RoadNames);

            await OnRefreshAsync();
            
            // Selects the road whose CogRoadID matches the passed parameter, given as a string.
            SetCurrentItemFromDelphiStringParameter(_roadNamesTable, passed?.ToString()
                                          , nameof(RoadNames.CogRoadID));   

            HideBusy(true);
            SearchWindowOnTop();

        }
        catch (Exception err)
        {
            _logger?.LogError(err, "Unable to load Road Names.",[]);
            Cog.WpfMessageBox.Show(WpfWindow, "Unable to load Road Names.",
                "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
            // A failed load is marked completed and the window is closed.
            IsLoadedCompleted = true;
            WpfWindow?.Close();
        }
    }
    
    
}
