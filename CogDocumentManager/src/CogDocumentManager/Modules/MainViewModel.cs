/*
 * Backs the document manager window: it reads document links, document files, users, vendors and
 * payroll files through WahooTable objects, and it attaches, detaches, adds, deletes and views PDF
 * documents for one record. OnLoadedAsync must run first, because it creates the database
 * connection, gives it and the user id to every table, builds the local file manager and fills the
 * first display list. Until then the file-manager commands return at once and the tables have no
 * connection. The record in scope is held in Soe, RefType, TableId, RefInt and DocLinkId. Most
 * commands write their change and then call LoadDocumentTables, which rebuilds the file list and
 * the header text for that record.
 */
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using WahooORM;
using Syncfusion.Pdf.Parsing;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;

namespace CogDocumentManager.Modules
{
    public partial class MainViewModel : CogUiFramework.CogUiBase.CogWindow.CogBaseWindowViewModel
    {
        /// <summary>
        /// The CommunityToolkit generator turns each [ObservableProperty] field into a public
        /// property that raises change notification. Changing SelectedSource also runs
        /// OnSelectedSourceChanged, which filters DisplayDocuments.
        /// </summary>
        [ObservableProperty] private int? _selectedSource;
        [ObservableProperty] private DocumentLinkForDisplay1 _selectedDocumentLink;
        [ObservableProperty] private DocumentFile _selectedDocument;
        [ObservableProperty] private int _refType;
        [ObservableProperty] private int? _categoryId;

        /// <summary>
        /// Holds the document files of the current record, and LoadDocumentTables refills it. The
        /// local file manager is built over this same table in OnLoadedAsync.
        /// </summary>
        [ObservableProperty] private WahooTable<DocumentFile> _documentFileTable;
        /// <summary>
        /// When false, AttachDocument writes no link and only reloads the tables.
        /// </summary>
        public bool OnRecord { get; set; }
        public string Soe { get; set; }
        /// <summary>
        /// Id of the record in scope. It goes into RefInt1 of new links and is one of the match
        /// keys in DetachDocument.
        /// </summary>
        public int RefInt { get; set; }
        /// <summary>
        /// Key used by LoadDocumentTables to find the vendor (VendFileId) or the posting
        /// (DocumentLink) that heads the window.
        /// </summary>
        public int DocLinkId { get; set; }
        [ObservableProperty] private string _descriptionString;
        [ObservableProperty] private string _passwordString;
        [ObservableProperty] private string _detailsString;
        [ObservableProperty] private string _templateSelector;
        [ObservableProperty] private bool _showDetails;

        /// <summary>
        /// All link rows read so far. Its rows are the source for DisplayDocuments, for the
        /// duplicate check in AttachDocument and for the link lookups in detach and delete.
        /// </summary>
        [ObservableProperty] private WahooTable<DocumentLinkForDisplay1> _documentLinkTable;
        [ObservableProperty] private WahooTable<Users> _userTable;
        /// <summary>
        /// Chooses the branch in LoadDocumentTables and is written as RefType1 when AddFromFolder
        /// creates a link. AttachDocument uses the int RefType instead.
        /// </summary>
        public TabletoUse TableId { get; set; }
        [ObservableProperty] private SynchronizedObservableCollection<DocumentFile> _mySelectedFiles;
        [ObservableProperty]
        private ObservableCollection<DocumentLinkForDisplay1> _displayDocuments = new();
        [ObservableProperty] private Entity _selectedEntity;
        [ObservableProperty]
        private ObservableCollection<Entity> _entityList = new();
        [ObservableProperty] private bool _onEdit;
        private WahooTable<PrFile> _prFileTable;

        private WahooTable<VendFile> _vendFileTable;
        /// <summary>
        /// Starts as a placeholder connection. OnLoadedAsync replaces it, and the vendor and post
        /// tables built in LoadDocumentTables use whichever connection is current at that moment.
        /// </summary>
        private ISqlInterfaceCalls _wahooConnection = new DirectSqlCalls(string.Empty);


        /// <summary>
        /// Offset in pixels for a child window. It is set at the end of OnLoadedAsync and read by
        /// OpenScanWindow.
        /// </summary>
        private double headerheight;


