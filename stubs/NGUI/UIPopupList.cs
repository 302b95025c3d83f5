// A small replacement for the NGUI library, written for this project from its callers: a pop-up list of strings.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of items, one of them selected. Choosing another item calls onSelectionChange and sends
/// functionName with the item to eventReceiver.
/// </summary>
public class UIPopupList : CachedComponentBase
{
	public delegate void OnSelectionChange(string item);

	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	public OnSelectionChange onSelectionChange;

	[SerializeField]
	private string mSelectedItem;

	/// <summary>
	/// The selected item. Setting a different item notifies; setting the same item does nothing.
	/// </summary>
	public string selection
	{
		get
		{
			return mSelectedItem;
		}
		set
		{
			if (mSelectedItem == value)
				return;
			mSelectedItem = value;

			if (onSelectionChange != null)
				onSelectionChange(mSelectedItem);

			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
		}
	}
}
