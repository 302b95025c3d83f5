/*
 * An on-screen text area placed over a UI widget. OnLateUpdate turns the widget's world position
 * and Size into a screen rect, and OnGUI draws a scrolling TextArea in that rect, keeping the text
 * in the serialized _cacheText. The static FocusedTextEditor marks the one editor that takes
 * keyboard focus. Focus sets it, and in OnGUI that editor claims focus for its named control and
 * moves the cursor to the end. Tab and Shift+Tab move focus along the next and prev links, with a
 * debounce time shared by all editors. The scroll position follows the cursor so the cursor stays
 * inside the visible area.
 */
using System;

using UnityEngine;

[ExecuteInEditMode]
public class UITextEditor2 : UIControlBase
{
    /// <summary>
    /// Serialized so the text is kept with the object.
    /// </summary>
    [SerializeField] private string _cacheText = string.Empty;

    public Font font;
    public int fontSize = 30;
    public Color fontColor = Color.black;
    public bool wordWrap = false;
    public bool multiline = true;
    public int maxLength = 20;
    public UITextEditor2 next;
    public UITextEditor2 prev;

    public Camera uiCamera;

    private string _guiControlName;

    private Rect _rect;
    private Vector2 _cacheSize;
    private Vector3 _cachePosition;
    private GUIStyle _style = new GUIStyle();
    private Vector2 _scrollPos;
    private Vector2 _prevCursorPos;

    private const float PressingThresholdTime = 0.2f;
    private static float _prevTime;
    private static float _currentTime;

    public int _userPadding = 10;

    /// <summary>
    /// Shared by every instance. Only the editor it points to claims keyboard focus in OnGUI.
    /// </summary>
    public static UITextEditor2 FocusedTextEditor { get; protected set; }

    public string Text { get { return _cacheText; } private set { _cacheText = value; } }
    protected TextEditor _TextEditor
    {
        get
        {
            // Returns the editor state for whichever control currently has keyboard focus. It
            // belongs to this area only while this area is focused.
            return (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
        }
    }

    protected override void OnAwake()
    {
        _style.clipping = TextClipping.Clip;
        _style.padding.left = _userPadding;
        _style.padding.right = _userPadding;
        _style.padding.top = _userPadding;
        _style.padding.bottom = _userPadding;

        // The instance id gives each editor a distinct control name for GUI.FocusControl and
        // GUI.GetNameOfFocusedControl.
        _guiControlName = CachedGameObject.GetInstanceID().ToString();
    }

    protected override void OnStart()
    {
    }

    protected override void OnUpdate()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Enabling an editor makes it the focused one.
        Focus();
    }

    protected override void OnLateUpdate()
    {
        if (!IsOpened)
            return;

        // The rect is recomputed only when the size or position has changed.
        if (_cacheSize != Size || _cachePosition != CachedTransform.position)
        {
            float sceneHeight = ScreenResolution.SceneSize.y;
            float screenHeight = ScreenResolution.ScreenSize.y;
            Vector2 pixelSize = Size * ScreenResolution.HeightScale;

            // uiCamera must be set, because it is used here without a null check.
            Vector2 mScreenPos = uiCamera.WorldToScreenPoint(CachedTransform.position);

            // Flips from bottom-left screen coordinates to top-left GUI coordinates. The
            // expression reduces to screenHeight - y, so 600 on a 768-high screen becomes 168.
            Vector2 gscreenPos = new Vector2(mScreenPos.x, -mScreenPos.y + sceneHeight - (sceneHeight - screenHeight));
            // Centres the rect on the widget, which sits at the widget's pivot.
            Vector2 topLeftPos = gscreenPos - pixelSize * 0.5f;

            _rect = new Rect(topLeftPos.x, topLeftPos.y, pixelSize.x, pixelSize.y);

            _cacheSize = pixelSize;
            _cachePosition = CachedTransform.position;
        }
    }

