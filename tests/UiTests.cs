/*
 * Runs UI components through the same steps a scene would: it builds and wires them under an
 * inactive root, activates it, then sends OnClick or OnDoubleClick messages and runs a frame
 * before each check. The constructor points Application.persistentDataPath at a fresh temporary
 * folder, so anything the settings window saves lands there, and Dispose restores the path. Add,
 * MenuButton, BuildSettings and Category build the objects, and Click and ClickNamed stand in for
 * the host's clicks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The UI rules the jobs rest on: list picks, the confirm window, popups, settings kept across
/// runs and the menu buttons. Each test builds its objects under an inactive root, as a scene
/// holds them, wires them, then activates the root and drives it with the host's NGUI messages.
/// </summary>
public class UiTests : World, IDisposable
{
	/// <summary>
	/// Restored in Dispose, so the next test reads the real preferences folder again.
	/// </summary>
	private readonly string _savedPersistentPath;
	private readonly string _persistentPath;

	public UiTests()
	{
		_savedPersistentPath = Application.persistentDataPath;
		// The GUID in "N" form gives each test instance its own folder, so one test's saved
		// settings cannot carry into another.
		_persistentPath = Path.Combine(Path.GetTempPath(), "UiTests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_persistentPath);
		Application.persistentDataPath = _persistentPath;
	}

	public void Dispose()
	{
		Application.persistentDataPath = _savedPersistentPath;
		// A recursive delete, so subfolders and the settings file go too.
		Directory.Delete(_persistentPath, true);
	}

	[Fact]
	public void GalleryPicksCategoriesAloneOrWithCtrlAndListsTheirRobots()
	{
		GameObject root = new GameObject("UI");
		root.SetActive(false);
		DGNCategoryDataHelper helper = Add<DGNCategoryDataHelper>(root, "Categories");
		helper.refreshAssets = false;
		helper.dgnData = new DGNData[] { Category("OLLO", "Bug", "Car"), Category("STEM", "Arm") };
		GalleryWindow gallery = Add<GalleryWindow>(root, "Gallery");
		gallery._categoryList = Add<UIList3>(gallery.gameObject, "Categories");
		gallery._robotList = Add<UIList3>(gallery.gameObject, "Robots");
		gallery.levelLabel = Add<LocalizedLabel>(gallery.gameObject, "Level");
		gallery.levelLabel.label = gallery.levelLabel.gameObject.AddComponent<UILabel>();
		// Activation comes after every field is assigned, so the components' startup already sees
		// the wiring.
		root.SetActive(true);
		gallery.Open();
		Host.Frame();

		// One DataListItem is refilled for every row: each row keeps its own copy.
		Assert.Equal(new[] { "OLLO", "STEM" }, gallery._categoryList.items.Select(i => i.GetData<string>(0)));
		Assert.Equal(new[] { "Bug", "Car" }, RobotNames(gallery));
		Assert.Equal("Bug.dgn", gallery.selectedAsset.name);

		// Row 1 of the first category is "Car", and the label takes the form "category : asset
		// name".
		Click(gallery._robotList, 1);
		Assert.Equal("Car.dgn", gallery.selectedAsset.name);
		Assert.Equal("OLLO : Car.dgn", gallery.levelLabel.text);

		// With Ctrl held, a click adds the row to the picks. Robots are then listed in category
		// order: Bug, Car from OLLO, then Arm from STEM.
		Input.SetKey(KeyCode.LeftControl, true);
		Click(gallery._categoryList, 1);
		Assert.Equal(2, gallery._categoryList.PickedItems.Count);
		Assert.Equal(new[] { "Bug", "Car", "Arm" }, RobotNames(gallery));

		// A Ctrl-click on a row that is already picked unpicks it. Only STEM stays, so the label
		// follows its first robot, Arm.
		Click(gallery._categoryList, 0);
		Assert.Equal(SelectedState.Normal, gallery._categoryList.items[0].SelectedState);
		Assert.Equal(new[] { "Arm" }, RobotNames(gallery));
		Assert.Equal("STEM : Arm.dgn", gallery.levelLabel.text);

		Input.SetKey(KeyCode.LeftControl, false);
		// Without Ctrl, a click replaces the whole pick, so row 1 goes back to Normal.
		Click(gallery._categoryList, 0);
		Assert.Equal(new[] { "OLLO" }, gallery._categoryList.PickedItems.Select(i => i.GetData<string>(0)));
		Assert.Equal(SelectedState.Normal, gallery._categoryList.items[1].SelectedState);
	}

	[Fact]
	public void ListShiftPicksARangeAndDisabledRowsIgnoreClicks()
	{
		UIList3 list = new GameObject("List").AddComponent<UIList3>();
		// A single DataListItem is reused for all rows. After the loop its attribute reads "Row4",
		// yet every row still keeps its own text.
		DataListItem data = new DataListItem(1);
		for (int i = 0; i < 5; i++)
		{
			data.attributes[0] = "Row" + i;
			list.AddItem();
			list.Bind(i, data);
		}
		list.UpdateItems();
		// Row 2 is disabled only after UpdateItems has built the rows.
		list.items[2].IsEnabled = false;
		List<UIItemBase> picks = new List<UIItemBase>();
		List<UIItemBase> doubles = new List<UIItemBase>();
		list.onPick = item => picks.Add(item);
		list.onDoublePick = item => doubles.Add(item);
		Host.Frame();

		Click(list, 1);
		Input.SetKey(KeyCode.LeftShift, true);
		// A Shift-click fills the range 1..4 but skips disabled row 2, giving Row1, Row3 and Row4.
		Click(list, 4);
		Input.SetKey(KeyCode.LeftShift, false);
		Assert.Equal(new[] { "Row1", "Row3", "Row4" }, list.PickedItems.Select(i => i.GetData<string>(0)));
		Assert.Equal(SelectedState.Normal, list.items[2].SelectedState);

		// Clicks and double clicks on disabled row 2 are ignored. The double click on row 3 fires
		// only onDoublePick, and the pick count stays 3. onPick saw only the clicked rows 1 and 4,
		// not row 3, which the range filled in.
		Click(list, 2);
		list.transform.Find("Item2").gameObject.SendMessage("OnDoubleClick");
		list.transform.Find("Item3").gameObject.SendMessage("OnDoubleClick");
		Assert.Equal(3, list.PickedItems.Count);
		Assert.Equal(new[] { list.items[1], list.items[4] }, picks);
		Assert.Equal(new[] { list.items[3] }, doubles);
	}

	[Fact]
	public void ConfirmWindowClosesThenRunsOkOrCancel()
	{
		GameObject root = new GameObject("UI");
		root.SetActive(false);
		UIConfirmWindow confirm = Add<UIConfirmWindow>(root, "Confirm");
		confirm.textViewer = Add<UITextViewer>(confirm.gameObject, "Text");
		Add<UILabel>(confirm.textViewer.gameObject, "Label");
		confirm.okButton = Add<UICommonButton>(confirm.gameObject, "OK");
		confirm.cancelButton = Add<UICommonButton>(confirm.gameObject, "Cancel");
		root.SetActive(true);
		Host.Frame();
		// The text viewer stays hidden until Open.
		Assert.False(confirm.textViewer.gameObject.activeInHierarchy);

		List<string> runs = new List<string>();
		confirm.textViewer.Text = "File already exists. Overwrite?";
		// Each callback records whether the window was still open when it ran. The expected "ok"
		// and "cancel" prove the window closes first.
		confirm.onOK = () => runs.Add(confirm.IsOpened ? "ok while open" : "ok");
		confirm.onCancel = () => runs.Add(confirm.IsOpened ? "cancel while open" : "cancel");
		confirm.Open();
		Host.Frame();
		Assert.True(confirm.textViewer.gameObject.activeInHierarchy);
		Assert.Equal("File already exists. Overwrite?", confirm.textViewer.label.text);

		ClickNamed("UI/Confirm/OK");
		Assert.False(confirm.IsOpened);
		Assert.False(confirm.okButton.gameObject.activeInHierarchy);

		confirm.Open();
		Host.Frame();
		ClickNamed("UI/Confirm/Cancel");

		confirm.Open();
		// A click on the disabled OK button does nothing: the window stays open and no third entry
		// is recorded.
		confirm.okButton.IsEnabled = false;
		Host.Frame();
		ClickNamed("UI/Confirm/OK");
		Assert.True(confirm.IsOpened);
		Assert.Equal(new[] { "ok", "cancel" }, runs);
	}

	[Fact]
	public void SettingsChosenInOneRunAreUsedInTheNext()
	{
		UISettingWindow settings = BuildSettings();
		ViewGrid grid = new GameObject("Grid").AddComponent<ViewGrid>();
		Host.Frame();
		Assert.Null(settings.gridInterval.selection);
		Assert.False(settings.hotkeys.IsChecked);

		// A popup choice together with a toggle click gives the grid an interval of 20.
		settings.gridInterval.selection = "20";
		ClickNamed("UI/Settings/Hotkeys");
		Assert.Equal(20f, grid.interval);

		// A new run: a fresh world whose preferences are read again from the folder's file (the
		// stand-in re-reads when the folder changes, so it is pointed elsewhere and back).
		Host.Reset();
		Application.persistentDataPath = Path.Combine(_persistentPath, "other");
		Assert.Null(Configuration.GetValue("grid_interval"));
		Application.persistentDataPath = _persistentPath;

		settings = BuildSettings();
		grid = new GameObject("Grid").AddComponent<ViewGrid>();
		Host.Frame();
		// The second build reads back both choices from the file saved in the first run.
		Assert.Equal("20", settings.gridInterval.selection);
		Assert.True(settings.hotkeys.IsChecked);
		Assert.Equal(20f, grid.interval);
	}

	[Fact]
	public void MenuButtonSendsItsMethodNameItsNumberOrItself()
	{
		GameObject root = new GameObject("UI");
		root.SetActive(false);
		MethodReceiver receiver = new GameObject("Main").AddComponent<MethodReceiver>();
		ButtonMethodHandle handle = Add<ButtonMethodHandle>(root, "Handle");
		handle._targetObject = receiver.gameObject;
		handle._methodName = "MethodHandle";
		// Open sends its property. Slot3 has none and arrives as (MethodName)3. Apply calls its
		// own functionName with itself as the argument. Redo is disabled, so only three entries
		// are expected, in click order.
		MenuButton(root, "Open", MethodName.OpenFile);
		MenuButton(root, "Slot3", MethodName.None);
		MenuButton(root, "Apply", MethodName.None).functionName = "ButtonPressed";
		MenuButton(root, "Redo", MethodName.Redo).GetComponent<UICommonButton>().IsEnabled = false;
		root.SetActive(true);
		Host.Frame();

		ClickNamed("UI/Open");
		ClickNamed("UI/Slot3");
		ClickNamed("UI/Apply");
		ClickNamed("UI/Redo");
		Assert.Equal(new object[] { MethodName.OpenFile, (MethodName)3, GameObject.Find("UI/Apply") }, receiver.got);
	}

	/// <summary>
	/// Records each argument in the order it arrives. Its method names match the strings set on the
	/// handle and on the Apply button.
	/// </summary>
	public class MethodReceiver : MonoBehaviour
	{
		public List<object> got = new List<object>();

		void MethodHandle(MethodName method)
		{
			got.Add(method);
		}

		void ButtonPressed(GameObject button)
		{
			got.Add(button);
		}
	}

	/// <summary>
	/// Parenting makes paths such as "UI/Confirm/OK" resolvable by GameObject.Find. It also keeps
	/// the child inactive along with its root until activation.
	/// </summary>
	private static T Add<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// A menu button as the screens hold them; a property other than None is sent as the button's
	/// MethodName.
	/// </summary>
	private static GUIButtonController MenuButton(GameObject root, string name, MethodName property)
	{
		UICommonButton button = Add<UICommonButton>(root, name);
		GUIButtonController controller = button.gameObject.AddComponent<GUIButtonController>();
		controller._sendMessage = true;
		// The property is sent only when it is not None. Otherwise, for example with Slot3, the
		// button's own value is sent.
		controller.useProperty = property != MethodName.None;
		controller._property = property;
		return controller;
	}

	/// <summary>
	/// Each call makes a new "UI" root and opens the window. The settings test calls it again after
	/// Host.Reset, so two "UI" roots never exist at once.
	/// </summary>
	private static UISettingWindow BuildSettings()
	{
		GameObject root = new GameObject("UI");
		root.SetActive(false);
		UISettingWindow settings = Add<UISettingWindow>(root, "Settings");
		settings.gridInterval = Add<UIPopupList>(settings.gameObject, "Interval");
		settings.hotkeys = Add<UIToggleButton>(settings.gameObject, "Hotkeys");
		root.SetActive(true);
		settings.Open();
		return settings;
	}

	private static DGNData Category(string name, params string[] robots)
	{
		DGNData data = new DGNData();
		data.category = name;
		// Each robot's asset is named robot + ".dgn" with empty text. That gives
		// selectedAsset.name values such as "Bug.dgn".
		data.unit = robots.Select(robot => new PartDataUnit { name = robot, key = robot, asset = new TextAsset(robot + ".dgn", "") }).ToArray();
		return data;
	}

	private static string[] RobotNames(GalleryWindow gallery)
	{
		// Column 1 of a robot row holds the robot's name, while column 0 of a category row holds
		// the category's name.
		return gallery._robotList.items.Select(i => i.GetData<string>(1)).ToArray();
	}

	/// <summary>
	/// The host's click on a list row, found by its name, then a frame.
	/// </summary>
	private static void Click(UIList3 list, int itemID)
	{
		// Rows are children named "Item" + id, so itemID is the row's number in the list.
		list.transform.Find("Item" + itemID).gameObject.SendMessage("OnClick");
		Host.Frame();
	}

	private static void ClickNamed(string path)
	{
		GameObject.Find(path).SendMessage("OnClick");
		// The frame runs after the message, so the click's effects are in place before the caller
		// asserts.
		Host.Frame();
	}
}
