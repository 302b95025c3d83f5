/*
 * Orbits this camera around a look-at point, using a horizontal angle xAngle, a vertical angle
 * yAngle and a distance. Move, MoveOffset and the input helpers only change these three values.
 * Each played Update clamps the distance to the camera's clip range, rebuilds rotation and
 * position from the values, then applies an optional local offset. Reset derives the angles and
 * distance from a view position and a target. AnimateReset blends toward a new pose over about
 * half a second, after which the orbit values take over again. The input helpers scale drag and
 * pinch by the ratio of ScreenResolution.SceneSize.y to an effective screen height.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrbitControl : CachedComponentBase
{
    #region Auto Rotation
    public Vector3 lookAtPos;
    public float distanceFrom
    {
        get { return _distancFrom; }
        set { _distancFrom = value; }
    }

    public float xAngle;
    public float yAngle;
    public float yMinLimit = -90f;
    public float yMaxLimit = 90f;

    // animation
    private bool _animate;
    private Vector3 _startViewPos;
    private Vector3 _startLookAtPos;
    private Vector3 _endViewPos;
    private Vector3 _endLookAtPos;
    private float _time;
    private float _distancFrom = 200;
    private Vector3 _cameraOffset;
    /// <summary>
    /// Button or touch count from the previous input call. A drag applies only when the count is
    /// unchanged, so a press or release frame causes no jump.
    /// </summary>
    private int _prevTouchCount = 0;
    #endregion

    //////////////////////////////////////////////////////////////////////
    // UNITY INTERNAL
    /////////////////////////////////////////////////////////////////////

    private void Start()
    {
        // Starts the orbit values from the camera's current placement and the lookAtPos set on the
        // component.
        Reset(CachedTransform.position, lookAtPos);
    }

    private void Update()
    {
        // ExecuteInEditMode also runs Update in the editor. Returning here leaves the camera free
        // to move while not playing.
        if (!Application.isPlaying)
            return;

        #region Animmation
        if (_animate)
        {
            // _time grows by twice deltaTime, so the blend lasts about 0.5 s (about 30 frames at
            // 60 fps). Once _time passes 1, the orbit values keep the last blended pose.
            if (_time > 1f)
                _animate = false;
            else
            {
                CachedTransform.position = Vector3.Lerp(_startViewPos, _endViewPos, _time);
                lookAtPos = Vector3.Lerp(_startLookAtPos, _endLookAtPos, _time);

                CachedTransform.LookAt(lookAtPos);

                // The orbit values are re-derived from each blended pose. The orbit code below
                // then reproduces that pose instead of snapping back.
                distanceFrom = Vector3.Distance(CachedTransform.position, lookAtPos);
                xAngle = CachedTransform.eulerAngles.y;
                yAngle = CachedTransform.eulerAngles.x;

                // eulerAngles.x lies in 0..360. ClampAngle first maps, for example, 350 to -10 and
                // then applies the limits.
                yAngle = ClampAngle(yAngle, yMinLimit, yMaxLimit);

                _time += Time.deltaTime * 2f;
            }
        }
        #endregion

        // Keeps the distance between 3x the near plane and 85% of the far plane. For example, near
        // 0.3 and far 1000 allow 0.9 to 850.
        distanceFrom = Mathf.Clamp(distanceFrom, camera.nearClipPlane * 3, camera.farClipPlane * 0.85f);

        Quaternion rotation = Quaternion.Euler(yAngle, xAngle, 0);

        if (CachedTransform.rotation != rotation)
            CachedTransform.rotation = rotation;

        // The camera sits distanceFrom behind lookAtPos along its own forward axis, so it faces
        // the target.
        Vector3 position = lookAtPos - CachedTransform.forward * distanceFrom;

        if (CachedTransform.position != position)
            CachedTransform.position = position;

        // The offset is applied in camera space after placement. It shifts the view without moving
        // lookAtPos.
        if (_cameraOffset != Vector3.zero)
            CachedTransform.Translate(_cameraOffset, Space.Self);
    }

    public void AnimateReset(Vector3 lookAt)
    {
        AnimateReset(CachedTransform.position, lookAt);
    }

    public void AnimateReset(Vector3 view, Vector3 lookAt)
    {
        // The blend starts from the current pose, so the camera does not jump on the first frame.
        _startViewPos = CachedTransform.position;
        _startLookAtPos = lookAtPos;
        _endViewPos = view;
        _endLookAtPos = lookAt;
        _time = 0f;
        _animate = true;
    }

    public void Reset(Vector3 lookAt)
    {
        Reset(CachedTransform.position, lookAt);
    }

    public void Reset(Vector3 view, Vector3 lookAt)
    {
        ResetOffset();

        CachedTransform.position = view;
        CachedTransform.LookAt(lookAt);

        // Yaw and pitch are read back from the rotation that LookAt produced.
        xAngle = CachedTransform.eulerAngles.y;
        yAngle = CachedTransform.eulerAngles.x;

        yAngle = ClampAngle(yAngle, yMinLimit, yMaxLimit);

        lookAtPos = lookAt;
        distanceFrom = Vector3.Distance(view, lookAt);
    }

    public void ResetOffset()
    {
        _cameraOffset = Vector3.zero;
    }


    public Vector3 CameraOffset
    {
        get { return _cameraOffset; }
        set { _cameraOffset = value; }
    }

    public void ChangeLookAtPos()
    {
        // Puts the target distanceFrom ahead of the offset camera position and then clears the
        // offset. A panned view becomes the new orbit centre with no visible jump, because the
        // next Update places the camera at the same spot.
        lookAtPos = CachedTransform.position + CachedTransform.forward * distanceFrom;
        ResetOffset();
    }

    public void MoveOffset(float x, float y)
    {
        // Adds to the current angles. Move clamps the pitch.
        Move(xAngle + x, yAngle + y, distanceFrom);
    }

    /// <param name="distance">world unit based</param>
    public void MoveOffset(float distance)
    {
        Move(xAngle, yAngle, distanceFrom + distance);
    }

    public void Move(float x, float y)
    {
        Move(x, y, distanceFrom);
    }

    public void Move(float distance)
    {
        Move(xAngle, yAngle, distance);
    }

    public void Move(float x, float y, float distance)
    {
        xAngle = x;
        yAngle = y;

        yAngle = ClampAngle(yAngle, yMinLimit, yMaxLimit);

        distanceFrom = distance;
    }

    public void TouchZoom()
    {
        float multiply = _GetHeightReverse();

        Touch ct1 = Input.GetTouch(0);
        Touch ct2 = Input.GetTouch(1);

        float distanceNow = Vector3.Distance(ct1.position, ct2.position);
        float distanceBefore = Vector3.Distance(ct1.position - ct1.deltaPosition, ct2.position - ct2.deltaPosition);

        // Pinching in from 200 px to 180 px apart with a multiplier of 1 gives zoom 0.1, which
        // grows the distance by 10%. Spreading the fingers shrinks the distance.
        float zoom = (distanceBefore - distanceNow) * 0.005f * multiply;
        MoveOffset(zoom * distanceFrom);

        // Stores the count in the same field that MouseDragMove compares. A drag whose button
        // count differs from this is skipped once.
        _prevTouchCount = Input.touchCount;
    }

    public void MouseDragMove()
    {
        int touchCount = 0;
        if (Input.GetMouseButton(0))
            touchCount++;
        if (Input.GetMouseButton(1))
            touchCount++;

        // Pressing or releasing a button skips that frame's movement and only records the new
        // count.
        if (_prevTouchCount == touchCount)
        {
            float multiply = _GetHeightReverse();

            MoveOffset(
                Input.GetAxis("Mouse X") * 5f * multiply,
                -Input.GetAxis("Mouse Y") * 5f * multiply
                );
        }

        _prevTouchCount = touchCount;
    }

    public void MouseWheelMove()
    {
        // The step is proportional to the current distance. A positive wheel axis moves the camera
        // closer.
        MoveOffset(-Input.GetAxis("Mouse ScrollWheel") * distanceFrom);
    }

    private float ClampAngle(float angle, float min, float max)
    {
        // Wraps the angle by one 360 step into -180..180 before clamping. For example, 350 becomes
        // -10.
        if (angle < -180)
            angle = 360 + angle;
        if (angle > 180)
            angle -= 360;

        return Mathf.Clamp(angle, min, max);
    }

    private static float _GetHeightReverse()
    {
        float ratio = (float)Screen.width / Screen.height;
        // Screens at 1.6 aspect or wider use their height; narrower ones use width / 1.6. For
        // example, 1920x1080 gives 1080 and 1024x768 gives 640.
        float currentHeight = (ratio >= 1.6f) ?
            Screen.height : (Screen.width) / 1.6f;

        return ScreenResolution.SceneSize.y / currentHeight;
    }
}
