// Stand-in for the Cog portal server (the remote end of WahooORM.PortalSqlCalls), which can't be had.
// A console program: CogPortal <port> [sqlite-file]
// It listens on 127.0.0.1:<port>, speaks the CrossTcpip framing with SharedCode's CsonSerializer payloads
// (CogPortalCall in, CogSqlResults / CogSqlDataSet out) and runs the SQL it receives against the SQLite file.
// It holds no licence data and refuses every statement that names the licence tables.
using System.Net;
using System.Net.Sockets;

namespace CogPortal;

public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        if (args.Length < 1 || !int.TryParse(args[0], out var port) || port <= 0 || port > 65535)
        {
            Console.Error.WriteLine("usage: CogPortal <port> [sqlite-file]");
            return 2;
        }

        var dbFile = args.Length > 1 ? args[1] : "cogportal.db";
        var server = new PortalServer(dbFile);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"CogPortal listening on 127.0.0.1:{port}, database {Path.GetFullPath(dbFile)}");

        using var stop = new CancellationTokenSource();
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            stop.Cancel();
        };

        try
        {
            while (!stop.IsCancellationRequested)
            {
                var client = await listener.AcceptTcpClientAsync(stop.Token);
                _ = server.ServeClientAsync(client);
            }
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            listener.Stop();
            server.Dispose();
        }

        return 0;
    }
}
