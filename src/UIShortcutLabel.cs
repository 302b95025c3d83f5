using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A label that shows a shortcut key. SetActive shows or hides every one of them (the settings
/// window's "hotkeys" toggle); a label created later takes the last state set.
/// </summary>
public class UIShortcutLabel : CachedComponentBase
{
	private static readonly List<UIShortcutLabel> _labels = new List<UIShortcutLabel>();
	private static bool _shown = true;

	void Awake()
	{
		if (!_labels.Contains(this))
			_labels.Add(this);
		if (!_shown)
			CachedGameObject.SetActive(false);
	}

	void OnDestroy()
	{
		_labels.Remove(this);
	}

	public static void SetActive(bool active)
	{
		_shown = active;
		_labels.RemoveAll(label => label == null);
		foreach (UIShortcutLabel label in _labels)
			label.CachedGameObject.SetActive(active);
	}
}
