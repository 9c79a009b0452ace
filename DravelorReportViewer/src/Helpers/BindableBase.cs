/*
 * Serves as the common view-model base: window and grid state lives in fields whose setters go
 * through SetProperty, so each change notifies the view. The lifecycle hooks LoadData, ResetData,
 * ReleaseViewModel and CheckPendingChangesOnWindowClose are virtual and complete at once unless
 * overridden. The asynchronous pending-change check asks the user through the supplied message box
 * service and routes the answer to caller-provided cancel, discard or save delegates.
 * BindableBase<T> adds a notifying CurrentItem and a helper that puts a blank row at the top of a
 * synchronized collection.
 */
using DravelorReportViewer.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using WahooORM;

namespace DravelorReportViewer.Helpers
{
    public abstract partial class BindableBase : BindableItem, IBaseViewModel, IViewSupport
    {
        #region Fields
        private string _state = string.Empty;
        private string _waitMessage = string.Empty;
        private string _waitTitle = string.Empty;
        private bool _isAdding = false;
        private object _searchGridColumns;
        private IEnumerable _gridItemsSource;
        private string _windowTitle;
        private bool _userCanEdit = true;
        private bool _userCanDelete = false;
        private bool _dlgResult;
        private bool _checkAll1Property = false;
        private bool _checkAll2Property = false;
        private bool _checkAll3Property = false;
        private bool _checkAll4Property = false;
        private ISqlInterfaceCalls _wahooConnection;
        private IMessageBoxService _messageBoxService;
        private object _windowOwner;
        private double _width;
        private double _height;
        /// <summary>
        /// Starts as an empty list, so readers get a non-null list until the setter replaces it;
        /// replacing the list notifies, adding to it does not.
        /// </summary>
        private List<object> _childWindowList = new List<object>();
        #endregion

        #region Properties
        public bool IsAdding { get => _isAdding; set => SetProperty(ref _isAdding, value); }
        public object SearchGridColumns
        {
            get => _searchGridColumns;
            set => SetProperty(ref _searchGridColumns, value);
        }
        public ICommand ButtonPressCommand => AsyncCommand.Create(ButtonPressed);
        public virtual IEnumerable GridItemsSource
        {
            get
            {
                return _gridItemsSource;
            }

            set
            {
                SetProperty(ref _gridItemsSource, value);
            }
        }

        public string HelpContext { get; set; }
        public string State { get => _state; set => SetProperty(ref _state, value); }
        public string WindowTitle { get => _windowTitle; set => SetProperty(ref _windowTitle, value); }
        public string WaitMessage { get => _waitMessage; set => SetProperty(ref _waitMessage, value); }
        public string WaitTitle { get => _waitTitle; set => SetProperty(ref _waitTitle, value); }
        public bool UserCanEdit { get => _userCanEdit; set => SetProperty(ref _userCanEdit, value); }
        public bool UserCanDelete { get => _userCanDelete; set => SetProperty(ref _userCanDelete, value); }
        public bool DlgResult { get => _dlgResult; set => SetProperty(ref _dlgResult, value); }
        public bool CheckAll1Property { get => _checkAll1Property; set => SetProperty(ref _checkAll1Property, value); }
        public bool CheckAll2Property { get => _checkAll2Property; set => SetProperty(ref _checkAll2Property, value); }
        public bool CheckAll3Property { get => _checkAll3Property; set => SetProperty(ref _checkAll3Property, value); }
        public bool CheckAll4Property { get => _checkAll4Property; set => SetProperty(ref _checkAll4Property, value); }
        public ISqlInterfaceCalls WahooConnection { get => _wahooConnection; set => SetProperty(ref _wahooConnection, value); }
        public IMessageBoxService MessageBoxService { get => _messageBoxService; set => SetProperty(ref _messageBoxService, value); }
        /// <summary>
        /// Not stored per instance: every view model reads the same GlobalStorage.Instance, and no
        /// change notification is raised for it.
        /// </summary>
        public GlobalStorage GlobalData => GlobalStorage.Instance;
        public object WindowOwner { get => _windowOwner; set => SetProperty(ref _windowOwner, value); }
        public double Width { get => _width; set => SetProperty(ref _width, value); }
        public double Height { get => _height; set => SetProperty(ref _height, value); }
        public List<object> ChildWindowList { get => _childWindowList; set => SetProperty(ref _childWindowList, value); }
        #endregion

