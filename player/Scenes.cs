using System;
using UnityEngine;

namespace GamePlayer
{
    /// Builds the scenes' objects as their scene files would (scene files are engine assets and
    /// are not part of the sources): the Init scene, the title and the attendance scene.
    public static class Scenes
    {
        /// An object with one component whose inspector fields are set before it wakes, as a scene
        /// file's object is.
        public static T Build<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.parent = parent;
            go.SetActive(false);
            T component = go.AddComponent<T>();
            if (setup != null) setup(component);
            go.SetActive(true);
            return component;
        }

        static GameObject Child(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            go.SetActive(active);
            return go;
        }

        static tk2dTextMesh Text(string name, Transform parent)
        {
            return Child(name, parent).AddComponent<tk2dTextMesh>();
        }

        /// A tk2d button whose click sends the named message to the target, as the scene wires it.
        public static tk2dUIItem Button(string name, Transform parent, GameObject target, string onClick, bool active = true)
        {
            GameObject go = Child(name, parent, active);
            var item = go.AddComponent<tk2dUIItem>();
            item.sendMessageTarget = target;
            item.SendMessageOnClickMethodName = onClick;
            return item;
        }

        /// The objects every scene holds: the billing bridge, the loading screen, the clock and the popups.
        public static void BuildCommon()
        {
            Build<GallenexMgr>("GallenexMgr");
            Build<CameraManager>("CameraManager", c =>
            {
                c.loading = Child("Loading", c.transform);
                c.loadingBar = Child("LoadingBar", c.loading.transform);
                c.camera = Child("Camera", c.transform);
                c.loadingPercentText = Text("Percent", c.loading.transform);
                c.headPhoneText = Text("HeadPhone", c.loading.transform);
            });
            Build<GameTimer>("GameTimer");
            Build<PopupManager>("PopupManager", p =>
            {
                Child("BlockBox", p.transform, false);
                p.camera = Child("PopupCamera", p.transform).AddComponent<tk2dCamera>();
                p.parentObj = Child("Popups", p.transform);
            });
        }

        /// The Init scene's data manager with its two data assets.
        public static DataManager BuildData()
        {
            return Build<DataManager>("DataManager", d =>
            {
                d.dataTable = Resources.Load<DataTable>("DataTable");
                d.stringTable = Resources.Load<StringTable>("StringTable");
            });
        }

        /// The first scene: the common objects, the data manager, and InitScene with its splash,
        /// camera and play-period settings.
        public static InitScene BuildInit(InitScene.TimeLimitState timeLimit)
        {
            BuildCommon();
            DataManager data = BuildData();
            return Build<InitScene>("InitScene", s =>
            {
                s.dataManager = data;
                s.camera = Child("Main Camera", s.transform).AddComponent<Camera>();
                s.splashCamera = Child("SplashCamera", s.transform);
                s.splash = new[] { new InitScene.Splash { splash = new[] { Child("Logo", s.splashCamera.transform).AddComponent<SpriteRenderer>() } } };
                s.timeLimitState = timeLimit;
            });
        }

        /// A sound manager with two tracked, two one-shot and one multi player, and the scene's sound
        /// list with its clips (two seconds each).
        public static void BuildSound(out SoundManager manager, out GameSound sound, params string[] clips)
        {
            manager = Build<SoundManager>("SoundManager", m =>
            {
                m.soundPlayerList = new System.Collections.Generic.List<SoundSource> { new SoundSource(), new SoundSource() };
                m.oneShotSoundList = new System.Collections.Generic.List<SoundSource> { new SoundSource(), new SoundSource() };
                m.multyPlayerList = new System.Collections.Generic.List<SoundSource> { new SoundSource() };
            });
            sound = Build<GameSound>("GameSound", g =>
            {
                foreach (string clip in clips) g.audioClipList.Add(Host.NewAudioClip(clip, 2f));
            });
        }

        /// The title scene: its sound, the intro with its text and animator, and the two touch buttons.
        public static TitleScene BuildTitle()
        {
            BuildCommon();
            SoundManager manager;
            GameSound sound;
            BuildSound(out manager, out sound, "Main_BGM", "Main_action");
            return Build<TitleScene>("TitleScene", t =>
            {
                t.soundManager = manager;
                t.titleSound = sound;
                t.introObj = Child("Intro", t.transform);
                t.introText = Text("IntroText", t.introObj.transform);
                t.animator = t.gameObject.AddComponent<Animator>();
                t.introTouchBtn = Button("IntroTouch", t.transform, t.gameObject, "OnScreenTapAtIntro").gameObject;
                t.touchBtn = Button("Touch", t.transform, t.gameObject, "OnScreenTap").gameObject;
            });
        }

        /// The daily attendance scene: a week of reward items (the item prefab registered under the
        /// path Attendance loads) and the button that goes on to the main menu.
        public static Attendance BuildAttendance()
        {
            BuildCommon();
            GameObject item = Host.NewPrefab("Prefabs/MainMenu/AttendanceItem");
            item.SetActive(false);
            AttendanceItem prefab = item.AddComponent<AttendanceItem>();
            prefab.itemInfo = new AttendanceItem.ItemInfo
            {
                give = Child("Give", item.transform),
                dayText = Text("Day", item.transform),
                item = Child("Item", item.transform).AddComponent<tk2dSprite>(),
                jewel = Child("Jewel", item.transform),
                priceCnt = Text("Count", item.transform),
            };
            item.SetActive(true);
            SoundManager manager;
            GameSound sound;
            BuildSound(out manager, out sound, "Main_BGM", "Button_04");
            return Build<Attendance>("Attendance", a =>
            {
                a.soundManager = manager;
                a.gameSound = sound;
                a.parent = Child("Items", a.transform);
                a.addReward = Text("AddReward", a.transform);
                a.titleText = Text("Title", a.transform);
                a.objPos = new Vector3[7];
                for (int i = 0; i < a.objPos.Length; i++) a.objPos[i] = new Vector3(i * 100f, 0f, 0f);
                Button("Next", a.transform, a.gameObject, "OnNextLevel");
            });
        }
    }
}
