/*
 * Tests of Assembly editing in which each test first calls Open, which builds the desktop scene,
 * stores the screen in s and loads an example design. The test then drives the screen with typed
 * input lines passed to Run, Pick and ClickAt, and checks the text that Show returns along with
 * the undo counts, buttons and components read from s. Pick, Hole and Obj find scene objects by
 * name with GameObject.Find, so the tests depend on the names the example designs give their
 * objects, such as Frame_Bar[3] or Servo[2].
 */
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The Assembly tab's editing jobs (hinge, hole to hole, groups, hide, centre, camera, undo,
/// toggles) on an example design, driven through the player's typed lines.
/// </summary>
public class AssemblyEditTests : ScreenWorld
{
	/// <summary>
	/// Set only by Open, so every test calls Open before it reads UndoCount, the buttons, the
	/// camera or the grids from it.
	/// </summary>
	GUIMain2013 s;

	/// <summary>
	/// Opens the first example of a gallery category (1 = the arm, 3 = the rover) in Assembly.
	/// </summary>
	void Open(int category)
	{
		s = Scene.BuildDesktop();
		Host.Frames(2);
		Run("click Categories/Item" + category, "dclick Robots/Item0", "click Assembly");
	}

	/// <summary>
	/// A left click (pressed and released on one pixel) where the object shows on screen.
	/// </summary>
	void Pick(Transform t, string mods = "")
	{
		ClickAt(t.position, mods);
	}

	/// <summary>
	/// The pick child of a part's hole (index in the part's holes; the top or bottom face).
	/// </summary>
	static Transform Hole(string part, int index, string face = "Top")
	{
		// Index picks among all Hole components under the part in the order
		// GetComponentsInChildren returns them, then the named face's first child is the object
		// that takes the click; for example Hole("Servo[2]", 0, "Axis") is the pick child of the
		// servo's axis face.
		return GameObject.Find(part).GetComponentsInChildren<Hole>()[index].transform.Find(face).GetChild(0);
	}

	static Transform Obj(string name)
	{
		return GameObject.Find(name).transform;
	}

	[Fact]
	public void HingeTurnsAboutTheFixerAndClosingRecordsOneStep()
	{
		Open(1);
		Pick(Obj("Rivet[4]"));
		Assert.Contains("window HingeWindow: Hinge", Show());

		Run("type HingeAngle 90");
		Assert.Contains("Part Frame_Bar[3] \"Bar 32x8\" guid 3 pos (0,27,-2) rot (0,90,0)", Show());
		// Typing the angle turns the bar at once but records no step yet.
		Assert.Equal(0, s.UndoCount);

		// A press and release at pixel 100,100 closes the hinge window, and only that close
		// records the single undo step.
		Run("mouse 100 100 down", "mouse 100 100 up");
		Assert.DoesNotContain("HingeWindow", Show());
		Assert.Equal(1, s.UndoCount);

		Run("key z ctrl");
		// Undo puts the bar back at its starting pose (12,27,10), which the move test below also
		// returns to.
		Assert.Contains("Part Frame_Bar[3] \"Bar 32x8\" guid 3 pos (12,27,10) rot (0,0,0)", Show());
	}

