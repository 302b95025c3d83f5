/*
 * Stores one step of a slideshow on a scene object and plays it back. Each step holds a camera
 * view kept relative to the master, plus either a local-space move between two saved poses or a
 * visibility change for this object or its subtree. Update plays it in two phases that share
 * _time: the camera first eases from where it is to the stored view, then the action runs, forward
 * or in reverse. When the action completes, the master is told through DoneEventPlaying unless
 * PlayOnce started it. The Save methods build the stored view and path, the Load methods apply
 * them, and OnRenderObject draws a Move path as a red line.
 */
using System;

using UnityEngine;

public class AniSlideEvent : CachedComponentBase
{
    /// <summary>
    /// Position in the master's sequence. CopiedEvent turns it negative, and ShowAll and HideAll
    /// treat only non-negative values as live events.
    /// </summary>
    public int Index = -1;

	public AniSlideShow master;

	public enum Type { Move, Visible, VisibleAll };
	public Type type;
	public bool visiblePath;

    BaseObject _baseObject;
    public BaseObject BaseObj
    {
        // Looked up lazily and cached; Unity's null check makes it look up again if the cached
        // component was destroyed.
        get
        {
            if (_baseObject == null)
                _baseObject = GetComponent<BaseObject>();

            return _baseObject;
        }
    }

	public Vector3 viewPos;
	public Vector3 viewLookAtPos;

	public Vector3 startMovePos;
    public Quaternion startMoveRot;
    public Vector3 endMovePos;
    public Quaternion endMoveRot;

	private OrbitControl _camera = null;
	private bool _playing = false;
	private float _time = 0;

	private float _playSpeed = 1.0f;
	private bool _viewMoving = false;
	private Vector3 _startViewPos;
	private Vector3 _startViewLookAtPos;
	private Vector3 _endViewPos;
	private Vector3 _endViewLookAtPos;

    private bool _once = false;
    private bool _reverse = false;
    /// <summary>
    /// Distance in units used by the direction-string helpers for view and path offsets.
    /// </summary>
    private float m_dis = 40.0f;
	void Awake()
	{
		// Awake runs before Start, so SaveView and PlayStart can use the camera early; Start only
		// fills it if it is still null.
		_camera = Root3D.Instance.camera3D.GetComponent<OrbitControl>();
	}

    void Start()
    {
        if (_camera == null) _camera = (GUIMainBase.Instance as GUIMain2013)._3Dcamera.GetComponent<OrbitControl>();
    }

