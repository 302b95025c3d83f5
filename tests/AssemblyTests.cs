using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The desktop screen's assembly jobs (add, change, attach, copy, delete, select, gizmo, turns and
/// typed pose), each started in the Assembly tab with the player's typed lines.
/// </summary>
public class AssemblyTests : ScreenWorld
{
	public AssemblyTests()
	{
		Scene.BuildDesktop();
		Host.Frames(2);
		Run("click NewFile");
	}

	/// <summary>
	/// Opens the part browser with P, picks row `row` and places the part with a click at x y.
	/// </summary>
	void Place(int row, string at)
	{
		Run("key p", "click PartBrowser/Parts/Item" + row, "click PartBrowser/OK", "mouse " + at, "mouse " + at + " down", "mouse " + at + " up");
	}

	static GameObject Robot(string name)
	{
		return GameObject.Find("Robot/" + name);
	}

	[Fact]
	public void AddPartFollowsTheMouseTurnsDropsAndPlaces()
	{
		Run("key p", "click PartBrowser/Parts/Item1", "click PartBrowser/OK", "mouse 512 384");
		string screen = Show();
		Assert.Contains("Part Frame_Plate[0] \"Plate 48x16\" guid 0 pos (0,0,0) rot (0,0,0)", screen);
		Assert.Contains("window RotationWindow", screen);

		// D turns it a quarter about y; Ctrl+wheel lifts the plane 1.5 (15 a notch) under the mouse.
		Run("key d", "wheel 1 ctrl", "mouse 512 383", "mouse 512 384");
		Assert.Contains("Frame_Plate[0] \"Plate 48x16\" guid 0 pos (0,1.5,-2) rot (0,90,0)", Show());

		Run("mouse 512 384 down", "mouse 512 384 up");
		screen = Show();
		Assert.Contains("events 2 step -1", screen);
		Assert.Contains("Part Frame_Plate[0] \"Plate 48x16\" guid 0 pos (0,1.5,-2) rot (0,90,0)", screen);
		Assert.DoesNotContain("window RotationWindow", screen);
		Assert.True(GameObject.Find("Undo").GetComponent<UICommonButton>().IsEnabled);

		// A second part, dropped with Esc before it is placed.
		Run("click AddPart", "click PartBrowser/Parts/Item0", "click PartBrowser/OK", "mouse 600 384", "key Escape");
		Assert.Null(Robot("Frame_Bar[1]"));
		Assert.Contains("list ObjectList: 1 rows", Show());

		Run("key z ctrl");
		Assert.DoesNotContain("Frame_Plate[0]", Show());
	}

	[Fact]
	public void ChangeReplacesAPartsAndAFixersDefinitionUndoably()
	{
		Place(1, "512 384");
		Run("mouse 512 384 down", "mouse 512 384 up", "key c");
		string screen = Show();
		Assert.Contains("list Parts: 2 rows", screen);
		Assert.Contains("IDEAS [Plate 48x16 (gray)]", screen);
		Run("click PartBrowser/Parts/Item1", "click PartBrowser/OK");
		Assert.Contains("Part Frame_Plate_Gray[0] \"Plate 48x16 (gray)\" guid 0", Show());
		Assert.Equal("Frame_Plate_Gray", Robot("Frame_Plate_Gray[0]").GetComponent<Part>().key);

		// A fixer: the connector browser lists the fixers of its mesh.
		string hole = At(new Vector3(-18f, 1.5f, 0f));
		Run("mouse " + hole + " down", "mouse " + hole + " up", "key t", "click ConnectorBrowser/Parts/Item1", "click ConnectorBrowser/OK", "wait 1");
		string rivet = At(new Vector3(-18f, 5f, 0f));
		Run("mouse " + rivet + " down", "mouse " + rivet + " up", "click ChangePart");
		Assert.Contains("list Parts: 2 rows", Show());
		Run("click ConnectorBrowser/Parts/Item1", "click ConnectorBrowser/OK");
		Assert.Contains("Fixer Rivet_Gray[1] \"Rivet 3mm (gray)\" guid 1 pos (-18,1.5,0)", Show());

		Run("click Undo");
		screen = Show();
		Assert.Contains("Part Frame_Plate_Gray[0]", screen);
		Assert.Contains("Fixer Rivet[1] \"Rivet 3mm\"", screen);
		Run("click Undo", "click Undo");
		Assert.Contains("Part Frame_Plate[0] \"Plate 48x16\"", Show());
	}

