/*
 * Defines an exception for portal token-validation codes and a client that sends SQL, transaction,
 * token, version and document requests to a portal server over one CrossTcpip connection held in
 * Pfatcp. Each request builds a CogPortalCall, stamps it with AccessToken, serializes it with
 * CsonSerializer into a memory stream, writes it as one packet and deserializes the reply packet
 * into a CogSqlResults or CogSqlDataSet. Every public call awaits GetConnectionAsync first, so the
 * caller never opens the connection itself. A write failure is flagged by ReadPort -2 from
 * SendCallAsync. Reply codes -999 and -998 become PortalValidationException, and other portal
 * errors either throw typed Wahoo exceptions or come back as error results, depending on the
 * method. MakeTokenCode is a static helper that builds a 28-character token string from a date,
 * user index and database id.
 */
using System.IO;
using SharedCode;

namespace WahooORM;

public class PortalValidationException : Exception
{
    /// <summary>
    /// Holds the numeric code from the int constructors; the string-only constructors leave it at
    /// 0.
    /// </summary>
    public int Code { get; }
    public PortalValidationException() {}

    public PortalValidationException(int data) : base(FormatMessage(data))
    {
        Code = data;
    }
    
    public PortalValidationException(string message) : base(message) { }

    public PortalValidationException(int data, Exception inner)
        : base(FormatMessage(data), inner)
    {
        Code = data;
    }
    
    public PortalValidationException(string message, Exception inner)
        : base(message, inner) { }

    /// <summary>
    /// Builds the message from the code alone, so code -999 gives "Token Validation Error -999.".
    /// </summary>
    private static string FormatMessage(int data) => $"Token Validation Error {data}.";
}

public partial class PortalSqlCalls : ISqlInterfaceCalls, IDisposable
{
    private int SqlPort { get; }
    private string SqlIpAddress { get;}
    private int ProductId {get; set;}
    private string DeviceGuid { get; set; } = string.Empty;
    public string AccessToken {get; set;} = string.Empty;
    
    /// <summary>
    /// The single connection object used by every request on this instance; each public method
    /// awaits GetConnectionAsync on it before writing.
    /// </summary>
    internal CrossTcpip Pfatcp;
    
    public PortalSqlCalls(string ip, int port)
    {
        // A port of zero or below keeps this default of 45000.
        SqlPort = 45000;
        if (port > 0)
        {
            SqlPort = port;
        }

        SqlIpAddress = ip;
        Pfatcp = new CrossTcpip();
    }
    public PortalSqlCalls(string ipAndPort)
    {
        // Splits the text at ':' into host and port; a null host becomes an empty string, and the
        // parsed port is used as is, with no 45000 fallback.
        Helpers.SplitIPaddress(ipAndPort, out var ip, out var port, ':');
        SqlPort = port;
        SqlIpAddress = ip ?? string.Empty;
        Pfatcp = new CrossTcpip();
    }

    public async Task<Object> ExecuteScalerAsync(string sqlStatement, int transactionId = 0, bool admin = false)
    {
        return await ExecuteNonReaderAsync(sqlStatement, transactionId, admin);
    }

    /// <summary>
    /// Converts the scalar reply to T: a direct type match is returned as is, otherwise
    /// Convert.ChangeType is tried, and any failure in that conversion returns default(T) instead
    /// of throwing.
    /// </summary>
    public async Task<T> ExecuteScalerAsync<T>(string sqlStatement, int transactionId = 0, bool admin = false)
    {
        var result = await ExecuteNonReaderAsync(sqlStatement, transactionId, admin);
        try
        {
            if (result is T t)
            {
                return t;
            }
            else
            {
                return (T)Convert.ChangeType(result, typeof(T));  // will throw if type is wrong
            }
        }
        catch (InvalidCastException)
        {
            return default;
        }
        catch (Exception)
        {
            return default;
        }
    }

