/*
 * Generic base view model for a maintenance window that edits records of type T shown in a
 * Syncfusion data grid, with a companion search window. Most toolbar commands first check that the
 * window is attached and loading is complete, then run a virtual On… hook on the window's
 * dispatcher, guarded by the shared _reentrance counter so only one hook body runs at a time.
 * Changing CurrentItem first triggers a pending-changes prompt for the old record and then the
 * OnCurrentItemChangedAsync hook, each with its own counter. OnLoadedAsync has to run before the
 * rest: it attaches CogMaintWin and creates the search window, and until then the commands return
 * early. Closing is refused while a command hook is running, or when the user declines to leave
 * unsaved changes.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.DependencyInjection;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Helpers;
using Syncfusion.UI.Xaml.ScrollAxis;
using System.Collections;
using System.Windows;
using WahooORM;

namespace WelraBex.Common;

public partial class CogMaintBaseViewModel<T> : GaltezaBaseViewModel where T : class, new()
{
    /// <summary>
    /// Besides "New", this class sets "Search" and "Modify", or whatever stateName reaches
    /// OnFindAsync. The attribute makes bindings re-read CanChangeCode on every change.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(CanChangeCode))]
    private string _state = string.Empty;

    [ObservableProperty] private string _windowTitle;
    [ObservableProperty] private List<object> _childWindowList = [];

    public IEnumerable<MaintToolbarButton> CustomMaintToolbarButtons { get; set; }

    /// <summary>
    /// Set from WpfWindow in OnLoadedAsync. It stays null before that, or when the window is not a
    /// CogBaseWindow, and nearly every method here then returns without doing anything.
    /// </summary>
    public CogBaseWindow CogMaintWin { get; set; }
    
    /// <summary>
    /// Shared by every toolbar command and by OnClosingAsync. While one hook is still awaiting, the
    /// value is above zero, so another command does nothing and closing is refused.
    /// </summary>
    private int _reentrance = 0;
    /// <summary>
    /// The generated setter calls OnCurrentItemChanging before it stores the value and
    /// OnCurrentItemChanged after it. The attribute re-notifies the flags that depend on
    /// CurrentItem.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(CanDeleteItem), nameof(CanChangeItem), nameof(DocManagementButtonEnabled))]
    private T _currentItem;
    /// <summary>
    /// The changing and changed hooks each keep their own counter, so neither blocks the other or
    /// the toolbar commands guarded by _reentrance.
    /// </summary>
    private int _onCurrentItemChangedReentrance = 0;
    private int _onCurrentItemChangingReentrance = 0;
    /// <summary>
    /// The partial method returns void, so the returned task is not awaited. The setter goes on to
    /// store newValue, and the pending-changes check for oldValue runs from the dispatcher queue.
    /// </summary>
    partial void OnCurrentItemChanging(T oldValue, T newValue)
    {
        OnCurrentItemChangingInternalAsync(oldValue, newValue);
    }

    partial void OnCurrentItemChanged(T oldValue, T newValue)
    {
        OnCurrentItemChangedInternalAsync(oldValue, newValue);
    }
    /// <summary>
    /// Yields true only when DoCheckIfWahooRecordHasPendingChanges reports that the user chose to
    /// save and the save failed. It yields false on re-entry, on an exception, or when nothing was
    /// pending.
    /// </summary>
    private async Task<bool> OnCurrentItemChangingInternalAsync(T oldValue, T newValue)
    {
        bool shouldSkip = false;
        if (_onCurrentItemChangingReentrance > 0)
            // Don't call again if we are already doing the work.
            return shouldSkip;
        try
        {
            Interlocked.Increment(ref _onCurrentItemChangingReentrance);
            
            // The check is marshalled to the application dispatcher because it may show a modal
            // message box and reload or save the record.
            await Application.Current.Dispatcher.InvokeAsync((async () =>
            {
                shouldSkip = await DoCheckIfWahooRecordHasPendingChanges(oldValue);
            }));
        }
        catch (Exception ex)
        {
            // An exception is reported to the user in an error box owned by WpfWindow instead of
            // being rethrown into the property setter.
            WpfMessageBox.Show(WpfWindow, "Unexpected problem occurred", $"Error in ItemChanging", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
        finally
        {
            // Exchange to 0 rather than Decrement, so the counter is reset whatever happened
            // above.
            Interlocked.Exchange(ref _onCurrentItemChangingReentrance, 0);
        }

        return shouldSkip;
    }

    /// <summary>
    /// Forwards the change to the overridable OnCurrentItemChangedAsync on the dispatcher, using
    /// the same skip-if-running guard as the changing path.
    /// </summary>
    private async Task OnCurrentItemChangedInternalAsync(T oldValue, T newValue)
    {
        if (_onCurrentItemChangedReentrance > 0)
            // Don't call again if we are already doing the work.
            return;
        try
        {
            Interlocked.Increment(ref _onCurrentItemChangedReentrance);
            await Application.Current.Dispatcher.InvokeAsync((() => OnCurrentItemChangedAsync(oldValue, newValue)));
        }
        catch (Exception ex)
        {
        }
        finally
        {
            Interlocked.Exchange(ref _onCurrentItemChangedReentrance, 0);
        }
    }
    
    /// <summary>
    /// Override to handle the CurrentItem property changed event
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    public virtual Task OnCurrentItemChangedAsync(T oldValue, T newValue)
    {
        
        // The base reacts to no selection change. Overrides are reached through
        // OnCurrentItemChangedInternalAsync on the dispatcher.
        return Task.CompletedTask;
    }

    /// <summary>
    /// Set the current item from a known item
    /// </summary>
    /// <param name="newValue"></param>
    public async Task SetCurrentItem(T newValue)
    {
        // Sets the item and then tries to bring it into view. The method falls back to
        // OnFirstAsync when the grid has nothing selected, or when a saved record cannot be found
        // among the grid rows. New records and items that are not WahooRecords are set but never
        // scrolled.
        if (CogMaintWin == null) return;
        this.CurrentItem = newValue;
        // The generated setter raises no notification when the value is equal to the current one,
        // so it is raised explicitly to refresh bindings in that case too.
        this.OnPropertyChanged("CurrentItem");

        if (CogMaintWin.DataGridForSearch.SelectedIndex < 0)
        {
            // Nothing selected, default to first
            await OnFirstAsync();
            return;
        }

        // First make sure the selected index is not a new item
        if (newValue is WahooRecord wr && !wr.IsNewRecord())
        {
            // This is a grid row index, not a record index; -1 means the record is not in the
            // grid's current view.
            int itemIndex = GridIndexResolver.ResolveToRowIndex( CogMaintWin.DataGridForSearch, newValue);
            if (itemIndex >= 0)
            {
                CogMaintWin.DataGridForSearch.ScrollInView(new RowColumnIndex(itemIndex, 0));
            }
            else
            {
                //Check if the selection changed before the gridview could refresh itself
                await OnFirstAsync();
                return;
            }
        }
    }
    /// <summary>
    /// Same scroll as in SetCurrentItem, but without the fallback to the first row. It is used
    /// after a failed save to return the grid to the unsaved record.
    /// </summary>
    private void ScrollDataGridView(T item)
    {
        if (CogMaintWin == null) return;
        int itemIndex = GridIndexResolver.ResolveToRowIndex( CogMaintWin.DataGridForSearch, item);
        if (itemIndex >= 0)
        {
            CogMaintWin.DataGridForSearch.ScrollInView(new RowColumnIndex(itemIndex, 0));
        }
    }

    /// <summary>
    /// True while adding a new record ("New"), or in any state for an admin user.
    /// </summary>
    public bool CanChangeCode => string.Equals(State, "New") || StaticData.GaltezaUserIsAdmin;
    
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(CanDeleteItem), nameof(CanAddItem), nameof(DocManagementButtonEnabled))]
    private bool _isAdding = false;
    
    [ObservableProperty]
    private bool _showDocManagementButton = false;

    [ObservableProperty]
    private bool _isDocAvailable = false;
    
    /// <summary>
    /// Re-evaluated through the NotifyPropertyChangedFor lists on CurrentItem and IsAdding.
    /// </summary>
    public bool DocManagementButtonEnabled => this.CurrentItem is not null && !IsAdding;
    
    [ObservableProperty]
    private bool _allowPrinting;
    
    [ObservableProperty]
    private bool _allowFiltering;
    
    [ObservableProperty]
    private bool _isFiltered;
    
    [ObservableProperty]
    private ISynchronizedObservableCollection _gridItemsSource;
    
    /// <summary>
    /// CanDeleteItem depends on both CurrentItem and IsAdding, CanChangeItem only on CurrentItem,
    /// and CanAddItem only on IsAdding. This matches the attribute lists on those two fields.
    /// </summary>
    public bool CanDeleteItem => this.UserCanDelete && !IsAdding && CurrentItem is not null;
    public bool CanChangeItem => this.UserCanEdit && CurrentItem is not null;
    public bool CanAddItem => this.UserCanEdit && !IsAdding;
        
    /// <summary>
    /// Null when no window is attached; it pairs with SetDataGridIndex to save and restore a
    /// selection.
    /// </summary>
    public int? GetDataGridIndex => this.CogMaintWin?.DataGridForSearch.SelectedIndex;
        
    /// <summary>
    /// Opening the search is blocked while a new record is being added.
    /// </summary>
    [RelayCommand]
    private async Task FindAsync()
    {
        // Validate something can happen
        if (this.CogMaintWin == null)
            return;

        if (IsAdding)
            return;
        
        if (!IsLoadedCompleted)
            return;

        // The body runs on the window's dispatcher. A command arriving while another hook is still
        // awaiting finds _reentrance above zero and returns, and the finally resets it to 0, so a
        // throwing hook cannot leave the other commands blocked. The same pattern is repeated in
        // each command below.
        await CogMaintWin.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0) return;
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnFindAsync(this.CurrentItem, true, "Search");
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }
    /// <summary>
    /// Override this method to provide custom find behavior
    /// </summary>
    /// <param name="item"></param>
    /// <param name="changeState"></param>
    /// <param name="stateName"></param>
    public virtual async Task OnFindAsync(T item, bool changeState = true, string stateName = "Search")
    {
        // The search window is shown or created before the pending-changes check. State becomes
        // stateName only when the check returns false: nothing pending, the user declined (record
        // reloaded), or the save succeeded. After a failed save the state is kept.
        await CreateAndShowSearchWindow(true);
        if (!await DoCheckIfWahooRecordHasPendingChanges(item) && changeState)
        {
            State = stateName;
        }
    }

    /// <summary>
    /// Both filter and sort changes jump back to the first row through the First command. That
    /// command is skipped while adding or before loading has completed.
    /// </summary>
    [RelayCommand]
    private async Task FilterChangedAsync(GridFilterEventArgs e)
    {
        await this.First();
    }
    
    [RelayCommand]
    private async Task SortFilterChangedAsync(GridDataSortColumnsChangedEventArgs e)
    {
        await First();
    }

    /// <summary>
    /// Checks the Document Table to see if there is a reference to a document.
    /// </summary>
    /// <param name="soe">State Of Event; example- Customers, Properties, etc.</param>
    /// <param name="refType">Document Ref Type; example- DocumentRefTypes.Customer, DocumentRefTypes.Property</param>
    /// <param name="refInt"></param>
    /// <returns></returns>
    public async Task<bool> CheckIfDocumentExists(string soe, DocumentRefTypes refType, int? refInt)
    {
        // Nothing is queried for an empty soe or for a refInt that is null or 0; those cases give
        // false.
        if (string.IsNullOrEmpty(soe) || refInt is null or 0) return false;

        const string table = "DocumentLinks";

        // A link matches in either of its two reference slots. If refType converts to byte 3 and
        // refInt is 42, the condition becomes (RefType1=3 AND RefInt1=42) OR (RefType2=3 AND
        // RefInt2=42). Single quotes in soe are doubled, and TOP 1 is enough because only
        // existence matters.
        string sql = $"SELECT TOP 1 DocumentLinksId FROM {table} " +
                     $"WHERE Soe='{soe.Replace("'", "''")}' AND ((RefType1={(byte)refType} AND RefInt1={refInt}) OR (RefType2={(byte)refType} AND RefInt2={refInt}))";

        // Any returned id gives a non-null scalar and so true.
        return await WahooConnection.ExecuteScalerAsync(sql) is not null;
    }

    /// <summary>
    /// A null index or a missing window leaves the selection unchanged.
    /// </summary>
    public void SetDataGridIndex(int? newIndex)
    {
        if (CogMaintWin is null || newIndex == null )
            return;
        
        // An index below the record count is used as is; otherwise the index is reduced by one.
        // With 10 records, newIndex 10 selects index 9, the last record.
        CogMaintWin.DataGridForSearch.SelectedIndex = newIndex < CogMaintWin.DataGridForSearch.View.Records.Count ? newIndex.Value : newIndex.Value - 1;
    }

    /// <summary>
    /// Creates the search window only once; later calls just bring the existing one forward.
    /// </summary>
    private async Task CreateAndShowSearchWindow(bool showSearchWindow = true)
    {
        if (CogMaintWin == null) 
            return;
        
        if (CogMaintWin._searchWindow == null)
        {
            // The window is resolved from the application container through a new scope; only the
            // window instance is kept, in CogMaintWin._searchWindow.
            using var wahooFinanceScope = App.GetIoC().CreateScope();
            var searchWindow = wahooFinanceScope.ServiceProvider.GetService(typeof(CogMaintSearchWindow));
            CogMaintWin._searchWindow = searchWindow as CogMaintSearchWindow;

            // When the container yields no CogMaintSearchWindow, nothing is shown.
            if (CogMaintWin._searchWindow == null) return;
            CogMaintWin._searchWindow.Title = "Search for " + CogMaintWin.Title;
            // The search window gets the main window's grid and this view model as its
            // DataContext, so its commands and selection act on the same CurrentItem.
            CogMaintWin._searchWindow.MainDataGrid = CogMaintWin.DataGridForSearch;
            CogMaintWin._searchWindow.DataContext = this;
            CogMaintWin._searchWindow.ShowParentWindowButton.CommandParameter = this.WpfWindow;
            CogMaintWin._searchWindow.IsChildWindow = true;
            CogMaintWin._searchWindow.RunDefaultLoadedEvent = false;
            CogMaintWin._searchWindow.HelpContextId = CogMaintWin.HelpContextId;
            CogMaintWin._searchWindow.ShowMainWindowButton = CogMaintWin.ShowMainWindowButton;
            CogMaintWin._searchWindow.Closed += SearchWindow_Closed;
            CogMaintWin._searchWindow.Closing += SearchWindow_Closing;
            CogMaintWin._searchWindow.ResetWaitToken(this.WaitToken);

            // Show runs inside DataGridBeginUpdate/DataGridEndUpdate on the dispatcher. The item
            // that was current beforehand is put back afterwards, replacing any selection change
            // made while the window opened and the grid view re-initialised.
            await CogMaintWin.Dispatcher.BeginInvoke(() =>
            {
                var previousItem = CurrentItem;
                DataGridBeginUpdate();
                CogMaintWin._searchWindow.Show();
                DataGridEndUpdate();
                if (previousItem is not null)
                    CurrentItem = previousItem;
                // With showSearchWindow false, the window is still created and shown, then closed
                // at once. If HideSearch is set, SearchWindow_Closing turns that close into a hide
                // and keeps the instance. Otherwise SearchWindow_Closed clears it.
                if (!showSearchWindow)
                    CogMaintWin._searchWindow.Close();
            });
        }
        else
        {
            // A second Find reaches this branch and re-shows or re-activates the existing window
            // instead of creating another.
            SearchWindowOnTop();
        }
    }

    /// <summary>
    /// A hidden window is shown again. A visible but minimised one is restored to normal first, and
    /// a visible one is then activated.
    /// </summary>
    public void SearchWindowOnTop()
    {
        if (CogMaintWin?._searchWindow == null) 
            return;
        
        if (CogMaintWin._searchWindow.IsVisible == false)
        {
            CogMaintWin._searchWindow.Show();
        }
        else
        {
            if (CogMaintWin._searchWindow.WindowState.Equals(WindowState.Minimized))
            {
                CogMaintWin._searchWindow.WindowState = WindowState.Normal;
            }
            CogMaintWin._searchWindow.Activate();
        }
    }
        
    /// <summary>
    /// With HideSearch set, closing is cancelled and the window is only hidden, so its instance and
    /// handlers survive for SearchWindowOnTop.
    /// </summary>
    private void SearchWindow_Closing(object sender, CancelEventArgs e)
    {
        if (this.CogMaintWin is { HideSearch: true })
        {
            e.Cancel = true;
            CogMaintWin._searchWindow?.Hide();
        }
    }

    /// <summary>
    /// Runs only for a real close. Clearing the reference makes the next Find create a new window.
    /// </summary>
    private void SearchWindow_Closed(object sender, EventArgs e)
    {
        if (CogMaintWin?._searchWindow == null) 
            return;
        
        // De - reference events to allow Garbage collector to take the object
        CogMaintWin._searchWindow.Closed -= SearchWindow_Closed;
        CogMaintWin._searchWindow.Closing -= SearchWindow_Closing;
        CogMaintWin._searchWindow = null;
    }


    /// <summary>
    /// Returns false only when a top-level (not nested) call is declined by the user. The order is
    /// undo, then removal from Rows, then resetting the record's WahooModified status to
    /// NotChangedFromDatabase.
    /// </summary>
    public virtual bool CancelAsync<TY>(WahooTable<TY> table, TY item, Window ownerWindow, bool isNested) where TY : new()
    {
        if (isNested == false && ShowCancelConfirmation(ownerWindow, "Are you sure you want to cancel?", "WelraBex") == false) return false;
        table.UndoRow(item);
        table.Rows.Remove(item);
        if(item is WahooRecord record)
            record.WahooModified = WahooRecordStatus.NotChangedFromDatabase;     
        return true;
    }
    
    /// <summary>
    /// The same confirmation rule as CancelAsync; nested calls delete without asking.
    /// </summary>
    public virtual bool DeleteAsync<TY>(WahooTable<TY> table, TY item, Window ownerWindow, bool isNested)  where TY : new()
    {
        if (isNested == false && ShowDeleteConfirmation(ownerWindow, "Are you sure you want to delete the selected item?", "WelraBex") == false) return false;
        table.DeleteRow(item);
        return true;
    }
    
    /// <summary>
    /// A blank item is inserted at position 0 only when the collection already has items. With 3
    /// items the result is 4, with the blank first; an empty collection stays empty.
    /// </summary>
    public static void AddBlankItemToCollection<TY>(SynchronizedObservableCollection<TY> collection) where TY : new()
    {
        if (collection == null) return;
        if (collection.Count > 0)
         collection.Insert(0, new TY());
    }
    
    /// <summary>
    /// A null item or collection is ignored, and nothing is removed from an empty collection.
    /// </summary>
    public static void RemoveBlankItemFromCollection<TY>(SynchronizedObservableCollection<TY> collection, TY item) where TY : new()
    {
        if (item == null || collection == null) return;
        if (collection.Count > 0)
            collection.Remove(item);
    }

    
    /// <summary>
    /// The base reports success without saving anything. It is reached through the public
    /// SaveChangesAsync overload.
    /// </summary>
    public virtual Task<bool> SaveChangesAsyncTaskBody(bool showSuccessMessage, object param, CancellationToken token)
    {
        return Task.FromResult(true);
    }
    
    /// <summary>
    /// Enters OnAddAsync under the shared guard. IsAdding is not set here; within this class only
    /// UndoTableChanges sets it back to false.
    /// </summary>
    [RelayCommand]
    private async Task AddAsync()
    {
        // Validate something can happen
        if (this.CogMaintWin == null)
            return;
        
        // CanAddItem already requires UserCanEdit and that no add is in progress.
        if (CanAddItem == false)
            return;
        
        if (!IsLoadedCompleted)
            return;
        
        await this.CogMaintWin.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0) return;
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnAddAsync();
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }
    
    public virtual Task OnAddAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Filtering is blocked when it is not allowed, while adding, or before loading has completed.
    /// </summary>
    [RelayCommand]
    private async Task FilterAsync(object param, CancellationToken token)
    {
        if (CogMaintWin == null)
            return;
        
        if (this.AllowFiltering == false)
            return;
        
        if (IsAdding)
            return;
        
        if (!IsLoadedCompleted)
            return;
        
        // The parameter is the current filter state, and the hook receives the opposite. A bool
        // true leads to OnFilterAsync(false); a non-bool parameter does nothing.
        if (param is bool filtered)
        {
            await CogMaintWin.Dispatcher.InvokeAsync(async () =>
            {
                if (_reentrance > 0) return;
                try
                {
                    Interlocked.Increment(ref _reentrance);
                    await OnFilterAsync(!filtered);
                }
                finally
                {
                    Interlocked.Exchange(ref _reentrance, 0);
                }
            });
        }
    }

    /// <summary>
    /// Calls the same method rather than the command, so the same guards and reentrance check apply
    /// to the hot key.
    /// </summary>
    [RelayCommand]
    private async Task FilterHotKeyAsync(object param, CancellationToken token)
    {
        await FilterAsync(param, token);
    }
        
    public virtual Task OnFilterAsync(object param)
    {
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Enters OnDocManagementAsync under the shared guard.
    /// </summary>
    [RelayCommand]
    private async Task DocManagementAsync(CancellationToken token)
    {
        // Validate something can happen
        if (this.CogMaintWin == null)
            return;
            
        // Both the visibility flag and DocManagementButtonEnabled (an item selected and no add in
        // progress) must hold.
        if (this.ShowDocManagementButton == false)
            return;
            
        if (this.DocManagementButtonEnabled == false)
            return;
        
        if (!IsLoadedCompleted)
            return;

        await CogMaintWin.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0) return;
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnDocManagementAsync();
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }
    public virtual Task OnDocManagementAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Enters OnDeleteAsync under the shared guard.
    /// </summary>
    [RelayCommand]
    private async Task DeleteAsync(object param, CancellationToken token)
    {
        // Validate something can happen
        if (this.CogMaintWin == null)
            return;
                
        // CanDeleteItem requires UserCanDelete, no add in progress and a current item.
        if (this.CanDeleteItem == false) 
            return;
        
        if (!IsLoadedCompleted)
            return;
        
        await this.CogMaintWin.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0) return;
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnDeleteAsync(this.CurrentItem);
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
        
            
        
    }
    public virtual Task OnDeleteAsync(T item)
    {
        return Task.CompletedTask;
    }

    [RelayCommand]
    private async Task RefreshAsync()
    {
        // Validate something can happen
        if(this.CogMaintWin == null)
            return;

        if (IsAdding)
            return;
        
        if (!IsLoadedCompleted)
            return;

        await CogMaintWin.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0) return;
            try
            {
                Interlocked.Increment(ref _reentrance);
                // The Refresh command always asks the hook to reload.
                await OnRefreshAsync(true);
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }
    
    /// <summary>
    /// Called when the user declines to save pending changes, so an override can restore the
    /// record; the base does nothing.
    /// </summary>
    public virtual Task OnReloadRecordAsync(T item)
    {
        return Task.CompletedTask;
    }

    public virtual Task OnRefreshAsync(bool reload)
    {
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// True lets the window close. It is true when the current item is not a WahooRecord or has no
    /// pending changes; otherwise the user's answer decides.
    /// </summary>
    public virtual Task<bool> CheckPendingChangesOnWindowClose(CancelEventArgs cancelEventArgs)
    {
        // Check if any pending changes have not been saved if something is being editted.
        if (CurrentItem is not WahooRecord record || CheckIfWahooRecordHasPendingChanges(record) == false)
        {
            return Task.FromResult(true);
        }

        // Yes lets the close go ahead without saving here, and No keeps the window open.
        if (WpfMessageBox.Show(WpfWindow, "There are unsaved changes on this record. Are you sure you want to close the window?",
                "Unsaved Changes", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
        {
            return Task.FromResult(true);
        }
        return Task.FromResult(false);
    }
    /// <summary>
    /// Used for code fields where a change also updates all the references to this code
    /// </summary>
    /// <param name="newCode">The text to be changed to for the code</param>
    /// <param name="oldCode">The original code, sent in as an object to allow use of expando dictionary values during grid calculations... rough</param>
    /// <param name="isNewRecord">is this a new record - if it is, the change won't do nothing but pass as being true</param>
    /// <param name="displayString">What is the entity being changed - ie: group, url, </param>
    /// <param name="storedProcedureToRun">The stored procedure to run upon a positive confirmation to change this this record and the child records</param>
    /// <param name="bValueChanging"></param>
    /// <returns></returns>
    public async Task<bool> ChangeItemCodeAsync(string newCode, object oldCode, bool isNewRecord, string displayString, string storedProcedureToRun, bool bValueChanging = false, bool changeSelf = true)
    {
        // The checks run in order. A null oldCode passes. An empty newCode fails. An unchanged
        // code or a new record passes without touching the database. A missing stored procedure
        // name fails. newCode.Equals(oldCode) only matches a string oldCode, so a boxed 5 against
        // "5" counts as changed.
        if (oldCode == null)
        {
            return true;
        }
        if (string.IsNullOrEmpty(newCode)) return false;
        if (newCode.Equals(oldCode) || isNewRecord) return true;

        if (string.IsNullOrEmpty(storedProcedureToRun))
        {
            return false;
        }

        // The first letter is capitalised for the title, so "group" gives "Group was modified".
        string displayStringName = string.Concat(displayString.Substring(0, 1).ToUpper(), displayString.AsSpan(1));
        if (WpfMessageBox.Show(this.WpfWindow, $"Changing the {displayString} will also update all of the references to this {displayString} which could cause any pending transactions to use the old {displayString}.{Environment.NewLine}Are you sure you want to continue?",
                $"{displayStringName} was modified", MessageBoxButton.YesNo, MessageBoxImage.Warning).Equals(MessageBoxResult.Yes) == false)
        {
            return false;
        }
                
        base.ShowBusy($"Changing the {displayString}");
        string newResultId = newCode;
        string safeOldCode = oldCode.ToString()?.Replace("'", "''");
        string safeNewResultId = newResultId.Replace("'", "''");
        
        // With changeSelf false, a third argument 0 is passed. For old code A'B and new code C,
        // this builds EXEC @return_value = [proc] 'A''B', 'C',0 with quotes doubled.
        string sql = string.Format(!changeSelf ? $"DECLARE @return_value int EXEC @return_value = [{storedProcedureToRun}] '{safeOldCode}', '{safeNewResultId}',0 SELECT 'Return Value'=@return_value" : $"DECLARE @return_value int EXEC @return_value = [{storedProcedureToRun}] '{safeOldCode}', '{safeNewResultId}' SELECT 'Return Value'=@return_value");
        var result = await this.WahooConnection.ExecuteScalerAsync<int?>(sql);
        // Only a return value of 0 counts as success; a null scalar also takes the failure path.
        // The busy indicator is hidden on both outcomes.
        if (result != 0)
        {
            WpfMessageBox.Show(this.WpfWindow, $"There was an issue with changing the {displayString}.", $"Code not modified", MessageBoxButton.OK, MessageBoxImage.Error);
            base.HideBusy(false);
            return false;
        }
        base.HideBusy(false);
        return true;
    }
    
    /// <summary>
    /// An empty param only switches to "Search" and leaves CurrentItem as it is.
    /// </summary>
    public void SetCurrentItemFromDelphiStringParameter(WahooTable<T> table, string param, string lookupPropertyName)
    {
        if (string.IsNullOrEmpty(param))
        {
            State = "Search";
            return;
        }

        // Finds the first row whose property lookupPropertyName, read by reflection on the row's
        // runtime type, has a ToString equal to param; the comparison is case-sensitive. For
        // lookup "Code" and param "ABC", a row with Code "abc" does not match. Rows without that
        // property never match, and no match sets CurrentItem to null.
        CurrentItem = table.Rows.FirstOrDefault(tt => param.Equals(tt.GetType().GetProperty(lookupPropertyName)?.GetValue(tt)?.ToString()));
        // A found row leads to "Modify"; no match falls back to "Search".
        State = CurrentItem == null
            ? "Search"
            : "Modify";
    }

    [RelayCommand]
    private async Task Next()
    {
        // Validate something can happen
        if (this.CogMaintWin == null)
            return;

        if (IsAdding)
            return;
        
        if (!IsLoadedCompleted)
            return;

        await CogMaintWin.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0) return;
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnNextAsync();
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }
    
    /// <summary>
    /// An empty grid (last row index -1) does nothing, and no selection goes to the first row.
    /// Otherwise the selection moves down one unless the next record would resolve to a row index
    /// equal to RowCount, that is, past the last row. With 5 records and one header row, RowCount
    /// is 6, and from the last record (index 4) record 5 resolves to row 6, so nothing moves.
    /// </summary>
    public virtual async Task OnNextAsync()
    {
        if (CogMaintWin == null || SelectionHelper.GetLastRowIndex(CogMaintWin.DataGridForSearch) == -1) return;
        var visualContainer = GridHelper.GetVisualContainer(CogMaintWin.DataGridForSearch);
        if (CogMaintWin.DataGridForSearch.SelectedIndex < 0)
        {
            await OnFirstAsync();
        }
        else if (CogMaintWin.DataGridForSearch.SelectedIndex > -1 &&
                 GridIndexResolver.ResolveToRowIndex(CogMaintWin.DataGridForSearch, CogMaintWin.DataGridForSearch.SelectedIndex + 1) != visualContainer.RowCount )
        {
            CogMaintWin.DataGridForSearch.SelectedIndex += 1;
            // Scrolls to the current cell so the newly selected row is visible.
            CogMaintWin.DataGridForSearch.ScrollInView(CogMaintWin.DataGridForSearch.SelectionController
                .CurrentCellManager.CurrentRowColumnIndex);
        }
    }
    
    [RelayCommand]
    private async Task Previous()
    {
        // Validate something can happen
        if (this.CogMaintWin == null)
            return;

        if (IsAdding)
            return;

        if (!IsLoadedCompleted)
            return;
        
        await CogMaintWin.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0) return;
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnPreviousAsync();
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }
        
    /// <summary>
    /// A negative index (nothing selected) goes to the first row.
    /// </summary>
    public virtual async Task OnPreviousAsync()
    {
        if (CogMaintWin == null)
            return;
        
        int selectedIndex = CogMaintWin.DataGridForSearch.SelectedIndex;

        if (selectedIndex >= 0)
        {
            // At the first record the index stays at 0 but the grid is still scrolled to it.
            if (selectedIndex > 0)
            {
                CogMaintWin.DataGridForSearch.SelectedIndex -= 1;
            }

            CogMaintWin.DataGridForSearch.ScrollInView(CogMaintWin.DataGridForSearch.SelectionController
                .CurrentCellManager.CurrentRowColumnIndex);
        }
        else
        {
            await OnFirstAsync();
        }
    }

    [RelayCommand]
    private async Task First()
    {
        // Validate something can happen
        if (this.CogMaintWin == null)
            return;

        if (IsAdding)
            return;

        if (!IsLoadedCompleted)
            return;
        
        await CogMaintWin.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0) return;
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnFirstAsync();
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }
    
    /// <summary>
    /// Does nothing without a view or rows. SelectedIndex is a record index, while GetFirstRowIndex
    /// is a grid row index, so one is subtracted. With one header row, first row 1 gives
    /// SelectedIndex 0.
    /// </summary>
    public virtual Task OnFirstAsync()
    {
        if (CogMaintWin?.DataGridForSearch.View == null)
            return Task.CompletedTask;
        
        if (SelectionHelper.GetFirstRowIndex(CogMaintWin.DataGridForSearch) == -1) return Task.CompletedTask;
        // When the selection is already on the first record, assigning the same SelectedIndex
        // raises no change, so CurrentItem is assigned directly here instead.
        if (CogMaintWin.DataGridForSearch.SelectedIndex == SelectionHelper.GetFirstRowIndex(CogMaintWin.DataGridForSearch) - 1)
        {
            CurrentItem = (T)SelectionHelper.GetRecordAtRowIndex(CogMaintWin.DataGridForSearch, CogMaintWin.DataGridForSearch.SelectedIndex);
        }

        CogMaintWin.DataGridForSearch.ScrollInView(new RowColumnIndex(SelectionHelper.GetFirstRowIndex(CogMaintWin.DataGridForSearch), 0));
        CogMaintWin.DataGridForSearch.SelectedIndex = SelectionHelper.GetFirstRowIndex(CogMaintWin.DataGridForSearch) - 1;
        return Task.CompletedTask;
    }
    
    [RelayCommand]
    private async Task Last()
    {
        // Validate something can happen
        if (this.CogMaintWin == null)
            return;
        
        if (IsAdding)
            return;

        if (!IsLoadedCompleted)
            return;

        await CogMaintWin.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0) return;
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnLastAsync();
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }    
        });
        
    }

    /// <summary>
    /// Same row-to-record conversion as OnFirstAsync. With 5 records and one header row, last row 5
    /// gives SelectedIndex 4; an empty grid does nothing.
    /// </summary>
    public virtual Task OnLastAsync()
    {
        if (CogMaintWin == null || SelectionHelper.GetLastRowIndex(CogMaintWin.DataGridForSearch) == -1) return Task.CompletedTask;
        CogMaintWin.DataGridForSearch.ScrollInView(new RowColumnIndex(SelectionHelper.GetLastRowIndex(CogMaintWin.DataGridForSearch), 0));
        CogMaintWin.DataGridForSearch.SelectedIndex = SelectionHelper.GetLastRowIndex(CogMaintWin.DataGridForSearch) - 1;
        return Task.CompletedTask;
    }

    /// <summary>
    /// This will freeze the grid and also the risk of the EditableDataGridAlm breaking randomly
    /// </summary>
    public void DataGridBeginUpdate()
    {
        // Runs synchronously on the window's dispatcher and only when the view supports
        // Syncfusion.Data.ISupportInitialize. It must be paired with DataGridEndUpdate, as in
        // CreateAndShowSearchWindow.
        if (this.CogMaintWin != null)
        {
            CogMaintWin.Dispatcher?.Invoke(() =>
            {
                (this.CogMaintWin.DataGridForSearch.View as Syncfusion.Data.ISupportInitialize)?.BeginInit(true);
            });	// Tell source collection that it is going to change
        }
    }

    /// <summary>
    /// Closes the BeginInit opened by DataGridBeginUpdate; it is called in the same synchronous
    /// way.
    /// </summary>
    public void DataGridEndUpdate()
    {
        if (this.CogMaintWin != null)
        {
            CogMaintWin.Dispatcher?.Invoke(() =>
            {
                (this.CogMaintWin.DataGridForSearch.View as Syncfusion.Data.ISupportInitialize)?.EndInit();
            });	// Tell source collection that it is complete
        }
    }
    
    /// <summary>
    /// Allows the collection to revert to the original collection before changes have happened
    /// When transaction table changes are this is called from within the parent
    /// When the child table changes are this is called from the child 
    /// </summary>
    /// <param name="wahooTable">The table that you want to undo the change</param>
    /// <param name="param">The param for the current view</param>
    /// <param name="isNested"></param>
    public void UndoTableChanges(WahooTable<T> wahooTable, T param, bool isNested = true)
    {
        // CancelAsync runs only when the table has rows. isNested defaults to true, so no
        // confirmation is shown unless the caller passes false.
        if (wahooTable.Rows.Count > 0)
        {
            // If this is the second level then param will be different from the actual current item
            this.CancelAsync(wahooTable, param, this.WpfWindow, isNested);
        }

        // Cleared in every case, even for an empty table or a declined cancel, which also
        // re-notifies CanAddItem, CanDeleteItem and DocManagementButtonEnabled.
        IsAdding = false;
    }

    [RelayCommand]
    private async Task CancelAddAsync(object param, CancellationToken token)
    {
        // Validate something can happen
        if (this.CogMaintWin == null)
            return;
                
        // Cancelling is only possible while an add is in progress.
        if (IsAdding == false)
            return;

        if (!IsLoadedCompleted)
            return;
        
        await this.CogMaintWin.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0) return;
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnCancelAddAsync(this.CurrentItem);
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
        
    }
    /// <summary>
    /// The base only re-notifies CanDeleteItem; overrides that call base keep that refresh.
    /// </summary>
    public virtual Task OnCancelAddAsync(T item)
    {
        OnPropertyChanged("CanDeleteItem");
        return Task.CompletedTask;
    }

    /// <summary>
    /// Enters OnSaveChangesAsync under the shared guard.
    /// </summary>
    [RelayCommand]
    private async Task SaveChangesAsync(object param, CancellationToken token)
    {
        // Validate something can happen
        if (this.CogMaintWin == null)
            return;
        
        // CanChangeItem requires UserCanEdit and a current item.
        if (this.CanChangeItem == false) 
            return;
        
        if (!IsLoadedCompleted)
            return;

        await this.CogMaintWin.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0) return;
            try
            {
                Interlocked.Increment(ref _reentrance);
                // Toolbar saves show the success message and stay on the record; the returned bool
                // is not used here.
                await OnSaveChangesAsync(this.CurrentItem, true, true);
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
        
    }
    
    /// <summary>
    /// True means saved. DoCheckIfWahooRecordHasPendingChanges relies on this to decide whether to
    /// hold the user on the record.
    /// </summary>
    public virtual Task<bool> OnSaveChangesAsync(T item, bool showSuccessMessage, bool stayOnRecord)
    {
        return Task.FromResult(true);
    }
    /// <summary>
    /// Distinct from the SaveChanges command method by signature; it only forwards to
    /// SaveChangesAsyncTaskBody.
    /// </summary>
    public virtual Task<bool> SaveChangesAsync(bool showSuccessMessage, object param, CancellationToken token)
    {
        return SaveChangesAsyncTaskBody(showSuccessMessage, param, token);
    }

    /// <summary>
    /// True means the user wanted to save and the save failed, so the caller should keep the
    /// record. It is false for non-WahooRecords, for records with no pending changes, after a
    /// decline (record reloaded), and after a successful save.
    /// </summary>
    public virtual async Task<bool> DoCheckIfWahooRecordHasPendingChanges(T record)
    {
        if (record is not WahooRecord wahooRecord)
        {
            return false;
        }
        
        if (CheckIfWahooRecordHasPendingChanges(wahooRecord))
        {
            var result = WpfMessageBox.Show(this.WpfWindow, "There are unsaved changes on this record. Would you like to save those changes now?",
                "Unsaved Changes", MessageBoxButton.YesNo, MessageBoxImage.Warning);

            switch (result)
            {
                // None, Cancel and No all discard the edits through OnReloadRecordAsync.
                case MessageBoxResult.None:
                case MessageBoxResult.Cancel:
                case MessageBoxResult.No:
                    await OnReloadRecordAsync(record);
                    break;
                case MessageBoxResult.Yes:
                    //check the result, do not allow the datagrid to be updated if the save is not accomplished
                    if (await OnSaveChangesAsync(record, showSuccessMessage: true, stayOnRecord: false))
                        return false;
                    // After a failed save the unsaved record is made current again and scrolled
                    // into view.
                    CurrentItem = record;
                    ScrollDataGridView(record);
                    return true;
                default:
                    break;
            }
        }

        return false;
    }

    /// <summary>
    /// A null record counts as having no pending changes.
    /// </summary>
    public virtual bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
    {
        return record != null && record.HasPendingChanges();
    }
    
    /// <summary>
    /// Checks if the item is still in use and should not be edited
    /// </summary>
    /// <param name="itemCode">Savings Rate Code being checked</param>
    /// <param name="dataTypesToVerify"></param>
    /// <param name="wahooSqlConnection">The data connection where the stored procedure to check is located</param>
    /// <param name="windowOwner">The Window for the message box to display on</param>
    /// <param name="checkSelf">True will also check if the item is currently used on the same table; False will only look at other tables</param>
    /// <param name="showMessage">Allows the Function to decide if it wants to show the user if the item is in use</param>
    /// <returns>Returns if true if item is in use</returns>
    public async Task<bool> CheckIfItemExistsAsync(string itemCode, DataTypesToVerify dataTypesToVerify, ISqlInterfaceCalls wahooSqlConnection, Window windowOwner, bool checkSelf = false, bool showMessage = false)
    {
        // Shows a busy indicator and runs the CheckIfItemExists procedure on the connection passed
        // in, not on WahooConnection.
        base.ShowBusy("Verifying item is not currently in use");
        int intCheckSelf = Convert.ToInt32(checkSelf);
        // checkSelf becomes 0 or 1 (true gives @selfcheck =1), the enum is sent as its int value,
        // and quotes in itemCode are doubled.
        string sqlCheck = string.Concat($"DECLARE @return_value bit EXEC @return_value = [CheckIfItemExists] @strItemCode ='{itemCode?.Replace("'", "''")}', @intItemEnum = {(int)dataTypesToVerify}, @selfcheck ={intCheckSelf}", " SELECT @return_value");
        bool itemInUse;
        try
        {
            itemInUse = await wahooSqlConnection.ExecuteScalerAsync<bool>(sqlCheck);
        }
        finally
        {
            // The busy indicator is hidden even when the query throws.
            base.HideBusy(false);
        }
        // The warning appears only when a message is requested and the item is in use; & on two
        // bools gives the same result as &&.
        if (showMessage & itemInUse)
        {
            WpfMessageBox.Show(windowOwner, "The data cannot be altered because it is currently being referenced in other records.", "Data in use", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        return itemInUse;
    }

    #region OnLoaded and OnClosing
    /// <summary>
    /// The base load runs first, and then the window is attached.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        await base.OnLoadedAsync(passed);
        // A window that is not a CogBaseWindow leaves CogMaintWin null, and all commands then
        // return early.
        this.CogMaintWin = this.WpfWindow as CogBaseWindow; 
        // The search window is created only when the window has a search grid. It is shown or
        // immediately closed according to UsrShowSearchWindowOnOpen.
        if (this.CogMaintWin?.DataGridForSearch is not null)
            await CreateAndShowSearchWindow(AppSettings.UsrShowSearchWindowOnOpen);
    }
    /// <summary>
    /// The order is: base veto, then refusal while a command hook is running, then the
    /// unsaved-changes prompt.
    /// </summary>
    public override async Task<bool> OnClosingAsync()
    {
        if (!await base.OnClosingAsync()) return false;
        if (_reentrance > 0)
            return false;
        // A fresh CancelEventArgs is passed, so nothing set on it reaches a real closing event.
        return await CheckPendingChangesOnWindowClose(new CancelEventArgs());
    }
    #endregion
}
