// Stand-in for the Unity engine's Input: keys, mouse button and position, touches, as the host
// set them for the current frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly List<Action> queued = new List<Action>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly List<Touch> frameTouches = new List<Touch>();
        static bool mouseDown, mouseHeld, mouseUp, releaseNext;

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get { return frameTouches.ToArray(); } }

        /// <summary>
        /// Keys count as down only in the frame Press was called, since BeginFrame clears them, and
        /// GetKeyDown gives the same answer; Unity's GetKey stays true for as long as the key is
        /// held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKey(string name) { return GetKey(ToKey(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(ToKey(name)); }

        /// <summary>
        /// Only button 0 is tracked, so other buttons are always false here, unlike Unity, which
        /// also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        static KeyCode ToKey(string name)
        {
            switch (name)
            {
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "escape": return KeyCode.Escape;
            }
            KeyCode key;
            return Enum.TryParse(name, true, out key) ? key : KeyCode.None;
        }

        internal static void Queue(Action action) { queued.Add(action); }

        internal static void QueueClick(Vector3 position)
        {
            queued.Add(() => { mousePosition = position; mouseDown = mouseHeld = true; releaseNext = true; });
        }

        internal static void Press(KeyCode key) { keysDown.Add(key); }

        internal static void AddTouch(Vector2 position, TouchPhase phase)
        {
            frameTouches.Add(new Touch { fingerId = 0, position = position, phase = phase });
        }

        internal static void BeginFrame()
        {
            keysDown.Clear();
            frameTouches.Clear();
            mouseDown = mouseUp = false;
            if (releaseNext && queued.Count == 0)
            {
                mouseHeld = false;
                mouseUp = true;
                releaseNext = false;
            }
            foreach (Action action in queued.ToArray()) action();
            queued.Clear();
        }

        internal static void Reset()
        {
            queued.Clear();
            keysDown.Clear();
            frameTouches.Clear();
            mouseDown = mouseHeld = mouseUp = releaseNext = false;
            mousePosition = Vector3.zero;
        }
    }
}