    /// <summary>
    /// Sends the statement as an ExecuteScalerAsync call and returns the reply's Data on success. A
    /// transport write failure or any other exception inside the try is rethrown as WahooException
    /// carrying only the message. A portal error whose Data is not an int throws a plain Exception,
    /// Data of -999 or -998 throws PortalValidationException, and any other int code throws
    /// WahooException.
    /// </summary>
    private async Task<Object> ExecuteNonReaderAsync(string sqlStatement, int transactionId, bool admin = false)
    {
        CogSqlResults res = new CogSqlResults();
        try
        {
            await Pfatcp.GetConnectionAsync(SqlIpAddress, SqlPort).ConfigureAwait(false);
            var cogPortalCall = new CogPortalCall
            {
                FCall = FunctionCallsEnum.ExecuteScalerAsync,
                AdminFlag = admin,
                SqlCommandString = sqlStatement,
                Token = AccessToken,
                TransactionId = transactionId
            };

            res = await SendCallAsync(cogPortalCall);
            // ReadPort -2 is the value SendCallAsync sets when the packet write fails, so this
            // separates a lost request from an error reported by the portal.
            if (res.Error & (res.ReadPort == -2))
            {
              throw new WahooWriteException("ExecuteScaler write to portal failed");  
            }
        }
        catch (Exception ex)
        {
            throw new WahooException(ex.Message);
        }

        // Errors found after the try are thrown as they are, not wrapped, because they are outside
        // the catch.
        if (!res.Error) return res.Data;
        
        if(res.Data is not int) 
            throw new Exception(res.Message);
        
        var code = (int)res.Data;
        if (code is -999 or -998)
            throw new PortalValidationException(code);

        throw new WahooException(res.Message);
    }

    /// <summary>
    /// Returns the reply's ReadPort as the integer result on success. Failures inside the try,
    /// including the write failure, become WahooWriteException. A portal error with non-int Data
    /// gives WahooTransactionException, codes -999 and -998 give PortalValidationException, and
    /// other codes give WahooWriteException.
    /// </summary>
    public async Task<int> ExecuteNonQueryAsync(string sqlStatement,  int transactionId = 0, bool admin = false)
    {
        CogSqlResults res = new CogSqlResults();
        try
        {
            await Pfatcp.GetConnectionAsync(SqlIpAddress, SqlPort).ConfigureAwait(false);
            var cogPortalCall = new CogPortalCall
            {
                FCall = FunctionCallsEnum.ExecuteNonQueryAsync,
                AdminFlag = admin,
                SqlCommandString = sqlStatement,
                Token = AccessToken,
                TransactionId = transactionId
            };

            res = await SendCallAsync(cogPortalCall);
            if (res.Error & (res.ReadPort == -2))
            {
                throw new WahooWriteException("ExecuteNonQuery write to portal failed");
            }
        }
        catch (Exception ex)
        {
            throw new WahooWriteException(ex.Message);
        }

        if (!res.Error) return res.ReadPort;
        
        if(res.Data is not int) 
            throw new WahooTransactionException(res.Message);
        
        var code = (int)res.Data;
        if (code is -999 or -998)
            throw new PortalValidationException(code);

        throw new WahooWriteException(res.Message);
    }

    /// <summary>
    /// Sends a transaction action for the given id, with the action as the only element of
    /// Parameters, and returns the reply's ReadPort on success. Transport and other exceptions in
    /// the try are rethrown as WahooTransactionException, and portal error codes are mapped as in
    /// the other calls.
    /// </summary>
    public async Task<int> TransactionMaintAsync(int transactionId = 0, TransactionActionEnum action = TransactionActionEnum.BeginTransaction)
    {
        CogSqlResults res = new CogSqlResults();

        try
        {
            await Pfatcp.GetConnectionAsync(SqlIpAddress, SqlPort).ConfigureAwait(false);
            var cogPortalCall = new CogPortalCall
            {
                FCall = FunctionCallsEnum.TransactionMaint,
                Token = AccessToken,
                TransactionId = transactionId,
                Parameters = [action]
            };

            res = await SendCallAsync(cogPortalCall);
            if (res.Error & (res.ReadPort == -2))
            {
                throw new WahooTransactionException("Transaction maintenance write to portal failed");
            }
        }
        catch (Exception ex)
        {   
            throw new WahooTransactionException(ex.Message);
        }
        
        if (!res.Error) return res.ReadPort;
        
        if(res.Data is not int) 
            throw new Exception(res.Message);
        
        var code = (int)res.Data;
        if (code is -999 or -998)
            throw new PortalValidationException(code);

        throw new WahooTransactionException(res.Message);
    }

