using Galteza.Data.Tables;

namespace CogDocumentManager
{
    /// <summary>
    /// Dropbox File storage manager for utilizing the Document Manager with files that are stored using Dropbox.
    /// </summary>
    public class DropboxFileManager : IDocumentManager
    {
        /// <summary>
        /// Every member is a placeholder that completes at once. It returns an empty
        /// DocumentManagerResults with no file id, no document and no deletion flag.
        /// </summary>
        public async Task<DocumentManagerResults> AddDocumentManagerFileAsync(
            string sourceFilePath,
            int enteredBy,
            string fileDescription,
            string documentPassword,
            int? existingParentDocId,
            string soe,
            bool quietmode = false)
        {
            await Task.CompletedTask;

            return new DocumentManagerResults();
        }

        public async Task<DocumentManagerResults> CopyDocumentManagerFileAsync()
        {
            await Task.CompletedTask;

            return new DocumentManagerResults();
        }

        public async Task<DocumentManagerResults> DeleteDocumentManagerFileAsync(int fileId)
        {
            await Task.CompletedTask;

            return new DocumentManagerResults();
        }

        /// <summary>
        /// Completes without showing anything, because there is no stored document to display.
        /// </summary>
        public async Task DisplayPdfAsync(int fileId)
        {
            await Task.CompletedTask;
        }

        public async Task<DocumentManagerResults> LoadDocumentManagerFileAsync(int fileId)
        {
            await Task.CompletedTask;

            return new DocumentManagerResults();
        }

        public async Task<DocumentManagerResults> LoadPreviewImageAsync(int fileId)
        {
            await Task.CompletedTask;

            return new DocumentManagerResults();
        }
    }
}
