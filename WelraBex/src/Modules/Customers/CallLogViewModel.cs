/*
 * Drives a WPF maintenance screen for call log records: loading, filtering, adding, saving,
 * deleting and reloading call logs with their activity rows, and emailing a call log to its
 * assigned employee. OnLoadedAsync configures every table and calls OnRefreshAsync, which loads
 * the lookup tables (road names and segments, resolver employees, pick lists, contacts, all
 * activities) before the call logs, because PrepareViewModelData, RefreshExternalLinks and
 * UpdateCategories resolve each call log against those cached rows. Adding leaves a grid update
 * open that a later save or cancel closes, and commands that replace or leave the current record
 * first check for pending changes. The Add... commands open a lookup editor as a modal dialog,
 * then reload that lookup and write the held ids back onto the current record.
 */
using System.Net;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using MimeKit;
using WelraBex.Common;
using WelraBex.Modules.SharedView;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using SharedCode;
using Syncfusion.Windows.Shared;
using Syncfusion.UI.Xaml.Grid;
using WahooORM;
using Microsoft.Extensions.Logging;

namespace WelraBex.Modules.Customers;

public partial class CallLogViewModel : CogMaintBaseViewModel<CallLog>
{
    #region Private members

    /// <summary>
    /// Used when IsFiltered is true: only the 1000 most recent calls by CallDateTime, newest first.
    /// OnLoadedAsync sets IsFiltered to the inverse of the show-inactive-items setting.
    /// </summary>
    private const string FilterQuery = "select TOP(1000)* from CallLog order by CallDateTime desc";

    /// <summary>
    /// Unfiltered query: every call log, newest first, chosen by OnFilterAsync and OnRefreshAsync
    /// when IsFiltered is false.
    /// </summary>
    private const string SelectAllQuery = "select * from CallLog order by CallDateTime desc";

    /// <summary>
    /// The record that was current when OnAddAsync started; OnCancelAddAsync moves back to it, and
    /// a successful save or a cancel sets it to null.
    /// </summary>
    private CallLog _holdPreviousRecord;

    /// <summary>
    /// Holds every PickLists row from the last LoadPullDownItemsAsync; the category, township and
    /// ordinance lists are built from it, and OnSaveChangesAsync looks selections up here to warn
    /// about inactive entries.
    /// </summary>
    private readonly WahooTable<PickLists> _pickListsTable = new WahooTable<PickLists>();

    /// <summary>
    /// Cache of every activity row, read once per refresh; PrepareViewModelData maps its SqlResults
    /// and copies its matching rows into each call log's own activity table, so it has to be loaded
    /// before the call logs.
    /// </summary>
    private readonly WahooTable<CallLogCorrespondence> _callLogCorrespondenceTable = new WahooTable<CallLogCorrespondence>();

    /// <summary>
    /// The main call log table whose Rows are the grid's items source; filter, refresh, save,
    /// delete and reload all act on it.
    /// </summary>
    private readonly WahooTable<CallLog> _serviceCallTable = new WahooTable<CallLog>();

    /// <summary>
    /// Every road segment, read in one query; the rows are split by SegCogRoadID into each road
    /// name's own RoadSegmentsTable.
    /// </summary>
    private readonly WahooTable<RoadSegments> _roadSegmentsTable = new WahooTable<RoadSegments>();

    /// <summary>
    /// Custom toolbar button wired to EmailServiceCallCommand; its Enabled flag is set by
    /// UpdateToolbarButtonStates and OnCurrentItemChangedAsync.
    /// </summary>
    private readonly MaintToolbarButton _emailButton;

    /// <summary>
    /// Null when the parameterless constructor is used alone, which is why every log call goes
    /// through the null-conditional operator.
    /// </summary>
    private readonly ILogger<CallLogViewModel>? _logger;

    #endregion

    #region Properties

    #region Lookups



    /// <summary>
    /// Contacts offered for a call; after loading, the first row is a blank entry with ContactID 0,
    /// and RefreshExternalLinks resolves CallContactID against these rows.
    /// </summary>
    public WahooTable<CallLogContacts> CallLogContactsTable { get; } = new WahooTable<CallLogContacts>();

    /// <summary>
    /// Road names, each carrying its own segment table; a blank row is added at the top after
    /// sorting by FullName.
    /// </summary>
    public WahooTable<RoadNames> RoadNamesTable { get; } = new WahooTable<RoadNames>();

    /// <summary>
    /// Employees flagged as call log resolvers; AssignedToEmpNbr is matched against EmpNbr here to
    /// fill AssignedToEmployee, whose Email receives the call log email.
    /// </summary>
    public WahooTable<PrFile> CallLogResolversTable { get; } = new WahooTable<PrFile>();

    #endregion

    /// <summary>
    /// The generated property also raises change notifications for CallCategories1 and
    /// CallCategories2, so both lists are read again whenever LoadPullDownItemsAsync assigns a new
    /// collection.
    /// </summary>
    [ObservableProperty]

    [NotifyPropertyChangedFor(nameof(CallCategories1), nameof(CallCategories2))]
    public partial SynchronizedObservableCollection<PickLists>? CallCategories { get; set; }

    /// <summary>
    /// Each read returns a new List copy of the same categories, so separate bindings get separate
    /// list instances; null while CallCategories is null.
    /// </summary>
    public List<PickLists>? CallCategories1 => CallCategories?.ToList();

    public List<PickLists>? CallCategories2 => CallCategories?.ToList();


    /// <summary>
    /// Township pick list entries with a blank first row; RefreshExternalLinks reads the Township
    /// display text from it.
    /// </summary>
    [ObservableProperty]
    public partial SynchronizedObservableCollection<PickLists> CallTownships { get; set; }


    /// <summary>
    /// Ordinance pick list entries with a blank first row, rebuilt by LoadPullDownItemsAsync.
    /// </summary>
    [ObservableProperty]
    public partial SynchronizedObservableCollection<PickLists> CallOrdinances { get; set; }


    /// <summary>
    /// The activity row selected in the activities grid; changing it re-evaluates
    /// CanChangeCallLogActivity, and DeleteCallLogActivityItemAsync deletes this row.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanChangeCallLogActivity))]
    public partial CallLogCorrespondence? SelectedActivity { get; set; }


    [ObservableProperty]
    public partial SynchronizedObservableCollection<EmailProfiles> EmailProfilesList { get; set; }


    /// <summary>
    /// Replaced by EmailController.GetEmailProfilesAsync on each refresh or filter; after a send it
    /// is passed with the chosen profile to SaveEmailProfileAsync.
    /// </summary>
    [ObservableProperty]
    public partial WahooTable<EmailProfiles> EmailProfilesTable { get; set; }


    /// <summary>
    /// Picked as the profile whose id matches the user's call log email profile setting; null when
    /// none matches, which blocks emailing. Each change runs OnSelectedEmailProfileChanged.
    /// </summary>
    [ObservableProperty]
    public partial EmailProfiles? SelectedEmailProfile { get; set; }


    /// <summary>
    /// Reset to 0 on add, cancel and refresh so the first tab is shown.
    /// </summary>
    [ObservableProperty]
    public partial int SelectedTabIndex { get; set; }

    public bool CanChangeCallLogActivity => SelectedActivity is not null;

    /// <summary>
    /// Set from the Road Names menu rights in OnLoadedAsync; AddNewRoadNameAsync refuses to open
    /// the editor when false.
    /// </summary>
    [ObservableProperty]
    public partial bool CanOpenRoadNames { get; set; }

    /// <summary>
    /// Set from the Call Log Contacts menu rights in OnLoadedAsync; gates AddNewContactAsync.
    /// </summary>
    [ObservableProperty]
    public partial bool CanOpenCallLogContacts { get; set; }

    /// <summary>
    /// Set in OnLoadedAsync from the rights for MenuId.EnterStartDates; gates the category,
    /// township and ordinance commands.
    /// </summary>
    [ObservableProperty]
    public partial bool CanOpenPullDownItems { get; set; }

    /// <summary>
    /// True only when not adding, with an email profile chosen and an assigned employee resolved.
    /// It raises no change notification itself, so UpdateToolbarButtonStates has to push it onto
    /// the email button.
    /// </summary>
    public bool CanEmailCallLog => !IsAdding && SelectedEmailProfile != null && CurrentItem?.AssignedToEmployee != null;

    #endregion



    /// <summary>
    /// Chains to the parameterless constructor first, so the toolbar button exists before the
    /// logger is stored.
    /// </summary>
    public CallLogViewModel(ILogger<CallLogViewModel> logger) : this()
    {
        _logger = logger;
    }

    #region Constructors

    /// <summary>
    /// Turns on filtering and printing in the base class and registers the email button as the only
    /// custom toolbar button.
    /// </summary>
    public CallLogViewModel()
    {
        AllowFiltering = true;
        AllowPrinting = true;

        // The icon comes from application resources; the as cast leaves Icon null if the resource
        // is not an ImageSource. EmailServiceCallCommand is generated from EmailServiceCallAsync
        // by the RelayCommand attribute.
        _emailButton = new MaintToolbarButton
        {
            Icon = System.Windows.Application.Current.Resources["SendEmailIcon"] as System.Windows.Media.ImageSource,
            Command = EmailServiceCallCommand,
            LabelText = "Email"
        };

        CustomMaintToolbarButtons = [_emailButton];
    }

