/*
 * Builds one design through the desktop screen with the Design input lines, then works its event
 * list in History mode and plays it back, checking the text dump. DragGizmoX finds the X arrow of
 * the gizmo on screen and drags it by a number of pixels, so each event pose moves by a repeatable
 * distance. Rows and History() text taken before saving are compared with the same text after
 * reopening. Every test starts with MakeDesign, so no test depends on another.
 */
using System.IO;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The desktop screen's History and Play jobs, on a design made with the program: a plate and a
/// servo, a rivet in a plate hole and a cable in the servo port, the four grouped, and a wheel.
/// Its list then reads, from the top: #12 Wheel, #10 Group, #8 Cable, #6 Rivet, #4 Servo, #2 Plate.
/// </summary>
public class HistoryTests : ScreenWorld
{
	/// <summary>
	/// The lines add a plate and a servo, attach a rivet at (452, 380) and a cable at (512, 270),
	/// drag a box from (300, 100) to (700, 500) and group what it holds, add a wheel at (650, 384),
	/// and then switch to History.
	/// </summary>
	static readonly string[] Design =
	{
		"click NewFile",
		"click AddPart", "click PartBrowser/Parts/Item1", "click PartBrowser/OK", "mouse 512 384", "mouse 512 384 down", "mouse 512 384 up",
		"click AddPart", "click PartBrowser/Categories/Item1", "click PartBrowser/Parts/Item4", "click PartBrowser/OK",
		"mouse 512 250", "mouse 512 250 down", "mouse 512 250 up",
		"mouse 452 380", "mouse 452 380 down", "mouse 452 380 up", "click Attach", "click ConnectorBrowser/Parts/Item1", "click ConnectorBrowser/OK",
		"mouse 512 270", "mouse 512 270 down", "mouse 512 270 up", "click Attach", "click ConnectorBrowser/Parts/Item0", "click ConnectorBrowser/OK", "wait 1",
		"mouse 300 100", "mouse 300 100 down", "mouse 700 500", "mouse 700 500 up", "click Grouping",
		"mouse 512 384", "mouse 512 384 down", "mouse 512 384 up",
		"click AddPart", "click PartBrowser/Categories/Item6", "click PartBrowser/Parts/Item5", "click PartBrowser/OK",
		"mouse 650 384", "mouse 650 384 down", "mouse 650 384 up",
		"click History",
	};

	/// <summary>
	/// The wheel's dump line up to its position, so a test can append the expected (x,y,z).
	/// </summary>
	const string Wheel = "Part Wheel[5] \"Wheel 40\" guid 5 pos ";

	void MakeDesign()
	{
		// Two frames let the desktop start before the lines run.
		Scene.BuildDesktop();
		Host.Frames(2);
		Run(Design);
	}

	static Vector3 Camera3D
	{
		get { return Root3D.Instance.camera3D.transform.position; }
	}

	/// <summary>
	/// Drags the gizmo's X arrow sideways by that many pixels.
	/// </summary>
	void DragGizmoX(int pixels)
	{
		// At gives the screen point of the arrow collider's centre as "x y"; only x changes, so
		// the drag stays level.
		GizmoController gizmo = Object.FindObjectOfType(typeof(GizmoController)) as GizmoController;
		string[] from = At(gizmo.x_Translate.GetComponent<BoxCollider>().bounds.center).Split(' ');
		string to = (int.Parse(from[0]) + pixels) + " " + from[1];
		Run("mouse " + from[0] + " " + from[1], "mouse " + from[0] + " " + from[1] + " down", "mouse " + to, "mouse " + to + " up");
	}

	[Fact]
	public void FirstObjectAddedToAnEmptyHistoryGivesEveryObjectItsDefaultEventsByGuid()
	{
		MakeDesign();
		// Deleting all events leaves an empty list. The next object added then gives every object,
		// the new bar included, its default events: seven objects with two events each make 14
		// events, with rows numbered by twos from #14 down to #2.
		Run("click DeleteAllEvent");
		Assert.Contains("Label: Are you sure you want to delete all events?", Show());
		Run("click ConfirmWindow/OK");
		Assert.Contains("list EventList: 0 rows", Show());

		Run("click Assembly", "click AddPart", "click PartBrowser/Parts/Item0", "click PartBrowser/OK",
			"mouse 400 500", "mouse 400 500 down", "mouse 400 500 up", "click History");
		string screen = Show();
		Assert.Contains("list EventList: 7 rows\n    # 14 [Bar 32x8]\n    # 12 [Wheel 40]\n    # 10 [Group[4]]\n    # 8 [Cable 60]\n" +
			"    # 6 [Rivet 3mm]\n    # 4 [Servo]\n    # 2 [Plate 48x16]\n", screen);
		Assert.Contains("events 14 step -1", screen);
	}

