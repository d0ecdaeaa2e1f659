// Stand-in for the game's web server (hosts gameservice.example, gameserver.example, content.example, and graph.facebook.com's profile pictures):
// answers the requests the game's DataManager posts (form field "data" = JSON of a DBRequest; the
// answers as the DBResponse classes read them), keeps players, saves, PvP and support tickets in a JSON state file,
// and serves the content zip the Loader downloads. Settings: GAME_SERVER (listen URL, default
// http://127.0.0.1:5080), GAME_SERVER_DATA (state file, default ./data/server.json), GAME_ROOT.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using DBEntities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Player
{
	public int UserID;
	public string Token, AccessToken, FBID;
	public bool PVPEnabled;
	public short Name1, Name2, Name3;
	public int Trophies, Wins, Losses;
	public PlayerData Data;
}

public class Ticket
{
	public int ID, UserID;
	public DateTime TS;
	public string Data;
}

public class State
{
	public int NextUserID = 1;
	public List<Player> Players = new List<Player>();
	public List<Ticket> Tickets = new List<Ticket>();
}

public static class Program
{
	// Trophies a world PvP win brings: the rank table's first step (PVPRanks: 15, 45, 90, 150... are 15 x 1, 3, 6, 10).
	const int WinTrophies = 15;
	static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");
	// The PlayerData fields each save request carries under the same names.
	static readonly Dictionary<int, string> SaveFields = new Dictionary<int, string> {
		[6] = "SkinColor EyeColor HairColor Eyes Hair Gender Helm Weapon Back Armor Pet",
		[7] = "Gold Items StatWeapon StatMagic StatPet StatPotion StatHP",
		[11] = "Spells", [12] = "TalentsActive", [15] = "Talents", [17] = "Gold", [18] = "Gold XP Level",
		[19] = "StatWeapon StatMagic StatPet StatPotion StatHP" };
	static readonly JsonSerializerSettings Merge = new JsonSerializerSettings {
		NullValueHandling = NullValueHandling.Ignore, ObjectCreationHandling = ObjectCreationHandling.Replace };
	static State state;
	static string statePath, root;
	static readonly Random random = new Random();

