/*
 * Checks the immediate-mode widgets by drawing each one through a GuiProbe and clicking screen
 * points worked out from the layout the tests expect: a 3-pixel inset and 20-pixel rows. The last
 * test drives BaseGUI's mouse hooks from raw input frames and reads the order of the calls.
 */
using UnityEngine;
using Xunit;

public class ImguiTests : World
{
	/// <summary>
	/// Attaches the draw action to a new probe object; callers OR each result into a flag, so a
	/// true from any frame is kept.
	/// </summary>
	static GuiProbe Probe(System.Action draw)
	{
		GuiProbe probe = new GameObject("gui").AddComponent<GuiProbe>();
		probe.draw = draw;
		return probe;
	}

	[Fact]
	public void ListViewPicksTheClickedItemOfTheFilteredList()
	{
		ListView list = new ListView();
		list.AddItem(new ListItem("Frame", null, "f", "part"));
		list.AddItem(new ListItem("Servo", null, "s", "part"));
		list.AddItem(new ListItem("Bolt", null, "b", "fixer"));
		bool clicked = false;
		Probe(() => clicked |= list.OnGUI(new Rect(0, 0, 200, 200)));

		// Row 2 starts at 3 + 20 = 23, so y 33 falls 10 pixels into Servo.
		HostInput.Click(50, 3 + 20 + 10);
		Assert.True(clicked);
		Assert.Equal("Servo", list.selectedName);

		// Filtering to fixer leaves only Bolt and clears the selection, so row 1 at y 13 picks it.
		// A name that is not in the filtered list clears the selection, while a tag that is in it
		// selects its index.
		list.SetFilter(new string[] { "fixer" });
		Assert.Equal(-1, list.selectedIndex);
		HostInput.Click(50, 13);
		Assert.Equal("b", list.selectedTag);
		list.selectedName = "Servo";
		Assert.Equal(-1, list.selectedIndex);
		Assert.Null(list.selectedName);
		list.selectedTag = "b";
		Assert.Equal(0, list.selectedIndex);
	}

	[Fact]
	public void TreeViewSelectsANestedItemAndBuildsItsPath()
	{
		TreeView tree = new TreeView();
		TreeItem robot = tree.AddItem(new TreeItem("Robot", null, "robot"));
		tree.AddItem(robot, new TreeItem("Arm", null, "arm"));
		bool changed = false;
		Probe(() => changed |= tree.OnGUI(new Rect(0, 0, 200, 200)));

		// The child row is indented by 20, so the point (28, 33) falls on Arm, whose path joins
		// the tags with a slash.
		HostInput.Click(3 + 20 + 5, 3 + 20 + 10);
		Assert.True(changed);
		Assert.Equal("robot/arm", tree.selectedItem.path);
	}

	[Fact]
	public void FilterViewTogglesAFilterOff()
	{
		FilterView view = new FilterView();
		view.filters = new string[] { "part", "fixer" };
		bool changed = false;
		Probe(() => changed |= view.OnGUI(new Rect(0, 0, 200, 200)));

		// The second filter row is clicked, turning fixer off and leaving part.
		HostInput.Click(20, 3 + 20 + 10);
		Assert.True(changed);
		Assert.Equal(new string[] { "part" }, view.selectedFilters);
	}

	[Fact]
	public void MessageBoxAnswersTheClickedButton()
	{
		Probe(MessageBox.OnGUI);
		// 362 = (1024 - 300) / 2 and 334 = (768 - 100) / 2, so the click lands at (587, 414),
		// inside No.
		MessageBox.Show(new Vector2(300, 100), "Save?", MessageBox.ResultType.YesNo);
		Host.Frame();
		Assert.True(MessageBox.IsShow);

		// The window is centred at (362, 334); "No" is the rightmost button, 85 from the right edge.
		HostInput.Click(362 + 300 - 85 + 10, 334 + 100 - 30 + 10);
		Assert.Equal(MessageBox.Result.No, MessageBox.result);
		Assert.False(MessageBox.IsShow);
	}

	/// <summary>
	/// Records each hook call by name so that a test can read the order of calls; DragRect exposes
	/// the protected drag box.
	/// </summary>
	class Screen2D : BaseGUI
	{
		public string calls = "";
		protected override void OnMouseDown() { calls += "down "; }
		protected override void OnMouseUp() { calls += "up "; }
		protected override void OnMouseUpAsButton() { calls += "click "; }
		protected override void OnMouseDrag() { calls += "drag "; }
		protected override void OnMouseWheel() { calls += "wheel "; }
		public Rect DragRect { get { return _dragRect; } }
	}

	[Fact]
	public void BaseGuiTurnsTheMouseIntoHooks()
	{
		Screen2D screen = new GameObject("screen").AddComponent<Screen2D>();
		// A click gives down, up and the as-button call, in that order.
		HostInput.Click(100, 100);
		Assert.Equal("down up click ", screen.calls);

		screen.calls = "";
		Input.SetMousePosition(new Vector3(100, 600, 0));
		Input.SetMouseButton(0, true);
		Host.Frame();
		Input.SetMousePosition(new Vector3(150, 500, 0));
		Host.Frame();
		// Input y counts up from the bottom, so dragging from (100, 600) to (150, 500) gives a box
		// whose top is at 768 - 600 = 168, 50 wide and 100 high.
		Assert.Equal(new Rect(100, 168, 50, 100), screen.DragRect);
		Input.SetMouseButton(0, false);
		Host.Frame();
		Assert.Equal("down drag up ", screen.calls);

		screen.calls = "";
		// A 0.1 scroll calls only OnMouseWheel.
		Input.SetMouseScroll(0.1f);
		Host.Frame();
		Assert.Equal("wheel ", screen.calls);
	}
}
