/*
 * Runs SQL text against SQL Server through one object that keeps a connection, command, reader and
 * optional transaction in fields shared across calls, and caches reader rows in DirectDataSet.
 * Scalar and non-query calls go through ExecuteNonReader; reader calls go through
 * ExecuteReaderAsync and ReadResultsAsync, which leave the reader open so ReadAsync can drain it
 * in buffer-sized chunks into a DirectDataSet whose Read hands rows back one at a time. A
 * transactionId of zero makes a call open its own connection and close it when done. A nonzero id
 * reuses the connection opened by TransactionMaintAsync's begin, which stays open until commit or
 * rollback. Errors are caught into result objects, which the public scalar and non-query wrappers
 * turn into exceptions.
 */
using Microsoft.Data.SqlClient;
using SharedCode;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using WahooORM;

namespace WahooORM
{
    /// <summary>
    /// SQL Database Interface class
    /// The public functions in this class perform the requested database transactions
    /// directly against SQL Server.  The rational behind this is so
    /// that other data base methods can be used instead of SQL Transactions without
    /// changing the application code using this object.
    /// </summary>
    public partial class DirectSqlCalls : ISqlInterfaceCalls, IDisposable
    {
        /// <summary>
        /// Timeout in seconds applied to every command this class creates, including the version
        /// query.
        /// </summary>
        private const int SqlCommandTimeout = 520;
        private string SqlConnectionString { get; }
        /// <summary>
        /// Shared by every call: replaced with a new connection for each call made with a
        /// transactionId of zero, and kept open across calls while a transaction is in progress.
        /// </summary>
        private SqlConnection? SqlConnect { get; set; }
        public SqlCommand? SqlCmd { get; set; }
        public SqlDataReader? SqlDataReader { get; set; }
        /// <summary>
        /// Written only by SqlCmd_StatementCompleted and never reset, so it holds the count of the
        /// last statement that completed on any command.
        /// </summary>
        private int RowCount { get; set; }
        /// <summary>
        /// When non-null, a transaction is open and every command built here enlists in it.
        /// </summary>
        private SqlTransaction? Sqltransaction { get; set; }

        public DirectSqlCalls(string connectionstring)
        {
            SqlConnectionString = connectionstring;
            Sqltransaction = null;
        }

        /// <summary>
        /// Closes any open connections.
        /// </summary>
        public void CloseConnections()
        {
            // True only when a reader exists and is still open; a null reader is skipped.
            if (SqlDataReader?.IsClosed == false)
            {
                SqlDataReader.Close();
            }

            // Any pending transaction is rolled back here, so calling this in the middle of a
            // transaction discards its uncommitted work.
            if (Sqltransaction != null)
            {
                Sqltransaction.Rollback();
                Sqltransaction = null;
            }

            if (SqlConnect is null)
            {
                return;
            }

            // A connection that was never opened or is already closed is left alone.
            if (SqlConnect.State.HasFlag(ConnectionState.Open))
            {
                SqlConnect.Close();
            }
        }

        /// <summary>
        /// Fires once per completed statement, so for a batch of several statements RowCount ends
        /// up holding the last statement's count.
        /// </summary>
        private void SqlCmd_StatementCompleted(object sender, StatementCompletedEventArgs e) => RowCount = e.RecordCount;

        public async Task TransactionAction(TransactionActionEnum action)
        {
            switch (action)
            {
                case TransactionActionEnum.BeginTransaction:
                    // Begin opens a connection of its own and leaves it open; later calls with a
                    // nonzero transactionId run on it until commit or rollback.
                    SqlConnect = new SqlConnection(SqlConnectionString);
                    await SqlConnect.OpenAsync().ConfigureAwait(false);
                    Sqltransaction = SqlConnect.BeginTransaction();
                    break;
                case TransactionActionEnum.CommitTransaction:
                    // With no transaction open, commit and rollback do nothing apart from clearing
                    // the field.
                    Sqltransaction?.Commit();
                    Sqltransaction = null;
                    break;
                case TransactionActionEnum.RollbackTransaction:
                    Sqltransaction?.Rollback();
                    Sqltransaction = null;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(action), action, null);
            }
        }

