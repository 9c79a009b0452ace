/*
 * Runs the portal server as a child process for a test class and hands out connections to it.
 * InitializeAsync finds the built portal dll, takes a free loopback port, starts the process with
 * that port and a new temp database path, waits for its first output line to mention listening,
 * then creates TestVendor. DisposeAsync kills the process tree and deletes the database file with
 * its -wal and -shm files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using WahooORM;
using Xunit;

namespace Program.Tests.SharedCode;

/// <summary>
/// Starts the CogPortal stand-in (stubs/CogPortal) on 127.0.0.1 with a free port and a temp SQLite file,
/// and creates the TestVendor table the WahooORM tests use.
/// </summary>
public sealed class CogPortalFixture : IAsyncLifetime
{
    private Process _portal;
    private string _dbFile;

    public int Port { get; private set; }

    /// <summary>
    /// Each call opens a new connection with a token made from the current time; callers dispose
    /// it.
    /// </summary>
    public PortalSqlCalls Connect() =>
        new("127.0.0.1", Port) { AccessToken = PortalSqlCalls.MakeTokenCode(DateTime.Now, 1, 1) };

    public async Task InitializeAsync()
    {
        var dll = FindPortalDll();
        // Port 0 lets the system choose a free port; the listener is stopped so the portal can
        // bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _dbFile = Path.Combine(Path.GetTempPath(), $"cogportal-{Guid.NewGuid():N}.db");

        // DOTNET_HOST_PATH is used when it names an existing file, otherwise dotnet is found on
        // the path.
        var host = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") is { Length: > 0 } h && File.Exists(h) ? h : "dotnet";
        var start = new ProcessStartInfo(host) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        // The portal is killed at the end; without diagnostics it leaves no debug pipes or sockets in the temp folder.
        start.Environment["DOTNET_EnableDiagnostics"] = "0";
        start.ArgumentList.Add(dll);
        start.ArgumentList.Add(Port.ToString());
        start.ArgumentList.Add(_dbFile);
        _portal = Process.Start(start)!;
        // Only the first line is read; it must arrive within 30 seconds or WaitAsync throws
        // TimeoutException.
        var line = await _portal.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(30));
        if (line is null || !line.Contains("listening"))
        {
            throw new InvalidOperationException($"CogPortal did not start: {line} {await _portal.StandardError.ReadToEndAsync()}");
        }

        using var conn = Connect();
        // No IF NOT EXISTS is needed: the database file is new for each fixture.
        await conn.ExecuteNonQueryAsync(
            "CREATE TABLE TestVendor (VendorId INTEGER PRIMARY KEY AUTOINCREMENT, Code NVARCHAR(10) NOT NULL, " +
            "Name NVARCHAR(50), Balance DECIMAL(18,2), Active BIT, Opened DATETIME)");
    }

    public Task DisposeAsync()
    {
        if (_portal is { HasExited: false })
        {
            // Kills the whole process tree and waits up to five seconds so the files are released
            // before deletion.
            _portal.Kill(true);
            _portal.WaitForExit(5000);
        }

        _portal?.Dispose();
        foreach (var f in new[] { _dbFile, _dbFile + "-wal", _dbFile + "-shm" })
        {
            if (f is not null && File.Exists(f))
            {
                File.Delete(f);
            }
        }

        return Task.CompletedTask;
    }

    private static string FindPortalDll()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        // Release when the test output path has a Release folder, otherwise Debug.
        var config = AppContext.BaseDirectory.Contains($"{Path.DirectorySeparatorChar}Release{Path.DirectorySeparatorChar}") ? "Release" : "Debug";
        // Walks up from the test output to the folder holding Program.sln; if none is found the
        // path starts at the current folder.
        while (dir is not null && !File.Exists(Path.Combine(dir.FullName, "Program.sln")))
        {
            dir = dir.Parent;
        }

        var dll = Path.Combine(dir?.FullName ?? ".", "stubs", "CogPortal", "bin", config, "net10.0", "CogPortal.dll");
        return File.Exists(dll) ? dll : throw new FileNotFoundException("Build stubs/CogPortal first.", dll);
    }
}
