// Stand-in for Unity's Time and Input (Unity can't run here): time advances by EngineHost.Step; keys and mouse are set by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    // No touch screen: the host drives the mouse (button 0) and keys. "Down/up this frame" flags hold for one Step.
    public static class Input
    {
        static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>();
        static bool _button, _pendingDown, _pendingUp, _buttonDown, _buttonUp;
        static Vector3 _mouse;

        public static bool touchSupported => false;
        public static int touchCount => 0;
        public static bool mousePresent => true;
        public static Vector3 mousePosition => _mouse;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        /// <summary>
        /// Buttons 1 and 2 always read false in this stub because no host call sets them, while
        /// Unity reports the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && _button;
        public static bool GetMouseButtonDown(int button) => button == 0 && _buttonDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && _buttonUp;

        internal static void Press(KeyCode key) => _pressed.Add(key);

        internal static void SetMouse(Vector2 position, bool buttonDown)
        {
            _mouse = new Vector3(position.x, position.y, 0);
            if (buttonDown == _button) return;
            _button = buttonDown;
            if (buttonDown) _pendingDown = true; else _pendingUp = true;
        }

        internal static void BeginFrame()
        {
            _down.UnionWith(_pressed);
            _pressed.Clear();
            _buttonDown = _pendingDown;
            _buttonUp = _pendingUp;
            _pendingDown = _pendingUp = false;
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _buttonDown = _buttonUp = false;
        }

        internal static void Clear()
        {
            EndFrame();
            _pressed.Clear();
            _button = _pendingDown = _pendingUp = false;
            _mouse = Vector3.zero;
        }
    }
}