    protected void OnGUI()
    {
        _style.wordWrap = this.wordWrap;
        _style.font = this.font;
        _style.fontSize = this.fontSize;
        _style.normal.textColor = this.fontColor;
        // Sets the shared skin's cursor colour to match this editor's text colour.
        GUI.skin.settings.cursorColor = this.fontColor;
        bool wasTabAdvance = false;
        bool isActiveTextEditor = FocusedTextEditor == this;

        Vector2 textSize = _style.CalcSize(new GUIContent(Text));

        GUILayout.BeginArea(_rect);
        _scrollPos = GUILayout.BeginScrollView(_scrollPos, false, false);

        #region Tab Control

        if (isActiveTextEditor)
        {
            // On the first pass after Focus, the area takes keyboard focus and the cursor moves to
            // the end. wasTabAdvance then skips the scroll fit for that pass.
            if (GUI.GetNameOfFocusedControl() != _guiControlName)
            {
                wasTabAdvance = true;
                GUI.FocusControl(_guiControlName);
                _TextEditor.MoveTextEnd();
            }

            Event e = Event.current;
            bool isTabEvent = (e != null) && (e.keyCode == KeyCode.Tab) && (e.type == EventType.keyDown);
            if (isTabEvent)
            {
                _currentTime = Time.timeSinceLevelLoad;
                // The timers are static, so Tab is handled at most once per 0.2 s across all
                // editors. A repeat 0.1 s later is ignored.
                if (_currentTime - _prevTime > PressingThresholdTime)
                {
                    _prevTime = _currentTime;

                    if (Event.current.shift)
                    {
                        if (prev != null)
                            prev.Focus();
                    }
                    else
                    {
                        if (next != null)
                            next.Focus();
                    }
                }
            }
        }

        #endregion

        // The minimum size is the measured text, so long text grows the content and the scroll
        // view scrolls instead of clipping. The area is named on every pass, so its focus is seen.
        GUI.SetNextControlName(_guiControlName);
        // The text area grows to at least the measured text size, so long text scrolls instead of
        // being clipped. maxLength caps the typed length.
        String result = GUILayout.TextArea(Text, maxLength, _style,
            GUILayout.ExpandHeight(true),
            GUILayout.ExpandWidth(true),
            GUILayout.MinWidth(textSize.x),
            GUILayout.MinHeight(textSize.y)
            );
        // Single-line mode strips line breaks after each edit, so "ab\ncd" becomes "abcd".
        if (multiline)
            Text = result;
        else Text = result.Replace("\n", string.Empty).Replace("\r", string.Empty);

        #region Scroll Cursor Fit
        if (isActiveTextEditor && !wasTabAdvance)
        {
            Vector2 cursorPos = _TextEditor.graphicalCursorPos;
            Vector2 scrollOffset = _scrollPos;

            // The scroll fit runs only when the cursor has moved since the last pass.
            if (cursorPos != _prevCursorPos)
            {
                // Keeps the cursor one fontSize in from the left and right edges and two fontSizes
                // above the bottom. With width 300, scroll 0 and fontSize 30, a cursor at x=290
                // passes the 270 bound and scrolls right by 20.
                var tRight = _rect.width + scrollOffset.x - this.fontSize;
                var tLeft = scrollOffset.x + this.fontSize;
                var tDown = _rect.height + scrollOffset.y - (this.fontSize * 2);
                var tUp = scrollOffset.y;

                if (cursorPos.x > tRight)
                {
                    scrollOffset.x += cursorPos.x - tRight;
                }
                else if (cursorPos.x < tLeft)
                {
                    scrollOffset.x -= tLeft - cursorPos.x;
                }

                if (cursorPos.y > tDown)
                {
                    scrollOffset.y += cursorPos.y - tDown;
                }
                else if (cursorPos.y < tUp)
                {
                    scrollOffset.y -= tUp - cursorPos.y;
                }


                if (scrollOffset != _scrollPos)
                {
                    _scrollPos = scrollOffset;
                }
                _prevCursorPos = cursorPos;
            }

        }
        #endregion

        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        if (!IsOpened)
            return;

        // Draws the widget's bounds, scaled by the root UI's vertical scale.
        if (ScreenResolution.Instance.rootUI != null)
            Gizmos.DrawWireCube(CachedTransform.position,
                Size * ScreenResolution.Instance.rootUI.CachedTransform.localScale.y);
    }

    #region Control
    public void SetText(string text)
    {
        Text = text;
    }

    public void ResetText()
    {
        Text = string.Empty;
    }

    public void Focus()
    {
        // Selects the containing window when one is set, then marks this editor as focused.
        if (window != null)
            window.Select();
        FocusedTextEditor = this;
    }

    public void Unfocus()
    {
        // Clears the focus only when this editor holds it, so calling this on another editor
        // changes nothing.
        if (FocusedTextEditor == this)
            FocusedTextEditor = null;
    }
    #endregion

}