    #endregion

    #region Commands Cref="EmailServiceCallCommand"

    /// <summary>
    /// Emails the current call log to its assigned employee. Checks run in order: pending changes
    /// (stop when the check reports true), assigned employee, email profile; each failed check
    /// shows a warning and returns without sending.
    /// </summary>
    [RelayCommand]

    private async Task EmailServiceCallAsync()
    {
        try
        {
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                return;

            if (CurrentItem?.AssignedToEmployee == null)
            {
                WpfMessageBox.Show(WpfWindow, "There is no employee assigned to this call log. Please assign an employee to this call log before emailing the call log",
                    "No employee assigned", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (SelectedEmailProfile == null)
            {
                WpfMessageBox.Show(WpfWindow, "Please go to Settings and then Messaging and make sure there is an email profile selected for the call log email profile drop down.",
                    "No call log email profile selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // PlainTextOnlyEmails is nullable, so the negation is lifted and a null falls back to
            // true: null sends HTML, false sends HTML, true sends plain text only.
            bool isHtml = !CurrentItem.AssignedToEmployee.PlainTextOnlyEmails ?? true;
            // A missing employee email becomes an empty recipient string rather than null.
            await SendCallLogEmailAsync(CurrentItem.AssignedToEmployee.Email ?? string.Empty, CurrentItem.CallID, SelectedEmailProfile, CurrentItem, isHtml);
            // Reached only when the send returned without an exception; a failed send jumps to the
            // catch, skipping the profile save and the success message.
            await EmailController.SaveEmailProfileAsync(EmailProfilesTable, SelectedEmailProfile);
            WpfMessageBox.Show(WpfWindow, "The call log email was sent successfully.", "Email sent successfully", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "An error occurred while emailing the selected call log.");
            WpfMessageBox.Show(WpfWindow, "An error occurred while emailing the selected call log.", "Email Call Log Failed", MessageBoxButton.OK, MessageBoxImage.Error,
            MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
        }
    }

    #endregion

    #region Commands Cref="AddNewRoadNameCommand"

    /// <summary>
    /// Opens the road names editor modally for the current road, then rebuilds RoadNamesTable and
    /// every segment table and writes the held road and segment ids back onto the current record.
    /// </summary>
    [RelayCommand]
    private async Task AddNewRoadNameAsync()
    {
        if (!CanOpenRoadNames)
        {
            WpfMessageBox.Show(WpfWindow, "You do not have permission to open Road Names." + Environment.NewLine + "Please contact your administrator.", "Permission Denied", MessageBoxButton.OK,
                MessageBoxImage.Error);
            return;
        }
        // CogLoadWindow receives the current road id; when the result is not a RoadNamesWindow the
        // command ends without any reload.
        var roadNamesWindow = GaltezaWindowService.CogLoadWindow<RoadNamesWindow>(WpfWindow, CurrentItem?.CallRoadNameID);
        if (roadNamesWindow is not RoadNamesWindow window)
            return;

        // Captured before the dialog so the selections can be restored after the lookup rows are
        // replaced; the reload below clears the rows these ids point to.
        int? holdRoadNameId = CurrentItem?.CallRoadNameID;
        int? holdRoadSegmentId = CurrentItem?.CallRoadSegmentID;

        window.ShowMainWindowButton = Visibility.Visible;
        window.Owner = this.WpfWindow;
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        window.SaveWindowPosition = false;
        window.ShowMinimizeButton = false;

        ShowBusy(string.Empty);
        // Hide followed by ShowDialog shows the window as a modal dialog, so everything below runs
        // only after the editor closes.
        roadNamesWindow.Hide();
        roadNamesWindow.ShowDialog();
        HideBusy();

        // The record status before the ids are rewritten; it is put back below only when a segment
        // id greater than 0 is restored.
        var state = CurrentItem?.WahooModified ?? WahooRecordStatus.None;
        RoadNamesTable.Rows.Clear();
        _roadSegmentsTable.Rows.Clear();

        await RoadNamesTable.PrepareWahooQueryAndReadResults("select * from RoadNames");
        await _roadSegmentsTable.PrepareWahooQueryAndReadResults("select * from RoadSegments");

        // Each road gets its own segment table: BuildMapData receives the shared SqlResults and a
        // per-road query, then the segment rows whose SegCogRoadID equals the road's CogRoadID are
        // added. PLINQ runs this across roads in parallel.
        RoadNamesTable.Rows.AsParallel().ForAll(roadName =>
        {
            roadName.RoadSegmentsTable = new WahooTable<RoadSegments>();
            WahooTableConfiguration(roadName.RoadSegmentsTable);

            if (_roadSegmentsTable.SqlResults is not null)
            {
                roadName.RoadSegmentsTable.BuildMapData(_roadSegmentsTable.SqlResults, $"select * from {Galteza.Data.Common.GaltezaTable.RoadSegments} where SegCogRoadID={roadName.CogRoadID}", nameof(RoadSegments));
            }

            roadName.RoadSegmentsTable.Rows.AddRange(_roadSegmentsTable.Rows.Where(rdSeg => rdSeg.SegCogRoadID.Equals(roadName.CogRoadID)));

        });

        // A second pass adds a blank segment to each road's list and clears FromDesc on the first
        // row, which the code treats as that blank.
        RoadNamesTable.Rows.AsParallel().ForAll(roadName =>
        {
            AddBlankItemToCollection(roadName.RoadSegmentsTable?.Rows);
            var rdNameBlank = roadName.RoadSegmentsTable?.Rows.FirstOrDefault();
            if (rdNameBlank == null)
                return;
            rdNameBlank.FromDesc = string.Empty;
        });

        // Sorting comes before the blank is added, and the first row afterwards is treated as the
        // blank with its names cleared.
        RoadNamesTable.Rows.Sort(ee => ee.FullName);
        AddBlankItemToCollection(RoadNamesTable.Rows);
        var blankRecord = RoadNamesTable.Rows.FirstOrDefault();
        if (blankRecord != null)
        {
            blankRecord.FullName = string.Empty;
            blankRecord.Name = string.Empty;
        }

        if (CurrentItem is not null)
        {
            // If the held road no longer exists, CallRoadNameID becomes 0 and RoadName null; e.g.
            // held id 12 with road 12 deleted in the editor gives 0, and the else branch then
            // clears the segment too.
            var road = RoadNamesTable.Rows.FirstOrDefault(fd => fd.CogRoadID == holdRoadNameId);
            CurrentItem.CallRoadNameID = road?.CogRoadID ?? 0;

            CurrentItem.RoadName = road;

            if (CurrentItem.CallRoadNameID > 0)
            {
                // The held segment must belong to the restored road; a segment id not found in
                // that road's list becomes 0.
                var segment = road?.RoadSegmentsTable?.Rows.FirstOrDefault(fd => fd.CogSegmentID == holdRoadSegmentId);
                CurrentItem.CallRoadSegmentID = segment?.CogSegmentID ??0;

                if(CurrentItem.CallRoadSegmentID > 0)
                    CurrentItem.WahooModified = state;
            }
            else
            {
                // when cleared
                CurrentItem.CallRoadSegmentID = 0;
            }
        }



        // Raises a change notification under the name CallRoadNameID on this view model after the
        // lookup rows were replaced.
        OnPropertyChanged(nameof(CallLog.CallRoadNameID));
    }

    #endregion

    #region Commands Cref="AddNewContactCommand"

    /// <summary>
    /// Opens the contacts editor modally, reloads the contact list and reconciles the current
    /// record's CallContactID with what the editor left behind.
    /// </summary>
    [RelayCommand]
    private async Task AddNewContactAsync()
    {
        if (!CanOpenCallLogContacts)
        {
            WpfMessageBox.Show(WpfWindow, "You do not have permission to open Call Log Contacts." + Environment.NewLine + "Please contact your administrator.", "Permission Denied", MessageBoxButton.OK,
                MessageBoxImage.Error);
            return;
        }
        var contactsWindow = GaltezaWindowService.CogLoadWindow<CallLogContactsWindow>(WpfWindow, CurrentItem?.CallContactID);
        if (contactsWindow == null)
            return;

        // Both values are captured before the dialog; the pending flag decides below whether only
        // the contact id is re-read from the database or the whole record is reloaded.
        int? holdContactId = CurrentItem?.CallContactID;
        bool holdCurrentItemPendingChanges = CurrentItem?.HasPendingChanges() ?? false;

        ShowBusy(string.Empty);

        if (contactsWindow is CallLogContactsWindow window)
        {
            window.ShowMainWindowButton = Visibility.Visible;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.SaveWindowPosition = false;
            window.ShowMinimizeButton = false;
        }

        contactsWindow.Hide();

        contactsWindow.ShowDialog();

        // Notifications stay off while rows are read, sorted and the blank row prepared, then are
        // turned back on.
        CallLogContactsTable.Rows.SuppressChangeNotifications = true;

        await CallLogContactsTable.PrepareWahooQueryAndReadResults(
            "select * from CallLogContacts where (ContactLastName is not null or ContactLastName <> '')");

        CallLogContactsTable.Rows.Sort(ee => ee.ContactName);
        AddBlankItemToCollection(CallLogContactsTable.Rows);

        // The first row after AddBlankItemToCollection is treated as the blank and gets ContactID
        // 0 with empty names.
        var firstRec = CallLogContactsTable.Rows.FirstOrDefault();

        if (firstRec != null)
        {
            firstRec.ContactID = 0;
            firstRec.ContactFirstName = string.Empty;
            firstRec.ContactLastName = string.Empty;
        }

        CallLogContactsTable.Rows.SuppressChangeNotifications = false;

        if (CurrentItem != null)
        {
            // The held id is written back; a null held id becomes 0.
            CurrentItem.CallContactID = holdContactId ?? 0;

            var contactToChange = CallLogContactsTable.Rows.FirstOrDefault(ee => ee.ContactID == holdContactId);
            // Runs when the held contact is no longer in the list and the record is already saved.
            // With unsaved edits only CallContactID is re-read from the stored call log row (0
            // when that read gives null), keeping the other edits; without edits the whole record
            // is reloaded.
            if (contactToChange?.ContactID != holdContactId && !CurrentItem.IsNewRecord())
            {
                if (holdCurrentItemPendingChanges)
                {
                    CurrentItem.CallContactID = await WahooConnection.ExecuteScalerAsync<int?>($"SELECT CallContactID FROM {Galteza.Data.Common.GaltezaTable.CallLog} WHERE CallID = {CurrentItem.CallID}") ?? 0;
                }
                else
                    await OnReloadRecordAsync(CurrentItem);
            }

            // When the record had no pending changes before the dialog and is not new, it ends
            // marked Modified after the contact id rewrite.
            if (!holdCurrentItemPendingChanges && !CurrentItem.IsNewRecord())
            {
                CurrentItem.WahooModified = WahooRecordStatus.Modified;
            }
        }
        HideBusy();
    }

    #endregion

    #region Commands Cref="AddNewCategoryCommand"

    /// <summary>
    /// The category id comes from the command parameter, so one command serves all three category
    /// pickers; the pull-down editor opens on the Call Categories set.
    /// </summary>
    [RelayCommand]
    private async Task AddNewCategoryAsync(int? callCatId)
    {
        if (!CanOpenPullDownItems)
        {
            WpfMessageBox.Show(WpfWindow, "You do not have permission to open Pull Down Items." + Environment.NewLine + "Please contact your administrator.", "Permission Denied", MessageBoxButton.OK,
                MessageBoxImage.Error);
            return;
        }

        var pullDownItemsWindow = GaltezaWindowService.CogLoadWindow<PullDownItemsWindow>(WpfWindow,"Call Categories");
        // Only when the window and its view model have the expected types; otherwise no dialog
        // opens and only the change notifications below are raised.
        if (pullDownItemsWindow is PullDownItemsWindow window && window.BaseWindowViewModel is PullDownItemsViewModel viewModel)
        {
            // Set before the dialog opens: pick list set changes are turned off and the editor
            // receives the id to start on, 0 when none was passed.
            viewModel.AllowPickListSetChanges = false;
            viewModel.PassedDropDownId = callCatId ?? 0;

            ShowBusy(string.Empty);

            window.ShowMainWindowButton = Visibility.Visible;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.SaveWindowPosition = false;
            window.ShowMinimizeButton = false;

            pullDownItemsWindow.Hide();
            pullDownItemsWindow.ShowDialog();
            // Rebuilds all three pick lists after the editor closes, restoring the current
            // record's selections where those entries still exist.
            await LoadPullDownItemsAsync();
            HideBusy();
        }

        // Raised on this view model under the three category id names once the lists are replaced.
        OnPropertyChanged(nameof(CallLog.CallCategoryID));
        OnPropertyChanged(nameof(CallLog.CallCategoryID2));
        OnPropertyChanged(nameof(CallLog.CallCategoryID3));
    }

    #endregion

    #region Commands Cref="AddNewTownshipCommand"

    /// <summary>
    /// Same flow as AddNewCategoryAsync, but the editor opens on the Townships set and starts on
    /// the current record's CallTownshipID.
    /// </summary>
    [RelayCommand]
    private async Task AddNewTownshipAsync()
    {
        if (!CanOpenPullDownItems)
        {
            WpfMessageBox.Show(WpfWindow, "You do not have permission to open Pull Down Items." + Environment.NewLine + "Please contact your administrator.", "Permission Denied", MessageBoxButton.OK,
                MessageBoxImage.Error);
            return;
        }

        var pullDownItemsWindow = GaltezaWindowService.CogLoadWindow<PullDownItemsWindow>(WpfWindow,"Townships");
        if (pullDownItemsWindow is PullDownItemsWindow window && window.BaseWindowViewModel is PullDownItemsViewModel viewModel)
        {
            viewModel.AllowPickListSetChanges = false;
            viewModel.PassedDropDownId = CurrentItem?.CallTownshipID ?? 0;

            ShowBusy(string.Empty);

            window.ShowMainWindowButton = Visibility.Visible;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.SaveWindowPosition = false;
            window.ShowMinimizeButton = false;

            pullDownItemsWindow.Hide();
            pullDownItemsWindow.ShowDialog();
            await LoadPullDownItemsAsync();
            HideBusy();
        }

        OnPropertyChanged(nameof(CallLog.CallTownshipID));
    }

    #endregion

    #region Commands Cref="AddNewOrdinanceCommand"

    /// <summary>
    /// Same flow as AddNewCategoryAsync for the Ordinance Descrs set, starting on the current
    /// record's CallOrdinanceID.
    /// </summary>
    [RelayCommand]
    private async Task AddNewOrdinanceAsync()
    {
        if (!CanOpenPullDownItems)
        {
            WpfMessageBox.Show(WpfWindow, "You do not have permission to open Pull Down Items." + Environment.NewLine + "Please contact your administrator.", "Permission Denied", MessageBoxButton.OK,
                MessageBoxImage.Error);
            return;
        }

        var pullDownItemsWindow = GaltezaWindowService.CogLoadWindow<PullDownItemsWindow>(WpfWindow,"Ordinance Descrs");
        if (pullDownItemsWindow is PullDownItemsWindow window && window.BaseWindowViewModel is PullDownItemsViewModel viewModel)
        {
            viewModel.AllowPickListSetChanges = false;
            viewModel.PassedDropDownId = CurrentItem?.CallOrdinanceID ?? 0;

            ShowBusy(string.Empty);

            window.ShowMainWindowButton = Visibility.Visible;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.SaveWindowPosition = false;
            window.ShowMinimizeButton = false;

            pullDownItemsWindow.Hide();
            pullDownItemsWindow.ShowDialog();
            await LoadPullDownItemsAsync();
            HideBusy();
        }

        OnPropertyChanged(nameof(CallLog.CallOrdinanceID));
    }

    #endregion

    #region Commands Cref="NewCallLogActivityItemCommand"

    /// <summary>
    /// Adds an activity row to the current call log's activity table, filled with the call id, the
    /// current user, the current time and a source, then selects it and scrolls the activities grid
    /// to it. Does nothing without edit rights or an activity table.
    /// </summary>
    [RelayCommand]
    private void NewCallLogActivityItem()
    {
        if (!UserCanEdit || CurrentItem?.CallLogCorrespondenceTable == null)
            return;

        // Only one unsaved activity is allowed at a time; a second add is refused with a warning.
        if (CurrentItem.CallLogCorrespondenceTable.Rows.Any(ca => ca.IsNewRecord()))
        {
            WpfMessageBox.Show(WpfWindow, "Cannot create another activity item until the current activity item has been saved.", "Already adding", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        var newCallLogCorrespondenceItem = CurrentItem.CallLogCorrespondenceTable.NewRow();

        newCallLogCorrespondenceItem.CorCallID = CurrentItem.CallID;
        newCallLogCorrespondenceItem.CorEnteredBy = StaticData.GaltezaUserName;
        newCallLogCorrespondenceItem.CorDateTime = DateTime.Now;
        newCallLogCorrespondenceItem.CorSource = "Phone"; //NOTE To keep everything consistent internally, this will always be "Phone" when adding new
        SelectedActivity = newCallLogCorrespondenceItem;
        // Scrolling happens only when the view is a CallLogWindow; the row is added and selected
        // either way.
        if (WpfWindow is not CallLogWindow window)
            return;
        window.CallActivitiesDataGrid.ExpandAndScrollToRecord(newCallLogCorrespondenceItem);
    }

    #endregion

    #region Commands Cref="DeleteCallLogActivityItemCommand"

    /// <summary>
    /// Removes the selected activity from the current record's activity table through DeleteRow
    /// after confirmation. This method calls no UpdateAsync; OnSaveChangesAsync writes the activity
    /// table when the call log is saved.
    /// </summary>
    [RelayCommand]
    private async Task DeleteCallLogActivityItemAsync()
    {
        if (!UserCanDelete)
        {
            return;
        }

        if (await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected Activity?") == false)
        {
            HideBusy();
            return;
        }

        if (CurrentItem?.CallLogCorrespondenceTable is not null && SelectedActivity is not null)
            CurrentItem.CallLogCorrespondenceTable.DeleteRow(SelectedActivity);

        // IsAdding is cleared once no new activity rows remain; a null table also counts as none
        // because the comparison with true fails.
        if (CurrentItem?.CallLogCorrespondenceTable?.Rows.Any(cr => cr.IsNewRecord()) != true)
        {
            IsAdding = false;
        }
    }
    #endregion

    #region Commands Cref="PrintServiceCallCommand"
    /// <summary>
    /// Opens the call log report for the current record once there are no pending changes. The
    /// parameter string carries the call id, e.g. CallID 42 gives p_CallID=42; with no current item
    /// nothing follows the equals sign.
    /// </summary>
    [RelayCommand]
    private async Task PrintServiceCallAsync()
    {
        if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
            return;

        const int reportId = (int)MenuId.CallLog;
        var callId = CurrentItem?.CallID;
        ReportLoader.LoadReportAutomatically(reportId, null, $"p_CallID={callId}", true);
    }

    #endregion

    #region Methods

    #region CallLogViewModel Overrides

    #region OnFilterAsync

    /// <summary>
    /// Handles the filter toggle; only a bool parameter is acted on. The new value is kept only if
    /// pending changes don't block the switch; the call logs are then reread with the matching
    /// query and the previously current call is selected again when it is still in the result.
    /// </summary>
    public override async Task OnFilterAsync(object param)
    {
        try
        {
            if (param is bool isFiltered)
            {
                ShowBusy("Applying Filters");
                var currentItemIndex = CurrentItem?.CallID;

                if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                {
                    // A blocked switch sets the flag back to the opposite of the requested value,
                    // keeping the toggle in step with the rows still shown.
                    IsFiltered = !isFiltered;
                    HideBusy();
                    return;
                }

                IsFiltered = isFiltered;

                DataGridBeginUpdate();
                var query = IsFiltered ? FilterQuery : SelectAllQuery;
                // RefreshTable rereads the table; PrepareViewModelData then relinks lookups and
                // attaches activity tables using the activity cache from the last refresh.
                await _serviceCallTable.RefreshTable(query);

                PrepareViewModelData(_serviceCallTable);

                EmailProfilesTable = await EmailController.GetEmailProfilesAsync(WahooConnection, StaticData.GaltezaUserId);
                // The profile is matched again because the profiles table was replaced.
                SelectedEmailProfile = EmailProfilesTable.Rows.FirstOrDefault(ep => ep.EmailProfileId.Equals(AppSettings.UsrEmailProfileForCallLog));

                DataGridEndUpdate();
                // Selection returns by CallID; if the call fell outside the 1000 newest,
                // SetCurrentItem receives null.
                var tabToSelect = _serviceCallTable.Rows.FirstOrDefault(fd => fd.CallID == currentItemIndex);
                await SetCurrentItem(tabToSelect);
                HideBusy();
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue while applying the filter.");
            WpfMessageBox.Show(WpfWindow, "There was an issue while applying the filter.", "Filter Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
            // HideBusy(true) runs on the error path; the success path hides busy itself.
            HideBusy(true);
        }
    }
    #endregion

    #region OnCurrentItemChangedAsync

    /// <summary>
    /// Runs when the current record changes: clears activity grid filters, enables the custom
    /// toolbar buttons when a record is selected, then recomputes the email button, so that button
    /// ends with CanEmailCallLog rather than only the not-null test.
    /// </summary>
    public override Task OnCurrentItemChangedAsync(CallLog? oldValue, CallLog? newValue)
    {
        //Clear Grid Filters
        if (WpfWindow is CallLogWindow callLogsWindow)
            callLogsWindow.CallActivitiesDataGrid.ClearFilters();

        if (CustomMaintToolbarButtons != null)
        {
            foreach (var ctb in CustomMaintToolbarButtons)
            {
                ctb.Enabled = CurrentItem != null;
            }
        }
        
        UpdateToolbarButtonStates();

        return base.OnCurrentItemChangedAsync(oldValue, newValue);
    }

    #endregion

    #region CheckIfWahooResordHasPendingChanges

    /// <summary>
    /// Adds the activity rows to the base pending-change test, so an edited activity alone counts
    /// as a pending change on its call log. A record that is not a CallLog gets only the base test.
    /// </summary>
    public override bool CheckIfWahooRecordHasPendingChanges(WahooORM.WahooRecord record)
    {
        if (base.CheckIfWahooRecordHasPendingChanges(record))
            return true;
        var callLog = record as CallLog;
        return callLog?.CallLogCorrespondenceTable is not null && callLog.CallLogCorrespondenceTable.HasChanges();
    }

    #endregion

    #region OnReloadRecordAsync

    /// <summary>
    /// Rereads one call log and its activity rows from the database. Null and new records are
    /// skipped: for null the comparison null != false is true, and for a new record true != false
    /// is true.
    /// </summary>
    public override async Task OnReloadRecordAsync(CallLog callLog)
    {
        try
        {
            if (callLog?.IsNewRecord() != false)
                return;

            // After the row is refreshed, lookups and category text are resolved again, because
            // its ids may now point to other entries.
            await _serviceCallTable.RefreshRow(callLog, $"select * from {Galteza.Data.Common.GaltezaTable.CallLog}");
            RefreshExternalLinks(callLog);
            UpdateCategories(callLog);

            if (callLog.CallLogCorrespondenceTable != null)
            {
                await callLog.CallLogCorrespondenceTable.RefreshTable(
                    $"SELECT * FROM {Galteza.Data.Common.GaltezaTable.CallLogCorrespondence} WHERE CorCallId={callLog.CallID}");
            }

            // Marked before the base reload runs, then the email button is recomputed.
            callLog.WahooModified = WahooRecordStatus.Modified;

            await base.OnReloadRecordAsync(callLog);

            UpdateToolbarButtonStates();
        }
        catch (WahooReadIndexNotFoundException)
        {
            // The row no longer exists in the database: its activity rows go through DeleteRecords
            // and the call log is taken out of the list.
            if (callLog.CallLogCorrespondenceTable != null)
            {
                await callLog.CallLogCorrespondenceTable.DeleteRecords();
            }
            _serviceCallTable.Rows.Remove(callLog);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue reloading the call log record.");
            WpfMessageBox.Show(WpfWindow, "There was an issue reloading the call log record.", "Reload Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
        }
    }

    #endregion

    #region OnSaveChangesAsync

    /// <summary>
    /// Validates, warns about inactive pick list selections, writes the call log and then its
    /// activities, and reloads the record. Returns false and leaves State at Modify when validation
    /// fails or the user declines, true after a full save.
    /// </summary>
    public override async Task<bool> OnSaveChangesAsync(CallLog item, bool showSuccessMessage, bool stayOnRecord)
    {
        try
        {
            ShowBusy("Saving changes to call log");

            // Checks run in this order and stop at the first failure: title (null or empty),
            // description (null, empty or whitespace), then any activity with a blank description.
            // A null item fails the first check.
            if (string.IsNullOrEmpty(item?.ProblemTitle))
            {
                WpfMessageBox.Show(WpfWindow, "There is no problem title entered. Please enter a problem title for this call log", "No problem title", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy();
                State = "Modify";
                return false;
            }

            if (string.IsNullOrWhiteSpace(item.ProblemDescription))
            {
                WpfMessageBox.Show(WpfWindow, "There is no problem description entered. Please enter a problem description for this call log", "No problem description", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy();
                State = "Modify";
                return false;
            }

            if (item.CallLogCorrespondenceTable?.Rows.Any(corItem => string.IsNullOrWhiteSpace(corItem.CorDescription)) == true)
            {
                WpfMessageBox.Show(WpfWindow, "An activity for this call log is missing a description. Please enter a description for this call log activity item.", "No description entered", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy();
                State = "Modify";
                return false;
            }

            // The inactive check runs only for new or changed records. Each selected id is looked
            // up in the cached pick lists; an entry marked inactive adds its label. An id with no
            // row gives null, and null == false is false, so it is not listed.
            if (item.IsNewRecord() || item.HasPendingChanges())
            {
                string invalidDropDowns = string.Empty;
                invalidDropDowns += _pickListsTable.Rows.FirstOrDefault(fd => fd.PickListID == item.CallCategoryID)?.IsActive == false ? "Category, " : string.Empty;
                invalidDropDowns += _pickListsTable.Rows.FirstOrDefault(fd => fd.PickListID == item.CallCategoryID2)?.IsActive == false ? "Category 1, " : string.Empty;
                invalidDropDowns += _pickListsTable.Rows.FirstOrDefault(fd => fd.PickListID == item.CallCategoryID3)?.IsActive == false ? "Category 2, " : string.Empty;
                invalidDropDowns += _pickListsTable.Rows.FirstOrDefault(fd => fd.PickListID == item.CallTownshipID)?.IsActive == false ? "Township, " : string.Empty;
                invalidDropDowns += _pickListsTable.Rows.FirstOrDefault(fd => fd.PickListID == item.CallOrdinanceID)?.IsActive == false ? "Ordinance, " : string.Empty;

                // Drops the trailing separator: "Category, Township, " becomes "Category,
                // Township" after cutting from the last comma on.
                if (!string.IsNullOrEmpty(invalidDropDowns))
                    invalidDropDowns = invalidDropDowns.Remove(invalidDropDowns.LastIndexOf(','));

                if (!string.IsNullOrEmpty(invalidDropDowns))
                {
                    if (WpfMessageBox.Show(WpfWindow, "The following drop-down selections are currently inactive: " + Environment.NewLine + invalidDropDowns +
                        Environment.NewLine + "Save anyways?", "Inactive drop-down selections", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    {
                        HideBusy();
                        State = "Modify";
                        return false;
                    }
                }
            }

            // Begin and End wrap the writes; when the save finishes an add, a second
            // DataGridEndUpdate below matches the DataGridBeginUpdate that OnAddAsync left open.
            DataGridBeginUpdate();

            await _serviceCallTable.UpdateAsync(item);

            if (item.CallLogCorrespondenceTable is not null)
            {
                // Each activity is stamped with the parent's CallID after the parent update, so
                // activities added to a new call log carry the id it has after that update.
                foreach (var callItem in item.CallLogCorrespondenceTable.Rows)
                {
                    callItem.CorCallID = item.CallID;
                }

                await item.CallLogCorrespondenceTable.UpdateAsync();
            }

            if (showSuccessMessage)
            {
                await ShowSaveConfirmationAsync(WpfWindow, "The changes made to this call log have been saved successfully.", "Changes saved successfully");
            }

            // The held record is dropped after success; wasAdding keeps the old flag for the extra
            // grid update end below.
            State = "Modify";
            _holdPreviousRecord = null;
            var wasAdding = IsAdding;
            IsAdding = false;

            //this needs to refresh the table again (everything need to be re-queried) otherwise connecting to another table could get invalid results
            await OnReloadRecordAsync(item);
            DataGridEndUpdate();

            if (wasAdding) DataGridEndUpdate();

            // stayOnRecord makes the saved record current again after the reload.
            if (stayOnRecord)
                await SetCurrentItem(item);

            UpdateToolbarButtonStates();
            HideBusy();
            return true;
        }
        catch (Exception ex)
        {
            // On any failure busy is forced off, the error shown, and the record reloaded from the
            // database so the screen matches the stored data; the method returns false.
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue with saving the changes made to this call log item.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with saving the changes made to this call log item.", "Issue Saving Changes", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
            await OnReloadRecordAsync(item);
            return false;
        }
    }

    #endregion

    #region OnAddAsync

    /// <summary>
    /// Starts a new call log: remembers the current record, creates a new row with defaults and an
    /// empty activity table, and leaves a grid update open that a save or cancel closes.
    /// </summary>
    public override async Task OnAddAsync()
    {
        try
        {
            State = "New";
            // Set before the pending check, so the record to return to is known even if the add
            // stops here.
            _holdPreviousRecord = CurrentItem;

            if (await DoCheckIfWahooRecordHasPendingChanges(_holdPreviousRecord))
                return;

            DataGridBeginUpdate();
            // The new row becomes current; if it is not reported as new, the defaults below are
            // skipped and only the tab resets.
            CurrentItem = _serviceCallTable.NewRow();

            if (CurrentItem.IsNewRecord())
            {
                IsAdding = true;
                CurrentItem.CallDateTime = DateTime.Now;
                CurrentItem.CallLoggedBy = StaticData.GaltezaUserName;
                // Defaults for a new call: current time, current user, priority id 30 and source,
                // plus an activity table configured and read for this row's CallID.
                CurrentItem.CallPriorityID = 30;
                CurrentItem.CallSource = "Phone"; //NOTE To keep everything consistent internally, this will always be "Phone" when adding new
                CurrentItem.CallLogCorrespondenceTable = new WahooTable<CallLogCorrespondence>();
                WahooTableConfiguration(CurrentItem.CallLogCorrespondenceTable);

                await CurrentItem.CallLogCorrespondenceTable.PrepareWahooQueryAndReadResults(
                    $"select * from {Galteza.Data.Common.GaltezaTable.CallLogCorrespondence} where CorCallID = {CurrentItem.CallID}");


                SelectedActivity = null;
                // Marked New after the defaults are filled in.
                CurrentItem.WahooModified = WahooRecordStatus.New;
            }

            SelectedTabIndex = 0;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "An error occurred while trying to create a new call log.");
            WpfMessageBox.Show(WpfWindow, "An error occurred while trying to create a new call log. Please try again.", "Unable To Create New Call Log", MessageBoxButton.OK, MessageBoxImage.Error,
                MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
        }

    }

    #endregion

    #region OnCancelAddAsync

    /// <summary>
    /// Cancels an add after confirmation: undoes each activity row, undoes the call log in the main
    /// table, closes the grid update opened by OnAddAsync and returns to the record held before the
    /// add. A null record or a declined prompt does nothing.
    /// </summary>
    public override async Task OnCancelAddAsync(CallLog callLog)
    {
        if (callLog == null || await ShowCancelConfirmationAsync(WpfWindow, "Are you sure you want to cancel?") == false)
            return;

        try
        {
            if (callLog.CallLogCorrespondenceTable is not null)
            {
                foreach (var row in callLog.CallLogCorrespondenceTable.Rows)
                {
                    callLog.CallLogCorrespondenceTable.UndoRow(row);
                }
            }

            UndoTableChanges(_serviceCallTable, callLog, true);
            // Matches the DataGridBeginUpdate from OnAddAsync.
            DataGridEndUpdate();

            await SetCurrentItem(_holdPreviousRecord);

            _holdPreviousRecord = null;
            SelectedTabIndex = 0;

            await base.OnCancelAddAsync(callLog);
        }

        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with canceling the new call log.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with canceling the new call log.", "Cancel Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None,
            0, ex);
        }
    }

    #endregion

    #region OnDeleteAsync

    /// <summary>
    /// Deletes a call log. A new record is only dropped from the table locally; a saved record with
    /// pending changes is refused; otherwise activities and the call log are deleted in one
    /// transaction.
    /// </summary>
    public override async Task OnDeleteAsync(CallLog item)
    {
        if (item == null)
            return;

        try
        {
            ShowBusy("Deleting selected call log");

            if (await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected item?") == false)
            {
                HideBusy();
                return;
            }

            if (item.IsNewRecord())
            {
                // Not yet in the database, so the row is dropped from the table and the first
                // record selected; IsAdding follows whether that record is new.
                _serviceCallTable.DeleteRow(item);
                await OnFirstAsync();
                IsAdding = CurrentItem?.IsNewRecord() ?? false;
                HideBusy();
                return;
            }

            // Unlike the other commands this uses the non-prompting check and refuses outright.
            if (CheckIfWahooRecordHasPendingChanges(item))
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Unable to delete, the record you are deleting has been modified.", "Issue Deleting Call Log", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                    MessageBoxOptions.None, 0, null);
                return;
            }

            // The grid position is kept so selection lands near the deleted row afterwards, after
            // commit as well as after rollback.
            var holdIndex = GetDataGridIndex;
            var transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);

            try
            {
                // Activity rows are marked for delete and written before the parent row, all under
                // the same transaction id.
                if (item.CallLogCorrespondenceTable is not null)
                {
                    foreach (var row in item.CallLogCorrespondenceTable.Rows)
                    {
                        item.CallLogCorrespondenceTable.DeleteRow(row);
                    }
                    item.CallLogCorrespondenceTable.PortalInterfaceCalls = WahooConnection;
                    await item.CallLogCorrespondenceTable.UpdateAsync(transId);
                }

                // The main table's interface is switched to WahooConnection for the transactional
                // update and set back afterwards.
                var oldConn = _serviceCallTable.PortalInterfaceCalls;
                _serviceCallTable.PortalInterfaceCalls = WahooConnection;
                _serviceCallTable.DeleteRow(item);

                await _serviceCallTable.UpdateAsync(transId);
                _serviceCallTable.PortalInterfaceCalls = oldConn;

                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);

                SetDataGridIndex(holdIndex);
                State = "Search";
                IsAdding = false;
            }
            catch
            {
                // Any failure rolls the transaction back, reloads everything and rethrows, so the
                // outer catch logs it and shows the error.
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                await OnRefreshAsync(false);
                SetDataGridIndex(holdIndex);
                throw;
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue deleting the selected call log.");
            WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected call log. Please try again.", "Issue Deleting Call Log", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
            MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            // Runs on every path, including the early returns above.
            HideBusy(true);
        }
    }

    #endregion

    #region OnRefreshAsync

    /// <summary>
    /// Rebuilds everything: road names and segments, resolvers, pick lists, the activity cache and
    /// contacts, then the call logs, then email profiles, and finally reselects the previously
    /// current call by CallID. Lookups load first because PrepareViewModelData and UpdateCategories
    /// resolve each call log against them.
    /// </summary>
    public override async Task OnRefreshAsync(bool reload)
    {
        try
        {
            ShowBusy("Please wait while calls are being loaded");
            SelectedTabIndex = 0;

            var currentItemIndex = CurrentItem?.CallID;
            // A blocked check returns here; the finally block still hides busy.
            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                return;

            // Cleared before the tables are replaced; the CallID held above is used to reselect
            // later.
            CurrentItem = null;

            await base.OnRefreshAsync(reload);

            RoadNamesTable.Rows.SuppressChangeNotifications = true;
            await RoadNamesTable.PrepareWahooQueryAndReadResults($"select * from {Galteza.Data.Common.GaltezaTable.RoadNames}");

            _roadSegmentsTable.Rows.SuppressChangeNotifications = true;
            await _roadSegmentsTable.PrepareWahooQueryAndReadResults($"select * from {Galteza.Data.Common.GaltezaTable.RoadSegments}");

            _roadSegmentsTable.Rows.SuppressChangeNotifications = false;

            // Same per-road segment split as in AddNewRoadNameAsync, done one road at a time here;
            // each road's blank segment also gets the road's CogRoadID, and each road row is
            // marked Modified.
            foreach (var roadName in RoadNamesTable.Rows)
            {
                roadName.RoadSegmentsTable = new WahooTable<RoadSegments>();
                WahooTableConfiguration(roadName.RoadSegmentsTable);

                if (_roadSegmentsTable.SqlResults is not null)
                {
                    roadName.RoadSegmentsTable.BuildMapData(_roadSegmentsTable.SqlResults, $"select * from {Galteza.Data.Common.GaltezaTable.RoadSegments} where SegCogRoadID={roadName.CogRoadID}", nameof(RoadSegments));
                }

                roadName.RoadSegmentsTable.Rows.AddRange(_roadSegmentsTable.Rows.Where(rdSeg => rdSeg.SegCogRoadID.Equals(roadName.CogRoadID)));
                AddBlankItemToCollection(roadName.RoadSegmentsTable?.Rows);

                var rdNameBlank = roadName.RoadSegmentsTable?.Rows.FirstOrDefault();
                if (rdNameBlank != null)
                {
                    rdNameBlank.SegCogRoadID = roadName.CogRoadID;
                    rdNameBlank.FromDesc = string.Empty;
                }


                roadName.WahooModified = WahooRecordStatus.Modified;
            }

            // Sorted by FullName, then a blank is added and the first row treated as it.
            RoadNamesTable.Rows.Sort(ee => ee.FullName);
            AddBlankItemToCollection(RoadNamesTable.Rows);
            var blankRecord = RoadNamesTable.Rows.FirstOrDefault();
            if (blankRecord != null)
            {
                blankRecord.FullName = string.Empty;
                blankRecord.WahooModified = WahooRecordStatus.Modified;
            }

            RoadNamesTable.Rows.SuppressChangeNotifications = false;


            // Only the columns the screen uses are read. The blank employee is inserted at index 0
            // only when at least one resolver exists; an empty result stays empty.
            CallLogResolversTable.Rows.SuppressChangeNotifications = true;
            await CallLogResolversTable.PrepareWahooQueryAndReadResults(
                $"select PrFileId, EmpNbr, FirstName, LastName, MI, Email, PlainTextOnlyEmails from PrFile where CallLogResolver=1");

            if (CallLogResolversTable.Rows.Count > 0)
            {
                CallLogResolversTable.Rows.Insert(0, new PrFile { EmpNbr = string.Empty, FirstName = string.Empty, LastName = string.Empty, MI = string.Empty });
            }

            CallLogResolversTable.Rows.SuppressChangeNotifications = false;

            // Pick lists load before the call logs, so UpdateCategories below can resolve the
            // category names.
            await LoadPullDownItemsAsync();

            _callLogCorrespondenceTable.Rows.SuppressChangeNotifications = true;
            // All activity rows are read here; PrepareViewModelData relies on this cache, so it
            // must come before the call log load.
            await _callLogCorrespondenceTable.PrepareWahooQueryAndReadResults($"select * from {GaltezaTable.CallLogCorrespondence}");
            _callLogCorrespondenceTable.Rows.SuppressChangeNotifications = false;


            CallLogContactsTable.Rows.SuppressChangeNotifications = true;
            await CallLogContactsTable.PrepareWahooQueryAndReadResults(
                "select * from CallLogContacts where (ContactLastName is not null or ContactLastName <> '')");
            CallLogContactsTable.Rows.Sort(ee => ee.ContactName);
            AddBlankItemToCollection(CallLogContactsTable.Rows);
            var firstRec = CallLogContactsTable.Rows.FirstOrDefault();
            if (firstRec != null)
            {
                firstRec.ContactFirstName = string.Empty;
                firstRec.ContactLastName = string.Empty;
                firstRec.ContactID = 0;
                firstRec.WahooModified = WahooRecordStatus.Modified;
            }


            CallLogContactsTable.Rows.SuppressChangeNotifications = false;
            var query = IsFiltered ? FilterQuery : SelectAllQuery;
            // The grid is bound to the table's Rows before the read, which then fills within a
            // Begin/End update.
            GridItemsSource = _serviceCallTable.Rows;
            DataGridBeginUpdate();
            await _serviceCallTable.PrepareWahooQueryAndReadResults(query);

            PrepareViewModelData(_serviceCallTable);

            // Each call log gets its combined category text and is marked Modified.
            foreach (var callLog in _serviceCallTable.Rows)
            {
                UpdateCategories(callLog);
                callLog.WahooModified = WahooRecordStatus.Modified;
            }

            DataGridEndUpdate();

            EmailProfilesTable = await EmailController.GetEmailProfilesAsync(WahooConnection, StaticData.GaltezaUserId);
            SelectedEmailProfile = EmailProfilesTable.Rows.FirstOrDefault(ep => ep.EmailProfileId.Equals(AppSettings.UsrEmailProfileForCallLog));

            // Reselects by CallID; if that call is gone the argument is null.
            await SetCurrentItem(_serviceCallTable.Rows.FirstOrDefault(fd => fd.CallID == currentItemIndex));
        }
        catch (WahooReadIndexNotFoundException ex)
        {
            // A missing row during refresh returns to search state and shows the error; other
            // exception types are not caught here and propagate after the finally block runs.
            State = "Search";
            _logger?.LogError(ex, "Cannot refresh the current record because it was not found.");
            WpfMessageBox.Show(WpfWindow, "Cannot refresh the current record because it was not found.", "Item Not Found", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None,
                0, ex);
        }
        finally
        {
            HideBusy(true);
        }
    }

    #endregion

    #region OnLoadedAsync

    /// <summary>
    /// First load: runs base loading, reads the user's rights, configures every table before any
    /// query, sets search state and the filter, refreshes, then puts the search window on top.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);

            RefreshUserSecurityRights(MenuId.CallLog);
            CanOpenCallLogContacts = SecurityRepository.GetUserSecurityRightsForMenuItem(out _, out _, MenuId.CallLogContacts);
            CanOpenRoadNames = SecurityRepository.GetUserSecurityRightsForMenuItem(out _, out _, MenuId.RoadNames);
            CanOpenPullDownItems = SecurityRepository.GetUserSecurityRightsForMenuItem(out _, out _, MenuId.EnterStartDates);
           
            // Each shared table is configured before its first query; tables made later, per road
            // and per call log, are configured where they are created.
            WahooTableConfiguration(CallLogContactsTable);
            WahooTableConfiguration(CallLogResolversTable);
            WahooTableConfiguration(_callLogCorrespondenceTable);
            WahooTableConfiguration(_pickListsTable);
            WahooTableConfiguration(_serviceCallTable);
            WahooTableConfiguration(RoadNamesTable);
            WahooTableConfiguration(_roadSegmentsTable);

            State = "Search";

            // Showing inactive items means loading all calls; otherwise IsFiltered is true and
            // only the 1000 most recent load.
            IsFiltered = !AppSettings.UsrShowInactiveItems;
            await OnRefreshAsync(false);
            SearchWindowOnTop();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Call Log.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Call Log.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None,
            0, ex);
        }
    }

    #endregion

    #endregion

    #region private helper functions

    #region RefreshExternalLinks

    /// <summary>
    /// Resolves a call log's lookup objects from the cached tables: assigned employee by EmpNbr,
    /// contact by ContactID, road by CogRoadID and township text by PickListID. Those tables must
    /// be loaded first; a miss leaves the property null.
    /// </summary>
    private void RefreshExternalLinks(CallLog cr)
    {
        cr.AssignedToEmployee = CallLogResolversTable.Rows.FirstOrDefault(clr => clr.EmpNbr.Equals(cr.AssignedToEmpNbr));

        cr.CallLogContact = CallLogContactsTable.Rows.FirstOrDefault(cont => cont.ContactID.Equals(cr.CallContactID));

        //if it doesn't find a contact in the cached list (e.g. was deleted, inactive etc.) we don't want a dangling CallContactID which would cause an save-validation error
        if (cr.CallLogContact == null)
        {
            cr.CallContactID = 0;
            cr.WahooModified = WahooRecordStatus.Modified;
        }

        // Unlike the contact, a road or township that is not found leaves its id unchanged.
        cr.RoadName = RoadNamesTable.Rows.FirstOrDefault(rdn => rdn.CogRoadID.Equals(cr.CallRoadNameID));
        cr.Township = CallTownships?.FirstOrDefault(twp => twp.PickListID.Equals(cr.CallTownshipID))?.PickListEntry;
    }

    #endregion
    #region PrepareViewModelData

    /// <summary>
    /// Loads data into the <see cref="CallLog"/> objects in the given table such as the Correspondence data.
    /// </summary>
    private void PrepareViewModelData(WahooTable<CallLog> table)
    {
        // Runs in parallel across call logs. Each gets a new configured activity table mapped from
        // the shared SqlResults with a per-call query, then receives the cached rows whose
        // CorCallID matches; those are the same row objects held by the cache.
        table.Rows.AsParallel().ForAll(cl =>
        {
            RefreshExternalLinks(cl);

            cl.CallLogCorrespondenceTable = new WahooTable<CallLogCorrespondence>();
            WahooTableConfiguration(cl.CallLogCorrespondenceTable);

            if (_callLogCorrespondenceTable.SqlResults is not null)
            {
                cl.CallLogCorrespondenceTable.BuildMapData(_callLogCorrespondenceTable.SqlResults, $"select * from {Galteza.Data.Common.GaltezaTable.CallLogCorrespondence} where CorCallId={cl.CallID}", nameof(CallLogCorrespondence));
            }

            cl.CallLogCorrespondenceTable.Rows.AddRange(_callLogCorrespondenceTable.Rows.Where(clc => clc.CorCallID.Equals(cl.CallID)));
        });
    }
    #endregion
    #region UpdateCategories

    /// <summary>
    /// Builds Category as a comma-separated list of names for up to three category ids, without
    /// spaces; e.g. "Roads" for the first id, none for the second and "Snow" for the third give
    /// "Roads,Snow". Category is overwritten only when the first id resolves; the other two append
    /// to whatever Category holds.
    /// </summary>
    private void UpdateCategories(CallLog log)
    {
        var catDesc = CallCategories?.FirstOrDefault(fd => fd.PickListID == log.CallCategoryID)?.PickListEntry;
        if (!string.IsNullOrEmpty(catDesc))
        {
            log.Category = catDesc;
        }
        var catDesc2 = CallCategories?.FirstOrDefault(fd => fd.PickListID == log.CallCategoryID2)?.PickListEntry;
        if (!string.IsNullOrEmpty(catDesc2))
        {
            if (!string.IsNullOrEmpty(log.Category))
                log.Category += "," + catDesc2; //Add a comma for new entries
            else
                log.Category = catDesc2;
        }

        var catDesc3 = CallCategories?.FirstOrDefault(fd => fd.PickListID == log.CallCategoryID3)?.PickListEntry;
        if (string.IsNullOrEmpty(catDesc3))
            return;
        if (!string.IsNullOrEmpty(log.Category))
            log.Category += "," + catDesc3; //Add a comma for new entries
        else
            log.Category = catDesc3;
    }

    #endregion

    #region SetRoadSegment

    /// <summary>
    /// Keeps the current segment when it belongs to the current road; otherwise picks the road's
    /// first segment row, or 0 when there is none or the first row has id -1. Does nothing without
    /// a road or segment table.
    /// </summary>
    public void SetRoadSegment()
    {
        if (CurrentItem?.RoadName?.RoadSegmentsTable is null)
            return;

        if (CurrentItem.RoadName.RoadSegmentsTable?.Rows.Any(an => an.CogSegmentID == CurrentItem.CallRoadSegmentID) ?? false)
            return;

        //check if roadsegment1 exists. if not we need to fix it.
        var rec = CurrentItem.RoadName.RoadSegmentsTable.Rows.FirstOrDefault();
        if (rec is not null && rec.CogSegmentID != -1) //not a blank
            CurrentItem.CallRoadSegmentID = rec.CogSegmentID; //auto
        else
            CurrentItem.CallRoadSegmentID = 0;

    }

    #endregion

    #region LoadPullDownItems

    /// <summary>
    /// Loads the Pull Down items including <see cref="CallCategories"/>, <see cref="CallOrdinances"/>, and <see cref="CallTownships"/>.
    /// </summary>
    private async Task LoadPullDownItemsAsync()
    {
        // The record status and all five ids are captured before the lists are replaced, so they
        // can be written back afterwards.
        var wahooState = CurrentItem?.WahooModified ?? WahooRecordStatus.None;

        var holdCategoryId = CurrentItem?.CallCategoryID;
        var holdCategoryId2 = CurrentItem?.CallCategoryID2;
        var holdCategoryId3 = CurrentItem?.CallCategoryID3;
        var holdOrdinanceId = CurrentItem?.CallOrdinanceID;
        var holdTownshipId = CurrentItem?.CallTownshipID;

        try
        {
            // All pick lists come in one query and are then split by PickListSet with a
            // case-insensitive comparison.
            _pickListsTable.Rows.SuppressChangeNotifications = true;

            await _pickListsTable.PrepareWahooQueryAndReadResults("select * from PickLists");

            _pickListsTable.Rows.SuppressChangeNotifications = false;

            // Each set follows the same steps: filter, sort by PickListEntry, add a blank, clear
            // the first row's text, assign the property.
            var catSortedTable =
                _pickListsTable.Rows
                    .Where(wh => string.Equals(wh.PickListSet, "Call Categories", StringComparison.CurrentCultureIgnoreCase))
                    .ToWahooObservableCollection();
            catSortedTable.Sort(st => st.PickListEntry);
            AddBlankItemToCollection(catSortedTable);

            var catBlank = catSortedTable.FirstOrDefault();
            if (catBlank != null)
            {
                catBlank.PickListEntry = string.Empty;
            }

            // Assigning CallCategories also raises notifications for CallCategories1 and
            // CallCategories2.
            CallCategories = catSortedTable;



            var ordSortedTable =
                _pickListsTable.Rows
                    .Where(wh => string.Equals(wh.PickListSet, "Ordinance Descrs", StringComparison.CurrentCultureIgnoreCase))
                    .ToWahooObservableCollection();
            ordSortedTable.Sort(st => st.PickListEntry);
            AddBlankItemToCollection(ordSortedTable);

            var ordBlank = ordSortedTable.FirstOrDefault();
            if (ordBlank != null)
            {
                ordBlank.PickListEntry = string.Empty;
            }

            CallOrdinances = ordSortedTable;


            var twSortedTable =
                _pickListsTable.Rows
                    .Where(wh => string.Equals(wh.PickListSet, "Townships", StringComparison.CurrentCultureIgnoreCase))
                    .ToWahooObservableCollection();
            twSortedTable.Sort(st => st.PickListEntry);
            AddBlankItemToCollection(twSortedTable);

            var twBlank = twSortedTable.FirstOrDefault();
            if (twBlank != null)
            {
                twBlank.PickListEntry = string.Empty;
            }

            CallTownships = twSortedTable;

            if (CurrentItem is not null)
            {
                // For each id, an entry missing from the rebuilt list gives 0; e.g. a category
                // deleted in the editor clears CallCategoryID. The captured status is put back
                // only when the id is greater than 0.
                var cat1 = CallCategories.FirstOrDefault(fd => fd.PickListID == holdCategoryId);
                CurrentItem.CallCategoryID = cat1?.PickListID ?? 0;

                if (CurrentItem.CallCategoryID >0)
                    CurrentItem.WahooModified = wahooState;

                var cat2 = CallCategories.FirstOrDefault(fd => fd.PickListID == holdCategoryId2);
                CurrentItem.CallCategoryID2 = cat2?.PickListID ?? 0;


                if (CurrentItem.CallCategoryID2 > 0)
                    CurrentItem.WahooModified = wahooState;

                var cat3 = CallCategories.FirstOrDefault(fd => fd.PickListID == holdCategoryId3);
                CurrentItem.CallCategoryID3 = cat3?.PickListID ?? 0;

                if (CurrentItem.CallCategoryID3 > 0)
                    CurrentItem.WahooModified = wahooState;

                var ordinance = CallOrdinances.FirstOrDefault(fd => fd.PickListID == holdOrdinanceId);
                CurrentItem.CallOrdinanceID = ordinance?.PickListID ?? 0;

                if (CurrentItem.CallOrdinanceID > 0)
                    CurrentItem.WahooModified = wahooState;


                var town = CallTownships.FirstOrDefault(fd => fd.PickListID == holdTownshipId);

                CurrentItem.CallTownshipID = town?.PickListID ?? 0;

                if (CurrentItem.CallTownshipID > 0)
                    CurrentItem.WahooModified = wahooState;
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue loading the pulldown items.");
            WpfMessageBox.Show(WpfWindow, "There was an issue loading the pulldown items.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None,
            0, ex);
        }
    }
    #endregion

    #region SendCallLogEmailAsync

    /// <summary>
    /// Sends one call log alert to recipientEmail through the given profile. The plain-text body is
    /// always set; with sendHtml an HTML body is set too, so the builder carries both. Record
    /// fields go into the HTML through HtmlText; the text body uses them as they are.
    /// </summary>
    private static async Task SendCallLogEmailAsync(string recipientEmail, int callLogId, EmailProfiles emailProfile, CallLog? callToSend = null, bool sendHtml = true)
    {
        const string disclaimerText = "This message contains confidential information and is intended only for the email recipient. If you are not the named addressee, you should not disseminate, distribute or copy this email. Please notify the sender immediately if you have received this email by mistake and delete this email from your system. Finally, the recipient should check this email and any attachments for the presence of viruses. Dravelor Incorporated accepts no liability for any damage caused by any virus transmitted by this email.";

        // The subject carries callLogId; e.g. 42 gives "(Call ID: 42)".
        var emailSubject = $"GALTEZA Call Log Item Alert (Call ID: {callLogId})";

        var emailBody = new BodyBuilder
        {
            TextBody =
                $"Call ID: {callLogId}{Environment.NewLine}{Environment.NewLine}"
                + $"Dear {callToSend?.AssignedToEmployee?.FullName},{Environment.NewLine}{Environment.NewLine}"
                + $"A Call Log Item has been assigned to you. Please review the detail below and check your Call ID in the GALTEZA Call Log System if you need more information.{Environment.NewLine}{Environment.NewLine}"
                + $" Call Log Item Detail...{Environment.NewLine}{Environment.NewLine}"
                + $" Call ID: {callToSend?.CallID}{Environment.NewLine}"
                + $" Date/Time: {callToSend?.CallDateTime}{Environment.NewLine}"
                + $" Priority: {callToSend?.CallPriorityDisplayName}{Environment.NewLine}"
                + $" Reply Requested: {callToSend?.ReplyRequestedFlag}{Environment.NewLine}"
                + $" Logged By: {callToSend?.CallLoggedBy}{Environment.NewLine}"
                + $" Township: {callToSend?.Township}{Environment.NewLine}"
                + $" Contact Name: {callToSend?.CallLogContact?.ContactName}{Environment.NewLine}"
                + $" Contact Phone: {callToSend?.CallLogContact?.ContactPhoneNbr}{Environment.NewLine}"
                + $" Contact Address: {callToSend?.CallLogContact?.ContactAddress1}{Environment.NewLine}"
                + $" Contact Email: {callToSend?.CallLogContact?.ContactEmail}{Environment.NewLine}"
                + $" Problem Title: {callToSend?.ProblemTitle}{Environment.NewLine}"
                + $" Problem Description: {Environment.NewLine}"
                + $" {callToSend?.ProblemDescription}{Environment.NewLine}{Environment.NewLine}"
                + $"This email was sent by the GALTEZA Call Log System.{Environment.NewLine}"
                + $"Please do not reply to this email.{Environment.NewLine}"
                + $"Copyright Dravelor, Inc. All Rights Reserved.{Environment.NewLine}"
                + disclaimerText
        };

        if (sendHtml)
        {
            emailBody.HtmlBody =
                "<!-- saved from url=(0022)http://internet.e-mail --><!DOCTYPE html><html lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\"><head><meta charset=\"utf-8\" /><title></title></head>"
                + "<body style=\"font-family: Helvetica, Arial, sans-serif;\"><table cellpadding=\"20\" cellspacing=\"0\" border=\"0\"><tr><td>"
                + "<table width=\"600\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" align=\"center\"><tr><td height=\"75\">"
                + "<table align=\"center\" width=\"90%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr><td><h1><strong>GALTEZA Call Log Item Alert</strong></h1></td></tr></table></td></tr>"
                + "<tr><td height=\"3\" bgcolor=\"#00457c\"></td></tr><tr><td>"
                + "<table align=\"center\" width=\"90%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr><td height=\"10\"></td></tr><tr><td>"
                + $"<p style=\"font-size: 24px; font-weight: bold; text-align: left; color: #000000;\">Call ID: {callLogId}</p>"
                + $"<p style=\"font-size: 16px; line-height: 20px;\">Dear {HtmlText(callToSend?.AssignedToEmployee?.FullName)},</p>"
                + "<table align=\"center\" width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"font-size: 16px; line-height: 20px;\"><tr><td></td></tr>"
                + "<tr><td align=\"left\"><span>A Call Log Item has been assigned to you. Please review the detail below and check your Call ID in the GALTEZA Call Log System if you need more information.</span></td></tr></table>"
                + "</td></tr><tr><td height=\"30\"></td></tr></table>"
                + "<table align=\"center\" width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr><td height=\"10\"></td></tr><tr><td>"
                + "<p style=\"font-size: 28px; line-height: 28px; font-weight: bold; text-align: left; color: #000000;\">Call Log Item Detail</p>"
                + "<table align=\"center\" width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-size: 16px; line-height: 20px;\">"
                + "<tr><td width=\"30%\"><p style=\"margin: 0px\"><strong>Call ID</strong></p></td>"
                + $"<td width=\"70%\"><p style=\"margin: 0px\">{callToSend?.CallID}</p></td></tr>"
                + "<tr><td><p style=\"margin: 0px\"><strong>Date/Time</strong></p></td>"
                + $"<td><p style=\"margin: 0px\">{callToSend?.CallDateTime}</p></td></tr>"
                + "<tr><td><p style=\"margin: 0px\"><strong>Priority</strong></p></td>"
                + $"<td><p style=\"margin: 0px\">{HtmlText(callToSend?.CallPriorityDisplayName)}</p></td></tr>"
                + "<tr><td><p style=\"margin: 0px\"><strong>Reply Requested</strong></p></td>"
                + $"<td><p style=\"margin: 0px\">{HtmlText(callToSend?.ReplyRequestedFlag)}</p></td></tr>"
                + "<tr><td><p style=\"margin: 0px\"><strong>Logged By</strong></p></td>"
                + $"<td><p style=\"margin: 0px\">{HtmlText(callToSend?.CallLoggedBy)}</p></td></tr>"
                + "<tr><td><p style=\"margin: 0px\"><strong>Township</strong></p></td>"
                + $"<td><p style=\"margin: 0px\">{HtmlText(callToSend?.Township)}</p></td></tr>"
                + "<tr><td><p style=\"margin: 0px\"><strong>Contact Name</strong></p></td>"
                + $"<td><p style=\"margin: 0px\">{HtmlText(callToSend?.CallLogContact?.ContactName)}</p></td></tr>"
                + "<tr><td><p style=\"margin: 0px\"><strong>Contact Address</strong></p></td>"
                + $"<td><p style=\"margin: 0px\">{HtmlText(callToSend?.CallLogContact?.ContactAddress1)}</p></td></tr>"
                + "<tr><td><p style=\"margin: 0px\"><strong>Contact Phone</strong></p></td>"
                + $"<td><p style=\"margin: 0px\">{HtmlText(callToSend?.CallLogContact?.ContactPhoneNbr)}</p></td></tr>"
                + "<tr><td><p style=\"margin: 0px\"><strong>Contact Email</strong></p></td>"
                + $"<td><p style=\"margin: 0px\">{HtmlText(callToSend?.CallLogContact?.ContactEmail)}</p></td></tr>"
                + "<tr><td><p style=\"margin: 0px\"><strong>Problem Title</strong></p></td>"
                + $"<td><p style=\"margin: 0px\">{HtmlText(callToSend?.ProblemTitle)}</p></td></tr>"
                + "<tr><td><p style=\"margin: 0px\"><strong>Problem Description</strong></p></td><td><p style=\"margin: 0px\">&nbsp;</p></td></tr>"
                + $"<tr><td colspan=\"2\"><p style=\"margin: 0px\">{HtmlText(callToSend?.ProblemDescription)}<br /><br /><br />"
                + "<span>This email was sent by the GALTEZA Call Log System.<br />Please do not reply to this email.<br />Copyright Dravelor, Inc. All Rights Reserved.</span></p></td></tr>"
                + "</table></td></tr></table></td></tr></table>"
                + "<table align=\"center\" width=\"60%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr><td></td></tr>"
                + "<tr><td align=\"left\"><br /><span style=\"font-size: x-small;\">" + disclaimerText + "</span></td></tr></table>"
                + "</td></tr></table></body></html>";
        }

        // The send writes to the global settings email log path. Exceptions are not caught here
        // and reach EmailServiceCallAsync, which shows the error.
        await EmailHelper.SendEmailAsync(emailSubject, emailBody, recipientEmail, emailProfile, false, GaltezaLocalFilePaths.GlobalSettingsEmailLogFilePath);
    }

    /// <summary>
    /// Turns any value into HTML-safe text: null gives an empty string, otherwise ToString is
    /// encoded, e.g. "A &amp; B" becomes "A &amp;amp; B".
    /// </summary>
    private static string HtmlText(object? value)
    {
        return WebUtility.HtmlEncode(value?.ToString() ?? string.Empty);
    }

    #endregion
    #endregion

    #endregion

    #region Event Handlers

    #region OnSelectedEmailProfileChanged

    /// <summary>
    /// Generated hook for SelectedEmailProfile; a profile change can enable or disable the email
    /// button.
    /// </summary>
    partial void OnSelectedEmailProfileChanged(EmailProfiles? value)
    {
        UpdateToolbarButtonStates();
    }
    #endregion
    #endregion

    #region Adding Custom CurrentItem Toolbar Buttons

    #region UpdateToolbarButtonStates

    /// <summary>
    /// Pushes CanEmailCallLog onto the email button, since that property raises no change
    /// notification of its own.
    /// </summary>
    private void UpdateToolbarButtonStates()
    {
        _emailButton.Enabled = CanEmailCallLog;
    }
    #endregion

    #endregion
}
