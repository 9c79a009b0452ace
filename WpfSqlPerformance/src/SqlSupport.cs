/*
 * Static helpers for the connection UI: discovering SQL Server instances and listing the databases
 * on a server. Discovery merges two sources into one list of SqlNames, where every name is
 * uppercased and written as SERVER or SERVER\INSTANCE, and duplicates are dropped. Database
 * listing connects with a SQL login and swallows every failure, so callers get an empty list
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Microsoft.Data.Sql;
using System.Linq;

namespace WpfSqlPerformance
{
    /// <summary>
    /// SqlSupport for Wpf app
    /// provides some static helpful method for interacting with Sql Server
    /// </summary>
    public class SqlSupport
    {
        /// <summary>
        /// The names are uppercased so that entries from the two sources compare equal regardless
        /// of case.
        /// </summary>
        public static List<SqlNames> EnumerateSqlServers()
        {
            var sqls = new List<SqlNames>();
            // Column 0 of the returned table holds the server name and column 1 the instance name.
            // A default instance has an empty instance name, so "DB1" is listed as "DB1" alone.
            var dt = SqlDataSourceEnumerator.Instance.GetDataSources();
            sqls.Clear();
            sqls.AddRange(dt.Rows.Cast<System.Data.DataRow>().Select(row => new SqlNames
            {
                ServerName = row[0].ToString().ToUpper(),
                InstanceName = row[1].ToString().ToUpper(),
                Name = string.IsNullOrEmpty(row[1].ToString()) ? row[0].ToString().ToUpper() : row[0].ToString().ToUpper() + "\\" + row[1].ToString().ToUpper()
            }));
            // for some servers that do not appear in SqlDataSourceEnumerator
            // we also use SqlInfoEnumerator

            SqlInfoEnumerator infoEnumerator = new SqlInfoEnumerator();
            var list = infoEnumerator.EnumerateSqlServers();
            foreach (var serverAndInstance in list.Select(element => element.ToUpper()))
            {
                if (serverAndInstance == "(LOCAL)")
                {
                    continue; // ignore the (local) alias
                }

                // examine server instance
                int index = serverAndInstance.IndexOf("\\", StringComparison.Ordinal);
                var server = serverAndInstance;
                var instance = "";
                if (index > 0)
                {
                    server = serverAndInstance.Substring(0, index);
                    instance = serverAndInstance.Substring(index + 1);
                }

                // Entries are matched on server and instance, so instances already found by the
                // first source are skipped. Because sqls grows inside the loop, repeats within
                // this second list are skipped as well.
                var alreadyListed = sqls.Find(sql => sql.ServerName == server && sql.InstanceName == instance);

                if (alreadyListed  != null) continue;
                SqlNames sqlName = new SqlNames
                {
                    ServerName = server,
                    InstanceName = instance,
                    Name = instance == "" ? server : server + "\\" + instance
                };
                sqls.Add(sqlName);
            }

            return sqls;
        }

        /// <summary>
        /// Any exception during the connection, login or query is caught, and the method returns an
        /// empty list; callers cannot tell a failure from a server with no databases.
        /// </summary>
        public static List<string> GetDatabaseNames(string datasource, string userid, string password)
        {
            try
            {
                var databaseNames = new List<string>();
                // No InitialCatalog is given, so the connection opens in the login's default
                // database.
                var connstr = new SqlConnectionStringBuilder()
                              {
                                  DataSource = datasource, Password = password, UserID = userid
                              };

                var conn = new SqlConnection(connstr.ConnectionString);
                // Only the first column of each row is read, and in sys.sysdatabases that column
                // is the database name.
                var cmd = new SqlCommand("SELECT * FROM sys.sysdatabases", conn);
                conn.Open();
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                    databaseNames.Add(reader.GetString(0));

                conn.Close();
                return databaseNames;
            }
            catch
            {
                return new List<string>();
            }
        }
    }

    public class SqlNames
    {
        public string InstanceName { get; set; }
        public string ServerName { get; set; }
        public string Name { get; set; }
    }
}
