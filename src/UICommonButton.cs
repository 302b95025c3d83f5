using System;

using UnityEngine;

/// <summary>
/// An NGUI button: a click runs onClick while the button is enabled. A button marked
/// isLongTooltip only shows its tooltip when clicked. The label colour controllers follow the
/// button's state (disabled, enabled, hovered, pressed).
/// </summary>
public class UICommonButton : CachedComponentBase
{
	public UILabel label;
	public string tooltipText;
	public bool isLongTooltip;
	public ColorController[] labelColorControllers = new ColorController[0];
	public Action onClick;

	[SerializeField]
	private bool _isEnabled = true;
	[SerializeField]
	private Window _window;

	private bool _hovered;
	private bool _pressed;

	public bool IsEnabled
	{
		get { return _isEnabled; }
		set
		{
			_isEnabled = value;
			UpdateColors();
		}
	}

	/// <summary>
	/// The window the button belongs to; when not set, the nearest Window among the parents.
	/// </summary>
	public Window window
	{
		get
		{
			if (_window == null)
			{
				Transform t = CachedTransform.parent;
				while (t != null && _window == null)
				{
					_window = t.GetComponent<Window>();
					t = t.parent;
				}
			}
			return _window;
		}
		set
		{
			_window = value;
		}
	}

	void OnHover(bool isOver)
	{
		_hovered = isOver;
		UpdateColors();
	}

	void OnPress(bool isPressed)
	{
		_pressed = isPressed;
		UpdateColors();
	}

	void OnClick()
	{
		if (!_isEnabled)
			return;

		if (isLongTooltip)
		{
			UITooltip.ShowText(CachedGameObject, tooltipText);
			return;
		}

		if (onClick != null)
			onClick();
	}

	void OnTooltip(bool show)
	{
		UITooltip.ShowText(CachedGameObject, show ? tooltipText : null);
	}

	private void UpdateColors()
	{
		if (labelColorControllers == null)
			return;

		int state = 1;
		if (!_isEnabled)
			state = 0;
		else if (_pressed)
			state = 3;
		else if (_hovered)
			state = 2;

		foreach (ColorController controller in labelColorControllers)
		{
			if (controller != null)
				controller.state = state;
		}
	}
}
