/*
 * Runs DropboxFileManager through an add, a repeat add, a load and a delete of a one-page PDF,
 * with the DocumentFile table on the fixture's connection and the files under a Dropbox folder in
 * local application data. Each test gets a fresh instance. The constructor writes a new source
 * PDF, and Dispose removes it, the test's own root folder and, if the test created it, the Dropbox
 * folder itself.
 */
using CogDocumentManager;
using Galteza.Data.Tables;
using Program.Tests.SharedCode;
using WahooORM;
using Xunit;

namespace Program.Tests.DocumentManager;

/// <summary>DropboxFileManager keeps the PDF in the (stand-in) Dropbox with its DocumentFile row, through CogPortal.</summary>
public class DropboxFileManagerTests : IClassFixture<CogPortalFixture>, IDisposable
{
    private readonly CogPortalFixture _portal;
    /// <summary>
    /// A unique root for each instance keeps runs from reading each other's files.
    /// </summary>
    private readonly string _root = "Documents-" + Guid.NewGuid().ToString("N");
    private readonly string _source = Path.Combine(Path.GetTempPath(), "check-" + Guid.NewGuid().ToString("N") + ".pdf");
    private readonly string _standIn = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dropbox stand-in");
    /// <summary>
    /// This is recorded before any upload, so Dispose deletes the Dropbox folder only when this
    /// test made it.
    /// </summary>
    private readonly bool _madeStandIn;

    public DropboxFileManagerTests(CogPortalFixture portal)
    {
        _portal = portal;
        _madeStandIn = !Directory.Exists(_standIn);
        using var document = new PdfSharp.Pdf.PdfDocument();
        document.AddPage();
        document.Save(_source);
    }

    public void Dispose()
    {
        File.Delete(_source);
        var standIn = Path.Combine(_standIn, _root);
        if (Directory.Exists(standIn)) Directory.Delete(standIn, true);
        // The stand-in's upload made its folder: it goes too when nothing else is in it.
        if (_madeStandIn && Directory.Exists(_standIn) && !Directory.EnumerateFileSystemEntries(_standIn).Any()) Directory.Delete(_standIn);
    }

    [Fact]
    public async Task StoredPdfLoadsBackAndDeleteRemovesIt()
    {
        using var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync(
            "CREATE TABLE IF NOT EXISTS DocumentFile (DocumentFileId INTEGER PRIMARY KEY AUTOINCREMENT, EnteredBy INT, " +
            "EntryDate DATETIME, FileDate DATETIME, FileSize BIGINT, PageCount INT, Description NVARCHAR(255), " +
            "OcrResults NVARCHAR(4000), ParentDocId INT, LockStatus TINYINT, Soe NVARCHAR(10), Crc64bit BIGINT, " +
            "OriginalFilename NVARCHAR(255))");
        // The manager keeps its files under _root inside that folder and writes its rows through
        // the table on this connection.
        var manager = new DropboxFileManager(new WahooTable<DocumentFile>(conn), _root);

        var added = await manager.AddDocumentManagerFileAsync(_source, 3, "check", null, null, "AP", true);
        Assert.True(added.FileId > 0);
        // The same PDF again is found by its CRC and stored over its own row.
        Assert.Equal(added.FileId, (await manager.AddDocumentManagerFileAsync(_source, 3, "check", null, null, "AP", true)).FileId);

        var loaded = await manager.LoadDocumentManagerFileAsync(added.FileId);
        Assert.Equal(1, loaded.LoadedDocument.Pages.Count);
        Assert.Equal(Path.GetFileName(_source), loaded.DisplayTitle);
        // The loaded document is closed before the delete below removes its stored file.
        loaded.LoadedDocument.Close(true);

        Assert.True((await manager.DeleteDocumentManagerFileAsync(added.FileId)).FileDeleted);
        // The delete removes the row as well as the file.
        Assert.Equal(0, await conn.ExecuteScalerAsync<int>($"SELECT COUNT(*) FROM DocumentFile WHERE DocumentFileId = {added.FileId}"));
    }
}
