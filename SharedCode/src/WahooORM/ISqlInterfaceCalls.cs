using SharedCode;

namespace WahooORM;

/// <summary>
/// The calls every Wahoo connection offers, whether it talks to SQL Server directly
/// (DirectSqlCalls) or through the Cog portal (PortalSqlCalls).
/// A transactionId of 0 means "no transaction"; TransactionMaintAsync without an action begins one.
/// </summary>
public interface ISqlInterfaceCalls : IDisposable
{
    Task<int> TransactionMaintAsync(int transactionId = 0, TransactionActionEnum action = TransactionActionEnum.BeginTransaction);

    Task<object> ExecuteScalerAsync(string sqlStatement, int transactionId = 0, bool admin = false);

    Task<T> ExecuteScalerAsync<T>(string sqlStatement, int transactionId = 0, bool admin = false);

    Task<int> ExecuteNonQueryAsync(string sqlStatement, int transactionId = 0, bool admin = false);

    Task<CogSqlResults> ExecuteReaderAsync(string sqlStatement, int transactionId = 0, bool admin = false);

    Task<CogSqlDataSet> ReadAsync(int readerId, int buffersize = 90000);

    Task<CogSqlResults> GetVersionAsync(string guid, int productId);

    /// <summary>
    /// Runs a statement whose values are passed as parameters @p0, @p1, ... (in the order of
    /// <paramref name="parameters"/>) and returns the number of rows affected.
    /// Used by WahooTable for the INSERT/UPDATE/DELETE statements it writes.
    /// </summary>
    Task<int> ExecuteParameterizedNonQueryAsync(string sqlStatement, object[] parameters, int transactionId = 0)
        => throw new NotSupportedException($"{GetType().Name} does not run parameterized statements.");

    /// <summary>
    /// As ExecuteReaderAsync for a statement with parameters @p0, @p1, ...; rows are then read with ReadAsync.
    /// </summary>
    Task<CogSqlResults> ExecuteParameterizedReaderAsync(string sqlStatement, object[] parameters, int transactionId = 0)
        => throw new NotSupportedException($"{GetType().Name} does not run parameterized statements.");

    /// <summary>
    /// As ExecuteParameterizedNonQueryAsync, returning the first column of the first row.
    /// </summary>
    Task<object> ExecuteParameterizedScalerAsync(string sqlStatement, object[] parameters, int transactionId = 0)
        => throw new NotSupportedException($"{GetType().Name} does not run parameterized statements.");
}