	[Fact]
	public void MoveJoinsTwoHolesAndRefusesWrongSelections()
	{
		Open(1);
		// The top view is set before picking, so each Pick clicks the hole where it shows from
		// above.
		Run("type ViewPopup Top");
		Pick(Hole("Frame_Plate[1]", 0));
		Run("click Move");
		Assert.Contains("Label: 2 or 4 holes should be selected.", Show());
		Run("click ConfirmWindow/OK");

		// A second hole on the same plate gives a pair, but both holes belong to one part, which
		// is refused.
		Pick(Hole("Frame_Plate[1]", 3), "shift");
		Run("key m");
		Assert.Contains("Label: You can not move between the same parts.", Show());
		Run("click ConfirmWindow/OK");

		// Four picks whose order matters: the message names the 1st and 3rd holes by their place
		// in the selection.
		Pick(Hole("Frame_Bar[3]", 1));
		Pick(Hole("Frame_Plate[1]", 0), "ctrl shift");
		Pick(Hole("Frame_Plate[1]", 3), "shift");
		Pick(Hole("Frame_Plate[1]", 0), "shift");
		Run("key m");
		Assert.Contains("Label: 1st and 3rd hole are same part.(2nd, 4th too)", Show());
		Run("click ConfirmWindow/OK");

		// A hole of the bar, then one of the plate: a valid pair, so the move runs with no confirm
		// window and records one step.
		Pick(Hole("Frame_Bar[3]", 1));
		Pick(Hole("Frame_Plate[1]", 0), "shift");
		Run("key m", "wait 1");
		string screen = Show();
		Assert.DoesNotContain("ConfirmWindow", screen);
		Assert.Contains("Part Frame_Bar[3] \"Bar 32x8\" guid 3 pos (-30,3,0) rot (0,180,180)", screen);
		Assert.Equal(1, s.UndoCount);

		// The servo's axis, now uncovered, is a hole that does not move.
		Pick(Hole("Servo[2]", 0, "Axis"));
		Pick(Hole("Frame_Plate[1]", 3), "shift");
		Run("key m");
		Assert.Contains("Label: Hall is not movable.", Show());
		// Undo here reverts the successful move, so the bar returns to (12,27,10).
		Run("click ConfirmWindow/OK", "key z ctrl");
		Assert.Contains("Part Frame_Bar[3] \"Bar 32x8\" guid 3 pos (12,27,10) rot (0,0,0)", Show());

		// A spacer's own hole belongs to a fixer, not a part.
		Pick(Hole("Frame_Plate[1]", 0));
		// With a plate hole selected, T opens the connector browser, and its fourth row adds the
		// spacer found below as Spacer[5].
		Run("key t", "click ConnectorBrowser/Parts/Item3", "click ConnectorBrowser/OK", "wait 1");
		Pick(Hole("Spacer[5]", 0));
		Pick(Hole("Frame_Plate[1]", 3), "shift");
		Run("click Move");
		Assert.Contains("Label: This hole does not support the move.", Show());
	}

	[Fact]
	public void GroupAndUngroupWithUndo()
	{
		Open(3);
		Run("type ViewPopup Top");
		ClickAt(new Vector3(0f, 25.5f, -10f));
		ClickAt(new Vector3(-20f, 1.5f, -6f), "shift");
		// Taken before grouping, so the later comparison proves that ungroup followed by undo
		// restores the event list exactly.
		string history = History();
		Run("key g");
		string grouped = Show();
		Assert.Contains("list ObjectList: 2 rows", grouped);
		Assert.Contains("window GroupPanel\n  Name: Group[8]", grouped);
		// Grouping adds two events (10 to 12) and ungrouping removes them again (back to 10).
		Assert.Contains("robot \"Rover\" events 12", grouped);
		Assert.Contains("  Group Group[8] \"Group[8]\" guid 8 pos (0,6.75,0) rot (0,0,0)\n    Part Servo[2]", grouped);

		Run("key u");
		string ungrouped = Show();
		Assert.Contains("list ObjectList: 3 rows", ungrouped);
		Assert.Contains("robot \"Rover\" events 10", ungrouped);
		Assert.DoesNotContain("Group[8]", ungrouped);

		Run("key z ctrl");
		Assert.Contains("  Group Group[8] \"Group[8]\" guid 8 pos (0,6.75,0) rot (0,0,0)\n    Part Servo[2]", Show());
		Run("key z ctrl");
		// Two undos reverse both the ungroup and the group, so the whole dump matches the one
		// taken after ungrouping.
		Assert.Equal(ungrouped, Show());
		Assert.Equal(history, History());
		Run("key y ctrl");
		Assert.Contains("  Group Group[8] \"Group[8]\" guid 8 pos (0,6.75,0) rot (0,0,0)\n    Part Servo[2]", Show());
	}

