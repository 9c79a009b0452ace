// Stand-in for SQL Server's T-SQL in the Cog portal: rewrites the few T-SQL forms that WahooTable itself
// emits (SCOPE_IDENTITY) and the common ones the tests use (TOP n, GETDATE(), ISNULL, N'..', [dbo].) into SQLite.
// Anything else is passed on unchanged. Also knows the licence tables the stand-in refuses.
// The database's numbering procedures (not in the tree) are replaced by SQLite statements on GLSOE, which holds each
// subledger's LastJrnlNbrUsed and SOEControlNbr: GetNextJrnlNbrUpdateLocked 'S' / GetNextSOEControlUpdateLocked 'S'
// add one to S's counter and return it (adding a GLSOE row for S when there is none); SetGLSOELastJrnlNbrUsedUpdateLocked
// @strMainSOE = 'S' raises LastJrnlNbrUsed to the highest JrnlNbr S has in GLTrans; SetNextSOEControlUpdateLocked 'S', n
// raises SOEControlNbr to n and returns 0.
// GaltezaJournalLocking @Action=a, @UserId=.., @Soe=.., @JournalNbr=.. (JournalLock.cs) keeps its locks in JournalLocks:
// Lock (1) takes a free journal (Success 1, or 0 when another user holds it), MakePending (0) marks this user's lock
// pending (JrnlStatus 1), Unlock (2) drops it, ListLocks (3) lists the locks matching the arguments given.
// A one-column VALUES table named with its column, (VALUES (5), (9)) AS T(a) (payment posting's paid invoices), becomes
// (SELECT column1 AS a FROM (VALUES (5), (9))) AS T, as SQLite takes no column list there.
// CONVERT(varchar, x) becomes CAST(x AS TEXT), and a quoted 'MM/dd/yyyy' date literal (payment posting's open-invoice
// query) becomes 'yyyy-MM-dd', the order SQLite compares stored dates in; SQL Server's language-independent literals,
// 'yyyyMMdd' and 'yyyy-MM-ddTHH:mm:ss', become 'yyyy-MM-dd HH:mm:ss', the form a bound DateTime is stored in.
// ExistingCheckNbrs @startCheckNbr, @endCheckNbr, @pBankAccountId (the check renumbering screens) returns 2 when no bank
// account is given or the range runs backwards, 1 when a payroll check of the account's payrolls (DedHist CheckNbr or
// DedCheckNbr) already has a number in the range, else 0.
// ChangeJournalNumbers 'S', old, new (squeeze journal numbers) moves S's journal old to new in GLTrans and JrnlDscr and
// returns 0, or returns 1 and moves nothing when S already has a journal new in GLTrans.
using System.Text.RegularExpressions;

namespace CogPortal;

internal static partial class SqlTranslator
{
    // A table whose name holds Licence/License, named after FROM, JOIN, INTO, UPDATE, TABLE or DELETE (or later in
    // a FROM list), and the Activation value; columns that merely contain the word pass.
    [GeneratedRegex(@"\b(?:FROM|JOIN|INTO|UPDATE|TABLE|DELETE)\s+(?:[\w\[\]\.]+(?:\s+(?:AS\s+)?\w+)?\s*,\s*)*(?:[\w\[\]]+\.)*\[?\w*Licen[cs]e|\bActivation\b", RegexOptions.IgnoreCase)]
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

    [GeneratedRegex(@"\bCONVERT\s*\(\s*n?varchar(?:\s*\(\s*\d+\s*\))?\s*,\s*([^(),]+?)\s*\)", RegexOptions.IgnoreCase)]
    private static partial Regex ConvertToText();

    [GeneratedRegex(@"\(\s*VALUES\s*((?:\([^()]*\)\s*,?\s*)+)\)\s*AS\s+(\w+)\s*\(\s*(\w+)\s*\)", RegexOptions.IgnoreCase)]
    private static partial Regex NamedValues();

    [GeneratedRegex(@"'(\d{2})/(\d{2})/(\d{4})'")]
    private static partial Regex UsDate();

    [GeneratedRegex(@"'((?:19|20)\d{2})(0[1-9]|1[0-2])(0[1-9]|[12]\d|3[01])'")]
    private static partial Regex UnseparatedDate();

    [GeneratedRegex(@"'(\d{4}-\d{2}-\d{2})T(\d{2}:\d{2}:\d{2})'")]
    private static partial Regex IsoDateTime();

