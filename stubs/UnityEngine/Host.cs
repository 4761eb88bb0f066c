// Stand-in only, not part of Unity's API: the one static world of the engine stand-in and the
// controls a host program or a test uses to run it (frames, scenes, prefabs, input, GUI clicks,
// folders, the Android side's messages) and to reset it between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static readonly HashSet<GameObject> registered = new HashSet<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<(int, int)> touching = new HashSet<(int, int)>();
        static readonly Dictionary<int, Collider2D> lastColliders = new Dictionary<int, Collider2D>();
        static string pendingLevel;
        static AsyncOperation pendingLoad;
        static bool inEndOfFrame;
        internal static string pendingGuiClick;
        internal static string activeGuiClick;

        /// What the GUI showed in the last frame's OnGUI (labels, text areas, buttons).
        public static readonly List<string> ShownText = new List<string>();
        /// Each call the game made to the Android side: "Class.method(arg, ...)".
        public static readonly List<string> AndroidCalls = new List<string>();
        /// Each address given to Application.OpenURL.
        public static readonly List<string> OpenedUrls = new List<string>();
        /// True once Application.Quit was called: the host's loop ends.
        public static bool QuitRequested { get; internal set; }
        public static int FrameCount { get; private set; }

        // ----- running -----

        /// Runs the given number of frames (each 1/60 s of scaled time).
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// Runs frames until the condition holds (true) or the frame budget or a quit ends it (false).
        public static bool RunUntil(Func<bool> condition, int maxFrames = 36000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (QuitRequested) return false;
                Frame();
            }
            return condition();
        }

        /// Runs frames for the given number of seconds of scaled game time.
        public static void RunSeconds(float seconds)
        {
            float end = Time.time + seconds;
            RunUntil(() => Time.time >= end);
        }

        /// Clears the world, time, input, prefabs, scenes and records; PlayerPrefs are reloaded from their file.
        public static void Reset()
        {
            foreach (GameObject go in sceneObjects.ToArray()) MarkDestroyed(go);
            sceneObjects.Clear();
            registered.Clear();
            coroutines.Clear();
            invokes.Clear();
            nextFrame.Clear();
            pendingDestroys.Clear();
            timedDestroys.Clear();
            sceneBuilders.Clear();
            prefabs.Clear();
            touching.Clear();
            lastColliders.Clear();
            pendingLevel = null;
            pendingLoad = null;
            pendingGuiClick = activeGuiClick = null;
            ShownText.Clear();
            AndroidCalls.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            OperatorId = "0";
            FrameCount = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
            Application.loadedLevelName = "";
            AndroidJavaObject.ResetSides();
        }

        /// <summary>
        /// Unlike Unity's player loop, no FixedUpdate call or physics step runs in this frame.
        /// OnGUI is called once per frame, where Unity may call it several times per frame, once
        /// for each GUI event.
        /// </summary>
        static void Frame()
        {
            FrameCount++;
            Time.Advance();
            Input.BeginFrame();
            foreach (Action action in nextFrame.ToArray())
            {
                nextFrame.Remove(action);
                action();
            }
            RunStarts();
            Triggers();
            RunInvokes();
            ForEachLive("Update");
            StepCoroutines(false);
            ForEachLive("LateUpdate");
            ShownText.Clear();
            activeGuiClick = pendingGuiClick;
            pendingGuiClick = null;
            ForEachLive("OnGUI");
            activeGuiClick = null;
            inEndOfFrame = true;
            StepCoroutines(true);
            inEndOfFrame = false;
            EndOfFrame();
        }

        // ----- scenes, prefabs, folders -----

        /// The builder that makes a scene's objects, as the scene file would, when it is loaded.
        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        /// Loads a scene now, as the first scene of the program: runs its builder.
        public static void LoadScene(string name)
        {
            Application.loadedLevelName = name;
            Action build;
            if (sceneBuilders.TryGetValue(name, out build)) build();
        }

        /// Makes a prefab asset under a Resources path: an object outside the scene whose
        /// components are not woken; Instantiate makes live copies of it.
        public static GameObject NewPrefab(string path)
        {
            var go = new GameObject(Path.GetFileName(path), true);
            go.isAsset = true;
            prefabs[path] = go;
            return go;
        }

        /// Registers an existing object (or asset) under a Resources path; an object is taken out of the scene.
        public static void RegisterPrefab(string path, Object prefab)
        {
            if (prefab is GameObject go)
            {
                foreach (GameObject g in Hierarchy(go))
                {
                    g.isAsset = true;
                    sceneObjects.Remove(g);
                    registered.Remove(g);
                }
                go.SetActiveSilently(true);
            }
            prefabs[path] = prefab;
        }

        internal static Object FindPrefab(string path)
        {
            Object found;
            return prefabs.TryGetValue(path, out found) ? found : null;
        }

        /// An audio clip of a name and a length in seconds.
        public static AudioClip NewAudioClip(string name, float length)
        {
            return new AudioClip { name = name, clipLength = length };
        }

        /// Adds a clip of frameCount frames to a sprite animator's library (made on first use) and returns it.
        public static tk2dSpriteAnimationClip AddClip(tk2dSpriteAnimator animator, string name, float fps, int frameCount, tk2dSpriteAnimationClip.WrapMode wrapMode)
        {
            if (animator.Library == null)
                animator.Library = animator.gameObject != null ? animator.gameObject.AddComponent<tk2dSpriteAnimation>() : new tk2dSpriteAnimation();
            var clip = new tk2dSpriteAnimationClip();
            clip.name = name;
            clip.fps = fps;
            clip.wrapMode = wrapMode;
            clip.frames = new tk2dSpriteAnimationFrame[Math.Max(0, frameCount)];
            for (int i = 0; i < clip.frames.Length; ++i) clip.frames[i] = new tk2dSpriteAnimationFrame();
            var clips = animator.Library.clips ?? new tk2dSpriteAnimationClip[0];
            Array.Resize(ref clips, clips.Length + 1);
            clips[clips.Length - 1] = clip;
            animator.Library.clips = clips;
            return clip;
        }

        /// The operator ID that the Android player activity's getOPID answers ("0": no known market).
        public static string OperatorId = "0";

        public static void SetDataPath(string path) { Application.dataPathValue = path; }
        public static void SetPersistentDataPath(string path) { Application.persistentDataPathValue = path; }
        public static void SetPlayerPrefsFile(string path) { PlayerPrefs.SetFile(path); }

        // ----- input and GUI -----

        /// GUILayout.Button(text) answers true in the next frame's OnGUI.
        public static void ClickGUI(string text) { pendingGuiClick = text; }

        /// The key is down (GetKeyDown, GetKey) in the next frame.
        public static void PressKey(KeyCode key) { Input.Queue(() => Input.Press(key)); }

        /// The mouse button 0 goes down at a screen position in the next frame, and up in the one after.
        public static void ClickMouse(Vector3 screenPosition) { Input.QueueClick(screenPosition); }

        /// One touch in the next frame, at a screen position, in the given phase.
        public static void Touch(Vector2 screenPosition, TouchPhase phase) { Input.Queue(() => Input.AddTouch(screenPosition, phase)); }

        /// The Android side's UnitySendMessage: a message to the active object of that name.
        public static void SendMessage(string objectName, string methodName, string message)
        {
            GameObject go = Find(objectName);
            if (go == null) Debug.LogWarning("SendMessage: object " + objectName + " not found");
            else go.SendMessage(methodName, message, SendMessageOptions.DontRequireReceiver);
        }

        /// Runs an action at the start of the next frame (the Android side's answers).
        internal static void NextFrame(Action action) { nextFrame.Add(action); }

        // ----- the world, for the stand-in's own classes -----

        internal static void Register(GameObject go)
        {
            if (go.isAsset || !registered.Add(go)) return;
            sceneObjects.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects() { return sceneObjects.ToArray(); }

        internal static List<GameObject> Hierarchy(GameObject root)
        {
            var list = new List<GameObject>();
            AddHierarchy(root.transform, list);
            return list;
        }

        static void AddHierarchy(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform child in t.children) AddHierarchy(child, list);
        }

        internal static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject go in sceneObjects.ToArray())
                {
                    if (go.transform.parent != null || go.name != parts[0] || !go.activeInHierarchy) continue;
                    Transform t = go.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in sceneObjects.ToArray())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        /// The components of a hierarchy that are now in an active object.
        internal static HashSet<Component> ActiveBehaviours(GameObject root)
        {
            var set = new HashSet<Component>();
            foreach (GameObject go in Hierarchy(root))
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) set.Add(c);
            return set;
        }

        /// Registers a new or copied hierarchy and wakes what is active in it.
        internal static void Activate(GameObject root)
        {
            if (root.isAsset) return;
            foreach (GameObject go in Hierarchy(root)) Register(go);
            ActivationChanged(root, new HashSet<Component>());
        }

        internal static void ActivationChanged(GameObject root, HashSet<Component> before)
        {
            HashSet<Component> after = ActiveBehaviours(root);
            foreach (Component c in before)
            {
                if (after.Contains(c) || c.isDestroyed) continue;
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb, co => true);
                }
            }
            foreach (GameObject go in Hierarchy(root))
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!after.Contains(c) || before.Contains(c) || c.isDestroyed || !go.activeInHierarchy) continue;
                    if (c is MonoBehaviour mb) Wake(mb);
                }
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Call(mb, "Awake", null);
            }
            if (mb.enabled && !mb.enableCalled && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enableCalled = true;
                Messages.Call(mb, "OnEnable", null);
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Messages.Call(mb, "OnDisable", null);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Wake(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(mb);
            else Disable(mb);
        }

        internal static void ParentChanged(Transform t, HashSet<Component> before)
        {
            if (t.parent != null && t.parent.gameObject.isAsset)
            {
                foreach (GameObject go in Hierarchy(t.gameObject))
                {
                    go.isAsset = true;
                    sceneObjects.Remove(go);
                    registered.Remove(go);
                }
                return;
            }
            ActivationChanged(t.gameObject, before);
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (go.isDestroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.enabled && !mb.isDestroyed && go.activeInHierarchy) yield return mb;
            }
        }

        static void RunStarts()
        {
            for (int round = 0; round < 10; round++)
            {
                var pending = Live().Where(mb => !mb.started).ToList();
                if (pending.Count == 0) return;
                foreach (MonoBehaviour mb in pending)
                {
                    if (mb.started || mb.isDestroyed) continue;
                    mb.started = true;
                    Messages.Call(mb, "Start", null);
                }
            }
        }

        static void ForEachLive(string method)
        {
            foreach (MonoBehaviour mb in Live())
                if (mb.started) Messages.Call(mb, method, null);
        }

        /// Tells every live script of a pause or resume of the application.
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Live()) Messages.Call(mb, "OnApplicationPause", paused);
        }

        // ----- coroutines and Invoke -----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner != owner || !which(co)) continue;
                co.done = true;
                coroutines.Remove(co);
            }
        }


        static void Advance(Coroutine co)
        {
            co.resumeFrame = FrameCount;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || co.done)
            {
                co.done = true;
                coroutines.Remove(co);
                return;
            }
            object current = co.routine.Current;
            co.waitingFor = current;
            if (current is WaitForSeconds wait) co.resumeTime = Time.time + wait.seconds;
            else if (current is IEnumerator nested) co.waitingFor = StartCoroutine(co.owner, nested, null);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitingFor;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is Coroutine child) return child.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WWW www) return www.isDone;
            if (co.resumeFrame == FrameCount) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeTime;
            return true;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.isDestroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    continue;
                }
                if (Ready(co, endOfFrame)) Advance(co);
            }
        }

        class InvokeCall
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new InvokeCall { owner = owner, method = method, due = Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeCall call in invokes.ToArray())
            {
                if (call.owner.isDestroyed) { invokes.Remove(call); continue; }
                if (Time.time < call.due) continue;
                invokes.Remove(call);
                Messages.Call(call.owner, call.method, null);
            }
        }

        // ----- destruction and scene loads -----

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (!pendingDestroys.Contains(obj)) pendingDestroys.Add(obj);
        }

        internal static void DestroyLater(Object obj, float time) { timedDestroys.Add(new KeyValuePair<Object, float>(obj, time)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> all = Hierarchy(go);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb) Disable(mb);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken) Messages.Call(mb, "OnDestroy", null);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                foreach (GameObject g in all) MarkDestroyed(g);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't remove Transform component"); return; }
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb.awoken) Messages.Call(mb, "OnDestroy", null);
                    StopCoroutines(mb, co => true);
                    CancelInvoke(mb, null);
                }
                c.isDestroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.isDestroyed = true;
        }

        static void MarkDestroyed(GameObject g)
        {
            g.isDestroyed = true;
            foreach (Component c in g.components)
            {
                c.isDestroyed = true;
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, co => true);
                    CancelInvoke(mb, null);
                }
            }
            sceneObjects.Remove(g);
            registered.Remove(g);
        }

        internal static AsyncOperation LoadLevel(string name)
        {
            pendingLevel = name;
            pendingLoad = new AsyncOperation();
            return pendingLoad;
        }

        static void EndOfFrame()
        {
            foreach (var pair in timedDestroys.ToArray())
            {
                if (Time.time < pair.Value) continue;
                timedDestroys.Remove(pair);
                DestroyAtEndOfFrame(pair.Key);
            }
            while (pendingDestroys.Count > 0)
            {
                Object obj = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                DestroyNow(obj);
            }
            if (pendingLevel == null) return;
            string level = pendingLevel;
            AsyncOperation load = pendingLoad;
            pendingLevel = null;
            foreach (GameObject go in sceneObjects.ToArray())
                if (go.transform.parent == null && !go.keepOnLoad && !go.isDestroyed) DestroyNow(go);
            touching.Clear();
            LoadScene(level);
            load.done = true;
        }

        // ----- 2D triggers -----

        static void Triggers()
        {
            var colliders = new List<Collider2D>();
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is Collider2D col && col.enabled && !col.isDestroyed) colliders.Add(col);
            }
            var now = new HashSet<(int, int)>();
            var byId = new Dictionary<int, Collider2D>(lastColliders);
            lastColliders.Clear();
            foreach (Collider2D c in colliders) byId[c.GetInstanceID()] = lastColliders[c.GetInstanceID()] = c;
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Overlap alone makes a trigger pair here: neither collider has to be marked
                    // as a trigger or to have a Rigidbody2D. Unity sends OnTrigger messages only
                    // when at least one of the two is a trigger and a Rigidbody2D is involved.
                    if (a.gameObject == b.gameObject || !a.Overlaps(b)) continue;
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    var key = ia < ib ? (ia, ib) : (ib, ia);
                    now.Add(key);
                }
            }
            foreach (var key in now)
            {
                string message = touching.Contains(key) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                SendTrigger(byId[key.Item1], byId[key.Item2], message);
            }
            foreach (var key in touching)
            {
                if (now.Contains(key)) continue;
                Collider2D a, b;
                byId.TryGetValue(key.Item1, out a);
                byId.TryGetValue(key.Item2, out b);
                SendTrigger(a, b, "OnTriggerExit2D");
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void SendTrigger(Collider2D a, Collider2D b, string message)
        {
            bool exit = message == "OnTriggerExit2D";
            if (Alive(a) && (exit || Alive(b))) Messages.Send(a.gameObject, message, b);
            if (Alive(b) && (exit || Alive(a))) Messages.Send(b.gameObject, message, a);
        }

        static bool Alive(Collider2D c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }
    }
}