	[Fact]
	public void AddedMoveEventTakesTheGizmoPoseAndEditResetsAndLoadsIt()
	{
		MakeDesign();
		// A on the wheel's row adds a Move event, so the list gains a Wheel row and the edit panel
		// opens on #12; V saves the dragged pose.
		Run("click EventList/Item0", "key A");
		string screen = Show();
		Assert.Contains("list EventList: 7 rows\n    # 13 [Wheel 40]\n    # 12 [Wheel 40]\n", screen);
		Assert.Contains("window EditPanel\n  Name: Wheel 40\n  Index: # 12", screen);
		DragGizmoX(60);
		Run("key V");
		Assert.Contains("window EventPanel", Show());

		// The step of the new event shows the wheel where the gizmo left it; the step after it, in
		// its place.
		Run("click EventList/Item1");
		// The 60 pixel drag takes the wheel from x 41.5 to 58.06, about 16.56 units; Item1, the
		// new event's row, shows that pose, and Item0 shows the pose before it.
		Assert.Contains(Wheel + "(58.06,40,0)", Show());
		Run("click EventList/Item0");
		Assert.Contains(Wheel + "(41.5,40,0)", Show());

		Run("click EventList/Item1", "key E");
		Assert.Contains("window EditPanel", Show());
		// Dragging back 60 pixels gives 24.93, another 16.57 units. ResetEvent then shows 41.5,
		// and LoadEvent shows the event's saved 58.06.
		DragGizmoX(-60);
		Assert.Contains(Wheel + "(24.93,40,0)", Show());
		Run("click ResetEvent");
		Assert.Contains(Wheel + "(41.5,40,0)", Show());
		Run("click LoadEvent");
		Assert.Contains(Wheel + "(58.06,40,0)", Show());
		Run("key V");
		Assert.Contains("window EventPanel", Show());
	}

	[Fact]
	public void EventsAddedByKeyGoAgainWhenTheEditIsLeftWithoutSaving()
	{
		MakeDesign();
		// An edited event left without saving is restored.
		Run("click EventList/Item0", "key E");
		DragGizmoX(60);
		Run("click ExitEventEdit", "click ConfirmWindow/OK");
		Assert.Contains(Wheel + "(41.5,0,0)", Show());

		// Del removes the wheel's Move, and its Visible, left alone, with it.
		Run("key Delete");
		string screen = Show();
		// Removing the wheel's row from six leaves five, with the group row marked selected and
		// ten events.
		Assert.Contains("list EventList: 5 rows\n  * # 10 [Group[4]]", screen);
		Assert.Contains("events 10 ", screen);

		Transform wheel = Robot.Instance.transform.Find("Wheel[5]");
		ClickAt(wheel.position);
		// The wheel now has no event, shown as # --. M adds one, making 11, and leaving the edit
		// without saving takes the count back to 10.
		Assert.Contains("window ToEditPanel\n  Name: Wheel 40\n  Index: # --", Show());
		Run("key M");
		Assert.Contains("events 11 ", Show());
		Run("click ExitEventEdit");
		Assert.Contains("Label: Do you want to continue without saving edited event?", Show());
		Run("click ConfirmWindow/OK");
		Assert.Contains("events 10 ", Show());

		ClickAt(wheel.position);
		// H adds two events at once, 10 to 12, and both go when the edit is left unsaved.
		Run("key H");
		Assert.Contains("events 12 ", Show());
		Run("click ExitEventEdit", "click ConfirmWindow/OK");
		screen = Show();
		Assert.Contains("events 10 ", screen);
		Assert.Contains("list EventList: 5 rows", screen);
	}

	[Fact]
	public void InsertedMoveEventIsSavedIntoTheListAndAHideEventBesideIt()
	{
		MakeDesign();
		// InsertMoveEvent on the group row shifts the wheel from #12 to #13 and puts the new Group
		// event at #11, just above #10.
		Run("click EventList/Item1", "click InsertMoveEvent");
		Assert.Contains("list EventList: 7 rows\n    # 13 [Wheel 40]\n    # 11 [Group[4]]\n    # 10 [Group[4]]\n", Show());
		DragGizmoX(30);
		Run("key V");
		Assert.Contains("window EventPanel\n  Name: Group\n  Index: # 11", Show());

		// The inserted Move plays after the one below it, so it ends where that one left the group.
		Run("click EventList/Item0");
		Assert.Contains("Group Group[4] \"Group[4]\" guid 4 pos (0,0,45.91)", Show());

		// InsertHideEvent adds one more event, making 14, and keeps the seven rows and the open
		// edit panel.
		Run("click InsertHideEvent");
		string screen = Show();
		Assert.Contains("events 14 ", screen);
		Assert.Contains("list EventList: 7 rows", screen);
		Assert.Contains("window EditPanel", screen);
	}

