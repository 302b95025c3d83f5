/*
 * Manipulation gizmo for a set of selected BaseObjects: it keeps them in _movableObjects, places
 * itself at their average position or at pivotObject, and moves or rotates them together. The mode
 * and coordinate properties choose the behaviour, and selectedGizmoAxis picks the handle. Setting
 * mouseDrag to true records the drag start and snapshots every object for Undo, after which
 * MouseDragMove applies each frame's movement. The mode, coordinate and visible setters switch the
 * handle child objects on and off, and Update rescales the gizmo with camera distance. Undo
 * history is a flat stack of rotation and position pairs, one pair per object per snapshot, and it
 * is cleared whenever the object set changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GizmoController : CachedComponentBase
{
    public enum Coordinate : int {
        Global, Local
    }
    public enum Mode
    {
        Translate, Rotate, Pivot
    }

    public GameObject pivot;

    public GizmoAxis x_Translate;
    public GizmoAxis y_Translate;
    public GizmoAxis z_Translate;
    public GizmoAxis x_Rotate;
    public GizmoAxis y_Rotate;
    public GizmoAxis z_Rotate;
    /// <summary>
    /// Plane handles move along two axes at once; they have no rotation counterpart, so selecting
    /// one clears every rotate handle.
    /// </summary>
    public GizmoAxis xy_Translate;
    public GizmoAxis yz_Translate;
    public GizmoAxis zx_Translate;

    /// <summary>
    /// Centre of rotation in Pivot mode and the place Refresh moves the gizmo to in that mode. The
    /// pivot GameObject above is instead switched along with the handles, and its active state
    /// gates rescaling and handle activation.
    /// </summary>
    public Transform pivotObject;

    #region field
    bool _mouseDrag;
    Vector2 _dragStartPos;
    /// <summary>
    /// Screen position from the previous MouseDragMove call, in Input.mousePosition pixels; each
    /// call applies only the movement since then.
    /// </summary>
    Vector2 _dragPrevPos;

    /// <summary>
    /// Last slider angle seen by SlideMove, reset to 0 in AddObject, so slider rotations are
    /// applied as differences.
    /// </summary>
    float _prevAngle;

    /// <summary>
    /// Camera distance that maps to scale 1: at distance 600 with the default 300, the gizmo is
    /// scaled by 2.
    /// </summary>
    public float ratioViewSize = 300.0f;
    public float unitLength = 10.0f;
    public float unitAngle = 5.0f;

    bool _visible = true;
    Coordinate _coordinate = Coordinate.Local;
    Mode _mode = Mode.Rotate;

    List<BaseObject> _movableObjects = new List<BaseObject>();
    /// <summary>
    /// Holds boxed Quaternion and Vector3 values pushed in pairs by PushStack.
    /// </summary>
    System.Collections.Stack _movableObjectsHistory = new System.Collections.Stack();

    /// <summary>
    /// Starts at float.MinValue so the first Update with the pivot active always rescales.
    /// </summary>
    float _prevDistance = float.MinValue;
    #endregion

    void Awake()
    {
    }

    void Start()
    {
        ClearObject();
    }

    void Update()
    {
        if (pivot.activeInHierarchy == true)
        {
            // Rescales only when the camera distance has changed, and does so linearly: distance
            // 150 with ratioViewSize 300 gives scale 0.5.
            float dist = Mathf.Abs(Vector3.Distance((GUIMainBase.Instance as GUIMain2013)._3Dcamera.transform.position, CachedTransform.position));
            if (dist != _prevDistance)
            {
                _prevDistance = dist;
                CachedTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f) * (dist / ratioViewSize);
            }
        }
    }

    #region function
    /// <summary>
    /// Restores one snapshot by popping, for each object in list order, a position and then a
    /// rotation, which reverses PushStack's push order. This requires the object set to be the one
    /// that was snapshotted, and AddObject and ClearObject keep that true by clearing the stack.
    /// Each restored object then gets SaveTransform, and Refresh recentres the gizmo.
    /// </summary>
    public void Undo()
    {
        if (_movableObjectsHistory.Count > 0)
        {
            for (int i = 0; i < _movableObjects.Count; ++i)
            {
                BaseObject target = _movableObjects[i];
                target.CachedTransform.position = (Vector3)_movableObjectsHistory.Pop();
                target.CachedTransform.rotation = (Quaternion)_movableObjectsHistory.Pop();

                target.SaveTransform();
            }

            Refresh();
        }
    }

    /// <summary>
    /// Iterates backwards and pushes rotation before position, so the top of the stack is object
    /// 0's position: with objects A and B, the stack reads A.position, A.rotation, B.position,
    /// B.rotation from the top.
    /// </summary>
    private void PushStack()
    {
        for (int i = _movableObjects.Count - 1; i >= 0; --i)
        {
            BaseObject target = _movableObjects[i];
            _movableObjectsHistory.Push(target.CachedTransform.rotation);
            _movableObjectsHistory.Push(target.CachedTransform.position);
        }
    }

    /// <summary>
    /// Unprojects both the previous and the new mouse position to world points at the
    /// camera-to-gizmo distance. Their difference, restricted to the selected axis or plane, then
    /// moves or rotates the objects.
    /// </summary>
    public void MouseDragMove()
    {
        Vector3 axis = Vector3.zero;
        Vector3 axis2 = Vector3.zero;

        Vector2 newDragPos = Input.mousePosition;

        Vector3 camDirection = (Root3D.Instance.Camera3DTransform.position - CachedTransform.position);
        Vector3 prevPos = Root3D.Instance.camera3D.ScreenToWorldPoint(new Vector3(_dragPrevPos.x, _dragPrevPos.y, camDirection.magnitude));
        Vector3 newPos = Root3D.Instance.camera3D.ScreenToWorldPoint(new Vector3(newDragPos.x, newDragPos.y, camDirection.magnitude));

        switch (_mode)
        {
            case Mode.Translate:
                // The first selected handle in this order wins; with none selected the axis stays
                // zero.
                if (x_Translate.selected == true)
                {
                    axis = CachedTransform.right;
                }
                else if (y_Translate.selected == true)
                {
                    axis = CachedTransform.up;
                }
                else if (z_Translate.selected == true)
                {
                    axis = CachedTransform.forward;
                }
                else if (xy_Translate.selected == true)
                {
                    // A plane handle drives two axes; the second goes in axis2 and its component
                    // is added below.
                    axis = CachedTransform.right;
                    axis2 = CachedTransform.up;
                }
                else if (yz_Translate.selected == true)
                {
                    axis = CachedTransform.up;
                    axis2 = CachedTransform.forward;
                }
                else if (zx_Translate.selected == true)
                {
                    axis = CachedTransform.forward;
                    axis2 = CachedTransform.right;
                }
                break;
            case Mode.Rotate:
                if (x_Rotate.selected == true)
                {
                    axis = CachedTransform.right;
                }
                else if (y_Rotate.selected == true)
                {
                    axis = CachedTransform.up;
                }
                else if (z_Rotate.selected == true)
                {
                    axis = CachedTransform.forward;
                }
                break;
            case Mode.Pivot:
                // Pivot mode uses only the vertical ring.
                if (y_Rotate.selected == true)
                {
                    axis = CachedTransform.up;
                }
                break;
        }

        // Vector3.Project is linear, so the difference of the two projections is the mouse
        // movement's component along the axis. Projecting onto a zero axis gives zero, so nothing
        // moves when no handle is selected.
        Vector3 prevVec = Vector3.Project(prevPos, axis);
        Vector3 newVec = Vector3.Project(newPos, axis);
        Vector3 dragVec = newVec - prevVec;

        // For a plane handle, adding the component along the second axis gives the movement within
        // the plane of the two gizmo axes.
        if (axis2 != Vector3.zero)
        {
            prevVec = Vector3.Project(prevPos, axis2);
            newVec = Vector3.Project(newPos, axis2);

            dragVec += newVec - prevVec;
        }

        switch (_mode)
        {
            case Mode.Translate:
                // The gizmo moves with the objects so it stays on them.
                CachedTransform.position += dragVec;
                foreach (BaseObject obj in _movableObjects)
                {
                    obj.CachedTransform.position += dragVec;
                }
                break;
            case Mode.Rotate:
                // Three degrees per world unit dragged, so a 2-unit drag gives 6 degrees; the sign
                // depends on whether the drag points along or against the axis.
                float angle = dragVec.magnitude * 3.0f;

                if (Vector3.Dot(dragVec, axis) < 0.0f)
                {
                    angle *= -1;
                }

                foreach (BaseObject obj in _movableObjects)
                {
                    // Every object turns about the gizmo's position, so several objects rotate as
                    // a group.
                    obj.CachedTransform.RotateAround(CachedTransform.position, axis, angle);
                }
                break;
            case Mode.Pivot:
                angle = dragVec.magnitude * 3.0f;

                if (Vector3.Dot(dragVec, axis) < 0.0f)
                {
                    angle *= -1;
                }

                foreach (BaseObject obj in _movableObjects)
                {
                    // Pivot mode turns the objects about pivotObject rather than about the gizmo.
                    obj.CachedTransform.RotateAround(pivotObject.position, axis, angle);
                }
                break;
        }

        // Stored so the next call applies only the movement made after this one.
        _dragPrevPos = newDragPos;
    }

    /// <summary>
    /// Rotates the objects about pivotObject's position, around the gizmo's up axis, by the change
    /// from the previous angle. The amount applied is previous minus new: going from 0 to 30
    /// rotates by -30 degrees, and then going to 10 rotates by +20. An unchanged angle does nothing
    /// and returns false, and no undo snapshot is pushed.
    /// </summary>
    public bool SlideMove(float angle)
    {
        if (_prevAngle == angle)
        {
            return false;
        }

        Vector3 axis = CachedTransform.up;
        float addAngle = _prevAngle - angle;
        _prevAngle = angle;

        foreach (BaseObject obj in _movableObjects)
        {
            obj.CachedTransform.RotateAround(pivotObject.position, axis, addAngle);
        }

        return true;
    }

    /// <summary>
    /// Snapshots for Undo, then sets each object's world rotation to identity and copies the
    /// resulting local rotation into the object's rotation field.
    /// </summary>
    public void ResetRotation()
    {
        PushStack();

        foreach (BaseObject obj in _movableObjects)
        {
            obj.CachedTransform.rotation = Quaternion.identity;
            obj.rotation = obj.CachedTransform.localRotation;
        }
    }

    /// <summary>
    /// Snapshots for Undo, then turns each object by angle degrees around axis through the gizmo's
    /// position and stores its new local rotation on the object.
    /// </summary>
    public void RotateOffset(Vector3 axis, float angle)
    {
        PushStack();

        foreach (BaseObject obj in _movableObjects)
        {
            obj.CachedTransform.RotateAround(CachedTransform.position, axis, angle);
            obj.rotation = obj.CachedTransform.localRotation;
        }
    }

    public void Refresh()
    {
        // With no objects the gizmo is left where it is.
        if (_movableObjects.Count == 0)
        {
            return;
        }

        if (_mode == Mode.Pivot)
        {
            // Tilts the gizmo by the shortest rotation that lines its up axis with pivotObject's
            // up, keeping its spin about that axis, then moves it to the pivot.
            CachedTransform.rotation = Quaternion.FromToRotation(CachedTransform.up, pivotObject.up) * CachedTransform.rotation;
            CachedTransform.position = pivotObject.position;
        }
        else
        {
            // In the other modes the gizmo sits at the objects' average position and keeps its
            // rotation: objects at (0,0,0) and (4,2,0) put it at (2,1,0).
            Vector3 avg = Vector3.zero;
            foreach (BaseObject obj in _movableObjects)
            {
                avg += obj.CachedTransform.position;
            }
            avg /= _movableObjects.Count;
            CachedTransform.position = avg;
        }
    }

    public void AddObject(BaseObject bo, bool add)
    {
        // A null or already-present object is ignored and the history is kept, even when add is
        // false, so picking a selected object again leaves the others selected.
        if (bo == null)
        {
            return;
        }

        if (_movableObjects.IndexOf(bo) >= 0)
        {
            return;
        }

        // Otherwise the history is cleared, because each snapshot holds one pair per object of the
        // old set.
        _movableObjectsHistory.Clear();

        if (add == false)
        {
            _movableObjects.Clear();
        }

        _movableObjects.Add(bo);
        // The order matters here. Switching to Translate mode before setting visible makes the
        // visible setter show the translate handles. Global coordinate resets the gizmo's rotation
        // to identity, and Refresh then centres it on the objects.
        mode = Mode.Translate;

        // reset rotation
        coordinate = Coordinate.Global;

        Refresh();

        visible = true;

        // Slider angles start over for the new selection.
        _prevAngle = 0.0f;
    }

    /// <summary>
    /// Empties the selection and its history and hides the gizmo, which also deselects every
    /// handle.
    /// </summary>
    public void ClearObject()
    {
        _movableObjects.Clear();
        _movableObjectsHistory.Clear();
        visible = false;
    }

    /// <summary>
    /// Forwards to each object's SaveTransform; MouseDragMove, SlideMove and RotateOffset do not
    /// call it themselves.
    /// </summary>
    public void SaveTransform()
    {
        foreach (BaseObject obj in _movableObjects)
        {
            obj.SaveTransform();
        }
    }
    #endregion

    #region properties
    public GizmoAxis selectedGizmoAxis
    {
        // Returns the first selected handle that belongs to the current mode, checked in the same
        // order as MouseDragMove, or null.
        get
        {
            GizmoAxis axis = null;
            switch (_mode)
            {
                case Mode.Translate:
                    if (x_Translate.selected == true)
                    {
                        axis = x_Translate;
                    }
                    else if (y_Translate.selected == true)
                    {
                        axis = y_Translate;
                    }
                    else if (z_Translate.selected == true)
                    {
                        axis = z_Translate;
                    }
                    else if (xy_Translate.selected == true)
                    {
                        axis = xy_Translate;
                    }
                    else if (yz_Translate.selected == true)
                    {
                        axis = yz_Translate;
                    }
                    else if (zx_Translate.selected == true)
                    {
                        axis = zx_Translate;
                    }
                    break;
                case Mode.Rotate:
                    if (x_Rotate.selected == true)
                    {
                        axis = x_Rotate;
                    }
                    else if (y_Rotate.selected == true)
                    {
                        axis = y_Rotate;
                    }
                    else if (z_Rotate.selected == true)
                    {
                        axis = z_Rotate;
                    }
                    break;
                case Mode.Pivot:
                    if (y_Rotate.selected == true)
                    {
                        axis = y_Rotate;
                    }
                    break;
            }
            return axis;
        }
        // Selects by axis rather than by handle: giving x_Translate or x_Rotate highlights both,
        // so the same axis stays chosen after a mode switch. A plane handle selects only itself,
        // null clears everything, and any other value changes nothing.
        set
        {
            if (value == null)
            {
                x_Translate.selected = false;
                y_Translate.selected = false;
                z_Translate.selected = false;
                xy_Translate.selected = false;
                yz_Translate.selected = false;
                zx_Translate.selected = false;
                x_Rotate.selected = false;
                y_Rotate.selected = false;
                z_Rotate.selected = false;
            }
            else if (x_Translate.Equals(value) || x_Rotate.Equals(value))
            {
                x_Translate.selected = true;
                y_Translate.selected = false;
                z_Translate.selected = false;
                xy_Translate.selected = false;
                yz_Translate.selected = false;
                zx_Translate.selected = false;
                x_Rotate.selected = true;
                y_Rotate.selected = false;
                z_Rotate.selected = false;
            }
            else if (y_Translate.Equals(value) || y_Rotate.Equals(value))
            {
                x_Translate.selected = false;
                y_Translate.selected = true;
                z_Translate.selected = false;
                xy_Translate.selected = false;
                yz_Translate.selected = false;
                zx_Translate.selected = false;
                x_Rotate.selected = false;
                y_Rotate.selected = true;
                z_Rotate.selected = false;
            }
            else if (z_Translate.Equals(value) || z_Rotate.Equals(value))
            {
                x_Translate.selected = false;
                y_Translate.selected = false;
                z_Translate.selected = true;
                xy_Translate.selected = false;
                yz_Translate.selected = false;
                zx_Translate.selected = false;
                x_Rotate.selected = false;
                y_Rotate.selected = false;
                z_Rotate.selected = true;
            }
            else if (xy_Translate.Equals(value))
            {
                x_Translate.selected = false;
                y_Translate.selected = false;
                z_Translate.selected = false;
                xy_Translate.selected = true;
                yz_Translate.selected = false;
                zx_Translate.selected = false;
                x_Rotate.selected = false;
                y_Rotate.selected = false;
                z_Rotate.selected = false;
            }
            else if (yz_Translate.Equals(value))
            {
                x_Translate.selected = false;
                y_Translate.selected = false;
                z_Translate.selected = false;
                xy_Translate.selected = false;
                yz_Translate.selected = true;
                zx_Translate.selected = false;
                x_Rotate.selected = false;
                y_Rotate.selected = false;
                z_Rotate.selected = false;
            }
            else if (zx_Translate.Equals(value))
            {
                x_Translate.selected = false;
                y_Translate.selected = false;
                z_Translate.selected = false;
                xy_Translate.selected = false;
                yz_Translate.selected = false;
                zx_Translate.selected = true;
                x_Rotate.selected = false;
                y_Rotate.selected = false;
                z_Rotate.selected = false;
            }
        }
    }

    public bool mouseDrag
    {
        get { return _mouseDrag; }
        set
        {
            // Only a change to true does any work: it makes the drag start the previous position
            // for MouseDragMove and pushes one undo snapshot for the whole drag. Setting false
            // just ends the drag.
            if (_mouseDrag == value)
            {
                return;
            }

            _mouseDrag = value;
            if (_mouseDrag == true)
            {
                _dragStartPos = Input.mousePosition;
                _dragPrevPos = _dragStartPos;

                PushStack();
            }
        }
    }

    public bool visible
    {
        get
        {
            return _visible;
        }
        set
        {
            _visible = value;
            if (_visible == true)
            {
                // The scale is applied at once because Update rescales only while pivot is active.
                float dist = Mathf.Abs(Vector3.Distance((GUIMainBase.Instance as GUIMain2013)._3Dcamera.transform.position, CachedTransform.position));
                CachedTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f) * (dist / ratioViewSize);

                // Which handles appear depends on the mode; Pivot mode with Global coordinate
                // shows nothing, and with Local it shows only the vertical ring.
                switch (_mode)
                {
                    case Mode.Translate:
                        pivot.SetActive(true);
                        SetTranslateActive(true);
                        SetRotateActive(false);
                        break;
                    case Mode.Rotate:
                        pivot.SetActive(true);
                        SetTranslateActive(false);
                        SetRotateActive(true);
                        break;
                    case Mode.Pivot:
                        if (_coordinate == Coordinate.Global)
                        {
                            pivot.SetActive(false);
                            SetTranslateActive(false);
                            SetRotateActive(false);
                        }
                        else
                        {
                            pivot.SetActive(true);
                            SetTranslateActive(false);
                            x_Rotate.CachedGameObject.SetActive(false);
                            y_Rotate.CachedGameObject.SetActive(true);
                            z_Rotate.CachedGameObject.SetActive(false);
                        }
                        break;
                }
            }
            else
            {
                // Hiding also deselects every handle, so no selection survives into the next
                // showing.
                pivot.SetActive(false);
                SetTranslateActive(false);
                SetRotateActive(false);

                x_Translate.selected = false;
                y_Translate.selected = false;
                z_Translate.selected = false;
                xy_Translate.selected = false;
                yz_Translate.selected = false;
                zx_Translate.selected = false;
                x_Rotate.selected = false;
                y_Rotate.selected = false;
                z_Rotate.selected = false;
            }
        }
    }

    void SetTranslateActive(bool active)
    {
        x_Translate.CachedGameObject.SetActive(active);
        y_Translate.CachedGameObject.SetActive(active);
        z_Translate.CachedGameObject.SetActive(active);
        xy_Translate.CachedGameObject.SetActive(active);
        yz_Translate.CachedGameObject.SetActive(active);
        zx_Translate.CachedGameObject.SetActive(active);
    }

    public int MovableObjectCount { get { return _movableObjects.Count; } }
    /// <summary>
    /// Returns the internal list itself, so changes made through it affect the selection directly.
    /// </summary>
    public List<BaseObject> MovableObject { get { return _movableObjects; } }

    /// <summary>
    /// Gizmo axes in world space; they match the world axes after a switch to Global outside Pivot
    /// mode.
    /// </summary>
    public Vector3 xAxis { get { return CachedTransform.right; } }
    public Vector3 yAxis { get { return CachedTransform.up; } }
    public Vector3 zAxis { get { return CachedTransform.forward; } }

    public Coordinate coordinate
    {
        get { return _coordinate; }
        set
        {
            _coordinate = value;
            switch (_coordinate)
            {
                // Outside Pivot mode Global squares the gizmo to the world axes; in Pivot mode it
                // hides the pivot and its ring.
                case Coordinate.Global:
                    if (_mode == Mode.Pivot)
                    {
                        pivot.SetActive(false);
                        y_Rotate.CachedGameObject.SetActive(false);
                    }
                    else
                    {
                        CachedTransform.rotation = Quaternion.identity;
                    }
                    break;
                case Coordinate.Local:
                    if (_mode == Mode.Pivot)
                    {
                        // Local in Pivot mode shows the pivot and ring only while the gizmo is
                        // visible.
                        pivot.SetActive(_visible);
                        y_Rotate.CachedGameObject.SetActive(_visible);
                    }
                    else
                    {
                        // With none or more than one object the handle keeps its current
                        // rotation; with one it copies that object's rotation.
                        if (_movableObjects.Count != 1)
                        {
                            return;
                        }
                        BaseObject obj = _movableObjects[0];
                        CachedTransform.rotation = obj.CachedTransform.rotation;
                    }
                    break;
            }
        }
    }

    public Mode mode
    {
        get { return _mode; }
        set
        {
            // Handles are switched before _mode is stored, and pivot.activeInHierarchy stands in
            // for visibility, so changing the mode of a hidden gizmo keeps its handles hidden.
            switch(value)
            {
                case Mode.Translate:
                    SetTranslateActive(pivot.activeInHierarchy);
                    SetRotateActive(false);
                    break;
                case Mode.Rotate:
                    SetTranslateActive(false);
                    SetRotateActive(pivot.activeInHierarchy);
                    break;
                case Mode.Pivot:
                    SetTranslateActive(false);

                    x_Rotate.CachedGameObject.SetActive(false);
                    
                    // Only the vertical ring can show in Pivot mode, and only with Local
                    // coordinate; Global also hides the pivot.
                    if(_coordinate == Coordinate.Global)
                    {
                        pivot.SetActive(false);
                        y_Rotate.CachedGameObject.SetActive(false);
                    }
                    else
                    {
                        y_Rotate.CachedGameObject.SetActive(pivot.activeInHierarchy);
                    }

                    z_Rotate.CachedGameObject.SetActive(false);
                    break;
            }

            _mode = value;
        }
    }

    void SetRotateActive(bool active)
    {
        x_Rotate.CachedGameObject.SetActive(active);
        y_Rotate.CachedGameObject.SetActive(active);
        z_Rotate.CachedGameObject.SetActive(active);
    }
    #endregion
}
