using UnityEngine;

/// <summary>
/// Colours the widget on its GameObject from a ColorLibrary skin. The skin names one colour key
/// per state; state is the skin's index (0 disable, 1 enable, 2 hover, 3 press, 4 selectL,
/// 5 selectR), and the button that owns the controller sets it.
/// </summary>
public class ColorController : CachedComponentBase
{
	public string skinKey;

	[SerializeField]
	private int _state = 1;

	public int state
	{
		get { return _state; }
		set
		{
			if (_state == value)
				return;
			_state = value;
			ForceUpdate();
		}
	}

	/// <summary>
	/// Repaints the widget with the colour the library gives for the skin and state. Without a
	/// library, a skin or a widget, nothing changes.
	/// </summary>
	public void ForceUpdate()
	{
		ColorLibrary library = FindObjectOfType(typeof(ColorLibrary)) as ColorLibrary;
		if (library == null || string.IsNullOrEmpty(skinKey))
			return;

		string colorKey = library.FindKey(skinKey, _state);
		if (string.IsNullOrEmpty(colorKey))
			return;

		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.color = library.Find(colorKey);
	}
}
