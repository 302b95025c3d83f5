/*
 * Drives the mobile screen built by Scene.BuildMobile through typed input lines and reads its text
 * dump, the robot's play show and the orbit camera. OpenRover loads the Rover example, whose ten
 * events give eleven play positions, so slider, step and Current values can be worked out by hand.
 * One test first saves a design on the desktop screen and resets the host. It then opens that file
 * through the mobile file window and through the native picker message, checking the stored dialog
 * folder after each.
 */
using System.IO;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The mobile screen's jobs (gallery, open example, open file, modes, play, camera, quit), each
/// started through the player's scene code and typed lines, on the gallery examples and on a
/// design the desktop screen saved.
/// </summary>
public class MobileTests : ScreenWorld
{
	GUIMobile Start()
	{
		// Two frames let the screen start before the first line runs.
		GUIMobile screen = Scene.BuildMobile();
		Host.Frames(2);
		return screen;
	}

	/// <summary>
	/// The last example category holds the wheeled example (10 events).
	/// </summary>
	void OpenRover()
	{
		Run("click Categories/Item3", "dclick Robots/Item0");
	}

	[Fact]
	public void StartsInTheGalleryAndFollowsThePicks()
	{
		GUIMobile screen = Start();
		string start = Show();
		// At start the gallery lists four categories with one marked, but no robots, and the
		// loaded robot is empty with 0 events.
		Assert.StartsWith("mode: Gallery\nwindow GalleryWindow: Gallery\n  list Categories: 4 rows\n    * ", start);
		Assert.Contains("list Robots: 0 rows", start);
		Assert.Matches("CategoryName: \\w+  \\(0\\)", start);
		Assert.Contains("robot \"\" events 0 step -1", start);

		Run("click Categories/Item1");
		string arm = Show();
		Assert.Contains("list Robots: 1 rows\n    * Arm\n  Level: STEM : Arm", arm);
		Assert.Contains("CategoryName: STEM  (1)", arm);
		// The category's preview image is kept so the check can show that picking IDEAS swaps the
		// texture and selects Rover.
		Texture armImage = screen._galleryWindow._image.mainTexture;
		Assert.NotNull(armImage);

		Run("click Categories/Item3");
		string rover = Show();
		Assert.Contains("* Rover\n  Level: IDEAS : Rover", rover);
		Assert.Contains("CategoryName: IDEAS  (1)", rover);
		Assert.NotSame(armImage, screen._galleryWindow._image.mainTexture);
		Assert.Equal("Rover", screen._galleryWindow.selectedAsset.name);
	}

	[Fact]
	public void OpensThePickedExampleForPlayAndNothingWithoutAPick()
	{
		Start();
		// Gallery with nothing picked stays in gallery mode; once IDEAS is picked its first robot
		// is selected, so the same click opens Rover for preview.
		Run("click Gallery");
		Assert.StartsWith("mode: Gallery", Show());

		Run("click Categories/Item3", "click Gallery");
		string screen = Show();
		Assert.StartsWith("mode: Preview\nwindow PreviewWindow: Preview\n  RobotName: Rover\n", screen);
		Assert.Contains("\nrobot \"Rover\" events 10 step -1\n", screen);
		Assert.Contains("Part Servo[2] \"Servo\"", screen);
		Robot robot = Robot.Instance;
		Assert.Empty(robot.GetComponentsInChildren<Hole>());
		Assert.NotEmpty(robot.GetComponentsInChildren<Port>());
	}

