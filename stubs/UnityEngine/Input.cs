// Stand-in for UnityEngine (the Unity engine): Input (mouse and keys, fed by the host through SetMouse/PressKey), KeyCode
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        /// <summary>
        /// 宿主送来的鼠标状态，每帧取一个
        /// </summary>
        private static readonly Queue<MouseState> m_MouseStates = new Queue<MouseState>();
        private static HashSet<KeyCode> m_PressedKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> m_FrameKeys = new HashSet<KeyCode>();
        private static bool m_ButtonHeld;
        private static bool m_ButtonDown;

        private struct MouseState
        {
            public Vector3 position;
            public bool held;
        }

        public static Vector3 mousePosition { get; private set; }

        public static void SetMouse(Vector3 screenPos, bool held)
        {
            m_MouseStates.Enqueue(new MouseState { position = screenPos, held = held });
        }

        public static void PressKey(KeyCode key)
        {
            m_PressedKeys.Add(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && m_ButtonDown;
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 is tracked here. Unity also reports the right and middle buttons.
            return button == 0 && m_ButtonHeld;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return m_FrameKeys.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            // This is the same test as GetKeyDown, so a key counts only in the frame after
            // PressKey. Unity's GetKey stays true on every frame the key is held.
            return m_FrameKeys.Contains(key);
        }

        internal static void Begin()
        {
            if (m_MouseStates.Count > 0)
            {
                MouseState state = m_MouseStates.Dequeue();
                mousePosition = state.position;
                m_ButtonDown = state.held && !m_ButtonHeld;
                m_ButtonHeld = state.held;
            }
            m_FrameKeys = m_PressedKeys;
            m_PressedKeys = new HashSet<KeyCode>();
        }

        internal static void End()
        {
            m_ButtonDown = false;
            m_FrameKeys.Clear();
        }

        internal static void Clear()
        {
            m_MouseStates.Clear();
            m_PressedKeys.Clear();
            m_FrameKeys.Clear();
            m_ButtonHeld = false;
            m_ButtonDown = false;
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        A = 97,
        D = 100,
        Q = 113
    }
}
