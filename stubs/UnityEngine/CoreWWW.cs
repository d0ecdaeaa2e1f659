// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm doing real HTTP in the background (game hosts and profile pictures sent to GAME_SERVER), file:// and plain paths read locally.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))); } }
        public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
    }

    public partial class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        static readonly string[] gameHosts = { "gameservice.example", "gameserver.example", "content.example", "graph.facebook.com" };
        static readonly List<Task> pending = new List<Task>();
        volatile bool done;
        byte[] data = new byte[0];
        string err;
        Texture2D tex;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            // A local file is read at once, before the constructor returns, so isDone is already
            // true, unlike Unity, which loads files in the background like web requests.
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || Path.IsPathRooted(url)) { ReadFile(url); return; }
            Task t = Task.Run(() => Send(Target(url), postData, headers));
            lock (pending) pending.Add(t);
        }

        /// <summary>The URL asked for, with the game's server hosts sent to GAME_SERVER (path and query kept).</summary>
        internal static string Target(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri u) || !gameHosts.Contains(u.Host.ToLowerInvariant())) return url;
            string server = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:5080";
            return server.TrimEnd('/') + u.PathAndQuery;
        }

        void ReadFile(string url)
        {
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
            try { data = File.ReadAllBytes(path); }
            catch (Exception e) { err = "Couldn't open file " + path + ": " + e.Message; }
            done = true;
        }

        async Task Send(string target, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                using var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                foreach (var h in headers ?? new Dictionary<string, string>())
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { if (req.Content != null) req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value); }
                    else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using HttpResponseMessage resp = await http.SendAsync(req);
                byte[] body = await resp.Content.ReadAsByteArrayAsync();
                if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                data = body;
            }
            catch (Exception e) { err = e.InnerException?.Message ?? e.Message; }
            finally { done = true; }
        }

        /// <summary>Waits for the requests in flight (Engine.WaitForWeb), so each answer is there by the next frame and runs repeat.</summary>
        internal static void Settle()
        {
            Task[] all;
            lock (pending) { all = pending.ToArray(); pending.Clear(); }
            Task.WaitAll(all, TimeSpan.FromSeconds(90));
        }

        public string url { get; }
        public bool isDone { get { return done; } }
        /// <summary>
        /// Jumps from 0 to 1 when the request ends, unlike Unity, which reports partial progress
        /// while data arrives.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public string error { get { return done ? err : null; } }
        public byte[] bytes { get { return done ? data : new byte[0]; } }
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        /// <summary>A blank texture (nothing is decoded).</summary>
        public Texture2D texture { get { return tex ?? (tex = new Texture2D(2, 2) { name = url }); } }
        /// <summary>No asset bundles are built here.</summary>
        public AssetBundle assetBundle { get { return null; } }
        /// <summary>
        /// Does nothing, so a request in flight keeps running until Settle waits for it, unlike
        /// Unity, where Dispose aborts the download.
        /// </summary>
        public void Dispose() { }
    }
}
