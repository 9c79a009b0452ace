/*
 * Runs LocalFileManager through an add, a repeat add, a load, a delete and a refused non-PDF file,
 * storing a two-page PDF under a root folder unique to each instance and its DocumentFile row on
 * the fixture's connection. The constructor writes the source PDF, and Dispose deletes it together
 * with the whole root, so every test starts with no root folder. ConnectAsync creates the table if
 * it is absent, so rows from earlier tests may still be there. For that reason the assertions find
 * rows by file id or CRC rather than counting the table.
 */
using System.IO.Hashing;
using CogDocumentManager;
using Galteza.Data.Tables;
using Program.Tests.SharedCode;
using WahooORM;
using Xunit;

namespace Program.Tests.DocumentManager;

/// <summary>LocalFileManager stores PDFs under the root folder with a DocumentFile row, through the CogPortal stand-in.</summary>
public class LocalFileManagerTests : IClassFixture<CogPortalFixture>, IDisposable
{
    private readonly CogPortalFixture _portal;
    private readonly string _root = Path.Combine(Path.GetTempPath(), "docroot-" + Guid.NewGuid().ToString("N"));
    private readonly string _source = Path.Combine(Path.GetTempPath(), "w2-" + Guid.NewGuid().ToString("N") + ".pdf");

    public LocalFileManagerTests(CogPortalFixture portal)
    {
        _portal = portal;
        // Two pages let the tests check the stored copy and the row's PageCount against a number
        // that differs from the default of one page.
        using var document = new PdfSharp.Pdf.PdfDocument();
        document.AddPage();
        document.AddPage();
        document.Save(_source);
    }

    public void Dispose()
    {
        File.Delete(_source);
        if (Directory.Exists(_root)) Directory.Delete(_root, true);
    }

    private async Task<PortalSqlCalls> ConnectAsync()
    {
        var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync(
            "CREATE TABLE IF NOT EXISTS DocumentFile (DocumentFileId INTEGER PRIMARY KEY AUTOINCREMENT, EnteredBy INT, " +
            "EntryDate DATETIME, FileDate DATETIME, FileSize BIGINT, PageCount INT, Description NVARCHAR(255), " +
            "OcrResults NVARCHAR(4000), ParentDocId INT, LockStatus TINYINT, Soe NVARCHAR(10), Crc64bit BIGINT, " +
            "OriginalFilename NVARCHAR(255))");
        return conn;
    }

    [Fact]
    public async Task AddStoresThePdfUnderItsQuarterWithItsRowAndFindsTheDuplicateByCrc()
    {
        using var conn = await ConnectAsync();
        // EnteredBy follows the user passed to each add, not this UserId: the second add below
        // records 6 while this stays 5.
        var manager = new LocalFileManager(new WahooTable<DocumentFile>(conn) { UserId = 5 }, _root);

        var added = await manager.AddDocumentManagerFileAsync(_source, 5, "W-2 2025", null, null, "PR", true);

        Assert.True(added.FileId > 0);
        var now = DateTime.Now;
        // Files go under a folder named by year and then quarter, where (month + 2) / 3 maps
        // months 1 to 3 to 1 and 10 to 12 to 4. For example, an add in November has month 11, and
        // (11 + 2) / 3 = 4, so the file lands in folder "<year>4" as <FileId>.pdf.
        var stored = Path.Combine(_root, $"{now.Year}{(now.Month + 2) / 3}", $"{added.FileId}.pdf");
        Assert.True(File.Exists(stored));
        Assert.Equal(2, PdfSharp.Pdf.IO.PdfReader.Open(stored, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).PageCount);

        var crc = new Crc64();
        crc.Append(await File.ReadAllBytesAsync(_source));
        // The CRC-64 of the source bytes is cast to long to match the signed BIGINT column; values
        // above long.MaxValue become negative, and the query uses that same signed form.
        long crcValue = (long)crc.GetCurrentHashAsUInt64();
        var rows = new WahooTable<DocumentFile>(conn);
        await rows.PrepareWahooQueryAndReadResults($"SELECT * FROM DocumentFile WHERE Crc64bit = {crcValue}");
        // Exactly one row may carry this CRC.
        var row = Assert.Single(rows.Rows);
        Assert.Equal(added.FileId, row.DocumentFileId);
        Assert.Equal(Path.GetFileName(_source), row.OriginalFilename);
        Assert.Equal(2, row.PageCount);
        Assert.Equal("PR", row.Soe);
        Assert.Equal("W-2 2025", row.Description);
        Assert.Equal(5, row.EnteredBy);

        // The same file again is the same document: its row is reused, not doubled.
        var again = await manager.AddDocumentManagerFileAsync(_source, 6, "W-2 2025 again", null, null, "PR", true);
        Assert.Equal(added.FileId, again.FileId);
        await rows.PrepareWahooQueryAndReadResults($"SELECT * FROM DocumentFile WHERE Crc64bit = {crcValue}");
        // The reused row takes the second call's user id.
        Assert.Equal(6, Assert.Single(rows.Rows).EnteredBy);
    }

