/*
 * Tests WahooTable<TestVendor> and PortalSqlCalls end to end against a portal server from
 * CogPortalFixture, which all tests in the class share. Each test first calls SeedAsync, which
 * empties TestVendor and inserts the same two vendors. Most then call ReadAsync, which loads those
 * vendors ordered by Code. The tests then edit, add or delete rows, call UpdateAsync, and check
 * the database through ExecuteScalerAsync on the same connection. The last two tests send calls
 * through a local TCP relay that resets a connection, and check that DirectSqlCalls keeps line
 * breaks in its command text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using SharedCode;
using WahooORM;
using Xunit;

namespace Program.Tests.SharedCode;

public partial class TestVendor : WahooRecord
{
    /// <summary>
    /// UpdateAsync must fill in this key for a new row: the insert test expects VendorId above zero
    /// after saving.
    /// </summary>
    [ObservableProperty] [property: PrimaryKey, AutoGen] private int _vendorId;
    [ObservableProperty] private string _code;
    [ObservableProperty] private string _name;
    /// <summary>
    /// Nullable, so BOLT's NULL Balance and Opened can be read in. Read_MapsColumnsByName checks
    /// that Balance comes back as null.
    /// </summary>
    [ObservableProperty] private decimal? _balance;
    [ObservableProperty] private bool _active;
    [ObservableProperty] private DateTime? _opened;
    // not a column: the mapper must skip it although it is on the backing field only
    [ObservableProperty] [WahooIgnore] private bool _isSelected;
}

/// <summary>WahooTable reads and writes through PortalSqlCalls against the CogPortal stand-in.</summary>
public class WahooTablePortalTests : IClassFixture<CogPortalFixture>
{
    /// <summary>
    /// One fixture instance serves every test in the class. Each test reseeds the table itself, so
    /// the tests don't depend on the order they run in.
    /// </summary>
    private readonly CogPortalFixture _portal;

    public WahooTablePortalTests(CogPortalFixture portal) => _portal = portal;

    /// <summary>
    /// Deleting before inserting leaves exactly two rows whatever an earlier test wrote. The caller
    /// owns the returned connection and disposes it with using.
    /// </summary>
    private async Task<PortalSqlCalls> SeedAsync()
    {
        var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync("DELETE FROM TestVendor");
        await conn.ExecuteNonQueryAsync(
            "INSERT INTO TestVendor (Code, Name, Balance, Active, Opened) VALUES " +
            "('ACME', 'Acme Supply', 125.50, 1, '2023-04-01 00:00:00'), ('BOLT', 'Bolt Hardware', NULL, 0, NULL)");
        return conn;
    }

    /// <summary>
    /// ORDER BY Code fixes Rows[0] as ACME and Rows[1] as BOLT, which the tests index on.
    /// </summary>
    private static async Task<WahooTable<TestVendor>> ReadAsync(ISqlInterfaceCalls conn)
    {
        var table = new WahooTable<TestVendor>(conn);
        await table.PrepareWahooQueryAndReadResults("SELECT * FROM TestVendor ORDER BY Code");
        return table;
    }

    [Fact]
    public async Task Read_MapsColumnsByName()
    {
        using var conn = await SeedAsync();
        using var table = await ReadAsync(conn);

        Assert.Equal(new[] { "ACME", "BOLT" }, table.Rows.Select(r => r.Code));
        var acme = table.Rows[0];
        Assert.Equal(125.50m, acme.Balance);
        Assert.True(acme.Active);
        // The text '2023-04-01 00:00:00' must become a DateTime, and the stored 1 becomes true in
        // Active.
        Assert.Equal(new DateTime(2023, 4, 1), acme.Opened);
        Assert.Null(table.Rows[1].Balance);
        Assert.False(acme.IsNewRecord());
        Assert.Equal(WahooRecordStatus.Unchanged, acme.WahooModified);
    }

    [Fact]
    public async Task NewRow_UpdateAsync_InsertsAndReadsBackAutoGenKey()
    {
        using var conn = await SeedAsync();
        using var table = await ReadAsync(conn);
        var row = table.NewRow(true);
        row.Code = "CROW";
        row.Name = "Crow Tools";

        await table.UpdateAsync();

        // VendorId starts at 0 on a new row, so a value above zero shows the generated key was
        // read back.
        Assert.True(row.VendorId > 0);
        Assert.False(row.IsNewRecord());
        Assert.Equal("Crow Tools", await conn.ExecuteScalerAsync<string>($"SELECT Name FROM TestVendor WHERE VendorId = {row.VendorId}"));
    }

    [Fact]
    public async Task ModifiedRow_UpdateAsync_UpdatesByKeyOnly()
    {
        using var conn = await SeedAsync();
        using var table = await ReadAsync(conn);
        var bolt = table.Rows.Single(r => r.Code == "BOLT");
        bolt.Balance = 10.25m;
        Assert.True(bolt.WahooModified.HasFlag(WahooRecordStatus.Modified));

        await table.UpdateAsync();

        Assert.Equal(WahooRecordStatus.Unchanged, bolt.WahooModified);
        Assert.Equal(10.25m, await conn.ExecuteScalerAsync<decimal>("SELECT Balance FROM TestVendor WHERE Code = 'BOLT'"));
        // ACME still holding 125.50 shows the UPDATE was limited to BOLT's key and did not rewrite
        // every row.
        Assert.Equal(125.50m, await conn.ExecuteScalerAsync<decimal>("SELECT Balance FROM TestVendor WHERE Code = 'ACME'"));
    }

    [Fact]
    public async Task DeleteRow_UpdateAsync_DeletesTheRow()
    {
        using var conn = await SeedAsync();
        using var table = await ReadAsync(conn);
        table.DeleteRow(table.Rows[0]);
        // DeleteRow only queues the row in DelRows. The database changes at UpdateAsync, which
        // also empties the queue.
        Assert.Single(table.DelRows);

        await table.UpdateAsync();

        Assert.Empty(table.DelRows);
        Assert.Equal(1, await conn.ExecuteScalerAsync<int>("SELECT COUNT(*) FROM TestVendor"));
        Assert.Equal(0, await conn.ExecuteScalerAsync<int>("SELECT COUNT(*) FROM TestVendor WHERE Code = 'ACME'"));
    }

    [Fact]
    public async Task RolledBackTransaction_LeavesTableUnchanged()
    {
        using var conn = await SeedAsync();
        using var table = await ReadAsync(conn);
        var transId = await conn.TransactionMaintAsync(0, TransactionActionEnum.Begin);
        Assert.NotEqual(0, transId);
        table.NewRow(true).Code = "TEMP";
        table.Rows[0].Name = "Changed";

        await table.UpdateAsync(transId);
        // Passing transId makes this count run inside the open transaction, so it sees the
        // uncommitted insert: 2 seeded + 1 = 3.
        Assert.Equal(3, await conn.ExecuteScalerAsync<int>("SELECT COUNT(*) FROM TestVendor", transId));
        await conn.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);

        // Without a transaction id the count sees the state after rollback: both the inserted row
        // and the rename are gone.
        Assert.Equal(2, await conn.ExecuteScalerAsync<int>("SELECT COUNT(*) FROM TestVendor"));
        Assert.Equal("Acme Supply", await conn.ExecuteScalerAsync<string>("SELECT Name FROM TestVendor WHERE Code = 'ACME'"));
    }

    [Fact]
    public async Task SqlError_SurfacesAsWahooException()
    {
        using var conn = await SeedAsync();
        var table = new WahooTable<TestVendor>(conn);

        // Read failures surface as WahooReadException, and write failures, whether from raw SQL or
        // UpdateAsync, as WahooWriteException.
        await Assert.ThrowsAsync<WahooReadException>(() => table.PrepareWahooQueryAndReadResults("SELECT * FROM NoSuchTable"));
        await Assert.ThrowsAsync<WahooWriteException>(() => conn.ExecuteNonQueryAsync("UPDATE NoSuchTable SET X = 1"));
        var row = table.NewRow(true);
        await Assert.ThrowsAsync<WahooWriteException>(() => table.UpdateAsync()); // Code is NOT NULL
    }

    [Fact]
    public async Task RefreshRow_OfDeletedRow_ThrowsReadIndexNotFound()
    {
        using var conn = await SeedAsync();
        using var table = await ReadAsync(conn);
        var acme = table.Rows[0];
        await conn.ExecuteNonQueryAsync("UPDATE TestVendor SET Name = 'Renamed' WHERE Code = 'ACME'");

        // The query has no WHERE, so RefreshRow has to find acme's own row among the results. Once
        // that row is deleted, none matches and WahooReadIndexNotFoundException follows.
        await table.RefreshRow(acme, "SELECT * FROM TestVendor");
        Assert.Equal("Renamed", acme.Name);

        await conn.ExecuteNonQueryAsync("DELETE FROM TestVendor WHERE Code = 'ACME'");
        await Assert.ThrowsAsync<WahooReadIndexNotFoundException>(() => table.RefreshRow(acme, "SELECT * FROM TestVendor"));
    }
    [Fact]
    public async Task EditedRow_KeepsOriginalValues_AndUndoRowRestoresThem()
    {
        using var conn = await SeedAsync();
        using var table = await ReadAsync(conn);
        var acme = table.Rows[0];
        acme.Opened = new DateTime(2030, 1, 1);
        acme.Name = "Edited";

        // GetColumnOriginalValue still returns the value as read, although Opened was changed
        // after the read.
        Assert.Equal(new DateTime(2023, 4, 1), table.GetColumnOriginalValue(acme, nameof(TestVendor.Opened)) as DateTime?);
        // UndoRow returns the same instance, restored in place rather than replaced, and leaves it
        // with no pending changes.
        Assert.Same(acme, table.UndoRow(acme));
        Assert.Equal("Acme Supply", acme.Name);
        Assert.Equal(new DateTime(2023, 4, 1), acme.Opened);
        Assert.False(acme.HasPendingChanges());
    }
    [Fact]
    public async Task LargeRead_ComesInSeveralBlocks_AllRowsArrive()
    {
        using var conn = await SeedAsync();
        // 4000 generated rows plus the 2 seeded rows give 4002. The long names make the result
        // large enough to span several blocks.
        await conn.ExecuteNonQueryAsync(
            "WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 4000) " +
            "INSERT INTO TestVendor (Code, Name) SELECT 'V' || i, 'Vendor number ' || i || ' of the large read' FROM n");

        using var table = await ReadAsync(conn);

        Assert.Equal(4002, table.Rows.Count);
        // Distinct keys equal to the row count show no block was duplicated or skipped.
        Assert.Equal(4002, table.Rows.Select(r => r.VendorId).Distinct().Count());
    }

    [Fact]
    public async Task DroppedConnection_IsMadeAgain_OnALaterCall()
    {
        // A relay on the way to the portal stands in for the network; it can reset a connection.
        var relay = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 lets the system pick a free port. The test reads that port back from
        // LocalEndpoint.
        relay.Start();
        var links = new List<TcpClient>();
        // Each accepted client is paired with a new connection to the portal, and bytes are copied
        // both ways. The loop ends only when relay.Stop makes AcceptTcpClientAsync throw.
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var client = await relay.AcceptTcpClientAsync();
                var server = new TcpClient();
                await server.ConnectAsync(IPAddress.Loopback, _portal.Port);
                lock (links) links.AddRange([client, server]);
                _ = client.GetStream().CopyToAsync(server.GetStream());
                _ = server.GetStream().CopyToAsync(client.GetStream());
            }
        });
        try
        {
            // The connection targets the relay's port, not _portal.Port, so all of its traffic
            // passes through the relay.
            using var conn = new PortalSqlCalls("127.0.0.1", ((IPEndPoint)relay.LocalEndpoint).Port) { AccessToken = PortalSqlCalls.MakeTokenCode(DateTime.Now, 1, 1) };
            Assert.Equal(1, await conn.ExecuteScalerAsync<int>("SELECT 1"));

            lock (links)
            {
                // A zero linger timeout makes Close send a TCP reset instead of a normal shutdown.
                // links[0] is the client-side socket of the first relayed connection.
                links[0].Client.LingerState = new LingerOption(true, 0);
                links[0].Close();
            }
            // Gives the reset time to reach the connection before the next call.
            await Task.Delay(200);
            // The call that meets the reset connection may fail; the user's next one connects again.
            try { await conn.ExecuteScalerAsync<int>("SELECT 2"); } catch (WahooException) { }

            Assert.Equal(3, await conn.ExecuteScalerAsync<int>("SELECT 3"));
        }
        finally
        {
            relay.Stop();
            lock (links) links.ForEach(link => link.Dispose());
        }
    }

    [Fact]
    public async Task DirectReader_KeepsLineBreaks_SoALineCommentEndsWithItsLine()
    {
        // Inside a transaction the reader's command is built on the transaction's connection; here there is none, so the
        // call fails without a server, after the command text is set.
        using var direct = new DirectSqlCalls("Data Source=127.0.0.1,1;Connect Timeout=1");
        // If the line break were dropped, "--" would comment out the FROM clause.
        var sql = $"SELECT Code -- the vendor's code{Environment.NewLine}FROM TestVendor";

        Assert.True((await direct.ExecuteReaderAsync(sql, 1)).Error);
        // SqlCmd keeps the exact text, with Environment.NewLine intact, although the call itself
        // failed.
        Assert.Equal(sql, direct.SqlCmd!.CommandText);
    }
}
