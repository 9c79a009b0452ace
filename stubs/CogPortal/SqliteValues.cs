// Stand-in for SQL Server's column types in the Cog portal: SQLite stores few storage classes, so values are
// turned back into the .NET types SQL Server would give for the column's declared type (INT -> Int32,
// BIT -> Boolean, DECIMAL/MONEY -> Decimal, DATETIME -> DateTime, UNIQUEIDENTIFIER -> Guid, ...).
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace CogPortal;

internal static class SqliteValues
{
    public static string DeclaredType(SqliteDataReader reader, int ordinal)
    {
        try
        {
            var name = reader.GetDataTypeName(ordinal) ?? string.Empty;
            var paren = name.IndexOf('(');
            return (paren >= 0 ? name[..paren] : name).Trim().ToUpperInvariant();
        }
        catch (InvalidOperationException)
        {
            return string.Empty;
        }
    }

    public static string DotNetTypeName(string declared) => declared switch
    {
        "INT" or "INTEGER" => "Int32",
        "BIGINT" => "Int64",
        "SMALLINT" => "Int16",
        "TINYINT" => "Byte",
        "BIT" or "BOOLEAN" => "Boolean",
        "DECIMAL" or "NUMERIC" or "MONEY" or "SMALLMONEY" => "Decimal",
        "FLOAT" or "REAL" or "DOUBLE" => "Double",
        "DATE" or "DATETIME" or "DATETIME2" or "SMALLDATETIME" => "DateTime",
        "UNIQUEIDENTIFIER" => "Guid",
        "VARBINARY" or "BINARY" or "IMAGE" or "BLOB" => "Byte[]",
        _ => "String"
    };

    public static object FromSqlite(object value, string declared)
    {
        if (value is null or DBNull)
        {
            return null;
        }

        var inv = CultureInfo.InvariantCulture;
        switch (declared)
        {
            case "INT" or "INTEGER":
                // A value outside the Int32 range stays Int64, which an INT column on SQL Server
                // could not hold.
                return value is long l && l is >= int.MinValue and <= int.MaxValue ? (int)l : value;
            case "BIGINT":
                return Convert.ToInt64(value, inv);
            case "SMALLINT":
                return Convert.ToInt16(value, inv);
            case "TINYINT":
                return Convert.ToByte(value, inv);
            case "BIT" or "BOOLEAN":
                return value is string bs ? bs is "1" || bool.TryParse(bs, out var b) && b : Convert.ToInt64(value, inv) != 0;
            case "DECIMAL" or "NUMERIC" or "MONEY" or "SMALLMONEY":
                return value is string ds ? decimal.Parse(ds, NumberStyles.Float, inv) : Convert.ToDecimal(value, inv);
            case "FLOAT" or "REAL" or "DOUBLE":
                return Convert.ToDouble(value, inv);
            case "DATE" or "DATETIME" or "DATETIME2" or "SMALLDATETIME":
                // A DATETIME value that is not text (a number, say) comes back unchanged here,
                // while SQL Server always gives a DateTime for such a column.
                return value is string dt ? DateTime.Parse(dt, inv, DateTimeStyles.AllowWhiteSpaces) : value;
            case "UNIQUEIDENTIFIER":
                return value switch
                {
                    byte[] { Length: 16 } g => new Guid(g),
                    string gs => Guid.Parse(gs),
                    _ => value
                };
            case "":
                // an expression (COUNT(*), last_insert_rowid(), ...): SQL Server gives int where it fits
                return value is long e && e is >= int.MinValue and <= int.MaxValue ? (int)e : value;
            default:
                return value;
        }
    }
}
