using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// One undoable step of the desktop editor, recorded by GUIMain2013.SetState. UnExcute undoes it
/// and Excute redoes it; either way the screen's RestOfUndo runs after. Objects leave and come
/// back by deactivation only: the screen destroys them when a command is dropped
/// (GUIMain2013.DeleteListObject).
/// </summary>
public abstract class methodCommand
{
	public enum UndoStatus { Move, Group, UnGroup, Add, Delete, Change }

	public GameObject _gameObject;
	public Soldier[] _army;

	protected undoManager _manager;
	private UndoStatus _state;

	protected methodCommand(undoManager manager, UndoStatus state, Soldier[] army, GameObject go)
	{
		_manager = manager;
		_state = state;
		_army = army;
		_gameObject = go;
	}

	public UndoStatus State
	{
		get { return _state; }
	}

	public void Excute()
	{
		OnExcute();
		if (_manager != null)
			_manager.RestOfUndo();
	}

	public void UnExcute()
	{
		OnUnExcute();
		if (_manager != null)
			_manager.RestOfUndo();
	}

	protected abstract void OnExcute();
	protected abstract void OnUnExcute();

	protected Robot robot
	{
		get { return _manager != null ? _manager.robot : Robot.Instance; }
	}

	protected BaseObject[] ArmyObjects()
	{
		List<BaseObject> bos = new List<BaseObject>();
		if (_army == null)
			return bos.ToArray();
		foreach (Soldier soldier in _army)
		{
			if (soldier != null && soldier._baseObject != null)
				bos.Add(soldier._baseObject);
		}
		return bos.ToArray();
	}

	/// <summary>
	/// The events on the army's own objects (Add and Delete record whole subtrees).
	/// </summary>
	protected AniSlideEvent[] ArmyEvents()
	{
		List<AniSlideEvent> events = new List<AniSlideEvent>();
		foreach (BaseObject bo in ArmyObjects())
			events.AddRange(bo.GetComponents<AniSlideEvent>());
		return events.ToArray();
	}

	/// <summary>
	/// Reactivates the army's objects and the holes under them, which Robot.DeleteObject
	/// deactivated.
	/// </summary>
	protected void ReactivateArmy()
	{
		foreach (BaseObject bo in ArmyObjects())
		{
			foreach (Transform child in bo.CachedTransform)
			{
				if (child.GetComponent<Hole>() != null)
					child.gameObject.SetActive(true);
			}
			bo.CachedGameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Puts the army back under the group and re-forms it (Robot.ReGroup reactivates it).
	/// </summary>
	protected void FormGroup()
	{
		Group group = _gameObject.GetComponent<Group>();
		foreach (BaseObject bo in ArmyObjects())
		{
			bo.CachedTransform.parent = _gameObject.transform;
			bo.isGrouped = true;
		}
		group.members.Clear();
		robot.ReGroup(_gameObject.transform);
	}

	/// <summary>
	/// The play index, view and move ends of some events at one moment. Restore puts them back;
	/// with reorder it also puts each event with Index &gt;= 0 whose object is active back at that
	/// position in the play order, and keeps the others out of it.
	/// </summary>
	public class EventSnapshot
	{
		private struct Entry
		{
			public AniSlideEvent evt;
			public int index;
			public Vector3 viewPos;
			public Vector3 viewLookAtPos;
			public Vector3 startMovePos;
			public Quaternion startMoveRot;
			public Vector3 endMovePos;
			public Quaternion endMoveRot;
		}

		private List<Entry> _entries = new List<Entry>();

		public EventSnapshot(IEnumerable<AniSlideEvent> events)
		{
			foreach (AniSlideEvent e in events)
			{
				if (e == null || _entries.Exists(x => x.evt == e))
					continue;

				Entry entry = new Entry();
				entry.evt = e;
				entry.index = e.Index;
				entry.viewPos = e.viewPos;
				entry.viewLookAtPos = e.viewLookAtPos;
				entry.startMovePos = e.startMovePos;
				entry.startMoveRot = e.startMoveRot;
				entry.endMovePos = e.endMovePos;
				entry.endMoveRot = e.endMoveRot;
				_entries.Add(entry);
			}
		}

		/// <summary>
		/// The same events as they are now.
		/// </summary>
		public EventSnapshot Retake()
		{
			return new EventSnapshot(_entries.ConvertAll(x => x.evt));
		}

		public void Restore(AniSlideShow show, bool reorder)
		{
			List<Entry> alive = _entries.FindAll(x => x.evt != null);
			foreach (Entry entry in alive)
			{
				AniSlideEvent e = entry.evt;
				e.viewPos = entry.viewPos;
				e.viewLookAtPos = entry.viewLookAtPos;
				e.startMovePos = entry.startMovePos;
				e.startMoveRot = entry.startMoveRot;
				e.endMovePos = entry.endMovePos;
				e.endMoveRot = entry.endMoveRot;
				if (reorder)
				{
					show.eventOrders.Remove(e);
					e.Index = entry.index;
				}
			}
			if (!reorder)
				return;

			// In rising order, so each lands at its old position among the others.
			alive.Sort((a, b) => a.index.CompareTo(b.index));
			foreach (Entry entry in alive)
			{
				if (entry.index >= 0 && entry.evt.CachedGameObject.activeInHierarchy)
					show.InsertEvent(entry.index, entry.evt);
			}
			show.SetEventIndex();
		}
	}
}
