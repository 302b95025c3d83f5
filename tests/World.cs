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
