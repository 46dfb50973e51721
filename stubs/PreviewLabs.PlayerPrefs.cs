// Stand-in for the PreviewLabs PlayerPrefs add-on: a key/value store kept in memory, read from one file in
// Application.persistentDataPath on first use and written back by Save().
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace PreviewLabs
{
    /// <summary>
    /// Int, float and string values by key, each keeping its type. Set*, DeleteKey and DeleteAll change memory
    /// only; Save() writes the whole store. A value read as another type goes through its invariant text.
    /// File: one line per key, "type letter (i, f, s) TAB escaped key TAB escaped value".
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PreviewLabsPlayerPrefs.txt";

        private static Dictionary<string, object> values;
        private static string loadedFolder;

        public static void SetInt(string key, int value)
        {
            Store()[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Store()[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Store()[key] = value ?? string.Empty;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            if (!Store().TryGetValue(key, out value))
            {
                return defaultValue;
            }
            if (value is int)
            {
                return (int)value;
            }
            int parsed;
            return int.TryParse(ToText(value), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? parsed : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object value;
            if (!Store().TryGetValue(key, out value))
            {
                return defaultValue;
            }
            if (value is float)
            {
                return (float)value;
            }
            float parsed;
            return float.TryParse(ToText(value), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return Store().TryGetValue(key, out value) ? ToText(value) : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Store().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Store().Remove(key);
        }

        public static void DeleteAll()
        {
            Store().Clear();
        }

        /// <summary>
        /// Writes every key to the file in Application.persistentDataPath.
        /// </summary>
        public static void Save()
        {
            Dictionary<string, object> store = Store();
            if (string.IsNullOrEmpty(loadedFolder))
            {
                return;
            }
            var text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in store)
            {
                text.Append(pair.Value is int ? 'i' : pair.Value is float ? 'f' : 's');
                text.Append('\t').Append(Escape(pair.Key));
                text.Append('\t').Append(Escape(ToText(pair.Value))).Append('\n');
            }
            Directory.CreateDirectory(loadedFolder);
            File.WriteAllText(Path.Combine(loadedFolder, FileName), text.ToString(), new UTF8Encoding(false));
        }

        /// <summary>
        /// The keys in memory; (re)read from the file on first use and whenever the persistent data folder changes.
        /// </summary>
        private static Dictionary<string, object> Store()
        {
            string folder = Application.persistentDataPath;
            if (values != null && folder == loadedFolder)
            {
                return values;
            }
            values = new Dictionary<string, object>();
            loadedFolder = folder;
            string path = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, FileName);
            if (path == null || !File.Exists(path))
            {
                return values;
            }
            foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]);
                string value = Unescape(parts[2]);
                switch (parts[0])
                {
                    case "i":
                        values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "f":
                        values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    default:
                        values[key] = value;
                        break;
                }
            }
            return values;
        }

        private static string ToText(object value)
        {
            if (value is float)
            {
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            }
            if (value is int)
            {
                return ((int)value).ToString(CultureInfo.InvariantCulture);
            }
            return (string)value;
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string text)
        {
            var result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    i++;
                    c = text[i] == 't' ? '\t' : text[i] == 'n' ? '\n' : text[i] == 'r' ? '\r' : text[i];
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }
}
