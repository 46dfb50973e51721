// Stand-in for the Unity engine's assets and services: Resources (data tables from TSV, blank placeholders),
// Sprite, Texture2D, Material, Camera, SpriteRenderer, AudioSource, AudioClip, CanvasGroup, Application, Debug,
// Time, the legacy PlayerPrefs store, RectTransformUtility and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    /// <summary>A blank texture (there is no art).</summary>
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public sealed class Material : Object
    {
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class Camera : Behaviour
    {
    }

    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>Plays nothing; keeps what it was told.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public sealed class CanvasGroup : Component
    {
        public bool blocksRaycasts = true;
    }

    /// <summary>
    /// Loads from EngineHost.ResourcesPath: "path.tsv" is a data table; a missing asset is a blank placeholder,
    /// except a missing "Data/..." path, which is null.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            Object o;
            if (!cache.TryGetValue(key, out o))
            {
                o = LoadNew(path, type);
                cache[key] = o;
            }
            return o;
        }

        private static Object LoadNew(string path, Type type)
        {
            string file = Path.Combine(EngineHost.ResourcesPath, path + ".tsv");
            if (File.Exists(file))
            {
                return LoadTable(file);
            }
            if (path.StartsWith("Data/") && !typeof(Sprite).IsAssignableFrom(type) && !typeof(AudioClip).IsAssignableFrom(type))
            {
                return null;
            }
            string last = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Sprite))
            {
                Texture2D tex = new Texture2D(100, 100) { name = last };
                return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            if (type == typeof(AudioClip))
            {
                return new AudioClip { name = last };
            }
            if (type.IsAssignableFrom(typeof(Texture2D)))
            {
                return new Texture2D(100, 100) { name = last };
            }
            return null;
        }

        /// <summary>
        /// A table: line 1 the ScriptableObject class, line 2 the Param field names, then one Param per row.
        /// </summary>
        private static Object LoadTable(string file)
        {
            string[] lines = File.ReadAllLines(file);
            string className = lines[0].Trim().TrimStart('\uFEFF');
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
            if (type == null)
            {
                Debug.LogError("Resources.Load: no class " + className + " for " + file);
                return null;
            }
            ScriptableObject table = ScriptableObject.CreateInstance(type);
            table.name = Path.GetFileNameWithoutExtension(file);
            FieldInfo sheetsField = type.GetField("sheets");
            Type sheetType = sheetsField.FieldType.GetGenericArguments()[0];
            object sheet = Activator.CreateInstance(sheetType, true);
            sheetType.GetField("name").SetValue(sheet, table.name);
            FieldInfo listField = sheetType.GetField("list");
            IList rows = (IList)Activator.CreateInstance(listField.FieldType);
            Type paramType = listField.FieldType.GetGenericArguments()[0];
            string[] names = lines[1].TrimEnd('\r').Split('\t');
            FieldInfo[] fields = names.Select(n => paramType.GetField(n.Trim())).ToArray();
            for (int i = 2; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd('\r');
                if (line.Length == 0)
                {
                    continue;
                }
                string[] cells = line.Split('\t');
                object param = Activator.CreateInstance(paramType, true);
                for (int c = 0; c < fields.Length; c++)
                {
                    if (fields[c] != null)
                    {
                        fields[c].SetValue(param, Cell(c < cells.Length ? cells[c] : "", fields[c].FieldType));
                    }
                }
                rows.Add(param);
            }
            listField.SetValue(sheet, rows);
            IList sheets = (IList)Activator.CreateInstance(sheetsField.FieldType);
            sheets.Add(sheet);
            sheetsField.SetValue(table, sheets);
            return table;
        }

        /// <summary>One cell by the field's type; an empty cell is the default (an empty string for text).</summary>
        private static object Cell(string s, Type t)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (t == typeof(string))
            {
                return s;
            }
            if (s.Trim().Length == 0)
            {
                return Activator.CreateInstance(t);
            }
            if (t == typeof(int))
            {
                return int.Parse(s, NumberStyles.Integer, inv);
            }
            if (t == typeof(float))
            {
                return float.Parse(s, NumberStyles.Float, inv);
            }
            if (t == typeof(double))
            {
                return double.Parse(s, NumberStyles.Float, inv);
            }
            if (t == typeof(bool))
            {
                return s.Trim() == "1" || bool.Parse(s.Trim() == "0" ? "false" : s.Trim());
            }
            return Convert.ChangeType(s, t, inv);
        }
    }

    public enum SystemLanguage
    {
        English = 10,
        Japanese = 22
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }

    /// <summary>
    /// The player: version 1.0.0, Japanese system language, Android, and the host's folders.
    /// </summary>
    public static class Application
    {
        /// <summary>
        /// The version, system language and platform below are fixed values, unlike Unity, where
        /// they come from the Player Settings and the device the game runs on.
        /// </summary>
        public static string version
        {
            get { return "1.0.0"; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.Japanese; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static string persistentDataPath
        {
            get { return EngineHost.PersistentDataPath; }
        }

        public static string streamingAssetsPath
        {
            get { return EngineHost.StreamingAssetsPath; }
        }

        /// <summary>
        /// Only writes the address to the host's output, unlike Unity, which opens it in the
        /// browser or in the app that handles it.
        /// </summary>
        public static void OpenURL(string url)
        {
            EngineHost.Out.WriteLine("OpenURL: " + url);
        }
    }

    /// <summary>Writes to standard error, so standard output stays the screen.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    /// <summary>Virtual time, advanced by EngineHost.Frame.</summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// The legacy key/value store, in a file of its own in Application.persistentDataPath.
    /// Set/Delete change memory; Save writes the file. A missing key reads as the default.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "UnityPlayerPrefs.tsv";
        private static readonly Dictionary<string, object> store = new Dictionary<string, object>();
        internal static string loadedFrom;

        private static Dictionary<string, object> Store
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, FileName);
                // Switching Application.persistentDataPath reloads the store from the new folder's
                // file and drops any values not yet saved; Unity's store has no such tie to that
                // folder.
                if (loadedFrom != file)
                {
                    loadedFrom = file;
                    store.Clear();
                    if (File.Exists(file))
                    {
                        foreach (string line in File.ReadAllLines(file))
                        {
                            string[] p = line.Split('\t');
                            if (p.Length == 3)
                            {
                                string v = Unescape(p[2]);
                                store[Unescape(p[0])] = p[1] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                                    : p[1] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                            }
                        }
                    }
                }
                return store;
            }
        }

        public static void SetInt(string key, int value) { Store[key] = value; }
        public static void SetFloat(string key, float value) { Store[key] = value; }
        public static void SetString(string key, string value) { Store[key] = value ?? ""; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static bool HasKey(string key) { return Store.ContainsKey(key); }
        public static void DeleteKey(string key) { Store.Remove(key); }
        public static void DeleteAll() { Store.Clear(); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Store.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Store.TryGetValue(key, out v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Store.TryGetValue(key, out v) && v is string s ? s : defaultValue;
        }

        /// <summary>
        /// This is the only call that writes the file, unlike Unity, which also writes its
        /// preferences to disk when the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(Path.Combine(Application.persistentDataPath, FileName), Store.Select(kv =>
                Escape(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
                + Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>Screen points are taken as canvas units (no camera).</summary>
    public static class RectTransformUtility
    {
        /// <summary>
        /// Ignores cam and always returns true, unlike Unity, which projects the point through the
        /// camera and returns false when it misses the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 local = Vector3.Unscale((Vector3)screenPoint - new Vector3(rect.position.x, rect.position.y, 0f), rect.lossyScale);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>LoadScene queues the load; the engine runs it at the end of the frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Stand-in for UnityEngine.Networking: only imported by the scripts.</summary>
    public static class NetworkingNamespace
    {
    }
}
