// A small replacement for the NGUI library, written for this project from its callers: the tooltip.
using UnityEngine;

/// <summary>
/// Keeps the tooltip text that is shown and the object it belongs to. Nothing is drawn.
/// </summary>
public class UITooltip : CachedComponentBase
{
	private static GameObject mOwner;
	private static string mText;

	/// <summary>
	/// The object whose tooltip is shown, or null.
	/// </summary>
	public static GameObject shownObject
	{
		get
		{
			return mText != null ? mOwner : null;
		}
	}

	/// <summary>
	/// The tooltip text shown, or null when none is.
	/// </summary>
	public static string shownText
	{
		get
		{
			return mText;
		}
	}

	/// <summary>
	/// Shows the text as the tooltip of the object; empty or null text hides it.
	/// </summary>
	public static void ShowText(GameObject owner, string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			mOwner = null;
			mText = null;
		}
		else
		{
			mOwner = owner;
			mText = text;
		}
	}
}
