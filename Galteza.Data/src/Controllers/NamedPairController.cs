/*
 * Reads, lists, upserts and deletes rows of the NamedPair table, where each row holds a value
 * keyed by a section name and a key name. Every method builds its SQL text by splicing arguments
 * between single quotes after SqlEscape doubles any quote in them. It then runs that text through
 * the ISqlInterfaceCalls the caller passes in, and the class keeps no state of its own.
 */
using WahooORM;
using Galteza.Data.Tables;

namespace Galteza.Data.Controllers;

public static class NamedPairController
{
    public static async Task<object?> GetValue(string? sectionName, string? sectionKey,ISqlInterfaceCalls wahooConnection)
    {
        return await wahooConnection.ExecuteScalerAsync($"select NPValue from NamedPair where sectionname='{SqlEscape(sectionName)}' and keyname='{SqlEscape(sectionKey)}'");
    }

    public static async Task<T?> GetValue<T>(string? sectionName, string? sectionKey, ISqlInterfaceCalls wahooConnection)
    {
        return await wahooConnection.ExecuteScalerAsync<T?>($"select NPValue from NamedPair where sectionname='{SqlEscape(sectionName)}' and keyname='{SqlEscape(sectionKey)}'");
    }

    public static async Task<WahooTable<NamedPair>?> GetSection(string? sectionName, ISqlInterfaceCalls wahooConnection)
    {
        var table = new WahooTable<NamedPair>() {PortalInterfaceCalls = wahooConnection };
        // The table name comes from nameof(NamedPair), so renaming that class changes the table
        // this query reads.
        await table.PrepareWahooQueryAndReadResults($"select * from {nameof(NamedPair)} where sectionname='{SqlEscape(sectionName)}'");

        return table;
    }

    public static async Task SetValue(string? sectionName, string? sectionKey, string? value,ISqlInterfaceCalls wahooConnection)
    {
        // A null result is taken as no matching row, which switches the statement below from
        // UPDATE to INSERT; the lookup and the write are two separate calls on the connection.
        var result = await wahooConnection.ExecuteScalerAsync($"select NPValue from NamedPair where sectionname='{SqlEscape(sectionName)}' and keyname='{SqlEscape(sectionKey)}'");
        var sqlString = $"Update NamedPair set NPValue='{SqlEscape(value)}' where sectionname='{SqlEscape(sectionName)}' and keyname='{SqlEscape(sectionKey)}'";
        if(result == null) sqlString = $"INSERT INTO [NamedPair]([SectionName],[KeyName],[NPValue]) VALUES ('{SqlEscape(sectionName)}','{SqlEscape(sectionKey)}','{SqlEscape(value)}')";

        await wahooConnection.ExecuteNonQueryAsync(sqlString);
    }

    public static Task RemoveValue(string? sectionName, string? sectionKey, ISqlInterfaceCalls wahooConnection)
    {
        var sqlString = $"delete from NamedPair where sectionname='{SqlEscape(sectionName)}' and keyname='{SqlEscape(sectionKey)}'";
        return wahooConnection.ExecuteNonQueryAsync(sqlString);
    }

    /// <summary>
    /// Doubles each single quote, so it's becomes it''s; a null argument stays null, and
    /// interpolation writes it as '', which matches an empty-string column rather than NULL.
    /// </summary>
    private static string? SqlEscape(string? value) => value?.Replace("'", "''");
}
