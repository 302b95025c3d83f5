using UnityEngine;

/// <summary>
/// A group dissolved (_gameObject, the old group, left inactive). Undo re-forms it with the army
/// and puts the events and copy levels back as they were before; redo dissolves it again and
/// puts them back as they were after.
/// </summary>
public class UnGroupCommand : methodCommand
{
	private EventSnapshot _groupedEvents;
	/// <summary>
	/// The same events after ungrouping, taken at the first undo.
	/// </summary>
	private EventSnapshot _ungroupedEvents;
	/// <summary>
	/// Ungrouping takes every positive copy level under the group down by one.
	/// </summary>
	private BaseObject[] _objects;
	private int[] _copiedLevels;

	public UnGroupCommand(undoManager manager, Soldier[] army, GameObject group)
		: base(manager, UndoStatus.UnGroup, army, group)
	{
		_groupedEvents = new EventSnapshot(group.GetComponentsInChildren<AniSlideEvent>());
		_objects = group.GetComponentsInChildren<BaseObject>();
		_copiedLevels = new int[_objects.Length];
		for (int i = 0; i < _objects.Length; i++)
			_copiedLevels[i] = _objects[i]._copiedLevel;
	}

	protected override void OnUnExcute()
	{
		if (_ungroupedEvents == null)
			_ungroupedEvents = _groupedEvents.Retake();

		FormGroup();
		_groupedEvents.Restore(robot.aniSlideShow, true);
		for (int i = 0; i < _objects.Length; i++)
		{
			if (_objects[i] != null)
				_objects[i]._copiedLevel = _copiedLevels[i];
		}
	}

	protected override void OnExcute()
	{
		for (int i = 0; i < _objects.Length; i++)
		{
			if (_objects[i] != null && _copiedLevels[i] > 0)
				_objects[i]._copiedLevel = _copiedLevels[i] - 1;
		}
		robot.DestroyGroup(_gameObject.GetComponent<Group>());
		_ungroupedEvents.Restore(robot.aniSlideShow, true);
	}
}
