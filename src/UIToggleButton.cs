using System;

using UnityEngine;

/// <summary>
/// A check button: a click flips IsChecked. Every set of IsChecked, even to the same value, is
/// passed to onCheck, unless IgnoreCallback is set.
/// </summary>
public class UIToggleButton : CachedComponentBase
{
	public Action<bool> onCheck;

	[SerializeField]
	private bool _isChecked;

	public bool IgnoreCallback { get; set; }

	public bool IsChecked
	{
		get { return _isChecked; }
		set
		{
			_isChecked = value;
			if (!IgnoreCallback && onCheck != null)
				onCheck(value);
		}
	}

	void OnClick()
	{
		IsChecked = !_isChecked;
	}
}
