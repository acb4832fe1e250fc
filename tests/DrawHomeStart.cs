// The app's start (examples/DrawHome) as the tests drive it: one data folder (removed at exit) and server port per test run.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DrawHomePlayer;
using Xunit;

[Collection("Unity")]
public abstract class DrawHomeStart
{
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "drawhome-tests-" + Environment.ProcessId);

    static DrawHomeStart()
    {
        Environment.SetEnvironmentVariable("DRAWHOME_PORT", FreePort().ToString());
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Data);
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (Directory.Exists(Data)) Directory.Delete(Data, true); };
    }

    // A loopback port nothing listens on now.
    protected static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // The scene entered afresh, as the player does at start; returns what it printed.
    protected readonly string Started = Commands.Start();

    protected static string Run(params string[] lines)
    {
        string printed = "";
        foreach (string line in lines) printed += Commands.Run(line);
        return printed;
    }
}
