/*
 * Sends parameterized statements to the portal as CogPortalCall requests, with the values carried
 * in Parameters. All three public calls go through SendParameterizedAsync, which connects, sends,
 * and turns transport and validation failures into exceptions. Each caller then turns any
 * remaining error flag into a read or write exception and takes its result from the response.
 */
using SharedCode;

namespace WahooORM;

/// <summary>
/// Statements with parameters (@p0, @p1, ... in the order given) sent to the portal: the values go in
/// CogPortalCall.Parameters. Used by WahooTable for the rows it writes.
/// </summary>
public partial class PortalSqlCalls
{
    private async Task<CogSqlResults> SendParameterizedAsync(FunctionCallsEnum call, string sqlStatement, object[] parameters, int transactionId)
    {
        CogSqlResults res;
        try
        {
            // Any failure while connecting or sending, whatever its type, reaches the caller as
            // WahooConnectionException.
            await Pfatcp.GetConnectionAsync(SqlIpAddress, SqlPort).ConfigureAwait(false);
            res = await SendCallAsync(new CogPortalCall
            {
                FCall = call,
                SqlCommandString = sqlStatement,
                Token = AccessToken,
                TransactionId = transactionId,
                Parameters = parameters ?? Array.Empty<object>()
            });
        }
        catch (Exception ex)
        {
            throw new WahooConnectionException(ex.Message, ex);
        }

        // An error response with ReadPort -2 is treated as a failed send rather than a statement
        // error.
        if (res.Error && res.ReadPort == -2)
        {
            throw new WahooConnectionException("Sending the request to the portal failed.");
        }

        // These two error codes in Data raise PortalValidationException carrying the code; other
        // errors are returned for the caller to check.
        if (res.Error && res.Data is int code && code is -999 or -998)
        {
            throw new PortalValidationException(code);
        }

        return res;
    }

    public async Task<int> ExecuteParameterizedNonQueryAsync(string sqlStatement, object[] parameters, int transactionId = 0)
    {
        var res = await SendParameterizedAsync(FunctionCallsEnum.ExecuteNonQueryAsync, sqlStatement, parameters, transactionId);
        if (res.Error)
        {
            throw new WahooWriteException(res.Message);
        }

        // The affected row count comes back in ReadPort.
        return res.ReadPort;
    }

    public async Task<object> ExecuteParameterizedScalerAsync(string sqlStatement, object[] parameters, int transactionId = 0)
    {
        var res = await SendParameterizedAsync(FunctionCallsEnum.ExecuteScalerAsync, sqlStatement, parameters, transactionId);
        if (res.Error)
        {
            throw new WahooWriteException(res.Message);
        }

        return res.Data;
    }

    public async Task<CogSqlResults> ExecuteParameterizedReaderAsync(string sqlStatement, object[] parameters, int transactionId = 0)
    {
        var res = await SendParameterizedAsync(FunctionCallsEnum.ExecuteReaderAsync, sqlStatement, parameters, transactionId);
        if (res.Error)
        {
            throw new WahooReadException(res.Message);
        }

        return res;
    }
}
