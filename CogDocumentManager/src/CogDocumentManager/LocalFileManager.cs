/*
 * Stores PDFs in a folder tree on a local disk or, with the network flag, on a Windows file share,
 * and keeps one DocumentFile row for each stored file. Adding a file hashes it with CRC-64 to find
 * a duplicate row and runs OCR on it. It then writes the row to get its id and saves the PDF as
 * '<id><extension>' under a quarterly subfolder of the root. Loading and deleting read the row by
 * id and rebuild that same path from the row's EntryDate and the original file extension; viewing
 * and previewing go through the load method. Network access goes through NetworkConnect, whose
 * _isConnected flag is shared by all methods and cleared by callers before a retry.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using Syncfusion.OCRProcessor;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Security;
using Syncfusion.PdfToImageConverter;
using System.IO;
using System.IO.Hashing;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Windows.Win32;
using Windows.Win32.NetworkManagement.WNet;
using WahooORM;

namespace CogDocumentManager
{
    /// <summary>
    /// Local File storage manager for utilizing the Document Manager with files that are stored locally.
    /// </summary>
    public class LocalFileManager : IDocumentManager
    {
        /// <summary>
        /// Shared by every method: each one queries into this table and then takes its first row as
        /// the matching record.
        /// </summary>
        private WahooTable<DocumentFile> _documentFileTable;
        /// <summary>
        /// Base folder for stored files; each file lives under this root, then a quarterly
        /// subfolder, then '&lt;DocumentFileId&gt;&lt;extension&gt;'.
        /// </summary>
        private string _rootPath;
        /// <summary>
        /// When true, methods call NetworkConnect before touching files, and they retry once after
        /// clearing _isConnected when a path is missing.
        /// </summary>
        private bool _isNetworkFile;
        /// <summary>
        /// Cached connection state; once it is true, NetworkConnect returns at once without calling
        /// the Windows API again.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// Only stores its arguments; no connection is made until a method needs the share.
        /// </summary>
        public LocalFileManager(WahooTable<DocumentFile> documentFileTable, string rootPath, bool isNetwork = false)
        {
            _documentFileTable = documentFileTable;
            _rootPath = rootPath;
            _isNetworkFile = isNetwork;
        }


        /// <summary>
        /// Adds a new Document Manager File. The File Path of the source file is then used to add the PDF to the Document Manager viewer.
        /// </summary>
        /// <param name="sourceFilePath"> The file path to the source PDF file. </param>
        /// <param name="enteredBy"> The Employee Id of the employee entering the file. </param>
        /// <param name="fileDescription"> An optional File Description that can be attached to the file. </param>
        /// <param name="documentPassword"> An optional File Password that will be applied to the PDF. </param>
        /// <param name="existingParentDocId">An optional Parent Doc Id when adding documents of an Admin Project.</param>
        /// <param name="soe">An optional SOE value when adding documents to an Admin Project.</param>
        /// <param name="quietMode">An optional Quiet Mode setting for users to set if they don't want message boxes popping up or if they want to do their own error handling.</param>
        /// <returns> Returns a <see cref="DocumentManagerResults"/> with the Document Manager File Id. </returns>
        public async Task<DocumentManagerResults> AddDocumentManagerFileAsync(
            string sourceFilePath,
            int enteredBy,
            string fileDescription,
            string documentPassword,
            int? existingParentDocId,
            string soe,
            bool quietMode = false)
        {
            // The outer handler catches anything the inner steps do not, such as OCR or database
            // update failures. It shows a message unless quietMode is set, then falls through to
            // an empty result.
            try
            {
                #region Reading Document

                // Only the name and extension are taken from the path, and the extension check
                // runs before the file is opened: 'scan.PDF' passes the case-insensitive compare,
                // while 'scan.txt' is refused.
                var originalFilename = Path.GetFileName(sourceFilePath);
                var fileExtension = Path.GetExtension(originalFilename);
                if (!string.Equals(fileExtension, ".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    if (!quietMode)
                        WpfMessageBox.Show(
                            null,
                            "The file that was entered was not a .pdf file.",
                            "Unable to Store Non PDF",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    // An empty DocumentManagerResults, with no FileId, is the failure signal that
                    // every early exit in this method returns.
                    return new DocumentManagerResults();
                }
                // Connects to the share before the source file is checked; reachability of the
                // root folder itself is checked again after OCR.
                if (_isNetworkFile) NetworkConnect();

                var fileInfo = new FileInfo(sourceFilePath);

                // A missing source file ends the add before any hashing or database work.
                if (!fileInfo.Exists)
                {
                    if (!quietMode)
                        WpfMessageBox.Show(
                            null,
                            "The Document that was entered was not found.",
                            "Unable to Find Entered Document",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    return new DocumentManagerResults();
                }

                long fileSize;
                long crc;
                try
                {
                    // The whole file is streamed through Crc64 to produce a content hash, which is
                    // used below to detect the same document added earlier.
                    await using var fs = fileInfo.OpenRead();
                    var c64 = new Crc64();
                    await c64.AppendAsync(fs);
                    // The unsigned hash is cast to long for the Crc64bit column. In the default
                    // unchecked context, hashes above long.MaxValue become negative numbers with
                    // the same bits, so equal files still give equal values.
                    crc = (long)c64.GetCurrentHashAsUInt64();

                    fileSize = fileInfo.Length;
                }
                catch (Exception ex)
                {
                    if (!quietMode)
                        WpfMessageBox.Show(
                            null,
                            "There was an issue opening the Document that was entered.",
                            "Unable to Open Entered Document",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error,
                            ex: ex);
                    return new DocumentManagerResults();
                }


                var fileDate = File.GetLastWriteTime(sourceFilePath);
                // Drops the sub-second part of the last write time. Unary minus binds first, so
                // the expression is (-Ticks) % TicksPerSecond: for 12,345,678 ticks that gives
                // -2,345,678, and adding it leaves 10,000,000, an exact second.
                fileDate = fileDate.AddTicks(-1 * fileDate.Ticks % TimeSpan.TicksPerSecond);

                // FileShare.ReadWrite lets the source be opened while another process has it open
                // for writing. The stream is disposed only when the method ends, after the
                // document has been saved and closed.
                await using var fileStream = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                PdfLoadedDocument loadedDocument;
                try
                {
                    // A null password is passed as an empty string. A wrong password raises
                    // PdfInvalidPasswordException and ends the add, while other load errors go to
                    // the outer handler.
                    loadedDocument = new PdfLoadedDocument(fileStream, documentPassword ?? string.Empty);
                }
                catch (PdfInvalidPasswordException)
                {
                    if (!quietMode)
                        WpfMessageBox.Show(
                            null,
                            "The password entered did not match the PDF password.",
                            "PDF Could Not Be Opened",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    return new DocumentManagerResults();
                }

                // The page count is taken before OCR and is stored both on the row and in the PDF
                // metadata.
                var pageCount = loadedDocument.Pages.Count;

                // These encryption settings are set on the loaded document, the same object that
                // is saved to the store later in this method.
                var security = loadedDocument.Security;
                security.KeySize = PdfEncryptionKeySize.Key256Bit;
                security.Algorithm = PdfEncryptionAlgorithm.AESx256;
                security.EncryptionOptions = PdfEncryptionOptions.None;


                #endregion

                #region OCR Results
                // The OCR engine binaries are chosen by process bitness, from
                // runtimes\TesseractBinaries\4.0\x64 or x86 beside the executing assembly.
                var currentProcessPlatform = Environment.Is64BitProcess ? "x64" : "x86";
                var mainDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
                var binariesPath = Path.Combine(mainDir, "runtimes\\TesseractBinaries\\4.0\\" + currentProcessPlatform + "\\");
                using (var processor = new OCRProcessor(binariesPath))
                {
                    processor.Settings.Language = "eng";
                    // OCR runs in English with the language pack folder beside the assembly, and
                    // it works on the loaded document itself, which is the one saved to the store
                    // later.
                    processor.PerformOCR(loadedDocument, 0, 0, Path.Combine(mainDir, "runtimes\\LanguagePack\\"));
                }

                // Only the first page's text is kept. RemoveExtraWhitespaces tidies it before
                // storage, and an empty result is stored as null further down.
                var ocrText = loadedDocument.Pages[0].ExtractText();
                var cleanOcrText = HelperFunctions.RemoveExtraWhitespaces(ocrText);
                #endregion

                #region Network Connect
                // Network Connection
                if (_isNetworkFile && !Directory.Exists(_rootPath))
                {
                    // Clearing the flag makes NetworkConnect call the Windows API again instead of
                    // returning on the cached state. If the credentials are not configured, it
                    // returns without setting the flag, so this branch then fails and reports the
                    // share as unreachable.
                    _isConnected = false;
                    NetworkConnect();
                    if (!_isConnected || !Directory.Exists(_rootPath))
                    {
                        if (!quietMode)
                            WpfMessageBox.Show(
                                "Could not connect to the Network Share.",
                                "Unable To Connect",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);

                        return new DocumentManagerResults();
                    }
                }
                #endregion

                try
                {
                    // Change notifications on the rows are paused while the query reads results,
                    // and they are turned back on afterwards.
                    _documentFileTable.Rows.SuppressChangeNotifications = true;
                    // The duplicate lookup matches on the CRC alone; the first row returned, if
                    // there is one, is taken as the existing record for this content.
                    await _documentFileTable.PrepareWahooQueryAndReadResults<DocumentFile>($"select * from DocumentFile where Crc64bit={crc}");

                    _documentFileTable.Rows.SuppressChangeNotifications = false;
                }
                catch (Exception ex)
                {
                    if (!quietMode)
                        WpfMessageBox.Show(
                            null,
                            "There was an issue loading Documents.",
                            "Documents Could Not Be Loaded",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error,
                            ex: ex);
                    return new DocumentManagerResults();
                }

                var existingFile = _documentFileTable.Rows.FirstOrDefault();
                // With quietMode a duplicate is overwritten without asking. Otherwise, answering
                // No closes the document and returns an empty result, and Yes reuses the existing
                // row and its id.
                if (existingFile != null)
                {
                    if (!quietMode && WpfMessageBox.Show(
                            "The Document entered is a duplicate entry. Would you like to overwrite the existing Document?",
                            "Duplicate Document Detected",
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        loadedDocument.Close(true);
                        return new DocumentManagerResults();
                    }
                }
                else existingFile = _documentFileTable.NewRow(true);

                // Either the duplicate row or the row from NewRow(true) is filled here. An
                // overwrite therefore replaces every stored field, including description and Soe,
                // with the new values.
                _documentFileTable.Rows.SuppressChangeNotifications = true;
                existingFile.EnteredBy = enteredBy;
                existingFile.EntryDate = DateTime.Now;
                existingFile.FileSize = fileSize;
                existingFile.FileDate = fileDate;
                existingFile.OriginalFilename = originalFilename;
                existingFile.PageCount = pageCount;
                existingFile.Description = fileDescription;
                // An empty or null OCR result is stored as null rather than as an empty string.
                existingFile.OcrResults = string.IsNullOrEmpty(cleanOcrText) ? null : cleanOcrText;
                // For a new row without a supplied parent this line runs before UpdateAsync, so
                // ParentDocId gets the id held before the save, not the id assigned by the insert.
                existingFile.ParentDocId = existingParentDocId ?? existingFile.DocumentFileId;
                existingFile.Soe = soe;
                existingFile.Crc64bit = crc;
                // Saving the row gives the DocumentFileId that is read right after and used in
                // both the metadata and the stored file name, so the PDF can only be written after
                // this call.
                await _documentFileTable.UpdateAsync();

                var finalFileId = existingFile.DocumentFileId;
                _documentFileTable.Rows.SuppressChangeNotifications = false;

                // The row's values are copied into the PDF's custom metadata, so the stored file
                // carries its own id, dates, size, name and page count. A null description or Soe
                // becomes an empty string.
                loadedDocument.DocumentInformation.CustomMetadata["DocumentFileId"] = finalFileId.ToString();
                loadedDocument.DocumentInformation.CustomMetadata["EnteredBy"] = enteredBy.ToString();
                loadedDocument.DocumentInformation.CustomMetadata["EntryDate"] = DateTime.Now.ToString();
                loadedDocument.DocumentInformation.CustomMetadata["FileDate"] = fileDate.ToString();
                loadedDocument.DocumentInformation.CustomMetadata["FileSize"] = fileSize.ToString();
                loadedDocument.DocumentInformation.CustomMetadata["OriginalFilename"] = originalFilename;
                loadedDocument.DocumentInformation.CustomMetadata["PageCount"] = pageCount.ToString();
                loadedDocument.DocumentInformation.CustomMetadata["Description"] = fileDescription ?? string.Empty;
                loadedDocument.DocumentInformation.CustomMetadata["Soe"] = soe ?? string.Empty;

                // The folder comes from the current time here, while load and delete derive it
                // from the row's EntryDate through the same helper. Both must map to the same
                // quarterly folder for the file to be found again.
                var finalPath = Path.Combine(_rootPath, HelperFunctions.GetQuarterlyDirectory(DateTime.Now));
                // The stored name is the id plus the source extension as typed, so id 42 from
                // 'Scan.PDF' gives '42.PDF'. Load and delete take the extension from
                // OriginalFilename, which yields the same text.
                var finalFilename = $"{finalFileId}{fileExtension}";
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(finalPath);

                var savePath = Path.Combine(finalPath, finalFilename);
                var saved = false;
                // FileMode.Create replaces any file already at this path, which is how an
                // overwritten duplicate, keeping its id, replaces its stored PDF.
                await using (var localFileStream = new FileStream(savePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    try
                    {
                        loadedDocument.Save(localFileStream);
                        saved = true;
                    }
                    catch (Exception ex)
                    {
                        if (!quietMode)
                            WpfMessageBox.Show(
                                null,
                                "There was an issue saving the entered Document.",
                                "Document Could Not Be Saved",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error,
                                ex: ex);
                    }
                }
                // The document is closed and disposed whether or not the save worked.
                loadedDocument.Close(true);
                loadedDocument.Dispose();

                // When saving fails, the database row has already been written, and an empty
                // result is returned. A save exception is swallowed here and detected through the
                // saved flag together with checking whether the file exists.
                if (saved && File.Exists(savePath)) return new DocumentManagerResults { FileId = finalFileId };
            }
            catch (Exception ex)
            {
                if (!quietMode)
                    WpfMessageBox.Show(
                        null,
                        "There was an issue storing the Document that was entered.",
                        "Unable to Store Document",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        ex: ex);
            }

            // Reached after any failure caught by the outer handler, or after a save that left no
            // file.
            return new DocumentManagerResults();
        }

        /// <summary>
        /// Copies a Document Manager File. The Document Manager File Id of the source file is then used to add the copied PDF to the Document Manager viewer.
        /// </summary>
        /// <returns> Returns a <see cref="DocumentManagerResults"/> with the copied Document Manager File Id. </returns>
        public async Task<DocumentManagerResults> CopyDocumentManagerFileAsync()
        {
            // Returns an empty result without copying anything.
            await Task.CompletedTask;

            return new DocumentManagerResults();
        }

        /// <summary>
        /// Deletes a Document Manager File.
        /// </summary>
        /// <param name="fileId"> The Id of the file within the Document Manager.</param>
        /// <returns> Returns a <see cref="DocumentManagerResults"/> with whether or not the Document Manager File was deleted. </returns>
        public async Task<DocumentManagerResults> DeleteDocumentManagerFileAsync(int fileId)
        {
            // Unlike the add method, delete has no quiet mode and shows every error in a message
            // box.
            try
            {
                _documentFileTable.Rows.SuppressChangeNotifications = true;
                // The id is written into the query text, and the first row read back is the record
                // to delete.
                await _documentFileTable.PrepareWahooQueryAndReadResults<DocumentFile>($"select * from DocumentFile where DocumentFileId={fileId}");
                _documentFileTable.Rows.SuppressChangeNotifications = false;
            }
            catch (Exception ex)
            {
                WpfMessageBox.Show(
                    null,
                    "There was an issue loading Documents.",
                    "Documents Could Not Be Loaded",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    ex: ex);
                return new DocumentManagerResults();
            }

            try
            {
                var file = _documentFileTable.Rows.FirstOrDefault();
                if (file is null)
                {
                    WpfMessageBox.Show(
                        "The File Id that was entered was not found.",
                        "File Not Found",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return new DocumentManagerResults();
                }

                var entryDate = HelperFunctions.GetQuarterlyDirectory(file.EntryDate);
                var extension = Path.GetExtension(file.OriginalFilename);

                // Rebuilds the stored path the same way the add method wrote it: the root, the
                // quarterly folder of EntryDate, then '<id><extension>'.
                var path = Path.Combine(_rootPath, entryDate, $"{file.DocumentFileId}{extension}");

                if (_isNetworkFile) NetworkConnect();
                // A missing file on a network store gets one retry with a fresh connection before
                // it is reported; on a local store it is reported at once. In both cases the row
                // is left in place.
                if (!File.Exists(path))
                {
                    if (_isNetworkFile)
                    {
                        _isConnected = false;
                        NetworkConnect();

                        if (!_isConnected || !File.Exists(path))
                        {
                            WpfMessageBox.Show(
                                "The File was not found.",
                                "File Not Found",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                            return new DocumentManagerResults();
                        }
                    }
                    else
                    {
                        WpfMessageBox.Show(
                            "The File was not found.",
                            "File Not Found",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        return new DocumentManagerResults();
                    }
                }

                // The file is deleted first, and the row only once the file is confirmed gone. A
                // file that remains without an exception leaves the row as well and falls through
                // to the empty result.
                File.Delete(path);
                if (!File.Exists(path))
                {
                    _documentFileTable.Rows.SuppressChangeNotifications = true;
                    _documentFileTable.DeleteRow(file);
                    await _documentFileTable.UpdateAsync();
                    _documentFileTable.Rows.SuppressChangeNotifications = false;
                    return new DocumentManagerResults { FileDeleted = true };
                }
            }
            catch (Exception ex)
            {
                WpfMessageBox.Show(
                    null,
                    "There was an issue deleting the file that was entered.",
                    "File Deletion Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    ex: ex);
            }

            return new DocumentManagerResults();
        }

        /// <summary>
        /// Loads a Document Manager File.
        /// </summary>
        /// <param name="fileId"> The Id of the file within the Document Manager. </param>
        /// <returns> The <see cref="Task"/> of loading the Document within the Document Manager. </returns>
        public async Task DisplayPdfAsync(int fileId)
        {
            try
            {
                // Reads the PDF through LoadDocumentManagerFileAsync, which shows its own
                // messages, so a failed load simply shows nothing here.
                var results = await LoadDocumentManagerFileAsync(fileId);
                if (results.LoadedDocument is not null)
                {
                    // The document is saved as a copy under the app's temp folder with a random
                    // name, and the viewer opens that copy rather than the stored file.
                    var pdfPath = Path.Combine(
                        GaltezaLocalFilePaths.LocalAppDataTempPath,
                        Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".pdf");
                    results.LoadedDocument.Save(pdfPath);

                    // The title is the original file name. Only when it is null does the fallback
                    // apply, which is FileId plus '.pdf', because ?? binds more loosely than +.
                    string title = results.DisplayTitle ?? results.FileId.ToString() + ".pdf";
                    var startCog = new StartCogPdfViewer(pdfPath, null, title);
                    startCog.DisplayPdf();
                }
            }
            catch (Exception ex)
            {
                WpfMessageBox.Show(
                    null,
                    "An error occurred while loading documents for viewing. Please try again.",
                    "Document View Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    MessageBoxResult.OK,
                    ex: ex);
            }
        }

        /// <summary>
        /// Loads a Document Manager File.
        /// </summary>
        /// <param name="fileId"> The Id of the file within the Document Manager. </param>
        /// <returns> Returns a <see cref="DocumentManagerResults"/> with the PDF of the Document Manager File. </returns>
        public async Task<DocumentManagerResults> LoadDocumentManagerFileAsync(int fileId)
        {
            try
            {
                // The record is read only to get EntryDate and OriginalFilename, which locate the
                // file on disk.
                _documentFileTable.Rows.SuppressChangeNotifications = true;
                await _documentFileTable.PrepareWahooQueryAndReadResults<DocumentFile>($"select * from DocumentFile where DocumentFileId={fileId}");
                _documentFileTable.Rows.SuppressChangeNotifications = false;
            }
            catch (Exception ex)
            {
                WpfMessageBox.Show(
                    null,
                    "There was an issue loading Documents.",
                    "Documents Could Not Be Loaded",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    ex: ex);
                return new DocumentManagerResults();
            }

            try
            {
                if (_isNetworkFile) NetworkConnect();

                var documentFile = _documentFileTable.Rows.FirstOrDefault();
                if (documentFile is null)
                {
                    WpfMessageBox.Show(
                        "The Document was not found.",
                        "Document Not Found",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return new DocumentManagerResults();
                }

                var entryDate = HelperFunctions.GetQuarterlyDirectory(documentFile.EntryDate);
                var extension = Path.GetExtension(documentFile.OriginalFilename);
                // Unlike delete, the name is built from the requested fileId rather than from the
                // row's id; both come from the same where clause.
                var filename = $"{fileId}{extension}";

                var path = Path.Combine(_rootPath, entryDate, filename);

                // Uses the same single network retry as delete before reporting the file as
                // missing.
                if (!File.Exists(path))
                {
                    if (_isNetworkFile)
                    {
                        _isConnected = false;
                        NetworkConnect();

                        if (!_isConnected || !File.Exists(path))
                        {
                            WpfMessageBox.Show(
                                "The File was not found.",
                                "File Not Found",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                            return new DocumentManagerResults();
                        }
                    }
                    else
                    {
                        WpfMessageBox.Show(
                            "The File was not found.",
                            "File Not Found",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        return new DocumentManagerResults();
                    }
                }

                // The PDF is opened with an empty password and returned open to the caller, with
                // the original file name as its display title.
                var loadedDoc = new PdfLoadedDocument(path, string.Empty);
                return new DocumentManagerResults { LoadedDocument = loadedDoc, DisplayTitle = documentFile.OriginalFilename };
            }
            catch (Exception ex)
            {
                WpfMessageBox.Show(
                    null,
                    "There was an issue loading the Document.",
                    "Document Could Not Be Loaded",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    ex: ex);
            }

            return new DocumentManagerResults();
        }

        /// <summary>
        /// Loads a Document Manager Preview Image of the first image within the Document Manager File.
        /// </summary>
        /// <param name="fileId"> The Id of the file within the Document Manager to load the preview image from.</param>
        /// <returns> Returns a <see cref="DocumentManagerResults"/> with the <see cref="BitmapImage"/> of the preview image within the Document Manager File. </returns>
        public async Task<DocumentManagerResults> LoadPreviewImageAsync(int fileId)
        {
            try
            {
                // The preview is built from the first page only.
                var results = await LoadDocumentManagerFileAsync(fileId);
                if (results.LoadedDocument is not null)
                {
                    using var fileMemoryStream = new MemoryStream();

                    // The first page is copied into a new one-page document, so the image
                    // converter loads only that page.
                    using (var singlePageDocument = new PdfDocument())
                    {
                        singlePageDocument.ImportPage(results.LoadedDocument, 0);
                        singlePageDocument.Save(fileMemoryStream);
                        singlePageDocument.Close();
                    }

                    // Save leaves the stream at its end, so it is rewound before the converter
                    // reads it.
                    fileMemoryStream.Position = 0;

                    var pdfConverter = new PdfToImageConverter();
                    pdfConverter.Load(fileMemoryStream);

                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // The page image is streamed into a BitmapImage, and the returned stream is
                    // rewound before EndInit so decoding starts at its beginning.
                    bitmapImage.StreamSource = pdfConverter.Convert(0, false, true);
                    bitmapImage.StreamSource.Position = 0;
                    bitmapImage.EndInit();
                    // Freezing makes the image read-only, so it can be used from threads other
                    // than the one that created it.
                    bitmapImage.Freeze();

                    return new DocumentManagerResults { PreviewImage = bitmapImage };
                }
            }
            catch (Exception ex)
            {
                WpfMessageBox.Show(
                    null,
                    "There was an issue loading the preview image. Please try again.",
                    "Load Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    ex: ex);
            }
            return new DocumentManagerResults();
        }

        /// <summary>
        /// Sets up a connection to a network file share.
        /// </summary>
        public void NetworkConnect()
        {
            try
            {
                // Returns at once when already connected, and also when either network credential
                // is blank; in both cases _isConnected is left as it was.
                if (_isConnected) return;
                if (string.IsNullOrEmpty(DocManagerData.NetworkFileDirectoryUsername) ||
                    string.IsNullOrEmpty(DocManagerData.NetworkFileDirectoryPassword)) return;

                // The root path string is pinned with fixed so the raw pointer stored in
                // NETRESOURCEW stays valid through the native call. The remote name comes from the
                // shared setting, not from _rootPath.
                unsafe
                {
                    fixed (char* pDocManagementRootPath = DocManagerData.DocManagementRootPath)
                    {
                        var nr = new NETRESOURCEW
                        { lpRemoteName = new Windows.Win32.Foundation.PWSTR(pDocManagementRootPath), };

                        // Each recognised error code shows a message box. A busy or cancelled
                        // result is retried once with the same resource and credentials, and a
                        // message is shown if the retry also returns non-zero.
                        switch (PInvoke.WNetAddConnection2W(
                                     in nr,
                                     DocManagerData.NetworkFileDirectoryPassword,
                                     DocManagerData.NetworkFileDirectoryUsername,
                                     0))
                        {
                            case Windows.Win32.Foundation.WIN32_ERROR.ERROR_ACCESS_DENIED:
                                WpfMessageBox.Show(
                                    null,
                                    "The user does not have permission to access the Network Share.",
                                    "Unable to Connect to Network Share",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                                break;

                            case Windows.Win32.Foundation.WIN32_ERROR.ERROR_NO_NETWORK:
                            case Windows.Win32.Foundation.WIN32_ERROR.ERROR_BAD_NET_NAME:
                                WpfMessageBox.Show(
                                    null,
                                    "The specified Network Share could not be found.",
                                    "Unable to Connect to Network Share",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                                break;

                            case Windows.Win32.Foundation.WIN32_ERROR.ERROR_BAD_USERNAME:
                                WpfMessageBox.Show(
                                    null,
                                    "The username entered for the Network Share is invalid.",
                                    "Unable to Connect to Network Share",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                                break;

                            case Windows.Win32.Foundation.WIN32_ERROR.ERROR_INVALID_PASSWORD:
                                WpfMessageBox.Show(
                                    null,
                                    "The password entered for the Network Share is invalid.",
                                    "Unable to Connect to Network Share",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                                break;

                            case Windows.Win32.Foundation.WIN32_ERROR.ERROR_BUSY:
                            case Windows.Win32.Foundation.WIN32_ERROR.ERROR_CANCELLED:
                                if (PInvoke.WNetAddConnection2W(
                                        in nr,
                                        DocManagerData.NetworkFileDirectoryPassword,
                                        DocManagerData.NetworkFileDirectoryUsername,
                                        0) != 0)
                                {
                                    WpfMessageBox.Show(
                                        null,
                                        "Unable to Connect to Network Share",
                                        "Unable to Connect to Network Share",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Error);
                                }
                                break;
                        }

                        _isConnected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                WpfMessageBox.Show(
                    null,
                    "There was an issue connecting to the Network Share.",
                    "Unable to Connect to Network Share",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    ex: ex);
            }
        }
    }
}
