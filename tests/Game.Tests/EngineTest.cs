using System;
using System.IO;
using GamePlayer;
using UnityEngine;

namespace Game.Tests
{
    /// Base of the tests: a fresh stand-in world with its PlayerPrefs and save folders in a
    /// temporary folder of the test's own; the start's data manager and sound, as scenes hold them.
    public abstract class EngineTest : IDisposable
    {
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Directory.CreateDirectory(folder);
            Host.SetPersistentDataPath(folder);
            Host.SetDataPath(folder);
            Host.SetPlayerPrefsFile(Path.Combine(folder, "PlayerPrefs.json"));
            Host.Reset();
            GameTimer.Pause = false;                       // the game's clock is static: a test may end paused
        }

        public virtual void Dispose()
        {
            Host.Reset();
            Directory.Delete(folder, true);
        }

        protected static T Make<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        /// The data manager as InitScene leaves it: tables loaded, the saved account loaded, kept across scenes.
        protected static DataManager Data()
        {
            DataManager data = Scenes.BuildData();
            UnityEngine.Object.DontDestroyOnLoad(data);
            data.LoadToPlayerPrefabs();
            return data;
        }

        /// Scenes.BuildSound's manager and sound list with the named clips (two seconds each),
        /// started as the scene managers start them.
        protected static GameSound Sound(params string[] clips)
        {
            SoundManager manager;
            GameSound sound;
            Scenes.BuildSound(out manager, out sound, clips);
            manager.InstanceInit();
            sound.Init();
            return sound;
        }
    }
}
