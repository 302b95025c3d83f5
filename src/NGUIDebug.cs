using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Unity doesn't provide a way to log runtime entries, so this script creates a label to draw them on the screen.
/// </summary>

[AddComponentMenu("NGUI/Internal/Debug")]
public class NGUIDebug : MonoBehaviour
{
	static List<string> mLines = new List<string>();
	static NGUIDebug mInstance = null;

	/// <summary>
	/// Log a specified entry to screen.
	/// </summary>

	static public void Log (string text)
	{
		if (Application.isPlaying)
		{
			// Drops the oldest entry first, so at most 21 lines are kept.
			if (mLines.Count > 20) mLines.RemoveAt(0);
			mLines.Add(text);

			// The first call in play mode creates one persistent object, which draws the lines and
			// survives scene loads.
			if (mInstance == null)
			{
				GameObject go = new GameObject("_NGUI Debug");
				mInstance = go.AddComponent<NGUIDebug>();
				DontDestroyOnLoad(go);
			}
		}
		else Debug.Log(text);
	}

	/// <summary>
	/// Draw the outline of the specified bounds at the depth of their center.
	/// </summary>

	static public void DrawBounds (Bounds b)
	{
		Vector3 center = b.center;
		Vector3 min = b.center - b.extents;
		Vector3 max = b.center + b.extents;

		// Draws a red rectangle in the XY plane at the centre's depth, with corners at centre
		// minus and plus extents. The z extent is ignored.
		Debug.DrawLine(new Vector3(min.x, min.y, center.z), new Vector3(max.x, min.y, center.z), Color.red);
		Debug.DrawLine(new Vector3(min.x, min.y, center.z), new Vector3(min.x, max.y, center.z), Color.red);
		Debug.DrawLine(new Vector3(max.x, min.y, center.z), new Vector3(max.x, max.y, center.z), Color.red);
		Debug.DrawLine(new Vector3(min.x, max.y, center.z), new Vector3(max.x, max.y, center.z), Color.red);
	}

	/// <summary>
	/// Draw all received log entries.
	/// </summary>

	void OnGUI ()
	{
		// Draws every stored line as a stacked label on each GUI pass.
		for (int i = 0, imax = mLines.Count; i < imax; ++i)
			GUILayout.Label(mLines[i]);
	}
}