        private async Task<CogSqlResults> ExecuteNonReader(string sqlString, int transactionId, bool useScaler = false)
        {
            CogSqlResults sqlResults = new();
            try
            {
                // A nonzero id skips opening a connection and runs on whatever SqlConnect holds,
                // which BeginTransaction is expected to have opened.
                if (transactionId == 0)
                {
                    SqlConnect = new SqlConnection(SqlConnectionString);
                    await SqlConnect.OpenAsync().ConfigureAwait(false);
                }

                sqlResults.HasRows = false;
                // The command is kept in the SqlCmd field and disposed when this block ends.
                await using (SqlCmd = new SqlCommand(sqlString, SqlConnect, Sqltransaction))
                {
                    SqlCmd.CommandTimeout = SqlCommandTimeout;
                    // The handler is attached only while this command runs and removed afterwards,
                    // so it does not stay hooked to the command.
                    SqlCmd.StatementCompleted += SqlCmd_StatementCompleted;
                    if (useScaler)
                    {
                        sqlResults.Data = await SqlCmd.ExecuteScalarAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        sqlResults.Data = await SqlCmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                    }

                    SqlCmd.StatementCompleted -= SqlCmd_StatementCompleted;
                    // Outside a transaction the connection is closed as soon as the statement
                    // finishes; inside one it stays open for the next statement.
                    if (Sqltransaction is null)
                    {
                        CloseConnections();
                    }

                    // ReadPort carries the completed-statement count, while Data holds the scalar
                    // or the value returned by ExecuteNonQueryAsync.
                    sqlResults.ReadPort = RowCount;
                }
            }
            catch (Exception ex)
            {
                // Because CloseConnections rolls back an open transaction, a failing statement
                // inside a transaction discards all of it, and a later commit then finds no
                // transaction and does nothing.
                CloseConnections();
                sqlResults.Error = true;
                sqlResults.Message = ex.Message;
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }

            return sqlResults;
        }

        public async Task<CogSqlResults> GetVersionAsync(string guid, int productId)
        {
            CogSqlResults sqlResults = new();
            try
            {
                // Its own connection and command: the shared ones may carry a caller's open transaction.
                await using (var versionConnect = new SqlConnection(SqlConnectionString))
                {
                    // Returns one row of four columns: product version, product level, edition and
                    // the full version text.
                    await using (var versionCmd = new SqlCommand("SELECT SERVERPROPERTY('productversion'), SERVERPROPERTY('productlevel'), SERVERPROPERTY('edition'), @@VERSION;", versionConnect))
                    {
                        versionCmd.CommandTimeout = SqlCommandTimeout;
                        await versionConnect.OpenAsync().ConfigureAwait(false);
                        SqlDataReader reader = await versionCmd.ExecuteReaderAsync().ConfigureAwait(false);
                        // Data becomes the four-value array and ReadPort is 1 only when a row is
                        // read; otherwise HasRows stays false.
                        if (reader.HasRows)
                        {
                            if (await reader.ReadAsync().ConfigureAwait(false))
                            {
                                var fieldCount = reader.FieldCount;
                                var values = new object[fieldCount];
                                reader.GetValues(values);
                                sqlResults.Data = values;
                                sqlResults.HasRows = true;
                                sqlResults.ReadPort = 1;
                            }
                        }
                    }
                }

                // The query ran on its own connection, so this only tidies shared state left by
                // earlier calls, and it is skipped while a transaction is open so the transaction
                // is not rolled back.
                if (Sqltransaction is null)
                {
                    CloseConnections();
                }

                System.Version? version = Assembly.GetExecutingAssembly().GetName().Version;
                // Message returns the executing assembly's version string, or an empty string when
                // the assembly has no version.
                sqlResults.Message = version?.ToString() ?? string.Empty;
            }
            catch (Exception ex)
            {
                if (Sqltransaction is null)
                {
                    CloseConnections();
                }

                sqlResults.Error = true;
                sqlResults.Message = ex.Message;
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }

            return sqlResults;
        }

