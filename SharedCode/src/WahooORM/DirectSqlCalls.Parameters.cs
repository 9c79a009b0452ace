/*
 * Runs parameterized SQL on this instance's connection. It opens a fresh connection when no
 * transaction id is given and closes it after the call unless a transaction is active. Every
 * public method builds its command with ParameterizedCommand. The non-query and scalar calls close
 * connections and wrap any failure in WahooWriteException, while the reader call reports failure
 * in the returned results instead.
 */
using System.Diagnostics;
using Microsoft.Data.SqlClient;
using SharedCode;

namespace WahooORM
{
    /// <summary>
    /// Statements with parameters (@p0, @p1, ... in the order given), used by WahooTable for the
    /// rows it writes. They run on this instance's connection and transaction like the other calls.
    /// </summary>
    public partial class DirectSqlCalls
    {
        private SqlCommand ParameterizedCommand(string sqlStatement, object[] parameters)
        {
            // The command joins Sqltransaction when one is set, so statements inside a begun
            // transaction run on its connection and commit or roll back with it.
            var cmd = new SqlCommand(sqlStatement, SqlConnect, Sqltransaction) { CommandTimeout = SqlCommandTimeout };
            // A null parameters array gives a command with no parameters rather than an exception.
            for (var i = 0; parameters is not null && i < parameters.Length; i++)
            {
                // Null is sent as DBNull because SqlClient treats a null parameter value as not
                // supplied. An enum binds as its underlying number, so member 2 of an int-based
                // enum binds as int 2.
                var value = parameters[i] switch
                {
                    null => DBNull.Value,
                    Enum e => Convert.ChangeType(e, Enum.GetUnderlyingType(e.GetType())),
                    var v => v
                };
                cmd.Parameters.AddWithValue($"@p{i}", value);
            }

            return cmd;
        }

        private async Task OpenForCallAsync(int transactionId)
        {
            // With id 0 a new connection is opened just for this call; any other id reuses the
            // current SqlConnect as it stands.
            if (transactionId == 0)
            {
                SqlConnect = new SqlConnection(SqlConnectionString);
                await SqlConnect.OpenAsync().ConfigureAwait(false);
            }
        }

        public async Task<int> ExecuteParameterizedNonQueryAsync(string sqlStatement, object[] parameters, int transactionId = 0)
        {
            try
            {
                await OpenForCallAsync(transactionId).ConfigureAwait(false);
                await using var cmd = ParameterizedCommand(sqlStatement, parameters);
                var count = await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                // Inside a transaction the connection stays open for the statements and commit
                // that follow.
                if (Sqltransaction is null)
                {
                    CloseConnections();
                }

                return count;
            }
            catch (Exception ex)
            {
                CloseConnections();
                throw new WahooWriteException(ex.Message, ex);
            }
        }

        public async Task<object> ExecuteParameterizedScalerAsync(string sqlStatement, object[] parameters, int transactionId = 0)
        {
            try
            {
                await OpenForCallAsync(transactionId).ConfigureAwait(false);
                await using var cmd = ParameterizedCommand(sqlStatement, parameters);
                var result = await cmd.ExecuteScalarAsync().ConfigureAwait(false);
                if (Sqltransaction is null)
                {
                    CloseConnections();
                }

                // An empty result gives null and a NULL first cell gives DBNull; both reach the
                // caller as null.
                return result is DBNull ? null : result;
            }
            catch (Exception ex)
            {
                CloseConnections();
                throw new WahooWriteException(ex.Message, ex);
            }
        }

        public async Task<CogSqlResults> ExecuteParameterizedReaderAsync(string sqlStatement, object[] parameters, int transactionId = 0)
        {
            CogSqlResults sqlResults = new();
            try
            {
                await OpenForCallAsync(transactionId).ConfigureAwait(false);
                SqlCmd = ParameterizedCommand(sqlStatement, parameters);
                await ReadResultsAsync(sqlResults, transactionId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Failures come back through Error and Message on the results rather than as an
                // exception, and the debugger stops only when one is attached.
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
    }
}
