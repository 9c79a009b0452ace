/*
 * Seeds a ReleaseNotes table in the shared CogPortalFixture database with one product 1 note and
 * one product 2 note. It then runs the check with the last viewed date set after and before the
 * product 1 note. The saved AppSettings values are restored afterwards.
 */
using System;
using System.Threading.Tasks;
using Galteza.Data;
using Program.Tests.SharedCode;
using WelraBex.Common;
using Xunit;

namespace Program.Tests.Shell;

/// <summary>
/// UpdateManager.CheckForNewReleaseNotes: only a product 1 note dated after the last viewed date
/// raises the new-notes flag the main menu shows.
/// </summary>
public class ReleaseNotesCheckTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public ReleaseNotesCheckTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task Only_a_newer_product_1_note_counts_as_new()
    {
        using var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS ReleaseNotes (ReleaseNotesId INTEGER PRIMARY KEY AUTOINCREMENT, ProductId INT, ReleaseDate DATETIME, CategoryId INT, Note NVARCHAR(200))");
        await conn.ExecuteNonQueryAsync("INSERT INTO ReleaseNotes (ProductId, ReleaseDate, CategoryId, Note) VALUES (1, '2026-06-01T00:00:00', 1, 'a'), (2, '2026-09-01T00:00:00', 1, 'b')");
        var saved = (AppSettings.UsrLastViewedReleaseNotesDate, AppSettings.UsrHasNewReleaseNotes);
        try
        {
            // 1 July falls after the 1 June product 1 note, so only the 1 September product 2 note
            // is newer, and that one must not raise the flag.
            AppSettings.UsrLastViewedReleaseNotesDate = new DateTime(2026, 7, 1);
            await UpdateManager.CheckForNewReleaseNotes(conn);
            Assert.False(AppSettings.UsrHasNewReleaseNotes);

            // 1 May falls before the 1 June product 1 note, so the same check now raises the flag.
            AppSettings.UsrLastViewedReleaseNotesDate = new DateTime(2026, 5, 1);
            await UpdateManager.CheckForNewReleaseNotes(conn);
            Assert.True(AppSettings.UsrHasNewReleaseNotes);
        }
        finally
        {
            (AppSettings.UsrLastViewedReleaseNotesDate, AppSettings.UsrHasNewReleaseNotes) = saved;
        }
    }
}