	[Fact]
	public void GroupingGroupsPlacesTheNewGroupAmongThem()
	{
		Open(3);
		// Each round shift-selects the first two rows and presses G; the second round makes
		// Group[9], which holds Group[3] at (0,0,0).
		Run("click ObjectList/Item0", "click ObjectList/Item1 shift", "key g", "click ObjectList/Item0", "click ObjectList/Item1 shift", "key g");
		Assert.Contains("  Group Group[9] \"Group[9]\" guid 9 pos (0,3.38,0) rot (0,0,0)\n    Group Group[3] \"Group[3]\" guid 3 pos (0,0,0)", Show());
	}

	[Fact]
	public void EditInsideAGroup()
	{
		Open(3);
		Pick(Obj("Wheel[5]"));
		Run("key e", "wait 1");
		string editing = Show();
		Assert.Contains("list ObjectList: 2 rows\n    [Wheel 40]\n    [Wheel 40]\n", editing);
		Assert.Contains("window GroupEditWindow: Group[3]", editing);
		Assert.Contains("Part Servo[2] \"Servo\" guid 2 pos (0,13.5,0) rot (0,0,0) hidden", editing);
		// Assert.Equal compares Vector2 by Equals, which is exact for each component and not the
		// approximate ==, so screenPos must hold these very floats.
		Assert.Equal(new Vector2(0.86f, 0.68f), s.viewGizmo.screenPos);

		// Inside the group a click picks the member, not the group.
		Pick(Obj("Wheel[5]"));
		// The panel names the wheel itself, where the first Pick on the same object opened group
		// editing of Group[3].
		Assert.Contains("window SinglePartPanel\n  Name: Wheel 40", Show());

		Run("click GroupEditDone");
		string done = Show();
		Assert.Contains("list ObjectList: 3 rows", done);
		Assert.DoesNotContain("hidden", done);
		Assert.Equal(new Vector2(0.93f, 0.12f), s.viewGizmo.screenPos);

		// A double click on the group's row in the list enters group editing just as E does.
		Run("dclick ObjectList/Item2");
		Assert.Contains("window GroupEditWindow: Group[3]", Show());
	}

	[Fact]
	public void HideShowAllAndCentreToOrigin()
	{
		Open(3);
		Pick(Obj("Servo[2]"));
		Run("key h");
		string hidden = Show();
		Assert.Contains("Label: Show All", hidden);
		Assert.Contains("    [Servo] (disabled)", hidden);
		Assert.Contains("Part Servo[2] \"Servo\" guid 2 pos (0,13.5,0) rot (0,0,0) hidden", hidden);

		// ShowAll clears both the hidden flag in the scene dump and the disabled mark on the list
		// row.
		Run("click ShowAll");
		string shown = Show();
		Assert.DoesNotContain("hidden", shown);
		Assert.DoesNotContain("(disabled)", shown);

		Run("click CenterToOrigin");
		string centred = Show();
		Assert.Contains("Part Frame_Plate[1] \"Plate 48x16\" guid 1 pos (0,-8.25,0)", centred);
		Assert.Contains("Part Servo[2] \"Servo\" guid 2 pos (0,5.25,0)", centred);
		// Every object drops by the same 8.25: the servo goes from y 13.5 to 5.25, and the plate
		// and wheel both end at -8.25.
		Assert.Contains("Part Wheel[5] \"Wheel 40\" guid 5 pos (30,-8.25,0)", centred);

		Run("key z ctrl");
		// One undo restores the dump taken after ShowAll, so centring is a single step and the
		// earlier hide is not undone with it.
		Assert.Equal(shown, Show());
	}

