/*
 * Base MonoBehaviour that turns Unity's per-frame mouse, touch and key input into empty virtual
 * hooks for subclasses to override. Lifecycle messages forward to the matching hooks. LateUpdate
 * runs a two-state machine: idle frames report touch zoom, a press, the wheel or movement, and
 * after a press each frame reports a drag until a release. Setting _showDialog suspends all of
 * this and disables GUI controls.
 */
using UnityEngine;

public class BaseGUI : MonoBehaviour
{
    protected bool _mouseDrag = false;
    protected bool _showDialog = false;

    protected bool _drawDragArea = false;
    protected Vector2 _screenPos = Vector2.zero;
    protected Vector2 _dragStartPos = Vector2.zero;
    protected Texture2D _dragTexture;
    protected Rect _dragRect = new Rect(0,0,0,0);

    /// <summary>
    /// Gates only the idle branch; a drag already under way still finishes normally.
    /// </summary>
    protected bool _mouseInput = true;

    protected virtual void OnCreated() {}
    protected virtual void OnInitialized() {}
    protected virtual void OnQuiting() {}
    protected virtual void OnUpdate() {}
    protected virtual void OnDraw() {}
    protected virtual void OnMouseUp() {}
    protected virtual void OnMouseDown() {}
    protected virtual void OnMouseMove() {}
    protected virtual void OnMouseDrag() {}
    protected virtual void OnMouseWheel() {}
    protected virtual void OnMouseUpAsButton() {}
    protected virtual void OnTouchZoom() {}
    protected virtual void OnKeyAccelerator() {}

    #region seesential Mono Function
    void Awake()
    {
        // A translucent green 1x1 texture that is stretched over the drag rectangle and released
        // in OnDestroy.
        _dragTexture = new Texture2D(1, 1);
        _dragTexture.SetPixel(0, 0, new Color(0.0f, 1.0f, 0.0f, 0.4f));
        _dragTexture.Apply();

        OnCreated();
	}

	void Start ()
    {
        OnInitialized();
	}

    void Update()
    {
        OnUpdate();
    }

    void LateUpdate ()
    {
        _screenPos = Input.mousePosition;
        // Mouse y counts from the bottom and GUI y from the top, so it is flipped: on a
        // 768-pixel-high screen, mouse y 100 becomes 668.
        _screenPos.y = Screen.height - _screenPos.y;

        if (_showDialog == true)
            return;

        if (_mouseDrag == true)
        {
            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
            {
                _mouseDrag = false;
                OnMouseUp();

                // A button click is reported only when the release lands on exactly the starting
                // pixel.
                if (Mathf.Abs(_dragStartPos.x - _screenPos.x) == 0 && Mathf.Abs(_dragStartPos.y - _screenPos.y) == 0)
                {
                    OnMouseUpAsButton();
                }

                _dragRect.width = 0;
                _dragRect.height = 0;
            }
            else
            {
                // Only the left button sizes the rectangle, which spans both corners in any drag
                // direction: start (100,50) and cursor (40,80) give x 40, y 50, width 60, height
                // 30.
                if(Input.GetMouseButton(0) == true)
                {
                    _dragRect.x = Mathf.Min(_dragStartPos.x, _screenPos.x);
                    _dragRect.y = Mathf.Min(_dragStartPos.y, _screenPos.y);
                    _dragRect.width = Mathf.Abs(_dragStartPos.x - _screenPos.x);
                    _dragRect.height = Mathf.Abs(_dragStartPos.y - _screenPos.y);
                }

                OnMouseDrag();
            }
        }
        else
        {
            if(_mouseInput)
            {
                // Two or more touches count as a zoom and take precedence over button, wheel and
                // move events.
                if(Input.touchCount >= 2)
                {
                    OnTouchZoom();
                }
                else if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
                {
                    _mouseDrag = true;
                    OnMouseDown();

                    _dragStartPos = _screenPos;

                    if(Input.GetMouseButton(0) == true)
                    {
                        _dragRect.x = _dragStartPos.x;
                        _dragRect.y = _dragStartPos.y;
                        _dragRect.width = 0;
                        _dragRect.height = 0;
                    }
                }
                else if (Input.GetAxis("Mouse ScrollWheel") != 0)
                {
                    OnMouseWheel();
                }
                else
                {
                    OnMouseMove();
                }
            }
        }
    }

    void OnGUI()
    {
        GUI.enabled = !_showDialog;

        OnDraw();

        if (_drawDragArea == true && _mouseDrag == true)
        {
            GUI.DrawTexture(_dragRect, _dragTexture);
        }

        // OnGUI runs for several events a frame; key hooks fire only on keyboard events and never
        // while a dialog is up.
        if (Event.current.isKey == true && _showDialog == false)
        {
            OnKeyAccelerator();
        }
    }

    void OnApplicationQuit()
    {
        OnQuiting();
    }

    void OnDestroy()
    {
        Destroy(_dragTexture);
    }
    #endregion

    #region static function
    /// <summary>
    /// Insets 5 pixels per side: (10,10,100,50) becomes (15,15,90,40).
    /// </summary>
    protected Rect GetClientRect(Rect rect)
    {
        return new Rect(rect.x + 5, rect.y + 5, rect.width - 10, rect.height - 10);
    }
    #endregion
}
