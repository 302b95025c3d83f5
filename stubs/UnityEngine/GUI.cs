// A stand-in for the Unity engine, written for this project: the immediate-mode GUI (GUI, GUILayout,
// GUIUtility, GUIStyle, GUIContent, GUISkin). Nothing is drawn. Controls answer the host's input: a
// button or toggle is clicked when the host's mouse press and release both fall inside it, and a text
// area takes what the host types while it has keyboard focus. GUILayout stacks rects from the top
// left of its area, 20 pixels a line unless a height is given, and text measures 8 pixels a
// character.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// GUI, GUILayout and GUIUtility hand their work to GUIState, which keeps two kinds of state.
    /// The first belongs to the pass under way: the coordinate offset, the clip rect, the group
    /// stack, the control counter and the pending control name, all cleared by BeginPass and
    /// EndPass. The second lasts between passes: keyboard focus, the last left press, control
    /// names, state objects and the measured size of each scroll view's content. Control ids come
    /// from a counter that restarts every pass, so a control keeps its id, name, TextEditor and
    /// scroll bounds only while controls are made in the same order each pass. Each layout control
    /// reserves the next rect along the innermost group. Opening an area, scroll view or window
    /// shifts the offset and narrows the clip until the matching End call pops that group.
    /// </summary>
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }

    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3,
    }

    public enum ImagePosition
    {
        ImageLeft = 0,
        ImageAbove = 1,
        ImageOnly = 2,
        TextOnly = 3,
    }

    public enum TextClipping
    {
        Overflow = 0,
        Clip = 1,
    }

    public class GUIContent
    {
        public string text;
        public Texture image;
        public string tooltip;

        public GUIContent()
        {
            text = string.Empty;
            tooltip = string.Empty;
        }

        public GUIContent(string text)
            : this()
        {
            this.text = text;
        }
    }

    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int horizontal
        {
            get { return left + right; }
        }

        public int vertical
        {
            get { return top + bottom; }
        }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;

        internal GUIStyleState Copy()
        {
            GUIStyleState s = new GUIStyleState();
            s.background = background;
            s.textColor = textColor;
            return s;
        }
    }

    public class GUIStyle
    {
        /// <summary>
        /// The plain text metrics of this stand-in.
        /// </summary>
        internal const float CharWidth = 8f;
        internal const float LineHeight = 20f;

        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public RectOffset padding = new RectOffset();
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public ImagePosition imagePosition = ImagePosition.ImageLeft;
        public FontStyle fontStyle = FontStyle.Normal;
        public TextClipping clipping = TextClipping.Overflow;
        public bool wordWrap;
        public Font font;
        public int fontSize;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            if (other == null)
                return;
            normal = other.normal.Copy();
            active = other.active.Copy();
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            alignment = other.alignment;
            imagePosition = other.imagePosition;
            fontStyle = other.fontStyle;
            clipping = other.clipping;
            wordWrap = other.wordWrap;
            font = other.font;
            fontSize = other.fontSize;
        }

        /// <summary>
        /// 8 pixels a character of the longest line, 20 a line, plus the padding.
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string text = (content != null && content.text != null) ? content.text : string.Empty;
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                int length = line.TrimEnd('\r').Length;
                if (length > longest)
                    longest = length;
            }
            return new Vector2(longest * CharWidth + padding.horizontal, lines.Length * LineHeight + padding.vertical);
        }
    }

    public sealed class GUISettings
    {
        public Color cursorColor = Color.white;
    }

    public sealed class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();

        readonly GUISettings m_Settings = new GUISettings();

        public GUISettings settings
        {
            get { return m_Settings; }
        }
    }

    public sealed class GUILayoutOption
    {
        internal enum Type
        {
            Width,
            Height,
            MinWidth,
            MinHeight,
            ExpandWidth,
            ExpandHeight,
        }

        internal readonly Type type;
        internal readonly float value;

        internal GUILayoutOption(Type type, float value)
        {
            this.type = type;
            this.value = value;
        }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static bool s_enabled = true;
        static GUISkin s_skin;

        /// <summary>
        /// While false, controls ignore input. Set back to true at each OnGUI pass.
        /// </summary>
        public static bool enabled
        {
            get { return s_enabled; }
            set { s_enabled = value; }
        }

        public static GUISkin skin
        {
            get
            {
                if (s_skin == null)
                    s_skin = new GUISkin();
                return s_skin;
            }
        }

        public static void Box(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text)
        {
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static bool Button(Rect position, string text)
        {
            GUIState.NewControl();
            return GUIState.DoButton(position);
        }

        /// <summary>
        /// Calls func at once with the window's rect as the coordinate frame. Windows cannot be
        /// dragged, so the rect comes back unchanged.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            // The window function runs here, inline within the caller's OnGUI, so later controls
            // already see any input it used. Unity instead calls window functions later in the GUI
            // pass.
            GUIState.BeginWindow(clientRect);
            try
            {
                if (func != null)
                    func(id);
            }
            finally
            {
                GUIState.EndWindow();
            }
            return clientRect;
        }

        /// <summary>
        /// Does nothing in this stub, so the window order never changes. Unity moves the window to
        /// the front.
        /// </summary>
        public static void BringWindowToFront(int windowID)
        {
        }

        /// <summary>
        /// Does nothing in this stub. Unity gives the window focus.
        /// </summary>
        public static void FocusWindow(int windowID)
        {
        }

        /// <summary>
        /// Names the next control drawn, for FocusControl and GetNameOfFocusedControl.
        /// </summary>
        public static void SetNextControlName(string name)
        {
            GUIState.nextControlName = name;
        }

        public static string GetNameOfFocusedControl()
        {
            return GUIState.NameOf(GUIState.keyboardControl);
        }

        /// <summary>
        /// Gives keyboard focus to the control of that name: at once if one was drawn with it, and
        /// to the next one drawn with it.
        /// </summary>
        public static void FocusControl(string name)
        {
            GUIState.FocusControl(name);
        }

        internal static void ResetState()
        {
            s_enabled = true;
            s_skin = null;
            GUIState.ResetState();
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption(GUILayoutOption.Type.Width, width);
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption(GUILayoutOption.Type.Height, height);
        }

        public static GUILayoutOption MinWidth(float minWidth)
        {
            return new GUILayoutOption(GUILayoutOption.Type.MinWidth, minWidth);
        }

        public static GUILayoutOption MinHeight(float minHeight)
        {
            return new GUILayoutOption(GUILayoutOption.Type.MinHeight, minHeight);
        }

        public static GUILayoutOption ExpandWidth(bool expand)
        {
            // NextRect and BeginScrollView never read an Expand option, so this has no effect in
            // this stub. In Unity it controls whether the control stretches to fill the free
            // space.
            return new GUILayoutOption(GUILayoutOption.Type.ExpandWidth, expand ? 1f : 0f);
        }

        public static GUILayoutOption ExpandHeight(bool expand)
        {
            return new GUILayoutOption(GUILayoutOption.Type.ExpandHeight, expand ? 1f : 0f);
        }

        public static void BeginArea(Rect screenRect)
        {
            GUIState.BeginArea(screenRect);
        }

        public static void EndArea()
        {
            GUIState.EndArea();
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            // The options are ignored, so a row always takes its width from its parent. Unity
            // applies Width, Height and the other options to the group.
            GUIState.BeginHorizontal();
        }

        public static void EndHorizontal()
        {
            GUIState.EndHorizontal();
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return GUIState.BeginScrollView(scrollPosition, options);
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
        {
            // Both alwaysShow flags are ignored and no scrollbar takes space. Unity reserves room
            // for the bars it is told to show.
            return GUIState.BeginScrollView(scrollPosition, options);
        }

        public static void EndScrollView()
        {
            GUIState.EndScrollView();
        }

        public static void Space(float pixels)
        {
            GUIState.Space(pixels);
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            Label(text, GUI.skin.label, options);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUIState.NextRect(Measure(style, new GUIContent(text)), options);
        }

        public static void Box(Texture image, params GUILayoutOption[] options)
        {
            // The image is not measured, so inside a row this box gets zero width. Unity sizes the
            // box from the texture.
            GUIState.NextRect(0f, options);
        }

        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            GUIState.NewControl();
            Rect rect = GUIState.NextRect(Measure(style, content), options);
            return GUIState.DoButton(rect);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            GUIState.NewControl();
            // Measures with the button style because this skin has no toggle style. Unity uses
            // GUI.skin.toggle, whose padding leaves room for the check box.
            Rect rect = GUIState.NextRect(Measure(GUI.skin.button, new GUIContent(text)), options);
            if (GUIState.DoButton(rect))
                return !value;
            return value;
        }

        /// <summary>
        /// Returns text with what the host typed while this area had keyboard focus (maxLength
        /// below 0 is no limit).
        /// </summary>
        public static string TextArea(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options)
        {
            int id = GUIState.NewControl();
            Rect rect = GUIState.NextRect(Measure(style, new GUIContent(text)), options);
            return GUIState.DoTextField(id, rect, text, maxLength, style, true);
        }

        static float Measure(GUIStyle style, GUIContent content)
        {
            if (style == null)
                style = GUI.skin.label;
            return style.CalcSize(content).x;
        }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// The control that has keyboard focus (0 for none).
        /// </summary>
        public static int keyboardControl
        {
            get { return GUIState.keyboardControl; }
            set { GUIState.keyboardControl = value; }
        }

        /// <summary>
        /// One object of type t per control id, made on first request and kept.
        /// </summary>
        public static object GetStateObject(Type t, int controlID)
        {
            return GUIState.GetStateObject(t, controlID);
        }
    }

    /// <summary>
    /// The state behind the IMGUI calls: the coordinate frame and layout of the pass under way, and
    /// what lasts between passes (keyboard focus, control names, state objects, the last press).
    /// </summary>
    internal static class GUIState
    {
        enum Kind
        {
            Root,
            Area,
            Horizontal,
            Scroll,
            Window,
        }

        sealed class Group
        {
            public Kind kind;
            public bool horizontal;
            // The group's top left and size, in the coordinates of its frame.
            public float x;
            public float y;
            public float width;
            public float height;
            // Used length along the group's direction, and the largest size across it.
            public float cursor;
            public float cross;
            // A group that opened a new frame (area, scroll view, window) keeps the one before.
            public bool pushedFrame;
            public Vector2 savedOffset;
            public Rect savedClip;
            public int scrollId;
        }

        const float WheelPixelsPerLine = 20f;
        const float DefaultScrollSize = 100f;
        static readonly Rect NoClip = new Rect(-1e9f, -1e9f, 2e9f, 2e9f);

        // The pass under way.
        internal static Vector2 offset;
        static Rect s_clip = NoClip;
        static readonly List<Group> s_groups = new List<Group>();
        static int s_controlCounter;
        internal static string nextControlName;

        // Kept between passes.
        internal static int keyboardControl;
        static bool s_pressValid;
        static Vector2 s_pressPosition;
        static string s_focusRequest;
        static readonly Dictionary<int, string> s_controlNames = new Dictionary<int, string>();
        static readonly Dictionary<KeyValuePair<Type, int>, object> s_stateObjects = new Dictionary<KeyValuePair<Type, int>, object>();
        static readonly Dictionary<int, Vector2> s_scrollContent = new Dictionary<int, Vector2>();

        #region passes
        internal static void BeginPass(Event e)
        {
            Event.current = e;
            ClearPass();
            GUI.enabled = true;
            if (e.type == EventType.MouseDown && e.button == 0)
            {
                s_pressValid = true;
                s_pressPosition = e.absoluteMousePosition;
            }
        }

        /// <summary>
        /// A mouse press that no control took removes the keyboard focus.
        /// </summary>
        internal static void EndPass(Event e, EventType originalType)
        {
            if (originalType == EventType.MouseDown && e.type != EventType.Used)
                keyboardControl = 0;
            ClearPass();
        }

        static void ClearPass()
        {
            offset = Vector2.zero;
            s_clip = NoClip;
            s_groups.Clear();
            s_controlCounter = 0;
            nextControlName = null;
        }

        internal static void ResetState()
        {
            ClearPass();
            keyboardControl = 0;
            s_pressValid = false;
            s_pressPosition = Vector2.zero;
            s_focusRequest = null;
            s_controlNames.Clear();
            s_stateObjects.Clear();
            s_scrollContent.Clear();
        }
        #endregion

        #region controls, names and focus
        /// <summary>
        /// The next control id of the pass; it takes the name given by SetNextControlName.
        /// </summary>
        internal static int NewControl()
        {
            int id = ++s_controlCounter;
            string name = nextControlName;
            nextControlName = null;
            if (name != null)
            {
                s_controlNames[id] = name;
                if (s_focusRequest != null && s_focusRequest == name)
                {
                    keyboardControl = id;
                    s_focusRequest = null;
                }
            }
            else
            {
                s_controlNames.Remove(id);
            }
            return id;
        }

        internal static string NameOf(int id)
        {
            string name;
            if (id != 0 && s_controlNames.TryGetValue(id, out name))
                return name;
            return string.Empty;
        }

        internal static void FocusControl(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                keyboardControl = 0;
                s_focusRequest = null;
                return;
            }
            foreach (KeyValuePair<int, string> pair in s_controlNames)
            {
                if (pair.Value == name)
                {
                    keyboardControl = pair.Key;
                    break;
                }
            }
            s_focusRequest = name;
        }

        internal static object GetStateObject(Type t, int controlID)
        {
            if (t == null)
                throw new ArgumentNullException("t");
            KeyValuePair<Type, int> key = new KeyValuePair<Type, int>(t, controlID);
            object state;
            if (!s_stateObjects.TryGetValue(key, out state))
            {
                state = Activator.CreateInstance(t);
                s_stateObjects[key] = state;
            }
            return state;
        }

        /// <summary>
        /// A click: the left button went down and, now, up, both inside rect (in the current frame).
        /// </summary>
        internal static bool DoButton(Rect rect)
        {
            Event e = Event.current;
            if (e == null || !GUI.enabled)
                return false;

            Rect screen = ToScreen(rect);
            if (e.type == EventType.MouseDown && e.button == 0 && Hit(screen, e.absoluteMousePosition))
            {
                e.Use();
                return false;
            }
            if (e.type == EventType.MouseUp && e.button == 0 && s_pressValid &&
                Hit(screen, s_pressPosition) && Hit(screen, e.absoluteMousePosition))
            {
                e.Use();
                return true;
            }
            return false;
        }

        /// <summary>
        /// A press inside takes the keyboard focus (caret at the end); while focused, key events
        /// edit the text.
        /// </summary>
        internal static string DoTextField(int id, Rect rect, string text, int maxLength, GUIStyle style, bool multiline)
        {
            if (text == null)
                text = string.Empty;

            Event e = Event.current;
            if (e != null && GUI.enabled)
            {
                if (e.type == EventType.MouseDown && e.button == 0 && Hit(ToScreen(rect), e.absoluteMousePosition))
                {
                    keyboardControl = id;
                    TextEditor editor = (TextEditor)GetStateObject(typeof(TextEditor), id);
                    editor.Bind(text);
                    editor.MoveTextEnd();
                    e.Use();
                }
                else if (e.type == EventType.KeyDown && keyboardControl == id)
                {
                    TextEditor editor = (TextEditor)GetStateObject(typeof(TextEditor), id);
                    editor.Bind(text);
                    if (editor.HandleKey(e, multiline, maxLength))
                    {
                        text = editor.text;
                        e.Use();
                    }
                }
            }

            if (keyboardControl == id)
            {
                TextEditor editor = (TextEditor)GetStateObject(typeof(TextEditor), id);
                editor.Bind(text);
                editor.UpdateCursorPosition(rect, style);
            }
            return text;
        }
        #endregion

        #region frames and layout
        static Rect ToScreen(Rect rect)
        {
            return new Rect(rect.x + offset.x, rect.y + offset.y, rect.width, rect.height);
        }

        static bool Inside(Rect r, Vector2 p)
        {
            return p.x >= r.x && p.x < r.x + r.width && p.y >= r.y && p.y < r.y + r.height;
        }

        static bool Hit(Rect screenRect, Vector2 p)
        {
            return Inside(s_clip, p) && Inside(screenRect, p);
        }

        static Rect Intersect(Rect a, Rect b)
        {
            float x0 = Mathf.Max(a.x, b.x);
            float y0 = Mathf.Max(a.y, b.y);
            float x1 = Mathf.Min(a.x + a.width, b.x + b.width);
            float y1 = Mathf.Min(a.y + a.height, b.y + b.height);
            return new Rect(x0, y0, Mathf.Max(0f, x1 - x0), Mathf.Max(0f, y1 - y0));
        }

        static Group Current()
        {
            if (s_groups.Count == 0)
            {
                Group root = new Group();
                root.kind = Kind.Root;
                root.width = Screen.width;
                root.height = Screen.height;
                s_groups.Add(root);
            }
            return s_groups[s_groups.Count - 1];
        }

        /// <summary>
        /// Opens a group with its own frame: local (0,0) at origin, clipped to clipRect (both in the
        /// current frame).
        /// </summary>
        static Group PushFrame(Kind kind, Vector2 origin, Rect clipRect, float width, float height)
        {
            Group g = new Group();
            g.kind = kind;
            g.width = width;
            g.height = height;
            g.pushedFrame = true;
            g.savedOffset = offset;
            g.savedClip = s_clip;
            s_clip = Intersect(s_clip, ToScreen(clipRect));
            offset = new Vector2(offset.x + origin.x, offset.y + origin.y);
            s_groups.Add(g);
            return g;
        }

        /// <summary>
        /// Closes groups up to and including the innermost one of that kind.
        /// </summary>
        static Group PopUntil(Kind kind)
        {
            while (s_groups.Count > 0)
            {
                Group g = s_groups[s_groups.Count - 1];
                s_groups.RemoveAt(s_groups.Count - 1);
                if (g.pushedFrame)
                {
                    offset = g.savedOffset;
                    s_clip = g.savedClip;
                }
                if (g.kind == kind)
                    return g;
            }
            return null;
        }

        static Rect Reserve(Group g, float width, float height)
        {
            Rect r;
            if (g.horizontal)
            {
                r = new Rect(g.x + g.cursor, g.y, width, height);
                g.cursor += width;
                g.cross = Mathf.Max(g.cross, height);
            }
            else
            {
                r = new Rect(g.x, g.y + g.cursor, width, height);
                g.cursor += height;
                g.cross = Mathf.Max(g.cross, width);
            }
            return r;
        }

        static bool Option(GUILayoutOption[] options, GUILayoutOption.Type type, out float value)
        {
            value = 0f;
            bool found = false;
            if (options != null)
            {
                foreach (GUILayoutOption o in options)
                {
                    if (o != null && o.type == type)
                    {
                        value = o.value;
                        found = true;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// The next control's rect: the group's width in a column (its measured width in a row), 20
        /// high, unless the options say otherwise.
        /// </summary>
        internal static Rect NextRect(float contentWidth, GUILayoutOption[] options)
        {
            Group g = Current();
            float width, height, min;
            if (!Option(options, GUILayoutOption.Type.Width, out width))
                width = g.horizontal ? contentWidth : g.width;
            if (!Option(options, GUILayoutOption.Type.Height, out height))
                height = GUIStyle.LineHeight;
            if (Option(options, GUILayoutOption.Type.MinWidth, out min))
                width = Mathf.Max(width, min);
            if (Option(options, GUILayoutOption.Type.MinHeight, out min))
                height = Mathf.Max(height, min);
            return Reserve(g, width, height);
        }

        internal static void Space(float pixels)
        {
            Group g = Current();
            g.cursor += pixels;
        }

        internal static void BeginArea(Rect rect)
        {
            PushFrame(Kind.Area, new Vector2(rect.x, rect.y), rect, rect.width, rect.height);
        }

        internal static void EndArea()
        {
            PopUntil(Kind.Area);
        }

        internal static void BeginHorizontal()
        {
            Group parent = Current();
            Group g = new Group();
            g.kind = Kind.Horizontal;
            g.horizontal = true;
            if (parent.horizontal)
            {
                g.x = parent.x + parent.cursor;
                g.y = parent.y;
            }
            else
            {
                g.x = parent.x;
                g.y = parent.y + parent.cursor;
            }
            g.width = parent.horizontal ? float.PositiveInfinity : parent.width;
            g.height = float.PositiveInfinity;
            s_groups.Add(g);
        }

        internal static void EndHorizontal()
        {
            Group g = PopUntil(Kind.Horizontal);
            if (g != null)
                Reserve(Current(), g.cursor, g.cross);
        }

        /// <summary>
        /// The view takes the rest of the group's height (or the given size); the wheel over it
        /// scrolls 20 pixels a line, kept within the content measured in the pass before.
        /// </summary>
        internal static Vector2 BeginScrollView(Vector2 scrollPosition, GUILayoutOption[] options)
        {
            int id = NewControl();
            Group parent = Current();

            float width, height;
            if (!Option(options, GUILayoutOption.Type.Width, out width))
                width = parent.horizontal ? DefaultScrollSize : parent.width;
            if (!Option(options, GUILayoutOption.Type.Height, out height))
            {
                if (parent.horizontal || float.IsInfinity(parent.height))
                    height = DefaultScrollSize;
                else
                    height = Mathf.Max(0f, parent.height - parent.cursor);
            }
            Rect view = Reserve(parent, width, height);

            Event e = Event.current;
            if (e != null && e.type == EventType.ScrollWheel && Hit(ToScreen(view), e.absoluteMousePosition))
            {
                scrollPosition.x += e.delta.x * WheelPixelsPerLine;
                scrollPosition.y += e.delta.y * WheelPixelsPerLine;
                e.Use();
            }

            Vector2 content;
            if (s_scrollContent.TryGetValue(id, out content))
            {
                scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0f, Mathf.Max(0f, content.x - view.width));
                scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0f, Mathf.Max(0f, content.y - view.height));
            }
            else
            {
                scrollPosition.x = Mathf.Max(0f, scrollPosition.x);
                scrollPosition.y = Mathf.Max(0f, scrollPosition.y);
            }

            Group g = PushFrame(Kind.Scroll,
                new Vector2(view.x - scrollPosition.x, view.y - scrollPosition.y),
                view, view.width, float.PositiveInfinity);
            g.scrollId = id;
            return scrollPosition;
        }

        internal static void EndScrollView()
        {
            Group g = PopUntil(Kind.Scroll);
            if (g != null)
                s_scrollContent[g.scrollId] = new Vector2(g.cross, g.cursor);
        }

        internal static void BeginWindow(Rect rect)
        {
            PushFrame(Kind.Window, new Vector2(rect.x, rect.y), rect, rect.width, rect.height);
        }

        internal static void EndWindow()
        {
            PopUntil(Kind.Window);
        }
        #endregion
    }
}