        /// <summary>
        /// Returns the raw scalar, which can be null or DBNull.Value, and throws WahooReadException
        /// when the call fails.
        /// </summary>
        public async Task<object?> ExecuteScalerAsync(string sqlStatement, int transactionId = 0, bool admin = false)
        {
            CogSqlResults sqlResults = await ExecuteNonReader(sqlStatement, transactionId, true)
                .ConfigureAwait(false);

            if (sqlResults.Error)
            {
                throw new WahooReadException(sqlResults.Message);
            }

            return sqlResults.Data;
        }

        public async Task<T?> ExecuteScalerAsync<T>(string sqlStatement, int transactionId = 0, bool admin = false)
        {
            CogSqlResults sqlResults = await ExecuteNonReader(sqlStatement, transactionId, true).ConfigureAwait(false);
            if (sqlResults.Error)
            {
                throw new WahooReadException(sqlResults.Message);
            }

            try
            {
                // An already-typed value is returned as is, and null or DBNull gives default.
                // Anything else goes through Convert.ChangeType: an int 7 with T as long gives 7L,
                // while the string "x" with T as int throws and gives 0 through the catch below.
                return sqlResults.Data switch
                {
                    T typedResult => typedResult,
                    DBNull or null => default,
                    _ => (T)Convert.ChangeType(sqlResults.Data, typeof(T))
                };
            }
            catch (InvalidCastException)
            {
                // Handle cases where the conversion is not possible.
                // This can happen with custom types that do not support direct casting.
                return default;
            }
            catch (Exception)
            {
                // Handle other unforeseen errors
                return default;
            }
        }

        public async Task<int> ExecuteNonQueryAsync(string sqlStatement, int transactionId = 0, bool admin = false)
        {
            CogSqlResults sqlResults = await ExecuteNonReader(sqlStatement, transactionId, false)
                .ConfigureAwait(false);

            if (sqlResults.Error)
            {
                throw new WahooWriteException(sqlResults.Message);
            }

            // Returns the row count captured from StatementCompleted rather than the value
            // ExecuteNonQueryAsync returned, which sits in Data.
            return sqlResults.ReadPort;
        }

        /// <summary>
        ///    Manages the transaction on the current connection.
        /// </summary>
        /// <param name="transactionId">
        ///    Transaction ID for update;
        /// </param>
        /// <param name="action">
        ///    Transaction action to be performed by the transaction manager.
        /// </param>
        /// <returns>
        ///    Result of the call.
        ///    Returns 1 when a transaction was started or is in progress, otherwise 0.
        /// </returns>
        public async Task<int> TransactionMaintAsync(int transactionId = 0, TransactionActionEnum action = TransactionActionEnum.BeginTransaction)
        {
            // Error and Message are set in the branches below, but the method itself returns only
            // an int.
            var sqlResults = new CogSqlResults
            {
                Error = false,
                HasRows = false,
                ReadPort = 0
            };

            switch (action)
            {
                case TransactionActionEnum.BeginTransaction:
                    // A nonzero id means the caller is already in a transaction, so no second one
                    // is started and 0 is returned.
                    if (transactionId != 0)
                    {
                        sqlResults.Error = true;
                        sqlResults.Message = "Nested transaction not supported.";
                        return 0;
                    }

                    await TransactionAction(TransactionActionEnum.BeginTransaction);
                    // The 1 returned is the nonzero id that the other methods treat as "run on the
                    // open transaction's connection".
                    return 1;
                case TransactionActionEnum.StatusTransaction:
                    // Reports 1 only when the caller passes a nonzero id and a transaction is
                    // actually held; either missing gives 0.
                    return transactionId == 0 ? 0 : Sqltransaction is null ? 0 : 1;
                default:
                {
                    // Commit or rollback without a transaction id is refused with 0 and touches no
                    // state.
                    if (transactionId == 0)
                    {
                        sqlResults.Error = true;
                        sqlResults.Message = "No transaction in progress.";
                        return 0;
                    }

                    // Action values other than commit and rollback reach TransactionAction's
                    // default case and throw ArgumentOutOfRangeException.
                    await TransactionAction(action);
                    // The transaction field is already cleared here, so this closes the connection
                    // without a second rollback.
                    CloseConnections();

                    return 0;
                }
            }
        }

