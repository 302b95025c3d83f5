using UnityEngine;

/// <summary>
/// A group made of the army (_gameObject, the new group). Undo dissolves it as Robot.DestroyGroup
/// does (the group is only deactivated) and takes the members' views back; redo re-forms the
/// same group and puts the events back as they were after grouping.
/// </summary>
public class GroupCommand : methodCommand
{
	private EventSnapshot _groupedEvents;

	public GroupCommand(undoManager manager, Soldier[] army, GameObject group)
		: base(manager, UndoStatus.Group, army, group)
	{
		_groupedEvents = new EventSnapshot(group.GetComponentsInChildren<AniSlideEvent>());
	}

	protected override void OnUnExcute()
	{
		// Grouping moved the members' views by SaveGroupView; SaveUngroupView moves them back.
		foreach (BaseObject bo in ArmyObjects())
			foreach (AniSlideEvent e in bo.GetComponentsInChildren<AniSlideEvent>())
				e.SaveUngroupView();
		robot.DestroyGroup(_gameObject.GetComponent<Group>());
	}

	protected override void OnExcute()
	{
		FormGroup();
		_groupedEvents.Restore(robot.aniSlideShow, true);
	}
}
