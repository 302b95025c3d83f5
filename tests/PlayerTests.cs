using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The start jobs: each screen built through the player's scene code, started, and driven the way
/// the player's typed lines drive it.
/// </summary>
public class PlayerTests : ScreenWorld
{
	[Fact]
	public void DesktopStartsInMainAndRunsAMenuCommand()
	{
		Scene.BuildDesktop();
		Host.Frames(2);
		string start = Show();
		Assert.StartsWith("mode: Main", start);
		Assert.Contains("window GalleryWindow: Gallery", start);

		Run("click NewFile");
		string screen = Show();
		Assert.StartsWith("mode: Assembly", screen);
		Assert.Contains("FileName: New Robot", screen);
		Assert.Contains("list ObjectList: 0 rows", screen);
	}

	[Fact]
	public void MobileStartsInGalleryWithTheCategories()
	{
		Scene.BuildMobile();
		Host.Frames(2);
		string screen = Show();
		Assert.StartsWith("mode: Gallery", screen);
		Assert.Contains("list Categories: 4 rows", screen);
		foreach (string category in new string[] { "OLLO", "STEM", "BIOLOID", "IDEAS" })
			Assert.Contains(category + "\n", screen);
	}
}
