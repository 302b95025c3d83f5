using UnityEngine;

/// <summary>
/// Turns the NGUI messages an object receives into virtual hooks: Press when it is pressed down,
/// Click, Drag with the drag's delta and Scroll with the wheel's delta.
/// </summary>
public class RNguiBase : CachedComponentBase
{
	void OnPress(bool pressed)
	{
		if (pressed)
			Press();
	}

	void OnClick()
	{
		Click();
	}

	void OnDrag(Vector2 delta)
	{
		Drag(delta);
	}

	void OnScroll(float delta)
	{
		Scroll(delta);
	}

	protected virtual void Press()
	{
	}

	protected virtual void Click()
	{
	}

	protected virtual void Drag(Vector2 delta)
	{
	}

	protected virtual void Scroll(float delta)
	{
	}
}