    [GeneratedRegex(@"^\s*SELECT\s+TOP\s*\(?\s*(\d+)\s*(?:\)\s*|\s+)", RegexOptions.IgnoreCase)]
    private static partial Regex Top();

    [GeneratedRegex(@"^\s*(?:DECLARE\s+@\w+\s+int\s+)?(?:EXEC(?:UTE)?\s+(?:@\w+\s*=\s*)?)?\[?(GetNextJrnlNbr|GetNextSOEControl|SetGLSOELastJrnlNbrUsed|SetNextSOEControl)UpdateLocked\]?\s+(?:@strMainSOE\s*=\s*)?('(?:[^']|'')*')(?:\s*,\s*(?:@\w+\s*=\s*)?(-?\d+))?", RegexOptions.IgnoreCase)]
    private static partial Regex NumberingProcedure();

    [GeneratedRegex(@"^\s*EXEC(?:UTE)?\s+GaltezaJournalLocking\b", RegexOptions.IgnoreCase)]
    private static partial Regex JournalLocking();

    [GeneratedRegex(@"^\s*(?:DECLARE\s+@\w+\s+int\s+)?EXEC(?:UTE)?\s+(?:@\w+\s*=\s*)?\[?ExistingCheckNbrs\b", RegexOptions.IgnoreCase)]
    private static partial Regex ExistingCheckNumbers();

    [GeneratedRegex(@"^\s*(?:EXEC(?:UTE)?\s+)?\[?ChangeJournalNumbers\]?\s+('(?:[^']|'')*')\s*,\s*(-?\d+)\s*,\s*(-?\d+)\s*$", RegexOptions.IgnoreCase)]
    private static partial Regex ChangeJournalNumbers();

    [GeneratedRegex(@"@(\w+)\s*=\s*('(?:[^']|'')*'|-?\d+)")]
    private static partial Regex NamedArgument();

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
        sql = ConvertToText().Replace(sql, "CAST($1 AS TEXT)");
        sql = UsDate().Replace(sql, "'$3-$1-$2'");
        sql = UnseparatedDate().Replace(sql, "'$1-$2-$3 00:00:00'");
        sql = IsoDateTime().Replace(sql, "'$1 $2'");
        sql = NamedValues().Replace(sql, "(SELECT column1 AS $3 FROM (VALUES $1)) AS $2");

        var proc = NumberingProcedure().Match(sql);
        if (proc.Success)
        {
            return Numbering(proc.Groups[1].Value.ToUpperInvariant(), proc.Groups[2].Value, proc.Groups[3].Success ? proc.Groups[3].Value : "0");
        }

