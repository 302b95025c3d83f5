using UnityEngine;

/// <summary>
/// The project's input field: an NGUI UIInput whose subclasses (UINumericInput2) handle the typed
/// characters themselves. FocusedInput tells the screen that a field is being typed into, so its
/// shortcut keys stay off meanwhile.
/// </summary>
public class UIInput2 : UIInput
{
	/// <summary>
	/// The UIInput2 that has keyboard focus, or null.
	/// </summary>
	public static UIInput2 FocusedInput
	{
		get
		{
			GameObject go = UICamera.selectedObject;
			return go != null ? go.GetComponent<UIInput2>() : null;
		}
	}
}
