// A small replacement for the NGUI library, written for this project from its callers: a widget that shows a texture.
using UnityEngine;

/// <summary>
/// Keeps the texture it shows.
/// </summary>
public class UITexture : UIWidget
{
	[SerializeField]
	private Texture mTexture;

	public Texture mainTexture
	{
		get
		{
			return mTexture;
		}
		set
		{
			mTexture = value;
		}
	}
}
