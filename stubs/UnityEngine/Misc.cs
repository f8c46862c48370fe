// Stand-in for the rest of the Unity engine the scripts touch: Debug, Application, Screen,
// PlayerPrefs (a file under persistentDataPath), JsonUtility (hands on to Newtonsoft.Json), Input
// (fed by the host), WWW (a real HTTP GET whose host a setting points at this machine), Texture2D
// (a blank screen encoded as a real PNG), AndroidJavaClass/Object (a device stand-in that logs each
// call), audio, particles, sprites, lines, text meshes and the camera (state only, no output).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Warnings and errors carry their level as a text prefix on the logged line, where Unity
        /// keeps the message text unchanged and marks the level separately.
        /// </summary>
        static void Write(string level, object m)
        {
            string line = level + (m?.ToString() ?? "Null");
            lock (Host.Log) Host.Log.Add(line);
            if (Host.Echo) Console.WriteLine(line);
        }
        public static void Log(object m) => Write("", m);
        public static void LogWarning(object m) => Write("Warning: ", m);
        public static void LogError(object m) => Write("Error: ", m);
    }

    public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static string companyName = "Galbeza";
        public static string productName = "DefendersOfShrine";
        public static string version = "4.2.3";
        public static string identifier = "com.example.shooter";
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>Folder for PlayerPrefs and saved files: the environment variable UNITY_PERSISTENT_DATA, else ./PersistentData.</summary>
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>The game's data folder: the program's own folder (its Plugins folder holds the native modules).</summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        public static void Quit() => Host.RequestQuit();
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        /// <summary>
        /// Preferences live in one JSON file under persistentDataPath rather than in the platform's
        /// own store, which Unity uses on Android through shared preferences.
        /// </summary>
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (System.IO.File.Exists(File))
                    foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)))
                        data[kv.Key] = kv.Value is long l ? (object)(int)l : kv.Value is double d ? (float)d : kv.Value;
                return data;
            }
        }
        internal static void Reload() { data = null; }
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) => Data.Remove(key);
        public static void DeleteAll() => Data.Clear();
        public static void SetInt(string key, int v) => Data[key] = v;
        public static int GetInt(string key, int def = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : def;
        public static void SetFloat(string key, float v) => Data[key] = v;
        public static float GetFloat(string key, float def = 0) => Data.TryGetValue(key, out var v) && v is float f ? f : def;
        public static void SetString(string key, string v) => Data[key] = v;
        public static string GetString(string key, string def = "") => Data.TryGetValue(key, out var v) && v is string s ? s : def;
        public static void Save() { if (data != null) System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(data)); }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json.TrimEnd('\0'));
        /// <summary>
        /// Json.NET writes public properties as well as public fields and handles dictionaries,
        /// while Unity's JsonUtility writes only public or [SerializeField] fields, so the text can
        /// differ.
        /// </summary>
        public static string ToJson(object o) => JsonConvert.SerializeObject(o);
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323 }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; internal set; }
        internal static void Press(KeyCode k) { down.Add(k); }
        internal static void EndFrame() { down.Clear(); }
        internal static void Reset() { down.Clear(); axes.Clear(); mousePosition = Vector3.zero; }
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static float GetAxis(string axis) => axes.TryGetValue(axis, out var v) ? v : 0f;
    }

    /// <summary>A real HTTP GET. The URL's host (and port) is replaced by the setting WWW_HOST
    /// (environment variable, default 127.0.0.1), so no request leaves this machine. The request is
    /// made when the object is created, so game time (which the host may run faster than real
    /// time) never overtakes it.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        public static string HostSetting => Environment.GetEnvironmentVariable("WWW_HOST") is string h && h.Length > 0 ? h : "127.0.0.1";
        public string url { get; }
        public string error { get; private set; }
        public string text { get; private set; } = "";
        public bool isDone => true;
        public override bool keepWaiting => false;

        public WWW(string url)
        {
            this.url = url;
            var u = new Uri(url);
            var target = new UriBuilder(u) { Host = HostSetting.Split(':')[0], Port = HostSetting.Contains(":") ? int.Parse(HostSetting.Split(':')[1]) : u.Port }.Uri;
            try
            {
                var response = client.GetAsync(target).GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode) error = ((int)response.StatusCode) + " " + response.ReasonPhrase;
                text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex) { error = ex.GetBaseException().Message; }
        }
        /// <summary>The request ends in the constructor here, so nothing is left to release.</summary>
        public void Dispose() { }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true) { this.width = width; this.height = height; }
        /// <summary>
        /// Copies nothing, unlike Unity, which reads the rendered screen area into the texture, so
        /// every PNG that EncodeToPNG makes is black.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>A real PNG of the texture's size; the screen is blank (black), as nothing is rendered.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            var row = new byte[1 + width * 3];
            for (int y = 0; y < height; y++) raw.Write(row, 0, row.Length);
            var z = new MemoryStream();
            using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true)) { raw.Position = 0; raw.CopyTo(zs); }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            // PNG colour type 2 is RGB without alpha and is written for any format, while Unity
            // keeps the alpha channel of an RGBA32 texture.
            BE(ihdr, 0, width); BE(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 2;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4]; BE(len, 0, data.Length); s.Write(len);
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            var c = new byte[4]; BE(c, 0, (int)~crc); s.Write(c);
        }
    }

    /// <summary>Device stand-in: each call is written to the log (so the share intent can be read) and returns a new handle.</summary>
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; Debug.Log("[android] new " + className + "(" + Args(args) + ")"); }
        protected static string Args(object[] args) => string.Join(", ", args.Select(a => a is AndroidJavaObject j ? j.className : a?.ToString()));
        public void Call(string method, params object[] args) => Debug.Log("[android] " + className + "." + method + "(" + Args(args) + ")");
        public T Call<T>(string method, params object[] args) { Call(method, args); return Make<T>(className + "." + method); }
        public T CallStatic<T>(string method, params object[] args) { Debug.Log("[android] " + className + "." + method + "(" + Args(args) + ")"); return Make<T>(className + "." + method); }
        public T GetStatic<T>(string field) => Make<T>(className + "." + field);
        /// <summary>
        /// Only string and AndroidJavaObject work as T: a string gets the dotted name of the call,
        /// and any other type such as int or bool fails the cast and throws, while Unity returns
        /// the Java value.
        /// </summary>
        static T Make<T>(string what) => typeof(T) == typeof(string) ? (T)(object)what : (T)(object)new AndroidJavaObject(what);
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }

    public class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
    }

    /// <summary>Keeps what would play; there is no sound device.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute, playOnAwake;
        [NonSerialized] public readonly List<AudioClip> played = new List<AudioClip>();
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause, whereas Unity clears it once a clip that does
        /// not loop has finished.
        /// </summary>
        public void Play() { isPlaying = clip != null; if (clip != null) played.Add(clip); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { if (c != null) played.Add(c); }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int playCount;
        /// <summary>
        /// Stays playing until Stop, while Unity stops a system that does not loop once its
        /// duration has passed and its particles are gone.
        /// </summary>
        public void Play() { isPlaying = true; playCount++; }
        public void Stop() { isPlaying = false; }
    }

    public class Renderer : Component { public bool enabled = true; }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }
    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPosition(int i, Vector3 p) => points[i] = p;
        public Vector3 GetPosition(int i) => points[i];
    }
    public class TextMesh : Component { public string text = ""; public Color color = Color.white; }
    public class Camera : Behaviour
    {
        public static Camera main => Host.Live().Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }
}