    /// <summary>
    /// Unlike the scalar and non-query calls, failures inside the try are not thrown; they come
    /// back as a result with Error set and the exception message. Errors reported by the portal
    /// still throw: PortalValidationException for -999 or -998, and WahooReadException or a plain
    /// Exception otherwise.
    /// </summary>
    public async Task<CogSqlResults> ExecuteReaderAsync(string sqlStatement, int transactionId = 0, bool admin = false)
    {
        var res = new CogSqlResults();

        try
        {
            await Pfatcp.GetConnectionAsync(SqlIpAddress, SqlPort).ConfigureAwait(false);
            var cogPortalCall = new CogPortalCall
            {
                FCall = FunctionCallsEnum.ExecuteReaderAsync,
                AdminFlag = admin,
                SqlCommandString = sqlStatement,
                Token = AccessToken,
                TransactionId = transactionId
            };

            res = await SendCallAsync(cogPortalCall);
            if (res.Error & (res.ReadPort == -2))
            {
                throw new WahooReadException("ExecuteReader write to portal failed");
            }
        }
        catch (Exception e)
        {
            res.Error = true;
            res.Message = e.Message;
            return res;
        }

        if(!res.Error) return res;
        
        if(res.Data is not int) 
            throw new Exception(res.Message);
        
        var code = (int)res.Data;
        if (code is -999 or -998)
            throw new PortalValidationException(code);
        throw new WahooReadException(res.Message);
    }
    
    /// <summary>
    /// Asks the portal for the next block of data for a reader id, with buffersize as the second
    /// parameter. The request is serialized and written here directly rather than through
    /// SendCallAsync. Any failure, either a rejected write or an exception, sets Error and Finished
    /// together with ErrorMsg, so the returned set reads as both failed and ended.
    /// </summary>
    public async Task<CogSqlDataSet> ReadAsync(int readerId, int buffersize = 90000)
    {
        CogSqlDataSet res = new CogSqlDataSet();

        try
        {
            await Pfatcp.GetConnectionAsync(SqlIpAddress, SqlPort).ConfigureAwait(false);
            var parameters = new object[2];
            parameters[0] = readerId;
            parameters[1] = buffersize;
            var cogPortalCall = new CogPortalCall();
            cogPortalCall.FCall = FunctionCallsEnum.ReadDataAsync;
            cogPortalCall.Token = AccessToken;
            cogPortalCall.Parameters = parameters;
            var SendData = new MemoryStream();
            var Ser = new CsonSerializer();
            cogPortalCall.Serialize(Ser, ref SendData);
            await SendData.FlushAsync().ConfigureAwait(false);
            // Rewinds the stream after serializing so the packet write starts from the first byte
            // and not from the end.
            SendData.Position = 0;
            if (!await Pfatcp.WritePacketAsync(SendData, true, true).ConfigureAwait(false))
            {
                res.Error = true;
                res.Finished = true;
                res.ErrorMsg = "Communication lost to server.";
                return res;    
            }

            var stmRecieve = await Pfatcp.ReadPacketAsync().ConfigureAwait(false);

            res.DeSerialize(Ser, ref stmRecieve);
            stmRecieve.Close();
            stmRecieve.Dispose();
            stmRecieve = null;
        }
        catch (Exception e)
        {
             res.Error = true;
            res.Finished = true;
            res.ErrorMsg = e.Message;
        }

        return res;
    }
    
    /// <summary>
    /// Returns failures as results rather than throwing: a failed write sets Message to "Sending
    /// request failed.", and an exception sets Message to its text.
    /// </summary>
    public async Task<CogSqlResults> GetVersionAsync(string guid, int productId)
    {
        CogSqlResults res = new CogSqlResults();
        try
        {
            await Pfatcp.GetConnectionAsync(SqlIpAddress, SqlPort).ConfigureAwait(false);
            var cogPortalCall = new CogPortalCall
            {
                FCall = FunctionCallsEnum.GetVersionAsync,
                AdminFlag = false,
                Token = AccessToken
            };

            res = await SendCallAsync(cogPortalCall);
            if (res.Error && res.ReadPort == -2)
            {
                res.Error = true;
                res.Message = "Sending request failed.";
            }

            return res;
        }
        catch (Exception e)
        {
            res.Error = true;
            res.Message = e.Message;
            return res;
        }
    }

    /// <summary>
    /// Serializes the call, writes it as one packet and deserializes the reply packet into a new
    /// result. If the write is rejected it returns at once with Error set and ReadPort set to -2
    /// and never reads a reply. Exceptions are not caught here, so they reach the caller's catch
    /// block.
    /// </summary>
    private async Task<CogSqlResults> SendCallAsync(CogPortalCall cogPortalCall)
    {
        
        CsonSerializer ser = new CsonSerializer();
        var res = new CogSqlResults();
        await using (var sendData = new MemoryStream())
        {
            var sendStream = sendData;
            cogPortalCall.Serialize(ser, ref sendStream);
            await sendStream.FlushAsync().ConfigureAwait(false);
            sendStream.Position = 0;
            if (!await Pfatcp.WritePacketAsync(sendStream, true, true).ConfigureAwait(false))
            {
                res.Error = true;
                res.ReadPort = -2;
                return res;
            }
        }

        // The send stream has already been disposed at this point; only the reply stream stays
        // open until the method ends.
        await using var recieveStream = await Pfatcp.ReadPacketAsync().ConfigureAwait(false);
        var stream = recieveStream;
        res.DeSerialize(ser, ref stream);
        stream.Close();
        return res;
    }

