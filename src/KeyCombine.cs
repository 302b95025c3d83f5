using UnityEngine;

/// <summary>
/// The modifier keys held this frame (GUIMainBase.CurrentKeyCombine).
/// </summary>
[System.Flags]
public enum KeyCombine
{
	None = 0,
	Ctrl = 1,
	Shift = 2,
	Alt = 4,
}
