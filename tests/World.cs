using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts on a fresh, empty world of the engine stand-in.
/// </summary>
public abstract class World
{
	protected World()
	{
		Host.Reset();
	}
}

/// <summary>
/// Runs an action in every OnGUI call of a frame, as a screen's OnGUI would.
/// </summary>
public class GuiProbe : MonoBehaviour
{
	public System.Action draw;

	void OnGUI()
	{
		if (draw != null)
			draw();
	}
}

public static class HostInput
{
	/// <summary>
	/// A left click at a point in GUI coordinates (y from the top), pressed in one frame and
	/// released in the next.
	/// </summary>
	public static void Click(float x, float y)
	{
		Input.SetMousePosition(new Vector3(x, Screen.height - y, 0));
		Input.SetMouseButton(0, true);
		Host.Frame();
		Input.SetMouseButton(0, false);
		Host.Frame();
	}
}

/// <summary>
/// A world with the player's data folder under a temp folder, and the player's typed lines to
/// drive a screen built by Player.Scene.
/// </summary>
public abstract class ScreenWorld : World, System.IDisposable
{
	protected readonly string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "design-player-tests", System.Guid.NewGuid().ToString("N"));
	protected readonly System.IO.StringWriter output = new System.IO.StringWriter();
	protected readonly Player.Commands commands;
	readonly string _dataPath = Application.dataPath;
	readonly string _persistentDataPath = Application.persistentDataPath;

	protected ScreenWorld()
	{
		Player.Scene.PrepareData(root);
		commands = new Player.Commands(output);
	}

	public void Dispose()
	{
		Host.Reset();
		Application.dataPath = _dataPath;
		Application.persistentDataPath = _persistentDataPath;
		try
		{
			System.IO.Directory.Delete(root, true);
		}
		catch (System.IO.IOException)
		{
		}
	}

	/// <summary>
	/// Runs each typed line; asserts that the player took it.
	/// </summary>
	protected void Run(params string[] lines)
	{
		foreach (string line in lines)
			Assert.True(commands.Run(line), line);
	}

	/// <summary>
	/// The screen pixels of a world point, as the mouse line takes them.
	/// </summary>
	protected static string At(Vector3 world)
	{
		Vector3 p = Root3D.Instance.camera3D.WorldToScreenPoint(world);
		return Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(Screen.height - p.y);
	}

	/// <summary>
	/// A click on a world point, with the named keys held.
	/// </summary>
	protected void ClickAt(Vector3 world, string keys = "")
	{
		string at = At(world);
		Run("mouse " + at, "mouse " + at + " down " + keys, "mouse " + at + " up " + keys);
	}

	/// <summary>
	/// Each event in play order: its object, kind, saved view and poses.
	/// </summary>
	protected static string History()
	{
		System.Text.StringBuilder text = new System.Text.StringBuilder();
		foreach (AniSlideEvent e in Robot.Instance.aniSlideShow.eventOrders)
			text.AppendLine(e.name + " " + e.type + " " + e.viewPos + " " + e.viewLookAtPos + " " + e.startMovePos + " " + e.endMovePos + " " + e.startMoveRot.eulerAngles);
		return text.ToString();
	}

	/// <summary>
	/// The screen as the player's show prints it.
	/// </summary>
	protected string Show()
	{
		output.GetStringBuilder().Clear();
		commands.Run("show");
		return output.ToString().Replace("\r", string.Empty);
	}
}
