using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// A fresh world with the scene objects the timeline needs: the 3D camera under Root3D (events
/// save their views from it), and the robot with its AniSlideShow. Parts are added as the
/// desktop screen adds them: Robot.AddPart (its mesh from a temporary Resources folder), placed,
/// then the default Visible and Move pair at index 0 (GUIMain2013.AddDefaultEvent), so the newest
/// part plays last.
/// </summary>
public abstract class RobotWorld : World, IDisposable
{
	protected Robot robot;
	protected AniSlideShow show;

	private readonly string _savedDataPath;
	private readonly string _dataPath;

	protected RobotWorld()
	{
		_savedDataPath = Application.dataPath;
		_dataPath = Path.Combine(Path.GetTempPath(), "RobotWorld-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(_dataPath, "Resources", "Mesh"));
		File.WriteAllText(Path.Combine(_dataPath, "Resources", "Mesh", "box.obj"), "v 0 0 0\nv 1 0 0\nv 0 1 1\nf 1 2 3\n");
		Application.dataPath = _dataPath;

		GameObject cam = new GameObject("Camera3D");
		cam.transform.position = new Vector3(0, 50, -200);
		new GameObject("Root3D").AddComponent<Root3D>().camera3D = cam.AddComponent<Camera>();
		cam.AddComponent<OrbitControl>();

		GameObject go = new GameObject("Robot");
		show = go.AddComponent<AniSlideShow>();
		robot = go.AddComponent<Robot>();
	}

	public void Dispose()
	{
		Application.dataPath = _savedDataPath;
		Directory.Delete(_dataPath, true);
	}

	protected BaseObject AddPart(Vector3 position)
	{
		Part part = robot.AddPart(new TextAsset("box", "<Part key=\"box\" category=\"Frame\" series=\"T\" name=\"Box\" author=\"t\" image=\"\"><Render mesh=\"box\" material=\"\" /></Part>"));
		BaseObject bo = part.GetComponent<BaseObject>();
		bo.CachedTransform.position = position;
		bo.SaveTransform();
		show.MakeEvent(bo.CachedGameObject, AniSlideEvent.Type.Visible, 0);
		show.MakeEvent(bo.CachedGameObject, AniSlideEvent.Type.Move, 0).SaveDefaultMove();
		return bo;
	}

	protected static AniSlideEvent EventOf(BaseObject bo, AniSlideEvent.Type type)
	{
		foreach (AniSlideEvent e in bo.GetComponents<AniSlideEvent>())
			if (e.type == type)
				return e;
		return null;
	}

	/// <summary>
	/// The play order as "object:type" from index 0, each checked to carry its own position as Index.
	/// </summary>
	protected string Order()
	{
		string text = "";
		for (int i = 0; i < show.eventCount; i++)
		{
			AniSlideEvent e = show.eventOrders[i];
			Assert.Equal(i, e.Index);
			text += (i > 0 ? " " : "") + e.CachedGameObject.name.Substring(0, 1) + ":" + e.type.ToString().Substring(0, 1);
		}
		return text;
	}
}

public class DonePlayingProbe : MonoBehaviour
{
	public int done;

	void DonePlaying()
	{
		done++;
	}
}

public class TimelineTests : RobotWorld
{
	private BaseObject a;
	private BaseObject b;

	public TimelineTests()
	{
		a = AddPart(Vector3.zero);
		a.name = "A";
		b = AddPart(new Vector3(10, 0, 0));
		b.name = "B";
	}

	[Fact]
	public void NewPartsGoFirstInTheListAndPlayLastEachShownThenMovedIn()
	{
		Assert.Equal("B:M B:V A:M A:V", Order());
		// Step numbers count from the end: A appears first (#1), B slides in last (#4).
		Assert.Equal(1, show.eventCount - EventOf(a, AniSlideEvent.Type.Visible).Index);
		Assert.Equal(4, show.eventCount - EventOf(b, AniSlideEvent.Type.Move).Index);
		Assert.Same(EventOf(b, AniSlideEvent.Type.Visible), show.NextEvent(EventOf(b, AniSlideEvent.Type.Move)));
		Assert.Null(show.PrevEvent(EventOf(b, AniSlideEvent.Type.Move)));
	}