	[Fact]
	public void AttachFitsFixersIntoHolesRefusingAWiderOneAndACableToAPort()
	{
		Place(1, "512 384");
		string[] holes = { At(new Vector3(-18f, 1.5f, 0f)), At(new Vector3(-6f, 1.5f, 0f)), At(new Vector3(6f, 1.5f, 0f)) };
		Run("mouse " + holes[0] + " down", "mouse " + holes[0] + " up", "mouse " + holes[1] + " down shift", "mouse " + holes[1] + " up shift");
		Assert.Contains("window HolePanel\n  Name: Holes : 2", Show());
		Run("key t");
		Assert.Contains("IDEAS [Rivet 3mm]", Show());
		Run("click ConnectorBrowser/Parts/Item1", "click ConnectorBrowser/OK", "wait 1");
		string screen = Show();
		Assert.Contains("    Fixer Rivet[1] \"Rivet 3mm\" guid 1 pos (-18,1.5,0)", screen);
		Assert.Contains("    Fixer Rivet[2] \"Rivet 3mm\" guid 2 pos (-6,1.5,0)", screen);
		Assert.Contains("events 6", screen);

		// The 5 mm bolt is wider than the 3 mm hole: refused with its message.
		Run("mouse " + holes[2] + " down", "mouse " + holes[2] + " up", "click Attach", "click ConnectorBrowser/Parts/Item0", "click ConnectorBrowser/OK");
		screen = Show();
		Assert.Contains("window ConfirmWindow: Confirm Window\n  Label: Fixer can not connect. Fixer is larger in diameter than the hole.", screen);
		Assert.DoesNotContain("Bolt", screen);
		Run("click ConfirmWindow/OK", "click Undo");
		Assert.DoesNotContain("Fixer", Show());

		// A port of a controller takes the cable's first port.
		Run("key p", "click PartBrowser/Categories/Item0", "click PartBrowser/Categories/Item3", "click PartBrowser/Parts/Item0", "click PartBrowser/OK");
		Run("mouse 512 300", "mouse 512 300 down", "mouse 512 300 up");
		Vector3 controller = Robot("Controller[4]").transform.position;
		string port = At(controller + new Vector3(-8f, 0f, -24f));
		Run("mouse " + port + " down", "mouse " + port + " up", "key t", "click ConnectorBrowser/Parts/Item0", "click ConnectorBrowser/OK", "wait 1");
		Transform cable = Robot("Controller[4]/Cable_Short[5]").transform;
		Assert.True(Vector3.Distance(controller + new Vector3(-8f, 0f, -54f), cable.position) < 0.01f);
		Assert.Contains("    Cable Cable_Short[5] \"Cable 60\" guid 5", Show());
	}

	[Fact]
	public void CopyOfAPartIsAPartAndOfSeveralANewGroup()
	{
		Place(1, "512 384");
		Run("mouse 512 384 down", "mouse 512 384 up", "key c ctrl", "mouse 712 384");
		Assert.Contains("window RotationWindow", Show());
		Run("mouse 712 384 down", "mouse 712 384 up");
		string screen = Show();
		Assert.Contains("  Part Frame_Plate[1] \"Plate 48x16\" guid 1 pos (60.14,0,0)", screen);
		Assert.Contains("events 4", screen);

		Run("mouse 512 384 down", "mouse 512 384 up", "mouse 712 384 down shift", "mouse 712 384 up shift", "key c ctrl", "mouse 512 300", "mouse 512 300 down", "mouse 512 300 up");
		screen = Show();
		Assert.Contains("  Group Group[4] \"Group[4]\" guid 4 pos (0,0,50.62) rot (0,0,0)\n" +
			"    Part Frame_Plate[2] \"Plate 48x16\" guid 2 pos (-30.07,0,50.62) rot (0,0,0)\n" +
			"    Part Frame_Plate[3] \"Plate 48x16\" guid 3 pos (30.07,0,50.62)", screen);
		Assert.Contains("events 6", screen);
	}

