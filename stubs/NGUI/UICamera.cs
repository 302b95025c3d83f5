// A small replacement for the NGUI library, written for this project from its callers: the UI input state.
using UnityEngine;

/// <summary>
/// The UI's pointer and keyboard state, set by the host that turns mouse and keys into NGUI
/// messages.
/// </summary>
public class UICamera : CachedComponentBase
{
	/// <summary>
	/// The object under the mouse; the host sets it.
	/// </summary>
	public static GameObject hoveredObject;

	/// <summary>
	/// The object with keyboard focus (the input the user clicked or typed into); the host and
	/// UIInput.selected set it.
	/// </summary>
	public static GameObject selectedObject;

	/// <summary>
	/// Whether an input field has keyboard focus.
	/// </summary>
	public static bool inputHasFocus
	{
		get
		{
			return selectedObject != null && selectedObject.GetComponent<UIInput>() != null;
		}
	}

	/// <summary>
	/// Whether the mouse is over the object.
	/// </summary>
	public static bool IsHighlighted(GameObject go)
	{
		return go != null && hoveredObject == go;
	}
}
