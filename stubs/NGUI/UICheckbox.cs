// A small replacement for the NGUI library, written for this project from its callers: a checkbox.
using UnityEngine;

/// <summary>
/// A checked state. A click toggles it; a change sends functionName with the new state to
/// eventReceiver.
/// </summary>
public class UICheckbox : CachedComponentBase
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	[SerializeField]
	private bool mChecked = false;

	/// <summary>
	/// The state. Setting a different state notifies; setting the same state does nothing.
	/// </summary>
	public bool isChecked
	{
		get
		{
			return mChecked;
		}
		set
		{
			if (mChecked == value)
				return;
			mChecked = value;

			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnClick()
	{
		if (enabled)
			isChecked = !isChecked;
	}
}
