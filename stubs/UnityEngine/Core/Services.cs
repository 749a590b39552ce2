// Stand-in for the Unity engine (UnityEngine): Debug, PlayerPrefs, Resources, TextAsset, ScriptableObject and Application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        private static void Write(string prefix, object m) { Console.WriteLine(prefix + m); }
        public static void Log(object m) { Write("", m); }
        public static void LogError(object m) { Write("Error: ", m); }
        public static void LogException(Exception e) { LogException(e, null); }
        /// <summary>
        /// The context is ignored here; Unity uses it to link the console entry to that object.
        /// </summary>
        public static void LogException(Exception e, Object context)
        {
            string at = (e.StackTrace ?? "").Split('\n')[0].Trim();
            Write("Exception: ", e.GetType().Name + ": " + e.Message + (at.Length > 0 ? " (" + at + ")" : ""));
        }
    }

    /// Saved to the JSON file FilePath; setting FilePath loads that file.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> data;
        private static string path = "game.prefs";

        public static string FilePath { get { return path; } set { path = value; data = null; } }
        private static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (!File.Exists(path)) return data;
                foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateObject())
                {
                    JsonElement v = p.Value;
                    data[p.Name] = v.ValueKind == JsonValueKind.String ? v.GetString() : v.TryGetInt32(out int i) && !v.GetRawText().Contains('.') ? i : (object)v.GetSingle();
                }
                return data;
            }
        }
        private static T Get<T>(string key, T d) => Data.TryGetValue(key, out object v) && v is T t ? t : d;
        public static int GetInt(string key, int d = 0) => Get(key, d);
        public static string GetString(string key, string d = "") => Get(key, d);
        public static void SetInt(string key, int v) { Data[key] = v; }
        public static void SetString(string key, string v) { Data[key] = v ?? ""; }
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { Data.Remove(key); }
        public static void Save()
        {
            using (FileStream fs = File.Create(path))
            using (var w = new Utf8JsonWriter(fs, new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, object> p in Data)
                {
                    if (p.Value is string s) w.WriteString(p.Key, s);
                    else if (p.Value is int i) w.WriteNumber(p.Key, i);
                    else
                    {
                        float f = (float)p.Value;
                        w.WritePropertyName(p.Key);
                        w.WriteRawValue(f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + (f == Math.Floor(f) ? ".0" : ""));
                    }
                }
                w.WriteEndObject();
            }
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() { }
        public byte[] bytes { get; internal set; }
        public string text => Encoding.UTF8.GetString(bytes);
        public override string ToString() => text;
    }

    public static class Resources
    {
        /// TextAssets from the Resources folder beside the program (.txt, .json, .bytes); null if missing.
        public static T Load<T>(string path) where T : Object
        {
            // Any type that a TextAsset cannot be assigned to gives null here, whereas Unity's
            // Resources.Load loads every asset type from Resources folders.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string ext in new[] { ".txt", ".json", ".bytes" })
            {
                string f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(f)) return (T)(Object)new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(f) };
            }
            return null;
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.All<T>(false).ToArray();
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject() { Engine.assets.Add(this); }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type t)
        {
            ScriptableObject s = (ScriptableObject)Activator.CreateInstance(t, true);
            Msgs m = Msgs.Of(t);
            Engine.Call(s, m.Awake, null);
            Engine.Call(s, m.OnEnable, null);
            return s;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    /// <summary>
    /// productName, version and identifier are fixed here and internetReachability is a settable
    /// field, whereas Unity takes the first three from the player settings and reports the device's
    /// actual network state.
    /// </summary>
    public static class Application
    {
        public static string productName = "Arena";
        public static string version => "1.0";
        public static string identifier => "com.example.arena";
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only logs the URL, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }
}