        private List<AttachedDocumentsInstance> _instanceList = new();
        private IDocumentManager _localFileManager;

        [ObservableProperty] private string _displayString;
        public MainViewModel()
        {
            // The tables are created without a connection. OnLoadedAsync sets PortalInterfaceCalls
            // and UserId on each one before any query runs.
            DocumentLinkTable = new WahooTable<DocumentLinkForDisplay1>();
            DocumentFileTable = new WahooTable<DocumentFile>();
            _vendFileTable = new WahooTable<VendFile>();
            _prFileTable = new WahooTable<PrFile>();
            UserTable = new WahooTable<Users>();
            Soe = string.Empty;
            // Name of the view template the view picks by this string.
            TemplateSelector = "MyDocViewTemplate";
        }

        #region RELAY COMMANDS
        /// <summary>
        /// Reloads DocumentLinkTable, joining each link to its file's entry date, description and
        /// OCR results. The WHERE clause follows the source filter, and any other value reads every
        /// link.
        /// </summary>
        [RelayCommand]
        public async Task LoadDocumentLinks()
        {
            var query = "SELECT DL.*, DF.EntryDate, DF.[Description], DF.OcrResults FROM DocumentLinks AS DL JOIN DocumentFile AS DF ON DL.DocumentFileId = DF.DocumentFileId";
            string whereQuery = string.Empty;
            switch (SelectedSource)
            {
                case 5:
                    // Source 5 keeps AP links from GL postings plus vendor-file links. The enum
                    // values are cast to byte and written into the SQL as numbers.
                    whereQuery = $" WHERE (DL.RefType={(byte)TabletoUse.GlPost} AND DL.Soe='AP') OR DL.RefType={(byte)TabletoUse.VendFile}";
                    break;
                case 6:
                    whereQuery = $" WHERE DL.RefType={(byte)TabletoUse.GlTrans}";
                    break;
            }

            query = $"{query}{whereQuery}";
            await DocumentLinkTable.PrepareWahooQueryAndReadResults(query);
        }

        [RelayCommand]
        public async Task UnlockAsync()
        {
            // With no selection the command does nothing.
            if (SelectedDocument == null) return;

            // Clears the document's lock and saves it.
            SelectedDocument.LockStatus = 0;
            await DocumentFileTable.UpdateAsync(SelectedDocument);
        }
        [RelayCommand]
        public async Task EditAsync(object selectedItem)
        {
            // Only a DocumentFile argument starts editing. Setting OnEdit switches the view into
            // edit mode.
            if (selectedItem is not DocumentFile document)
                return;
            SelectedDocument = document;   
            OnEdit = true;
            await Task.Delay(1);
        }
        [RelayCommand]
        public async Task ReturnAsync(object saveParameter)
        {
            // The parameter is a string flag. A non-string returns at once and leaves OnEdit
            // unchanged.
            if (saveParameter is not String s )
                return;
            OnEdit = false;
            // The text "False" under a case-sensitive comparison cancels without saving. Any other
            // string writes SelectedDocument back through the table.
            if (s.Equals("False", StringComparison.CurrentCulture)) return;

            if (SelectedDocument != null)
                await DocumentFileTable.UpdateAsync(SelectedDocument);
        }

        [RelayCommand]
        public async Task AddFromFolder()
        {
            // Stays inert until OnLoadedAsync has built the file manager.
            if (_localFileManager == null)
                return;

            // Limits the picker to PDF files. Only the file's full path is passed on to the file
            // manager.
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                Filter = "pdf files (*.pdf)|*.pdf",
                FilterIndex = 2
            };
            if (fileDialog.ShowDialog() != true)
                return;

            var sourceFilePath = fileDialog.FileName;
            var destinationFileName = fileDialog.SafeFileName;

