// Stand-in for the Cog portal server's request handling: one CogPortalCall per CrossTcpip packet, answered
// with a CogSqlResults (or a CogSqlDataSet for reads), executed against a SQLite database.
// Transactions and open readers are kept by id, as PortalSqlCalls expects (TransactionMaint returns the id
// in ReadPort, ExecuteReaderAsync returns the reader id, ReadDataAsync reads blocks of rows from it).
using System.Collections.Concurrent;
using System.Globalization;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Data.Sqlite;
using SharedCode;
using WahooORM;

namespace CogPortal;

internal sealed class PortalServer : IDisposable
{
    private const int TokenRejected = -999;
    private const int SqlError = -1;

    private sealed class OpenTransaction
    {
        public SqliteConnection Connection;
        public SqliteTransaction Transaction;
        public readonly SemaphoreSlim Gate = new(1, 1);
    }

    private readonly string _connectionString;
    private readonly ConcurrentDictionary<int, OpenTransaction> _transactions = new();
    private readonly ConcurrentDictionary<int, Queue<object[]>> _readers = new();
    private int _lastTransactionId;
    private int _lastReaderId;

    public PortalServer(string dbFile)
    {
        _connectionString = new SqliteConnectionStringBuilder
        {
            DataSource = dbFile,
            Mode = SqliteOpenMode.ReadWriteCreate,
            DefaultTimeout = 30
        }.ToString();

        using var conn = new SqliteConnection(_connectionString);
        conn.Open();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "PRAGMA journal_mode=WAL;";
        cmd.ExecuteNonQuery();
    }

