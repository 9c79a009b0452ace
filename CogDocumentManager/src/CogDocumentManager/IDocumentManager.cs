using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using System.Windows.Media.Imaging;
using WahooORM;

namespace CogDocumentManager
{
    /// <summary>
    /// Document Manager instance that facilitates data within the Document Manager to and from a form utilizing the Document Manager.
    /// </summary>
    public interface IDocumentManager
    {
        /// <summary>
        /// Adds a new Document Manager File. The File Path of the source file is then used to add the PDF to the Document Manager viewer.
        /// </summary>
        /// <param name="sourceFilePath"> The file path to the source PDF file. </param>
        /// <param name="enteredBy"> The Employee Id of the employee entering the file. </param>
        /// <param name="fileDescription"> An optional File Description that can be attached to the file. </param>
        /// <param name="documentPassword"> An optional File Password that will be applied to the PDF. </param>
        /// <param name="existingParentDocId">An optional Parent Doc Id when adding documents of an Admin Project.</param>
        /// <param name="soe">An optional SOE value when adding documents to an Admin Project.</param>
        /// <param name="quietmode">An optional Quiet Mode setting for users to set if they don't want message boxes popping up or if they want to do their own error handling.</param>
        /// <returns> Returns a <see cref="DocumentManagerResults"/> with the Document Manager File Id. </returns>
        Task<DocumentManagerResults> AddDocumentManagerFileAsync(
            string sourceFilePath,
            int enteredBy,
            string fileDescription,
            string documentPassword,
            int? existingParentDocId,
            string soe,
            bool quietmode = false);

        /// <summary>
        /// Copies a Document Manager File. The Document Manager File Id of the source file is then used to add the copied PDF to the Document Manager viewer.
        /// </summary>
        /// <returns> Returns a <see cref="DocumentManagerResults"/> with the copied Document Manager File Id. </returns>
        Task<DocumentManagerResults> CopyDocumentManagerFileAsync();

        /// <summary>
        /// Loads a Document Manager File.
        /// </summary>
        /// <param name="fileId"> The Id of the file within the Document Manager. </param>
        /// <returns> The <see cref="Task"/> of loading the Document within the Document Manager. </returns>
        Task DisplayPdfAsync(int fileId);

        /// <summary>
        /// Deletes a Document Manager File.
        /// </summary>
        /// <param name="fileId"> The Id of the file within the Document Manager.</param>
        /// <returns> Returns a <see cref="DocumentManagerResults"/> with whether or not the Document Manager File was deleted. </returns>
        Task<DocumentManagerResults> DeleteDocumentManagerFileAsync(int fileId);

        /// <summary>
        /// Loads a Document Manager File.
        /// </summary>
        /// <param name="fileId"> The Id of the file within the Document Manager. </param>
        /// <returns> Returns a <see cref="DocumentManagerResults"/> with the PDF of the Document Manager File. </returns>
        Task<DocumentManagerResults> LoadDocumentManagerFileAsync(int fileId);

        /// <summary>
        /// Loads a Document Manager Preview Image of the first image within the Document Manager File.
        /// </summary>
        /// <param name="fileId"> The Id of the file within the Document Manager to load the preview image from.</param>
        /// <returns> Returns a <see cref="DocumentManagerResults"/> with the <see cref="BitmapImage"/> of the preview image within the Document Manager File. </returns>
        Task<DocumentManagerResults> LoadPreviewImageAsync(int fileId);

        /// <summary>
        /// Gets an instance of the Document Manager.
        /// </summary>
        /// <param name="documentFileTable">A <see cref="WahooTable{DocumentFile}"/> of the Document Files to save the file data to.</param>
        /// <returns>Returns a <see cref="IDocumentManager"/> of the Document Manager.</returns>
        public static IDocumentManager GetDocumentManager(WahooTable<DocumentFile> documentFileTable)
        {
            // Without a configured root path no manager is created, so callers must handle a null
            // result before using the returned instance.
            if (string.IsNullOrEmpty(DocManagerData.DocManagementRootPath)) return null;

            // Local and network storage share one implementation and differ only in the network
            // flag. The cloud options keep the files in the service under the same root path, and
            // an unlisted hosting type returns null.
            return DocManagerData.DocManagementFileHostingType switch
            {
                FileHostingServices.LocalFileSystem => new LocalFileManager(documentFileTable, DocManagerData.DocManagementRootPath),
                FileHostingServices.NetworkFileSystem => new LocalFileManager(documentFileTable, DocManagerData.DocManagementRootPath, true),
                FileHostingServices.OneDrive => new OneDriveFileManager(documentFileTable, DocManagerData.DocManagementRootPath),
                FileHostingServices.GoogleDrive => new GoogleDriveFileManager(documentFileTable, DocManagerData.DocManagementRootPath),
                FileHostingServices.Dropbox => new DropboxFileManager(documentFileTable, DocManagerData.DocManagementRootPath),
                _ => null,
            };
        }
    }
}
