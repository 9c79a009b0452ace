using CogDocumentManager.Modules;
using Galteza.Data.Tables;
using WahooORM;

using System.Threading.Tasks;

namespace CogDocumentManager;

/// <seealso cref="IDocumentManager"/>
public class OneDriveFileManager : IDocumentManager
{
    // The PDFs are kept in the account's OneDrive as RootPath/yyyyQ/id.pdf.
    private readonly RemoteDocumentFiles _files;

    public OneDriveFileManager(WahooTable<DocumentFile> documentFileTable, string rootPath)
    {
        _files = new RemoteDocumentFiles(new OneDriveFileStore(DocManagerData.NetworkFileDirectoryPassword ?? string.Empty),
            documentFileTable, rootPath);
    }

    //-------------------------------------------------------------------------------
    /// <param name="sourceFilePath">Path to the PDF file to upload.</param>
    /// <param name="enteredBy">User id performing the upload.</param>
    /// <param name="fileDescription">Optional description for the document.</param>
    /// <param name="documentPassword">Optional password used to protect the PDF.</param>
    /// <param name="existingParentDocId">Optional existing document id to associate with.</param>
    /// <param name="soe">Source system (e.g., AP, AR, PR, CRJ).</param>
    /// <param name="quietmode">If true, suppresses UI messages.</param>
    /// <returns>Results describing the operation outcome.</returns>
    public async Task<DocumentManagerResults> AddDocumentManagerFileAsync(string sourceFilePath, int enteredBy,
        string fileDescription, string documentPassword, int? existingParentDocId, string soe, bool quietmode = false)
    {
        return await _files.AddAsync(sourceFilePath, enteredBy, fileDescription, documentPassword, soe, quietmode);
    }
    //-------------------------------------------------------------------------------
    public async Task<DocumentManagerResults> CopyDocumentManagerFileAsync()
    {
        // Takes no arguments and returns an empty result, so DocumentCopied is always false.
        await Task.CompletedTask;
        return new DocumentManagerResults();
    }

    public async Task<DocumentManagerResults> DeleteDocumentManagerFileAsync(int fileId)
    {
        return await _files.DeleteAsync(fileId);
    }
    //-------------------------------------------------------------------------------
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
