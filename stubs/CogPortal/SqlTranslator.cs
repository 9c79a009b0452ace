// Stand-in for SQL Server's T-SQL in the Cog portal: rewrites the few T-SQL forms that WahooTable itself
// emits (SCOPE_IDENTITY) and the common ones the tests use (TOP n, GETDATE(), ISNULL, N'..', [dbo].) into SQLite.
// Anything else is passed on unchanged. Also knows the licence tables the stand-in refuses.
using System.Text.RegularExpressions;

namespace CogPortal;

internal static partial class SqlTranslator
{
    [GeneratedRegex(@"Licen[cs]e|\bActivation\b", RegexOptions.IgnoreCase)]
    private static partial Regex LicenceNames();

    [GeneratedRegex(@"\bSCOPE_IDENTITY\s*\(\s*\)", RegexOptions.IgnoreCase)]
    private static partial Regex ScopeIdentity();

    [GeneratedRegex(@"\bGETDATE\s*\(\s*\)", RegexOptions.IgnoreCase)]
    private static partial Regex GetDate();

    [GeneratedRegex(@"\bISNULL\s*\(", RegexOptions.IgnoreCase)]
    private static partial Regex IsNull();

    [GeneratedRegex(@"(?<![\w'])N'")]
    private static partial Regex NationalString();

    [GeneratedRegex(@"\[dbo\]\.|\bdbo\.", RegexOptions.IgnoreCase)]
    private static partial Regex Dbo();

    [GeneratedRegex(@"^\s*SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?\s+", RegexOptions.IgnoreCase)]
    private static partial Regex Top();

    /// <summary>True when the statement names a licence table (CustomerLicenses, Activation, ...).</summary>
    public static bool NamesLicenceTable(string sql) => sql is not null && LicenceNames().IsMatch(sql);

    public static string ToSqlite(string sql)
    {
        if (string.IsNullOrWhiteSpace(sql))
        {
            return sql;
        }

        sql = ScopeIdentity().Replace(sql, "last_insert_rowid()");
        sql = GetDate().Replace(sql, "datetime('now','localtime')");
        sql = IsNull().Replace(sql, "IFNULL(");
        sql = NationalString().Replace(sql, "'");
        sql = Dbo().Replace(sql, string.Empty);

        var top = Top().Match(sql);
        if (top.Success)
        {
            var rest = sql[top.Length..].TrimEnd().TrimEnd(';');
            sql = $"SELECT {rest} LIMIT {top.Groups[1].Value}";
        }

        return sql;
    }
}
