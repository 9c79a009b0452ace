/*
 * Drives a screen that edits the transaction lines of one loaded GL journal in a grid. The user
 * picks an SOE, which fills the journal-number list, then loads an existing journal, a fresh "Next
 * Journal" or a duplicate of another journal into PostingJournal. Lines are then added, saved,
 * cancelled, deleted or all deleted, and the journal is committed or unloaded. Each relay command
 * checks its Can… flag, switches to the window dispatcher and passes through the shared
 * _reentrance guard before calling an overridable On… method. After row changes the journal
 * balance, the per-fund totals and CanPrint are recomputed. Closing with a loaded journal offers
 * to commit it, mark it pending or stay open.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Text.Json;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Converters;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Modules.SharedView;
using SharedCode;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Helpers;
using Syncfusion.UI.Xaml.ScrollAxis;
using CogUiFramework.Services;
using CogUiFramework.CogUiBase.WpfMessageBox;
using WahooORM;

namespace WelraBex.Common;

using Post = Galteza.Data.Tables.Post;

public partial class CogPostBaseViewModel : GaltezaBaseViewModel
{
    #region state

    /// <summary>
    /// Backing field for CurrentItem, whose setter raises its change notifications by hand so it
    /// can run the pending-change and refresh hooks around the assignment.
    /// </summary>
    private Post _currentItem;
    /// <summary>
    /// Account lookup. Save uses it to check a line's AcctId, and load uses it to rebuild AcctId
    /// from the eight segments. When it is null, every non-null item fails the save check and
    /// loaded AcctIds become null.
    /// </summary>
    protected GlAcctData _glAcctData;
    /// <summary>
    /// Set after a successful save and by a load that produced a different journal number. Commit
    /// and unload clear it. OnClosingAsync asks about committing only when it is true.
    /// </summary>
    private bool _hasSavedChange = false;

    /// <summary>
    /// Shared by every relay command wrapper. It is raised on entry and forced back to zero in
    /// finally, so a command that arrives while another is running returns at once instead of
    /// queueing.
    /// </summary>
    private int _reentrance;
    
    #endregion
    
    #region Properties
    
    public WahooTable<GLSOE> GlSoeTable { get; set; } = new WahooTable<GLSOE>();
    /// <summary>
    /// Filled by LoadJournalNumbersForSoe with a synthetic "Next Journal" row at index 0.
    /// CanDuplicate and OnSelectedJournalNumberChanged search it by DisplayJournalNbr.
    /// </summary>
    public WahooTable<JournalRecord>? JournalNumberTable { get; set; } = new WahooTable<JournalRecord>();
    [ObservableProperty] private ObservableCollection<string> _soeList = new();
    [ObservableProperty] private ObservableCollection<string> _journalNumberList = new();
    [ObservableProperty] private DateTime? _effDate;
    [ObservableProperty] string? _selectedSoe;
    /// <summary>
    /// Changing the selection re-evaluates CanDuplicate and CanLoad. The generated
    /// OnSelectedJournalNumberChanged hook at the end of the class then resets the duplicate
    /// options and picks up the journal's date.
    /// </summary>
    [ObservableProperty][NotifyPropertyChangedFor(nameof(CanDuplicate))][NotifyPropertyChangedFor(nameof(CanLoad))] string? _selectedJournalNumber;
    /// <summary>
    /// The LoadedJournal* values describe the journal that is currently open. OnUnloadJournalAsync
    /// sets all of them back to null.
    /// </summary>
    [ObservableProperty] private int? _loadedJournalNumber;
    [ObservableProperty] private string? _loadedJournalDescription;
    [ObservableProperty] private string? _loadedJournalSoe;
    [ObservableProperty] private int? _loadedJournalPayrollId;
    [ObservableProperty] private bool _isJournalLoaded;
    [ObservableProperty] private bool _showDocManagementButton;
    [ObservableProperty] private bool _isDocAvailable;
    [ObservableProperty] private decimal _journalBalance;
    [ObservableProperty] private bool _isDuplicateJournal;
    [ObservableProperty] private string? _selectedSourceJournal;
    /// <summary>
    /// Existing journals only: it is copied from JournalNumberTable before the "Next Journal" row
    /// is inserted.
    /// </summary>
    [ObservableProperty] private ObservableCollection<JournalRecord> _sourceJournalNumbers = new();
    /// <summary>
    /// One entry per distinct Acct1 value, rebuilt in place by UpdateFundTotals.
    /// </summary>
    [ObservableProperty] private ObservableCollection<FundTotal> _fundTotalList = new();
    [ObservableProperty][NotifyPropertyChangedFor(nameof(CanDeleteAllItems))] private bool _isNewJournal;
    /// <summary>
    /// IsAdding feeds five dependent flags, so delete, add, document and print actions go off while
    /// a new line is pending.
    /// </summary>
    [ObservableProperty][NotifyPropertyChangedFor(nameof(CanDeleteItem))][NotifyPropertyChangedFor(nameof(CanDeleteAllItems))][NotifyPropertyChangedFor(nameof(CanAddItem))][NotifyPropertyChangedFor(nameof(DocManagementButtonEnabled))][NotifyPropertyChangedFor(nameof(CanPrint))] private bool _isAdding;
    [ObservableProperty] private PostJournal? _postingJournal;
    /// <summary>
    /// Assigned by the view. Navigation and SetCurrentItem do nothing while it is null.
    /// </summary>
    public Syncfusion.UI.Xaml.Grid.SfDataGrid TransactionGrid { get; set; }
    public IEnumerable<MaintToolbarButton> CustomPostToolbarButtons { get; set; }
    /// <summary>
    /// The line that was current when OnAddAsync started. DoCancelAddAsync restores it, and a
    /// successful save clears it.
    /// </summary>
    public Post? _holdPreviousTransaction { get; set; }

    public Post CurrentItem
    {
        get => _currentItem;
        set
        {
            // Assigning the same object raises no notifications and starts no pending-change
            // check.
            if (EqualityComparer<Post>.Default.Equals(_currentItem, value)) return;
            var originalValue = _currentItem;
            // Starts the unsaved-changes check for the outgoing line on the dispatcher. The
            // returned task is not awaited here, so the assignment continues on the next lines.
            OnCurrentItemChanging(originalValue, value);
            OnPropertyChanging();
            _currentItem = value;
            OnCurrentItemChanged(originalValue, value);
            OnPropertyChanged();

            // These flags read CurrentItem but are not generated properties, so they are raised
            // explicitly after every real change.
            OnPropertyChanged(nameof(CanDeleteItem));
            OnPropertyChanged(nameof(CanChangeItem));
        }
    }
    
    /// <summary>
    /// The flags combine user rights with the add state. For example, while IsAdding is true,
    /// delete, delete-all and add are off but CanChangeItem still allows saving the new line.
    /// </summary>
    public bool CanDeleteItem => UserCanDelete && !IsAdding && CurrentItem != null;
    public bool CanDeleteAllItems => UserCanDelete && !IsAdding && !IsNewJournal;
    public bool CanChangeItem => UserCanEdit && CurrentItem != null;
    public bool CanAddItem => UserCanEdit && !IsAdding;
    public bool DocManagementButtonEnabled => CurrentItem != null && !IsAdding;
    /// <summary>
    /// The property pattern yields false when PostingJournal is null, so printing needs a journal
    /// object with at least one row and no add in progress.
    /// </summary>
    public bool CanPrint => !IsAdding && PostingJournal is {PostJournalTable.Rows.Count: > 0};
    public bool CanDuplicate
    {
        get
        {
            // The empty-string guard matters because "".All(char.IsDigit) is true.
            if (string.IsNullOrEmpty(SelectedJournalNumber))
                return false;
            
            // True for the "Next Journal" entry, or for an all-digit entry that matches no listed
            // journal. For example, "512" qualifies when the list holds 510 and 511, while "511"
            // does not.
            return string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase) ||
                   (SelectedJournalNumber.All(char.IsDigit) && JournalNumberTable.Rows.All(an => !string.Equals(an.DisplayJournalNbr, SelectedJournalNumber, StringComparison.OrdinalIgnoreCase)));
        }
    }
    public bool CanLoad => !string.IsNullOrEmpty(SelectedJournalNumber);
    
    #endregion

    #region Internal Functions

    private void OnCurrentItemChanging(Post? oldValue, Post? newValue) => OnCurrentItemChangingInternalAsync(oldValue, newValue);
    private void OnCurrentItemChanged(Post? oldValue, Post? newValue) => OnCurrentItemChangedInternalAsync(oldValue, newValue);

    private int OnCurrentItemChangingReentrance = 0;
    /// <summary>
    /// Returns true only when the user chose to save and the save failed. While the counter is
    /// non-zero, nested calls return false at once, which covers
    /// DoCheckIfWahooRecordHasPendingChanges assigning CurrentItem back to the record.
    /// </summary>
    private async Task<bool?> OnCurrentItemChangingInternalAsync(Post? oldValue, Post? newValue)
    {
        var shouldSkip = false;

        if (OnCurrentItemChangingReentrance > 0)
            return shouldSkip;
            
        try
        {
            // The counter is raised before any await, so a re-entrant setter call made during the
            // prompt sees it.
            Interlocked.Increment(ref OnCurrentItemChangingReentrance);

            await Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                shouldSkip = await DoCheckIfWahooRecordHasPendingChanges(oldValue);
            });
            
        }
        catch (Exception err)
        {
            WpfMessageBox.Show(WpfWindow, "Unexpected problem occurred",
                "Error in ItemChanging", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                MessageBoxOptions.None, err: err);
        }
        finally
        {
            // The counter acts as a flag, so it is reset to zero rather than decremented.
            Interlocked.Exchange(ref OnCurrentItemChangingReentrance, 0);
        }

        return shouldSkip;
    }
    private int OnCurrentItemChangedReentrance = 0;
    /// <summary>
    /// Same guard pattern as the changing hook, delegating to the overridable
    /// OnCurrentItemChangedAsync. Any exception it throws ends the call without a message.
    /// </summary>
    private async Task OnCurrentItemChangedInternalAsync(Post? oldValue, Post? newValue)
    {
        if (OnCurrentItemChangedReentrance > 0)
            return;
            
        try
        {
            Interlocked.Increment(ref OnCurrentItemChangedReentrance);

            await Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                await OnCurrentItemChangedAsync(oldValue, newValue);
            });

        }
        catch (Exception)
        {
            return;
        }
        finally
        {
            Interlocked.Exchange(ref OnCurrentItemChangedReentrance, 0);
        }
    }
    /// <summary>
    /// Base behaviour recomputes the journal-wide balance and fund totals whenever the selection
    /// changes. Overrides that replace it take over that refresh.
    /// </summary>
    public virtual Task OnCurrentItemChangedAsync(Post? oldValue, Post? newValue)
    {
        UpdateJournalBalance();
        UpdateFundTotals();
        
        return Task.CompletedTask;
    }

    /// <summary>
    /// Makes the record current and then brings its grid row into view. With no grid selection it
    /// jumps to the first row, and new unsaved records are not scrolled to.
    /// </summary>
    public async Task SetCurrentItem(Post? newValue)
    {
        if(TransactionGrid == null)
            return;
        CurrentItem = newValue;
        // Raised again so bindings refresh even when the same object was passed and the setter
        // returned early.
        OnPropertyChanged(nameof(CurrentItem));

        if (TransactionGrid.SelectedIndex < 0)
        {
            await OnFirstAsync();
        }
        else
        {
            if (newValue is WahooRecord record && !record.IsNewRecord())
            {
                // A negative index means the record has no row in the grid's current view, so
                // navigation falls back to the first row.
                var index = GridIndexResolver.ResolveToRowIndex(TransactionGrid, newValue);

                if (index >= 0)
                    TransactionGrid.ScrollInView(new RowColumnIndex(index, 0));
                else
                    await OnFirstAsync();
            }
        }
    }

    #endregion
    
    #region Commands
    
    [RelayCommand]
    private async Task CommitAsync()
    {
        // The permission check runs before switching to the dispatcher, so a disabled command does
        // no work at all.
        if (!CanAddItem) return;
        
        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnCommitAsync(true);
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }

    /// <summary>
    /// The base commit only releases the journal lock and clears _hasSavedChange. It returns true,
    /// which OnClosingAsync uses as the close result after a Yes answer. Derived view models extend
    /// it.
    /// </summary>
    public virtual async Task<bool> OnCommitAsync(bool showSuccessMessage, bool reloadJrnlNbrs = true)
    {
        if (PostingJournal != null)
            await PostingJournal.JournalLock.UnlockAsync();

        _hasSavedChange = false;
        return true;
    }
    
    [RelayCommand]
    private async Task SaveChangesAsync(object param, CancellationToken token)
    {
        if (!CanChangeItem) return;
        
        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnSaveChangesAsync(CurrentItem, true, true);
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }

    /// <summary>
    /// Checks the item's account and stamps the editor on changed saved rows, then calls the
    /// table-level UpdateAsync, which takes no row argument. It then ends add mode, restores and
    /// reloads the row, and refreshes the totals. The isLoad flag suppresses stamping when called
    /// right after a load.
    /// </summary>
    public virtual async Task<bool> OnSaveChangesAsync(Post? item, bool showSuccessMessage, bool stayOnRecord, bool isLoad = false)
    {
        if (PostingJournal == null) return false;

        if (item != null)
        {
            // A missing lookup object counts as a missing account, and the save is refused before
            // anything is written.
            if (_glAcctData?.GetGlAcctsFromId(item.AcctId) == null)
            {
                WpfMessageBox.Show(WpfWindow, "Unable to find the account assigned to this transaction. Please select a " +
                                              "different account and try again.", "Unable to Find Account",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            
            // Stamps only real edits of saved rows: not new rows, not during a load, and not rows
            // whose status lacks Updated.
            if (!item.IsNewRecord() && !isLoad && item.WahooModified.HasFlag(WahooRecordStatus.Updated))
            {
                item.ChangedBy = StaticData.GaltezaUserName;
                item.ChangedDate = DateTime.Today.Date;
            }
        }

        await PostingJournal.PostJournalTable.UpdateAsync();
        
        IsAdding = false;
        _hasSavedChange = true;
        // After a save there is no earlier line for a cancel to return to.
        _holdPreviousTransaction = null;
        
        if (stayOnRecord && item != null)
        {
            await SetCurrentItem(item);
        }

        // OnReloadRecordAsync skips null and new records, so only a saved existing row is re-read
        // from the database.
        await OnReloadRecordAsync(item);
        UpdateJournalBalance();
        UpdateFundTotals();
        OnPropertyChanged(nameof(CanPrint));
        
        return true;
    }

    [RelayCommand]
    private async Task AddAsync()
    {
        if (!CanAddItem) return;
        
        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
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
    
    /// <summary>
    /// Needs a loaded journal number, SOE and PostingJournal. It first offers to save edits on the
    /// current line and stops if that save failed. It then creates a row, fills its header fields
    /// from the loaded journal and enters add mode.
    /// </summary>
    public virtual async Task OnAddAsync()
    {
        try
        {
            if (LoadedJournalNumber == null) return;
            if (PostingJournal == null) return;
            if (LoadedJournalSoe == null) return;

            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem)) return;

            // Remembered so DoCancelAddAsync can return the selection to this line.
            _holdPreviousTransaction = CurrentItem;
                
            var newRecord = PostingJournal.PostJournalTable.NewRow(true);
            // If the table did not mark the new row as Added, the add is abandoned and add mode
            // stays off.
            if (!newRecord.WahooModified.HasFlag(WahooRecordStatus.Added)) return;

            CurrentItem = newRecord;
            // The date picked in the journal header is used when set, otherwise today.
            CurrentItem.EffDate = EffDate ?? DateTime.Today.Date;
            CurrentItem.SOE = LoadedJournalSoe;
            CurrentItem.JrnlNbr = LoadedJournalNumber.Value;
            CurrentItem.JrnlLine = PostingJournal.PostJournalTable.Rows.Max(m => m.JrnlLine) + 1;
            CurrentItem.PostBy = StaticData.GaltezaUserName;
            CurrentItem.PostDate = DateTime.Today.Date;

            // Add mode stays on until a save, a cancel or the close path clears it, and it blocks
            // navigation, refresh and unload.
            IsAdding = true;
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "An error occurred while trying to add a new transaction. Please try again.", "Unable to Create New Transaction", MessageBoxButton.OK, MessageBoxImage.Error, err: ex);
        }
    }
    
    [RelayCommand]
    private async Task CancelAddAsync(object param, CancellationToken token)
    {
        if (!IsAdding) return;
        
        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnCancelAddAsync(CurrentItem);
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }

    /// <summary>
    /// Asks for confirmation and stops on No. DoCancelAddAsync itself never asks, so the close path
    /// can call it directly.
    /// </summary>
    public virtual async Task<bool> OnCancelAddAsync(Post? item)
    {
        if (PostingJournal == null || item == null) return false;
        
        if (ShowCancelConfirmation(WpfWindow, "Are you sure you want to cancel?", "WelraBex") == false)
            return false;

        await DoCancelAddAsync(item);
        return true;
    }

    /// <summary>
    /// Makes the remembered previous line current before the new row is undone and removed from the
    /// table, then leaves add mode and re-raises the flags that depend on it.
    /// </summary>
    public virtual async Task DoCancelAddAsync(Post? item)
    {
        if (PostingJournal == null || item == null) return;

        try
        {
            await SetCurrentItem(_holdPreviousTransaction);
            // Uses the default isNested=true, so CancelAsync shows no second confirmation.
            UndoTableChanges(PostingJournal.PostJournalTable, item);
            _holdPreviousTransaction = null;
            IsAdding = false;
            OnPropertyChanged(nameof(CanDeleteItem));
            OnPropertyChanged(nameof(CanDeleteAllItems));
            OnPropertyChanged(nameof(CanPrint));
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "An error occurred while trying to cancel adding the new transaction. Please try again.", "Unable to Cancel New Transaction", MessageBoxButton.OK, MessageBoxImage.Error, err: ex);
        }
    }
    
    [RelayCommand]
    private async Task DeleteAsync(object param, CancellationToken token)
    {
        if (!CanDeleteItem) return;
        
        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnDeleteAsync(CurrentItem);
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }

    /// <summary>
    /// Checks both the row's original and its current EffDate against the fiscal rules, so a saved
    /// row moved into the current period still cannot be deleted if it was originally earlier.
    /// transId is passed to UpdateAsync so a caller can include the delete in its own transaction.
    /// </summary>
    public virtual async Task<bool> OnDeleteAsync(Post? item, int transId = 0)
    {
        if (item == null) return false;
        if (PostingJournal == null) return false;

        // Rows added in this session have no stored original date, so only their current date is
        // checked.
        if (!item.WahooModified.HasFlag(WahooRecordStatus.Added))
        {
            var originalEffDate = PostingJournal.PostJournalTable.GetColumnOriginalValue(item, "EffDate") as DateTime?;
            // A missing original value becomes DateTime.MinValue before it is validated.
            var originalEffDateCheck = StaticCode.ValidateEffDate(originalEffDate.GetValueOrDefault());
            switch (originalEffDateCheck)
            {
                case StaticCode.DateCheckResult.BeforeFiscalYear:
                case StaticCode.DateCheckResult.BeforeLastReconciliation:
                case StaticCode.DateCheckResult.Error:
                    WpfMessageBox.Show(WpfWindow, "The original effective date of the selected transaction is before the current fiscal start date and cannot be deleted.",
                        "Before Fiscal Start Date", MessageBoxButton.OK, MessageBoxImage.Error);
                    HideBusy(false);
                    return false;
            }
        }
        
        var effDateCheck = StaticCode.ValidateEffDate(item.EffDate);
        switch (effDateCheck)
        {
            case StaticCode.DateCheckResult.BeforeFiscalYear:
            case StaticCode.DateCheckResult.BeforeLastReconciliation:
            case StaticCode.DateCheckResult.Error:
                WpfMessageBox.Show(WpfWindow, "This transaction's effdate is in a prior fiscal year and cannot be deleted.",
                    "Prior Year Transaction", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
        }
        
        if (!ShowDeleteConfirmation(WpfWindow, "Are you sure you want to delete the selected item?",
                "WelraBex"))
        {
            HideBusy(false);
            return false;
        }
        
        // A row with unsaved edits is refused, so the delete never writes or silently discards
        // those edits.
        if (CheckIfWahooRecordHasPendingChanges(item))
        {
            HideBusy(false);
            WpfMessageBox.Show(WpfWindow, "Unable to delete, the transaction you are deleting has been modified.", "Issue Deleting Transaction", MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }

        // The grid position is kept so the selection lands near the same place once the row is
        // gone.
        var holdIndex = TransactionGrid?.SelectedIndex;

        try
        {
            PostingJournal.PostJournalTable.DeleteRow(item);
            await PostingJournal.PostJournalTable.UpdateAsync(transId);
            // SetDataGridIndex keeps the old index if it still exists, otherwise it steps back
            // one. For example, deleting the last of 5 rows (index 4) leaves 4 records, so the
            // index becomes 3.
            SetDataGridIndex(holdIndex);
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "An error occurred while trying to delete the transaction. Please try again.", "Unable to Delete Transaction", MessageBoxButton.OK, MessageBoxImage.Error, err: ex);
            SetDataGridIndex(holdIndex);
            return false;
        }

        UpdateJournalBalance();
        UpdateFundTotals();
        OnPropertyChanged(nameof(CanPrint));
        return true;
    }
    
    [RelayCommand]
    private async Task DeleteAllAsync(object param, CancellationToken token)
    {
        if (!CanDeleteAllItems) return;

        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnDeleteAllAsync();
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }

    /// <summary>
    /// Refuses when any row's current or original date fails the fiscal checks. Otherwise it asks
    /// for a typed confirmation and a reason, then deletes the whole journal inside one database
    /// transaction and unloads it. A missing journal description ends the call before any check.
    /// </summary>
    public virtual async Task OnDeleteAllAsync()
    {
        if (PostingJournal?.JournalDescription == null)
            return;
        
        // The first Any tests each row's current EffDate, and the second tests the value stored
        // before edits.
        if (PostingJournal.PostJournalTable.Rows.Any(an =>
            {
                var effDateCheck = StaticCode.ValidateEffDate(an.EffDate);
                return effDateCheck is StaticCode.DateCheckResult.BeforeFiscalYear or StaticCode.DateCheckResult.BeforeLastReconciliation or StaticCode.DateCheckResult.Error;
            }) ||
            PostingJournal.PostJournalTable.Rows.Any(an =>
            {
                var originalEffDate = PostingJournal.PostJournalTable.GetColumnOriginalValue(an, "EffDate") as DateTime?;
                var originalEffDateCheck = StaticCode.ValidateEffDate(originalEffDate.GetValueOrDefault());
                return originalEffDateCheck is StaticCode.DateCheckResult.BeforeFiscalYear or StaticCode.DateCheckResult.BeforeLastReconciliation or StaticCode.DateCheckResult.Error;
            }))
        {
            WpfMessageBox.Show(WpfWindow, "This journal contains one or more transactions originally dated before the fiscal year start date and cannot be deleted.",
                "Prior Year Data", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }
        
        var deleteReason = string.Empty;

        try
        {
            // Each dialog is shown only when the window service returns one. A ShowDialog result
            // other than true stops the delete before any database work.
            if (GaltezaWindowService.CogLoadWindow<ConfirmationDialog>(WpfWindow) is ConfirmationDialog confirmationDialog)
            {
                confirmationDialog.ShowMainWindowButton = Visibility.Collapsed;
                confirmationDialog.Owner = WpfWindow;
                confirmationDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                confirmationDialog.SaveWindowPosition = false;
                confirmationDialog.ShowMinimizeButton = false;
                confirmationDialog.SetTitleAndPromptText("Delete All Confirmation",
                    "Enter YES to confirm you wish to delete all transactions from this journal.");
                confirmationDialog.ResponseTextBox.Focus();
                if (confirmationDialog.ShowDialog() != true) return;
            }

            // The reason window receives the journal description, and its DeleteReason is passed
            // on to DeleteJournalAsync.
            if (GaltezaWindowService.CogLoadWindow<JournalDeleteReasonWindow>(WpfWindow, PostingJournal.JournalDescription) is JournalDeleteReasonWindow journalDeleteReasonWindow)
            {
                journalDeleteReasonWindow.ShowMainWindowButton = Visibility.Collapsed;
                journalDeleteReasonWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                journalDeleteReasonWindow.Owner = WpfWindow;
                journalDeleteReasonWindow.SaveWindowPosition = false;
                journalDeleteReasonWindow.ShowMinimizeButton = false;
                journalDeleteReasonWindow.DeleteReasonTextBox.Focus();
                if (journalDeleteReasonWindow.ShowDialog() != true) return;
                
                deleteReason = journalDeleteReasonWindow.DeleteReason;
            }
            
            // Begin returns a transaction id used by the delete. End completes it, and any failure
            // rolls it back before the message is shown.
            var transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
            
            try
            {
                await PostingJournal.DeleteJournalAsync(transId, PostingJournal.JournalDescription.JrnlNbr,
                    PostingJournal.JournalDescription.JrnlDescription, PostingJournal.JournalDescription.SOE,
                    deleteReason);

                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.End);
            }
            catch (Exception err)
            {
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                
                WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected journal.", "Issue Deleting Journal", MessageBoxButton.OK, MessageBoxImage.Error, err: err);
                return;
            }
            
            // Unloads without a dialog but with the default reload of journal numbers, so the
            // deleted journal drops out of the list.
            await OnUnloadJournalAsync(false);
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected journal.", "Issue Deleting Journal", MessageBoxButton.OK, MessageBoxImage.Error, err: ex);
            return;
        }
    }
    
    [RelayCommand]
    private async Task RefreshAsync()
    {
        if (IsAdding) return;
        
        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnRefreshAsync(true);
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }

    /// <summary>
    /// The base refresh does nothing. The wrapper above skips it during an add.
    /// </summary>
    public virtual Task OnRefreshAsync(bool reload) => Task.CompletedTask;

    [RelayCommand]
    private async Task UnloadJournalAsync()
    {
        if (IsAdding) return;

        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnUnloadJournalAsync(true);
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }

    /// <summary>
    /// Releases the journal through UnloadAsync, passing isPending through. It can reload the
    /// journal-number list and then clears every loaded-journal value and the current line. Any
    /// failure shows a message and leaves those values as they were.
    /// </summary>
    public virtual async Task OnUnloadJournalAsync(bool showDialog, bool reloadJrnlNbrs = true, bool isPending = false)
    {
        try
        {
            if (PostingJournal == null) return;

            await PostingJournal.UnloadAsync(0, isPending);

            if (reloadJrnlNbrs)
            {
                // When the loaded SOE differs from the selected one, assigning SelectedSoe fires
                // OnSelectedSoeChanged, which loads the numbers. Otherwise they are loaded
                // directly, so the list is reloaded once either way.
                if (!string.IsNullOrEmpty(LoadedJournalSoe) && (string.IsNullOrEmpty(SelectedSoe) || !string.Equals(SelectedSoe, LoadedJournalSoe, StringComparison.OrdinalIgnoreCase)))
                    SelectedSoe = LoadedJournalSoe;
                else
                    await LoadJournalNumbersForSoe(SelectedSoe);
            }
            
            IsNewJournal = false;
            IsJournalLoaded = false;
            LoadedJournalNumber = null;
            LoadedJournalDescription = null;
            LoadedJournalSoe = null;
            LoadedJournalPayrollId = null;
            EffDate = null;
            CurrentItem = null;
            _hasSavedChange = false;
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "There was an issue unloading the journal. Please try again.", "Unload Error", MessageBoxButton.OK, MessageBoxImage.Error, err: ex);
        }
    }

    [RelayCommand]
    private async Task DocManagementAsync(CancellationToken token)
    {
        // The document command needs both the visibility flag and the enabled flag, which requires
        // a current line and no add in progress.
        if (!ShowDocManagementButton || !DocManagementButtonEnabled) return;
        
        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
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

    public virtual Task OnDocManagementAsync() => Task.CompletedTask;

    [RelayCommand]
    private async Task PrintReportAsync(CancellationToken token)
    {
        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnPrintReportAsync();
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }

    public virtual Task OnPrintReportAsync() => Task.CompletedTask;

    [RelayCommand]
    private async Task First()
    {
        if (IsAdding) return;
        
        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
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
    /// The row index from SelectionHelper is treated as one ahead of SelectedIndex. For example, a
    /// first row index of 1 becomes SelectedIndex 0. A result of -1 means the grid has no rows.
    /// </summary>
    public virtual Task OnFirstAsync()
    {
        if (TransactionGrid == null || SelectionHelper.GetFirstRowIndex(TransactionGrid) == -1) return Task.CompletedTask;
        TransactionGrid.ScrollInView(new RowColumnIndex(SelectionHelper.GetFirstRowIndex(TransactionGrid), 0));
        TransactionGrid.SelectedIndex = SelectionHelper.GetFirstRowIndex(TransactionGrid) - 1;
        return Task.CompletedTask;
    }
    
    [RelayCommand]
    private async Task Previous()
    {
        if (IsAdding) return;
        
        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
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
    /// With no selection it goes to the first row. At index 0 it stays put but still scrolls the
    /// current cell into view.
    /// </summary>
    public virtual async Task OnPreviousAsync()
    {
        if (TransactionGrid == null) return;
        var currentIndex = TransactionGrid.SelectedIndex;
        if (currentIndex < 0)
        {
            await OnFirstAsync();
            return;
        }
        if (currentIndex > 0)
            TransactionGrid.SelectedIndex--;
        TransactionGrid.ScrollInView(TransactionGrid.SelectionController.CurrentCellManager.CurrentRowColumnIndex);
    }
    
    [RelayCommand]
    private async Task Next()
    {
        if (IsAdding) return;
        
        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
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
    /// With no selection it goes to the first row. Otherwise it advances unless the next record
    /// would resolve to the grid's RowCount, which is one past the last visual row.
    /// </summary>
    public virtual async Task OnNextAsync()
    {
        if (TransactionGrid == null || SelectionHelper.GetLastRowIndex(TransactionGrid) == -1) return;
        var container = GridHelper.GetVisualContainer(TransactionGrid);
        if (TransactionGrid.SelectedIndex < 0)
        {
            await OnFirstAsync();
            return;
        }

        if (TransactionGrid.SelectedIndex <= -1 ||
            GridIndexResolver.ResolveToRowIndex(TransactionGrid, TransactionGrid.SelectedIndex + 1) == container.RowCount) return;
        TransactionGrid.SelectedIndex++;
        TransactionGrid.ScrollInView(TransactionGrid.SelectionController.CurrentCellManager.CurrentRowColumnIndex);
    }
    
    [RelayCommand]
    private async Task Last()
    {
        if (IsAdding) return;
        
        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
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
    /// Uses the same one-row offset as OnFirstAsync, but from the last row index.
    /// </summary>
    public virtual Task OnLastAsync()
    {
        if (TransactionGrid == null || SelectionHelper.GetLastRowIndex(TransactionGrid) == -1) return Task.CompletedTask;
        TransactionGrid.ScrollInView(new RowColumnIndex(SelectionHelper.GetLastRowIndex(TransactionGrid), 0));
        TransactionGrid.SelectedIndex = SelectionHelper.GetLastRowIndex(TransactionGrid) - 1;
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// isDuplicate comes from the command parameter, so one command serves both plain loading and
    /// duplicating.
    /// </summary>
    [RelayCommand]
    private async Task LoadJournalAsync(bool isDuplicate)
    {
        await WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            if (_reentrance > 0)
                return;
            
            try
            {
                Interlocked.Increment(ref _reentrance);
                await OnLoadJournalAsync(isDuplicate, false, SelectedSoe);
            }
            finally
            {
                Interlocked.Exchange(ref _reentrance, 0);
            }
        });
    }
    /// <summary>
    /// Returns false without querying when soe is empty or refInt is null or 0. Otherwise it
    /// reports whether any link row matches the type and id in either reference slot. Single quotes
    /// in soe are doubled inside the SQL literal.
    /// </summary>
    public async Task<bool> CheckIfDocumentExists(string? soe, DocumentRefTypes refType, int? refInt)
    {
        if (string.IsNullOrEmpty(soe) || !refInt.HasValue || refInt == 0) return false;

        var result = await WahooConnection.ExecuteScalerAsync($"SELECT TOP 1 DocumentLinksId FROM {"DocumentLinks"} " +
                                                              $"WHERE Soe='{soe.Replace("'", "''")}' AND ((RefType1={(int) refType} AND RefInt1={refInt}) OR (RefType2={(int) refType} AND RefInt2={refInt}))");
        return result != null;
    }
    /// <summary>
    /// Resolves the selected entry to a journal number, reserving a new one for "Next Journal". It
    /// loads it through PostingJournal and can fill it from a source journal. Then it rebuilds
    /// account ids, sets the description and loaded values, and flushes the table with a load-mode
    /// save. On failure it unloads and returns false.
    /// </summary>
    public virtual async Task<bool> OnLoadJournalAsync(bool isDuplicate, bool isPending, string? soeToLoad)
    {
        if (SelectedJournalNumber == null || soeToLoad == null) return false;
        if (PostingJournal == null) return false;

        try
        {
            var hasSavedChange = false;
            int jrnlNbr;
            // "Next Journal" reserves a fresh number from the database and marks the journal as
            // new, which also disables delete-all.
            if (string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase))
            {
                jrnlNbr = await CogMsdbHelpers.GetNextJrnlNbrUpdateLocked(WahooConnection, soeToLoad, 0);
                IsNewJournal = true;
            }
            else
                jrnlNbr = SafeConverters.SafeConvertStringToInt(SelectedJournalNumber);
            
            // A failed load unloads with isPending=true, whatever this call's isPending was.
            if (!await PostingJournal.LoadJournalAsync(jrnlNbr, soeToLoad, isPending))
            {
                await OnUnloadJournalAsync(false, isPending: true);
                return false;
            }
            
            LoadedJournalNumber = PostingJournal.JournalNbr;
            EffDate ??= DateTime.Today;
            
            // If PostingJournal opened a different number than requested, duplication is dropped
            // and the journal counts as already changed. For example, asking for 512 and getting
            // 513 means closing will offer to commit.
            if (jrnlNbr != LoadedJournalNumber)
            {
                isDuplicate = false;
                hasSavedChange = true;
            }
            
            // The source journal's lines are copied in with the header EffDate. A false result is
            // reported as the source being locked, and the journal is unloaded.
            if(isDuplicate)
            {
                IsNewJournal = true;
                int sourceJournalNbr;
                if (string.Equals(SelectedSourceJournal, "Next Journal", StringComparison.OrdinalIgnoreCase))
                    sourceJournalNbr = await CogMsdbHelpers.GetNextJrnlNbrUpdateLocked(WahooConnection, soeToLoad, 0);
                else
                    sourceJournalNbr = SafeConverters.SafeConvertStringToInt(SelectedSourceJournal);
                
                if (!await PostingJournal.DuplicateJournalAsync(sourceJournalNbr, soeToLoad, EffDate.Value))
                {
                    WpfMessageBox.Show(WpfWindow, "The journal number you have selected to duplicate is currently locked by another user.", "Source Journal Locked", MessageBoxButton.OK, MessageBoxImage.Error);
                    await OnUnloadJournalAsync(false, isPending: isPending);
                    return false;
                }
            }

            // Every row gets its AcctId rebuilt from its eight account segments so the save-time
            // account check can find it.
            foreach (var record in PostingJournal.PostJournalTable.Rows)
            {
                record.AcctId = _glAcctData?.GetAccountId(record.Acct1, record.Acct2, record.Acct3, record.Acct4, record.Acct5, record.Acct6, record.Acct7, record.Acct8);
            }
            
            // The stored description's number wins over the number reported by the load.
            LoadedJournalNumber = PostingJournal.JournalDescription?.JrnlNbr ?? LoadedJournalNumber;
            
            if (!string.IsNullOrEmpty(PostingJournal.JournalDescription?.JrnlDescription))
            {
                LoadedJournalDescription = PostingJournal.JournalDescription.JrnlDescription;
            }
            else
            {
                // With no stored description, the fallback is the SOE followed by a short date:
                // the header EffDate when there are no rows, otherwise the latest row date.
                var effdateString = PostingJournal.PostJournalTable.Rows.Count == 0
                    ? EffDate.Value.ToString("d")
                    : PostingJournal.PostJournalTable.Rows.Max(mx => mx.EffDate).ToShortDateString();
                LoadedJournalDescription = soeToLoad + " " + effdateString;
            }

            LoadedJournalSoe = soeToLoad;
            LoadedJournalPayrollId = PostingJournal.JournalDescription?.PayrollID;
            // The load-mode save writes pending table changes, such as duplicated lines, without
            // stamps or messages. Because that save sets _hasSavedChange to true, the next line
            // restores the value worked out above.
            await OnSaveChangesAsync(null, false, false, true);
            _hasSavedChange = hasSavedChange;
            
            UpdateJournalBalance();
            UpdateFundTotals();
            OnPropertyChanged(nameof(CanDeleteAllItems));
            OnPropertyChanged(nameof(CanPrint));

            return true;
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "There was an issue loading the selected journal. Please try again.", "Journal Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, err: ex);
            return false;
        }
    }
    
    /// <summary>
    /// Inside one transaction it commits the journal and then updates the SOE's last-used journal
    /// number. Any failure rolls both back and returns false. Single quotes in soe are doubled for
    /// the SQL literal.
    /// </summary>
    public async Task<bool> CommitJournal(string soe, int journalNumber, string description, int? payrollid)
    {
        if (PostingJournal == null) return false;
        
        var transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
        
        try
        {
            await PostingJournal.CommitJournalAsync(transId, journalNumber, description, soe, payrollid);
            await WahooConnection.ExecuteNonQueryAsync($"dbo.SetGLSOELastJrnlNbrUsedUpdateLocked @strMainSOE = '{soe?.Replace("'", "''")}', @strLocalSOE = ''", transId, false);
            await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.End);

            return true;
        }
        catch (Exception err)
        {
            await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
            WpfMessageBox.Show(WpfWindow, "There was an issue committing the journal. Please try again.", "Commit Error", MessageBoxButton.OK, MessageBoxImage.Error, err: err);
            return false;
        }
    }
    
    /// <summary>
    /// Empties both lists first, so an empty SOE leaves them empty. Otherwise it reads one row per
    /// journal number for the SOE, with its description and latest EffDate, highest number first.
    /// It then puts "Next Journal" on top and selects it.
    /// </summary>
    public virtual async Task LoadJournalNumbersForSoe(string? soe)
    {
        try
        {
            ShowBusy("Loading Journal Numbers");
            
            JournalNumberTable.Rows.Clear();
            JournalNumberList.Clear();

            if (string.IsNullOrEmpty(soe))
            {
                HideBusy(false);
                return;
            }

            await JournalNumberTable.PrepareWahooQueryAndReadResults(
                $"SELECT GLT.JrnlNbr, Convert(varchar,GLT.JrnlNbr) as DisplayJournalNbr, JD.JrnlDescription, MAX(GLT.EffDate) AS EffDate FROM {"GLTrans"} GLT " +
                $"LEFT JOIN {"JrnlDscr"} JD ON GLT.SOE = JD.SOE AND GLT.JrnlNbr = JD.JrnlNbr WHERE GLT.SOE='{soe.Replace("'", "''")}' GROUP BY GLT.JrnlNbr, JD.JrnlDescription ORDER BY GLT.JrnlNbr DESC");

            // Copied before the placeholder row is inserted, so duplication sources list only real
            // journals.
            SourceJournalNumbers = JournalNumberTable.Rows.ToObservableCollection();
            
            JournalNumberTable.Rows.Insert(0, new JournalRecord()
            {
                JrnlNbr = -1, JrnlDescription = "Next Journal", DisplayJournalNbr = "Next Journal", IsNextJournal = true
            });
            // The journal pickers list these journals by their display text.
            JournalNumberList = JournalNumberTable.Rows.Select(s => s.DisplayJournalNbr).ToObservableCollection();
            
            // Index 0 is the inserted placeholder, so every reload selects "Next Journal" by
            // default.
            SelectedJournalNumber = JournalNumberTable.Rows.First().DisplayJournalNbr;

            HideBusy(false);
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "There was an issue loading available journal numbers. Please try again.", "Journal Number Load Error", MessageBoxButton.OK, MessageBoxImage.Error, err: ex);
            HideBusy(false);
        }
    }
    /// <summary>
    /// Returns false for users without edit rights and for records without pending edits. On No, or
    /// when the box is closed, it reloads the record from the database, which drops the edits. On
    /// Yes it saves. Only a failed save returns true and puts the record back as CurrentItem.
    /// </summary>
    public virtual async Task<bool> DoCheckIfWahooRecordHasPendingChanges(Post? record)
    {
        if (!UserCanEdit) return false;
        
        if (record is not null && CheckIfWahooRecordHasPendingChanges(record))
        {
            var result = WpfMessageBox.Show(WpfWindow, "There are unsaved changes on this record. Would you like to save those changes now?",
                "Unsaved Changes", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            switch (result)
            {
                case MessageBoxResult.Cancel:
                case MessageBoxResult.None:
                case MessageBoxResult.No:
                    await OnReloadRecordAsync(record);
                    break;
                case MessageBoxResult.Yes:
                    if (await OnSaveChangesAsync(record, true, false))
                        return false;
                    CurrentItem = record;
                    return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Only the Updated flag counts, so a freshly added row is not pending by this test.
    /// </summary>
    public virtual bool CheckIfWahooRecordHasPendingChanges(WahooRecord? record)
    {
        return record != null && record.WahooModified.HasFlag(WahooRecordStatus.Updated);
    }
    /// <summary>
    /// Allows the close outright when there is no current line or it has no pending edits.
    /// Otherwise it asks and allows the close only on Yes.
    /// </summary>
    public virtual Task<bool> CheckPendingChangesOnWindowClose(CancelEventArgs cancelEventArgs)
    {
        if (CurrentItem is null || !CheckIfWahooRecordHasPendingChanges(CurrentItem))
            return Task.FromResult(true);
            
        return Task.FromResult(WpfMessageBox.Show(WpfWindow, "There are unsaved changes in this journal. Are you sure you want to close the window?",
            "Unsaved Changes", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes);
    }
    
    /// <summary>
    /// New and null records are skipped because there is no stored row to re-read.
    /// </summary>
    public virtual async Task OnReloadRecordAsync(Post? item)
    {
        if (PostingJournal != null && item != null && !item.IsNewRecord())
            await PostingJournal.PostJournalTable.RefreshRow(item, "SELECT * FROM Post");
    }
    /// <summary>
    /// Undoing and removing happen only when the table has rows, but add mode is always switched
    /// off.
    /// </summary>
    public void UndoTableChanges<T>(WahooTable<T> wahooTable, T param, bool isNested = true) where T : new()
    {
        if (wahooTable.Rows.Count != 0)
        {
            CancelAsync(wahooTable, param, WpfWindow, isNested);
        }
        IsAdding = false;
    }
    /// <summary>
    /// Runs synchronously and asks for confirmation only when isNested is false. On success the row
    /// is undone, removed from the table and marked Unchanged.
    /// </summary>
    public virtual bool CancelAsync<T>(WahooTable<T> table, T item, Window ownerWindow, bool isNested) where T : new()
    {
        if (!isNested)
        {
            if (ShowCancelConfirmation(ownerWindow, "Are you sure you want to cancel?",
                "WelraBex") == false)
                return false;
        }

        table.UndoRow(item);
        table.Rows.Remove(item);

        if (item is WahooRecord record)
            record.WahooModified = WahooRecordStatus.Unchanged;
        return true;
    }

    public void UpdateJournalBalance()
    {
        // Null Amounts are skipped by Sum, and a missing journal gives 0. For example, 100, -60
        // and null give 40.
        JournalBalance = PostingJournal?.PostJournalTable.Rows.Sum(s => s.Amount) ?? 0;
    }
    
    /// <summary>
    /// Lists the journal locks, then returns the first one whose SOE appears in SoeList, or null.
    /// </summary>
    public async Task<JournalLocks?> GetActiveOrPendingJournal()
    {
        var journal = await new JournalLock(WahooConnection, null, default).ListLocksAsync(true, null, null, true);
        return journal?.FirstOrDefault(fd => SoeList.Contains(fd.Soe));
    }

    public void UpdateFundTotals()
    {
        // Groups rows by Acct1 ignoring case, skips empty Acct1, and counts a null Amount as 0.
        // For example, "a1" 50, "A1" -20 and "b2" 30 give a1 30 and b2 30.
        var result = PostingJournal?.PostJournalTable.Rows.Where(wh => !string.IsNullOrEmpty(wh.Acct1))
            .GroupBy(gb => gb.Acct1, StringComparer.OrdinalIgnoreCase)
            .Select(sel => new FundTotal{ Fund = sel.Key, Total = sel.Sum(s => s.Amount ?? 0)}).ToList();
        
        // Clears and refills the existing collection so bindings to FundTotalList stay attached.
        FundTotalList.Clear();
        if (result != null)
        {
            foreach (var ftl in result)
                FundTotalList.Add(ftl);
        }
    }

    public void SetDataGridIndex(int? newIndex)
    {
        // Does nothing without a grid or an index. The null-index case arises when TransactionGrid
        // was null at delete time.
        if (TransactionGrid == null || !newIndex.HasValue) return;
        TransactionGrid.SelectedIndex = newIndex < TransactionGrid.View.Records.Count ? newIndex.Value : newIndex.Value - 1;
    }
    
    public override async Task OnLoadedAsync(object passed)
    {
        await base.OnLoadedAsync(passed);
        // The journal-number table is configured only after the base load has finished.
        this.WahooTableConfiguration(JournalNumberTable);
    }
    /// <summary>
    /// Runs only when the base allows closing and a journal is loaded. Editors have a pending add
    /// cancelled and get the save prompt. If anything was saved, they are asked to commit, mark the
    /// journal pending or stay. Read-only users, or editors with nothing saved, simply unload.
    /// </summary>
    public override async Task<bool> OnClosingAsync()
    {
        var result = await base.OnClosingAsync();
        
        if (result && IsJournalLoaded)
        {
            if (UserCanEdit)
            {
                if (IsAdding)
                {
                    // A pending new line is discarded without confirmation before the save prompt.
                    await DoCancelAddAsync(CurrentItem);
                }
                var shouldSkip = await DoCheckIfWahooRecordHasPendingChanges(CurrentItem);
                result = !shouldSkip;

                if (result)
                {
                    if (_hasSavedChange)
                    {
                        // Clears and restores CurrentItem with a 300 ms pause, so the change hooks
                        // run before the commit prompt appears.
                        var holdRecord = CurrentItem;
                        CurrentItem = null;
                        await Task.Delay(300);
                        CurrentItem = holdRecord;
                        
                        var jrnlResult = WpfMessageBox.Show(WpfWindow, "Do you wish to commit the loaded journal?", "Journal Pending",
                            MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                        if (jrnlResult == MessageBoxResult.Yes)
                        {
                            // On Yes the close result is whatever OnCommitAsync returns.
                            shouldSkip = await OnCommitAsync(false, false);
                            result = shouldSkip;
                        }
                        else if (jrnlResult == MessageBoxResult.No)
                        {
                            try
                            {
                                // On No the journal is recorded as pending under its SOE and
                                // number. A failure keeps the window open.
                                if(PostingJournal != null && !string.IsNullOrEmpty(LoadedJournalSoe))
                                    await PostingJournal.JournalLock.MakeJournalPendingAsync(LoadedJournalSoe, PostingJournal.JournalNbr);
                            }
                            catch (Exception err)
                            {
                                WpfMessageBox.Show(WpfWindow, "There was an issue updating the journal status. Please try again.", "Update Journal Status Error", MessageBoxButton.OK, MessageBoxImage.Error, err: err);
                                HideBusy(true);
                                result = false;
                            }
                        }
                        else
                            result = false;
                    }
                    else
                    {
                        // Nothing was saved, so the journal is unloaded without reloading journal
                        // numbers.
                        await OnUnloadJournalAsync(false, false);
                    }
                }
            }
            else
            {
                await OnUnloadJournalAsync(false, false);
            }
        }
            
        return result;
    }
    
    /// <summary>
    /// A null SOE is ignored. Otherwise the journal selection is cleared and the numbers for the
    /// new SOE are loaded through the window dispatcher from a worker task, and this call blocks
    /// until that dispatcher operation finishes.
    /// </summary>
    partial void OnSelectedSoeChanged(string? value)
    {
        if (value == null) return;
        SelectedJournalNumber = null;
        Task.Run(()=>WpfWindow.Dispatcher.InvokeAsync(async () =>
        {
            await LoadJournalNumbersForSoe(value);
        })).Result.Wait();
    }
    partial void OnSelectedJournalNumberChanged(string? value)
    {
        // An entry that cannot be duplicated resets the duplicate checkbox and the source journal.
        if (!CanDuplicate)
        {
            IsDuplicateJournal = false;
            SelectedSourceJournal = null;
        }

        // The header date becomes the latest EffDate of the matching journal, or null when no
        // listed journal matches.
        EffDate = JournalNumberTable.Rows.FirstOrDefault(fd =>
            string.Equals(fd.DisplayJournalNbr, value, StringComparison.OrdinalIgnoreCase))?.EffDate;
    }
    #endregion
}
