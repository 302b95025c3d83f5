/*
 * Drives the desktop screen through typed input lines (clicks, keys, mouse moves, typing, waits)
 * and checks the text dump from Show together with the files written to disk. Each test starts a
 * fresh screen with Start, which can hand in a file the way the command line does. The work folder
 * is made the current directory in the constructor and restored in Dispose, so saved files, the
 * file window and screenshots all use it. The unsaved design is checked at its own temp path in
 * Assets.
 */
using System.IO;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The desktop screen's file and design jobs, started as the user starts them through the player's
/// typed lines: start-up, mode tabs, new, open, open example, save, temp design, robot info,
/// capture, screenshot, export, web links and quit.
/// </summary>
public class DesktopFileTests : ScreenWorld, System.IDisposable
{
	/// <summary>
	/// Picks Item1 in the part browser and places it with a press and release at (400, 300); tests
	/// replay these lines to make an unsaved change.
	/// </summary>
	static readonly string[] AddPlate = { "click AddPart", "click PartBrowser/Parts/Item1", "click PartBrowser/OK",
		"mouse 400 300", "mouse 400 300 down", "mouse 400 300 up" };

	readonly string _cwd = Directory.GetCurrentDirectory();
	readonly string _work;
	readonly string _temp;

	/// <summary>
	/// _temp is the file the program keeps for an unsaved design; tests check that it appears after
	/// changes and goes after Save or a refused restore.
	/// </summary>
	public DesktopFileTests()
	{
		_work = Path.Combine(root, "work");
		_temp = Path.Combine(root, "Assets", "design.tmp");
		// The program works in its work folder: the file window starts there, screenshots go there.
		Directory.SetCurrentDirectory(_work);
	}

	/// <summary>
	/// Declared with new, and because this class lists IDisposable itself, the interface call
	/// reaches this method; it restores the directory first and then runs the base clean-up.
	/// </summary>
	public new void Dispose()
	{
		Directory.SetCurrentDirectory(_cwd);
		base.Dispose();
	}