	void Update()
	{
        if (!_playing) return;

        if (this._reverse == false)
        {
            // View phase: on reaching 1 it resets _time to 0, so the action phase starts on the
            // next frame.
            if (_viewMoving)
            {
                if (_camera != null)
                    _camera.Reset(Vector3.Lerp(_startViewPos, _endViewPos, _time),
                                  Vector3.Lerp(_startViewLookAtPos, _endViewLookAtPos, _time));

                if (_time == 1.0f)
                {
                    _viewMoving = false;
                    _time = 0;
                }
                else
                {
                    // The rate is 2 per second times _playSpeed until 0.7, then falls linearly
                    // with a 0.1 floor. At _playSpeed 1 the first 70% takes 0.35 s, and _time 0.85
                    // gives rate 1.
                    float rate = _time > 0.7f ? 2.0f * (1.0f - _time) / 0.3f : 2.0f;
                    rate = Mathf.Max(rate, 0.1f);
                    _time += Time.deltaTime * rate * _playSpeed;
                    if (_time > 1.0f) _time = 1.0f;
                }
            }

            else
            {
                switch (type)
                {
                    // The pose is interpolated in local space, so the path is relative to the
                    // parent.
                    case Type.Move: CachedTransform.localPosition = Vector3.Lerp(startMovePos, endMovePos, _time);
                                    CachedTransform.localRotation = Quaternion.Lerp(startMoveRot, endMoveRot, _time);
                                    break;

                    // Visibility changes are instant: forcing _time to 1 finishes the event in
                    // this same frame.
                    case Type.Visible: Show();
                                       _time = 1;
                                       break;
                    case Type.VisibleAll: ShowAll();
                                       _time = 1;
                                       break;
                }

                if (_time == 1.0f)
                {
                    _playing = false;
                    if (!_once) //재전송
                        master.SendMessage("DoneEventPlaying", this, SendMessageOptions.RequireReceiver);

                    // Both flags are cleared, so every later play has to set them again.
                    _once = false;
                    _reverse = false;
                }
                else
                {
                    float rate = _time > 0.7f ? 2.0f * (1.0f - _time) / 0.3f : 2.0f;
                    rate = Mathf.Max(rate, 0.1f);
                    _time += Time.deltaTime * rate * _playSpeed;
                    if (_time > 1.0f) _time = 1.0f;
                }
            }
	    }
        else if (this._reverse == true)
        {
            // Reverse runs the camera from the stored view back to the position captured at
            // PlayStart. It then moves from the end pose to the start pose, or hides where forward
            // shows.
            if (_viewMoving)
            {
                if (_camera != null)
                    _camera.Reset(Vector3.Lerp(_endViewPos, _startViewPos, _time),
                                  Vector3.Lerp(_endViewLookAtPos, _startViewLookAtPos, _time));

                if (_time == 1.0f)
                {
                    _viewMoving = false;
                    _time = 0;
                }
                else
                {
                    float rate = _time > 0.7f ? 2.0f * (1.0f - _time) / 0.3f : 2.0f;
                    rate = Mathf.Max(rate, 0.1f);
                    _time += Time.deltaTime * rate * _playSpeed;
                    if (_time > 1.0f) _time = 1.0f;
                }
            }

            else
            {
                switch (type)
                {
                    case Type.Move: CachedTransform.localPosition = Vector3.Lerp(endMovePos, startMovePos, _time);
                                    CachedTransform.localRotation = Quaternion.Lerp(endMoveRot, startMoveRot, _time);
                                    break;

                    case Type.Visible: Hide();
                        _time = 1;
                        break;

                    case Type.VisibleAll: HideAll();
                        _time = 1;
                        break;
                }

                if (_time == 1.0f)
                {
                    _playing = false;
                    if (!_once) //재전송
                        master.SendMessage("DoneEventPlaying", this, SendMessageOptions.RequireReceiver);

                    _once = false;
                    _reverse = false;
                }
                else
                {
                    float rate = _time > 0.7f ? 2.0f * (1.0f - _time) / 0.3f : 2.0f;
                    rate = Mathf.Max(rate, 0.1f);
                    _time += Time.deltaTime * rate * _playSpeed;
                    if (_time > 1.0f) _time = 1.0f;
                }
            }
        }
	}

    void OnRenderObject()
    {
        AniSlideEvent target = this;
        bool pathVisible = false;

        // A non-Move event that is idle while master._isNext is set borrows the preceding Move on
        // the same transform and forces its path to be drawn whatever visiblePath says.
        if (target.type != AniSlideEvent.Type.Move && !_playing && master._isNext)
        {
            AniSlideEvent prev = master.PrevEvent(this);
            if (prev != null && prev.type == AniSlideEvent.Type.Move && prev.CachedTransform == this.CachedTransform)
                target = prev;
            pathVisible = true;
        }

        if (target.type != Type.Move)
            return;

        // _playing here is this event's own flag, not the borrowed target's.
        if ((!target.visiblePath && !pathVisible) || _playing)
            return;


        BaseObject bo = target.BaseObj;
        if (bo != null && !bo.visible) return;

        Common.GetColoredLineMaterial(Color.red).SetPass(0);

        GL.Begin(GL.LINES);

        GL.Color(Color.red);

        Vector3 startPos = target.CachedTransform.position;

        GL.Vertex3(startPos.x, startPos.y, startPos.z);
        // endMovePos is local to the parent, so it is taken into world space. The line starts at
        // the object's current world position, not at startMovePos.
        Vector3 endPos = target.CachedTransform.parent.TransformPoint(target.endMovePos);

        GL.Vertex3(endPos.x, endPos.y, endPos.z);

        GL.End();
    }

	/// <summary>
	/// A Move starts with identical start and end poses taken from the current local pose, so its
	/// path has zero length until one end is saved again.
	/// </summary>
	public void Initialize(Type eventType)
	{
		type = eventType;
		SaveView();

		switch (type)
		{
			case Type.Move: SaveStartMove(); SaveEndMove(); break;
			case Type.Visible: break;
		}
	}

	public void SaveView()
	{
		if (_camera != null)
		{
			// Stored relative to the master's position, so the view follows the master when it
			// moves; LoadView and PlayStart add the position back.
			this.viewPos = _camera.CachedTransform.position - master.CachedTransform.position;
			this.viewLookAtPos = _camera.lookAtPos - master.CachedTransform.position;
		}
	}

