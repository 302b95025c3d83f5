using System;

using UnityEngine;

/// <summary>
/// The info bar under the 3D view. Each kind of selection has its panel (a SelectionWindow with
/// its own buttons); Open shows the panel for the kind given, with _image, _name and _index in it,
/// and closes the other panels. A kind without a panel, such as None, leaves every panel closed.
/// </summary>
public class BottomUI : CachedComponentBase
{
	[Serializable]
	public class Panel
	{
		public SelectionType type;
		public SelectionWindow window;
	}

	public Panel[] panels = new Panel[0];

	public Texture _image;
	public string _name;
	public string _index;

	public void Open(SelectionType type)
	{
		SelectionWindow target = null;
		foreach (Panel panel in panels)
		{
			if (panel != null && panel.type == type && panel.window != null)
			{
				target = panel.window;
				break;
			}
		}

		foreach (Panel panel in panels)
		{
			if (panel != null && panel.window != null && panel.window != target && panel.window.IsOpened)
				panel.window.Close();
		}

		if (target == null)
			return;

		if (!target.IsOpened)
			target.Open();

		if (target._partImage != null)
			target._partImage.mainTexture = _image;
		if (target._partLabel != null)
			target._partLabel.text = _name;
		if (target._partIndex != null)
			target._partIndex.text = _index;
	}

	public void Close()
	{
		foreach (Panel panel in panels)
		{
			if (panel != null && panel.window != null && panel.window.IsOpened)
				panel.window.Close();
		}
	}
}
