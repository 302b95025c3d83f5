using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The screen's part in an undo: GUIMain2013.RestOfUndo counts here, and brings the robot back to
/// its edit poses as the screen does outside group editing.
/// </summary>
public class UndoScreen : GUIMainBase
{
	public int restOfUndo;

	void RestOfUndo()
	{
		restOfUndo++;
		Robot.Instance.ReadyToEdit();
	}
}

/// <summary>
/// Each command built as GUIMain2013.SetState builds it, after the change made as the screen makes
/// it, then undone (UnExcute) and redone (Excute).
/// </summary>
public class UndoTests : RobotWorld
{
	private UndoScreen screen;
	private undoManager manager = new undoManager();

	public UndoTests()
	{
		screen = new GameObject("Screen").AddComponent<UndoScreen>();
	}

	private BaseObject Part(string name, Vector3 position)
	{
		BaseObject bo = AddPart(position);
		bo.name = name;
		return bo;
	}

	/// <summary>
	/// SetState for a structural status: each object's world pose, as both from and to.
	/// </summary>
	private static Soldier[] Army(params BaseObject[] bos)
	{
		return bos.Select(bo =>
		{
			Soldier soldier = new Soldier(bo, bo.CachedTransform.position, bo.CachedTransform.rotation);
			soldier.SetDestination(bo.CachedTransform.position, bo.CachedTransform.rotation);
			return soldier;
		}).ToArray();
	}

	[Fact]
	public void MoveIsUndoneAndRedoneWithItsEventsAndTheScreenIsTold()
	{
		BaseObject a = Part("A", Vector3.zero);
		AniSlideEvent move = EventOf(a, AniSlideEvent.Type.Move);

		// SetState(From), the gizmo drag and its SaveTransform, SetState(To) for one object.
		Soldier soldier = new Soldier(a, a.CachedTransform.position, a.CachedTransform.rotation);
		a.CachedTransform.position = new Vector3(5, 0, 0);
		a.CachedTransform.rotation = Quaternion.Euler(0, 90, 0);
		a.SaveTransform();
		Assert.True(soldier.SetDestination(a.CachedTransform.position, a.CachedTransform.rotation));
		foreach (AniSlideEvent e in a.GetComponentsInChildren<AniSlideEvent>())
		{
			e.SaveView();
			if (e.type == AniSlideEvent.Type.Move)
				e.SaveMoveDelta(soldier._toPosition - soldier._fromPosition);
		}
		methodCommand command = new MoveCommand(manager, new Soldier[] { soldier });

		command.UnExcute();
		Assert.Equal(1, screen.restOfUndo);
		Assert.Equal(Vector3.zero, a.CachedTransform.position);
		Assert.Equal(Quaternion.identity, a.CachedTransform.rotation);
		Assert.Equal(new Vector3(0, 40, 0), move.startMovePos);
		Assert.Equal(Quaternion.identity, move.endMoveRot);

		command.Excute();
		Assert.Equal(2, screen.restOfUndo);
		Assert.Equal(new Vector3(5, 0, 0), a.CachedTransform.position);
		Assert.Equal(Quaternion.Euler(0, 90, 0), a.CachedTransform.rotation);
		Assert.Equal(new Vector3(5, 40, 0), move.startMovePos);

		// A To where nothing moved records no command ("die alone").
		Assert.False(new Soldier(a, a.CachedTransform.position, a.CachedTransform.rotation).SetDestination(a.CachedTransform.position, a.CachedTransform.rotation));
	}

	[Fact]
	public void GroupIsUndoneAndRedoneWithTheGroupsEventsInPlace()
	{
		BaseObject a = Part("A", Vector3.zero);
		BaseObject b = Part("B", new Vector3(10, 0, 0));
		AniSlideEvent aMove = EventOf(a, AniSlideEvent.Type.Move);
		Vector3 aView = aMove.viewPos;

		// GUIMain2013.GroupingObject, then SetState(Group, members).
		BaseObject[] members = { a, b };
		Group group = robot.CreateGroup(robot.CachedTransform, members);
		int index = show.eventCount - 1;
		foreach (AniSlideEvent e in group.GetComponentsInChildren<AniSlideEvent>())
		{
			e.SaveGroupView();
			if (e.type == AniSlideEvent.Type.Move)
				e.SaveMoveChange(e.CachedTransform.localPosition, e.CachedTransform.localRotation);
			if (e.Index < index && e.Index >= 0)
				index = e.Index;
		}
		show.MakeEvent(group.gameObject, AniSlideEvent.Type.Visible, index);
		show.MakeEvent(group.gameObject, AniSlideEvent.Type.Move, index).SaveDefaultMove();
		methodCommand command = new GroupCommand(manager, Army(members), a.CachedTransform.parent.gameObject);
		Assert.Equal("G:M G:V B:M B:V A:M A:V", Order());
		Host.Frame();

		command.UnExcute();
		Assert.Equal(1, screen.restOfUndo);
		Assert.False(group.gameObject.activeSelf);
		Assert.Same(robot.CachedTransform, a.CachedTransform.parent);
		Assert.Equal(new Vector3(10, 0, 0), b.CachedTransform.position);
		Assert.Equal(Vector3.zero, aMove.endMovePos);
		Assert.Equal(aView, aMove.viewPos);
		Assert.Equal("B:M B:V A:M A:V", Order());

		command.Excute();
		Assert.Equal(2, screen.restOfUndo);
		Assert.True(group.gameObject.activeInHierarchy);
		Assert.Same(group.CachedTransform, a.CachedTransform.parent);
		Assert.Equal(new Vector3(10, 0, 0), b.CachedTransform.position);
		Assert.Equal(new Vector3(-5, 0, 0), aMove.endMovePos);
		Assert.Equal("G:M G:V B:M B:V A:M A:V", Order());
	}

	[Fact]
	public void DeleteIsUndoneAndRedoneWithTheEventsBackWhereTheyWere()
	{
		Part("A", Vector3.zero);
		BaseObject b = Part("B", new Vector3(10, 0, 0));
		Part("C", new Vector3(20, 0, 0));
		Assert.Equal("C:M C:V B:M B:V A:M A:V", Order());

		// GUIMain2013.DeleteObject: events out of the order, SetStatePrev(Delete), delete, renumber.
		foreach (AniSlideEvent e in b.GetComponentsInChildren<AniSlideEvent>())
			show.eventOrders.Remove(e);
		methodCommand command = new DeleteCommand(manager, Army(b.GetComponentsInChildren<BaseObject>()));
		robot.DeleteObject(new BaseObject[] { b });
		show.SetEventIndex();
		Assert.Equal("C:M C:V A:M A:V", Order());

		command.UnExcute();
		Assert.Equal(1, screen.restOfUndo);
		Assert.True(b.gameObject.activeInHierarchy);
		Assert.True(b.visible);
		Assert.Equal("C:M C:V B:M B:V A:M A:V", Order());

		command.Excute();
		Assert.Equal(2, screen.restOfUndo);
		Assert.False(b.gameObject.activeSelf);
		Assert.Equal("C:M C:V A:M A:V", Order());
	}
}
