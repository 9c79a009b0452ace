/*
 * Runs a window that lists the PDF documents linked to one business record and lets the user add,
 * view, sort, re-categorize and delete those links. OnLoadedAsync turns the passed
 * DocumentDataForIpc into SelectedRecord, picks the allowed categories and opens the database
 * connection. It then calls RefreshTablesAsync, which loads the record's own links plus related
 * links. It creates _fileManager last, so the file commands do nothing until loading has finished.
 * Every add path (file dialog, drag and drop, existing documents, scanner) only fills
 * DocumentsToAddList and sets IsSettingCategory. The user then picks categories and dates, and
 * SaveAddedFiles uploads or links the files and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.Help;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using NAPS2.Images;
using NAPS2.Images.Wpf;
using NAPS2.Scan;
using NAPS2.Scan.Exceptions;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Common;
using Galteza.Data.Converters;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Shared;
using WahooORM;

namespace CogDocumentManager.Modules
{
    /// <inheritdoc />
    public partial class AttachedDocumentsViewModel : CogBaseWindowViewModel
    {
        #region ObservableProperties

        /// <summary>
        /// The record whose documents are shown, built field by field in OnLoadedAsync. While it is
        /// null, the add, save, scan and refresh methods return without doing anything. Its Soe and
        /// its primary and secondary reference pairs decide which DocumentLinks rows
        /// RefreshTablesAsync reads and what SaveAddedFiles writes into new links.
        /// </summary>
        [ObservableProperty]
        private AssociatedRecord? _selectedRecord;

        /// <summary>
        /// Changing this runs OnSelectedDocumentLinkChanged, which loads the OCR text and preview
        /// for the new link. NotifyPropertyChangedFor makes bindings on ShowDetails re-read it,
        /// because that property is computed from this one.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ShowDetails))]
        private DisplayDocumentLink? _selectedDocumentLink;

        /// <summary>
        /// Replaced with an empty BitmapImage when the selection is cleared. LoadPreviewImage
        /// overwrites it only when the file manager returns an image.
        /// </summary>
        [ObservableProperty]
        private BitmapImage _selectedDocumentPreview = new BitmapImage();

        [ObservableProperty]
        private int _viewState = 1; // 0 = Grid, 1 = List

        /// <summary>
        /// Decides which control ViewDocumentsAsync reads its selection from: true means
        /// DocumentsDatagrid, false means DocumentsListBox.
        /// </summary>
        [ObservableProperty]
        private bool _isGridView;

        /// <summary>
        /// Direction used by SortOptionSelected and by the re-sort after each refresh.
        /// SortOrderSelected takes its direction from its own argument instead of reading this
        /// value.
        /// </summary>
        [ObservableProperty]
        private bool _isSortAscending = true;

        /// <summary>
        /// Cleared only in the Customer and CRJ branches of OnLoadedAsync. Every other record type
        /// keeps the default of true.
        /// </summary>
        [ObservableProperty]
        private bool _showSoeBorder = true;

        [ObservableProperty]
        private bool _showEdit;

        /// <summary>
        /// Set to true only in the Transaction branch of OnLoadedAsync.
        /// </summary>
        [ObservableProperty]
        private bool _isTransaction;

        /// <summary>
        /// True while the entries in DocumentsToAddList wait for the user to choose a category and
        /// date. Every add path sets it, and only a completed save or CancelAddedFiles clears it.
        /// OnIsSettingCategoryChanged switches the window's help topic when it changes.
        /// </summary>
        [ObservableProperty]
        private bool _isSettingCategory;

        /// <summary>
        /// Shown during a scan. DoScanAsync sets it to page 1 and Controller_PageProgress updates
        /// it for each page. ScanAsync empties it once the progress window closes.
        /// </summary>
        [ObservableProperty]
        private string _progressMsg = string.Empty;

        /// <summary>
        /// Copied from the passed load data. RefreshTablesAsync uses it to set CanEdit on every
        /// link that is not a secondary document.
        /// </summary>
        [ObservableProperty]
        private bool _userCanEdit;

        /// <summary>
        /// Copied from the passed load data. It lets a user delete any link and its file, not just
        /// the recent ones they entered themselves (see RefreshTablesAsync and
        /// DeleteDocumentLinkAsync).
        /// </summary>
        [ObservableProperty]
        private bool _userCanDelete;

        /// <summary>
        /// Scan progress as a percentage from 0 to 100, set by Controller_PageProgress from the
        /// scanner's fractional progress.
        /// </summary>
        [ObservableProperty]
        private double _progress;

        /// <summary>
        /// Handed to IDocumentManager.GetDocumentManager at the end of loading.
        /// DeleteDocumentLinkAsync also reuses it to read the owner and entry date of a file whose
        /// last link was just removed.
        /// </summary>
        [ObservableProperty]
        private WahooTable<DocumentFile> _documentFileTableForFileManager = new WahooTable<DocumentFile>();

        /// <summary>
        /// Categories the user may assign, replaced for each record type in OnLoadedAsync. The scan
        /// window and the properties dialog receive this same collection.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<DocumentCategoryTypes> _categoryList = new ObservableCollection<DocumentCategoryTypes>();

        /// <summary>
        /// Pending files waiting for a category and date. Each add path clears it before filling
        /// it, so a save only ever handles the latest batch.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<DocumentToAdd> _documentsToAddList = new ObservableCollection<DocumentToAdd>();

        #endregion

        /// <summary>
        /// Holds the record's own links, followed by the related links that RefreshTablesAsync
        /// appends. SaveAddedFiles adds new rows through NewRow, and DeleteDocumentLinkAsync
        /// removes rows; UpdateAsync then writes those changes.
        /// </summary>
        public WahooTable<DisplayDocumentLink> DocumentLinksTable { get; set; } = new WahooTable<DisplayDocumentLink>();
        /// <summary>
        /// Replaced on each refresh with the table returned by RelatedDocumentRepository. When the
        /// reference type matches none of the cases, the table from the previous refresh stays in
        /// place.
        /// </summary>
        public WahooTable<DisplayDocumentLink> SecondaryLinksTable { get; set; } = new WahooTable<DisplayDocumentLink>();
        /// <summary>
        /// One flag per sort choice. The index of the first true flag is the active sort: 0 sorts
        /// by description, 1 by category and 2 by link date. SortDocuments has no case for index 3.
        /// </summary>
        public ObservableCollection<bool> SortOptions { get; set; } = [false, false, false, false];

        #region Interfaces and private vars

        /// <summary>
        /// Stays null until the last steps of OnLoadedAsync. Until then, the commands that check it
        /// return at once.
        /// </summary>
        private IDocumentManager? _fileManager;
        /// <summary>
        /// The reference type passed in at load. RefreshTablesAsync uses it to choose between the
        /// Transaction query and the primary-pair query.
        /// </summary>
        private DocumentRefTypes? _passedRefType;
        /// <summary>
        /// The Post row found for a transaction record. Its Id, PONbr, Code and SOEControlNbr feed
        /// the related-document lookups in RefreshTablesAsync.
        /// </summary>
        private PostForDocManagement? _selectedPost;
        /// <summary>
        /// Filled only when no Post row matched. It then stands in for _selectedPost in the
        /// related-document lookups.
        /// </summary>
        private GlTransForDocManagement? _selectedGlTrans;
        /// <summary>
        /// Deserialized from AppSettings by LoadScanSettings. While it is null, ScanAsync opens the
        /// full scan window instead of scanning directly.
        /// </summary>
        private UserScannerSettings? _scanSettings;
        /// <summary>
        /// Set by DoScanAsync and passed as the description of each uploaded file. A completed save
        /// and CancelAddedFiles reset it to null.
        /// </summary>
        private string? _scanDocDescription;
        /// <summary>
        /// Category given to each new DocumentToAdd. OnLoadedAsync sets it per record type together
        /// with CategoryList.
        /// </summary>
        private DocumentCategoryTypes _defaultCategory;
        /// <summary>
        /// Replaced in OnLoadedAsync by the connection from StaticData.CreateWahooConnection, which
        /// is also given to the three tables. All SQL in this class runs through whatever this
        /// field holds at the time of the call.
        /// </summary>
        private ISqlInterfaceCalls _wahooConnection = new DirectSqlCalls(string.Empty);
        /// <summary>
        /// Reloaded on every refresh so that each link's LinkedBy user id can be shown as a user
        /// name.
        /// </summary>
        private readonly WahooTable<Users> _usersTable = new WahooTable<Users>();

        #endregion

        /// <summary>
        /// Read-only and derived from the selection. It is true exactly when a link is selected.
        /// </summary>
        public bool ShowDetails
        {
            get => SelectedDocumentLink != null;
        }

        public AttachedDocumentsViewModel()
        {
        }

        /// <inheritdoc />
        [RelayCommand]
        private void AddNewFile(int? parentId = null)
        {
            // Both guards make the command do nothing until OnLoadedAsync has built the record and
            // the file manager.
            if (_fileManager == null)
                return;
            if (SelectedRecord == null)
                return;
            // The dialog offers only PDF files and allows several files to be selected in one
            // pass.
            try
            {
                //get the files to be added
                OpenFileDialog fd = new OpenFileDialog
                {
                    Filter = "pdf files (*.pdf)|*.pdf",
                    FilterIndex = 2,
                    Multiselect = true
                };
                // ShowDialog returns bool?, so comparing with true treats both false and null as a
                // cancel.
                if (fd.ShowDialog() != true)
                {
                    //exit if user clicked cancel
                    return;
                }

                if (fd.FileNames.Length == 0)
                {
                    WpfMessageBox.Show("No document was selected.", "Document Could Not Be Added", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Each chosen path becomes a pending entry named after its file. For example,
                // C:\docs\inv.pdf is shown as "inv.pdf", gets the default category, and takes the
                // record's RefDate as its effective date.
                DocumentsToAddList.Clear();
                foreach (string df in fd.FileNames)
                {
                    DocumentsToAddList.Add(new DocumentToAdd(df, Path.GetFileName(df), _defaultCategory, SelectedRecord?.RefDate));
                }

                // Nothing is written yet. This switches the window to the category step, and
                // SaveAddedFiles or CancelAddedFiles finishes it.
                IsSettingCategory = true;
            }
            catch (Exception e)
            {
                WpfMessageBox.Show(WpfWindow, "There was an issue adding the documents. Please try again.",
                    "Add Document Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
            }
        }

        [RelayCommand]
        private async Task SaveAndClose()
        {
            // The window closes once SaveAddedFiles returns, whichever path that method took.
            await SaveAddedFiles();
            WpfWindow.Close();
        }

        [RelayCommand]
        private async Task SaveAddedFiles(int? parentId = null)
        {
            // parentId selects between two modes. Without it, each file gets a new link to
            // SelectedRecord. With it, the existing links that point at file parentId are moved to
            // the newly saved file.
            if (_fileManager == null)
                return;
            if (SelectedRecord == null)
                return;
            ShowBusy("Saving Documents");
            try
            {
                // The upload loop and the table update run on the thread pool, and the method
                // awaits them before refreshing.
                await Task.Run(async () =>
                {
                    foreach (DocumentToAdd document in DocumentsToAddList)
                    {
                        // An entry with no path and no stored file id has nothing to save.
                        if (string.IsNullOrEmpty(document.FilePath) && document.DocumentFileId == -1)
                            continue;

                        int fileId;
                        // A DocumentFileId of -1 marks a file that is not yet in the document
                        // manager (the scan path passes -1 explicitly). Entries from
                        // AddExistingFile carry the id of a stored file, which is linked without
                        // being uploaded.
                        if (document.DocumentFileId == -1)
                        {
                            string filePath = document.FilePath;
                            if (string.IsNullOrEmpty(filePath))
                                continue;
                            // The upload records the current user, the scan description (null
                            // unless the files came from a scan), the parent id and the record's
                            // Soe. Only the FileId of the result is kept.
                            fileId = (await _fileManager.AddDocumentManagerFileAsync(filePath,
                                StaticData.GaltezaUserId, _scanDocDescription, string.Empty,
                                parentId, SelectedRecord.Soe!)!).FileId;
                        }
                        else
                        {
                            fileId = document.DocumentFileId;
                        }

                        // A file id of -1 after upload means no file was stored, so no link is
                        // made for that entry.
                        if (fileId == -1)
                            continue;
                        if (!parentId.HasValue)
                        {
                            // NewRow(true) adds the row to DocumentLinksTable, so the UpdateAsync
                            // after the loop inserts it.
                            DisplayDocumentLink link = DocumentLinksTable.NewRow(true);
                            link.Soe = SelectedRecord.Soe ?? string.Empty;
                            // Each reference type is copied only when its matching int is present,
                            // and each int only when its type is present, so a link never holds
                            // half a pair. If PrimaryRefInt is null, both RefType1 and RefInt1
                            // stay null even when PrimaryRefType is set.
                            link.RefType1 = SelectedRecord.PrimaryRefInt == null ? null : SelectedRecord.PrimaryRefType;
                            link.RefInt1 = SelectedRecord.PrimaryRefType == null ? null : SelectedRecord.PrimaryRefInt;
                            link.RefType2 = SelectedRecord.SecondaryRefInt == null ? null : SelectedRecord.SecondaryRefType;
                            link.RefInt2 = SelectedRecord.SecondaryRefType == null ? null : SelectedRecord.SecondaryRefInt;
                            // A missing category becomes the enum's default value, cast to the int
                            // column.
                            link.CategoryId = (int)document.Category.GetValueOrDefault();
                            // EffDate is the date chosen in the category step, which starts as the
                            // record's RefDate.
                            link.EffDate = document.EffDate;
                            // The link description is the record's Identifier, such as an invoice
                            // number or vendor code.
                            link.LinkDescription = SelectedRecord.Identifier;
                            link.LinkedBy = StaticData.GaltezaUserId;
                            link.LinkDate = DateTime.Today;
                            link.DocumentFileId = fileId;
                        }
                        else
                        {
                            try
                            {
                                // Every link that pointed at the parent file now points at the new
                                // file, whatever record those links belong to.
                                await _wahooConnection.ExecuteNonQueryAsync(
                                    $"UPDATE DocumentLinks SET DocumentFileId = {fileId} WHERE DocumentFileId = {parentId}");
                            }
                            catch (Exception e)
                            {
                                // On failure the lambda returns at once. The remaining entries are
                                // skipped, UpdateAsync does not run, and the refresh below still
                                // follows.
                                WpfMessageBox.Show(WpfWindow,
                                    "There was an linking the existing document. Please try again.",
                                    "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
                                HideBusy(true);
                                return;
                            }
                        }
                    }

                    try
                    {
                        // One UpdateAsync writes all rows added in the loop. If it fails, the
                        // message is shown and the lambda still completes normally, so the list is
                        // refreshed and category mode is left.
                        await DocumentLinksTable.UpdateAsync();
                    }
                    catch (Exception e)
                    {
                        WpfMessageBox.Show(WpfWindow, "There was an issue saving the added documents. Please try again.",
                            "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
                        HideBusy(true);
                    }
                });
            }
            catch (Exception e)
            {
                // Reached when an exception escapes the lambda, for example from
                // AddDocumentManagerFileAsync. The method returns without refreshing, and
                // DocumentsToAddList and IsSettingCategory keep their values so the user can try
                // again.
                WpfMessageBox.Show(WpfWindow, "The document was successfully added to the document manager, but an error occurred while linking the document.",
                    "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
                HideBusy(true);
                return;
            }
            finally
            {
                // Runs on every exit from the try, including the return in the catch above.
                HideBusy();
            }

            //update the list
            var holdId = SelectedDocumentLink?.DocumentLinksId;
            // The selected link's id is saved before the reload and looked up again afterwards. If
            // nothing was selected, or the link no longer exists, the selection becomes null.
            await RefreshTablesAsync();
            SelectedDocumentLink = DocumentLinksTable.Rows.FirstOrDefault(fd => fd.DocumentLinksId == holdId);
            // Category mode ends and the scan description is dropped only on the path that reaches
            // the refresh.
            IsSettingCategory = false;
            _scanDocDescription = null;
        }

        [RelayCommand]
        private void CancelAddedFiles()
        {
            // Only the pending list and the mode flags are reset. Nothing has been written to the
            // database at this point.
            DocumentsToAddList.Clear();
            IsSettingCategory = false;
            _scanDocDescription = null;
        }

        /// <inheritdoc />
        [RelayCommand]
        private void AddExistingFile()
        {
            // The existing-documents window needs the record's Soe, so without a record there is
            // nothing to open.
            if (SelectedRecord == null)
                return;
            // The window comes from the application's service container. If it is not registered
            // there, the command ends quietly.
            var existingDocsWindow = App.GetIoC().GetService<AttachExistingDocumentsWindow>();
            if (existingDocsWindow == null)
                return;
            existingDocsWindow.Owner = WpfWindow;
            // The record's Soe is handed to the dialog through its Tag.
            existingDocsWindow.Tag = SelectedRecord.Soe;
            existingDocsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            existingDocsWindow.SaveWindowPosition = false;
            existingDocsWindow.ShowMinimizeButton = false;
            // Cancelling the dialog, or receiving no SelectedDocs, leaves the current pending list
            // unchanged.
            if (existingDocsWindow.ShowDialog() != true)
                return;
            if (existingDocsWindow.SelectedDocs == null)
                return;
            ShowBusy("Adding files to document manager");
            DocumentsToAddList.Clear();
            // Items that are not DisplayDocumentItem are skipped. Each kept item becomes an entry
            // with no path and its stored DocumentFileId, so SaveAddedFiles links it without
            // uploading.
            foreach (object selectedDoc in existingDocsWindow.SelectedDocs)
            {
                if (selectedDoc is not DisplayDocumentItem documentItem)
                    continue;
                DocumentsToAddList.Add(new DocumentToAdd(null, documentItem.DisplayName, _defaultCategory, SelectedRecord.RefDate, documentItem.DocumentFileId));
            }

            IsSettingCategory = true;
            // The category step begins even when none of the selected items qualified. In that
            // case the list shown is empty.
            HideBusy(false);
        }

        [RelayCommand]
        private async Task AddNewScanAsync(int? parentDocId = null)
        {
            if (SelectedRecord == null)
                return;
            // The scan window receives the record, the optional parent document and the category
            // choices. Saving the scan is left to that window; this method only refreshes
            // afterwards.
            var scanParameters = new ScanLoadParameters
            {
                OwnerRecord = SelectedRecord,
                ParentDocumentId = parentDocId,
                Categories = CategoryList,
                DefaultCategory = _defaultCategory
            };
            try
            {
                // CogShowDialog is modal, so the refresh below runs after the scan window closes,
                // whether or not it saved anything.
                GaltezaWindowService.CogShowDialog<ScanWindow>(WpfWindow, scanParameters);
            }
            catch (Exception e)
            {
                WpfMessageBox.Show(WpfWindow, "There was an issue opening the scan window. Please try again.",
                    "Scan Window Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
            }

            //update the list
            var holdId = SelectedDocumentLink?.DocumentLinksId;
            await RefreshTablesAsync();
            SelectedDocumentLink = DocumentLinksTable.Rows.FirstOrDefault(fd => fd.DocumentLinksId == holdId);
            // Re-reads the stored scanner settings so that a later ScanAsync uses whatever is
            // saved now. When nothing is stored, _scanSettings keeps its earlier value.
            LoadScanSettings();
        }

        [RelayCommand]
        private void RemoveAddedDocument(DocumentToAdd doc)
        {
            // Removes the first entry equal to doc. If doc is not in the list, nothing changes.
            DocumentsToAddList.Remove(doc);
        }

        /// <inheritdoc />
        [RelayCommand]
        public async Task DeleteDocumentLinkAsync(DisplayDocumentLink? documentLink = null)
        {
            // Lets the command run with or without a parameter: with no link given, it acts on the
            // current selection.
            documentLink ??= SelectedDocumentLink;
            if (documentLink == null || _fileManager == null)
                return;

            ShowBusy("Deleting Documents");
            try
            {
                // The deletion is written before the count below, so the count sees only the links
                // that remain for this file.
                DocumentLinksTable.DeleteRow(documentLink);
                await DocumentLinksTable.UpdateAsync();
                //check if there are other links to this file
                if (await _wahooConnection.ExecuteScalerAsync<int>(
                        $"SELECT COUNT(*) FROM DocumentLinks WHERE DocumentFileId={documentLink.DocumentFileId}") == 0)
                {
                    // After the last link is gone, only the owner and entry date of the file are
                    // read, because they decide whether the user may also delete the file itself.
                    await DocumentFileTableForFileManager.PrepareWahooQueryAndReadResults(
                        $"SELECT DocumentFileId, EnteredBy, EntryDate FROM DocumentFile WHERE DocumentFileId={documentLink.DocumentFileId}");
                    var holdDoc = DocumentFileTableForFileManager.Rows.FirstOrDefault();
                    if (holdDoc != null)
                    {
                        // && binds tighter than ||, so the test is: UserCanDelete, or (the current
                        // user entered the file and it is at most seven days old). On the 10th, an
                        // entry dated the 3rd passes and one dated the 2nd does not.
                        if (UserCanDelete || holdDoc.EnteredBy == StaticData.GaltezaUserId && holdDoc.EntryDate >= DateTime.Today.AddDays(-7))
                        {
                            // Even when allowed, the user is asked first. Answering No leaves the
                            // file in the document manager with no links.
                            if (WpfMessageBox.Show("You have deleted the last link to the document. Would you like to also remove this document from the document manager?",
                                    "Delete Document", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                await _fileManager.DeleteDocumentManagerFileAsync(documentLink.DocumentFileId);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WpfMessageBox.Show(WpfWindow, "There was an issue deleting the document link. Please refresh data and try again.",
                    "Delete Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
            }
            finally
            {
                HideBusy();
            }

            // The reload runs outside the try, after the busy indicator is hidden, so it also
            // follows a failed delete.
            await RefreshTablesAsync();
        }

        /// <inheritdoc />
        [RelayCommand]
        public async Task ShowPropertiesDialogAsync(DisplayDocumentLink? selected = null)
        {
            selected ??= SelectedDocumentLink;
            if (selected == null)
                return;
            // The dialog gets the link and the current category list. Any edits are made there,
            // and this method only reloads afterwards.
            DocPropertyPassedInfo docProp = new DocPropertyPassedInfo(selected, CategoryList);
            GaltezaWindowService.CogShowDialog<DocPropertiesWindow>(WpfWindow, docProp);
            // The id is taken from SelectedDocumentLink, not from the link that was edited.
            // Re-selection therefore restores what was selected before, even when a parameter was
            // passed.
            var holdId = SelectedDocumentLink?.DocumentLinksId;
            await RefreshTablesAsync();
            SelectedDocumentLink = DocumentLinksTable.Rows.FirstOrDefault(fd => fd.DocumentLinksId == holdId);
        }

        [RelayCommand]
        private async Task ViewDocumentsAsync()
        {
            // Only works when the window is an AttachedDocumentsWindow, because the selection is
            // read directly from its list box or data grid.
            if (_fileManager != null && WpfWindow is AttachedDocumentsWindow wb)
            {
                // The data grid's SelectedItems is cast to IList so that both branches have the
                // same type for the loop.
                var selectedItems = !IsGridView ? wb.DocumentsListBox.SelectedItems : (System.Collections.IList)wb.DocumentsDatagrid.SelectedItems;
                // Documents open one after another, and each DisplayPdfAsync is awaited before the
                // next starts.
                foreach (DisplayDocumentLink link in selectedItems)
                {
                    await ViewSingleDocumentAsync(link);
                }
            }
        }

        [RelayCommand]
        private async Task ViewSingleDocumentAsync(DisplayDocumentLink documentFile)
        {
            if (_fileManager == null)
                return;
            ShowBusy("Loading Document");
            try
            {
                // The file is opened by DocumentFileId alone. How it is shown is left to the file
                // manager.
                await _fileManager.DisplayPdfAsync(documentFile.DocumentFileId);
            }
            catch (Exception e)
            {
                WpfMessageBox.Show(WpfWindow, "There was an issue opening the document for viewing. Please try again.",
                    "Open PDF Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
            }
            finally
            {
                HideBusy();
            }
        }

        [RelayCommand]
        private void SortOptionSelected(string? field)
        {
            try
            {
                // The command parameter is the sort index as text; for example "1" sorts by
                // category.
                var selectedOption = SafeConverters.SafeConvertStringToInt(field);
                SortDocuments(selectedOption, IsSortAscending, true);
                // Every flag except the chosen one is cleared. The chosen flag is left as the
                // binding set it, so for "2" flags 0, 1 and 3 become false.
                for (var i = 0; i < SortOptions.Count; i++)
                {
                    if (i == selectedOption) continue;
                    SortOptions[i] = false;
                }
            }
            catch (Exception e)
            {
                WpfMessageBox.Show(WpfWindow, "There was an issue sorting the documents. Please try again.",
                    "Sort Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
            }
        }

        [RelayCommand]
        private void SortOrderSelected(string? isAscending)
        {
            // The active sort is the first true flag. With no flag set, changing the direction
            // does nothing.
            int selectedOption = SortOptions.IndexOf(true);
            if (selectedOption == -1) return;
            // The direction comes from the command parameter as text, so the same active option is
            // re-sorted in that direction.
            SortDocuments(selectedOption, SafeConverters.SafeConvertStringToBool(isAscending), true);
        }

        [RelayCommand]
        public async Task ScanAsync()
        {
            // Without stored scanner settings, the scan window is opened instead so the user can
            // pick a device.
            if (_scanSettings == null)
            {
                await AddNewScanAsync();
                return;
            }

            try
            {
                ShowBusy("Scanning document");
                // When the device's own interface is used, scanning runs directly with no progress
                // window. The token comes from a local source that nothing else can reach.
                if (_scanSettings.UseNativeUi)
                {
                    var tokenSource = new CancellationTokenSource();
                    var token = tokenSource.Token;
                    // Passing null as the window makes DoScanAsync skip all window closing.
                    await DoScanAsync(null, token);
                }
                else
                {
                    // Otherwise a progress window opens with this view model as its Tag and
                    // DataContext, so its bindings resolve against Progress and ProgressMsg here.
                    var scanWindow = App.GetIoC().GetService<ScanProgressWindow>();
                    if (scanWindow != null)
                    {
                        scanWindow.Tag = this;
                        scanWindow.DataContext = this;
                        scanWindow.Owner = WpfWindow;
                        scanWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        scanWindow.SaveWindowPosition = false;
                        scanWindow.ShowMinimizeButton = false;
                        // ShowDialog blocks until the window closes, which DoScanAsync does itself
                        // when it receives the window.
                        scanWindow.ShowDialog();
                        // Progress is reset so the next scan starts from zero.
                        Progress = 0;
                        ProgressMsg = string.Empty;
                    }
                }

                HideBusy(false);
            }
            catch (Exception e)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, "An error occurred while preparing to scan. Please try again.",
                    "Scan Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
            }
        }

        [RelayCommand(IncludeCancelCommand = true)]
        public async Task DoScanAsync(ScanProgressWindow? win, CancellationToken token)
        {
            try
            {
                // The settings may be null when the command is invoked from the progress window;
                // in that case nothing is scanned.
                if (_scanSettings == null)
                {
                    return;
                }

                // The scanning context owns the scanner worker and images, and the finally block
                // at the end of this method disposes it.
                var scanningContext = new ScanningContext(new WpfImageContext());
                try
                {
                    var controller = new ScanController(scanningContext);

                    // Missing settings fall back as follows: an unparsed size becomes Letter, no
                    // resolution becomes 300 dpi, no color mode becomes black and white, and no
                    // source becomes the enum default. Auto deskew is always on.
                    ScanOptions? scanSettings = new ScanOptions
                    {
                        Device = _scanSettings.Device,
                        PaperSource = _scanSettings.Source.GetValueOrDefault(),
                        PageSize = PageSize.Parse(_scanSettings.Size) ?? PageSize.Letter,
                        Dpi = _scanSettings.Resolution ?? 300,
                        BitDepth = _scanSettings.ColorMode ?? BitDepth.BlackAndWhite,
                        AutoDeskew = true,
                        UseNativeUI = _scanSettings.UseNativeUi
                    };

                    // TWAIN devices get the Win32 worker set up on the context before scanning.
                    // Other drivers skip this step.
                    if (scanSettings.Device?.Driver == Driver.Twain)
                    {
                        scanningContext.SetUpWin32Worker();
                    }

                    ProgressMsg = "Scanning Page 1";
                    // The handler feeds Progress and ProgressMsg during the scan, and the finally
                    // below detaches it however the scan ends.
                    controller.PageProgress += Controller_PageProgress;
                    var images = new List<ProcessedImage>();
                    var deviceNotFound = false;
                    try
                    {
                        // Pages are collected as they arrive. The token is passed in so that a
                        // cancel request stops the enumeration.
                        await foreach (var img in controller.Scan(scanSettings, token))
                        {
                            images.Add(img);
                        }
                    }
                    catch (DeviceNotFoundException nf)
                    {
                        // deviceNotFound is set by every catch below, so it really means the scan
                        // failed. Each known device error shows its own message and closes the
                        // progress window, which ends ScanAsync's ShowDialog.
                        deviceNotFound = true;
                        WpfMessageBox.Show(WpfWindow, "No scanner found. Please connect a scanner and try again.", "No Scan Device", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, nf);
                        if (win != null)
                        {
                            win.DialogResult = false;
                            win.Close();
                        }
                    }
                    catch (DeviceOfflineException d)
                    {
                        // When the device is offline, the window is closed without setting
                        // DialogResult.
                        deviceNotFound = true;
                        WpfMessageBox.Show(WpfWindow, "Scanner is offline. Please ensure scanner is turned on and connected and try again.", "Scanner Offline", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, d);
                        if (win != null)
                        {
                            win.Close();
                        }
                    }
                    catch (DeviceBusyException db)
                    {
                        deviceNotFound = true;
                        WpfMessageBox.Show(WpfWindow, "The selected scanner is currently busy. Please wait for the scanner to finish its current task and try again.", "Scanner Busy", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, db);
                        if (win != null)
                        {
                            win.DialogResult = false;
                            win.Close();
                        }
                    }
                    catch (DeviceFeederEmptyException dfe)
                    {
                        deviceNotFound = true;
                        WpfMessageBox.Show(WpfWindow, "No documents are loaded in the scan feeder. Please load a document in the feeder and try again.", "Scanner Feeder Empty", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, dfe);
                        if (win != null)
                        {
                            win.DialogResult = false;
                            win.Close();
                        }
                    }
                    catch (AlreadyHandledDriverException)
                    {
                        // No message is shown for this exception type; the window is only closed.
                        deviceNotFound = true;
                        if (win != null)
                        {
                            win.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        deviceNotFound = true;
                        WpfMessageBox.Show(WpfWindow, "An error occurred during document scan. Please try again.",
                            "Scan Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
                        if (win != null)
                        {
                            win.DialogResult = false;
                            win.Close();
                        }
                    }
                    finally
                    {
                        controller.PageProgress -= Controller_PageProgress;
                    }

                    // After a failure or a cancel, any pages already collected are dropped and
                    // nothing is added to the pending list.
                    if (deviceNotFound || token.IsCancellationRequested)
                    {
                        win?.Close();
                        return;
                    }

                    // Zero pages after a normal finish means the scanner returned nothing, for
                    // example when the feeder was empty but raised no error.
                    if (images.Count <= 0)
                    {
                        WpfMessageBox.Show(WpfWindow, "No documents were scanned. Please ensure that the scanner is turned on and the documents are properly loaded.",
                            "No Scan", MessageBoxButton.OK, MessageBoxImage.Error);
                        win?.Close();
                        return;
                    }
                    // Each page is copied into a BMP-backed BitmapImage. Rewinding the stream lets
                    // decoding start at its first byte. Freeze makes the image usable on any
                    // thread, and the scanned page is disposed once it has been copied.
                    ObservableCollection<BitmapImage> bitmapImages = [];
                    foreach (ProcessedImage img in images)
                    {
                        var bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = img.SaveToMemoryStream(ImageFileFormat.Bmp);
                        bitmapImage.StreamSource.Position = 0;
                        bitmapImage.EndInit();
                        bitmapImage.Freeze();
                        bitmapImages.Add(bitmapImage);
                        img.Dispose();
                    }

                    // The progress window closes with success before the PDF is built, so
                    // ScanAsync returns while the rest of this method continues.
                    if (win != null)
                    {
                        win.DialogResult = true;
                        win.Close();
                    }

                    if (bitmapImages.Count <= 0)
                        return;
                    // Zero margins let each image fill its page. Page settings are read when a
                    // page is added, so each loop pass sets them before its own page.
                    var pdfDocument = new PdfDocument();
                    pdfDocument.PageSettings.SetMargins(0f);
                    for (int i = 0; i < bitmapImages.Count; i++)
                    {
                        var pdfImage = new PdfBitmap(bitmapImages[i].StreamSource);
                        // Orientation follows the image's shape: an image 3300 wide by 2550 high
                        // gives a landscape page, and 2550 by 3300 gives a portrait page.
                        if (pdfImage.Width > pdfImage.Height)
                        {
                            pdfDocument.PageSettings.Orientation = PdfPageOrientation.Landscape;
                        }
                        else
                        {
                            pdfDocument.PageSettings.Orientation = PdfPageOrientation.Portrait;
                        }

                        // The page size is set to the image's physical size, so the image drawn at
                        // 0,0 covers the whole page.
                        pdfDocument.PageSettings.Size = pdfImage.PhysicalDimension;
                        var page = pdfDocument.Pages.Add();
                        page.Graphics.DrawImage(pdfImage, 0, 0);
                    }

                    //save the document as a pdf
                    string outPath =
                        $"{Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()))}.pdf";
                    // The file gets a random name in the local temp folder with a .pdf extension;
                    // a random name like "k3f9x2ab.q1z" becomes "k3f9x2ab.pdf".
                    pdfDocument.Save(outPath);
                    // close the document
                    pdfDocument.Close();
                    //Add file to save list
                    DocumentsToAddList.Clear();
                    // The pending list is replaced by the single scanned PDF. Its -1 id makes
                    // SaveAddedFiles upload it.
                    DocumentsToAddList.Add(new DocumentToAdd(outPath, "New Scan", _defaultCategory, SelectedRecord?.RefDate, -1));
                    // The description names the device, or the word "Scanner" when the device has
                    // no name, plus today's short date. SaveAddedFiles stores it with the upload.
                    _scanDocDescription = $"Scan from {_scanSettings.Device?.Name ?? "Scanner"} {DateTime.Now.ToShortDateString()}";
                    IsSettingCategory = true;
                }
                finally
                {
                    // Runs whether the PDF was built or the method returned early.
                    scanningContext?.Dispose();
                }
            }
            catch (Exception e)
            {
                WpfMessageBox.Show(WpfWindow, "An error occurred while attempting to scan the document. Please try again.",
                    "Scan Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
            }
        }

        /// <summary>
        /// Maps sortOption to a property name and direction: 0 is LinkDescription, 1 is
        /// CategoryName and 2 is LinkDate. Any other value leaves both descriptions null, so the
        /// current sort stays. The list box is always re-sorted, and the grid only when updateGrid
        /// is true.
        /// </summary>
        public void SortDocuments(int sortOption, bool isAscendingOrder, bool updateGrid)
        {
            // The list box needs a WPF SortDescription and the Syncfusion grid needs a
            // SortColumnDescription, so both are built for the same column.
            SortColumnDescription? columnToSort = null;
            SortDescription? sortDesc = null;
            try
            {
                // The two switches below differ only in the direction they write.
                if (isAscendingOrder)
                {
                    switch (sortOption)
                    {
                        case 0:
                            sortDesc = new SortDescription("LinkDescription", ListSortDirection.Ascending);
                            columnToSort = new SortColumnDescription
                            {
                                ColumnName = "LinkDescription", SortDirection = ListSortDirection.Ascending
                            };
                            break;
                        case 1:
                            sortDesc = new SortDescription("CategoryName", ListSortDirection.Ascending);
                            columnToSort = new SortColumnDescription
                            {
                                ColumnName = "CategoryName", SortDirection = ListSortDirection.Ascending
                            };
                            break;
                        case 2:
                            sortDesc = new SortDescription("LinkDate", ListSortDirection.Ascending);
                            columnToSort = new SortColumnDescription
                            {
                                ColumnName = "LinkDate", SortDirection = ListSortDirection.Ascending
                            };
                            break;
                    }
                }
                else
                {
                    switch (sortOption)
                    {
                        case 0:
                            sortDesc = new SortDescription("LinkDescription", ListSortDirection.Descending);
                            columnToSort = new SortColumnDescription
                            {
                                ColumnName = "LinkDescription", SortDirection = ListSortDirection.Descending
                            };
                            break;
                        case 1:
                            sortDesc = new SortDescription("CategoryName", ListSortDirection.Descending);
                            columnToSort = new SortColumnDescription
                            {
                                ColumnName = "CategoryName", SortDirection = ListSortDirection.Descending
                            };
                            break;
                        case 2:
                            sortDesc = new SortDescription("LinkDate", ListSortDirection.Descending);
                            columnToSort = new SortColumnDescription
                            {
                                ColumnName = "LinkDate", SortDirection = ListSortDirection.Descending
                            };
                            break;
                    }
                }

                //reset sort
                if (sortDesc != null)
                {
                    // Clearing first makes the new sort replace the old one instead of adding a
                    // second key.
                    var listBox = (WpfWindow as AttachedDocumentsWindow)?.DocumentsListBox;
                    listBox?.Items.SortDescriptions.Clear();
                    listBox?.Items.SortDescriptions.Add((SortDescription) sortDesc);
                }

                // Every call in this class passes true, so the grid and the list box stay on the
                // same sort.
                if (updateGrid && columnToSort != null)
                {
                    var scrollGrid = (WpfWindow as AttachedDocumentsWindow)?.DocumentsDatagrid;
                    scrollGrid?.SortColumnDescriptions.Clear();
                    scrollGrid?.SortColumnDescriptions.Add(columnToSort);
                }
            }
            catch (Exception e)
            {
                WpfMessageBox.Show(WpfWindow, "There was an issue sorting the documents. Please try again.",
                    "Sort Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
            }
        }

        private async Task RefreshTablesAsync()
        {
            // All queries below take their keys from SelectedRecord.
            if (SelectedRecord == null)
                return;
            try
            {
                ShowBusy("Loading Document Data");
                // The user list is reloaded so that each link's LinkedBy can be turned into a
                // name.
                await _usersTable.PrepareWahooQueryAndReadResults("SELECT UserId, UserName FROM Users");
                string strQuery = string.Empty;
                // Single quotes are doubled for the SQL string literal, so a Soe of O'B is sent as
                // 'O''B'.
                string? soe = SelectedRecord.Soe?.Replace("'", "''");
                // Transaction records store the post's link id as the secondary pair, so only that
                // pair is matched. Other records match their primary pair in either slot, so a
                // link saved from a work order, whose primary pair is the work order, is found as
                // well.
                if (_passedRefType == DocumentRefTypes.Transaction)
                {
                    strQuery =
                        $"SELECT * FROM DocumentLinks WHERE RefInt2={SelectedRecord.SecondaryRefInt} AND RefType2={SelectedRecord.SecondaryRefType} AND SOE='{soe}'";
                }
                else
                {
                    strQuery =
                        $"SELECT * FROM DocumentLinks WHERE ((RefInt1={SelectedRecord.PrimaryRefInt} AND RefType1={SelectedRecord.PrimaryRefType}) OR (RefInt2={SelectedRecord.PrimaryRefInt} AND RefType2={SelectedRecord.PrimaryRefType})) AND SOE='{soe}'";
                }

                // The table is filled from the query with "DocumentLinks" as its table name. The
                // related links are appended to it afterwards.
                await DocumentLinksTable.PrepareWahooQueryAndReadResults(strQuery, "DocumentLinks");
                // For transactions, OnLoadedAsync overwrote PrimaryRefType with the owning
                // entity's type (vendor, employee and so on), so the passed type is checked first
                // to keep them on the Transaction branch.
                DocumentRefTypes? refTypeToUse = _passedRefType == DocumentRefTypes.Transaction ? DocumentRefTypes.Transaction :
                    (DocumentRefTypes?)SelectedRecord.PrimaryRefType;

                switch (refTypeToUse)
                {
                    case DocumentRefTypes.Transaction:
                        // Related documents for a transaction depend on the journal. A Soe with no
                        // case here, such as CRJ, leaves SecondaryLinksTable as it was.
                        switch (SelectedRecord.Soe)
                    {
                        case "PR":
                            // The post's Id is used when a Post row was found; otherwise the GL
                            // transaction's Id is used.
                            SecondaryLinksTable = await RelatedDocumentRepository.GetRelatedPrDocsFromPost(_wahooConnection, _selectedPost?.Id ?? _selectedGlTrans?.Id);
                            break;
                        case "ARP":
                            SecondaryLinksTable = await RelatedDocumentRepository.GetRelatedArDocsFromPost(_wahooConnection, (_selectedPost?.Id ?? _selectedGlTrans?.Id));
                            break;
                        case "INV":
                            SecondaryLinksTable = await RelatedDocumentRepository.GetRelatedInvDocsFromPost(
                                _wahooConnection, SafeConverters.SafeConvertStringToInt(_selectedPost?.PONbr), _selectedPost?.Code ?? _selectedGlTrans?.InvCode);
                            break;
                        case "AP":
                            SecondaryLinksTable = await RelatedDocumentRepository.GetRelatedApDocsFromPost(_wahooConnection, SafeConverters.SafeConvertStringToInt(_selectedPost?.PONbr),
                                _selectedPost?.Id ?? _selectedGlTrans?.Id, _selectedPost?.SOEControlNbr);
                            break;
                    }

                    break;
                    case DocumentRefTypes.Vendor:
                        SecondaryLinksTable = await RelatedDocumentRepository.GetRelatedDocsForVendor(_wahooConnection, SelectedRecord.PrimaryRefInt);
                        break;
                    case DocumentRefTypes.Equipment:
                        SecondaryLinksTable = await RelatedDocumentRepository.GetRelatedDocsForEquipment(_wahooConnection, SelectedRecord.PrimaryRefInt);
                        break;
                    case DocumentRefTypes.Inventory:
                        SecondaryLinksTable = await RelatedDocumentRepository.GetRelatedDocsForInventory(_wahooConnection, SelectedRecord.EntityCode);
                        break;
                    case DocumentRefTypes.FixedAssets:
                        // Needs the FixedAss row saved as OrigRecord during loading, because its
                        // debit accounts drive the lookup.
                        if (SelectedRecord.OrigRecord is not FixedAss fa)
                            break;
                        SecondaryLinksTable = await RelatedDocumentRepository.GetRelatedDocsForFixedAssets(_wahooConnection, fa.DebitAcct1, fa.DebitAcct2, fa.DebitAcct3, fa.DebitAcct4, fa.DebitAcct6);
                        break;
                    case DocumentRefTypes.PurchaseOrder:
                        SecondaryLinksTable = await RelatedDocumentRepository.GetRelatedDocsForPurchaseOrder(_wahooConnection, SafeConverters.SafeConvertStringToInt(SelectedRecord.EntityCode));
                        break;
                    case DocumentRefTypes.WorkOrder:
                        SecondaryLinksTable = await RelatedDocumentRepository.GetRelatedDocsForWorkOrder(_wahooConnection, SelectedRecord.SecondaryRefInt, SelectedRecord.PrimaryRefInt);
                        break;
                    case DocumentRefTypes.CRJ:
                        SecondaryLinksTable = await RelatedDocumentRepository.GetRelatedCrjDocsFromTrans(_wahooConnection, SelectedRecord.PrimaryRefInt);
                        break;
                }

                // Related links are appended after the record's own links, newest effective date
                // first.
                foreach (DisplayDocumentLink link in SecondaryLinksTable.Rows
                             .OrderByDescending(ob => ob.EffDate))
                {
                    DocumentLinksTable.Rows.Add(link);
                }

                if (DocumentLinksTable.Rows.Any())
                {
                    foreach (DisplayDocumentLink link in DocumentLinksTable.Rows)
                    {
                        // The name is null when LinkedBy matches no user.
                        link.UserName = _usersTable.Rows.FirstOrDefault(fd => fd.UserId == link.LinkedBy)?.UserName;
                        // Related links cannot be deleted. Own links can be deleted with
                        // UserCanDelete, or by the user who linked them within seven days. A link
                        // dated the 3rd by the current user, viewed on the 10th, can be deleted.
                        link.CanDelete = !link.IsSecondaryDoc && (UserCanDelete || link.LinkedBy == StaticData.GaltezaUserId && link.LinkDate >= DateTime.Today.AddDays(-7));
                        link.CanEdit = !link.IsSecondaryDoc && UserCanEdit;
                        // The icon is looked up by category in the application resources. A
                        // category id outside the listed values throws, and the outer catch
                        // reports it as a refresh error.
                        link.DocIcon = (DrawingImage)App.Current.Resources[link.CategoryId.GetValueOrDefault() switch
                        {
                            (int)DocumentCategoryTypes.Other => "DocumentOtherIcon",
                            (int)DocumentCategoryTypes.Invoice => "DocumentInvoiceIcon",
                            (int)DocumentCategoryTypes.Form1099 => "Document1099Icon",
                            (int)DocumentCategoryTypes.W9 => "DocumentW9Icon",
                            (int)DocumentCategoryTypes.Insurance => "DocumentInsuranceIcon",
                            (int)DocumentCategoryTypes.I9 => "DocumentI9Icon",
                            (int)DocumentCategoryTypes.W4 => "DocumentW4Icon",
                            (int)DocumentCategoryTypes.Paystub => "DocumentPaystubIcon",
                            (int)DocumentCategoryTypes.Review => "DocumentReviewsIcon",
                            (int)DocumentCategoryTypes.Incident => "DocumentIncidentIcon",
                            (int)DocumentCategoryTypes.Driver => "DocumentDriverIcon",
                            (int)DocumentCategoryTypes.Physical => "DocumentPhysicalIcon",
                            (int)DocumentCategoryTypes.Warranty => "DocumentWarrantyIcon",
                            (int)DocumentCategoryTypes.ManualOrder => "DocumentManualIcon",
                            (int)DocumentCategoryTypes.Receipt => "DocumentReceiptIcon",
                            (int)DocumentCategoryTypes.Photo => "DocumentPhotoIcon",
                            (int)DocumentCategoryTypes.PurchaseOrder => "DocumentPurchaseOrderIcon",
                            (int)DocumentCategoryTypes.W2 => "DocumentW2Icon",
                            (int)DocumentCategoryTypes.Statement => "DocumentStatementIcon",
                            (int)DocumentCategoryTypes.VendorPayment => "DocumentVendorPaymentIcon",
                            (int)DocumentCategoryTypes.FormalRequest => "DocumentRequestIcon",
                            // The document links screen's categories have no icon of their own.
                            >= (int)DocumentCategoryTypes.CarryForwardTotals and <= (int)DocumentCategoryTypes.TaxForm => "DocumentOtherIcon",
                            _ => throw new ArgumentOutOfRangeException()
                        }];
                    }

                    // Reloading replaces the rows, so the active sort is applied again.
                    var selectedSortOption = SortOptions.IndexOf(true);
                    if (selectedSortOption != -1)
                    {
                        SortDocuments(selectedSortOption, IsSortAscending, true);
                    }
                }

                //group the items in the list
                var infoBox = (WpfWindow as AttachedDocumentsWindow)?.DocumentsListBox;
                // Items are grouped first by IsSecondaryDoc, whose names compare "False" before
                // "True" so the record's own links come first, and then by Soe. Clearing first
                // stops groups piling up across refreshes.
                if (infoBox != null)
                {
                    var collectionView = CollectionViewSource.GetDefaultView(infoBox.ItemsSource);
                    collectionView.GroupDescriptions.Clear();
                    collectionView.GroupDescriptions.Add(new PropertyGroupDescription("IsSecondaryDoc")
                    {
                        CustomSort = PropertyGroupDescription.CompareNameAscending
                    });
                    collectionView.GroupDescriptions.Add(new PropertyGroupDescription("Soe"));
                }
                HideBusy(false);
            }
            catch (Exception e)
            {
                WpfMessageBox.Show(WpfWindow, "There was an issue refreshing the document list. Please try again.",
                    "Refresh Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
                // A failed refresh leaves whatever rows had loaded before the error.
                HideBusy(true);
                return;
            }
        }

        private void LoadScanSettings()
        {
            // Settings are stored as XML text. An empty string leaves _scanSettings as it was.
            var settingsStr = AppSettings.UsrScannerSettings;
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(UserScannerSettings));
            if (!string.IsNullOrEmpty(settingsStr))
            {
                using (TextReader reader = new StringReader(settingsStr))
                using (var xmlReader = System.Xml.XmlReader.Create(reader))
                {
                    // Only a result of the right type is kept. Malformed XML makes Deserialize
                    // throw, and the exception goes to the caller.
                    if (serializer.Deserialize(xmlReader) is UserScannerSettings settings)
                    {
                        _scanSettings = settings;
                    }
                }
            }
        }

        private async Task LoadPreviewImage(DisplayDocumentLink? docLink)
        {
            // Needs the file manager, so previews load only after OnLoadedAsync has finished.
            if (_fileManager == null || docLink == null)
                return;
            var results = await _fileManager.LoadPreviewImageAsync(docLink.DocumentFileId);
            // When no preview image comes back, the previous preview stays on screen.
            if (results.PreviewImage != null)
            {
                SelectedDocumentPreview = results.PreviewImage;
            }
        }

        /// <summary>
        /// Adds files that were dropped on the screen.
        /// </summary>
        /// <param name="filePaths"></param>
        public void AddDroppedFiles(string[] filePaths)
        {
            // Each dropped path becomes a pending entry exactly as AddNewFile builds them. The
            // list is replaced, not extended.
            DocumentsToAddList.Clear();
            foreach (var path in filePaths)
            {
                DocumentsToAddList.Add(new DocumentToAdd(path, Path.GetFileName(path), _defaultCategory, SelectedRecord?.RefDate));
            }
            IsSettingCategory = true;
        }

        private void Controller_PageProgress(object? sender, PageProgressEventArgs e)
        {
            // The scanner reports progress as a fraction, so 0.5 becomes 50. The page number comes
            // straight from the event.
            Progress = e.Progress * 100.0;
            ProgressMsg = $"Scanning Page {e.PageNumber}";
        }

        /// <summary>
        /// Method to call when the view has been loaded
        /// </summary>
        /// <returns>Task</returns>
        public override async Task OnLoadedAsync(object? passed)
        {
            // Any other payload ends loading and closes the window. IsLoadedCompleted is set
            // before the close.
            if (passed is not DocumentDataForIpc docInfo)
            {
                IsLoadedCompleted = true;
                WpfWindow.Close();
                return;
            }

            ShowBusy("Loading Document Data");
            // The window opens at the coordinates passed in the load data and in its normal state.
            WpfWindow.Left = docInfo.left;
            WpfWindow.Top = docInfo.top;
            WpfWindow.WindowState = WindowState.Normal;
            UserCanEdit = docInfo.UserCanEdit;
            UserCanDelete = docInfo.UserCanDelete;
            try
            {
                // The one connection is shared by the three tables that this view model reloads,
                // and each is stamped with the current user id.
                _wahooConnection = await StaticData.CreateWahooConnection();
                DocumentLinksTable.PortalInterfaceCalls = _wahooConnection;
                DocumentFileTableForFileManager.PortalInterfaceCalls = _wahooConnection;
                _usersTable.PortalInterfaceCalls = _wahooConnection;
                DocumentLinksTable.UserId = StaticData.GaltezaUserId;
                DocumentFileTableForFileManager.UserId = StaticData.GaltezaUserId;
                _usersTable.UserId = StaticData.GaltezaUserId;
                // A fresh record is created before the lookup. If the lookup later fails, this
                // empty record stays and _fileManager stays null, so the commands do nothing.
                SelectedRecord = new AssociatedRecord();
                // The first reference type in the load data decides which branch below builds the
                // record.
                _passedRefType = (DocumentRefTypes?)docInfo.RefType1;
                switch (_passedRefType)
                {
                    //Post (Transactions)
                    case DocumentRefTypes.Transaction:
                    {
                        //set cat type based off the post
                        var query = string.Empty;
                        var join = string.Empty;
                        // For posts, Soe chooses the categories, default category, owning entity
                        // type, extra columns and join. A Soe outside AP, PR, ARP and INV leaves
                        // query and join empty, so only Amount is selected.
                        switch (docInfo.Soe.ToUpper())
                        {
                            //Accounts Payable
                            case "AP":
                                CategoryList = [
                                    DocumentCategoryTypes.Invoice,
                                    DocumentCategoryTypes.Statement,
                                    DocumentCategoryTypes.VendorPayment,
                                    DocumentCategoryTypes.Other
                                ];
                                _defaultCategory = DocumentCategoryTypes.Invoice;
                                // PrimaryRefType becomes the entity that owns the post (vendor
                                // here). PrimaryRefInt is filled later from the Id column of the
                                // row that was found.
                                SelectedRecord.PrimaryRefType = (byte)DocumentRefTypes.Vendor;
                                SelectedRecord.EntityType = "Vendor";
                                // Each fragment starts with a comma so it follows MainTbl.Amount,
                                // and each one aliases Id, Code, Name and RefDate so that
                                // PostForDocManagement and GlTransForDocManagement read the same
                                // fields.
                                query =
                                    ", MainTbl.InvoiceNbr, MainTbl.PONbr, MainTbl.WONbr, MainTbl.SOEControlNbr, ISNULL(MainTbl.InvoiceDate, MainTbl.EffDate) AS RefDate, MainTbl.VendorCode AS Code, Vend.VendFileId AS Id, ISNULL(Vend.VndName, '') AS Name";
                                join = "LEFT JOIN VendFile AS Vend on MainTbl.VendorCode=Vend.VndCode";
                                break;
                            //Payroll
                            case "PR":
                                CategoryList = [
                                    DocumentCategoryTypes.Other,
                                    DocumentCategoryTypes.Paystub
                                ];
                                _defaultCategory = DocumentCategoryTypes.Paystub;
                                SelectedRecord.PrimaryRefType = (byte)DocumentRefTypes.Employee;
                                SelectedRecord.EntityType = "Employee";
                                query =
                                    ", MainTbl.HrsType, MainTbl.EffDate AS RefDate, MainTbl.EmpNbr AS Code, Pr.PrFileId AS Id, CONCAT(RTRIM(LastName), ', ', RTRIM(FirstName)) AS Name";
                                join = "LEFT JOIN PrFile AS Pr on MainTbl.EmpNbr=Pr.EmpNbr";
                                break;
                            //Accounts Receivable
                            case "ARP":
                                CategoryList = [
                                    DocumentCategoryTypes.Other,
                                    DocumentCategoryTypes.Receipt
                                ];
                                _defaultCategory = DocumentCategoryTypes.Receipt;
                                SelectedRecord.PrimaryRefType = (byte)DocumentRefTypes.Customer;
                                SelectedRecord.EntityType = "Customer";
                                query =
                                    ", MainTbl.VoucherNbr, MainTbl.EffDate AS RefDate, MainTbl.CustomerCode AS Code, Cust.CustomerID AS Id, ISNULL(Cust.CustomerName, '') AS Name";
                                join = "LEFT JOIN Customers AS Cust on MainTbl.CustomerCode=Cust.CustomerCode";
                                break;
                            //General Inventory
                            case "INV":
                                CategoryList = [
                                    DocumentCategoryTypes.Other,
                                    DocumentCategoryTypes.Receipt,
                                    DocumentCategoryTypes.Invoice,
                                    DocumentCategoryTypes.Warranty,
                                    DocumentCategoryTypes.ManualOrder
                                ];
                                _defaultCategory = DocumentCategoryTypes.ManualOrder;
                                SelectedRecord.PrimaryRefType = (byte)DocumentRefTypes.Inventory;
                                SelectedRecord.EntityType = "Inventory";
                                query =
                                    ", MainTbl.SOEType, MainTbl.EffDate AS RefDate, MainTbl.PONbr, MainTbl.POId, MainTbl.InvCode AS Code, Inv.InventorId AS Id, ISNULL(Inv.Name, '') AS Name";
                                join = "LEFT JOIN Inventor AS Inv on MainTbl.InvCode=Inv.Code";
                                break;
                        }

                        // The post is found by its DocumentLink value, which the caller passes as
                        // RefInt1.
                        string strSql =
                            $"SELECT MainTbl.Amount {query} FROM Post AS MainTbl {join} WHERE MainTbl.DocumentLink={docInfo.RefInt1}";
                        var postTable = new WahooTable<PostForDocManagement>(_wahooConnection);
                        await postTable.PrepareWahooQueryAndReadResults(strSql);

                        // When no Post row matches, GLTrans is tried with the same columns plus
                        // SOEType.
                        _selectedPost = postTable.Rows.FirstOrDefault();
                        if (_selectedPost == null)
                        {
                            strSql =
                                $"SELECT MainTbl.Amount, MainTbl.SOEType {query} FROM GLTrans AS MainTbl {join} WHERE MainTbl.DocumentLink={docInfo.RefInt1}";
                            var glTable = new WahooTable<GlTransForDocManagement>(_wahooConnection);
                            await glTable.PrepareWahooQueryAndReadResults(strSql);

                            _selectedGlTrans = glTable.Rows.FirstOrDefault();
                            if (_selectedGlTrans == null)
                            {
                                // When neither table has the row, loading stops after the message
                                // and the window stays open with an empty record.
                                WpfMessageBox.Show(WpfWindow, "No record could be found with the given ID",
                                    "No Record Found", MessageBoxButton.OK, MessageBoxImage.Error);
                                HideBusy(false);
                                return;
                            }

                            // The same fields are copied as in the Post branch below, but from the
                            // GL transaction row.
                            SelectedRecord.Amount = _selectedGlTrans.Amount;
                            SelectedRecord.RefDate = _selectedGlTrans.RefDate;
                            SelectedRecord.PrimaryRefInt = _selectedGlTrans.Id;
                            SelectedRecord.EntityCode = _selectedGlTrans.Code;
                            SelectedRecord.EntityName = _selectedGlTrans.Name;
                            // Reference is the display text and Identifier becomes the description
                            // of new links (see SaveAddedFiles).
                            switch (docInfo.Soe.ToUpper())
                            {
                                case "CRJ":
                                    SelectedRecord.Reference = $"Reference {_selectedGlTrans.JrnlNbr}";
                                    SelectedRecord.Identifier = $"{_selectedGlTrans.JrnlNbr}";
                                    break;
                                case "INV":
                                    // The SOEType codes are compared without regard to case. Any
                                    // code other than the two handled gives an empty reference.
                                    if (string.Equals(_selectedGlTrans.SOEType, "RCV", StringComparison.OrdinalIgnoreCase))
                                    {
                                        SelectedRecord.Reference = "Receive";
                                    }
                                    else if (string.Equals(_selectedGlTrans.SOEType, "CHG", StringComparison.OrdinalIgnoreCase))
                                    {
                                        SelectedRecord.Reference = "Charge";
                                    }
                                    else
                                    {
                                        SelectedRecord.Reference = string.Empty;
                                    }

                                    SelectedRecord.Identifier = _selectedGlTrans.InvCode;
                                    break;
                                case "ARP":
                                    SelectedRecord.Reference =
                                        $"Reference {_selectedGlTrans.VoucherNbr}";
                                    SelectedRecord.Identifier = _selectedGlTrans.VoucherNbr;
                                    break;
                                case "PR":
                                    SelectedRecord.Reference = $"{_selectedGlTrans.Code} {_selectedGlTrans.HrsType}";
                                    SelectedRecord.Identifier = _selectedGlTrans.Code;
                                    break;
                                case "AP":
                                    SelectedRecord.Reference =
                                        $"Invoice {_selectedGlTrans.InvoiceNbr}";
                                    SelectedRecord.Identifier = _selectedGlTrans.InvoiceNbr;
                                    // The AP amount is the absolute total of every matched row, so
                                    // rows of -120 and -30 give 150.
                                    SelectedRecord.Amount =
                                        Math.Abs(glTable.Rows.Sum(s => s.Amount ?? 0));
                                    break;
                                default:
                                    SelectedRecord.Reference = string.Empty;
                                    break;
                            }
                        }
                        else
                        {
                            // Same mapping as the GLTrans branch above, reading from the post row.
                            SelectedRecord.Amount = _selectedPost.Amount;
                            SelectedRecord.RefDate = _selectedPost.RefDate;
                            SelectedRecord.PrimaryRefInt = _selectedPost.Id;
                            SelectedRecord.EntityCode = _selectedPost.Code;
                            SelectedRecord.EntityName = _selectedPost.Name;
                            switch (docInfo.Soe.ToUpper())
                            {
                                case "CRJ":
                                    SelectedRecord.Reference = $"Reference {_selectedPost.JrnlNbr}";
                                    SelectedRecord.Identifier = $"{_selectedPost.JrnlNbr}";
                                    break;
                                case "INV":
                                    if (string.Equals(_selectedPost.SOEType, "RCV", StringComparison.OrdinalIgnoreCase))
                                    {
                                        SelectedRecord.Reference = "Receive";
                                    }
                                    else if (string.Equals(_selectedPost.SOEType, "CHG", StringComparison.OrdinalIgnoreCase))
                                    {
                                        SelectedRecord.Reference = "Charge";
                                    }
                                    else
                                    {
                                        SelectedRecord.Reference = string.Empty;
                                    }

                                    SelectedRecord.Identifier = _selectedPost.InvCode;
                                    break;
                                case "ARP":
                                    SelectedRecord.Reference =
                                        $"Reference {_selectedPost.VoucherNbr}";
                                    SelectedRecord.Identifier = _selectedPost.VoucherNbr;
                                    break;
                                case "PR":
                                    SelectedRecord.Reference = $"{_selectedPost.Code} {_selectedPost.HrsType}";
                                    SelectedRecord.Identifier = _selectedPost.Code;
                                    break;
                                case "AP":
                                    SelectedRecord.Reference =
                                        $"Invoice {_selectedPost.InvoiceNbr}";
                                    SelectedRecord.Identifier = _selectedPost.InvoiceNbr;
                                    // As in the GLTrans branch, the AP amount is the absolute sum
                                    // over all matched post rows.
                                    SelectedRecord.Amount =
                                        Math.Abs(postTable.Rows.Sum(s => s.Amount ?? 0));
                                    break;
                                default:
                                    SelectedRecord.Reference = string.Empty;
                                    break;
                            }
                        }

                        // The post's link id becomes the secondary pair. RefreshTablesAsync
                        // matches links on this pair, and SaveAddedFiles writes it into each new
                        // link.
                        SelectedRecord.Soe = docInfo.Soe.ToUpper();
                        SelectedRecord.SecondaryRefInt = docInfo.RefInt1;
                        SelectedRecord.SecondaryRefType = docInfo.RefType1;
                        IsTransaction = true;
                        break;
                    }
                    //Vendors
                    case DocumentRefTypes.Vendor:
                    {
                        // Vendor, employee, equipment, inventory, fixed-asset, customer and driver
                        // records all follow one pattern: look up the row by RefInt1, stop with a
                        // message if it is missing, set the primary pair from the load data, and
                        // use today as RefDate.
                        string insertVendSql =
                            $"SELECT VndCode, VndName FROM VendFile WHERE VendFileId={docInfo.RefInt1}";
                        var vendTable = new WahooTable<VendFile>(_wahooConnection);
                        await vendTable.PrepareWahooQueryAndReadResults(insertVendSql);

                        var vend = vendTable.Rows.FirstOrDefault();
                        if (vend == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "No record could be found with the given ID",
                                "No Record Found", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy(false);
                            return;
                        }
                        SelectedRecord.Soe = docInfo.Soe.ToUpper();
                        SelectedRecord.PrimaryRefInt = docInfo.RefInt1;
                        SelectedRecord.PrimaryRefType = docInfo.RefType1;
                        SelectedRecord.EntityCode = vend.VndCode;
                        SelectedRecord.RefDate = DateTime.Today;
                        SelectedRecord.Reference = $"Vendor {vend.VndCode} {vend.VndName}";
                        SelectedRecord.Identifier = vend.VndCode;
                        CategoryList = [
                            DocumentCategoryTypes.Invoice,
                            DocumentCategoryTypes.Form1099,
                            DocumentCategoryTypes.W9,
                            DocumentCategoryTypes.Insurance,
                            DocumentCategoryTypes.Statement,
                            DocumentCategoryTypes.VendorPayment,
                            DocumentCategoryTypes.Other
                        ];
                        // New documents for a vendor start as W9 unless the user changes the
                        // category.
                        _defaultCategory = DocumentCategoryTypes.W9;
                    }
                        break;
                    //Employee
                    case DocumentRefTypes.Employee:
                    {
                        string insertEmpSql =
                            $"SELECT EmpNbr, LastName, FirstName, MI FROM PrFile WHERE PrFileId={docInfo.RefInt1}";
                        var empTable = new WahooTable<PrFile>(_wahooConnection);
                        await empTable.PrepareWahooQueryAndReadResults(insertEmpSql);

                        var emp = empTable.Rows.FirstOrDefault();
                        if (emp == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "No record could be found with the given ID",
                                "No Record Found", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy(false);
                            return;
                        }
                        SelectedRecord.Soe = docInfo.Soe.ToUpper();
                        SelectedRecord.PrimaryRefInt = docInfo.RefInt1;
                        SelectedRecord.PrimaryRefType = docInfo.RefType1;
                        SelectedRecord.EntityCode = emp.EmpNbr;
                        SelectedRecord.RefDate = DateTime.Today;
                        // Reference uses the employee's LastFirstFullName property, so the display
                        // name comes from that property.
                        SelectedRecord.Reference = $"Employee {emp.EmpNbr} {emp.LastFirstFullName}";
                        SelectedRecord.Identifier = emp.EmpNbr;
                        CategoryList = [
                            DocumentCategoryTypes.I9,
                            DocumentCategoryTypes.W4,
                            DocumentCategoryTypes.Paystub,
                            DocumentCategoryTypes.W2,
                            DocumentCategoryTypes.Review,
                            DocumentCategoryTypes.Incident,
                            DocumentCategoryTypes.Driver,
                            DocumentCategoryTypes.Physical,
                            DocumentCategoryTypes.FormalRequest,
                            DocumentCategoryTypes.Other
                        ];
                        _defaultCategory = DocumentCategoryTypes.I9;
                        break;
                    }
                    //Equipment
                    case DocumentRefTypes.Equipment:
                    {
                        string insertEqSql =
                            $"SELECT Code, Name FROM Equipmen WHERE EquipmenId={docInfo.RefInt1}";
                        var eqTable = new WahooTable<Equipmen>(_wahooConnection);
                        await eqTable.PrepareWahooQueryAndReadResults(insertEqSql);

                        var eq = eqTable.Rows.FirstOrDefault();
                        if (eq == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "No record could be found with the given ID",
                                "No Record Found", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy(false);
                            return;
                        }
                        SelectedRecord.Soe = docInfo.Soe.ToUpper();
                        SelectedRecord.PrimaryRefInt = docInfo.RefInt1;
                        SelectedRecord.PrimaryRefType = docInfo.RefType1;
                        SelectedRecord.EntityCode = eq.Code;
                        SelectedRecord.RefDate = DateTime.Today;
                        SelectedRecord.Reference = $"Equipment {eq.Code} {eq.Name}";
                        SelectedRecord.Identifier = eq.Code;
                        CategoryList = [
                            DocumentCategoryTypes.Warranty,
                            DocumentCategoryTypes.ManualOrder,
                            DocumentCategoryTypes.Receipt,
                            DocumentCategoryTypes.Photo,
                            DocumentCategoryTypes.Other
                        ];
                        _defaultCategory = DocumentCategoryTypes.Warranty;
                        break;
                    }
                    //Inventory
                    case DocumentRefTypes.Inventory:
                    {
                        string insertInvSql =
                            $"SELECT Code, Name FROM Inventor WHERE InventorId={docInfo.RefInt1}";
                        var invTable = new WahooTable<Inventor>(_wahooConnection);
                        await invTable.PrepareWahooQueryAndReadResults(insertInvSql);

                        var inv = invTable.Rows.FirstOrDefault();
                        if (inv == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "No record could be found with the given ID",
                                "No Record Found", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy(false);
                            return;
                        }
                        SelectedRecord.Soe = docInfo.Soe.ToUpper();
                        SelectedRecord.PrimaryRefInt = docInfo.RefInt1;
                        SelectedRecord.PrimaryRefType = docInfo.RefType1;
                        SelectedRecord.EntityCode = inv.Code;
                        SelectedRecord.RefDate = DateTime.Today;
                        SelectedRecord.Reference = $"Inventory {inv.Code} {inv.Name}";
                        SelectedRecord.Identifier = inv.Code;
                        CategoryList = [
                            DocumentCategoryTypes.Warranty,
                            DocumentCategoryTypes.ManualOrder,
                            DocumentCategoryTypes.Receipt,
                            DocumentCategoryTypes.Other
                        ];
                        _defaultCategory = DocumentCategoryTypes.ManualOrder;
                        break;
                    }
                    //Fixed Assets
                    case DocumentRefTypes.FixedAssets:
                    {
                        // The debit accounts are read here only for
                        // RelatedDocumentRepository.GetRelatedDocsForFixedAssets during refresh.
                        string insertFaSql =
                            $"SELECT Code, Name1, DebitAcct1, DebitAcct2, DebitAcct3, DebitAcct4, DebitAcct6 FROM FixedAss WHERE FixedAssId={docInfo.RefInt1}";
                        var faTable = new WahooTable<FixedAss>(_wahooConnection);
                        await faTable.PrepareWahooQueryAndReadResults(insertFaSql);

                        var fa = faTable.Rows.FirstOrDefault();
                        if (fa == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "No record could be found with the given ID",
                                "No Record Found", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy(false);
                            return;
                        }
                        SelectedRecord.Soe = docInfo.Soe.ToUpper();
                        SelectedRecord.PrimaryRefInt = docInfo.RefInt1;
                        SelectedRecord.PrimaryRefType = docInfo.RefType1;
                        SelectedRecord.EntityCode = fa.Code;
                        SelectedRecord.RefDate = DateTime.Today;
                        SelectedRecord.Reference = $"Fixed Asset {fa.Code} {fa.Name1}";
                        SelectedRecord.Identifier = fa.Code;
                        // Keeping the row lets RefreshTablesAsync reach its debit accounts without
                        // another query.
                        SelectedRecord.OrigRecord = fa;
                        CategoryList = [
                            DocumentCategoryTypes.Insurance,
                            DocumentCategoryTypes.ManualOrder,
                            DocumentCategoryTypes.Receipt,
                            DocumentCategoryTypes.Photo,
                            DocumentCategoryTypes.Other
                        ];
                        _defaultCategory = DocumentCategoryTypes.Receipt;
                        break;
                    }
                    //Purchase Orders
                    case DocumentRefTypes.PurchaseOrder:
                    {
                        string insertPoSql =
                            $"SELECT PONumber, VendorCode FROM POHeader WHERE POHeaderId={docInfo.RefInt1}";
                        var poTable = new WahooTable<POHeader>(_wahooConnection);
                        await poTable.PrepareWahooQueryAndReadResults(insertPoSql);

                        var po = poTable.Rows.FirstOrDefault();
                        if (po == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "No record could be found with the given ID",
                                "No Record Found", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy(false);
                            return;
                        }

                        // The vendor's id is looked up by code, with quotes doubled. It becomes
                        // the secondary pair, so links saved on the purchase order also carry the
                        // vendor.
                        var vendId = await _wahooConnection.ExecuteScalerAsync<int>(
                            $"SELECT VendFileId FROM VendFile WHERE VndCode='{po.VendorCode?.Replace("'", "''")}'");
                        SelectedRecord.Soe = docInfo.Soe.ToUpper();
                        SelectedRecord.SecondaryRefInt = vendId;
                        SelectedRecord.SecondaryRefType = (byte)DocumentRefTypes.Vendor;
                        SelectedRecord.PrimaryRefInt = docInfo.RefInt1;
                        SelectedRecord.PrimaryRefType = docInfo.RefType1;
                        // EntityCode keeps the PO number as text, and RefreshTablesAsync converts
                        // it back to an int for the related-document lookup.
                        SelectedRecord.EntityCode = po.PONumber.ToString();
                        SelectedRecord.RefDate = DateTime.Today;
                        SelectedRecord.Reference = $"Purchase Order {po.PONumber}";
                        SelectedRecord.Identifier = po.PONumber.ToString();
                        CategoryList = [
                            DocumentCategoryTypes.Other,
                            DocumentCategoryTypes.PurchaseOrder
                        ];
                        _defaultCategory = DocumentCategoryTypes.PurchaseOrder;
                        break;
                    }
                    //Work Orders
                    case DocumentRefTypes.WorkOrder:
                    {
                        // Work orders are looked up by WONbr, not by a table id.
                        string insertWoSql =
                            $"SELECT * FROM WorkOrde WHERE WONbr={docInfo.RefInt1}";
                        var woTable = new WahooTable<WorkOrde>(_wahooConnection);
                        await woTable.PrepareWahooQueryAndReadResults(insertWoSql);

                        var wo = woTable.Rows.FirstOrDefault();
                        if (wo == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "No record could be found with the given ID",
                                "No Record Found", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy(false);
                            return;
                        }
                        SelectedRecord.Soe = docInfo.Soe.ToUpper();
                        // The work order's equipment becomes the secondary pair, so its links also
                        // reference that equipment.
                        SelectedRecord.SecondaryRefInt = wo.EquId;
                        SelectedRecord.SecondaryRefType = (byte)DocumentRefTypes.Equipment;
                        SelectedRecord.PrimaryRefInt = docInfo.RefInt1;
                        SelectedRecord.PrimaryRefType = docInfo.RefType1;
                        SelectedRecord.EntityCode = wo.WONbr.ToString();
                        SelectedRecord.RefDate = DateTime.Today;
                        SelectedRecord.Reference = $"Work Order {wo.WONbr}";
                        SelectedRecord.Identifier = wo.WONbr.ToString();
                        CategoryList = [
                            DocumentCategoryTypes.Insurance,
                            DocumentCategoryTypes.Incident,
                            DocumentCategoryTypes.Warranty,
                            DocumentCategoryTypes.Photo,
                            DocumentCategoryTypes.Other
                        ];
                        _defaultCategory = DocumentCategoryTypes.Photo;
                        break;
                    }
                    //Customers
                    case DocumentRefTypes.Customer:
                    {
                        string insertCustSql =
                            $"SELECT CustomerCode, CustomerName FROM Customers WHERE CustomerID={docInfo.RefInt1}";
                        var custTable = new WahooTable<Customers>(_wahooConnection);
                        await custTable.PrepareWahooQueryAndReadResults(insertCustSql);

                        var cust = custTable.Rows.FirstOrDefault();
                        if (cust == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "No record could be found with the given ID",
                                "No Record Found", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy(false);
                            return;
                        }
                        SelectedRecord.Soe = docInfo.Soe.ToUpper();
                        SelectedRecord.PrimaryRefInt = docInfo.RefInt1;
                        SelectedRecord.PrimaryRefType = docInfo.RefType1;
                        SelectedRecord.EntityCode = cust.CustomerCode;
                        SelectedRecord.RefDate = DateTime.Today;
                        SelectedRecord.Reference = $"Customer {cust.CustomerCode} {cust.CustomerName}";
                        SelectedRecord.Identifier = cust.CustomerCode;
                        // Customer records hide the Soe border, as CRJ records do.
                        ShowSoeBorder = false;
                        CategoryList = [
                            DocumentCategoryTypes.Invoice,
                            DocumentCategoryTypes.Form1099,
                            DocumentCategoryTypes.Receipt,
                            DocumentCategoryTypes.Other
                        ];
                        _defaultCategory = DocumentCategoryTypes.Invoice;
                        break;
                    }
                    //Driver
                    case DocumentRefTypes.Driver:
                    {
                        // Drivers are employees looked up in PrFile. They get the employee
                        // categories except Paystub and W2.
                        string insertDriverSql =
                            $"SELECT EmpNbr, LastName, FirstName, MI FROM PrFile WHERE PrFileId={docInfo.RefInt1}";
                        var driverTable = new WahooTable<PrFile>(_wahooConnection);
                        await driverTable.PrepareWahooQueryAndReadResults(insertDriverSql);

                        var driver = driverTable.Rows.FirstOrDefault();
                        if (driver == null)
                        {
                            WpfMessageBox.Show(WpfWindow, "No record could be found with the given ID",
                                "No Record Found", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy(false);
                            return;
                        }
                        SelectedRecord.Soe = docInfo.Soe.ToUpper();
                        SelectedRecord.PrimaryRefInt = docInfo.RefInt1;
                        SelectedRecord.PrimaryRefType = docInfo.RefType1;
                        SelectedRecord.EntityCode = driver.EmpNbr;
                        SelectedRecord.RefDate = DateTime.Today;
                        SelectedRecord.Reference = $"Employee {driver.EmpNbr} {driver.LastFirstFullName}";
                        SelectedRecord.Identifier = driver.EmpNbr;
                        CategoryList = [
                            DocumentCategoryTypes.I9,
                            DocumentCategoryTypes.W4,
                            DocumentCategoryTypes.Review,
                            DocumentCategoryTypes.Incident,
                            DocumentCategoryTypes.Driver,
                            DocumentCategoryTypes.Physical,
                            DocumentCategoryTypes.FormalRequest,
                            DocumentCategoryTypes.Other
                        ];
                        _defaultCategory = DocumentCategoryTypes.I9;
                        break;
                    }
                    case DocumentRefTypes.CRJ:
                    {
                        SelectedRecord.Soe = docInfo.Soe.ToUpper();
                        // Only a Soe of CRJ fills the record. Any other Soe leaves the record
                        // holding just its Soe.
                        switch (docInfo.Soe.ToUpper())
                        {
                            case "CRJ":
                                // The secondary pair is copied only when the load data carries a
                                // second reference.
                                if (docInfo.RefInt2 != null)
                                {
                                    SelectedRecord.SecondaryRefInt = docInfo.RefInt2;
                                    SelectedRecord.SecondaryRefType = docInfo.RefType2;
                                }

                                SelectedRecord.PrimaryRefInt = docInfo.RefInt1;
                                SelectedRecord.PrimaryRefType = docInfo.RefType1;
                                SelectedRecord.EntityCode = $"{docInfo.RefInt1}";
                                SelectedRecord.RefDate = DateTime.Today;
                                SelectedRecord.Identifier = SelectedRecord.EntityCode;
                                ShowSoeBorder = false;
                                CategoryList = [
                                    DocumentCategoryTypes.Other,
                                    DocumentCategoryTypes.Receipt
                                ];
                                _defaultCategory = DocumentCategoryTypes.Receipt;
                                SelectedRecord.EntityType = "Receipt";
                                SelectedRecord.Reference = $"Receipt {SelectedRecord.PrimaryRefInt}";
                                break;
                        }

                        break;
                    }
                    default:
                        HideBusy(false);
                        // An unsupported reference type throws, and the outer catch shows the load
                        // error.
                        throw new ArgumentOutOfRangeException();
                }

                // The refresh runs before _fileManager exists, which RefreshTablesAsync does not
                // need.
                await RefreshTablesAsync();

                LoadScanSettings();
                // The file manager is created last. This is the point at which the file commands
                // start working.
                _fileManager = IDocumentManager.GetDocumentManager(DocumentFileTableForFileManager);
                // The first sort option is marked and then applied, so the list starts sorted by
                // description in the IsSortAscending direction.
                SortOptions[0] = true;
                SortOptionSelected("0");
                HideBusy(false);
            }
            catch (Exception e)
            {
                WpfMessageBox.Show(WpfWindow, "Unable to load attached documents.",
                    "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
                // A failed load leaves _fileManager null, so the window's file commands stay
                // inactive.
                HideBusy();
            }
        }

        partial void OnIsSettingCategoryChanged(bool value)
        {
            // The help topic follows the mode: the category-and-date topic while files wait for
            // categories, and the documents topic otherwise.
            if (value)
            {
                if (WpfWindow is AttachedDocumentsWindow w)
                    w.HelpContextId = GaltezaHelp.CATEGORY_AND_DATE;
            }
            else
            {
                if (WpfWindow is AttachedDocumentsWindow w)
                    w.HelpContextId = GaltezaHelp.DOCUMENTS;
            }
        }

        partial void OnSelectedDocumentLinkChanged(DisplayDocumentLink? value)
        {
            // Clearing the selection also clears the preview, so no stale image stays on screen.
            if (value == null)
            {
                SelectedDocumentPreview = new BitmapImage();
                return;
            }
            try
            {
                // The setter returns at once. The OCR text query and the preview load run on the
                // thread pool, and the preview appears in SelectedDocumentPreview when
                // LoadPreviewImage finishes.
                Task.Run(async () =>
                {
                    value.OcrText = await _wahooConnection.ExecuteScalerAsync<string>(
                        $"SELECT OcrResults FROM DocumentFile WHERE DocumentFileId={value.DocumentFileId}");
                    await LoadPreviewImage(value).ConfigureAwait(false);
                });
            }
            catch (Exception e)
            {
                WpfMessageBox.Show(WpfWindow, "An error occurred while loading the document preview.",
                    "Preview Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, e);
            }
        }
    }
}