	[Fact]
	public void SavedViewIsWhereViewAlignTakesTheCamera()
	{
		MakeDesign();
		// Three wheel notches zoom the camera away from its default (0, 120, -160), and V saves
		// that view with the top event. With Item1 picked, Period moves the camera away, and Comma
		// returns it exactly to the saved view.
		Run("click EventList/Item0", "mouse 100 100", "wheel 3");
		Vector3 zoomed = Camera3D;
		Assert.NotEqual(new Vector3(0f, 120f, -160f), zoomed);
		Run("key V", "click EventList/Item1", "key Period");
		Assert.NotEqual(zoomed, Camera3D);
		Run("key Comma");
		Assert.Equal(zoomed, Camera3D);
	}

	[Fact]
	public void DraggingARowKeepsTheVisibilityEventsWithTheirMoves()
	{
		MakeDesign();
		// Dropping the wheel's row on the servo's row moves both of its events together: the wheel
		// becomes #4 above the plate, the rows in between shift up by two, and there are still six
		// rows.
		Run("drag EventList/Item0 EventList/Item4");
		string screen = Show();
		Assert.Contains("list EventList: 6 rows\n    # 12 [Group[4]]\n    # 10 [Cable 60]\n    # 8 [Rivet 3mm]\n    # 6 [Servo]\n" +
			"    # 4 [Wheel 40]\n    # 2 [Plate 48x16]\n", screen);
	}

	[Fact]
	public void PlayRunsTheStepsPausesStepsAndStopsAtTheEnd()
	{
		MakeDesign();
		Run("click Play", "key Space");
		string screen = Show();
		// Count is the event count plus one, 12 + 1 = 13, and the shown step is the event count
		// minus Current, so Current 3 gives step 9.
		Assert.Contains("Current: 1\nCount: 13\n", screen);
		Assert.Contains("window PlayInfo\n  Name: Plate 48x16", screen);
		Run("wait 1", "key Space", "wait 1");
		screen = Show();
		Assert.Contains("Current: 3\n", screen);
		Assert.Contains("step 9", screen);

		Run("key RightArrow");
		screen = Show();
		Assert.Contains("Current: 4\n", screen);
		Assert.Contains("window PlayInfo\n  Name: Servo", screen);
		Run("key LeftArrow");
		Assert.Contains("Current: 3\n", Show());

		// Key 3 sets 3x speed; StopSlide ends play at step -1 and closes the info window.
		Run("key 3");
		screen = Show();
		Assert.Contains("popup Speed: 3x", screen);
		Run("click StopSlide");
		screen = Show();
		Assert.Contains("step -1", screen);
		Assert.DoesNotContain("window PlayInfo", screen);

		// The slider at 0.5 of 12 steps gives Current 6.
		Run("type PlaySlider 0.5");
		screen = Show();
		Assert.Contains("Current: 6\n", screen);
		Assert.Contains("slider PlaySlider: 0.5", screen);

		Run("key Space", "wait 10");
		screen = Show();
		Assert.Contains("step -1", screen);
		Assert.Contains("Current: 13\n", screen);
		Assert.DoesNotContain("window PlayInfo", screen);
	}

	/// <summary>
	/// Returns the list dump from its header up to, but not including, the plate row.
	/// </summary>
	static string Rows(string screen)
	{
		// The list ends with the plate's row, # 2.
		string rows = screen.Substring(screen.IndexOf("list EventList"));
		return rows.Substring(0, rows.IndexOf("# 2 "));
	}

	[Fact]
	public void SavedDesignReopensWithItsHistoryAndPlaysTheSame()
	{
		// The save goes to the current directory, so the directory is switched to the work folder
		// after the design is made and put back in finally.
		string cwd = Directory.GetCurrentDirectory();
		try
		{
			MakeDesign();
			Directory.SetCurrentDirectory(Path.Combine(root, "work"));
			Run("click EventList/Item0", "key A");
			DragGizmoX(60);
			Run("key V", "click EventList/Item2", "mouse 100 100", "wheel 2", "key V");
			// The history text and rows are taken after a wheel Move is added and a zoomed view is
			// saved on the third row, so a reopen must bring both back.
			string history = History();
			string rows = Rows(Show());

			Run("click SaveAsFile", "type FileWindow/Name mine.dgn", "click FileWindow/OK", "wait 2");
			Run("click NewFile", "click OpenFile", "click FileWindow/List/Item1", "click FileWindow/OK", "click History");
			string screen = Show();
			Assert.Contains("FileName: mine.dgn", screen);
			// The selection marker is not restored by the reopen, so it is blanked before
			// comparing.
			Assert.Equal(rows.Replace("* ", "  "), Rows(screen));
			Assert.Equal(history, History());

			Run("click EventList/Item1");
			Assert.Contains(Wheel + "(58.06,40,0)", Show());
			// Thirteen events give Count 14, and 15 seconds plays through to the last step.
			Run("click Play", "key Space", "wait 15");
			Assert.Contains("Current: 14\nCount: 14\n", Show());
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
		}
	}
}