	/// <summary>
	/// Builds and starts the desktop screen; a file is passed as the command line passes it.
	/// </summary>
	static GUIMain2013 Start(string directFile)
	{
		// Sets the private path and the _directlyLoading flag by reflection before any frame runs,
		// so start-up sees a file to load; the two frames then run the start-up.
		GUIMain2013 s = Scene.BuildDesktop();
		if (directFile != null)
		{
			typeof(GUIMainBase).GetMethod("_SetFilePath", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s, new object[] { directFile });
			typeof(GUIMainBase).GetField("_directlyLoading", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(s, true);
		}
		Host.Frames(2);
		return s;
	}

	static string RobotPart(string screen)
	{
		// Cuts the dump from the robot header onward, dropping the mode and window lines so two
		// dumps compare on the design alone; if the header is absent, IndexOf gives -1 and
		// Substring throws.
		return screen.Substring(screen.IndexOf("robot \""));
	}

	[Fact]
	public void StartUpOffersTheTempDesignWhichReplacesTheFileNamedOnTheCommandLine()
	{
		// Quality 1 is set beforehand so the check shows that start-up switches it to 3; start-up
		// also stores an update-check time.
		QualitySettings.SetQualityLevel(1);
		Start(null);
		Assert.Equal(3, QualitySettings.GetQualityLevel());
		Assert.NotNull(Configuration.GetValue("LastUpdateCheckTime"));
		Run("click NewFile");
		Run(AddPlate);
		Assert.True(File.Exists(_temp));

		// The next start, with an example named on the command line: OK restores the temp design only.
		string arm = Path.Combine(_work, "arm.dgn");
		// The example is copied so that the command line names a file in the work folder, arm.dgn.
		File.Copy(Path.Combine(root, "Assets", "Resources", "XML", "Robot", "STEM", "Arm.dgn"), arm);
		Host.Reset();
		Start(arm);
		Assert.Contains("Label: A Temp file is found. Would you like to restore it?", Show());
		Run("click ConfirmWindow/OK");
		string screen = Show();
		// Restoring brings back only the temp plate; the Arm's bars are not loaded with it.
		Assert.StartsWith("mode: Preview", screen);
		Assert.Contains("Part Frame_Plate[0] \"Plate 48x16\" guid 0", screen);
		Assert.DoesNotContain("Frame_Bar", screen);

		// Cancel deletes the temp design, and the file named on the command line opens.
		Host.Reset();
		Start(arm);
		Run("click ConfirmWindow/Cancel");
		Assert.False(File.Exists(_temp));
		screen = Show();
		Assert.Contains("FileName: arm.dgn", screen);
		Assert.Contains("robot \"Arm\"", screen);
		Assert.DoesNotContain("Frame_Plate[0]", screen);
	}

	[Fact]
	public void ModeTabsSwitchByKeysAndClicks()
	{
		Start(null);
		Run("key F3");
		Assert.Contains("list ObjectList", Show());
		Run("key F4");
		string screen = Show();
		Assert.StartsWith("mode: History", screen);
		Assert.Contains("list EventList", screen);
		Run("click Preview");
		Assert.StartsWith("mode: Preview", Show());
		Run("key F5");
		Assert.StartsWith("mode: Play", Show());
		Run("key g ctrl");
		screen = Show();
		Assert.StartsWith("mode: Main", screen);
		Assert.Contains("window GalleryWindow: Gallery", screen);
	}

	[Fact]
	public void ADesignSavedOpenedChangedSavedAgainAndReopenedComesBackTheSame()
	{
		Start(null);
		Run("click NewFile");
		Run(AddPlate);
		// Save with no file name opens the file window. The name robot is saved as robot.dgn, and
		// after the one-second wait the temp design is gone.
		Run("click SaveFile", "type FileWindow/Name robot", "click FileWindow/OK");
		string screen = Show();
		Assert.Contains("window MessageWindow: Saved File\n  Label: robot.dgn", screen);
		Run("wait 1");
		Assert.False(File.Exists(_temp));

		// A change, then Open asks whether to go on without saving.
		Run("click NewFile");
		Run(AddPlate);
		Run("click OpenFile");
		Assert.Contains("Label: Do you want to continue without saving?", Show());
		// A single plate with no second one shows that the unsaved change was dropped when the
		// file opened.
		Run("click ConfirmWindow/OK", "dclick FileWindow/List/Item1");
		screen = Show();
		Assert.Contains("FileName: robot.dgn", screen);
		Assert.Contains("Part Frame_Plate[0]", screen);
		Assert.DoesNotContain("Frame_Plate[1]", screen);

		// The loaded part can be picked and moved; Save writes to the file it came from.
		Run("click Assembly", "click ObjectList/Item0", "type PosX 10", "click SaveFile");
		Assert.Contains("window MessageWindow: Saved File", Show());
		Run("wait 1", "click SaveAsFile", "click FileWindow/List/Item1", "click FileWindow/OK");
		Assert.Contains("Label: File already exists. Overwrite?", Show());
		Run("click ConfirmWindow/OK", "wait 1");
		// The robot part of the dump after saving is kept and must match, character for character,
		// the dump after reopening the file.
		string saved = RobotPart(Show());
		Assert.Contains("Part Frame_Plate[0] \"Plate 48x16\" guid 0 pos (10,", saved);

		Run("click OpenFile", "dclick FileWindow/List/Item1", "click Assembly");
		Assert.Equal(saved, RobotPart(Show()));
	}

	[Fact]
	public void SaveAfterARefusedOverwriteWritesTheDesignsOwnFile()
	{
		Start(null);
		Run("click NewFile");
		Run(AddPlate);
		// b.dgn holds one plate. After a second plate the design is saved as a.dgn, Save As b is
		// then refused at the overwrite prompt, and ctrl+s must still write a.dgn, leaving b.dgn's
		// text as it was.
		Run("click SaveFile", "type FileWindow/Name b", "click FileWindow/OK", "wait 2");
		string b = File.ReadAllText(Path.Combine(_work, "b.dgn"));
		Run(AddPlate);
		Run("click SaveAsFile", "type FileWindow/Name a", "click FileWindow/OK", "wait 2");
		Run("click SaveAsFile", "type FileWindow/Name b", "click FileWindow/OK", "click ConfirmWindow/Cancel", "key s ctrl");
		Assert.Contains("FileName: a.dgn\nRobotName: New Robot\n", Show());
		Assert.Contains("window MessageWindow: Saved File\n  Label: a.dgn", Show());
		Assert.Equal(b, File.ReadAllText(Path.Combine(_work, "b.dgn")));
	}

	[Fact]
	public void OpenExampleAsksForAPickAndLoadsItWithoutAFilePath()
	{
		Start(null);
		Run("click GalleryWindow/Gallery");
		// With no robot picked, the gallery only shows a message.
		Assert.Contains("Label: You have not selected anything.", Show());
		Run("click ConfirmWindow/OK", "click GalleryWindow/Categories/Item3", "dclick GalleryWindow/Robots/Item0");
		string screen = Show();
		Assert.StartsWith("mode: Preview\nFileName: Rover\nRobotName: Rover", screen);
		Assert.Contains("Cable Cable_Short[7] \"Cable 60\" guid 7", screen);

		// Changed, the gallery asks first; Cancel goes back to the gallery.
		Run("click Capture", "click Main", "click GalleryWindow/Gallery", "click ConfirmWindow/Cancel");
		Assert.StartsWith("mode: Main", Show());
		// Cancelling the file window lets the next file job start.
		Run("click SaveFile", "click FileWindow/Cancel", "click SaveFile");
		Assert.Contains("window FileWindow: Save", Show());
	}

	[Fact]
	public void RobotInfoKeepsOkAndRestoresOnCancel()
	{
		Start(null);
		// The caret stays where the arrow key took it.
		Run("click NewFile", "click Info", "type RobotInfoWindow/Name My Bt", "key LeftArrow");
		Input.AddInputString("o");
		Host.Frame();
		// Tab must move focus to the Author editor.
		Run("key Tab");
		Assert.Same(GameObject.Find("RobotInfoWindow/Author").GetComponent<UITextEditor2>(), UITextEditor2.FocusedTextEditor);
		Run("type RobotInfoWindow/Author Me", "type RobotInfoWindow/Description Two wheels", "click RobotInfoWindow/OK");
		string screen = Show();
		Assert.Contains("RobotName: My Bot", screen);
		Assert.Equal("Me", Robot.Instance.author);
		Assert.Equal("Two wheels", Robot.Instance.description);
		Assert.True(File.Exists(_temp));

		// Cancel throws away the typed Other, so the reopened window still shows My Bot. An empty
		// name is then saved as the hint text, Input robot name.
		Run("click Info", "type RobotInfoWindow/Name Other", "click RobotInfoWindow/Cancel", "click Info");
		Assert.Contains("editor Name: My Bot", Show());
		Run("type RobotInfoWindow/Name ", "click RobotInfoWindow/OK", "click Info");
		screen = Show();
		Assert.Contains("RobotName: Input robot name", screen);
		Assert.Contains("Hint: Input robot name", screen);
	}

	[Fact]
	public void CaptureIsSavedAndReadBackAndScreenshotIsNamedAfterTheDesign()
	{
		GUIMain2013 s = Start(null);
		Run("click GalleryWindow/Categories/Item3", "dclick GalleryWindow/Robots/Item0", "click Capture");
		// Capturing the Rover gives a 240-wide image, which is stored in cap.dgn and read back by
		// SmallImageFromAsset at the same width.
		Assert.Equal(240, Robot.Instance.image.width);
		Assert.True(File.Exists(_temp));
		Run("click SaveFile", "type FileWindow/Name cap", "click FileWindow/OK", "wait 1");
		string text = File.ReadAllText(Path.Combine(_work, "cap.dgn"));
		Assert.Equal(240, Robot.SmallImageFromAsset(new TextAsset("cap", text)).width);

		// Reopening cap.dgn after New restores the image and puts that same texture on the info
		// preview.
		Run("click NewFile", "click OpenFile", "dclick FileWindow/List/Item1");
		Assert.Equal(240, Robot.Instance.image.width);
		Assert.Same(Robot.Instance.image, s._InfoPreviewImage.mainTexture);

		// The screenshot is named after the design, cap, with _1 added, and is written under
		// Screenshot in the work folder.
		Run("click ScreenShot");
		byte[] png = File.ReadAllBytes(Path.Combine(_work, "Screenshot", "cap_1.png"));
		Assert.Equal(0x89, png[0]);
	}

	[Fact]
	public void ExportLinksAndQuit()
	{
		Start(null);
		Run("click NewFile");
		Run(AddPlate);
		// Export writes the part list to out.dgn but gives the design no file name, so Save As
		// still starts with an empty name.
		Run("click Export", "type FileWindow/Name out", "click FileWindow/OK");
		Assert.Contains("key=\"Frame_Plate\"", File.ReadAllText(Path.Combine(_work, "out.dgn")));
		// The design keeps its own name, none yet.
		Run("click SaveAsFile");
		Assert.Contains("input Name: \n", Show());
		Run("click FileWindow/Cancel");

		// Web links show up as OpenURL lines on the console, so the console is swapped for a
		// StringWriter and put back in finally even if a click throws; carriage returns are
		// removed before the line-end check.
		System.IO.TextWriter console = System.Console.Out;
		StringWriter printed = new StringWriter();
		System.Console.SetOut(printed);
		try
		{
			Run("click OnClickOpenHomepage", "click OnClickOpenSupport");
		}
		finally
		{
			System.Console.SetOut(console);
		}
		Assert.Contains("OpenURL: http://www.vendor.example\n", printed.ToString().Replace("\r", string.Empty));
		Assert.Contains("OpenURL: http://support.vendor.example", printed.ToString());

		// Quit on an unsaved design asks first; after OK, Run returns false and the host records
		// the quit request.
		Run("click Quit");
		Assert.Contains("Label: Do you want to continue without saving?", Show());
		Assert.False(commands.Run("click ConfirmWindow/OK"));
		Assert.True(Host.QuitRequested);
	}
}