        /// <summary>
        /// Executes a reader.
        /// </summary>
        /// <param name="sqlStatement">SQL function</param>
        /// <param name="transactionId">The transaction id of the current transaction when executed.</param>
        /// <param name="admin">Indicates if this is an administrative procedure.</param>
        /// <returns>CogSqlResults object</returns>
        public async Task<CogSqlResults> ExecuteReaderAsync(string sqlStatement, int transactionId = 0,
            bool admin = false)
        {
            CogSqlResults sqlResults = new();
            try
            {
                // As in ExecuteNonReader, zero opens a fresh connection and a nonzero id reuses
                // the transaction's connection.
                if (transactionId == 0)
                {
                    SqlConnect = new SqlConnection(SqlConnectionString);
                    await SqlConnect.OpenAsync().ConfigureAwait(false);
                }

                sqlResults.HasRows = false;
                SqlCmd = new SqlCommand(sqlStatement, SqlConnect, Sqltransaction) { CommandTimeout = SqlCommandTimeout };
                await ReadResultsAsync(sqlResults, transactionId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // An exception here also rolls back any open transaction through CloseConnections.
                CloseConnections();
                sqlResults.Error = true;
                sqlResults.Message = ex.Message;
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }

            return sqlResults;
        }

        /// <summary>
        /// Runs SqlCmd as a reader: the results get the column schema and HasRows; a call outside a
        /// transaction that finds no rows closes its connection, one inside a transaction closes
        /// its reader so the next command can run.
        /// </summary>
        private async Task ReadResultsAsync(CogSqlResults sqlResults, int transactionId)
        {
            // The command is disposed when this block ends, while the reader is kept in
            // SqlDataReader so ReadAsync can consume it after this method returns.
            await using (SqlCmd)
            {
                SqlDataReader = await SqlCmd.ExecuteReaderAsync(CommandBehavior.Default).ConfigureAwait(false);
                DataTable? schemaTable = SqlDataReader.GetSchemaTable();
                if (schemaTable is not null)
                {
                    foreach (DataRow schemaRow in schemaTable.Rows)
                    {
                        // Each schema row describes one result column. DataType stores the short
                        // type name, such as Int32 for an int column.
                        var dataType = (Type)schemaRow["DataType"];
                        var schema = new SqlColumn
                        {
                            Name = (string)schemaRow["ColumnName"],
                            DataType = dataType.Name,
                            Ordinal = (int)schemaRow["ColumnOrdinal"],
                            DataSize = (int)schemaRow["ColumnSize"],
                            AllowNulls = (bool)schemaRow["AllowDBNull"]
                        };
                        sqlResults.Schema.Add(schema);
                    }
                }

                if (SqlDataReader.HasRows)
                {
                    // With rows present, the reader and connection stay open; ReadAsync is
                    // responsible for closing them.
                    sqlResults.HasRows = true;
                }
                else if (transactionId == 0)
                {
                    CloseConnections();
                }
                else
                {
                    SqlDataReader.Close();
                    SqlDataReader = null;
                }
            }
        }

        /// <summary>
        /// Continues from wherever the previous call on the shared reader stopped; if
        /// ReadResultsAsync found no rows the reader is null, the loop is skipped and an empty set
        /// returns marked finished.
        /// </summary>
        public async Task<CogSqlDataSet> ReadAsync(int readerId, int buffersize = 90000)
        {
            var sqlDataSet = new DirectDataSet();

            try
            {
                while (SqlDataReader is not null && await SqlDataReader.ReadAsync().ConfigureAwait(false))
                {
                    var fieldCount = SqlDataReader.FieldCount;
                    object[] dataRow = new object[fieldCount];
                    SqlDataReader.GetValues(dataRow);
                    // The array is handed over by reference, so DirectDataSet.Read later changes
                    // this same array in place.
                    sqlDataSet.Add(ref dataRow);
                    // Once Data.Length exceeds buffersize, the chunk returns with Finished false
                    // and the reader left open; calling again picks up at the next row.
                    if (sqlDataSet.Data.Length <= buffersize)
                    {
                        continue;
                    }

                    sqlDataSet.Finished = false;
                    return sqlDataSet;
                }

                sqlDataSet.Finished = true;
                // After the last row, a call outside a transaction closes everything; inside one,
                // only the reader is closed so the transaction's connection remains usable.
                if (Sqltransaction is null)
                {
                    CloseConnections();
                }
                else
                {
                    if (SqlDataReader?.IsClosed == false)
                    {
                        SqlDataReader.Close();
                    }
                }
            }
            catch (Exception err)
            {
                // A read failure closes connections, which also rolls back any open transaction,
                // and marks the set finished so callers stop reading.
                CloseConnections();
                sqlDataSet.Error = true;
                sqlDataSet.Finished = true;
                sqlDataSet.ErrorMsg = err.Message;
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }

            return sqlDataSet;
        }

        public void Dispose()
        {
            // Releases whatever the shared fields still hold; this does not call CloseConnections,
            // so any open transaction is disposed without an explicit rollback here.
            SqlConnect?.Dispose();
            SqlCmd?.Dispose();
            SqlDataReader?.Dispose();
            Sqltransaction?.Dispose();
        }
    }

