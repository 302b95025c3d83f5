// A small replacement for the NGUI library, written for this project from its callers: a slider.
using UnityEngine;

/// <summary>
/// A value from 0 to 1. When it starts, and whenever the value is moved to a
/// different value, it sends functionName with the value to eventReceiver.
/// </summary>
public class UISlider : CachedComponentBase
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	[SerializeField]
	private float mValue = 0f;

	/// <summary>
	/// The value, 0 to 1. Setting a different value (as a drag does) notifies eventReceiver.
	/// </summary>
	public float sliderValue
	{
		get
		{
			return mValue;
		}
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue)
				return;
			mValue = v;
			Notify();
		}
	}

	void Start()
	{
		Notify();
	}

	/// <summary>
	/// Shows the position current of total (for example event 3 of 10 puts the thumb at 0.3),
	/// clamped to 0..1, without notifying. A total of 0 puts it at 0.
	/// </summary>
	public void MoveThumb(float current, float total)
	{
		mValue = total > 0f ? Mathf.Clamp01(current / total) : 0f;
	}

	private void Notify()
	{
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
	}
}
