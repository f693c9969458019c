// Engine stand-in (not Unity's code): Input, reading what EngineHost was told (keys, mouse, touches,
// axes). A press or release told between frames shows in the next frame: GetKeyDown/GetKeyUp hold
// for that one frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> s_queue = new List<KeyValuePair<KeyCode, bool>>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static Touch[] s_touches = new Touch[0];
        static Touch[] s_nextTouches;
        static bool s_touchMouse;

        public static Vector3 mousePosition { get; private set; }

        public static bool multiTouchEnabled { get; set; } = true;

        #region KEYS AND BUTTONS
        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>The value set for the axis, else from the keys: Horizontal (arrows, A/D), Vertical
        /// (arrows, W/S), Jump (space); unknown axes give 0. No smoothing.</summary>
        public static float GetAxis(string axisName)
        {
            if (s_axes.TryGetValue(axisName, out float value)) return value;
            switch (axisName)
            {
                case "Horizontal": return Keys(KeyCode.RightArrow, KeyCode.D) - Keys(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Keys(KeyCode.UpArrow, KeyCode.W) - Keys(KeyCode.DownArrow, KeyCode.S);
                case "Jump": return Keys(KeyCode.Space, KeyCode.Space);
                default: return 0f;
            }
        }

        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        public static bool GetButton(string buttonName) { return GetAxis(buttonName) != 0f; }

        static float Keys(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }
        #endregion

        #region TOUCHES
        public static int touchCount { get { return s_touches.Length; } }

        public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }

        public static Touch GetTouch(int index) { return s_touches[index]; }
        #endregion

        #region HOST
        internal static void Queue(KeyCode key, bool pressed) { s_queue.Add(new KeyValuePair<KeyCode, bool>(key, pressed)); }

        internal static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }

        internal static void SetTouches(Touch[] touches) { s_nextTouches = touches; }

        /// <summary>At the start of a frame: told presses and releases take effect (a release of a key
        /// pressed in this same frame waits for the next); touches told replace the last ones, which
        /// otherwise stand still, ended ones gone.</summary>
        internal static void NextFrame()
        {
            s_down.Clear();
            s_up.Clear();
            List<KeyValuePair<KeyCode, bool>> later = new List<KeyValuePair<KeyCode, bool>>();
            foreach (var e in s_queue)
                if (later.Count > 0 || (!e.Value && s_down.Contains(e.Key))) later.Add(e);
                else if (e.Value && s_held.Add(e.Key)) s_down.Add(e.Key);
                else if (!e.Value && s_held.Remove(e.Key)) s_up.Add(e.Key);
            s_queue.Clear();
            s_queue.AddRange(later);

            if (s_nextTouches != null) s_touches = s_nextTouches;
            else s_touches = s_touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                .Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToArray();
            s_nextTouches = null;

            // As Unity's simulateMouseWithTouches: the first touch moves the mouse and holds its left button.
            bool touching = s_touches.Length > 0 && s_touches[0].phase != TouchPhase.Ended && s_touches[0].phase != TouchPhase.Canceled;
            if (s_touches.Length > 0) mousePosition = s_touches[0].position;
            if (touching && !s_touchMouse && s_held.Add(KeyCode.Mouse0)) s_down.Add(KeyCode.Mouse0);
            else if (!touching && s_touchMouse && s_held.Remove(KeyCode.Mouse0)) s_up.Add(KeyCode.Mouse0);
            s_touchMouse = touching;
        }

        internal static void Clear()
        {
            s_held.Clear();
            s_down.Clear();
            s_up.Clear();
            s_queue.Clear();
            s_axes.Clear();
            s_touches = new Touch[0];
            s_nextTouches = null;
            s_touchMouse = false;
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
        #endregion
    }
}
