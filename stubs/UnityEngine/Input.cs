// Stand-in for UnityEngine (the Unity engine): Input (mouse and keys, fed by the host through SetMouse/PressKey), KeyCode
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Queue<(Vector3, bool)> mouse = new Queue<(Vector3, bool)>();
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        static bool held, down;

        public static Vector3 mousePosition { get; private set; }

        public static void SetMouse(Vector3 screenPos, bool held) => mouse.Enqueue((screenPos, held));
        public static void PressKey(KeyCode k) => pressed.Add(k);

        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetKey(KeyCode key) => keys.Contains(key);

        internal static void Begin()
        {
            if (mouse.Count > 0)
            {
                var (p, h) = mouse.Dequeue();
                mousePosition = p; down = h && !held; held = h;
            }
            keys = pressed;
            pressed = new HashSet<KeyCode>();
        }

        internal static void End()
        {
            down = false;
            keys.Clear();
        }

        internal static void Clear()
        {
            mouse.Clear(); pressed.Clear(); keys.Clear();
            held = down = false;
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        Escape = 27, Space = 32, A = 97, D = 100, Q = 113
    }
}
