// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a local sign-in, no network.
// One local user (settings FB_USER_ID / FB_USER_NAME, defaults "1001" / "Local Player") signs in when
// the game asks; its friends and app requests live in the JSON data file FB_DATA (default
// persistentDataPath/facebook.json, written with two friends and no requests if missing):
//   {"friends":[{"id":"1002","name":"..."}],
//    "requests":[{"id":"1","from":{"id","name"},"to":{"id","name"},"message":"...","data":"{\"type\":\"1\"}","title":"...","created_time":"..."}]}
// Graph calls answered: GET me?fields=... (the local user, its picture and friends), GET me/apprequests
// (the requests addressed to the local user), DELETE /{request id}. AppRequest adds one request a
// recipient (every friend when no recipient is named). The access token is "fblocal-" + the user id;
// the data file's "session" keeps it from login to LogOut, and FB.Init restores it for the same user.
// Callbacks run on the next frame, as the SDK answers after its dialogs; Graph calls answer after a
// network round trip (RoundTrip seconds).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    /// <summary>
    /// The SDK's IResult also carries Cancelled and ResultDictionary; in this stub it has only
    /// Error and RawResult.
    /// </summary>
    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }

    sealed class Result : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; private set; }
        public string RawResult { get; private set; }

        public static Result Ok(JToken body) { return new Result { RawResult = body.ToString(Formatting.None) }; }

        public static Result Fail(string message)
        {
            return new Result { Error = message, RawResult = new JObject { ["error"] = new JObject { ["message"] = message } }.ToString(Formatting.None) };
        }
    }

    /// <summary>
    /// This stub's token holds only TokenString, while the SDK's AccessToken also gives UserId,
    /// Permissions and ExpirationTime.
    /// </summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
    }

    public static class FB
    {
        static readonly List<KeyValuePair<float, Action>> pending = new List<KeyValuePair<float, Action>>();
        const float RoundTrip = 0.3f;
        static Pump pump;

        static string UserId { get { return Environment.GetEnvironmentVariable("FB_USER_ID") ?? "1001"; } }
        static string UserName { get { return Environment.GetEnvironmentVariable("FB_USER_NAME") ?? "Local Player"; } }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// onHideUnity and authResponse are ignored in this stub; the SDK uses onHideUnity to
        /// report when its interface hides the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Later(() =>
            {
                if (FBData.Load().session == "fblocal-" + UserId) AccessToken.CurrentAccessToken = new AccessToken { TokenString = "fblocal-" + UserId };
                if (onInitComplete != null) onInitComplete();
            });
        }

        /// <summary>
        /// No dialog is shown, and the login always succeeds with exactly the permissions asked. In
        /// the SDK, the user can cancel or decline them.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Later(() =>
            {
                AccessToken.CurrentAccessToken = new AccessToken { TokenString = "fblocal-" + UserId };
                Session(AccessToken.CurrentAccessToken.TokenString);
                var granted = new JArray((permissions ?? Enumerable.Empty<string>()).Cast<object>().ToArray());
                Answer(callback, Result.Ok(new JObject
                {
                    ["access_token"] = AccessToken.CurrentAccessToken.TokenString,
                    ["user_id"] = UserId,
                    ["granted_permissions"] = granted,
                }));
            });
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; Session(null); }

        static void Session(string token)
        {
            FBData file = FBData.Load();
            file.session = token;
            file.Save();
        }

        /// <summary>
        /// formData is ignored here and every POST is answered with an error, while the SDK sends
        /// the form data with the request.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Later(() => Answer(callback, Graph(query, method)), RoundTrip);
        }

        /// <summary>
        /// No request dialog opens and nothing is sent to other users. In the SDK, the sender picks
        /// and confirms the recipients in a dialog.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Later(() =>
            {
                if (!IsLoggedIn) { Answer(callback, Result.Fail("Not logged in")); return; }
                FBData file = FBData.Load();
                List<FBPerson> recipients = to == null ? file.friends.ToList()
                    : to.Select(id => file.friends.FirstOrDefault(f => f.id == id) ?? new FBPerson { id = id, name = "" }).ToList();
                long next = file.requests.Select(r => long.TryParse(r.id, out long n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
                string first = next.ToString();
                foreach (FBPerson r in recipients)
                {
                    file.requests.Add(new FBRequest
                    {
                        id = (next++).ToString(), from = new FBPerson { id = UserId, name = UserName }, to = r,
                        message = message, data = data, title = title, created_time = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss+0000"),
                    });
                }
                file.Save();
                Answer(callback, Result.Ok(new JObject { ["request"] = first, ["to"] = new JArray(recipients.Select(r => (object)r.id).ToArray()) }));
            });
        }

        static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null) callback(result);
        }

        static Result Graph(string query, HttpMethod method)
        {
            if (!IsLoggedIn) return Result.Fail("An active access token must be used to query information about the current user.");
            string path = query, args = "";
            int q = query.IndexOf('?');
            if (q >= 0) { path = query.Substring(0, q); args = query.Substring(q + 1); }
            path = path.Trim('/');
            FBData file = FBData.Load();
            if (method == HttpMethod.GET && path == "me")
            {
                string fields = args.Split('&').Where(a => a.StartsWith("fields=")).Select(a => Uri.UnescapeDataString(a.Substring(7))).FirstOrDefault() ?? "id,name";
                return Result.Ok(Person(new FBPerson { id = UserId, name = UserName }, fields, file));
            }
            if (method == HttpMethod.GET && path == "me/apprequests")
            {
                var mine = file.requests.Where(r => r.to != null && r.to.id == UserId);
                return Result.Ok(new JObject { ["data"] = JArray.FromObject(mine) });
            }
            if (method == HttpMethod.DELETE && path.Length > 0 && path.IndexOf('/') < 0)
            {
                if (file.requests.RemoveAll(r => r.id == path) == 0) return Result.Fail("Unsupported delete request: " + path);
                file.Save();
                return Result.Ok(new JObject { ["success"] = true });
            }
            return Result.Fail("Unsupported " + method + " request: " + query);
        }

        /// <summary>A user object with the asked fields, e.g. "id,name,picture,friends.limit(100).fields(name,id,picture)".</summary>
        static JObject Person(FBPerson who, string fields, FBData file)
        {
            var o = new JObject();
            foreach (string field in SplitTop(fields))
            {
                string name = field, sub = "id,name";
                int limit = int.MaxValue;
                int p = field.IndexOf('.');
                if (p >= 0)
                {
                    name = field.Substring(0, p);
                    while (p < field.Length && field[p] == '.')
                    {
                        int open = field.IndexOf('(', p), close = Close(field, open);
                        string mod = field.Substring(p + 1, open - p - 1), arg = field.Substring(open + 1, close - open - 1);
                        if (mod == "limit") limit = int.Parse(arg);
                        else if (mod == "fields") sub = arg;
                        p = close + 1;
                    }
                }
                if (name == "id") o["id"] = who.id;
                else if (name == "name") o["name"] = who.name;
                else if (name == "picture")
                    o["picture"] = new JObject { ["data"] = new JObject { ["url"] = "https://graph.facebook.com/" + who.id + "/picture?type=square", ["is_silhouette"] = false } };
                else if (name == "friends" && who.id == UserId)
                    o["friends"] = new JObject
                    {
                        ["data"] = new JArray(file.friends.Take(limit).Select(f => Person(f, sub, file)).ToArray()),
                        ["summary"] = new JObject { ["total_count"] = file.friends.Count },
                    };
            }
            return o;
        }

        static List<string> SplitTop(string s)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= s.Length; i++)
            {
                if (i == s.Length || (s[i] == ',' && depth == 0))
                {
                    if (i > start) parts.Add(s.Substring(start, i - start).Trim());
                    start = i + 1;
                }
                else if (s[i] == '(') depth++;
                else if (s[i] == ')') depth--;
            }
            return parts;
        }

        static int Close(string s, int open)
        {
            int depth = 0;
            for (int i = open; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')' && --depth == 0) return i;
            }
            throw new FormatException("Unbalanced fields: " + s);
        }

        static void Later(Action a, float seconds = 0)
        {
            lock (pending) pending.Add(new KeyValuePair<float, Action>(Time.realtimeSinceStartup + seconds, a));
            if (pump == null || !pump)
            {
                var go = new GameObject("FacebookStandIn");
                UnityEngine.Object.DontDestroyOnLoad(go);
                pump = go.AddComponent<Pump>();
            }
        }

        internal static void RunPending()
        {
            Action[] now;
            float time = Time.realtimeSinceStartup;
            lock (pending)
            {
                now = pending.Where(p => p.Key <= time).Select(p => p.Value).ToArray();
                pending.RemoveAll(p => p.Key <= time);
            }
            foreach (Action a in now)
            {
                try { a(); }
                catch (Exception ex) { Debug.LogError(ex.ToString()); }
            }
        }

        /// <summary>Runs the callbacks that are due: those queued before this frame, and round trips that have ended.</summary>
        sealed class Pump : MonoBehaviour
        {
            void Update() { RunPending(); }
            void OnDestroy() { if (pump == this) pump = null; }
        }
    }

    class FBPerson
    {
        public string id;
        public string name;
    }

    class FBRequest
    {
        public string id;
        public FBPerson from;
        public FBPerson to;
        public string message;
        public string data;
        public string title;
        public string created_time;
    }

    class FBData
    {
        public List<FBPerson> friends = new List<FBPerson>();
        public List<FBRequest> requests = new List<FBRequest>();
        public string session;

        static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("FB_DATA") ?? Path.Combine(Application.persistentDataPath, "facebook.json"); }
        }

        public static FBData Load()
        {
            if (File.Exists(FilePath))
            {
                FBData read = JsonConvert.DeserializeObject<FBData>(File.ReadAllText(FilePath)) ?? new FBData();
                read.friends = read.friends ?? new List<FBPerson>();
                read.requests = read.requests ?? new List<FBRequest>();
                return read;
            }
            var made = new FBData();
            made.friends.Add(new FBPerson { id = "1002", name = "Ada Friend" });
            made.friends.Add(new FBPerson { id = "1003", name = "Ben Friend" });
            made.Save();
            return made;
        }

        public void Save()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