    public class DirectDataSet : CogSqlDataSet
    {
        /// <summary>
        /// Rows are queued in arrival order; Read removes them from the front.
        /// </summary>
        private readonly List<object[]?> _dataResults;

        public DirectDataSet()
        {
            _dataResults = new List<object[]?>();
        }


        /// <summary>
        ///     Adds a row to the data cached in this object.
        /// </summary>
        public override void Add(ref object[] data)
        {
            // A null row is not stored, but RowCount still counts it, so RowCount can exceed the
            // number of rows Read can return.
            if (data is not null)
            {
                _dataResults.Add(data);
            }

            RowCount++;
        }


        /// <summary>
        /// Read a row of data from the current cached object
        /// </summary>
        /// <returns>
        /// Object array of data, if no more data returns null.
        /// </returns>
        public override object[]? Read()
        {
            try
            {
                // An empty cache returns null, which callers take as the end of the data.
                if (_dataResults.Count == 0)
                {
                    return null;
                }

                var dataRow = _dataResults[0];
                // The row is removed before it is converted, so a row whose conversion throws is
                // lost and the call returns null.
                _dataResults.RemoveAt(0);
                if (dataRow == null)
                {
                    return null;
                }

                for (var i = 0; i < dataRow.Length; i++)
                {
                    if (dataRow[i] == null)
                    {
                        continue;
                    }

                    // DBNull.Value is a single shared instance, so reference comparison finds it;
                    // these cells are returned as plain null.
                    if (dataRow[i] == DBNull.Value)
                    {
                        dataRow[i] = null!;
                        continue;
                    }

                    // A cell holding an object array becomes a byte array element by element, so
                    // {1, 255} becomes bytes 1 and 255, while an element of 256 makes
                    // Convert.ToByte throw and the whole row returns null.
                    if (dataRow[i]?.GetType() == typeof(object[]))
                    {
                        var objectsArray = (object[])dataRow[i];
                        var byteData = new byte[objectsArray.Length];
                        for (var idx = 0; idx < objectsArray.Length; idx++)
                        {
                            byteData[idx] = Convert.ToByte(objectsArray[idx]);
                        }

                        dataRow[i] = byteData;
                    }
                }

                return dataRow;
            }
            catch
            {
                // Every exception is returned as null, so a failed conversion looks the same to
                // the caller as the end of the data.
                return null;
            }
        }
    }
}
