/*
 * Backs a dialog that lists stored documents for one value passed in at open time, lets the user
 * filter, search and sort them, and hands the chosen items back to the window. OnLoadedAsync gives
 * all four tables the same database connection, then RefreshTablesAsync reads users, documents and
 * their links, fills in user names, display names and icons, and shows up to fifteen of the newest
 * documents. SearchDocuments rebuilds DisplayDocumentFiles from the whole loaded document table
 * and reapplies the active sort through SortDocuments, which also sets the grid's sort indicator.
 * The document manager is created only after the first load, so preview and view requests do
 * nothing until it exists.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data.Converters;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Galteza.Data.Tables;
using WahooORM;
using WpfMessageBox = CogUiFramework.CogUiBase.WpfMessageBox;

namespace CogDocumentManager.Modules;

public partial class AttachExistingDocumentsViewModel : CogBaseWindowViewModel
{
    //Initialize Local Variables
    private IDocumentManager _fileManager;
    /// <summary>
    /// Set once in OnLoadedAsync and handed to every table, so all of them query through the same
    /// connection.
    /// </summary>
    private ISqlInterfaceCalls _wahooConnection;

    #region Public Properties

    //Observable Collection of Document File items
    [ObservableProperty] private ObservableCollection<DisplayDocumentItem> _displayDocumentFiles = [];

    //Observable WahooTable to display Document File table
    [ObservableProperty] private WahooTable<DisplayDocumentItem> _documentFileTable = [];

    //Observable WahooTable to store results to pass to the File Manager
    [ObservableProperty] private WahooTable<DocumentFile> _documentFileTableForFileManager = [];

    //Observable WahooTable to grab details from Document Links table for selected Documents
    [ObservableProperty] private WahooTable<DocumentLinks> _documentLinksTable = [];

    //Observable collection containing all users
    [ObservableProperty] private WahooTable<Users> _usersTable = [];

    //Observable property to track selection on details view.
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowDetails))]
    private DocumentFile? _selectedDocumentFile;

    /// <summary>
    /// Recomputed whenever SelectedDocumentFile changes, because the attribute on that field raises
    /// a change notice for this property as well.
    /// </summary>
    public bool ShowDetails => SelectedDocumentFile != null;

    //Bitmap Image property for preview display of selected Document File
    [ObservableProperty] private BitmapImage _selectedDocumentPreview = new();

    //Observable property to track if grid view is being used
    [ObservableProperty] private bool _isGridView = true;

    //Observable property to track the state of the view
    [ObservableProperty] private int _viewState = 1;

    //Observable property to track the current DateTime pattern
    [ObservableProperty] private string _dateTimePattern = "MM/dd/yyyy";

    //Observable collection of booleans to track sort options
    public ObservableCollection<bool> SortOptions { get; set; } =
        [
            false, //Sort by DisplayName
            false, //Sort by FileDate
            false, //Sort by EntryDate
            false  //Sort by FileSize
        ];
    
    //Observable property to track if result order is ascending
    [ObservableProperty] private bool _isSortAscending = true;

    //Observable property to track if filter menu should be visible
    [ObservableProperty] private bool _showFilterOptions;

    //Observable property to store the low date to search
    [ObservableProperty] private DateTime? _lowFilterDate;

    //Observable property to store the high date to search
    [ObservableProperty] private DateTime? _highFilterDate;

    //Observable property to store the keyword to search
    [ObservableProperty] private string? _ocrKeyword;

    //Observable property to store the user ID related to the uploading of files
    [ObservableProperty] private int? _enteredById;

    //Value passed when opening window
    private string? _soe;

    #endregion

    //Observable property to track if empty message should be shown
    [ObservableProperty]
    private bool _showEmptyMsg;

    //Observable property to track the entered search text
    [ObservableProperty] private string? _searchText;
    
    //Observable property to track if search criteria has been turned on
    [ObservableProperty] private bool _isSearchAll = true;
    /// <summary>
    /// These flags guard each other through the change handlers below and choose what the search
    /// matches.
    /// </summary>
    [ObservableProperty] private bool _isSearchDescription;
    [ObservableProperty] private bool _isSearchContent;
    
    #region Button Commands

    [RelayCommand]
    public void AttachExistingDocuments()
    {
        // If the view model is bound to any other window type, the command has no effect.
        if (WpfWindow is not AttachExistingDocumentsWindow window) return;

        // The selection is read from whichever control is showing, the grid or the list box, so
        // both views attach the same way.
        var selectedFiles = IsGridView
            ? window.DocumentsDataGrid.SelectedItems
            : window.MyListBox.SelectedItems;

        if (selectedFiles.Count <= 0)
        {
            WpfMessageBox.WpfMessageBox.Show(window, "No documents were selected to attach.",
                "Select documents to attach", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
            return;
        }

        // The selected items are copied into a new list on the window before the window closes
        // with a true result.
        window.SelectedDocs = new List<object>();
        foreach (object df in selectedFiles)
        {
            window.SelectedDocs.Add(df);
        }

        window.DialogResult = true;
        window.Close();
    }
    
    [RelayCommand]
    public void Cancel()
    {
        // As in AttachExistingDocuments, nothing happens unless the bound window is the expected
        // type.
        if (WpfWindow is not AttachExistingDocumentsWindow window) return;
        
        window.DialogResult = false;
        window.Close();
    }

    //Command to search for documents based on entered criteria
    [RelayCommand]
    private async Task SearchDocuments()
    {
        try
        {
            //Simulate delay so modal can display properly.
            await Task.Delay(1);

            // Filters the whole loaded table, not only the rows on screen. A missing bound becomes
            // MinValue or MaxValue, so it leaves that side open, and both bounds are inclusive.
            // For example, with only a low date set, every document filed on or after that day
            // passes. With no user chosen, documents from any user pass.
            var filteredDocs = DocumentFileTable.Rows.Where(wh =>
                wh.FileDate >= (LowFilterDate ?? DateTime.MinValue) &&
                wh.FileDate <= (HighFilterDate ?? DateTime.MaxValue) &&
                (!EnteredById.HasValue || wh.EnteredBy == EnteredById));

            if (string.IsNullOrEmpty(SearchText))
            {
                DisplayDocumentFiles = filteredDocs.ToObservableCollection();
            }
            else
            {
                // Matches the text anywhere in the scanned text and/or the description, per the
                // search criteria, ignoring case. A document with no such value never matches a
                // non-empty search.
                DisplayDocumentFiles = filteredDocs.Where(wh =>
                    ((IsSearchAll || IsSearchContent) && (wh.OcrResults?.Contains(SearchText, StringComparison.OrdinalIgnoreCase) ?? false)) ||
                    ((IsSearchAll || IsSearchDescription) && (wh.DisplayName?.Contains(SearchText, StringComparison.OrdinalIgnoreCase) ?? false))).ToObservableCollection();
            }
            
            // IndexOf returns the first true entry or -1. SortOptionSelected keeps at most one
            // entry true, so this finds the active sort option, if there is one.
            var sortOption = SortOptions.IndexOf(true);

            // Re-sorting is needed because DisplayDocumentFiles was just rebuilt in table order,
            // which loses any earlier sort.
            if (sortOption != -1)
            {
                SortDocuments(sortOption, IsSortAscending, true);
            }
        }
        catch (Exception ex)
        {
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "An error occurred while searching for documents. Please try again.",
                "Search Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, exception: ex);
        }
    }

    //Command to clear search field and refresh data table with default values
    [RelayCommand]
    private async Task ClearSearch()
    {
        // Setting IsSearchAll to true already turns the other two flags off through its change
        // handler, so the next two assignments change nothing but make the reset explicit.
        SearchText = string.Empty;
        IsSearchAll = true;
        IsSearchDescription = false;
        IsSearchContent = false;
        EnteredById = null;
        LowFilterDate = null;
        HighFilterDate = null;

        try
        {
            // Reloads from the database, which puts back the default list of up to fifteen newest
            // documents.
            await RefreshTablesAsync();
        }
        catch (Exception ex)
        {
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, 
                "An error occurred while refreshing the document list. Please try again.", 
                "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, exception: ex);
        }

        var dataGrid = (WpfWindow as AttachExistingDocumentsWindow)?.DocumentsDataGrid;
            
        // The grid's sort indicator is cleared so it doesn't mark a column that the fresh,
        // unsorted list no longer follows.
        dataGrid?.SortColumnDescriptions.Clear();
    }

    //Command to sort documents by selected field
    [RelayCommand]
    private void SortOptionSelected(string field)
    {
        try
        {
            // The command parameter is a string index into SortOptions, from 0 to 3. An index
            // outside that range makes the indexer below throw, and the catch reports it as a sort
            // error.
            var optionIndex = SafeConverters.SafeConvertStringToInt(field);

            // The binding has already set the clicked entry, so a chosen option (the active one
            // too) sorts now. An entry that is off clears the grid's sort indicator and leaves
            // DisplayDocumentFiles in its current order.
            if (!SortOptions[optionIndex])
            {
                var dataGrid = (WpfWindow as AttachExistingDocumentsWindow)?.DocumentsDataGrid;
                
                dataGrid?.SortColumnDescriptions.Clear();
            }
            else
                SortDocuments(optionIndex, IsSortAscending, true);

            // Turns every other option off after the sort, so at most one entry stays true. The
            // clicked entry keeps whatever value the binding gave it.
            for (var i = 0; i < SortOptions.Count; i++)
            {
                if (i != optionIndex)
                    SortOptions[i] = false;
            }
        }
        catch (Exception ex)
        {
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "An error occurred while sorting documents. Please try again.", "Sort Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, exception: ex);
        }
    }

    [RelayCommand]
    private void SortOrderSelected(string isAscending)
    {
        try
        {
            // With no active sort option, a change of direction does nothing.
            var sortOption = SortOptions.IndexOf(true);

            if (sortOption == -1)
                return;

            // The direction comes from the command argument rather than from IsSortAscending, and
            // the same active option is sorted again with it.
            SortDocuments(sortOption, SafeConverters.SafeConvertStringToBool(isAscending), true);
        }
        catch (Exception ex)
        {
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "An error occurred while sorting documents. Please try again.", "Sort Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, exception: ex);
        }
    }

    //Command to show or hide the filters pane
    [RelayCommand]
    private void ToggleFiltersPane()
    {
        ShowFilterOptions = !ShowFilterOptions;
    }

    //Command to view selected documents
    [RelayCommand]
    private async Task ViewSelectedDocuments()
    {
        // Null until OnLoadedAsync has finished, so viewing before the load completes does
        // nothing.
        if (_fileManager == null)
            return;

        ShowBusy("Loading Documents");

        if (WpfWindow is not AttachExistingDocumentsWindow window)
            return;

        var selectedFiles = IsGridView
            ? window.DocumentsDataGrid.SelectedItems
            : window.MyListBox.SelectedItems;

        if (selectedFiles.Count == 0)
        {
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "No Documents were selected to preview.", "Nothing To Preview",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None);
            HideBusy(true);
            return;
        }

        try
        {
            // Each selected item is cast to DocumentFile and opened one after another, in
            // selection order. If one fails, the catch ends the loop, so the rest are not opened.
            foreach (DocumentFile df in selectedFiles)
            {
                await _fileManager.DisplayPdfAsync(df.DocumentFileId);
            }
        }
        catch (Exception ex)
        {
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "An error occurred while loading documents for viewing. Please try again.", "Document View Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, exception: ex);
        }
        finally
        {
            // The busy indicator is hidden on both success and error.
            HideBusy(true);
        }
    }
    #endregion
    
    #region Local Functions

    //Function to only bind the master document that was selected on the list view
    partial void OnSelectedDocumentFileChanged(DocumentFile? value)
    {
        // Clearing the selection swaps in an empty image, so no stale preview stays on screen.
        if (value == null)
        {
            SelectedDocumentPreview = new BitmapImage();
            return;
        }

        try
        {
            // The load runs on the thread pool and is not awaited, so changing the selection
            // returns at once and the preview shows up when the load finishes.
            Task.Run(async () => await LoadPreviewImage(value).ConfigureAwait(false));
        }
        catch (Exception ex)
        {
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "An error occurred while loading the document preview.", 
                "Preview Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, exception: ex);
        }
    }

    //Function to turn off the other search criteria when searching all
    partial void OnIsSearchAllChanged(bool value)
    {
        if (value)
        {
            IsSearchContent = false;
            IsSearchDescription = false;
        }
    }

    //Function to turn off searching all when searching by description
    partial void OnIsSearchDescriptionChanged(bool value)
    {
        if (value)
            IsSearchAll = false;
    }

    //Function to turn off searching all when searching by content
    partial void OnIsSearchContentChanged(bool value)
    {
        if (value)
            IsSearchAll = false;
    }
    
    //Function to load document preview image from file manager
    private async Task LoadPreviewImage(DocumentFile docFile)
    {
        // Returns quietly when the document manager isn't created yet.
        if (_fileManager == null || docFile == null)
            return;

        DocumentManagerResults results = await _fileManager.LoadPreviewImageAsync(docFile.DocumentFileId);

        // A result with no image leaves the previous preview in place.
        if (results.PreviewImage != null)
            SelectedDocumentPreview = results.PreviewImage;
    }

    //Function to load users, documents and their links
    private async Task RefreshTablesAsync()
    {
        try
        {
            //Get Table Results.
            await UsersTable.PrepareWahooQueryAndReadResults("SELECT UserId, UserName FROM Users");
            
            // Loads only the documents whose Soe matches the value passed at open, newest entry
            // first. Single quotes in that value are doubled, so O'Neil is sent as O''Neil inside
            // the quoted literal.
            await DocumentFileTable
                .PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(DocumentFile)} WHERE Soe='{_soe?.Replace("'", "''")}' ORDER BY EntryDate DESC");
            
            // With no documents the IN list would be empty, so the links query and the
            // per-document setup are skipped.
            if (DocumentFileTable.Rows.Any())
            {
                List<int> docIds = [];

                foreach (var doc in DocumentFileTable.Rows)
                {
                    docIds.Add(doc.DocumentFileId);
                }
                
                // One query fetches the links for all loaded document ids, for example "IN
                // (4,9,12)", and the links are matched in memory below.
                await DocumentLinksTable
                    .PrepareWahooQueryAndReadResults(
                        $"SELECT DocumentFileId, LinkDescription, CategoryId FROM {nameof(DocumentLinks)} WHERE DocumentFileId IN ({string.Join(',', docIds)})");

                foreach (var doc in DocumentFileTable.Rows)
                {
                    // A document whose EnteredBy matches no loaded user gets a null UserName.
                    doc.UserName = UsersTable.Rows.FirstOrDefault(fd => fd.UserId == doc.EnteredBy)?.UserName;

                    // If a document has several link rows, only the first one read is used for its
                    // name and category.
                    var docMatch = DocumentLinksTable.Rows.FirstOrDefault(fd => fd.DocumentFileId == doc.DocumentFileId);

                    // Without a link description, the document is named by its entry date in
                    // month/day/year form.
                    doc.DisplayName = docMatch?.LinkDescription ?? doc.EntryDate.ToString("MM/dd/yyyy");

                    // A document with no link row takes the enum value 0.
                    var docMatchLink = (DocumentCategoryTypes)(docMatch?.CategoryId ?? 0);

                    switch (docMatchLink)
                    {
                        case DocumentCategoryTypes.Other:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentOtherIcon"];
                            break;
                        case DocumentCategoryTypes.Invoice:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentInvoiceIcon"];
                            break;
                        case DocumentCategoryTypes.Application1099:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["Document1099Icon"];
                            break;
                        case DocumentCategoryTypes.W9Form:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentW9Icon"];
                            break;
                        case DocumentCategoryTypes.Insurance:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentInsuranceIcon"];
                            break;
                        case DocumentCategoryTypes.I9Form:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentI9Icon"];
                            break;
                        case DocumentCategoryTypes.W4Form:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentW4Icon"];
                            break;
                        case DocumentCategoryTypes.Paystub:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentPaystubIcon"];
                            break;
                        case DocumentCategoryTypes.Reviews:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentReviewsIcon"];
                            break;
                        case DocumentCategoryTypes.IncidentReport:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentIncidentIcon"];
                            break;
                        case DocumentCategoryTypes.DriversLicense:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentDriverIcon"];
                            break;
                        case DocumentCategoryTypes.PhysicalExam:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentPhysicalIcon"];
                            break;
                        case DocumentCategoryTypes.Warranty:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentWarrantyIcon"];
                            break;
                        case DocumentCategoryTypes.Manual:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentManualIcon"];
                            break;
                        case DocumentCategoryTypes.Receipt:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentReceiptIcon"];
                            break;
                        case DocumentCategoryTypes.Photo:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentPhotoIcon"];
                            break;
                        case DocumentCategoryTypes.PurchaseOrder:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentPurchaseOrderIcon"];
                            break;
                        case DocumentCategoryTypes.W2:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentW2Icon"];
                            break;
                        case DocumentCategoryTypes.Statement:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentStatementIcon"];
                            break;
                        case DocumentCategoryTypes.VendorPayment:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentVendorPaymentIcon"];
                            break;
                        case DocumentCategoryTypes.Request:
                            doc.DocIcon = (DrawingImage)Application.Current.Resources["DocumentRequestIcon"];
                            break;
                        default:
                            // A category with no case throws here. The catch below then reports a
                            // load error, and the remaining documents and the display list are
                            // left as they were.
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            // Shows at most fifteen rows: 40 loaded rows show 15, and 7 show all 7. Because the
            // query sorts by entry date descending, these are the newest entries.
            var shownCount = DocumentFileTable.Rows.Count >= 15 ? 15 : DocumentFileTable.Rows.Count;

            DisplayDocumentFiles.Clear();
            for (var i = 0; i < shownCount; i++)
            {
                DisplayDocumentFiles.Add(DocumentFileTable.Rows[i]);
            }

            // The empty message is turned on here only when nothing could be shown.
            if (DisplayDocumentFiles.Count == 0)
                ShowEmptyMsg = true;
        }
        catch (Exception ex)
        {
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue loading document information. Please try again.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, exception: ex);
        }
    }

    //Function to sort loaded documents
    public void SortDocuments(int sortOption, bool isAscendingOrder, bool updateGrid)
    {
        // Stays null when sortOption matches no case, and then the grid's sort indicator is left
        // untouched.
        SortColumnDescription? sortDetails = null;

        try
        {
            if (isAscendingOrder)
            {
                // An index with no case in either switch leaves sortDetails null and the grid
                // sort untouched.
                switch (sortOption)
                {
                    case 0:
                        // Each case replaces DisplayDocumentFiles with a newly ordered collection
                        // instead of reordering it in place, so the bound view gets one property
                        // change.
                        DisplayDocumentFiles = DisplayDocumentFiles.OrderBy(ob => ob.DisplayName).ToObservableCollection();
                        sortDetails = new SortColumnDescription
                            { ColumnName = "DisplayName", SortDirection = ListSortDirection.Ascending };
                        break;
                    case 1:
                        DisplayDocumentFiles = DisplayDocumentFiles.OrderBy(ob => ob.FileDate).ToObservableCollection();
                        sortDetails = new SortColumnDescription
                            { ColumnName = "FileDate", SortDirection = ListSortDirection.Ascending };
                        break;
                    case 2:
                        DisplayDocumentFiles = DisplayDocumentFiles.OrderBy(ob => ob.EntryDate).ToObservableCollection();
                        sortDetails = new SortColumnDescription
                            { ColumnName = "EntryDate", SortDirection = ListSortDirection.Ascending };
                        break;
                    case 3:
                        // The list is ordered by the raw FileSize, while the grid indicator is set
                        // on the ConvertedFileSize column.
                        DisplayDocumentFiles = DisplayDocumentFiles.OrderBy(ob => ob.FileSize).ToObservableCollection();
                        sortDetails = new SortColumnDescription
                            { ColumnName = "ConvertedFileSize", SortDirection = ListSortDirection.Ascending };
                        break;
                }

                // Clearing before adding leaves a single sort description, so the grid marks only
                // one column as sorted.
                if (updateGrid && sortDetails != null)
                {
                    var dataGrid = (WpfWindow as AttachExistingDocumentsWindow)?.DocumentsDataGrid;
                    dataGrid?.SortColumnDescriptions.Clear();
                    dataGrid?.SortColumnDescriptions.Add(sortDetails);
                }

                // Ascending sorts end here, so the descending switch below runs only when
                // isAscendingOrder is false.
                return;
            }

            // Mirrors the ascending cases with descending order, using the same column names for
            // the grid indicator.
            switch (sortOption)
            {
                case 0:
                    DisplayDocumentFiles = DisplayDocumentFiles.OrderByDescending(ob => ob.DisplayName).ToObservableCollection();
                    sortDetails = new SortColumnDescription
                        { ColumnName = "DisplayName", SortDirection = ListSortDirection.Descending };
                    break;
                case 1:
                    DisplayDocumentFiles = DisplayDocumentFiles.OrderByDescending(ob => ob.FileDate).ToObservableCollection();
                    sortDetails = new SortColumnDescription
                        { ColumnName = "FileDate", SortDirection = ListSortDirection.Descending };
                    break;
                case 2:
                    DisplayDocumentFiles = DisplayDocumentFiles.OrderByDescending(ob => ob.EntryDate).ToObservableCollection();
                    sortDetails = new SortColumnDescription
                        { ColumnName = "EntryDate", SortDirection = ListSortDirection.Descending };
                    break;
                case 3:
                    DisplayDocumentFiles = DisplayDocumentFiles.OrderByDescending(ob => ob.FileSize).ToObservableCollection();
                    sortDetails = new SortColumnDescription
                        { ColumnName = "ConvertedFileSize", SortDirection = ListSortDirection.Descending };
                    break;
            }

            if (updateGrid && sortDetails != null)
            {
                var dataGrid = (WpfWindow as AttachExistingDocumentsWindow)?.DocumentsDataGrid;
                dataGrid?.SortColumnDescriptions.Clear();
                dataGrid?.SortColumnDescriptions.Add(sortDetails);
            }
        }
        catch (Exception ex)
        {
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "There was an issue sorting the documents. Please try again.", 
                "Sort Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, exception: ex);
        }
    }
    #endregion

    #region View Model Lifecycle

    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            // The passed value becomes the Soe filter for every later document query.
            _soe = passed?.ToString();
            DateTimePattern = "MM/dd/yyyy";
            _wahooConnection = await Galteza.Data.Common.StaticData.CreateWahooConnection();

            // Each table must have its connection before RefreshTablesAsync, which queries through
            // all three display-related tables.
            DocumentFileTable.PortalInterfaceCalls = _wahooConnection;
            DocumentFileTableForFileManager.PortalInterfaceCalls = _wahooConnection;
            DocumentLinksTable.PortalInterfaceCalls = _wahooConnection;
            UsersTable.PortalInterfaceCalls = _wahooConnection;

            await RefreshTablesAsync();

            // Created only after the first refresh. If anything above throws, it stays null, and
            // the view and preview paths keep returning early.
            _fileManager = IDocumentManager.GetDocumentManager(DocumentFileTableForFileManager);
        }
        catch (Exception ex)
        {
            WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to load attached documents.", "Load Error", 
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, exception: ex);
        }
    }

    #endregion
}
