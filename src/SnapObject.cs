/*
 * Keeps a tree of `SnapObject` components that mirrors the transform hierarchy and moves whole
 * trees so their `SnapPoint`s line up. `Refresh` links each object to its `SnapObject` parent and
 * children and to its own `SnapPoint`, recursing down the tree. It must run before the tree is
 * walked. `SnapMove` collects the root of each given object and lets `FindSnap` pick the two
 * pending points with the smallest offsets. It then translates and turns every root, first by the
 * first point's offset and face rotation, then by a joint turn about that point. The `SnapMove2`
 * overloads instead build the target pose on a new `GameObject` and leave the tree unmoved. An
 * `a_base` transform stops the climb to the root just below it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SnapObject : CachedComponentBase
{
	/// <summary>
	/// This flag is set across a whole tree by `SetChildSnapTrigger`, together with each
	/// `SnapPoint`'s own flag.
	/// </summary>
	bool _snapTrigger;
	SnapObject _parent;
	List<SnapObject> _snapObjects;
	SnapPoint _snapPoint;

	void Awake()
	{
		_snapObjects = new List<SnapObject>();
	}
	
	void Start()
	{
		Refresh();
	}

	public void Refresh()
	{
		// Only a parent that has a `SnapObject` counts; otherwise this object is a root.
		if (CachedTransform.parent != null)
			_parent = CachedTransform.parent.GetComponent<SnapObject>();
		else
			_parent = null;

		if (_snapObjects == null)
			_snapObjects = new List<SnapObject>();
		_snapObjects.Clear();

		foreach (Transform child in CachedTransform)
		{
			SnapObject so = child.GetComponent<SnapObject>();
			if (so != null) 
			{
				_snapObjects.Add(so);
				so._parent = this;
			}
		}

		_snapPoint = GetComponent<SnapPoint>();

		// Children are refreshed only after all of them are collected, so each subtree is rebuilt
		// from the top down.
		foreach (SnapObject so in _snapObjects)
		{
			so.Refresh();
		}
	}

	/// <summary>
	/// Walks the subtree first, then clears the back link held by the point this one is snapped to;
	/// no `GameObject` is destroyed here.
	/// </summary>
	public void Destroy()
	{
		foreach (SnapObject so in _snapObjects)
		{
			so.Destroy();
		}

		if (_snapPoint != null && _snapPoint.snapTo != null)
			_snapPoint.snapTo.snapTo = null;
	}

	public static bool SnapMove(SnapObject[] soArray)
	{
		return SnapMove(soArray, null);
	}

	public static bool SnapMove(SnapObject[] soArray, Transform a_base)
	{
		// An empty array moves nothing and reports false.
		if (soArray.Length == 0) return false;

		// Each tree moves once, however many of its objects the array holds.
		List<SnapObject> roots = new List<SnapObject>();
		foreach (SnapObject so in soArray)
		{
			SnapObject root = SnapObject.GetFinalParent(so, a_base);
			if (!roots.Contains(root))
				roots.Add(root);
		}
		soArray = roots.ToArray();

		// Both points are gathered across all roots, so the nearest pending point of any tree
		// drives the move of every tree.
		SnapPoint firstSnapPoint = null;
		SnapPoint secondSnapPoint = null;
		foreach (SnapObject so in soArray)
		{
			SnapObject.GetFinalParent(so, a_base).FindSnap(ref firstSnapPoint, ref secondSnapPoint);
		}

		if (firstSnapPoint != null)
		{
			Vector3 snapOffsetPosition = firstSnapPoint.snapOffsetPosition;
			Vector3 snapRotationAxis = firstSnapPoint.snapRotationAxis;
			float snapRotationAngle = firstSnapPoint.snapRotationAngle;
			// Every tree turns about where the first point lands, whichever tree holds it.
			Vector3 snapPivot = firstSnapPoint.CachedTransform.position + snapOffsetPosition;

			foreach (SnapObject so in soArray)
			{
				SnapObject.GetFinalParent(so, a_base).CachedTransform.Translate(snapOffsetPosition, Space.World);

				// A zero axis comes from ups that are parallel or opposed, and then only the
				// translation applies.
				if (snapRotationAxis != Vector3.zero)
					SnapObject.GetFinalParent(so, a_base).CachedTransform.RotateAround(snapPivot, snapRotationAxis, snapRotationAngle);
			}

			Vector3 snapJointAxis = Vector3.zero;
			float snapJointAngle = 0.0f;
			if (secondSnapPoint == null)
			{
				snapJointAxis = firstSnapPoint.snapJointAxis;
				snapJointAngle = firstSnapPoint.snapJointAngle;
			}
			else
			{
				// With two points, the joint turn swings the line from the first point to the
				// second toward where the second must land. For example, a handle of (1,0,0) and
				// an offset of (0,1,0) give (1,1,0), a 45 degree turn about Z.
				Vector3 firstHandle = secondSnapPoint.CachedTransform.position - firstSnapPoint.CachedTransform.position;
				Vector3 secondHandle = secondSnapPoint.snapOffsetPosition;
				// An offset of 0.1 or less is too short to steer by, so the first point's own
				// joint turn is used.
				if (secondHandle.magnitude > 0.1f)
				{
					Vector3 newHandle = firstHandle + secondHandle;
					firstHandle.Normalize();
					newHandle.Normalize();

					snapJointAxis = Vector3.Cross(firstHandle, newHandle);
					snapJointAngle = Vector3.Angle(firstHandle, newHandle);
				}
				else
				{
					snapJointAxis = firstSnapPoint.snapJointAxis;
					snapJointAngle = firstSnapPoint.snapJointAngle;
				}
			}

			foreach (SnapObject so in soArray)
			{
				// The pivot is the first point's position after the earlier move.
				SnapObject.GetFinalParent(so, a_base).CachedTransform.RotateAround(firstSnapPoint.CachedTransform.position, snapJointAxis, snapJointAngle);
			}
			return true;
		}

		return false;
	}

	public static GameObject SnapMove2(SnapPoint snapPoint1, SnapPoint snapPoint2)
	{
		return SnapMove2(snapPoint1, snapPoint2, (Transform)null);
	}

	/// <summary>
	/// Computes where the root would end up with point 1 placed on point 2 and their ups opposed,
	/// without moving it; the caller gets the new `GameObject`.
	/// </summary>
	public static GameObject SnapMove2(SnapPoint snapPoint1, SnapPoint snapPoint2, Transform a_base)
	{
		if (snapPoint1 == null || snapPoint2 == null)
			return null;

		Vector3 snapOffsetPosition = snapPoint2.CachedTransform.position - snapPoint1.CachedTransform.position;
		Vector3 snapRotationAxis = Vector3.Cross(snapPoint1.CachedTransform.up, -snapPoint2.CachedTransform.up);
		float snapRotationAngle = Vector3.Angle(snapPoint1.CachedTransform.up, -snapPoint2.CachedTransform.up);

		// Parallel or opposed ups give a zero cross product, so point 1's right axis is used
		// instead to keep a valid axis.
		if (snapRotationAxis == Vector3.zero)
			snapRotationAxis = snapPoint1.CachedTransform.right;
		else
			snapRotationAxis.Normalize();

		SnapObject so = SnapObject.GetFinalParent(snapPoint1.GetComponent<SnapObject>(), a_base);
		GameObject go2 = new GameObject();
		Transform tr = go2.transform;
		tr.position = so.CachedTransform.position;
		tr.rotation = so.CachedTransform.rotation;
		tr.parent = so.CachedTransform.parent;

		// A helper child marks point 1 so its position after the translation can be read as the
		// pivot; `Object.Destroy` removes it at the end of the frame.
		GameObject go1 = new GameObject();
		Transform tr1 = go1.transform;
		tr1.position = snapPoint1.CachedTransform.position;
		tr1.parent = tr;

		tr.Translate(snapOffsetPosition, Space.World);

		tr.RotateAround(tr1.position, snapRotationAxis, snapRotationAngle);

		Object.Destroy(go1);
		return go2;
	}

	public static GameObject SnapMove2(SnapPoint snapPoint1, SnapPoint snapPoint3, SnapPoint snapPoint4)
	{
		return SnapMove2(snapPoint1, snapPoint3, snapPoint4, null);
	}

	/// <summary>
	/// Gives the root pose after a turn about point 1 that takes the direction toward point 3 onto
	/// the direction toward point 4. It returns null when the two distances differ by more than
	/// 0.14, for example 1.0 and 1.2.
	/// </summary>
	public static GameObject SnapMove2(SnapPoint snapPoint1, SnapPoint snapPoint3, SnapPoint snapPoint4, Transform a_base)
	{
		if (snapPoint3 == null || snapPoint4 == null)
			return null;

		Vector3 handle1 = snapPoint3.CachedTransform.position - snapPoint1.CachedTransform.position;
		Vector3 handle2 = snapPoint4.CachedTransform.position - snapPoint1.CachedTransform.position;
		if (Mathf.Abs(handle1.magnitude - handle2.magnitude) > 0.14f) 
			return null;

		handle1.Normalize();
		handle2.Normalize();

		float snapJointAngle = Vector3.Angle(handle1, handle2); 
		Vector3 snapJointAxis = Vector3.Cross(handle1, handle2);
		Vector3 pivot = snapPoint1.CachedTransform.position;

		SnapObject so = SnapObject.GetFinalParent(snapPoint1.GetComponent<SnapObject>(), a_base);
		GameObject goNew = new GameObject();
		Transform trNew = goNew.transform;
		trNew.position = so.CachedTransform.position;
		trNew.rotation = so.CachedTransform.rotation;
		trNew.parent = so.CachedTransform.parent;
		trNew.RotateAround(pivot, snapJointAxis, snapJointAngle);

		return goNew;
	}

	/// <summary>
	/// Children are visited before this object's own point. `snapPt1` ends with the smallest offset
	/// and `snapPt2` with the next; on ties the earlier point stays. For offsets 3, 1, 2 in visit
	/// order: `snapPt1` becomes 3, then 1 with 3 pushed to `snapPt2`, then 2 replaces 3.
	/// </summary>
	public void FindSnap(ref SnapPoint snapPt1, ref SnapPoint snapPt2)
	{
		foreach (SnapObject so in _snapObjects)
		{
			so.FindSnap(ref snapPt1, ref snapPt2);
		}

		if (_snapPoint != null)
		{
			if (_snapPoint.IsNeedSnap())
			{
				if (snapPt1 == null) 
					snapPt1 = _snapPoint;
				else if (snapPt1.snapOffsetPosition.magnitude > _snapPoint.snapOffsetPosition.magnitude)
				{
					snapPt2 = snapPt1;
					snapPt1 = _snapPoint;
				}
				else if (snapPt2 == null)
					snapPt2 = _snapPoint;
				else if (snapPt2.snapOffsetPosition.magnitude > _snapPoint.snapOffsetPosition.magnitude)
					snapPt2 = _snapPoint;
			}
		}
	}

	public static SnapObject GetFinalParent(SnapObject parent)
	{
		if (parent._parent == null) 
			return parent;
		return GetFinalParent(parent._parent);
	}

	/// <summary>
	/// The climb stops at the object whose `SnapObject` parent is `a_base`, so each child tree
	/// under `a_base` moves on its own.
	/// </summary>
	public static SnapObject GetFinalParent(SnapObject parent, Transform a_base)
	{
		if (parent._parent == null || parent._parent.CachedTransform == a_base)
			return parent;
		return GetFinalParent(parent._parent, a_base);
	}

	void SetChildSnapTrigger(bool trigger)
	{
		_snapTrigger = trigger;
		foreach (SnapObject so in _snapObjects)
		{
			so.SetChildSnapTrigger(trigger);
		}

		if (_snapPoint != null)
			_snapPoint.snapTrigger = trigger;
	}

	public void SetSnapTrigger(bool _trigger, Transform a_base)
	{
		SnapObject.GetFinalParent(this, a_base).SetChildSnapTrigger(_trigger);
	}

	/// <summary>
	/// The setter always applies from the top root and ignores any base; the getter reads only this
	/// object's flag.
	/// </summary>
	public bool snapTrigger
	{
		set { GetFinalParent(this).SetChildSnapTrigger(value); }
		get { return _snapTrigger; }
	}

	/// <summary>
	/// Returns this object's point if it has no partner or is snapped; a partnered but unsnapped
	/// point gives null without searching children. With no point, the first child subtree that
	/// yields one wins.
	/// </summary>
	public SnapPoint AttachSnapPoint
	{
		get
		{
			if (_snapPoint != null)
			{
				if (_snapPoint.otherSnapPoint != null)
				{
					if (_snapPoint.snapTo != null)
					{
						return _snapPoint;
					}
					return null;
				}
				else
				{
					return _snapPoint;
				}
			}

			foreach (SnapObject so in _snapObjects)
			{
				SnapPoint snapPoint = so.AttachSnapPoint;
				if (snapPoint != null)
					return snapPoint;
			}

			return null;
		}
	}
}