    public async Task ServeClientAsync(TcpClient client)
    {
        client.NoDelay = true;
        var tcp = new CrossTcpip { TcpClientConnection = client, ReceiveTimeout = Timeout.Infinite };
        try
        {
            while (client.Connected)
            {
                var request = await tcp.ReadPacketAsync().ConfigureAwait(false);
                if (request.Length == 0)
                {
                    break;
                }

                var ser = new CsonSerializer();
                var call = new CogPortalCall();
                call.DeSerialize(ser, ref request);

                var response = new MemoryStream();
                await HandleAsync(call, ser, response).ConfigureAwait(false);
                response.Position = 0;
                if (!await tcp.WritePacketAsync(response, true, true).ConfigureAwait(false))
                {
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"CogPortal: client dropped: {ex.Message}");
        }
        finally
        {
            client.Dispose();
        }
    }

    private async Task HandleAsync(CogPortalCall call, CsonSerializer ser, MemoryStream response)
    {
        if (call.FCall is FunctionCallsEnum.ReadDataAsync or FunctionCallsEnum.ReadDocumentDataAsync)
        {
            var set = call.FCall == FunctionCallsEnum.ReadDataAsync && TokenCheck.IsWellFormed(call.Token)
                ? ReadBlock(call.Parameters)
                : new CogSqlDataSet { Error = true, Finished = true, ErrorMsg = "Token Validation Error." };
            set.Serialize(ser, ref response);
            return;
        }

        var results = await ResultsForAsync(call).ConfigureAwait(false);
        results.Serialize(ser, ref response);
    }

    private async Task<CogSqlResults> ResultsForAsync(CogPortalCall call)
    {
        if (call.FCall == FunctionCallsEnum.GetVersionAsync)
        {
            return Version();
        }

        if (!TokenCheck.IsWellFormed(call.Token))
        {
            return Failed("Token Validation Error.", TokenRejected);
        }

        switch (call.FCall)
        {
            case FunctionCallsEnum.TokenManagement:
                return new CogSqlResults { ReadPort = Math.Max(1, TokenCheck.UserIndex(call.Token)) };
            case FunctionCallsEnum.TransactionMaint:
                return TransactionMaint(call);
            case FunctionCallsEnum.ExecuteScalerAsync:
            case FunctionCallsEnum.ExecuteNonQueryAsync:
            case FunctionCallsEnum.ExecuteReaderAsync:
                if (SqlTranslator.NamesLicenceTable(call.SqlCommandString))
                {
                    return Failed("The portal stand-in holds no licence data.", SqlError);
                }

                return await ExecuteAsync(call).ConfigureAwait(false);
            default:
                return Failed($"{call.FCall} is not offered by the portal stand-in.", SqlError);
        }
    }

    private static CogSqlResults Failed(string message, int code) => new() { Error = true, Message = message, Data = code };

    private static CogSqlResults Version()
    {
        using var conn = new SqliteConnection("Data Source=:memory:");
        conn.Open();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT sqlite_version()";
        var version = cmd.ExecuteScalar() as string ?? string.Empty;
        return new CogSqlResults
        {
            ReadPort = 1,
            HasRows = true,
            Data = new object[] { version, "stand-in", "CogPortal (SQLite)", $"SQLite {version}" },
            Message = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty
        };
    }

    private CogSqlResults TransactionMaint(CogPortalCall call)
    {
        var action = call.Parameters is { Length: > 0 } p && p[0] is not null
            ? (TransactionActionEnum)Convert.ToInt32(p[0], CultureInfo.InvariantCulture)
            : TransactionActionEnum.BeginTransaction;
        switch (action)
        {
            case TransactionActionEnum.BeginTransaction:
            {
                if (call.TransactionId != 0)
                {
                    return Failed("Nested transaction not supported.", SqlError);
                }

                var conn = new SqliteConnection(_connectionString);
                conn.Open();
                var open = new OpenTransaction { Connection = conn, Transaction = conn.BeginTransaction(deferred: false) };
                var id = Interlocked.Increment(ref _lastTransactionId);
                _transactions[id] = open;
                return new CogSqlResults { ReadPort = id };
            }
            case TransactionActionEnum.StatusTransaction:
                return new CogSqlResults { ReadPort = _transactions.ContainsKey(call.TransactionId) ? 1 : 0 };
            case TransactionActionEnum.CommitTransaction:
            case TransactionActionEnum.RollbackTransaction:
            {
                if (!_transactions.TryRemove(call.TransactionId, out var open))
                {
                    return Failed("No transaction in progress.", SqlError);
                }

                try
                {
                    if (action == TransactionActionEnum.CommitTransaction)
                    {
                        open.Transaction.Commit();
                    }
                    else
                    {
                        open.Transaction.Rollback();
                    }

                    return new CogSqlResults { ReadPort = 0 };
                }
                catch (SqliteException ex)
                {
                    return Failed(ex.Message, SqlError);
                }
                finally
                {
                    open.Transaction.Dispose();
                    open.Connection.Dispose();
                }
            }
            default:
                return Failed($"Unknown transaction action {action}.", SqlError);
        }
    }

    private async Task<CogSqlResults> ExecuteAsync(CogPortalCall call)
    {
        OpenTransaction open = null;
        if (call.TransactionId != 0 && !_transactions.TryGetValue(call.TransactionId, out open))
        {
            return Failed($"Transaction {call.TransactionId} is not open.", SqlError);
        }

        var conn = open?.Connection ?? new SqliteConnection(_connectionString);
        if (open is not null)
        {
            await open.Gate.WaitAsync().ConfigureAwait(false);
        }

        try
        {
            if (open is null)
            {
                conn.Open();
            }

            using var cmd = conn.CreateCommand();
            cmd.Transaction = open?.Transaction;
            cmd.CommandText = SqlTranslator.ToSqlite(call.SqlCommandString);
            for (var i = 0; call.Parameters is not null && i < call.Parameters.Length; i++)
            {
                cmd.Parameters.AddWithValue($"@p{i}", call.Parameters[i] ?? DBNull.Value);
            }

            switch (call.FCall)
            {
                case FunctionCallsEnum.ExecuteNonQueryAsync:
                    return new CogSqlResults { ReadPort = cmd.ExecuteNonQuery() };
                case FunctionCallsEnum.ExecuteScalerAsync:
                {
                    using var reader = cmd.ExecuteReader();
                    object value = null;
                    if (reader.FieldCount > 0 && reader.Read())
                    {
                        value = SqliteValues.FromSqlite(reader.GetValue(0), SqliteValues.DeclaredType(reader, 0));
                    }

                    return new CogSqlResults { Data = value, HasRows = value is not null, ReadPort = reader.RecordsAffected };
                }
                default:
                    return Reader(cmd);
            }
        }
        catch (SqliteException ex)
        {
            return Failed(ex.Message, SqlError);
        }
        catch (Exception ex) when (ex is InvalidOperationException or FormatException or InvalidCastException)
        {
            return Failed(ex.Message, SqlError);
        }
        finally
        {
            if (open is null)
            {
                conn.Dispose();
            }
            else
            {
                open.Gate.Release();
            }
        }
    }

    /// <summary>Runs the query, keeps its rows under a new reader id and answers with the schema.</summary>
    private CogSqlResults Reader(SqliteCommand cmd)
    {
        using var reader = cmd.ExecuteReader();
        var results = new CogSqlResults();
        var declared = new string[reader.FieldCount];
        for (var i = 0; i < reader.FieldCount; i++)
        {
            declared[i] = SqliteValues.DeclaredType(reader, i);
            results.Schema.Add(new SqlColumn
            {
                Name = reader.GetName(i),
                Ordinal = i,
                DataType = SqliteValues.DotNetTypeName(declared[i]),
                AllowNulls = true
            });
        }

        var rows = new Queue<object[]>();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            for (var i = 0; i < row.Length; i++)
            {
                row[i] = SqliteValues.FromSqlite(reader.GetValue(i), declared[i]);
            }

            rows.Enqueue(row);
        }

        var id = Interlocked.Increment(ref _lastReaderId);
        if (rows.Count > 0)
        {
            // an empty result needs no reader: a ReadDataAsync for its id answers Finished
            _readers[id] = rows;
        }

        results.ReadPort = id;
        results.HasRows = rows.Count > 0;
        return results;
    }

    private CogSqlDataSet ReadBlock(object[] parameters)
    {
        var set = new CogSqlDataSet();
        var readerId = parameters is { Length: > 0 } ? Convert.ToInt32(parameters[0], CultureInfo.InvariantCulture) : 0;
        var bufferSize = parameters is { Length: > 1 } ? Convert.ToInt32(parameters[1], CultureInfo.InvariantCulture) : 90000;
        if (!_readers.TryGetValue(readerId, out var rows))
        {
            set.Finished = true;
            return set;
        }

        lock (rows)
        {
            while (rows.Count > 0)
            {
                var row = rows.Dequeue();
                set.Add(ref row);
                if (set.Data.Length > bufferSize)
                {
                    set.Finished = rows.Count == 0;
                    break;
                }
            }

            if (rows.Count == 0)
            {
                set.Finished = true;
                _readers.TryRemove(readerId, out _);
            }
        }

        return set;
    }

    public void Dispose()
    {
        foreach (var open in _transactions.Values)
        {
            open.Transaction.Dispose();
            open.Connection.Dispose();
        }

        _transactions.Clear();
        _readers.Clear();
    }
}
