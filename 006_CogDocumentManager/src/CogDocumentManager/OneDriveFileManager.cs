using CogDocumentManager.Modules;

using System.Threading.Tasks;

namespace CogDocumentManager;

/// <seealso cref="IDocumentManager"/>
public class OneDriveFileManager : IDocumentManager
{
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
        // Every operation is a no-op that completes at once and returns a fresh result, so callers
        // always see FileId -1 and no document, image or flags set.
        await Task.CompletedTask;
        return new DocumentManagerResults();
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
        // The fileId is ignored and FileDeleted stays false, so callers cannot tell a deleted file
        // from a missing one.
        await Task.CompletedTask;
        return new DocumentManagerResults();
    }
    //-------------------------------------------------------------------------------
    public async Task DisplayPdfAsync(int fileId)
    {
        // Completes without showing anything, whatever the fileId.
        await Task.CompletedTask;
    }

    public async Task<DocumentManagerResults> LoadDocumentManagerFileAsync(int fileId)
    {
        // LoadedDocument stays null, so callers must handle a null document even on a valid id.
        await Task.CompletedTask;
        return new DocumentManagerResults();
    }

    public async Task<DocumentManagerResults> LoadPreviewImageAsync(int fileId)
    {
        // PreviewImage stays null, so callers must handle a missing preview.
        await Task.CompletedTask;
        return new DocumentManagerResults();
    }
}
