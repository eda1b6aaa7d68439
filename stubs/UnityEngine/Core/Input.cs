// Stand-in for UnityEngine's Input (Unity engine is not available here): fed by the host or tests through
// SetMousePosition / SetMouseButton / PressKey; a press or release shows for the one next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, Space = 32, B = 98, L = 108, M = 109, W = 119, Keypad2 = 258, Keypad3 = 259 }

    public static class Input
    {
        static Vector3 mouse, lastMouse;
        static readonly bool[] held = new bool[3];
        static readonly int[] downAt = { -1, -1, -1 }, upAt = { -1, -1, -1 };
        static readonly Dictionary<KeyCode, int> keyAt = new Dictionary<KeyCode, int>();

        public static Vector3 mousePosition { get { return mouse; } }
        /// <summary>
        /// Always 0; Unity counts the current touches.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return downAt[button] == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return upAt[button] == Time.frameCount; }
        /// <summary>
        /// True only on the frame a key was pressed, because no held state is kept for keys;
        /// Unity's GetKey stays true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
        public static bool GetKeyDown(KeyCode key) { return keyAt.TryGetValue(key, out var f) && f == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { return keyAt.TryGetValue(key, out var f) && f + 1 == Time.frameCount; }
        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse X") return (mouse.x - lastMouse.x) * 0.1f;
            if (axisName == "Mouse Y") return (mouse.y - lastMouse.y) * 0.1f;
            return 0f;
        }

        public static void SetMousePosition(Vector3 p) { mouse = p; }
        public static void SetMouseButton(int button, bool down)
        {
            if (held[button] == down) return;
            held[button] = down;
            if (down) downAt[button] = Time.frameCount; else upAt[button] = Time.frameCount;
        }
        public static void PressKey(KeyCode key) { keyAt[key] = Time.frameCount; }

        internal static void EndFrame() { lastMouse = mouse; }
        internal static void Reset()
        {
            mouse = lastMouse = new Vector3(0f, 0f, 0f);
            for (int i = 0; i < 3; i++) { held[i] = false; downAt[i] = upAt[i] = -1; }
            keyAt.Clear();
        }
    }
}