        #region Methods and Functions
        /// <summary>
        /// Returns true only when the record is a WahooRecord with the Modified flag, so the prompt
        /// was shown; otherwise, null included, it returns false without prompting.
        /// </summary>
        public async Task<bool> CheckIfWahooRecordHasPendingChanges(Func<Task> cancelAction, Func<object, CancellationToken, Task> noAction, Func<bool, object, CancellationToken, Task<bool>> yesAction, IMessageBoxService messageBoxService, object windowOwner, object record, CancelEventArgs cancelEventArgs)
        {
            var wahooRecord = record as WahooRecord;

            // Return if record is null or isn't an WahooRecord object, or does not have any pending updates
            if (wahooRecord == null)
                return false;
            if (!CheckIfWahooRecordHasPendingChanges(wahooRecord))
                return false;

            // Show confirmation to save changes first
            MsgBoxResult msgres = messageBoxService.ShowWithResult(windowOwner, "There are unsaved changes on this record. Would you like to save those changes now?", "Unsaved Changes", MsgBoxButton.YesNoCancel, MsgBoxImage.Exclamation);

            switch (msgres)
            {
                // Cancel only runs cancelAction and does not set cancelEventArgs.Cancel itself.
                case MsgBoxResult.Cancel: // Cancel exit
                    await cancelAction();
                    break;

                case MsgBoxResult.No: // No means discarding latest changes on this record
                    await noAction(null, CancellationToken.None);
                    break;

                case MsgBoxResult.Yes: // Yes means save changes first
                    // The save delegate gets false, null and no cancellation token; a false result
                    // cancels the pending close when cancelEventArgs was supplied, while a null
                    // cancelEventArgs leaves nothing to cancel.
                    bool result = await yesAction(false, null, CancellationToken.None);
                    if (!result && cancelEventArgs != null)
                        cancelEventArgs.Cancel = true;
                    break;
            }

            // Any other dialog result runs no delegate but still reports true, because the record
            // did have pending changes.
            return true;
        }

        public bool CheckIfWahooRecordHasPendingChanges(WahooRecord record)
        {
            // HasFlag tests only the Modified bit, so a status that combines Modified with other
            // flags still counts as pending.
            return record != null && record.WahooModified.HasFlag(WahooRecordStatus.Modified);
        }

        /// <summary>
        /// The base hooks return an already completed task, so awaiting them on a view model that
        /// does not override them finishes immediately.
        /// </summary>
        public virtual Task CheckPendingChangesOnWindowClose(CancelEventArgs cancelEventArgs)
        {
            return Task.FromResult<bool>(true);
        }

        public virtual Task LoadData(object passed)
        {
            return Task.FromResult<bool>(true);
        }

        public virtual Task ResetData()
        {
            return Task.FromResult<bool>(true);
        }

        public virtual Task ReleaseViewModel()
        {
            return Task.FromResult<bool>(true);
        }

        /// <summary>
        /// Forwards to the three-argument overload with true as its first argument.
        /// </summary>
        public Task<bool> SaveChangesAsync(object param, CancellationToken token)
        {
            return SaveChangesAsync(true, param, token);
        }
        #endregion
    }

    public abstract class BindableBase<T> : BindableBase
    {
        private T _currentItem;
        public T CurrentItem { get => _currentItem; set => SetProperty(ref _currentItem, value); }

        /// <summary>
        /// Inserts only into a collection that already has items: with three rows it ends with four
        /// and the new blank TY at index 0; a null or empty collection is left unchanged.
        /// </summary>
        public void AddBlankItemToCollection<TY>(SynchronizedObservableCollection<TY> collection) where TY : new()
        {
            if (collection is null)
                return;

            if (collection.Count > 0)
            {
                collection.Insert(0, new TY());
            }
        }

    }
}
