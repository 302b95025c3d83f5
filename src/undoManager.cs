using UnityEngine;

/// <summary>
/// What the undo commands share: the robot they work on, and the screen to tell when one has run.
/// </summary>
public class undoManager
{
	public Robot robot
	{
		get { return Robot.Instance; }
	}

	/// <summary>
	/// Runs the screen's private RestOfUndo (GUIMain2013), which rebuilds the selection, the
	/// object list and the event indexes.
	/// </summary>
	public void RestOfUndo()
	{
		GUIMainBase main = GUIMainBase.Instance;
		if (main != null)
			main.SendMessage("RestOfUndo", SendMessageOptions.DontRequireReceiver);
	}
}
