// A small replacement for the NGUI library, written for this project from its callers: helper functions.
using UnityEngine;

/// <summary>
/// Helpers over the engine's objects.
/// </summary>
public static class NGUITools
{
	/// <summary>
	/// Whether the object is active in the scene (itself and all its parents).
	/// </summary>
	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}
}
