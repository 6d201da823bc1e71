// Stand-in for Unity's Input: the Player's pointer (a finger or a mouse button), keys, the scroll wheel and the axes they move, and the device's GPS.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Only a few of Unity's key codes exist in this stub.
    /// </summary>
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323, Mouse1 = 324 }

    public static class Input
    {
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static bool mouseHeld, mouseDown, mouseUp;
        static int mouseButton;
        static Vector2 mouseDelta;

        public static Vector3 mousePosition { get; set; }
        public static LocationService location { get; } = new LocationService();

        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        /// <summary>
        /// Only one mouse button is tracked at a time here, the last one given to SetPointer, while
        /// Unity tracks each button on its own.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == mouseButton && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == mouseButton && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == mouseButton && mouseUp; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        /// <summary>The keys give the whole axis at once (Unity eases it in); the mouse axes are the pointer's move this frame times 0.1, Unity's sensitivity.</summary>
        public static float GetAxis(string axis)
        {
            switch (axis)
            {
                case "Horizontal": return KeyAxis(KeyCode.D, KeyCode.RightArrow) - KeyAxis(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return KeyAxis(KeyCode.W, KeyCode.UpArrow) - KeyAxis(KeyCode.S, KeyCode.DownArrow);
                case "Mouse X": return mouseDelta.x * 0.1f;
                case "Mouse Y": return mouseDelta.y * 0.1f;
            }
            // An unknown axis name gives 0 here, while Unity throws an ArgumentException for an
            // axis that is not set up.
            return axes.TryGetValue(axis, out float v) ? v : 0f;
        }
        static float KeyAxis(KeyCode a, KeyCode b) { return GetKey(a) || GetKeyDown(a) || GetKey(b) || GetKeyDown(b) ? 1f : 0f; }
        public static float GetAxisRaw(string axis) { return GetAxis(axis); }

        /// <summary>The Player's hand: a pointer at a screen point, in a phase: one finger, or a mouse button other than the left (no touch).</summary>
        public static void SetPointer(Vector2 position, TouchPhase phase, int button = 0)
        {
            Vector2 last = touchList.Count > 0 ? touchList[0].position : (Vector2)mousePosition;
            touchList.Clear();
            if (button == 0) touchList.Add(new Touch { fingerId = 0, position = position, phase = phase });
            mouseDelta = phase == TouchPhase.Began ? Vector2.zero : position - last;
            mouseButton = button;
            mousePosition = position;
            if (phase == TouchPhase.Began) { mouseDown = true; mouseHeld = true; }
            if (phase == TouchPhase.Ended) { mouseUp = true; mouseHeld = false; }
        }
        public static void PressKey(KeyCode key) { down.Add(key); up.Add(key); }
        /// <summary>The Player's scroll wheel: the "Mouse ScrollWheel" axis for one frame.</summary>
        public static void Scroll(float amount) { axes["Mouse ScrollWheel"] = amount; }

        internal static void EndFrame()
        {
            for (int i = touchList.Count - 1; i >= 0; i--)
            {
                Touch t = touchList[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { touchList.RemoveAt(i); continue; }
                if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) { t.phase = TouchPhase.Stationary; touchList[i] = t; }
            }
            mouseDown = mouseUp = false;
            mouseDelta = Vector2.zero;
            down.Clear();
            up.Clear();
            axes.Clear();
        }
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
    }

    /// <summary>The device's GPS: the Player sets whether it is enabled and where it is.</summary>
    public class LocationService
    {
        public bool isEnabledByUser { get; set; } = true;
        public LocationServiceStatus status { get; set; } = LocationServiceStatus.Stopped;
        public LocationInfo lastData { get; set; } = new LocationInfo { latitude = 39.9042f, longitude = 116.4074f };
        /// <summary>
        /// Start goes straight to Running or Failed here, while Unity's service first passes
        /// through Initializing.
        /// </summary>
        public void Start() { status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { Start(); }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }
}
