// Stand-in for Unity's asset types: Texture2D keeps its pixels and reads and writes PNG/JPG for
// real (StbImageSharp); Sprite, AudioClip, Material, Font, TextAsset and the rest are plain holders.
// Resources.Load reads src/Resources and gives a blank placeholder for art and sound without a file.
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14, ETC2_RGBA8 = 47 }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color32[width * height];
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height, format, mipChain) { }

        public static Texture2D whiteTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 255, 255), 16).ToArray()); return t; } }
        public static Texture2D blackTexture => new Texture2D(4, 4);

        /// <summary>
        /// A coordinate out of range is always clamped to the edge in this stub, unlike Unity,
        /// which clamps or repeats it according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public Color[] GetPixels() => pixels.Select(p => (Color)p).ToArray();
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels(Color[] colors) { for (int i = 0; i < pixels.Length && i < colors.Length; i++) pixels[i] = colors[i]; }
        public void SetPixels32(Color32[] colors) { for (int i = 0; i < pixels.Length && i < colors.Length; i++) pixels[i] = colors[i]; }
        /// <summary>
        /// Apply does nothing here, because the pixel array is the only copy of the texture; in
        /// Unity it uploads the pixels to the GPU, and makeNoLongerReadable then makes them
        /// unreadable, which this stub never does.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; return true; }
        /// <summary>
        /// Compress leaves the pixels and format unchanged in this stub, unlike Unity, which
        /// converts the texture to a compressed format.
        /// </summary>
        public void Compress(bool highQuality) { }
        /// <summary>
        /// The bytes are always four per pixel in r, g, b, a order, whatever format says, unlike
        /// Unity, which returns the data in the texture's own format.
        /// </summary>
        public byte[] GetRawTextureData() => pixels.SelectMany(p => new[] { p.r, p.g, p.b, p.a }).ToArray();

        /// <summary>Decodes PNG or JPG bytes into the texture (rows bottom-up, as Unity keeps them).</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);

        /// <summary>
        /// markNonReadable is ignored here, and the ImageConversion extension below drops it as
        /// well; in Unity, true makes the pixels unreadable after the upload.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { Resize(8, 8); return false; }
            width = img.Width; height = img.Height;
            pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            return true;
        }

        /// <summary>
        /// Four bytes per pixel are read whatever the format, and data that is too short fills only
        /// as many pixels as it covers; Unity throws when the data does not match the texture's
        /// size and format.
        /// </summary>
        public void LoadRawTextureData(byte[] data)
        {
            for (int i = 0; i < pixels.Length && i * 4 + 3 < data.Length; i++) pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }

        byte[] TopDownRGBA()
        {
            byte[] raw = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 p = pixels[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    raw[i] = p.r; raw[i + 1] = p.g; raw[i + 2] = p.b; raw[i + 3] = p.a;
                }
            return raw;
        }

        public byte[] EncodeToPNG()
        {
            using MemoryStream ms = new MemoryStream();
            new ImageWriter().WritePng(TopDownRGBA(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);

        public byte[] EncodeToJPG(int quality)
        {
            using MemoryStream ms = new MemoryStream();
            new ImageWriter().WriteJpg(TopDownRGBA(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) => tex.LoadImage(data);
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.EncodeToPNG();
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        /// <summary>
        /// The bounds are always centred on the origin in this stub, unlike Unity, where the pivot
        /// moves the centre of a sprite's bounds.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        public Sprite() { texture = new Texture2D(1, 1); rect = new Rect(0, 0, 1, 1); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) =>
            Create(texture, rect, pivot, pixelsPerUnit);
    }

    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        public string text { get; internal set; } = "";
        public byte[] bytes { get; internal set; } = new byte[0];
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int samples { get; set; }
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 1;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / Math.Max(1, frequency) };
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, whose Shader.Find returns null
        /// for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> props = new System.Collections.Generic.Dictionary<string, object>();
        public Material() { }
        /// <summary>
        /// Only color, shader and mainTexture are copied, so values set through SetFloat, SetVector
        /// and the like are not; Unity's copy constructor copies every property of the source.
        /// </summary>
        public Material(Material source) { color = source.color; shader = source.shader; mainTexture = source.mainTexture; }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public int renderQueue { get; set; }
        public void SetColor(string name, Color value) { props[name] = value; if (name == "_Color") color = value; }
        public Color GetColor(string name) => props.TryGetValue(name, out object v) ? (Color)v : color;
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out object v) ? (float)v : 0f;
        public void SetInt(string name, int value) => props[name] = value;
        public void SetTexture(string name, Texture value) { props[name] = value; if (name == "_MainTex") mainTexture = value; }
        public Texture GetTexture(string name) => props.TryGetValue(name, out object v) ? (Texture)v : mainTexture;
        /// <summary>
        /// The property name is ignored here and only mainTextureOffset and mainTextureScale
        /// change, unlike Unity, which sets the offset or scale of the named texture property.
        /// </summary>
        public void SetTextureOffset(string name, Vector2 value) => mainTextureOffset = value;
        public void SetTextureScale(string name, Vector2 value) => mainTextureScale = value;
        public void SetVector(string name, Vector4 value) => props[name] = value;
        /// <summary>
        /// HasProperty is always true in this stub, unlike Unity, which checks whether the
        /// material's shader has the property.
        /// </summary>
        public bool HasProperty(string name) => true;
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
    }

    public class RuntimeAnimatorController : Object { }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class PhysicMaterial : Object { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public static class Resources
    {
        static string Root => Path.Combine(Application.SourceRoot, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            string stem = Path.GetFileName(path);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem) : null;
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null && IsText(file)))
            {
                if (file == null) return null;
                byte[] bytes = File.ReadAllBytes(file);
                return new TextAsset { name = stem, bytes = bytes, text = System.Text.Encoding.UTF8.GetString(bytes) };
            }
            // A GameObject load always gives a placeholder, even when no such prefab exists, and
            // art, sound, fonts and materials without a file give blank objects; Unity's
            // Resources.Load returns null for a path it cannot find.
            if (type == typeof(GameObject)) return PrefabPlaceholder(stem);
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite))
            {
                Texture2D tex = new Texture2D(1, 1) { name = stem };
                if (file != null) tex.LoadImage(File.ReadAllBytes(file));
                return type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
            }
            if (type == typeof(AudioClip)) return new AudioClip { name = stem };
            if (type == typeof(Font)) return new Font(stem);
            if (type == typeof(Material)) return new Material { name = stem };
            if (type == typeof(Object)) return Load(path, GuessType(path, file));
            return null;
        }

        /// <summary>An untyped load: the asset's type from its file, else from the folder the project keeps it in.</summary>
        static Type GuessType(string path, string file)
        {
            string ext = file != null ? Path.GetExtension(file).ToLowerInvariant() : "";
            string folder = path.Split('/')[0];
            if (ext == ".ttf" || ext == ".otf" || folder == "Font") return typeof(Font);
            if (ext == ".wav" || ext == ".mp3" || ext == ".ogg" || folder == "Audio" || folder == "BGM" || folder == "SFX") return typeof(AudioClip);
            if (ext == ".png" || ext == ".jpg") return typeof(Sprite);
            return typeof(GameObject);
        }

        static bool IsText(string f) => new[] { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".sql" }.Contains(Path.GetExtension(f));

        /// <summary>A prefab from Resources: an inactive placeholder object built from the host's prefab table.</summary>
        public static Func<string, GameObject> PrefabBuilder;

        static GameObject PrefabPlaceholder(string name)
        {
            GameObject g = null;
            Engine.Build(() =>
            {
                g = PrefabBuilder?.Invoke(name) ?? new GameObject(name);
                g.name = name;
                g.activeSelfFlag = false;
                g.isPrefab = true;
            });
            g.dontDestroyOnLoad = true;
            return g;
        }

        /// <summary>
        /// LoadAll always gives an empty array here, unlike Unity, which returns every asset of the
        /// type under the folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // The request is finished before it is returned, so the asset is ready at once, while
            // in Unity a ResourceRequest finishes over later frames.
            ResourceRequest r = new ResourceRequest { asset = Load<T>(path) };
            r.Finish();
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }

        public static void UnloadAsset(Object asset) { }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
