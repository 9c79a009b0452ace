/*
 * Reads and writes the registry value that holds the database engine's configuration file path. It
 * also declares a native bdeconfig.dll entry point that takes a file location, a network directory
 * and a database type. Both registry methods open the key through CreateSubKey, so a missing key
 * is created rather than treated as absent.
 */
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace WpfClientPrep;

public static class BdeSettingsManager
{
    private const string BdePath = @"SOFTWARE\BORLAND\DATABASE ENGINE";
    private const string Bde32PathOn64 = @"SOFTWARE\WOW6432NODE\BORLAND\DATABASE ENGINE";
    private const string ConfigFileRegName = "CONFIGFILE01";

    /// <summary>
    /// Strings are marshalled as ANSI char pointers, and the integer result is returned unchanged.
    /// </summary>
    [DllImport("bdeconfig.dll", CharSet = CharSet.Ansi)]
    public static extern int BDESetConfig(
        [MarshalAs(UnmanagedType.LPStr)] string fileLocation,
        [MarshalAs(UnmanagedType.LPStr)] string netDir,
        [MarshalAs(UnmanagedType.LPStr)] string dbtype);

    public static string BdeGetPath()
    {
        using RegistryKey? rk = Registry.LocalMachine.CreateSubKey(BdePath);
        // Returns an empty string when the value is absent; the cast throws if the stored value is
        // not a string.
        return rk is not null
            ? (string)rk.GetValue(ConfigFileRegName, string.Empty)!
            : throw new Exception("BDE Registry key does not exist");
    }

    public static void BdeSetPath(string newPath, bool on64Bit = false)
    {
        using RegistryKey? rk = Registry.LocalMachine.CreateSubKey(BdePath);
        if (rk is null)
            throw new Exception("BDE Registry key does not exist");

        rk.SetValue(ConfigFileRegName, newPath);

        // The same path is also written under the WOW6432NODE key, but only when on64Bit is true.
        if (!on64Bit)
            return;

        using RegistryKey? rk32 = Registry.LocalMachine.CreateSubKey(Bde32PathOn64);
        if (rk32 is not null)
            rk32.SetValue(ConfigFileRegName, newPath);
        else
            throw new Exception("BDE Registry key does not exist");

    }
}
