// Stand-in for UnityEngine.Input and KeyCode (Unity engine API): no device; nothing is pressed unless a
// caller sets it with SetKey / SetMouseButton / mousePosition (for tests and the host).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Space = 32,
        K = 107,
        L = 108,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }

    public static class Input
    {
        private static readonly HashSet<string> _heldKeys = new HashSet<string>();
        // Frame (Time.frameCount) in which GetKeyDown / GetKeyUp answers true.
        private static readonly Dictionary<string, int> _downFrame = new Dictionary<string, int>();
        private static readonly Dictionary<string, int> _upFrame = new Dictionary<string, int>();
        private static readonly bool[] _heldButtons = new bool[3];
        private static readonly int[] _buttonDownFrame = { -1, -1, -1 };
        private static readonly int[] _buttonUpFrame = { -1, -1, -1 };

        /// <summary>Pointer position in screen pixels, origin bottom-left.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => GetKeyDown(KeyName(key));
        public static bool GetKeyDown(string name) => _downFrame.TryGetValue(name, out int f) && f == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => GetKeyUp(KeyName(key));
        public static bool GetKeyUp(string name) => _upFrame.TryGetValue(name, out int f) && f == Time.frameCount;

        public static bool GetMouseButton(int button) => _heldButtons[button];
        public static bool GetMouseButtonDown(int button) => _buttonDownFrame[button] == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => _buttonUpFrame[button] == Time.frameCount;

        /// <summary>
        /// Presses or releases a key. GetKeyDown / GetKeyUp answer true during the next frame (EngineLoop.Step),
        /// as Unity reads input at the start of a frame.
        /// </summary>
        public static void SetKey(KeyCode key, bool pressed) => SetKey(KeyName(key), pressed);

        public static void SetKey(string name, bool pressed)
        {
            if (pressed && _heldKeys.Add(name))
            {
                _downFrame[name] = Time.frameCount + 1;
            }
            else if (!pressed && _heldKeys.Remove(name))
            {
                _upFrame[name] = Time.frameCount + 1;
            }
        }

        /// <summary>Button 0 is left, 1 right, 2 middle; Down/Up as for SetKey.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !_heldButtons[button])
            {
                _heldButtons[button] = true;
                _buttonDownFrame[button] = Time.frameCount + 1;
            }
            else if (!pressed && _heldButtons[button])
            {
                _heldButtons[button] = false;
                _buttonUpFrame[button] = Time.frameCount + 1;
            }
        }

        /// <summary>Releases everything at once, without Up events.</summary>
        public static void ResetInputAxes()
        {
            _heldKeys.Clear();
            _downFrame.Clear();
            _upFrame.Clear();
            for (int i = 0; i < _heldButtons.Length; i++)
            {
                _heldButtons[i] = false;
                _buttonDownFrame[i] = -1;
                _buttonUpFrame[i] = -1;
            }
        }

        /// <summary>Unity's name of a key for the string overloads.</summary>
        private static string KeyName(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.UpArrow: return "up";
                case KeyCode.DownArrow: return "down";
                case KeyCode.RightArrow: return "right";
                case KeyCode.LeftArrow: return "left";
                default: return key.ToString().ToLowerInvariant();
            }
        }
    }
}