    public void SaveViewChange(Vector3 a_pos)
    {
        if (_camera != null)
        {
            // Shifts both points by the same amount, so the look-at lands on a_pos and the eye
            // keeps its offset. For example, look-at (1,0,0), eye (1,0,-10) and a_pos (5,0,0) give
            // eye (5,0,-10) and look-at (5,0,0).
            this.viewPos += a_pos - this.viewLookAtPos;
            this.viewLookAtPos += a_pos - this.viewLookAtPos;
        }
    }
    public void SaveGroupView()
    {
        SaveGroupView(string.Empty);
    }
    public void SaveGroupView(string a_direct)
    {
        if (a_direct == string.Empty)
        {
            a_direct = "PoY";
        }

        // Axis letters are checked X, then Y, then Z, and the sign Po is checked before Ne. A
        // string with an axis but neither sign moves nothing, and the empty default PoY raises the
        // view by 40 units.
        if (a_direct.Contains("X"))
        {
            if (a_direct.Contains("Po"))
            {
                SaveViewMove(new Vector3(m_dis, 0.0f, 0.0f));
            }
            else if (a_direct.Contains("Ne"))
            {
                SaveViewMove(-new Vector3(m_dis, 0.0f, 0.0f));
            }
        }
        else if (a_direct.Contains("Y"))
        {
            if (a_direct.Contains("Po"))
            {
                SaveViewMove(new Vector3(0.0f, m_dis, 0.0f));
            }
            else if (a_direct.Contains("Ne"))
            {
                SaveViewMove(-new Vector3(0.0f, m_dis, 0.0f));
            }
        }
        else if (a_direct.Contains("Z"))
        {

            if (a_direct.Contains("Po"))
            {
                SaveViewMove(new Vector3(0.0f, 0.0f, m_dis));
            }
            else if (a_direct.Contains("Ne"))
            {
                SaveViewMove(-new Vector3(0.0f, 0.0f, m_dis));
            }
        }
    }

    public void SaveUngroupView()
    {
        SaveUngroupView(string.Empty);
    }

    public void SaveUngroupView(string a_direct)
    {
        // Parsed the same way as SaveGroupView, but the default NeY lowers the view by 40 units.
        if (a_direct == string.Empty)
        {
            a_direct = "NeY";
        }

        if (a_direct.Contains("X"))
        {
            if (a_direct.Contains("Po"))
            {
                SaveViewMove(new Vector3(m_dis, 0, 0));
            }
            else if (a_direct.Contains("Ne"))
            {
                SaveViewMove(-new Vector3(m_dis, 0, 0));
            }
        }
        else if (a_direct.Contains("Y"))
        {
            if (a_direct.Contains("Po"))
            {
                SaveViewMove(new Vector3(0, m_dis, 0));
            }
            else if (a_direct.Contains("Ne"))
            {
                SaveViewMove(-new Vector3(0, m_dis, 0));
            }
        }
        else if (a_direct.Contains("Z"))
        {
            if (a_direct.Contains("Po"))
            {
                SaveViewMove(new Vector3(0, 0, m_dis));
            }
            else if (a_direct.Contains("Ne"))
            {
                SaveViewMove(-new Vector3(0, 0, m_dis));
            }
        }
    }

    public void SaveViewMove(Vector3 a_vector)
    {
        // Moves eye and look-at together, so the view's position changes but not its direction.
        viewPos += a_vector;
        viewLookAtPos += a_vector;
    }

    public void SaveViewMove(Vector3 a_vector, Quaternion a_rot)
    {
        this.viewPos += a_vector;
        this.viewLookAtPos += a_vector;
    }

	public void LoadView()
	{
		if (_camera != null)
		{
			// Snaps the camera at once, without the eased transition that Play uses.
			_camera.Reset(this.viewPos + master.CachedTransform.position,
						  this.viewLookAtPos + master.CachedTransform.position);
		}
	}

