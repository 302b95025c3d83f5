using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Objects moved or turned: undo and redo put back their world poses (saved as the edit poses)
/// and the views and move ends of the events under them.
/// </summary>
public class MoveCommand : methodCommand
{
	/// <summary>
	/// The events after the move, taken at the first undo.
	/// </summary>
	private EventSnapshot _toEvents;

	public MoveCommand(undoManager manager, Soldier[] army)
		: base(manager, UndoStatus.Move, army, null)
	{
	}

	protected override void OnUnExcute()
	{
		if (_toEvents == null)
		{
			List<AniSlideEvent> events = new List<AniSlideEvent>();
			foreach (BaseObject bo in ArmyObjects())
				events.AddRange(bo.GetComponentsInChildren<AniSlideEvent>());
			_toEvents = new EventSnapshot(events);
		}

		foreach (Soldier soldier in _army)
		{
			if (soldier._baseObject == null)
				continue;
			SetPose(soldier._baseObject, soldier._fromPosition, soldier._fromRotation);
			soldier._fromEvents.Restore(robot.aniSlideShow, false);
		}
	}

	protected override void OnExcute()
	{
		foreach (Soldier soldier in _army)
		{
			if (soldier._baseObject != null)
				SetPose(soldier._baseObject, soldier._toPosition, soldier._toRotation);
		}
		if (_toEvents != null)
			_toEvents.Restore(robot.aniSlideShow, false);
	}

	private static void SetPose(BaseObject bo, Vector3 position, Quaternion rotation)
	{
		bo.CachedTransform.position = position;
		bo.CachedTransform.rotation = rotation;
		bo.SaveTransform();
	}
}
