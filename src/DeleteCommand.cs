using UnityEngine;

/// <summary>
/// Objects deleted (the army holds each whole subtree). The screen takes their events out of the
/// play order first, but their Index still tells where they were. Undo reactivates the objects
/// and puts the events back; redo deactivates them again as Robot.DeleteObject does.
/// </summary>
public class DeleteCommand : methodCommand
{
	private EventSnapshot _events;

	public DeleteCommand(undoManager manager, Soldier[] army)
		: base(manager, UndoStatus.Delete, army, null)
	{
		_events = new EventSnapshot(ArmyEvents());
	}

	protected override void OnUnExcute()
	{
		ReactivateArmy();
		_events.Restore(robot.aniSlideShow, true);
	}

	protected override void OnExcute()
	{
		robot.DeleteObject(ArmyObjects());
	}
}
