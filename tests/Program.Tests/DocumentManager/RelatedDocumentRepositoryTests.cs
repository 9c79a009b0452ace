/*
 * Seeds a DocumentLinks table through the shared portal fixture's connection and checks that the
 * payroll-posting query for employee 12 returns only payroll-system (Soe 'PR') rows where that
 * employee is the only reference, in either slot, and marks each one as secondary.
 */
using CogDocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using Xunit;

namespace Program.Tests.DocumentManager;

/// <summary>The related-document queries the attached documents window runs, through the CogPortal stand-in.</summary>
public class RelatedDocumentRepositoryTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public RelatedDocumentRepositoryTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task PayrollPostingFindsTheEmployeesPayrollLinksButNotInvoiceLinks()
    {
        using var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync(
            "CREATE TABLE IF NOT EXISTS DocumentLinks (DocumentLinksId INTEGER PRIMARY KEY AUTOINCREMENT, Soe NVARCHAR(10), " +
            "RefType1 TINYINT, RefInt1 INT, RefType2 TINYINT, RefInt2 INT, CategoryId INT, EffDate DATETIME, " +
            "LinkDescription NVARCHAR(255), LinkedBy INT, LinkDate DATETIME, DocumentFileId INT)");
        // The table is created only when missing and the fixture is shared, so clearing it keeps
        // earlier rows from changing the result.
        await conn.ExecuteNonQueryAsync("DELETE FROM DocumentLinks");
        // Payroll = 3, Invoice = 1 (DocumentRefTypes.Payroll / Transaction)
        await conn.ExecuteNonQueryAsync(
            "INSERT INTO DocumentLinks (Soe, RefType1, RefInt1, RefType2, RefInt2, LinkDescription, DocumentFileId) VALUES " +
            "('PR', 3, 12, NULL, NULL, 'stub in slot 1', 101), " +
            "('PR', NULL, NULL, 3, 12, 'stub in slot 2', 102), " +
            "('PR', 1, 500, 3, 12, 'invoice of the employee', 103), " +
            "('PR', 3, 13, NULL, NULL, 'other employee', 104), " +
            "('AP', 3, 12, NULL, NULL, 'other system', 105)");

        var links = await RelatedDocumentRepository.GetRelatedPrDocsFromPost(conn, 12);

        // 101 holds the employee in slot 1 and 102 in slot 2; 103 pairs it with an invoice, 104
        // names employee 13, and 105 is Soe 'AP'. Sorting ignores the query's row order.
        Assert.Equal(new[] { 101, 102 }, links.Rows.Select(r => r.DocumentFileId).OrderBy(id => id));
        Assert.All(links.Rows, r => Assert.True(r.IsSecondaryDoc));
    }
}
