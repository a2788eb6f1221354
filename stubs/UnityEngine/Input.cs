// Stand-in for Unity's Input: no device; the start's typed commands set the pointer and keys that
// the scripts poll during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323, Mouse1 = 324 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    public static class Input
    {
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static int frame = -1;

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// These values are fixed here: no touch support, LandscapeLeft orientation and zero
        /// acceleration. Unity reads them from the device.
        /// </summary>
        public static bool touchSupported => false;
        public static DeviceOrientation deviceOrientation => DeviceOrientation.LandscapeLeft;
        public static Vector3 acceleration => Vector3.zero;
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;
        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();

        public static Touch GetTouch(int index) => touchList[index];

        static void Roll()
        {
            if (frame == Time.frameCount) return;
            frame = Time.frameCount;
        }

        /// <summary>Sets a key or mouse button as pressed or released for the next frame (used by the start).</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            Roll();
            if (pressed) { held.Add(key); down.Add(key); } else { held.Remove(key); up.Add(key); }
        }

        /// <summary>Clears the one-frame flags; the engine calls it after each frame.</summary>
        internal static void EndFrame() { down.Clear(); up.Clear(); touchList.Clear(); }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// Key names are ignored, and this overload and the next give false. Unity maps names such
        /// as "space" to keys.
        /// </summary>
        public static bool GetKey(string key) => false;
        public static bool GetKeyDown(string key) => false;
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
        /// <summary>
        /// Axes always read 0 and named buttons are never held, unlike Unity, which reads them from
        /// the configured input axes.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude => Quaternion.identity;
    }
}
