/*
 * Exercises components through the desktop and mobile screens built by Scene and driven by Run
 * lines, and through direct calls on components that other code uses. Each test builds what it
 * needs, then advances frames with Host.Frames so start-up and delayed work can run, and checks
 * the result with Show, GameObject.Find or the component's fields. Some tests write private fields
 * through Set on an inactive object before activating it, so the component starts with those
 * values. The update test steers its source through an environment variable and clears it in
 * finally so later tests do not see it.
 */
using System;
using System.Diagnostics;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The components with jobs of their own: the help, release and settings windows from the
/// desktop screen, the update check and the media player with their outside programs' stand-ins,
/// and the components other code calls.
/// </summary>
public class ComponentTests : ScreenWorld
{
	/// <summary>
	/// The name must be a non-public instance field of the target's runtime type; otherwise
	/// GetField yields null and SetValue throws.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so this reports whether the object at that path
	/// is active, not merely whether it exists.
	/// </summary>
	static bool Shown(string path)
	{
		return GameObject.Find(path) != null;
	}

	[Fact]
	public void HelpPagesFollowNextPrevTheCheckboxAndTheLanguage()
	{
		Scene.BuildDesktop();
		Host.Frames(2);
		Run("click NewFile", "click CheckHelp");
		Assert.Contains("window AssemblyHelp: Help", Show());
		Assert.True(Shown("AssemblyHelp/Help_en1"));
		// On the first page Prev is disabled; after Next reaches the second English page, Next is
		// disabled in turn.
		Assert.False(GameObject.Find("AssemblyHelp/Prev").GetComponent<UICommonButton>().IsEnabled);

		Run("click AssemblyHelp/Next");
		Assert.True(Shown("AssemblyHelp/Help_en2"));
		Assert.False(Shown("AssemblyHelp/Help_en1"));
		Assert.False(GameObject.Find("AssemblyHelp/Next").GetComponent<UICommonButton>().IsEnabled);
		Run("click AssemblyHelp/Prev");
		Assert.True(Shown("AssemblyHelp/Help_en1"));

		// The language changes while the window shows its second page: it goes on with the new
		// set's first page.
		Run("click AssemblyHelp/Next", "click Option", "type Language German", "click SettingWindow/OK");
		// The window was on its second page, yet after the switch it shows the first German page
		// and hides the English one.
		Assert.True(Shown("AssemblyHelp/Help_de1"));
		Assert.False(Shown("AssemblyHelp/Help_en2"));
		Run("click AssemblyHelp/Next");
		Assert.True(Shown("AssemblyHelp/Help_de2"));
		Run("click Option", "type Language English", "click SettingWindow/OK");

		// Another language: the window opens on its own pages.
		Run("click Option", "type Language German", "click SettingWindow/OK", "click CheckHelp", "click CheckHelp");
		Assert.True(Shown("AssemblyHelp/Help_de1"));
		Assert.False(Shown("AssemblyHelp/Help_en1"));
	}

	[Fact]
	public void SettingsHideShortcutsAndSetTheGrid()
	{
		Scene.BuildDesktop();
		Host.Frames(2);
		// The first Hotkeys click leaves the shortcut labels shown; the second click, confirmed by
		// OK, hides them.
		Run("click NewFile", "click Option", "click SettingWindow/Hotkeys");
		Assert.True(Shown("NewFile/Shortcut"));
		Run("click SettingWindow/Hotkeys", "type GridInterval 50", "type GridColor Blue", "click SettingWindow/OK");
		Assert.False(Shown("NewFile/Shortcut"));
		// The setting is stored as the text of a bool, hence "False" and not "false".
		Assert.Equal("False", Configuration.GetValue("hotkeys"));
		ViewGrid grid = UnityEngine.Object.FindObjectOfType(typeof(ViewGrid)) as ViewGrid;
		Assert.Equal(50f, grid.interval);
		Assert.Equal(Color.blue, grid.color);
	}

	[Fact]
	public void AboutShowsTheReleaseNote()
	{
		Scene.BuildDesktop();
		Host.Frames(2);
		Run("click About");
		// Resources.Load takes the path without extension; the English note is expected because no
		// language was chosen.
		string note = (Resources.Load("Text/ReleaseNote_en", typeof(TextAsset)) as TextAsset).text;
		Assert.Contains("window ReleaseWindow: Release Note", Show());
		Assert.Equal(note, GameObject.Find("ReleaseWindow/Note/Label").GetComponent<UILabel>().text);
	}

