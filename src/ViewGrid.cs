using UnityEngine;
using System.Globalization;

/// <summary>
/// The floor grid drawn by the 3D camera (drawing is GL, inert in the stand-in). `enabled` shows
/// and hides it. The line spacing and colour come from the settings window's choices, stored in
/// Configuration "grid_interval" and "grid_color" as items of Interval and GridColor.
/// </summary>
public class ViewGrid : MonoBehaviour
{
	public static string[] Interval = new string[] { "5", "10", "20", "50" };
	public static string[] GridColor = new string[] { "Gray", "White", "Black", "Blue" };

	/// <summary>
	/// The grid's centre: the robot's position, with y at the robot's lowest point after BottomOfGrid.
	/// </summary>
	public Vector3 originOffset;

	/// <summary>
	/// Lines on each side of the centre.
	/// </summary>
	public int lineCount = 20;

	public float interval = 10f;
	public Color color = Color.gray;

	void Start()
	{
		ReadSettings();
	}

	void Update()
	{
		ReadSettings();
	}

	private void ReadSettings()
	{
		float value;
		string intervalText = Configuration.GetValue("grid_interval");
		if (!string.IsNullOrEmpty(intervalText) &&
			float.TryParse(intervalText, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value > 0f)
			interval = value;

		string colorText = Configuration.GetValue("grid_color");
		if (!string.IsNullOrEmpty(colorText))
			color = ColorOf(colorText);
	}

	private static Color ColorOf(string colorName)
	{
		switch (colorName)
		{
			case "White":
				return Color.white;
			case "Black":
				return Color.black;
			case "Blue":
				return Color.blue;
			default:
				return Color.gray;
		}
	}

	/// <summary>
	/// Puts the grid under the robot: at its position, with y at the lowest point of the bounds of
	/// its renderers (hidden ones included, so the floor stays put while steps hide parts). An empty
	/// robot leaves the grid at the robot's own height.
	/// </summary>
	void BottomOfGrid()
	{
		Robot robot = Robot.Instance;
		if (robot == null)
			return;

		Vector3 origin = robot.CachedTransform.position;
		bool found = false;
		float lowest = 0f;
		foreach (Renderer rend in robot.GetComponentsInChildren<Renderer>())
		{
			float y = rend.bounds.min.y;
			if (!found || y < lowest)
			{
				lowest = y;
				found = true;
			}
		}
		if (found)
			origin.y = lowest;
		originOffset = origin;
	}

	void OnPostRender()
	{
		Common.GetLineMaterial().SetPass(0);
		GL.Begin(GL.LINES);
		GL.Color(color);
		float half = lineCount * interval;
		for (int i = -lineCount; i <= lineCount; i++)
		{
			float d = i * interval;
			GL.Vertex(new Vector3(originOffset.x + d, originOffset.y, originOffset.z - half));
			GL.Vertex(new Vector3(originOffset.x + d, originOffset.y, originOffset.z + half));
			GL.Vertex(new Vector3(originOffset.x - half, originOffset.y, originOffset.z + d));
			GL.Vertex(new Vector3(originOffset.x + half, originOffset.y, originOffset.z + d));
		}
		GL.End();
	}
}