    /// <summary>
    /// Sends a token-management call for the given token, which may differ from AccessToken, with
    /// the add flag carried in AdminFlag. Failures come back as results: a rejected write sets
    /// Message to "Sending request failed.", and an exception sets Message to its text.
    /// </summary>
    public async Task<CogSqlResults> TokenAccessAsync(string token,  bool add = true)
    {
        CogSqlResults res = new CogSqlResults();
        try
        {
            await Pfatcp.GetConnectionAsync(SqlIpAddress, SqlPort).ConfigureAwait(false);
            var cogPortalCall = new CogPortalCall();
            cogPortalCall.Token = token;
            cogPortalCall.FCall = FunctionCallsEnum.TokenManagement;
            cogPortalCall.AdminFlag = add;

            var SendData = new MemoryStream();
            var Ser = new CsonSerializer();
            cogPortalCall.Serialize(Ser, ref SendData);
            await SendData.FlushAsync().ConfigureAwait(false);
            SendData.Position = 0;
            if (!await Pfatcp.WritePacketAsync(SendData, true, true).ConfigureAwait(false))
            {
                res.Error = true;
                res.Message = "Sending request failed.";
                return res;
            }

            var stmRecieve = await Pfatcp.ReadPacketAsync().ConfigureAwait(false);
            res.DeSerialize(Ser, ref stmRecieve);
            stmRecieve.Close();
            stmRecieve.Dispose();
            stmRecieve = null;
            return res;
        }
        catch (Exception e)
        {
            res.Error = true;
            res.Message = e.Message;
            return res;
        }
    }

    /// <summary>
    /// Create a token that will pass the normal membership checks for sql actions.
    /// This token is new every time the web page is reloaded so are mostly single
    /// use.
    /// </summary>
    /// <param name="tokenDateAndTime">Date user logging in</param>
    /// <param name="userIndex">User ordinal position in database</param>
    /// <param name="databaseId">id of database</param>
    /// <param name="loginaccess">Can non logged in users call user list</param>
    /// <returns></returns>
    public static string MakeTokenCode(DateTime tokenDateAndTime, int userIndex, byte databaseId, bool loginaccess = false)
    {
        // The token is built in three parts. The first part is the date as 16 hex digits from
        // ToBinary. The second is 8 hex digits packing the low 4 bits of databaseId, then, when
        // loginaccess is set, a random value from 1 to 14 in the next 4 bits, and then the low 16
        // bits of userIndex. The third is a 4-digit checksum.
        var r = new Random();
        var dbVal = databaseId & 0xF;
        if (loginaccess)
        {
            dbVal += r.Next(1, 15) << 4;
        }
        
        // Example: databaseId 3, userIndex 0x12 and no login access give dbVal 3 and dbInt
        // 0x30012, which becomes "00030012" after padding.
        var dbInt = (dbVal << 16) + (userIndex & 0XFFFF);
        var tkInt = tokenDateAndTime.ToBinary();
        var token = string.Empty;
        var s = tkInt.ToString("X");
        s = s.PadLeft(16, '0');
        var s_ = dbInt.ToString("X");
        s_ = s_.PadLeft(8, '0');
        s += s_;
        short checksum = 0;
        var s__ = s;
        // The checksum adds up the character codes of all 24 hex digits; each is at most 'F' (70),
        // so the sum stays at 1680 or less and fits in a short.
        foreach (var c in s__) checksum += (short)c;

        var checksum_ = checksum.ToString("X");
        checksum_ = checksum_.PadLeft(4, '0');
        // The 28 output characters are the checksum digits 3 and 1, then all 24 digits of s, each
        // used once in a fixed scrambled order, then checksum digits 2 and 0; every '0' among them
        // is swapped for a random letter.
        token += MakeValidAccessChar(checksum_[3], r);
        token += MakeValidAccessChar(checksum_[1], r);
        token += MakeValidAccessChar(s[15], r);
        token += MakeValidAccessChar(s[1], r);
        token += MakeValidAccessChar(s[16], r);
        token += MakeValidAccessChar(s[14], r);
        token += MakeValidAccessChar(s[3], r);
        token += MakeValidAccessChar(s[17], r);
        token += MakeValidAccessChar(s[12], r);
        token += MakeValidAccessChar(s[5], r);
        token += MakeValidAccessChar(s[11], r);
        token += MakeValidAccessChar(s[18], r);
        token += MakeValidAccessChar(s[9], r);
        token += MakeValidAccessChar(s[8], r);
        token += MakeValidAccessChar(s[7], r);
        token += MakeValidAccessChar(s[19], r);
        token += MakeValidAccessChar(s[10], r);
        token += MakeValidAccessChar(s[6], r);
        token += MakeValidAccessChar(s[4], r);
        token += MakeValidAccessChar(s[20], r);
        token += MakeValidAccessChar(s[23], r);
        token += MakeValidAccessChar(s[13], r);
        token += MakeValidAccessChar(s[2], r);
        token += MakeValidAccessChar(s[21], r);
        token += MakeValidAccessChar(s[0], r);
        token += MakeValidAccessChar(s[22], r);
        token += MakeValidAccessChar(checksum_[2], r);
        token += MakeValidAccessChar(checksum_[0], r);
        return  token;
    }

