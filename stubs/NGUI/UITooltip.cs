// A small replacement for the NGUI library, written for this project from its callers: the tooltip.
using UnityEngine;

/// <summary>
/// The tooltip. Nothing is drawn.
/// </summary>
public class UITooltip : CachedComponentBase
{
	/// <summary>
	/// Shows the text as the tooltip of the object; empty or null text hides it.
	/// </summary>
	public static void ShowText(GameObject owner, string text)
	{
	}
}
