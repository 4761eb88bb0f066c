// Stand-in for the Unity engine's Application: scene loads through the host's scene builders,
// Quit ending the host's loop, OpenURL recorded, and folders the host can set.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static string dataPathValue = Path.Combine(AppContext.BaseDirectory, "Data");
        internal static string persistentDataPathValue = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-player");

        public static string loadedLevelName { get; internal set; } = "";
        public static string dataPath { get { return dataPathValue; } }
        public static string persistentDataPath { get { return persistentDataPathValue; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static int targetFrameRate = -1;

        public static void LoadLevel(string name) { Host.LoadLevel(name); }

        public static AsyncOperation LoadLevelAsync(string name) { return Host.LoadLevel(name); }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Host.QuitRequested = true;
        }

        public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }
    }
}