	[Fact]
	public void UpdateCheckAnswersFromThePublishedVersion()
	{
		// The version is read from the file named by UPDATER_PUBLISHED_VERSION: 99.0 is reported
		// as newer at start, 1.0.0 as not newer, and with the variable unset the check reports a
		// failure.
		string published = Path.Combine(root, "published.txt");
		File.WriteAllText(published, "99.0\n");
		Environment.SetEnvironmentVariable("UPDATER_PUBLISHED_VERSION", published);
		try
		{
			// At start, the daily check finds the newer version.
			Scene.BuildDesktop();
			Host.Frames(2);
			Assert.Contains("A newer version", Show());
			Run("click ConfirmWindow/Cancel");

			File.WriteAllText(published, "1.0.0\n");
			Run("click CheckForUpdates");
			Assert.Contains("Label: You already have the latest version.", Show());
			Run("click MessageWindow/OK");

			Environment.SetEnvironmentVariable("UPDATER_PUBLISHED_VERSION", null);
			Run("click CheckForUpdates");
			Assert.Contains("Label: Failed to check for updates.", Show());
		}
		finally
		{
			Environment.SetEnvironmentVariable("UPDATER_PUBLISHED_VERSION", null);
		}
	}

	[Fact]
	public void MediaPlayerStartsOnAFileAndIsEnded()
	{
		Scene.BuildDesktop();
		Host.Frames(2);
		WMPlayer player = WMPlayer.Instance;
		// Processes are counted before and after, so the test holds even if the player is already
		// running.
		Process[] before = Process.GetProcessesByName("wmplayer.exe");
		player.PlayExternalAudio(Path.Combine(root, "a b.wav"));
		Process[] playing = Process.GetProcessesByName("wmplayer.exe");
		Assert.Equal(before.Length + 1, playing.Length);

		player.StopExternalAudio();
		// The started process is the one whose Id is absent from the earlier list; it gets five
		// seconds to end after StopExternalAudio.
		Process started = Array.Find(playing, p => Array.FindIndex(before, b => b.Id == p.Id) < 0);
		Assert.True(started.WaitForExit(5000));
	}

	/// <summary>
	/// The desktop screen in the Assembly mode with the example "Rover" open.
	/// </summary>
	GUIMain2013 OpenRover()
	{
		GUIMain2013 screen = Scene.BuildDesktop();
		Host.Frames(2);
		// Category item 3 and robot item 0 open Rover, then the screen is switched to the Assembly
		// mode.
		Run("click Categories/Item3", "dclick Robots/Item0", "click Assembly");
		return screen;
	}

	[Fact]
	public void NumericInputKeepsDigitsAndSendsAfterQuiet()
	{
		OpenRover();
		Run("click ObjectList/Item0");
		UINumericInput2 input = GameObject.Find("PosX").GetComponent<UINumericInput2>();
		// The input handles OnInput only while selected; of "\b1a2" the backspace and the letter
		// are dropped, leaving "12".
		input.selected = true;
		input.SendMessage("OnInput", "\b1a2");
		Host.Frames(20);
		Assert.Equal("12", input.text);
		Transform plate = Robot.Instance.transform.Find("Frame_Plate[1]");
		// After 20 frames the text is shown but not yet sent, so the plate has not moved; after 20
		// more it is sent and the plate stands at x = 12.
		Assert.Equal(0f, plate.position.x);
		Host.Frames(20);
		Assert.Equal(12f, plate.position.x);
	}