	[Fact]
	public void AddGoesAfterTheCurrentEventInsertAtItAndTheCurrentEventStays()
	{
		AniSlideEvent bVisible = EventOf(b, AniSlideEvent.Type.Visible);
		show.currentIndex = 1;

		AniSlideEvent added = show.AddEvent(a.CachedGameObject, AniSlideEvent.Type.Move);
		Assert.Equal(2, added.Index);
		Assert.Same(bVisible, show.currentEvent);

		AniSlideEvent inserted = show.InsertEvent(b.CachedGameObject, AniSlideEvent.Type.Visible);
		Assert.Equal(1, inserted.Index);
		Assert.Same(bVisible, show.currentEvent);
		Assert.Equal("B:M B:V B:V A:M A:M A:V", Order());

		// At -1 both go to index 0; an index past the end makes nothing.
		show.currentIndex = -1;
		Assert.Equal(0, show.AddEvent(a.CachedGameObject, AniSlideEvent.Type.Visible).Index);
		Assert.Equal(0, show.InsertEvent(a.CachedGameObject, AniSlideEvent.Type.Move).Index);
		Assert.Null(show.MakeEvent(a.CachedGameObject, AniSlideEvent.Type.Move, show.eventCount + 1));
		Assert.Equal("A:M A:V B:M B:V B:V A:M A:M A:V", Order());
	}

	[Fact]
	public void RemoveDestroysTheEventAndUndoesItAndIndexesAreRenumbered()
	{
		AniSlideEvent aMove = EventOf(a, AniSlideEvent.Type.Move);
		AniSlideEvent aVisible = EventOf(a, AniSlideEvent.Type.Visible);
		show.currentIndex = 2;
		Assert.Equal(new Vector3(0, 40, 0), a.CachedTransform.localPosition);

		show.RemoveEvent();
		Assert.Equal("B:M B:V A:V", Order());
		Assert.True(aMove == null);
		Assert.Equal(Vector3.zero, a.CachedTransform.localPosition);
		Assert.Same(aVisible, show.currentEvent);

		// A removal before the current one keeps the same event current.
		show.RemoveEvent(EventOf(b, AniSlideEvent.Type.Move));
		Assert.Same(aVisible, show.currentEvent);
		Assert.Equal("B:V A:V", Order());

		// The screen edits eventOrders itself, then renumbers; InsertEvent moves an event.
		show.eventOrders.Remove(aVisible);
		show.SetEventIndex();
		Assert.Equal("B:V", Order());
		show.InsertEvent(0, aVisible);
		show.InsertEvent(0, EventOf(b, AniSlideEvent.Type.Visible));
		Assert.Equal("B:V A:V", Order());
	}

	[Fact]
	public void EachStepShowsTheRobotAsThePlayOrderHasItAndMinusOneAsDesigned()
	{
		Vector3 aStart = new Vector3(0, 40, 0);
		Vector3 bStart = new Vector3(10, 40, 0);

		show.currentIndex = 3;
		Assert.False(a.visible);
		Assert.False(b.visible);
		Assert.Equal(aStart, a.CachedTransform.localPosition);
		Assert.Equal(bStart, b.CachedTransform.localPosition);

		show.currentIndex = 2;
		Assert.True(a.visible);
		Assert.Equal(aStart, a.CachedTransform.localPosition);

		show.currentIndex = 1;
		Assert.Equal(Vector3.zero, a.CachedTransform.localPosition);
		Assert.False(b.visible);

		show.currentIndex = 0;
		Assert.True(b.visible);
		Assert.Equal(bStart, b.CachedTransform.localPosition);

		show.currentIndex = 9;
		Assert.Equal(-1, show.currentIndex);
		Assert.Null(show.currentEvent);
		Assert.True(a.visible && b.visible);
		Assert.Equal(Vector3.zero, a.CachedTransform.localPosition);
		Assert.Equal(new Vector3(10, 0, 0), b.CachedTransform.localPosition);
	}

	[Fact]
	public void NextSlideFinishesAStepStillRunning()
	{
		// A step cut short by the next one ends where it leads.
		show.currentIndex = 2;
		show.NextSlide();
		Host.Frame();
		show.NextSlide();
		Assert.Equal(Vector3.zero, a.CachedTransform.localPosition);
		Assert.Equal(0, show.currentIndex);
	}

	[Fact]
	public void PlayRunsToTheEndAndSaysDonePlayingAndStopKeepsTheStepReached()
	{
		DonePlayingProbe probe = new GameObject("Screen").AddComponent<DonePlayingProbe>();
		show.messageObject = probe.gameObject;

		show.Play();
		Assert.Equal(3, show.currentIndex);
		Assert.False(b.visible);
		for (int i = 0; i < 100 && show.currentIndex == 3; i++)
			Host.Frame();
		Host.Frames(5);
		Assert.Equal(2, show.currentIndex);
		Assert.True(a.visible);
		show.Stop();
		Assert.False(show.playing);
		Assert.Equal(1, show.currentIndex);
		Assert.Equal(Vector3.zero, a.CachedTransform.localPosition);

		show.Play();
		for (int i = 0; i < 1000 && show.playing; i++)
			Host.Frame();
		Assert.True(show._playDone);
		Assert.Equal(1, probe.done);
		Assert.Equal(-1, show.currentIndex);
		Assert.True(b.visible);
		Assert.Equal(new Vector3(10, 0, 0), b.CachedTransform.localPosition);
	}
}