    [Fact]
    public async Task AddOfAnAdminProjectDocumentKeepsTheParentDocumentItWasGiven()
    {
        using var conn = await ConnectAsync();
        var manager = new LocalFileManager(new WahooTable<DocumentFile>(conn) { UserId = 5 }, _root);

        // The fifth argument is the parent document id, and it is written to ParentDocId as given.
        var added = await manager.AddDocumentManagerFileAsync(_source, 5, "Project drawing", null, 42, "PR", true);

        Assert.Equal(42, await conn.ExecuteScalerAsync<int>($"SELECT ParentDocId FROM DocumentFile WHERE DocumentFileId = {added.FileId}"));
    }

    [Fact]
    public async Task LoadOpensTheStoredCopyUnderItsOriginalName()
    {
        using var conn = await ConnectAsync();
        var manager = new LocalFileManager(new WahooTable<DocumentFile>(conn), _root);
        var added = await manager.AddDocumentManagerFileAsync(_source, 5, "stub", null, null, "PR", true);

        var loaded = await manager.LoadDocumentManagerFileAsync(added.FileId);

        Assert.NotNull(loaded.LoadedDocument);
        Assert.Equal(2, loaded.LoadedDocument.Pages.Count);
        Assert.Equal(Path.GetFileName(_source), loaded.DisplayTitle);
        loaded.LoadedDocument.Close(true);
    }

    [Fact]
    public async Task DeleteRemovesTheStoredFileAndItsRow()
    {
        using var conn = await ConnectAsync();
        var manager = new LocalFileManager(new WahooTable<DocumentFile>(conn), _root);
        var added = await manager.AddDocumentManagerFileAsync(_source, 5, "stub", null, null, "PR", true);
        // The stored file is found by name across the quarter folders, so the test need not
        // rebuild its path.
        var stored = Directory.GetFiles(_root, $"{added.FileId}.pdf", SearchOption.AllDirectories).Single();

        // what the listener does for WelraBex's Delete/DeleteLink commands
        var deleted = await manager.DeleteDocumentManagerFileAsync(added.FileId);

        Assert.True(deleted.FileDeleted);
        Assert.False(File.Exists(stored));
        Assert.Equal(0, await conn.ExecuteScalerAsync<int>($"SELECT COUNT(*) FROM DocumentFile WHERE DocumentFileId = {added.FileId}"));
    }

    [Fact]
    public async Task AddRefusesAFileThatIsNotAPdf()
    {
        using var conn = await ConnectAsync();
        var text = Path.ChangeExtension(_source, ".txt");
        await File.WriteAllTextAsync(text, "not a pdf");
        try
        {
            var manager = new LocalFileManager(new WahooTable<DocumentFile>(conn), _root);
            var result = await manager.AddDocumentManagerFileAsync(text, 5, "notes", null, null, "AP", true);
            // A FileId of -1 marks the refusal, and the root folder never existing shows that the
            // refusal came before anything was written to disk.
            Assert.Equal(-1, result.FileId);
            Assert.False(Directory.Exists(_root));
        }
        finally
        {
            // The text file sits outside the root, so it is removed here rather than by Dispose.
            File.Delete(text);
        }
    }
}
