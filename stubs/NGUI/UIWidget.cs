// A small replacement for the NGUI library, written for this project from its callers: the base of the drawn widgets (label, texture).
using UnityEngine;

/// <summary>
/// A drawn element of the UI. Nothing is drawn here; the widget only keeps its state.
/// </summary>
public class UIWidget : CachedComponentBase
{
	public Color color = Color.white;
}
