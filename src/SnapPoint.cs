/*
 * Marks a join point on an object. Trigger contacts pair it with another point through `snapTo`,
 * and the getters turn that pair into the offset, face rotation and joint turn that `SnapObject`
 * uses to move a tree. `snapTrigger` marks a point as moving and makes its collider a trigger so
 * contacts are reported. Clearing `snapTrigger` writes the back link onto the target and unfocuses
 * nearby `BaseObject`s. The chained getters follow `snapTo` and `otherSnapPoint` alternately.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SnapPoint : CachedComponentBase
{
	public enum SnapType
	{
		Surface,
		Axis,
		Match,
	};

	public SnapPoint otherSnapPoint;
	public SnapType snapType;
	public float unitJointAngle;
	public float diameter = 1f;
	public float depth = 1f;
	public bool sideInsert;
	public float width;

	/// <summary>
	/// This is the point this one is paired with, mirrored onto that point once this one rests.
	/// </summary>
	public SnapPoint snapTo;
	BaseObject _baseObject;
	bool _snapTrigger;

	void Awake()
	{
		ResetSnapTo();
	}

	void Start()
	{
		foreach (Transform child in CachedTransform)
		{
			// The first child with a `BaseObject` is kept, and later children are not checked.
			_baseObject = child.GetComponent<BaseObject>();
			if (_baseObject != null) 
				break;
		}
	}

	void Update()
	{
		// A moving point drops a target that is moving too; a resting target is kept for the
		// snap on release.
		if (snapTrigger == false) return;
		if (snapTo == null) return;

		if (snapTo.snapTrigger)
		{
			ResetSnapTo();
		}
	}
	void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireSphere(CachedTransform.position, 0.1f);
		Gizmos.DrawLine(CachedTransform.position, CachedTransform.position + (CachedTransform.up * -depth));

		if (sideInsert)
			Gizmos.DrawLine(CachedTransform.position, CachedTransform.position + (CachedTransform.right * -width));
	}

	void OnTriggerStay(Collider other)
	{
		SnapObject otherSnapObject = other.GetComponent<SnapObject>();
		SnapObject mySnapObject = GetComponent<SnapObject>();
		if (otherSnapObject != null)
		{
			// finality가 같은 아이(ex: std_component21_4, std_component21_5)를 끌어다놔서 snapTo를 건 경우
			// 두 개의 보가 끼워진 형상이 만들어지므로, 이 죽일놈의 snapTo를 제거
			if (SnapObject.GetFinalParent(otherSnapObject, (GUIMainBase.Instance as GUIMain2013)._BaseTransform) == SnapObject.GetFinalParent(mySnapObject, (GUIMainBase.Instance as GUIMain2013)._BaseTransform))
			{
				return;
			}

			// 레이어가 다르면 스냅되지 않도록 처리
			if (otherSnapObject.CachedGameObject.layer != CachedGameObject.layer)
			{
				return;
			}
		}

		// The same-tree and layer filters apply only when the other collider has a `SnapObject`.
		// `snapTo` is set even toward a moving point, but the back link and focus are set only for
		// a resting one.
		snapTo = other.GetComponent<SnapPoint>();
		if (snapTo != null)
		{
			if (!snapTo.snapTrigger)
			{
				snapTo.snapTo = this;
				if (_baseObject != null)
					_baseObject.focused = true;

				if (otherSnapPoint != null && otherSnapPoint._baseObject != null)
					otherSnapPoint._baseObject.focused = true;
			}
		}
	}

	void OnTriggerExit()
	{
		// Leaving any collider clears the pairing both ways and the focus.
		if (snapTo != null)
			snapTo.snapTo = null;
		snapTo = null;

		if (_baseObject != null)
			_baseObject.focused = false;

		if (otherSnapPoint != null && otherSnapPoint._baseObject != null)
			otherSnapPoint._baseObject.focused = false;
	}

	private void ResetSnapTo()
	{
		// The other side is cleared only if it still links here, so a link it made to another
		// point stays.
		if (snapTo != null && snapTo.snapTo == this)
			snapTo.snapTo = null;
		snapTo = null;
	}

	public bool IsNeedSnap()
	{
		if (snapTo == null) 
			return false;

		if (snapTo.snapTrigger)
			return false;

		// A value above 0.2 means the points face too much the same way to join.
		float dot = Vector3.Dot(CachedTransform.up, snapTo.CachedTransform.up);
		if (dot > 0.2f)
			return false;
		return true;
	}

	public bool snapTrigger
	{
		set
		{
			_snapTrigger = value;

			// Setting false writes the back link onto the target, so later snap checks see both
			// sides linked.
			if (_snapTrigger == false)
			{
				if (snapTo != null)
					snapTo.snapTo = this;

				if (_baseObject != null)
					_baseObject.focused = false;

				if (otherSnapPoint != null && otherSnapPoint._baseObject != null)
					otherSnapPoint._baseObject.focused = false;
			}

			// While moving, the collider is a trigger, so contacts raise `OnTriggerStay` instead
			// of pushing.
			if (collider != null)
				collider.isTrigger = value;
		}
		get { return _snapTrigger; }
	}

	public Vector3 snapOffsetPosition
	{
		get 
		{
			Vector3 offsetPosition = Vector3.zero;

			if (snapTo != null)
			{
				// The offset is zero with no target. For Axis points only the parts along the
				// target's forward and right are kept: against an unrotated target, (1,2,3)
				// becomes (1,0,3).
				offsetPosition = snapTo.CachedTransform.position - CachedTransform.position;

				// 두 녀석의 SnapType이 Axis이면 보정해줘야하는 포지션이 있다.
				if (snapType == SnapType.Axis || snapTo.snapType == SnapType.Axis)
				{
					Vector3 fwd = Vector3.Project(offsetPosition, snapTo.CachedTransform.forward);
					Vector3 right = Vector3.Project(offsetPosition, snapTo.CachedTransform.right);
					offsetPosition = fwd + right;
				}
			}
			
			return offsetPosition;
		}
	}

	public Vector3 snapRotationAxis
	{
		get 
		{ 
			Vector3 axis = Vector3.zero;
			// Match turns this up onto the target's up, and other types onto its opposite so the
			// faces meet. `snapTo` must be set, as it is after `IsNeedSnap`.
			if (snapType == SnapType.Match)
			{
				axis = Vector3.Cross(CachedTransform.up, snapTo.CachedTransform.up);
			}
			else
			{
				axis = Vector3.Cross(CachedTransform.up, -snapTo.CachedTransform.up);
			}

			axis.Normalize();
			return axis;
		}
	}

	public float snapRotationAngle
	{
		get 
		{ 
			float angle = 0.0f;

			if (snapType == SnapType.Match)
			{
				angle = Vector3.Angle(CachedTransform.up, snapTo.CachedTransform.up);
			}
			else
			{
				angle = Vector3.Angle(CachedTransform.up, -snapTo.CachedTransform.up);
			}

			return angle; 
		}
	}

	// 조인트 계산이 좀 복잡함
	public float snapJointAngle
	{
		get 
		{ 
			float angle = 0.0f;

			// The angle is zero unless there is a target and a positive step, and the step is used
			// only when the pair agrees on it.
			if (snapTo != null && unitJointAngle > 0f)
			{
				float unitAngle = 0f;

				// snapType == Axis
				// 만나는 놈은 Surface, 놈이 관통한 놈들은 Axis
				if (snapType == SnapType.Axis)
				{
					SnapPoint linkedPoint = this;
					// Follows `snapTo` and then `otherSnapPoint` alternately until a point with
					// the same step is found or the chain ends.
					while (true)
					{
						linkedPoint = linkedPoint.snapTo;
						if (linkedPoint == null)
							break;

						if (linkedPoint.unitJointAngle == unitJointAngle)
						{
							unitAngle = unitJointAngle;
							break;
						}

						linkedPoint = linkedPoint.otherSnapPoint;
						if (linkedPoint == null)
							break;

						if (linkedPoint.unitJointAngle == unitJointAngle)
						{
							unitAngle = unitJointAngle;
							break;
						}
					}
				}
				// snapType == Surface
				// 만나는 놈은 Surface
				else if (snapType == SnapType.Surface && snapTo.unitJointAngle == unitJointAngle)
				{
					unitAngle = unitJointAngle;
				}

				if (unitAngle > 0.0f)
				{
					// Snaps the forward difference to the nearest step multiple. With a step of
					// 90: 100 leaves 10, giving 10; 130 leaves 40, below 45, giving 40; 170 leaves
					// 80, giving -10.
					angle = Vector3.Angle(snapTo.CachedTransform.forward, CachedTransform.forward);
					float remain = angle % unitAngle;
					float remainCenter = unitAngle / 2.0f;
					if (remain >= remainCenter)
						angle = -(unitAngle - remain);
					else if (remain >= 0)
						angle = remain;
					else if (remain < 0)
						angle = -remain;
					else
						angle = unitAngle - remain;
				}
			}

			return angle; 
		}
	}

	public Vector3 snapJointAxis
	{
		get 
		{ 
			Vector3 axis = Vector3.zero;
			if (snapTo != null && unitJointAngle > 0f)
			{
				// Parallel forwards give a zero cross product, so this point's up is used instead.
				axis = Vector3.Cross(CachedTransform.forward, snapTo.CachedTransform.forward);
				if (axis == Vector3.zero)
					axis = CachedTransform.up;
				else
					axis.Normalize();
			}
			return axis; 
		}
	}

	public bool snapToOpen
	{
		get
		{
			// True when there is a partner point and, if that partner needs snapping, when its
			// target is open as well, following the chain.
			bool ret = false;
			if (otherSnapPoint != null)
			{
				ret = true;
				if (otherSnapPoint.IsNeedSnap())
					ret = otherSnapPoint.snapTo.snapToOpen;
			}

			return ret;
		}
	}

	public float snapDepth
	{
		get
		{
			// Depths add up along the chain: depth 1 with a partner snapped to a depth-0.5 point
			// that has no further chain gives 1.5.
			float ret = Mathf.Abs(depth);
			if (otherSnapPoint != null && otherSnapPoint.IsNeedSnap())
				ret += otherSnapPoint.snapTo.snapDepth;
			return ret;
		}
	}

	public BaseObject childBaseObject
	{
		get
		{
			return _baseObject;
		}
	}
}