	[Fact]
	public void CameraLooksOrbitsZoomsPansAndTakesNamedViews()
	{
		Open(3);
		Assert.Contains("camera pos (80,100,-160) look (0,10,0)", Show());
		Pick(Obj("Servo[2]"));
		Run("key f", "wait 1");
		Assert.Contains("camera pos (80,100,-160) look (0,13.38,0)", Show());
		// With nothing selected after the empty click, F brings the point looked at to y 0.45
		// instead of the servo's 13.38.
		Run("mouse 100 100 down", "mouse 100 100 up", "key f", "wait 1");
		Assert.Contains("camera pos (80,100,-160) look (0,0.45,0)", Show());

		Run("mouse 500 400 rdown", "mouse 510 400", "mouse 530 390", "mouse 530 390 rup");
		Assert.Contains("camera pos (25.65,79.93,-186.91) look (0,0.45,0)", Show());
		Run("wheel 2");
		// Two wheel notches bring the camera to 0.8 of its offset from the point looked at, e.g. x
		// 25.65 × 0.8 = 20.52 and y (79.93 − 0.45) × 0.8 + 0.45 = 64.04.
		Assert.Contains("camera pos (20.52,64.04,-149.53) look (0,0.45,0)", Show());

		Run("type ViewPopup Front", "wait 1");
		// The front view keeps the distance: the square root of 20.52² + 63.59² + 149.53² is about
		// 163.78.
		Assert.Contains("camera pos (0,0.45,-163.78) look (0,0.45,0)", Show());
		// A pan moves the point looked at with the camera; it stays there after the release.
		Run("click CameraMove0", "click CameraMove3", "wait 1");
		Assert.Contains("camera pos (1,1.45,-163.78) look (1,1.45,0)", Show());

		Run("mouse 500 400 rdown", "mouse 510 400", "mouse 520 400", "mouse 520 400 rup");
		// Orbiting after a named view switches the view popup back to Free.
		Assert.Contains("popup ViewPopup: Free", Show());
	}

	[Fact]
	public void UndoKeepsFiftyStepsAndTheButtonsFollow()
	{
		Open(3);
		Assert.False(s._undoButton.IsEnabled);
		Assert.False(s._redoButton.IsEnabled);
		Pick(Obj("Servo[2]"));
		for (int i = 0; i < 51; i++)
			Run("key x");
		// The 51 turns record only 50 steps, and 51 quarter turns about x leave 270, since 51 mod
		// 4 = 3.
		Assert.Equal(50, s.UndoCount);
		Assert.True(s._undoButton.IsEnabled);
		Assert.False(s._redoButton.IsEnabled);
		Assert.Contains("Part Servo[2] \"Servo\" guid 2 pos (0,13.5,0) rot (270,0,0)", Show());

		// The oldest turn was dropped; the 51st click finds the button disabled.
		for (int i = 0; i < 51; i++)
			Run("click Undo");
		Assert.Equal(0, s.UndoCount);
		Assert.Equal(50, s.RedoCount);
		Assert.False(s._undoButton.IsEnabled);
		Assert.True(s._redoButton.IsEnabled);
		// One turn survives the 50 undos, so x reads 90; Redo and Ctrl+Y then re-apply two turns,
		// giving 270.
		Assert.Contains("Part Servo[2] \"Servo\" guid 2 pos (0,13.5,0) rot (90,0,0)", Show());

		Run("click Redo", "key y ctrl");
		Assert.Equal(2, s.UndoCount);
		Assert.Contains("Part Servo[2] \"Servo\" guid 2 pos (0,13.5,0) rot (270,0,0)", Show());
	}

	/// <summary>
	/// The pages of the help window that show.
	/// </summary>
	static string[] HelpPages()
	{
		// The tests compare the whole array, so a second page showing alongside the first would
		// fail them.
		return System.Array.ConvertAll(GameObject.Find("AssemblyHelp").GetComponentsInChildren<UITexture>(), t => t.name);
	}

	[Fact]
	public void HelpShowsOnePageOfTheChosenLanguage()
	{
		Open(1);
		Run("click CheckHelp");
		Assert.Equal(new[] { "Help_en1" }, HelpPages());
		// The first CheckHelp here closes the English help, and the last one reopens it after the
		// language changes to German.
		Run("click CheckHelp", "click Option", "type Language German", "click SettingWindow/OK", "click CheckHelp");
		Assert.Equal(new[] { "Help_de1" }, HelpPages());
		Run("click Next");
		Assert.Equal(new[] { "Help_de2" }, HelpPages());
	}

	[Fact]
	public void GridToggleTurnsTheGridOff()
	{
		Open(1);
		Run("click CheckGrid");
		Assert.Contains("check CheckGrid: off", Show());
		// Turning the check off also disables the camera's ViewGrid and unchecks the second entry
		// of _grids.
		Assert.False(s._3Dcamera.GetComponent<ViewGrid>().enabled);
		Assert.False(s._grids[1].isChecked);
	}
}