            if (string.IsNullOrEmpty(sourceFilePath) || string.IsNullOrEmpty(destinationFileName))
            {
                MessageBox.Show("No document was selected.", "Existing Document Could Not Be Added", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            var enteredBy = StaticData.GaltezaUserId;
            var description = string.Empty;
            // The file manager stores the file and returns its new id. A FileId of -1 means
            // nothing was stored, and no link is then written.
            DocumentManagerResults results = await _localFileManager.AddDocumentManagerFileAsync(sourceFilePath, enteredBy, DescriptionString, description, null, soe: Soe);



            int id = results.FileId;
            if (id != -1)
            {
                // There is a file, go ahead and add the link
                var docLink = DocumentLinkTable.NewRow();
                docLink.Soe = Soe;
                docLink.RefType1 = (byte?)TableId;
                docLink.RefInt1 = RefInt;
                docLink.DocumentFileId = id;
                docLink.CategoryId = CategoryId;

                await DocumentLinkTable.UpdateAsync();

                // Tells the user the stored name, which is the new id plus the source extension,
                // for example 42 and ".pdf" give "42.pdf".
                MessageBox.Show($"Document successfully stored as {id}{Path.GetExtension(sourceFilePath)}.", "Existing Document Stored", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // Reloads the tables whether or not a file was stored.
            await LoadDocumentTables();

        }
        [RelayCommand]
        public async Task AttachDocument()
        {
            if (SelectedDocument == null)
            {
                MessageBox.Show("No document was selected.", "No Document Selected To Attach", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The duplicate test compares only the file id against every loaded link row, so any
            // existing link to the same file blocks the attach.
            if (DocumentLinkTable.Rows.FirstOrDefault(fd => fd.DocumentFileId == SelectedDocument.DocumentFileId) != null)
            {
                MessageBox.Show(" The selected document is already attached to the record. Unable to attach.", "Document Already Attached", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (OnRecord)
            {
                var docLink = DocumentLinkTable.NewRow();
                docLink.Soe = Soe;
                // Uses the int RefType property, narrowed to byte, as the link's reference type.
                docLink.RefType1 = (byte?)RefType;
                docLink.RefInt1 = RefInt;
                docLink.DocumentFileId = SelectedDocument.DocumentFileId;
                docLink.CategoryId = CategoryId;

                await DocumentLinkTable.UpdateAsync();
            }

            await LoadDocumentTables();
        }
        [RelayCommand]
        public async Task DetachDocument()
        {
            if (SelectedDocument == null)
            {
                MessageBox.Show("No document was selected.", "No Document Selected To Detach", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A link matches only when the file id, Soe (ignoring case), RefInt and reference type
            // all agree with the current record. Only the first match is removed.
            DocumentLinkForDisplay1? docLink = DocumentLinkTable.Rows.FirstOrDefault(dl => dl.DocumentFileId == SelectedDocument.DocumentFileId && string.Equals(dl.Soe, Soe, StringComparison.OrdinalIgnoreCase) && dl.RefInt1 == RefInt && GetIntRefType(dl.RefType1) == RefType);
            if (docLink != null)
            {
                DocumentLinkTable.DeleteRow(docLink);
                await DocumentLinkTable.UpdateAsync();
            }

            await LoadDocumentTables();
        }

        [RelayCommand]
        public async Task DeleteDocument(object selectedItems)
        {
            if (selectedItems == null || _localFileManager == null)
                return;

            // The view passes its multi-selection as an IList, and every element is cast to
            // DocumentFile.
            var documentsToDelete = ((System.Collections.IList)selectedItems)?.Cast<DocumentFile>().ToList();
            if (documentsToDelete?.Count <= 0)
            {
                MessageBox.Show("No document was selected.", "No Document Selected To Delete", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Only the first selected document is handed to the file manager. Its id is saved
            // before the delete call so that the matching links can be found afterwards.
            SelectedDocument = documentsToDelete![0];
            var documentFileId = SelectedDocument.DocumentFileId;

            DocumentManagerResults results = await _localFileManager.DeleteDocumentManagerFileAsync(SelectedDocument.DocumentFileId);
            if (!results.FileDeleted)
            {
                MessageBox.Show("The selected documents could not be deleted.", "Document Could Not Be Deleted", MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }
            else
            {
                MessageBox.Show("The selected documents was deleted.", "Selected Documents Deleted", MessageBoxButton.OK, MessageBoxImage.Information);

                // After the file is removed, every loaded link to that file id is deleted and the
                // table is saved, so no link is left pointing at a missing file.
                var documentLinksToDelete = DocumentLinkTable.Rows.Where(ln => ln.DocumentFileId == documentFileId).ToList();
                if (documentLinksToDelete?.Any() == true)
                    DocumentLinkTable.DeleteRows(documentLinksToDelete);

                await DocumentLinkTable.UpdateAsync();
            }

            await LoadDocumentTables();
        }
        [RelayCommand]
        public async Task ViewDocument(object selectedItems)
        {
            if (selectedItems == null || _localFileManager == null)
                return;

            // Accepts either a single DocumentFile or a list from a multi-select. From a list, the
            // first item is the one shown.
            if (selectedItems is DocumentFile)
                SelectedDocument = selectedItems as DocumentFile;
            else
            {
                var documentsToView = ((System.Collections.IList)selectedItems)?.Cast<DocumentFile>().ToList();
                if (documentsToView?.Count <= 0)
                {
                    MessageBox.Show("No document was selected.", "No Document Selected To View", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                SelectedDocument = documentsToView![0];
            }

            if (SelectedDocument == null) return;

            // The file manager loads the stored PDF by id. A null LoadedDocument means the file
            // was not found.
            DocumentManagerResults results = await _localFileManager.LoadDocumentManagerFileAsync(SelectedDocument.DocumentFileId);
            PdfLoadedDocument? document = results.LoadedDocument;
            if (document == null)
            {
                MessageBox.Show("The selected document could not be found.", "Document Could Not Be Found", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The PDF is written under a random name in the local temp folder and then closed, and
            // the viewer opens that copy. The original file name is passed along for display.
            var fileName = $"{Path.GetFileNameWithoutExtension(Path.GetRandomFileName())}.pdf";
            var filePath = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, fileName);
            document.Save(filePath);
            document.Close();
            new StartCogPdfViewer(filePath, WpfWindow, SelectedDocument.OriginalFilename).DisplayPdf();
        }
        [RelayCommand]
        public async Task OpenScanWindow()
        {
            // The count runs through modulo 5 and then an increment, so here the child window is
            // offset by one header height from this window.
            int cnt = 0;
            var windowData = new DocumentDataForIpc();
            // The record this window is showing.
            windowData.RefType1 = (byte?)RefType;
            windowData.RefInt1 = RefInt;
            windowData.Soe = Soe;
            cnt %= 5;
            cnt++;
            // Window position is read on the UI thread through the dispatcher, because the command
            // may continue on another thread after an await.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                windowData.top = WpfWindow.Top;
                windowData.left = WpfWindow.Left;
            });

            windowData.top = headerheight * cnt + windowData.top;
            windowData.left = headerheight * cnt + windowData.left;
            // The attached-documents window gets the record keys and its position in
            // DocumentDataForIpc and is opened from a background task.
            await Task.Run(() =>
            {
                GaltezaWindowService.CogShowWindow<AttachedDocumentsWindow>(WpfWindow, windowData);
            });
        }
        [RelayCommand]
        public async Task LoadDocumentTables()
        {


            try
            {
                // Each reload starts with an empty selection and the details panel collapsed.
                MySelectedFiles = new SynchronizedObservableCollection<DocumentFile>();
                DetailsString = "Show Details";
                ShowDetails = false;
                switch (TableId)
                {
                    case TabletoUse.VendFile:
                        var vendtable = new WahooTable<VendFile>(_wahooConnection);
                        // Reads the vendor whose VendFileId equals DocLinkId. If none exists the
                        // method returns, and the user-name pass at the end is skipped.
                        await vendtable.PrepareWahooQueryAndReadResults($"Select VndCode,VndName,VendFileId from {nameof(VendFile)} where VendFileId={DocLinkId}");
                        if (!vendtable.Rows.Any())
                            return;

                        var vend = vendtable.Rows[0];
                        // Vendor documents are filed under the AP source code.
                        Soe = TransDataType.AP.ToString();
                        DisplayString = $"Source: Vendor => Vendor Code: " + vend.VndCode + $" Vendor Name: " + vend.VndName;
                        // Vendor links are chosen only by refint equal to the vendor id, with no
                        // check on reference type.
                        await DocumentLinkTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(DocumentLinks)} where refint={vend.VendFileId}");

                        if (DocumentLinkTable.Rows.Any())
                        {
                            var fileIdList = "";
                            // The id list grows by one id on each pass and the file query runs
                            // again each time. For links to files 7 and 9, the reads are "in (7)"
                            // and then "in (7,9)", so the last read holds every linked file.
                            foreach (var link in DocumentLinkTable.Rows)
                            {
                                if (!string.IsNullOrEmpty(fileIdList))
                                    fileIdList = fileIdList + ",";
                                fileIdList = fileIdList + $"{link.DocumentFileId}";
                                var query = $"SELECT * FROM DocumentFile";
                                if (!string.IsNullOrEmpty(fileIdList))
                                    query = query + " where documentfileid in (" + fileIdList + ")";
                                else query = query + " where documentfileid=-1";

                                await DocumentFileTable.PrepareWahooQueryAndReadResults(query);


                            }

                        }

                        break;
                    case TabletoUse.GlPost:
                        var posttable = new WahooTable<Post>(_wahooConnection);
                        // Reads the GL posting whose DocumentLink equals DocLinkId. The header
                        // text is then built from the SOE code of the first row.
                        await posttable.PrepareWahooQueryAndReadResults($"Select SOE,InvoiceNbr,Amount,InvoiceDate,EffDate,VendorCode" +
                                                                        $",EmpNbr,InvCode,VendorCode,CustomerCode,PONbr,PODate" +
                                                                        $",WONbr,WOLineNbr,DocumentLink,CheckNbr from {nameof(Post)} where DocumentLink={DocLinkId}");
                        if (posttable.Rows.Any())
                        {
                            var gl = posttable.Rows[0];
                            // The posting's SOE becomes the window's Soe, so links attached
                            // afterwards carry the same source code.
                            Soe = gl.SOE;
                            switch (gl.SOE)
                            {
                                case "AP":
                                    DisplayString = $"Source: AP";
                                    if (!string.IsNullOrEmpty(gl.VendorCode))
                                        DisplayString = DisplayString + $" => Vendor Code: " + gl.VendorCode;
                                    // For AP, the invoice part is added only when an invoice
                                    // number exists. It adds the effective date and the amount
                                    // formatted as currency.
                                    if (!string.IsNullOrEmpty(gl.InvoiceNbr))
                                        DisplayString = DisplayString + $" => Invoice Information: {gl.InvoiceNbr}  Effective Date: {gl.EffDate.ToShortDateString()}  Invoice Amount: {gl.Amount:C2}";
                                    break;
                                case "PR":
                                    DisplayString = $"Source: PR";
                                    if (!string.IsNullOrEmpty(gl.EmpNbr))
                                        DisplayString = DisplayString + " => Employee Number: " + gl.EmpNbr;

                                    // PR always shows the effective date and the amount. The
                                    // employee number is added only when present.
                                    DisplayString = DisplayString + $" Effective Date: {gl.EffDate.ToShortDateString()} Amount: {gl.Amount:C2}";
                                    break;
                                case "INV":
                                    DisplayString = $"Source: INV";
                                    if (!string.IsNullOrEmpty(gl.InvCode))
                                        DisplayString = DisplayString + " => Inventory Code: " + gl.InvCode;
                                    DisplayString = DisplayString + $"  => Additional Information: Type: {gl.InvenType} Effective Date: {gl.EffDate.ToShortDateString()} Amount: {gl.Amount:C2}";
                                    if (!string.IsNullOrEmpty(gl.PONbr))
                                        DisplayString = DisplayString + $" PO Number: {gl.PONbr} PO Date {gl.PODate.ToString()}";
                                    // Work order number and line are added only when greater than
                                    // zero.
                                    if (gl.WONbr > 0)
                                        DisplayString = DisplayString + $" Work Order Number: {gl.WONbr}";
                                    if (gl.WOLineNbr > 0)
                                        DisplayString = DisplayString + $" Work Order Line: {gl.WOLineNbr}";
                                    break;
                                case "ARI":
                                    DisplayString = $"Source: ARI";
                                    if (!string.IsNullOrEmpty(gl.CustomerCode))
                                        DisplayString = DisplayString + $" => Customer Code: " + gl.CustomerCode;
                                    if (!string.IsNullOrEmpty(gl.InvoiceNbr))
                                        DisplayString = DisplayString + $" => Invoice Number: " + gl.InvoiceNbr;
                                    // ARI always appends the invoice block, even when the invoice
                                    // number part was added above.
                                    DisplayString = DisplayString + $"  => Invoice Information: Number: {gl.InvoiceNbr} Effective Date: {gl.EffDate.ToShortDateString()} Amount: {gl.Amount:C2}";
                                    if (!string.IsNullOrEmpty(gl.JobTypeCode))
                                        DisplayString = DisplayString + " Job Code: " + gl.JobTypeCode;

                                    break;
                                case "ARP":
                                    DisplayString = $"Source: ARP";
                                    if (!string.IsNullOrEmpty(gl.CustomerCode))
                                        DisplayString = DisplayString + $" => Customer Code: " + gl.CustomerCode;
                                    if (!string.IsNullOrEmpty(gl.InvoiceNbr))
                                        DisplayString = DisplayString + $" => Invoice Number: " + gl.InvoiceNbr;
                                    // ARP builds its text like ARI and can also add a check
                                    // number.
                                    DisplayString = DisplayString + $"  => Invoice Information: Number: {gl.InvoiceNbr} Effective Date: {gl.EffDate.ToShortDateString()} Amount: {gl.Amount:C2}";
                                    if (!string.IsNullOrEmpty(gl.CheckNbr))
                                        DisplayString = DisplayString + " Check Number: " + gl.CheckNbr;
                                    if (!string.IsNullOrEmpty(gl.JobTypeCode))
                                        DisplayString = DisplayString + " Job Code: " + gl.JobTypeCode;
                                    break;
                            }

                        }

                        break;

                    // An enum value outside the listed cases throws. The catch below shows the
                    // exception message instead of crashing.
                    default:
                        throw new ArgumentOutOfRangeException();
                    // These sources change no tables and no header text here. DocumentFileTable
                    // keeps its earlier rows, and those still get user names below.
                    case TabletoUse.None:
                    case TabletoUse.GlTrans:
                    case TabletoUse.PrFile:
                    case TabletoUse.Inventor:
                    case TabletoUse.Equipmen:
                    case TabletoUse.Customer:
                        break;
                }

                // Reads every user again, then copies each file's user name from the user whose id
                // equals EnteredBy. Files without a match keep their current name.
                await UserTable.PrepareWahooQueryAndReadResults($"Select * from Users");
                foreach (var doc in DocumentFileTable.Rows)
                {
                    var user = UserTable.Rows.FirstOrDefault(fd => fd.UserId == doc.EnteredBy);
                    if (user != null)
                        doc.UserName = user.UserName;
                }

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }


        }




        #endregion

        #region OVERRIDE METHODS

        /// <summary>
        /// Runs when the window loads. Without a root path it warns and returns, and every table
        /// stays without a connection.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                if (string.IsNullOrEmpty(DocManagerData.DocManagementRootPath))
                {
                    WpfMessageBox.Show(WpfWindow, "No document management path set. Please set the root path to continue", "Missing Root Path");
                    return;
                }

                // The connection has to exist and be given to each table before the reads below.
                // The file manager is built over DocumentFileTable, so its file operations use
                // that table.
                _wahooConnection = await StaticData.CreateWahooConnection();
                DocumentLinkTable.PortalInterfaceCalls = _wahooConnection;
                DocumentFileTable.PortalInterfaceCalls = _wahooConnection;
                UserTable.PortalInterfaceCalls = _wahooConnection;
                _prFileTable.PortalInterfaceCalls = _wahooConnection;
                _vendFileTable.PortalInterfaceCalls = _wahooConnection;
                DocumentLinkTable.UserId = StaticData.GaltezaUserId;
                DocumentFileTable.UserId = StaticData.GaltezaUserId;
                _prFileTable.UserId = StaticData.GaltezaUserId;
                _vendFileTable.UserId = StaticData.GaltezaUserId;
                UserTable.UserId = StaticData.GaltezaUserId;
                _localFileManager = IDocumentManager.GetDocumentManager(DocumentFileTable);

               
                await UserTable.PrepareWahooQueryAndReadResults("SELECT UserId, UserName FROM Users");
                await _prFileTable.PrepareWahooQueryAndReadResults("SELECT EmpNbr, LastName, FirstName, PrFileId FROM PrFile");
                await _vendFileTable.PrepareWahooQueryAndReadResults("SELECT VndCode, VndName, VendFileId FROM VendFile");
                // This first read of links also brings in EnteredBy from the joined file, so each
                // link can show the name of the user who entered it.
                await DocumentLinkTable.PrepareWahooQueryAndReadResults("SELECT DL.*, DF.EnteredBy, DF.EntryDate, DF.[Description], DF.OcrResults FROM DocumentLinks AS DL JOIN DocumentFile AS DF ON DL.DocumentFileId = DF.DocumentFileId");


                // Add in user names for display
                foreach (var link in DocumentLinkTable.Rows)
                {
                    link.UserName = (UserTable.Rows.FirstOrDefault(fd => fd.UserId == link.EnteredBy))?.UserName;
                }

                // At most 25 links are shown at first. With 40 rows maxCount is 25, and with 10
                // rows it is 10.
                var maxCount = DocumentLinkTable.Rows.Count >= 25 ? 25 : DocumentLinkTable.Rows.Count;
                DisplayDocuments.Clear();

                for (var i = 0; i < maxCount; i++)
                {
                    DisplayDocuments.Add(DocumentLinkTable.Rows[i]);
                }

                // The offset is the window height plus 10 minus the main grid's rendered height.
                // For example, 600 + 10 - 560 = 50. It assumes the window is a MainWindow.
                headerheight = (WpfWindow.Height + 10) - ((MainWindow)WpfWindow).Maingrid.RenderSize.Height;
            }
            catch (Exception e)
            {
                WpfMessageBox.Show(WpfWindow, $"Unable to load Document Manager.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, e);
            }

        }

        #endregion
        /// <summary>
        /// Widens the byte reference type to int? so it can be compared with the int RefType. A
        /// null stays null and never equals RefType.
        /// </summary>
        private static int? GetIntRefType(byte? refType)
        {
            return refType;
        }
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        partial void OnSelectedSourceChanged(int? value)
        {
            EntityList.Clear();
            IEnumerable<DocumentLinkForDisplay1>? dList = null;

            switch (value)
            {
                // Source 1 and any value not listed leave dList null, so DisplayDocuments keeps
                // its current contents.
                case 1:
                    break;
                case 2:
                    dList = DocumentLinkTable.Rows.Where(wh => (int?)wh.RefType1 == (int)TabletoUse.PrFile);
                    break;
                case 3:
                    dList = DocumentLinkTable.Rows.Where(wh => (int?)wh.RefType1 == (int)TabletoUse.Equipmen);
                    break;
                case 4:
                    // The && binds tighter than ||: INV postings from the GL, or any Inventor
                    // link.
                    dList = DocumentLinkTable.Rows.Where(wh => (int?)wh.RefType1 == (int)TabletoUse.GlPost && wh.Soe.Equals("INV", StringComparison.OrdinalIgnoreCase) ||
                     (int?)wh.RefType1 == (int)TabletoUse.Inventor);
                    break;
                case 5:
                    dList = DocumentLinkTable.Rows.Where(wh => (int?)wh.RefType1 == (int)TabletoUse.GlPost && wh.Soe.Equals("AP", StringComparison.OrdinalIgnoreCase) ||
                     (int?)wh.RefType1 == (int)TabletoUse.VendFile);
                    // The vendor source lists every loaded vendor by name as an entity to choose.
                    foreach (var vendor in _vendFileTable.Rows)
                        EntityList.Add(new Entity { Name = vendor.VndName, Id = vendor.VendFileId });
                    break;
                case 6:
                    // Source 6 filters GlTrans links, but its entity list is filled from payroll
                    // files, shown by full name with employee number.
                    dList = DocumentLinkTable.Rows.Where(wh => (int?)wh.RefType1 == (int)TabletoUse.GlTrans);
                    foreach (var prfile in _prFileTable.Rows)
                        EntityList.Add(new Entity { Name = prfile.FullNameWithEmpNbr, Id = prfile.PrFileId });
                    break;
            }

            if (dList != null)
            {
                // The display list is replaced only when a filter was chosen. An empty match
                // clears it.
                DisplayDocuments.Clear();
                foreach (var link in dList)
                {
                    DisplayDocuments.Add(link);
                }
            }


        }
    }

}
