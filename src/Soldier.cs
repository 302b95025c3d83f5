using UnityEngine;

/// <summary>
/// One object of an undo step: its world pose before and after, and the event views that
/// GUIMain2013.SetState noted. It also keeps the events of the object and its children as they
/// were when it was made, since SetState shifts their views and moves after that.
/// </summary>
public class Soldier
{
	public BaseObject _baseObject;

	public Vector3 _fromPosition;
	public Quaternion _fromRotation;
	public Vector3 _toPosition;
	public Quaternion _toRotation;

	public Vector3 _fromViewPosition;
	public Vector3 _fromLookAtPosition;
	public Vector3 _toViewPosition;
	public Vector3 _toLookAtPosition;

	public methodCommand.EventSnapshot _fromEvents;

	public Soldier(BaseObject bo, Vector3 fromPosition, Quaternion fromRotation)
	{
		_baseObject = bo;
		_fromPosition = fromPosition;
		_fromRotation = fromRotation;
		_toPosition = fromPosition;
		_toRotation = fromRotation;
		_fromEvents = new methodCommand.EventSnapshot(bo.GetComponentsInChildren<AniSlideEvent>());
	}

	/// <summary>
	/// Notes the pose after the step; true if it differs from the one before.
	/// </summary>
	public bool SetDestination(Vector3 toPosition, Quaternion toRotation)
	{
		_toPosition = toPosition;
		_toRotation = toRotation;
		return _toPosition != _fromPosition || _toRotation != _fromRotation;
	}
}
