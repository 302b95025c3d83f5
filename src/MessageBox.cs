/*
 * Shows one dialog at a time, held entirely in static fields. A Show overload records the size,
 * message, button set and title and sets the visible flag, and the host must call OnGUI from its
 * own OnGUI pass on every frame. OnGUI draws the window centred on the screen with GUI input
 * forced on, and keeps it in front and focused. The window callback lays out the message and a row
 * of buttons aligned to the bottom right. A click stores that button's Result and clears the
 * visible flag, so callers poll IsShow and result to learn the answer.
 */
using UnityEngine;

public class MessageBox
{
    #region Type
    public enum Result
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
    }

    public enum ResultType
    {
        OK,
        YesNo,
        YesNoCancel,
    }

    public enum Type
    {
        Notification,
        Warning,
        Critical,
    }
    #endregion

    private static Type _type = Type.Notification;
    private static string _message;
    private static bool _isShow = false;
    private static ResultType _resultType = ResultType.OK;
    private static Result _result = Result.None;
    private static Rect _windowRect;
    private static float _titleHeight = 15;
    private static Vector2 _buttonSize = new Vector2(80, 25);
    private static string _windowTitle;
    private static int _windowID = 3421;

    public static bool IsShow { get { return _isShow; } }
    /// <summary>
    /// Stays None while the box is open. After a click it holds the clicked button until the next
    /// Show resets it.
    /// </summary>
    public static Result result { get { return _result; } }

    public static void Show(Vector2 size, string message)
    { Show(size, message, ResultType.OK, Type.Notification); }

    public static void Show(Vector2 size, string message, ResultType resultType)
    { Show(size, message, resultType, Type.Notification); }

    public static void Show(Vector2 size, string message, Type type)
    { Show(size, message, ResultType.OK, type); }

    public static void Show(Vector2 size, string message, ResultType resultType, Type type)
    {
        // Centres the window on the screen. For example, a 400x200 box on a 1920x1080 screen
        // starts at (760, 440).
        _windowRect = new Rect((Screen.width - size.x) / 2, (Screen.height - size.y) / 2, size.x, size.y);
        _message = message;
        _resultType = resultType;
        _type = type;

        switch (_type)
        {
            case Type.Notification:
                _windowTitle = "Notification";
                break;
            case Type.Warning:
                _windowTitle = "Warning";
                break;
            case Type.Critical:
                _windowTitle = "Critical";
                break;
        }

        // The result must be cleared before the flag is set. Otherwise an answer left from the
        // previous box would close the new one on its first window pass.
        _result = Result.None;
        _isShow = true;
    }

    public static void OnGUI()
    {
        if (!_isShow)
            return;

        // GUI.enabled is saved and forced on so the box stays clickable even inside a disabled
        // caller section. It is restored afterwards, so the caller's state is unchanged.
        bool enabled = GUI.enabled;
        GUI.enabled = true;

            _windowRect = GUI.Window(_windowID, _windowRect, WindowGUIProcess, _windowTitle);
        GUI.BringWindowToFront(_windowID);
        GUI.FocusWindow(_windowID);

        GUI.enabled = enabled;
    }

    private static void WindowGUIProcess(int id)
    {
        if (id != _windowID)
            return;

        // The label fills the window below the title, leaving room for the button row. A 200-high
        // window gives a label at y=20 that is 200 - (15 + 15 + 25) = 145 high.
        Rect labelRect = new Rect(5, 5 + _titleHeight, _windowRect.width - 10,
            _windowRect.height - (_titleHeight + 15 + _buttonSize.y));
        GUI.Label(labelRect, _message);

        // The rect starts at the window's right edge. Each case moves it left by one slot (5 gap +
        // 80 width) per button, then steps right for each later button. With a width of 400: OK
        // sits at x=315; Yes/No sit at 230 and 315; Yes/No/Cancel sit at 145, 230 and 315.
        Rect buttonRect = new Rect(_windowRect.width, _windowRect.height - (5 + _buttonSize.y), _buttonSize.x, _buttonSize.y);
        switch (_resultType)
        {
            case ResultType.OK:
                buttonRect.x -= 5 + _buttonSize.x;
                if (GUI.Button(buttonRect, "OK"))
                    _result = MessageBox.Result.OK;
                break;

            case ResultType.YesNo:
                buttonRect.x -= 2 * (5 + _buttonSize.x);
                if (GUI.Button(buttonRect, "Yes"))
                    _result = MessageBox.Result.Yes;
                buttonRect.x += 5 + _buttonSize.x;
                if (GUI.Button(buttonRect, "No"))
                    _result = MessageBox.Result.No;
                break;

            case ResultType.YesNoCancel:
                buttonRect.x -= 3 * (5 + _buttonSize.x);
                if (GUI.Button(buttonRect, "Yes"))
                    _result = MessageBox.Result.Yes;
                buttonRect.x += 5 + _buttonSize.x;
                if (GUI.Button(buttonRect, "No"))
                    _result = MessageBox.Result.No;
                buttonRect.x += 5 + _buttonSize.x;
                if (GUI.Button(buttonRect, "Cancel"))
                    _result = MessageBox.Result.Cancel;
                break;
        }

        // Any click closes the box. The stored result remains readable after it closes.
        if (_result != Result.None)
            _isShow = false;
    }
}