        if (JournalLocking().IsMatch(sql))
        {
            return Locking(NamedArgument().Matches(sql).ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value, StringComparer.OrdinalIgnoreCase));
        }

        if (ExistingCheckNumbers().IsMatch(sql))
        {
            var args = NamedArgument().Matches(sql).ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value, StringComparer.OrdinalIgnoreCase);
            var (start, end, bank) = ($"CAST({args.GetValueOrDefault("startCheckNbr", "NULL")} AS INTEGER)",
                $"CAST({args.GetValueOrDefault("endCheckNbr", "NULL")} AS INTEGER)", args.GetValueOrDefault("pBankAccountId", "NULL"));
            return $"SELECT CASE WHEN {bank} IS NULL OR {end} < {start} THEN 2 WHEN EXISTS (SELECT 1 FROM DedHist D JOIN PayrollInfo P ON P.PayrollID = D.PayrollID " +
                   $"WHERE P.BankAccountId = {bank} AND (CAST(D.CheckNbr AS INTEGER) BETWEEN {start} AND {end} OR CAST(D.DedCheckNbr AS INTEGER) BETWEEN {start} AND {end})) THEN 1 ELSE 0 END";
        }

        var change = ChangeJournalNumbers().Match(sql);
        if (change.Success)
        {
            var (soe, from, to) = (change.Groups[1].Value, change.Groups[2].Value, change.Groups[3].Value);
            return $"UPDATE GLTrans SET JrnlNbr = {to} WHERE SOE = {soe} AND JrnlNbr = {from} AND NOT EXISTS (SELECT 1 FROM GLTrans WHERE SOE = {soe} AND JrnlNbr = {to}); " +
                   $"UPDATE JrnlDscr SET JrnlNbr = {to} WHERE SOE = {soe} AND JrnlNbr = {from} AND NOT EXISTS (SELECT 1 FROM GLTrans WHERE SOE = {soe} AND JrnlNbr = {from}); " +
                   $"SELECT CASE WHEN EXISTS (SELECT 1 FROM GLTrans WHERE SOE = {soe} AND JrnlNbr = {from}) THEN 1 ELSE 0 END";
        }

        var top = Top().Match(sql);
        if (top.Success)
        {
            var rest = sql[top.Length..].TrimEnd().TrimEnd(';');
            sql = $"SELECT {rest} LIMIT {top.Groups[1].Value}";
        }

        return sql;
    }

    private static string Numbering(string procedure, string soe, string value)
    {
        var ensureRow = $"INSERT INTO GLSOE (SOE) SELECT {soe} WHERE NOT EXISTS (SELECT 1 FROM GLSOE WHERE SOE = {soe}); ";
        return procedure switch
        {
            "GETNEXTJRNLNBR" => ensureRow + $"UPDATE GLSOE SET LastJrnlNbrUsed = IFNULL(LastJrnlNbrUsed, 0) + 1 WHERE SOE = {soe} RETURNING LastJrnlNbrUsed",
            "GETNEXTSOECONTROL" => ensureRow + $"UPDATE GLSOE SET SOEControlNbr = IFNULL(SOEControlNbr, 0) + 1 WHERE SOE = {soe} RETURNING SOEControlNbr",
            "SETGLSOELASTJRNLNBRUSED" => $"UPDATE GLSOE SET LastJrnlNbrUsed = MAX(IFNULL(LastJrnlNbrUsed, 0), " +
                                         $"IFNULL((SELECT MAX(JrnlNbr) FROM GLTrans WHERE SOE = {soe}), 0)) WHERE SOE = {soe}",
            _ => ensureRow + $"UPDATE GLSOE SET SOEControlNbr = MAX(IFNULL(SOEControlNbr, 0), {value}) WHERE SOE = {soe}; SELECT 0",
        };
    }

    private static string Locking(Dictionary<string, string> args)
    {
        string Arg(string name) => args.GetValueOrDefault(name, "NULL");
        var (user, soe, nbr) = (Arg("UserId"), Arg("Soe"), Arg("JournalNbr"));
        var sql = "CREATE TABLE IF NOT EXISTS JournalLocks (LockId INTEGER PRIMARY KEY AUTOINCREMENT, JrnlNbr INT, JrnlStatus INT, MenuId INT, " +
                  "UserId INT, LockDate DATETIME, Soe NVARCHAR(10), MachineName NVARCHAR(50)); ";
        var mine = $"Soe = {soe} AND JrnlNbr = {nbr} AND UserId = {user}";
        return sql + Arg("Action") switch
        {
            "1" => "INSERT INTO JournalLocks (JrnlNbr, JrnlStatus, MenuId, UserId, LockDate, Soe, MachineName) " +
                   $"SELECT {nbr}, 0, {Arg("MenuId")}, {user}, datetime('now','localtime'), {soe}, {Arg("MachineName")} " +
                   $"WHERE NOT EXISTS (SELECT 1 FROM JournalLocks WHERE Soe = {soe} AND JrnlNbr = {nbr}); " +
                   $"SELECT CASE WHEN UserId = {user} THEN 1 ELSE 0 END AS Success, JrnlNbr, JrnlStatus, LockDate, MenuId, UserId, " +
                   $"CASE WHEN UserId = {user} THEN '' ELSE 'The journal is locked by another user.' END AS ErrorMessage FROM JournalLocks WHERE Soe = {soe} AND JrnlNbr = {nbr}",
            "0" => $"UPDATE JournalLocks SET JrnlStatus = 1 WHERE {mine}; SELECT changes() AS Success, {nbr} AS JrnlNbr",
            "2" => $"DELETE FROM JournalLocks WHERE {mine}; SELECT 1 AS Success",
            _ => "SELECT * FROM JournalLocks WHERE 1 = 1" + string.Concat(new[] { ("MachineName", "MachineName"), ("UserId", "UserId"), ("JrnlNbr", "JournalNbr") }
                     .Where(c => args.ContainsKey(c.Item2)).Select(c => $" AND {c.Item1} = {Arg(c.Item2)}")),
        };
    }
}
