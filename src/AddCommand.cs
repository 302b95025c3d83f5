using UnityEngine;

/// <summary>
/// Objects added (the army holds each whole subtree). Undo deactivates them as Robot.DeleteObject
/// does; redo reactivates them and puts their events back in the play order.
/// </summary>
public class AddCommand : methodCommand
{
	private EventSnapshot _events;

	public AddCommand(undoManager manager, Soldier[] army)
		: base(manager, UndoStatus.Add, army, null)
	{
		_events = new EventSnapshot(ArmyEvents());
	}

	protected override void OnUnExcute()
	{
		robot.DeleteObject(ArmyObjects());
	}

	protected override void OnExcute()
	{
		ReactivateArmy();
		_events.Restore(robot.aniSlideShow, true);
	}
}
