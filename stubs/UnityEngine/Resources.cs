// Stand-in for the Unity engine's Resources: a prefab is whatever the host registered under the
// path; a data asset is read from a JSON file under the resources folder (default Resources/
// beside the running program) into its ScriptableObject type with LitJson; anything else is null.
using System;
using System.IO;
using System.Linq;
using LitJson;

namespace UnityEngine
{
    public static class Resources
    {
        internal static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        static Resources()
        {
            JsonMapper.RegisterImporter<double, float>(d => (float)d);
            JsonMapper.RegisterImporter<int, float>(i => i);
            JsonMapper.RegisterImporter<int, long>(i => i);
            JsonMapper.RegisterImporter<int, double>(i => i);
            JsonMapper.RegisterImporter<int, uint>(i => (uint)i);
        }

        public static Object Load(string path) { return Load(path, null); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object prefab = Host.FindPrefab(path);
            if (prefab != null) return prefab;
            string file = Path.Combine(folder, path + ".json");
            if (!File.Exists(file)) return null;
            Type type = systemTypeInstance;
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
                type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .FirstOrDefault(t => t.Name == Path.GetFileName(path) && typeof(ScriptableObject).IsAssignableFrom(t));
            if (type == null) return null;
            var asset = (Object)JsonMapper.ToObject(File.ReadAllText(file), type);
            asset.name = Path.GetFileName(path);
            return asset;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
    }
}
