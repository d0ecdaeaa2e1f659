using System;
using System.Collections.Generic;
using DBEntities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
        ServerUrl = ClosedUrl();
        int port = new Uri(ServerUrl).Port;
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

    /// <summary>Runs the host with the data folder, the typed lines and any further settings; returns what it printed.</summary>
    public static string Play(string data, string lines, string fbUser = "1001", params (string name, string value)[] settings)
    {
        EnsureServer();
        var psi = new ProcessStartInfo("dotnet", Path.Combine(Root, "host/bin/Debug/net10.0/Host.dll"))
            { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        psi.Environment["GAME_DATA"] = data;
        psi.Environment["GAME_SERVER"] = ServerUrl;
        psi.Environment["FB_USER_ID"] = fbUser;
        psi.Environment["FB_USER_NAME"] = "Player " + fbUser;
        foreach (var (name, value) in settings) psi.Environment[name] = value;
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

    /// <summary>An address on this machine where nothing listens (yet).</summary>
    public static string ClosedUrl()
    {
        var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return url;
    }

    /// <summary>The first start: the content download, then the Login scene.</summary>
    public const string Download = "frames 10;click Loader/Download;frames 60";
    public const string Buttons = "UIRoot/PanelLoginButtons/Bottom/Buttons/";
    public const string Popup = "UIRoot/PanelLoginButtons/Bottom/Buttons/PanelFBLoginPopup/Anchor/";
    /// <summary>A new guest: the content download, Play, the sign-in popup closed, the character made (the first battle starts).</summary>
    public const string NewGuest = Download + ";click " + Buttons + "ButtonPlayLocal;frames 30;click " + Popup + "ButtonClose;frames 30;click UIRoot/CharCreatePanel(Clone)/BottomPanel/btnOkay;frames 60";
    /// <summary>A later start of a guest with a character: Play, the sign-in popup closed, the map, its first-visit tip closed.</summary>
    public const string ToMap = "frames 10;click " + Buttons + "ButtonPlayLocal;frames 30;click " + Popup + "ButtonClose;frames 150;click UIRoot/PanelHelper/Anchor/goTitleDesc/ButtonClose;frames 20";

    static readonly Lazy<string> guest = new Lazy<string>(() => { string d = NewData(); Play(d, NewGuest); return d; });
    /// <summary>A copy of one new guest's data folder, its stored player changed by edit.</summary>
    public static string Guest(Action<JObject> edit = null)
    {
        string data = NewData();
        foreach (string f in Directory.GetFiles(guest.Value, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(data, Path.GetRelativePath(guest.Value, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        if (edit != null) EditPlayer(data, edit);
        return data;
    }
    /// <summary>Changes the player record stored in a data folder, as a test does between two starts.</summary>
    public static void EditPlayer(string data, Action<JObject> edit)
    {
        string file = StoreFile<PlayerData>(data);
        JArray players = JArray.Parse(File.ReadAllText(file));
        edit((JObject)players[0]);
        File.WriteAllText(file, players.ToString());
    }
    public static string StoreFile<T>(string data) => Path.Combine(data, "DB", "DBEntities." + typeof(T).Name + ". DBEntities.sqo");
    /// <summary>The one record of a type in a data folder's local store.</summary>
    public static T Stored<T>(string data) => JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(StoreFile<T>(data))).Single();
    /// <summary>The server stand-in's record of a player.</summary>
    public static JObject OnServer(string fbid) => (JObject)JObject.Parse(File.ReadAllText(ServerData))["Players"].Single(p => (string)p["FBID"] == fbid);
    /// <summary>Drops the game's shared instances that earlier tests in this process made, so the next use makes fresh ones, as a start does.</summary>
    public static void NewSingletons()
    {
        foreach (Type t in new[] { typeof(DataManager), typeof(Assets), typeof(Session), typeof(UIManager), typeof(AudioMan) })
            t.GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }
    /// <summary>What each "screen" printed, from the given root object on.</summary>
    public static string[] Screens(string run, string top = "Main Camera") => run.Split("\n" + top + "\n").Skip(1).ToArray();
}

/// <summary>The game's DataManager over one player record, with no stores behind it: its rules run in this process.</summary>
public class RecordDataManager : DataManager
{
    public RecordDataManager(PlayerData record) { playerData = record; }
        protected override void OnPlayerDataLoaded(List<PlayerData> p) { }
        protected override void OnGameDataLoaded(string b, List<Item> i, List<NPCData> n, List<Shop> s) { }
        public override Item GetItem(int id) => null;
        public override NPCData GetNPCData(int id) => null;
        public override List<Item> GetAllItems() => null;
        public override List<Item> GetStoryItems(int id) => null;
        public override Shop GetShop(int id) => null;
        public override List<Shop> GetAllShops() => null;
        public override PlayerData GetPlayerData(int id) => null;
        public override NodeScores GetNodeScores(int id) => null;
        protected override void AddLifeDB(DBRequestCallback callback) { }
}