	[Fact]
	public void OpensADesignTheDesktopSaved()
	{
		string work = Path.Combine(root, "work");
		// sub is an empty folder; the desktop saves Rover to saved.dgn in work because a full path
		// is typed.
		string sub = Directory.CreateDirectory(Path.Combine(work, "sub")).FullName;
		Scene.BuildDesktop();
		Host.Frames(2);
		Run("click Categories/Item3", "dclick Robots/Item0", "click SaveAsFile",
			"type FileWindow/Name " + Path.Combine(work, "saved.dgn"), "click FileWindow/OK");
		Assert.True(File.Exists(Path.Combine(work, "saved.dgn")));
		Host.Reset();
		// After the reset, the stored dialog folder points at sub, so the mobile file window opens
		// there with only the .. row.
		Configuration.SetValue("dialogPathKey", sub);

		Start();
		Run("click OpenFile");
		Assert.Contains("window FileWindow: Open\n  list List: 1 rows\n      ..\n", Show());
		// Double-clicking .. goes up to work, listing .., sub/ and saved.dgn; Cancel then closes
		// without changing the stored folder.
		Run("dclick FileWindow/List/Item0");
		string listed = Show();
		Assert.Contains("list List: 3 rows\n      ..\n      sub/\n      saved.dgn\n", listed);
		Run("click FileWindow/Cancel");
		string cancelled = Show();
		Assert.StartsWith("mode: Gallery", cancelled);
		Assert.DoesNotContain("FileWindow", cancelled);
		Assert.Equal(sub, Configuration.GetValue("dialogPathKey"));

		// A picked folder and OK: the dialog comes back showing that folder.
		Run("click OpenFile", "dclick FileWindow/List/Item0", "click FileWindow/List/Item1", "click FileWindow/OK");
		Assert.Contains("list List: 1 rows", Show());
		Run("dclick FileWindow/List/Item0", "type FileWindow/Name saved.dgn", "click FileWindow/OK");
		string opened = Show();
		Assert.StartsWith("mode: Preview\nwindow PreviewWindow: Preview\n  RobotName: Rover\n", opened);
		Assert.Contains("\nrobot \"Rover\" events 10 step -1\n", opened);
		Assert.Equal(work, Configuration.GetValue("dialogPathKey"));

		// The path the native file picker hands in.
		Run("click OpenGallery");
		Configuration.SetValue("dialogPathKey", sub);
		// The picker result arrives as a message to PlatformPlugins with the full path; ten frames
		// let the load finish, and the stored folder again becomes the file's folder, work.
		GameObject.Find("PlatformPlugins").SendMessage("onResultLoadFile", Path.Combine(work, "saved.dgn"));
		Host.Frames(10);
		string picked = Show();
		Assert.StartsWith("mode: Preview\nwindow PreviewWindow: Preview\n  RobotName: Rover\n", picked);
		Assert.Contains("robot \"Rover\" events 10", picked);
		Assert.Equal(work, Configuration.GetValue("dialogPathKey"));
	}

	[Fact]
	public void SwitchesBetweenGalleryPreviewAndPlay()
	{
		Start();
		OpenRover();
		OrbitControl orbit = Root3D.Instance.camera3D.GetComponent<OrbitControl>();
		Robot robot = Robot.Instance;
		Run("click OpenPlay");
		Assert.StartsWith("mode: Play\nwindow PlayWindow: Play\n  RobotName: Rover\n", Show());
		// Play starts at index 9, the highest of the ten events, and the show counts down from
		// there.
		Assert.Equal(9, robot.aniSlideShow.currentIndex);

		// The camera is moved away so the check shows that Preview puts it back to the robot's
		// saved view, with lookAt equal and distance equal to two places; the show index returns
		// to -1.
		orbit.Move(10f, 10f, 500f);
		Run("click OpenPreview");
		Assert.StartsWith("mode: Preview\nwindow PreviewWindow: Preview\n", Show());
		Assert.Equal(-1, robot.aniSlideShow.currentIndex);
		Assert.Equal(robot.viewLookAtPos, orbit.lookAtPos);
		Assert.Equal(Vector3.Distance(robot.viewPos, robot.viewLookAtPos), orbit.distanceFrom, 2);

		Run("click OpenGallery");
		string gallery = Show();
		Assert.StartsWith("mode: Gallery\nwindow GalleryWindow: Gallery\n", gallery);
		// Going back to the gallery unloads the robot, leaving zero events.
		Assert.EndsWith("robot \"\" events 0 step -1\n", gallery);
	}

	[Fact]
	public void PlaysPausesStepsAndStopsTheAssembly()
	{
		Start();
		// Play with nothing loaded does nothing: there is no info window and the step stays -1.
		Run("click OpenPlay", "click PlaySlide");
		string empty = Show();
		Assert.DoesNotContain("PlayInfo", empty);
		Assert.Contains("step -1", empty);

		OpenRover();
		AniSlideShow show = Robot.Instance.aniSlideShow;
		Run("click OpenPlay");
		Assert.Contains("window PlayInfo", Show());
		// Home pauses play, and a one-second wait must not move the index.
		Run("key Home");
		Assert.Contains("window PauseWindow: Pause", Show());
		int paused = show.currentIndex;
		Run("wait 1");
		Assert.Equal(paused, show.currentIndex);

		// NextSlide lowers the index by one, since the show counts down; after PrevSlide, Current
		// is 10 minus the index.
		Run("click NextSlide");
		Assert.Equal(paused - 1, show.currentIndex);
		Run("click PrevSlide");
		Assert.Contains("Current: " + (10 - paused), Show());
		// Slider 0.3 of 10 steps gives index 10 - 3 = 7.
		Run("type PlaySlider 0.3");
		Assert.Contains("slider PlaySlider: 0.3\n", Show());
		Assert.Equal(7, show.currentIndex);

		// Choosing a speed resumes play and closes the pause window.
		Run("type Speed 5x");
		Assert.Equal(5f, show._playSpeed);
		Assert.DoesNotContain("PauseWindow", Show());
		Run("click StopSlide");
		string stopped = Show();
		// Stop shows all 11 positions, the whole robot, with the plate at the origin.
		Assert.Contains("Total: 11\n  Current: 11\n", stopped);
		Assert.Contains("Part Frame_Plate[1] \"Plate 48x16\" guid 1 pos (0,0,0) rot (0,0,0)\n", stopped);

		// Played through: the steps go 9 down to 0, and DonePlaying stops at the whole robot.
		Run("click PlaySlide");
		System.Collections.Generic.List<int> steps = new System.Collections.Generic.List<int> { show.currentIndex };
		// At most 60 * 20 = 1200 frames run, stopping once the index drops below 0; an index is
		// recorded only when it differs from the last one, so each step appears once.
		for (int i = 0; i < 60 * 20 && show.currentIndex >= 0; i++)
		{
			Host.Frame();
			if (steps[steps.Count - 1] != show.currentIndex)
				steps.Add(show.currentIndex);
		}
		Assert.Equal(new int[] { 9, 8, 7, 6, 5, 4, 3, 2, 1, 0, -1 }, steps);
		string done = Show();
		Assert.Contains("Current: 11\n", done);
		Assert.DoesNotContain("PlayInfo", done);
		// _playDone is false once the show has stopped.
		Assert.False(show._playDone);
	}

