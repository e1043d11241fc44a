// Stand-in for UnityEngine's runtime services: Time, Screen, Input, Application, PlayerPrefs,
// JsonUtility, Debug, Resources, TextAsset, the script attributes, and
// UnityEngine.SceneManagement. Values are computed from what the host and scripts set.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static float now;
        internal static float delta = 1f / 60f;
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float time { get { return now; } }
        public static float deltaTime { get { return delta; } }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public static class Screen
    {
        /// <summary>
        /// These stay 1080 by 1920 until the host changes w and h, while Unity reports the real
        /// window or display size.
        /// </summary>
        internal static int w = 1080;
        internal static int h = 1920;

        public static int width { get { return w; } }
        public static int height { get { return h; } }
    }

    public enum KeyCode
    {
        None = 0,
        A = 97,
        R = 114,
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return EngineHost.IsKeyDown(key); }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Application
    {
        internal static string persistent;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// This is the program's base directory, while Unity's dataPath is the Assets folder in the
        /// editor or the player's data folder.
        /// </summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static string persistentDataPath
        {
            get
            {
                // Unless the host set a folder, one under dataPath is picked on first read and
                // created if missing; Unity uses a per-user folder chosen by the platform.
                if (persistent == null) persistent = Path.Combine(dataPath, "persistent");
                Directory.CreateDirectory(persistent);
                return persistent;
            }
        }

        internal static void Log(string message, string stackTrace, LogType type)
        {
            string label = type == LogType.Log ? "Log" : type.ToString();
            Console.WriteLine("[" + label + "] " + message);
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(Convert.ToString(message), "", LogType.Log); }
        public static void LogWarning(object message) { Application.Log(Convert.ToString(message), "", LogType.Warning); }
        public static void LogError(object message) { Application.Log(Convert.ToString(message), "", LogType.Error); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
    }

    // PlayerPrefs live in memory and, after Save, in a file under persistentDataPath.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        internal static void Forget() { values = null; }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value; }

        /// <summary>
        /// Nothing reaches the file until Save is called, while Unity also saves PlayerPrefs when
        /// the application quits.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    // Fills public and [SerializeField] fields from JSON, as Unity's JsonUtility does.
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                object target = Activator.CreateInstance(type, true);
                Fill(target, doc.RootElement);
                return target;
            }
        }

        static void Fill(object target, JsonElement element)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serializer.IsSerialized(f)) continue;
                    if (element.TryGetProperty(f.Name, out JsonElement value)) f.SetValue(target, Read(value, f.FieldType));
                }
            }
        }

        static object Read(JsonElement value, Type type)
        {
            if (type == typeof(string)) return value.ValueKind == JsonValueKind.Null ? null : value.GetString();
            if (type == typeof(bool)) return value.GetBoolean();
            if (type.IsEnum) return Enum.ToObject(type, value.GetInt32());
            if (type.IsPrimitive) return Convert.ChangeType(value.GetDouble(), type);
            object nested = Activator.CreateInstance(type, true);
            Fill(nested, value);
            return nested;
        }
    }

    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset(string text) { content = text; }

        public string text { get { return content; } }
    }

    // Host-registered assets by path, else a text file under <dataPath>/Resources.
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes" };

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static Object Load(string path)
        {
            if (EngineHost.assets.TryGetValue(path, out Object asset)) return asset;
            foreach (string ext in TextExtensions)
            {
                string file = Path.Combine(Application.dataPath, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path), isAsset = true };
            }
            return null;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            // The asset loads at once and the request is already done, while Unity's request
            // completes on a later frame.
            return new ResourceRequest { asset = Load(path), done = true };
        }

        /// <summary>
        /// Nothing is unloaded and the operation is done at once, while Unity frees unreferenced
        /// assets before its operation completes.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        /// <summary>
        /// The item name is dropped, while Unity's ContextMenu keeps it in its menuItem field.
        /// </summary>
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly int index;
        readonly string scenePath;

        internal Scene(int index, string path)
        {
            this.index = index;
            scenePath = path;
        }

        public int buildIndex { get { return index; } }
        public string path { get { return scenePath; } }
        public string name { get { return NameOf(scenePath); } }

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (GameObject go in EngineHost.objects)
            {
                if (!go.destroyed && go.transform.parent is null && !go.dontDestroyOnLoad && go.ownScene.index == index) roots.Add(go);
            }
            return roots.ToArray();
        }

        internal static string NameOf(string path) { return System.IO.Path.GetFileNameWithoutExtension(path ?? ""); }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return EngineHost.ActiveScene; }
        public static void LoadScene(int sceneBuildIndex) { EngineHost.RequestScene(sceneBuildIndex); }
        public static void LoadScene(string sceneName) { EngineHost.RequestScene(EngineHost.SceneIndex(sceneName)); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return EngineHost.RequestScene(sceneBuildIndex); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineHost.RequestScene(EngineHost.SceneIndex(sceneName)); }
    }
}
