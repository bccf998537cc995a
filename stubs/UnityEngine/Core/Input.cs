// Stand-in for UnityEngine.Input and KeyCode (Unity engine, not available here): keyboard state fed by Host.Press/Release/Tap.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Clear, Return, Pause, Escape, Space, Delete, Insert, Home, End, PageUp, PageDown,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, LeftCommand, RightCommand,
        Minus, Equals, Comma, Period, Slash, Semicolon, Quote, BackQuote, LeftBracket, RightBracket, Backslash,
        Mouse0, Mouse1, Mouse2, JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        internal static void Press(KeyCode key)
        {
            if (held.Add(key)) pressed.Add(key);
        }

        internal static void Release(KeyCode key)
        {
            if (held.Remove(key)) released.Add(key);
        }

        internal static void BeginFrame()
        {
            down = new HashSet<KeyCode>(pressed);
            up = new HashSet<KeyCode>(released);
            pressed.Clear();
            released.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            pressed.Clear();
            released.Clear();
            down.Clear();
            up.Clear();
        }

        public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool anyKey => held.Count > 0 || down.Count > 0;
        public static bool anyKeyDown => down.Count > 0;

        /// <summary>
        /// Returns the raw value here, so it jumps straight to -1, 0 or 1, whereas Unity's GetAxis
        /// eases toward it by the axis sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                // Only keyboard keys feed these axes here, while Unity's default axes also read a
                // joystick.
                case "Horizontal": return Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
                default: throw new System.ArgumentException($"Input Axis {axisName} is not setup.");
            }
        }

        static float Axis(KeyCode pos, KeyCode altPos, KeyCode neg, KeyCode altNeg) =>
            (GetKey(pos) || GetKey(altPos) ? 1f : 0f) - (GetKey(neg) || GetKey(altNeg) ? 1f : 0f);
    }
}
