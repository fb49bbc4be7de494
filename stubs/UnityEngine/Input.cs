// Stand-in for UnityEngine.Input (engine): buttons, keys and axes as the host sets them.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Input state fed by the host (<see cref="SetButton"/>, <see cref="SetAxis"/>).</summary>
    public static class Input
    {
        static readonly HashSet<string> s_Held = new HashSet<string>(), s_Down = new HashSet<string>(), s_Up = new HashSet<string>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>Host entry: presses or releases a button, key (KeyCode name) or mouse button ("mouse0").</summary>
        public static void SetButton(string name, bool pressed)
        {
            if (pressed && s_Held.Add(name)) s_Down.Add(name);
            else if (!pressed && s_Held.Remove(name)) s_Up.Add(name);
        }

        /// <summary>Host entry: sets an axis value, kept until set again.</summary>
        public static void SetAxis(string name, float value) { s_Axes[name] = value; }

        internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); }

        public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static bool GetButton(string buttonName) { return s_Held.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return s_Down.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return s_Up.Contains(buttonName); }
        public static bool GetKey(KeyCode key) { return s_Held.Contains(key.ToString()); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key.ToString()); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key.ToString()); }
        public static bool GetMouseButton(int button) { return s_Held.Contains("mouse" + button); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains("mouse" + button); }
        public static bool GetMouseButtonUp(int button) { return s_Up.Contains("mouse" + button); }
    }

    public enum KeyCode
    {
        None, A, D, H, Q, R, S, W, X, Z, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4,
        UpArrow, DownArrow, LeftShift, RightShift
    }
}