    private Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion angle)
    {
        return angle * (point - pivot) + pivot;
    }

	public void ViewAlign(AniSlideEvent a_target)
	{
		this.viewPos = a_target.viewPos;
		this.viewLookAtPos = a_target.viewLookAtPos;
	}

	public void SaveStartMove()
	{
		startMovePos = CachedTransform.localPosition;
		startMoveRot = CachedTransform.localRotation;
	}

	public void LoadStartMove()
	{
		CachedTransform.localPosition = startMovePos;
        CachedTransform.localRotation = startMoveRot;
	}

	public void SaveEndMove()
	{
		endMovePos = CachedTransform.localPosition;
        endMoveRot = CachedTransform.localRotation;
	}

	public void LoadEndMove()
	{
		CachedTransform.localPosition = endMovePos;
        CachedTransform.localRotation = endMoveRot;
	}

    public void ResetMove()
    {
        // Restores the local pose from the BaseObject's position and rotation; without a
        // BaseObject it does nothing.
        if (BaseObj != null)
        {
            CachedTransform.localPosition = BaseObj.position;
            CachedTransform.localRotation = BaseObj.rotation;
        }
    }

	public void Show()
	{
        BaseObj.visible = true;
	}

	public void ShowAll()
	{
        // Walks this object and every descendant that has a BaseObject, skipping those without a
        // BaseComponent. An object is shown only if none of its AniSlideEvents has a non-negative
        // Index. vis is reset for each object.
        bool vis = true;

        BaseObject[] childBase = base.GetComponentsInChildren<BaseObject>();
        foreach (var item in childBase)
        {
            AniSlideEvent[] events = item.GetComponents<AniSlideEvent>();
            // 왜 Count가 0인게 없는지 몰라서 addion 이 0인건 오브젝트 취급 안하기로
            BaseComponent baseCom = item.GetComponent<BaseComponent>();
            if (baseCom == null)
                continue;

            foreach (var slideEvent in events)
            {
                if (slideEvent.Index >= 0)
                    vis = false;
            }

            if (vis)
                item.visible = true;


            vis = true;
        }
	}

	public void Hide()
	{
        BaseObj.visible = false;
	}

	public void HideAll()
	{
		// Mirror of ShowAll: hides each BaseObject in the subtree that has a BaseComponent and no
		// AniSlideEvent with a non-negative Index.
		bool vis = false;

        BaseObject[] childBase = base.GetComponentsInChildren<BaseObject>();
        foreach (var item in childBase)
        {
            AniSlideEvent[] events = item.GetComponents<AniSlideEvent>();
            // 왜 Count가 0인게 없는지 몰라서 addion 이 0인건 오브젝트 취급 안하기로
            BaseComponent baseCom = item.GetComponent<BaseComponent>();
            if (baseCom == null)
                continue;

            foreach (var slideEvent in events)
            {
                if (slideEvent.Index >= 0)
                    vis = true;
            }

            if (!vis)
                item.visible = false;

            vis = false;
        }
	}

	public void DestroyEvent()
	{
		// VisibleAll has no case, so destroying such an event changes nothing.
		switch (type)
		{
			case Type.Move: ResetMove(); break;
			case Type.Visible: Show(); break;
		}
	}

    public void PlayOnce(bool m_reverse)
    {
        // Same as Play, except that no DoneEventPlaying is sent at the end.
        this._reverse = m_reverse;
        this._once = true;
        PlayStart();
    }

    public void Play(bool m_reverse)
    {
        this._reverse = m_reverse;
        this._once = false;
        PlayStart();
    }

	public void Play()
	{
        this._reverse = false;
        this._once = false;
        PlayStart();
    }

    public void PlayStart()
    {
        _playing = false;
        _viewMoving = false;
        if (_camera != null)
        {
            _startViewPos = _camera.CachedTransform.position;
            _startViewLookAtPos = _camera.lookAtPos;

            // The target is rebuilt from the master's current position, so moving the master after
            // saving moves the view with it.
            _endViewPos = this.viewPos + master.CachedTransform.position;
            _endViewLookAtPos = this.viewLookAtPos + master.CachedTransform.position;

            Vector3 viewDelta = _endViewPos - _startViewPos;
            Vector3 lookAtDelta = _endViewLookAtPos - _startViewLookAtPos;

            // If the camera is within 0.1 of both targets, or there is no camera, _time starts at
            // 1. The view phase then ends on the first Update and the action starts the frame
            // after.
            if (viewDelta.magnitude < 0.1f && lookAtDelta.magnitude < 0.1f)
            {
                _time = 1.0f;
            }
            else
            {
                _time = 0;
            }
        }
        else
        {
            _time = 1.0f;
        }

        _viewMoving = true;

        _playing = true;
    }

	public void Stop()
	{
		// Ends playback at once and applies the final forward state: the camera at the stored
		// view, a Move at its end pose, a visibility event shown. DoneEventPlaying is not sent.
		_playing = false;
		LoadView();

		switch (type)
		{
            case Type.Move: LoadEndMove(); break;
            case Type.Visible: Show(); break;
            case Type.VisibleAll: ShowAll(); break;
		}
	}

    // 튜토리얼에서 오토 세이브를 위해서 추가함.
    public void InitializeAuto(Type eventType)
    {
        type = eventType;
        SaveView();

        switch (type)
        {
            case Type.Move: SaveDefaultMove(); break;
            case Type.Visible: break; 
            case Type.VisibleAll: break; 
        }
    }

    public void SaveDefaultMove()
    {
        // By default the path starts 40 units above the current local position and ends at it.
        SaveDefaultMove("PoY");
    }

    public void SaveDefaultMove(string a_direct)
    {
        // An axis letter with neither Po nor Ne keeps this +Y default, and no axis letter gives a
        // zero offset. For example, NeX gives (-40,0,0), so the object slides in from -X.
        Vector3 offset = new Vector3(0, m_dis, 0);

        if (a_direct.Contains("X"))
        {
            if (a_direct.Contains("Po"))
            {
                offset = new Vector3(m_dis, 0, 0);
            }
            else if (a_direct.Contains("Ne"))
            {
                offset = new Vector3(-m_dis, 0, 0);
            }
        }
        else if (a_direct.Contains("Y"))
        {
            if (a_direct.Contains("Po"))
            {
                offset = new Vector3(0, m_dis, 0);
            }
            else if (a_direct.Contains("Ne"))
            {
                offset = new Vector3(0, -m_dis, 0);
            }
        }
        else if (a_direct.Contains("Z"))
        {
            if (a_direct.Contains("Po"))
            {
                offset = new Vector3(0, 0, m_dis);
            }
            else if (a_direct.Contains("Ne"))
            {
                offset = new Vector3(0, 0, -m_dis);
            }
        }
        else
        {
            offset = Vector3.zero;
        }

        // With Lo, the offset follows the object's own axes: a clone is translated in Space.Self,
        // its localPosition is read, and the clone is destroyed.
        if (a_direct.Contains("Lo"))
        {
            GameObject l_obj = (GameObject)GameObject.Instantiate(this.CachedGameObject);
            Transform l_trans = l_obj.transform;
            l_trans.Translate(offset, Space.Self);

            startMovePos = l_trans.localPosition;
            GameObject.Destroy(l_obj);
        }
        else
        {
            startMovePos = CachedTransform.localPosition + offset;
        }
        startMoveRot = CachedTransform.localRotation;
        endMovePos = CachedTransform.localPosition;
        endMoveRot = CachedTransform.localRotation;
    }

    public void SaveDefaultMove(Vector3 diff)
    {
        // The path runs from the current local pose plus diff to the current local pose, with the
        // rotation unchanged.
        startMovePos = CachedTransform.localPosition + diff;
        startMoveRot = CachedTransform.localRotation;
        endMovePos = CachedTransform.localPosition;
        endMoveRot = CachedTransform.localRotation;
    }

    public void SaveMoveDelta(Vector3 a_diff)
    {
        // Shifts both ends by a_diff, which keeps the path's shape, and resets both rotations to
        // the current one.
        startMovePos += a_diff;
        endMovePos += a_diff;
        startMoveRot = CachedTransform.localRotation;
        endMoveRot = CachedTransform.localRotation;
    }

    public void SaveMoveChange(Vector3 a_pos, Quaternion a_ros)
    {
        // Moves the path so its end lands on a_pos while keeping the start-to-end vector; for
        // example, start (0,40,0), end (0,0,0) and a_pos (3,0,0) give start (3,40,0) and end
        // (3,0,0). endMovePos must change last, because both shifts read its old value.
        this.startMovePos += a_pos - this.endMovePos;
        this.startMoveRot = a_ros;

        this.endMovePos += a_pos - this.endMovePos;
        this.endMoveRot = a_ros;
    }

	public float PlaySpeed
	{
		get { return _playSpeed; }

		set
		{
			// Zero or negative values are ignored and the previous speed is kept.
			if (value > 0)
			{
				_playSpeed = value;
			}
		}
    }

    public void CopiedEvent(bool _visibleAll)
    {
        //멀티 애니메이션을 위해 copied event 처리를 추가.
        if (this.Index >= 0)
        {
            // Maps Index i to -(i+2), so 0 becomes -2 and 3 becomes -5. Copies therefore never
            // equal the default -1, and ShowAll and HideAll skip them as live events. Negative
            // indices are left unchanged.
            this.Index += 2;
            this.Index *= -1;
        }
    }
}
