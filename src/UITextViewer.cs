using UnityEngine;

/// <summary>
/// Shows a block of text in its label. The text is written as it is given; a UIChangableLocalize
/// on the label localises it when the label is shown.
/// </summary>
public class UITextViewer : CachedComponentBase
{
	public UILabel label;

	public string Text
	{
		get { return Label != null ? Label.text : string.Empty; }
		set
		{
			if (Label != null)
				Label.text = value;
		}
	}

	private UILabel Label
	{
		get
		{
			if (label == null)
			{
				UILabel[] labels = GetComponentsInChildren<UILabel>(true);
				if (labels.Length > 0)
					label = labels[0];
			}
			return label;
		}
	}
}
