// Stand-in for UnityEngine's Resources and asset classes (Unity engine is not available here): files under
// Engine.ResourcesRoot (Unity's Assets/Resources). A .prefab file gives a prefab GameObject (see
// Engine.Objects.cs), sound and image files give blank AudioClip / Texture2D assets, any other file a TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static partial class Engine
    {
        static string resourcesRoot;
        public static string ResourcesRoot
        {
            get { return resourcesRoot ?? (resourcesRoot = Environment.GetEnvironmentVariable("GAME_RESOURCES") ?? FindRoot()); }
            set { resourcesRoot = value; Resources.Clear(); }
        }

        static string FindRoot()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    var r = Path.Combine(d.FullName, "Resources");
                    if (Directory.Exists(r) && File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return r;
                }
            return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, string> files = new Dictionary<string, string>();
        internal static void Clear() { cache.Clear(); files.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!files.TryGetValue(path, out var file)) files[path] = file = FindFile(path);
            return file == null ? null : LoadFile(file, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Engine.ResourcesRoot, path);
            // A path naming a single file gives an empty array here, since only a folder is
            // listed; Unity returns that asset.
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, typeof(T)) as T).Where(a => a != null).ToArray();
        }

        // Nothing is held beyond the loaded assets themselves, so there is nothing to unload.
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }

        static string FindFile(string path)
        {
            var full = Path.Combine(Engine.ResourcesRoot, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (name == "" || !Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).ToList();
            foreach (var cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                // A name given with its extension also matches here, while Unity expects the
                // extension to be left out.
                var hit = files.FirstOrDefault(f => f.EndsWith(".prefab") && string.Equals(Path.GetFileNameWithoutExtension(f), name, cmp))
                    ?? files.FirstOrDefault(f => string.Equals(Path.GetFileName(f), name, cmp) || string.Equals(Path.GetFileNameWithoutExtension(f), name, cmp));
                if (hit != null) return hit;
            }
            return null;
        }

        static Object LoadFile(string file, Type type)
        {
            bool prefab = file.EndsWith(".prefab");
            var key = (file, prefab ? typeof(GameObject) : type);
            if (!cache.TryGetValue(key, out var o) || !o) cache[key] = o = prefab ? Engine.LoadPrefab(file) : Make(file, type);
            if (!prefab || type.IsAssignableFrom(typeof(GameObject))) return o;
            return typeof(Component).IsAssignableFrom(type) ? ((GameObject)o).GetComponent(type) : null;
        }

        static Object Make(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
            Type made = type;
            if (type == typeof(Object))
                made = ext == ".wav" || ext == ".mp3" || ext == ".ogg" ? typeof(AudioClip)
                    : ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".tga" ? typeof(Texture2D)
                    : ext == ".mat" ? typeof(Material) : typeof(TextAsset);
            // Any file becomes a TextAsset of its raw bytes when TextAsset is asked for, an image
            // included; Unity gives a TextAsset only for files it imports as text.
            if (made == typeof(TextAsset)) return new TextAsset(File.ReadAllBytes(file)) { name = name };
            if (made == typeof(Texture)) made = typeof(Texture2D);
            if (made == typeof(Sprite) || made == typeof(Texture2D) || made == typeof(AudioClip) || made == typeof(Material) || made == typeof(Shader))
            {
                // Assets are made blank without reading the file: a Texture2D has width and height
                // 0, an AudioClip has length 0 and a Sprite has no texture, while Unity decodes
                // the file's content.
                var a = (Object)Activator.CreateInstance(made, true);
                a.name = name;
                return a;
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes { get { return data; } }
        public string text { get { using (var r = new StreamReader(new MemoryStream(data), Encoding.UTF8, true)) return r.ReadToEnd(); } }
        public override string ToString() { return text; }
    }

    public class Sprite : Object { public Texture2D texture; public Rect rect; }
    public class AudioClip : Object { public float length; }
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            // An unknown name still gives a shader, cached per name; Unity returns null for a
            // shader it can't find.
            if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Color color = new Color(1f, 1f, 1f, 1f);
        public Shader shader;
        public Texture mainTexture;
        public int renderQueue = 2000;
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; color = source.color; shader = source.shader; mainTexture = source.mainTexture; renderQueue = source.renderQueue; foreach (var kv in source.offsets) offsets[kv.Key] = kv.Value; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out var v) ? v : new Vector2(0f, 0f); }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object { public int width, height; }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        /// <summary>
        /// The texture keeps no pixels, so Apply, Compress and ReadPixels do nothing; in Unity
        /// ReadPixels copies from the active render target and Apply uploads the pixels.
        /// </summary>
        public void Apply() { }
        public void Compress(bool highQuality) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }

        // A PNG of the texture's pixels: there is no renderer, so they are all black.
        public byte[] EncodeToPNG()
        {
            int w = Math.Max(width, 1), h = Math.Max(height, 1);
            var raw = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Fastest, true))
                for (int y = 0; y < h; y++) z.Write(new byte[1 + w * 3], 0, 1 + w * 3);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", BigEndian(w).Concat(BigEndian(h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian(data.Length), 0, 4);
            s.Write(body, 0, body.Length);
            s.Write(BigEndian((int)~crc), 0, 4);
        }
    }
}
