/*
 * Creates, reads and removes ODBC data source names by writing directly into the Windows registry,
 * and lists or checks installed ODBC drivers. A DSN is stored in two places that these methods
 * keep in step: a value in the ODBC Data Sources list that maps the DSN name to its driver name,
 * and a key of the same name under ODBC.INI that holds its settings. With the 64-bit flag set,
 * each method also works on the WOW6432NODE copy under LocalMachine, which is never used for user
 * DSNs. ReadOdbcDsn relies on DsnExists, which checks only the list entry, so both places must
 * agree for a read to find anything.
 */
using System;
using System.Linq;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace WpfClientPrep
{
    public static class OdbcManager
    {
        /// <summary>
        /// Paths are relative to a hive, and the trailing backslash lets a DSN or driver name be
        /// appended directly; DsnExists appends ODBC Data Sources to the same strings.
        /// </summary>
        private const string OdbcIniRegPath = @"SOFTWARE\ODBC\ODBC.INI\";
        private const string OdbcInstIniRegPath = @"SOFTWARE\ODBC\ODBCINST.INI\";
        /// <summary>
        /// The WOW6432NODE view of the same ODBC keys, used only when a caller passes the 64-bit
        /// flag and always opened under LocalMachine.
        /// </summary>
        private const string OdbcIniRegPath64 = @"SOFTWARE\WOW6432NODE\ODBC\ODBC.INI\";
        private const string OdbcInstIniRegPath64 = @"SOFTWARE\WOW6432NODE\ODBC\ODBCINST.INI\";

        /// <summary>
        /// Writes the list entry first, then the settings key, then the same two under WOW6432NODE
        /// for a 64-bit system DSN. Nothing is rolled back, so if a later step throws, the earlier
        /// writes stay in the registry. CreateSubKey opens a key or creates it, so a driver name
        /// with no ODBCINST.INI key gets a new empty key and a blank Driver value instead of an
        /// error.
        /// </summary>
        public static void CreateDsn(string dsnName, string description, string server, string driverName, // NOSONAR
            bool trustedConnection, string database, bool is64Bit = false, bool createUserDsn = false)
        {
            // The DSN can either be a user DSN or a system DSN, depending on if the createUserDsn flag is set to true.
            var rootKey = (createUserDsn) ? Registry.CurrentUser : Registry.LocalMachine;

            // Get the ODBC instance of the driver. The driver will be the ODBCINST.INI under "LocalMachine" even if the
            // user is creating a user DSN.
            using (var driverKey = Registry.LocalMachine.CreateSubKey(OdbcInstIniRegPath + driverName))
            {
                if (driverKey == null)
                {
                    throw new Exception($"ODBC Registry key for driver '{driverName}' does not exist");
                }

                // Get the 32 bit ODBC data sources.
                using (var dataSourcekey = rootKey.CreateSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources"))
                {
                    if (dataSourcekey == null)
                    {
                        throw new Exception("ODBC Registry key for data sources (32-bit) does not exist");
                    }

                    // The list value maps the DSN name to the driver name, e.g. MyDsn = SQL
                    // Server; ReadOdbcDsn later reads driverName back from here, not from the DSN
                    // key.
                    dataSourcekey.SetValue(dsnName, driverName);
                    // This is the driver's library path from ODBCINST.INI; a missing value becomes
                    // null and is written as an empty string below, because SetValue does not
                    // accept null.
                    var driverDll = driverKey.GetValue("Driver")?.ToString();

                    // Get the ODBC.INI key of the DSN under the chosen root key.
                    using (var dsnKey = rootKey.CreateSubKey(OdbcIniRegPath + dsnName))
                    {
                        if (dsnKey == null)
                        {
                            throw new Exception("ODBC Registry key for DSN (32-bit) was not created");
                        }

                        dsnKey.SetValue("Database", database);
                        dsnKey.SetValue("Description", description);
                        dsnKey.SetValue("Driver", driverDll ?? string.Empty);
                        dsnKey.SetValue("LastUser", Environment.UserName);
                        dsnKey.SetValue("Server", server);
                        // Stored as the string Yes or No; ReadOdbcDsn treats only the exact string
                        // Yes as true.
                        dsnKey.SetValue("Trusted_Connection", trustedConnection ? "Yes" : "No");

                        // User DSNs and calls without the 64-bit flag stop here, so the
                        // WOW6432NODE copy is written only for a system DSN with is64Bit set.
                        if (!is64Bit || createUserDsn)
                        {
                            return;
                        }

                        // On a 64-bit machine and for a system DSN, repeat the registration under the WOW6432NODE keys.
                        using (var driverKey64 = Registry.LocalMachine.CreateSubKey(OdbcInstIniRegPath64 + driverName))
                        {
                            if (driverKey64 == null)
                            {
                                throw new Exception($"ODBC Registry key for driver '{driverName}' does not exist");
                            }

                            // Get the 64-bit data sources.
                            using (var dataSourcekey64 =
                                Registry.LocalMachine.CreateSubKey(
                                    @"SOFTWARE\WOW6432NODE\ODBC\ODBC.INI\ODBC Data Sources"))
                            {
                                if (dataSourcekey64 == null)
                                {
                                    throw new Exception(
                                        "ODBC registry key for data sources (64 bit) does not exist");
                                }

                                dataSourcekey64.SetValue(dsnName, driverName);
                                var driverDll64 = driverKey64.GetValue("Driver")?.ToString();

                                // Get the ODBC.INI key for the 64-bit DSN, and write out the relevant information to the registry.
                                using (var dsnKey64 = Registry.LocalMachine.CreateSubKey(OdbcIniRegPath64 + dsnName))
                                {
                                    if (dsnKey64 == null)
                                    {
                                        throw new Exception("ODBC registry key for DSN (64-bit) was not created");
                                    }

                                    dsnKey64.SetValue("Database", database);
                                    dsnKey64.SetValue("Description", description);
                                    dsnKey64.SetValue("Driver", driverDll64 ?? string.Empty);
                                    dsnKey64.SetValue("LastUser", Environment.UserName);
                                    dsnKey64.SetValue("Server", server);
                                    dsnKey64.SetValue("Trusted_Connection",
                                        trustedConnection ? "Yes" : "No");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the out values from the 32-bit DSN when its list entry exists. Then, for a 64-bit
        /// system DSN whose WOW6432NODE list entry exists, it overwrites them with the WOW6432NODE
        /// values. Every path that does not throw returns true, so a DSN found in neither place
        /// shows up only as the empty defaults. DsnExists throws when the ODBC Data Sources key
        /// itself is missing.
        /// </summary>
        public static bool ReadOdbcDsn(string dsnName,
            out string description,
            out string server,
            out string driverName,
            out bool trustedConnection,
            out string database,
            bool is64Bit,
            bool isUserDsn = false)
        {
            // These defaults are returned when no DSN is found; the reads below can replace them
            // with null when a value is absent or is not a string.
            description = string.Empty;
            server = string.Empty;
            driverName = string.Empty;
            trustedConnection = false;
            database = string.Empty;

            var rootKey = (isUserDsn) ? Registry.CurrentUser : Registry.LocalMachine;

            if (DsnExists(dsnName, rootKey))
            {
                using (var dsnKey = rootKey.OpenSubKey(OdbcIniRegPath + dsnName,
                    RegistryRights.ExecuteKey))
                {
                    if (dsnKey == null)
                    {
                        throw new Exception(
                            "Cannot read ODBC DSN: ODBC registry key for DSN (32-bit) was not found");
                    }

                    database = dsnKey.GetValue("Database") as string;
                    description = dsnKey.GetValue("Description") as string;
                    server = dsnKey.GetValue("Server") as string;
                    var trustedConnectionValue = dsnKey.GetValue("Trusted_Connection") as string;
                    // The match is case-sensitive, so yes or YES gives false.
                    trustedConnection = (trustedConnectionValue == "Yes");

                    // The driver comes from the same hive's list as the DSN, so a user DSN reads
                    // the current user's list.
                    using (var dataSourcekey = rootKey
                        .OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources",
                            RegistryKeyPermissionCheck.ReadSubTree))
                    {
                        if (dataSourcekey == null)
                        {
                            throw new Exception(
                                "Cannot read ODBC DSN: ODBC registry key for data sources (32-bit) does not exist");
                        }

                        // This gives the driver name from the list entry, such as SQL Server, not
                        // the library path stored in the DSN key's Driver value.
                        driverName = dataSourcekey.GetValue(dsnName) as string;
                    }
                }
            }

            // Short-circuiting means DsnExists is reached only when isUserDsn is false, so rootKey
            // is LocalMachine there and the check looks at the WOW6432NODE list.
            if (is64Bit == false || isUserDsn ||
                DsnExists(dsnName, rootKey, true) == false) // NOSONAR
            {
                return true;
            }

            // On a 64-bit machine, read the 64-bit DSN when it exists.
            using (var dsnKey64 = Registry.LocalMachine.OpenSubKey(OdbcIniRegPath64 + dsnName,
                RegistryRights.ExecuteKey))
            {
                if (dsnKey64 == null)
                {
                    throw new Exception(
                        "Cannot read ODBC DSN: ODBC registry key for DSN (64-bit) was not found");
                }

                // as above, 64-bit registry key exists.
                database = dsnKey64.GetValue("Database") as string;
                // These overwrite whatever the 32-bit pass found, so for a DSN present in both
                // views the WOW6432NODE values are the ones returned.
                description = dsnKey64.GetValue("Description") as string;
                server = dsnKey64.GetValue("Server") as string;
                var trustedConnectionValue = dsnKey64.GetValue("Trusted_Connection") as string;
                trustedConnection = (trustedConnectionValue == "Yes");

                using (var dataSourcekey =
                    Registry.LocalMachine.OpenSubKey(
                        @"SOFTWARE\WOW6432NODE\ODBC\ODBC.INI\ODBC Data Sources",
                        RegistryRights.ExecuteKey))
                {
                    if (dataSourcekey == null)
                    {
                        throw new Exception(
                            "Cannot read ODBC DSN: ODBC registry key for data sources (64-bit) does not exist");
                    }

                    driverName = dataSourcekey.GetValue(dsnName) as string;
                }
            }

            return true;
        }


        /// <summary>
        /// Deletes the settings key and the list entry under rootKey, then, with is64Bit, the same
        /// pair under LocalMachine's WOW6432NODE view. Every exception is swallowed, so a failing
        /// step silently stops the rest. DeleteSubKeyTree and DeleteValue throw when their target
        /// is missing, so if the 32-bit settings key is already gone, the list entry and the 64-bit
        /// copies are left in place.
        /// </summary>
        public static void RemoveDsn(string dsnName, RegistryKey rootKey, bool is64Bit = false)
        {
            try
            {
                rootKey.DeleteSubKeyTree(OdbcIniRegPath + dsnName);

                using (var dataSourcekey = rootKey.CreateSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources"))
                {
                    if (dataSourcekey == null)
                    {
                        throw new Exception(
                            "Could not delete: ODBC registry key for data sources (32-bit) does not exist");
                    }

                    dataSourcekey.DeleteValue(dsnName);

                    if (!is64Bit)
                    {
                        return;
                    }

                    // This uses LocalMachine whatever rootKey was passed, so with the user hive
                    // and is64Bit set it also removes a system WOW6432NODE DSN of the same name.
                    Registry.LocalMachine.DeleteSubKeyTree(OdbcIniRegPath64 + dsnName);

                    using (var dataSourcekey64 =
                        Registry.LocalMachine.CreateSubKey(
                            @"SOFTWARE\WOW6432NODE\ODBC\ODBC.INI\ODBC Data Sources"))
                    {
                        if (dataSourcekey64 == null)
                        {
                            throw new Exception(
                                "Could not delete: ODBC registry key for data sources (64-bit) does not exist");
                        }

                        dataSourcekey64.DeleteValue(dsnName);
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Checks only whether the DSN name is a value in the ODBC Data Sources list, not whether
        /// its settings key exists. When the list key itself is absent it throws instead of
        /// returning false.
        /// </summary>
        public static bool DsnExists(string dsnName, RegistryKey rootKey, bool is64Bit = false)
        {
            var regPath = is64Bit ? OdbcIniRegPath64 : OdbcIniRegPath;

            using (var dataSourcekey = rootKey.OpenSubKey(regPath + "ODBC Data Sources",
                RegistryRights.ExecuteKey))
            {
                if (dataSourcekey == null)
                {
                    throw new Exception(
                        "ODBC Registry key for data sources does not exist");
                }

                return dataSourcekey.GetValue(dsnName) != null;
            }
        }

        /// <summary>
        /// Looks up the given name among the values of ODBCINST.INI\ODBC Drivers under
        /// LocalMachine; CreateSubKey opens that key or creates it if it is absent.
        /// </summary>
        public static bool DriverExists(string dsnName, bool is64Bit = false)
        {
            var regPath = is64Bit ? OdbcInstIniRegPath64 : OdbcInstIniRegPath;

            using (var driverKey =
                Registry.LocalMachine.CreateSubKey(regPath + "ODBC Drivers",
                    RegistryKeyPermissionCheck.ReadSubTree))
            {
                if (driverKey == null)
                {
                    throw new Exception("ODBC Registry key for drivers does not exist");
                }

                return driverKey.GetValue(dsnName) != null;
            }
        }

        public static string[] GetInstalledDrivers(bool is64Bit = false)
        {
            var regPath = is64Bit ? OdbcInstIniRegPath64 : OdbcInstIniRegPath;

            using (var driverKey =
                Registry.LocalMachine.CreateSubKey(regPath + "ODBC Drivers",
                    RegistryKeyPermissionCheck.ReadSubTree))
            {
                if (driverKey == null)
                {
                    throw new Exception("ODBC Registry key for drivers does not exist");
                }

                // Every value name in the ODBC Drivers key is treated as a driver name, except a
                // value literally named (Default).
                return driverKey.GetValueNames()
                    .Where(driverName => driverName != "(Default)")
                    .ToArray();
            }
        }
    }
}
