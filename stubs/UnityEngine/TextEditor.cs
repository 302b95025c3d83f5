// A stand-in for the Unity engine, written for this project: the editing state of an IMGUI text
// control (text and caret), kept per control by GUIUtility.GetStateObject.
using System;

namespace UnityEngine
{
    public class TextEditor
    {
        internal string text = string.Empty;
        internal int cursorIndex;

        Vector2 m_GraphicalCursorPos;

        /// <summary>
        /// Where the caret is, in the coordinates of the control's rect: 8 pixels a character and
        /// 20 a line from the padded top left. Set when the focused control is drawn.
        /// </summary>
        public Vector2 graphicalCursorPos
        {
            get { return m_GraphicalCursorPos; }
        }

        public void MoveTextEnd()
        {
            cursorIndex = text.Length;
        }

        /// <summary>
        /// Takes the control's text; if it changed from outside, the caret goes to its end.
        /// </summary>
        internal void Bind(string value)
        {
            if (value == null)
                value = string.Empty;
            if (value != text)
            {
                text = value;
                cursorIndex = text.Length;
            }
            if (cursorIndex > text.Length)
                cursorIndex = text.Length;
            if (cursorIndex < 0)
                cursorIndex = 0;
        }

        /// <summary>
        /// One KeyDown event: a typed character is inserted (a newline only when multiline; nothing
        /// past maxLength, unless maxLength is below 0), and Backspace, Delete, the left and right
        /// arrows, Home and End edit or move. True if the event was for the text.
        /// </summary>
        internal bool HandleKey(Event e, bool multiline, int maxLength)
        {
            char c = e.character;
            if (c != '\0')
            {
                if (c == '\r')
                    c = '\n';
                if (c == '\n' && !multiline)
                    return false;
                if (c != '\n' && char.IsControl(c))
                    return false;
                if (maxLength >= 0 && text.Length >= maxLength)
                    return true;
                text = text.Insert(cursorIndex, c.ToString());
                cursorIndex++;
                return true;
            }

            switch (e.keyCode)
            {
                case KeyCode.Backspace:
                    if (cursorIndex > 0)
                    {
                        text = text.Remove(cursorIndex - 1, 1);
                        cursorIndex--;
                    }
                    return true;
                case KeyCode.Delete:
                    if (cursorIndex < text.Length)
                        text = text.Remove(cursorIndex, 1);
                    return true;
                case KeyCode.LeftArrow:
                    if (cursorIndex > 0)
                        cursorIndex--;
                    return true;
                case KeyCode.RightArrow:
                    if (cursorIndex < text.Length)
                        cursorIndex++;
                    return true;
                case KeyCode.Home:
                    cursorIndex = 0;
                    return true;
                case KeyCode.End:
                    cursorIndex = text.Length;
                    return true;
                default:
                    return false;
            }
        }

        internal void UpdateCursorPosition(Rect rect, GUIStyle style)
        {
            int line = 0;
            int column = 0;
            for (int i = 0; i < cursorIndex && i < text.Length; ++i)
            {
                if (text[i] == '\n')
                {
                    line++;
                    column = 0;
                }
                else
                {
                    column++;
                }
            }
            float left = (style != null && style.padding != null) ? style.padding.left : 0f;
            float top = (style != null && style.padding != null) ? style.padding.top : 0f;
            m_GraphicalCursorPos = new Vector2(
                rect.x + left + column * GUIStyle.CharWidth,
                rect.y + top + line * GUIStyle.LineHeight);
        }
    }
}
