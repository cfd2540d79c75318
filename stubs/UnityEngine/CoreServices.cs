// Stand-in for the Unity engine: Time, Random (seeded), Debug, PlayerPrefs, Application, SystemInfo, Input/KeyCode, Resources, WWW/WWWForm.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal static double t;
        static int frames;
        public static float time => (float)t;
        /// <summary>
        /// Every frame lasts EngineHost.FrameTime scaled by timeScale, a fixed step rather than the
        /// measured frame time Unity reports.
        /// </summary>
        public static float deltaTime => EngineHost.FrameTime * timeScale;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => frames;
        internal static void Advance() { frames++; t += deltaTime; }
        internal static void Reset() { t = 0; frames = 0; timeScale = 1f; }
    }

    public static class Random
    {
        internal const int DefaultSeed = 12345;
        /// <summary>
        /// Starts from the same seed on every run, so the sequences repeat, whereas Unity seeds its
        /// generator differently at each start.
        /// </summary>
        static System.Random rng = new System.Random(DefaultSeed);
        internal static void InitState(int s) => rng = new System.Random(s);
        public static float value => (float)rng.NextDouble();
        /// <summary>
        /// NextDouble stays below 1, so max is never returned, whereas Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : (max < min ? max + 1 + rng.Next(min - max) : min);
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static string Str(object m) => m == null ? "Null" : m.ToString();
        static void Out(string line, string message, string stack, LogType type)
        {
            if (EngineHost.LogToOutput) EngineHost.Output?.Invoke(line);
            Application.Raise(message, stack, type);
        }
        public static void Log(object message) { var s = Str(message); Out(s, s, "", LogType.Log); }
        public static void LogWarning(object message) { var s = Str(message); Out("Warning: " + s, s, "", LogType.Warning); }
        public static void LogError(object message) { var s = Str(message); EngineHost.Errors.Add(s); Out("Error: " + s, s, "", LogType.Error); }
        public static void LogException(Exception exception)
        {
            var s = exception == null ? "Null" : exception.ToString();
            EngineHost.Errors.Add(s);
            Out("Exception: " + s, exception == null ? s : exception.GetType().Name + ": " + exception.Message, exception?.StackTrace ?? "", LogType.Exception);
        }
        /// <summary>
        /// Both draw calls do nothing here, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> data = new Dictionary<string, object>();
        internal static string file;
        internal static bool loaded;

        static void Ensure()
        {
            if (loaded) return;
            loaded = true;
            data.Clear();
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return;
            foreach (var line in File.ReadAllLines(file))
            {
                var p = line.Split('\t');
                if (p.Length != 3) continue;
                string k = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                if (p[0] == "i") data[k] = int.Parse(v, CultureInfo.InvariantCulture);
                else if (p[0] == "f") data[k] = float.Parse(v, CultureInfo.InvariantCulture);
                else data[k] = v;
            }
        }
        internal static void Reset() { data.Clear(); loaded = false; }

        public static bool HasKey(string key) { Ensure(); return data.ContainsKey(key); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { Ensure(); return data.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) { Ensure(); return data.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) { Ensure(); return data.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Ensure(); data[key] = value; }
        public static void SetFloat(string key, float value) { Ensure(); data[key] = value; }
        public static void SetString(string key, string value) { Ensure(); data[key] = value ?? ""; }
        public static void Save()
        {
            if (string.IsNullOrEmpty(file)) return;
            Ensure();
            var sb = new StringBuilder();
            foreach (var kv in data)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string val = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(val)).Append('\n');
            }
            File.WriteAllText(file, sb.ToString());
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        static bool raising;
        internal static void Raise(string message, string stack, LogType type)
        {
            if (raising || logMessageReceived == null) return;
            raising = true;
            try { logMessageReceived(message, stack, type); } catch { } finally { raising = false; }
        }
        internal static void ClearHandlers() => logMessageReceived = null;
        public static string version = "1.0";
        public static string identifier = "com.example.game";
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Sends OnApplicationQuit to the root objects and saves PlayerPrefs, but the process keeps
        /// running, unlike a Unity player, which exits.
        /// </summary>
        public static void Quit()
        {
            if (Engine.quit) return;
            Engine.quit = true;
            foreach (var r in Engine.roots.ToArray()) r.BroadcastMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
            PlayerPrefs.Save();
        }
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed identifier, the same on every machine, unlike Unity's per-device value.
        /// </summary>
        public static string deviceUniqueIdentifier => "standin-device-0001";
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), now = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => now.Contains(key);
        /// <summary>
        /// Reads the same set as GetKeyDown, so a key counts as released in the frame it goes down,
        /// whereas Unity reports release in the later frame when the key comes up.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) => now.Contains(key);
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.LoadPrefab(path);
        public static Object Load(string path, Type systemTypeInstance)
        {
            var o = Load(path);
            if (Object.IsNull(o) || systemTypeInstance.IsInstanceOfType(o)) return o;
            return o is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance) ? g.GetComponent(systemTypeInstance) : null;
        }
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    }

    public class WWW : YieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(20) };
        public string text { get; } = "";
        public string error { get; }

        public WWW(string url) : this(url, (WWWForm)null) { }
        /// <summary>
        /// The request runs to completion inside the constructor and blocks the caller, whereas
        /// Unity's WWW returns at once and completes over later frames.
        /// </summary>
        public WWW(string url, WWWForm form)
        {
            try
            {
                var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url.Contains("://") ? url : "http://" + url);
                if (form != null)
                {
                    req.Content = new ByteArrayContent(form.data);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                using (var resp = http.Send(req))
                using (var ms = new MemoryStream())
                {
                    resp.Content.ReadAsStream().CopyTo(ms);
                    text = Encoding.UTF8.GetString(ms.ToArray());
                    if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e) { error = e.Message; }
        }
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
