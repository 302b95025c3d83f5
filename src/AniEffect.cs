/*
 * Eases transforms between poses. The Linear overloads that take a Transform move one object's
 * position and rotation, and the array overload moves the positions of a group of BaseObjects.
 * Each path keeps its own 0-to-1 progress, which Update advances by frame time. When progress
 * reaches 1, the final pose is kept through SaveTransform and the optional receiver gets an
 * AnimationEffectDone message. A single-object move started while another is running is ignored.
 */
using UnityEngine;

public class AniEffect : MonoBehaviour
{
	public float maxSpeed = 2.0f;
	
	private Transform _msgRcvObject = null;
	private Transform _animatedObject = null;
	private float _time = 1.0f;
	private float _groupTime = 1.0f;
	private Vector3 _startPos = Vector3.zero;
	private Vector3 _endPos = Vector3.zero;
	private Quaternion _startRot = Quaternion.identity;
	private Quaternion _endRot = Quaternion.identity;
	private float _speed = 0;

    private BaseObject[] _animatedObjects;
    private Vector3[] _startPoss;
    private Vector3[] _endPoss;

	void Update()
	{
		// 모핑
		if (_animatedObject != null)
		{
			// The pose is set before progress advances, so the frame that sees _time at exactly 1
			// still places the object at the end pose before finishing.
			_animatedObject.position = Vector3.Lerp(_startPos, _endPos, _time);
			_animatedObject.rotation = Quaternion.Lerp(_startRot, _endRot, _time);
				
			if(_time == 1.0f)
			{
				BaseObject cachedBaseObject = _animatedObject.GetComponent<BaseObject>();
				if (cachedBaseObject != null) cachedBaseObject.SaveTransform();

				_animatedObject = null;

				if(_msgRcvObject != null)
					 _msgRcvObject.SendMessage("AnimationEffectDone");
			}
			else
			{
				// Speed stays at maxSpeed until 70% progress, then falls linearly toward zero at
				// 1; for example, maxSpeed 2 at _time 0.85 gives 2*0.15/0.3 = 1.0.
				if (_time > 0.7f)
					_speed = maxSpeed * (1.0f - _time) / 0.3f;
				else
					_speed = maxSpeed;
			
				// The 0.1 floor keeps the tail moving, so the clamp below can reach exactly 1,
				// which the equality check above depends on.
				_speed = Mathf.Max(_speed, 0.1f);
				_time += Time.deltaTime * _speed;
				if (_time > 1.0f) _time = 1.0f;
			}
		}

        // This group path has its own time, so both paths can run at once; it shares _speed and
        // _msgRcvObject with the single-object path above.
        if (_animatedObjects != null)
        {
            for (int i = 0; i < _animatedObjects.Length; i++ )
            {
                _animatedObjects[i].CachedTransform.position = Vector3.Lerp(_startPoss[i], _endPoss[i], _groupTime);
            }

            if (_groupTime == 1.0f)
			{
                for (int j = 0; j < _animatedObjects.Length; j++)
                {
                    _animatedObjects[j].SaveTransform();
                }
                Debug.Log("end aniamtion");
                _animatedObjects = null;

				// The group overload of Linear never sets _msgRcvObject, so this notifies
				// whichever receiver the last single-object call left.
				if(_msgRcvObject != null)
					 _msgRcvObject.SendMessage("AnimationEffectDone");
			}
			else
			{
				if (_groupTime > 0.7f)
					_speed = maxSpeed * (1.0f - _groupTime) / 0.3f;
				else
					_speed = maxSpeed;

				_speed = Mathf.Max(_speed, 0.1f);
				_groupTime += Time.deltaTime * _speed;
				if (_groupTime > 1.0f) _groupTime = 1.0f;
			}
		}
	}

	/// <summary>
	/// Reports only the single-object path; a running group move does not count.
	/// </summary>
	public bool IsRunning()
	{
		if(_animatedObject != null) return true;

		return false;
	}

    public void Linear(BaseObject[] aniBO, Vector3 vecAttach)
    {
        // The objects jump by vecAttach on the next Update and slide back to where they are now. A
        // null array or zero offset leaves any current group move untouched, and any other call
        // restarts the group from scratch.
        if (aniBO == null || vecAttach == Vector3.zero) return;

        this._animatedObjects = aniBO;
        this._groupTime = 0;
        this._startPoss = new Vector3[aniBO.Length];
        this._endPoss = new Vector3[aniBO.Length];

        for (int i = 0; i < aniBO.Length; i++)
        {
            this._startPoss[i] = aniBO[i].CachedTransform.position + vecAttach;
            this._endPoss[i] = aniBO[i].CachedTransform.position;
        }
    }

	public void Linear(Transform animatedTrans, Vector3 ePos)
	{
		Linear(animatedTrans, null, animatedTrans.position, animatedTrans.rotation, ePos, animatedTrans.rotation);
	}

    public void Linear(Transform animatedTrans, Vector3 ePos, Quaternion eRot)
    {
        Linear(animatedTrans, null, animatedTrans.position, animatedTrans.rotation, ePos, eRot);
    }

    public void Linear(Transform animatedTrans, Vector3 sPos, Quaternion sRot, Vector3 ePos, Quaternion eRot)
    {
        Linear(animatedTrans, null, sPos, sRot, ePos, eRot);
    }

	public void Linear(Transform animatedTrans, Transform massageTrans, Vector3 sPos, Quaternion sRot, Vector3 ePos, Quaternion eRot)
	{
		// A call made while a move is running is dropped; its poses and receiver are not queued.
		if (_animatedObject != null) return;
		
		_startPos = sPos;
		_endPos = ePos;
		_startRot = sRot;
		_endRot = eRot;
		_time = 0;

		_animatedObject = animatedTrans;
		_msgRcvObject = massageTrans;
	}
}
