using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace WpfSqlPerformance
{
    /// <summary>
    /// Lists SQL Servers through the ODBC driver manager's browse (SQLBrowseConnect with the
    /// "SQL Server" driver), which also finds servers the SQL Server Browser does not answer for.
    /// Names come back as the driver gives them ("HOST", "HOST\INSTANCE", "(local)").
    /// </summary>
    public class SqlInfoEnumerator
    {
        private const short SqlHandleEnv = 1;
        private const short SqlHandleDbc = 2;
        private const int SqlAttrOdbcVersion = 200;
        private const int SqlOvOdbc3 = 3;
        private const short SqlSuccess = 0;
        private const short SqlSuccessWithInfo = 1;
        private const short SqlNeedData = 99;
        private const short BrowseResultSize = 8192;
        private const string BrowseRequest = "DRIVER={SQL Server};";

        [DllImport("odbc32.dll")]
        private static extern short SQLAllocHandle(short handleType, IntPtr inputHandle, out IntPtr outputHandle);

        [DllImport("odbc32.dll")]
        private static extern short SQLSetEnvAttr(IntPtr environmentHandle, int attribute, IntPtr value, int stringLength);

        [DllImport("odbc32.dll")]
        private static extern short SQLFreeHandle(short handleType, IntPtr handle);

        [DllImport("odbc32.dll", CharSet = CharSet.Ansi)]
        private static extern short SQLBrowseConnect(IntPtr connectionHandle, StringBuilder inConnection, short inLength,
            StringBuilder outConnection, short outBufferLength, out short outLength);

        /// <summary>
        /// An empty list when ODBC is not there or the browse fails; the caller has the SQL Server
        /// Browser's list beside it.
        /// </summary>
        public IEnumerable<string> EnumerateSqlServers()
        {
            var environment = IntPtr.Zero;
            var connection = IntPtr.Zero;
            try
            {
                if (!Succeeded(SQLAllocHandle(SqlHandleEnv, IntPtr.Zero, out environment)) ||
                    !Succeeded(SQLSetEnvAttr(environment, SqlAttrOdbcVersion, SqlOvOdbc3, 0)) ||
                    !Succeeded(SQLAllocHandle(SqlHandleDbc, environment, out connection)))
                {
                    return [];
                }

                var request = new StringBuilder(BrowseRequest);
                var result = new StringBuilder(BrowseResultSize);
                if (SQLBrowseConnect(connection, request, (short)request.Length, result, BrowseResultSize, out _) != SqlNeedData)
                {
                    return [];
                }

                return ParseServerList(result.ToString());
            }
            catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException)
            {
                return [];
            }
            finally
            {
                if (connection != IntPtr.Zero)
                    SQLFreeHandle(SqlHandleDbc, connection);
                if (environment != IntPtr.Zero)
                    SQLFreeHandle(SqlHandleEnv, environment);
            }
        }

        /// <summary>
        /// The browse result names the servers as "SERVER:Server={a,b,c};UID:Login ID=?;...".
        /// </summary>
        private static List<string> ParseServerList(string browseResult)
        {
            var start = browseResult.IndexOf('{');
            var end = start < 0 ? -1 : browseResult.IndexOf('}', start);
            if (end < 0)
                return [];

            return browseResult.Substring(start + 1, end - start - 1)
                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .ToList();
        }

        private static bool Succeeded(short returnCode) => returnCode is SqlSuccess or SqlSuccessWithInfo;
    }
}