	public static void Main(string[] args)
	{
		string url = Env("GAME_SERVER", "http://127.0.0.1:5080").TrimEnd('/') + "/";
		statePath = Path.GetFullPath(Env("GAME_SERVER_DATA", Path.Combine("data", "server.json")));
		root = Env("GAME_ROOT", null) ?? FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory)
			?? throw new Exception("GAME_ROOT not set and no folder with src/Resources above here");
		state = File.Exists(statePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath)) : new State();
		HttpListener listener;
		while (true)
		{
			listener = new HttpListener();
			listener.Prefixes.Add(url);
			// .NET on Linux can throw this when a connection arrives while the listener starts, leaving its
			// socket unreferenced but bound: collect it, then start a new one.
			try { listener.Start(); break; }
			catch (ArgumentNullException e) { Console.WriteLine("Listener start failed, retrying: " + e); GC.Collect(); GC.WaitForPendingFinalizers(); }
		}
		Console.WriteLine("Game server stand-in on " + url + " (state " + statePath + ", game " + root + ")");
		while (true)
		{
			HttpListenerContext ctx = listener.GetContext();
			try { Serve(ctx); }
			catch (Exception e) { Console.WriteLine(e); Reply(ctx, "text/plain", e.Message, 500); }
		}
	}

	static string Env(string name, string dflt)
	{
		string v = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(v) ? dflt : v;
	}

	static string FindRoot(string dir)
	{
		for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return d.FullName;
		return null;
	}

	static void Reply(HttpListenerContext ctx, string type, object body, int status = 200)
	{
		byte[] bytes = body as byte[] ?? Encoding.UTF8.GetBytes(body as string ?? JsonConvert.SerializeObject(body));
		ctx.Response.StatusCode = status;
		ctx.Response.ContentType = type;
		ctx.Response.ContentLength64 = bytes.Length;
		ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		ctx.Response.Close();
	}

	static void Serve(HttpListenerContext ctx)
	{
		string path = ctx.Request.Url.AbsolutePath.ToLowerInvariant();
		Console.WriteLine(ctx.Request.HttpMethod + " " + path);
		if (ctx.Request.HttpMethod == "GET" && path == "/mk2/streamingassets_1_2.zip")
		{
			Reply(ctx, "application/zip", ContentZip());
			return;
		}
		// Profile pictures (graph.facebook.com/<FB id>/picture): a blank picture for every user.
		if (ctx.Request.HttpMethod == "GET" && path.EndsWith("/picture")) { Reply(ctx, "image/png", BlankPng); return; }
		string data = ctx.Request.HttpMethod == "POST" ? FormData(ctx.Request) : null;
		if (data == null) { Reply(ctx, "text/plain", "Not found", 404); return; }
		JObject req = JObject.Parse(data);
		switch (path)
		{
			case "/apimk2/external/battlegemssvc.aspx": Reply(ctx, "application/json", Handle(req)); break;
			case "/external/output.aspx": Reply(ctx, "text/plain", GameData()); break;
			case "/apimk2/external/support.aspx": Reply(ctx, "text/plain", Support(req)); break;
			case "/apimk2/external/validatereceiptb.aspx":
				Reply(ctx, "text/plain", "status=1&error=" + (string.IsNullOrEmpty((string)req["receipt"]) ? "No receipt was sent" : "The receipt could not be verified"));
				break;
			default: Reply(ctx, "text/plain", "Not found", 404); break;
		}
	}

	// The form field "data" (url-encoded, as WWWForm sends it).
	static string FormData(HttpListenerRequest r)
	{
		return HttpUtility.ParseQueryString(new StreamReader(r.InputStream, Encoding.UTF8).ReadToEnd())["data"];
	}

	static void Save()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(statePath));
		File.WriteAllText(statePath + ".tmp", JsonConvert.SerializeObject(state, Formatting.Indented));
		File.Move(statePath + ".tmp", statePath, true);
	}

	static object Fail(string message) => new { Status = false, Message = message };

	static object Handle(JObject req)
	{
		int type = (int)req["Type"];
		if (type == 1) return Auth(req);
		Player p = state.Players.Find(x => x.UserID == (int?)req["UserID"] && x.Token == (string)req["Token"]);
		if (p == null) return Fail("Unknown user or token");
		object answer = Answer(p, type, req);
		Save();
		return answer;
	}

	static object Auth(JObject req)
	{
		string token = (string)req["AccessToken"];
		if (string.IsNullOrEmpty(token)) return Fail("No access token");
		// The FB id comes with the request if set, else from the token, as Facebook would tell the real
		// server: the sign-in stand-in's token is "fblocal-<FB user id>".
		string fbid = (string)req["FBID"];
		if (string.IsNullOrEmpty(fbid)) fbid = token.Substring(token.LastIndexOf('-') + 1);
		Player p = state.Players.Find(x => x.FBID == fbid);
		if (p == null) state.Players.Add(p = new Player { UserID = state.NextUserID++, FBID = fbid });
		p.AccessToken = token;
		p.Token = Guid.NewGuid().ToString("N");
		Save();
		return new { Status = true, Message = "", Access = true, p.UserID, p.Token, p.FBID, Data = Out(p), TS = DateTime.UtcNow };
	}

	// The stored record as sent, with the server's own fields: id, FB id, PvP name and trophies.
	static PlayerData Out(Player p)
	{
		if (p.Data == null) return null;
		p.Data.ID = p.UserID;
		p.Data.facebookID = p.FBID;
		p.Data.PVPEnabled = p.PVPEnabled;
		p.Data.Name1 = p.Name1; p.Data.Name2 = p.Name2; p.Data.Name3 = p.Name3;
		p.Data.Trophies = p.Trophies;
		return p.Data;
	}

	static object Answer(Player p, int type, JObject req)
	{
		if (type == 5)
		{
			if (p.Data != null) return Fail("A character already exists for this user");
			p.Data = req["Data"]?.ToObject<PlayerData>();
			if (p.Data == null) return Fail("No character data");
			Out(p);
			return new { Status = true, Message = "" };
		}
		if (type == 20)
		{
			HashSet<string> ids = new HashSet<string>(((string)req["FBIDs"] ?? "").Split(',').Select(s => s.Trim()));
			return new { Status = true, Message = "", Friends = state.Players.Where(x => x.Data != null && ids.Contains(x.FBID)).Select(Out).ToList() };
		}
		if (type == 23)
		{
			p.PVPEnabled = true;
			p.Name1 = (short)req["Name1"]; p.Name2 = (short)req["Name2"]; p.Name3 = (short)req["Name3"];
			Out(p);
			return new { Status = true, Message = "", p.Name1, p.Name2, p.Name3 };
		}
		if (type == 24) return Leaderboard(p, (string)req["FBIDs"]);
		if (p.Data == null) return Fail("This user has no character yet");
		if (SaveFields.TryGetValue(type, out string fields))
		{
			JObject sent = new JObject(fields.Split(' ').Where(f => req[f] != null).Select(f => new JProperty(f, req[f])));
			JsonConvert.PopulateObject(sent.ToString(), p.Data, Merge);
			if (type == 18)
			{
				int index = (int)req["QuestIndex"];
				if (p.Data.Quests == null || p.Data.Quests.Length <= index) { byte[] q = p.Data.Quests ?? new byte[0]; Array.Resize(ref q, index + 1); p.Data.Quests = q; }
				p.Data.Quests[index] = (byte)req["QuestValue"];
				if ((bool?)req["isRequired"] == true) p.Data.NodeID = index;
			}
			return new { Status = true, Message = "" };
		}
		switch (type)
		{
			case 9:
				JsonConvert.PopulateObject(req["Data"].ToString(), p.Data, Merge);
				return new { Status = true, Message = "" };
			case 13:
				NodeTicket t = req["NodeTicket"].ToObject<NodeTicket>();
				if (p.Data.NodeTickets == null) p.Data.NodeTickets = new List<NodeTicket>();
				p.Data.NodeTickets.RemoveAll(x => x.NodeID == t.NodeID);
				p.Data.NodeTickets.Add(t);
				return new { Status = true, Message = "" };
			case 25:
				// The other player with a character whose trophies are nearest, a random one among equals.
				Player opp = state.Players.Where(x => x != p && x.Data != null)
					.OrderBy(x => Math.Abs(x.Trophies - p.Trophies)).ThenBy(x => random.Next()).FirstOrDefault();
				if (opp == null) return Fail("No opponent found. Try again later.");
				return new { Status = true, Message = "", Opponent = Out(opp) };
			case 26:
				if (!state.Players.Any(x => x != p && x.Data != null && x.UserID == (int)req["PVPUserID"])) return Fail("Unknown opponent");
				bool win = (bool)req["Win"];
				int trophies = win ? WinTrophies : 0;
				p.Trophies += trophies;
				if (win) p.Wins++; else p.Losses++;
				Out(p);
				return new { Status = true, Message = "", Trophies = trophies };
		}
		return Fail("Unknown request type " + type);
	}

	// World rows: every named player, by trophies; PVPRank is the place ("#1" first). Friend rows: the listed FB ids.
	static object Leaderboard(Player p, string fbids)
	{
		List<Player> world = state.Players.Where(x => x.PVPEnabled).OrderByDescending(x => x.Trophies).ThenBy(x => x.UserID).ToList();
		HashSet<string> ids = new HashSet<string>((fbids ?? "").Split(',').Select(s => s.Trim()));
		Func<Player, bool, object> row = (x, w) => new {
			World = w, x.FBID, x.Name1, x.Name2, x.Name3, Upgrades = x.Data?.Upgrades ?? new byte[0],
			x.Trophies, PVPRank = world.IndexOf(x) + 1 };
		List<object> ranks = world.Select(x => row(x, true)).Concat(world.Where(x => ids.Contains(x.FBID)).Select(x => row(x, false))).ToList();
		return new { Status = true, Message = "", TimePull = 0f, Ranks = ranks };
	}

	static string Support(JObject req)
	{
		// The message stays as sent (enciphered); the answer is the ticket id.
		Ticket t = new Ticket { ID = state.Tickets.Count + 1, UserID = (int?)req["UserID"] ?? 0, TS = DateTime.UtcNow, Data = (string)req["data"] };
		state.Tickets.Add(t);
		Save();
		return t.ID.ToString();
	}

	static List<T> AppDB<T>()
	{
		string file = Path.Combine(root, "src", "StreamingAssets", "AppDB", typeof(T).FullName + ". " + typeof(T).Assembly.GetName().Name + ".sqo");
		return File.Exists(file) ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(file)) : new List<T>();
	}

	static string Cell(object o) => Regex.Replace(Convert.ToString(o) ?? "", "[|\r\n]+", " ");

	// Output.aspx: the build, then NPC, Shop and Item rows, each list after a skipped line and ended by >>END.
	static string GameData()
	{
		string build = "0";
		string buildFile = Path.Combine(root, "src", "Resources", "Data", "Templates", "build.json");
		if (File.Exists(buildFile)) build = (string)JObject.Parse(File.ReadAllText(buildFile))["buildNumber"] ?? build;
		StringBuilder sb = new StringBuilder(build + "\n>>NPC\n");
		foreach (NPCData n in AppDB<NPCData>())
			sb.AppendLine(string.Join("|", new object[] { n.ID, Cell(n.name), Cell(n.fileAtlasTexture), n.AI, (int)n.Element, n.NPCType, n.SkeletonTypeID,
				Cell(n.Gender), n.Level, n.SkinColor, n.Eyes, n.Hair, n.Helm, n.Weapon, n.Back, n.Armor, n.Pet }));
		sb.Append(">>END\n>>SHOP\n");
		foreach (Shop s in AppDB<Shop>()) sb.AppendLine(s.ID + "|" + Cell(s.Name));
		sb.Append(">>END\n>>ITEM\n");
		foreach (Item i in AppDB<Item>())
			sb.AppendLine(string.Join("|", new object[] { i.ID, Cell(i.Name), Cell(i.Description), (int)i.Slot, Cell(i.fileTexture), i.Cost, i.Level,
				i.StoryID, i.SkeletonTypeID, i.AI, i.GenderNeutral ? "True" : "False" }));
		sb.Append(">>END\n");
		return sb.ToString().Replace("\r\n", "\n");
	}

	// The content zip, made when asked: the content folder as it lies (unzipped into persistentDataPath),
	// plus a blank texture for each item and monster texture the shipped content names and the folder lacks.
	static byte[] ContentZip()
	{
		string dir = Path.Combine(root, "stubs", "GameServer", "content");
		SortedDictionary<string, byte[]> files = new SortedDictionary<string, byte[]>();
		foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
			files[Path.GetRelativePath(dir, f).Replace('\\', '/')] = File.ReadAllBytes(f);
		List<string> textures = AppDB<NPCData>().Where(n => !string.IsNullOrEmpty(n.fileAtlasTexture)).Select(n => "Data/Monsters/" + n.fileAtlasTexture).ToList();
		foreach (Item i in AppDB<Item>().Where(i => !string.IsNullOrEmpty(i.fileTexture)))
		{
			string slot = "Data/Items/" + i.Slot + "/";
			if (i.Slot != EquipSlots.Body) textures.Add(slot + i.fileTexture);
			else if (i.GenderNeutral) textures.Add(slot + "N/" + i.fileTexture);
			else { textures.Add(slot + "M/" + i.fileTexture); textures.Add(slot + "F/" + i.fileTexture); }
		}
		// The character's eye and hair textures (the names the game's CustomizationOptions builds).
		for (int n = 0; n <= 12; n++)
		{
			if (n >= 1 && n <= 8) textures.Add("Data/Character/Hair/N/Hair_N_" + n + ".png");
			foreach (string g in new[] { "M", "F" })
			{
				if (n <= 5) textures.Add("Data/Character/Eyes/" + g + "/eyes_" + (g == "M" ? "male_" : "female_") + n + ".png");
				if (n >= 1) textures.Add("Data/Character/Hair/" + g + "/Hair_" + g + "_" + n + ".png");
			}
		}
		foreach (string t in textures)
			foreach (string small in new[] { "", "Small" })
				if (!files.ContainsKey("StreamingAssets/" + small + t)) files["StreamingAssets/" + small + t] = BlankPng;
		MemoryStream ms = new MemoryStream();
		using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			foreach (KeyValuePair<string, byte[]> f in files)
				using (Stream s = zip.CreateEntry(f.Key).Open()) s.Write(f.Value, 0, f.Value.Length);
		return ms.ToArray();
	}
}