	[Fact]
	public void DeleteRemovesObjectsAndTheirEventsUndoablyButNotHoles()
	{
		Place(1, "512 384");
		Place(0, "712 384");
		string hole = At(new Vector3(-18f, 1.5f, 0f));
		Run("mouse " + hole + " down", "mouse " + hole + " up", "key Delete");
		Assert.Contains("events 4", Show());
		string history = History();

		Run("mouse 712 384 down", "mouse 712 384 up", "key Delete");
		string screen = Show();
		Assert.DoesNotContain("Frame_Bar", screen);
		Assert.Contains("events 2", screen);
		Run("key z ctrl");
		screen = Show();
		Assert.Contains("  Part Frame_Bar[1] \"Bar 32x8\" guid 1", screen);
		Assert.Contains("events 4", screen);
		// Its events are back where they were; redone, they go again.
		Assert.Equal(history, History());
		Run("key y ctrl");
		screen = Show();
		Assert.DoesNotContain("Frame_Bar", screen);
		Assert.Contains("events 2", screen);
	}

	[Fact]
	public void SelectByClickShiftCtrlOnAHoleRectangleAndTheObjectList()
	{
		Place(1, "512 384");
		Place(0, "712 384");
		Run("mouse 512 384 down", "mouse 512 384 up");
		string screen = Show();
		Assert.Contains("list ObjectList: 2 rows\n  * [Plate 48x16]\n    [Bar 32x8]\n", screen);
		Assert.Contains("window SinglePartPanel\n  Name: Plate 48x16", screen);
		Run("mouse 712 384 down shift", "mouse 712 384 up shift");
		Assert.Contains("window MultiPartPanel\n  Name: Parts : 2", Show());

		// Ctrl on a through hole's top face picks its bottom face; the top is co-selected.
		string hole = At(new Vector3(-18f, 1.5f, 0f));
		Run("mouse " + hole + " down ctrl", "mouse " + hole + " up ctrl");
		Assert.Contains("window HolePanel\n  Name: Plate 48x16", Show());
		string picked = string.Empty;
		foreach (BaseObject bo in Robot("Frame_Plate[0]").GetComponentsInChildren<BaseObject>())
			picked += (bo.selected ? " selected " : bo.coSelected ? " co-selected " : string.Empty) + (bo.selected || bo.coSelected ? bo.transform.parent.name : string.Empty);
		Assert.Equal(" co-selected Top selected Bottom", picked);

		Run("mouse 250 250 down", "mouse 500 350", "mouse 800 450", "mouse 800 450 up");
		screen = Show();
		Assert.Contains("list ObjectList: 2 rows\n  * [Plate 48x16]\n  * [Bar 32x8]\n", screen);
		Assert.Contains("window MultiPartPanel", screen);
		Run("mouse 100 700 down", "mouse 100 700 up");
		Assert.Contains("list ObjectList: 2 rows\n    [Plate 48x16]\n    [Bar 32x8]\n", Show());

		Run("click ObjectList/Item1");
		Assert.Contains("window SinglePartPanel\n  Name: Bar 32x8", Show());
		Run("click ObjectList/Item0 ctrl", "key g");
		screen = Show();
		Assert.Contains("list ObjectList: 1 rows\n  * [Group[2]]\n", screen);
		Assert.Contains("window GroupPanel\n  Name: Group[2]", screen);
		Run("dclick ObjectList/Item0");
		screen = Show();
		Assert.Contains("list ObjectList: 2 rows\n    [Bar 32x8]\n    [Plate 48x16]\n", screen);
		Assert.Contains("window GroupEditWindow: Group[2]", screen);
	}

	/// <summary>
	/// A mouse drag from a point to another, given as offsets from the gizmo in its own size.
	/// </summary>
	void Drag(Vector3 from, Vector3 to, string keys, System.Action held = null)
	{
		Transform gizmo = GameObject.Find("World/Gizmo").transform;
		float size = gizmo.localScale.x;
		string a = At(gizmo.position + from * size), b = At(gizmo.position + (from + to) * 0.5f * size), c = At(gizmo.position + to * size);
		Run("mouse " + a + " down" + keys, "mouse " + b + " move" + keys, "mouse " + c + " move" + keys);
		if (held != null)
			held();
		Run("mouse " + c + " up" + keys);
	}

	/// <summary>
	/// A drag by the gizmo's x axis of the object selected at x = 40 to about x = 0.
	/// </summary>
	void DragToCentre(System.Action held = null)
	{
		Drag(new Vector3(10f, 0f, 0f), new Vector3(10f - 40f / GameObject.Find("World/Gizmo").transform.localScale.x, 0f, 0f), string.Empty, held);
	}