    /// <summary>
    /// A '0' is replaced by a random character from 'G' to 'Y', with 'O' mapped to 'S'. These
    /// letters never clash with the uppercase hex digits 0 to 9 and A to F, and other characters
    /// pass through unchanged.
    /// </summary>
    private static char MakeValidAccessChar(char accesschar, Random rnd)
    {
        if (accesschar != '0') return accesschar;
        accesschar = (char)rnd.Next(71, 90);
        return accesschar == 'O' ? 'S' : accesschar;
    }
    
    /// <summary>
    /// Sends the document file name in SqlCommandString and handles errors like ExecuteReaderAsync:
    /// failures inside the try come back as an error result, and portal error codes throw
    /// PortalValidationException, WahooReadException or a plain Exception.
    /// </summary>
    public async Task<CogSqlResults> OpenDocumentFile(string documentFile)
    {
        CogSqlResults res = new CogSqlResults();
        try
        {
            await Pfatcp.GetConnectionAsync(SqlIpAddress, SqlPort).ConfigureAwait(false);
            var cogPortalCall = new CogPortalCall
            {
                FCall = FunctionCallsEnum.OpenDocumentFile,
                AdminFlag = false,
                SqlCommandString = documentFile,
                Token = AccessToken,
                TransactionId = 0
            };

            res = await SendCallAsync(cogPortalCall);
            if (res.Error & (res.ReadPort == -2))
            {
                throw new WahooReadException("ExecuteReader write to portal failed");
            }
        }
        catch (Exception e)
        {
            res.Error = true;
            res.Message = e.Message;
            return res;
        }

        if(!res.Error) return res;
        
        if(res.Data is not int) 
            throw new Exception(res.Message);
        
        var code = (int)res.Data;
        if (code is -999 or -998)
            throw new PortalValidationException(code);
        throw new WahooReadException(res.Message);
    }
    
    /// <summary>
    /// Works like ReadAsync but sends a ReadDocumentDataAsync call and disposes the send and reply
    /// streams through await using. A rejected write or any exception sets Error, Finished and
    /// ErrorMsg.
    /// </summary>
    public async Task<CogSqlDataSet> ReadDocumentFileAsync(int pReaderId, int pBufferSize = 90000)
    {
        CogSqlDataSet res = new CogSqlDataSet();

        try
        {
            await Pfatcp.GetConnectionAsync(SqlIpAddress, SqlPort).ConfigureAwait(false);
            var parameters = new object[2];
            parameters[0] = pReaderId;
            parameters[1] = pBufferSize;
            var cogPortalCall = new CogPortalCall
            {
                FCall = FunctionCallsEnum.ReadDocumentDataAsync,
                Token = AccessToken,
                Parameters = parameters
            };

            CsonSerializer Ser = new CsonSerializer();
            await using (var sendStream = new MemoryStream())
            {
                var SendData = sendStream;
                cogPortalCall.Serialize(Ser, ref SendData);
                await SendData.FlushAsync().ConfigureAwait(false);
                SendData.Position = 0;
                if (!await Pfatcp.WritePacketAsync(SendData, true, true).ConfigureAwait(false))
                {
                    res.Error = true;
                    res.Finished = true;
                    res.ErrorMsg = "Communication lost to server.";
                    return res;    
                }
            }

            await using var stmRecieve = await Pfatcp.ReadPacketAsync().ConfigureAwait(false);

            var receiveData = stmRecieve;
            res.DeSerialize(Ser, ref receiveData);
            receiveData.Close();
        }
        catch (Exception e)
        {
             res.Error = true;
            res.Finished = true;
            res.ErrorMsg = e.Message;
        }

        return res;
    }
    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }
}
