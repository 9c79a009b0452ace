/*
 * Reads and writes SQL Server client aliases, which are stored as LocalMachine registry values
 * under the client ConnectTo key; each value is a comma-separated string of protocol, server and
 * an optional port.
 */
using System;
using Microsoft.Win32;

namespace WpfClientPrep
{
    public static class SqlAliasManager
    {
        private const string AliasPath = @"SOFTWARE\MICROSOFT\MSSQLSERVER\CLIENT\CONNECTTO";
        private const string Alias32PathOn64 = @"SOFTWARE\WOW6432NODE\MICROSOFT\MSSQLSERVER\CLIENT\CONNECTTO";

        /// <summary>
        /// Returns false when the alias value is missing or empty. Otherwise it splits the value on
        /// commas. For example, DBMSSOCN,dbhost,1450 gives server dbhost, port 1450 and
        /// serverAndPort dbhost,1450, while DBMSSOCN,dbhost gives port 1433 and serverAndPort
        /// dbhost. A value with no comma, or with a non-numeric port, throws.
        /// </summary>
        public static bool GetAliasDetail(string aliasName, out string server, out int port, out string serverAndPort)
        {
            server = string.Empty;
            port = 0;
            serverAndPort = string.Empty;

            using (var aliasRegKey = Registry.LocalMachine.CreateSubKey(AliasPath))
            {
                if (aliasRegKey == null)
                {
                    throw new Exception("Alias Registry key does not exist");
                }

                var aliasDetails = aliasRegKey.GetValue(name: aliasName, defaultValue: string.Empty).ToString();
                if (string.IsNullOrEmpty(aliasDetails))
                {
                    return false;
                }

                var details = aliasDetails.Split(',');
                server = details[1];
                if (details.Length < 3)
                {
                    serverAndPort = server;
                    port = 1433;
                }
                else
                {
                    port = Convert.ToInt32(details[2]);
                    serverAndPort = server + "," + (port);
                }

                return true;
            }
        }

        public static void SetAliasDetail(string aliasName, string server, bool on64Bit = false)
        {
            using (var aliasRegKey = Registry.LocalMachine.CreateSubKey(AliasPath))
            {
                if (aliasRegKey == null)
                {
                    throw new Exception("Alias registry key does not exist");
                }

                // The DBMSSOCN prefix fills the first field, so a server passed as dbhost,1450
                // becomes DBMSSOCN,dbhost,1450, which GetAliasDetail reads back as port 1450.
                var aliasVal = "DBMSSOCN," + server;
                aliasRegKey.SetValue(name: aliasName, value: aliasVal);

                if (!on64Bit)
                {
                    return;
                }

                // With on64Bit set, the same value is also written under the WOW6432NODE key,
                // which is the view 32-bit processes read.
                using (var alias32Key = Registry.LocalMachine.CreateSubKey(Alias32PathOn64))
                {
                    if (alias32Key == null)
                    {
                        throw new Exception("Alias Registry key does not exist");
                    }

                    alias32Key.SetValue(name: aliasName, value: aliasVal);
                }
            }
        }
    }
}
