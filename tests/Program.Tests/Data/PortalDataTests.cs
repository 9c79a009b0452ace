/*
 * Exercises the settings and named-pair code against a database reached through the class fixture,
 * which every test here shares, so tables and rows persist from one test to the next. ConnectAsync
 * creates the two tables if they are absent before each test. The AppSettings tests change static
 * properties that the whole process sees, so each one saves them first and puts them back in
 * finally, and the collection keeps them from running alongside other tests of that collection.
 * Rows a test leaves behind can change what a later LoadSettings reads, which is why the per-user
 * cleanup below exists.
 */
using Galteza.Data;
using Galteza.Data.Controllers;
using Galteza.Data.Tables;
using Program.Tests.SharedCode;
using WahooORM;
using Xunit;

namespace Program.Tests.Data;

/// <summary>AppSettings and NamedPairController through WahooTable against the CogPortal stand-in.</summary>
[Collection("AppSettings")]
public class PortalDataTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public PortalDataTests(CogPortalFixture portal) => _portal = portal;

    /// <summary>
    /// IF NOT EXISTS lets every test run this against the same fixture without failing on tables an
    /// earlier test made; the caller disposes the returned connection.
    /// </summary>
    private async Task<PortalSqlCalls> ConnectAsync()
    {
        var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync(
            "CREATE TABLE IF NOT EXISTS GaltezaSettings (GaltezaSettingsPk INTEGER PRIMARY KEY AUTOINCREMENT, " +
            "UserId INT, EnumId INT, SettingsName NVARCHAR(100), SettingsValue NVARCHAR(4000))");
        await conn.ExecuteNonQueryAsync(
            "CREATE TABLE IF NOT EXISTS NamedPair (NamedPairID INTEGER PRIMARY KEY AUTOINCREMENT, " +
            "SectionName NVARCHAR(100), KeyName NVARCHAR(100), NPValue NVARCHAR(4000))");
        return conn;
    }

    [Fact]
    public async Task AppSettings_SaveThenLoad_RestoresSystemAndUserSettings()
    {
        using var conn = await ConnectAsync();
        // The three statics are saved as a tuple and restored in finally, so a failed assertion
        // still leaves the other tests the values they started with.
        var (name, levels, delimiter) = (AppSettings.SysAcct1Name, AppSettings.SysNumberOfAccountLevelsUsed, AppSettings.UsrAccountDelimiterChar);
        try
        {
            // The apostrophe checks that a value containing a quote character survives the round
            // trip through SQL.
            AppSettings.SysAcct1Name = "Fund O'Neil";
            AppSettings.SysNumberOfAccountLevelsUsed = 5;
            AppSettings.UsrAccountDelimiterChar = '-';
            await AppSettings.SaveSettings(7, conn);

            // Changing all three before loading proves that the values come back from the rows and
            // not from memory.
            AppSettings.SysAcct1Name = "changed";
            AppSettings.SysNumberOfAccountLevelsUsed = 1;
            AppSettings.UsrAccountDelimiterChar = '+';
            await AppSettings.LoadSettings(7, conn);

            Assert.Equal("Fund O'Neil", AppSettings.SysAcct1Name);
            Assert.Equal(5, AppSettings.SysNumberOfAccountLevelsUsed);
            Assert.Equal('-', AppSettings.UsrAccountDelimiterChar);

            // The delimiter is a user setting, kept under user 7 only; the account name is shared.
            Assert.Equal("-", await conn.ExecuteScalerAsync<string>(
                "SELECT SettingsValue FROM GaltezaSettings WHERE SettingsName = 'UsrAccountDelimiterChar' AND UserId = 7"));
            // A shared setting is written only under UserId 0, so no row for it may carry another
            // user id.
            Assert.Equal(0, await conn.ExecuteScalerAsync<int>(
                "SELECT COUNT(*) FROM GaltezaSettings WHERE SettingsName = 'SysAcct1Name' AND UserId <> 0"));

            // No shared row exists for the delimiter, so loading user 0 leaves the in-memory '+'
            // as it is.
            AppSettings.UsrAccountDelimiterChar = '+';
            await AppSettings.LoadSettings(0, conn);
            Assert.Equal('+', AppSettings.UsrAccountDelimiterChar);
        }
        finally
        {
            (AppSettings.SysAcct1Name, AppSettings.SysNumberOfAccountLevelsUsed, AppSettings.UsrAccountDelimiterChar) = (name, levels, delimiter);
        }
    }

    [Fact]
    public async Task AppSettings_SecondSave_UpdatesRowsInsteadOfAddingThem()
    {
        using var conn = await ConnectAsync();
        var name = AppSettings.SysAcct2Name;
        try
        {
            await AppSettings.SaveSettings(3, conn);
            // Counting after a first save gives a baseline whatever rows earlier tests left; the
            // second save must keep that count, which shows that it updates by name rather than
            // inserting.
            var rows = await conn.ExecuteScalerAsync<int>("SELECT COUNT(*) FROM GaltezaSettings");

            AppSettings.SysAcct2Name = "Department";
            await AppSettings.SaveSettings(3, conn);

            Assert.Equal(rows, await conn.ExecuteScalerAsync<int>("SELECT COUNT(*) FROM GaltezaSettings"));
            Assert.Equal("Department", await conn.ExecuteScalerAsync<string>(
                "SELECT SettingsValue FROM GaltezaSettings WHERE SettingsName = 'SysAcct2Name'"));
        }
        finally
        {
            AppSettings.SysAcct2Name = name;
        }
    }

    [Fact]
    public async Task AppSettings_UserSaveAfterSharedSave_KeepsUserSettingToThatUser()
    {
        using var conn = await ConnectAsync();
        var delimiter = AppSettings.UsrAccountDelimiterChar;
        try
        {
            AppSettings.UsrAccountDelimiterChar = '-';
            // Saving as user 0 writes the delimiter as a shared row, which is the case the other
            // tests rely on being absent.
            await AppSettings.SaveSettings(0, conn);

            AppSettings.UsrAccountDelimiterChar = '*';
            await AppSettings.SaveSettings(11, conn);
            // Saving must not change the value held in memory.
            Assert.Equal('*', AppSettings.UsrAccountDelimiterChar);

            // Loading user 0 reads back the shared '-', so user 11's save went to its own row and
            // left the shared one alone.
            await AppSettings.LoadSettings(0, conn);
            Assert.Equal('-', AppSettings.UsrAccountDelimiterChar);
        }
        finally
        {
            AppSettings.UsrAccountDelimiterChar = delimiter;
            // The other tests expect no shared rows for the per-user settings.
            await conn.ExecuteNonQueryAsync("DELETE FROM GaltezaSettings WHERE UserId = 11 OR (UserId = 0 AND SettingsName LIKE 'Usr%')");
        }
    }

    [Fact]
    public async Task NamedPair_SetGetSectionRemove()
    {
        using var conn = await ConnectAsync();

        await NamedPairController.SetValue("Reports", "LastPrinter", "Main O'Hare", conn);
        // A second SetValue on the same section and key replaces the value; the section listing
        // below shows that it added no second LastPrinter row.
        await NamedPairController.SetValue("Reports", "LastPrinter", "Annex", conn);
        await NamedPairController.SetValue("Reports", "Copies", "2", conn);

        Assert.Equal("Annex", await NamedPairController.GetValue<string>("Reports", "LastPrinter", conn));

        using var section = await NamedPairController.GetSection("Reports", conn);
        Assert.Equal(new[] { "Copies", "LastPrinter" }, section!.Rows.Select(r => r.KeyName).OrderBy(k => k));

        await NamedPairController.RemoveValue("Reports", "LastPrinter", conn);
        // After the removal, GetValue without a type argument returns null for the missing key.
        Assert.Null(await NamedPairController.GetValue("Reports", "LastPrinter", conn));
    }
}