	/// <summary>
	/// The examples play as the program writes a design: the first part first, each one shown
	/// as it moves into place.
	/// </summary>
	[Fact]
	public void ExamplesPlayTheFirstPartFirstEachShownAsItMoves()
	{
		Start();
		foreach (string category in new string[] { "Item1", "Item3" })
		{
			// Arm (Item1) and Rover (Item3) are each played for 0.4 seconds; the part named in
			// PlayInfo must have a full pos and rot line, and so must the first plate.
			Run("click Categories/" + category, "dclick Robots/Item0", "click OpenPlay", "wait 0.4");
			string screen = Show();
			string moving = System.Text.RegularExpressions.Regex.Match(screen, "PlayInfo\n    Name: (.*)\n").Groups[1].Value;
			Assert.Matches("\"" + moving + "\" guid \\d+ pos \\([^)]*\\) rot \\([^)]*\\)\n", screen);
			Assert.Matches("Frame_Plate\\[1\\] [^\n]*\\)\n", screen);
			Run("click OpenGallery");
		}
	}

	[Fact]
	public void StopClosesThePauseWindow()
	{
		Start();
		OpenRover();
		Run("click OpenPlay", "key Home", "click StopSlide");
		Assert.DoesNotContain("PauseWindow", Show());
	}

	[Fact]
	public void APauseMidStepShowsTheStepTheShowIsAt()
	{
		Start();
		OpenRover();
		Run("click OpenPlay", "key Home");
		string screen = Show();
		// When play is paused right after it starts, Current 2 of 10 events gives step 10 - 2 = 8
		// and slider 2 / 10 = 0.2.
		Assert.Contains("step 8\n", screen);
		Assert.Contains("slider PlaySlider: 0.2\n", screen);
		Assert.Contains("Current: 2\n", screen);
	}

	[Fact]
	public void TheCameraOrbitsAndZooms()
	{
		Start();
		OpenRover();
		OrbitControl orbit = Root3D.Instance.camera3D.GetComponent<OrbitControl>();
		float angle = orbit.xAngle;
		// A 60-pixel drag changes the orbit angle; the wheel and a positive pinch move the camera
		// closer, and a negative pinch moves it farther away.
		Run("mouse 400 300 down", "mouse 420 300", "mouse 460 300", "mouse 460 300 up");
		Assert.NotEqual(angle, orbit.xAngle);

		float distance = orbit.distanceFrom;
		Run("wheel 2");
		Assert.True(orbit.distanceFrom < distance);
		distance = orbit.distanceFrom;
		Run("pinch 100");
		Assert.True(orbit.distanceFrom < distance);
		distance = orbit.distanceFrom;
		Run("pinch -100");
		Assert.True(orbit.distanceFrom > distance);
	}

	[Fact]
	public void QuitAsksFirst()
	{
		GUIMobile screen = Start();
		Run("click Quit");
		// The prompt names the application; Cancel leaves no quit request.
		Assert.Contains("window ConfirmWindow: Confirm Window\n  Label: Quit " + screen.applicationName + " ?\n", Show());
		Run("click ConfirmWindow/Cancel");
		Assert.DoesNotContain("ConfirmWindow", Show());
		Assert.False(Host.QuitRequested);

		Run("click Quit");
		// OK quits: Run returns false for this line, the host records the quit request, and the
		// screen allows quitting.
		Assert.False(commands.Run("click ConfirmWindow/OK"));
		Assert.True(Host.QuitRequested);
		Assert.True(screen.allowQuitting);
	}
}
