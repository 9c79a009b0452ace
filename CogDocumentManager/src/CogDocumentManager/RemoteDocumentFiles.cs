/*
 * Stores PDFs in a cloud file store, with one DocumentFile table row for each document. AddAsync
 * checks the file, hashes it with CRC-64, opens it with its password, sets AES-256 security and
 * runs OCR on it. It then reuses the row whose hash matches or adds a new one, saves the row,
 * embeds the row's values as PDF metadata and uploads the result to a path built from the row.
 * DeleteAsync, LoadAsync and the display and preview methods find a row by id through
 * ReadRowAsync, which leaves that row as the table's only row, and rebuild the same path from it.
 * Caught failures return an empty DocumentManagerResults and show a message box, except when
 * AddAsync runs in quiet mode.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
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
using WahooORM;

namespace CogDocumentManager;

/// <summary>
/// Where a cloud file manager keeps the stored PDFs: paths are relative to the service's drive,
/// "/" separated.
/// </summary>
public interface IRemoteFileStore
{
    /// <summary>
    /// Each store here replaces a file that already exists at the path; callers pass content
    /// rewound to its start.
    /// </summary>
    Task UploadAsync(string path, Stream content);

    /// <summary>The file's bytes, or null when the service has no file at that path.</summary>
    Task<Stream?> DownloadAsync(string path);

    /// <summary>False when the service has no file at that path.</summary>
    Task<bool> DeleteAsync(string path);
}

/// <summary>
/// The Document Manager's file work for the cloud services, as LocalFileManager does it on disk:
/// one DocumentFile row per document (found again by its CRC), the encrypted PDF kept as
/// RootPath/yyyyQ/id.pdf in the service.
/// </summary>
public class RemoteDocumentFiles
{
    private readonly IRemoteFileStore _store;
    private readonly WahooTable<DocumentFile> _documentFileTable;
    private readonly string _rootPath;

    public RemoteDocumentFiles(IRemoteFileStore store, WahooTable<DocumentFile> documentFileTable, string rootPath)
    {
        _store = store;
        _documentFileTable = documentFileTable;
        // Backslashes become "/" and outer separators are trimmed: "\Docs\Pdf\" becomes
        // "Docs/Pdf", and null becomes empty.
        _rootPath = (rootPath ?? string.Empty).Replace('\\', '/').Trim('/');
    }

    /// <summary>
    /// The path depends on EntryDate, the id and the original extension, so the row must be read
    /// before its file can be found. For example, root "Docs", id 42 and "scan.PDF" give
    /// "Docs/&lt;quarter dir&gt;/42.PDF"; with an empty root, TrimStart drops the leading "/".
    /// </summary>
    private string PathOf(DocumentFile file) =>
        $"{_rootPath}/{HelperFunctions.GetQuarterlyDirectory(file.EntryDate)}/{file.DocumentFileId}{Path.GetExtension(file.OriginalFilename)}".TrimStart('/');

    public async Task<DocumentManagerResults> AddAsync(string sourceFilePath, int enteredBy, string fileDescription,
        string documentPassword, string soe, bool quietMode)
    {
        try
        {
            var originalFilename = Path.GetFileName(sourceFilePath);
            // The extension test ignores case. quietMode only hides the dialog; the result is
            // empty either way.
            if (!string.Equals(Path.GetExtension(originalFilename), ".pdf", StringComparison.OrdinalIgnoreCase))
            {
                if (!quietMode)
                    WpfMessageBox.Show(null, "The file that was entered was not a .pdf file.", "Unable to Store Non PDF",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                return new DocumentManagerResults();
            }

            var fileInfo = new FileInfo(sourceFilePath);
            if (!fileInfo.Exists)
            {
                if (!quietMode)
                    WpfMessageBox.Show(null, "The Document that was entered was not found.", "Unable to Find Entered Document",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                return new DocumentManagerResults();
            }

            long crc;
            // The CRC covers every byte of the file and is the key used further down to detect a
            // duplicate.
            await using (var fs = fileInfo.OpenRead())
            {
                var c64 = new Crc64();
                await c64.AppendAsync(fs);
                // The unsigned hash is reinterpreted as signed to fit the Crc64bit column. Hashes
                // at or above 2^63 are stored as negative values, but they still compare
                // consistently.
                crc = (long)c64.GetCurrentHashAsUInt64();
            }

            var fileDate = File.GetLastWriteTime(sourceFilePath);
            // Drops the sub-second part. C#'s remainder keeps the sign of the dividend, so -Ticks
            // % TicksPerSecond is minus the fraction; for example, 10:15:30.7 becomes 10:15:30.
            fileDate = fileDate.AddTicks(-1 * fileDate.Ticks % TimeSpan.TicksPerSecond);

            // ReadWrite sharing lets the file open while another process holds it for writing. The
            // stream stays open until the method ends because the loaded document reads from it.
            await using var fileStream = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            PdfLoadedDocument loadedDocument;
            try
            {
                // A null password is passed as empty; a wrong password raises
                // PdfInvalidPasswordException, which is handled below.
                loadedDocument = new PdfLoadedDocument(fileStream, documentPassword ?? string.Empty);
            }
            catch (PdfInvalidPasswordException)
            {
                if (!quietMode)
                    WpfMessageBox.Show(null, "The password entered did not match the PDF password.", "PDF Could Not Be Opened",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                return new DocumentManagerResults();
            }

            var pageCount = loadedDocument.Pages.Count;
            var security = loadedDocument.Security;
            // These settings take effect when the document is saved to memory further down.
            security.KeySize = PdfEncryptionKeySize.Key256Bit;
            security.Algorithm = PdfEncryptionAlgorithm.AESx256;
            security.EncryptionOptions = PdfEncryptionOptions.None;

            var mainDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
            var platform = Environment.Is64BitProcess ? "x64" : "x86";
            // The Tesseract binaries are taken from the folder beside this assembly that matches
            // the process bitness, x64 or x86.
            using (var processor = new OCRProcessor(Path.Combine(mainDir, "runtimes\\TesseractBinaries\\4.0\\" + platform + "\\")))
            {
                processor.Settings.Language = "eng";
                processor.PerformOCR(loadedDocument, 0, 0, Path.Combine(mainDir, "runtimes\\LanguagePack\\"));
            }
            // Only the first page's text is kept, with runs of whitespace collapsed.
            var ocrText = HelperFunctions.RemoveExtraWhitespaces(loadedDocument.Pages[0].ExtractText());

            // The CRC is passed as parameter @p0. A null or DBNull result means no stored document
            // has this hash.
            var existingId = await _documentFileTable.PortalInterfaceCalls.ExecuteParameterizedScalerAsync("select DocumentFileId from DocumentFile where Crc64bit=@p0", [crc]);
            // If the matching row cannot be read back, the document is treated as new.
            var existingFile = existingId is null or DBNull ? null : await ReadRowAsync(Convert.ToInt32(existingId));
            if (existingFile != null)
            {
                // In quiet mode a duplicate is overwritten without asking. Answering No closes the
                // document and stores nothing.
                if (!quietMode && WpfMessageBox.Show(
                        "The Document entered is a duplicate entry. Would you like to overwrite the existing Document?",
                        "Duplicate Document Detected", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    loadedDocument.Close(true);
                    return new DocumentManagerResults();
                }
            }
            else existingFile = _documentFileTable.NewRow(true);

            // Every field is overwritten for a duplicate too, including EntryDate, which also
            // decides the quarterly folder in the path.
            existingFile.EnteredBy = enteredBy;
            existingFile.EntryDate = DateTime.Now;
            existingFile.FileSize = fileInfo.Length;
            existingFile.FileDate = fileDate;
            existingFile.OriginalFilename = originalFilename;
            existingFile.PageCount = pageCount;
            existingFile.Description = fileDescription;
            // Empty OCR text is stored as null.
            existingFile.OcrResults = string.IsNullOrEmpty(ocrText) ? null : ocrText;
            existingFile.Soe = soe;
            existingFile.Crc64bit = crc;
            // The row is saved before the metadata and path are built, because both use the
            // DocumentFileId the row holds after this call.
            await _documentFileTable.UpdateAsync();

            var metadata = loadedDocument.DocumentInformation.CustomMetadata;
            metadata["DocumentFileId"] = existingFile.DocumentFileId.ToString();
            metadata["EnteredBy"] = enteredBy.ToString();
            metadata["EntryDate"] = existingFile.EntryDate.ToString();
            metadata["FileDate"] = fileDate.ToString();
            metadata["FileSize"] = fileInfo.Length.ToString();
            metadata["OriginalFilename"] = originalFilename;
            metadata["PageCount"] = pageCount.ToString();
            // A null description or Soe becomes an empty string in the metadata.
            metadata["Description"] = fileDescription ?? string.Empty;
            metadata["Soe"] = soe ?? string.Empty;

            // The document is saved with the security settings above, closed, and rewound so the
            // upload reads from the start.
            using var content = new MemoryStream();
            loadedDocument.Save(content);
            loadedDocument.Close(true);
            content.Position = 0;
            await _store.UploadAsync(PathOf(existingFile), content);
            return new DocumentManagerResults { FileId = existingFile.DocumentFileId };
        }
        catch (Exception ex)
        {
            // Any exception from the steps above ends here, with a dialog unless in quiet mode,
            // and falls through to an empty result.
            if (!quietMode)
                WpfMessageBox.Show(null, "There was an issue storing the Document that was entered.", "Unable to Store Document",
                    MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }

        return new DocumentManagerResults();
    }

    private async Task<DocumentFile?> ReadRowAsync(int fileId)
    {
        // The row is read by its key, given as a parameter, and is then the table's only row.
        var file = new DocumentFile { DocumentFileId = fileId };
        try
        {
            // A key with no matching row raises WahooReadIndexNotFoundException, which is turned
            // into null.
            await _documentFileTable.RefreshRow(file, "select * from DocumentFile");
        }
        catch (WahooReadIndexNotFoundException)
        {
            return null;
        }

        // Clearing the table first means a later DeleteRow or UpdateAsync acts on this row alone.
        _documentFileTable.Rows.Clear();
        _documentFileTable.Rows.Add(file);
        return file;
    }

    public async Task<DocumentManagerResults> DeleteAsync(int fileId)
    {
        try
        {
            var file = await ReadRowAsync(fileId);
            // A missing row skips the store call. If the store has no file, the row is kept and
            // the same warning is shown.
            if (file is null || !await _store.DeleteAsync(PathOf(file)))
            {
                WpfMessageBox.Show("The File was not found.", "File Not Found", MessageBoxButton.OK, MessageBoxImage.Warning);
                return new DocumentManagerResults();
            }

            // The row is removed only after the remote file has been deleted.
            _documentFileTable.DeleteRow(file);
            await _documentFileTable.UpdateAsync();
            return new DocumentManagerResults { FileDeleted = true };
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(null, "There was an issue deleting the file that was entered.", "File Deletion Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }

        return new DocumentManagerResults();
    }

    public async Task<DocumentManagerResults> LoadAsync(int fileId)
    {
        try
        {
            var file = await ReadRowAsync(fileId);
            var content = file is null ? null : await _store.DownloadAsync(PathOf(file));
            if (content is null)
            {
                WpfMessageBox.Show("The File was not found.", "File Not Found", MessageBoxButton.OK, MessageBoxImage.Warning);
                return new DocumentManagerResults();
            }

            // The store's stream is copied and then disposed. The copy stays open because the
            // returned PdfLoadedDocument reads from it.
            var copy = new MemoryStream();
            await using (content)
            {
                await content.CopyToAsync(copy);
            }
            copy.Position = 0;
            // The stored copy is opened with an empty password. file is not null here, because
            // content was found.
            return new DocumentManagerResults { LoadedDocument = new PdfLoadedDocument(copy, string.Empty), DisplayTitle = file!.OriginalFilename };
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(null, "There was an issue loading the Document.", "Document Could Not Be Loaded",
                MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }

        return new DocumentManagerResults();
    }

    public async Task DisplayAsync(int fileId)
    {
        var results = await LoadAsync(fileId);
        if (results.LoadedDocument is null) return;

        // A random name with a .pdf extension in the local temp folder avoids clashing with files
        // from earlier displays.
        var path = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath,
            Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".pdf");
        results.LoadedDocument.Save(path);
        results.LoadedDocument.Close(true);
        // Without an original filename, the title falls back to the id, for example "42.pdf".
        new StartCogPdfViewer(path, null, results.DisplayTitle ?? fileId + ".pdf").DisplayPdf();
    }

    public async Task<DocumentManagerResults> LoadPreviewImageAsync(int fileId)
    {
        var results = await LoadAsync(fileId);
        if (results.LoadedDocument is null) return new DocumentManagerResults();

        using var firstPage = new MemoryStream();
        using (var singlePageDocument = new PdfDocument())
        {
            // Only page 0 is copied into a new document, so the converter renders a single page.
            singlePageDocument.ImportPage(results.LoadedDocument, 0);
            singlePageDocument.Save(firstPage);
            singlePageDocument.Close();
        }
        firstPage.Position = 0;
        var converter = new PdfToImageConverter();
        converter.Load(firstPage);
        var bitmapImage = new BitmapImage();
        bitmapImage.BeginInit();
        bitmapImage.StreamSource = converter.Convert(0, false, true);
        // The rendered stream is rewound before EndInit reads it.
        bitmapImage.StreamSource.Position = 0;
        bitmapImage.EndInit();
        // Freezing makes the image usable from threads other than the one that created it.
        bitmapImage.Freeze();
        return new DocumentManagerResults { PreviewImage = bitmapImage };
    }
}
