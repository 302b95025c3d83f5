using UnityEngine;

/// <summary>
/// The usual list row: its label shows the first text value and its texture the first texture
/// value.
/// </summary>
public class UIListItem3 : UIItemBase
{
	public UITexture texture;

	protected override void Refresh()
	{
		base.Refresh();

		DataListItem data = GetData();
		if (texture == null || data == null)
			return;

		foreach (object value in data.attributes)
		{
			Texture image = value as Texture;
			if (image != null)
			{
				texture.mainTexture = image;
				return;
			}
		}
	}
}