	[Fact]
	public void GizmoDragMovesAndTheMagneticSnapJoinsTouchingHolesInOneUndoStep()
	{
		Place(1, "512 384");
		// The second plate is placed 7.5 up (five notches of Ctrl+wheel), 40 to the right.
		Run("key p", "click PartBrowser/Parts/Item1", "click PartBrowser/OK", "mouse 600 370", "wheel 5 ctrl");
		string at = At(new Vector3(40f, 7.5f, 0f));
		Run("mouse " + at, "mouse " + at + " down", "mouse " + at + " up", "mouse " + at + " down", "mouse " + at + " up");
		Transform plate = Robot("Frame_Plate[1]").transform;
		Vector3 placed = plate.position;
		string history = History();

		// Dragged by the x axis to about x = 0: its lower hole faces meet the upper ones of the
		// first plate, and the snap seats it on them. Held there, a hole keeps the one it touches.
		DragToCentre(() => Assert.Contains(plate.GetComponentsInChildren<SnapPoint>(), p => p.IsNeedSnap()));
		Assert.Contains("Part Frame_Plate[1] \"Plate 48x16\" guid 1 pos (0,3,0) rot (0,0,0)", Show());

		Run("click Undo");
		Assert.True(Vector3.Distance(placed, plate.position) < 0.01f);
		Assert.Equal(history, History());

		// With the magnetic snap off, the drag leaves it where it was let go.
		Run("mouse " + at + " down", "mouse " + at + " up", "click CheckMagnetic");
		DragToCentre();
		Assert.Equal(7.5f, plate.position.y, 3);
		Assert.True(Mathf.Abs(plate.position.x) > 0.01f && Mathf.Abs(plate.position.x) < 3f);

		// Both stood on edge, their holes face along z: a hole meets the face turned towards it, not
		// the one beside it that faces its own way.
		Run("click CheckMagnetic", "key x", "type PosX 40", "type PosY 0", "type PosZ 0", "mouse 512 384 down", "mouse 512 384 up", "key x");
		string edge = At(new Vector3(40f, 0f, 0f));
		Run("mouse " + edge + " down", "mouse " + edge + " up");
		DragToCentre();
		Assert.Contains("Part Frame_Plate[1] \"Plate 48x16\" guid 1 pos (0,0,-3) rot (90,0,0)", Show());
	}

	[Fact]
	public void GizmoRotatesWithAltAndMovesInLocalAxesWithCtrl()
	{
		Place(1, "512 384");
		Run("mouse 512 384 down", "mouse 512 384 up");
		Drag(new Vector3(10f, 10f, 0f), new Vector3(10f, 25f, 0f), " alt");
		Transform plate = Robot("Frame_Plate[0]").transform;
		Assert.True(plate.eulerAngles.z > 5f);
		Assert.True(plate.position.magnitude < 0.01f);

		// Turned a quarter about y, its own x axis points to -z: Ctrl drags along it.
		Run("click Undo", "mouse 512 384 down", "mouse 512 384 up", "key y");
		Drag(new Vector3(0f, 0f, -10f), new Vector3(0f, 0f, -25f), " ctrl");
		Assert.True(plate.position.z < -2f);
		Assert.Equal(0f, plate.position.x, 3);

		// TransformToLocal keeps the local axes with no key held.
		Run("click Undo", "mouse 512 384 down", "mouse 512 384 up", "click TransformToLocal");
		Drag(new Vector3(0f, 0f, -10f), new Vector3(0f, 0f, -25f), string.Empty);
		Assert.True(plate.position.z < -2f);
	}

	[Fact]
	public void QuarterTurnsByKeysAndButtonsAndTypedPoseEachAnUndoStep()
	{
		Place(1, "512 384");
		Run("mouse 512 384 down", "mouse 512 384 up", "key x", "key z", "key d");
		Assert.Contains("guid 0 pos (0,0,0) rot (0,180,90)", Show());
		Run("key w", "click SinglePartPanel/Rotate3");
		Assert.Contains("guid 0 pos (0,0,0) rot (270,180,0)", Show());

		Run("type PosX 10", "type RotY 45");
		string screen = Show();
		Assert.Contains("guid 0 pos (10,0,0) rot (270,45,0)", screen);
		Assert.Contains("input PosX: 10", screen);
		// A lone minus does not parse: nothing changes and no step is recorded.
		Run("type PosZ -", "click Undo");
		Assert.Contains("guid 0 pos (10,0,0) rot (270,180,0)", Show());
		Run("click Undo", "click Undo", "click Undo", "click Undo", "click Undo", "click Undo");
		Assert.Contains("guid 0 pos (0,0,0) rot (0,0,0)", Show());
	}
}