	[Fact]
	public void ResourceManagerLoadsTexturesFromFilesIntoItsTable()
	{
		GameObject go = new GameObject("Resources");
		// Adding the component to an inactive object delays its Awake until SetActive(true), so
		// the fields set through reflection are in place when it starts.
		go.SetActive(false);
		ResourceManager manager = go.AddComponent<ResourceManager>();
		ResourceManager.ResourcePath icon = new ResourceManager.ResourcePath();
		icon.key = "icon";
		icon.path = "Bolt.png";
		ResourceManager.ResourcePath missing = new ResourceManager.ResourcePath();
		missing.key = "missing";
		missing.path = "None.png";
		Set(manager, "_rootPath", Path.Combine(Application.dataPath, "Resources", "Texture"));
		Set(manager, "_texturePathes", new System.Collections.Generic.List<ResourceManager.ResourcePath> { icon, missing });
		Set(manager, "_textures", new System.Collections.Generic.List<Texture2D>());
		go.SetActive(true);
		// Only files that load enter the table: Bolt.png gives a key with a real texture, None.png
		// gives none.
		Host.Frames(5);
		Assert.True(manager.IsContainsKey("icon"));
		Assert.True(manager.GetTexture("icon").width > 0);
		Assert.False(manager.IsContainsKey("missing"));
	}

	[Fact]
	public void ColorLibraryFindsColoursAndRepaintsControllersOnUpdateNow()
	{
		ColorLibrary library = new GameObject("Colors").AddComponent<ColorLibrary>();
		library.colorItems = new System.Collections.Generic.List<ColorLibrary.ColorItem>();
		foreach (string key in new string[] { "red", "blue" })
		{
			ColorLibrary.ColorItem item = new ColorLibrary.ColorItem();
			item.key = key;
			item.color = key == "red" ? Color.red : Color.blue;
			library.colorItems.Add(item);
		}
		ColorLibrary.ColorSkin skin = new ColorLibrary.ColorSkin();
		skin.key = "button";
		skin.enable = "blue";
		skin.press = "red";
		library.colorSkins = new System.Collections.Generic.List<ColorLibrary.ColorSkin> { skin };
		UILabel label = new GameObject("Label").AddComponent<UILabel>();
		label.gameObject.AddComponent<ColorController>().skinKey = "button";

		// An unknown colour key gives magenta; state 3 of the "button" skin gives its press colour
		// "red"; an unknown skin gives an empty string.
		Assert.Equal(Color.magenta, library.Find("green"));
		Assert.Equal("red", library.FindKey("button", 3));
		Assert.Equal(string.Empty, library.FindKey("none", 1));
		// The flag makes the next frame repaint the controllers and clear itself; afterwards
		// "blue" comes first among the items, and the label takes the skin's enable colour.
		library.updateNow = true;
		Host.Frame();
		Assert.False(library.updateNow);
		Assert.Equal("blue", library.colorItems[0].key);
		Assert.Equal(Color.blue, label.color);
	}

	[Fact]
	public void AniEffectMovesOneTransformToItsEndAndObjectsBackToTheirPlaces()
	{
		AniEffect effect = new GameObject("Effect").AddComponent<AniEffect>();
		GameObject moved = new GameObject("Moved");
		BaseObject bo = moved.AddComponent<BaseObject>();
		effect.Linear(moved.transform, new Vector3(10f, 0f, 0f), Quaternion.Euler(0f, 90f, 0f));
		// The second call on the same transform does not replace the first: the transform ends at
		// (10,0,0) turned 90 degrees.
		effect.Linear(moved.transform, new Vector3(-50f, 0f, 0f));
		Assert.True(effect.IsRunning());
		Host.Frames(120);
		Assert.False(effect.IsRunning());
		Assert.Equal(new Vector3(10f, 0f, 0f), moved.transform.position);
		Assert.Equal(new Vector3(0f, 90f, 0f), moved.transform.rotation.eulerAngles);

		// Moving BaseObjects does not show in IsRunning; one frame lifts the object above y = 10,
		// and after 120 frames it is back at (10,0,0).
		effect.Linear(new BaseObject[] { bo }, new Vector3(0f, 20f, 0f));
		Assert.False(effect.IsRunning());
		Host.Frame();
		Assert.True(moved.transform.position.y > 10f);
		Host.Frames(120);
		Assert.Equal(new Vector3(10f, 0f, 0f), moved.transform.position);
	}

