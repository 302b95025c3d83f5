using System;
using System.Diagnostics;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The components with jobs of their own: the help, info, release and settings windows from the
/// desktop screen, the update check and the media player with their outside programs' stand-ins,
/// and the components other code calls.
/// </summary>
public class ComponentTests : ScreenWorld
{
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
		Assert.False(GameObject.Find("AssemblyHelp/Prev").GetComponent<UICommonButton>().IsEnabled);

		Run("click AssemblyHelp/Next");
		Assert.True(Shown("AssemblyHelp/Help_en2"));
		Assert.False(Shown("AssemblyHelp/Help_en1"));
		Assert.False(GameObject.Find("AssemblyHelp/Next").GetComponent<UICommonButton>().IsEnabled);
		Run("click AssemblyHelp/Prev");
		Assert.True(Shown("AssemblyHelp/Help_en1"));

		// Another language: the window opens on its own pages; closing it clears the checkbox.
		Run("click Option", "type Language German", "click SettingWindow/OK", "click CheckHelp", "click CheckHelp");
		Assert.True(Shown("AssemblyHelp/Help_de1"));
		Assert.False(Shown("AssemblyHelp/Help_en1"));
		GameObject.Find("AssemblyHelp").GetComponent<HelpWindow>().Close();
		Assert.Contains("check CheckHelp: off", Show());
	}

	[Fact]
	public void RobotInfoTakesTheEditsOnOkRestoresThemOnCancelAndTabMovesOn()
	{
		Scene.BuildDesktop();
		Host.Frames(2);
		Run("click NewFile", "click Info");
		Assert.Contains("Hint: Input robot name", Show());

		Run("type RobotInfoWindow/Name Rover", "key Tab");
		Assert.Same(GameObject.Find("RobotInfoWindow/Author").GetComponent<UITextEditor2>(), UITextEditor2.FocusedTextEditor);
		Run("type RobotInfoWindow/Author Ann", "click RobotInfoWindow/OK");
		Assert.Contains("RobotName: Rover", Show());
		Assert.Equal("Ann", Robot.Instance.author);

		Run("click Info", "type RobotInfoWindow/Name Other", "click RobotInfoWindow/Cancel", "click Info");
		string screen = Show();
		Assert.Contains("editor Name: Rover", screen);
		Assert.Contains("editor Author: Ann", screen);
	}

	[Fact]
	public void SettingsHideShortcutsAndSetTheGrid()
	{
		Scene.BuildDesktop();
		Host.Frames(2);
		Run("click NewFile", "click Option", "click SettingWindow/Hotkeys");
		Assert.True(Shown("NewFile/Shortcut"));
		Run("click SettingWindow/Hotkeys", "type GridInterval 50", "type GridColor Blue", "click SettingWindow/OK");
		Assert.False(Shown("NewFile/Shortcut"));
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
		string note = (Resources.Load("Text/ReleaseNote_en", typeof(TextAsset)) as TextAsset).text;
		Assert.Contains("window ReleaseWindow: Release Note", Show());
		Assert.Equal(note, GameObject.Find("ReleaseWindow/Note/Label").GetComponent<UILabel>().text);
	}

	[Fact]
	public void UpdateCheckAnswersFromThePublishedVersion()
	{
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
		WMPlayer player = SingletonBase<WMPlayer>.Instance;
		Process[] before = Process.GetProcessesByName("wmplayer.exe");
		player.PlayExternalAudio(Path.Combine(root, "a b.wav"));
		Process[] playing = Process.GetProcessesByName("wmplayer.exe");
		Assert.Equal(before.Length + 1, playing.Length);

		player.StopExternalAudio();
		Process started = Array.Find(playing, p => Array.FindIndex(before, b => b.Id == p.Id) < 0);
		Assert.True(started.WaitForExit(5000));
	}
}
