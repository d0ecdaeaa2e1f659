using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game the way the README's start command does: the game server stand-in, then the host fed with typed lines.</summary>
public static class GameRun
{
    public static readonly string Root = FindRoot();
    static Process server;
    public static string ServerUrl;
    public static string ServerData;

    static string FindRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "src", "Game.csproj"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    /// <summary>A new, empty folder for a player's data (persistentDataPath).</summary>
    public static string NewData()
    {
        string dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>The game server stand-in, started once for the test run with its own state file.</summary>
    public static void EnsureServer()
    {
        if (server != null && !server.HasExited) return;
        var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
        ServerUrl = "http://127.0.0.1:" + port;
        ServerData = Path.Combine(NewData(), "server.json");
        var psi = new ProcessStartInfo("dotnet", Path.Combine(Root, "stubs/GameServer/bin/Debug/net10.0/GameServer.dll"))
            { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        psi.Environment["GAME_SERVER"] = ServerUrl;
        psi.Environment["GAME_SERVER_DATA"] = ServerData;
        server = Process.Start(psi);
        server.OutputDataReceived += (s, e) => { }; server.BeginOutputReadLine();
        server.ErrorDataReceived += (s, e) => { }; server.BeginErrorReadLine();
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { server.Kill(); } catch { } };
        for (int i = 0; i < 100; i++)
        {
            try { using (var c = new TcpClient("127.0.0.1", port)) return; } catch { Thread.Sleep(100); }
        }
        throw new Exception("game server stand-in did not start");
    }

    /// <summary>Runs the host with the data folder and the typed lines; returns what it printed.</summary>
    public static string Play(string data, string lines, string fbUser = "1001")
    {
        EnsureServer();
        var psi = new ProcessStartInfo("dotnet", Path.Combine(Root, "host/bin/Debug/net10.0/Host.dll"))
            { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        psi.Environment["GAME_DATA"] = data;
        psi.Environment["GAME_SERVER"] = ServerUrl;
        psi.Environment["FB_USER_ID"] = fbUser;
        psi.Environment["FB_USER_NAME"] = "Player " + fbUser;
        using (Process p = Process.Start(psi))
        {
            var err = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(lines.Replace(";", "\n") + "\nquit\n");
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            if (!p.WaitForExit(120000)) { p.Kill(); throw new Exception("host did not end"); }
            return output + "\n--- stderr ---\n" + err.Result;
        }
    }

    /// <summary>The first start: the content download, then the Login scene.</summary>
    public const string Download = "frames 10;click Loader/Download;frames 60";
    public const string Buttons = "UIRoot/PanelLoginButtons/Bottom/Buttons/";
    public const string Popup = "UIRoot/PanelLogin/Bottom/Buttons/PanelFBLoginPopup/Anchor/";
}
