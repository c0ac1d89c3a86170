// Stand-in for Unity 4.6's Input: keys, axes, mouse, touches and joystick names as the Host sets them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Stationary (2) is absent here; Unity's TouchPhase has it for a finger that touches the
    /// screen without moving.
    /// </summary>
    public enum TouchPhase { Began = 0, Moved = 1, Ended = 3, Canceled = 4 }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public sealed class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static bool[] buttons = new bool[3], lastButtons = new bool[3];
        internal static bool releaseClick;
        internal static Vector3 mouse;
        internal static Vector2 scroll;
        internal static string typedText;
        internal static Touch[] touches = new Touch[0];
        internal static string[] joysticks = new string[0];
        static Dictionary<string, KeyCode> names;

        internal static void Reset()
        {
            keys.Clear(); lastKeys.Clear(); axes.Clear();
            buttons = new bool[3]; lastButtons = new bool[3];
            releaseClick = false; mouse = Vector3.zero; scroll = Vector2.zero; typedText = null;
            touches = new Touch[0]; joysticks = new string[0];
        }
        internal static void EndFrame()
        {
            lastKeys = new HashSet<KeyCode>(keys);
            lastButtons = (bool[])buttons.Clone();
            if (releaseClick) { buttons[0] = false; releaseClick = false; }
            scroll = Vector2.zero;
            typedText = null;
        }

        // Unity's key names: "a", "1", "return", "left shift", "up", "[1]", "joystick 1 button 0" ...
        internal static KeyCode ToKeyCode(string name)
        {
            if (names == null)
            {
                names = new Dictionary<string, KeyCode>();
                foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) { string n = KeyName(k); if (!names.ContainsKey(n)) names[n] = k; }
            }
            KeyCode code;
            if (names.TryGetValue(name.ToLowerInvariant(), out code)) return code;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
        static string KeyName(KeyCode k)
        {
            string s = k.ToString();
            if (s.StartsWith("Alpha")) return s.Substring(5);
            if (s.StartsWith("Keypad") && s.Length == 7) return "[" + s.Substring(6) + "]";
            if (s.EndsWith("Arrow")) return s.Substring(0, s.Length - 5).ToLowerInvariant();
            if (s.StartsWith("Joystick"))
            {
                int b = s.IndexOf("Button");
                string stick = s.Substring(8, b - 8);
                return "joystick " + (stick.Length > 0 ? stick + " " : "") + "button " + s.Substring(b + 6);
            }
            if (s.StartsWith("Mouse")) return "mouse " + s.Substring(5);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in s) { if (char.IsUpper(c) && sb.Length > 0) sb.Append(' '); sb.Append(char.ToLowerInvariant(c)); }
            return sb.ToString();
        }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }
        public static bool GetKey(string name) { return GetKey(ToKeyCode(name)); }
        /// <summary>
        /// An axis with no value gives 0 here; Unity throws an ArgumentException when the axis is
        /// not set up in the input manager.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }
        public static bool GetMouseButton(int button) { return buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return buttons[button] && !lastButtons[button]; }
        public static bool GetMouseButtonUp(int button) { return !buttons[button] && lastButtons[button]; }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static int touchCount { get { return touches.Length; } }
        public static Vector3 mousePosition { get { return mouse; } }
        public static Vector2 mouseScrollDelta { get { return scroll; } }
    }
}
