// A stand-in for the Unity engine, written for this project: input (mouse, keys, typed text, wheel and
// touches) as state that the host sets between frames; the scripts read it as Unity's Input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    /// <summary>
    /// One finger on the screen. The host fills these in and hands them to Input.SetTouches.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Exclaim = 33,
        DoubleQuote = 34,
        Hash = 35,
        Dollar = 36,
        Ampersand = 38,
        Quote = 39,
        LeftParen = 40,
        RightParen = 41,
        Asterisk = 42,
        Plus = 43,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Colon = 58,
        Semicolon = 59,
        Less = 60,
        Equals = 61,
        Greater = 62,
        Question = 63,
        At = 64,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        Caret = 94,
        Underscore = 95,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        F13 = 294,
        F14 = 295,
        F15 = 296,
        Numlock = 300,
        CapsLock = 301,
        ScrollLock = 302,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        RightCommand = 309,
        RightApple = 309,
        LeftCommand = 310,
        LeftApple = 310,
        LeftWindows = 311,
        RightWindows = 312,
        AltGr = 313,
        Help = 315,
        Print = 316,
        SysReq = 317,
        Break = 318,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329,
    }

    /// <summary>
    /// Input state. The host sets it between frames with the Set* and Add* calls; the frame loop
    /// calls EndFrame after each frame, which clears what lasts one frame (the Down and Up flags,
    /// the wheel). Each host input also becomes an IMGUI Event for the frame's OnGUI.
    /// </summary>
    public static class Input
    {
        const int ButtonCount = 3;
        // Unity's default sensitivity of the "Mouse X" and "Mouse Y" axes, per pixel moved.
        const float MouseAxisSensitivity = 0.1f;
        // The wheel axis gives 0.1 a notch, the IMGUI event 3 lines a notch.
        const float WheelLinesPerAxisUnit = 30f;

        static Vector3 s_mousePosition;
        static Vector3 s_lastFrameMousePosition;
        static readonly bool[] s_button = new bool[ButtonCount];
        static readonly bool[] s_buttonDown = new bool[ButtonCount];
        static readonly bool[] s_buttonUp = new bool[ButtonCount];
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        static float s_scroll;
        static readonly List<Touch> s_touches = new List<Touch>();
        static readonly List<Event> s_events = new List<Event>();

        #region what the scripts read
        public static Vector3 mousePosition
        {
            get { return s_mousePosition; }
        }

        public static bool GetMouseButton(int button)
        {
            return button >= 0 && button < ButtonCount && s_button[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button < ButtonCount && s_buttonDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button >= 0 && button < ButtonCount && s_buttonUp[button];
        }

        public static bool GetKey(KeyCode key)
        {
            return s_keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        /// <summary>
        /// True in the frame a key or a mouse button went down.
        /// </summary>
        public static bool anyKeyDown
        {
            get
            {
                if (s_keysDown.Count > 0)
                    return true;
                for (int i = 0; i < ButtonCount; ++i)
                {
                    if (s_buttonDown[i])
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// "Mouse X" and "Mouse Y" are the mouse movement since the last frame times 0.1 a pixel;
        /// "Mouse ScrollWheel" is the wheel of this frame (positive away from the user). Other axes
        /// are not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X":
                    return (s_mousePosition.x - s_lastFrameMousePosition.x) * MouseAxisSensitivity;
                case "Mouse Y":
                    return (s_mousePosition.y - s_lastFrameMousePosition.y) * MouseAxisSensitivity;
                case "Mouse ScrollWheel":
                    return s_scroll;
                default:
                    throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        public static int touchCount
        {
            get { return s_touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_touches.Count)
                throw new ArgumentOutOfRangeException("index", "Index out of bounds.");
            return s_touches[index];
        }
        #endregion

        #region what the host sets
        /// <summary>
        /// Moves the mouse (pixels, origin at the bottom left). While a button is held this is a
        /// drag for IMGUI.
        /// </summary>
        public static void SetMousePosition(Vector3 position)
        {
            Vector3 previous = s_mousePosition;
            s_mousePosition = new Vector3(position.x, position.y, 0f);

            int held = -1;
            for (int i = 0; i < ButtonCount; ++i)
            {
                if (s_button[i])
                {
                    held = i;
                    break;
                }
            }
            if (held >= 0)
            {
                Event e = NewEvent(EventType.MouseDrag);
                e.button = held;
                e.delta = new Vector2(s_mousePosition.x - previous.x, previous.y - s_mousePosition.y);
                s_events.Add(e);
            }
        }

        /// <summary>
        /// Presses (down true) or releases a mouse button (0 left, 1 right, 2 middle) at the
        /// current mouse position.
        /// </summary>
        public static void SetMouseButton(int button, bool down)
        {
            if (button < 0 || button >= ButtonCount)
                throw new ArgumentOutOfRangeException("button");
            if (s_button[button] == down)
                return;

            s_button[button] = down;
            if (down)
                s_buttonDown[button] = true;
            else
                s_buttonUp[button] = true;

            Event e = NewEvent(down ? EventType.MouseDown : EventType.MouseUp);
            e.button = button;
            s_events.Add(e);
        }

        /// <summary>
        /// Presses (down true) or releases a key. Typed characters come separately, through
        /// AddInputString.
        /// </summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (s_keys.Contains(key) == down)
                return;

            if (down)
            {
                s_keys.Add(key);
                s_keysDown.Add(key);
            }
            else
            {
                s_keys.Remove(key);
            }

            Event e = NewEvent(down ? EventType.KeyDown : EventType.KeyUp);
            e.keyCode = key;
            s_events.Add(e);
        }

        /// <summary>
        /// Types text: each printable character (and '\n') becomes an IMGUI KeyDown event carrying
        /// that character.
        /// </summary>
        public static void AddInputString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            foreach (char c in text)
            {
                if (c == '\n' || c == '\r' || !char.IsControl(c))
                {
                    Event e = NewEvent(EventType.KeyDown);
                    e.character = c == '\r' ? '\n' : c;
                    s_events.Add(e);
                }
            }
        }

        /// <summary>
        /// Turns the wheel in this frame: the value "Mouse ScrollWheel" gives (0.1 a notch,
        /// positive away from the user).
        /// </summary>
        public static void SetMouseScroll(float delta)
        {
            s_scroll += delta;
            Event e = NewEvent(EventType.ScrollWheel);
            e.delta = new Vector2(0f, -delta * WheelLinesPerAxisUnit);
            s_events.Add(e);
        }

        /// <summary>
        /// Replaces the fingers on the screen. After each frame, Began and Moved touches become
        /// Stationary with no delta, and Ended and Canceled ones are lifted.
        /// </summary>
        public static void SetTouches(params Touch[] touches)
        {
            s_touches.Clear();
            if (touches != null)
                s_touches.AddRange(touches);
        }
        #endregion

        #region hooks of the stand-in
        /// <summary>
        /// Called by the frame loop at the end of each frame.
        /// </summary>
        internal static void EndFrame()
        {
            for (int i = 0; i < ButtonCount; ++i)
            {
                s_buttonDown[i] = false;
                s_buttonUp[i] = false;
            }
            s_keysDown.Clear();
            s_scroll = 0f;
            s_lastFrameMousePosition = s_mousePosition;

            for (int i = s_touches.Count - 1; i >= 0; --i)
            {
                Touch t = s_touches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    s_touches.RemoveAt(i);
                    continue;
                }
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                s_touches[i] = t;
            }
        }

        /// <summary>
        /// Back to no input at all, for a fresh world.
        /// </summary>
        internal static void ResetState()
        {
            s_mousePosition = Vector3.zero;
            s_lastFrameMousePosition = Vector3.zero;
            for (int i = 0; i < ButtonCount; ++i)
            {
                s_button[i] = false;
                s_buttonDown[i] = false;
                s_buttonUp[i] = false;
            }
            s_keys.Clear();
            s_keysDown.Clear();
            s_scroll = 0f;
            s_touches.Clear();
            s_events.Clear();
        }

        /// <summary>
        /// The IMGUI events of the host's input since the last call, in the order it came.
        /// </summary>
        internal static List<Event> TakeEvents()
        {
            List<Event> events = new List<Event>(s_events);
            s_events.Clear();
            return events;
        }

        /// <summary>
        /// The modifier keys held now.
        /// </summary>
        internal static EventModifiers modifiers
        {
            get
            {
                EventModifiers m = EventModifiers.None;
                if (s_keys.Contains(KeyCode.LeftShift) || s_keys.Contains(KeyCode.RightShift))
                    m |= EventModifiers.Shift;
                if (s_keys.Contains(KeyCode.LeftControl) || s_keys.Contains(KeyCode.RightControl))
                    m |= EventModifiers.Control;
                if (s_keys.Contains(KeyCode.LeftAlt) || s_keys.Contains(KeyCode.RightAlt))
                    m |= EventModifiers.Alt;
                if (s_keys.Contains(KeyCode.LeftCommand) || s_keys.Contains(KeyCode.RightCommand))
                    m |= EventModifiers.Command;
                return m;
            }
        }

        /// <summary>
        /// The mouse in GUI coordinates: y measured from the top of the screen.
        /// </summary>
        internal static Vector2 guiMousePosition
        {
            get { return new Vector2(s_mousePosition.x, Screen.height - s_mousePosition.y); }
        }

        static Event NewEvent(EventType type)
        {
            Event e = new Event();
            e.type = type;
            e.absoluteMousePosition = guiMousePosition;
            e.modifiers = modifiers;
            return e;
        }
        #endregion
    }
}