	[Fact]
	public void PathsAndTheFileWindowOnTheMobileBuild()
	{
		GUIMobile screen = Scene.BuildMobile();
		Host.Frames(2);
		// With the data path under storage/Android/data/app, the default directory lies in
		// storage, and "Android" is the only drive name.
		Application.persistentDataPath = Path.Combine(root, "storage", "Android", "data", "app");
		string storage = Path.Combine(root, "storage") + Path.DirectorySeparatorChar;
		Assert.Equal(storage, Path.GetDirectoryName(RPlusPath.DefaultDirectory) + Path.DirectorySeparatorChar);
		Assert.Equal(new string[] { "Android" }, RPlusPath.DriveNames);
		Assert.Equal(new string[] { RPlusPath.DefaultDirectory }, RPlusPath.Drives);
		Assert.Equal(Application.persistentDataPath + "/My", RPlusPath.GetProjectPath("My"));
		Assert.Same(screen.fileWindow, PlatformPluginsManager.GetFileWindow());

		bool cancelled = false;
		OSXFileWindow panel = PlatformPluginsManager.osxFileWindow;
		panel.SetFileEndsWith(new string[] { ".dgn" });
		panel.SetCancelAction(() => cancelled = true);
		// Any OK answer fails the test; in both save and open mode, opening the panel calls the
		// cancel action.
		panel.SetOkAction(() => Assert.Fail("a panel answered OK"));
		foreach (bool save in new bool[] { true, false })
		{
			cancelled = false;
			panel.SetSaveOrOpen(save);
			panel.Open();
			Assert.True(cancelled);
		}
	}

	[Fact]
	public void PartFixerAndCableDefinitionsAreWrittenAndLoadedBack()
	{
		OpenRover();
		foreach (BaseComponent saved in Robot.Instance.GetComponentsInChildren<BaseComponent>())
		{
			if (saved is Group)
				continue;
			// Each non-group part is saved, loaded into a fresh object on the Part layer with a
			// SnapObject, and saved again; both files must match exactly. The calls go through
			// dynamic so that each runtime type's own Save and Load run.
			string first = Path.Combine(root, saved.key + ".xml");
			string second = Path.Combine(root, saved.key + "2.xml");
			((dynamic)saved).Save(first);
			GameObject go = new GameObject(saved.key);
			go.layer = LayerMask.NameToLayer("Part");
			go.AddComponent<SnapObject>();
			BaseComponent loaded = (BaseComponent)go.AddComponent(saved.GetType());
			((dynamic)loaded).Load(first, LoadOption.Design);
			((dynamic)loaded).Save(second);
			Assert.Equal(saved.key, loaded.key);
			Assert.Equal(saved.name, loaded.name);
			Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
		}

		// A fixer with no holes still takes its look and name.
		string bare = Path.Combine(root, "Bare.xml");
		// The fixer has no holes, and empty image and material attributes, yet loading gives it a
		// mesh and its key as the start of its name.
		File.WriteAllText(bare, "<Fixer key=\"Bare\" name=\"Bare\" series=\"IDEAS\" author=\"Design\" image=\"\"><Render mesh=\"Bolt\" material=\"\"/></Fixer>");
		Fixer fixer = new GameObject("fixer").AddComponent<Fixer>();
		fixer.Load(bare, LoadOption.Design);
		Assert.StartsWith("Bare[", fixer.gameObject.name);
		Assert.NotNull(fixer.GetComponent<MeshFilter>().sharedMesh);
	}

	[Fact]
	public void RobotPreviewReadersLoadDirectAndCompareParent()
	{
		OpenRover();
		string file = Path.Combine(Application.dataPath, "Resources", "XML", "Robot", "STEM", "Arm.dgn");
		Assert.Equal("Arm", Robot.PreviewNameFromFile(file));
		// The Arm example's preview image is 8 pixels wide; a file that does not exist gives null.
		Assert.Equal(8, Robot.PreviewImageFromFile(file).width);
		Assert.Null(Robot.PreviewImageFromFile(Path.Combine(root, "none.dgn")));

		Robot robot = Robot.Instance;
		robot.LoadDirect(Resources.Load("XML/Robot/STEM/Arm", typeof(TextAsset)) as TextAsset, LoadOption.Design);
		Assert.True(robot.DoneLoad);
		Assert.Equal("Arm", robot.name);
		Transform child = robot.GetComponentInChildren<Fixer>().transform;
		Transform part = child.parent;
		// CompareParent gives 1 when the first transform is the parent of the second, -1 the other
		// way round, and 0 for the same transform.
		Assert.Equal(1, robot.CompareParent(part, child));
		Assert.Equal(-1, robot.CompareParent(child, part));
		Assert.Equal(0, robot.CompareParent(part, part));
	}
}
