// Stand-in for the game engine's assets and Resources (UnityEngine). Resources.Load reads the folder
// "Resources" beside the program (src/Resources copied to the output): text → TextAsset, png/jpg → Texture2D
// or Sprite, wav → AudioClip, .mat → Material, .prefab → a placeholder GameObject built from a small text
// description of named objects and their components (see Prefab below). No pixels are drawn or decoded:
// images keep their bytes and size only, and an encoded image is a blank PNG of the asked size.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; } = "";
        public byte[] bytes { get; internal set; } = new byte[0];
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        public override string ToString() => text;
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
        public int anisoLevel;
    }

    public class Texture2D : Texture
    {
        internal byte[] data;
        public TextureFormat format;
        /// <summary>
        /// Each access builds a new 4x4 texture with no pixel data, so even blackTexture reads
        /// white through GetPixel; Unity returns a shared built-in texture of the named colour.
        /// </summary>
        public static Texture2D whiteTexture => new Texture2D(4, 4);
        public static Texture2D blackTexture => new Texture2D(4, 4);
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; }

        /// Keeps the image's bytes and reads its size from the PNG or JPEG header; false for other data.
        public bool LoadImage(byte[] bytes)
        {
            if (!ImageSize(bytes, out int w, out int h)) { width = 8; height = 8; return false; }
            data = bytes; width = w; height = h;
            return true;
        }
        /// <summary>
        /// ReadPixels and SetPixel store nothing and GetPixel always gives white, where Unity keeps
        /// and returns the actual pixels.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public void Apply(bool mip) { }
        public void SetPixel(int x, int y, Color c) { }
        public Color GetPixel(int x, int y) => Color.white;
        public void Resize(int w, int h) { width = w; height = h; }
        /// <summary>
        /// Both encoders give a black PNG of the texture's size, so EncodeToJPG yields PNG bytes
        /// too; Unity encodes the texture's pixels, as JPEG for EncodeToJPG.
        /// </summary>
        public byte[] EncodeToPNG() => BlankPng(width, height);
        public byte[] EncodeToJPG() => BlankPng(width, height);

        internal static bool ImageSize(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (b == null || b.Length < 24) return false;
            if (b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return true;
            }
            if (b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < b.Length)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    byte m = b[i + 1];
                    int len = (b[i + 2] << 8) | b[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = (b[i + 5] << 8) | b[i + 6];
                        w = (b[i + 7] << 8) | b[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }

        /// A valid PNG of the given size, every pixel black.
        public static byte[] BlankPng(int w, int h)
        {
            w = Math.Max(1, w); h = Math.Max(1, h);
            var raw = new byte[(w * 3 + 1) * h];
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) zs.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            WriteInt(ihdr, 0, w); WriteInt(ihdr, 4, h);
            ihdr[8] = 8; ihdr[9] = 2;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void WriteInt(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4]; WriteInt(len, 0, data.Length); s.Write(len);
            byte[] td = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(td);
            uint crc = 0xFFFFFFFF;
            foreach (byte x in td)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var c = new byte[4]; WriteInt(c, 0, (int)~crc); s.Write(c);
        }
    }

    public class Cubemap : Texture { }
    public class RenderTexture : Texture
    {
        public RenderTexture(int w, int h, int depth) { width = w; height = h; }
        public static RenderTexture active;
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public Vector2 pivot { get; internal set; }
        public static Sprite Create(Texture2D tex, Rect rect, Vector2 pivot) => new Sprite { texture = tex, rect = rect, pivot = pivot, name = tex?.name };
        /// <summary>
        /// The pixels-per-unit argument is ignored here, whereas Unity uses it to size the sprite
        /// in world units.
        /// </summary>
        public static Sprite Create(Texture2D tex, Rect rect, Vector2 pivot, float ppu) => Create(tex, rect, pivot);
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here; Unity returns null for a shader it can't find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source) { shader = source.shader; props = new Dictionary<string, object>(source.props); name = source.name; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public int renderQueue;
        public void SetColor(string n, Color c) => props[n] = c;
        public Color GetColor(string n) => props.TryGetValue(n, out object v) && v is Color c ? c : Color.white;
        public void SetFloat(string n, float f) => props[n] = f;
        public float GetFloat(string n) => props.TryGetValue(n, out object v) && v is float f ? f : 0f;
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Texture GetTexture(string n) => props.TryGetValue(n, out object v) ? v as Texture : null;
        public void SetVector(string n, Vector4 v) => props[n] = v;
        /// <summary>
        /// Always true here; Unity answers whether the material's shader declares the property.
        /// </summary>
        public bool HasProperty(string n) => true;
        /// <summary>
        /// The property name is ignored, so an offset for any texture moves the main texture's
        /// offset; Unity sets the offset of the named texture only.
        /// </summary>
        public void SetTextureOffset(string n, Vector2 o) => mainTextureOffset = o;
        internal override Object CloneAsset() => new Material(this);
    }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f, staticFriction = 0.6f, bounciness;
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get; internal set; }
        public int frequency { get; internal set; } = 44100;
        public int channels { get; internal set; } = 1;
        public bool isReadyToPlay => true;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;

        internal static AudioClip FromWav(byte[] b, string name)
        {
            var clip = new AudioClip { name = name };
            if (b.Length >= 44 && b[0] == 'R' && b[1] == 'I' && b[2] == 'F' && b[3] == 'F')
            {
                clip.channels = Math.Max(1, (int)BitConverter.ToInt16(b, 22));
                clip.frequency = Math.Max(1, BitConverter.ToInt32(b, 24));
                int bits = Math.Max(8, (int)BitConverter.ToInt16(b, 34));
                clip.samples = (b.Length - 44) / (bits / 8) / clip.channels;
                clip.length = (float)clip.samples / clip.frequency;
            }
            return clip;
        }
    }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public class AssetBundle : Object
    {
        internal readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public Object mainAsset { get; internal set; }
        public Object LoadAsset(string name, Type type) => assets.TryGetValue(name, out Object o) && type.IsInstanceOfType(o) ? o : null;
        public Object LoadAsset(string name) => assets.TryGetValue(name, out Object o) ? o : null;
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        /// <summary>
        /// Does nothing here; Unity frees the bundle, and with true also the assets loaded from it.
        /// </summary>
        public void Unload(bool all) { }
    }

    public static class Resources
    {
        /// The folder Resources.Load reads; beside the program unless set.
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExt = { ".txt", ".bytes", ".csv", ".json", ".xml", ".ac", "" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };
        static readonly string[] soundExt = { ".wav", ".ogg", ".mp3" };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            lock (cache)
            {
                string key = path + "|" + type.FullName;
                if (cache.TryGetValue(key, out Object hit) && hit) return hit;
                Object o = LoadFile(path, type);
                if (o != null) cache[key] = o;
                return o;
            }
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Select(f => Path.GetFileNameWithoutExtension(f)).Distinct()
                .Select(n => Load<T>(path + "/" + n)).Where(o => o != null).ToArray();
        }
        /// <summary>
        /// Does nothing here; Unity frees assets that are no longer referenced.
        /// </summary>
        public static void UnloadUnusedAssets() { }
        internal static void ClearCache() { lock (cache) cache.Clear(); }

        static string Find(string path, IEnumerable<string> exts)
        {
            foreach (string e in exts)
            {
                string f = Path.Combine(root, path + e);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        static Object LoadFile(string path, Type type)
        {
            string name = Path.GetFileName(path);
            bool any = type == typeof(Object);
            string f;
            if ((any || typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type)) && (f = Find(path, new[] { ".prefab" })) != null)
            {
                GameObject go = Prefab.Build(File.ReadAllLines(f), name);
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
            }
            if ((any || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite)) && (f = Find(path, imageExt)) != null)
            {
                var tex = new Texture2D(8, 8) { name = name };
                tex.LoadImage(File.ReadAllBytes(f));
                if (type == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                return tex;
            }
            if (type == typeof(Sprite) && (f = Find(path, new[] { ".sprite" })) != null)
            {
                var tex = new Texture2D(8, 8) { name = name };
                return Sprite.Create(tex, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
            }
            // Ogg and mp3 files also go through FromWav; lacking a RIFF header they give a clip of
            // zero samples and zero length, where Unity decodes them.
            if ((any || type == typeof(AudioClip)) && (f = Find(path, soundExt)) != null)
                return AudioClip.FromWav(File.ReadAllBytes(f), name);
            // A loaded material gets only a shader, named by the file's text; no colours, textures
            // or values come with it, unlike a Unity material asset.
            if ((any || type == typeof(Material)) && (f = Find(path, new[] { ".mat" })) != null)
                return new Material(Shader.Find(File.ReadAllText(f).Trim())) { name = name };
            if ((any || type == typeof(PhysicMaterial)) && (f = Find(path, new[] { ".physicMaterial" })) != null)
                return new PhysicMaterial { name = name };
            if ((any || type == typeof(Cubemap)) && (f = Find(path, new[] { ".cubemap" })) != null)
                return new Cubemap { name = name };
            if ((any || type == typeof(TextAsset)) && (f = Find(path, textExt)) != null && !Directory.Exists(f))
            {
                byte[] b = File.ReadAllBytes(f);
                return new TextAsset { name = name, bytes = b, text = System.Text.Encoding.UTF8.GetString(b) };
            }
            return null;
        }
    }

    /// <summary>
    /// A placeholder prefab: a text file, one object a line, its depth by two spaces of indentation:
    /// <code>name | Component Component{field=value;field=value} | pos=x,y,z rot=x,y,z scale=x,y,z layer=n tag=t active=false</code>
    /// Component names are class names; a field's value is a number, true/false, x,y[,z[,w]], an enum's name,
    /// @path (an object of the prefab by its path of names below the root; @path:Type for its component),
    /// res:path (a resource), or text; a Mesh's value x,y,z is a box mesh of that size (placeholder art). A value
    /// of several elements for an array field is split by spaces.
    /// Lines starting with # are comments.
    /// </summary>
    public static class Prefab
    {
        public static GameObject Build(string[] lines, string name)
        {
            EngineHost.buildingAsset++;
            try
            {
                var stack = new List<(int depth, GameObject go)>();
                GameObject root = null;
                var pending = new List<(Component c, string field, string value)>();
                foreach (string raw in lines)
                {
                    if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#")) continue;
                    int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
                    string[] parts = raw.Trim().Split('|');
                    var go = new GameObject(parts[0].Trim());
                    while (stack.Count > 0 && stack[stack.Count - 1].depth >= depth) stack.RemoveAt(stack.Count - 1);
                    if (stack.Count > 0) go.transform.SetParent(stack[stack.Count - 1].go.transform, false);
                    else if (root == null) root = go;
                    stack.Add((depth, go));
                    if (parts.Length > 1) AddComponents(go, parts[1], pending);
                    if (parts.Length > 2) ApplySettings(go, parts[2]);
                }
                if (root == null) root = new GameObject(name);
                root.name = name;
                foreach (var p in pending) SetMember(p.c, p.field, p.value, root);
                return root;
            }
            finally { EngineHost.buildingAsset--; }
        }

        static void AddComponents(GameObject go, string spec, List<(Component, string, string)> pending)
        {
            int i = 0;
            while (i < spec.Length)
            {
                while (i < spec.Length && spec[i] == ' ') i++;
                int start = i;
                while (i < spec.Length && spec[i] != ' ' && spec[i] != '{') i++;
                string typeName = spec.Substring(start, i - start);
                string body = null;
                if (i < spec.Length && spec[i] == '{')
                {
                    int close = spec.IndexOf('}', i);
                    body = spec.Substring(i + 1, close - i - 1);
                    i = close + 1;
                }
                if (typeName.Length == 0) continue;
                Type t = EngineHost.FindType(typeName) ?? EngineHost.FindType("UnityEngine." + typeName) ?? EngineHost.FindType("UnityEngine.UI." + typeName);
                if (t == null) { Debug.LogWarning("Prefab: no component type " + typeName); continue; }
                Component c = go.GetComponent(t) is Component existing && (t == typeof(Transform) || t == typeof(RectTransform)) ? existing : go.AddComponent(t);
                if (body == null) continue;
                foreach (string assign in body.Split(';'))
                {
                    int eq = assign.IndexOf('=');
                    if (eq > 0) pending.Add((c, assign.Substring(0, eq).Trim(), assign.Substring(eq + 1).Trim()));
                }
            }
        }

        static void ApplySettings(GameObject go, string spec)
        {
            foreach (string s in spec.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = s.IndexOf('=');
                if (eq < 0) continue;
                string k = s.Substring(0, eq), v = s.Substring(eq + 1);
                switch (k)
                {
                    case "pos": go.transform.localPosition = (Vector3)Parse(typeof(Vector3), v, go); break;
                    case "rot": go.transform.localRotation = Quaternion.Euler((Vector3)Parse(typeof(Vector3), v, go)); break;
                    case "scale": go.transform.localScale = (Vector3)Parse(typeof(Vector3), v, go); break;
                    case "layer": go.layer = int.Parse(v); break;
                    case "tag": go.tag = v; break;
                    case "active": go.SetActive(bool.Parse(v)); break;
                }
            }
        }

        static void SetMember(Component c, string member, string value, GameObject root)
        {
            const BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, bf | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(c, Parse(f.FieldType, value, root)); return; }
                PropertyInfo p = t.GetProperty(member, bf | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(c, Parse(p.PropertyType, value, root)); return; }
            }
            Debug.LogWarning("Prefab: " + c.GetType().Name + " has no member " + member);
        }

        static object Parse(Type t, string v, GameObject root)
        {
            var inv = CultureInfo.InvariantCulture;
            if (t.IsArray)
            {
                string[] items = v.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Array a = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(Parse(t.GetElementType(), items[i], root), i);
                return a;
            }
            if (t == typeof(string)) return v;
            if (t == typeof(float)) return float.Parse(v, inv);
            if (t == typeof(double)) return double.Parse(v, inv);
            if (t == typeof(int)) return int.Parse(v, inv);
            if (t == typeof(bool)) return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (t.IsEnum) return Enum.Parse(t, v, true);
            if (t == typeof(Mesh))
            {
                Vector3 size = (Vector3)Parse(typeof(Vector3), v, root);
                Mesh box = Mesh.Primitive(PrimitiveType.Cube);
                box.vertices = box.vertices.Select(p => Vector3.Scale(p, size)).ToArray();
                return box;
            }
            float[] n = t.IsValueType ? v.Split(',').Select(x => float.Parse(x, inv)).ToArray() : null;
            if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (t == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            if (t == typeof(Vector4)) return new Vector4(n[0], n[1], n[2], n.Length > 3 ? n[3] : 0);
            if (t == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
            if (t == typeof(Quaternion)) return Quaternion.Euler(n[0], n[1], n[2]);
            if (v.StartsWith("res:")) return Resources.Load(v.Substring(4), t == typeof(Object) ? typeof(Object) : t);
            if (v.StartsWith("@"))
            {
                string path = v.Substring(1), comp = null;
                int colon = path.IndexOf(':');
                if (colon >= 0) { comp = path.Substring(colon + 1); path = path.Substring(0, colon); }
                Transform tr = path.Length == 0 ? root.transform : root.transform.Find(path);
                if (tr == null) return null;
                if (comp != null) return tr.gameObject.GetComponent(comp);
                if (t == typeof(GameObject) || t == typeof(Object)) return tr.gameObject;
                return t == typeof(Transform) ? tr : tr.gameObject.GetComponent(t);
            }
            throw new FormatException("Prefab: can't read '" + v + "' as " + t.Name);
        }
    }
}
