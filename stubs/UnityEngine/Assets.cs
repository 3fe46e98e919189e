// Stand-in for the game engine's assets and Resources: files under the program's Resources
// folder, found without regard to case; .txt/.json/.bytes give a TextAsset, .png a Texture2D of
// the file's real size, .wav an AudioClip. A missing asset gives null, as in the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public enum TextureFormat { ARGB32 = 5 }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        /// <summary>
        /// Empty here; in Unity, Apply uploads the pixels set by SetPixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>Reads the size from a PNG header; a placeholder image is blank, so the pixels stay clear.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only the PNG signature passes here, so JPG data, which Unity's LoadImage also
            // decodes, gives false.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') { return false; }
            int Read(int at) => (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
            Resize(Read(16), Read(20));
            return true;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always a new shader here, even for an unknown name, where Unity returns null.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; }
        /// <summary>
        /// Both setters ignore their arguments here; in Unity, SetTexture with "_MainTex" also
        /// changes mainTexture.
        /// </summary>
        public void SetTexture(string propertyName, Texture value) { }
        public void SetFloat(string propertyName, float value) { }
    }

    public class Font : Object
    {
        public int fontSize = 16;
        public Material material { get; set; } = new Material(Shader.Find("GUI/Text Shader"));
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        internal byte[] data;
        public string text { get; }
        public byte[] bytes => data ?? System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Records what it plays so the host can print it.</summary>
    public class AudioSource : Behaviour
    {
        public static event Action<AudioSource> Played;
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; Played?.Invoke(this); }
        public void Stop() { isPlaying = false; }
    }

    public static class Resources
    {
        static Dictionary<string, string> index;

        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        static Dictionary<string, string> Index()
        {
            if (index == null)
            {
                index = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (Directory.Exists(Root))
                {
                    foreach (var file in Directory.GetFiles(Root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        var rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
                        var key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                        index.TryAdd(key, file);
                    }
                }
            }
            return index;
        }

        public static Object Load(string path)
        {
            if (path == null || !Index().TryGetValue(path, out var file)) { return null; }
            Object asset;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png":
                    var tex = new Texture2D(1, 1);
                    tex.LoadImage(File.ReadAllBytes(file));
                    asset = tex;
                    break;
                case ".wav":
                    asset = new AudioClip();
                    break;
                case ".bytes":
                    asset = new TextAsset("") { data = File.ReadAllBytes(file) };
                    break;
                default:
                    asset = new TextAsset(File.ReadAllText(file));
                    break;
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            asset.resourcePath = path;
            return asset;
        }

        /// <summary>
        /// Gives null here; Unity returns an AsyncOperation the caller can wait on.
        /// </summary>
        public static object UnloadUnusedAssets() => null;
    }
}
