// A small replacement for the NGUI library, written for this project from its callers: the tooltip.
using UnityEngine;

/// <summary>
/// The tooltip. Nothing is drawn.
/// </summary>
public class UITooltip : CachedComponentBase
{
	/// <summary>
	/// The scripts' call to show the object's tooltip text; nothing is kept or drawn.
	/// </summary>
	public static void ShowText(GameObject owner, string text)
	{
	}
}
