// Stand-in for the Unity engine's PlayerPrefs: string, int and float values kept in a JSON file
// (default under Application.persistentDataPath; the host can point it elsewhere), written by Save.
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, string> values;

        /// <summary>
        /// Unity keeps prefs in a platform store such as the registry or a plist, not a JSON file
        /// under persistentDataPath.
        /// </summary>
        static string File { get { return file ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null) Reload();
                return values;
            }
        }

        internal static void SetFile(string path)
        {
            file = path;
            Reload();
        }

        internal static void Reload()
        {
            values = new Dictionary<string, string>();
            if (!System.IO.File.Exists(File)) return;
            JsonData data = JsonMapper.ToObject(System.IO.File.ReadAllText(File));
            foreach (string key in data.Keys) values[key] = (string)data[key];
        }

        public static void SetString(string key, string value) { Values[key] = value; }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Changes stay in memory until Save; Unity also writes them when the application quits.
        /// </summary>
        public static void Save()
        {
            string dir = Path.GetDirectoryName(File);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            var data = new JsonData();
            data.SetJsonType(JsonType.Object);
            foreach (var pair in Values) data[pair.Key] = pair.Value;
            System.IO.File.WriteAllText(File, data.ToJson());
        }
    }
}
