/*
 * Checks whether a named ODBC data source is registered under a caller-supplied registry root;
 * is64Bit switches the lookup to the WOW6432NODE branch.
 */
using Microsoft.Win32;
using System;
using System.Security.AccessControl;

namespace WelraBex.Common;

public static class OdbcManager
{
	private const string OdbcIniRegPath   = @"SOFTWARE\ODBC\ODBC.INI\";
	private const string OdbcIniRegPath64 = @"SOFTWARE\WOW6432NODE\ODBC\ODBC.INI\";
		
	public static bool DsnExists(string dsnName, RegistryKey rootKey, bool is64Bit = false)
	{
		var iniPath = OdbcIniRegPath;
		if(is64Bit)
		iniPath = OdbcIniRegPath64;

		// A missing data-sources key throws rather than returning false, so callers can tell a
		// missing ODBC setup from an unregistered name.
		var odbcDataSourcesKey = rootKey.OpenSubKey(iniPath + @"ODBC Data Sources", RegistryRights.ExecuteKey);
		if (odbcDataSourcesKey == null)
		throw new Exception("ODBC Registry key for datasources does not exist");

		return odbcDataSourcesKey.GetValue(dsnName) != null;
	}
}
