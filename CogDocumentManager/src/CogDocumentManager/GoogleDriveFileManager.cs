/*
 * Implements IDocumentManager for PDFs kept in Google Drive by handing every add, delete, display,
 * load and preview call to a single RemoteDocumentFiles instance created in the constructor. That
 * instance is given the table, the root path and a Google Drive store, and the manager holds no
 * further state of its own.
 */
using Galteza.Data.Tables;
using WahooORM;

namespace CogDocumentManager
{
    /// <summary>
    /// Google Drive File storage manager for utilizing the Document Manager with files that are stored using Google Drive.
    /// </summary>
    public class GoogleDriveFileManager : IDocumentManager
    {
        // The PDFs are kept in the account's Google Drive as RootPath/yyyyQ/id.pdf.
        private readonly RemoteDocumentFiles _files;

        public GoogleDriveFileManager(WahooTable<DocumentFile> documentFileTable, string rootPath)
        {
            // When NetworkFileDirectoryPassword is null, an empty string is passed instead, so the
            // store never receives null.
            _files = new RemoteDocumentFiles(new GoogleDriveFileStore(DocManagerData.NetworkFileDirectoryPassword ?? string.Empty),
                documentFileTable, rootPath);
        }

        public async Task<DocumentManagerResults> AddDocumentManagerFileAsync(
            string sourceFilePath,
            int enteredBy,
            string fileDescription,
            string documentPassword,
            int? existingParentDocId,
            string soe,
            bool quietmode = false)
        {
            // Nothing is caught at this level, so exceptions from AddAsync reach the caller, and
            // quietmode is forwarded without change.
            return await _files.AddAsync(sourceFilePath, enteredBy, fileDescription, documentPassword, soe, quietmode);
        }

        public async Task<DocumentManagerResults> CopyDocumentManagerFileAsync()
        {
            await Task.CompletedTask;

            return new DocumentManagerResults();
        }

        public async Task<DocumentManagerResults> DeleteDocumentManagerFileAsync(int fileId)
        {
            return await _files.DeleteAsync(fileId);
        }

        public async Task DisplayPdfAsync(int fileId)
        {
            await _files.DisplayAsync(fileId);
        }

        public async Task<DocumentManagerResults> LoadDocumentManagerFileAsync(int fileId)
        {
            return await _files.LoadAsync(fileId);
        }

        public async Task<DocumentManagerResults> LoadPreviewImageAsync(int fileId)
        {
            return await _files.LoadPreviewImageAsync(fileId);
        }
    }
}
