// Stand-in for the Unity engine (UnityEngine): assets (TextAsset, textures, sprites, materials, shaders, meshes, asset bundles). Nothing is drawn; pixels and values are kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        public TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public partial class Texture : Object
    {
        internal int w = 1, h = 1;
        internal Color[] px = new Color[1];
        public int width => w;
        public int height => h;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        internal void Alloc(int width, int height) { w = width; h = height; px = new Color[Math.Max(0, w * h)]; }
    }

    public partial class Texture2D : Texture
    {
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public Texture2D() { }
        public Texture2D(int width, int height) { Alloc(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Alloc(width, height); this.format = format; }

        void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) px[y * w + x] = c; }
        /// <summary>
        /// Apply does nothing here, unlike Unity, where it uploads the changed pixels to the GPU;
        /// pixels set on this texture are already what EncodeToPNG and ReadPixels see.
        /// </summary>
        public void Apply() { }

        // Copies a rectangle of RenderTexture.active (nothing is drawn: its pixels are what was last cleared into it).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            Texture src = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    // When there is no active render texture, or a source pixel lies past its
                    // width or height, this stub writes black for that pixel instead of reading
                    // from a GPU target as Unity does.
                    Color c = src != null && sx < src.w && sy < src.h ? src.px[sy * src.w + sx] : Color.black;
                    SetPixel(destX + i, destY + j, c);
                }
        }

        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            int bpp = alpha ? 4 : 3;
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[y * w + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); if (alpha) raw.WriteByte(c.a);
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, w); BE(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Decodes a PNG (8-bit grey/RGB/grey+alpha/RGBA, not interlaced) and resizes to it; anything else is refused.
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also reads JPG files and 16-bit or interlaced PNGs; this stub
            // returns false for those, and every refusal returns before Alloc, so the texture
            // keeps its old size and pixels.
            if (data == null || data.Length < 33 || data[0] != 137 || data[1] != 80) return false;
            int pos = 8, iw = 0, ih = 0, ct = 0, depth = 0, inter = 0;
            var idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int len = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                if (type == "IHDR") { iw = RBE(data, pos + 8); ih = RBE(data, pos + 12); depth = data[pos + 16]; ct = data[pos + 17]; inter = data[pos + 20]; }
                else if (type == "IDAT") idat.Write(data, pos + 8, len);
                else if (type == "IEND") break;
                pos += len + 12;
            }
            int ch = ct == 0 ? 1 : ct == 2 ? 3 : ct == 4 ? 2 : ct == 6 ? 4 : 0;
            if (ch == 0 || depth != 8 || inter != 0 || iw <= 0 || ih <= 0) return false;
            var raw = new MemoryStream();
            idat.Position = 0;
            using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
            byte[] r = raw.ToArray();
            int stride = iw * ch;
            if (r.Length < (stride + 1) * ih) return false;
            var prev = new byte[stride];
            var cur = new byte[stride];
            Alloc(iw, ih);
            for (int y = 0; y < ih; y++)
            {
                int f = r[y * (stride + 1)];
                Array.Copy(r, y * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= ch ? cur[i - ch] : 0, b = prev[i], c = i >= ch ? prev[i - ch] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int add = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                    cur[i] = (byte)(cur[i] + add);
                }
                for (int x = 0; x < iw; x++)
                {
                    int o = x * ch;
                    byte R = cur[o], G = ch >= 3 ? cur[o + 1] : R, B = ch >= 3 ? cur[o + 2] : R;
                    byte A = ch == 4 ? cur[o + 3] : ch == 2 ? cur[o + 1] : (byte)255;
                    px[(ih - 1 - y) * iw + x] = new Color32(R, G, B, A);
                }
                (prev, cur) = (cur, prev);
            }
            return true;
        }

        static int RBE(byte[] d, int o) => (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];
        static void BE(byte[] d, int o, int v) { d[o] = (byte)(v >> 24); d[o + 1] = (byte)(v >> 16); d[o + 2] = (byte)(v >> 8); d[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] body)
        {
            var lenb = new byte[4]; BE(lenb, 0, body.Length); s.Write(lenb);
            var tb = Encoding.ASCII.GetBytes(type); s.Write(tb); s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte[] part in new[] { tb, body })
                foreach (byte v in part) { crc ^= v; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1; }
            var cb = new byte[4]; BE(cb, 0, (int)~crc); s.Write(cb);
        }
    }

    public partial class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { Alloc(width, height); this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public bool Create() => true;
        /// <summary>
        /// This stub makes a new texture on every call and ignores ReleaseTemporary, whereas Unity
        /// keeps a pool of temporary textures and may return one that was released earlier.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format) => new RenderTexture(width, height, depth, format);
        public static void ReleaseTemporary(RenderTexture temp) { }
        internal void Clear(Color c) { for (int i = 0; i < px.Length; i++) px[i] = c; }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Sprite() { texture = new Texture2D(); }
        // A sprite over a rectangle of the texture (pixels are not cut out: nothing is drawn).
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture?.name };
    }

    public partial class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
        public Shader() { }
        // Shaders are not compiled here: every name answers with one blank shader of that name.
        public static Shader Find(string name)
        {
            // Unity's Shader.Find gives null for a name that matches no shader; this stub never
            // returns null for a name, and repeated calls with the same name give the same object.
            if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader { name = name };
            return s;
        }
        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
        public static void SetGlobalColor(string name, Color value) => globals[name] = value;
    }

    public partial class Material : Object
    {
        Dictionary<string, object> p;
        Material pOwner;
        // Each copy (new Material(src) or Instantiate) gets its own property values on first use.
        Dictionary<string, object> props { get { if (pOwner != this) { p = p == null ? new Dictionary<string, object>() : new Dictionary<string, object>(p); pOwner = this; } return p; } }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        // A blank material, as loaded for a material the repo doesn't hold: a blank shader and texture.
        public Material() { shader = new Shader(); mainTexture = new Texture2D(); }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; shader = source.shader; renderQueue = source.renderQueue; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        T Get<T>(string n, T dflt) => props.TryGetValue(n, out var v) && v is T t ? t : dflt;
        public void SetFloat(string name, float value) => props[name] = value;
        public void SetColor(string name, Color value) => props[name] = value;
        public void SetVector(string name, Vector4 value) => props[name] = value;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out var v) ? (v is Vector4 q ? (Color)q : v is Color c ? c : Color.white) : Color.white;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
    }

    public partial class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Color[] cols = new Color[0];
        Vector2[] uvs = new Vector2[0];
        int[] tris = new int[0];
        static T[] C<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
        // Arrays go in and out as copies.
        public Vector3[] vertices { get => C(verts); set => verts = C(value); }
        public Vector3[] normals { get => C(norms); set => norms = C(value); }
        public Color[] colors { get => C(cols); set => cols = C(value); }
        public Vector2[] uv { get => C(uvs); set => uvs = C(value); }
        public int[] triangles { get => C(tris); set => tris = C(value); }
        public void MarkDynamic() { }
        public void Clear() { verts = norms = new Vector3[0]; cols = new Color[0]; uvs = new Vector2[0]; tris = new int[0]; }
    }

    // No asset bundles are built here (WWW.assetBundle gives none), so a bundle holds no assets.
    public partial class AssetBundle : Object
    {
        public bool Contains(string name) => false;
        public Object LoadAsset(string name) => null;
    }
}
