using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The start jobs: each screen built through the player's scene code, started, and driven the way
/// the player's typed lines drive it.
/// </summary>
public class PlayerTests : World, IDisposable
{
	readonly string _root = Path.Combine(Path.GetTempPath(), "design-player-tests", Guid.NewGuid().ToString("N"));
	readonly StringWriter _out = new StringWriter();
	readonly string _dataPath = Application.dataPath;
	readonly string _persistentDataPath = Application.persistentDataPath;

	public PlayerTests()
	{
		Scene.PrepareData(_root);
	}

	public void Dispose()
	{
		Host.Reset();
		Application.dataPath = _dataPath;
		Application.persistentDataPath = _persistentDataPath;
		try
		{
			Directory.Delete(_root, true);
		}
		catch (IOException)
		{
		}
	}

	string Show(Commands commands)
	{
		_out.GetStringBuilder().Clear();
		commands.Run("show");
		return _out.ToString();
	}

	[Fact]
	public void DesktopStartsInMainAndRunsAMenuCommand()
	{
		Scene.BuildDesktop();
		Host.Frames(2);
		Commands commands = new Commands(_out);
		string start = Show(commands);
		Assert.StartsWith("mode: Main", start);
		Assert.Contains("window GalleryWindow: Gallery", start);

		Assert.True(commands.Run("click NewFile"));
		string screen = Show(commands);
		Assert.StartsWith("mode: Assembly", screen);
		Assert.Contains("FileName: New Robot", screen);
		Assert.Contains("list ObjectList: 0 rows", screen);
	}

	[Fact]
	public void MobileStartsInGalleryWithTheCategories()
	{
		Scene.BuildMobile();
		Host.Frames(2);
		string screen = Show(new Commands(_out));
		Assert.StartsWith("mode: Gallery", screen);
		Assert.Contains("list Categories: 4 rows", screen);
		foreach (string category in new string[] { "OLLO", "STEM", "BIOLOID", "IDEAS" })
			Assert.Contains(category + "\n", screen.Replace("\r", string.Empty));
	}
}
